using System.Collections.Generic;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Base class of raster images and wipeouts.
	/// </summary>
	public abstract partial class DxfRasterImage : DxfEntity
	{
		/// <summary>
		/// Gets the boundary vertices.
		/// </summary>
		public List<Point2D> BoundaryVertices
		{
			get => boundaryVertices_;
		}

		/// <summary>
		/// Gets or sets the brightness.
		/// </summary>
		public byte Brightness
		{
			get => brightness_;
			set => brightness_ = value;
		}

		/// <summary>
		/// Gets or sets the class version.
		/// </summary>
		public int ClassVersion
		{
			get => classVersion_;
			set => classVersion_ = value;
		}

		/// <summary>
		/// Gets or sets the clip mode.
		/// </summary>
		public ClipModes ClipMode
		{
			get => clipMode_;
			set => clipMode_ = value;
		}

		/// <summary>
		/// Gets or sets the clipping enabled.
		/// </summary>
		public bool ClippingEnabled
		{
			get => clippingEnabled_;
			set => clippingEnabled_ = value;
		}

		/// <summary>
		/// Gets or sets the contrast.
		/// </summary>
		public byte Contrast
		{
			get => contrast_;
			set => contrast_ = value;
		}

		/// <summary>
		/// Gets or sets the effective size.
		/// </summary>
		public Size2D EffectiveSize
		{
			get => effectiveSize_;
			set => effectiveSize_ = value;
		}

		/// <summary>
		/// Gets the extreme points.
		/// </summary>
		public List<Point2D> ExtremePoints
		{
			get => extremePoints_;
		}

		/// <summary>
		/// Gets or sets the fade.
		/// </summary>
		public byte Fade
		{
			get => fade_;
			set => fade_ = value;
		}

		/// <summary>
		/// Gets or sets the image def.
		/// </summary>
		public DxfImageDef ImageDef
		{
			get => imageDef_;
			set => imageDef_ = value;
		}

		/// <summary>
		/// Gets or sets the image display flags.
		/// </summary>
		public ImageDisplayFlags ImageDisplayFlags
		{
			get => imageDisplayFlags_;
			set => imageDisplayFlags_ = value;
		}

		/// <summary>
		/// Gets or sets the insertion point.
		/// </summary>
		public Point3D InsertionPoint
		{
			get => insertionPoint_;
			set => insertionPoint_ = value;
		}

		/// <summary>
		/// Gets or sets the size.
		/// </summary>
		public Size2D Size
		{
			get => size_;
			set => size_ = value;
		}

		/// <summary>
		/// Gets or sets the x axis.
		/// </summary>
		public Vector3D XAxis
		{
			get => xAxis_;
			set => xAxis_ = value;
		}

		/// <summary>
		/// Gets or sets the y axis.
		/// </summary>
		public Vector3D YAxis
		{
			get => yAxis_;
			set => yAxis_ = value;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfRasterImage other = (DxfRasterImage)from;
			brightness_ = other.brightness_;
			classVersion_ = other.classVersion_;
			clipMode_ = other.clipMode_;
			clippingEnabled_ = other.clippingEnabled_;
			contrast_ = other.contrast_;
			effectiveSize_ = other.effectiveSize_;
			fade_ = other.fade_;
			imageDef_ = other.imageDef_;
			imageDisplayFlags_ = other.imageDisplayFlags_;
			insertionPoint_ = other.insertionPoint_;
			size_ = other.size_;
			xAxis_ = other.xAxis_;
			yAxis_ = other.yAxis_;
			boundaryVertices_.Clear();
			boundaryVertices_.AddRange( other.boundaryVertices_ );
			extremePoints_.Clear();
			extremePoints_.AddRange( other.extremePoints_ );
		}

		readonly List<Point2D> boundaryVertices_ = new List<Point2D>();
		byte brightness_;
		int classVersion_;
		ClipModes clipMode_;
		bool clippingEnabled_;
		byte contrast_;
		Size2D effectiveSize_;
		readonly List<Point2D> extremePoints_ = new List<Point2D>();
		byte fade_;
		DxfImageDef imageDef_;
		ImageDisplayFlags imageDisplayFlags_;
		Point3D insertionPoint_;
		Size2D size_;
		Vector3D xAxis_ = Vector3D.XAxis;
		Vector3D yAxis_ = Vector3D.YAxis;
	}
}

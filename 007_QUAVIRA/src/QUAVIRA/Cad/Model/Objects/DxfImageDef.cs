using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// The definition of a raster image: its file, its size in pixels and the size of a pixel.
	/// The image entities that show it refer to it.
	/// </summary>
	public class DxfImageDef : DxfObject
	{
		private readonly DxfModel model_;
		private int classVersion_;
		private string filename_;
		private Size2D size_;
		private Size2D defaultPixelSize_ = new Size2D( 1, 1 );
		private bool imageIsLoaded_;
		private ResolutionUnits resolutionUnits_;
		private IBitmap bitmap_;

		/// <summary>
		/// Initializes the definition of an image of the model.
		/// </summary>
		public DxfImageDef( DxfModel model )
		{
			model_ = model;
		}

		/// <summary>Gets or sets the version of the object's class (DXF group code 90).</summary>
		public int ClassVersion
		{
			get { return classVersion_; }
			set { classVersion_ = value; }
		}

		/// <summary>Gets or sets the path of the image file (DXF group code 1).</summary>
		public string Filename
		{
			get { return filename_; }
			set { filename_ = value; }
		}

		/// <summary>Gets or sets the size of the image in pixels (DXF group codes 10 and 20).</summary>
		public Size2D Size
		{
			get { return size_; }
			set { size_ = value; }
		}

		/// <summary>Gets or sets the size of a pixel in <see cref="ResolutionUnits"/> (DXF group codes 11 and 21).</summary>
		public Size2D DefaultPixelSize
		{
			get { return defaultPixelSize_; }
			set { defaultPixelSize_ = value; }
		}

		/// <summary>Gets or sets whether the image is loaded (DXF group code 280).</summary>
		public bool ImageIsLoaded
		{
			get { return imageIsLoaded_; }
			set { imageIsLoaded_ = value; }
		}

		/// <summary>Gets or sets the unit of <see cref="DefaultPixelSize"/> (DXF group code 281).</summary>
		public ResolutionUnits ResolutionUnits
		{
			get { return resolutionUnits_; }
			set { resolutionUnits_ = value; }
		}

		/// <summary>
		/// Gets the pixels of the image, when they were set with <see cref="SetBitmap"/>; else
		/// null.
		/// </summary>
		public IBitmap Bitmap
		{
			get { return bitmap_; }
		}

		/// <summary>
		/// Sets the pixels of the image; the image counts as loaded.
		/// </summary>
		public void SetBitmap( IBitmap bitmap )
		{
			bitmap_ = bitmap;
			imageIsLoaded_ = bitmap != null;
		}

		/// <summary>Returns "IMAGEDEF".</summary>
		public override string ObjectType
		{
			get { return "IMAGEDEF"; }
		}

		/// <summary>Returns "AcDbRasterImageDef".</summary>
		public override string AcClass
		{
			get { return "AcDbRasterImageDef"; }
		}

		/// <summary>Calls visitor.Visit(this).</summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Returns the clone of this definition in <paramref name="cloneContext"/>, creating it
		/// if needed.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfImageDef clone = (DxfImageDef)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfImageDef( cloneContext.TargetModel ?? model_ );
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/>; the pixels are shared.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfImageDef source = (DxfImageDef)from;
			classVersion_ = source.classVersion_;
			filename_ = source.filename_;
			size_ = source.size_;
			defaultPixelSize_ = source.defaultPixelSize_;
			imageIsLoaded_ = source.imageIsLoaded_;
			resolutionUnits_ = source.resolutionUnits_;
			bitmap_ = source.bitmap_;
		}
	}
}

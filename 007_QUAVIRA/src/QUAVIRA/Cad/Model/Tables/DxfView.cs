using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// A named view: a view direction, a target and an extent, with its coordinate system.
	/// </summary>
	public class DxfView : DxfTableRecord
	{
		private Point2D center_;
		private Size2D size_;
		private ViewFlags flags_;
		private bool ucsPerView_;
		private Point3D target_;
		private Vector3D direction_ = Vector3D.ZAxis;
		private double twistAngle_;
		private double lensLength_ = 50;
		private double frontClippingPlane_;
		private double backClippingPlane_;
		private ViewMode viewMode_;
		private RenderMode renderMode_;
		private bool useDefaultLighting_ = true;
		private DefaultLightingType defaultLightingType_ = DefaultLightingType.TwoDistantLights;
		private double brightness_;
		private double contrast_;
		private Color ambientColor_;
		private DxfObjectReference ucs_ = DxfObjectReference.Null;
		private OrthographicType ucsOrthographicType_;
		private DxfObjectReference visualStyle_ = DxfObjectReference.Null;
		private DxfObjectReference sun_ = DxfObjectReference.Null;

		/// <summary>
		/// Initializes a record without a name.
		/// </summary>
		public DxfView()
		{
		}

		/// <summary>
		/// Initializes a record with the specified name.
		/// </summary>
		public DxfView( string name )
			: base( name )
		{
		}

		/// <summary>Gets or sets the center of the view in display coordinates.</summary>
		public Point2D Center
		{
			get { return center_; }
			set { center_ = value; }
		}

		/// <summary>Gets or sets the width and height of the view in display coordinates.</summary>
		public Size2D Size
		{
			get { return size_; }
			set { size_ = value; }
		}

		/// <summary>Gets or sets the view flags (DXF group code 70).</summary>
		public ViewFlags Flags
		{
			get { return flags_; }
			set { flags_ = value; }
		}

		/// <summary>Gets or sets whether the view keeps its own coordinate system.</summary>
		public bool UcsPerView
		{
			get { return ucsPerView_; }
			set { ucsPerView_ = value; }
		}

		/// <summary>Gets or sets the target point in world coordinates.</summary>
		public Point3D Target
		{
			get { return target_; }
			set { target_ = value; }
		}

		/// <summary>Gets or sets the view direction from the target.</summary>
		public Vector3D Direction
		{
			get { return direction_; }
			set { direction_ = value; }
		}

		/// <summary>Gets or sets the twist angle in radians.</summary>
		public double TwistAngle
		{
			get { return twistAngle_; }
			set { twistAngle_ = value; }
		}

		/// <summary>Gets or sets the lens length of the perspective view.</summary>
		public double LensLength
		{
			get { return lensLength_; }
			set { lensLength_ = value; }
		}

		/// <summary>Gets or sets the front clipping plane's offset from the target.</summary>
		public double FrontClippingPlane
		{
			get { return frontClippingPlane_; }
			set { frontClippingPlane_ = value; }
		}

		/// <summary>Gets or sets the back clipping plane's offset from the target.</summary>
		public double BackClippingPlane
		{
			get { return backClippingPlane_; }
			set { backClippingPlane_ = value; }
		}

		/// <summary>Gets or sets the view mode flags (perspective, clipping).</summary>
		public ViewMode ViewMode
		{
			get { return viewMode_; }
			set { viewMode_ = value; }
		}

		/// <summary>Gets or sets whether the view is a perspective.</summary>
		public bool PerspectiveMode
		{
			get { return ( viewMode_ & ViewMode.PerspectiveMode ) != 0; }
			set { viewMode_ = value ? viewMode_ | ViewMode.PerspectiveMode : viewMode_ & ~ViewMode.PerspectiveMode; }
		}

		/// <summary>Gets or sets whether front clipping is on.</summary>
		public bool FrontClippingActive
		{
			get { return ( viewMode_ & ViewMode.FrontClipping ) != 0; }
			set { viewMode_ = value ? viewMode_ | ViewMode.FrontClipping : viewMode_ & ~ViewMode.FrontClipping; }
		}

		/// <summary>Gets or sets whether back clipping is on.</summary>
		public bool BackClippingActive
		{
			get { return ( viewMode_ & ViewMode.BackClipping ) != 0; }
			set { viewMode_ = value ? viewMode_ | ViewMode.BackClipping : viewMode_ & ~ViewMode.BackClipping; }
		}

		/// <summary>Gets or sets whether the front clipping plane is not at the eye.</summary>
		public bool ClipFrontNotAtEye
		{
			get { return ( viewMode_ & ViewMode.FrontClipNotAtEye ) != 0; }
			set { viewMode_ = value ? viewMode_ | ViewMode.FrontClipNotAtEye : viewMode_ & ~ViewMode.FrontClipNotAtEye; }
		}

		/// <summary>Gets or sets the render mode.</summary>
		public RenderMode RenderMode
		{
			get { return renderMode_; }
			set { renderMode_ = value; }
		}

		/// <summary>Gets or sets whether the default lighting is on.</summary>
		public bool UseDefaultLighting
		{
			get { return useDefaultLighting_; }
			set { useDefaultLighting_ = value; }
		}

		/// <summary>Gets or sets the kind of the default lighting.</summary>
		public DefaultLightingType DefaultLightingType
		{
			get { return defaultLightingType_; }
			set { defaultLightingType_ = value; }
		}

		/// <summary>Gets or sets the brightness.</summary>
		public double Brightness
		{
			get { return brightness_; }
			set { brightness_ = value; }
		}

		/// <summary>Gets or sets the contrast.</summary>
		public double Contrast
		{
			get { return contrast_; }
			set { contrast_ = value; }
		}

		/// <summary>Gets or sets the ambient colour.</summary>
		public Color AmbientColor
		{
			get { return ambientColor_; }
			set { ambientColor_ = value; }
		}

		/// <summary>Gets or sets the coordinate system of the view; null is the world coordinate system.</summary>
		public DxfUcs Ucs
		{
			get { return (DxfUcs)ucs_.Value; }
			set { ucs_ = DxfObjectReference.GetReference( value ); }
		}

		/// <summary>Gets or sets the orthographic type of the coordinate system.</summary>
		public OrthographicType UcsOrthographicType
		{
			get { return ucsOrthographicType_; }
			set { ucsOrthographicType_ = value; }
		}

		/// <summary>Gets or sets the visual style.</summary>
		public DxfVisualStyle VisualStyle
		{
			get { return (DxfVisualStyle)visualStyle_.Value; }
			set { visualStyle_ = DxfObjectReference.GetReference( value ); }
		}

		/// <summary>Gets or sets the sun.</summary>
		public DxfSun Sun
		{
			get { return (DxfSun)sun_.Value; }
			set { sun_ = DxfObjectReference.GetReference( value ); }
		}

		/// <summary>Gets or sets whether the view is a paper space view.</summary>
		public bool Paperspace
		{
			get { return ( flags_ & ViewFlags.PaperSpace ) != 0; }
			set { flags_ = value ? flags_ | ViewFlags.PaperSpace : flags_ & ~ViewFlags.PaperSpace; }
		}

		/// <summary>
		/// Returns the clone of this record in <paramref name="cloneContext"/>.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfView clone = (DxfView)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfView();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the properties of <paramref name="from"/>; its coordinate system, visual style
		/// and sun are resolved in the target model.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfView source = (DxfView)from;
			center_ = source.center_;
			size_ = source.size_;
			flags_ = source.flags_;
			ucsPerView_ = source.ucsPerView_;
			target_ = source.target_;
			direction_ = source.direction_;
			twistAngle_ = source.twistAngle_;
			lensLength_ = source.lensLength_;
			frontClippingPlane_ = source.frontClippingPlane_;
			backClippingPlane_ = source.backClippingPlane_;
			viewMode_ = source.viewMode_;
			renderMode_ = source.renderMode_;
			useDefaultLighting_ = source.useDefaultLighting_;
			defaultLightingType_ = source.defaultLightingType_;
			brightness_ = source.brightness_;
			contrast_ = source.contrast_;
			ambientColor_ = source.ambientColor_;
			Ucs = CloneResolver.ResolveUcs( cloneContext, source.Ucs );
			ucsOrthographicType_ = source.ucsOrthographicType_;
			VisualStyle = (DxfVisualStyle)cloneContext.CloneReference( source.VisualStyle );
			Sun = (DxfSun)cloneContext.Clone( source.Sun );
		}
	}
}

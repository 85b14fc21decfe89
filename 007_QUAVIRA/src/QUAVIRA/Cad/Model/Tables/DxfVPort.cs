using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// A viewport configuration of model space: the view of one tiled viewport, with its grid and snap settings.
	/// </summary>
	public class DxfVPort : DxfTableRecord
	{
		private Point2D center_;
		private double height_ = 1;
		private double aspectRatio_ = 1;
		private Point2D bottomLeft_;
		private Point2D topRight_ = new Point2D( 1, 1 );
		private short circleZoomPercent_ = 1000;
		private short fastZoomPercent_ = 1;
		private bool displayUcs_;
		private FontDecorationFlags ucsIcon_;
		private FontDecorationFlags iconFlags_;
		private bool showGrid_;
		private Vector2D gridSpacing_ = new Vector2D( 0.5, 0.5 );
		private FontDecorationFlags gridFlags_;
		private short minorGridLinesPerMajorGridLine_ = 5;
		private bool snap_;
		private SnapStyle snapStyle_;
		private short snapIsoPair_;
		private double snapRotationAngle_;
		private Point2D snapBasePoint_;
		private Vector2D snapSpacing_ = new Vector2D( 0.5, 0.5 );
		private bool ucsPerViewport_;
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
		public DxfVPort()
		{
		}

		/// <summary>
		/// Initializes a record with the specified name.
		/// </summary>
		public DxfVPort( string name )
			: base( name )
		{
		}

		/// <summary>Gets or sets the center of the view in display coordinates.</summary>
		public Point2D Center
		{
			get { return center_; }
			set { center_ = value; }
		}

		/// <summary>Gets or sets the height of the view in display coordinates.</summary>
		public double Height
		{
			get { return height_; }
			set { height_ = value; }
		}

		/// <summary>Gets or sets the ratio of width to height.</summary>
		public double AspectRatio
		{
			get { return aspectRatio_; }
			set { aspectRatio_ = value; }
		}

		/// <summary>Gets or sets the lower left corner of the viewport on the screen (0 to 1).</summary>
		public Point2D BottomLeft
		{
			get { return bottomLeft_; }
			set { bottomLeft_ = value; }
		}

		/// <summary>Gets or sets the upper right corner of the viewport on the screen (0 to 1).</summary>
		public Point2D TopRight
		{
			get { return topRight_; }
			set { topRight_ = value; }
		}

		/// <summary>Gets or sets the zoom percentage of circles.</summary>
		public short CircleZoomPercent
		{
			get { return circleZoomPercent_; }
			set { circleZoomPercent_ = value; }
		}

		/// <summary>Gets or sets whether fast zoom is on (1) or off (0).</summary>
		public short FastZoomPercent
		{
			get { return fastZoomPercent_; }
			set { fastZoomPercent_ = value; }
		}

		/// <summary>Gets or sets whether the coordinate system icon is shown.</summary>
		public bool DisplayUcs
		{
			get { return displayUcs_; }
			set { displayUcs_ = value; }
		}

		/// <summary>Gets or sets the flags of the coordinate system icon.</summary>
		internal FontDecorationFlags UcsIcon
		{
			get { return ucsIcon_; }
			set { ucsIcon_ = value; }
		}

		/// <summary>Gets or sets the flags of the coordinate system icon as read from DXF group 74.</summary>
		internal FontDecorationFlags IconFlags
		{
			get { return iconFlags_; }
			set { iconFlags_ = value; }
		}

		/// <summary>Gets or sets whether the grid is shown.</summary>
		public bool ShowGrid
		{
			get { return showGrid_; }
			set { showGrid_ = value; }
		}

		/// <summary>Gets or sets the grid spacing.</summary>
		public Vector2D GridSpacing
		{
			get { return gridSpacing_; }
			set { gridSpacing_ = value; }
		}

		/// <summary>Gets or sets the grid flags.</summary>
		internal FontDecorationFlags GridFlags
		{
			get { return gridFlags_; }
			set { gridFlags_ = value; }
		}

		/// <summary>Gets or sets the number of minor grid lines per major grid line.</summary>
		public short MinorGridLinesPerMajorGridLine
		{
			get { return minorGridLinesPerMajorGridLine_; }
			set { minorGridLinesPerMajorGridLine_ = value; }
		}

		/// <summary>Gets or sets whether snapping is on.</summary>
		public bool Snap
		{
			get { return snap_; }
			set { snap_ = value; }
		}

		/// <summary>Gets or sets the snap style.</summary>
		public SnapStyle SnapStyle
		{
			get { return snapStyle_; }
			set { snapStyle_ = value; }
		}

		/// <summary>Gets or sets the isometric plane of snapping.</summary>
		public short SnapIsoPair
		{
			get { return snapIsoPair_; }
			set { snapIsoPair_ = value; }
		}

		/// <summary>Gets or sets the snap rotation in radians.</summary>
		public double SnapRotationAngle
		{
			get { return snapRotationAngle_; }
			set { snapRotationAngle_ = value; }
		}

		/// <summary>Gets or sets the snap base point.</summary>
		public Point2D SnapBasePoint
		{
			get { return snapBasePoint_; }
			set { snapBasePoint_ = value; }
		}

		/// <summary>Gets or sets the snap spacing.</summary>
		public Vector2D SnapSpacing
		{
			get { return snapSpacing_; }
			set { snapSpacing_ = value; }
		}

		/// <summary>Gets or sets whether the viewport keeps its own coordinate system.</summary>
		public bool UcsPerViewport
		{
			get { return ucsPerViewport_; }
			set { ucsPerViewport_ = value; }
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

		/// <summary>Gets or sets whether the coordinate system follows the view.</summary>
		public bool FollowUCS
		{
			get { return ( viewMode_ & ViewMode.UcsFollow ) != 0; }
			set { viewMode_ = value ? viewMode_ | ViewMode.UcsFollow : viewMode_ & ~ViewMode.UcsFollow; }
		}

		/// <summary>Gets or sets the sun (its name in the DXF reader).</summary>
		public DxfSun SunDefinition
		{
			get { return Sun; }
			set { Sun = value; }
		}

		/// <summary>Sets the zoom percentage of circles as read from a file.</summary>
		public void SetCircleZoomPercent( short percent )
		{
			circleZoomPercent_ = percent;
		}

		/// <summary>
		/// Returns the clone of this record in <paramref name="cloneContext"/>.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfVPort clone = (DxfVPort)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfVPort();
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
			DxfVPort source = (DxfVPort)from;
			center_ = source.center_;
			height_ = source.height_;
			aspectRatio_ = source.aspectRatio_;
			bottomLeft_ = source.bottomLeft_;
			topRight_ = source.topRight_;
			circleZoomPercent_ = source.circleZoomPercent_;
			fastZoomPercent_ = source.fastZoomPercent_;
			displayUcs_ = source.displayUcs_;
			ucsIcon_ = source.ucsIcon_;
			iconFlags_ = source.iconFlags_;
			showGrid_ = source.showGrid_;
			gridSpacing_ = source.gridSpacing_;
			gridFlags_ = source.gridFlags_;
			minorGridLinesPerMajorGridLine_ = source.minorGridLinesPerMajorGridLine_;
			snap_ = source.snap_;
			snapStyle_ = source.snapStyle_;
			snapIsoPair_ = source.snapIsoPair_;
			snapRotationAngle_ = source.snapRotationAngle_;
			snapBasePoint_ = source.snapBasePoint_;
			snapSpacing_ = source.snapSpacing_;
			ucsPerViewport_ = source.ucsPerViewport_;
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

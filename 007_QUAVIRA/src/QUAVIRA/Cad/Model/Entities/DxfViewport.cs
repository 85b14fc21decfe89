using System.Collections.Generic;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Viewport entity.
	/// </summary>
	public partial class DxfViewport : DxfEntity
	{
		/// <summary>
		/// Gets or sets the ambient light color.
		/// </summary>
		public Color AmbientLightColor
		{
			get => ambientLightColor_;
			set => ambientLightColor_ = value;
		}

		/// <summary>
		/// Gets or sets the back clip plane z value.
		/// </summary>
		public double BackClipPlaneZValue
		{
			get => backClipPlaneZValue_;
			set => backClipPlaneZValue_ = value;
		}

		/// <summary>
		/// Gets or sets the back clipping active.
		/// </summary>
		public bool BackClippingActive
		{
			get => backClippingActive_;
			set => backClippingActive_ = value;
		}

		/// <summary>
		/// Gets or sets the brightness.
		/// </summary>
		public double Brightness
		{
			get => brightness_;
			set => brightness_ = value;
		}

		/// <summary>
		/// Gets or sets the center.
		/// </summary>
		public Point3D Center
		{
			get => center_;
			set => center_ = value;
		}

		/// <summary>
		/// Gets or sets the circle zoom percentage.
		/// </summary>
		public short CircleZoomPercentage
		{
			get => circleZoomPercentage_;
			set => circleZoomPercentage_ = value;
		}

		/// <summary>
		/// Gets or sets the clipping boundary entity.
		/// </summary>
		public DxfEntity ClippingBoundaryEntity
		{
			get => clippingBoundaryEntity_;
			set => clippingBoundaryEntity_ = value;
		}

		/// <summary>
		/// Gets or sets the constrast.
		/// </summary>
		public double Constrast
		{
			get => constrast_;
			set => constrast_ = value;
		}

		/// <summary>
		/// Gets or sets the default lighting type.
		/// </summary>
		public LightingType DefaultLightingType
		{
			get => defaultLightingType_;
			set => defaultLightingType_ = value;
		}

		/// <summary>
		/// Gets or sets the direction.
		/// </summary>
		public Vector3D Direction
		{
			get => direction_;
			set => direction_ = value;
		}

		/// <summary>
		/// Gets or sets the disabled.
		/// </summary>
		public bool Disabled
		{
			get => disabled_;
			set => disabled_ = value;
		}

		/// <summary>
		/// Gets or sets the display ucs icon.
		/// </summary>
		public bool DisplayUcsIcon
		{
			get => displayUcsIcon_;
			set => displayUcsIcon_ = value;
		}

		/// <summary>
		/// Gets or sets the front clip plane z value.
		/// </summary>
		public double FrontClipPlaneZValue
		{
			get => frontClipPlaneZValue_;
			set => frontClipPlaneZValue_ = value;
		}

		/// <summary>
		/// Gets or sets the front clipping active.
		/// </summary>
		public bool FrontClippingActive
		{
			get => frontClippingActive_;
			set => frontClippingActive_ = value;
		}

		/// <summary>
		/// Gets the frozen layers.
		/// </summary>
		public List<DxfLayer> FrozenLayers
		{
			get => frozenLayers_;
		}

		/// <summary>
		/// Gets or sets the grid spacing.
		/// </summary>
		public Vector2D GridSpacing
		{
			get => gridSpacing_;
			set => gridSpacing_ = value;
		}

		/// <summary>
		/// Gets or sets the id.
		/// </summary>
		public short Id
		{
			get => id_;
			set => id_ = value;
		}

		/// <summary>
		/// Gets or sets the lens length.
		/// </summary>
		public double LensLength
		{
			get => lensLength_;
			set => lensLength_ = value;
		}

		/// <summary>
		/// Gets or sets the major grid line frequency.
		/// </summary>
		public short MajorGridLineFrequency
		{
			get => majorGridLineFrequency_;
			set => majorGridLineFrequency_ = value;
		}

		/// <summary>
		/// Gets or sets the model space visible.
		/// </summary>
		public bool ModelSpaceVisible
		{
			get => modelSpaceVisible_;
			set => modelSpaceVisible_ = value;
		}

		/// <summary>
		/// Gets or sets the persistent reactor count.
		/// </summary>
		public int PersistentReactorCount
		{
			get => persistentReactorCount_;
			set => persistentReactorCount_ = value;
		}

		/// <summary>
		/// Gets or sets the perspective mode.
		/// </summary>
		public bool PerspectiveMode
		{
			get => perspectiveMode_;
			set => perspectiveMode_ = value;
		}

		/// <summary>
		/// Gets or sets the plot style sheet name.
		/// </summary>
		public string PlotStyleSheetName
		{
			get => plotStyleSheetName_;
			set => plotStyleSheetName_ = value;
		}

		/// <summary>
		/// Gets or sets the render mode.
		/// </summary>
		public RenderMode RenderMode
		{
			get => renderMode_;
			set => renderMode_ = value;
		}

		/// <summary>
		/// Gets or sets the shade plot mode.
		/// </summary>
		public ShadePlotMode ShadePlotMode
		{
			get => shadePlotMode_;
			set => shadePlotMode_ = value;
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
		/// Gets or sets the snap angle.
		/// </summary>
		public double SnapAngle
		{
			get => snapAngle_;
			set => snapAngle_ = value;
		}

		/// <summary>
		/// Gets or sets the snap base point.
		/// </summary>
		public Point2D SnapBasePoint
		{
			get => snapBasePoint_;
			set => snapBasePoint_ = value;
		}

		/// <summary>
		/// Gets or sets the snap spacing.
		/// </summary>
		public Vector2D SnapSpacing
		{
			get => snapSpacing_;
			set => snapSpacing_ = value;
		}

		/// <summary>
		/// Gets or sets the status.
		/// </summary>
		public short Status
		{
			get => status_;
			set => status_ = value;
		}

		/// <summary>
		/// Gets or sets the status flags.
		/// </summary>
		public ViewportStatusFlags StatusFlags
		{
			get => statusFlags_;
			set => statusFlags_ = value;
		}

		/// <summary>
		/// Gets or sets the sun.
		/// </summary>
		public DxfSun Sun
		{
			get => sun_;
			set => sun_ = value;
		}

		/// <summary>
		/// Gets or sets the target.
		/// </summary>
		public Point3D Target
		{
			get => target_;
			set => target_ = value;
		}

		/// <summary>
		/// Gets or sets the twist angle.
		/// </summary>
		public double TwistAngle
		{
			get => twistAngle_;
			set => twistAngle_ = value;
		}

		/// <summary>
		/// Gets or sets the ucs.
		/// </summary>
		public DxfUcs Ucs
		{
			get => ucs_;
			set => ucs_ = value;
		}

		/// <summary>
		/// Gets or sets the ucs orthographic type.
		/// </summary>
		public OrthographicType UcsOrthographicType
		{
			get => ucsOrthographicType_;
			set => ucsOrthographicType_ = value;
		}

		/// <summary>
		/// Gets or sets the ucs per viewport.
		/// </summary>
		public bool UcsPerViewport
		{
			get => ucsPerViewport_;
			set => ucsPerViewport_ = value;
		}

		/// <summary>
		/// Gets or sets the use default lighting.
		/// </summary>
		public bool UseDefaultLighting
		{
			get => useDefaultLighting_;
			set => useDefaultLighting_ = value;
		}

		/// <summary>
		/// Gets or sets the view center.
		/// </summary>
		public Point2D ViewCenter
		{
			get => viewCenter_;
			set => viewCenter_ = value;
		}

		/// <summary>
		/// Gets or sets the view height.
		/// </summary>
		public double ViewHeight
		{
			get => viewHeight_;
			set => viewHeight_ = value;
		}

		/// <summary>
		/// Gets or sets the viewport entity header.
		/// </summary>
		public DxfViewportEntityHeader ViewportEntityHeader
		{
			get => viewportEntityHeader_;
			set => viewportEntityHeader_ = value;
		}

		/// <summary>
		/// Gets or sets the visual style.
		/// </summary>
		public DxfVisualStyle VisualStyle
		{
			get => visualStyle_;
			set => visualStyle_ = value;
		}

		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "VIEWPORT";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbViewport";

		/// <summary>
		/// Lets <paramref name="visitor"/> visit this entity.
		/// </summary>
		public override void Accept( IEntityVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Creates a deep copy of this entity.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfViewport clone = (DxfViewport)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfViewport();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfViewport other = (DxfViewport)from;
			ambientLightColor_ = other.ambientLightColor_;
			backClipPlaneZValue_ = other.backClipPlaneZValue_;
			backClippingActive_ = other.backClippingActive_;
			brightness_ = other.brightness_;
			center_ = other.center_;
			circleZoomPercentage_ = other.circleZoomPercentage_;
			clippingBoundaryEntity_ = other.clippingBoundaryEntity_;
			constrast_ = other.constrast_;
			defaultLightingType_ = other.defaultLightingType_;
			direction_ = other.direction_;
			disabled_ = other.disabled_;
			displayUcsIcon_ = other.displayUcsIcon_;
			frontClipPlaneZValue_ = other.frontClipPlaneZValue_;
			frontClippingActive_ = other.frontClippingActive_;
			gridSpacing_ = other.gridSpacing_;
			id_ = other.id_;
			lensLength_ = other.lensLength_;
			majorGridLineFrequency_ = other.majorGridLineFrequency_;
			modelSpaceVisible_ = other.modelSpaceVisible_;
			persistentReactorCount_ = other.persistentReactorCount_;
			perspectiveMode_ = other.perspectiveMode_;
			plotStyleSheetName_ = other.plotStyleSheetName_;
			renderMode_ = other.renderMode_;
			shadePlotMode_ = other.shadePlotMode_;
			size_ = other.size_;
			snapAngle_ = other.snapAngle_;
			snapBasePoint_ = other.snapBasePoint_;
			snapSpacing_ = other.snapSpacing_;
			status_ = other.status_;
			statusFlags_ = other.statusFlags_;
			sun_ = other.sun_;
			target_ = other.target_;
			twistAngle_ = other.twistAngle_;
			ucs_ = other.ucs_;
			ucsOrthographicType_ = other.ucsOrthographicType_;
			ucsPerViewport_ = other.ucsPerViewport_;
			useDefaultLighting_ = other.useDefaultLighting_;
			viewCenter_ = other.viewCenter_;
			viewHeight_ = other.viewHeight_;
			viewportEntityHeader_ = other.viewportEntityHeader_;
			visualStyle_ = other.visualStyle_;
			frozenLayers_.Clear();
			frozenLayers_.AddRange( other.frozenLayers_ );
		}

		Color ambientLightColor_;
		double backClipPlaneZValue_;
		bool backClippingActive_;
		double brightness_;
		Point3D center_;
		short circleZoomPercentage_;
		DxfEntity clippingBoundaryEntity_;
		double constrast_;
		LightingType defaultLightingType_;
		Vector3D direction_ = Vector3D.ZAxis;
		bool disabled_;
		bool displayUcsIcon_;
		double frontClipPlaneZValue_;
		bool frontClippingActive_;
		readonly List<DxfLayer> frozenLayers_ = new List<DxfLayer>();
		Vector2D gridSpacing_;
		short id_;
		double lensLength_;
		short majorGridLineFrequency_;
		bool modelSpaceVisible_;
		int persistentReactorCount_;
		bool perspectiveMode_;
		string plotStyleSheetName_;
		RenderMode renderMode_;
		ShadePlotMode shadePlotMode_;
		Size2D size_;
		double snapAngle_;
		Point2D snapBasePoint_;
		Vector2D snapSpacing_;
		short status_;
		ViewportStatusFlags statusFlags_;
		DxfSun sun_;
		Point3D target_;
		double twistAngle_;
		DxfUcs ucs_;
		OrthographicType ucsOrthographicType_;
		bool ucsPerViewport_;
		bool useDefaultLighting_;
		Point2D viewCenter_;
		double viewHeight_;
		DxfViewportEntityHeader viewportEntityHeader_;
		DxfVisualStyle visualStyle_;
	}
}

using System.Collections.Generic;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// A layout: the model space or a sheet of paper space, with its plot settings, its block, its
	/// entities and its viewports.
	/// </summary>
	public class DxfLayout : DxfPlotSettings, INamedObject
	{
		/// <summary>
		/// The name of the model space layout.
		/// </summary>
		public const string ModelLayoutName = "Model";

		private string name_;
		private int tabOrder_;
		private LayoutOptions options_ = LayoutOptions.PaperSpaceLinetypeScaling;
		private Rectangle2D limits_ = new Rectangle2D( 0, 0, 12, 9 );
		private Point3D insertionBasePoint_;
		private OrthographicType ucsOrthographicType_;
		private Point3D minExtents_;
		private Point3D maxExtents_;
		private DxfUcs ucs_ = new DxfUcs();
		private DxfObjectReference ownerBlockRef_ = DxfObjectReference.Null;
		private DxfObjectReference lastActiveViewportRef_ = DxfObjectReference.Null;
		private DxfEntityCollection entities_;
		private readonly List<DxfViewport> viewports_ = new List<DxfViewport>();

		/// <summary>
		/// Initializes a layout without a name.
		/// </summary>
		public DxfLayout()
		{
		}

		/// <summary>
		/// Initializes a layout with the specified name.
		/// </summary>
		public DxfLayout( string name )
		{
			name_ = name;
		}

		/// <summary>Gets or sets the name, the text of the layout's tab.</summary>
		public string Name
		{
			get { return name_; }
			set { name_ = value; }
		}

		/// <summary>Gets or sets the place of the layout's tab; the model layout is 0.</summary>
		public int TabOrder
		{
			get { return tabOrder_; }
			set { tabOrder_ = value; }
		}

		/// <summary>Gets or sets the layout options.</summary>
		public LayoutOptions Options
		{
			get { return options_; }
			set { options_ = value; }
		}

		/// <summary>Gets or sets the limits of the layout.</summary>
		public Rectangle2D Limits
		{
			get { return limits_; }
			set { limits_ = value; }
		}

		/// <summary>Gets or sets the insertion base point.</summary>
		public Point3D InsertionBasePoint
		{
			get { return insertionBasePoint_; }
			set { insertionBasePoint_ = value; }
		}

		/// <summary>Gets or sets the orthographic type of the layout's coordinate system.</summary>
		public OrthographicType UcsOrthographicType
		{
			get { return ucsOrthographicType_; }
			set { ucsOrthographicType_ = value; }
		}

		/// <summary>Gets or sets the lower corner of the extents.</summary>
		public Point3D MinExtents
		{
			get { return minExtents_; }
			set { minExtents_ = value; }
		}

		/// <summary>Gets or sets the upper corner of the extents.</summary>
		public Point3D MaxExtents
		{
			get { return maxExtents_; }
			set { maxExtents_ = value; }
		}

		/// <summary>Gets or sets the coordinate system of the layout.</summary>
		public DxfUcs Ucs
		{
			get { return ucs_; }
			set { ucs_ = value ?? new DxfUcs(); }
		}

		/// <summary>
		/// Gets or sets the block that holds the layout's entities; setting it makes this the
		/// block's layout.
		/// </summary>
		public DxfBlock OwnerBlock
		{
			get { return (DxfBlock)ownerBlockRef_.Value; }
			set
			{
				ownerBlockRef_ = DxfObjectReference.GetReference( value );
				if ( value != null )
					value.Layout = this;
			}
		}

		/// <summary>Gets or sets the viewport that was active when the layout was last shown.</summary>
		public DxfViewport LastActiveViewport
		{
			get { return (DxfViewport)lastActiveViewportRef_.Value; }
			set { lastActiveViewportRef_ = DxfObjectReference.GetReference( value ); }
		}

		/// <summary>
		/// Gets the entities of the layout: those of its block, or those set by
		/// <see cref="SetEntities"/>.
		/// </summary>
		public DxfEntityCollection Entities
		{
			get
			{
				if ( entities_ == null && OwnerBlock != null )
					return OwnerBlock.Entities;
				return entities_;
			}
		}

		/// <summary>Gets the paper space viewports of the layout.</summary>
		public List<DxfViewport> Viewports
		{
			get { return viewports_; }
		}

		/// <summary>Gets whether this is a paper space layout, not the model layout.</summary>
		public bool PaperSpace
		{
			get { return !string.Equals( name_, ModelLayoutName, System.StringComparison.OrdinalIgnoreCase ); }
		}

		/// <summary>Gets whether line types are scaled in paper space.</summary>
		public bool PaperSpaceLinetypeScalingEnabled
		{
			get { return ( options_ & LayoutOptions.PaperSpaceLinetypeScaling ) != 0; }
		}

		/// <summary>
		/// Makes <paramref name="entities"/> the entities of the layout; with
		/// <paramref name="collectViewports"/> the viewports among them become its viewports.
		/// </summary>
		public void SetEntities( DxfEntityCollection entities, bool collectViewports )
		{
			entities_ = entities;
			if ( collectViewports )
			{
				viewports_.Clear();
				foreach ( DxfEntity entity in entities )
				{
					DxfViewport viewport = entity as DxfViewport;
					if ( viewport != null )
						viewports_.Add( viewport );
				}
			}
		}

		/// <summary>
		/// Makes the layout's block the owner of each entity of the layout.
		/// </summary>
		public void AssociateEntitiesWithLayout()
		{
			DxfEntityCollection entities = Entities;
			if ( OwnerBlock == null || entities == null )
				return;
			foreach ( DxfEntity entity in entities )
				entity.SetOwnerObjectSoftReference( OwnerBlock );
		}

		/// <summary>Returns "LAYOUT".</summary>
		public override string ObjectType
		{
			get { return "LAYOUT"; }
		}

		/// <summary>Returns "AcDbLayout".</summary>
		public override string AcClass
		{
			get { return "AcDbLayout"; }
		}

		/// <summary>Calls visitor.Visit(this).</summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Returns the clone of this layout in <paramref name="cloneContext"/>.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfLayout clone = (DxfLayout)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfLayout();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// The drawables of the entities of the layout, in their order.
		/// </summary>
		public Drawing.IDrawable Draw( Drawing.DrawContext.Wireframe context, Drawing.Wireframe.DrawableStore drawableStore )
		{
			Drawing.Wireframe.DrawableList drawables = new Drawing.Wireframe.DrawableList();
			if ( Entities != null )
			{
				foreach ( DxfEntity entity in Entities )
					drawables.Add( entity.Draw( context, drawableStore ) );
			}
			return drawables;
		}

		/// <summary>
		/// The area of the layout that is plotted: its limits.
		/// </summary>
		public Bounds3D GetPlotAreaBounds()
		{
			Bounds3D bounds = new Bounds3D();
			bounds.Update( new Point3D( limits_.X1, limits_.Y1, 0 ) );
			bounds.Update( new Point3D( limits_.X2, limits_.Y2, 0 ) );
			return bounds;
		}

		/// <summary>
		/// The length in layout units (the paper's millimetres or inches) of one line weight unit,
		/// a hundredth of a millimetre.
		/// </summary>
		public double GetLineWeightUnitsToLayoutUnits()
		{
			return PlotPaperUnits == PlotPaperUnits.Inches ? 0.01 / 25.4 : 0.01;
		}

		/// <summary>
		/// Copies the layout properties of <paramref name="from"/>; its block and viewports are
		/// cloned.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfLayout source = (DxfLayout)from;
			name_ = source.name_;
			tabOrder_ = source.tabOrder_;
			options_ = source.options_;
			limits_ = source.limits_;
			insertionBasePoint_ = source.insertionBasePoint_;
			ucsOrthographicType_ = source.ucsOrthographicType_;
			minExtents_ = source.minExtents_;
			maxExtents_ = source.maxExtents_;
			ucs_ = (DxfUcs)source.ucs_.Clone( cloneContext );
			OwnerBlock = (DxfBlock)cloneContext.Clone( source.OwnerBlock );
			LastActiveViewport = (DxfViewport)cloneContext.Clone( source.LastActiveViewport );
			viewports_.Clear();
			foreach ( DxfViewport viewport in source.viewports_ )
				viewports_.Add( (DxfViewport)cloneContext.Clone( viewport ) );
		}
	}
}

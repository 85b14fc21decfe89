using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Base class of every graphical entity: its layer, line type and line type scale, colour,
	/// line weight, transparency, visibility and paper space flag.
	/// </summary>
	public abstract partial class DxfEntity : DxfHandledObject
	{
		private DxfLayer layer_;
		private DxfLineType lineType_;
		private double lineTypeScale_ = 1.0;
		private EntityColor color_ = EntityColor.ByLayer;
		private DxfColor dxfColor_;
		private short lineWeight_ = global::QUAVIRA.Cad.Model.LineWeight.ByLayer;
		private Transparency transparency_ = Transparency.ByLayer;
		private bool visible_ = true;
		private bool paperSpace_;

		protected DxfEntity()
		{
		}

		/// <summary>
		/// The type of the entity as DXF and DWG name it, such as "LINE".
		/// </summary>
		public abstract override string EntityType
		{
			get;
		}

		/// <summary>
		/// The class name of the entity's own data in DXF, such as "AcDbLine".
		/// </summary>
		public abstract string AcClass
		{
			get;
		}

		/// <summary>
		/// Calls the visitor's overload for this entity's type.
		/// </summary>
		public abstract void Accept( IEntityVisitor visitor );

		/// <summary>
		/// The layer, or null until the entity gets one.
		/// </summary>
		public DxfLayer Layer
		{
			get { return layer_; }
			set { layer_ = value; }
		}

		/// <summary>
		/// The line type; null or the model's ByLayer line type take the layer's.
		/// </summary>
		public DxfLineType LineType
		{
			get { return lineType_; }
			set { lineType_ = value; }
		}

		/// <summary>
		/// The scale of the line type pattern, 1 by default.
		/// </summary>
		public double LineTypeScale
		{
			get { return lineTypeScale_; }
			set { lineTypeScale_ = value; }
		}

		/// <summary>
		/// The colour, by layer by default.
		/// </summary>
		public EntityColor Color
		{
			get { return color_; }
			set { color_ = value; }
		}

		/// <summary>
		/// A colour book colour that the entity uses, or null; setting one sets
		/// <see cref="Color"/> to its value too.
		/// </summary>
		public DxfColor DxfColor
		{
			get { return dxfColor_; }
			set
			{
				dxfColor_ = value;
				if ( value != null )
				{
					color_ = EntityColor.CreateFrom( value.Color );
				}
			}
		}

		/// <summary>
		/// Sets the colour.
		/// </summary>
		public void SetColor( EntityColor color )
		{
			color_ = color;
		}

		/// <summary>
		/// The material, or null for the layer's.
		/// </summary>
		public DxfMaterial Material { get; set; }

		/// <summary>
		/// The plot style name object, or null for the layer's.
		/// </summary>
		public DxfPlaceHolder PlotStyle { get; set; }

		/// <summary>
		/// The line weight in hundredths of a millimetre, or one of the <see cref="LineWeight"/>
		/// codes; by layer by default.
		/// </summary>
		public short LineWeight
		{
			get { return lineWeight_; }
			set { lineWeight_ = value; }
		}

		/// <summary>
		/// The transparency, by layer by default.
		/// </summary>
		public Transparency Transparency
		{
			get { return transparency_; }
			set { transparency_ = value; }
		}

		/// <summary>
		/// False when the entity is hidden.
		/// </summary>
		public bool Visible
		{
			get { return visible_; }
			set { visible_ = value; }
		}

		/// <summary>
		/// True when the entity lies in paper space.
		/// </summary>
		public bool PaperSpace
		{
			get { return paperSpace_; }
			set { paperSpace_ = value; }
		}

		/// <summary>
		/// True when the entity lies in paper space, or is written in a paper space block.
		/// </summary>
		public bool IsInPaperSpace( bool inPaperSpaceBlock )
		{
			return paperSpace_ || inPaperSpaceBlock;
		}

		/// <summary>
		/// True when the entity is written for the model's version.
		/// </summary>
		public bool ShouldWrite( DxfModel model )
		{
			return IsEnabledInHeader( model );
		}

		/// <summary>
		/// Copies the common entity properties; the layer, line type and colour book colour are
		/// resolved in the target model.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfEntity entity = (DxfEntity)from;
			layer_ = CloneResolver.ResolveLayer( cloneContext, entity.layer_ );
			lineType_ = CloneResolver.ResolveLineType( cloneContext, entity.lineType_ );
			lineTypeScale_ = entity.lineTypeScale_;
			color_ = entity.color_;
			dxfColor_ = CloneResolver.ResolveColor( cloneContext, entity.dxfColor_ );
			lineWeight_ = entity.lineWeight_;
			transparency_ = entity.transparency_;
			Material = CloneResolver.ResolveMaterial( cloneContext, entity.Material );
			PlotStyle = CloneResolver.ResolvePlaceHolder( cloneContext, entity.PlotStyle );
			visible_ = entity.visible_;
			paperSpace_ = entity.paperSpace_;
		}
	}
}

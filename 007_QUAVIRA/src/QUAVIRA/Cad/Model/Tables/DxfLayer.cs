using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// A layer: a named group of entities that share its colour, line type and line weight when
	/// they are set to "by layer", and that can be switched off, frozen or locked together.
	/// </summary>
	public partial class DxfLayer : DxfTableRecord
	{
		private Color color_ = Color.CreateFromColorIndex( 7 );
		private DxfObjectReference lineTypeRef_ = DxfObjectReference.Null;
		private short lineWeight_ = QUAVIRA.Cad.Model.LineWeight.Standard;
		private bool enabled_ = true;
		private bool frozen_;
		private bool locked_;
		private bool plotEnabled_ = true;

		/// <summary>
		/// Initializes a layer without a name.
		/// </summary>
		public DxfLayer()
		{
		}

		/// <summary>
		/// Initializes a layer with the specified name.
		/// </summary>
		public DxfLayer( string name )
			: base( name )
		{
		}

		/// <summary>
		/// Gets or sets the colour of the entities on this layer whose colour is "by layer".
		/// </summary>
		public Color Color
		{
			get { return color_; }
			set { color_ = value; }
		}

		/// <summary>
		/// Gets or sets the line type of the entities on this layer whose line type is "by layer";
		/// null draws them continuous.
		/// </summary>
		public DxfLineType LineType
		{
			get { return (DxfLineType)lineTypeRef_.Value; }
			set { lineTypeRef_ = DxfObjectReference.GetReference( value ); }
		}

		/// <summary>
		/// Gets or sets the line weight in 1/100 mm, or one of the <see cref="QUAVIRA.Cad.Model.LineWeight"/>
		/// codes.
		/// </summary>
		public short LineWeight
		{
			get { return lineWeight_; }
			set { lineWeight_ = value; }
		}

		/// <summary>
		/// Gets or sets whether the layer is on. The entities of a layer that is off are not shown.
		/// </summary>
		public bool Enabled
		{
			get { return enabled_; }
			set { enabled_ = value; }
		}

		/// <summary>
		/// Gets or sets whether the layer is frozen. The entities of a frozen layer are not shown.
		/// </summary>
		public bool Frozen
		{
			get { return frozen_; }
			set { frozen_ = value; }
		}

		/// <summary>
		/// Returns the clone of this layer in <paramref name="cloneContext"/>, creating it if needed.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfLayer clone = (DxfLayer)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfLayer();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the properties of <paramref name="from"/>; its line type is resolved in the target
		/// model.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfLayer layer = (DxfLayer)from;
			color_ = layer.color_;
			LineType = CloneResolver.ResolveLineType( cloneContext, layer.LineType );
			lineWeight_ = layer.lineWeight_;
			enabled_ = layer.enabled_;
			frozen_ = layer.frozen_;
			locked_ = layer.locked_;
			plotEnabled_ = layer.plotEnabled_;
		}
	}
}

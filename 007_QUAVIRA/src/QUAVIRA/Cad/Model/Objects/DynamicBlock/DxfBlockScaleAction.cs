namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Scale action of a dynamic block.
	/// </summary>
	public partial class DxfBlockScaleAction : DxfBlockBasePointAction
	{
		/// <summary>
		/// Gets or sets the action connections.
		/// </summary>
		public DxfConnectionPoint[] ActionConnections
		{
			get => actionConnections_;
			set => actionConnections_ = value;
		}

		/// <summary>
		/// Gets or sets the scale type.
		/// </summary>
		public DxfBlockAction.ScaleTypeXY ScaleType
		{
			get => scaleType_;
			set => scaleType_ = value;
		}

		/// <summary>
		/// Lets <paramref name="visitor"/> visit this object.
		/// </summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Creates a deep copy of this object.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfBlockScaleAction clone = (DxfBlockScaleAction)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockScaleAction();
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
			DxfBlockScaleAction other = (DxfBlockScaleAction)from;
			actionConnections_ = other.actionConnections_;
			scaleType_ = other.scaleType_;
		}

		DxfConnectionPoint[] actionConnections_;
		DxfBlockAction.ScaleTypeXY scaleType_;
	}
}

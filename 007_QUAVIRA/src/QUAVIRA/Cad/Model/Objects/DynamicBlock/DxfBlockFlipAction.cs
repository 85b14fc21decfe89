namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Flip action of a dynamic block.
	/// </summary>
	public partial class DxfBlockFlipAction : DxfBlockAction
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
			DxfBlockFlipAction clone = (DxfBlockFlipAction)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockFlipAction();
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
			DxfBlockFlipAction other = (DxfBlockFlipAction)from;
			actionConnections_ = other.actionConnections_;
		}

		DxfConnectionPoint[] actionConnections_;
	}
}

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Rotate action of a dynamic block.
	/// </summary>
	public partial class DxfBlockRotateAction : DxfBlockBasePointAction
	{
		/// <summary>
		/// Gets or sets the action connection.
		/// </summary>
		public DxfConnectionPoint ActionConnection
		{
			get => actionConnection_;
			set => actionConnection_ = value;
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
			DxfBlockRotateAction clone = (DxfBlockRotateAction)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockRotateAction();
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
			DxfBlockRotateAction other = (DxfBlockRotateAction)from;
			actionConnection_ = other.actionConnection_;
		}

		DxfConnectionPoint actionConnection_;
	}
}

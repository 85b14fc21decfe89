namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Polar grip of a dynamic block.
	/// </summary>
	public partial class DxfBlockPolarGrip : DxfBlockGrip
	{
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
			DxfBlockPolarGrip clone = (DxfBlockPolarGrip)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockPolarGrip();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// XY grip of a dynamic block.
	/// </summary>
	public partial class DxfBlockXYGrip : DxfBlockGrip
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
			DxfBlockXYGrip clone = (DxfBlockXYGrip)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockXYGrip();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}

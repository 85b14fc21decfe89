namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Visibility grip of a dynamic block.
	/// </summary>
	public partial class DxfBlockVisibilityGrip : DxfBlockGrip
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
			DxfBlockVisibilityGrip clone = (DxfBlockVisibilityGrip)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockVisibilityGrip();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Horizontal constraint parameter.
	/// </summary>
	public partial class DxfBlockHorizontalConstraintParameter : DxfBlockLinearConstraintParameter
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
			DxfBlockHorizontalConstraintParameter clone = (DxfBlockHorizontalConstraintParameter)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockHorizontalConstraintParameter();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}

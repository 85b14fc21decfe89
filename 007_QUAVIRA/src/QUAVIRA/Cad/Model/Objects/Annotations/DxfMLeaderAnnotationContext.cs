namespace QUAVIRA.Cad.Model.Objects.Annotations
{
	/// <summary>
	/// Multileader annotation context.
	/// </summary>
	public partial class DxfMLeaderAnnotationContext : DxfMLeaderObjectContextData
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
			DxfMLeaderAnnotationContext clone = (DxfMLeaderAnnotationContext)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfMLeaderAnnotationContext();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}

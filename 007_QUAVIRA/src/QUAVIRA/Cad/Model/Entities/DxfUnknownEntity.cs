namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Placeholder for an entity record of an unknown type while it is skipped.
	/// </summary>
	public partial class DxfUnknownEntity : DxfEntity
	{
		/// <summary>
		/// Lets <paramref name="visitor"/> visit this entity.
		/// </summary>
		public override void Accept( IEntityVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Creates a deep copy of this entity.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfUnknownEntity clone = (DxfUnknownEntity)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfUnknownEntity();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}

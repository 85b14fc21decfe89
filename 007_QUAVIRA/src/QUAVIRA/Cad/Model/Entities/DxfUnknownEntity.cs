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
			// The visitors have no case for an entity whose type this library doesn't know.
		}

		/// <summary>
		/// The type name of the entity's class as the file gave it.
		/// </summary>
		public override string EntityType => Class == null ? string.Empty : Class.DxfName;

		/// <summary>
		/// The subclass name of the entity's class as the file gave it.
		/// </summary>
		public override string AcClass => Class == null ? string.Empty : Class.CPlusPlusClassName;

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

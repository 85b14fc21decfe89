namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Marks the end of the sub-entities of a polyline or a block reference.
	/// </summary>
	public partial class DxfSequenceEnd : DxfEntity
	{
		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "SEQEND";

		/// <summary>
		/// The subclass marker: a sequence end has none of its own beyond the entity's.
		/// </summary>
		public override string AcClass => "AcDbEntity";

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
			DxfSequenceEnd clone = (DxfSequenceEnd)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfSequenceEnd();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}

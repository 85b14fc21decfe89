namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Table entity: a block reference whose block shows the table's cells.
	/// </summary>
	public partial class DxfTable : DxfInsertBase
	{
		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "ACAD_TABLE";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbTable";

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
			DxfTable clone = (DxfTable)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfTable();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}

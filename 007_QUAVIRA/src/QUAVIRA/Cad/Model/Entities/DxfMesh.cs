namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Subdivision mesh entity.
	/// </summary>
	public partial class DxfMesh : DxfEntity
	{
		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "MESH";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbSubDMesh";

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
			DxfMesh clone = (DxfMesh)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfMesh();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Multileader entity.
	/// </summary>
	public partial class DxfMLeader : DxfEntity
	{
		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "MULTILEADER";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbMLeader";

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
			DxfMLeader clone = (DxfMLeader)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfMLeader();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}

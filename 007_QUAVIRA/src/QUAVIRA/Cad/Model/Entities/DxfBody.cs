namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Body entity.
	/// </summary>
	public partial class DxfBody : DxfModelerGeometry
	{
		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "BODY";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBody";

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
			DxfBody clone = (DxfBody)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBody();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}

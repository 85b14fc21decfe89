namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Region entity.
	/// </summary>
	public partial class DxfRegion : DxfModelerGeometry
	{
		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "REGION";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbRegion";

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
			DxfRegion clone = (DxfRegion)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfRegion();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}

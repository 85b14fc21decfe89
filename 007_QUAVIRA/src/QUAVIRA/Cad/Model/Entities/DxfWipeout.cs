namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Wipeout entity: an area that hides what lies behind it.
	/// </summary>
	public partial class DxfWipeout : DxfRasterImage
	{
		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "WIPEOUT";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbWipeout";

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
			DxfWipeout clone = (DxfWipeout)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfWipeout();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}
	}
}

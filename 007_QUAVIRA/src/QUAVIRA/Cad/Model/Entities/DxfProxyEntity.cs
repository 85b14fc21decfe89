namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Proxy entity: an entity of a class this library does not know, kept as read.
	/// </summary>
	public partial class DxfProxyEntity : DxfEntity
	{
		/// <summary>
		/// Gets or sets the original custom object class.
		/// </summary>
		public DxfClass OriginalCustomObjectClass
		{
			get => originalCustomObjectClass_;
			set => originalCustomObjectClass_ = value;
		}

		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "ACAD_PROXY_ENTITY";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbProxyEntity";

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
			DxfProxyEntity clone = (DxfProxyEntity)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfProxyEntity();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfProxyEntity other = (DxfProxyEntity)from;
			originalCustomObjectClass_ = other.originalCustomObjectClass_;
			CopyDataFrom( other, cloneContext );
		}

		DxfClass originalCustomObjectClass_;
	}
}

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// 3D solid entity.
	/// </summary>
	public partial class Dxf3DSolid : DxfModelerGeometry
	{
		/// <summary>
		/// Gets or sets the history id.
		/// </summary>
		public ulong HistoryId
		{
			get => historyId_;
			set => historyId_ = value;
		}

		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "3DSOLID";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDb3dSolid";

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
			Dxf3DSolid clone = (Dxf3DSolid)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new Dxf3DSolid();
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
			Dxf3DSolid other = (Dxf3DSolid)from;
			historyId_ = other.historyId_;
		}

		ulong historyId_;
	}
}

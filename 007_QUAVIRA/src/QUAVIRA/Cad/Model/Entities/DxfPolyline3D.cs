namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// 3D polyline entity.
	/// </summary>
	public partial class DxfPolyline3D : DxfPolyline3DBase
	{
		/// <summary>
		/// Gets the vertices.
		/// </summary>
		public DxfVertex3DCollection Vertices
		{
			get => vertices_;
		}

		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "POLYLINE";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDb3dPolyline";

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
			DxfPolyline3D clone = (DxfPolyline3D)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfPolyline3D();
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
			DxfPolyline3D other = (DxfPolyline3D)from;
			CopyVertices( vertices_, other.vertices_, cloneContext );
		}

		readonly DxfVertex3DCollection vertices_ = new DxfVertex3DCollection();
	}
}

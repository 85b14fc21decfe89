namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Polygon mesh entity.
	/// </summary>
	public partial class DxfPolygonMesh : DxfPolygonMeshBase
	{
		/// <summary>
		/// Gets or sets the m vertex count.
		/// </summary>
		public ushort MVertexCount
		{
			get => mVertexCount_;
			set => mVertexCount_ = value;
		}

		/// <summary>
		/// Gets or sets the n vertex count.
		/// </summary>
		public ushort NVertexCount
		{
			get => nVertexCount_;
			set => nVertexCount_ = value;
		}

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
		public override string AcClass => "AcDbPolygonMesh";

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
			DxfPolygonMesh clone = (DxfPolygonMesh)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfPolygonMesh();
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
			DxfPolygonMesh other = (DxfPolygonMesh)from;
			mVertexCount_ = other.mVertexCount_;
			nVertexCount_ = other.nVertexCount_;
			CopyVertices( vertices_, other.vertices_, cloneContext );
		}

		ushort mVertexCount_;
		ushort nVertexCount_;
		readonly DxfVertex3DCollection vertices_ = new DxfVertex3DCollection();
	}
}

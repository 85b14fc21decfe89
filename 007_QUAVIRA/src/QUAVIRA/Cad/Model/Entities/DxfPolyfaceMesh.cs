using System.Collections.Generic;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Polyface mesh entity.
	/// </summary>
	public partial class DxfPolyfaceMesh : DxfPolylineBase
	{
		/// <summary>
		/// Gets the faces.
		/// </summary>
		public List<DxfMeshFace> Faces
		{
			get => faces_;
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
		public override string AcClass => "AcDbPolyFaceMesh";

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
			DxfPolyfaceMesh clone = (DxfPolyfaceMesh)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfPolyfaceMesh();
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
			DxfPolyfaceMesh other = (DxfPolyfaceMesh)from;
			CopyVertices( vertices_, other.vertices_, cloneContext );
			faces_.Clear();
			faces_.AddRange( other.faces_ );
		}

		readonly List<DxfMeshFace> faces_ = new List<DxfMeshFace>();
		readonly DxfVertex3DCollection vertices_ = new DxfVertex3DCollection();
	}
}

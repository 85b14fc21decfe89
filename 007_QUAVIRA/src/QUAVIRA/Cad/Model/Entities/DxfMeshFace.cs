using System.Collections.Generic;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// A face of a polyface mesh.
	/// </summary>
	public partial class DxfMeshFace : DxfEntity
	{
		/// <summary>
		/// A face corner: a vertex index and the visibility of the edge that starts there.
		/// </summary>
		public partial class Corner
		{
			/// <summary>
			/// Gets or sets the edge visible.
			/// </summary>
			public bool EdgeVisible
			{
				get => edgeVisible_;
				set => edgeVisible_ = value;
			}

			/// <summary>
			/// Gets or sets the vertex index.
			/// </summary>
			public int VertexIndex
			{
				get => vertexIndex_;
				set => vertexIndex_ = value;
			}

			bool edgeVisible_;
			int vertexIndex_;
		}

		/// <summary>
		/// Gets the corners.
		/// </summary>
		public List<DxfMeshFace.Corner> Corners
		{
			get => corners_;
		}

		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "VERTEX";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbFaceRecord";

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
			DxfMeshFace clone = (DxfMeshFace)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfMeshFace();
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
			DxfMeshFace other = (DxfMeshFace)from;
			corners_.Clear();
			corners_.AddRange( other.corners_ );
		}

		readonly List<DxfMeshFace.Corner> corners_ = new List<DxfMeshFace.Corner>();
	}
}

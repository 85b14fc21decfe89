namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfMeshFace
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfMeshFace()
		{
		}

		/// <summary>
		/// A triangle of the vertices with the given (zero-based) indices, its edges visible.
		/// </summary>
		public DxfMeshFace( short vertexIndex0, short vertexIndex1, short vertexIndex2 )
		{
			Corners.Add( new Corner( vertexIndex0, true ) );
			Corners.Add( new Corner( vertexIndex1, true ) );
			Corners.Add( new Corner( vertexIndex2, true ) );
		}

		public partial class Corner
		{
			/// <summary>
			/// Constructor.
			/// </summary>
			public Corner()
			{
			}

			/// <summary>
			/// Constructor taking the (zero-based) vertex index and whether the edge that starts
			/// at the corner shows.
			/// </summary>
			public Corner( int vertexIndex, bool edgeVisible )
			{
				VertexIndex = vertexIndex;
				EdgeVisible = edgeVisible;
			}
		}
	}
}

using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.ProxyGraphics
{
	/// <summary>
	/// A vertex-face-edge mesh of a proxy graphics: its points, and optionally the layers,
	/// colours and visibilities of its faces and edges.
	/// </summary>
	public abstract class MeshBase
	{
		private readonly List<Point3D> points_ = new List<Point3D>();

		/// <summary>
		/// The points the faces index.
		/// </summary>
		public IList<Point3D> Points
		{
			get { return points_; }
		}

		/// <summary>
		/// Per face layers and colours, or null.
		/// </summary>
		public FaceData FaceData { get; set; }

		/// <summary>
		/// Per edge layers, colours and visibilities, or null. Edges are numbered face by face,
		/// in the order of each face's outline.
		/// </summary>
		public EdgeData EdgeData { get; set; }
	}

	/// <summary>
	/// A grid mesh: <see cref="RowCount"/> by <see cref="ColumnCount"/> cells, each cell four
	/// consecutive points (upper left, upper right, lower right, lower left).
	/// </summary>
	public class Mesh : MeshBase
	{
		/// <summary>
		/// The number of rows of cells.
		/// </summary>
		public int RowCount { get; set; }

		/// <summary>
		/// The number of columns of cells.
		/// </summary>
		public int ColumnCount { get; set; }
	}

	/// <summary>
	/// A shell: faces given in a face list, each a signed edge count n (negative for a hidden
	/// face) followed by n point indices.
	/// </summary>
	public class Shell : MeshBase
	{
		private readonly List<int> faces_ = new List<int>();

		/// <summary>
		/// The number of faces the face list holds.
		/// </summary>
		public uint FaceCount { get; set; }

		/// <summary>
		/// The face list.
		/// </summary>
		public IList<int> Faces
		{
			get { return faces_; }
		}
	}

	/// <summary>
	/// Per face (or per edge) data of a mesh; each array that is not null holds one entry per
	/// face (edge).
	/// </summary>
	public class FaceData
	{
		/// <summary>
		/// Colour indices, or null.
		/// </summary>
		public int[] Colors { get; set; }

		/// <summary>
		/// Colours that override <see cref="Colors"/>, or null.
		/// </summary>
		public Entities.EntityColor[] TrueColors { get; set; }

		/// <summary>
		/// Layers, or null.
		/// </summary>
		public Tables.DxfLayer[] Layers { get; set; }
	}

	/// <summary>
	/// Per edge data of a mesh: the face data's arrays, and whether each edge is shown.
	/// </summary>
	public class EdgeData : FaceData
	{
		/// <summary>
		/// Per edge visibility, or null for all shown.
		/// </summary>
		public bool[] Visibilities { get; set; }
	}
}

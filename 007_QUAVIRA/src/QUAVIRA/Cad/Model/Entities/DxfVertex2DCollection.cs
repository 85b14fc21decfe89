using System.Collections.Generic;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// The vertices of a 2D polyline.
	/// </summary>
	public class DxfVertex2DCollection : DxfHandledObjectCollection<DxfVertex2D>, IVertex2DCollection
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfVertex2DCollection()
			: base(null)
		{
		}

		/// <summary>
		/// Constructor taking the vertices.
		/// </summary>
		public DxfVertex2DCollection( IEnumerable<DxfVertex2D> vertices )
			: base( vertices, null)
		{
		}

		/// <summary>
		/// Gets the vertex at <paramref name="index"/>.
		/// </summary>
		public IVertex2D GetIVertex2D( int index )
		{
			return this[index];
		}
	}
}

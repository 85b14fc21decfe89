/*
 * Holds a changeable 3D point and a highlight flag, with no checks or change notification in
 * either setter.
 */
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// A node.
	/// </summary>
	public class Node
	{
		public Node()
		{}

		public Node(Point3D position)
		{
			m_position = position;
		}

		/// <summary>
		/// Gets/sets the position.
		/// </summary>
		public Point3D Position
		{
			get { return m_position; }
			set { m_position = value; }
		}

		/// <summary>
		/// Starts false with both constructors and changes only through this setter.
		/// </summary>
		public bool HighLighted
		{
			get { return m_highLighted; }
			set { m_highLighted = value; }
		}

		private Point3D m_position;
		private bool m_highLighted;
	}
}

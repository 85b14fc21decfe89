#region Using directives

using QUAVIRA.Math;

#endregion

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// Pairs a 2D direction with a CharTriangulation. The pair cannot be changed after construction.
	/// </summary>
	internal class DirectedFrame
	{
		private readonly Vector2D direction;
		private readonly CharTriangulation frame;

		public DirectedFrame(Vector2D direction, CharTriangulation frame)
		{
			this.direction = direction;
			this.frame = frame;
		}

		internal Vector2D Direction
		{
			get {
				return direction;
			}
		}

		public CharTriangulation Frame
		{
			get {
				return frame;
			}
		}
	}
}

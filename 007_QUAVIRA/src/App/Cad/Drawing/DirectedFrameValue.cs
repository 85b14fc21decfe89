/*
 * Holds a 2D direction together with a CharTriangulation as a value type. Both are set once by the
 * constructor and are only read afterwards through properties.
 */
#region Using directives

using QUAVIRA.Math;

#endregion

namespace QUAVIRA.Cad.Drawing
{
	internal struct DirectedFrameValue
	{
		private Vector2D direction;
		private CharTriangulation frame;

		internal DirectedFrameValue(Vector2D direction, CharTriangulation frame)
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

		internal CharTriangulation Frame
		{
			get {
				return frame;
			}
		}
	}
}

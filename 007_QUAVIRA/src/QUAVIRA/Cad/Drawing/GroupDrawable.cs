using System;
using QUAVIRA.Cad.Drawing.Wireframe;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// A drawable that sets up a state (a transform, a viewport, a text) around the instance of
	/// its content; its instance hands bounds, drawing and corners over to it.
	/// </summary>
	public interface GroupDrawable : IDrawableWithOptionalBounds
	{
		/// <summary>
		/// Has <paramref name="instance"/> compute its bounds inside the state of the group.
		/// </summary>
		void ApplyBounds( DrawableDrawContext drawContext, IDrawableInstance instance );

		/// <summary>
		/// Draws <paramref name="instance"/> inside the state of the group.
		/// </summary>
		void Draw( DrawableDrawContext drawContext, IDrawer2D drawer, bool clipTest, IDrawableInstance instance );

		/// <summary>
		/// Collects the bound corners of <paramref name="instance"/> inside the state of the group.
		/// </summary>
		void CollectCorners( CoordSystemContext context, Action<Point3D> addPoint, IDrawableInstance instance );
	}
}

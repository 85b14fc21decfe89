/*
 * Holds text as curves, a color, a line weight and oriented boxes, and reports its extent from the
 * corners of one box merged into the caller's bounds.
 */
using System.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using QUAVIRA.Drawing;
namespace QUAVIRA.Cad.Drawing.Wireframe
{
	public class DrawTextCommand : IDrawable
	{
		private Curve4D[] curves;

		private ArgbColor color;

		private short lineWeight;

		private OrientedBox3D box;

		private OrientedBox3D[] boxes;

		public void Draw(DrawableDrawContext drawContext, IDrawer drawer, bool skipClipTest)
		{
		}

		public void GetBounds(DrawableDrawContext drawContext, Bounds3D bounds)
		{
			IList<Point3D> list = drawContext.vww();
			box.CollectCorners(list);
			int count = list.Count;
			for (int i = 0; i < count; i++)
			{
				// Each corner goes through the context transform before it widens the bounds.
				bounds.Update(drawContext.Transform.Transform(list[i]));
			}
		}
	}
}

/*
 * Wraps a proxy-graphics draw command so the wireframe pipeline draws it whole. No bounds are
 * reported, Clip always answers Inside with the drawable itself, and Draw passes the context
 * straight to the command without using drawer2D. World bounds are left unchanged.
 */
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.ProxyGraphics;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	/// <summary>
	/// A drawable for a drawing command in the geometry of a proxy graphics.
	/// </summary>
	internal class DrawCommandDrawable : DrawableBase
	{
		#region Constructor

		public DrawCommandDrawable(DrawCommand drawCommand)
		{
			this.drawCommand = drawCommand;
		}

		#endregion

		#region Instance Data

		DrawCommand drawCommand;

		#endregion

		#region IDrawable Members

		/// <summary>
		/// Always returns true and leaves fullyClipped as it was given.
		/// </summary>
		public override bool ClipTest(DrawableDrawContext info, ref bool fullyClipped)
		{
			return true;
		}

		public override IBounds3D GetBounds(DrawableDrawContext info, out bool isFinal)
		{
			isFinal = true;
			// Avoid clipping.
			return null;
		}

		public override InsideTestResult Clip(DrawableDrawContext info, out IDrawable clippedDrawable)
		{
			clippedDrawable = this;
			// Avoid clipping.
			return InsideTestResult.Inside;
		}

		public override void Draw(DrawableDrawContext info, IDrawer2D drawer2D)
		{
			drawCommand.Draw(info);
		}

		public override void GetWorldBounds(DrawableDrawContext info, Bounds3D worldBounds, bool recursive)
		{
		}

		#endregion
	}
}

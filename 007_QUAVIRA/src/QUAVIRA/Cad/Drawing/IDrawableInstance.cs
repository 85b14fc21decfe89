using System;
using QUAVIRA.Cad.Drawing.Wireframe;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// One drawing of a drawable, with the state (colours, bounds) that it keeps between draws.
	/// </summary>
	public interface IDrawableInstance
	{
		/// <summary>
		/// Draws to <paramref name="drawer"/>; with <paramref name="clipTest"/> true the bounds are
		/// known to be inside the clip square already.
		/// </summary>
		void Draw( DrawableDrawContext drawContext, IDrawer2D drawer, bool clipTest );

		/// <summary>
		/// Computes and keeps the bounds.
		/// </summary>
		void CalculateBounds( DrawableDrawContext drawContext );

		/// <summary>
		/// Hands the corners of the kept bounds, in the coordinates of
		/// <paramref name="context"/>, to <paramref name="addPoint"/>.
		/// </summary>
		void CollectBoundsCorners( CoordSystemContext context, Action<Point3D> addPoint );

		/// <summary>
		/// Takes up the current state of the model (colours, visibility).
		/// </summary>
		void Update( DrawableDrawContext drawContext );
	}
}

/*
 * Static helpers turn clipper output into drawables in a DrawableList and map the inside and
 * outside flags to an InsideTestResult. The two Add methods only ever clear the caller's ref
 * flags, so the caller has to set them beforehand. wasDrawn is cleared when geometry was cut or
 * dropped, and undrawnLineTypeElements is cleared when anything was added.
 */
using System.Collections;
using System.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	internal class ClipHelper
	{
		public static void AddClippedPolygon(IClipper3D clipper, IList<Point3D> points, int csDepth, DrawableList drawables, ref bool wasDrawn, ref bool undrawnLineTypeElements)
		{
			bool done;
			// When done is false the clipper produced no result, and the polygon is used
			// unchanged.
			IList<IList<Point3D>> clippedPolygons = clipper.ClipPolygon(points, out done);
			if (done)
			{
				// Once clipped, wasDrawn is cleared even if every piece survives.
				// undrawnLineTypeElements is cleared only when at least one piece remains.
				wasDrawn = false;
				if (clippedPolygons.Count > 0)
				{
					undrawnLineTypeElements = false;
					foreach (IList<Point3D> polygon3 in clippedPolygons)
					{
						drawables.Add(new PolygonDrawable(polygon3, csDepth));
					}
				}
			}
			else
			{
				undrawnLineTypeElements = false;
				// wasDrawn is left as the caller set it, because the original polygon is added
				// whole.
				drawables.Add(new PolygonDrawable(points, csDepth));
			}
		}

		public static void AddClippedPolyline(IClipper3D clipSquare, Polyline3D polyline, int csDepth, DrawableList drawables, ref bool wasDrawn, ref bool undrawnLineTypeElements)
		{
			IList<Polyline3D> clippedPolylines;
			InsideTestResult it = clipSquare.Clip(polyline, out clippedPolylines);
			switch (it)
			{
				case InsideTestResult.Inside:
					// A fully inside polyline is added whole, and wasDrawn is left untouched.
					drawables.Add(GeometryDrawable.CreateDrawable(csDepth, polyline));
					undrawnLineTypeElements = false;
					break;
				case InsideTestResult.Outside:
					wasDrawn = false;
					break;
				case InsideTestResult.BothSides:
					// A partly clipped polyline clears wasDrawn and adds each surviving piece as
					// its own drawable.
					wasDrawn = false;
					undrawnLineTypeElements = false;
					foreach (Polyline3D clippedPolyline in clippedPolylines)
					{
						drawables.Add(GeometryDrawable.CreateDrawable(csDepth, clippedPolyline));
					}
					break;
			}
		}

		/// <summary>
		/// Calculates hasInside-test result and the clipped drawable.
		/// </summary>
		public static InsideTestResult SelectInsideResult(bool isInside, bool isOutside, IDrawable original, IDrawable clipped, out IDrawable drawable)
		{
			InsideTestResult result;
			// isInside wins when both flags are true. An Outside result yields
			// EmptyDrawable.Empty, never null.
			if (isInside)
			{
				result = InsideTestResult.Inside;
				drawable = original;
			}
			else if (isOutside)
			{
				result = InsideTestResult.Outside;
				drawable = EmptyDrawable.Empty;
			}
			else
			{
				result = InsideTestResult.BothSides;
				drawable = clipped;
			}
			return result;
		}

		/// <summary>
		/// Calculates the hasInside-test result.
		/// </summary>
		public static InsideTestResult ToInsideTestResult(bool isInside, bool isOutside)
		{
			InsideTestResult result;
			// Same precedence as SelectInsideResult: inside, then outside, otherwise BothSides.
			if (isInside)
			{
				result = InsideTestResult.Inside;
			}
			else if (isOutside)
			{
				result = InsideTestResult.Outside;
			}
			else
			{
				result = InsideTestResult.BothSides;
			}
			return result;
		}

	}
}

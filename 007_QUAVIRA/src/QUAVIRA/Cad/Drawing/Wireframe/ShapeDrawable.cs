/*
 * Holds a fillable 2D shape with its own linear transform and translation. It renders the shape
 * either through a 3D clipper into polyline sets or straight onto a 2D drawer, always after
 * composing the outer transform with the shape's own affine matrix. Direct drawing flattens the
 * shape with the configured relative epsilon, strokes open runs and fills closed ones for filled
 * shapes. It can also draw a copy shifted along Z that is joined to the original by connecting
 * lines.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model;
using QUAVIRA.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe;

internal class ShapeDrawable
{
	private FillableShape2D shape;
	private Matrix2D matrix;
	private Point2D origin;
	public FillableShape2D Shape { get => shape; set => shape = value; }
	/// <summary>
	/// Linear transform to apply to shape.
	/// </summary>
	public Matrix2D Matrix { get => matrix; set => matrix = value; }
	/// <summary>
	/// Translation to apply to shape.
	/// </summary>
	public Point2D Origin { get => origin; set => origin = value; }

	public ShapeDrawable() { }

	public ShapeDrawable(FillableShape2D shape, Matrix2D transform, Point2D translation)
	{
		this.shape = shape;
		matrix = transform;
		origin = translation;
	}

	public ShapeDrawable(FillableShape2D shape, Matrix3D transform)
	{
		this.shape = shape;
		// The upper-left 2 by 2 of the 3 by 3 matrix is the linear part, and M02 and M12 are the
		// translation.
		matrix = new Matrix2D(transform.M00, transform.M01, transform.M10, transform.M11);
		origin = new Point2D(transform.M02, transform.M12);
	}

	/// <summary>
	/// Embeds the 2D affine map in 3D with Z passed through: (x, y, z) maps to (M00 x + M01 y +
	/// origin.X, M10 x + M11 y + origin.Y, z).
	/// </summary>
	public Matrix4D Transform => new Matrix4D(matrix.M00, matrix.M01, 0, origin.X,
		matrix.M10, matrix.M11, 0, origin.Y, 0, 0, 1, 0, 0, 0, 0, 1);

	/// <summary>
	/// bPolylineStarted and bAnyVisible are only passed on by reference, so callers can thread them
	/// across several shapes.
	/// </summary>
	public void RenderClipped(DrawableDrawContext context, Matrix4D transform, IClipper3D clipper, Action<PolylineSet> polylineAction, ref bool bPolylineStarted, ref bool bAnyVisible)
	{
		var shapeTransform = transform * Transform;
		var jacket = PolylineSet.CreateFromShape(context, shape, shapeTransform);
		// Send lines individually to output.
		jacket.ClipPolylines(clipper, polylineAction, ref bPolylineStarted, ref bAnyVisible);
	}

	public void RenderClippedOffset(DrawableDrawContext context, Matrix4D transform, Vector3D offsetVector, IClipper3D clipper, Action<PolylineSet> lineAction, ref bool bPolylineStarted, ref bool bAnyVisible)
	{
		var shapeTransform = transform * Transform;
		var jacket = PolylineSet.CreateFromShape(context, shape, shapeTransform);
		// Send lines individually to output.
		jacket.ClipOffsetPolylines(clipper, offsetVector, lineAction, ref bPolylineStarted, ref bAnyVisible);
	}

	public void Draw(DrawableDrawContext context, IDrawer2D drawer)
	{
		var transform = context.CurrentCoordSystem.OcsToDcs * Transform;
		if (shape.Filled)
		{
			QuickList<IList<Point2D>> aggregatedPolylines = new QuickList<IList<Point2D>>();
			IList<Point2D> polyline = null;
			// The first callback opens a new point list; a list still open at that moment never
			// got the second callback, so it is stroked as an open line instead of filled. The
			// second callback moves the list into the fill set. The point callback expects a list
			// to be open.
			ShapeTool.Render4D(transform, shape.Shape, context.Config.RelativeShapeFlattenEpsilon, true, () =>
			{
				if (polyline != null)
					drawer.DrawLines(polyline, false);
				polyline = new QuickList<Point2D>();
			},
			() =>
			{
				aggregatedPolylines.Add(polyline);
				polyline = null;
			},
			position =>
			{
				polyline.Add(position.ToPoint2D());
			}, context.pointBuffer2D);
			// An unclosed trailing run is stroked, not filled.
			if (polyline != null)
				drawer.DrawLines(polyline, false);
			// Only a GeneralShape2D carries a fill mode; any other shape uses the default.
			FillMode fillMode = default;
			if (shape.Shape is GeneralShape2D generalShape)
				fillMode = generalShape.FillMode;
			drawer.FillPath(aggregatedPolylines, fillMode);
		}
		else
		{
			QuickList<Point2D> edges = new QuickList<Point2D>();
			// Runs are flushed as open lines when a new one starts, and with the last point
			// included when the second callback ends them.
			ShapeTool.Render4D(transform, shape.Shape, context.Config.RelativeShapeFlattenEpsilon, true, () =>
			{
				if (edges.Count > 0)
				{
					drawer.DrawLines(edges, false);
					edges.Clear();
				}
			},
			() =>
			{
				if (edges.Count > 0)
				{
					// Inclusive last point.
					drawer.DrawLines(edges, true);
					edges.Clear();
				}
			},
			position =>
			{
				var point2D = position.ToPoint2D();
				edges.Add(point2D);
			}, context.pointBuffer2D);
			if (edges.Count > 0)
			{
				drawer.DrawLines(edges, false);
				edges.Clear();
			}
		}
	}

	public void DrawWithOffset(DrawableDrawContext context, double z, IDrawer2D drawer)
	{
		var transform = context.CurrentCoordSystem.OcsToDcs * Transform;
		// The Z offset is passed through the transform and added to every flattened point to give
		// its shifted copy.
		var zVector = transform.TransformTo4D(z * Vector3D.ZAxis);
		if (shape.Filled)
		{
			QuickList<IList<Point2D>> aggregatedPolylines = new QuickList<IList<Point2D>>();
			QuickList<IList<Point2D>> aggregatedPolylinesZ = new QuickList<IList<Point2D>>();
			IList<Point2D> polyline = null, polylineZ = null;
			ShapeTool.Render4D(transform, shape.Shape, context.Config.RelativeShapeFlattenEpsilon, true, () =>
			{
				if (polyline != null)
					DrawExtrudedLines(drawer, polyline, polylineZ, false);
				polyline = new QuickList<Point2D>();
				polylineZ = new QuickList<Point2D>();
			},
			() =>
			{
				aggregatedPolylines.Add(polyline);
				aggregatedPolylinesZ.Add(polylineZ);
				polyline = polylineZ = null;
			},
			position =>
			{
				polyline.Add(position.ToPoint2D());
				polylineZ.Add((position + zVector).ToPoint2D());
			}, context.pointBuffer2D);
			if (polyline != null)
				DrawExtrudedLines(drawer, polyline, polylineZ, false);
			FillMode fillMode = default;
			if (shape.Shape is GeneralShape2D generalShape)
				fillMode = generalShape.FillMode;
			drawer.FillPath(aggregatedPolylines, fillMode);
			// Both the original and the shifted outlines are filled with the same fill mode.
			drawer.FillPath(aggregatedPolylinesZ, fillMode);
		}
		else
		{
			QuickList<Point2D> edges = new QuickList<Point2D>(), edgesZ = new QuickList<Point2D>();
			ShapeTool.Render4D(transform, shape.Shape, context.Config.RelativeShapeFlattenEpsilon, true, () =>
			{
				if (edges.Count > 0)
				{
					DrawExtrudedLines(drawer, edges, edgesZ, false);
					edges.Clear();
					edgesZ.Clear();
				}
			},
			() =>
			{
				if (edges.Count > 0)
				{
					// Inclusive last point.
					DrawExtrudedLines(drawer, edges, edgesZ, true);
					edges.Clear();
					edgesZ.Clear();
				}
			},
			position =>
			{
				edges.Add(position.ToPoint2D());
				edgesZ.Add((position + zVector).ToPoint2D());
			}, context.pointBuffer2D);
			if (edges.Count > 0)
			{
				DrawExtrudedLines(drawer, edges, edgesZ, false);
				edges.Clear();
				edgesZ.Clear();
			}
		}
	}

	/// <summary>
	/// Draws both outlines, then one connector from each point to its shifted copy, so a 4-point
	/// run gives two polylines and 4 connecting lines. The lists must be the same length, which the
	/// point callbacks ensure by adding to both.
	/// </summary>
	private static void DrawExtrudedLines(IDrawer2D drawer, IList<Point2D> edges, IList<Point2D> edgesZ, bool inclusiveLastPoint)
	{
		drawer.DrawLines(edges, inclusiveLastPoint);
		drawer.DrawLines(edgesZ, inclusiveLastPoint);
		int count = edges.Count;
		for (int i = 0; i < count; i++)
		{
			drawer.DrawLine(edges[i], edgesZ[i]);
		}
	}
}

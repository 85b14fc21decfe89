using System.Collections.Generic;
using System.Drawing;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.GDI
{
	/// <summary>
	/// Class for primitives that use GDI's Graphics.DrawLines().
	/// </summary>
	/// <remarks>
	/// The points transformed to view port space are cached in a point array.
	/// </remarks>
	internal class PolylineDrawable : IGeometryElement
	{
		/// <summary>
		/// Creates a new open polyline primitive.
		/// </summary>
		/// <param name="pts">The points of the polyline.</param>
		public PolylineDrawable(Vector4D[] pts) : this(false, pts)
		{ }

		/// <summary>
		/// Creates a polyline primitive.
		/// </summary>
		/// <param name="pts">The points of the polyline.</param>
		public PolylineDrawable(IList<Vector4D> pts) : this(false, pts)
		{ }

		/// <summary>
		/// Creates a polyline primitive.
		/// </summary>
		/// <param name="closed">Whether or not the polyline is closed.</param>
		/// <param name="pts">The points of the polyline.</param>
		public PolylineDrawable(bool closed, Vector4D[] pts)
		{
			closed_ = closed;
			transformedPts_ = pts;
		}

		/// <summary>
		/// Creates a polyline primitive.
		/// </summary>
		public PolylineDrawable(bool closed, IList<Vector4D> pts)
		{
			closed_ = closed;
			// The list is copied into an array so UpdatePointsInViewportSpace can pin it.
			transformedPts_ = new Vector4D[pts.Count];
			for (int i = 0; i < pts.Count; ++i)
			{
				transformedPts_[i] = pts[i];
			}
		}

		/// <summary>
		/// Creates a polyline primitive.
		/// </summary>
		/// <param name="polyline">Polyline4D to use the points from.</param>
		public PolylineDrawable(Polyline4D polyline) : this(polyline.Closed, polyline)
		{}

		/// <summary>
		/// Draw the polyline to the graphics.
		/// </summary>
		/// <param name="graphics">The graphics to draw to.</param>
		/// <param name="configSource">The stroke style supplying pen and brush.</param>
		/// <param name="isSelected">Flag for whether the polyline is selected or not.</param>
		/// <param name="transformation">The model transformation to apply.</param>
		/// <param name="graphicsArgs">The current render state.</param>
		public void Draw(System.Drawing.Graphics graphics, StrokeStyle configSource,
			bool isSelected, Matrix4D transformation, GdiRenderState graphicsArgs)
		{
			// Screen points are recomputed on every draw because the transformation may change
			// between draws.
			UpdatePointsInViewportSpace(transformation);
			if (isSelected && closed_)
			{
				// Only closed polylines are filled, and only when selected; the fill comes first
				// so the outline stays on top.
				graphics.FillPolygon(configSource.ConfigureBrush(graphicsArgs), points_);
			}
			if (closed_)
			{
				graphics.DrawPolygon(configSource.PenForPass(graphicsArgs, isSelected && closed_),
					points_);
			}
			else
			{
				graphics.DrawLines(configSource.PenForPass(graphicsArgs, isSelected && closed_),
					points_);
			}
		}

		/// <summary>
		/// Draw the polyline to the rasterizer.
		/// </summary>
		/// <param name="graphics">The graphics used for filling.</param>
		/// <param name="rasterizer">The rasterizer to draw to.</param>
		/// <param name="configSource">The stroke style supplying color and brush.</param>
		/// <param name="isSelected">Flag for whether the line is selected or not.</param>
		/// <param name="transformation">The model transformation to apply.</param>
		/// <param name="graphicsArgs">The current render state.</param>
		public void Draw(System.Drawing.Graphics graphics, Rasterizer2D rasterizer,
			StrokeStyle configSource, bool isSelected,
			Matrix4D transformation, GdiRenderState graphicsArgs)
		{
			UpdatePointsInViewportSpace(transformation);
			Point2D start;
			if (closed_)
			{
				if (isSelected)
				{
					graphics.FillPolygon(configSource.ConfigureBrush(graphicsArgs), points_);
				}
				// A closed polyline starts from its last point so the first segment is the closing
				// one; an open one skips index 0 in the loop.
				start = (Point2D) points_[points_.Length - 1];
			}
			else
			{
				// An empty point list throws here, since there is no first point.
				start = (Point2D) points_[0];
			}
			uint argbColor = configSource.Color.ArgbUInt32;
			for (int i = closed_ ? 0 : 1; i < points_.Length; ++i)
			{
				Point2D end = (Point2D) points_[i];
				rasterizer.DrawLineSegment(start, end, argbColor);
				start = end;
			}
		}

		/// <summary>
		/// Adds to the GDI+ GraphicsPath args the lines to draw to represent itself.
		/// </summary>
		/// <param name="graphics">The GDI+ path to add this polyline to.</param>
		/// <param name="isSelected">Flag for whether the drawArgs deem this object selected or not.</param>
		/// <param name="transformation">The transformation from model space to view port space.</param>
		public void Draw(System.Drawing.Drawing2D.GraphicsPath graphics,
			bool isSelected, Matrix4D transformation)
		{
			UpdatePointsInViewportSpace(transformation);
			graphics.StartFigure();
			// Only a closed polyline is added as a polygon; an open one is added as lines, as it
			// is drawn.
			if (closed_)
			{
				graphics.AddPolygon(points_);
			}
			else
			{
				graphics.AddLines(points_);
			}
		}

		/// <summary>
		/// Adds to the GDI+ GraphicsPath args the lines to draw to represent itself.
		/// </summary>
		/// <param name="graphics">The GDI+ path to add this polyline to.</param>
		/// <param name="isSelected">Flag for whether the drawArgs deem this object selected or not.</param>
		/// <param name="transformation">The transformation from model space to view port space.</param>
		/// <param name="graph">Bounds to update.</param>
		public void Draw(System.Drawing.Drawing2D.GraphicsPath graphics,
			bool isSelected, Matrix4D transformation, QUAVIRA.Math.Bounds2F graph)
		{
			Draw(graphics, isSelected, transformation);
			// This reads points_ as set by the Draw call above, so it must stay after it.
			for (int i = 0; i < points_.Length; ++i)
			{
				graph.Update(points_[i]);
			}
		}

		/// <summary>
		/// Grows the provided bounds to encompass this primitive's geometry.
		/// </summary>
		/// <param name="boundsInModel">Calculated extents of model(s) geometry are accumulated in this Bounds.</param>
		/// <param name="xform">The World->Model transformation.</param>
		public void UpdateBounds(Bounds3D boundsInModel, Matrix4D xform)
		{
			int numTrans = transformedPts_.Length;
			for (int i = 0; i < numTrans; ++i)
			{
				Vector4D pt = xform.Transform(transformedPts_[i]);
				boundsInModel.Update(pt);
			}
		}

		/// <summary>
		/// Transform this primitive's geometry with the supplied transformer.
		/// </summary>
		/// <param name="transformer">Any transformer of math points.</param>
		public void Transform(ITransformer4D transformer)
		{
			if (transformedPts_ != null)
			{
				for (int i = transformedPts_.Length - 1; i >= 0; --i)
				{
					transformedPts_[i] = transformer.Transform(transformedPts_[i]);
				}
			}
		}

		/// <summary>
		/// Updates from transform set.
		/// </summary>
		private void UpdatePointsInViewportSpace(Matrix4D transformation)
		{
			// The screen point array is reused while the point count stays the same, to avoid
			// allocating on every draw.
			int numPts = transformedPts_.Length;
			if (points_ == null || points_.Length != numPts)
			{
				points_ = new System.Drawing.PointF[numPts];
			}
			// Both arrays are pinned and walked together by pointer; they are sized to the same
			// count just above.
			unsafe
			{
				// Transform all our Model points to Screen coordinates.
				fixed (Vector4D* pin = transformedPts_)
				fixed (PointF* pout = points_)
				{
					Vector4D* iptr = pin;
					PointF* optr = pout;
					for (int pi = 0; pi < numPts; ++pi)
					{
						*optr = transformation.TransformToPointF(*iptr);
						++iptr;
						++optr;
					}
				}
			}
		}
		#region Data members

		// Points in model space.
		private Vector4D[] transformedPts_;

		// Cached points, in "Device" space. (a.k.a Transformed Screen coordinates)
		private System.Drawing.PointF[] points_;

		// Description of Model points' connectedness.
		private bool closed_;
		#endregion
	}
}

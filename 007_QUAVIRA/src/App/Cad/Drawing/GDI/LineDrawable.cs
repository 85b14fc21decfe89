using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.GDI
{
	/// <summary>
	/// Class representing a line segment.
	/// </summary>
	internal class LineDrawable : IGeometryElement
	{
		public LineDrawable(Vector4D start, Vector4D end)
		{
			start_ = start;
			end_ = end;
		}

		#region IDrawTool Members

		/// <summary>
		/// Draw the line segment to the supplied graphics.
		/// </summary>
		/// <param name="graphics">The graphics to draw to.</param>
		/// <param name="configSource">The stroke style supplying the pen.</param>
		/// <param name="isSelected">Flag for whether the drawArgs deem this object selected or not.</param>
		/// <param name="transformation">The model transformation to apply.</param>
		/// <param name="graphicsArgs">The current render state.</param>
		public void Draw(System.Drawing.Graphics graphics, StrokeStyle configSource,
			bool isSelected, Matrix4D transformation, GdiRenderState graphicsArgs)
		{
			// The GDI pen draws in screen space, so both endpoints are transformed first.
			System.Drawing.PointF startPoint = transformation.TransformToPointF(start_);
			System.Drawing.PointF endPoint = transformation.TransformToPointF(end_);
			graphics.DrawLine(
				configSource.PenForPass(graphicsArgs, false), startPoint.X, startPoint.Y,
				endPoint.X, endPoint.Y);
		}

		/// <summary>
		/// Draw the line segment to the supplied rasterizer.
		/// </summary>
		/// <param name="graphics">The graphics being drawn to.</param>
		/// <param name="rasterizer">The rasterizer to draw to.</param>
		/// <param name="configSource">The stroke style supplying the color.</param>
		/// <param name="isSelected">Flag for whether the drawArgs deem this object selected or not.</param>
		/// <param name="transformation">The model transformation to apply.</param>
		/// <param name="graphicsArgs">The current render state.</param>
		public void Draw(System.Drawing.Graphics graphics, Rasterizer2D rasterizer,
			StrokeStyle configSource, bool isSelected,
			Matrix4D transformation, GdiRenderState graphicsArgs)
		{
			Point2D startPoint = transformation.TransformTo2D(start_);
			Point2D endPoint = transformation.TransformTo2D(end_);

			// The rasterizer takes only the color; pen width and style play no part here.
			rasterizer.DrawLineSegment(startPoint, endPoint, configSource.Color.ArgbUInt32);
		}

		/// <summary>
		/// Adds to the GDI+ GraphicsPath args the lines to draw to represent itself.
		/// </summary>
		/// <param name="graphics">The GDI+ path to add the line to.</param>
		/// <param name="isSelected">Flag for whether the drawArgs deem this object selected or not.</param>
		/// <param name="transformation">The transformation from model space to view port space.</param>
		public void Draw(System.Drawing.Drawing2D.GraphicsPath graphics, bool isSelected,
			Matrix4D transformation)
		{
			// A new figure keeps this line apart from earlier segments in the path, so GDI does
			// not join them.
			graphics.StartFigure();
			System.Drawing.PointF startPoint = transformation.TransformToPointF(start_);
			System.Drawing.PointF endPoint = transformation.TransformToPointF(end_);
			graphics.AddLine(startPoint.X, startPoint.Y, endPoint.X, endPoint.Y);
		}

		/// <summary>
		/// Adds to the GDI+ GraphicsPath args the lines to draw to represent itself.
		/// </summary>
		/// <param name="graphics">The GDI+ path to add the line to.</param>
		/// <param name="isSelected">Flag for whether the drawArgs deem this object selected or not.</param>
		/// <param name="transformation">The transformation from model space to view port space.</param>
		/// <param name="graph">Bounds to update.</param>
		public void Draw(System.Drawing.Drawing2D.GraphicsPath graphics, bool isSelected,
			Matrix4D transformation, QUAVIRA.Math.Bounds2F graph)
		{
			graphics.StartFigure();
			System.Drawing.PointF startPoint = transformation.TransformToPointF(start_);
			System.Drawing.PointF endPoint = transformation.TransformToPointF(end_);
			graphics.AddLine(startPoint.X, startPoint.Y, endPoint.X, endPoint.Y);
			// The bounds are grown in screen space, using the transformed points.
			graph.Update(startPoint);
			graph.Update(endPoint);
		}

		/// <summary>
		/// Grows the provided bounds to encompass this primitive's geometry.
		/// </summary>
		/// <param name="boundsInModel">Calculated extents of model(s) geometry are accumulated in this Bounds.</param>
		/// <param name="xform">The World->Model transformation.</param>
		public void UpdateBounds(Bounds3D boundsInModel, Matrix4D xform)
		{
			Vector4D pt1 = xform.Transform(start_);
			boundsInModel.Update(pt1);
			Vector4D pt2 = xform.Transform(end_);
			boundsInModel.Update(pt2);
		}

		/// <summary>
		/// Transform this primitive's geometry with the supplied transformer.
		/// </summary>
		/// <param name="transformer">Any transformer of math points.</param>
		public void Transform(ITransformer4D transformer)
		{
			// Both endpoints change in place; after this the model-space vertices are the
			// transformed ones.
			start_ = transformer.Transform(start_);
			end_ = transformer.Transform(end_);
		}

		#endregion

		#region Data members

		// Verts in "Model" space.
		private Vector4D start_;
		private Vector4D end_;

		#endregion
	}
}

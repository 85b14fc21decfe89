using QUAVIRA.Drawing;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing.GDI
{
	/// <summary>
	/// Primitive representing a point in the 3D drawing.
	/// </summary>
	internal class PointDrawable : IGeometryElement
	{
		public PointDrawable(Vector4D pt)
		{
			pt_ = pt;
		}

		#region IDrawTool Members

		/// <summary>
		/// Draw the point to the graphics.
		/// </summary>
		/// <param name="graphics">The graphics to draw to.</param>
		/// <param name="configSource">The stroke style supplying the color.</param>
		/// <param name="isSelected">Flag for whether the object is selected or not.</param>
		/// <param name="transformation">The model transformation to apply.</param>
		/// <param name="graphicsArgs">The current render state.</param>
		public void Draw(System.Drawing.Graphics graphics,
			StrokeStyle configSource, bool isSelected,
			Matrix4D transformation, GdiRenderState graphicsArgs)
		{
			System.Drawing.PointF pt = transformation.TransformToPointF(pt_);
			// Coordinates are truncated toward zero, so 3.9 gives pixel 3 and -0.5 gives pixel 0.
			GdiResourceCache.DrawPixel(graphics, (System.Drawing.Color) configSource.Color, (int) pt.X, (int) pt.Y);
		}

		/// <summary>
		/// Draw the point to the rasterizer.
		/// </summary>
		/// <param name="graphics">The graphics being drawn to.</param>
		/// <param name="rasterizer">The rasterizer to draw to.</param>
		/// <param name="configSource">The stroke style supplying the color.</param>
		/// <param name="isSelected">Flag for whether the object is selected or not.</param>
		/// <param name="transformation">The model transformation to apply.</param>
		/// <param name="graphicsArgs">The current render state.</param>
		public void Draw(System.Drawing.Graphics graphics, Rasterizer2D rasterizer,
			StrokeStyle configSource, bool isSelected,
			Matrix4D transformation, GdiRenderState graphicsArgs)
		{
			Point2D pt = transformation.TransformTo2D(pt_);
			// The rasterizer gets the unrounded coordinates and does its own pixel mapping.
			rasterizer.DrawPoint(pt.X, pt.Y, configSource.Color.ArgbUInt32);
		}

		/// <summary>
		/// Does nothing.
		/// </summary>
		/// <param name="graphics">The GDI+ path.</param>
		/// <param name="isSelected">Flag for whether the drawArgs deem this object selected or not.</param>
		/// <param name="transformation">The transformation from model space to view port space.</param>
		public void Draw(System.Drawing.Drawing2D.GraphicsPath graphics,
			bool isSelected, Matrix4D transformation)
		{
		}

		/// <summary>
		/// Does nothing.
		/// </summary>
		/// <param name="graphics">The GDI+ path.</param>
		/// <param name="isSelected">Flag for whether the drawArgs deem this object selected or not.</param>
		/// <param name="transformation">The transformation from model space to view port space.</param>
		/// <param name="graph">Bounds to update.</param>
		public void Draw(System.Drawing.Drawing2D.GraphicsPath graphics,
			bool isSelected, Matrix4D transformation, QUAVIRA.Math.Bounds2F graph)
		{
		}

		/// <summary>
		/// Grow the supplied bounds to cover this point.
		/// </summary>
		/// <param name="boundsInModel">Bounds in model space.</param>
		/// <param name="xform">Transformation from global to /this/ models boundary.</param>
		public void UpdateBounds(Bounds3D boundsInModel, Matrix4D xform)
		{
			// Unlike the path overloads, this counts the point in model extents.
			Vector4D pt1 = xform.Transform(pt_);
			boundsInModel.Update(pt1);
		}

		/// <summary>
		/// Transform this point with the specified transformation.
		/// </summary>
		/// <param name="transformer">The transformation.</param>
		public void Transform(ITransformer4D transformer)
		{
			pt_ = transformer.Transform(pt_);
		}

		#endregion

		#region Data members

		// Vert in "Model" space.
		private Vector4D pt_;

		#endregion
	}
}

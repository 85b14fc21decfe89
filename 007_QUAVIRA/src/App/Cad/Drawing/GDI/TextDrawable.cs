using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using QUAVIRA.Cad.Model.Text;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Drawing.GDI
{
	/// <summary>
	/// Draws a chunk of text, either as true type text or as shape font paths.
	/// </summary>
	internal class TextDrawable : ICadDrawable
	{
		/// <summary>
		/// Constructs the tool.
		/// </summary>
		/// <param name="args">The text chunk to draw.</param>
		/// <param name="color">The default color.</param>
		/// <param name="lineWeight">The default line weight.</param>
		public TextDrawable(TextChunk args, System.Drawing.Color color, short lineWeight)
		{
			chunk_ = args;
			color_ = color;
			lineWeight_ = lineWeight;
		}

		#region IDrawTool Members

		/// <summary>
		/// Draw the text using the supplied render state.
		/// </summary>
		/// <param name="drawArgs">The render state to draw with.</param>
		public void Render(GdiRenderState drawArgs)
		{
			// A chunk with a TrueType font is drawn with GDI text; otherwise its shape font paths
			// are drawn with the pen.
			System.Drawing.Font font = chunk_.Font.TrueTypeFont;
			System.Drawing.Graphics graphics = drawArgs.Graphics;
			Matrix4D transform = drawArgs.Matrix;
			if (font != null)
			{
				// True type text.
				double trueTypeSize = chunk_.Font.Metrics.FontHeight;
				// This cast assumes a TrueType chunk always has FontTextElement metrics, else it
				// throws.
				FontTextElement metrics = (FontTextElement) chunk_.Font.Metrics;
				double scale = metrics.ScaleFactor * trueTypeSize;
				// The Y scale is negated because GDI text grows downward while the text frame's Y
				// points up.
				Matrix4D actualTransform = transform * chunk_.Transformation *
					Transformation4D.Scaling(scale, -scale, scale);
				System.Drawing.Drawing2D.Matrix oldTransform =
					graphics.Transform;
				// Only the 2D affine part of the matrix is used: columns 0 and 1 for the axes,
				// column 3 for translation.
				using (System.Drawing.Drawing2D.Matrix matrix =
					new System.Drawing.Drawing2D.Matrix(
					(float) actualTransform.M00, (float) actualTransform.M10,
					(float) actualTransform.M01, (float) actualTransform.M11,
					(float) actualTransform.M03, (float) actualTransform.M13))
				{
					graphics.Transform = matrix;
					// The render state's shared brush is recolored, so later users of
					// drawArgs.brush see color_.
					drawArgs.brush.Color = color_;
					graphics.DrawString(chunk_.Text.Text, font,
						drawArgs.brush,
						(float) metrics.Origin.X,
						(float) metrics.Origin.Y,
						System.Drawing.StringFormat.GenericTypographic);
				}
				// Linings are drawn after the transform is restored because DrawLinings applies
				// transform itself.
				graphics.Transform = oldTransform;
				if (chunk_.Linings.Length > 0)
				{
					// Pen color and weight are set on the shared pen before any lining is drawn
					// with it.
					drawArgs.pen.Color = color_;
					drawArgs.SetLineWeight(lineWeight_);
					chunk_.DrawLinings(
						new GdiPathDrawer(graphics, drawArgs.pen),
						transform, 0);
				}
			}
			else
			{
				// Shape font text.
				drawArgs.pen.Color = color_;
				drawArgs.SetLineWeight(lineWeight_);
				IPathDrawer pathDrawer = new GdiPathDrawer(graphics, drawArgs.pen);
				chunk_.DrawText(pathDrawer, transform, 0);
				if (chunk_.Linings.Length > 0)
				{
					chunk_.DrawLinings(pathDrawer, transform, 0);
				}
			}
		}

		/// <summary>
		/// Draw the text using the supplied raster context.
		/// </summary>
		/// <param name="drawArgs">The raster context to draw with.</param>
		public void Render(RasterContext drawArgs)
		{
			Render((GdiRenderState) drawArgs);
		}

		/// <summary>
		/// Grows the provided bounds to encompass this primitive's geometry.
		/// </summary>
		/// <param name="boundsInModel">Calculated extents of model(s) geometry are accumulated in this Bounds.</param>
		/// <param name="xform">The World->Model transformation.</param>
		public void UpdateBounds(Bounds3D boundsInModel, Matrix4D xform)
		{
			Matrix4D transform = xform * chunk_.Transformation;
			// Corners are taken in the text's own 2D frame; all four are used so a rotated chunk
			// is fully covered.
			QUAVIRA.Math.Bounds2D textBounds = chunk_.Text.Font.Metrics.GetBounds(
				chunk_.Text.Text, WhiteSpaceHandlingFlags.Ignore,
				false);
			boundsInModel.Update(transform.TransformTo4D(textBounds.Corner1));
			boundsInModel.Update(transform.TransformTo4D(textBounds.Corner2));
			boundsInModel.Update(transform.TransformTo4D(
				new Point2D(textBounds.Corner2.X, textBounds.Corner1.Y)));
			boundsInModel.Update(transform.TransformTo4D(
				new Point2D(textBounds.Corner1.X, textBounds.Corner2.Y)));
		}

		/// <summary>
		/// Transform this primitive's geometry with the supplied transformer.
		/// </summary>
		/// <param name="transformer">Any transformer of math points.</param>
		/// <param name="gfxConfig">Graphics Config</param>
		public void Transform(ITransformer4D transformer, GraphicsConfig gfxConfig)
		{
			// The chunk is changed in place, so its transformation takes the new geometry for
			// later draws and bounds.
			chunk_.Transform(transformer);
		}

		#endregion

		#region Internal classes

		/// <summary>
		/// Implementation of IPathDrawer, used privately to render TextDrawable objects.
		/// </summary>
		private class GdiPathDrawer : IPathDrawer
		{
			/// <summary>
			/// Constructs a new GdiPathDrawer.
			/// </summary>
			/// <param name="graphics">The drawing context.</param>
			/// <param name="pen">The artist's tool.</param>
			public GdiPathDrawer(System.Drawing.Graphics graphics, System.Drawing.Pen pen)
			{
				graphics_ = graphics;
				pen_ = pen;
			}

			#region IPathDrawer Members

			/// <summary>
			/// Implements IPathDrawer DrawPath(IShape).
			/// </summary>
			/// <param name="path">Path to draw.</param>
			/// <param name="glyphColor">Color of the path to draw.</param>
			public void DrawPath(IShape4D path, QUAVIRA.Cad.Model.Color glyphColor)
			{
				FlatShape4D flatShape = path.ToFlatShape();
				DrawPath(flatShape.FlatShape, flatShape.Transformation, glyphColor, flatShape.IsFilled, false, 0);
			}

			/// <summary>
			/// Implements IPathDrawer DrawPath(Shape2D).
			/// </summary>
			/// <param name="path">The path to draw.</param>
			/// <param name="transformation">The path transformation to use.</param>
			/// <param name="color">The color to draw with.</param>
			/// <param name="drawInFullOpacity">Whether or not to draw in 100% opacity.</param>
			/// <param name="firstPathOfChar">Whether or not this is the first path of the character.</param>
			/// <param name="charWidth">The character width promised by the character.</param>
			public void DrawPath(IShape2D path, Matrix4D transformation,
				QUAVIRA.Cad.Model.Color color, bool drawInFullOpacity, bool firstPathOfChar, double charWidth)
			{
				System.Drawing.Drawing2D.Matrix oldTransform =
						graphics_.Transform;
				using (System.Drawing.Drawing2D.Matrix matrix =
					new System.Drawing.Drawing2D.Matrix(
					(float) transformation.M00, (float) transformation.M10,
					(float) transformation.M01, (float) transformation.M11,
					(float) transformation.M03, (float) transformation.M13))
				{
					graphics_.Transform = matrix;
					using (System.Drawing.Drawing2D.GraphicsPath textPath =
						ShapeTool.ToGraphicsPath(path))
					{
						graphics_.DrawPath(pen_, textPath);
					}
				}
				graphics_.Transform = oldTransform;
			}

			public void DrawCharPath(IShape2D path, Matrix4D transformation, QUAVIRA.Cad.Model.Color color,
				bool drawInFullOpacity, double charWidth)
			{
				DrawPath(path, transformation, color, drawInFullOpacity, true, charWidth);
			}

			/// <summary>
			/// Implements IPathDrawer IsSeparateCharDrawingPreferred().
			/// </summary>
			/// <returns>Whether to use separate character drawing.</returns>
			public bool IsSeparateCharDrawingPreferred()
			{
				// Returns false, so the text code is asked to pass whole paths and not one call
				// per character.
				return false;
			}

			#endregion

			#region Data members

			//Drawing context draw to.
			private System.Drawing.Graphics graphics_;

			//Pen to use for painting.
			private System.Drawing.Pen pen_;

			#endregion
		}

		#endregion

		private TextChunk chunk_;
		private System.Drawing.Color color_;
		private short lineWeight_;
	}
}

/*
 * Represents one laid-out run of glyphs in a single font and color, with a 2D transformation from
 * canonical glyph space into run space. The constructor sums the glyph advances and builds a
 * combined outline in which each glyph sits at its pen position, stretched horizontally by the
 * width factor. Draw instead sends each glyph separately to an IPathDrawer and returns the run's
 * end point in the final space.
 */
using QUAVIRA.Cad.Base ;
using QUAVIRA.Math ;
using QUAVIRA.Math.Geometry ;

namespace QUAVIRA.Cad.Model.Text
{
	internal class LayoutedTextRun : ILayoutedText
	{
		private readonly string _text ;
		readonly IDxfFont _font ;
		readonly Color _color ;
		readonly GeneralShape2D _path ;
		readonly GlyphBase[] _charPaths ;
		readonly double _widthFactor ;
		readonly QUAVIRA.Math.Vector2D _advance ;
		readonly Matrix2D _transformation ;

		public LayoutedTextRun(string text, IDxfFont font, Color color, GlyphBase[] charPaths, Matrix2D transformation,
			double widthFactor)
		{
			_text = text ;
			_font = font ;
			_color = color ;
			_charPaths = charPaths ;
			_widthFactor = widthFactor ;
			_transformation = transformation ;
			foreach (GlyphBase charPath in charPaths)
			{
				// Starts from the zero default; for example, advances (1,0) and (0.6,0) sum to
				// (1.6,0).
				_advance += charPath.Advance ;
			}

			// Only X is scaled, so with width factor 0.8 the total (1.6,0) becomes (1.28,0).
			if (widthFactor != 1)
				_advance.X *= widthFactor ;
			_path = new QUAVIRA.Math.Geometry.GeneralShape2D() ;
			QUAVIRA.Math.Vector2D charOrigin = Vector2D.Zero ;
			foreach (var charPath in charPaths)
			{
				// Each glyph outline is appended at the running origin, which then moves on by
				// that glyph's width-scaled advance.
				_path.Append(charPath.Path, false, Transformation3D.Translation(charOrigin.X, charOrigin.Y)) ;
				charOrigin += charPath.Advance * widthFactor ;
			}
		}

		public string Text
		{
			get { return _text ; }
		}

		public IDxfFont Font
		{
			get { return _font ; }
		}

		public Color Color
		{
			get { return _color ; }
		}

		public Vector3D Draw(IPathDrawer drawer, Matrix4D transformation, double thicknessOffset)
		{
			// The caller's transformation is combined with the run's own, so glyphs pass through
			// the run transformation first.
			Matrix4D combinedTransformation = Matrix4D.Multiply(transformation, _transformation) ;

			Vector2D pen = QUAVIRA.Math.Vector2D.Zero ;
			Matrix4D realizedTransformation = combinedTransformation ;
			foreach (var charPath in _charPaths)
			{
				drawer.DrawPath(charPath.Path, realizedTransformation, _color, Filled, true, thicknessOffset) ;
				pen += charPath.Advance ;
				// The next glyph's matrix translates by the pen position with X scaled by the
				// width factor, matching the offsets used for the combined outline.
				realizedTransformation = combinedTransformation *
					Transformation4D.Translation(new QUAVIRA.Math.Vector3D(pen.X * _widthFactor, pen.Y, 0)) ;
			}

			// Returns where the next run would start: the width-scaled total advance mapped
			// through the combined matrix.
			return (Vector3D)combinedTransformation.TransformTo3D((Point2D)_advance) ;
		}

		public IShape2D CanonicalPath
		{
			get { return _path ; }
		}

		public IShape2D TransformedPath
		{
			get { return new GeneralShape2D(_path, _transformation, true) ; }
		}

		public Matrix2D BasicTransformation
		{
			get { return _transformation ; }
		}

		public bool Filled
		{
			get { return _font.Filled ; }
		}

		public Vector2D CanonicalAdvance
		{
			get { return _advance ; }
		}

		public Vector2D Advance
		{
			// Maps the canonical advance through the run transformation only, without any caller
			// transformation.
			get { return _transformation.Transform(_advance) ; }
		}

		public override string ToString()
		{
			return _text ;
		}
	}
}

using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>
	/// A run of TrueType text as one outline: the glyph path in the font's path units, the scaling
	/// that brings it to canonical (one unit high) glyphs and the character transformation that
	/// brings those to the text's size and slant.
	/// </summary>
	internal class StringPath : ILayoutedText
	{
		private readonly string text_;
		private readonly IDxfFont font_;
		private readonly Color color_;
		private readonly IShape2D path_;
		private readonly Matrix2D transformation_;
		private readonly Vector2D advance_;

		/// <param name="advance">The advance of the text, at the text's size.</param>
		public StringPath( string text, IDxfFont font, Color color, IShape2D path, Matrix2D charTransformation,
			Matrix2D scaling, Vector2D advance )
		{
			text_ = text;
			font_ = font;
			color_ = color;
			path_ = path;
			transformation_ = charTransformation * scaling;
			advance_ = advance;
		}

		public string Text
		{
			get { return text_; }
		}

		public IDxfFont Font
		{
			get { return font_; }
		}

		public Color Color
		{
			get { return color_; }
		}

		public bool Filled
		{
			get { return font_.Filled; }
		}

		public IShape2D CanonicalPath
		{
			get { return path_; }
		}

		public IShape2D TransformedPath
		{
			get { return new GeneralShape2D( path_, transformation_, true ); }
		}

		public Matrix2D BasicTransformation
		{
			get { return transformation_; }
		}

		public Vector2D CanonicalAdvance
		{
			get
			{
				// A text of no height has no canonical advance.
				if ( transformation_.GetDeterminant() == 0 )
					return Vector2D.Zero;
				return transformation_.GetInverse().Transform( advance_ );
			}
		}

		public Vector2D Advance
		{
			get { return advance_; }
		}

		public Vector3D Draw( IPathDrawer drawer, Matrix4D transformation, double thicknessOffset )
		{
			drawer.DrawPath( path_, transformation * (Matrix4D)transformation_, color_, Filled, true, thicknessOffset );
			return (Vector3D)transformation.TransformTo3D( (Point2D)advance_ );
		}

		public override string ToString()
		{
			return text_;
		}
	}
}

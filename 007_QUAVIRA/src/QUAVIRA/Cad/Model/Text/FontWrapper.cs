using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>
	/// Class to associate a shape with a transform.
	/// </summary>
	internal class GlyphPlacement
	{
		public GlyphPlacement() {}
		public GlyphPlacement(IShape2D shape, Matrix3D transform)
		{
			this.shape = shape;
			this.transform = transform;
		}

		/// <summary>
		/// Gets or sets the shape.
		/// </summary>
		/// <value>The shape.</value>
		public IShape2D Shape
		{
			get { return shape; }
			set { shape = value; }
		}

		/// <summary>
		/// Gets or sets the transform.
		/// </summary>
		/// <value>The transform.</value>
		public Matrix3D Transform
		{
			get { return transform; }
			set { transform = value; }
		}

		IShape2D shape;

		Matrix3D transform;
	}

	/// <summary>
	/// Wraps a font text element as an IDxfFont. Text is turned into filled outline
	/// shapes; metrics and glyphs are taken from the wrapped font text element.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
	internal class FontAdapter : IDxfFont
	{
		readonly FontTextElement systemFont;

		/// <summary>
		/// Initializes a new instance of the <see cref="FontAdapter"/> class.
		/// </summary>
		/// <param name="systemFont">The font text element.</param>
		public FontAdapter(FontTextElement systemFont) {
			this.systemFont = systemFont;
		}

		public ILayoutedText GetText(string s, Color color, bool forMeasuring) {
			GeneralShape2D genericShape;
			using (GraphicsPath p = systemFont.ToGraphicsPath(s)) {
				// The path is disposed when this block ends, so only the converted shape is kept
				// past it.
				genericShape = (GeneralShape2D)p;
			}

			// Nonzero winding keeps regions filled where glyph contours overlap, which even-odd
			// filling would leave as holes.
			genericShape.FillMode = QUAVIRA.Math.Geometry.FillMode.Winding;

			// Ensure fast bounds calculation.
			IShape2D slowBoundsShape = genericShape.HasSegments ? new CachedBoundsShape2D(genericShape) : NullShape2D.Instance;

			// An outline with no segments is passed on as the shared null shape, not a
			// cached-bounds wrapper.
			return new StringPath(s, this, color, slowBoundsShape,
				systemFont.CharTransformation, Transformation2D.Scaling(systemFont.ScaleFactor),
				systemFont.GetAdvance(s, null));
		}

		public bool Filled
		{
			get { return true; }
		}

		public bool IsTrueTypeFont
		{
			get { return true; }
		}

		public ITextMetrics Metrics 
		{
			get { return systemFont; }
		}

		public Font TrueTypeFont 
		{
			// Yields null, rather than throwing, when no font text element is wrapped.
			get { return systemFont == null ? null : systemFont.Font; }
		}

		public bool IsDefinedCharacter(char c) {
			return systemFont.IsSupportedChar(c);
		}

		/// <summary>
		/// Indicates whether the wrapped font text element has an outline.
		/// </summary>
		/// <value><c>true</c> if the wrapped font text element has an outline; otherwise, <c>false</c>.</value>
		public bool UsesOutlines
		{
			get { return systemFont.HasOutline; }
		}

		public ICanonicalGlyph GetCanonicalGlyph(char ch, bool forMeasuring) {

			GlyphBase glyph = systemFont.GetGlyph(ch);

			// Callers drawing text get the font's own glyph object; only measuring callers get it
			// wrapped in a DelegatingGlyph.
			if (forMeasuring == false) {
				return glyph;
			}

			// Wrap the glyph when it is used for measuring.
			return new DelegatingGlyph(glyph);
		}
	}
}

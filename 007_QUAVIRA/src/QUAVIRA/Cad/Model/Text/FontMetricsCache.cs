/*
 * Loads a System.Drawing font at a fixed em size of 144 world units and caches glyph outlines per
 * character, scaled into the units used by the rest of the text code. The constructor resolves the
 * font, then lays out a probe string to fix the glyph scale and baseline origin. When the probe
 * yields outline points, these come from its measured bounds; otherwise they come from the
 * family's ascent. GetGlyph reuses that origin and scale for every character, builds each outline
 * once and keeps it in a dictionary guarded by a lock.
 */
using System.Collections.Generic ;
using System.Drawing ;
using System.Drawing.Drawing2D ;
using QUAVIRA.Cad.Base ;
using QUAVIRA.Math ;
using QUAVIRA.Math.Geometry ;
using QUAVIRA.Text ;
using Point2D = QUAVIRA.Math.Point2D ;

namespace QUAVIRA.Cad.Model.Text
{
	internal class FontMetricsCache
	{
		private readonly System.Drawing.Font _font ;
		private readonly double _transformedFactor ;
		private readonly double _factor ;
		private readonly double _relativeDescent ;
		private readonly PointF _origin ;
		private readonly bool _defaultFont ;

		internal const float BaseEmSize = 144 ;
		internal const double LineSpacingRatio = 1.25 ;

		readonly Dictionary<char, Glyph> _charMap = new Dictionary<char, Glyph>() ;

		public FontMetricsCache(string typefaceName, bool isBold, bool isItalic)
		{
			System.Drawing.FontFamily fontFamily ;
			System.Drawing.FontStyle fontStyle ;
			FontDescriptor fontDescriptor ;
			// A failed FindFont marks the font as substituted; the family and style it returns
			// through the out parameters are used either way.
			_defaultFont = !FontLookup.FindFont(typefaceName, isBold, isItalic, out fontFamily, out fontStyle,
				out fontDescriptor) ;
			// Bold and italic are forced onto the style even when the lookup returned a style
			// without them.
			if (isBold)
				fontStyle |= System.Drawing.FontStyle.Bold ;
			if (isItalic)
				fontStyle |= System.Drawing.FontStyle.Italic ;
			// World units at 144 keep the outline size independent of device resolution.
			_font = new System.Drawing.Font(fontFamily, BaseEmSize, fontStyle, System.Drawing.GraphicsUnit.World) ;
			using (var path = new System.Drawing.Drawing2D.GraphicsPath())
			{
				using (var format = new System.Drawing.StringFormat(StringFormat.GenericTypographic))
				{
					format.FormatFlags |= System.Drawing.StringFormatFlags.MeasureTrailingSpaces ;
					path.AddString(StringLookup.GetString(1866), _font.FontFamily, (int)_font.Style,
						BaseEmSize, new System.Drawing.PointF(0, 0), format) ;
				}

				// A path with more than one point means the probe rendered outlines, and the scale
				// then comes from its height: bounds 100 tall give a glyph scale of 0.01, which
				// maps the probe's height to 1.
				if (path.PointCount > 1)
				{
					RectangleF bounds = path.GetBounds() ;
					double descentFactor = 1 / bounds.Height ;
					double ascent = fontFamily.GetCellAscent(fontStyle) ;
					double descent = fontFamily.GetCellDescent(fontStyle) ;
					double lineSpacing = fontFamily.GetLineSpacing(fontStyle) ;
					_factor = 1 ;
					_relativeDescent = descent / ascent ;
					// Shifting by -Bottom puts the lowest probe outline point at y = 0.
					_origin = new PointF(0, (float)(-bounds.Bottom)) ;
					_transformedFactor = descentFactor ;
				}
				else
				{
					// Fallback to font metrics when the probe produced no outline points.
					double emHeight = fontFamily.GetEmHeight(fontStyle) ;
					double ascent = fontFamily.GetCellAscent(fontStyle) ;
					double descent = fontFamily.GetCellDescent(fontStyle) ;
					// emHeight cancels out, leaving 144 / ascent * 1.25; for example, ascent 1854
					// gives about 0.0971, and the origin below always works out to (0, -144).
					double scale = BaseEmSize * emHeight / ascent * LineSpacingRatio / emHeight ;
					_factor = 1 ;
					_relativeDescent = descent / ascent ;
					_origin = new PointF(0, (float)(-(ascent * scale) / LineSpacingRatio)) ;
					// A glyph scale of 1.25 / 144 makes EmSize come out as exactly 1.25.
					_transformedFactor = LineSpacingRatio / BaseEmSize ;
				}
			}
		}

		/// <summary>
		/// Font used to retrieve the glyph from which to get the path.
		/// </summary>
		public System.Drawing.Font Font
		{
			get { return _font ; }
		}

		public double UnitScale
		{
			get { return _factor ; }
		}

		public double DescentRatio
		{
			get { return _relativeDescent ; }
		}

		/// <summary>
		/// Tranformation origin.
		/// </summary>
		public PointF BaselineOrigin
		{
			get { return _origin ; }
		}

		public bool IsSubstituted
		{
			get { return _defaultFont ; }
		}

		/// <summary>
		/// Factor by which the path-derived geometry needs to be transformed.
		/// </summary>
		public double GlyphScale
		{
			get { return _transformedFactor ; }
		}

		public double EmSize
		{
			get { return BaseEmSize * _transformedFactor ; }
		}

		public Glyph GetGlyph(char c)
		{
			Glyph glyph ;
			// The lock makes the lookup and the insert one step, so concurrent callers asking for
			// the same char cannot both add it; Add would throw on a duplicate key.
			lock (_charMap)
			{
				if (!_charMap.TryGetValue(c, out glyph))
				{
					using (var currentPath = new System.Drawing.Drawing2D.GraphicsPath())
					{
						var format = new System.Drawing.StringFormat(StringFormat.GenericTypographic) ;
						format.FormatFlags |= System.Drawing.StringFormatFlags.MeasureTrailingSpaces ;
						format.FormatFlags &= ~StringFormatFlags.NoWrap ;

						// Each char is laid out at the shared origin and then scaled by
						// GlyphScale, so all glyphs share one baseline and one unit.
						currentPath.AddString(c.ToString(), _font.FontFamily, (int)_font.Style, BaseEmSize, _origin,
							format) ;
						var pathShape = GeneralShape2D.Create(currentPath, QUAVIRA.Math.Transformation2D.Scaling(_transformedFactor)) ;
						IShape2D path ;
						// A character with no outline gets the shared null shape; in both cases
						// the advance stays zero and the glyph is marked filled.
						if (pathShape.HasSegments)
							path = new CachedBoundsShape2D(pathShape) ;
						else
							path = NullShape2D.Instance ;
						glyph = new Glyph(c, path, Vector2D.Zero, true) ;

						format.Dispose();
					}

					_charMap.Add(c, glyph) ;
				}
			}
			return glyph ;
		}
	}
}

using System;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>
	/// The metrics for <see cref="ShxFont"/>.
	/// </summary>
	internal class ShxTextMetrics : TextMetricsBase
	{
		/// <summary>
		/// Constructor defining a scaling factor.
		/// </summary>
		public ShxTextMetrics(TextStyle fs, ShxFile sf) : base(fs)
		{
			shxFile = sf;
			// Heights are normalised to the font's Above value, falling back to Height when Above
			// is 0; e.g. Above 21 gives a scale of 1/21.
			double h = sf.Above != 0 ? sf.Above : sf.Height;
			scale = 1.0 / h;
			descent = sf.Below * scale;
			// When IsVertical is set, the font's horizontal linefeed advance replaces the base line
			// feed, scaled by the ascent.
			lineFeedAdvance = fs.IsVertical ? new Vector2D(sf.HorizontalLinefeedAdvance * scale * Ascent, 0) : base.LineFeedAdvance;
			// This shares its cache with ShxFont instances built for the same file.
			glyphCache = ShxFont.GetCache(sf, scale);
		}

		/// <summary>Expose the font file</summary>
		public ShxFile ShxFile
		{
			get
			{
				return shxFile;
			}
		}

		/// <summary>Expose the scaling factor</summary>
		public double Scale
		{
			get
			{
				return scale;
			}
		}

		/// <summary>Unit line spacing factor; all ShxFonts are unit length vertically</summary>
		protected override double AscentFactor
		{
			get
			{
				return 1.0;
			}
		}

		/// <summary>Descent: Shape from font html help says "B" units is the baseline, so the descent is the negative value of <c>font.Below</c></summary>
		protected override double DescentFactor
		{
			get
			{
				return descent;
			}
		}

		/// <summary>Bounding box per defined glyph, adjusting for the leftmost glyph that may be <c>NULL</c>.</summary>
		protected override QUAVIRA.Math.Bounds2D GetBounds(string ch, QUAVIRA.Math.Matrix2D tm, WhiteSpaceHandlingFlags ws, bool bd)
		{
			Bounds2D bounds = new Bounds2D();
			Vector2D v = Vector2D.Zero;
			double ch_sp = CharSpacingFactor*tm.M00;
			double tm_m11 = tm.M11;

			// Start adjustment.
			if ((ws & WhiteSpaceHandlingFlags.IncludeStart) != 0)
				bounds.Update(v.X, v.Y);

			for (int i = 0; i < ch.Length; i++)
			{
				GlyphBase shxLayout = glyphCache.GetGlyph(ch[i], IsVertical, '?');
				if (shxLayout.HasPath)
				{
					Bounds2D x = shxLayout.GetBounds();
					if (x.Initialized)
					{
						// With bd set, the box's y extent uses the font descent instead of the
						// glyph's own top.
						double maxY = bd ? descent : x.Corner2.Y;
						bounds.Update(tm.Transform(new Point2D(x.Corner1.X, maxY)) + v);
						bounds.Update(tm.Transform(new Point2D(x.Corner2.X, x.Corner1.Y)) + v);
					}
					else if (char.IsWhiteSpace(shxLayout.Letter))
					{
						// We want to include space characters with left or right whitespace
						// (though probably not B &c. underline WS style), since spaces need 
						// to be eaten that would otherwise sit at the end of lines.
						if ((ws & WhiteSpaceHandlingFlags.IncludeStart) != 0 && i == 0 || 
                            (ws & WhiteSpaceHandlingFlags.IncludeEnd) != 0 && i == ch.Length - 1) {
							bounds.Update(tm.Transform(new Point2D(0, 0)) + v);
							bounds.Update(tm.Transform(new Point2D(shxLayout.Advance.X, 0)) + v);
						}
					}
					Vector2D adv = shxLayout.Advance;
					// Only x advances are scaled by character spacing; y advances use the matrix's
					// y scale.
					double xadv = ch_sp * adv.X;
					v.X += xadv;
					v.Y += tm_m11*adv.Y;
				}
			}
			if (ch.Length > 0)
				AdjustBounds(bounds, ch, ws, bd, 1.0);
			return bounds;
		}

		/// <summary>Bounds of simple space-calculating layout where line feeds are within the content.</summary>
		protected override Vector2D MeasureAdvance(string a, System.Collections.Generic.IList<Vector2D> b)
		{
			Point2D v = Point2D.Zero;
			for (int i = 0; i < a.Length; i++)
			{
				GlyphBase shxLayout = glyphCache.GetGlyph(a[i], IsVertical, '?');
				if (shxLayout.HasPath)
				{
					Vector2D adv = shxLayout.Advance;
					v.X += adv.X;
					v.Y += adv.Y;
				}
				if (b != null)
					b.Add((Vector2D)v);
			}
			// Character spacing scales only the total x advance.
			return new Vector2D(CharSpacingFactor*v.X, v.Y);
		}

        public override Vector2D LineFeedAdvance { 
            get {
                return lineFeedAdvance;
            }
        }

		private readonly ShxFile shxFile;		// The font in question
		private readonly double scale;		// What to scale the units by (the reciprocal is the actual font height)
		private readonly double descent;		// Below/Height
		private readonly Vector2D lineFeedAdvance;		// LineFeed
		private readonly ShxFont.GlyphCache glyphCache;
	}
}

using System.Collections.Generic;
using System;
using System.Drawing;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>
	/// A <see cref="IDxfFont"/> implementation that wraps around a
	/// <see cref="ShxFile"/>.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Glyphs are cached <see cref="GlyphCache"/> instances, to be used by all instances of this (sharing
	/// the wrapped <see cref="ShxFile"/>).
	/// </para>
	/// </remarks>
	internal class ShxFont : IDxfFont
	{
		/// <summary>
		/// Get or create a glyph cache for <see cref="ShxFile"/>/hgt.
		/// </summary>
		internal static GlyphCache GetCache(ShxFile shapeFile, double heightFactor)
		{
			GlyphCache res;
			lock (cacheByFileName)
			{
				// The cache is keyed only by file name, so a later call with a different height
				// factor for the same file gets the first factor's cache.
				if (!cacheByFileName.TryGetValue(shapeFile.FileName, out res))
				{
					res = new GlyphCache(shapeFile, heightFactor);
					cacheByFileName.Add(shapeFile.FileName, res);
				}
			}
			return res;
		}

		/// <summary>Create wrapper around a <see cref="ShxFile"/>.</summary>
		public ShxFont(ShxTextMetrics f, bool useFractions)
		{
			metrics = f;
			glyphCache = GetCache(f.ShxFile, f.Scale);
		}

		/// <summary>Get the wrapped font</summary>
		internal ShxFile ShxFileSource
		{
			get
			{
				return glyphCache.SourceFile;
			}
		}

		// @inheritdoc@
		public ILayoutedText GetText(string ch, Color c, bool vert)
		{
			GlyphBase[] layouts = new GlyphBase[ch.Length];
			int i = 0;
			foreach (char c1 in ch)
			{
				GlyphBase l = glyphCache.GetGlyph(c1, vert, '?');
				// Glyphs whose HasPath is false are skipped, so the array can be shorter than the
				// string.
				if (l.HasPath)
					layouts[i++] = l;
			}

			// Adjust array size after blanks are deleted.
			if (i < layouts.Length)
			{
				GlyphBase[] layouts2 = new GlyphBase[i];
				Array.Copy(layouts, layouts2, i);
				layouts = layouts2;
			}

			return new LayoutedTextRun(ch, this, c, layouts, metrics.CharTransformation, metrics.CharSpacingFactor);
		}

		/// <summary>Retrieve the <see cref="QUAVIRA.Text.ICanonicalGlyph"/> instance for a specific <paramref name="ch"/>.</summary>
		public ICanonicalGlyph GetCanonicalGlyph(char ch, bool vertical)
		{
			return glyphCache.GetGlyph(ch, vertical, '?');
		}

		/// <summary>Always <c>false</c>; no fill for autoCAD fonts.</summary>
		public bool Filled
		{
			get
			{
				return false;
			}
		}

		/// <summary>This implementation does not support true-type fonts</summary>
		public bool IsTrueTypeFont
		{
			get
			{
				return false;
			}
		}

		/// <summary>Expose the metrics; we don't add any metrics.</summary>
		public ITextMetrics Metrics
		{
			get
			{
				return metrics;
			}
		}

		/// <summary>
		/// This is not a True Type implementation, so return <c>null</c>.
		/// </summary>
		public Font TrueTypeFont
		{
			get
			{
				return null;
			}
		}

		/// <summary>Determine whether character <paramref name="ch"/> is defined as a glyph to draw.</summary>
		public bool IsDefinedCharacter(char ch)
		{
			return glyphCache.HasGlyph(ch);
		}

		private readonly ShxTextMetrics metrics;
		private readonly GlyphCache glyphCache;
		private static readonly Dictionary<string, GlyphCache> cacheByFileName = new Dictionary<string, GlyphCache>();

		/// <summary>
		/// Caching wrapper for specific glyphs; no need for glyph caches to reside in
		/// two-levels of caches (as <see cref="ShxFile"/> would have to get a cache and
		/// its glyphs).
		/// </summary>
		internal class GlyphCache
		{
			/// <summary>Create.</summary>
			public GlyphCache(ShxFile sf, double hfct)
			{
				shxFile = sf;
				glyphs = new Dictionary<int, GlyphBase>();
				// The negative y scale flips the shape's y axis when the glyph is built.
				scaling = new Matrix2D(hfct, 0, 0, -hfct);
			}

			/// <summary>Expose the wrapped font file</summary>
			internal ShxFile SourceFile
			{
				get
				{
					return shxFile;
				}
			}

			/// <summary>Determine whether <paramref name="c"/> is defined.</summary>
			internal bool HasGlyph(char c)
			{
				return shxFile.GetShape(c) != null;
			}

			/// <summary>
			/// Get or construct the shape for character<paramref name="c"/>/<paramref name="vert"/>; call back <see cref="ShxFile.GetShape"/>, with
			/// <paramref name="fc"/> as fallback.
			/// </summary>
			internal GlyphBase GetGlyph(char c, bool vert, char fc)
			{
				// Hash on the value, where we except to overflow (which we don't care about
				// anyway) for vertical chars.
				int hash = vert ? -c : c;
				lock (glyphs)
				{
					GlyphBase res;
					glyphs.TryGetValue(hash, out res);
					if (res == null)
					{
						// An undefined character takes the fallback's shape but is still cached
						// and labelled as itself, and when neither exists it becomes a glyph with
						// no shape.
						ShxShape shape = shxFile.GetShape(c) ?? shxFile.GetShape(fc);
						if (shape == null)
							res = new Glyph(c);
						else
						{
							Point2D advance;
							IShape2D glyphShape = new GeneralShape2D(shape.GetGlyphShape(vert, out advance, null), scaling, true);
							double sclx = scaling.M00;
							advance.X *= sclx;
							// The y advance is negated to match the flipped y axis of the scaling.
							advance.Y *= -sclx;
							res = new Glyph(c, glyphShape, new Vector2D(advance.X, advance.Y), false);
						}
						glyphs.Add(hash, res);
					}
					return res;
				}
			}

			private readonly ShxFile shxFile;						// The wrapped font (not our concern)
			private readonly Dictionary<int, GlyphBase> glyphs;			// Glyph cache
			private readonly Matrix2D scaling;						// Scaling relative to normally 1 unit high/wide font

		}
	}
}

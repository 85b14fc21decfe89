using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using QUAVIRA.Cad.Drawing;

namespace QUAVIRA.Cad.Model.Text
{
   /// <summary>
   /// Defines a text element wrapping a .NET font.
   /// </summary>
   /// <remarks>
   /// Glyph paths are computed at a standard size and then scaled up or down as needed.
   /// </remarks>
   internal class FontTextElement : TextMetricsBase
   {
      /// <summary>
      /// Initializes a new text element for the font of a text style.
      /// </summary>
      /// <param name="textStyle">Text style this element applies to.</param>
      /// <param name="useBigFont">If true, then the big font is adopted rather than the normal one.</param>
      internal FontTextElement(TextStyle textStyle, bool useBigFont)
         : base(textStyle)
      {
         // The big font or the normal font of the style is chosen here once; the element never
         // switches fonts afterwards.
         _info = GetInfoFromCachedOrNew(useBigFont ? textStyle.BigFontFilename : textStyle.FontName, textStyle.IsBold, textStyle.IsItalic);
      }

      /// <summary>
      /// Initializes a new text element for a specific font.
      /// </summary>
      /// <param name="fontFileNameOnly">File name plus optional extension (but no path).</param>
      /// <param name="textStyle">Text style this element applies to.</param>
      internal FontTextElement(string fontFileNameOnly, TextStyle textStyle)
         : base(textStyle)
      {
         // Bold and italic still come from the style even though the font file is given
         // explicitly.
         _info = GetInfoFromCachedOrNew(fontFileNameOnly, textStyle.IsBold, textStyle.IsItalic);
      }

      /// <summary>
      /// Returns suitable font metrics from internal cache or, if not present, newly created ones.
      /// </summary>
      /// <param name="fontFileNameOnly">See parameter with the same name in constructor.</param>
      /// <param name="isBold">Whether the font is bold.</param>
      /// <param name="isItalic">Whether the font is italic.</param>
      /// <returns>Cached or new font metrics.</returns>
      private static FontMetricsCache GetInfoFromCachedOrNew(string fontFileNameOnly, bool isBold, bool isItalic)
      {
         // A null name is cached under the empty-name key, so all null requests share one metrics
         // entry.
         if (fontFileNameOnly == null)
            fontFileNameOnly = string.Empty;
         else
         {
            // The ".shx" suffix is stripped in any letter case, so "txt.shx" and "TXT" resolve to
            // the same cache entry.
            if (fontFileNameOnly.EndsWith(".shx", StringComparison.InvariantCultureIgnoreCase))
               fontFileNameOnly = fontFileNameOnly.Substring(0, fontFileNameOnly.Length - 4);
         }

         // The key is the lower-cased name, bold flag and italic flag joined by NUL, for example
         // "arial\0True\0False", so file names differing only in case share metrics.
         string key = fontFileNameOnly.ToLowerInvariant() + "\0" + isBold.ToString() + "\0" + isItalic.ToString();

         FontMetricsCache fontInfo = null;

         // Lock to ensure that no other thread has modified _cachedInfo while we were
         // checking if key was present or when inserting our new entry.
         lock (_cachedInfo)
         {
            // Metrics are created inside the lock, so two threads asking for the same new key
            // never build two instances.
            if (!_cachedInfo.TryGetValue(key, out fontInfo))
            {
               fontInfo = new FontMetricsCache(fontFileNameOnly, isBold, isItalic);
               // Under the lock TryGetValue has just failed, so this check always passes; Add
               // cannot throw on a duplicate here.
               if (!_cachedInfo.ContainsKey(key))
                  _cachedInfo.Add(key, fontInfo);
            }
         }
         // The returned instance is shared by every element with the same key and lives for the
         // rest of the process.
         return fontInfo;
      }

      /// <summary>
      /// Returns the System.Drawing.Font used by this text element.
      /// </summary>
      public Font Font
      {
         get { return _info.Font; }
      }

      /// <summary>
      /// Scale factor from glyph path units to text units.
      /// </summary>
      public double ScaleFactor
      {
         // Glyph paths are built at EmSize 144, so this factor is what brings their coordinates
         // into text units.
         get { return _info.GlyphScale; }
      }

      /// <summary>
      /// The origin at which glyph paths are added.
      /// </summary>
      public PointF Origin
      {
         get { return _info.BaselineOrigin; }
      }

      /// <summary>
      /// Tells whether the font supports the specified character.
      /// </summary>
      /// <param name="c">The character to query.</param>
      /// <returns>True.</returns>
      public bool IsSupportedChar(char c)
      {
         // Every character is reported as supported, so no fallback font is ever chosen on the
         // basis of this element.
         return true;
      }

      /// <summary>
      /// Em size of the system font.
      /// </summary>
      protected override double SystemFontScale
      {
         // This base-class override is backed by the em size of the cached metrics, not by the
         // EmSize constant.
         get { return _info.EmSize; }
      }

      /// <summary>
      /// Ascent factor of the font.
      /// </summary>
      protected override double AscentFactor
      {
         // The ascent factor is taken from the unit scale of the cached metrics.
         get { return _info.UnitScale; }
      }

      /// <summary>
      /// Descent factor of the font.
      /// </summary>
      protected override double DescentFactor
      {
         get { return _info.DescentRatio; }
      }

      /// <summary>
      /// Returns the boundaries of a string.
      /// </summary>
      /// <param name="s">String to retrieve boundaries for.</param>
      /// <param name="matrix">The matrix to apply to the char locations in the string.</param>
      /// <param name="whiteSpaceHandlingFlags">Modifies the default behavior for removal of white space from before/after characters.</param>
      /// <param name="processControlCharacters">If true, then _ and ^ control characters are taken into consideration.</param>
      /// <returns>Boundaries.</returns>
      protected override Bounds2D GetBounds(string s, Matrix2D matrix,
         WhiteSpaceHandlingFlags whiteSpaceHandlingFlags, bool processControlCharacters)
      {
         Bounds2D result = new Bounds2D();
         Matrix2D m;
         // The path is measured without a transform so that the matrix and the glyph scale can be
         // applied together below.
         using (GraphicsPath graphicsPath = ToGraphicsPath(s))
         {
            // With zero or one point there is no outline to measure, for example for an empty or
            // all-blank string, and the bounds stay empty.
            if (graphicsPath.PointCount > 1)
            {
               // The GraphicsPath is computed in glyph units, so the scale factor is applied as well.
               m = matrix * Transformation2D.Scaling(ScaleFactor);
               using (Matrix matrix2 = m.ToMatrix())
               {
                  RectangleF bounds = graphicsPath.GetBounds(matrix2);
                  // GDI+ rectangles grow downwards, so Bottom and Top are swapped into model Y-up
                  // corners only through the two Update calls; their order does not matter.
                  result.Update(new Point2D((double)bounds.Left, (double)bounds.Bottom));
                  result.Update(new Point2D((double)bounds.Right, (double)bounds.Top));
               }
            }
         }

         // Whitespace and control-character adjustment needs at least one character; an empty
         // string returns empty bounds.
         if (s.Length > 0)
         {
            AdjustBounds(result, s, whiteSpaceHandlingFlags,
               processControlCharacters, 0.9815);
         }
         return result;
      }

      /// <summary>
      /// Returns the GraphicsPath for the given string. No Matrix has been applied.
      /// </summary>
      /// <param name="s">String to get path of.</param>
      /// <returns>Path.</returns>
      public GraphicsPath ToGraphicsPath(string s)
      {
         GraphicsPath graphicsPath = new GraphicsPath();
         // A copy of GenericTypographic is made so that adding NoWrap does not change the shared
         // instance.
         System.Drawing.StringFormat format = new System.Drawing.StringFormat(StringFormat.GenericTypographic);
         format.FormatFlags |= StringFormatFlags.NoWrap;
         // With a spacing factor of exactly 1, one AddString call keeps the font's own kerning;
         // any other factor places each character separately.
         if (CharSpacingFactor == 1.0)
         {
            // Use a single AddString if no char spacing is used.
            try
            {
               // A failing AddString is swallowed and the path is returned empty, so callers see
               // empty bounds rather than an exception.
               graphicsPath.AddString(s, Font.FontFamily, (int)Font.Style, EmSize,
                  _info.BaselineOrigin, format);
            }
            catch (Exception)
            {
            }
         }
         else
         {
            double scaledCharSpacingFactor = CharSpacingFactor;
            // Trailing-space measuring is needed here because a single space measured on its own
            // would otherwise have zero advance.
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            PointF origin = _info.BaselineOrigin;
            for (int i = 0; i < s.Length; i++)
            {
               char c = s[i];
               string charStr = c.ToString();
               graphicsPath.AddString(charStr, Font.FontFamily, (int)Font.Style, EmSize,
                  origin, format);
               // The advance is measured in 144-em units, the same units as the path, so no
               // scaling is applied before moving the origin.
               Vector2D printDevicePositionCharOffset = Vector2DForString(charStr, null);
               // For example, with a 100-unit advance and a factor of 1.2, the next character
               // starts 120 units further along.
               double totalOffset = printDevicePositionCharOffset.X * scaledCharSpacingFactor;
               origin.X += (float)totalOffset;
               origin.Y += (float)printDevicePositionCharOffset.Y;
            }
         }
         // The format is disposed only on the normal path; an exception from AddString inside the
         // loop skips this disposal.
         format.Dispose();
         return graphicsPath;
      }

      /// <summary>
      /// Returns a glyph for the specified character.
      /// </summary>
      /// <param name="letter">The letter you're interested in.</param>
      /// <returns>The glyph from the cached font metrics.</returns>
      public Glyph GetGlyph(char letter)
      {
         return _info.GetGlyph(letter);
      }

      /// <summary>
      /// Offset of text string regardless of spaces between characters and control characters.
      /// </summary>
      /// <param name="s">The string to measure.</param>
      /// <param name="charPositions">If not null, this list gets one Vector2D position added to it for each character in the text.</param>
      /// <returns>The offset in em size units.</returns>
      private Vector2D Vector2DForString(string s, IList<Vector2D> charPositions)
      {
         if (string.IsNullOrEmpty(s))
            return Vector2D.Zero;

         Vector2D result = Vector2D.Zero;

         // Precision will be in drawing system em size units. No scaling applied yet.
         Graphics graphics = DrawingHelpers.SharedGraphics;
         if (charPositions != null)
         {
            // Gets the position after each character, in batches of at most 32 ranges per call.
            System.Drawing.StringFormat format = new System.Drawing.StringFormat(StringFormat.GenericTypographic);
            format.FormatFlags |= _stringFormatFlags;
            try
            {
               for (int start = 0; start < s.Length; start += 32)
               {
                  int count = s.Length - start < 32 ? s.Length - start : 32;
                  CharacterRange[] characterRanges = new CharacterRange[count];
                  for (int i = 0; i < count; ++i)
                     characterRanges[i] = new CharacterRange(start + i, 1);

                  format.SetMeasurableCharacterRanges(characterRanges);
                  // A zero-size layout rectangle together with NoWrap and NoClip measures the whole
                  // string on one line without clipping.
                  Region[] regions = graphics.MeasureCharacterRanges(s, _info.Font, new RectangleF(0, 0, 0, 0), format);
                  if (regions.Length > 0)
                  {
                     for (int i = 0; i < regions.Length; ++i)
                     {
                        System.Drawing.Region region = regions[i];

                        // Only the right side of the region is used.
                        RectangleF region_rectangleF = region.GetBounds(graphics);
                        region.Dispose();

                        // The last value assigned is the advance of the final character, and that is
                        // what this method returns.
                        result = new Vector2D(region_rectangleF.Right, 0);
                        charPositions.Add(result);
                     }
                  }
               }
            }
            finally
            {
               format.Dispose();
            }
         }
         else
         {
            // Gets the position after the last character only.
            CharacterRange[] characterRanges = new CharacterRange[1];
            // One range covering the whole string returns a single region whose right edge is the
            // total advance.
            characterRanges[0] = new CharacterRange(0, s.Length);
            System.Drawing.StringFormat format = new System.Drawing.StringFormat(StringFormat.GenericTypographic);
            format.FormatFlags |= _stringFormatFlags;
            format.SetMeasurableCharacterRanges(characterRanges);
            try
            {
               Region[] regions = graphics.MeasureCharacterRanges(s, _info.Font, new RectangleF(0, 0, 0, 0), format);
               if (regions.Length > 0)
               {
                  Region region = regions[regions.Length - 1];

                  // Only the right side of the region is used.
                  RectangleF region_rectangleF = region.GetBounds(graphics);
                  region.Dispose();

                  result = new Vector2D(region_rectangleF.Right, 0);
               }
            }
            catch (Exception)
            {
               // Default below will be returned.
            }
            finally
            {
               format.Dispose();
            }
         }

         return result;
      }

      /// <summary>
      /// Computes the horizontal distance of the end of a string if it is drawn at 0,0.
      /// </summary>
      /// <param name="s">The text to measure, perhaps including ^ and _ control characters.</param>
      /// <param name="charPositions">This list gets one Vector2D added to it for every character in s.</param>
      /// <returns>See summary.</returns>
      protected override Vector2D MeasureAdvance(string s, IList<Vector2D> charPositions)
      {
         if (string.IsNullOrEmpty(s))
            return Vector2D.Zero;

         // In drawing system em size units prior to scaling.
         Vector2D result = Vector2DForString(s, charPositions);

         // Scale the result and the character positions to text units.
         Vector2D result2 = _info.GlyphScale * result;
         if (charPositions != null)
         {
            for (int i = 0; i < charPositions.Count; ++i)
               charPositions[i] = _info.GlyphScale * charPositions[i];
         }
         return result2;
      }

      /// <summary>
      /// Returns the corresponding flag of the cached font metrics.
      /// </summary>
      public bool HasOutline
      {
         get { return _info.IsSubstituted; }
      }

      /// <summary>
      /// cachedInfo[fontFileName & "\0" & isBold & "\0" & isItalic] contains the font metrics
      /// corresponding to a font.
      /// </summary>
      private static readonly System.Collections.Generic.Dictionary<string, FontMetricsCache> _cachedInfo =
         new System.Collections.Generic.Dictionary<string, FontMetricsCache>();

      /// <summary>
      /// The resolved font metrics to use for drawing the font.
      /// </summary>
      private readonly FontMetricsCache _info;

      /// <summary>
      /// Em size at which glyph paths are computed.
      /// </summary>
      internal const float EmSize = 144.0f;

      /// <summary>
      /// FitBlackBox keeps overhanging glyph parts, such as italic slants, inside the measured
      /// regions.
      /// </summary>
      private const StringFormatFlags _stringFormatFlags = StringFormatFlags.FitBlackBox |
         StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
   }
}

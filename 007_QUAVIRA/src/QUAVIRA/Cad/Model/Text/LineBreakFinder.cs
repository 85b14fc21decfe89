using System;
using QUAVIRA;

namespace QUAVIRA.Cad.Model.Text
{
   /// <summary>
   /// A class to find the split between two text string parts.
   /// </summary>
   internal class LineBreakFinder : ITokenParser
   {
      /// <summary>
      /// Constructs a new line break finder.
      /// </summary>
      public LineBreakFinder()
      {
      }

      /// <summary>
      /// Returns a Pair containing the part of the paragraph s that comes before and after the
      /// word break.
      /// </summary>
      /// <param name="s">A string of characters.</param>
      /// <param name="startIndex">Index into the string to start looking for the split at. Will be positioned at
      /// the second string char, or at -1 for no word break found.</param>
      /// <returns>The two string parts or null.</returns>
      public Pair<string, string> ReadOpenTag(string s, ref int startIndex)
      {
         // The search walks backwards and never tests index 0, so a split never leaves an empty
         // first part.
         LineBreakTable charTypes = LineBreakTable.Instance;

         while (--startIndex > 0)
         {
            char curChar = s[startIndex];
            char prevChar = s[startIndex - 1];
            if (_canBreak[(int)charTypes[prevChar], (int)charTypes[curChar]])
               return new Pair<string, string>(s.Substring(0, startIndex), s.Substring(startIndex));
         }
         // A value of -1 tells the caller that no break exists before the original index.
         startIndex = -1;
         return null;
      }

      /// <summary>
      /// Returns a Pair containing the part of the paragraph s that comes before and after the
      /// word break, walking forwards.
      /// </summary>
      /// <param name="s">A string of characters.</param>
      /// <param name="startIndex">Index (basically character count) into the string to
      /// start looking for the split after. Will be positioned at the second string char, or at -1 for
      /// no word break found.</param>
      /// <returns>The two string parts or null.</returns>
      public Pair<string, string> ReadCloseTag(string s, ref int startIndex)
      {
         int length = s.Length;
         LineBreakTable charTypes = LineBreakTable.Instance;
         // A negative start is clamped to 0, so the first test is between characters 0 and 1.
         if (startIndex < 0)
            startIndex = 0;
         // Indices up to Length - 1 are tested, so the second part is never empty.
         while (++startIndex < length)
         {
            char curChar = s[startIndex];
            char prevChar = s[startIndex - 1];
            if (_canBreak[(int)charTypes[prevChar], (int)charTypes[curChar]])
               return new Pair<string, string>(s.Substring(0, startIndex), s.Substring(startIndex));
         }
         startIndex = -1;
         return null;
      }

      /// <summary>
      /// Returns the number of enums defined for the given enum type.
      /// </summary>
      /// <param name="enumType">The enum type.</param>
      /// <returns>The number of enums for the enum type.</returns>
      private static int ItemCount(Type enumType)
      {
         return Enum.GetValues(enumType).Length;
      }

      /// <summary>
      /// _canBreak[i,j] is whether we can break between a character of kind i and j.
      /// </summary>
      private static readonly bool[,] _canBreak;

      static LineBreakFinder()
      {
         // The table is square over all GlyphKind values and assumes they run 0..n-1 without gaps.
         int charTypeCount = ItemCount(typeof(GlyphKind));
         _canBreak = new bool[charTypeCount, charTypeCount];
         for (int j = 0; j < charTypeCount; ++j)
         {
            // A break is allowed after ControlCharX regardless of the following kind.
            _canBreak[(int)GlyphKind.ControlCharX, j] = true;
            // Whitespace breaks on either side, except next to ParameterWS, whose cells stay
            // false.
            if (j != (int)GlyphKind.ParameterWS)
            {
               _canBreak[(int)GlyphKind.WS, j] = true;
               _canBreak[j, (int)GlyphKind.WS] = true;
               // A break may come before a new line, but not between two consecutive new lines.
               _canBreak[j, (int)GlyphKind.NonIndentedNewLine] = j != (int)GlyphKind.NonIndentedNewLine;
            }
         }
      }
   }
}

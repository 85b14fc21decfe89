/*
 * Maps between the code page numbers stored in .dwg files, the DrawingCodePage enum and .NET
 * Encoding objects. It uses a single table of 45 entries, and each entry sits at the array
 * position equal to its stored index. GetCodePage and GetEncoding look up by position, while
 * GetCodePageIndex searches in the other direction, from enum value to number. Each entry creates
 * its Encoding only on first request and keeps it for later calls.
 */
using System;
using System.Text;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// Utility class with members for use when handling DXF code pages.
	/// </summary>
	internal static class CodePageTable
	{
		/// <summary>
		/// Named constants for the table positions 0 to 44; each value equals the number in its
		/// name.
		/// </summary>
		public const int CodePageIndex0 = 0;
		public const int CodePageIndex1 = 1;
		public const int CodePageIndex2 = 2;
		public const int CodePageIndex3 = 3;
		public const int CodePageIndex4 = 4;
		public const int CodePageIndex5 = 5;
		public const int CodePageIndex6 = 6;
		public const int CodePageIndex7 = 7;
		public const int CodePageIndex8 = 8;
		public const int CodePageIndex9 = 9;
		public const int CodePageIndex10 = 10;
		public const int CodePageIndex11 = 11;
		public const int CodePageIndex12 = 12;
		public const int CodePageIndex13 = 13;
		public const int CodePageIndex14 = 14;
		public const int CodePageIndex15 = 15;
		public const int CodePageIndex16 = 16;
		public const int CodePageIndex17 = 17;
		public const int CodePageIndex18 = 18;
		public const int CodePageIndex19 = 19;
		public const int CodePageIndex20 = 20;
		public const int CodePageIndex21 = 21;
		public const int CodePageIndex22 = 22;
		public const int CodePageIndex23 = 23;
		public const int CodePageIndex24 = 24;
		public const int CodePageIndex25 = 25;
		public const int CodePageIndex26 = 26;
		public const int CodePageIndex27 = 27;
		public const int CodePageIndex28 = 28;
		public const int CodePageIndex29 = 29;
		public const int CodePageIndex30 = 30;
		public const int CodePageIndex31 = 31;
		public const int CodePageIndex32 = 32;
		public const int CodePageIndex33 = 33;
		public const int CodePageIndex34 = 34;
		public const int CodePageIndex35 = 35;
		public const int CodePageIndex36 = 36;
		public const int CodePageIndex37 = 37;
		public const int CodePageIndex38 = 38;
		public const int CodePageIndex39 = 39;
		public const int CodePageIndex40 = 40;
		public const int CodePageIndex41 = 41;
		public const int CodePageIndex42 = 42;
		public const int CodePageIndex43 = 43;
		public const int CodePageIndex44 = 44;
		/// <summary>
		///  Maps the code page used in a drawing to the corresponding DrawingCodePage.
		/// </summary>
		/// <param name="dwgCodePage">The code page used by the drawing.</param>
		/// <returns>The corresponding DrawingCodePage.</returns>
		public static DrawingCodePage GetCodePage( int dwgCodePage )
		{
			// Direct indexing works because position equals index. Values of 45 or more return
			// Unknown, and callers are expected to pass a non-negative value.
			if ( dwgCodePage < entries.Length )
			{
				return entries[dwgCodePage].CodePage;
			}
			return DrawingCodePage.Unknown;
		}

		/// <summary>
		/// Gets the encoding corresponding to the given code page.
		/// </summary>
		/// <param name="dwgCodePage">The code page used by the drawing.</param>
		/// <returns>The character encoding to use for the given code page.</returns>
		public static Encoding GetEncoding( int dwgCodePage )
		{
			// Uses the same bounds rule as GetCodePage, but out-of-range numbers get the library's
			// default encoding instead of Unknown.
			if ( dwgCodePage < entries.Length )
			{
				// Built on first access and then reused by that entry.
				return entries[dwgCodePage].Encoding;
			}
			return QUAVIRA.Text.Encodings.Default;
		}

		/// <summary>
		/// Finds the stored number for a DrawingCodePage by linear search. Several code pages
		/// appear twice in the table, and the first match wins: Dos932 gives 22 rather than 38, and
		/// Gb2312 gives 31 rather than 39.
		/// </summary>
		public static ushort GetCodePageIndex( DrawingCodePage codePage )
		{
			foreach ( CodePageEntry descriptor in entries )
			{
				if ( descriptor.CodePage == codePage )
				{
					return descriptor.Index;
				}
			}
			// When nothing matches, the result is 0, which is the index of the Unknown entry.
			return 0;
		}

		/// <summary>
		/// Table that maps the code page numbering in .dwg files to the
		/// DrawingCodePage values.
		/// </summary>
		private static CodePageEntry[] entries = new CodePageEntry[]
		{
			new CodePageEntry( 0, DrawingCodePage.Unknown ),
			new CodePageEntry( 1, DrawingCodePage.Ascii ),
			new CodePageEntry( 2, DrawingCodePage.Iso8859_1 ),
			new CodePageEntry( 3, DrawingCodePage.Iso8859_2 ),
			new CodePageEntry( 4, DrawingCodePage.Iso8859_3 ),
			new CodePageEntry( 5, DrawingCodePage.Iso8859_4 ),
			new CodePageEntry( 6, DrawingCodePage.Iso8859_5 ),
			new CodePageEntry( 7, DrawingCodePage.Iso8859_6 ),
			new CodePageEntry( 8, DrawingCodePage.Iso8859_7 ),
			new CodePageEntry( 9, DrawingCodePage.Iso8859_8 ),
			new CodePageEntry( 10, DrawingCodePage.Iso8859_9 ),
			new CodePageEntry( 11, DrawingCodePage.Dos437 ),
			new CodePageEntry( 12, DrawingCodePage.Dos850 ),
			new CodePageEntry( 13, DrawingCodePage.Dos852 ),
			new CodePageEntry( 14, DrawingCodePage.Dos855 ),
			new CodePageEntry( 15, DrawingCodePage.Dos857 ),
			new CodePageEntry( 16, DrawingCodePage.Dos860 ),
			new CodePageEntry( 17, DrawingCodePage.Dos861 ),
			new CodePageEntry( 18, DrawingCodePage.Dos863 ),
			new CodePageEntry( 19, DrawingCodePage.Dos864 ),
			new CodePageEntry( 20, DrawingCodePage.Dos865 ),
			new CodePageEntry( 21, DrawingCodePage.Dos869 ),
			new CodePageEntry( 22, DrawingCodePage.Dos932 ),
			new CodePageEntry( 23, DrawingCodePage.MacRoman ),
			new CodePageEntry( 24, DrawingCodePage.Ansi950 ),
			new CodePageEntry( 25, DrawingCodePage.Ksc5601 ),
			new CodePageEntry( 26, DrawingCodePage.Johab ),
			new CodePageEntry( 27, DrawingCodePage.Dos866 ),
			new CodePageEntry( 28, DrawingCodePage.Ansi1250 ),
			new CodePageEntry( 29, DrawingCodePage.Ansi1251 ),
			new CodePageEntry( 30, DrawingCodePage.Ansi1252 ),
			new CodePageEntry( 31, DrawingCodePage.Gb2312 ),
			new CodePageEntry( 32, DrawingCodePage.Ansi1253 ),
			new CodePageEntry( 33, DrawingCodePage.Ansi1254 ),
			new CodePageEntry( 34, DrawingCodePage.Ansi1255 ),
			new CodePageEntry( 35, DrawingCodePage.Ansi1256 ),
			new CodePageEntry( 36, DrawingCodePage.Ansi1257 ),
			new CodePageEntry( 37, DrawingCodePage.Windows874 ),
			new CodePageEntry( 38, DrawingCodePage.Dos932 ),
			new CodePageEntry( 39, DrawingCodePage.Gb2312 ),
			new CodePageEntry( 40, DrawingCodePage.Ksc5601 ),
			new CodePageEntry( 41, DrawingCodePage.Ansi950 ),
			new CodePageEntry( 42, DrawingCodePage.Johab ),
			new CodePageEntry( 43, DrawingCodePage.Utf16 ),
			new CodePageEntry( 44, DrawingCodePage.Ansi1258 )
		};

		/// <summary>
		/// Pairs one .dwg code page number with its DrawingCodePage and caches the matching
		/// Encoding.
		/// </summary>
		private class CodePageEntry
		{
			private ushort index;
			private DrawingCodePage codePage;
			/// <summary>
			/// Null until the Encoding property is first read.
			/// </summary>
			private Encoding encoding;

			public CodePageEntry( ushort descriptorCode, DrawingCodePage codePage )
			{
				this.index = descriptorCode;
				this.codePage = codePage;
			}

			public ushort Index
			{
				get
				{
					return index;
				}
			}

			public DrawingCodePage CodePage
			{
				get
				{
					return codePage;
				}
			}

			public Encoding Encoding
			{
				get
				{
					// The encoding is resolved from the enum's numeric value and stored, so later
					// reads skip the lookup.
					if ( encoding == null )
					{
						encoding = QUAVIRA.Text.Encodings.GetEncoding( (int)codePage );
					}
					return encoding;
				}
			}
		}
	}
}

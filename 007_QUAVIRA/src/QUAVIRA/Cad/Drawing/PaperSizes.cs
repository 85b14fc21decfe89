/*
 * Maps a PaperKind to a PaperSize by looking up its portrait width and height, in hundredths of an
 * inch, in a table keyed by the kind's enum name. Names ending in "Rotated" look up their base
 * name with the sides swapped, and unknown kinds throw.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// The sizes of the common paper kinds, portrait, in hundredths of an inch; a rotated kind
	/// has its base kind's sides swapped.
	/// </summary>
	public static class PaperSizes
	{
		/// <summary>
		/// The size of <paramref name="paperKind"/>, named after it.
		/// </summary>
		public static PaperSize GetPaperSize( PaperKind paperKind )
		{
			string name = paperKind.ToString();
			bool rotated = name.EndsWith( "Rotated" );
			// The Substring drops the seven letters of "Rotated". For example, "A4Rotated" looks
			// up "A4" as 827 by 1169 and returns 1169 wide by 827 high.
			if ( !sizes_.TryGetValue( rotated ? name.Substring( 0, name.Length - 7 ) : name, out int[] size ) )
				throw new ArgumentException( "No size known for paper kind " + name + ".", "paperKind" );
			// RawKind keeps the kind asked for, rotated or not.
			return new PaperSize( name, size[rotated ? 1 : 0], size[rotated ? 0 : 1] ) { RawKind = (int)paperKind };
		}

		private static int[] Inches( double width, double height )
		{
			return new int[] { (int)System.Math.Round( width * 100 ), (int)System.Math.Round( height * 100 ) };
		}

		private static int[] Millimeters( double width, double height )
		{
			// For example, 210 mm times 100 over 25.4 is 826.77, which rounds to 827.
			return new int[] { (int)System.Math.Round( width * 100 / 25.4 ), (int)System.Math.Round( height * 100 / 25.4 ) };
		}

		private static readonly Dictionary<string, int[]> sizes_ = new Dictionary<string, int[]>
		{
			{ "Letter", Inches( 8.5, 11 ) },
			{ "LetterSmall", Inches( 8.5, 11 ) },
			{ "Legal", Inches( 8.5, 14 ) },
			{ "Executive", Inches( 7.25, 10.5 ) },
			{ "Statement", Inches( 5.5, 8.5 ) },
			{ "Folio", Inches( 8.5, 13 ) },
			{ "Tabloid", Inches( 11, 17 ) },
			{ "Ledger", Inches( 17, 11 ) },
			{ "Standard11x17", Inches( 11, 17 ) },
			{ "CSheet", Inches( 17, 22 ) },
			{ "DSheet", Inches( 22, 34 ) },
			{ "ESheet", Inches( 34, 44 ) },
			{ "A2", Millimeters( 420, 594 ) },
			{ "A3", Millimeters( 297, 420 ) },
			{ "A4", Millimeters( 210, 297 ) },
			{ "A4Small", Millimeters( 210, 297 ) },
			{ "A5", Millimeters( 148, 210 ) },
			{ "A6", Millimeters( 105, 148 ) },
			{ "B4", Millimeters( 257, 364 ) },
			{ "B5", Millimeters( 182, 257 ) },
		};
	}
}

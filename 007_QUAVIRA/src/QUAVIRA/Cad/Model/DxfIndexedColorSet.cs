using System;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// The indexed colour table (ACI): the red, green and blue of the 255 indexed colours, and
	/// the nearest index of any colour.
	/// </summary>
	public static class DxfIndexedColorSet
	{
		/// <summary>
		/// The classic table: 1 to 9 the named colours, 10 to 249 twenty-four hues at five values,
		/// each full and half saturated, 250 to 255 grays; index 0 is black.
		/// </summary>
		public static readonly ArgbColor[] AcadClassicIndexedColors = CreateClassicColors();

		private static ArgbColor[] CreateClassicColors()
		{
			ArgbColor[] colors = new ArgbColor[256];
			uint[] named = { 0x000000, 0xFF0000, 0xFFFF00, 0x00FF00, 0x00FFFF, 0x0000FF, 0xFF00FF, 0xFFFFFF, 0x808080, 0xC0C0C0 };
			for ( int i = 0; i < named.Length; i++ )
			{
				colors[i] = new ArgbColor( 0xFF000000u | named[i] );
			}
			int[] values = { 255, 204, 153, 127, 76 };
			for ( int i = 10; i < 250; i++ )
			{
				double hue = ( i - 10 ) / 10 * 15.0;
				double value = values[( i - 10 ) % 10 / 2];
				double saturation = ( i % 2 ) == 0 ? 1.0 : 0.5;
				colors[i] = FromHsv( hue, saturation, value );
			}
			int[] grays = { 51, 80, 105, 130, 190, 255 };
			for ( int i = 0; i < grays.Length; i++ )
			{
				colors[250 + i] = new ArgbColor( grays[i], grays[i], grays[i] );
			}
			return colors;
		}

		private static ArgbColor FromHsv( double hue, double saturation, double value )
		{
			int sector = (int)( hue / 60.0 ) % 6;
			double f = hue / 60.0 - (int)( hue / 60.0 );
			int v = (int)value;
			int p = (int)( value * ( 1 - saturation ) );
			int q = (int)( value * ( 1 - saturation * f ) );
			int t = (int)( value * ( 1 - saturation * ( 1 - f ) ) );
			switch ( sector )
			{
				case 0: return new ArgbColor( v, t, p );
				case 1: return new ArgbColor( q, v, p );
				case 2: return new ArgbColor( p, v, t );
				case 3: return new ArgbColor( p, q, v );
				case 4: return new ArgbColor( t, p, v );
				default: return new ArgbColor( v, p, q );
			}
		}

		/// <summary>
		/// The index (1 to 255) of the classic table's colour nearest to the colour.
		/// </summary>
		public static short GetColorIndex( ArgbColor color )
		{
			int approximationErrorSq;
			return GetColorIndex( color, out approximationErrorSq );
		}

		/// <summary>
		/// The index (1 to 255) of the classic table's colour nearest to the colour, and the
		/// square of the distance between the two.
		/// </summary>
		public static short GetColorIndex( ArgbColor color, out int approximationErrorSq )
		{
			short best = 7;
			approximationErrorSq = int.MaxValue;
			for ( short i = 1; i < 256; i++ )
			{
				ArgbColor candidate = AcadClassicIndexedColors[i];
				int dr = candidate.R - color.R;
				int dg = candidate.G - color.G;
				int db = candidate.B - color.B;
				int distanceSq = dr * dr + dg * dg + db * db;
				if ( distanceSq < approximationErrorSq )
				{
					best = i;
					approximationErrorSq = distanceSq;
					if ( distanceSq == 0 )
					{
						break;
					}
				}
			}
			return best;
		}

		/// <summary>
		/// The index of a colour: its own for by layer, by block and indexed colours, else the
		/// nearest one.
		/// </summary>
		public static short GetColorIndex( Color color )
		{
			return color.ColorType == ColorType.ByColor ? GetColorIndex( color.ToArgbColor() ) : color.ColorIndex;
		}

		/// <summary>
		/// The colour of an index (0 by block, 256 by layer).
		/// </summary>
		public static Color GetColor( short colorIndex )
		{
			return Color.CreateFromColorIndex( colorIndex );
		}

		/// <summary>
		/// The entity colour of an index (0 by block, 256 by layer).
		/// </summary>
		public static EntityColor GetEntityColor( short colorIndex )
		{
			return EntityColor.CreateFromColorIndex( colorIndex );
		}
	}
}

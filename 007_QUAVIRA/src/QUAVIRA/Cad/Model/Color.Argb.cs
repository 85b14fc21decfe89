using QUAVIRA.Drawing;

namespace QUAVIRA.Cad.Model
{
	public partial struct Color
	{
		/// <summary>
		/// A colour from its red, green and blue.
		/// </summary>
		public static Color CreateFromRgb( byte red, byte green, byte blue )
		{
			return CreateFromRgb( ( red << 16 ) | ( green << 8 ) | blue );
		}

		/// <summary>
		/// The RGB colour of a screen colour; its alpha is dropped.
		/// </summary>
		public static implicit operator Color( ArgbColor color )
		{
			return CreateFromRgb( color.R, color.G, color.B );
		}

		/// <summary>
		/// The screen colour, indexed colours looked up in the classic table.
		/// </summary>
		public ArgbColor ToArgbColor()
		{
			return ToArgbColor( DxfIndexedColorSet.AcadClassicIndexedColors );
		}

		/// <summary>
		/// The screen colour, indexed colours looked up in the given table; by layer, by block and
		/// none give the table's colour 7.
		/// </summary>
		public ArgbColor ToArgbColor( ArgbColor[] indexedColors )
		{
			switch ( ColorType )
			{
				case ColorType.ByColor:
					return new ArgbColor( 0xFF000000u | (uint)Rgb );
				case ColorType.ByColorIndex:
					short index = ColorIndex;
					return index > 0 && index < indexedColors.Length ? indexedColors[index] : indexedColors[7];
				default:
					return indexedColors[7];
			}
		}

		/// <summary>
		/// The red, green and blue as DXF group 420 holds them, with the alpha byte above.
		/// </summary>
		public int ToArgb( byte alpha )
		{
			return ( alpha << 24 ) | Rgb;
		}

		/// <summary>
		/// This colour with the colour book and name of a group 431 or 430 text ("BOOK$NAME", or
		/// only the name).
		/// </summary>
		public Color SetColorName( string text )
		{
			int separator = text == null ? -1 : text.IndexOf( '$' );
			return separator < 0
				? new Color( data_, colorBookName_, text )
				: new Color( data_, text.Substring( 0, separator ), text.Substring( separator + 1 ) );
		}

		/// <summary>
		/// This colour as an RGB colour of the given value, with its book and name.
		/// </summary>
		public Color SetRgb( int rgb )
		{
			return new Color( ( (uint)ColorType.ByColor << 24 ) | ( (uint)rgb & 0xFFFFFF ), colorBookName_, name_ );
		}
	}
}

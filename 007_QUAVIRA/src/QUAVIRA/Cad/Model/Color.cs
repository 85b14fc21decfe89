using System;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// A colour as a drawing stores it: by layer, by block, an index into the indexed colour table,
	/// or a red, green and blue value, with an optional colour book and colour name. The data word
	/// holds the <see cref="ColorType"/> in its high byte and the index or RGB value below.
	/// </summary>
	public partial struct Color : IEquatable<Color>
	{
		/// <summary>
		/// The colour of the layer.
		/// </summary>
		public static readonly Color ByLayer = new Color( (uint)ColorType.ByLayer << 24 );
		/// <summary>
		/// The colour of the block reference.
		/// </summary>
		public static readonly Color ByBlock = new Color( (uint)ColorType.ByBlock << 24 );
		/// <summary>
		/// No colour.
		/// </summary>
		public static readonly Color None = new Color( (uint)ColorType.None << 24 );
		/// <summary>
		/// The default colour, index 7 of the indexed colour table (white on a dark background,
		/// black on a light one).
		/// </summary>
		public static readonly Color Default = new Color( ( (uint)ColorType.ByColorIndex << 24 ) | 7 );

		private readonly uint data_;
		private readonly string colorBookName_;
		private readonly string name_;

		private Color( uint data )
			: this( data, null, null )
		{
		}

		private Color( uint data, string colorBookName, string name )
		{
			data_ = data;
			colorBookName_ = string.IsNullOrEmpty( colorBookName ) ? null : colorBookName;
			name_ = string.IsNullOrEmpty( name ) ? null : name;
		}

		/// <summary>
		/// A colour from the indexed colour table (1 to 255); 0 gives by block and 256 by layer.
		/// </summary>
		public static Color CreateFromColorIndex( short colorIndex )
		{
			if ( colorIndex == 0 )
			{
				return ByBlock;
			}
			if ( colorIndex == 256 )
			{
				return ByLayer;
			}
			if ( colorIndex == 257 )
			{
				return None;
			}
			return new Color( ( (uint)ColorType.ByColorIndex << 24 ) | (ushort)colorIndex );
		}

		/// <summary>
		/// A colour from its red, green and blue bytes, 0xRRGGBB.
		/// </summary>
		public static Color CreateFromRgb( int rgb )
		{
			return new Color( ( (uint)ColorType.ByColor << 24 ) | ( (uint)rgb & 0xFFFFFF ) );
		}

		/// <summary>
		/// A colour from its data word.
		/// </summary>
		public static Color CreateFromData( uint data )
		{
			return new Color( data );
		}

		/// <summary>
		/// A colour from its data word, with a colour book and a colour name.
		/// </summary>
		public static Color CreateFromData( uint data, string colorBookName, string name )
		{
			return new Color( data, colorBookName, name );
		}

		/// <summary>
		/// The colour of an entity colour.
		/// </summary>
		public static Color CreateFrom( Entities.EntityColor color )
		{
			return new Color( color.Data );
		}

		/// <summary>
		/// The data word: the colour type in the high byte, the index or RGB value below.
		/// </summary>
		public uint Data
		{
			get { return data_; }
		}

		/// <summary>
		/// How the colour is given.
		/// </summary>
		public ColorType ColorType
		{
			get { return (ColorType)( data_ >> 24 ); }
		}

		/// <summary>
		/// The index in the indexed colour table: 0 for by block, 256 for by layer, 257 for none.
		/// Meaningful for these and for indexed colours.
		/// </summary>
		public short ColorIndex
		{
			get
			{
				switch ( ColorType )
				{
					case ColorType.ByBlock:
						return 0;
					case ColorType.ByLayer:
						return 256;
					case ColorType.None:
						return 257;
					default:
						return (short)( data_ & 0xFFFF );
				}
			}
		}

		/// <summary>
		/// The red, green and blue value, 0xRRGGBB, of an RGB colour.
		/// </summary>
		public int Rgb
		{
			get { return (int)( data_ & 0xFFFFFF ); }
		}

		/// <summary>
		/// The name of the colour book, or null.
		/// </summary>
		public string ColorBookName
		{
			get { return colorBookName_; }
		}

		/// <summary>
		/// The name of the colour in its colour book, or null.
		/// </summary>
		public string Name
		{
			get { return name_; }
		}

		/// <summary>
		/// The colour book and colour name as DXF writes them, "BOOK$NAME".
		/// </summary>
		public string GetExtendedColorInfo()
		{
			return colorBookName_ + "$" + name_;
		}

		public static bool operator ==( Color a, Color b )
		{
			return a.Equals( b );
		}

		public static bool operator !=( Color a, Color b )
		{
			return !a.Equals( b );
		}

		public bool Equals( Color other )
		{
			return data_ == other.data_ && colorBookName_ == other.colorBookName_ && name_ == other.name_;
		}

		public override bool Equals( object obj )
		{
			return obj is Color && Equals( (Color)obj );
		}

		public override int GetHashCode()
		{
			return (int)data_;
		}

		public override string ToString()
		{
			switch ( ColorType )
			{
				case ColorType.ByLayer:
					return "ByLayer";
				case ColorType.ByBlock:
					return "ByBlock";
				case ColorType.None:
					return "None";
				case ColorType.ByColorIndex:
					return "Index " + ColorIndex;
				default:
					return name_ ?? "#" + Rgb.ToString( "X6" );
			}
		}
	}
}

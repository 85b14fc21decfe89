using System;

namespace QUAVIRA.Drawing
{
	/// <summary>
	/// A colour as one 32-bit ARGB value: alpha in the high byte, then red, green and blue.
	/// </summary>
	[Serializable]
	public struct ArgbColor : IEquatable<ArgbColor>
	{
		private readonly uint argb_;

		/// <summary>
		/// Creates a colour from its ARGB value.
		/// </summary>
		public ArgbColor( uint argb )
		{
			argb_ = argb;
		}

		/// <summary>
		/// Creates a colour from an alpha and the red, green and blue of an ARGB value (its alpha
		/// is replaced).
		/// </summary>
		public ArgbColor( int alpha, uint argb )
		{
			argb_ = ( (uint)( alpha & 0xff ) << 24 ) | ( argb & 0xffffff );
		}

		/// <summary>
		/// Creates an opaque colour from red, green and blue, each 0..255.
		/// </summary>
		public ArgbColor( int red, int green, int blue ) : this( 0xff, red, green, blue )
		{
		}

		/// <summary>
		/// Creates a colour from alpha, red, green and blue, each 0..255.
		/// </summary>
		public ArgbColor( int alpha, int red, int green, int blue )
		{
			argb_ = ( (uint)( alpha & 0xff ) << 24 ) | ( (uint)( red & 0xff ) << 16 ) | ( (uint)( green & 0xff ) << 8 ) | (uint)( blue & 0xff );
		}

		/// <summary>
		/// Creates a colour from an ARGB value; unless <paramref name="hasAlpha"/> is set, the alpha
		/// byte of <paramref name="argb"/> is ignored and the colour is opaque.
		/// </summary>
		public static ArgbColor FromArgb( int argb, bool hasAlpha )
		{
			uint value = unchecked( (uint)argb );
			return new ArgbColor( hasAlpha ? value : value | 0xff000000u );
		}

		/// <summary>
		/// The ARGB value as a signed integer, as <see cref="System.Drawing.Color.ToArgb"/> gives it.
		/// </summary>
		public int Argb
		{
			get { return unchecked( (int)argb_ ); }
		}

		/// <summary>
		/// The ARGB value.
		/// </summary>
		public uint ArgbUInt32
		{
			get { return argb_; }
		}

		public byte A
		{
			get { return (byte)( argb_ >> 24 ); }
		}

		public byte R
		{
			get { return (byte)( argb_ >> 16 ); }
		}

		public byte G
		{
			get { return (byte)( argb_ >> 8 ); }
		}

		public byte B
		{
			get { return (byte)argb_; }
		}

		/// <summary>
		/// Whether the colour is bright, so that black reads better on it than white: its perceived
		/// brightness (0.299 R + 0.587 G + 0.114 B) is at least half of full brightness.
		/// </summary>
		public static bool IsBrightColor( ArgbColor color )
		{
			return 299 * color.R + 587 * color.G + 114 * color.B >= 1000 * 128;
		}

		public static implicit operator System.Drawing.Color( ArgbColor color )
		{
			return System.Drawing.Color.FromArgb( color.Argb );
		}

		public static explicit operator ArgbColor( System.Drawing.Color color )
		{
			return new ArgbColor( unchecked( (uint)color.ToArgb() ) );
		}

		public static bool operator ==( ArgbColor a, ArgbColor b )
		{
			return a.argb_ == b.argb_;
		}

		public static bool operator !=( ArgbColor a, ArgbColor b )
		{
			return a.argb_ != b.argb_;
		}

		public bool Equals( ArgbColor other )
		{
			return argb_ == other.argb_;
		}

		public override bool Equals( object obj )
		{
			return obj is ArgbColor && Equals( (ArgbColor)obj );
		}

		public override int GetHashCode()
		{
			return Argb;
		}

		public override string ToString()
		{
			return "#" + argb_.ToString( "X8", System.Globalization.CultureInfo.InvariantCulture );
		}
	}

	/// <summary>
	/// Named opaque colours.
	/// </summary>
	public static class ArgbColors
	{
		public static readonly ArgbColor Black = new ArgbColor( 0xff000000u );
		public static readonly ArgbColor White = new ArgbColor( 0xffffffffu );
	}
}

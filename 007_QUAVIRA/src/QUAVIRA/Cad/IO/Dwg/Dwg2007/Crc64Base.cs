namespace QUAVIRA.Cad.IO.Dwg.Dwg2007
{
	/// <summary>
	/// The 64-bit CRC of the polynomial of ECMA-182, bits from the high end of each byte on
	/// (<see cref="Forward"/>) or from the low end (<see cref="Reflected"/>), as the 2007 file
	/// header and page maps store it.
	/// </summary>
	internal class Crc64Base
	{
		private const ulong Polynomial = 0x42F0E1EBA9EA3693UL;
		private const ulong ReflectedPolynomial = 0xC96C5795D7870F42UL;

		public static readonly Crc64Base Forward = new Crc64Base( false );

		public static readonly Crc64Base Reflected = new Crc64Base( true );

		private readonly bool reflected_;
		private readonly ulong[] table_ = new ulong[256];

		private Crc64Base( bool reflected )
		{
			reflected_ = reflected;
			for ( uint i = 0; i < 256; i++ )
			{
				ulong value;
				if ( reflected )
				{
					value = i;
					for ( int bit = 0; bit < 8; bit++ )
					{
						value = ( value & 1 ) != 0 ? ( value >> 1 ) ^ ReflectedPolynomial : value >> 1;
					}
				}
				else
				{
					value = (ulong)i << 56;
					for ( int bit = 0; bit < 8; bit++ )
					{
						value = ( value & 0x8000000000000000UL ) != 0 ? ( value << 1 ) ^ Polynomial : value << 1;
					}
				}
				table_[i] = value;
			}
		}

		/// <summary>
		/// The CRC of <paramref name="length"/> bytes from <paramref name="offset"/> on, the register
		/// starting at <paramref name="seed"/>.
		/// </summary>
		public ulong ComputeChecksum( byte[] data, uint offset, uint length, ulong seed )
		{
			ulong crc = seed;
			for ( uint i = offset; i < offset + length; i++ )
			{
				crc = reflected_
					? table_[(byte)crc ^ data[i]] ^ ( crc >> 8 )
					: table_[(byte)( crc >> 56 ) ^ data[i]] ^ ( crc << 8 );
			}
			return crc;
		}

		/// <summary>
		/// A seed that depends on the length of the data too, mixed as the page checksums mix theirs.
		/// </summary>
		public static ulong MixPrimary( ulong seed, uint length )
		{
			return ( seed + length ) * 214013UL + 2531011UL;
		}

		/// <summary>
		/// <see cref="MixPrimary"/> for a 32-bit seed.
		/// </summary>
		public static ulong MixSecondary( uint seed, uint length )
		{
			return MixPrimary( seed, length );
		}
	}
}

using System;
using System.IO;

namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// Passes reads and writes through to a stream and keeps the DWG CRC-16 of every byte that
	/// passed, starting from a seed (0xC0C1 for the file's sections).
	/// </summary>
	internal class CompressedWriter : Stream
	{
		private static readonly ushort[] table_ = CreateTable();

		private readonly Stream stream_;
		private ushort crc_;

		public CompressedWriter( Stream stream, int seed )
		{
			stream_ = stream;
			crc_ = (ushort)seed;
		}

		/// <summary>
		/// The CRC of the bytes read or written so far.
		/// </summary>
		public ushort Crc => crc_;

		/// <summary>
		/// The CRC of <paramref name="count"/> bytes of <paramref name="buffer"/> from
		/// <paramref name="offset"/> on, starting from <paramref name="seed"/>.
		/// </summary>
		public static ushort ComputeCrc( int seed, byte[] buffer, long offset, long count )
		{
			ushort crc = (ushort)seed;
			for ( long i = offset; i < offset + count; i++ )
			{
				crc = Update( crc, buffer[i] );
			}
			return crc;
		}

		private static ushort Update( ushort crc, byte value )
		{
			return (ushort)( ( crc >> 8 ) ^ table_[( crc ^ value ) & 0xFF] );
		}

		private static ushort[] CreateTable()
		{
			// CRC-16 with the reflected polynomial 0xA001, the one DWG files use.
			ushort[] table = new ushort[256];
			for ( int i = 0; i < 256; i++ )
			{
				int c = i;
				for ( int bit = 0; bit < 8; bit++ )
				{
					c = ( c & 1 ) != 0 ? ( c >> 1 ) ^ 0xA001 : c >> 1;
				}
				table[i] = (ushort)c;
			}
			return table;
		}

		public override bool CanRead => stream_.CanRead;

		public override bool CanSeek => stream_.CanSeek;

		public override bool CanWrite => stream_.CanWrite;

		public override long Length => stream_.Length;

		public override long Position
		{
			get { return stream_.Position; }
			set { stream_.Position = value; }
		}

		public override void Flush()
		{
			stream_.Flush();
		}

		public override int Read( byte[] buffer, int offset, int count )
		{
			int read = stream_.Read( buffer, offset, count );
			crc_ = ComputeCrc( crc_, buffer, offset, read );
			return read;
		}

		public override int ReadByte()
		{
			int value = stream_.ReadByte();
			if ( value >= 0 )
			{
				crc_ = Update( crc_, (byte)value );
			}
			return value;
		}

		public override void Write( byte[] buffer, int offset, int count )
		{
			crc_ = ComputeCrc( crc_, buffer, offset, count );
			stream_.Write( buffer, offset, count );
		}

		public override void WriteByte( byte value )
		{
			crc_ = Update( crc_, value );
			stream_.WriteByte( value );
		}

		public override long Seek( long offset, SeekOrigin origin )
		{
			return stream_.Seek( offset, origin );
		}

		public override void SetLength( long value )
		{
			stream_.SetLength( value );
		}
	}
}

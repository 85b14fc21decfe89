using System;
using System.IO;

namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// Passes writes through to a stream and keeps the CRC-32 of every byte written, starting
	/// from a seed, as the 2004 file header stores it.
	/// </summary>
	internal class CrcStream : Stream
	{
		private static readonly uint[] table_ = CreateTable();

		private readonly Stream stream_;
		private uint crc_;

		public CrcStream( Stream stream, uint seed )
		{
			stream_ = stream;
			crc_ = ~seed;
		}

		/// <summary>
		/// The CRC of the bytes written so far.
		/// </summary>
		public uint Crc => ~crc_;

		private static uint[] CreateTable()
		{
			uint[] table = new uint[256];
			for ( uint i = 0; i < 256; i++ )
			{
				uint c = i;
				for ( int bit = 0; bit < 8; bit++ )
				{
					c = ( c & 1 ) != 0 ? ( c >> 1 ) ^ 0xEDB88320u : c >> 1;
				}
				table[i] = c;
			}
			return table;
		}

		public override void Write( byte[] buffer, int offset, int count )
		{
			for ( int i = offset; i < offset + count; i++ )
			{
				crc_ = ( crc_ >> 8 ) ^ table_[( crc_ ^ buffer[i] ) & 0xFF];
			}
			stream_.Write( buffer, offset, count );
		}

		public override void WriteByte( byte value )
		{
			Write( new byte[] { value }, 0, 1 );
		}

		public override bool CanRead => false;

		public override bool CanSeek => stream_.CanSeek;

		public override bool CanWrite => true;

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
			throw new NotSupportedException();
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

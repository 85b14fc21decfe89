using System;
using System.IO;
using System.IO.Compression;

namespace QUAVIRA.IO.Compression
{
	/// <summary>
	/// A read-only stream that inflates zlib-format data (RFC 1950: a two-byte header, deflate data
	/// and an Adler-32 checksum) read from another stream.
	/// </summary>
	public class ZlibDecompressStream : Stream
	{
		private readonly DeflateStream inflater_;

		/// <summary>
		/// Reads the zlib header from <paramref name="source"/> and inflates what follows.
		/// </summary>
		/// <param name="source">The compressed data, positioned at the zlib header.</param>
		/// <param name="leaveOpen">Whether <paramref name="source"/> stays open when this stream is disposed.</param>
		/// <exception cref="IOException">The header is not that of deflate data without a preset dictionary.</exception>
		public ZlibDecompressStream( Stream source, bool leaveOpen )
		{
			int cmf = source.ReadByte();
			int flg = source.ReadByte();
			if ( cmf < 0 || flg < 0 )
				throw new EndOfStreamException();
			// Method 8 is deflate; the header read as a big-endian 16-bit number is a multiple of 31,
			// and bit 5 of the flags would announce a preset dictionary.
			if ( ( cmf & 0x0f ) != 8 || ( ( cmf << 8 ) | flg ) % 31 != 0 || ( flg & 0x20 ) != 0 )
				throw new IOException( "Not zlib deflate data." );
			inflater_ = new DeflateStream( source, CompressionMode.Decompress, leaveOpen );
		}

		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		public override long Length
		{
			get { throw new NotSupportedException(); }
		}

		public override long Position
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		public override int Read( byte[] buffer, int offset, int count )
		{
			return inflater_.Read( buffer, offset, count );
		}

		public override void Flush()
		{
		}

		public override long Seek( long offset, SeekOrigin origin )
		{
			throw new NotSupportedException();
		}

		public override void SetLength( long value )
		{
			throw new NotSupportedException();
		}

		public override void Write( byte[] buffer, int offset, int count )
		{
			throw new NotSupportedException();
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
				inflater_.Dispose();
			base.Dispose( disposing );
		}
	}
}

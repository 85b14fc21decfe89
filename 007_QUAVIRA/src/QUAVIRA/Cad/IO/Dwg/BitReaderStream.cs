/*
 * Presents a fixed-length run of bytes inside a DwgBitReader as a read-only, seekable Stream, so
 * byte-oriented code can consume data the bit reader is positioned on. The window starts at the
 * reader's bit position at construction time. Every seek or Position change maps the byte offset
 * back onto the reader as that start plus eight bits per byte.
 */
using System;
using System.IO;

namespace QUAVIRA.Cad.IO.Dwg
{
	using Math = System.Math;
	/// <summary>
	/// Read-only stream over a number of bytes read from a bit reader.
	/// </summary>
	internal class BitReaderStream : Stream
	{
		private DwgBitReader reader;
		/// <summary>
		/// Bit position of byte 0 of the window; it is captured once, so the reader must already
		/// sit at the window start when the constructor runs.
		/// </summary>
		private long startBitPosition;
		private int position;
		private int length;

		public BitReaderStream(DwgBitReader reader, int length)
		{
			this.reader = reader;
			this.length = length;
			startBitPosition = reader.GetBitPosition();
		}

		/// <summary>
		/// Past the window this returns false with 255 and leaves the reader untouched, but
		/// position still advances by one on both paths.
		/// </summary>
		public bool TryReadByte(out byte value)
		{
			bool result;
			if (position < length)
			{
				value = reader.ReadByte();
				result = true;
			}
			else
			{
				value = 255;
				result = false;
			}
			position++;
			return result;
		}

		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanSeek
		{
			get { return true; }
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		public override void Flush()
		{
			throw new NotSupportedException();
		}

		public override long Length
		{
			get { return length; }
		}

		public override long Position
		{
			get { return position; }
			set
			{
				position = (int)value;
				// Shifting by 3 turns the byte offset into bits: position 4 puts the reader 32
				// bits past the window start.
				reader.SetPosition(startBitPosition + (position << 3));
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			// Clamps the request to what is left of the window; with length 10, position 8 and
			// count 5, only 2 bytes are read.
			int bytesToRead = Math.Min(count, length - position);
			position += bytesToRead;
			reader.ReadBytes(buffer, offset, bytesToRead, true);
			return bytesToRead;
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			switch (origin)
			{
				case SeekOrigin.Begin:
					position = (int)offset;
					break;
				case SeekOrigin.Current:
					position += (int)offset;
					break;
				case SeekOrigin.End:
					// Here the offset counts back from the end: length 10 and offset 3 give
					// position 7.
					position = (int)(length - offset);
					break;
			}
			reader.SetPosition(startBitPosition + (position << 3));
			return position;
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Dwg.Dwg2007;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Text;

namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// Wrapper for the stream to which the DWG file is written.
	/// </summary>
	internal class DwgBinaryStream
	{
		/// <summary>
		/// Initializes a DWG stream object.
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="defaultEncoding"></param>
		protected DwgBinaryStream(Stream stream, Encoding defaultEncoding)
		{
			this.stream = stream;
			this.defaultEncoding = defaultEncoding;
		} // DwgBinaryStream (...)

		/// <summary>
		/// Constructor that takes the version of the file being written, as some encoding is 
		/// different for different versions.
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="version"></param>
		/// <param name="defaultEncoding"></param>
		/// <returns></returns>
		public static DwgBinaryStream Create(Stream stream, DxfVersion version, Encoding defaultEncoding)
		{
			DwgBinaryStream dwgStream = null;
			if (version >= DxfVersion.AC1021)   // AutoCAD 2007
				dwgStream = new Dwg2007UnicodeTextStream(stream, defaultEncoding);
			else
				dwgStream = new DwgBinaryStream(stream, defaultEncoding);

			return dwgStream;
		} // Create (...)

		/// <summary>
		/// Returns the underlying stream.
		/// </summary>
		public System.IO.Stream BaseStream
		{
			get { return stream; }
		} // BaseStream

		/// <summary>
		/// Gets or sets the position in the file.
		/// </summary>
		public long Position
		{
			get { return stream.Position; }
			set { stream.Position = value; }
		} // Position

		/// <summary>
		/// Returns the total length of the stream.
		/// </summary>
		public long Length
		{
			get { return stream.Length; }
		} // Length

		/// <summary>
		/// Reads and returns a byte.
		/// </summary>
		public virtual byte ReadByte()
		{
			int value = stream.ReadByte();
			if (value < 0)
				throw (new EndOfStreamException());
			return (byte)value;
		} // ReadByte (...)

		/// <summary>
		/// Writes a byte.
		/// </summary>
		/// <param name="value"></param>
		public virtual void WriteByte(byte value)
		{
			stream.WriteByte(value);
		} // WriteByte (...)

		/// <summary>
		/// Writes (raw) bytes to the underlying stream.
		/// </summary>
		/// <param name="bytes"></param>
		/// <param name="offset"></param>
		/// <param name="count"></param>
		public virtual void WriteBytes(byte[] bytes, int offset, int count)
		{
			stream.Write(bytes, offset, count);
		}

		/// <summary>
		/// Reads (raw) bytes from the underlying stream.
		/// </summary>
		/// <param name="count"></param>
		/// <returns></returns>
		public virtual byte[] ReadBytes(int count)
		{
			// The check runs before the buffer is allocated, so on a seekable stream an oversized
			// count throws instead of allocating.
			EnsureAvailable(count);
			byte[] bytes = new byte[count];
			if (stream.Read(bytes, 0, count) < count)
				throw (new EndOfStreamException());
			return bytes;
		} // ReadBytes (...)

		/// <summary>
		/// Reads a 16-bit signed value.
		/// </summary>
		/// <returns></returns>
		public virtual short ReadInt16()
		{
			// All fixed-width numbers are little-endian, whatever the platform.
			byte[] intBytes = new byte[2];
			if (stream.Read(intBytes, 0, 2) < 2)
				throw (new EndOfStreamException());
			return LittleEndianBitConverter.ToInt16(intBytes);
		} // ReadInt16 (...)

		/// <summary>
		/// Writes a 16-bit signed value.
		/// </summary>
		/// <param name="value"></param>
		public virtual void WriteInt16(short value)
		{
			byte[] bytes = LittleEndianBitConverter.GetBytes(value);
			stream.Write(bytes, 0, 2);
		} // WriteInt16 (...)

		/// <summary>
		/// Reads a 16-bit unsigned value.
		/// </summary>
		/// <returns></returns>
		public virtual ushort ReadUInt16()
		{
			byte[] intBytes = new byte[2];
			if (stream.Read(intBytes, 0, 2) < 2)
				throw (new EndOfStreamException());
			return LittleEndianBitConverter.ToUInt16(intBytes);
		} // ReadUInt16 (...)

		/// <summary>
		/// Writes a 16-bit unsigned value.
		/// </summary>
		/// <param name="value"></param>
		public virtual void WriteUInt16(ushort value)
		{
			byte[] bytes = LittleEndianBitConverter.GetBytes(value);
			stream.Write(bytes, 0, 2);
		} // WriteUInt16 (...)

		/// <summary>
		/// Reads a 32-bit signed value.
		/// </summary>
		/// <returns></returns>
		public virtual int ReadInt32()
		{
			byte[] intBytes = new byte[4];
			if (stream.Read(intBytes, 0, 4) < 4)
				throw (new EndOfStreamException());
			return LittleEndianBitConverter.ToInt32(intBytes);
		} // ReadInt32 (...)


		/// <summary>
		/// Writes a 32-bit signed value.
		/// </summary>
		/// <param name="value"></param>
		public virtual void WriteInt32(int value)
		{
			byte[] bytes = LittleEndianBitConverter.GetBytes(value);
			stream.Write(bytes, 0, 4);
		} // WriteInt32 (...)

		/// <summary>
		/// Reads a 32-bit unsigned value.
		/// </summary>
		/// <returns></returns>
		public virtual uint ReadUInt32()
		{
			byte[] uintBytes = new byte[4];
			if (stream.Read(uintBytes, 0, 4) < 4)
				throw (new EndOfStreamException());
			return LittleEndianBitConverter.ToUInt32(uintBytes);
		} // ReadUInt32 (...)

		/// <summary>
		/// Writes a 32-bit unsigned value.
		/// </summary>
		/// <param name="value"></param>
		public virtual void WriteUInt32(uint value)
		{
			byte[] bytes = LittleEndianBitConverter.GetBytes(value);
			stream.Write(bytes, 0, 4);
		}

		/// <summary>
		/// Reads a 64-bit signed value.
		/// </summary>
		/// <returns></returns>
		public virtual long ReadInt64()
		{
			byte[] longBytes = new byte[8];
			if (stream.Read(longBytes, 0, 8) < 8)
				throw (new EndOfStreamException());
			return LittleEndianBitConverter.ToInt64(longBytes);
		} // ReadInt64 (...)

		/// <summary>
		/// Writes a 64-bit signed value.
		/// </summary>
		/// <param name="value"></param>
		public virtual void WriteInt64(long value)
		{
			byte[] bytes = LittleEndianBitConverter.GetBytes(value);
			stream.Write(bytes, 0, 8);
		} // WriteInt64 (...)

		/// <summary>
		/// Reads a 64-bit unsigned value.
		/// </summary>
		/// <returns></returns>
		public virtual ulong ReadUInt64()
		{
			byte[] ulongBytes = new byte[8];
			if (stream.Read(ulongBytes, 0, 8) < 8)
				throw (new EndOfStreamException());
			return LittleEndianBitConverter.ToUInt64(ulongBytes);
		} // ReadUInt64 (...)

		/// <summary>
		/// Writes a 64-bit unsigned value.
		/// </summary>
		/// <param name="value"></param>
		public virtual void WriteUInt64(ulong value)
		{
			byte[] bytes = LittleEndianBitConverter.GetBytes(value);
			stream.Write(bytes, 0, 8);
		} // WriteUInt64 (...)

		/// <summary>
		/// Reads a text preceded by a 16-bit length.
		/// </summary>
		/// <returns></returns>
		public virtual string ReadInt16PrefixedText()
		{
			// The length includes the terminator, and the last byte is dropped when decoding. For
			// example, length 4 gives 3 characters.
			int length = ReadInt16();
			if (length == 0)
				return string.Empty;
			EnsureAvailable(length);
			byte[] textBytes = new byte[length];
			stream.Read(textBytes, 0, length);
			return FontLookup.NormalizeUnicodeForCpString(StreamHelpers.Windows1252Encoding.GetString(textBytes, 0, length - 1));
		} // ReadInt16PrefixedText (...)

		/// <summary>
		/// Reads a text of a given number of bytes, the last of which is the terminator.
		/// </summary>
		/// <param name="length">Number of bytes, including the terminator.</param>
		public virtual string ReadFixedText(int length)
		{
			if (length == 0)
				return string.Empty;
			// Zero gives empty text and a negative length throws, both before anything is read.
			if (length < 0)
				throw new ArgumentException(StringLookup.GetString(66745) + StringLookup.GetString(66702) + StringLookup.GetString(81749) + length + StringLookup.GetString(81756));

			EnsureAvailable(length);
			byte[] textBytes = new byte[length];
			stream.Read(textBytes, 0, length);
			return FontLookup.NormalizeUnicodeForCpString(StreamHelpers.Windows1252Encoding.GetString(textBytes, 0, length - 1));
		}

		/// <summary>
		/// Reads a null terminated string.
		/// </summary>
		/// <returns></returns>
		public virtual string ReadNullTerminatedString()
		{
			// The loop consumes the zero terminator but does not include it in the text.
			List<byte> bytes = new List<byte>(255);
			while (true)
			{
				byte b = ReadByte();
				if (b == 0)
					break;
				bytes.Add(b);
			}
			return StreamHelpers.Windows1252Encoding.GetString(bytes.ToArray(), 0, bytes.Count);
		} // ReadNullTerminatedString()

		#region string reading and writing for known strings and codepage

		/// <summary>
		/// Writes a null terminated string preceded by a 16-bit length.
		/// </summary>
		/// <param name="value"></param>
		public virtual void WriteInt16PrefixedString(string value)
		{
			// Text is always Windows-1252 here, not the stream's default encoding.
			byte[] bytes = StreamHelpers.Windows1252Encoding.GetBytes(value);
			// The limit keeps length + 1 within a short: 0x7ffe + 1 = 0x7fff.
			if (bytes.Length > MaxTextLength)
				throw (new ArgumentException(StringLookup.GetString(81754) + bytes.Length + StringLookup.GetString(81739) + value + StringLookup.GetString(81727) + MaxTextLength + StringLookup.GetString(81709)));
			// + 1 is for the null termination character.
			WriteInt16((short)(bytes.Length + 1));
			stream.Write(bytes, 0, bytes.Length);
			// Terminating null character (.Net encoder doesn't add it).
			stream.WriteByte(0);
		} // WriteInt16PrefixedString()

		/// <summary>
		/// Writes a null terminated string.
		/// </summary>
		/// <param name="tu"></param>
		public virtual void WriteNullTerminatedString(string tu)
		{
			byte[] bytes = StreamHelpers.Windows1252Encoding.GetBytes(tu);
			stream.Write(bytes, 0, bytes.Length);
			// Terminating null character (.Net encoder doesn't add it).
			stream.WriteByte(0);
		} // WriteNullTerminatedString()

		/// <summary>
		/// Reads a string preceded by a 32-bit length.
		/// </summary>
		/// <returns></returns>
		public virtual string ReadInt32PrefixedString()
		{
			int length = ReadInt32();
			if (length == 0)
				return string.Empty;
			EnsureAvailable(length);
			byte[] textBytes = new byte[length];
			stream.Read(textBytes, 0, length);
			return StreamHelpers.Windows1252Encoding.GetString(textBytes, 0, length);
		} // ReadInt32PrefixedString()

		/// <summary>
		/// Writes a string preceded by a 32-bit length.
		/// </summary>
		/// <param name="value"></param>
		public virtual void WriteInt32PrefixedString(string value)
		{
			// Unlike the 16-bit variant, there is no terminator and the length counts only the
			// text bytes.
			byte[] bytes = StreamHelpers.Windows1252Encoding.GetBytes(value);
			WriteInt32(bytes.Length);
			stream.Write(bytes, 0, bytes.Length);
		} // WriteInt32PrefixedString()
		
		/// <summary>
		/// Reads a fixed number of bytes and returns the text up to the first null character.
		/// </summary>
		/// <param name="encoding"></param>
		/// <param name="dataLength"></param>
		/// <returns></returns>
		public virtual string ReadFixedTerminatedString(System.Text.Encoding encoding, int dataLength)
		{
			if (dataLength == 0) return "";

			EnsureAvailable(dataLength);
			byte[] textBytes = new byte[dataLength];
			stream.Read(textBytes, 0, dataLength);

			// The text stops at the first zero byte. All dataLength bytes are still consumed, and
			// bytes after the zero are dropped.
			int i = 0;
			for (; i < dataLength; i++)
			{
				if (textBytes[i] == 0) break; // String is null terminated.
			}
			string text;
			if (i > 0)
				text = encoding.GetString(textBytes, 0, i);
			else
				text = string.Empty;
			return text;
		} // ReadFixedTerminatedString()

		#endregion

		#region Date reading and writing code

		/// <summary>
		/// Reads a time span as days and milliseconds.
		/// </summary>
		/// <returns></returns>
		public virtual DxfTimeSpan ReadTimeSpan()
		{
			// Days come first, then milliseconds. The writer must keep the same order.
			int days = ReadInt32();
			int milliseconds = ReadInt32();
			return new DxfTimeSpan(days, milliseconds);
		}

		/// <summary>
		/// Writes a time span as days and milliseconds.
		/// </summary>
		/// <param name="timeSpan"></param>
		public virtual void WriteTimeSpan(DxfTimeSpan timeSpan)
		{
			WriteInt32(timeSpan.Days);
			WriteInt32(timeSpan.Milliseconds);
		}

		/// <summary>
		/// Reads a date as julian day number and milliseconds into the day.
		/// </summary>
		/// <returns></returns>
		public virtual DateTime ReadDateTime()
		{
			int julianDayNumber = ReadInt32();
			int millisecondsIntoDay = ReadInt32();
			DateTime date = DateTimeConverter.GetDateFromJulianDayNumber(julianDayNumber);
			// The max value is returned as is, because adding milliseconds to it would overflow.
			if (date == DateTime.MaxValue)
				return date;
			return date.AddMilliseconds(millisecondsIntoDay);
		}

		/// <summary>
		/// Writes a date as julian day number and milliseconds into the day.
		/// </summary>
		/// <param name="dateTime"></param>
		public virtual void WriteDateTime(DateTime dateTime)
		{
			DateTimeConverter.GetDateComponents(dateTime, out int julianDayNumber, out int millisecondsIntoDay);
			WriteInt32(julianDayNumber);
			WriteInt32(millisecondsIntoDay);
		}
		#endregion

		/// <summary>
		/// Maximum allowed length for a short string in the DWG file.
		/// </summary>
		public const int MaxTextLength = (short)0x7ffe;

		/// <summary>
		/// Checks that the given number of bytes can be read from the stream.
		/// </summary>
		/// <param name="count"></param>
		private void EnsureAvailable(int count)
		{
			// A negative count always throws. The remaining-length check applies only to seekable
			// streams.
			if (count < 0 || (stream.CanSeek && count > stream.Length - stream.Position))
				throw (new EndOfStreamException());
		}

		private Stream stream;
		private Encoding defaultEncoding;

	} // DwgBinaryStream
} // QUAVIRA.Cad.IO.Dwg

/*
 * Extends EntityColorWriter to store text as UTF-16. ActiveEncoding is Encoding.Unicode, string
 * lengths count UTF-16 code units, and neither a terminator nor a code page byte is written.
 * ReserveBits is overridden with a handle layout of one or two raw 16-bit words followed by a
 * presence bit. BitCodedWriter builds on this class and adds a three-word form.
 */
using System;
using System.IO;
using System.Text;

using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Text;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// A writer that stores text as Unicode.
	/// </summary>
	internal class UnicodeWriter : EntityColorWriter
	{
		public UnicodeWriter(Stream stream, Encoding encoding, DxfVersion version, Action<DxfObject> objectWrittenEventHandler) : base(stream, encoding, version, objectWrittenEventHandler)
		{
		}

		public override Encoding ActiveEncoding
		{
			get
			{
				return Encoding.Unicode;
			}
		}

		public override void WriteString(string text)
		{
			if (tracer != null)
			{
				tracer.BeginEntry(DwgTraceKind.TextString, text);
			}
			if (string.IsNullOrEmpty(text))
			{
				WriteBitShort(0);
			}
			else
			{
				// The length counts UTF-16 code units, not bytes: "AB" writes 2 followed by 4
				// bytes.
				WriteBitShort((short)text.Length);
				WriteBytes(Encoding.Unicode.GetBytes(text));
			}
			if (tracer != null)
			{
				tracer.EndEntry();
			}
		}

		public override void WriteUnicodeString(string text)
		{
			if (tracer != null)
			{
				tracer.BeginEntry(DwgTraceKind.VariableTextString, text);
			}
			if (string.IsNullOrEmpty(text))
			{
				// The zero length is two little-endian bytes written directly, not a bit short.
				WriteBytes(LittleEndianBitConverter.GetBytes((ushort)0), 0, 2);
			}
			else
			{
				byte[] textBytes = Encoding.Unicode.GetBytes(text);
				// Halving the byte count gives code units: 6 bytes give length 3.
				ushort length = (ushort)(textBytes.Length >> 1);
				WriteBytes(LittleEndianBitConverter.GetBytes(length), 0, 2);
				WriteBytes(textBytes, 0, textBytes.Length);
			}
			if (tracer != null)
			{
				tracer.EndEntry();
			}
		}

		/// <summary>
		/// Writes the handle of a referenced object.
		/// </summary>
		/// <param name="referenceHandle"></param>
		public override void ReserveBits(long referenceHandle)
		{
			if (tracer != null)
			{
				tracer.BeginEntry(DwgTraceKind.ReferenceHandle, referenceHandle);
			}
			// A handle of zero or below writes only the false bit.
			if (referenceHandle > 0)
			{
				// Relative offset, unsigned, data bits only, variable number of bytes.
				if (referenceHandle >= 0x8000L)
				{
					// Handles from 0x40000000 up need more than 30 bits and are rejected.
					if (referenceHandle >= 0x40000000L)
					{
						throw new Exception(StringLookup.GetString(66539));
					}
					// Bits 15..30.
					WriteRawUShort((ushort)((referenceHandle >> 15) & 0xffffL));
					// Bits 0..14 + bit 15 which indicates that there's more data of the long form in the next byte.
					WriteRawUShort((ushort)((referenceHandle & 0x7fffL) | 0x8000L));
				}
				else
				{
					WriteRawUShort((ushort)referenceHandle);
				}
			}
			WriteBit(referenceHandle > 0);
			if (tracer != null)
			{
				tracer.EndEntry();
			}
		}
	}
}

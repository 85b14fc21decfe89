/*
 * Serializes extended-data values to a byte stream, where each Visit writes a one-byte type code
 * and then that value's payload. Strings take one of two layouts depending on the file version.
 * Before Dxf21 a string is a 16-bit byte length, the low byte of applicationIndex, and the bytes
 * in the writer's encoding. From Dxf21 on it is a 16-bit character count followed by UTF-16 bytes.
 * A ValueCollection recurses through Accept between an opening (2,0) and a closing (2,1) bracket
 * pair, so nested collections keep their structure. Each point-like value is written as three
 * 8-byte little-endian doubles.
 */
using System;
using System.Text;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Math;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.IO.Dwg;

internal partial class DwgEntityWriter : IEntityVisitor, IObjectVisitor, DxfHatch.BoundaryPath.IEdgeVisitor
{
	private partial class DwgStreamWriter : IExtendedDataValueVisitor
	{
		public void Visit(DxfExtendedData.String stringValue)
		{
			stream.WriteByte(0);
			if (version < DxfVersion.Dxf21)
			{
				// For pre-Dxf21 files, an empty or null string is written as a zero 16-bit length
				// (two zero bytes) followed by the application index byte, with no text bytes.
				if (string.IsNullOrEmpty(stringValue.Value))
				{
					stream.WriteByte(0);
					stream.WriteByte(0);
					stream.WriteByte((byte)(applicationIndex & 0xFF));
					return;
				}
				byte[] bytes = encoding.GetBytes(stringValue.Value);
				// The length is stored as a signed short, so the encoded byte count must stay
				// below 32767. For example, a 40-byte string writes 0x28 0x00, then the index
				// byte, then the 40 bytes.
				if (bytes.Length >= 32767)
				{
					throw new ArgumentOutOfRangeException(StringLookup.GetString(84464));
				}
				stream.Write(LittleEndianBitConverter.GetBytes((short)bytes.Length), 0, 2);
				stream.WriteByte((byte)(applicationIndex & 0xFF));
				stream.Write(bytes, 0, bytes.Length);
			}
			else
			{
				// For Dxf21 and later, an empty string is only a zero 16-bit count, with no
				// application index byte.
				if (string.IsNullOrEmpty(stringValue.Value))
				{
					stream.Write(LittleEndianBitConverter.GetBytes((ushort)0), 0, 2);
					return;
				}
				byte[] unicodeBytes = Encoding.Unicode.GetBytes(stringValue.Value);
				if (unicodeBytes.Length >= 65535)
				{
					throw new ArgumentOutOfRangeException(StringLookup.GetString(84358));
				}
				// UTF-16 uses two bytes per char, so the count is half the byte length. For
				// example, "AB" encodes to 4 bytes and gives a count of 2. The byte limit of 65535
				// keeps the 16-bit field from overflowing.
				ushort charCount = (ushort)(unicodeBytes.Length >> 1);
				stream.Write(LittleEndianBitConverter.GetBytes(charCount), 0, 2);
				stream.Write(unicodeBytes, 0, unicodeBytes.Length);
			}
		}

		public void Visit(DxfExtendedData.Bracket bracket)
		{
			stream.WriteByte(2);
			stream.WriteByte((byte)(bracket.IsClosingBracket ? 1 : 0));
		}

		public void Visit(DxfExtendedData.WorldDirection worldDirection)
		{
			stream.WriteByte(13);
			stream.Write(LittleEndianBitConverter.GetBytes(worldDirection.X), 0, 8);
			stream.Write(LittleEndianBitConverter.GetBytes(worldDirection.Y), 0, 8);
			stream.Write(LittleEndianBitConverter.GetBytes(worldDirection.Z), 0, 8);
		}

		public void Visit(DxfExtendedData.WorldSpaceDisplacement worldSpaceDisplacement)
		{
			stream.WriteByte(12);
			stream.Write(LittleEndianBitConverter.GetBytes(worldSpaceDisplacement.X), 0, 8);
			stream.Write(LittleEndianBitConverter.GetBytes(worldSpaceDisplacement.Y), 0, 8);
			stream.Write(LittleEndianBitConverter.GetBytes(worldSpaceDisplacement.Z), 0, 8);
		}

		public void Visit(DxfExtendedData.WorldSpacePosition worldSpacePosition)
		{
			stream.WriteByte(11);
			stream.Write(LittleEndianBitConverter.GetBytes(worldSpacePosition.X), 0, 8);
			stream.Write(LittleEndianBitConverter.GetBytes(worldSpacePosition.Y), 0, 8);
			stream.Write(LittleEndianBitConverter.GetBytes(worldSpacePosition.Z), 0, 8);
		}

		public void Visit(DxfExtendedData.ValueCollection valueCollection)
		{
			// Writes the same bytes as an opening Bracket, so a reader sees the collection's items
			// nested between matching brackets.
			stream.WriteByte(2);
			stream.WriteByte(0);
			foreach (IExtendedDataValue item in valueCollection)
			{
				item.Accept(this);
			}
			stream.WriteByte(2);
			stream.WriteByte(1);
		}
	}
}

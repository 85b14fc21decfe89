/*
 * Builds a file header section in memory and then writes it out framed by sentinels and a
 * checksum. WriteHeader encodes the payload into buffer through a bit writer chosen for the
 * drawing's version and code page. The payload holds the first record's index, version bytes, a
 * table of tagged records sorted by tag, and a fixed list of 14 numbered handles. Write calls
 * WriteHeader first and then reads the buffer's length. It emits the start sentinel, a size and
 * the payload through a CRC-accumulating writer, the CRC itself, an 8-byte block for Dxf14 and
 * later, and finally the end sentinel.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.IO.Dwg;

internal class DwgFileWriter
{
	private static readonly byte[] headerStartSentinel = new byte[] { 212, 123, 33, 206, 40, 147, 159, 191, 83, 36, 64, 9, 18, 60, 170, 1 };

	private static readonly byte[] headerEndSentinel = new byte[] { 43, 132, 222, 49, 215, 108, 96, 64, 172, 219, 191, 246, 237, 195, 85, 254 };

	private Stream outputStream;

	private DxfModel model;

	private DxfHeader header;

	/// <summary>
	/// Receives the header payload from WriteHeader. Write copies it with GetBuffer limited to
	/// Length, because GetBuffer can return spare capacity past the data.
	/// </summary>
	private MemoryStream buffer;

	private DwgBitWriter writer;

	/// <summary>
	/// Supplies both the index written first in the header (records[0], so the list must not be
	/// empty) and the tagged-record table.
	/// </summary>
	private List<ObjectRecord> records;

	public DwgFileWriter(Stream stream, DxfModel dxfModel, List<ObjectRecord> objectRecords)
	{
		outputStream = stream;
		model = dxfModel;
		header = dxfModel.Header;
		buffer = new MemoryStream(500);
		writer = DwgWriterBase.CreateContainerWriter(dxfModel.Header.AcadVersion, buffer, Encodings.GetEncoding((int)dxfModel.Header.DrawingCodePage));
		records = objectRecords;
	}

	public void Write()
	{
		// Must run first: it fills and flushes buffer, and the size computed below depends on that
		// buffer's final length.
		WriteHeader();
		outputStream.Write(headerStartSentinel, 0, headerStartSentinel.Length);
		// Only the size and payload go through crcWriter, so its Crc covers just those bytes. The
		// sentinel before them and the CRC after them are written straight to outputStream.
		CompressedWriter crcWriter = new CompressedWriter(outputStream, 49345);
		// The size adds the 4-byte size field, the payload, a 2-byte CRC and 8 more bytes. For
		// example, a 100-byte payload gives 114.
		int size = 4 + (int)writer.BaseStream.Length + 2 + 8;
		StreamHelpers.WriteInt32(crcWriter, size);
		crcWriter.Write(buffer.GetBuffer(), 0, (int)buffer.Length);
		StreamHelpers.WriteUInt16(outputStream, crcWriter.Crc);
		if (model.Header.AcadVersion >= DxfVersion.Dxf14)
		{
			outputStream.WriteByte(147);
			outputStream.WriteByte(134);
			outputStream.WriteByte(187);
			outputStream.WriteByte(0);
			outputStream.WriteByte(208);
			outputStream.WriteByte(56);
			outputStream.WriteByte(131);
			outputStream.WriteByte(87);
		}
		outputStream.Write(headerEndSentinel, 0, headerEndSentinel.Length);
	}

	private void WriteHeader()
	{
		writer.WriteBitLong(records[0].Index);
		writer.WriteBytes(Encodings.Ascii.GetBytes(header.AcadVersionString));
		writer.WriteByte(0);
		writer.WriteByte(0);
		writer.WriteByte(0);
		writer.WriteByte(0);
		writer.WriteByte(0);
		writer.WriteByte((byte)header.AcadMaintenanceVersion);
		writer.WriteByte(1);
		writer.WriteBitShort(1559);
		short value = (short)CodePageTable.GetCodePageIndex(header.DrawingCodePage);
		writer.WriteRawShort(value);
		// Only records with a tag go into the table. Sorting uses ObjectRecord.CompareTo, so
		// entries come out in ascending tag order. Records with equal tags may come out in any
		// order relative to each other.
		List<ObjectRecord> list = new List<ObjectRecord>();
		foreach (ObjectRecord record in records)
		{
			if (record.Tag.HasValue)
			{
				list.Add(record);
			}
		}
		list.Sort();
		writer.WriteBitShort((short)list.Count);
		foreach (ObjectRecord item in list)
		{
			// Each entry is a tag byte (the low 8 bits of the tag), the record index, and the
			// length of the record's data stream, which is 0 when it has no data.
			writer.WriteByte((byte)item.Tag.Value);
			writer.WriteBitLong(item.Index);
			writer.WriteBitLong((int)item.DataLength);
		}
		// Number of WriteHandle calls that follow, with slot numbers 0 through 13. Adding or
		// removing a handle requires changing this count to match.
		writer.WriteBitLong(14);
		byte index = 0;
		WriteHandle(index++, header.HandleSeed);
		WriteHandle(index++, model.BlockControl.Handle);
		WriteHandle(index++, model.LayerControl.Handle);
		WriteHandle(index++, model.TextStyleControl.Handle);
		WriteHandle(index++, model.LineTypeControl.Handle);
		WriteHandle(index++, model.ViewControl.Handle);
		WriteHandle(index++, model.UcsControl.Handle);
		WriteHandle(index++, model.VPortControl.Handle);
		WriteHandle(index++, model.AppIdControl.Handle);
		WriteHandle(index++, model.DimStyleControl.Handle);
		WriteHandle(index++, model.ViewportEntityHeaderControl.Handle);
		WriteHandle(index++, model.DictionaryRoot.Handle);
		WriteHandle(index++, model.DefaultMLineStyle.Handle);
		WriteHandle(index++, model.GroupDictionary.Handle);
		// Pushes any partly filled bits into buffer so that Write sees the complete payload
		// length.
		writer.Flush();
	}

	/// <summary>
	/// Writes a length byte (0 to 8, the number of significant handle bytes), then the slot index,
	/// then those bytes most significant first. For example, handle 4660 (0x1234) is below 65536,
	/// so it writes 2, index, 0x12, 0x34. Handle 0 writes only 0 and the index.
	/// </summary>
	private void WriteHandle(byte index, ulong handle)
	{
		byte b = 0;
		if (handle == 0)
		{
			writer.WriteByte(b);
			writer.WriteByte(index);
		}
		else if (handle < 256)
		{
			b |= 1;
			writer.WriteByte(b);
			writer.WriteByte(index);
			writer.WriteByte((byte)handle);
		}
		else if (handle < 65536)
		{
			b |= 2;
			writer.WriteByte(b);
			writer.WriteByte(index);
			writer.WriteByte((byte)(handle >> 8));
			writer.WriteByte((byte)handle);
		}
		else if (handle < 16777216)
		{
			b |= 3;
			writer.WriteByte(b);
			writer.WriteByte(index);
			writer.WriteByte((byte)(handle >> 16));
			writer.WriteByte((byte)(handle >> 8));
			writer.WriteByte((byte)handle);
		}
		else if (handle < 4294967296u)
		{
			b |= 4;
			writer.WriteByte(b);
			writer.WriteByte(index);
			writer.WriteByte((byte)(handle >> 24));
			writer.WriteByte((byte)(handle >> 16));
			writer.WriteByte((byte)(handle >> 8));
			writer.WriteByte((byte)handle);
		}
		else if (handle < 1099511627776uL)
		{
			b |= 5;
			writer.WriteByte(b);
			writer.WriteByte(index);
			writer.WriteByte((byte)(handle >> 32));
			writer.WriteByte((byte)(handle >> 24));
			writer.WriteByte((byte)(handle >> 16));
			writer.WriteByte((byte)(handle >> 8));
			writer.WriteByte((byte)handle);
		}
		else if (handle < 281474976710656uL)
		{
			b |= 6;
			writer.WriteByte(b);
			writer.WriteByte(index);
			writer.WriteByte((byte)(handle >> 40));
			writer.WriteByte((byte)(handle >> 32));
			writer.WriteByte((byte)(handle >> 24));
			writer.WriteByte((byte)(handle >> 16));
			writer.WriteByte((byte)(handle >> 8));
			writer.WriteByte((byte)handle);
		}
		else if (handle < 72057594037927936uL)
		{
			b |= 7;
			writer.WriteByte(b);
			writer.WriteByte(index);
			writer.WriteByte((byte)(handle >> 48));
			writer.WriteByte((byte)(handle >> 40));
			writer.WriteByte((byte)(handle >> 32));
			writer.WriteByte((byte)(handle >> 24));
			writer.WriteByte((byte)(handle >> 16));
			writer.WriteByte((byte)(handle >> 8));
			writer.WriteByte((byte)handle);
		}
		else
		{
			b |= 8;
			writer.WriteByte(b);
			writer.WriteByte(index);
			writer.WriteByte((byte)(handle >> 56));
			writer.WriteByte((byte)(handle >> 48));
			writer.WriteByte((byte)(handle >> 40));
			writer.WriteByte((byte)(handle >> 32));
			writer.WriteByte((byte)(handle >> 24));
			writer.WriteByte((byte)(handle >> 16));
			writer.WriteByte((byte)(handle >> 8));
			writer.WriteByte((byte)handle);
		}
	}
}

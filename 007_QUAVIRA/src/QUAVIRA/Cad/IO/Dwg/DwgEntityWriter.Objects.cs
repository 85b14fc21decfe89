/*
 * Serializes OLE entities and non-graphical objects (dictionaries, xrecords, groups, fields, table
 * and multiline styles, colors, image definitions, plot settings) into the shared DWG bit stream
 * `writer`, branching on `version` wherever the layout differs between releases. Most Visit
 * methods follow one order: WriteReferences for the object's handle data, then the type-specific
 * fields, then WriteObjectRecord to close the record. Objects owned through dictionary entries or
 * owner-typed xrecord values go to EnqueueObject so they are written as records of their own
 * later. Variable payloads (OLE data, xrecord values) are built in a MemoryStream first so their
 * byte length can be written ahead of them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Math;
using QUAVIRA.Text;
namespace QUAVIRA.Cad.IO.Dwg;

/// <summary>
/// Writes an <see cref="T:QUAVIRA.Cad.Model.DxfModel" /> in Autodesk's DWG format.
/// </summary>
internal partial class DwgEntityWriter : IEntityVisitor, IObjectVisitor, DxfHatch.BoundaryPath.IEdgeVisitor
{
	/// <summary>
	/// Writes the OLE header as raw, not bit-coded, values in a fixed order, with a constant zero
	/// Int32 between the himetric height and the item version. The data length comes before the
	/// data; a null OleData is written as length 0 with no bytes.
	/// </summary>
	public static void WriteOleFields(DwgBitWriter bitWriter, DxfOle ole)
	{
		bitWriter.WriteByte(ole.UnknownByte1);
		bitWriter.WriteByte(ole.UnknownByte2);
		bitWriter.WriteRawPoint3D(ole.UpperLeft);
		bitWriter.WriteRawPoint3D(ole.UpperRight);
		bitWriter.WriteRawPoint3D(ole.LowerRight);
		bitWriter.WriteRawPoint3D(ole.LowerLeft);
		bitWriter.WriteRawShort(ole.HimetricWidth);
		bitWriter.WriteRawShort(ole.HimetricHeight);
		bitWriter.WriteRawInt32(0);
		bitWriter.WriteRawInt32(ole.OleItemVersion);
		bitWriter.WriteRawInt32(ole.ItemId);
		bitWriter.WriteRawInt32((int)ole.AdviseType);
		bitWriter.WriteRawShort(ole.Moniker ? ((short)1) : ((short)0));
		bitWriter.WriteRawInt32((int)ole.DrawAspect);
		int num = ((ole.OleData != null) ? ole.OleData.Length : 0);
		bitWriter.WriteRawInt32(num);
		if (num != 0)
		{
			bitWriter.WriteBytes(ole.OleData);
		}
	}

	/// <summary>
	/// The OLE fields go to a separate memory stream through a container writer that uses the
	/// drawing's code page, so their total length is known and can be written as a bit long before
	/// the bytes. UnknownLong and Quality are only written for releases after Dxf14.
	/// </summary>
	public void Visit(DxfOle entity)
	{
		WriteEntity(entity, false);
		writer.WriteBitLong(entity.OleDataVersion);
		if (version > DxfVersion.Dxf14)
		{
			writer.WriteBitLong(entity.UnknownLong);
		}
		MemoryStream memoryStream = new MemoryStream();
		new DwgWriter(memoryStream, model);
		Encoding encoding = Encodings.GetEncoding((int)model.Header.DrawingCodePage);
		WriteOleFields(DwgWriterBase.CreateContainerWriter(model.Header.AcadVersion, memoryStream, encoding), entity);
		writer.WriteBitLong((int)memoryStream.Length);
		// GetBuffer can return more bytes than were written, so only the first Length bytes are
		// copied.
		writer.WriteBytes(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
		if (version > DxfVersion.Dxf14)
		{
			writer.WriteByte((byte)entity.Quality);
		}
		WriteObjectRecord(entity);
	}

	/// <summary>
	/// Only the handle references are written for a data table; no row or column data follows.
	/// </summary>
	public void Visit(DxfDataTable entity)
	{
		entity.WriteReferences(this, false);
	}

	public virtual void Visit(DxfDictionary dictionary)
	{
		// Entries are filtered once up front so that the count, the names and the value handles
		// all describe the same subset.
		DxfDictionaryEntryCollection dxfDictionaryEntryCollection = SelectEntries(dictionary, version);
		WriteDictionaryHeader(dictionary, version, dxfDictionaryEntryCollection);
		WriteDictionaryValues(dictionary, version, dxfDictionaryEntryCollection);
		WriteObjectRecord(dictionary);
	}

	/// <summary>
	/// Entries with a null value are dropped. Each remaining value is run through the shared
	/// entityFilter, and IsSupported is read straight after Accept because the filter only holds
	/// the result of the last visit.
	/// </summary>
	private DxfDictionaryEntryCollection SelectEntries(DxfDictionary entity, DxfVersion releaseFlags)
	{
		DxfDictionaryEntryCollection dxfDictionaryEntryCollection = new DxfDictionaryEntryCollection();
		foreach (DxfDictionaryEntry entry in entity.Entries)
		{
			if (entry.Value != null)
			{
				entry.Value.Accept(entityFilter);
				if (entityFilter.IsSupported)
				{
					dxfDictionaryEntryCollection.Add(entry);
				}
			}
		}
		return dxfDictionaryEntryCollection;
	}

	/// <summary>
	/// Writes the entry count, then the release-specific flags (one zero byte for Dxf14 only; the
	/// cloning flag and the hard-owner byte from Dxf15 on), then every name. All names precede any
	/// handle, so WriteDictionaryValues must walk relevantEntries in the same order for names and
	/// handles to pair up.
	/// </summary>
	private void WriteDictionaryHeader(DxfDictionary entity, DxfVersion releaseFlags, DxfDictionaryEntryCollection relevantEntries)
	{
		entity.WriteReferences(this, false);
		int count = relevantEntries.Count;
		writer.WriteBitLong(count);
		if (releaseFlags == DxfVersion.Dxf14)
		{
			writer.WriteByte(0);
		}
		if (releaseFlags >= DxfVersion.Dxf15)
		{
			writer.WriteBitShort((byte)entity.DuplicateRecordCloning);
			writer.WriteByte((byte)(entity.HardOwner ? 1 : 0));
		}
		foreach (DxfDictionaryEntry entry in relevantEntries)
		{
			// Names are normalized for the target release before writing.
			writer.WriteString(LegacyNameNormalizer.NormalizeName(releaseFlags, entry.Name));
		}
	}

	private void WriteDictionaryValues(DxfDictionary entity, DxfVersion releaseFlags, DxfDictionaryEntryCollection relevantEntries)
	{
		foreach (DxfDictionaryEntry relevantEntry in relevantEntries)
		{
			// Each value is written as a soft ownership handle and queued, so the owned object
			// gets its own record later.
			writer.WriteSoftOwnershipReference(relevantEntry.Value);
			EnqueueObject(relevantEntry.Value);
		}
	}

	public virtual void Visit(DxfDictionaryWithDefault dictionaryWithDefault)
	{
		// Releases before Dxf15 are raised to Dxf15 for the header layout. For a Dxf14 target this
		// means no zero byte, but the cloning and hard-owner fields are still written, and names
		// are normalized as for Dxf15.
		DxfDictionaryEntryCollection entries = SelectEntries(dictionaryWithDefault, version);
		DxfVersion releaseFlags;
		if (version < DxfVersion.Dxf15)
		{
			releaseFlags = DxfVersion.Dxf15;
		}
		else
		{
			releaseFlags = version;
		}
		WriteDictionaryHeader(dictionaryWithDefault, releaseFlags, entries);
		WriteDictionaryValues(dictionaryWithDefault, releaseFlags, entries);
		DxfObject defaultEntry = ((dictionaryWithDefault.DefaultEntry != null) ? dictionaryWithDefault.DefaultEntry : null);
		// The default entry follows the value handles as a soft pointer and may be null.
		writer.WriteSoftPointerReference(defaultEntry);
		WriteObjectRecord(dictionaryWithDefault);
	}

	private void WriteXRecordValue(DxfXRecordValue value, MemoryStream stream)
	{
		// Writes the group code as an Int16, then the value in the layout chosen by
		// DxfGroupCodeTable for that code. Most types reject a null value, while handle, pointer
		// and owner types accept null and write an empty string or handle 0.
		short code = value.Code;
		WriteInt16(stream, code);
		GroupValueType groupValueType = DxfGroupCodeTable.GetValueType(code);
		switch (groupValueType)
		{
		case GroupValueType.Bool:
			RequireValue(value);
			stream.WriteByte(Convert.ToByte(value.Value, CultureInfo.InvariantCulture));
			break;
		case GroupValueType.Handle:
		{
			// The Handle type stores the object's handle as text rather than as a number.
			string s = ((value.Value == null) ? string.Empty : ((DxfHandledObject)value.Value).HandleString);
			WriteString(stream, s);
			break;
		}
		case GroupValueType.HandleAsString:
			RequireValue(value);
			WriteString(stream, (string)value.Value);
			break;
		case GroupValueType.Point3D:
		{
			RequireValue(value);
			Point3D point3D = (Point3D)value.Value;
			WriteDouble(stream, point3D.X);
			WriteDouble(stream, point3D.Y);
			WriteDouble(stream, point3D.Z);
			break;
		}
		case GroupValueType.Double:
			RequireValue(value);
			WriteDouble(stream, Convert.ToDouble(value.Value, CultureInfo.InvariantCulture));
			break;
		case GroupValueType.Byte:
			RequireValue(value);
			stream.WriteByte(Convert.ToByte(value.Value, CultureInfo.InvariantCulture));
			break;
		case GroupValueType.ByteArray:
		{
			RequireValue(value);
			byte[] array = (byte[])value.Value;
			// The length is stored in one byte, so a chunk can hold at most 255 bytes; 256 bytes
			// throws.
			if (array.Length > 255)
			{
				throw new Exception(StringLookup.GetString(74218));
			}
			stream.WriteByte((byte)array.Length);
			stream.Write(array, 0, array.Length);
			break;
		}
		case GroupValueType.Int16:
		case GroupValueType.UInt16:
			RequireValue(value);
			// UInt16 goes through Int32 with an unchecked cast, so 65535 is stored as the bit
			// pattern 0xFFFF instead of overflowing Convert.ToInt16.
			WriteInt16(stream, groupValueType == GroupValueType.UInt16 ? unchecked((short)Convert.ToInt32(value.Value, CultureInfo.InvariantCulture)) : Convert.ToInt16(value.Value, CultureInfo.InvariantCulture));
			break;
		case GroupValueType.Int32:
			RequireValue(value);
			WriteInt32(stream, Convert.ToInt32(value.Value, CultureInfo.InvariantCulture));
			break;
		case GroupValueType.Int64:
			RequireValue(value);
			// An Int64 is stored as its two's complement bit pattern; -1 is written as eight 0xFF
			// bytes.
			WriteUInt64(stream, (ulong)Convert.ToInt64(value.Value, CultureInfo.InvariantCulture));
			break;
		case GroupValueType.ObjectId:
		case GroupValueType.HardPointer:
		case GroupValueType.SoftPointer:
		{
			ulong value2 = ((value.Value == null) ? 0 : ((DxfHandledObject)value.Value).Handle);
			WriteUInt64(stream, value2);
			break;
		}
		case GroupValueType.HardOwner:
		case GroupValueType.SoftOwner:
		{
			// Owner values also queue the referenced object so that it is written, but only if it
			// is a DxfObject.
			WriteUInt64(stream, (value.Value == null) ? 0 : ((DxfHandledObject)value.Value).Handle);
			if (value.Value is DxfObject obj)
			{
				EnqueueObject(obj);
			}
			break;
		}
		case GroupValueType.String:
			RequireValue(value);
			WriteString(stream, Convert.ToString(value.Value, CultureInfo.InvariantCulture));
			break;
		// Only the group code is written for this type, and the value must be null.
		case GroupValueType.EmptyToBeDiscarded:
			CheckEmptyValue(value);
			break;
		// Any value type not handled above throws, naming the type and the group code.
		default:
			throw new Exception(StringLookup.GetString(74157) + groupValueType.ToString() + StringLookup.GetString(74097) + code.ToString() + StringLookup.GetString(74085));
		}
	}

	private void CheckEmptyValue(DxfXRecordValue dwgXRecordValue)
	{
		// Throws InternalException when a value that must be empty is present.
		if (dwgXRecordValue.Value != null)
		{
			throw new InternalException(StringLookup.GetString(74027));
		}
	}

	private void RequireValue(DxfXRecordValue dwgXRecordValue)
	{
		// Throws InternalException when a required value is null.
		if (dwgXRecordValue.Value == null)
		{
			throw new InternalException(StringLookup.GetString(74467));
		}
	}

	public virtual void Visit(DxfXRecord dxfXRecord)
	{
		dxfXRecord.WriteReferences(this, false);
		// Values are written to a temporary stream so the byte length can precede them; the
		// cloning flag follows from Dxf15.
		MemoryStream memoryStream = new MemoryStream();
		foreach (DxfXRecordValue value in dxfXRecord.Values)
		{
			WriteXRecordValue(value, memoryStream);
		}
		writer.WriteBitLong((int)memoryStream.Length);
		writer.WriteBytes(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
		if (version >= DxfVersion.Dxf15)
		{
			writer.WriteBitShort((byte)dxfXRecord.DuplicateRecordCloningFlag);
		}
		WriteObjectRecord(dxfXRecord);
	}

	/// <summary>
	/// Writes the length of the text as a short followed by the encoded text.
	/// </summary>
	/// <param name="stream"> The stream to write to. </param>
	/// <param name="text"> The text. If this is null, an empty length is written. </param>
	private void WriteString(MemoryStream stream, string text)
	{
		// From Dxf21 on, the length counts UTF-16 code units and is followed by UTF-16LE bytes,
		// with no code page byte. Earlier releases write the encoded byte length, the low byte of
		// codePage, then the bytes. For example, "AB" gives 02 00 41 00 42 00 for Dxf21, and 02
		// 00, the code page byte, 41 42 under a single-byte code page before it. An empty string
		// before Dxf21 still gets the code page byte.
		if (version >= DxfVersion.Dxf21)
		{
			if (string.IsNullOrEmpty(text))
			{
				stream.Write(LittleEndianBitConverter.GetBytes((short)0), 0, 2);
				return;
			}
			stream.Write(LittleEndianBitConverter.GetBytes((short)text.Length), 0, 2);
			byte[] bytes = Encoding.Unicode.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}
		else if (string.IsNullOrEmpty(text))
		{
			stream.Write(LittleEndianBitConverter.GetBytes((short)0), 0, 2);
			stream.WriteByte((byte)codePage);
		}
		else
		{
			byte[] bytes2 = encoding.GetBytes(text);
			stream.Write(LittleEndianBitConverter.GetBytes((short)bytes2.Length), 0, 2);
			stream.WriteByte((byte)codePage);
			stream.Write(bytes2, 0, bytes2.Length);
		}
	}

	public void Visit(DxfGroup group)
	{
		group.WriteReferences(this, false);
		writer.WriteString(group.Description);
		// Both flags are written as 0/1 bit shorts, followed by the member count and one soft
		// pointer per member.
		writer.WriteBitShort((short)(group.IsAnonymous ? 1 : 0));
		writer.WriteBitShort((short)(group.Selectable ? 1 : 0));
		writer.WriteBitLong(group.Members.Count);
		foreach (DxfHandledObject item in group.Members)
		{
			writer.WriteSoftPointerReference(item);
		}
		WriteObjectRecord(group);
	}

	/// <summary>
	/// The helpers below write fixed-width little-endian values straight into the stream, with no
	/// bit coding.
	/// </summary>
	private void WriteDouble(MemoryStream stream, double value)
	{
		stream.Write(LittleEndianBitConverter.GetBytes(value), 0, 8);
	}

	private void WriteInt16(MemoryStream stream, short value)
	{
		stream.Write(LittleEndianBitConverter.GetBytes(value), 0, 2);
	}

	private void WriteInt32(MemoryStream stream, int value)
	{
		stream.Write(LittleEndianBitConverter.GetBytes(value), 0, 4);
	}

	private void WriteUInt64(MemoryStream stream, ulong value)
	{
		stream.Write(LittleEndianBitConverter.GetBytes(value), 0, 8);
	}

	public virtual void Visit(DxfDictionaryVariable dictionaryVariable)
	{
		dictionaryVariable.WriteReferences(this, false);
		// A zero byte precedes the value string.
		writer.WriteByte(0);
		if (version < DxfVersion.Dxf21)
		{
			writer.WriteString(dictionaryVariable.Value);
		}
		else
		{
			writer.WriteString(dictionaryVariable.Value);
		}
		WriteObjectRecord(dictionaryVariable);
	}

	public void Visit(DxfDimensionAssociation dimAssoc)
	{
		// Only the handle references are written for a dimension association.
		dimAssoc.WriteReferences(this, false);
		WriteObjectRecord(dimAssoc);
	}

	public void Visit(DxfField field)
	{
		field.WriteReferences(this, false);
		writer.WriteString(field.EvaluatorId);
		writer.WriteString(field.FieldCode);
		writer.WriteBitLong(field.ChildFields.Count);
		foreach (DxfField childField in field.ChildFields)
		{
			// Child fields are written as handle links and field objects as entity links, each
			// list after its count.
			WriteHandleLink(childField);
		}
		writer.WriteBitLong(field.FieldObjects.Count);
		foreach (DxfHandledObject fieldObject in field.FieldObjects)
		{
			WriteEntityLink(fieldObject);
		}
		// The format string is only written for releases before Dxf21.
		if (version < DxfVersion.Dxf21)
		{
			writer.WriteString(field.FormatString);
		}
		writer.WriteBitLong((int)field.EvalutationOptionFlags);
		writer.WriteBitLong((int)field.FilingOptionFlags);
		writer.WriteBitLong((int)field.FieldStateFlags);
		writer.WriteBitLong((int)field.EvaluationStatusFlags);
		writer.WriteBitLong(field.EvaluationErrorCode);
		writer.WriteString(field.EvaluationErrorMessage);
		WriteValue(field.Value);
		writer.WriteString(field.ValueString);
		// The value string is followed by its length in characters, so ValueString must not be
		// null here or a NullReferenceException is thrown.
		writer.WriteBitLong(field.ValueString.Length);
		writer.WriteBitLong(field.Values.Count);
		// Each named value is written as its key string followed by the value.
		foreach (KeyValuePair<string, DxfValue> value in field.Values)
		{
			writer.WriteString(value.Key);
			WriteValue(value.Value);
		}
		WriteObjectRecord(field);
	}

	public virtual void Visit(DxfFieldList fieldList)
	{
		fieldList.WriteReferences(this, false);
		// The count and the cacheable bit come before the list of hard pointers.
		writer.WriteBitLong(fieldList.Fields.Count);
		writer.WriteBit(fieldList.IsCacheable);
		foreach (DxfHandledObject field in fieldList.Fields)
		{
			writer.WriteHardPointerReference(field);
		}
		WriteObjectRecord(fieldList);
	}

	public void Visit(DxfGeoData geoData)
	{
		geoData.WriteReferences(this, false);
		WriteObjectRecord(geoData);
	}

	public virtual void Visit(DxfIdBuffer idBuffer)
	{
		idBuffer.WriteReferences(this, false);
		// The class version byte and count precede one hard pointer per object.
		writer.WriteByte(idBuffer.ClassVersion);
		writer.WriteBitLong(idBuffer.HandledObjects.Count);
		foreach (DxfHandledObject handledObject in idBuffer.HandledObjects)
		{
			writer.WriteHardPointerReference(handledObject);
		}
		WriteObjectRecord(idBuffer);
	}

	public void Visit(DxfMaterial material)
	{
		material.WriteReferences(this, false);
		WriteObjectRecord(material);
	}

	public virtual void Visit(DxfPlaceHolder placeHolder)
	{
		placeHolder.WriteReferences(this, false);
		WriteObjectRecord(placeHolder);
	}

	/// <summary>
	/// Each cell style is written in full, including its id, cell type and name.
	/// </summary>
	public virtual void Visit(DxfCellStyleMap entity)
	{
		entity.WriteReferences(this, false);
		writer.WriteBitLong(entity.CellStyles.Count);
		foreach (DxfTableCellStyle cellStyle in entity.CellStyles)
		{
			WriteTableCellStyle(cellStyle, true);
		}
		WriteObjectRecord(entity);
	}

	public virtual void Visit(DxfTableStyle entity)
	{
		entity.WriteReferences(this, false);
		// Before Dxf24 the table style is a fixed layout with three cell style blocks in the order
		// data, title, header.
		if (version < DxfVersion.Dxf24)
		{
			writer.WriteString(entity.Description);
			writer.WriteBitShort((short)entity.FlowDirection);
			writer.WriteBitShort((short)entity.Flags);
			writer.WriteBitDouble(entity.HorizontalCellMargin);
			writer.WriteBitDouble(entity.VerticalCellMargin);
			writer.WriteBit(entity.SuppressTitle);
			writer.WriteBit(entity.SuppressHeaderRow);
			WriteTableCellStyleData(entity.DataCellStyle);
			WriteTableCellStyleData(entity.TitleCellStyle);
			WriteTableCellStyleData(entity.HeaderCellStyle);
		}
		else
		{
			writer.WriteByte(entity.FormatVersion);
			writer.WriteString(entity.Description);
			writer.WriteBitLong(entity.InitialRowHeight);
			writer.WriteBitLong(entity.InitialColumnWidth);
			// A null hard ownership reference is always written at this position.
			writer.WriteHardOwnershipReference(null);
			WriteTableCellStyle(entity.TableCellStyle, true);
			// Counts the styles in CellStyles plus any title, header or data style that is not in
			// it. For example, with four CellStyles including the title, a header outside the list
			// and no data style, the count is 5.
			int num = entity.CellStyles.Count;
			if (entity.TitleCellStyle != null && !entity.CellStyles.Contains(entity.TitleCellStyle))
			{
				num++;
			}
			if (entity.HeaderCellStyle != null && !entity.CellStyles.Contains(entity.HeaderCellStyle))
			{
				num++;
			}
			if (entity.DataCellStyle != null && !entity.CellStyles.Contains(entity.DataCellStyle))
			{
				num++;
			}
			writer.WriteBitLong(num);
			// Title, header and data styles get ids 1, 2 and 3 in that order, skipping absent
			// ones. All other styles are numbered from 101, so in the example above the title is
			// 1, the header is 2 and the other three are 101 to 103, which gives 5 records to
			// match the count.
			int num2 = 1;
			if (entity.TitleCellStyle != null)
			{
				writer.WriteBitLong(num2++);
				WriteTableCellStyle(entity.TitleCellStyle, true);
			}
			if (entity.HeaderCellStyle != null)
			{
				writer.WriteBitLong(num2++);
				WriteTableCellStyle(entity.HeaderCellStyle, true);
			}
			if (entity.DataCellStyle != null)
			{
				writer.WriteBitLong(num2++);
				WriteTableCellStyle(entity.DataCellStyle, true);
			}
			num2 = 101;
			foreach (DxfTableCellStyle cellStyle in entity.CellStyles)
			{
				if (cellStyle != entity.TitleCellStyle && cellStyle != entity.HeaderCellStyle && cellStyle != entity.DataCellStyle)
				{
					writer.WriteBitLong(num2);
					WriteTableCellStyle(cellStyle, true);
					num2++;
				}
			}
		}
		WriteObjectRecord(entity);
	}

	/// <summary>
	/// Writes the style type and flags, then the override block with formatting, margins and
	/// borders, then the id, cell type and name when writeStyleNotTableSpecificData is true.
	/// </summary>
	private void WriteTableCellStyle(DxfTableCellStyle cellStyle, bool writeStyleNotTableSpecificData)
	{
		writer.WriteBitLong((int)cellStyle.StyleType);
		short num = cellStyle.Flags;
		// The border count is taken before the flags are written because it is written inside the
		// override block.
		int num2 = cellStyle.CountBorders();
		if (num2 > 0)
		{
			// Bit 0 is always forced on after this line, so the override block below is always
			// written whatever the style's data flags hold.
			num = (short)(num | 1);
		}
		num = (short)(num | 1);
		writer.WriteBitShort(num);
		if ((num & 1) != 0)
		{
			writer.WriteBitLong((int)cellStyle.OverrideFlags);
			writer.WriteBitLong((int)cellStyle.MergeFlags);
			writer.WriteCmColor(cellStyle.BackColor);
			writer.WriteBitLong((int)cellStyle.ContentLayoutFlags);
			WriteContentFormat(cellStyle);
			writer.WriteBitShort(cellStyle.MarginOverrideFlags);
			if (cellStyle.HasMarginOverrides)
			{
				writer.WriteBitDouble(cellStyle.VerticalMargin);
				writer.WriteBitDouble(cellStyle.HorizontalMargin);
				writer.WriteBitDouble(cellStyle.BottomMargin);
				writer.WriteBitDouble(cellStyle.RightMargin);
				writer.WriteBitDouble(cellStyle.HorizontalSpacing);
				writer.WriteBitDouble(cellStyle.VerticalSpacing);
			}
			// The count is followed by up to six border records; WriteTableBorder writes nothing
			// for a border without data.
			writer.WriteBitLong(num2);
			WriteTableBorder(cellStyle.BorderTop, 1);
			WriteTableBorder(cellStyle.BorderRight, 2);
			WriteTableBorder(cellStyle.BorderBottom, 4);
			WriteTableBorder(cellStyle.BorderLeft, 8);
			WriteTableBorder(cellStyle.BorderInsideVertical, 16);
			WriteTableBorder(cellStyle.BorderInsideHorizontal, 32);
		}
		if (writeStyleNotTableSpecificData)
		{
			writer.WriteBitLong(cellStyle.Id);
			writer.WriteBitLong((int)cellStyle.CellType);
			writer.WriteString(cellStyle.Name);
		}
	}

	/// <summary>
	/// borderClass is the bit value written to tag the edge (1 top, 2 right, 4 bottom, 8 left, 16
	/// inside vertical, 32 inside horizontal). Visibility is written inverted, as 1 for a hidden
	/// border.
	/// </summary>
	private void WriteTableBorder(DxfTableBorder border, int borderClass)
	{
		if (border.HasData)
		{
			writer.WriteBitLong(borderClass);
			writer.WriteBitLong((int)border.PropertyOverrideFlags);
			writer.WriteBitLong((short)border.BorderType);
			writer.WriteCmColor(border.Color);
			writer.WriteBitLong(border.LineWeight);
			writer.WriteSoftPointerReference(border.LineType);
			writer.WriteBitLong((!border.Visible) ? 1 : 0);
			writer.WriteBitDouble(border.DoubleLineSpacing);
		}
	}

	private void WriteContentFormat(DxfContentFormat cellStyle)
	{
		writer.WriteBitLong((int)cellStyle.PropertyOverrideFlags);
		writer.WriteBitLong((int)cellStyle.PropertyFlags);
		writer.WriteBitLong((int)cellStyle.ValueFormat.DataType);
		writer.WriteBitLong((int)cellStyle.ValueFormat.UnitType);
		// A null format string is written as an empty string.
		writer.WriteString(cellStyle.ValueFormat.FormatString ?? string.Empty);
		writer.WriteBitDouble(cellStyle.Rotation);
		writer.WriteBitDouble(cellStyle.BlockScale);
		writer.WriteBitLong((short)cellStyle.CellAlignment);
		writer.WriteCmColor(cellStyle.ContentColor);
		writer.WriteSoftPointerReference(cellStyle.TextStyle);
		writer.WriteBitDouble(cellStyle.TextHeight);
	}

	/// <summary>
	/// This is the pre-Dxf24 cell layout. A missing text style is replaced by the model's default
	/// text style, borders go in the order top, inside horizontal, bottom, left, inside vertical,
	/// right, and the value format is only written after Dxf18.
	/// </summary>
	private void WriteTableCellStyleData(DxfTableCellStyle cellStyle)
	{
		if (cellStyle.TextStyle == null)
		{
			writer.WriteSoftPointerReference(model.DefaultTextStyle);
		}
		else
		{
			writer.WriteSoftPointerReference(cellStyle.TextStyle);
		}
		writer.WriteBitDouble(cellStyle.TextHeight);
		writer.WriteBitShort((short)cellStyle.CellAlignment);
		writer.WriteCmColor(cellStyle.ContentColor);
		writer.WriteCmColor(cellStyle.BackColor);
		writer.WriteBit(cellStyle.IsBackColorEnabled);
		WriteCellBorder(cellStyle.BorderTop);
		WriteCellBorder(cellStyle.BorderInsideHorizontal);
		WriteCellBorder(cellStyle.BorderBottom);
		WriteCellBorder(cellStyle.BorderLeft);
		WriteCellBorder(cellStyle.BorderInsideVertical);
		WriteCellBorder(cellStyle.BorderRight);
		if (version > DxfVersion.Dxf18)
		{
			WriteValueFormat(cellStyle.ValueFormat);
		}
	}

	private void WriteCellBorder(DxfTableBorder border)
	{
		writer.WriteBitShort(border.LineWeight);
		writer.WriteBit(border.Visible);
		writer.WriteCmColor(border.Color);
	}

	public void Visit(DxfMLeaderStyle leaderStyle)
	{
		leaderStyle.WriteReferences(this, false);
		WriteObjectRecord(leaderStyle);
	}

	public virtual void Visit(DxfMLineStyle mLineStyle)
	{
		mLineStyle.WriteReferences(this, false);
		// Before Dxf21 the name and description precede the flags; from Dxf21 they follow the
		// elements.
		if (version < DxfVersion.Dxf21)
		{
			writer.WriteString(mLineStyle.Name);
			writer.WriteString(mLineStyle.Description);
		}
		// Builds the flag short: miters 1, fill 2, start square 16, start round 32, start inner
		// arcs 64, end square 256, end round 512, end inner arcs 1024.
		short num = 0;
		if (mLineStyle.DisplayMiters)
		{
			num |= 1;
		}
		if (mLineStyle.IsFillOn)
		{
			num |= 2;
		}
		if (mLineStyle.StartHasSquareEndCap)
		{
			num |= 16;
		}
		if (mLineStyle.StartHasRoundCap)
		{
			num |= 32;
		}
		if (mLineStyle.StartHasInnerArcsCap)
		{
			num |= 64;
		}
		if (mLineStyle.EndHasSquareCap)
		{
			num |= 256;
		}
		if (mLineStyle.EndHasRoundCap)
		{
			num |= 512;
		}
		if (mLineStyle.EndHasInnerArcs)
		{
			num |= 1024;
		}
		writer.WriteBitShort(num);
		writer.WriteColor(mLineStyle.FillColor);
		writer.WriteBitDouble(mLineStyle.StartAngle);
		writer.WriteBitDouble(mLineStyle.EndAngle);
		// The element count is written as a single byte.
		writer.WriteByte((byte)mLineStyle.Elements.Count);
		foreach (DxfMLineStyle.Element element in mLineStyle.Elements)
		{
			writer.WriteBitDouble(element.Offset);
			writer.WriteColor(element.Color);
			// After Dxf27 the element's line type is a soft pointer. Earlier releases store an
			// index: 32767 for ByLayer or null, 32766 for ByBlock, otherwise the position among
			// the line types with ByLayer and ByBlock skipped.
			if (version > DxfVersion.Dxf27)
			{
				writer.WriteSoftPointerReference(element.LineType);
				continue;
			}
			short bitShort = 32767;
			if (element.LineType == null || element.LineType == model.ByLayerLineType)
			{
				bitShort = 32767;
			}
			else if (element.LineType == model.ByBlockLineType)
			{
				bitShort = 32766;
			}
			else
			{
				// For line types [ByBlock, ByLayer, Continuous, Dashed], Dashed gets index 1
				// because the counter goes -1, 0, 1. A line type not in the list keeps 32767.
				short num2 = -1;
				foreach (DxfLineType lineType in model.LineTypes)
				{
					if (lineType != model.ByLayerLineType && lineType != model.ByBlockLineType)
					{
						num2++;
					}
					if (lineType == element.LineType)
					{
						bitShort = num2;
						break;
					}
				}
			}
			writer.WriteBitShort(bitShort);
		}
		if (version >= DxfVersion.Dxf21)
		{
			writer.WriteString(mLineStyle.Name);
			writer.WriteString(mLineStyle.Description);
		}
		WriteObjectRecord(mLineStyle);
	}

	public virtual void Visit(DxfColor entity)
	{
		entity.WriteReferences(this, false);
		// From Dxf18 on, writes a zero short, the color data, a byte with bit 1 for a name and bit
		// 2 for a color book name, then only the strings that are present.
		if (version >= DxfVersion.Dxf18)
		{
			writer.WriteBitShort(0);
			writer.WriteBitLong((int)entity.Color.Data);
			byte b = 0;
			if (!string.IsNullOrEmpty(entity.Color.Name))
			{
				b |= 1;
			}
			if (!string.IsNullOrEmpty(entity.Color.ColorBookName))
			{
				b |= 2;
			}
			writer.WriteByte(b);
			if (!string.IsNullOrEmpty(entity.Color.Name))
			{
				writer.WriteString(entity.Color.Name);
			}
			if (!string.IsNullOrEmpty(entity.Color.ColorBookName))
			{
				writer.WriteString(entity.Color.ColorBookName);
			}
		}
		else
		{
			// Earlier releases only store the nearest classic indexed color of the ARGB value.
			writer.WriteBitShort(DxfIndexedColorSet.GetColorIndex(entity.Color.ToArgbColor(DxfIndexedColorSet.AcadClassicIndexedColors)));
		}
		WriteObjectRecord(entity);
	}

	public virtual void Visit(DxfImageDef imageDef)
	{
		imageDef.WriteReferences(this, false);
		writer.WriteBitLong(imageDef.ClassVersion);
		writer.WriteRawDouble(imageDef.Size.X);
		writer.WriteRawDouble(imageDef.Size.Y);
		// The filename comes before the load flag for releases before Dxf21 and after the pixel
		// size from Dxf21 on.
		if (version < DxfVersion.Dxf21)
		{
			writer.WriteString(imageDef.Filename);
		}
		writer.WriteBit(imageDef.ImageIsLoaded);
		writer.WriteByte((byte)imageDef.ResolutionUnits);
		writer.WriteRawDouble(imageDef.DefaultPixelSize.X);
		writer.WriteRawDouble(imageDef.DefaultPixelSize.Y);
		if (version >= DxfVersion.Dxf21)
		{
			writer.WriteString(imageDef.Filename);
		}
		WriteObjectRecord(imageDef);
	}

	public virtual void Visit(DxfPlotSettings plotSettings)
	{
		// The plot settings fields are written by the shared WritePlotSettings before the record
		// is closed.
		WritePlotSettings(plotSettings);
		WriteObjectRecord(plotSettings);
	}
}

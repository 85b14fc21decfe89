/*
 * Reads DWG non-entity objects into model objects, in the exact order their fields appear in the
 * bit streams: table styles, groups, multiline styles, dictionary variables, image definitions,
 * plot settings, layouts, xrecords, colors, and linked, formatted and content table data. Most
 * readers create the model object, wrap it in a builder, add that builder to
 * context.EntityBuilders, read the common non-entity header, and then read version-gated fields.
 * Handle references are kept on builders rather than resolved here. The table readers nest, so
 * table content reads a formatted table body, which reads a linked table body, which reads the
 * linked data name and description.
 */
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Objects.Internal;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;

namespace QUAVIRA.Cad.IO.Dwg;

internal partial class DwgEntityReader
{
    /// <summary>
    /// From Dxf24 on, a table style holds a table-level cell style followed by a counted list of
    /// named cell styles. Older versions hold three fixed cell styles in the legacy layout read by
    /// ReadTableCellStyle. The second constructor argument is true only for those older versions.
    /// </summary>
    private void ReadTableStyle()
	{
		DxfTableStyle tableStyle = new DxfTableStyle(null, context.Version < DxfVersion.Dxf24);
		TableStyleBuilder builder = new TableStyleBuilder(tableStyle);
		context.EntityBuilders.Add(builder);
		ReadNonEntityHeader(builder);
		if (context.Version < DxfVersion.Dxf24)
		{
			tableStyle.Description = GeometryReader.ReadString();
			// The bit short is cut to its low byte before the enum conversion, so 0x0101 would
			// give flow direction 1.
			tableStyle.FlowDirection = (TableFlowDirection)(byte)GeometryReader.ReadBitShort();
			tableStyle.Flags = (ushort)GeometryReader.ReadBitShort();
			tableStyle.HorizontalCellMargin = GeometryReader.ReadBitDouble();
			tableStyle.VerticalCellMargin = GeometryReader.ReadBitDouble();
			tableStyle.SuppressTitle = GeometryReader.ReadBit();
			tableStyle.SuppressHeaderRow = GeometryReader.ReadBit();
			// The three legacy cell styles follow in this fixed order, data, title, header, and
			// each read consumes its whole block.
			ReadTableCellStyle(builder, tableStyle.DataCellStyle);
			ReadTableCellStyle(builder, tableStyle.TitleCellStyle);
			ReadTableCellStyle(builder, tableStyle.HeaderCellStyle);
		}
		else
		{
			tableStyle.FormatVersion = GeometryReader.ReadRawByte();
			tableStyle.Description = GeometryReader.ReadString();
			tableStyle.InitialRowHeight = GeometryReader.ReadBitLong();
			tableStyle.InitialColumnWidth = GeometryReader.ReadBitLong();
			// The handle read here is not kept, but it must still be consumed so that the
			// following cell style read starts at the right place.
			ReadHandleReference();
			CellStyleBuilder tableCellStyleBuilder = new CellStyleBuilder(tableStyle.TableCellStyle);
			builder.AddCellStyle(tableCellStyleBuilder);
			ReadCellStyle(tableCellStyleBuilder, tableStyle.TableCellStyle);
			// Id, type and name come after the style body in the stream, not before it.
			tableStyle.TableCellStyle.Id = GeometryReader.ReadBitLong();
			tableStyle.TableCellStyle.CellType = (CellType)GeometryReader.ReadBitLong();
			tableStyle.TableCellStyle.Name = GeometryReader.ReadString();
			// A count of zero or less leaves the loop unrun, and only the table-level style is
			// read.
			int cellStyleCount = GeometryReader.ReadBitLong();
			for (int i = 0; i < cellStyleCount; i++)
			{
				// Each entry starts with a bit long that is read and ignored.
				GeometryReader.ReadBitLong();
				DxfTableCellStyle cellStyle = new DxfTableCellStyle();
				CellStyleBuilder cellStyleBuilder = new CellStyleBuilder(cellStyle);
				builder.AddCellStyle(cellStyleBuilder);
				ReadCellStyle(cellStyleBuilder, cellStyle);
				cellStyle.Id = GeometryReader.ReadBitLong();
				cellStyle.CellType = (CellType)GeometryReader.ReadBitLong();
				cellStyle.Name = GeometryReader.ReadString();
				// Cell style names are kept unique: a later entry with a name already present
				// replaces the earlier style, so two entries named "Data" leave only the second
				// one.
				if (tableStyle.CellStyles.TryGetValue(cellStyle.Name, out DxfTableCellStyle existingStyle))
				{
					tableStyle.CellStyles.Remove(existingStyle);
				}
				tableStyle.CellStyles.Add(cellStyle);
			}
		}
	}

    /// <summary>
    /// Reads one cell style in the pre-Dxf24 layout and registers its builder on the table style
    /// builder. The text style handle is kept on the builder for later resolution. The six borders
    /// are read in the fixed order top, inside horizontal, bottom, left, inside vertical, right.
    /// </summary>
    private void ReadTableCellStyle(TableStyleBuilder tableStyleBuilder, DxfTableCellStyle cellStyle)
	{
		CellStyleBuilder builder = new CellStyleBuilder(cellStyle);
		tableStyleBuilder.AddCellStyle(builder);
		builder.TextStyleHandle = ReadHandleReference();
		cellStyle.SetTextHeight(GeometryReader.ReadBitDouble());
		cellStyle.SetAlignment((CellAlignment)GeometryReader.ReadBitShort());
		cellStyle.SetColor(GeometryReader.ReadTrueColor());
		cellStyle.SetBackColor(GeometryReader.ReadTrueColor());
		cellStyle.IsBackColorEnabled = GeometryReader.ReadBit();
		ReadTableBorder(cellStyle.BorderTop);
		ReadTableBorder(cellStyle.BorderInsideHorizontal);
		ReadTableBorder(cellStyle.BorderBottom);
		ReadTableBorder(cellStyle.BorderLeft);
		ReadTableBorder(cellStyle.BorderInsideVertical);
		ReadTableBorder(cellStyle.BorderRight);
		// Only versions after Dxf18 carry data type, unit type and format string. These are stored
		// on the builder, not on the style.
		if (context.Version > DxfVersion.Dxf18)
		{
			builder.DataType = (ValueDataType)GeometryReader.ReadBitLong();
			builder.UnitType = (ValueUnitType)GeometryReader.ReadBitLong();
			builder.FormatString = GeometryReader.ReadString();
		}
	}

    /// <summary>
    /// A border is stored as three values in this order: line weight, visibility bit, true color.
    /// </summary>
    private void ReadTableBorder(DxfTableBorder border)
	{
		border.SetLineWeight(GeometryReader.ReadBitShort());
		border.SetVisible(GeometryReader.ReadBit());
		border.SetColor(GeometryReader.ReadTrueColor());
	}

    /// <summary>
    /// Reads a group's description, an ignored bit short, a selectable flag and a counted list of
    /// member handles. The handles are only collected on the builder.
    /// </summary>
    private void ReadGroup()
	{
		DxfGroup group = new DxfGroup();
		GroupBuilder builder = new GroupBuilder(group);
		context.EntityBuilders.Add(builder);
		ReadNonEntityHeader(builder);
		group.Description = stringReader.ReadString();
		bitReader.ReadBitShort();
		// Any positive value makes the group selectable. Zero or a negative value makes it not
		// selectable.
		group.Selectable = bitReader.ReadBitShort() > 0;
		int handleCount = bitReader.ReadBitLong();
		for (int i = 0; i < handleCount; i++)
		{
			builder.MemberHandles.Add(ReadHandleReference());
		}
	}

    private void ReadMLineStyle()
	{
		DxfMLineStyle mlineStyle = new DxfMLineStyle();
		MLineStyleBuilder builder = new MLineStyleBuilder(mlineStyle);
		context.EntityBuilders.Add(builder);
		ReadNonEntityHeader(builder);
		mlineStyle.Name = stringReader.ReadString();
		mlineStyle.Description = stringReader.ReadString();
		// Each style option is one bit of this word. For example, flags 0x213 set DisplayMiters
		// (1), IsFillOn (2), StartHasSquareEndCap (0x10) and EndHasRoundCap (0x200), and leave
		// every other option false.
		short flags = bitReader.ReadBitShort();
		mlineStyle.DisplayMiters = (flags & 1) != 0;
		mlineStyle.IsFillOn = (flags & 2) != 0;
		mlineStyle.StartHasSquareEndCap = (flags & 0x10) != 0;
		mlineStyle.StartHasRoundCap = (flags & 0x20) != 0;
		mlineStyle.StartHasInnerArcsCap = (flags & 0x40) != 0;
		mlineStyle.EndHasSquareCap = (flags & 0x100) != 0;
		mlineStyle.EndHasRoundCap = (flags & 0x200) != 0;
		mlineStyle.EndHasInnerArcs = (flags & 0x400) != 0;
		mlineStyle.FillColor = GeometryReader.ReadColorFrom();
		mlineStyle.StartAngle = bitReader.ReadBitDouble();
		mlineStyle.EndAngle = bitReader.ReadBitDouble();
		// The element count is a single raw byte, so a style has at most 255 elements.
		int elementCount = bitReader.ReadRawByte();
		for (int i = 0; i < elementCount; i++)
		{
			double offset = bitReader.ReadBitDouble();
			Color color = GeometryReader.ReadColorFrom();
			MLineStyleElementBuilder elementBuilder = new MLineStyleElementBuilder(offset, color);
			// After Dxf27 each element refers to its line type by handle. Older versions store a
			// bit-short index instead.
			if (context.Version > DxfVersion.Dxf27)
			{
				elementBuilder.LineTypeHandle = ReadHandleReference();
			}
			else
			{
				elementBuilder.LineTypeIndex = bitReader.ReadBitShort();
			}
			builder.Elements.Add(elementBuilder);
		}
		// The style goes into model.MLineStyles right away, while its element line types wait on
		// the builder.
		model.MLineStyles.Add(mlineStyle);
	}

    private void ReadDictionaryVariable()
	{
		DxfDictionaryVariable variable = new DxfDictionaryVariable();
		HandledObjectBuilder builder = new HandledObjectBuilder(variable);
		context.EntityBuilders.Add(builder);
		ReadNonEntityHeader(builder);
		// A raw byte before the value is read and ignored.
		bitReader.ReadRawByte();
		variable.Value = stringReader.ReadString();
	}

    /// <summary>
    /// The size and the default pixel size are each two raw, not bit-coded, doubles. The definition
    /// is added to model.Images as soon as it is read.
    /// </summary>
    private void ReadImageDef()
	{
		DxfImageDef imageDef = new DxfImageDef(model);
		HandledObjectBuilder builder = new HandledObjectBuilder(imageDef);
		context.EntityBuilders.Add(builder);
		ReadNonEntityHeader(builder);
		imageDef.ClassVersion = bitReader.ReadBitLong();
		imageDef.Size = new Size2D(bitReader.ReadRawDouble(), bitReader.ReadRawDouble());
		imageDef.Filename = stringReader.ReadString();
		imageDef.ImageIsLoaded = bitReader.ReadBit();
		imageDef.ResolutionUnits = (ResolutionUnits)bitReader.ReadRawByte();
		imageDef.DefaultPixelSize = new Size2D(bitReader.ReadRawDouble(), bitReader.ReadRawDouble());
		model.Images.Add(imageDef);
	}

    /// <summary>
    /// The body is kept in its own method so that ReadLayout can read the same plot settings fields
    /// into a layout.
    /// </summary>
    private void ReadPlotSettings()
	{
		DxfPlotSettings plotSettings = new DxfPlotSettings();
		ObjectBuilder builder = new ObjectBuilder(plotSettings);
		context.EntityBuilders.Add(builder);
		ReadPlotSettingsBody(builder, plotSettings);
	}

    /// <summary>
    /// Reads the non-entity header and every plot settings field. Margins run left, bottom, right,
    /// top, and the window area is four bit doubles. Two trailing handles are read and discarded:
    /// one from version 18 on, another from version 21 on.
    /// </summary>
    private void ReadPlotSettingsBody(ObjectBuilder builder, DxfPlotSettings plotSettings)
	{
		ReadNonEntityHeader(builder);
		plotSettings.PageSetupName = stringReader.ReadString();
		plotSettings.PlotConfigurationFile = stringReader.ReadString();
		plotSettings.PlotLayoutFlags = (PlotLayoutFlags)bitReader.ReadBitShort();
		plotSettings.UnprintableMarginLeft = bitReader.ReadBitDouble();
		plotSettings.UnprintableMarginBottom = bitReader.ReadBitDouble();
		plotSettings.UnprintableMarginRight = bitReader.ReadBitDouble();
		plotSettings.UnprintableMarginTop = bitReader.ReadBitDouble();
		plotSettings.PlotPaperSize = new Size2D(bitReader.ReadBitDouble(), bitReader.ReadBitDouble());
		plotSettings.PaperSizeName = stringReader.ReadString();
		plotSettings.PlotOrigin = bitReader.ReadPoint2D();
		// The ushort step takes the 16-bit pattern as unsigned, so -1 becomes 65535 before the
		// enum conversion.
		plotSettings.PlotPaperUnits = (PlotPaperUnits)(ushort)bitReader.ReadBitShort();
		plotSettings.PlotRotation = (PlotRotation)(ushort)bitReader.ReadBitShort();
		plotSettings.PlotArea = (PlotArea)(ushort)bitReader.ReadBitShort();
		plotSettings.PlotWindowArea = new Rectangle2D(bitReader.ReadBitDouble(), bitReader.ReadBitDouble(), bitReader.ReadBitDouble(), bitReader.ReadBitDouble());
		// The plot view name is present only for versions Dxf12 through Dxf15, both included.
		if (context.Version >= DxfVersion.Dxf12 && context.Version <= DxfVersion.Dxf15)
		{
			plotSettings.PlotViewName = stringReader.ReadString();
		}
		plotSettings.CustomPrintScaleNumerator = bitReader.ReadBitDouble();
		plotSettings.CustomPrintScaleDenominator = bitReader.ReadBitDouble();
		plotSettings.CurrentStyleSheet = stringReader.ReadString();
		plotSettings.StandardScaleType = bitReader.ReadBitShort();
		plotSettings.StandardScaleFactor = bitReader.ReadBitDouble();
		plotSettings.PaperImageOrigin = bitReader.ReadPoint2D();
		if (context.IsVersion18OrLater)
		{
			plotSettings.ShadePlotMode = (ShadePlotMode)bitReader.ReadBitShort();
			plotSettings.ShadePlotResolution = (ShadePlotResolution)(ushort)bitReader.ReadBitShort();
			plotSettings.ShadePlotCustomDpi = bitReader.ReadBitShort();
		}
		// This check repeats the one above because this handle comes after the shade plot fields
		// in the stream. Its value is not kept.
		if (context.IsVersion18OrLater)
		{
			ReadHandleReference();
		}
		if (context.IsVersion21OrLater)
		{
			ReadHandleReference();
		}
	}

    /// <summary>
    /// A layout is read as a full plot settings body, including the header, followed by the layout
    /// fields. The layout is added to context.Layouts, while its block, viewport and UCS references
    /// wait on the builder.
    /// </summary>
    private void ReadLayout()
	{
		DxfLayout layout = new DxfLayout();
		LayoutBuilder builder = new LayoutBuilder(layout);
		context.EntityBuilders.Add(builder);
		ReadPlotSettingsBody(builder, layout);
		layout.Name = stringReader.ReadString();
		layout.TabOrder = bitReader.ReadBitLong();
		layout.Options = (LayoutOptions)bitReader.ReadBitShort();
		layout.Ucs.Origin = bitReader.ReadPoint3D();
		// The limits are built from two raw, not bit-coded, 2D points.
		layout.Limits = new Rectangle2D(bitReader.ReadRawPoint2D(), bitReader.ReadRawPoint2D());
		layout.InsertionBasePoint = bitReader.ReadPoint3D();
		layout.Ucs.XAxis = bitReader.ReadVector3D();
		layout.Ucs.YAxis = bitReader.ReadVector3D();
		layout.Ucs.Elevation = bitReader.ReadBitDouble();
		layout.UcsOrthographicType = (OrthographicType)(ushort)bitReader.ReadBitShort();
		layout.MinExtents = bitReader.ReadPoint3D();
		layout.MaxExtents = bitReader.ReadPoint3D();
		// The viewport count comes before the four handles, but the viewport handles come after
		// them, so the count is held here. Before version 18 it stays zero and no viewport handles
		// are read.
		int viewportCount = 0;
		if (context.IsVersion18OrLater)
		{
			viewportCount = bitReader.ReadBitLong();
		}
		builder.BlockHandle = ReadHandleReference();
		builder.LastActiveViewportHandle = ReadHandleReference();
		builder.UcsHandle = ReadHandleReference();
		builder.OrthoUcsHandle = ReadHandleReference();
		if (context.IsVersion18OrLater)
		{
			for (int i = 0; i < viewportCount; i++)
			{
				builder.ViewportHandleList.Add(ReadHandleReference());
			}
		}
		context.Layouts.Add(layout);
	}

    /// <summary>
    /// A group code of -9999 marks the end of the values. It returns null when allowEnd is true and
    /// throws otherwise. Only six codes are accepted. Code 40 is returned as 140 and code 1 as 300,
    /// while 70, 90, 91 and 11 keep their numbers. For example, code 40 followed by 2.5 yields a
    /// value with code 140 and 2.5. Any other code throws, with the code appended to the message.
    /// </summary>
    private DxfXRecordValue ReadXRecordValue(bool allowEnd)
	{
		short groupCode = GeometryReader.ReadBitShort();
		if (groupCode == -9999)
		{
			if (allowEnd)
			{
				return null;
			}
			throw new Exception(StringLookup.GetString(75747));
		}
		object value = null;
		switch (groupCode)
		{
		case 70:
			value = GeometryReader.ReadBitShort();
			break;
		case 90:
			value = GeometryReader.ReadBitLong();
			break;
		case 40:
			groupCode = 140;
			value = GeometryReader.ReadBitDouble();
			break;
		case 1:
			groupCode = 300;
			value = GeometryReader.ReadString();
			break;
		case 91:
			value = GeometryReader.ReadBitLong();
			break;
		case 11:
			value = GeometryReader.ReadPoint3D();
			break;
		default:
			throw new Exception(StringLookup.GetString(75727) + groupCode);
		}
		return new DxfXRecordValue(groupCode, value);
	}

    /// <summary>
    /// Reads one xrecord entry: a raw short group code, then a value whose encoding comes from
    /// DxfGroupCodeTable. An unknown code adds an error message and returns false, which ends
    /// ReadXRecord's loop and drops the whole xrecord. Handle-typed entries add a null value and
    /// record the handle on the builder instead.
    /// </summary>
    private bool ReadXRecordEntry(DxfXRecordBuilder builder, DxfXRecord xrecord)
	{
		short groupCode = bitReader.ReadRawShort();
		object value = null;
		GroupValueType valueType;
		if (!DxfGroupCodeTable.TryGetValueType(groupCode, out valueType))
		{
			DxfMessage message = new DxfMessage(DxfStatus.InvalidXRecordGroupCodeEncounteredXRecordDiscarded, Severity.Error, StringLookup.GetString(75693), xrecord);
			message.Parameters.Add(StringLookup.GetString(75672), groupCode);
			context.Messages.Add(message);
			return false;
		}
		switch (valueType)
		{
		case GroupValueType.Bool:
			value = bitReader.ReadRawByte() != 0;
			break;
		case GroupValueType.Handle:
		{
			string handleText = ReadHandleString();
			// Missing or empty handle text is stored as handle 0 and is not parsed.
			ulong handle = (string.IsNullOrEmpty(handleText) ? 0uL : DxfHandledObject.Parse(handleText));
			// The key is the index this entry's value will get, because the value is appended
			// after the switch. For example, the third entry is keyed 2.
			builder.SetHandle(xrecord.Values.Count, handle);
			break;
		}
		case GroupValueType.HandleAsString:
			value = ReadHandleString();
			break;
		case GroupValueType.Point3D:
			value = bitReader.ReadRawPoint3D();
			break;
		case GroupValueType.Double:
			value = bitReader.ReadRawDouble();
			break;
		case GroupValueType.Byte:
			value = bitReader.ReadRawByte();
			break;
		case GroupValueType.ByteArray:
		{
			// The length prefix is a single raw byte, so an array holds 0 to 255 bytes.
			byte length = bitReader.ReadRawByte();
			value = bitReader.ReadBytes(length);
			break;
		}
		case GroupValueType.Int16:
		case GroupValueType.UInt16:
			value = bitReader.ReadRawShort();
			break;
		case GroupValueType.Int32:
			value = bitReader.ReadRawInt32();
			break;
		case GroupValueType.Int64:
			value = (long)bitReader.ReadRawUInt64();
			break;
		case GroupValueType.ObjectId:
		case GroupValueType.HardPointer:
		case GroupValueType.HardOwner:
		case GroupValueType.SoftOwner:
		case GroupValueType.SoftPointer:
		{
			ulong handle = bitReader.ReadRawUInt64();
			// A zero handle is not queued, but it is still recorded on the builder so entry
			// indexes stay aligned.
			if (handle != 0L)
			{
				dwgReader.HandleQueue.Enqueue(handle);
			}
			builder.SetHandle(xrecord.Values.Count, handle);
			break;
		}
		case GroupValueType.String:
			value = ReadHandleString();
			break;
		// This type logs a warning and adds no value, yet returns true, so reading of later
		// entries goes on.
		case GroupValueType.EmptyToBeDiscarded:
		{
			DxfMessage warning = new DxfMessage(DxfStatus.InvalidXRecordGroupCodeEncounteredValueDiscarded, Severity.Warning, StringLookup.GetString(75693), xrecord);
			warning.Parameters.Add(StringLookup.GetString(75672), groupCode);
			context.Messages.Add(warning);
			break;
		}
		default:
			throw new Exception(StringLookup.GetString(75662) + valueType + StringLookup.GetString(75620) + groupCode + StringLookup.GetString(75624));
		}
		if (valueType != GroupValueType.EmptyToBeDiscarded)
		{
			xrecord.Values.Add(new DxfXRecordValue(groupCode, value));
		}
		return true;
	}

    /// <summary>
    /// Reads entries until the declared data size is used up or an entry fails. A failed entry
    /// leaves the xrecord unregistered and off context.EntityBuilders, and nothing after that point
    /// is read. On success it reads the cloning flag, from version 15 on, and then skips the
    /// trailing handles.
    /// </summary>
    private void ReadXRecord()
	{
		DxfXRecord xrecord = new DxfXRecord();
		DxfXRecordBuilder builder = new DxfXRecordBuilder(xrecord);
		ReadObjectCommon(builder, false);
		int dataSize = bitReader.ReadBitLong();
		long end = bitReader.Position + dataSize;
		bool success = true;
		// The assignment in the condition keeps the last entry's result. When the position reaches
		// the end first, success keeps its last value, and a zero data size reads no entries while
		// still counting as success.
		while (bitReader.Position < end && (success = ReadXRecordEntry(builder, xrecord)))
		{
		}
		if (success)
		{
			RegisterObject(builder);
			context.EntityBuilders.Add(builder);
			if (context.IsVersion15OrLater)
			{
				xrecord.DuplicateRecordCloningFlag = (DuplicateRecordCloningFlag)(byte)bitReader.ReadBitShort();
			}
			// The loop reads and discards handle references until the handle reader reaches
			// objectEnd + objectSize * 8 - 7. For example, objectEnd 1000 and objectSize 20 give a
			// limit of 1153.
			for (end = objectEnd + objectSize * 8 - 7; handleReader.GetBitPosition() < end; ReadHandleReference())
			{
			}
		}
	}

    /// <summary>
    /// Xrecord handle text and plain xrecord strings are both read as code-page strings from
    /// bitReader.
    /// </summary>
    private string ReadHandleString()
	{
		return bitReader.ReadCodePageString();
	}

    /// <summary>
    /// From version 18 on, a color is stored as an ignored bit short, an RGB bit long and a flag
    /// byte. Bit 1 of the flag byte means a color name follows, and bit 2 means a book name
    /// follows. Names that are absent stay empty, and flags 3 read both, color name first. Older
    /// versions store only a color index.
    /// </summary>
    private void ReadColor()
	{
		DxfColor color = new DxfColor();
		ObjectBuilder builder = new ObjectBuilder(color);
		context.EntityBuilders.Add(builder);
		ReadNonEntityHeader(builder);
		if (context.IsVersion18OrLater)
		{
			bitReader.ReadBitShort();
			uint rgbValue = (uint)bitReader.ReadBitLong();
			byte nameFlags = bitReader.ReadRawByte();
			string colorName = string.Empty;
			string bookName = string.Empty;
			if ((nameFlags & 1) != 0)
			{
				colorName = stringReader.ReadString();
			}
			if ((nameFlags & 2) != 0)
			{
				bookName = stringReader.ReadString();
			}
			color.Color = Color.CreateFromData(rgbValue, bookName, colorName);
		}
		else
		{
			short colorIndex = bitReader.ReadBitShort();
			color.Color = Color.CreateFromColorIndex(colorIndex);
		}
		model.Colors.Add(color);
	}

    private void ReadLinkedData()
	{
		DxfLinkedData linkedData = new DxfLinkedData();
		ObjectBuilder builder = new ObjectBuilder(linkedData);
		context.EntityBuilders.Add(builder);
		ReadNonEntityHeader(builder);
		ReadLinkedDataBody(builder, linkedData);
	}

    /// <summary>
    /// Reads only the name and then the description. The linked table body starts with this same
    /// pair.
    /// </summary>
    private void ReadLinkedDataBody(ObjectBuilder builder, DxfLinkedData linkedData)
	{
		linkedData.Name = GeometryReader.ReadString();
		linkedData.Description = GeometryReader.ReadString();
	}

    private void ReadLinkedTableData()
	{
		DxfLinkedTableData tableData = new DxfLinkedTableData();
		LinkedTableDataBuilder builder = new LinkedTableDataBuilder(tableData);
		context.EntityBuilders.Add(builder);
		ReadNonEntityHeader(builder);
		ReadLinkedTableBody(builder, tableData);
	}

    /// <summary>
    /// Each column stores its name, custom data, a counted custom data list, style overrides, a
    /// style id and a width. Column builders go to Entries and row builders to Records, while their
    /// style override builders go to ChildResolvers.
    /// </summary>
    private void ReadLinkedTableBody(LinkedTableDataBuilder builder, DxfLinkedTableData tableData)
	{
		ReadLinkedDataBody(builder, tableData);
		int columnCount = GeometryReader.ReadBitLong();
		for (int i = 0; i < columnCount; i++)
		{
			DxfTableColumn column = new DxfTableColumn();
			ColumnBuilder columnBuilder = new ColumnBuilder(column);
			builder.Entries.Add(columnBuilder);
			tableData.Columns.Add(column);
			column.Name = GeometryReader.ReadString();
			column.CustomData = GeometryReader.ReadBitLong();
			int customDataCount = GeometryReader.ReadBitLong();
			for (int j = 0; j < customDataCount; j++)
			{
				DxfTableCustomData customData = new DxfTableCustomData();
				ReadTableCustomData(builder, customData);
				column.CustomDataCollection.Add(customData);
			}
			CellStyleBuilder columnStyleBuilder = new CellStyleBuilder(column.CellStyleOverrides);
			ReadCellStyle(columnStyleBuilder, column.CellStyleOverrides);
			builder.ChildResolvers.Add(columnStyleBuilder);
			columnBuilder.StyleId = GeometryReader.ReadBitLong();
			column.Width = GeometryReader.ReadBitDouble();
		}
		int rowCount = GeometryReader.ReadBitLong();
		for (int i = 0; i < rowCount; i++)
		{
			// The row's cell count comes before its cells, and the row's own fields come after
			// them.
			int cellCount = GeometryReader.ReadBitLong();
			DxfTableRow row = new DxfTableRow();
			RowBuilder rowBuilder = new RowBuilder(row);
			builder.Records.Add(rowBuilder);
			tableData.Rows.Add(row);
			for (int j = 0; j < cellCount; j++)
			{
				DxfTableCell cell = new DxfTableCell();
				ReadTableCell(builder, cell);
				row.Cells.Add(cell);
			}
			row.CustomData = GeometryReader.ReadBitLong();
			int customDataCount = GeometryReader.ReadBitLong();
			for (int j = 0; j < customDataCount; j++)
			{
				DxfTableCustomData customData = new DxfTableCustomData();
				ReadTableCustomData(builder, customData);
				row.CustomDataCollection.Add(customData);
			}
			CellStyleBuilder rowStyleBuilder = new CellStyleBuilder(row.CellStyleOverrides);
			ReadCellStyle(rowStyleBuilder, row.CellStyleOverrides);
			builder.ChildResolvers.Add(rowStyleBuilder);
			rowBuilder.StyleId = GeometryReader.ReadBitLong();
			row.Height = GeometryReader.ReadBitDouble();
		}
		// Field references at the end are read and discarded.
		int fieldCount = GeometryReader.ReadBitLong();
		for (int i = 0; i < fieldCount; i++)
		{
			GeometryReader.ReadHandleReference(false);
		}
	}

    private void ReadFormattedTableData()
	{
		DxfFormattedTableData tableData = new DxfFormattedTableData();
		LinkedTableDataBuilder builder = new LinkedTableDataBuilder(tableData);
		context.EntityBuilders.Add(builder);
		ReadNonEntityHeader(builder);
		ReadFormattedTableBody(builder, tableData);
	}

    /// <summary>
    /// After the linked table body come the table-wide style overrides and the merged ranges. Each
    /// range is four bit longs in the order top row, left column, bottom row, right column, so 0,
    /// 0, 1, 2 set those fields in that order.
    /// </summary>
    private void ReadFormattedTableBody(LinkedTableDataBuilder builder, DxfFormattedTableData tableData)
	{
		ReadLinkedTableBody(builder, tableData);
		CellStyleBuilder styleBuilder = new CellStyleBuilder(tableData.CellStyleOverrides);
		ReadCellStyle(styleBuilder, tableData.CellStyleOverrides);
		builder.ChildResolvers.Add(styleBuilder);
		int rangeCount = GeometryReader.ReadBitLong();
		for (int i = 0; i < rangeCount; i++)
		{
			DxfTableCellRange range = new DxfTableCellRange();
			range.TopRowIndex = GeometryReader.ReadBitLong();
			range.LeftColumnIndex = GeometryReader.ReadBitLong();
			range.BottomRowIndex = GeometryReader.ReadBitLong();
			range.RightColumnIndex = GeometryReader.ReadBitLong();
			tableData.MergedCellRanges.Add(range);
		}
	}

    private void ReadTableContent()
	{
		DxfTableContent tableContent = new DxfTableContent();
		TableContentBuilder builder = new TableContentBuilder(tableContent);
		context.EntityBuilders.Add(builder);
		ReadNonEntityHeader(builder);
		ReadTableContentBody(builder, tableContent);
	}

    /// <summary>
    /// The table style handle is the last item, after the full formatted table body.
    /// </summary>
    private void ReadTableContentBody(TableContentBuilder builder, DxfTableContent tableContent)
	{
		ReadFormattedTableBody(builder, tableContent);
		builder.StyleHandle = ReadHandleReference();
	}

    /// <summary>
    /// The cell builder is registered with the table builder before any field is read. A non-zero
    /// linked data flag brings a handle and three bit longs, which are all skipped. Geometry fields
    /// follow only when HasGeometry is non-zero. Extension data is read only when the geometry
    /// count is also non-zero.
    /// </summary>
    private void ReadTableCell(LinkedTableDataBuilder tableBuilder, DxfTableCell cell)
	{
		TableCellBuilder cellBuilder = new TableCellBuilder(cell);
		tableBuilder.References.Add(cellBuilder);
		cell.StateFlags = (TableCellStateFlags)GeometryReader.ReadBitLong();
		cell.ToolTip = GeometryReader.ReadString();
		cell.CustomData = GeometryReader.ReadBitLong();
		int customDataCount = GeometryReader.ReadBitLong();
		for (int i = 0; i < customDataCount; i++)
		{
			DxfTableCustomData customData = new DxfTableCustomData();
			ReadTableCustomData(tableBuilder, customData);
			cell.CustomDataCollection.Add(customData);
		}
		cell.LinkedDataFlag = GeometryReader.ReadBitLong();
		if (cell.LinkedDataFlag != 0)
		{
			GeometryReader.ReadHandleReference(false);
			GeometryReader.ReadBitLong();
			GeometryReader.ReadBitLong();
			GeometryReader.ReadBitLong();
		}
		int contentCount = GeometryReader.ReadBitLong();
		for (int i = 0; i < contentCount; i++)
		{
			DxfTableCellContent content = new DxfTableCellContent();
			ReadCellContent(cellBuilder, content);
			cell.Contents.Add(content);
		}
		CellStyleBuilder styleBuilder = new CellStyleBuilder(cell.CellStyleOverrides);
		ReadCellStyle(styleBuilder, cell.CellStyleOverrides);
		tableBuilder.ChildResolvers.Add(styleBuilder);
		cellBuilder.StyleId = GeometryReader.ReadBitLong();
		cell.HasGeometry = GeometryReader.ReadBitLong();
		if (cell.HasGeometry != 0)
		{
			cell.GeometryFlags = GeometryReader.ReadBitLong();
			cell.GeometryWidth = GeometryReader.ReadBitDouble();
			cell.GeometryHeight = GeometryReader.ReadBitDouble();
			cell.GeometryCount = GeometryReader.ReadBitLong();
			cellBuilder.ContentHandle = ReadHandleReference();
			if (cell.GeometryCount != 0)
			{
				cell.GeometryData = new CellExtensionData();
				ReadCellExtension(cell.GeometryData);
			}
		}
	}

    /// <summary>
    /// The extension data reads its own fields and is given this reader to do so.
    /// </summary>
    private void ReadCellExtension(CellExtensionData extension)
	{
		extension.ReadDwg(this);
	}

    /// <summary>
    /// Reads the name, then fills customData.Value through ReadDxfValue, whose returned builder
    /// joins the table builder's children.
    /// </summary>
    private void ReadTableCustomData(LinkedTableDataBuilder builder, DxfTableCustomData customData)
	{
		customData.Name = GeometryReader.ReadString();
		builder.Children.Add(ReadDxfValue(customData.Value));
	}

    /// <summary>
    /// The content builder joins the cell builder before any field is read. The content type
    /// decides what follows: Value adds a value builder, Field reads and discards a handle, Block
    /// keeps a handle as ValueHandle, and other types read nothing more. Each attribute then gives
    /// a definition handle, a value string and an ignored bit long.
    /// </summary>
    private void ReadCellContent(TableCellBuilder cellBuilder, DxfTableCellContent content)
	{
		CellContentBuilder contentBuilder = new CellContentBuilder(content);
		cellBuilder.Children.Add(contentBuilder);
		content.ContentType = (TableCellContentType)GeometryReader.ReadBitLong();
		switch (content.ContentType)
		{
		case TableCellContentType.Value:
			cellBuilder.Children.Add(ReadDxfValue(content.Value));
			break;
		case TableCellContentType.Field:
			ReadHandleReference();
			break;
		case TableCellContentType.Block:
			contentBuilder.ValueHandle = ReadHandleReference();
			break;
		}
		int attributeCount = GeometryReader.ReadBitLong();
		for (int i = 0; i < attributeCount; i++)
		{
			DxfTableAttribute attribute = new DxfTableAttribute();
			TableAttributeLink attributeLink = new TableAttributeLink(attribute);
			contentBuilder.BindAttribute(attributeLink);
			attributeLink.DefinitionHandle = ReadHandleReference();
			attribute.Value = GeometryReader.ReadString();
			GeometryReader.ReadBitLong();
		}
		content.Format.Flags = GeometryReader.ReadBitShort();
		// The format body is present only when its flags say there is data.
		if (content.Format.HasData)
		{
			ValueFormatBuilder formatBuilder = new ValueFormatBuilder(content.Format);
			cellBuilder.Children.Add(formatBuilder);
			ReadCellContentFormat(formatBuilder, content.Format);
		}
	}
}

/*
 * Reads bit-coded DWG records for table cell content formats, typed cell values, table geometry,
 * cell style maps with their borders, and the dynamic block evaluation-graph objects, filling
 * model objects and their builders. Every method pulls fields from GeometryReader in a fixed
 * sequence, so the reads must stay in the order the stream stores them; reordering or skipping a
 * call shifts every later field. Handles to other objects are not resolved here: they are stored
 * on builders (text style, line type, attached entities, stretch targets), and the builders are
 * added to context collections. The dynamic block readers form a chain in which each one first
 * calls the reader for its base record (expression, element, parameter or action), then reads its
 * own trailing fields and casts builder.AsObject to its concrete type.
 */
using System;
using System.Text;

using QUAVIRA.Cad.Model;
using QUAVIRA.Math;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Objects.Internal;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model.Objects.DynamicBlock;
using QUAVIRA.Cad.Model.Objects.DynamicBlock.Builders;

namespace QUAVIRA.Cad.IO.Dwg {
	internal partial class DwgEntityReader {

		/// <summary>
		/// Splits one content-format record between two targets: the data type, unit type, format
		/// string and text style handle go to the value-format builder, and override flags,
		/// rotation, block scale, alignment, color and text height go onto the content format. The
		/// text style is kept only as a handle on the builder.
		/// </summary>
		private void ReadCellContentFormat(ValueFormatBuilder formatBuilder, DxfContentFormat contentFormat) {
			contentFormat.PropertyOverrideFlags = (TableCellStylePropertyFlags)GeometryReader.ReadBitLong();
			contentFormat.PropertyFlags = (TableCellStylePropertyFlags)GeometryReader.ReadBitLong();
			formatBuilder.DataType = (ValueDataType)GeometryReader.ReadBitLong();
			formatBuilder.UnitType = (ValueUnitType)GeometryReader.ReadBitLong();
			formatBuilder.FormatString = GeometryReader.ReadString();
			contentFormat.SetRotation(GeometryReader.ReadBitDouble());
			contentFormat.SetBlockScale(GeometryReader.ReadBitDouble());
			// Alignment is stored as a 32-bit bit-long but narrowed to short before the enum cast.
			contentFormat.SetAlignment((CellAlignment)(short)GeometryReader.ReadBitLong());
			contentFormat.SetColor(GeometryReader.ReadColorFrom());
			formatBuilder.TextStyleHandle = ReadHandleReference();
			contentFormat.SetTextHeight(GeometryReader.ReadBitDouble());
		}

		/// <summary>
		/// Reads one typed cell value. From version 21 on, it first reads flags, then a data type,
		/// and reads the payload only if the value is not empty. It then reads a unit type, format
		/// string and cached display string. Older files always read the payload and get a format
		/// with unit None. It returns the builder so that an ObjectHandle payload, which is kept
		/// only as a handle, stays reachable.
		/// </summary>
		private ValueBuilder ReadDxfValue(DxfValue value) {
			ValueBuilder valueBuilder = new ValueBuilder(value);

			// Flags is reset first so that pre-21 files, which carry no flags, never leave a stale
			// value that IsEmpty could see.
			value.Flags = 0;
			if (context.IsVersion21OrLater)
				value.Flags = GeometryReader.ReadBitLong();
			ValueDataType dataType = (ValueDataType)GeometryReader.ReadBitLong();
			// Before version 21 the payload is always present; from 21 on an empty value carries
			// no payload bytes, so reading one would misalign the stream.
			if (!context.IsVersion21OrLater ||
				!value.IsEmpty) {
				switch (dataType) {
					// Buffer and result-buffer types consume no payload here, so the value stays
					// unset.
					case ValueDataType.Buffer:
					case ValueDataType.ResultBuffer:
						break;
					case ValueDataType.Int:
						value.SetValue(GeometryReader.ReadBitLong());
						break;
					case ValueDataType.Double:
						value.SetValue(GeometryReader.ReadBitDouble());
						break;
					case ValueDataType.General:
						// General is read as a string and relabelled String, so the format created
						// below records String rather than General.
						dataType = ValueDataType.String;
						value.SetValue(this.ReadStringValue());
						break;
					case ValueDataType.String:
						value.SetValue(this.ReadStringValue());
						break;
					case ValueDataType.Date:
						DateTime? dateTime = ReadDateTimeValue();
						if (dateTime != null)
							value.SetValue(dateTime.Value);
						break;
					case ValueDataType.Point2D:
						Point2D? point2D = ReadPoint2DValue();
						if (point2D != null)
							value.SetValue(point2D.Value);
						break;
					case ValueDataType.Point3D:
						Point3D? point3D = ReadPoint3DValue();
						if (point3D != null)
							value.SetValue(point3D.Value);
						break;
					case ValueDataType.ObjectHandle:
						// The handle goes onto the builder, not the value; the value itself is
						// left unset here.
						valueBuilder.ValueHandle = ReadHandleReference();
						break;
					case ValueDataType.None:
						value.SetValue(GeometryReader.ReadBitLong());
						break;
				}
			}
			if (context.IsVersion21OrLater) {
				ValueUnitType unitType = (ValueUnitType)GeometryReader.ReadBitLong();
				// The format is built from the possibly relabelled dataType, so a General value is
				// formatted as String.
				value.SetFormat(DxfValueFormat.Create(dataType, unitType));
				value.Format.FormatString = GeometryReader.ReadString();
				value.SetCachedString(GeometryReader.ReadString());
			} else {
				value.SetFormat(DxfValueFormat.Create(dataType, ValueUnitType.None));
			}
			return valueBuilder;
		}

		/// <summary>
		/// Reads a length-prefixed string payload. After Dxf18 the bytes are UTF-16 with a two-byte
		/// terminator that is dropped, so length 10 yields 8 bytes, which is 4 characters. Lengths
		/// 0 to 3 give an empty string. Earlier versions use the reader's text encoding and drop
		/// one trailing zero byte if present.
		/// </summary>
		private string ReadStringValue() {
			string value;
			int length = GeometryReader.ReadBitLong();
			byte[] bytes = GeometryReader.ReadBytes(length);
			if (context.Version > DxfVersion.Dxf18) {
				// length / 2 > 1 holds only for length 4 or more, so at least one character
				// remains after the terminator is cut.
				if (length / 2 > 1)
					value = UnicodeEncoding.Unicode.GetString(bytes, 0, length - 2);
				else
					value = String.Empty;
			} else if (length > 0) {
				// Only a trailing zero is stripped; a payload without one is decoded in full.
				if (bytes[length - 1] == 0) {
					if (length - 1 > 0)
						value = GeometryReader.TextEncoding.GetString(bytes, 0, length - 1);
					else
						value = String.Empty;
				} else
					value = GeometryReader.TextEncoding.GetString(bytes, 0, length);
			} else
				value = String.Empty;
			return value;
		}

		/// <summary>
		/// Reads a length-prefixed date payload and returns null when the length is 0. After Dxf18,
		/// each DateTime argument (year, month, day, hour, minute, second, millisecond) is a
		/// little-endian 16-bit word. Other lengths give the 1970 epoch in UTC.
		/// </summary>
		private DateTime? ReadDateTimeValue() {
			DateTime? value;
			int length = GeometryReader.ReadBitLong();
			if (length > 0) {
				byte[] bytes = GeometryReader.ReadBytes(length);
				if (context.Version > DxfVersion.Dxf18) {
					// In the 16-byte form, bytes 4 and 5 are skipped and the day is taken from
					// bytes 6 and 7.
					if (length == 16) {
						try {
							value = new DateTime(
								bytes[0] + (bytes[1] << 8),
								bytes[2] + (bytes[3] << 8),
								bytes[6] + (bytes[7] << 8),
								bytes[8] + (bytes[9] << 8),
								bytes[10] + (bytes[11] << 8),
								bytes[12] + (bytes[13] << 8),
								bytes[14] + (bytes[15] << 8)
							);
						} catch (ArgumentOutOfRangeException) {
							// Out-of-range components in the 16-byte form fall back to
							// DateTime.MinValue instead of throwing; the 14-byte form has no such
							// guard.
							value = DateTime.MinValue;
						}
					} else if (length == 14) {
						value = new DateTime(
							bytes[0] + (bytes[1] << 8),
							bytes[2] + (bytes[3] << 8),
							bytes[4] + (bytes[5] << 8),
							bytes[6] + (bytes[7] << 8),
							bytes[8] + (bytes[9] << 8),
							bytes[10] + (bytes[11] << 8),
							bytes[12] + (bytes[13] << 8)
						);
					} else
						value = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
				} else {
					// For Dxf18 and earlier, two groups of four bytes are each assembled high byte
					// first and summed, and the sum is added as seconds to the 1970 UTC epoch.
					long secondsSince1970 = (bytes[0] << 24) + (bytes[1] << 16) + (bytes[2] << 8) + bytes[3] +
						(bytes[4] << 24) + (bytes[5] << 16) + (bytes[6] << 8) + bytes[7];
					value = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(secondsSince1970);
				}
			} else
				value = null;
			return value;
		}

		/// <summary>
		/// Returns null for a zero length; otherwise it reads little-endian doubles at offsets 0
		/// and 8, so a non-empty payload is expected to hold at least 16 bytes.
		/// </summary>
		private Point2D? ReadPoint2DValue() {
			Point2D? value = null;
			int length = GeometryReader.ReadBitLong();
			if (length > 0) {
				byte[] bytes = GeometryReader.ReadBytes(length);
				value = new Point2D(
					LittleEndianBitConverter.ToDouble(bytes, 0),
					LittleEndianBitConverter.ToDouble(bytes, 8)
				);
			}
			return value;
		}

		/// <summary>
		/// Same scheme as the 2D reader, with a third double at offset 16, so a non-empty payload
		/// is expected to hold at least 24 bytes.
		/// </summary>
		private Point3D? ReadPoint3DValue() {
			Point3D? value = null;
			int length = GeometryReader.ReadBitLong();
			if (length > 0) {
				byte[] bytes = GeometryReader.ReadBytes(length);
				value = new Point3D(
					LittleEndianBitConverter.ToDouble(bytes, 0),
					LittleEndianBitConverter.ToDouble(bytes, 8),
					LittleEndianBitConverter.ToDouble(bytes, 16)
				);
			}
			return value;
		}

		/// <summary>
		/// The builder is registered before the header is read so the object joins the entity
		/// builders even though its cells are read afterwards.
		/// </summary>
		private void ReadTableGeometry() {
			DxfTableGeometry geometry = new DxfTableGeometry();
			ObjectBuilder builder = new ObjectBuilder(geometry);
			context.EntityBuilders.Add(builder);
			ReadNonEntityHeader(builder);
			int rows = GeometryReader.ReadBitLong();
			int columns = GeometryReader.ReadBitLong();
			// A third count-like value is read and discarded; it must still be consumed to keep
			// the stream aligned.
			GeometryReader.ReadBitLong();
			geometry.ColumnCount = columns;
			// Builds rows × columns cells in row-major order, with each cell reading its own data
			// through this reader; for example 2 rows and 3 columns read 6 cells.
			for (int row = 0; row < rows; row++) {
				ObjectEntryList geometryRow = new ObjectEntryList();
				geometry.Rows.Add(geometryRow);
				for (int column = 0; column < columns; column++) {
					ObjectEntry geometryCell = new ObjectEntry();
					geometryRow.Add(geometryCell);
					geometryCell.ReadFromDwg(this);
				}
			}
		}

		/// <summary>
		/// The map's builder is registered both in the entity builders and in CellStyleBuilders
		/// keyed by the map, so later lookups can find it from the map object.
		/// </summary>
		private void ReadCellStyleMap() {
			DxfCellStyleMap cellStyleMap = new DxfCellStyleMap();
			CellStyleMapBuilder builder = new CellStyleMapBuilder(cellStyleMap);
			context.EntityBuilders.Add(builder);
			context.CellStyleBuilders.Add(cellStyleMap, builder);
			ReadNonEntityHeader(builder);
			int count = GeometryReader.ReadBitLong();
			for (int i = 0; i < count; i++) {
				CellStyleBuilder cellStyleBuilder = builder.AddCellStyle();
				// Each style's body is read before its id, cell type and name, because that is the
				// order in the stream.
				ReadCellStyle(cellStyleBuilder, cellStyleBuilder.Style);
				cellStyleBuilder.Style.Id = GeometryReader.ReadBitLong();
				cellStyleBuilder.Style.CellType = (CellType)GeometryReader.ReadBitLong();
				cellStyleBuilder.Style.Name = GeometryReader.ReadString();
				// Names stay unique in the list: a repeated name replaces the first style with
				// that name instead of appending. For names A, B, A the list ends as [second A,
				// B].
				if (cellStyleMap.CellStyles.Exists(style => style.Name == cellStyleBuilder.Style.Name)) {
					for (int j = 0; j < cellStyleMap.CellStyles.Count; j++) {
						if (cellStyleMap.CellStyles[j].Name == cellStyleBuilder.Style.Name) {
							cellStyleMap.CellStyles[j] = cellStyleBuilder.Style;
							break;
						}
					}
				} else
					cellStyleMap.CellStyles.Add(cellStyleBuilder.Style);
			}
		}

		/// <summary>
		/// Only the style type and flags are always present; everything else is read only when
		/// HasData is set.
		/// </summary>
		private void ReadCellStyle(CellStyleBuilder cellStyleBuilder, DxfTableCellStyle cellStyle) {
			cellStyle.StyleType = (CellStyleType)GeometryReader.ReadBitLong();
			cellStyle.Flags = GeometryReader.ReadBitShort();
			if (cellStyle.HasData) {
				cellStyle.OverrideFlags = (TableCellStylePropertyFlags)GeometryReader.ReadBitLong();
				cellStyle.MergeFlags = (TableCellStylePropertyFlags)GeometryReader.ReadBitLong();
				cellStyle.SetBackColor(GeometryReader.ReadColorFrom());
				// The background is enabled only when the read color differs from Color.None.
				if (cellStyle.BackColor != QUAVIRA.Cad.Model.Color.None)
					cellStyle.IsBackColorEnabled = true;
				cellStyle.SetContentLayoutFlags((TableCellContentLayoutFlags)GeometryReader.ReadBitLong());
				// The cell style serves as both format builder and content format here, so the
				// shared reader fills both roles on the same pair.
				this.ReadCellContentFormat(cellStyleBuilder, cellStyle);
				cellStyle.MarginOverrideFlags = GeometryReader.ReadBitShort();
				// The six margin and spacing doubles appear only when the margin override flags
				// mark them, so they must be skipped otherwise.
				if (cellStyle.HasMarginOverrides) {
					cellStyle.SetVerticalMargin(GeometryReader.ReadBitDouble());
					cellStyle.SetHorizontalMargin(GeometryReader.ReadBitDouble());
					cellStyle.SetBottomMargin(GeometryReader.ReadBitDouble());
					cellStyle.SetRightMargin(GeometryReader.ReadBitDouble());
					cellStyle.SetHorizontalSpacing(GeometryReader.ReadBitDouble());
					cellStyle.SetVerticalSpacing(GeometryReader.ReadBitDouble());
				}
				// The count gives how many border records follow. Each record is tagged with a
				// single-bit index: 1 top, 2 right, 4 bottom, 8 left, 16 inside vertical, 32
				// inside horizontal. Any other index reads no border data.
				int useBitFlags = GeometryReader.ReadBitLong();
				for (int i = 0; i < useBitFlags; i++) {
					int borderIndex = GeometryReader.ReadBitLong();
					switch (borderIndex) {
						case 1:
							this.ReadTableBorder(cellStyleBuilder, cellStyle.BorderTop);
							break;
						case 2:
							this.ReadTableBorder(cellStyleBuilder, cellStyle.BorderRight);
							break;
						case 4:
							this.ReadTableBorder(cellStyleBuilder, cellStyle.BorderBottom);
							break;
						case 8:
							this.ReadTableBorder(cellStyleBuilder, cellStyle.BorderLeft);
							break;
						case 16:
							this.ReadTableBorder(cellStyleBuilder, cellStyle.BorderInsideVertical);
							break;
						case 32:
							this.ReadTableBorder(cellStyleBuilder, cellStyle.BorderInsideHorizontal);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Each border gets its own builder, attached as a child of the cell style builder, so its
		/// line type handle travels with the style.
		/// </summary>
		private void ReadTableBorder(CellStyleBuilder cellStyleBuilder, DxfTableBorder border) {
			BorderBuilder tableBorderBuilder = new BorderBuilder(border);
			cellStyleBuilder.Children.Add(tableBorderBuilder);
			// HasData is set for every border read this way, which tells it apart from borders
			// absent from the stream.
			border.HasData = true;
			border.PropertyOverrideFlags = (TableBorderPropertyFlags)GeometryReader.ReadBitLong();
			border.SetBorderType((BorderType)GeometryReader.ReadBitLong());
			border.SetColor(GeometryReader.ReadColorFrom());
			border.SetLineWeight((short)GeometryReader.ReadBitLong());
			tableBorderBuilder.LineTypeHandle = ReadHandleReference();
			// A stored 0 means visible; any other value hides the border.
			border.SetVisible(GeometryReader.ReadBitLong() == 0);
			border.SetDoubleLineSpacing(GeometryReader.ReadBitDouble());
		}

		#region Dynamic block

		/// <summary>
		/// Base reader for every dynamic block record. With readNodeHandle it reads the full
		/// non-entity header; otherwise it reads only the owner handle and registers the object
		/// only when its handle is non-zero.
		/// </summary>
		private void ReadEvalGraphExpression(ObjectBuilder builder, bool readNodeHandle) {
			if (readNodeHandle) {
				ReadNonEntityHeader(builder);
			} else {
				ReadOwnerHandle(builder);
				if (builder.AsObject.Handle != 0)
					RegisterObject(builder);
			}
			// builder.AsObject must be an evaluation graph expression or a subclass, or this cast
			// throws.
			DxfEvalGraphExpression expression = (DxfEvalGraphExpression)builder.AsObject;
			expression.UnknownField = GeometryReader.ReadBitLong();
			expression.VersionMajor = GeometryReader.ReadBitLong();
			expression.VersionMinor = GeometryReader.ReadBitLong();
			expression.DataValue = ReadXRecordValue(true);
			// NodeId is this record's identifier in the evaluation graph; other records refer to
			// it by the same integer.
			expression.NodeId = new DxfEvalGraph.GraphNodeId(GeometryReader.ReadBitLong());
		}

		/// <summary>
		/// Adds the element name and its own version and extra field after the expression fields.
		/// </summary>
		private void ReadBlockElement(ObjectBuilder builder, bool readNodeHandle) {
			ReadEvalGraphExpression(builder, readNodeHandle);
			DxfBlockElement blockElement = (DxfBlockElement)builder.AsObject;
			blockElement.Name = GeometryReader.ReadString();
			blockElement.VersionMajor = GeometryReader.ReadBitLong();
			blockElement.VersionMinor = GeometryReader.ReadBitLong();
			blockElement.UnknownField = GeometryReader.ReadBitLong();
		}

		/// <summary>
		/// Adds two single-bit flags after the element fields.
		/// </summary>
		private void ReadBlockParameter(ObjectBuilder builder, bool readNodeHandle) {
			ReadBlockElement(builder, readNodeHandle);
			DxfBlockParameter blockParameter = (DxfBlockParameter)builder.AsObject;
			blockParameter.ShowProperties = GeometryReader.ReadBit();
			blockParameter.ChainActions = GeometryReader.ReadBit();
		}

		/// <summary>
		/// Actions are always read with the full header. The attached entity handles go onto the
		/// builder for later resolution, and the connections become graph node ids of the elements
		/// this action acts on.
		/// </summary>
		private void ReadBlockAction(AttachedEntitiesBuilder builder) {
			ReadBlockElement(builder, true);
			DxfBlockAction blockAction = (DxfBlockAction)builder.AsObject;
			blockAction.Position = GeometryReader.ReadPoint2D();
			int referenceCount = GeometryReader.ReadBitLong();
			{
				// A zero count yields an empty array rather than null.
				ulong[] references = new ulong[referenceCount];
				for (int i = 0; i < referenceCount; ++i)
					references[i] = GeometryReader.ReadHandleReference(true);
				builder.AttachedHandles = references;
			}
			int connectionCount = GeometryReader.ReadBitLong();
			{
				DxfEvalGraph.GraphNodeId[] connections = new DxfEvalGraph.GraphNodeId[connectionCount];
				for (int i = 0; i < connectionCount; ++i)
					connections[i] = new DxfEvalGraph.GraphNodeId(GeometryReader.ReadBitLong());
				blockAction.AttachedElements = connections;
			}
		}

		/// <summary>
		/// Extends the base action with a base point, two connection points, an inverted
		/// independence bit and an offset. Connections must already hold at least two slots.
		/// </summary>
		private void ReadBlockBasePointAction(AttachedEntitiesBuilder builder) {
			ReadBlockAction(builder);
			DxfBlockBasePointAction blockBasePointAction = (DxfBlockBasePointAction)builder.AsObject;
			blockBasePointAction.BasePoint = GeometryReader.ReadPoint2D();
			blockBasePointAction.Connections[0] = ReadConnectionPoint();
			blockBasePointAction.Connections[1] = ReadConnectionPoint();
			blockBasePointAction.IndependentFlag = !GeometryReader.ReadBit(); // opposite flag
			blockBasePointAction.Offset = GeometryReader.ReadPoint2D();
		}

		/// <summary>
		/// A count of zero leaves List null instead of an empty array, so callers must check for
		/// null.
		/// </summary>
		internal DxfBlockParametersValueSet ReadParameterValueSet() {
			DxfBlockParametersValueSet valueSet = new DxfBlockParametersValueSet();
			valueSet.ValueSetFlags = (byte)GeometryReader.ReadBitLong();
			valueSet.BoundedBelow = GeometryReader.ReadBitDouble();
			valueSet.BoundedAbove = GeometryReader.ReadBitDouble();
			valueSet.Increment = GeometryReader.ReadBitDouble();
			int listCount = GeometryReader.ReadBitLong();
			if (listCount != 0) {
				double[] list = new double[listCount];
				for (int i = 0; i < listCount; i++)
					list[i] = GeometryReader.ReadBitDouble();
				valueSet.List = list;
			} else
				valueSet.List = null;

			return valueSet;
		}

		/// <summary>
		/// A connection point pairs a graph node id with a connection name, read in that order.
		/// </summary>
		private DxfConnectionPoint ReadConnectionPoint() {
			return new DxfConnectionPoint() {
				ConnectionPointId = new DxfEvalGraph.GraphNodeId(GeometryReader.ReadBitLong()),
				ConnectionString = GeometryReader.ReadString()
			};
		}

		/// <summary>
		/// The connection count is a bit-short, unlike most counts here, which are bit-longs.
		/// </summary>
		private DxfBlockParameterPropertyInfo ReadParameterPropertyInfo() {
			DxfBlockParameterPropertyInfo info = new DxfBlockParameterPropertyInfo();
			short connectionCount = GeometryReader.ReadBitShort();
			info.ConnectionPoints = new DxfConnectionPoint[connectionCount];
			for (short i = 0; i < connectionCount; ++i)
				info.ConnectionPoints[i] = ReadConnectionPoint();
			return info;
		}

		/// <summary>
		/// Entry point for a two-point parameter stored as a standalone object, so it always reads
		/// the full header.
		/// </summary>
		internal void ReadTwoPointsParameter(ObjectBuilder builder) {
			ReadTwoPointsParameterData(builder, true);
		}

		/// <summary>
		/// After the two points there are always exactly four property infos and four grip ids; the
		/// counts are fixed and not read from the stream.
		/// </summary>
		internal void ReadTwoPointsParameterData(ObjectBuilder builder, bool readNodeHandle) {
			ReadBlockParameter(builder, readNodeHandle);
			DxfBlockTwoPointsParameter blockElement = (DxfBlockTwoPointsParameter)builder.AsObject;
			blockElement.FirstPoint = GeometryReader.ReadPoint2D();
			blockElement.SecondPoint = GeometryReader.ReadPoint2D();
			DxfBlockParameterPropertyInfo[] propertyInfos = new DxfBlockParameterPropertyInfo[4];
			for (int i = 0; i < 4; i++)
				propertyInfos[i] = ReadParameterPropertyInfo();
			blockElement.Properties = propertyInfos;
			var gripIds = new DxfEvalGraph.GraphNodeId[4];
			for (int i = 0; i < 4; ++i)
				gripIds[i] = new DxfEvalGraph.GraphNodeId(GeometryReader.ReadBitLong());
			blockElement.GripIds = gripIds;
			blockElement.BasePoint = (DxfBlockTwoPointsParameter.PointType)GeometryReader.ReadBitShort();
		}

		/// <summary>
		/// Reads a base point, exactly two property infos and one grip id after the parameter
		/// fields.
		/// </summary>
		private void ReadSinglePointParameter(ObjectBuilder builder) {
			ReadBlockParameter(builder, true);
			DxfBlockSinglePointParameter blockSinglePointParameter = (DxfBlockSinglePointParameter)builder.AsObject;
			blockSinglePointParameter.BasePoint = GeometryReader.ReadPoint2D();
			blockSinglePointParameter.FirstProperty = ReadParameterPropertyInfo();
			blockSinglePointParameter.SecondProperty = ReadParameterPropertyInfo();
			blockSinglePointParameter.GripId = new DxfEvalGraph.GraphNodeId(GeometryReader.ReadBitLong());
		}

		private void ReadUserParameter(UserParameterBuilder builder) {
			ReadSinglePointParameter(builder);
			DxfBlockUserParameter v = (DxfBlockUserParameter)builder.AsObject;
			v.UnknownInt16 = GeometryReader.ReadBitShort();
			// The variable reference is kept only as a handle on the builder; it is read with
			// false, unlike the other handle reads here.
			builder.VariableHandle = GeometryReader.ReadHandleReference(false);
			v.UnknownString = GeometryReader.ReadString();
			// This reads an extra record value through the same reader as the expression's data
			// value.
			v.Unknown = ReadXRecordValue(true);
			v.ValueType = GeometryReader.ReadBitShort();
		}

		/// <summary>
		/// The two further base points come after the single-point parameter fields.
		/// </summary>
		private void ReadBasePointParameter(ObjectBuilder builder) {
			ReadSinglePointParameter(builder);
			DxfBlockBasePointParameter blockElement = (DxfBlockBasePointParameter)builder.AsObject;
			blockElement.BasePoint1 = GeometryReader.ReadPoint2D();
			blockElement.BasePoint2 = GeometryReader.ReadPoint2D();
		}

		/// <summary>
		/// Reads four strings, then the label offset, then two value sets in order: distance first,
		/// then angle.
		/// </summary>
		private void ReadPolarParameter(ObjectBuilder builder) {
			ReadTwoPointsParameter(builder);
			DxfBlockPolarParameter blockElement = (DxfBlockPolarParameter)builder.AsObject;
			blockElement.LabelText = GeometryReader.ReadString();
			blockElement.Description = GeometryReader.ReadString();
			blockElement.AngleLabelText = GeometryReader.ReadString();
			blockElement.AngleDescription = GeometryReader.ReadString();
			blockElement.LabelOffset = GeometryReader.ReadBitDouble();
			blockElement.Distance = this.ReadParameterValueSet();
			blockElement.Angle = this.ReadParameterValueSet();
		}

		private void ReadScaleAction(AttachedEntitiesBuilder builder) {
			ReadBlockBasePointAction(builder);
			DxfBlockScaleAction blockElement = (DxfBlockScaleAction)builder.AsObject;
			blockElement.ActionConnections = new DxfConnectionPoint[] {
				ReadConnectionPoint(), ReadConnectionPoint(), ReadConnectionPoint()
			};
			// The scale type is a raw 32-bit integer, not a bit-coded long.
			blockElement.ScaleType = (DxfBlockAction.ScaleTypeXY)GeometryReader.ReadRawInt32();
		}

		/// <summary>
		/// Four connection points come before the row and column offsets.
		/// </summary>
		private void ReadArrayAction(AttachedEntitiesBuilder builder) {
			ReadBlockAction(builder);
			DxfBlockArrayAction blockElement = (DxfBlockArrayAction)builder.AsObject;
			blockElement.ActionConnections = new DxfConnectionPoint[] {
				ReadConnectionPoint(), ReadConnectionPoint(), ReadConnectionPoint(),
				ReadConnectionPoint()
			};
			blockElement.RowOffset = GeometryReader.ReadBitDouble();
			blockElement.ColumnOffset = GeometryReader.ReadBitDouble();
		}

		/// <summary>
		/// Six connection points and the frame points come first, then the rotate-selection
		/// handles, then the stretched entities with their point indexes, then the graph nodes with
		/// their indexes. The trailing angle and offset data is read by the shared helper with
		/// true.
		/// </summary>
		private void ReadPolarStretchAction(PolarStretchActionBuilder builder) {
			ReadBlockAction(builder);
			DxfBlockPolarStretchAction blockElement = (DxfBlockPolarStretchAction)builder.AsObject;
			blockElement.ActionConnections = new DxfConnectionPoint[] {
				ReadConnectionPoint(), ReadConnectionPoint(), ReadConnectionPoint(),
				ReadConnectionPoint(), ReadConnectionPoint(), ReadConnectionPoint()
			};

			int pointCount = GeometryReader.ReadBitLong();
			Point2D[] points = new Point2D[pointCount];
			for (int i = 0; i < pointCount; ++i)
				points[i] = GeometryReader.ReadRawPoint2D();
			blockElement.Frame = points;
			int objectReferenceCount = GeometryReader.ReadBitLong();
			ulong[] objectReferences = new ulong[objectReferenceCount];
			for (int i = 0; i < objectReferenceCount; ++i)
				objectReferences[i] = GeometryReader.ReadHandleReference(true);
			builder.RotateSelectionHandles = objectReferences;
			// Only handles are read here; RotateSelection and each entity's Entity are left null,
			// and the handles are stored on the builder.
			blockElement.RotateSelection = null;
			int entityCount = GeometryReader.ReadBitLong();
			DxfBlockPolarStretchAction.StretchEntity[] entities = new DxfBlockPolarStretchAction.StretchEntity[entityCount];
			ulong[] entityObjectReferences = new ulong[entityCount];
			for (int i = 0; i < entityCount; ++i) {
				entityObjectReferences[i] = GeometryReader.ReadHandleReference(true);
				entities[i].Entity = null;
				int indexCount = GeometryReader.ReadBitLong();
				entities[i].PointIndexes = new int[indexCount];
				for (int j = 0; j < indexCount; j++)
					entities[i].PointIndexes[j] = GeometryReader.ReadBitLong();
			}
			blockElement.StretchEntities = entities;
			builder.RotateSelectionHandles = objectReferences;
			builder.StretchEntityHandles = entityObjectReferences;
			int nodeCount = GeometryReader.ReadBitLong();
			DxfBlockPolarStretchAction.StretchNode[] nodes = new DxfBlockPolarStretchAction.StretchNode[nodeCount];
			for (int i = 0; i < nodeCount; ++i) {
				nodes[i].Node = new DxfEvalGraph.GraphNodeId(GeometryReader.ReadBitLong());
				int indexCount = GeometryReader.ReadBitLong();
				nodes[i].PointIndexes = new int[indexCount];
				for (int j = 0; j < indexCount; j++)
					nodes[i].PointIndexes[j] = GeometryReader.ReadBitLong();
			}
			blockElement.StretchNodes = nodes;
			// The polar stretch passes true to the shared angle/offset reader, while stretch and
			// move pass false.
			this.ReadAngleOffsetAction(blockElement, true);
		}

		/// <summary>
		/// Same layout as the polar stretch except it has two connection points and no
		/// rotate-selection list. It reuses the polar stretch entity and node types, and stores the
		/// entity handles in StretchHandles.
		/// </summary>
		private void ReadStretchAction(StretchActionBuilder builder) {
			ReadBlockAction(builder);
			DxfBlockStretchAction blockElement = (DxfBlockStretchAction)builder.AsObject;
			blockElement.ActionConnections = new DxfConnectionPoint[] {
				ReadConnectionPoint(), ReadConnectionPoint()
			};

			int pointCount = GeometryReader.ReadBitLong();
			Point2D[] points = new Point2D[pointCount];
			for (int i = 0; i < pointCount; ++i)
				points[i] = GeometryReader.ReadRawPoint2D();
			blockElement.Frame = points;
			int entityCount = GeometryReader.ReadBitLong();
			DxfBlockPolarStretchAction.StretchEntity[] entities = new DxfBlockPolarStretchAction.StretchEntity[entityCount];
			ulong[] entityObjectReferences = new ulong[entityCount];
			for (int i = 0; i < entityCount; ++i) {
				entityObjectReferences[i] = GeometryReader.ReadHandleReference(true);
				int indexCount = GeometryReader.ReadBitLong();
				entities[i].PointIndexes = new int[indexCount];
				for (int j = 0; j < indexCount; j++)
					entities[i].PointIndexes[j] = GeometryReader.ReadBitLong();
			}
			builder.StretchHandles = entityObjectReferences;
			blockElement.StretchEntities = entities;
			int nodeCount = GeometryReader.ReadBitLong();
			DxfBlockPolarStretchAction.StretchNode[] nodes = new DxfBlockPolarStretchAction.StretchNode[nodeCount];
			for (int i = 0; i < nodeCount; ++i) {
				nodes[i].Node = new DxfEvalGraph.GraphNodeId(GeometryReader.ReadBitLong());
				int indexCount = GeometryReader.ReadBitLong();
				nodes[i].PointIndexes = new int[indexCount];
				for (int j = 0; j < indexCount; j++)
					nodes[i].PointIndexes[j] = GeometryReader.ReadBitLong();
			}
			blockElement.StretchNodes = nodes;
			this.ReadAngleOffsetAction(blockElement, false);
		}

		/// <summary>
		/// A move action is the base action, two connection points and the shared angle/offset
		/// fields.
		/// </summary>
		private void ReadMoveAction(AttachedEntitiesBuilder builder) {
			ReadBlockAction(builder);
			DxfBlockMoveAction blockElement = (DxfBlockMoveAction)builder.AsObject;
			blockElement.ActionConnections = new DxfConnectionPoint[] {
				ReadConnectionPoint(), ReadConnectionPoint()
			};
			this.ReadAngleOffsetAction(blockElement, false);
		}
		#endregion
	}
}

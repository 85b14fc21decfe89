/*
 * Serializes DWG table entities and several other entity kinds (single-line text, tolerance,
 * viewport, proxy and construction line) into the shared bit stream `writer`. The layout is chosen
 * by the shared `version` field. Table data is written in a recurring pattern: a presence mask is
 * built from whichever optional values are set, a single bit says whether the mask is nonzero, and
 * then the set values follow in the same order as their bits. WriteTableCell drives the per-cell
 * output and calls WriteCellValue and WriteBorderOverrides. Each entity visitor writes the common
 * entity data with WriteEntity first (the proxy entity writes its own data instead), then its own
 * fields, and ends with WriteObjectRecord.
 */
using System;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO.Dwg
{
    internal partial class DwgEntityWriter : IEntityVisitor, IObjectVisitor, DxfHatch.BoundaryPath.IEdgeVisitor
    {
        /// <summary>
        /// Builds a bitmask with one bit for each table-level override that is non-null, writes it,
        /// then writes only those values in bit order. For example, if only SuppressTitle and
        /// DataCellOverrides.TextHeight are set, flags becomes 0x1 | 0x400000 = 0x400001, and the
        /// output is bit 1, bitlong 0x400001, the SuppressTitle bit, then the data-cell height as a
        /// bitdouble. The order of the value writes must match the order of the bits, so adding or
        /// moving a field means changing both halves together.
        /// </summary>
        void WriteTableOverrides(TableEntity table)
        {
            Int32 flags = 0;
            if (table.SuppressTitle != null)
                flags |= 1;
            if (table.SuppressHeaderRow != null)
                flags |= 2;
            if (table.FlowDirection != null)
                flags |= 4;
            if (table.HorizontalMargin != null)
                flags |= 8;
            if (table.VerticalMargin != null)
                flags |= 0x10;
            if (table.TitleCellOverrides.BackgroundColor != null)
                flags |= 0x20;
            if (table.HeaderCellOverrides.BackgroundColor != null)
                flags |= 0x40;
            if (table.DataCellOverrides.BackgroundColor != null)
                flags |= 0x80;
            if (table.TitleCellOverrides.HasBackgroundFill != null)
                flags |= 0x100;
            if (table.HeaderCellOverrides.HasBackgroundFill != null)
                flags |= 0x200;
            if (table.DataCellOverrides.HasBackgroundFill != null)
                flags |= 0x400;
            if (table.TitleCellOverrides.ContentColor != null)
                flags |= 0x800;
            if (table.HeaderCellOverrides.ContentColor != null)
                flags |= 0x1000;
            if (table.DataCellOverrides.ContentColor != null)
                flags |= 0x2000;
            if (table.TitleCellOverrides.Alignment != null)
                flags |= 0x4000;
            if (table.HeaderCellOverrides.Alignment != null)
                flags |= 0x8000;
            if (table.DataCellOverrides.Alignment != null)
                flags |= 0x10000;
            if (table.TitleCellOverrides.TextStyle != null)
                flags |= 0x20000;
            if (table.HeaderCellOverrides.TextStyle != null)
                flags |= 0x40000;
            if (table.DataCellOverrides.TextStyle != null)
                flags |= 0x80000;
            if (table.TitleCellOverrides.TextHeight != null)
                flags |= 0x100000;
            if (table.HeaderCellOverrides.TextHeight != null)
                flags |= 0x200000;
            if (table.DataCellOverrides.TextHeight != null)
                flags |= 0x400000;
            // Value-format bits exist only for versions above Dxf18. The same condition guards
            // their values further down, so the mask and the written data stay in step.
            if (version > DxfVersion.Dxf18)
            {
                if (table.TitleCellOverrides.ValueFormat != null)
                    flags |= 0x800000;
                if (table.HeaderCellOverrides.ValueFormat != null)
                    flags |= 0x1000000;
                if (table.DataCellOverrides.ValueFormat != null)
                    flags |= 0x2000000;
            }
			// A lone false bit stands for "no overrides" and replaces the whole mask. The bitlong
			// follows only when at least one bit is set.
			writer.WriteBit(flags != 0);
            if (flags != 0)
                writer.WriteBitLong(flags);
            // The values follow in exactly the order their flag bits were assigned above:
            // table-level settings first, then each property for the title, header and data cells
            // in turn.
            if (table.SuppressTitle != null)
                writer.WriteBit((Boolean)table.SuppressTitle);
            if (table.SuppressHeaderRow != null)
                writer.WriteBit((Boolean)table.SuppressHeaderRow);
            if (table.FlowDirection != null)
                writer.WriteBitShort((Int16)table.FlowDirection.Value);
            if (table.HorizontalMargin != null)
                writer.WriteBitDouble((Double)table.HorizontalMargin);
            if (table.VerticalMargin != null)
                writer.WriteBitDouble((Double)table.VerticalMargin);
            if (table.TitleCellOverrides.BackgroundColor != null)
                writer.WriteColor(table.TitleCellOverrides.BackgroundColor.Value);
            if (table.HeaderCellOverrides.BackgroundColor != null)
                writer.WriteColor(table.HeaderCellOverrides.BackgroundColor.Value);
            if (table.DataCellOverrides.BackgroundColor != null)
                writer.WriteColor(table.DataCellOverrides.BackgroundColor.Value);
            if (table.TitleCellOverrides.HasBackgroundFill != null)
                writer.WriteBit((Boolean)table.TitleCellOverrides.HasBackgroundFill);
            if (table.HeaderCellOverrides.HasBackgroundFill != null)
                writer.WriteBit((Boolean)table.HeaderCellOverrides.HasBackgroundFill);
            if (table.DataCellOverrides.HasBackgroundFill != null)
                writer.WriteBit((Boolean)table.DataCellOverrides.HasBackgroundFill);
            if (table.TitleCellOverrides.ContentColor != null)
                writer.WriteColor(table.TitleCellOverrides.ContentColor.Value);
            if (table.HeaderCellOverrides.ContentColor != null)
                writer.WriteColor(table.HeaderCellOverrides.ContentColor.Value);
            if (table.DataCellOverrides.ContentColor != null)
                writer.WriteColor(table.DataCellOverrides.ContentColor.Value);
            if (table.TitleCellOverrides.Alignment != null)
                writer.WriteBitShort((Int16)table.TitleCellOverrides.Alignment.Value);
            if (table.HeaderCellOverrides.Alignment != null)
                writer.WriteBitShort((Int16)table.HeaderCellOverrides.Alignment.Value);
            if (table.DataCellOverrides.Alignment != null)
                writer.WriteBitShort((Int16)table.DataCellOverrides.Alignment.Value);
            // Text styles are stored as hard pointer references (handles), not as inline style
            // data.
            if (table.TitleCellOverrides.TextStyle != null)
                writer.WriteHardPointerReference(table.TitleCellOverrides.TextStyle);
            if (table.HeaderCellOverrides.TextStyle != null)
                writer.WriteHardPointerReference(table.HeaderCellOverrides.TextStyle);
            if (table.DataCellOverrides.TextStyle != null)
                writer.WriteHardPointerReference(table.DataCellOverrides.TextStyle);
            if (table.TitleCellOverrides.TextHeight != null)
                writer.WriteBitDouble((Double)table.TitleCellOverrides.TextHeight);
            if (table.HeaderCellOverrides.TextHeight != null)
                writer.WriteBitDouble((Double)table.HeaderCellOverrides.TextHeight);
            if (table.DataCellOverrides.TextHeight != null)
                writer.WriteBitDouble((Double)table.DataCellOverrides.TextHeight);
            // This matches the version check that added bits 0x800000 to 0x2000000, so each value
            // format written here has its bit set in the mask.
            if (version > DxfVersion.Dxf18)
            {
                if (table.TitleCellOverrides.ValueFormat != null)
                    WriteValueFormat(table.TitleCellOverrides.ValueFormat);
                if (table.HeaderCellOverrides.ValueFormat != null)
                    WriteValueFormat(table.HeaderCellOverrides.ValueFormat);
                if (table.DataCellOverrides.ValueFormat != null)
                    WriteValueFormat(table.DataCellOverrides.ValueFormat);
            }
        }

        /// <summary>
        /// Writes a value format as its data type and unit type, each cast to a bitlong, followed
        /// by the format string. In this file it is used only for the three per-row-kind overrides
        /// in WriteTableOverrides.
        /// </summary>
        void WriteValueFormat(DxfValueFormat valueFormat)
        {
            writer.WriteBitLong((Int32)(valueFormat.DataType));
            writer.WriteBitLong((Int32)(valueFormat.UnitType));
            writer.WriteString(valueFormat.FormatString);
        }

        /// <summary>
        /// Uses the mask-then-values scheme for the six table border colours: bottom 0x1, top 0x2,
        /// inner horizontal 0x4, inner vertical 0x8, right 0x10, left 0x20. The values follow in
        /// the same bottom, top, inner, right, left order.
        /// </summary>
        void WriteCellColors(TableEntity table)
        {
            Int32 flags = 0;
            if (table.BottomBorderOverrides.Color != null)
                flags |= 0x1;
            if (table.TopBorderOverrides.Color != null)
                flags |= 0x2;
            if (table.InnerHorizontalBorderOverrides.Color != null)
                flags |= 0x4;
            if (table.InnerVerticalBorderOverrides.Color != null)
                flags |= 0x8;
            if (table.RightBorderOverrides.Color != null)
                flags |= 0x10;
            if (table.LeftBorderOverrides.Color != null)
                flags |= 0x20;
			writer.WriteBit(flags != 0);
            if (flags != 0)
                writer.WriteBitLong(flags);
            if (table.BottomBorderOverrides.Color != null)
                writer.WriteColor(table.BottomBorderOverrides.Color.Value);
            if (table.TopBorderOverrides.Color != null)
                writer.WriteColor(table.TopBorderOverrides.Color.Value);
            if (table.InnerHorizontalBorderOverrides.Color != null)
                writer.WriteColor(table.InnerHorizontalBorderOverrides.Color.Value);
            if (table.InnerVerticalBorderOverrides.Color != null)
                writer.WriteColor(table.InnerVerticalBorderOverrides.Color.Value);
            if (table.RightBorderOverrides.Color != null)
                writer.WriteColor(table.RightBorderOverrides.Color.Value);
            if (table.LeftBorderOverrides.Color != null)
                writer.WriteColor(table.LeftBorderOverrides.Color.Value);
        }

        /// <summary>
        /// Uses the same six-bit border layout and order as WriteCellColors, but for line weights,
        /// each written as a bitshort. HasValue here means the same thing as the != null tests used
        /// elsewhere.
        /// </summary>
        void WriteCellLineWeights(TableEntity table)
        {
            Int32 flags = 0;
            if (table.BottomBorderOverrides.LineWeight.HasValue)
                flags |= 0x1;
            if (table.TopBorderOverrides.LineWeight.HasValue)
                flags |= 0x2;
            if (table.InnerHorizontalBorderOverrides.LineWeight.HasValue)
                flags |= 0x4;
            if (table.InnerVerticalBorderOverrides.LineWeight.HasValue)
                flags |= 0x8;
            if (table.RightBorderOverrides.LineWeight.HasValue)
                flags |= 0x10;
            if (table.LeftBorderOverrides.LineWeight.HasValue)
                flags |= 0x20;
			writer.WriteBit(flags != 0);
            if (flags != 0)
                writer.WriteBitLong(flags);
            if (table.BottomBorderOverrides.LineWeight.HasValue)
                writer.WriteBitShort(table.BottomBorderOverrides.LineWeight.Value);
            if (table.TopBorderOverrides.LineWeight.HasValue)
                writer.WriteBitShort(table.TopBorderOverrides.LineWeight.Value);
            if (table.InnerHorizontalBorderOverrides.LineWeight.HasValue)
                writer.WriteBitShort(table.InnerHorizontalBorderOverrides.LineWeight.Value);
            if (table.InnerVerticalBorderOverrides.LineWeight.HasValue)
                writer.WriteBitShort(table.InnerVerticalBorderOverrides.LineWeight.Value);
            if (table.RightBorderOverrides.LineWeight.HasValue)
                writer.WriteBitShort(table.RightBorderOverrides.LineWeight.Value);
            if (table.LeftBorderOverrides.LineWeight.HasValue)
                writer.WriteBitShort(table.LeftBorderOverrides.LineWeight.Value);
        }

        /// <summary>
        /// Uses the same six-bit border layout, this time for visibility. The stored value is
        /// inverted, so Visible true is written as 0 and false as 1.
        /// </summary>
        void WriteCellVisibilities(TableEntity table)
        {
            Int32 flags = 0;
            if (table.BottomBorderOverrides.Visible.HasValue)
                flags |= 0x1;
            if (table.TopBorderOverrides.Visible.HasValue)
                flags |= 0x2;
            if (table.InnerHorizontalBorderOverrides.Visible.HasValue)
                flags |= 0x4;
            if (table.InnerVerticalBorderOverrides.Visible.HasValue)
                flags |= 0x8;
            if (table.RightBorderOverrides.Visible.HasValue)
                flags |= 0x10;
            if (table.LeftBorderOverrides.Visible.HasValue)
                flags |= 0x20;
			writer.WriteBit(flags != 0);
            if (flags != 0)
                writer.WriteBitLong(flags);
            // The inversion makes a visible border bottom override come out as bitshort 0 and a
            // hidden one as bitshort 1.
            if (table.BottomBorderOverrides.Visible.HasValue)
                writer.WriteBitShort((Int16)(((Boolean)table.BottomBorderOverrides.Visible) ? 0 : 1));
            if (table.TopBorderOverrides.Visible.HasValue)
                writer.WriteBitShort((Int16)(((Boolean)table.TopBorderOverrides.Visible) ? 0 : 1));
            if (table.InnerHorizontalBorderOverrides.Visible.HasValue)
                writer.WriteBitShort((Int16)(((Boolean)table.InnerHorizontalBorderOverrides.Visible) ? 0 : 1));
            if (table.InnerVerticalBorderOverrides.Visible.HasValue)
                writer.WriteBitShort((Int16)(((Boolean)table.InnerVerticalBorderOverrides.Visible) ? 0 : 1));
            if (table.RightBorderOverrides.Visible.HasValue)
                writer.WriteBitShort((Int16)(((Boolean)table.RightBorderOverrides.Visible) ? 0 : 1));
            if (table.LeftBorderOverrides.Visible.HasValue)
                writer.WriteBitShort((Int16)(((Boolean)table.LeftBorderOverrides.Visible) ? 0 : 1));
        }

        /// <summary>
        /// Writes one table cell. The fields are: its source kind, the cell flags byte computed by
        /// table.GetBorderFlags for this version and position, whether the cell lies in a merged
        /// range, the enabled bit, the column and row spans, and the margin. Then come content
        /// fields that depend on the kind, an optional override block, and, from Dxf21 on, the
        /// override flags and the cell value.
        /// </summary>
        void WriteTableCell(TableEntity table, TableCellProperties cell, Int32 row, Int32 column)
        {
            writer.WriteBitShort((Int16)(cell.Source));
            Byte cellFlags, virtualEdgeFlags;
            Int32 overrideFlags, topBorderFlags, rightBorderFlags, bottomBorderFlags, leftBorderFlags;
            // GetBorderFlags supplies every mask used later in this method. Its overrideFlags
            // decides whether the override block exists at all, and its per-side flags decide
            // which border overrides are written.
            table.GetBorderFlags(version, cell, row, column, out cellFlags, out virtualEdgeFlags, out overrideFlags, out topBorderFlags, out rightBorderFlags, out bottomBorderFlags, out leftBorderFlags);
            writer.WriteByte(cellFlags);
            Boolean merged = table.IsInMergedRange(row, column);
            writer.WriteBit(merged);
            writer.WriteBit(cell.IsEnabled);
            writer.WriteBitLong(cell.ColumnSpan);
            writer.WriteBitLong(cell.RowSpan);
            writer.WriteBitDouble(cell.Margin);
            // For text cells, only the content reference is written here. Before Dxf21 the
            // formatted value string follows inline, using the value format of the cell style that
            // applies at this row and column. From Dxf21 on, the value is written by
            // WriteCellValue at the end instead.
            if (cell.Source == CellKind.Text)
            {
                writer.WriteHardPointerReference(cell.ContentReference);
                if (version < DxfVersion.Dxf21)
                {
                    DxfTableCellStyle cellStyle = table.GetCellStyle(row, column);
                    writer.WriteString(cell.Value.GetValueString(cellStyle.ValueFormat));
                }
            }
            else
            {
                // For every other cell kind, the content reference is followed by the scale and an
                // attribute block.
                writer.WriteHardPointerReference(cell.ContentReference);
                writer.WriteBitDouble(cell.Scale);
                writer.WriteBit(cell.HasAttributes);
                if (cell.HasAttributes)
                {
                    // The attribute count is written as a bitshort. Each attribute then writes a
                    // soft pointer to its definition, a zero-based index that follows the
                    // enumeration order, and its string value.
                    writer.WriteBitShort((Int16)(cell.Attributes.Count));
                    Int16 index = 0;
                    foreach (DxfTableAttribute attribute in cell.Attributes)
                    {
                        writer.WriteSoftPointerReference(attribute.AttributeDefinition);
                        writer.WriteBitShort(index);
                        writer.WriteString(attribute.Value);
                        index++;
                    }
                }
            }
            // The override block appears only when GetBorderFlags produced a nonzero mask. Inside
            // it, the mask and the virtual edge byte come first. The individual values are then
            // chosen by the cell's own null checks and the per-side border flags, so these checks
            // and the mask need to describe the same set of fields.
            Boolean hasOverrides = overrideFlags != 0;
            writer.WriteBit(hasOverrides);
            if (hasOverrides)
            {
                writer.WriteBitLong(overrideFlags);
                writer.WriteByte(virtualEdgeFlags);
                if (cell.Alignment != null)
                    writer.WriteBitShort((Int16)cell.Alignment.Value);
                if (cell.HasBackgroundFill != null)
                    writer.WriteBit((Boolean)cell.HasBackgroundFill);
                if (cell.BackgroundColor != null)
                    writer.WriteColor(cell.BackgroundColor.Value);
                if (cell.ContentColor != null)
                    writer.WriteColor(cell.ContentColor.Value);
                if (cell.TextStyle != null)
                    writer.WriteHardPointerReference(cell.TextStyle);
                if (cell.TextHeight != null)
                    writer.WriteBitDouble((Double)cell.TextHeight);
                // Border overrides follow in top, right, bottom, left order. This differs from the
                // bottom-first order used by the table-level border masks.
                if (topBorderFlags != 0)
                    WriteBorderOverrides(cell.TopBorder);
                if (rightBorderFlags != 0)
                    WriteBorderOverrides(cell.RightBorder);
                if (bottomBorderFlags != 0)
                    WriteBorderOverrides(cell.BottomBorder);
                if (leftBorderFlags != 0)
                    WriteBorderOverrides(cell.LeftBorder);
            }
            // From Dxf21 on, the cell's stored OverrideFlags (not the computed overrideFlags
            // above) is written before the typed value.
            if (version >= DxfVersion.Dxf21)
            {
                writer.WriteBitLong(cell.OverrideFlags);
                WriteCellValue(table, cell, row, column, merged);
            }
        }

        /// <summary>
        /// Writes a typed cell value. HasUnresolvedContent, given the merged state, feeds
        /// GetMissingFlags. The resulting mask is written only for versions after Dxf18, but the
        /// data type is always written. The payload layout depends on the data type. After Dxf18
        /// the unit type, format string and formatted display string follow.
        /// </summary>
        void WriteCellValue(TableEntity table, TableCellProperties cell, Int32 row, Int32 column, Boolean merged)
        {
            Boolean unresolved = cell.HasUnresolvedContent(merged);
            Int32 missingFlags = cell.GetMissingFlags(unresolved);
            if (version > DxfVersion.Dxf18)
                writer.WriteBitLong(missingFlags);
            writer.WriteBitLong((Int32)(cell.Value.Format.DataType));
            // The payload is skipped only when bit 0x1 of missingFlags is set and the version is
            // after Dxf18. For Dxf18 and earlier no mask is written, so the payload is always
            // present. For example, Dxf21 with missingFlags 1 writes no payload, while Dxf18 with
            // missingFlags 1 still does.
            Boolean writeData = (missingFlags & 1) == 0 || version <= DxfVersion.Dxf18;
            if (writeData)
            {
                switch (cell.Value.Format.DataType)
                {
                    // Buffer and result-buffer values write no payload at all, not even a length.
                    case ValueDataType.Buffer:
                    case ValueDataType.ResultBuffer:
                        break;
                    case ValueDataType.Int:
                        writer.WriteBitLong(Convert.ToInt32(cell.Value.Value));
                        break;
                    case ValueDataType.Double:
                        writer.WriteBitDouble(Convert.ToDouble(cell.Value.Value));
                        break;
                    // Strings are written as a byte length and then the raw bytes. After Dxf18
                    // they are UTF-16 little-endian (Encoding.Unicode); otherwise the writer's own
                    // encoding is used. A null or empty string writes length 0 and no bytes. For
                    // example, "AB" after Dxf18 writes bitlong 4 and then four bytes.
                    case ValueDataType.String:
                    case ValueDataType.General:
                        Byte[] bytes = null;
                        String stringValue = Convert.ToString(cell.Value.Value);
                        if (version > DxfVersion.Dxf18)
                        {
                            if (!System.String.IsNullOrEmpty(stringValue))
                                bytes = System.Text.Encoding.Unicode.GetBytes(stringValue);
                        }
                        else
                        {
                            if (!System.String.IsNullOrEmpty(stringValue))
                                bytes = writer.Encoding.GetBytes(stringValue);
                        }
                        if (bytes != null)
                        {
                            writer.WriteBitLong(bytes.Length);
                            writer.WriteBytes(bytes);
                        }
                        else
                            writer.WriteBitLong(0);
                        break;
                    // Dates use one of two layouts. The week number is DayOfYear / 7 + 1 with
                    // integer division, so day 10 gives 10 / 7 = 1, plus 1, which is week 2.
                    case ValueDataType.Date:
                        System.DateTime date = Convert.ToDateTime(cell.Value.Value);
                        Int32 week = (date.DayOfYear / 7) + 1;
                        if (version > DxfVersion.Dxf18)
                        {
                            // Newer versions write a length of 16 followed by eight raw 2-byte
                            // shorts: year, month, week, day, hour, minute, second and
                            // millisecond.
                            writer.WriteBitLong(16);
                            writer.WriteRawShort((Int16)(date.Year));
                            writer.WriteRawShort((Int16)(date.Month));
                            writer.WriteRawShort((Int16)(week));
                            writer.WriteRawShort((Int16)(date.Day));
                            writer.WriteRawShort((Int16)(date.Hour));
                            writer.WriteRawShort((Int16)(date.Minute));
                            writer.WriteRawShort((Int16)(date.Second));
                            writer.WriteRawShort((Int16)(date.Millisecond));
                        }
                        else
                        {
                            // Dxf18 and earlier write a length of 8 followed by the whole seconds
                            // since 1970-01-01. The epoch is built with the date's own Kind, and
                            // the cast truncates the fractional part.
                            writer.WriteBitLong(8);
                            TimeSpan sinceEpoch = date - new System.DateTime(1970, 1, 1, 0, 0, 0, 0, date.Kind);
                            Int64 seconds = (Int64)(sinceEpoch.TotalSeconds);
                            Byte shift = 56;
                            // The seconds are written most significant byte first, with the shift
                            // going from 56 down to 0. For example, seconds = 0x0102 gives bytes
                            // 00 00 00 00 00 00 01 02.
                            for (Int32 i = 0; i < 8; i++)
                            {
                                writer.WriteByte((Byte)((seconds >> shift) & 0xFF));
                                shift -= 8;
                            }
                        }
                        break;
                    // A 2D point has a declared length of 16, which is two raw doubles. The boxed
                    // value must really be a Point2D, or the cast throws InvalidCastException.
                    case ValueDataType.Point2D:
                    {
                        writer.WriteBitLong(16);
                        Point2D point2D = (Point2D)cell.Value.Value;
                        writer.WriteRawPoint2D(point2D);
                        break;
                    }
                    // A 3D point has a declared length of 24, which is three raw doubles, with the
                    // same cast requirement for Point3D.
                    case ValueDataType.Point3D:
                    {
                        writer.WriteBitLong(24);
                        Point3D point3D = (Point3D)cell.Value.Value;
                        writer.WriteRawPoint3D(point3D);
                        break;
                    }
                    // Object handles are written as a soft pointer reference, with no length
                    // prefix.
                    case ValueDataType.ObjectHandle:
                        writer.WriteSoftPointerReference((DxfHandledObject)(cell.Value.Value));
                        break;
                    // A None-typed value still writes a bitlong, namely the value converted to an
                    // integer.
                    case ValueDataType.None:
                        writer.WriteBitLong(Convert.ToInt32(cell.Value.Value));
                        break;
                    default:
                        break;
                }
            }
            // After Dxf18 the format details follow the payload. The display string is computed
            // from the cell style's value format for this row and column, just as the pre-Dxf21
            // text-cell path in WriteTableCell does.
            if (version > DxfVersion.Dxf18)
            {
                writer.WriteBitLong((Int32)(cell.Value.Format.UnitType));
                writer.WriteString(cell.Value.Format.FormatString);
                DxfTableCellStyle cellStyle = table.GetCellStyle(row, column);
                writer.WriteString(cell.Value.GetValueString(cellStyle.ValueFormat));
            }
        }

        /// <summary>
        /// Writes one border side's overrides: colour, line weight and inverted visibility (true
        /// becomes 0, false becomes 1), each only if set. No mask is written here; WriteTableCell
        /// writes the mask as part of the cell override flags.
        /// </summary>
        void WriteBorderOverrides(DxfTableBorderOverrides borderOverrides)
        {
            if (borderOverrides.Color != null)
                writer.WriteColor(borderOverrides.Color.Value);
            if (borderOverrides.LineWeight != null)
                writer.WriteBitShort(borderOverrides.LineWeight.Value);
            if (borderOverrides.Visible != null)
                writer.WriteBitShort((Int16)(((Boolean)borderOverrides.Visible) ? 0 : 1));
        }

        public void Visit(DxfTableGeometry geometry)
        {
        }

        /// <summary>
        /// Writes single-line text in this order: common entity data, geometry, the string itself
        /// (Dxf21 and later only), the text style handle, and finally the object record.
        /// </summary>
        public void Visit(DxfText text)
        {
            WriteEntity(text, false);
            WriteTextGeometry(text);
            WriteTextContent(text);
            WriteTextStyle(text);
            WriteObjectRecord(text);
        }

        /// <summary>
        /// Writes text geometry in one of two layouts. Dxf12 to Dxf14 write every value in full.
        /// Dxf15 and later write a data flags byte in which a set bit means the field holds its
        /// default and is left out.
        /// </summary>
        void WriteTextGeometry(DxfText text)
        {
            if (version >= DxfVersion.Dxf12 && version <= DxfVersion.Dxf14)
            {
                writer.WriteBitDouble(text.AlignmentPoint1.Z);
                writer.WriteRawDouble(text.AlignmentPoint1.X);
                writer.WriteRawDouble(text.AlignmentPoint1.Y);
                // In the old layout the second alignment point is always written. When it is
                // absent, the first point's X and Y are repeated in its place.
                if (text.AlignmentPoint2 != null)
                {
                    writer.WriteRawDouble(text.AlignmentPoint2.Value.X);
                    writer.WriteRawDouble(text.AlignmentPoint2.Value.Y);
                }
                else
                {
                    writer.WriteRawDouble(text.AlignmentPoint1.X);
                    writer.WriteRawDouble(text.AlignmentPoint1.Y);
                }
                writer.WriteVector3D(text.ZAxis);
                writer.WriteBitDouble(text.Thickness);
                writer.WriteBitDouble(text.ObliqueAngle);
                writer.WriteBitDouble(text.Rotation);
                writer.WriteBitDouble(text.Height);
                writer.WriteBitDouble(text.WidthFactor);
                writer.WriteString(text.Text);
                writer.WriteBitShort((Int16)(text.TextGenerationFlags));
                writer.WriteBitShort((Int16)(text.HorizontalAlignment));
                writer.WriteBitShort((Int16)(text.VerticalAlignment));
            }
            if (version >= DxfVersion.Dxf15)
            {
                // In this mask a set bit means "omitted", which is the reverse of the table
                // override masks. For example, text with Z 0, no second point, zero oblique and
                // rotation, width 1, and zero generation and alignment gives flags 0xFF. Only X,
                // Y, the extrusion, thickness, height and (before Dxf21) the string are then
                // written.
                Byte flags = 0;
                if (text.AlignmentPoint1.Z == 0.0)
                    flags |= 0x1;
                if (text.AlignmentPoint2 == null || text.AlignmentPoint2.Value == Point3D.Zero)
                    flags |= 0x2;
                if (text.ObliqueAngle == 0.0)
                    flags |= 0x4;
                if (text.Rotation == 0.0)
                    flags |= 0x8;
                if (text.WidthFactor == 1.0)
                    flags |= 0x10;
                if (text.TextGenerationFlags == 0)
                    flags |= 0x20;
                if (text.HorizontalAlignment == 0)
                    flags |= 0x40;
                if (text.VerticalAlignment == 0)
                    flags |= 0x80;
                writer.WriteByte(flags);
                if (text.AlignmentPoint1.Z != 0.0)
                    writer.WriteRawDouble(text.AlignmentPoint1.Z);
                writer.WriteRawDouble(text.AlignmentPoint1.X);
                writer.WriteRawDouble(text.AlignmentPoint1.Y);
                // The second point is written only when present and nonzero, which matches bit
                // 0x2. Its coordinates are stored with the first point's X and Y as defaults.
                if (text.AlignmentPoint2 != null)
                {
                    if (text.AlignmentPoint2.Value != Point3D.Zero)
                    {
                        writer.WriteBitDoubleWithDefault(text.AlignmentPoint2.Value.X, text.AlignmentPoint1.X);
                        writer.WriteBitDoubleWithDefault(text.AlignmentPoint2.Value.Y, text.AlignmentPoint1.Y);
                    }
                }
                writer.WriteVector3DDefault(text.ZAxis);
                writer.WriteBitThickness(text.Thickness);
                if (text.ObliqueAngle != 0.0)
                    writer.WriteRawDouble(text.ObliqueAngle);
                if (text.Rotation != 0.0)
                    writer.WriteRawDouble(text.Rotation);
                writer.WriteRawDouble(text.Height);
                if (text.WidthFactor != 1.0)
                    writer.WriteRawDouble(text.WidthFactor);
                // The string sits inside the geometry for Dxf15 to Dxf18. For Dxf21 and later,
                // WriteTextContent writes it after the geometry instead.
                if (version < DxfVersion.Dxf21)
                    writer.WriteString(text.Text);
                if (text.TextGenerationFlags != 0)
                    writer.WriteBitShort((Int16)(text.TextGenerationFlags));
                if (text.HorizontalAlignment != 0)
                    writer.WriteBitShort((Int16)(text.HorizontalAlignment));
                if (text.VerticalAlignment != 0)
                    writer.WriteBitShort((Int16)(text.VerticalAlignment));
            }
        }

        /// <summary>
        /// Writes the string only for Dxf21 and later, which pairs with the version check in
        /// WriteTextGeometry so each version writes the text exactly once.
        /// </summary>
        void WriteTextContent(DxfText text)
        {
            if (version >= DxfVersion.Dxf21)
            {
                writer.WriteString(text.Text);
            }
        }

        void WriteTextStyle(DxfText text)
        {
            writer.WriteHardPointerReference(text.Style);
        }

        /// <summary>
        /// Writes a tolerance entity. For Dxf12 to Dxf14, a zero short and two zero doubles come
        /// first. Then, for every version, it writes the insertion point, the X and Z axis vectors,
        /// the text, the dimension style handle and the object record.
        /// </summary>
        public void Visit(DxfTolerance tolerance)
        {
            WriteEntity(tolerance, false);
            if (version >= DxfVersion.Dxf12 && version <= DxfVersion.Dxf14)
            {
                writer.WriteBitShort(0);
                writer.WriteBitDouble(0.0);
                writer.WriteBitDouble(0.0);
            }
            writer.WriteBitPoint3D(tolerance.InsertionPoint);
            writer.WriteVector3D(tolerance.XAxis);
            writer.WriteVector3D(tolerance.ZAxis);
            if (version < DxfVersion.Dxf21)
                writer.WriteString(tolerance.Text);
            else
                writer.WriteString(tolerance.Text);
            writer.WriteHardPointerReference(tolerance.DimensionStyle);
            WriteObjectRecord(tolerance);
        }

        /// <summary>
        /// A 2D vertex visited on its own is rejected with an InternalException, whose message
        /// comes from StringLookup.
        /// </summary>
        public void Visit(DxfVertex2D vertex)
        {
            throw new InternalException(StringLookup.GetString(0x12068));
        }

        /// <summary>
        /// A 3D vertex visited on its own is rejected in the same way, with its own message key.
        /// </summary>
        public void Visit(DxfVertex3D vertex)
        {
            throw new InternalException(StringLookup.GetString(0x12010));
        }

        /// <summary>
        /// Writes a viewport as a chain of version-gated blocks that must keep this exact
        /// interleaving. The frozen layer count is written early, but the layer handles come later
        /// in the handle section, so the count and the list must come from the same collection.
        /// </summary>
        public void Visit(DxfViewport viewport)
        {
            WriteEntity(viewport, false);
            writer.WriteBitPoint3D(viewport.Center);
            writer.WriteBitDouble(viewport.Size.X);
            writer.WriteBitDouble(viewport.Size.Y);
            if (version >= DxfVersion.Dxf15)
            {
                writer.WriteBitPoint3D(viewport.Target);
                writer.WriteVector3D(viewport.Direction);
                writer.WriteBitDouble(viewport.TwistAngle);
                writer.WriteBitDouble(viewport.ViewHeight);
                writer.WriteBitDouble(viewport.LensLength);
                writer.WriteBitDouble(viewport.FrontClipPlaneZValue);
                writer.WriteBitDouble(viewport.BackClipPlaneZValue);
                writer.WriteBitDouble(viewport.SnapAngle);
                writer.WriteRawPoint2D(viewport.ViewCenter);
                writer.WriteRawPoint2D(viewport.SnapBasePoint);
                writer.WriteRawVector2D(viewport.SnapSpacing);
                writer.WriteRawVector2D(viewport.GridSpacing);
                writer.WriteBitShort(viewport.CircleZoomPercentage);
            }
            if (version >= DxfVersion.Dxf21)
                writer.WriteBitShort(viewport.MajorGridLineFrequency);
            if (version >= DxfVersion.Dxf15)
            {
                writer.WriteBitLong(viewport.FrozenLayers.Count);
                writer.WriteBitLong((Int32)(viewport.StatusFlags));
                // Before Dxf21, an empty string is written between the status flags and the render
                // mode.
                if (version < DxfVersion.Dxf21)
                    writer.WriteString(System.String.Empty);
                writer.WriteByte((Byte)(viewport.RenderMode));
                writer.WriteBit(viewport.DisplayUcsIcon);
                writer.WriteBit(viewport.UcsPerViewport);
                writer.WriteBitPoint3D(viewport.Ucs.Origin);
                writer.WriteVector3D(viewport.Ucs.XAxis);
                writer.WriteVector3D(viewport.Ucs.YAxis);
                writer.WriteBitDouble(viewport.Ucs.Elevation);
                writer.WriteBitShort((Int16)((UInt16)(viewport.UcsOrthographicType)));
            }
            if (version >= DxfVersion.Dxf18)
                writer.WriteBitShort((Int16)(viewport.ShadePlotMode));
            if (version >= DxfVersion.Dxf21)
            {
                writer.WriteBit(viewport.UseDefaultLighting);
                writer.WriteByte((Byte)(viewport.DefaultLightingType));
                writer.WriteBitDouble(viewport.Brightness);
                writer.WriteBitDouble(viewport.Constrast);
                writer.WriteCmColor(viewport.AmbientLightColor);
            }
            if (version >= DxfVersion.Dxf21)
                writer.WriteString(System.String.Empty);
            // The viewport entity header handle appears in different places depending on version:
            // here for Dxf12 to Dxf14, and after the clipping boundary for Dxf15. It is written
            // only when the owner is the paper space block; otherwise a null handle is written.
            // Dxf18 and later write no such handle.
            if (version >= DxfVersion.Dxf12 && version <= DxfVersion.Dxf14)
            {
                if (object.ReferenceEquals(viewport.OwnerObjectSoftReference, model.PaperSpaceBlock))
                    writer.WriteHardPointerReference(viewport.ViewportEntityHeader);
                else
                    writer.WriteHardPointerReference(null);
            }
            if (version >= DxfVersion.Dxf15)
            {
                foreach (DxfLayer layer in viewport.FrozenLayers)
                {
                    // Frozen layers are written as soft pointers from Dxf18 on and as hard
                    // pointers for Dxf15.
                    if (version >= DxfVersion.Dxf18)
                        writer.WriteSoftPointerReference(layer);
                    else
                        writer.WriteHardPointerReference(layer);
                }
                writer.WriteHardPointerReference(viewport.ClippingBoundaryEntity);
            }
            if (version == DxfVersion.Dxf15)
            {
                if (object.ReferenceEquals(viewport.OwnerObjectSoftReference, model.PaperSpaceBlock))
                    writer.WriteHardPointerReference(viewport.ViewportEntityHeader);
                else
                    writer.WriteHardPointerReference(null);
            }
            if (version >= DxfVersion.Dxf15)
            {
                // The UCS handle goes into one of two slots. Orthographic type 0 uses the first
                // slot, any other type uses the second, and the unused slot gets a null handle.
                if (viewport.UcsOrthographicType == 0)
                {
                    writer.WriteHardPointerReference(viewport.Ucs);
                    writer.WriteHardPointerReference(null);
                }
                else
                {
                    writer.WriteHardPointerReference(null);
                    writer.WriteHardPointerReference(viewport.Ucs);
                }
            }
            // From Dxf21 on, the handles are written in this order: a null soft pointer, the
            // visual style as a hard pointer, another null soft pointer, and the sun as a hard
            // ownership reference.
            if (version >= DxfVersion.Dxf21)
            {
                writer.WriteSoftPointerReference(null);
                writer.WriteHardPointerReference(viewport.VisualStyle);
                writer.WriteSoftPointerReference(null);
                writer.WriteHardOwnershipReference(viewport.Sun);
            }
            WriteObjectRecord(viewport);
        }

        /// <summary>
        /// A proxy entity writes its own data through WriteData using this writer, so WriteEntity
        /// is not called here. The object record is still written afterwards.
        /// </summary>
        public void Visit(DxfProxyEntity proxyEntity)
        {
            proxyEntity.WriteData(this, false);
            WriteObjectRecord(proxyEntity);
        }

        /// <summary>
        /// Writes a construction line as the common entity data, the start point as a bit point,
        /// the direction as a vector, and then the object record.
        /// </summary>
        public void Visit(DxfXLine xline)
        {
            WriteEntity(xline, false);
            writer.WriteBitPoint3D(xline.StartPoint);
            writer.WriteVector3D(xline.Direction);
            WriteObjectRecord(xline);
        }
    }
}

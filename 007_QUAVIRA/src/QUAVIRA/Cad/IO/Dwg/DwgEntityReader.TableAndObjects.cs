/*
 * Decodes the DWG object data of tables, hatches, raster images, wipeouts, dictionaries, sort
 * tables, spatial filters, fields, field lists, ID buffers and placeholders. Each reader creates
 * the model object and a matching builder, registers the builder in a context list, and then reads
 * fields strictly in stream order. Handles met along the way are kept on the builders as raw
 * numbers rather than resolved objects. Several fields exist only for some DXF versions, so a
 * wrong version test shifts every later read. The table helpers fill one TableEntity and its
 * TableEntityBuilder in steps: style overrides, border colors, line weights, visibility and cells.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO.Dwg
{
    internal partial class DwgEntityReader
    {
        /// <summary>
        /// A leading boolean says whether any overrides follow. If it is set, a bit-long mask
        /// selects which optional fields are present. The if blocks run from the lowest bit to the
        /// highest and must stay in that order, because each one consumes stream data only when its
        /// bit is set. For example, options = 0x5 reads SuppressTitle and then FlowDirection and
        /// nothing else.
        /// </summary>
        private void ReadTableStyleOverrides(TableEntity entity, TableEntityBuilder builder)
        {
            // When this is false nothing else is read, and the entity keeps its current values.
            if (GeometryReader.ReadBoolean())
            {
                int options = GeometryReader.ReadBitLong();
                if ((options & 0x1) != 0)
                {
                    entity.SuppressTitle = GeometryReader.ReadBoolean();
                }

                if ((options & 0x2) != 0)
                {
                    entity.SuppressHeaderRow = GeometryReader.ReadBoolean();
                }

                if ((options & 0x4) != 0)
                {
                    entity.FlowDirection = (TableFlowDirection)GeometryReader.ReadBitShort();
                }

                if ((options & 0x8) != 0)
                {
                    entity.HorizontalMargin = GeometryReader.ReadBitDouble();
                }

                if ((options & 0x10) != 0)
                {
                    entity.VerticalMargin = GeometryReader.ReadBitDouble();
                }

                if ((options & 0x20) != 0)
                {
                    entity.TitleCellOverrides.ContentColor = GeometryReader.ReadColorFrom();
                }

                if ((options & 0x40) != 0)
                {
                    entity.HeaderCellOverrides.ContentColor = GeometryReader.ReadColorFrom();
                }

                if ((options & 0x80) != 0)
                {
                    entity.DataCellOverrides.ContentColor = GeometryReader.ReadColorFrom();
                }

                if ((options & 0x100) != 0)
                {
                    entity.TitleCellOverrides.HasBackgroundFill = GeometryReader.ReadBoolean();
                }

                if ((options & 0x200) != 0)
                {
                    entity.HeaderCellOverrides.HasBackgroundFill = GeometryReader.ReadBoolean();
                }

                if ((options & 0x400) != 0)
                {
                    entity.DataCellOverrides.HasBackgroundFill = GeometryReader.ReadBoolean();
                }

                if ((options & 0x800) != 0)
                {
                    entity.TitleCellOverrides.BackgroundColor = GeometryReader.ReadColorFrom();
                }

                if ((options & 0x1000) != 0)
                {
                    entity.HeaderCellOverrides.BackgroundColor = GeometryReader.ReadColorFrom();
                }
                if ((options & 0x2000) != 0)
                {
                    entity.DataCellOverrides.BackgroundColor = GeometryReader.ReadColorFrom();
                }
                if ((options & 0x4000) != 0)
                {
                    entity.TitleCellOverrides.Alignment = (CellAlignment)GeometryReader.ReadBitShort();
                }
                if ((options & 0x8000) != 0)
                {
                    entity.HeaderCellOverrides.Alignment = (CellAlignment)GeometryReader.ReadBitShort();
                }
                if ((options & 0x10000) != 0)
                {
                    entity.DataCellOverrides.Alignment = (CellAlignment)GeometryReader.ReadBitShort();
                }
                // Bits 0x20000 to 0x80000 carry text style references. These are stored on the
                // builder's title, header and data formats as raw handles, not on the entity.
                if ((options & 0x20000) != 0)
                {
                    builder.TitleFormat.TextStyleHandle = ReadHandleReference();
                }

                if ((options & 0x40000) != 0)
                {
                    builder.HeaderFormat.TextStyleHandle = ReadHandleReference();
                }

                if ((options & 0x80000) != 0)
                {
                    builder.DataFormat.TextStyleHandle = ReadHandleReference();
                }

                if ((options & 0x100000) != 0)
                {
                    entity.TitleCellOverrides.TextHeight = GeometryReader.ReadBitDouble();
                }

                if ((options & 0x200000) != 0)
                {
                    entity.HeaderCellOverrides.TextHeight = GeometryReader.ReadBitDouble();
                }

                if ((options & 0x400000) != 0)
                {
                    entity.DataCellOverrides.TextHeight = GeometryReader.ReadBitDouble();
                }

                // The three value-format blocks exist only from version 21 on. In older files
                // those mask bits are never tested, so nothing is read for them even when they are
                // set.
                if (context.IsVersion21OrLater)
                {
                    if ((options & 0x800000) != 0)
                    {
                        ReadCellValue(builder.TitleFormat);
                    }
                    if ((options & 0x1000000) != 0)
                    {
                        ReadCellValue(builder.HeaderFormat);
                    }
                    if ((options & 0x2000000) != 0)
                    {
                        ReadCellValue(builder.DataFormat);
                    }
                }
            }
        }

        /// <summary>
        /// Reads a value format in fixed order: data type as a bit long, unit type as a bit long,
        /// then the format string.
        /// </summary>
        private void ReadCellValue(FormatBuilder builder)
        {
            builder.DataType = (ValueDataType)GeometryReader.ReadBitLong();
            builder.UnitType = (ValueUnitType)GeometryReader.ReadBitLong();
            builder.Format = GeometryReader.ReadString();
        }

        /// <summary>
        /// Uses the same boolean-then-mask layout as the style overrides. Bits 0x1 to 0x20 select,
        /// in order, bottom, top, inner horizontal, inner vertical, right and left borders, and
        /// each one reads a single color.
        /// </summary>
        private void ReadBorderOverrides(TableEntity entity, TableEntityBuilder builder)
        {
            if (GeometryReader.ReadBoolean())
            {
                int options = GeometryReader.ReadBitLong();
                if ((options & 0x1) != 0)
                {
                    ReadBorderColor(entity.BottomBorderOverrides);
                }
                if ((options & 0x2) != 0)
                {
                    ReadBorderColor(entity.TopBorderOverrides);
                }
                if ((options & 0x4) != 0)
                {
                    ReadBorderColor(entity.InnerHorizontalBorderOverrides);
                }
                if ((options & 0x8) != 0)
                {
                    ReadBorderColor(entity.InnerVerticalBorderOverrides);
                }
                if ((options & 0x10) != 0)
                {
                    ReadBorderColor(entity.RightBorderOverrides);
                }
                if ((options & 0x20) != 0)
                {
                    ReadBorderColor(entity.LeftBorderOverrides);
                }
            }
        }

        private void ReadBorderColor(DxfTableBorderOverrides borders)
        {
            borders.Color = GeometryReader.ReadColorFrom();
        }

        /// <summary>
        /// Same mask layout and side order as the border colors, but each set bit reads a bit-short
        /// line weight.
        /// </summary>
        private void ReadBorderLineWeights(TableEntity entity, TableEntityBuilder builder)
        {
            if (GeometryReader.ReadBoolean())
            {
                int options = GeometryReader.ReadBitLong();
                if ((options & 0x1) != 0)
                {
                    entity.BottomBorderOverrides.LineWeight = GeometryReader.ReadBitShort();
                }
                if ((options & 0x2) != 0)
                {
                    entity.TopBorderOverrides.LineWeight = GeometryReader.ReadBitShort();
                }
                if ((options & 0x4) != 0)
                {
                    entity.InnerHorizontalBorderOverrides.LineWeight = GeometryReader.ReadBitShort();
                }
                if ((options & 0x8) != 0)
                {
                    entity.InnerVerticalBorderOverrides.LineWeight = GeometryReader.ReadBitShort();
                }
                if ((options & 0x10) != 0)
                {
                    entity.RightBorderOverrides.LineWeight = GeometryReader.ReadBitShort();
                }
                if ((options & 0x20) != 0)
                {
                    entity.LeftBorderOverrides.LineWeight = GeometryReader.ReadBitShort();
                }
            }
        }

        /// <summary>
        /// Same mask layout and side order. The stored short is inverted when read: 0 means visible
        /// and any other value means hidden.
        /// </summary>
        private void ReadBorderVisibility(TableEntity entity, TableEntityBuilder builder)
        {
            if (GeometryReader.ReadBoolean())
            {
                int options = GeometryReader.ReadBitLong();
                if ((options & 0x1) != 0)
                {
                    entity.BottomBorderOverrides.Visible = GeometryReader.ReadBitShort() == 0;
                }
                if ((options & 0x2) != 0)
                {
                    entity.TopBorderOverrides.Visible = GeometryReader.ReadBitShort() == 0;
                }
                if ((options & 0x4) != 0)
                {
                    entity.InnerHorizontalBorderOverrides.Visible = GeometryReader.ReadBitShort() == 0;
                }
                if ((options & 0x8) != 0)
                {
                    entity.InnerVerticalBorderOverrides.Visible = GeometryReader.ReadBitShort() == 0;
                }
                if ((options & 0x10) != 0)
                {
                    entity.RightBorderOverrides.Visible = GeometryReader.ReadBitShort() == 0;
                }
                if ((options & 0x20) != 0)
                {
                    entity.LeftBorderOverrides.Visible = GeometryReader.ReadBitShort() == 0;
                }
            }
        }

        /// <summary>
        /// The cell builder is registered with the table builder before any field is read, so the
        /// builder is kept even when the cell has no optional data.
        /// </summary>
        private void ReadTableCell(TableEntityBuilder builder, TableCellProperties cell)
        {
            CellDetailBuilder cellBuilder = new CellDetailBuilder(cell);
            builder.AddItem(cellBuilder);
            cell.Source = (CellKind)GeometryReader.ReadBitShort();
            cellBuilder.Flags = GeometryReader.ReadByte();
            // This boolean is read only to advance the stream and is then discarded.
            GeometryReader.ReadBoolean();
            cell.IsEnabled = GeometryReader.ReadBoolean();
            cell.ColumnSpan = GeometryReader.ReadBitLong();
            cell.RowSpan = GeometryReader.ReadBitLong();
            cell.Margin = GeometryReader.ReadBitDouble();
            // Only text and block cells carry a value handle. Other cell kinds go straight to the
            // override section.
            if (cell.Source == CellKind.Text)
            {
                cellBuilder.ValueHandle = ReadHandleReference();
                // A zero handle in a file older than Dxf21 means the text is stored inline. It is
                // read as a String value with no unit.
                if (cellBuilder.ValueHandle == 0UL && context.Version < DxfVersion.Dxf21)
                {
                    cell.Value.SetFormat(DxfValueFormat.Create(ValueDataType.String, ValueUnitType.None));
                    cell.Value.SetValue(GeometryReader.ReadString());
                }
            }
            else if (cell.Source == CellKind.Block)
            {
                cellBuilder.ValueHandle = ReadHandleReference();
                cell.Scale = GeometryReader.ReadBitDouble();
                // The attribute list is optional. Its bit-short count is used as a countdown, so a
                // count of zero or less adds no attributes.
                if (GeometryReader.ReadBoolean())
                {
                    for (int i = GeometryReader.ReadBitShort(); i > 0; i--)
                    {
                        DxfTableAttribute dxfTableAttribute = new DxfTableAttribute();
                        // Each attribute gets a link that keeps its definition handle, and the
                        // attribute itself goes into the cell's list.
                        TableAttributeLink tableAttributeLink = new TableAttributeLink(dxfTableAttribute);
                        cellBuilder.AttachAttribute(tableAttributeLink);
                        tableAttributeLink.DefinitionHandle = ReadHandleReference();
                        // This bit short is read only to keep the stream aligned and is then
                        // discarded.
                        GeometryReader.ReadBitShort();
                        dxfTableAttribute.Value = GeometryReader.ReadString();
                        cell.Attributes.Add(dxfTableAttribute);
                    }
                }
            }
            // Per-cell overrides use a mask of their own. Bits 0x1 to 0x20 select alignment, fill
            // flag, background color, content color, text style handle and text height, read in
            // that order.
            if (GeometryReader.ReadBoolean())
            {
                int num = GeometryReader.ReadBitLong();
                // The state byte is read before any masked field, even when the mask is zero.
                cellBuilder.State = GeometryReader.ReadByte();
                if ((num & 0x1) != 0)
                {
                    cell.Alignment = (CellAlignment)GeometryReader.ReadBitShort();
                }
                if ((num & 0x2) != 0)
                {
                    cell.HasBackgroundFill = GeometryReader.ReadBoolean();
                }
                if ((num & 0x4) != 0)
                {
                    cell.BackgroundColor = GeometryReader.ReadColorFrom();
                }
                if ((num & 0x8) != 0)
                {
                    cell.ContentColor = GeometryReader.ReadColorFrom();
                }
                if ((num & 0x10) != 0)
                {
                    cellBuilder.TextStyleHandle = ReadHandleReference();
                }
                if ((num & 0x20) != 0)
                {
                    cell.TextHeight = GeometryReader.ReadBitDouble();
                }
                // Border data is read only when the state or the mask is nonzero. The combined
                // value from ApplyBorderMask then decides which sides follow.
                if (cellBuilder.State != 0 || num != 0)
                {
                    int options = TableCellProperties.ApplyBorderMask(num, cellBuilder.Flags, cellBuilder.State);
                    // 0x4440 covers bits 6, 10 and 14. Shifting num right by 6 moves these to bits
                    // 0, 4 and 8, which ReadBorderOverrideFlags tests for color, line weight and
                    // visibility. The other three sides use the same pattern with shifts of 7, 8
                    // and 9 and masks 0x8880, 0x11100 and 0x22200.
                    if ((options & 0x4440) != 0)
                    {
                        ReadBorderOverrideFlags(num >> 6, cell.TopBorder);
                    }
                    if ((options & 0x8880) != 0)
                    {
                        ReadBorderOverrideFlags(num >> 7, cell.RightBorder);
                    }
                    if ((options & 0x11100) != 0)
                    {
                        ReadBorderOverrideFlags(num >> 8, cell.BottomBorder);
                    }
                    if ((options & 0x22200) != 0)
                    {
                        ReadBorderOverrideFlags(num >> 9, cell.LeftBorder);
                    }
                }
            }
            // From version 21 on, each cell ends with an override-flag long and a full value. The
            // builder returned by ReadDxfValue is registered on the table builder.
            if (context.IsVersion21OrLater)
            {
                cell.OverrideFlags = GeometryReader.ReadBitLong();
                builder.AddItem(ReadDxfValue(cell.Value));
            }
        }

        /// <summary>
        /// Reads up to three properties for one border side. Bit 0x1 reads a color, 0x10 a
        /// bit-short line weight and 0x100 a bit short where 0 means visible. Callers pass the mask
        /// already shifted so these bits line up with one side.
        /// </summary>
        private void ReadBorderOverrideFlags(int r, DxfTableBorderOverrides merges)
        {
            if ((r & 0x1) != 0)
            {
                merges.Color = GeometryReader.ReadColorFrom();
            }
            if ((r & 0x10) != 0)
            {
                merges.LineWeight = GeometryReader.ReadBitShort();
            }
            if ((r & 0x100) != 0)
            {
                merges.Visible = GeometryReader.ReadBitShort() == 0;
            }
        }

        /// <summary>
        /// Read a hatch entity.
        /// </summary>
        private void ReadHatch()
        {
            DxfHatch entity = new DxfHatch();
            HatchBuilder builder = new HatchBuilder(entity);
            context.EntityBuilders.Add(builder);
            ReadEntity(builder);
            // The gradient block exists only from version 18 on. A nonzero first long enables the
            // gradient.
            if (context.IsVersion18OrLater)
            {
                int num = bitReader.ReadBitLong();
                DxfColorGradient val2 = (entity.ColorGradient = new DxfColorGradient()
                {
                    Enabled = (num != 0),
                    Reserved1 = bitReader.ReadBitLong(),
                    Angle = bitReader.ReadBitDouble(),
                    Shift = bitReader.ReadBitDouble(),
                    IsSingleColorGradient = (bitReader.ReadBitLong() != 0),
                    ColorTint = bitReader.ReadBitDouble()
                });
                // Each gradient stop is a bit-double position followed by a true color. The name
                // string comes after all the stops.
                int num2 = bitReader.ReadBitLong();
                for (int i = 0; i < num2; i++)
                {
                    DxfGradientColor item = new DxfGradientColor
                    {
                        Value = bitReader.ReadBitDouble(),
                        Color = GeometryReader.ReadTrueColor()
                    };
                    val2.GradientColors.Add(item);
                }
                val2.Name = stringReader.ReadString();
            }
            double point3D = bitReader.ReadBitDouble();
            // Only the Z elevation is stored in the stream, so X and Y are set to zero.
            entity.ElevationPoint = new Point3D(0, 0, point3D);
            entity.ZAxis = bitReader.ReadVector3D();
            entity.Name = stringReader.ReadString();
            // The solid-fill flag is kept local because it later decides whether pattern data
            // follows.
            bool solidFill = bitReader.ReadBoolean();
            entity.Associative = bitReader.ReadBoolean();
            int num3 = bitReader.ReadBitLong();
            // Set when any path has the Derived bit. It controls whether a pixel size is read
            // after the pattern.
            bool has2DBoundaryPath = false;
            List<BoundaryPathBuilder> list = new List<BoundaryPathBuilder>();
            int num4 = 0;
            // Each boundary path reads its own geometry, then a bit long giving how many boundary
            // handles belong to it. num4 sums these counts, so declared counts of 2, 0 and 1 give
            // num4 = 3 handles to read at the end.
            for (int i = 0; i < num3; i++)
            {
                DxfHatch.BoundaryPath boundaryPath = new DxfHatch.BoundaryPath();
                entity.BoundaryPaths.Add(boundaryPath);
                boundaryPath.ReadBoundaryPath(this);
                if ((boundaryPath.Type & BoundaryPathType.Derived) != 0)
                {
                    has2DBoundaryPath = true;
                }

                BoundaryPathBuilder hatchBoundaryPathBuilder = new BoundaryPathBuilder(boundaryPath);
                hatchBoundaryPathBuilder.DeclaredCount = bitReader.ReadBitLong();
                num4 += hatchBoundaryPathBuilder.DeclaredCount;
                list.Add(hatchBoundaryPathBuilder);
                builder.Paths.Add(hatchBoundaryPathBuilder);
            }
            entity.HatchStyle = (HatchStyle)bitReader.ReadBitShort();
            entity.HatchPatternType = (HatchPatternType)(ushort)bitReader.ReadBitShort();
            // Pattern angle, scale, double flag and definition lines are present only for
            // non-solid hatches. CreateNewPattern runs before the definition lines are read into
            // the pattern.
            if (!solidFill)
            {
                entity.HatchPatternAngle = bitReader.ReadBitDouble();
                entity.Scale = bitReader.ReadBitDouble();
                entity.IsDouble = bitReader.ReadBoolean();
                entity.CreateNewPattern();
                entity.Pattern.ReadDefinitionLines(bitReader);
            }
            if (has2DBoundaryPath)
            {
                entity.PixelSize = bitReader.ReadBitDouble();
            }
            // Seed points are raw 2D points behind a bit-long count.
            int num5 = bitReader.ReadBitLong();
            for (int j = 0; j < num5; j++)
            {
                entity.SeedPoints.Add(bitReader.ReadRawPoint2D());
            }
            BoundaryPathBuilder hatchBoundaryPathBuilder2 = null;
            int num7 = 0;
            // Handles are spread over the paths in order. A new path is picked only when there is
            // none yet or the current one reports no remaining count. The scan resumes after the
            // last chosen path and skips paths declaring zero. With counts 2, 0 and 1, the first
            // pick is path 0; the next scan starts at index 1, skips path 1 and picks path 2.
            for (int i = 0; i < num4; i++)
            {
                if (hatchBoundaryPathBuilder2 == null || hatchBoundaryPathBuilder2.RemainingCount <= 0)
                {
                    for (int j = num7; j < list.Count; j++)
                    {
                        hatchBoundaryPathBuilder2 = list[j];
                        if (hatchBoundaryPathBuilder2.DeclaredCount > 0)
                        {
                            num7 = j + 1;
                            break;
                        }
                    }
                }
                hatchBoundaryPathBuilder2.AddBoundaryHandle(ReadHandleReference());
            }
        }

        /// <summary>
        /// Read an image entity.
        /// </summary>
        private void ReadImage()
        {
            DxfImage entity = new DxfImage();
            RasterImageBuilder builder = new RasterImageBuilder(entity);
            context.EntityBuilders.Add(builder);
            ReadEntity(builder);
            // Fields are read in fixed stream order, from the class version through the fade byte.
            entity.ClassVersion = bitReader.ReadBitLong();
            entity.InsertionPoint = bitReader.ReadPoint3D();
            entity.XAxis = bitReader.ReadVector3D();
            entity.YAxis = bitReader.ReadVector3D();
            entity.Size = new Size2D(bitReader.ReadRawDouble(), bitReader.ReadRawDouble());
            entity.ImageDisplayFlags = (ImageDisplayFlags)bitReader.ReadBitShort();
            entity.ClippingEnabled = bitReader.ReadBoolean();
            entity.Brightness = bitReader.ReadByte();
            entity.Contrast = bitReader.ReadByte();
            entity.Fade = bitReader.ReadByte();
            // ClipMode is present only for versions strictly after Dxf21, so Dxf21 itself does not
            // read it. A true flag means Inside.
            if (context.Version > DxfVersion.Dxf21)
            {
                entity.ClipMode = (bitReader.ReadBoolean() ? DxfRasterImage.ClipModes.Inside : DxfRasterImage.ClipModes.Outside);
            }
            // A boundary type of 1 is stored as exactly two raw points. Any other type is stored
            // as a bit-long count followed by that many points.
            if (bitReader.ReadBitShort() == 1)
            {
                entity.BoundaryVertices.Add(bitReader.ReadRawPoint2D());
                entity.BoundaryVertices.Add(bitReader.ReadRawPoint2D());
            }
            else
            {
                int num = bitReader.ReadBitLong();
                for (int i = 0; i < num; i++)
                {
                    entity.BoundaryVertices.Add(bitReader.ReadRawPoint2D());
                }
            }
            // The first handle is kept as the image definition. The second is read only to advance
            // the stream and is discarded.
            builder.ImageDefHandle = ReadHandleReference();
            ReadHandleReference();
        }

        /// <summary>
        /// Read a wipeout entity.
        /// </summary>
        private void ReadWipeout()
        {
            // The stream layout and builder are identical to the image reader: the same fields in
            // the same order, the same version-gated clip mode and the same two trailing handles.
            DxfWipeout entity = new DxfWipeout();
            RasterImageBuilder builder = new RasterImageBuilder(entity);
            context.EntityBuilders.Add(builder);
            ReadEntity(builder);
            entity.ClassVersion = bitReader.ReadBitLong();
            entity.InsertionPoint = bitReader.ReadPoint3D();
            entity.XAxis = bitReader.ReadVector3D();
            entity.YAxis = bitReader.ReadVector3D();
            entity.Size = new Size2D(bitReader.ReadRawDouble(), bitReader.ReadRawDouble());
            entity.ImageDisplayFlags = (ImageDisplayFlags)bitReader.ReadBitShort();
            entity.ClippingEnabled = bitReader.ReadBoolean();
            entity.Brightness = bitReader.ReadByte();
            entity.Contrast = bitReader.ReadByte();
            entity.Fade = bitReader.ReadByte();
            if (context.Version > DxfVersion.Dxf21)
            {
                entity.ClipMode = (bitReader.ReadBoolean() ? DxfRasterImage.ClipModes.Inside : DxfRasterImage.ClipModes.Outside);
            }
            if (bitReader.ReadBitShort() == 1)
            {
                entity.BoundaryVertices.Add(bitReader.ReadRawPoint2D());
                entity.BoundaryVertices.Add(bitReader.ReadRawPoint2D());
            }
            else
            {
                int num = bitReader.ReadBitLong();
                for (int i = 0; i < num; i++)
                {
                    entity.BoundaryVertices.Add(bitReader.ReadRawPoint2D());
                }
            }
            builder.ImageDefHandle = ReadHandleReference();
            ReadHandleReference();
        }

        /// <summary>
        /// Read a dictionary object.
        /// </summary>
        private void ReadDictionary2()
        {
            // The read is split into two phases. The header phase reads every entry name, and the
            // second phase reads the entry handles in the same order.
            DxfDictionary entity = new DxfDictionary();
            DictionaryBuilder builder = new DictionaryBuilder(entity);
            context.DictionaryBuilders.Add(builder);
            ReadDictionaryHeader(context.Version, entity, builder, out int itemCount, out DictionaryEntryBuilder[] entryBuilders);
            ReadDictionaryEntries(context.Version, entity, builder, itemCount, entryBuilders);
        }

        /// <summary>
        /// itemBuilders[i] matches the i-th name read here. ReadDictionaryEntries relies on this
        /// index order to attach each handle to its name.
        /// </summary>
        private void ReadDictionaryHeader(DxfVersion version, DxfDictionary dictionary, DictionaryBuilder builder, out int itemCount, out DictionaryEntryBuilder[] itemBuilders)
        {
            ReadNonEntityHeader(builder);
            itemCount = bitReader.ReadBitLong();
            // Dxf14 has one extra byte here, which is skipped. Versions before Dxf14 have neither
            // this byte nor the cloning fields below.
            if (version == DxfVersion.Dxf14)
            {
                bitReader.ReadByte();
            }
            // From Dxf15 on, a bit-short cloning mode and a byte follow. Any nonzero byte marks
            // the dictionary as a hard owner.
            if (version >= DxfVersion.Dxf15)
            {
                dictionary.DuplicateRecordCloning = (DuplicateRecordCloning)bitReader.ReadBitShort();
                byte b = bitReader.ReadByte();
                dictionary.HardOwner = (b != 0);
            }
            List<DictionaryEntryBuilder> entryBuilders = new List<DictionaryEntryBuilder>();
            // Entries are added to the dictionary with names only. Their object handles are filled
            // in by the second phase.
            for (int i = 0; i < itemCount; i++)
            {
                DxfDictionaryEntry dxfDictionaryEntry = new DxfDictionaryEntry();
                dxfDictionaryEntry.Name = stringReader.ReadString();
                DictionaryEntryBuilder dictionaryEntryBuilder = new DictionaryEntryBuilder(dictionary, dxfDictionaryEntry);
                entryBuilders.Add(dictionaryEntryBuilder);
                dictionary.Entries.Add(dxfDictionaryEntry);
            }
            itemBuilders = entryBuilders.ToArray();
        }

        private void ReadDictionaryEntries(DxfVersion version, DxfDictionary dictionary, DictionaryBuilder dictionaryBuilder, int itemCount, DictionaryEntryBuilder[] itemBuilders)
        {
            // Reads one handle per entry in the header's order. Each entry builder is also
            // registered in the context's group builders list.
            for (int i = 0; i < itemCount; i++)
            {
                DictionaryEntryBuilder dictionaryEntryBuilder = itemBuilders[i];
                dictionaryEntryBuilder.ObjectHandle = ReadHandleReference();
                context.GroupBuilders.Add(dictionaryEntryBuilder);
            }
        }

        /// <summary>
        /// Read a dictionary with default object.
        /// </summary>
        private void ReadDictionaryWithDefault()
        {
            DxfDictionaryWithDefault entity = new DxfDictionaryWithDefault();
            DefaultDictionaryBuilder builder = new DefaultDictionaryBuilder(entity);
            context.DictionaryBuilders.Add(builder);
            // The version is raised to at least Dxf15 for both phases. As a result, the cloning
            // mode and hard-owner byte are always read here and the Dxf14 byte never is.
            DxfVersion dxfVersion = (context.Version < DxfVersion.Dxf15) ? DxfVersion.Dxf15 : context.Version;
            ReadDictionaryHeader(dxfVersion, entity, builder, out int itemCount, out DictionaryEntryBuilder[] entryBuilders);
            ReadDictionaryEntries(dxfVersion, entity, builder, itemCount, entryBuilders);
            // The default object's handle follows the entry handles and is stored on the builder.
            builder.DefaultHandle = ReadHandleReference();
        }

        /// <summary>
        /// Creates an empty object of type T and reads it through its own builder via
        /// ReadHandledObject.
        /// </summary>
        private void ReadObject<T>() where T : DxfHandledObject, new()
        {
            T entity = new T();
            ReadHandledObject(entity);
        }

        /// <summary>
        /// Read a handled object through its own object builder.
        /// </summary>
        private void ReadHandledObject(DxfHandledObject entity)
        {
            // The object supplies its own builder for the DWG format and reads its own fields.
            HandledObjectBuilder objectBuilder = entity.CreateObjectBuilder(FileFormat.Dwg);
            try
            {
                entity.Read(this, objectBuilder);
                // The builder is registered only after a read succeeds, so a failed object leaves
                // no builder behind.
                context.EntityBuilders.Add(objectBuilder);
            }
            catch (DxfException)
            {
                // A DxfException is not rethrown. Instead it becomes an error message carrying the
                // object's full type name, and any existing reference to the object is set to
                // null.
                DxfMessage dxfMessage = new DxfMessage(DxfStatus.DxfReadError, Severity.Error);
                dxfMessage.Parameters.Add(StringLookup.GetString(75278), entity.GetType().FullName);
                context.Messages.Add(dxfMessage);
                if (entity.Reference != null)
                {
                    entity.Reference.Value = null;
                }
            }
        }

        private void ReadSortEntsTable()
        {
            // The builder is given the context message list in addition to the table it fills.
            SortEntsTableLinks sortEntsTableBuilder = new SortEntsTableLinks(new DxfSortEntsTable(), context.Messages);
            context.EntityBuilders.Add(sortEntsTableBuilder);
            ReadNonEntityHeader(sortEntsTableBuilder);
            // The entry count is read before the owner block handle, and the loop uses it
            // afterwards.
            int num = GeometryReader.ReadBitLong();
            sortEntsTableBuilder.OwnerBlockHandle = ReadHandleReference();
            for (int i = 0; i < num; i++)
            {
                // Each entry reads a raw handle first and then a handle reference. The pair stores
                // the reference first and the raw handle second, the opposite of the read order.
                ulong handleOrEntityReference = bitReader.ReadHandle();
                ulong value = ReadHandleReference();
                sortEntsTableBuilder.EntityHandlePairs.Add(new Pair<ulong>(value, handleOrEntityReference));
            }
        }

        /// <summary>
        /// Read spatial filter.
        /// </summary>
        private void ReadSpatialFilter()
        {
            DxfSpatialFilter entity = new DxfSpatialFilter();
            ObjectBuilder spatialFilterBuilder = new ObjectBuilder(entity);
            context.EntityBuilders.Add(spatialFilterBuilder);
            // The filter base reads only the common object header.
            ReadFilterBase(entity, spatialFilterBuilder);
            // The clip boundary count is a bit short used as a countdown, so zero or less adds no
            // points.
            for (int i = GeometryReader.ReadBitShort(); i > 0; i--)
            {
                entity.ClipBoundaryPoints.Add(GeometryReader.ReadRawPoint2D());
            }
            entity.ClipBoundaryPlaneNormal = GeometryReader.ReadVector3D();
            entity.ClipBoundaryPlaneOrigin = GeometryReader.ReadPoint3D();
            entity.ClipBoundaryDisplayEnabled = GeometryReader.ReadBitShort() != 0;
            // Each clipping plane distance is read only when its bit-short flag is nonzero.
            // Otherwise the property keeps its current value.
            if (GeometryReader.ReadBitShort() != 0)
            {
                entity.FrontClippingPlaneDistance = GeometryReader.ReadBitDouble();
            }
            if (GeometryReader.ReadBitShort() != 0)
            {
                entity.BackClippingPlaneDistance = GeometryReader.ReadBitDouble();
            }
            // Two sparse matrices follow, in this order: the inverse insertion transform, then the
            // clip boundary transform.
            entity.InverseInsertionTransform = ReadTransform();
            entity.ClipBoundaryTransform = ReadTransform();
        }

        /// <summary>
        /// Read matrix in the sparse way.
        /// </summary>
        private Matrix4D ReadTransform()
        {
            Matrix4D result = Matrix4D.Identity;
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    result[i, j] = GeometryReader.ReadBitDouble();
                }
            }
            return result;
        }

        /// <summary>
        /// A filter base has nothing beyond the non-entity header, so this is the only read.
        /// </summary>
        private void ReadFilterBase(DxfFilter entity, ObjectBuilder builder)
        {
            ReadNonEntityHeader(builder);
        }

        private void ReadField()
        {
            DxfField entity = new DxfField();
            FieldBuilder fieldBuilder = new FieldBuilder(entity);
            context.EntityBuilders.Add(fieldBuilder);
            ReadNonEntityHeader(fieldBuilder);
            entity.EvaluatorId = GeometryReader.ReadString();
            entity.FieldCode = GeometryReader.ReadString();
            // Child field handles and field object handles each come behind their own bit-long
            // count. Both sets are stored on the builder as raw handles.
            int num = GeometryReader.ReadBitLong();
            for (int i = 0; i < num; i++)
            {
                ulong value = ReadHandleReference();
                fieldBuilder.AddChildFieldHandle(value);
            }
            int num2 = GeometryReader.ReadBitLong();
            for (int i = 0; i < num2; i++)
            {
                ulong value = ReadHandleReference();
                fieldBuilder.AddFieldObjectHandle(value);
            }
            // The format string is present only before Dxf21.
            if (context.Version < DxfVersion.Dxf21)
            {
                entity.FormatString = GeometryReader.ReadString();
            }
            entity.EvalutationOptionFlags = (FieldEvaluationOptionFlags)GeometryReader.ReadBitLong();
            entity.FilingOptionFlags = (FilingOptionFlags)GeometryReader.ReadBitLong();
            entity.FieldStateFlags = (FieldStateFlags)GeometryReader.ReadBitLong();
            entity.EvaluationStatusFlags = (EvaluationStatusFlags)GeometryReader.ReadBitLong();
            entity.EvaluationErrorCode = GeometryReader.ReadBitLong();
            entity.EvaluationErrorMessage = GeometryReader.ReadString();
            // The main value is read into the entity's Value, and its builder is added to the
            // field builder's children.
            fieldBuilder.Children.Add(ReadDxfValue(entity.Value));
            // The key is not read from the stream. It is set from a string lookup.
            entity.Key = StringLookup.GetString(75272);
            entity.ValueString = GeometryReader.ReadString();
            // This bit long is read only to advance the stream and is discarded.
            GeometryReader.ReadBitLong();
            // Each extra value is stored as a key string followed by a full value. Every value's
            // builder joins the children, and the pair is added to Values under that key.
            int num3 = GeometryReader.ReadBitLong();
            for (int i = 0; i < num3; i++)
            {
                string key = GeometryReader.ReadString();
                DxfValue dxfValue = new DxfValue();
                fieldBuilder.Children.Add(ReadDxfValue(dxfValue));
                entity.Values.Add(key, dxfValue);
            }
        }

        /// <summary>
        /// Read a field list object.
        /// </summary>
        private void ReadFieldList()
        {
            DxfFieldList entity = new DxfFieldList();
            FieldListBuilder fieldListBuilder = new FieldListBuilder(entity);
            context.EntityBuilders.Add(fieldListBuilder);
            ReadNonEntityHeader(fieldListBuilder);
            // The handle count comes before the cacheable flag, so the two reads must stay in this
            // order.
            int num = GeometryReader.ReadBitLong();
            entity.IsCacheable = GeometryReader.ReadBoolean();
            for (int i = 0; i < num; i++)
            {
                fieldListBuilder.FieldHandles.Add(ReadHandleReference());
            }
        }

        /// <summary>
        /// Read ID buffer.
        /// </summary>
        private void ReadIdBuffer()
        {
            DxfIdBuffer entity = new DxfIdBuffer();
            IdBufferBuilder idBufferBuilder = new IdBufferBuilder(entity);
            context.EntityBuilders.Add(idBufferBuilder);
            ReadNonEntityHeader(idBufferBuilder);
            // The class version is a single byte, followed by a bit-long count of handles that are
            // collected on the builder.
            entity.ClassVersion = GeometryReader.ReadByte();
            int num = GeometryReader.ReadBitLong();
            for (int i = 0; i < num; i++)
            {
                idBufferBuilder.Handles.Add(ReadHandleReference());
            }
        }

        /// <summary>
        /// A placeholder has nothing after the non-entity header, so it only registers its builder
        /// and reads that header.
        /// </summary>
        private void ReadPlaceHolder()
        {
            ObjectBuilder builder = new ObjectBuilder(new DxfPlaceHolder());
            context.EntityBuilders.Add(builder);
            ReadNonEntityHeader(builder);
        }
    }
}

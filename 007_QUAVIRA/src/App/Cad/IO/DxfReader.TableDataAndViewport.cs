/*
 * Reads the table-data, table-content and viewport parts of a DXF drawing from the shared tag
 * reader, and holds the helpers that set up that reader. All readers work on `tagReader`, which
 * holds the current group code and value. `AdvanceToken` moves it to the next group. Each reader
 * is entered on the group that opens its block. It loops until a group 0, a closing 309 marker, or
 * a repeat of its opening subclass string. It writes values into model objects and registers
 * builders (with `documentBuilder` or a parent builder) so that handles can be resolved after
 * reading. `DetectBinaryHeader` must run before `CreateTokenReader`, since it sets the format
 * flags and the start offset that the reader uses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.DataStorage;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Math;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.IO
{
    /// <summary>
    /// Class for reading DXF files.
    /// </summary>
    public partial class DxfReader : IDisposable
    {
        /// <summary>
        /// Reads the list of data for a single table row, adding a builder for each of its cells.
        /// </summary>
        /// <param name="table_data_builder">the builder that collects the cell builders</param>
        /// <param name="row_builder">the builder of the row being read</param>
        /// <param name="table_row">the row object to fill while reading</param>
        void ReadTableRow
        (
          LinkedTableDataBuilder table_data_builder,
          RowBuilder row_builder,
          DxfTableRow table_row
        )
        {
            // Step past the group that opened the row, so the switch starts on the row's first
            // data group.
            AdvanceToken();
            bool done = false;
            // The loop ends on a group 0 or on the row's closing 309 marker. On the marker it
            // breaks before advancing, so the caller finds the reader still on that 309 group.
            while (tagReader.GroupCode != 0)
            {
                switch (tagReader.GroupCode)
                {
                    case 90:
                        // The value of this group is read and dropped. Nothing on the row depends
                        // on it.
                        _ = (int)tagReader.Value;
                        break;
                    case 300:
                        // Each cell marker takes the next pre-made cell from `row_builder`. The
                        // cell builder is registered in `References` before the cell is read, so
                        // both refer to the same cell object that `ReadTableCell` fills. Cells are
                        // handed out in the order their markers appear.
                        if ((string)tagReader.Value == StringLookup.GetString(94248))
                        {
                            DxfTableCell table_cell = row_builder.NextCell();
                            TableCellBuilder cell_builder = new TableCellBuilder(table_cell);
                            table_data_builder.References.Add(cell_builder);
                            ReadTableCell(table_data_builder, cell_builder, table_cell);
                        }
                        break;
                    case 309:
                        // `done` is reassigned on every 309 group, so a 309 carrying any other
                        // string leaves the loop running and is skipped.
                        done = (string)tagReader.Value == StringLookup.GetString(94227);
                        break;
                    case 91:
                        // Stores the row's own custom-data number. The named items come from the
                        // 301 block below.
                        table_row.CustomData = (int)tagReader.Value;
                        break;
                    case 301:
                        // A 301 with the custom-data marker reads the counted items into the row's
                        // collection. `ReadTableCustomData` leaves the reader on the last group it
                        // read, and the advance below moves past it.
                        if ((string)tagReader.Value == StringLookup.GetString(94220))
                        {
                            ReadTableCustomData(table_data_builder, table_row.CustomDataCollection);
                        }
                        break;
                }
                if (done)
                {
                    break;
                }
                // Advancing only after the switch means a nested reader that stops on its own last
                // group is stepped past here, not read again.
                AdvanceToken();
            }
        }
        
        /// <summary>
        /// Reads the cell style overrides of a table row.
        /// </summary>
        /// <param name="row_builder">the builder of the row being read</param>
        /// <param name="table_row">the row object to fill while reading</param>
        void ReadRowCellStyles
        (
          RowBuilder row_builder,
          DxfTableRow table_row
        )
        {
            // Step past the group that opened the block. From here the same loop pattern as the
            // row reader applies.
            AdvanceToken();
            bool done = false;
            while (tagReader.GroupCode != 0)
            {
                switch (tagReader.GroupCode)
                {
                    case 300:
                        // Only a 300 group with this marker starts a style read. The builder wraps
                        // the row's override collection, so `ReadCellContentStyle` writes directly
                        // into `table_row.CellStyleOverrides`.
                        if ((string)tagReader.Value == StringLookup.GetString(94705))
                        {
                            CellStyleBuilder style_builder = new CellStyleBuilder(table_row.CellStyleOverrides);
                            ReadCellContentStyle(style_builder);
                        }
                        break;
                    case 309:
                        // Two different closing strings both end this block. Any other 309 is
                        // skipped.
                        done = (string)tagReader.Value == StringLookup.GetString(94690) ||
                               (string)tagReader.Value == StringLookup.GetString(94674);
                        break;
                }
                if (done)
                {
                    break;
                }
                AdvanceToken();
            }
        }
        
        /// <summary>
        /// Reads the style id and height of a table row.
        /// </summary>
        /// <param name="row_builder">the builder of the row being read</param>
        /// <param name="table_row">the row object to fill while reading</param>
        void ReadRowProperties
        (
          RowBuilder row_builder,
          DxfTableRow table_row
        )
        {
            // Step past the opening group. Then collect the row's style id and height until the
            // closing marker.
            AdvanceToken();
            bool done = false;
            while (tagReader.GroupCode != 0)
            {
                switch (tagReader.GroupCode)
                {
                    case 90:
                        // The style id goes to the builder, not the row. The row itself only
                        // receives values read as plain numbers, such as the height below.
                        row_builder.StyleId = (int)tagReader.Value;
                        break;
                    case 40:
                        table_row.Height = (double)tagReader.Value;
                        break;
                    case 309:
                        done = (string)tagReader.Value == StringLookup.GetString(94664);
                        break;
                }
                if (done)
                {
                    break;
                }
                AdvanceToken();
            }
        }
        
        /// <summary>
        /// Reads a single table cell from the drawing file.
        /// </summary>
        /// <param name="table_data_builder">the builder that collects the child builders</param>
        /// <param name="cell_builder">the builder of the cell being read</param>
        /// <param name="table_cell">the cell object to fill while reading</param>
        void ReadTableCell
        (
          LinkedTableDataBuilder table_data_builder,
          TableCellBuilder cell_builder,
          DxfTableCell table_cell
        )
        {
            // Only group 1 markers are looked at in a cell. Every other group between the
            // sub-blocks is skipped by the advance at the end of the loop.
            AdvanceToken();
            bool done = false;
            while (tagReader.GroupCode != 0)
            {
                if (tagReader.GroupCode == 1)
                {
                    string marker = (string)tagReader.Value;
                    if (marker == StringLookup.GetString(94651))
                    {
                        // The properties block does not end the cell, so after it returns the loop
                        // advances and keeps looking for the next marker.
                        ReadCellProperties(table_data_builder, cell_builder, table_cell);
                    }
                    else if (marker == StringLookup.GetString(94594))
                    {
                        ReadCellStyle(table_data_builder, cell_builder, table_cell);
                    }
                    else if (marker == StringLookup.GetString(94565))
                    {
                        // The geometry block is the last part of a cell. `done` is set, so the
                        // loop breaks without advancing and leaves the reader where
                        // `ReadCellGeometry` stopped, for `ReadTableRow` to step past.
                        ReadCellGeometry(cell_builder, table_cell);
                        done = true;
                    }
                }
                if (done)
                {
                    break;
                }
                AdvanceToken();
            }
        }
        
        /// <summary>
        /// Reads a cell's property block: state flags, tooltip, custom data and the list of
        /// contents. It stops on the block's own 309 marker without advancing past it.
        /// </summary>
        void ReadCellProperties
        (
          LinkedTableDataBuilder table_data_builder,
          TableCellBuilder cell_builder,
          DxfTableCell table_cell
        )
        {
            AdvanceToken();
            bool done = false;
            while (tagReader.GroupCode != 0)
            {
                switch (tagReader.GroupCode)
                {
                    case 90:
                        // The raw integer is cast straight to the flags type, so every bit is
                        // kept, including bits the type has no name for.
                        table_cell.StateFlags = (TableCellStateFlags)(int)tagReader.Value;
                        break;
                    case 300:
                        table_cell.ToolTip = (string)tagReader.Value;
                        break;
                    case 91:
                        table_cell.CustomData = (int)tagReader.Value;
                        break;
                    case 301:
                        if ((string)tagReader.Value == StringLookup.GetString(94549))
                        {
                            ReadTableCustomData(table_data_builder, table_cell.CustomDataCollection);
                        }
                        break;
                    case 95:
                        // Group 95 is read and dropped, as are 340 and 93, 94 and 96 further down.
                        _ = (int)tagReader.Value;
                        break;
                    case 302:
                        if ((string)tagReader.Value == StringLookup.GetString(94537))
                        {
                            // Each 302 content marker creates one content object. Its builder is
                            // added to the cell builder's children before reading. The content is
                            // appended to `table_cell.Contents` only after `ReadCellContent`
                            // returns, so contents keep the order of their markers.
                            DxfTableCellContent cell_content = new DxfTableCellContent();
                            CellContentBuilder content_builder = new CellContentBuilder(cell_content);
                            cell_builder.Children.Add(content_builder);
                            ReadCellContent(table_data_builder, content_builder, cell_content);
                            table_cell.Contents.Add(cell_content);
                        }
                        break;
                    case 309:
                        // Only this closing string ends the properties block. The reader stays on
                        // it, and the advance in `ReadTableCell` moves past it.
                        done = (string)tagReader.Value == StringLookup.GetString(94513);
                        break;
                    case 340:
                        _ = (ulong)tagReader.Value;
                        break;
                    case 93:
                    case 94:
                    case 96:
                        _ = (int)tagReader.Value;
                        break;
                }
                if (done)
                {
                    break;
                }
                AdvanceToken();
            }
        }
        
        /// <summary>
        /// Reads the contents of a table cell.
        /// </summary>
        /// <param name="table_data_builder">the builder that collects the child builders</param>
        /// <param name="content_builder">the builder of the cell content being read</param>
        /// <param name="cell_content">the cell content object to fill while reading</param>
        void ReadCellContent
        (
          LinkedTableDataBuilder table_data_builder,
          CellContentBuilder content_builder,
          DxfTableCellContent cell_content
        )
        {
            // Reads one cell content: its attributes block, an optional value and its text format.
            // The text-format block is always the content's last part.
            AdvanceToken();
            bool done = false;
            while (tagReader.GroupCode != 0)
            {
                switch (tagReader.GroupCode)
                {
                    case 1:
                    {
                        string marker = (string)tagReader.Value;
                        if (marker == StringLookup.GetString(94505))
                        {
                            // The attributes block does not end the content. The loop advances
                            // past the group where it stopped and goes on.
                            ReadContentAttributes(table_data_builder, content_builder, cell_content);
                        }
                        else if (marker == StringLookup.GetString(94471))
                        {
                            ReadCellTextFormat(table_data_builder, content_builder, cell_content);
                            // After the text format the content is complete. Breaking without
                            // advancing leaves the reader on the group where `ReadCellTextFormat`
                            // stopped, for `ReadCellProperties` to step past.
                            done = true;
                        }
                        break;
                    }
                    case 300:
                        if ((string)tagReader.Value == StringLookup.GetString(94972))
                        {
                            // The value builder wraps the content's own value object. It is added
                            // to `ChildResolvers` only after `ReadCellValue` has filled it, so
                            // anything it still has to resolve is handled together with the table.
                            ValueBuilder value_builder = new ValueBuilder(cell_content.Value);
                            ReadCellValue(value_builder);
                            table_data_builder.ChildResolvers.Add(value_builder);
                        }
                        break;
                }
                if (done)
                {
                    break;
                }
                AdvanceToken();
            }
        }
        
        /// <summary>
        /// Reads a content's type, value, value handle and its list of attributes. Each attribute
        /// pairs a definition handle (330) with a text value (301), and a 92 group closes the
        /// attribute.
        /// </summary>
        void ReadContentAttributes
        (
          LinkedTableDataBuilder table_data_builder,
          CellContentBuilder content_builder,
          DxfTableCellContent cell_content
        )
        {
            AdvanceToken();
            bool done = false;
            // `attribute` and `attribute_link` hold the attribute being built. They stay null
            // between a closing 92 and the next 330 or 301.
            DxfTableAttribute attribute = null;
            TableAttributeLink attribute_link = null;
            while (tagReader.GroupCode != 0)
            {
                switch (tagReader.GroupCode)
                {
                    case 90:
                        // The content type decides what kind of content this is. It is cast from
                        // the raw integer, so unknown values are kept as they are.
                        cell_content.ContentType = (TableCellContentType)(int)tagReader.Value;
                        break;
                    case 91:
                        _ = (int)tagReader.Value;
                        break;
                    case 300:
                        if ((string)tagReader.Value == StringLookup.GetString(94950))
                        {
                            ValueBuilder value_builder = new ValueBuilder(cell_content.Value);
                            ReadCellValue(value_builder);
                            table_data_builder.ChildResolvers.Add(value_builder);
                        }
                        break;
                    case 340:
                        // The handle is stored on the builder rather than looked up now, so it can
                        // refer to an object that appears later in the file.
                        content_builder.ValueHandle = (ulong)tagReader.Value;
                        break;
                    case 309:
                        done = (string)tagReader.Value == StringLookup.GetString(94944);
                        break;
                    case 330:
                        // Either a 330 or a 301 may come first. Whichever arrives while no
                        // attribute is open creates the attribute, adds it to the content and
                        // binds a link to the builder. For example, 330 h, 301 "A", 92, 301 "B"
                        // gives two attributes: (h, "A") and ("B" with no handle set).
                        if (attribute == null)
                        {
                            attribute = new DxfTableAttribute();
                            cell_content.Attributes.Add(attribute);
                            attribute_link = new TableAttributeLink(attribute);
                            content_builder.BindAttribute(attribute_link);
                        }
                        // The definition handle is kept on the link, not on the attribute, so it
                        // can be resolved after all objects are read.
                        attribute_link.DefinitionHandle = (ulong)tagReader.Value;
                        break;
                    case 301:
                        if (attribute == null)
                        {
                            attribute = new DxfTableAttribute();
                            cell_content.Attributes.Add(attribute);
                            attribute_link = new TableAttributeLink(attribute);
                            content_builder.BindAttribute(attribute_link);
                        }
                        attribute.Value = (string)tagReader.Value;
                        break;
                    case 92:
                        _ = (int)tagReader.Value;
                        // Group 92 closes the current attribute, so the next 330 or 301 starts a
                        // new one even if the previous attribute lacked a field.
                        attribute = null;
                        attribute_link = null;
                        break;
                }
                if (done)
                {
                    break;
                }
                AdvanceToken();
            }
        }
        
        /// <summary>
        /// Reads the content's format flags and its value format. It stops on the block's closing
        /// 309 marker.
        /// </summary>
        void ReadCellTextFormat
        (
          LinkedTableDataBuilder table_data_builder,
          CellContentBuilder content_builder,
          DxfTableCellContent cell_content
        )
        {
            AdvanceToken();
            bool done = false;
            while (tagReader.GroupCode != 0)
            {
                switch (tagReader.GroupCode)
                {
                    case 170:
                        // The flags are stored on the content's format object. `ReadCellFormat`
                        // below may fill that same object.
                        cell_content.Format.Flags = (short)tagReader.Value;
                        break;
                    case 300:
                        if ((string)tagReader.Value == StringLookup.GetString(94928))
                        {
                            // The format is read only when the group right after the 300 marker is
                            // group 1 with the second marker. If it is anything else, that group
                            // is not passed to the switch, and the advance at the end of the loop
                            // skips it.
                            AdvanceToken();
                            if (tagReader.GroupCode == 1 && (string)tagReader.Value == StringLookup.GetString(94912))
                            {
                                ValueFormatBuilder format_builder = new ValueFormatBuilder(cell_content.Format);
                                ReadCellFormat(format_builder);
                                // The format builder wraps `cell_content.Format`. It joins
                                // `ChildResolvers` after the read, like the value builders.
                                table_data_builder.ChildResolvers.Add(format_builder);
                            }
                        }
                        break;
                    case 309:
                        done = (string)tagReader.Value == StringLookup.GetString(94908);
                        break;
                }
                if (done)
                {
                    break;
                }
                AdvanceToken();
            }
        }
        
        /// <summary>
        /// Reads the style block of one cell into the cell's override collection. It stops on the
        /// block's closing marker.
        /// </summary>
        void ReadCellStyle
        (
          LinkedTableDataBuilder table_data_builder,
          TableCellBuilder cell_builder,
          DxfTableCell table_cell
        )
        {
            AdvanceToken();
            bool done = false;
            while (tagReader.GroupCode != 0)
            {
                switch (tagReader.GroupCode)
                {
                    case 300:
                        if ((string)tagReader.Value == StringLookup.GetString(94867))
                        {
                            CellStyleBuilder style_builder = new CellStyleBuilder(table_cell.CellStyleOverrides);
                            // This call goes to the one-argument overload, which reads the style
                            // itself.
                            ReadCellStyle(style_builder);
                            table_data_builder.ChildResolvers.Add(style_builder);
                            // `continue` skips the advance below, so the group on which the style
                            // read stopped is examined by this switch instead of being skipped. A
                            // closing 309 there still ends the block.
                            continue;
                        }
                        break;
                    case 309:
                        done = (string)tagReader.Value == StringLookup.GetString(94851);
                        break;
                }
                if (done)
                {
                    break;
                }
                AdvanceToken();
            }
        }
        
        /// <summary>
        /// Reads a cell's geometry block: style id, two alternating integer values, width, height,
        /// content handle and flags.
        /// </summary>
        void ReadCellGeometry
        (
          TableCellBuilder cell_builder,
          DxfTableCell table_cell
        )
        {
            AdvanceToken();
            bool done = false;
            // `first` chooses which geometry field the next 91 group fills. It flips on each 91.
            bool first = true;
            while (tagReader.GroupCode != 0)
            {
                switch (tagReader.GroupCode)
                {
                    case 90:
                        cell_builder.StyleId = (int)tagReader.Value;
                        break;
                    case 91:
                        // The 91 groups alternate targets. The first, third and fifth go to
                        // `FirstGeometryValue`; the second and fourth go to `SecondGeometryValue`.
                        // So with three 91 groups (1, 2, 3), First ends as 3 and Second as 2.
                        if (first)
                        {
                            table_cell.FirstGeometryValue = (int)tagReader.Value;
                        }
                        else
                        {
                            table_cell.SecondGeometryValue = (int)tagReader.Value;
                        }
                        first = !first;
                        break;
                    case 40:
                        table_cell.GeometryWidth = (double)tagReader.Value;
                        break;
                    case 41:
                        table_cell.GeometryHeight = (double)tagReader.Value;
                        break;
                    case 330:
                        // The content handle is kept on the builder for later resolution. The cell
                        // only receives the plain numbers.
                        cell_builder.ContentHandle = (ulong)tagReader.Value;
                        break;
                    case 92:
                        table_cell.GeometryFlags = (int)tagReader.Value;
                        break;
                    case 309:
                        done = (string)tagReader.Value == StringLookup.GetString(94840);
                        break;
                }
                if (done)
                {
                    break;
                }
                AdvanceToken();
            }
        }
        
        /// <summary>
        /// Reads a formatted table-data object: merged ranges, the linked table, and the linked
        /// data. Each part is selected by the subclass marker the reader is on. The builder is
        /// registered with `documentBuilder` and given extension data before any group is read.
        /// </summary>
        void ReadFormattedTableData
        (
            DxfFormattedTableData table
        )
        {
            LinkedTableDataBuilder builder = new LinkedTableDataBuilder(table);
            documentBuilder.EntityBuilders.Add(builder);
            table.AllocateExtensionData(this, builder);
            // Each pass must start on a group 100. Every sub-reader returns on the next subclass
            // group or a group 0. Any other group here throws `DxfException`.
            while (tagReader.GroupCode != 0)
            {
                if (tagReader.GroupCode != 100)
                {
                    throw new DxfException(StringLookup.GetString(94752));
                }
                string subclass = (string)tagReader.Value;
                if (subclass == StringLookup.GetString(94826))
                {
                    ReadMergedCellRanges(builder, table);
                }
                else if (subclass == StringLookup.GetString(94787))
                {
                    ReadLinkedTableEntries(builder, table);
                }
                else if (subclass == StringLookup.GetString(94783))
                {
                    ReadLinkedDataEntries(builder, table);
                }
                else
                {
                    // An unknown subclass is stepped over by one group only. If the group after it
                    // is neither a 100 nor a 0, the next pass throws.
                    AdvanceToken();
                }
            }
        }
        
        /// <summary>
        /// Reads the linked data subclass (the reader is on its marker): the name (1) and the
        /// description (300), up to the next subclass marker.
        /// </summary>
        void ReadLinkedDataEntries
        (
            LinkedTableDataBuilder builder,
            DxfLinkedData data
        )
        {
            // The opening marker string is saved before advancing. The loop runs until
            // `TryMatchString` accepts that same string.
            string marker = (string)tagReader.Value;
            AdvanceToken();
            while (!TryMatchString(marker))
            {
                switch (tagReader.GroupCode)
                {
                    case 1:
                        data.Name = (string)tagReader.Value;
                        break;
                    case 300:
                        data.Description = (string)tagReader.Value;
                        break;
                }
                AdvanceToken();
            }
        }

        /// <summary>
        /// Reads the linked table subclass (the reader is on its marker): the column count (90)
        /// adds the columns, and after the row count (91) each block that opens with a group 1 is
        /// a row, read by ReadTableRow into a row of one cell per column.
        /// </summary>
        void ReadLinkedTableEntries
        (
            LinkedTableDataBuilder builder,
            DxfLinkedTableData table
        )
        {
            // Remembers the subclass marker and walks the groups until `TryMatchString` accepts it
            // again. Each row read in between leaves the reader on its last group, and the advance
            // at the end of the loop steps past it.
            string marker = (string)tagReader.Value;
            int columnCount = 0;
            int rowsLeft = 0;
            AdvanceToken();
            while (!TryMatchString(marker))
            {
                switch (tagReader.GroupCode)
                {
                    case 90:
                        // Columns are created only once, from the first non-zero 90. A later 90 is
                        // ignored. For example, 90 = 3 adds three columns, each with a
                        // `ColumnBuilder` in `Entries`. A first 90 of 0 lets a later 90 still set
                        // the count.
                        if (columnCount == 0)
                        {
                            columnCount = (int)tagReader.Value;
                            for (int i = 0; i < columnCount; i++)
                            {
                                DxfTableColumn column = new DxfTableColumn();
                                builder.Entries.Add(new ColumnBuilder(column));
                                table.Columns.Add(column);
                            }
                        }
                        break;
                    case 91:
                        // Sets how many row blocks are still expected. A later 91 resets the count
                        // instead of adding to it.
                        rowsLeft = (int)tagReader.Value;
                        break;
                    case 1:
                        // A group 1 starts a row only while `rowsLeft` is above zero. With 91 = 2
                        // followed by three group-1 blocks, only the first two become rows; the
                        // third is skipped like any other group.
                        if (rowsLeft > 0)
                        {
                            rowsLeft--;
                            DxfTableRow row = new DxfTableRow();
                            for (int i = 0; i < columnCount; i++)
                            {
                                // The row is filled with one empty cell per column before reading,
                                // because `ReadTableRow` takes cells in turn through
                                // `row_builder.NextCell()`.
                                row.Cells.Add(new DxfTableCell());
                            }
                            RowBuilder rowBuilder = new RowBuilder(row);
                            // The row is registered with the builder and added to the table before
                            // it is read, so rows keep the order they appear in the file.
                            builder.Records.Add(rowBuilder);
                            table.Rows.Add(row);
                            ReadTableRow(builder, rowBuilder, row);
                        }
                        break;
                }
                AdvanceToken();
            }
        }

        /// <summary>
        /// Reads the custom data items of a row or cell (the reader is on the group that opens
        /// them): their count (90), then for each its name (300) and its value, whose handles are
        /// resolved with the table. The reader is left on the last group read.
        /// </summary>
        void ReadTableCustomData
        (
            LinkedTableDataBuilder builder,
            List<DxfTableCustomData> customDataCollection
        )
        {
            // Steps from the opening group to the count. If that group is not a 90, the count is
            // 0, nothing is read, and the reader stays on that group.
            AdvanceToken();
            int count = tagReader.GroupCode == 90 ? (int)tagReader.Value : 0;
            for (int i = 0; i < count; i++)
            {
                // Each item starts by advancing one group. A 300 there gives the item's name.
                // Otherwise the name stays unset and the value read starts from that group.
                AdvanceToken();
                DxfTableCustomData customData = new DxfTableCustomData();
                if (tagReader.GroupCode == 300)
                {
                    customData.Name = (string)tagReader.Value;
                }
                // The value builder wraps the item's own value object. It goes into the table
                // builder's `ChildResolvers` after the read, and the item is added to the
                // collection last. With a count of 2 the collection gains two items, in file
                // order.
                ValueBuilder valueBuilder = new ValueBuilder(customData.Value);
                ReadCellValue(valueBuilder);
                builder.ChildResolvers.Add(valueBuilder);
                customDataCollection.Add(customData);
            }
        }

        /// <summary>
        /// Reads the merged-cell-range block. It checks that the reader is on the block's marker,
        /// then reads groups until `TryMatchString` accepts the same marker.
        /// </summary>
        void ReadMergedCellRanges
        (
            ObjectBuilder builder,
            DxfFormattedTableData table
        )
        {
            // `merged_cell_range` is passed by reference, so a range that has only some of its
            // corners set is continued by the next call.
            DxfTableCellRange merged_cell_range = null;
            ExpectString(StringLookup.GetString(94726));
            AdvanceToken();
            while (!TryMatchString(StringLookup.GetString(94726)))
            {
                // `TryReadMergedRange` returns false only when the common-group reader did not
                // take the group. That group is then skipped here.
                if (!TryReadMergedRange(builder, table, ref merged_cell_range))
                {
                    AdvanceToken();
                }
            }
        }
        
        /// <summary>
        /// Handles one group of the merged-range block. It returns true when the group was handled
        /// and the reader already moved on, and false when the caller must skip it.
        /// </summary>
        bool TryReadMergedRange
        (
            ObjectBuilder builder,
            DxfFormattedTableData table,
            ref DxfTableCellRange merged_cell_range
        )
        {
            switch (tagReader.GroupCode)
            {
                case 90:
                    _ = (int)tagReader.Value;
                    break;
                case 91:
                    // Any corner group opens a new range if none is open, so the corners may come
                    // in any order. The range is added to the table when opened, not when
                    // complete.
                    if (merged_cell_range == null)
                    {
                        merged_cell_range = new DxfTableCellRange();
                        table.MergedCellRanges.Add(merged_cell_range);
                    }
                    merged_cell_range.TopRowIndex = (int)tagReader.Value;
                    break;
                case 92:
                    if (merged_cell_range == null)
                    {
                        merged_cell_range = new DxfTableCellRange();
                        table.MergedCellRanges.Add(merged_cell_range);
                    }
                    merged_cell_range.LeftColumnIndex = (int)tagReader.Value;
                    break;
                case 93:
                    if (merged_cell_range == null)
                    {
                        merged_cell_range = new DxfTableCellRange();
                        table.MergedCellRanges.Add(merged_cell_range);
                    }
                    merged_cell_range.BottomRowIndex = (int)tagReader.Value;
                    break;
                case 94:
                    if (merged_cell_range == null)
                    {
                        merged_cell_range = new DxfTableCellRange();
                        table.MergedCellRanges.Add(merged_cell_range);
                    }
                    // The right-column group closes the range. For example, 91 = 1, 92 = 0, 93 =
                    // 2, 94 = 3 gives one range covering rows 1 to 2 and columns 0 to 3. The next
                    // corner group then starts a new range.
                    merged_cell_range.RightColumnIndex = (int)tagReader.Value;
                    merged_cell_range = null;
                    break;
                case 300:
                    if ((string)tagReader.Value == StringLookup.GetString(95227))
                    {
                        ReadCellStyle(new CellStyleBuilder(table.CellStyleOverrides));
                        // Returns without advancing. The reader stays where the style read
                        // stopped, and that group is examined on the next pass.
                        return true;
                    }
                    break;
                default:
                    // All other groups go to the table's common-group reader. Its result tells the
                    // loop whether to skip the group.
                    return table.TryReadCommonGroup(this, builder);
            }
            // Each value handled in the switch is consumed here. That is why these cases return
            // true.
            AdvanceToken();
            return true;
        }
        
        /// <summary>
        /// Reads a table-content object. It works like `ReadFormattedTableData` but first handles
        /// the content subclass. `TableContentBuilder` and `DxfTableContent` are passed to the
        /// shared readers, so they are accepted wherever the linked-table builder and object types
        /// are expected.
        /// </summary>
        void ReadTableContent
        (
            DxfTableContent table
        )
        {
            TableContentBuilder builder = new TableContentBuilder(table);
            documentBuilder.EntityBuilders.Add(builder);
            table.AllocateExtensionData(this, builder);
            while (tagReader.GroupCode != 0)
            {
                if (tagReader.GroupCode != 100)
                {
                    // As with formatted table data, each pass must be on a group 100. Any other
                    // group throws.
                    throw new DxfException(StringLookup.GetString(95131));
                }
                string subclass = (string)tagReader.Value;
                if (subclass == StringLookup.GetString(95215))
                {
                    ReadTableContentBlock(builder, table);
                }
                else if (subclass == StringLookup.GetString(95198))
                {
                    ReadMergedCellRanges(builder, table);
                }
                else if (subclass == StringLookup.GetString(95159))
                {
                    ReadLinkedTableEntries(builder, table);
                }
                else if (subclass == StringLookup.GetString(95146))
                {
                    ReadLinkedDataEntries(builder, table);
                }
                else
                {
                    AdvanceToken();
                }
            }
        }
        
        /// <summary>
        /// Reads the table-content subclass, whose only own group is the table style handle. It
        /// loops until `TryMatchString` accepts the opening marker again.
        /// </summary>
        void ReadTableContentBlock
        (
            TableContentBuilder builder,
            DxfTableContent table
        )
        {
            ExpectString(StringLookup.GetString(95089));
            AdvanceToken();
            while (!TryMatchString(StringLookup.GetString(95089)))
            {
                if (!TryReadTableContentItem(builder, table))
                {
                    AdvanceToken();
                }
            }
        }
        
        bool TryReadTableContentItem
        (
            TableContentBuilder builder,
            DxfTableContent table
        )
        {
            // Groups other than 340 go to the table's common-group reader. When it returns false,
            // the caller skips the group.
            if (tagReader.GroupCode != 340)
            {
                return table.TryReadCommonGroup(this, builder);
            }
            // The style handle is stored for later resolution rather than looked up here.
            builder.StyleHandle = (ulong)tagReader.Value;
            AdvanceToken();
            return true;
        }
        
        void ReadDataStorage()
        {
            // Steps past the opening group. The serializer then reads the whole storage section
            // through this reader, and its result becomes the document's storage.
            AdvanceToken();
            DocumentData.DwgModelSerializer serializer = new DocumentData.DwgModelSerializer();
            DocumentData data;
            serializer.ReadDxf(out data, this);
            documentBuilder.Storage = data;
        }
        
        /// <summary>
        /// Reads a viewport entity. Plain groups go to `TryReadViewportCore`, one subclass to
        /// `ReadViewportExtras`, another to `ReadSubEntity`, and any other subclass group is
        /// stepped over. The builder is registered with `documentBuilder` before reading.
        /// </summary>
        void ReadViewportEntity
        (
            DxfViewport viewport
        )
        {
            ViewportBuilder builder = new ViewportBuilder(viewport);
            documentBuilder.BlockRecordBuilders.Add(builder);
            AdvanceToken();
            while (tagReader.GroupCode != 0)
            {
                if (tagReader.GroupCode == 100)
                {
                    string subclass = (string)tagReader.Value;
                    if (subclass == StringLookup.GetString(95072))
                    {
                        ReadViewportExtras(builder, viewport);
                    }
                    else if (subclass == StringLookup.GetString(95059))
                    {
                        ReadSubEntity(builder);
                    }
                    else
                    {
                        AdvanceToken();
                    }
                }
                else if (!TryReadViewportCore(builder, viewport))
                {
                    AdvanceToken();
                }
            }
        }
        
        void ReadViewportExtras
        (
            ViewportBuilder builder,
            DxfViewport viewport
        )
        {
            // Checks for the subclass marker and reads groups with `TryReadViewportCore` until
            // `TryMatchString` accepts the same marker.
            ExpectString(StringLookup.GetString(95064));
            AdvanceToken();
            while (!TryMatchString(StringLookup.GetString(95064)))
            {
                if (!TryReadViewportCore(builder, viewport))
                {
                    AdvanceToken();
                }
            }
        }
        
        /// <summary>
        /// Reads one viewport-entity group: centre, size, and the two numbers kept on the builder.
        /// It returns false when neither this method nor the common reader took the group.
        /// </summary>
        bool TryReadViewportCore
        (
            ViewportBuilder builder,
            DxfViewport viewport
        )
        {
            Point3D center;
            Size2D size;
            switch (tagReader.GroupCode)
            {
                case 10:
                    // Each coordinate is read into a local copy of the current centre, changed,
                    // and assigned back whole. The other coordinates keep what earlier groups set,
                    // so 10 = 5 and then 20 = 7 give centre (5, 7, previous Z).
                    center = viewport.Center;
                    center.X = (double)tagReader.Value;
                    viewport.Center = center;
                    break;
                case 20:
                    center = viewport.Center;
                    center.Y = (double)tagReader.Value;
                    viewport.Center = center;
                    break;
                case 30:
                    center = viewport.Center;
                    center.Z = (double)tagReader.Value;
                    viewport.Center = center;
                    break;
                case 40:
                    size = viewport.Size;
                    size.X = (double)tagReader.Value;
                    viewport.Size = size;
                    break;
                case 41:
                    size = viewport.Size;
                    size.Y = (double)tagReader.Value;
                    viewport.Size = size;
                    break;
                case 68:
                    // This group is parsed from its text with the invariant culture instead of
                    // being cast. `short.Parse` throws if the text is not a whole number in the
                    // short range.
                    builder.Order = short.Parse(tagReader.StringValue, CultureInfo.InvariantCulture);
                    break;
                case 69:
                    builder.Number = (short)tagReader.Value;
                    break;
                default:
                    // Unknown groups go to the common-group reader. Its result decides whether the
                    // caller skips the group.
                    return TryReadCommonGroup(builder);
            }
            AdvanceToken();
            return true;
        }
        
        /// <summary>
        /// Reads the viewport table record. It has the same layout as `ReadViewportEntity`, but
        /// uses `TryReadViewportDetail` for the much larger set of view, snap, grid, UCS and
        /// lighting groups.
        /// </summary>
        void ReadViewportBlocks
        (
            DxfViewport viewport
        )
        {
            ViewportBuilder builder = new ViewportBuilder(viewport);
            documentBuilder.BlockRecordBuilders.Add(builder);
            AdvanceToken();
            while (tagReader.GroupCode != 0)
            {
                if (tagReader.GroupCode == 100)
                {
                    string subclass = (string)tagReader.Value;
                    if (subclass == StringLookup.GetString(95051))
                    {
                        ReadViewportSubBlock(builder, viewport);
                    }
                    else if (subclass == StringLookup.GetString(95038))
                    {
                        ReadSubEntity(builder);
                    }
                    else
                    {
                        AdvanceToken();
                    }
                }
                else if (!TryReadViewportDetail(builder, viewport))
                {
                    AdvanceToken();
                }
            }
        }
        
        void ReadViewportSubBlock
        (
            ViewportBuilder builder,
            DxfViewport viewport
        )
        {
            // Checks for the subclass marker and reads groups with `TryReadViewportDetail` until
            // `TryMatchString` accepts the same marker.
            ExpectString(StringLookup.GetString(95011));
            AdvanceToken();
            while (!TryMatchString(StringLookup.GetString(95011)))
            {
                if (!TryReadViewportDetail(builder, viewport))
                {
                    AdvanceToken();
                }
            }
        }
        
        /// <summary>
        /// Reads one viewport-record group into the viewport or its builder. Values that need other
        /// objects are resolved now (frozen layers, UCS), queued (340), or handed to
        /// `documentBuilder` with a callback (348, 361).
        /// </summary>
        bool TryReadViewportDetail
        (
            ViewportBuilder builder,
            DxfViewport viewport
        )
        {
            // A new binder is made on each call and points at this viewport. Its methods are the
            // callbacks used for the visual style and the sun below.
            ViewportBinder links = new ViewportBinder();
            links.Viewport = viewport;
            Point3D point3;
            Point2D point2;
            Vector3D vector3;
            Vector2D vector2;
            Size2D size;
            switch (tagReader.GroupCode)
            {
                case 10:
                    point3 = viewport.Center;
                    point3.X = (double)tagReader.Value;
                    viewport.Center = point3;
                    break;
                case 20:
                    point3 = viewport.Center;
                    point3.Y = (double)tagReader.Value;
                    viewport.Center = point3;
                    break;
                case 30:
                    point3 = viewport.Center;
                    point3.Z = (double)tagReader.Value;
                    viewport.Center = point3;
                    break;
                case 40:
                    size = viewport.Size;
                    size.X = (double)tagReader.Value;
                    viewport.Size = size;
                    break;
                case 41:
                    size = viewport.Size;
                    size.Y = (double)tagReader.Value;
                    viewport.Size = size;
                    break;
                case 61:
                    viewport.MajorGridLineFrequency = (short)tagReader.Value;
                    break;
                case 68:
                    builder.Order = short.Parse(tagReader.StringValue, CultureInfo.InvariantCulture);
                    break;
                case 69:
                    builder.Number = (short)tagReader.Value;
                    break;
                case 12:
                    point2 = viewport.ViewCenter;
                    point2.X = (double)tagReader.Value;
                    viewport.ViewCenter = point2;
                    break;
                case 22:
                    point2 = viewport.ViewCenter;
                    point2.Y = (double)tagReader.Value;
                    viewport.ViewCenter = point2;
                    break;
                case 13:
                    point2 = viewport.SnapBasePoint;
                    point2.X = (double)tagReader.Value;
                    viewport.SnapBasePoint = point2;
                    break;
                case 23:
                    point2 = viewport.SnapBasePoint;
                    point2.Y = (double)tagReader.Value;
                    viewport.SnapBasePoint = point2;
                    break;
                case 14:
                    vector2 = viewport.SnapSpacing;
                    vector2.X = (double)tagReader.Value;
                    viewport.SnapSpacing = vector2;
                    break;
                case 24:
                    vector2 = viewport.SnapSpacing;
                    vector2.Y = (double)tagReader.Value;
                    viewport.SnapSpacing = vector2;
                    break;
                case 15:
                    vector2 = viewport.GridSpacing;
                    vector2.X = (double)tagReader.Value;
                    viewport.GridSpacing = vector2;
                    break;
                case 25:
                    vector2 = viewport.GridSpacing;
                    vector2.Y = (double)tagReader.Value;
                    viewport.GridSpacing = vector2;
                    break;
                case 16:
                    vector3 = viewport.Direction;
                    vector3.X = (double)tagReader.Value;
                    viewport.Direction = vector3;
                    break;
                case 26:
                    vector3 = viewport.Direction;
                    vector3.Y = (double)tagReader.Value;
                    viewport.Direction = vector3;
                    break;
                case 36:
                    vector3 = viewport.Direction;
                    vector3.Z = (double)tagReader.Value;
                    viewport.Direction = vector3;
                    break;
                case 17:
                    point3 = viewport.Target;
                    point3.X = (double)tagReader.Value;
                    viewport.Target = point3;
                    break;
                case 27:
                    point3 = viewport.Target;
                    point3.Y = (double)tagReader.Value;
                    viewport.Target = point3;
                    break;
                case 37:
                    point3 = viewport.Target;
                    point3.Z = (double)tagReader.Value;
                    viewport.Target = point3;
                    break;
                case 42:
                    viewport.LensLength = (double)tagReader.Value;
                    break;
                case 43:
                    viewport.FrontClipPlaneZValue = (double)tagReader.Value;
                    break;
                case 44:
                    viewport.BackClipPlaneZValue = (double)tagReader.Value;
                    break;
                case 45:
                    viewport.ViewHeight = (double)tagReader.Value;
                    break;
                case 50:
                    // Angles are stored in radians. A file value of 90 degrees becomes 90 × π /
                    // 180 ≈ 1.5708.
                    viewport.SnapAngle = (double)tagReader.Value * (System.Math.PI / 180.0);
                    break;
                case 51:
                    viewport.TwistAngle = (double)tagReader.Value * (System.Math.PI / 180.0);
                    break;
                case 72:
                    viewport.CircleZoomPercentage = (short)tagReader.Value;
                    break;
                case 331:
                case 341:
                {
                    // Frozen-layer handles are looked up right away, so only layers already read
                    // can be found. When the handle is not found, a warning with the handle is
                    // recorded and nothing is added. When it is found but is not a layer, an error
                    // naming both types is recorded instead.
                    ulong handle = (ulong)tagReader.Value;
                    DxfHandledObject handled_object = FindHandledObject(handle);
                    if (handled_object == null)
                    {
                        DxfMessage message = new DxfMessage(DxfStatus.UnresolvedReference, Severity.Warning);
                        message.Parameters.Add(StringLookup.GetString(94998), StringLookup.GetString(94993));
                        message.Parameters.Add(StringLookup.GetString(95000), handle);
                        messages.Add(message);
                    }
                    else if (handled_object is DxfLayer layer)
                    {
                        viewport.FrozenLayers.Add(layer);
                    }
                    else
                    {
                        DxfMessage message = new DxfMessage(DxfStatus.WrongType, Severity.Error);
                        message.Parameters.Add(StringLookup.GetString(95000), handle);
                        message.Parameters.Add(StringLookup.GetString(94998), handled_object.GetType());
                        message.Parameters.Add(StringLookup.GetString(94977), typeof(DxfLayer));
                        messages.Add(message);
                    }
                    break;
                }
                case 90:
                    viewport.StatusFlags = (ViewportStatusFlags)(int)tagReader.Value;
                    break;
                case 340:
                {
                    ulong handle = (ulong)tagReader.Value;
                    // The 340 handle is queued with its viewport in `pendingViewportHandles`
                    // rather than looked up here.
                    pendingViewportHandles.Add(new(links.Viewport, handle));
                    break;
                }
                case 1:
                    viewport.PlotStyleSheetName = (string)tagReader.Value;
                    break;
                case 281:
                    viewport.RenderMode = (RenderMode)(byte)tagReader.Value;
                    break;
                case 71:
                    // Only the value 1 turns this setting on. A 0, a 2 or any other value turns it
                    // off.
                    viewport.UcsPerViewport = (short)tagReader.Value == 1;
                    break;
                case 74:
                    viewport.DisplayUcsIcon = (short)tagReader.Value == 1;
                    break;
                case 110:
                    // UCS origin and axis groups change `viewport.Ucs`, whichever object it holds
                    // at that moment. A 345 or 346 group that replaces it comes after or before
                    // them according to file order.
                    point3 = viewport.Ucs.Origin;
                    point3.X = (double)tagReader.Value;
                    viewport.Ucs.Origin = point3;
                    break;
                case 120:
                    point3 = viewport.Ucs.Origin;
                    point3.Y = (double)tagReader.Value;
                    viewport.Ucs.Origin = point3;
                    break;
                case 130:
                    point3 = viewport.Ucs.Origin;
                    point3.Z = (double)tagReader.Value;
                    viewport.Ucs.Origin = point3;
                    break;
                case 111:
                    vector3 = viewport.Ucs.XAxis;
                    vector3.X = (double)tagReader.Value;
                    viewport.Ucs.XAxis = vector3;
                    break;
                case 121:
                    vector3 = viewport.Ucs.XAxis;
                    vector3.Y = (double)tagReader.Value;
                    viewport.Ucs.XAxis = vector3;
                    break;
                case 131:
                    vector3 = viewport.Ucs.XAxis;
                    vector3.Z = (double)tagReader.Value;
                    viewport.Ucs.XAxis = vector3;
                    break;
                case 112:
                    vector3 = viewport.Ucs.YAxis;
                    vector3.X = (double)tagReader.Value;
                    viewport.Ucs.YAxis = vector3;
                    break;
                case 122:
                    vector3 = viewport.Ucs.YAxis;
                    vector3.Y = (double)tagReader.Value;
                    viewport.Ucs.YAxis = vector3;
                    break;
                case 132:
                    vector3 = viewport.Ucs.YAxis;
                    vector3.Z = (double)tagReader.Value;
                    viewport.Ucs.YAxis = vector3;
                    break;
                case 345:
                case 346:
                {
                    ulong handle = (ulong)tagReader.Value;
                    // A zero handle is ignored. When the lookup returns null, the current `Ucs` is
                    // kept.
                    if (handle != 0ul)
                    {
                        DxfUcs ucs = FindHandledObject2<DxfUcs>(handle);
                        if (ucs != null)
                        {
                            viewport.Ucs = ucs;
                        }
                    }
                    break;
                }
                case 79:
                    // The short is turned into an unsigned value before the enum cast, so a stored
                    // −1 becomes 65535.
                    viewport.UcsOrthographicType = (OrthographicType)(ushort)(short)tagReader.Value;
                    break;
                case 146:
                    viewport.Ucs.Elevation = (double)tagReader.Value;
                    break;
                case 170:
                    viewport.ShadePlotMode = (ShadePlotMode)(short)tagReader.Value;
                    break;
                case 292:
                    viewport.UseDefaultLighting = (bool)tagReader.Value;
                    break;
                case 282:
                    viewport.DefaultLightingType = (LightingType)(byte)tagReader.Value;
                    break;
                case 141:
                    viewport.Brightness = (double)tagReader.Value;
                    break;
                case 142:
                    viewport.Constrast = (double)tagReader.Value;
                    break;
                case 63:
                    // The value is a colour index, which is turned into a colour value here.
                    viewport.AmbientLightColor = Color.CreateFromColorIndex((short)tagReader.Value);
                    break;
                case 348:
                    // The handle and the binder's callback go to `documentBuilder` instead of
                    // being looked up here. This is why the binder was given the viewport above.
                    documentBuilder.AddReferenceResolution((ulong)tagReader.Value, links.AssignVisualStyle);
                    break;
                case 361:
                    documentBuilder.AddReferenceResolution((ulong)tagReader.Value, links.AssignSun);
                    break;
                default:
                    return TryReadCommonGroup(builder);
            }
            // Every group handled in the switch is consumed here before returning true.
            AdvanceToken();
            return true;
        }
        
        /// <summary>
        /// Finds the text encoding for the drawing. It reads the header with the default code page
        /// and stops at whichever deciding variable comes first: the code-page variable or a
        /// version of 21 or higher. For example, a version of 21 listed before the code page gives
        /// UTF-8 without a byte-order mark, and the code page is never read.
        /// </summary>
        Encoding DetectEncoding()
        {
            CreateTokenReader(Encodings.GetEncoding(config.DefaultCodePage));
            SkipUntilToken(CommonGroupValues.ZeroCodeValue01);
            AdvanceToken();
            GroupValue code_page_variable = new GroupValue(9, StringLookup.GetString(95444));
            GroupValue version_variable = new GroupValue(9, StringLookup.GetString(95431));
            Encoding encoding = null;
            // The header is scanned only when the group after the first marker matches this value.
            // Otherwise the default code page is used.
            if (tagReader == CommonGroupValues.TwoCodeValue01)
            {
                AdvanceToken();
                while (tagReader != CommonGroupValues.ZeroCodeValue02)
                {
                    if (tagReader == code_page_variable)
                    {
                        AdvanceToken();
                        int code_page = (int)DxfHeader.GetDrawingCodePage((string)tagReader.Value);
                        // A code page that maps to 0 falls back to the configured default.
                        if (code_page == 0)
                        {
                            code_page = config.DefaultCodePage;
                        }
                        encoding = Encodings.GetEncoding(code_page);
                        break;
                    }
                    if (tagReader == version_variable)
                    {
                        AdvanceToken();
                        // A version below 21 does not decide the encoding, so the scan goes on
                        // looking for the code-page variable.
                        if ((short)DxfUtil.ParseVersion((string)tagReader.Value) >= 21)
                        {
                            encoding = new UTF8Encoding(false);
                            break;
                        }
                    }
                    AdvanceToken();
                }
            }
            // The reader made for detection is dropped. A later `CreateTokenReader` call rewinds
            // the stream to `startOffset` and starts again with the chosen encoding.
            context = null;
            if (encoding == null)
            {
                encoding = Encodings.GetEncoding(config.DefaultCodePage);
            }
            return encoding;
        }
        
        /// <summary>
        /// Advances until the current group equals the token. It returns true if the token was
        /// found, or false if the sentinel was reached first. If the reader is already on the
        /// token, it does not move.
        /// </summary>
        bool SkipUntilToken
        (
            GroupValue token
        )
        {
            bool found = tagReader == token;
            while (!found && tagReader != GroupValue.Sentinel)
            {
                AdvanceToken();
                found = tagReader == token;
            }
            return found;
        }
        
        /// <summary>
        /// Same as `SkipUntilToken`, but it compares only the group code, so any value with that
        /// code stops it.
        /// </summary>
        bool SkipUntilCode
        (
            int code
        )
        {
            bool found = tagReader.GroupCode == code;
            while (!found && tagReader != GroupValue.Sentinel)
            {
                AdvanceToken();
                found = tagReader.GroupCode == code;
            }
            return found;
        }
        
        /// <summary>
        /// Also stops on this end-of-section value and returns false there, so a search does not
        /// run past the end of a section.
        /// </summary>
        bool SkipUntilTokenOrEnd
        (
            GroupValue token
        )
        {
            bool found = tagReader == token;
            while (!found && tagReader != GroupValue.Sentinel && tagReader != CommonGroupValues.ZeroCodeValue21)
            {
                AdvanceToken();
                found = tagReader == token;
            }
            return found;
        }
        
        /// <summary>
        /// Decides whether the stream is binary DXF by comparing its first bytes with the binary
        /// sentinel. A stream shorter than the sentinel is treated as text.
        /// </summary>
        void DetectBinaryHeader
        (
            Stream dxfStream
        )
        {
            isBinary = false;
            hasVersionFlag = false;
            int length = DxfBinaryFormat.Sentinel.Length;
            byte[] header = new byte[length];
            if (dxfStream.Read(header, 0, length) == length)
            {
                isBinary = true;
                for (int i = 0; i < length; i++)
                {
                    if (header[i] != DxfBinaryFormat.Sentinel[i])
                    {
                        isBinary = false;
                        break;
                    }
                }
                // After a matching sentinel, one byte is read and dropped. The next byte sets the
                // version flag only when it exists and is non-zero.
                if (isBinary && dxfStream.ReadByte() != -1)
                {
                    int flag = dxfStream.ReadByte();
                    if (flag != -1 && flag != 0)
                    {
                        hasVersionFlag = true;
                    }
                }
            }
            // For binary streams the readers start at byte 22; for text they start at 0.
            // `CreateTokenReader` uses this offset.
            startOffset = isBinary ? 22 : 0;
        }
        
        void CreateTokenReader
        (
            Encoding enc
        )
        {
            // Rewinds to the data start each time, so the reader can be rebuilt after encoding
            // detection has already consumed part of the stream.
            stream.Position = startOffset;
            if (isBinary)
            {
                // Binary streams with the version flag use `BinaryGroupReader`; those without it
                // use `WideBinaryGroupReader`. Text streams are decoded with the given encoding.
                if (hasVersionFlag)
                {
                    context = new BinaryGroupReader(new BinaryReader(stream), enc);
                    return;
                }
                context = new WideBinaryGroupReader(new BinaryReader(stream), enc);
                return;
            }
            context = new TextGroupReader(new StreamReader(stream, enc));
        }
        
        /// <summary>
        /// Returns the text style with the given name. If the model has none, it records a warning
        /// and adds a new style with that name, so callers never receive null.
        /// </summary>
        DxfTextStyle GetOrAddTextStyle
        (
            string name
        )
        {
            DxfTextStyle style = model.GetTextStyleWithName(name);
            if (style == null)
            {
                DxfMessage message = new DxfMessage(DxfStatus.UnresolvedReference, Severity.Warning);
                message.Parameters.Add(StringLookup.GetString(95438), StringLookup.GetString(95423));
                message.Parameters.Add(StringLookup.GetString(95417), name);
                messages.Add(message);
                style = new DxfTextStyle(name, StringLookup.GetString(95396));
                model.TextStyles.Add(style);
            }
            return style;
        }
        
        /// <summary>
        /// Builds a point from a list of groups. Group 10 sets X and group 20 sets Y, a later group
        /// overwrites an earlier one, and a missing group leaves 0. For example, 10:1, 20:2, 10:3
        /// gives (3, 2).
        /// </summary>
        static Point2D ParsePoint2D
        (
            List<GroupValue> tokens
        )
        {
            Point2D point = Point2D.Zero;
            for (int i = 0; i < tokens.Count; i++)
            {
                GroupValue token = tokens[i];
                switch (token.GroupCode)
                {
                    case 10:
                        point.X = (double)token.Value;
                        break;
                    case 20:
                        point.Y = (double)token.Value;
                        break;
                }
            }
            return point;
        }
        
        /// <summary>
        /// Builds a vector in the same way as `ParsePoint2D`: 10 sets X, 20 sets Y, the last
        /// occurrence wins, and missing parts stay 0.
        /// </summary>
        static Vector2D ParseVector2D
        (
            List<GroupValue> tokens
        )
        {
            Vector2D vector = Vector2D.Zero;
            for (int i = 0; i < tokens.Count; i++)
            {
                GroupValue token = tokens[i];
                switch (token.GroupCode)
                {
                    case 10:
                        vector.X = (double)token.Value;
                        break;
                    case 20:
                        vector.Y = (double)token.Value;
                        break;
                }
            }
            return vector;
        }
    }
}

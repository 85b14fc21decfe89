/*
 * Accumulates what is read for a table entity: its style handle, row heights and column widths fed
 * in order, one cell detail builder per cell, and text style and value format overrides for title,
 * header and data cells. Cells arrive as a flat sequence that BeginCell maps to a row and column,
 * so the table's rows, columns and column count must exist before any cell is read.
 * ResolveReferences then resolves child builders, sets the table style, resolves the cell builders
 * and other items, and finally applies the three format overrides.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.IO.Builders
{
   internal class TableEntityBuilder : BuilderBase
   {
      private TableEntity table;
      private ulong styleHandle;
      private ulong secondaryHandle;
      private int startRow;
      private int startColumn;
      private int endRow;
      private int endColumn;
      private int rowIndex;
      private int columnIndex;
      private TableCellProperties currentCell;
      private CellDetailBuilder currentCellBuilder;
      private bool hasCurrentCell;
      private FormatBuilder titleFormat;
      private FormatBuilder headerFormat;
      private FormatBuilder dataFormat;
      /// <summary>
      /// Starts at -1 so the first BeginCell lands on index 0.
      /// </summary>
      private int cellIndex = -1;
      private List<BuilderBase> items = new List<BuilderBase>();
      private List<BuilderBase> children = new List<BuilderBase>();

      public TableEntityBuilder(TableEntity table)
      {
         this.table = table;
         this.titleFormat = new FormatBuilder(table.TitleCellOverrides);
         this.headerFormat = new FormatBuilder(table.HeaderCellOverrides);
         this.dataFormat = new FormatBuilder(table.DataCellOverrides);
      }

      public TableEntity Table
      {
         get { return this.table; }
      }

      public ulong StyleHandle
      {
         get { return this.styleHandle; }
         set { this.styleHandle = value; }
      }

      public ulong SecondaryHandle
      {
         get { return this.secondaryHandle; }
         set { this.secondaryHandle = value; }
      }

      public int StartRow
      {
         get { return this.startRow; }
         set { this.startRow = value; }
      }

      public int StartColumn
      {
         get { return this.startColumn; }
         set { this.startColumn = value; }
      }

      public int EndRow
      {
         get { return this.endRow; }
         set { this.endRow = value; }
      }

      public int EndColumn
      {
         get { return this.endColumn; }
         set { this.endColumn = value; }
      }

      /// <summary>
      /// rowIndex is shared with BeginCell, which rewrites it, so heights read after cells have
      /// begun continue from the current cell's row instead of the first.
      /// </summary>
      public void AddRowHeight(double height)
      {
         this.table.Rows[this.rowIndex].Height = height;
         this.rowIndex++;
      }

      public void AddColumnWidth(double width)
      {
         this.table.Columns[this.columnIndex].Width = width;
         this.columnIndex++;
      }

      public TableCellProperties CurrentCell
      {
         get { return this.currentCell; }
      }

      public CellDetailBuilder CurrentCellBuilder
      {
         get { return this.currentCellBuilder; }
      }

      public bool HasCurrentCell
      {
         get { return this.hasCurrentCell; }
      }

      public FormatBuilder TitleFormat
      {
         get { return this.titleFormat; }
         set { this.titleFormat = value; }
      }

      public FormatBuilder HeaderFormat
      {
         get { return this.headerFormat; }
         set { this.headerFormat = value; }
      }

      public FormatBuilder DataFormat
      {
         get { return this.dataFormat; }
         set { this.dataFormat = value; }
      }

      public List<BuilderBase> Children
      {
         get { return this.children; }
      }

      /// <summary>
      /// Maps the running cell index to a position using ColumnCount: with 3 columns, the fifth
      /// call gives index 4, row 1, column 1. ColumnCount must be nonzero. The new cell builder
      /// becomes current and is queued with the items.
      /// </summary>
      public void BeginCell(CellKind kind)
      {
         this.hasCurrentCell = true;
         this.cellIndex++;
         this.rowIndex = this.cellIndex / this.table.ColumnCount;
         this.columnIndex = this.cellIndex % this.table.ColumnCount;
         this.currentCell = this.table.Rows[this.rowIndex].Cells[this.columnIndex];
         this.currentCell.Source = kind;
         this.currentCellBuilder = new CellDetailBuilder(this.currentCell);
         this.items.Add(this.currentCellBuilder);
      }

      /// <summary>
      /// Items are resolved together with the cell builders in ResolveReferences, in the order they
      /// were added.
      /// </summary>
      public void AddItem(BuilderBase item)
      {
         this.items.Add(item);
      }

      public void ResolveReferences(DxfReaderBase context)
      {
         foreach (BuilderBase child in this.children)
         {
            child.ResolveReferences(context);
         }
         // A zero handle keeps whatever table style the table already had.
         if (this.styleHandle != 0UL)
         {
            this.table.TableStyle = context.GetHandledObject<DxfTableStyle>(this.styleHandle);
         }
         context.ResolveAll(this.items);
         this.titleFormat.ApplyTo(context);
         this.headerFormat.ApplyTo(context);
         this.dataFormat.ApplyTo(context);
      }
   }
}

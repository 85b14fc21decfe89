using System;
using System.Collections.Generic;

using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Represents table data, consisting of a grid of columns and rows. Each cell in the grid can contain one or more
	/// table cell contents.
	/// </summary>
	internal class TableEntity : IGraphCloneable
	{
		/// <summary>
		/// Table data instances are associated with a certain table.
		/// </summary>
		/// <param name="tableStyle">The table style used during the initialization of the table data.</param>
		/// <exception cref="ArgumentNullException"><paramref name="tableStyle"/> is <see langword="null"/>.</exception>
		public TableEntity(DxfTableStyle tableStyle)
			: this()
		{
			if (tableStyle == null)
				throw new ArgumentNullException(StringLookup.GetString(48207));
			this.tableStyleReference = DxfObjectReference.GetReference(tableStyle);
		}

		private Vector3D horizontalDirection = Vector3D.XAxis;
		private TableRowList rows = new TableRowList();
		private TableColumnList columns = new TableColumnList();
		private DxfObjectReference tableStyleReference = DxfObjectReference.Null;
		private TableFlowDirection? flowDirection = TableFlowDirection.Down;
		private TableCellStyleValues titleCellOverrides = new TableCellStyleValues();
		private TableCellStyleValues headerCellOverrides = new TableCellStyleValues();
		private TableCellStyleValues dataCellOverrides = new TableCellStyleValues();
		private DxfTableBorderOverrides topBorderOverrides = new DxfTableBorderOverrides();
		private DxfTableBorderOverrides rightBorderOverrides = new DxfTableBorderOverrides();
		private DxfTableBorderOverrides bottomBorderOverrides = new DxfTableBorderOverrides();
		private DxfTableBorderOverrides leftBorderOverrides = new DxfTableBorderOverrides();
		private DxfTableBorderOverrides innerHorizontalBorderOverrides = new DxfTableBorderOverrides();
		private DxfTableBorderOverrides innerVerticalBorderOverrides = new DxfTableBorderOverrides();
		/// <summary>
		/// The initial value 22 sets bits 2, 4 and 16; bit 16 matches the default Down direction,
		/// and bit 32 (title suppressed) starts cleared.
		/// </summary>
		private int flags = 22;
		private double? horizontalMargin;
		private double? verticalMargin;
		private bool? suppressTitle;
		private bool? suppressHeaderRow;
		private bool isUpdating;

		/// <summary>
		/// The list events keep each row's cells matched to the column count and keep row ownership
		/// in step.
		/// </summary>
		internal TableEntity()
		{
			rows.Added += OnRowAdded;
			rows.Removed += OnRowRemoved;
			rows.Set += OnRowSet;
			columns.Added += OnColumnAdded;
			columns.Removed += OnColumnRemoved;
			columns.Set += OnColumnSet;
		}

		/// <summary>
		/// Gets or sets the horizontal direction vector of the table.
		/// </summary>
		public Vector3D HorizontalDirection
		{
			get
			{
				return horizontalDirection;
			}
			set
			{
				horizontalDirection = value;
			}
		}

		/// <summary>
		/// Gets the collection of data rows.
		/// </summary>
		public TableRowList Rows
		{
			get
			{
				return rows;
			}
		}

		/// <summary>
		/// Gets or sets the number of data rows.
		/// </summary>
		public int RowCount
		{
			get
			{
				return rows.Count;
			}
			set
			{
				SetRowCount(value, true);
			}
		}

		/// <summary>
		/// Gets the collection of data columns.
		/// </summary>
		public TableColumnList Columns
		{
			get
			{
				return columns;
			}
		}

		/// <summary>
		/// Gets or sets the number of data columns.
		/// </summary>
		public int ColumnCount
		{
			get
			{
				return columns.Count;
			}
			set
			{
				SetColumnCount(value, true);
			}
		}

		/// <summary>
		/// The data table's current style.
		/// </summary>
		public DxfTableStyle TableStyle
		{
			get
			{
				return (DxfTableStyle)tableStyleReference.Value;
			}
			set
			{
				tableStyleReference = DxfObjectReference.GetReference(value);
			}
		}

		/// <summary>
		/// The table's data flow direction, with the default value <see cref="F:QUAVIRA.Cad.Model.Entities.TableFlowDirection.Down"/>.
		/// The default value is used when it's <see langword="null"/>.
		/// </summary>
		public TableFlowDirection? FlowDirection
		{
			get
			{
				return flowDirection;
			}
			set
			{
				this.flowDirection = value;
				// Mirrors the effective direction into bit 16 of flags: the bit is cleared only
				// for Up. A null value falls back to the style, or to Down when there is no style.
				TableFlowDirection direction = TableStyle != null ? TableStyle.FlowDirection : TableFlowDirection.Down;
				if (flowDirection.HasValue)
					direction = flowDirection.Value;
				if (direction == TableFlowDirection.Up)
					flags &= ~16;
				else
					flags |= 16;
			}
		}

		public double? HorizontalMargin
		{
			get
			{
				return horizontalMargin;
			}
			set
			{
				this.horizontalMargin = value;
			}
		}

		public double? VerticalMargin
		{
			get
			{
				return verticalMargin;
			}
			set
			{
				this.verticalMargin = value;
			}
		}

		public bool? SuppressTitle
		{
			get
			{
				return suppressTitle;
			}
			set
			{
				this.suppressTitle = value;
				bool suppress;
				if (suppressTitle.HasValue)
					suppress = suppressTitle.Value;
				else
					suppress = TableStyle != null && TableStyle.SuppressTitle;
				// Keeps bit 32 in step with the effective title suppression; SuppressHeaderRow has
				// no matching bit.
				if (suppress)
					flags |= 32;
				else
					flags &= ~32;
			}
		}

		public bool? SuppressHeaderRow
		{
			get
			{
				return suppressHeaderRow;
			}
			set
			{
				this.suppressHeaderRow = value;
			}
		}

		public TableCellStyleValues TitleCellOverrides
		{
			get
			{
				return titleCellOverrides;
			}
		}

		public TableCellStyleValues HeaderCellOverrides
		{
			get
			{
				return headerCellOverrides;
			}
		}

		public TableCellStyleValues DataCellOverrides
		{
			get
			{
				return dataCellOverrides;
			}
		}

		public DxfTableBorderOverrides TopBorderOverrides
		{
			get
			{
				return topBorderOverrides;
			}
			set
			{
				topBorderOverrides = value;
			}
		}

		public DxfTableBorderOverrides RightBorderOverrides
		{
			get
			{
				return rightBorderOverrides;
			}
			set
			{
				rightBorderOverrides = value;
			}
		}

		public DxfTableBorderOverrides BottomBorderOverrides
		{
			get
			{
				return bottomBorderOverrides;
			}
			set
			{
				bottomBorderOverrides = value;
			}
		}

		public DxfTableBorderOverrides LeftBorderOverrides
		{
			get
			{
				return leftBorderOverrides;
			}
			set
			{
				leftBorderOverrides = value;
			}
		}

		public DxfTableBorderOverrides InnerHorizontalBorderOverrides
		{
			get
			{
				return innerHorizontalBorderOverrides;
			}
			set
			{
				innerHorizontalBorderOverrides = value;
			}
		}

		public DxfTableBorderOverrides InnerVerticalBorderOverrides
		{
			get
			{
				return innerVerticalBorderOverrides;
			}
			set
			{
				innerVerticalBorderOverrides = value;
			}
		}

		/// <summary>
		/// Initialize the data (grid of text cells) from a map object.
		/// </summary>
		/// <param name="table">Table.</param>
		/// <param name="tableContent">Table content.</param>
		public void LoadFromTable(DxfTable table, DxfTableContent tableContent)
		{
			horizontalDirection = table.HorizontalDirection;
			int rowCount = tableContent.RowCount;
			// A broken table keeps only the rows up to the end of the first row range, so rowCount
			// can be smaller than tableContent.RowCount; the row loop below then covers only that
			// prefix.
			if (table.BreakData != null && table.BreakData.OptionFlags != TableBreakOptionFlags.None && table.BreakData.RowRanges.Count > 0)
			{
				// When the table is broken, only keep the rows up to the end of the first row range.
				rowCount = table.BreakData.RowRanges[0].EndRowIndex + 1;
			}
			// Both counts are set with checkTableValue false so no title-row span is forced; the
			// spans loaded from MergedCellRanges below are the ones kept.
			SetRowCount(rowCount, false);
			SetColumnCount(tableContent.ColumnCount, false);
			// This check comes after the row and column resizing, so those are already applied
			// when it throws.
			if (tableContent.TableStyle == null)
				throw new ArgumentException(StringLookup.GetString(48184));
			TableStyle = tableContent.TableStyle;
			FlowDirection = tableContent.FlowDirection;
			// The nullable values are stored only when they differ from the style, so a later
			// style change is still inherited by tables that match it now.
			if (tableContent.SuppressTitle != TableStyle.SuppressTitle)
				SuppressTitle = tableContent.SuppressTitle; else
				SuppressTitle = null;
			if (tableContent.SuppressHeaderRow != TableStyle.SuppressHeaderRow)
				SuppressHeaderRow = tableContent.SuppressHeaderRow; else
				SuppressHeaderRow = null;
			if (tableContent.CellStyleOverrides.OverrideVerticalMargin)
				VerticalMargin = tableContent.CellStyleOverrides.VerticalMargin; else
				VerticalMargin = null;
			if (tableContent.CellStyleOverrides.OverrideHorizontalMargin)
				HorizontalMargin = tableContent.CellStyleOverrides.HorizontalMargin; else
				HorizontalMargin = null;
			for (int i = 0; i < RowCount; ++i)
			{
				TableRow tableDataRow = rows[i];
				DxfTableRow row = tableContent.Rows[i];
				tableDataRow.Height = row.Height;
				for (int j = 0; j < ColumnCount; ++j)
				{
					TableCellProperties tableDataCell = tableDataRow.Cells[j];
					DxfTableCell cell = row.Cells[j];
					TableCellContentType contentType = TableCellContentType.Value;
					DxfTableCellContent cellContent = null;
					DxfTableCellStyle cellStyle = GetCellStyle(i, j);
					if (cell.Contents.Count > 0)
					{
						// Only use the first content.
						cellContent = cell.Contents[0];
						contentType = cellContent.ContentType;
					}
					switch (contentType)
					{
						case TableCellContentType.Value:
						case TableCellContentType.Field:
							tableDataCell.Source = CellKind.TextData;
							if (cellContent != null)
							{
								if (contentType == TableCellContentType.Field)
									tableDataCell.ContentReference = cellContent.ValueObject; else
									tableDataCell.ContentReference = null;
								tableDataCell.Value.CopyFromShallow(cellContent.Value);
								double? textRotation = table.GetRotation(i, j, 0, cellStyle);
								tableDataCell.Margin = textRotation.HasValue ? textRotation.Value : 0;
								tableDataCell.TextStyle = table.GetTextStyle(i, j, 0, cellStyle);
								tableDataCell.TextHeight = table.GetTextHeight(i, j, 0, cellStyle);
							}
							else
							{
								tableDataCell.ContentReference = null;
								if (cell.Contents.Count > 0)
									tableDataCell.Value.CopyFromShallow(cell.Contents[0].Value);
								double? textRotation = table.GetRotation(i, j, -1, cellStyle);
								tableDataCell.Margin = textRotation.HasValue ? textRotation.Value : 0;
								tableDataCell.TextStyle = table.GetTextStyle(i, j, -1, cellStyle);
								tableDataCell.TextHeight = table.GetTextHeight(i, j, -1, cellStyle);
							}
							break;
						case TableCellContentType.Block:
							tableDataCell.Source = CellKind.BlockData;
							tableDataCell.Value.SetFormat(DxfValueFormat.GeneralInstance);
							tableDataCell.Value.SetValueObject(null);
							tableDataCell.Value.SetCachedString(null);
							tableDataCell.IsEnabled = table.GetAutoScale(i, j, -1);
							tableDataCell.Scale = table.GetBlockScale(i, j, -1);
							tableDataCell.Margin = table.GetRotation(i, j, -1);
							if (cellContent != null)
							{
								tableDataCell.ContentReference = cellContent.ValueObject as DxfBlock;
								tableDataCell.IsEnabled = table.GetAutoScale(i, j, 0);
								tableDataCell.Scale = table.GetBlockScale(i, j, 0);
								tableDataCell.Margin = table.GetRotation(i, j, 0);
							}
							break;
					}
					tableDataCell.Alignment = table.GetAlignment(i, j, -1, cellStyle);
					Color? textColor = table.GetContentColor(i, j, -1, cellStyle);
					tableDataCell.ContentColor = textColor.HasValue ? textColor.Value : null;
					Color? backColor = table.GetBackColor(i, j);
					if (backColor.HasValue)
					{
						tableDataCell.BackgroundColor = backColor.Value;
						tableDataCell.HasBackgroundFill = true;
					}
					else
					{
						tableDataCell.BackgroundColor = null;
						tableDataCell.HasBackgroundFill = null;
					}
					// Border indices 0 to 3 of the cell map to style override entries 2 to 5.
					for (int k = 0; k < 4; ++k)
					{
						DxfTableBorder border = cell.CellStyleOverrides.GetBorder(k + 2);
						DxfTableBorderOverrides borderOverrides = tableDataCell.GetBorderOverrides(k);
						if (border.OverrideColor)
							borderOverrides.Color = border.Color; else
							borderOverrides.Color = null;
						if (border.OverrideLineWeight)
							borderOverrides.LineWeight = border.LineWeight; else
							borderOverrides.LineWeight = null;
						if (border.OverrideVisibility)
							borderOverrides.Visible = border.Visible; else
							borderOverrides.Visible = null;
					}
				}
			}
			for (int i = 0; i < ColumnCount; ++i)
			{
				columns[i].Width = tableContent.Columns[i].Width;
			}
			foreach (DxfTableCellRange mergedArea in tableContent.MergedCellRanges)
			{
				// Single-cell ranges carry no span and are skipped. Ranges starting past the kept
				// rows or columns are skipped; a range that starts inside but extends past the
				// grid keeps its full span.
				if (mergedArea.TopRowIndex == mergedArea.BottomRowIndex && mergedArea.LeftColumnIndex == mergedArea.RightColumnIndex)
					continue;
				if (mergedArea.TopRowIndex >= rowCount)
					continue;
				if (mergedArea.LeftColumnIndex >= ColumnCount)
					continue;
				TableCellProperties cell = rows[mergedArea.TopRowIndex].Cells[mergedArea.LeftColumnIndex];
				cell.ColumnSpan = mergedArea.RightColumnIndex - mergedArea.LeftColumnIndex + 1;
				cell.RowSpan = mergedArea.BottomRowIndex - mergedArea.TopRowIndex + 1;
			}
		}

		/// <summary>
		/// Determines whether two cell indices contain (or can contain) the same merged cell.
		/// </summary>
		/// <param name="row1">First row index.</param>
		/// <param name="column1">First column index.</param>
		/// <param name="row2">Second row index.</param>
		/// <param name="column2">Second column index.</param>
		/// <returns>True if the cell indices contain the same merged cell, false otherwise.</returns>
		public bool IsSameMergedRange(int row1, int column1, int row2, int column2)
		{
			int firstRow;
			int firstColumn;
			bool haveFirstMergedCell = FindMergedRangeOrigin(row1, column1, out firstRow, out firstColumn);
			int secondRow;
			int secondColumn;
			bool haveSecondMergedCell = FindMergedRangeOrigin(row2, column2, out secondRow, out secondColumn);
			// Two cells that are both unmerged return false even when they are the same cell.
			return haveFirstMergedCell && haveSecondMergedCell && firstRow == secondRow && firstColumn == secondColumn;
		}

		/// <summary>
		/// Determines whether a cell indices contains (or can contain) a merged cell.
		/// </summary>
		/// <param name="row">Row index.</param>
		/// <param name="column">Column index.</param>
		/// <returns>True if the cell index contains a merged cell, false otherwise.</returns>
		public bool IsInMergedRange(int row, int column)
		{
			int firstRow;
			int firstColumn;
			return FindMergedRangeOrigin(row, column, out firstRow, out firstColumn);
		}

		/// <summary>
		/// Determines whether two cell indices contain (or can contain) the same merged cell. Also returns
		/// the top-left data cell index of the merged cell (which can point outside of the current ranges).
		/// </summary>
		/// <param name="row">Row index.</param>
		/// <param name="column">Column index.</param>
		/// <param name="firstRow">Top merged cell row index.</param>
		/// <param name="firstColumn">Left merged cell column index.</param>
		/// <returns>True if the cell index contains a merged cell, false otherwise.</returns>
		public bool FindMergedRangeOrigin(int row, int column, out int firstRow, out int firstColumn)
		{
			// Scans every cell above and to the left of (row, column) inclusive, so the cost is
			// O(row*column) per call. The break leaves only the inner loop, so a later origin
			// further down overwrites an earlier match. When not inside a merge, both outputs stay
			// -1.
			bool insideMergedCell = false;
			firstRow = -1;
			firstColumn = -1;
			// Brute force approach.
			for (int i = 0; i <= row; ++i)
			{
				for (int j = 0; j <= column; ++j)
				{
					TableCellProperties value = rows[i].Cells[j];
					if (value.ColumnSpan == 1 && value.RowSpan == 1) continue; // no merged cell
					if (row >= i && row <= i + value.RowSpan - 1 && column >= j && column <= j + value.ColumnSpan - 1)
					{
						insideMergedCell = true;
						firstRow = i;
						firstColumn = j;
						break;
					}
				}
			}
			return insideMergedCell;
		}

		/// <summary>
		/// Gets the cell content style at a certain row and column. The style is compiled from the table style,
		/// row type and flow direction.
		/// </summary>
		/// <param name="row">Row.</param>
		/// <param name="column">Column.</param>
		/// <returns>The cell content style.</returns>
		public DxfTableCellStyle GetCellStyle(int row, int column)
		{
			DxfTableCellStyle cellStyle = null;
			// With the title shown, row 0 is the title and row 1 the header. With the title
			// suppressed, row 0 takes the header's place and row 1 and later are data. A negative
			// row returns null. A null TableStyle throws.
			if (row == 0)
			{
				if (IsTitleSuppressed())
				{
					if (IsHeaderRowSuppressed())
						cellStyle = TableStyle.DataCellStyle; else
						cellStyle = TableStyle.HeaderCellStyle; // Title suppressed, but header row shown.
				}
				else
				{
					cellStyle = TableStyle.TitleCellStyle;
				}
			}
			else if (row == 1)
			{
				if (IsTitleSuppressed())
				{
					// Title row suppressed.
					cellStyle = TableStyle.DataCellStyle;
				}
				else
				{
					if (IsHeaderRowSuppressed())
						cellStyle = TableStyle.DataCellStyle; else
						cellStyle = TableStyle.HeaderCellStyle;
				}
			}
			else if (row > 1)
			{
				cellStyle = TableStyle.DataCellStyle;
			}
			return cellStyle;
		}

		/// <summary>
		/// Determines whether the title row is suppressed, taking <see cref="P:QUAVIRA.Cad.Model.Entities.TableEntity.SuppressTitle"/> and
		/// <see cref="P:QUAVIRA.Cad.Model.Entities.TableEntity.TableStyle"/> into account.
		/// </summary>
		/// <returns>True if the title is suppressed, false if it's not suppressed.</returns>
		public bool IsTitleSuppressed()
		{
			// Unlike the SuppressTitle setter, this throws when the setting is null and no
			// TableStyle is set.
			return suppressTitle != null ? suppressTitle.Value : TableStyle.SuppressTitle;
		}

		/// <summary>
		/// Determines whether the header row is suppressed, taking <see cref="P:QUAVIRA.Cad.Model.Entities.TableEntity.SuppressHeaderRow"/> and
		/// <see cref="P:QUAVIRA.Cad.Model.Entities.TableEntity.TableStyle"/> into account.
		/// </summary>
		/// <returns>True if the header row is suppressed, false if it's not suppressed.</returns>
		public bool IsHeaderRowSuppressed()
		{
			return suppressHeaderRow != null ? suppressHeaderRow.Value : TableStyle.SuppressHeaderRow;
		}

		/// <summary>
		/// Gets the flow direction, taking <see cref="P:QUAVIRA.Cad.Model.Entities.TableEntity.FlowDirection"/> and <see cref="P:QUAVIRA.Cad.Model.Entities.TableEntity.TableStyle"/> into account.
		/// </summary>
		/// <returns>The flow direction.</returns>
		public TableFlowDirection GetFlowDirection()
		{
			return flowDirection != null ? flowDirection.Value : TableStyle.FlowDirection;
		}

		/// <summary>
		/// Implements <see cref="M:QUAVIRA.Cad.Model.Entities.IGraphCloneable.Clone(QUAVIRA.Cad.Model.Entities.CloneContext)"/>.
		/// </summary>
		public IGraphCloneable Clone(CloneContext context)
		{
			// Registering before copying lets references back to this table that appear during the
			// copy resolve to the same clone instead of recursing.
			TableEntity copy = (TableEntity) context.GetExistingClone(this);
			if (copy == null)
			{
				copy = new TableEntity();
				context.RegisterClone(this, copy);
				copy.CopyFrom(this, context);
			}
			return copy;
		}

		/// <summary>
		/// Clones the data (grid of text cells) from another property.
		/// </summary>
		/// <param name="original">The original from which to clone.</param>
		/// <param name="context">Context for object creation (for clonable entity references).</param>
		public void CopyFrom(TableEntity original, CloneContext context)
		{
			// isUpdating stops the row and column handlers from adding or removing cells, so
			// cloned rows keep their own cells and the title span is not reapplied. Rows are added
			// before columns, which is only consistent because those handlers are suppressed.
			isUpdating = true;
			// Vector3D is a value type, so it is copied by assignment.
			horizontalDirection = original.horizontalDirection;
			if (original.TableStyle == null)
				TableStyle = null; else
				TableStyle = CloneResolver.ResolveTableStyle(context, original.TableStyle);
			flowDirection = original.flowDirection;
			horizontalMargin = original.horizontalMargin;
			verticalMargin = original.verticalMargin;
			suppressTitle = original.suppressTitle;
			suppressHeaderRow = original.suppressHeaderRow;
			titleCellOverrides.CopyFrom(original.titleCellOverrides, context);
			headerCellOverrides.CopyFrom(original.headerCellOverrides, context);
			dataCellOverrides.CopyFrom(original.dataCellOverrides, context);
			topBorderOverrides.CopyFrom(original.topBorderOverrides, context);
			rightBorderOverrides.CopyFrom(original.rightBorderOverrides, context);
			bottomBorderOverrides.CopyFrom(original.bottomBorderOverrides, context);
			leftBorderOverrides.CopyFrom(original.leftBorderOverrides, context);
			innerHorizontalBorderOverrides.CopyFrom(original.innerHorizontalBorderOverrides, context);
			innerVerticalBorderOverrides.CopyFrom(original.innerVerticalBorderOverrides, context);
			flags = original.flags;
			foreach (TableRow tableDataRow in original.rows)
				rows.Add(tableDataRow.Clone(context));
			foreach (TableColumn columnDatum in original.Columns)
				columns.Add(columnDatum.Clone(context));
			isUpdating = false;
		}

		/// <summary>
		/// Checks overrides for validity. Returns <see langword="true"/> if the overrides are valid, <see langword="false"/> otherwise.
		/// If <see langword="false"/> is returned, <paramref name="messages"/> will have items appended.
		/// </summary>
		/// <param name="model">Model as validation context.</param>
		/// <param name="messages">Collection of messages to which a message will be added in the case of a problem.</param>
		public bool Validate(DxfModel model, IList<DxfMessage> messages)
		{
			bool valid = true;
			// Each shared edge is checked from both sides, so a single conflict yields two
			// messages, one from each cell.
			for (int i = 0; i < RowCount; ++i)
			{
				for (int j = 0; j < ColumnCount; ++j)
				{
					TableCellProperties cell = rows[i].Cells[j];

					// When adjacent border overrides are enabled, if there are conflicts between the overrides
					// create a message.
					if (i > 0 && cell.TopBorder.HasOverrides && rows[i - 1].Cells[j].BottomBorder.HasOverrides)
					{
						DxfMessage message = CreateBorderConflictMessage(i, j, cell, cell.TopBorder, TableCellEdgeFlags.Top);
						messages.Add(message);
						valid = false;
					}
					if (i < RowCount - 1 && cell.BottomBorder.HasOverrides && rows[i + 1].Cells[j].TopBorder.HasOverrides)
					{
						DxfMessage message = CreateBorderConflictMessage(i, j, cell, cell.BottomBorder, TableCellEdgeFlags.Bottom);
						messages.Add(message);
						valid = false;
					}
					if (j > 0 && cell.LeftBorder.HasOverrides && rows[i].Cells[j - 1].RightBorder.HasOverrides)
					{
						DxfMessage message = CreateBorderConflictMessage(i, j, cell, cell.LeftBorder, TableCellEdgeFlags.Left);
						messages.Add(message);
						valid = false;
					}
					if (j < ColumnCount - 1 && cell.RightBorder.HasOverrides && rows[i].Cells[j + 1].LeftBorder.HasOverrides)
					{
						DxfMessage message = CreateBorderConflictMessage(i, j, cell, cell.RightBorder, TableCellEdgeFlags.Right);
						messages.Add(message);
						valid = false;
					}
				}
			}
			return valid;
		}

		internal int Flags
		{
			get
			{
				return flags;
			}
			set
			{
				flags = value;
			}
		}

		internal void SetRowCount(int rowCount, bool checkTableValue)
		{
			int currentColumnCount = columns.Count;
			if (rowCount > rows.Count)
			{
				isUpdating = true;
				int addRowCount = rowCount - rows.Count;
				for (int i = 0; i < addRowCount; ++i)
				{
					TableRow newRow = new TableRow();
					for (int j = 0; j < currentColumnCount; ++j)
					{
						newRow.Cells.Add(new TableCellProperties());
					}
					rows.Add(newRow);
					// For an unsuppressed title, the first row's first cell spans every column so
					// the title covers the full width. Its span is only set when the row is
					// created here.
					if (checkTableValue && rows.Count == 1 && currentColumnCount > 1 && !IsTitleSuppressed())
					{
						newRow.Cells[0].ColumnSpan = (short) currentColumnCount;
					}
				}
				isUpdating = false;
			}
			else if (rowCount < rows.Count)
			{
				isUpdating = true;
				int removeRowCount = rows.Count - rowCount;
				for (int i = 0; i < removeRowCount; ++i)
				{
					// Rows are always removed at the same index, so the trailing rows go. The
					// removal handler detaches each one even while isUpdating is set.
					rows.RemoveAt(rowCount);
				}
				isUpdating = false;
			}
		}

		internal void SetColumnCount(int columnCount, bool checkTableValue)
		{
			if (columnCount > columns.Count)
			{
				isUpdating = true;
				int addColumnCount = columnCount - columns.Count;
				for (int i = 0; i < addColumnCount; ++i)
				{
					columns.Add(new TableColumn());
				}
				int rowDataIndex = 0;
				foreach (TableRow rowDatum in rows)
				{
					for (int j = 0; j < addColumnCount; ++j)
					{
						rowDatum.Cells.Add(new TableCellProperties());
					}
					// Only the first row's first cell is widened to the new column count; the
					// spans of other merged cells are left as they were.
					if (checkTableValue && rowDataIndex == 0 && !IsTitleSuppressed())
					{
						rowDatum.Cells[0].ColumnSpan = (short) columns.Count;
					}
					++rowDataIndex;
				}
				isUpdating = false;
			}
			else if (columnCount < columns.Count)
			{
				isUpdating = true;
				int removeColumnCount = columns.Count - columnCount;
				for (int i = 0; i < removeColumnCount; ++i)
				{
					// Columns are removed first under isUpdating so OnColumnRemoved does not
					// delete cells; the cells are then trimmed from each row explicitly.
					columns.RemoveAt(columnCount);
				}

				foreach (TableRow rowDatum in rows)
				{
					for (int j = 0; j < removeColumnCount; ++j)
					{
						rowDatum.Cells.RemoveAt(columnCount);
					}
				}
				isUpdating = false;
			}
		}

		internal void GetCellBorderData(DxfVersion version, TableCellProperties data, int rowIndex, int columnIndex, DxfXRecord recordObject,
			out double hash1, out int flags, out int borderHash)
		{
			// Only flags and borderHash come from the border computation; the required and
			// optional edge masks and the per-edge masks are discarded here.
			hash1 = ComputeStringHash(data.Value.Format.FormatString ?? string.Empty);
			byte requiredEdgeFlags;
			byte optionalEdgeFlags;
			int hash2;
			int hash3;
			int hash4;
			int hash5;
			GetBorderFlags(version, data, rowIndex, columnIndex, out requiredEdgeFlags, out optionalEdgeFlags, out flags, out hash2, out hash3, out hash4, out hash5);
			borderHash = data.OverrideFlags;
			data.Value.WriteXRecord(recordObject);
		}

		/// <summary>
		/// Weighted character sum: each character code is multiplied by its 1-based position, so
		/// "AB" gives 65*1 + 66*2 = 197. An empty string gives 0; a null string throws.
		/// </summary>
		private double ComputeStringHash(string value)
		{
			double hash1 = 0;
			for (int i = 0; i < value.Length; ++i)
			{
				hash1 += value[i] * (i + 1);
			}
			return hash1;
		}

		internal void GetBorderFlags(DxfVersion version, TableCellProperties data, int rowIndex, int columnIndex, out byte requiredEdgeFlags, out byte optionalEdgeFlags,
			out int flags, out int hash2, out int hash3, out int hash4, out int hash5)
		{
			requiredEdgeFlags = 0;
			optionalEdgeFlags = 0;
			// An edge is required when this cell overrides it, or when the neighbouring cell
			// overrides the shared edge; in the second case it is also marked optional. Edge bits
			// are 1 top, 2 right, 4 bottom, 8 left.
			hash2 = GetBorderOverrideFlags(version, data.TopBorder);
			if (hash2 != 0)
				requiredEdgeFlags |= 1;
			else if (rowIndex > 0 && rows[rowIndex - 1].Cells[columnIndex].BottomBorder.HasOverrides)
			{
				requiredEdgeFlags |= 1;
				optionalEdgeFlags |= 1;
			}
			hash3 = GetBorderOverrideFlags(version, data.RightBorder);
			if (hash3 != 0)
				requiredEdgeFlags |= 2;
			else if (columnIndex < ColumnCount - 1 && rows[rowIndex].Cells[columnIndex + 1].LeftBorder.HasOverrides)
			{
				requiredEdgeFlags |= 2;
				optionalEdgeFlags |= 2;
			}
			hash4 = GetBorderOverrideFlags(version, data.BottomBorder);
			if (hash4 != 0)
				requiredEdgeFlags |= 4;
			else if (rowIndex < RowCount - 1 && rows[rowIndex + 1].Cells[columnIndex].TopBorder.HasOverrides)
			{
				requiredEdgeFlags |= 4;
				optionalEdgeFlags |= 4;
			}
			hash5 = GetBorderOverrideFlags(version, data.LeftBorder);
			if (hash5 != 0)
				requiredEdgeFlags |= 8;
			else if (columnIndex > 0 && rows[rowIndex].Cells[columnIndex - 1].RightBorder.HasOverrides)
			{
				requiredEdgeFlags |= 8;
				optionalEdgeFlags |= 8;
			}
			// Bits 0 to 5 record which cell properties are overridden; the per-edge override masks
			// from GetBorderOverrideFlags are shifted left by 6 to 9, one shift per edge (top,
			// right, bottom, left), so the edge masks overlap one another when combined.
			flags = (hash2 << 6) | (hash3 << 7) | (hash4 << 8) | (hash5 << 9);
			if (data.Alignment.HasValue)
				flags |= 0x00000001;
			if (data.HasBackgroundFill.HasValue)
				flags |= 0x00000002;
			if (data.BackgroundColor.HasValue)
				flags |= 0x00000004;
			if (data.ContentColor.HasValue)
				flags |= 0x00000008;
			if (data.TextStyle != null)
				flags |= 0x00000010;
			if (data.TextHeight.HasValue)
				flags |= 0x00000020;
		}

		/// <summary>
		/// Returns a mask with bit 0 set for a color override, bit 4 for a line weight override and
		/// bit 8 for a visibility override; an edge with no overrides gives 0. The version
		/// parameter is not consulted.
		/// </summary>
		private int GetBorderOverrideFlags(DxfVersion version, DxfTableBorderOverrides overrides)
		{
			int flags = 0;
			if (overrides.Color.HasValue)
				flags |= 0b00000001;
			if (overrides.LineWeight.HasValue)
				flags |= 0b00010000;
			if (overrides.Visible.HasValue)
				flags |= 0b00100000000;
			return flags;
		}

		private void OnColumnRemoved(object sender, int index, TableColumn item)
		{
			if (isUpdating)
				return;
			foreach (TableRow rowDatum in rows)
				rowDatum.Cells.RemoveAt(index);
		}

		private void OnColumnAdded(object sender, int index, TableColumn item)
		{
			InsertCellAt(index);
		}

		// Add an empty cell at the index.
		private void InsertCellAt(int index)
		{
			if (isUpdating)
				return;
			// Add an empty cell in each row.
			foreach (TableRow rowDatum in rows)
				rowDatum.Cells.Insert(index, new TableCellProperties());
		}

		/// <summary>
		/// Replacing a column puts a fresh cell in place of the one at its index in every row.
		/// </summary>
		private void OnColumnSet(object sender, int index, TableColumn oldItem, TableColumn newItem)
		{
			if (isUpdating)
				return;
			foreach (TableRow rowDatum in rows)
				rowDatum.Cells[index] = new TableCellProperties();
		}

		private void OnRowRemoved(object sender, int index, TableRow item)
		{
			item.AttachToTable(null);
		}

		private void OnRowSet(object sender, int index, TableRow oldItem, TableRow newItem)
		{
			oldItem.AttachToTable(null);
			AttachRow(index, newItem);
		}

		private void OnRowAdded(object sender, int index, TableRow item)
		{
			AttachRow(index, item);
		}

		private void AttachRow(int index, TableRow item)
		{
			if (!isUpdating)
			{
				int columnCount = columns.Count;
				// A row with fewer cells than there are columns is padded with empty cells; a row
				// with more throws before it is attached.
				if (item.Cells.Count < columnCount)
				{
					int addColumnCount = columnCount - item.Cells.Count;
					for (int i = 0; i < addColumnCount; ++i)
					{
						item.Cells.Add(new TableCellProperties());
					}
				}
				else if (item.Cells.Count > columnCount)
				{
					throw new ArgumentException(StringLookup.GetString(48478));
				}

				// Inserting at index 0 while the title is shown makes the new row the title row,
				// spanning all columns.
				if (index == 0 && !IsTitleSuppressed() && columnCount > 1)
				{
					item.Cells[0].ColumnSpan = (short) columnCount;
				}
			}
			// The row is attached even during isUpdating; only padding and title spanning are
			// skipped then.
			item.AttachToTable(this);
		}

		private DxfMessage CreateBorderConflictMessage(int rowIndex, int columnIndex, TableCellProperties cell, DxfTableBorderOverrides overrides, TableCellEdgeFlags edge)
		{
			string description = StringLookup.GetString(48431);
			Severity severity = Severity.Error;
			var dxfMessage = new DxfMessage(DxfStatus.TableSharedBorderOverrideConflict, severity, description, cell);
			dxfMessage.Parameters.Add(StringLookup.GetString(48426), overrides);
			dxfMessage.Parameters.Add(StringLookup.GetString(48403), edge);
			dxfMessage.Parameters.Add(StringLookup.GetString(48415), rowIndex);
			dxfMessage.Parameters.Add(StringLookup.GetString(48411), columnIndex);
			return dxfMessage;
		}
	}
}

/*
 * Models a table row whose cell list keeps each cell's back-reference to the row current,
 * alongside typed list wrappers for column and row collections. A TableRow subscribes to its cells
 * list's add, remove and set events when it is constructed, so cells added, replaced or removed
 * later are attached or detached automatically. AttachToTable records the owning table and points
 * every existing cell at the row, and Table and Index depend on that call having happened.
 */
using System;
using System.Collections;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Collections;
using QUAVIRA.Collections.Generic;
using QUAVIRA.Drawing;
namespace QUAVIRA.Cad.Model.Entities
{
    public class DxfTableColumnCollection : ActiveList<DxfTableColumn>
    {
        public DxfTableColumnCollection()
        {
        }
        public DxfTableColumnCollection(int capacity) : base(capacity)
        {
        }
        public DxfTableColumnCollection(System.Collections.Generic.IEnumerable<DxfTableColumn> collection) : base(collection)
        {
        }
    }
    internal class TableRow
    {
        public TableRow()
        {
            // Subscribing in the constructor, before any cell exists, means even the cells copied
            // in by CopyFrom get their row set through OnCellAdded.
            cells.Added += new QUAVIRA.Collections.Generic.ItemEventHandler<TableCellProperties>(OnCellAdded);
            cells.Removed += new QUAVIRA.Collections.Generic.ItemEventHandler<TableCellProperties>(OnCellRemoved);
            cells.Set += new QUAVIRA.Collections.Generic.ItemSetEventHandler<TableCellProperties>(OnCellSet);
        }
        public double Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
            }
        }
        public TableCellPropertiesList Cells
        {
            get
            {
                return cells;
            }
        }
        public TableEntity Table
        {
            get
            {
                return table;
            }
        }
        public int Index
        {
            get
            {
                // The position is looked up in the owner's Rows list on each call rather than
                // stored, so it follows reordering, and table is null until AttachToTable runs.
                return table.Rows.IndexOf(this);
            }
        }
        internal void AttachToTable(TableEntity owner)
        {
            table = owner;
            foreach (TableCellProperties cell in cells)
            {
                cell.SetRow(this);
            }
        }
        internal TableRow Clone(CloneContext context)
        {
            TableRow clone = new TableRow();
            clone.CopyFrom(this, context);
            return clone;
        }
        private void CopyFrom(TableRow source, CloneContext context)
        {
            height = source.height;
            foreach (TableCellProperties cell in source.cells)
            {
                // Each cell is cloned with the shared context and added through the list, so the
                // Added handler attaches the copy to the new row instead of the source row.
                cells.Add(cell.Clone2(context));
            }
        }
        private void OnCellSet(object sender, int index, TableCellProperties oldItem, TableCellProperties newItem)
        {
            // The replaced cell is detached before the new one is attached, so only the cell now
            // in that slot refers to this row.
            oldItem.SetRow(null);
            newItem.SetRow(this);
        }
        private void OnCellRemoved(object sender, int index, TableCellProperties item)
        {
            item.SetRow(null);
        }
        private void OnCellAdded(object sender, int index, TableCellProperties item)
        {
            item.SetRow(this);
        }
        private TableEntity table;
        private double height = 0.36;
        private TableCellPropertiesList cells = new TableCellPropertiesList();
    }
    internal class TableRowList : ActiveList<TableRow>
    {
    }
    public class DxfTableRowCollection : ActiveList<DxfTableRow>
    {
        public DxfTableRowCollection()
        {
        }
        public DxfTableRowCollection(int capacity) : base(capacity)
        {
        }
        public DxfTableRowCollection(System.Collections.Generic.IEnumerable<DxfTableRow> collection) : base(collection)
        {
        }
    }
}

/*
 * Holds a table column's width, which defaults to 2.5 and is copied when cloning, and
 * TableColumnList is the event-raising list that holds these columns.
 */
using QUAVIRA.Cad.Base;
using QUAVIRA.Collections;
using QUAVIRA.Collections.Generic;
using QUAVIRA.Drawing;
namespace QUAVIRA.Cad.Model.Entities
{
    internal class TableColumn
    {
        public double Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }
        internal TableColumn Clone(CloneContext context)
        {
            TableColumn clone = new TableColumn();
            clone.CopyFrom(this, context);
            return clone;
        }
        private void CopyFrom(TableColumn source, CloneContext context)
        {
            // Width is the only state a column has, so this one assignment completes the copy.
            width = source.width;
        }
        private double width = 2.5;
    }
    internal class TableColumnList : ActiveList<TableColumn>
    {
    }
}

/*
 * Pairs a table column with the cell style id read for it. ApplyStyle later looks that id up in
 * the content's table style, leaving the column unchanged when the id is 0 or the content has no
 * table style.
 */
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.IO.Builders
{
   internal class ColumnBuilder
   {
      private DxfTableColumn column;
      private int cellStyleId;

      public ColumnBuilder(DxfTableColumn column)
      {
         this.column = column;
      }

      public int StyleId
      {
         get { return this.cellStyleId; }
         set { this.cellStyleId = value; }
      }

      public void ApplyStyle(DxfTableContent content)
      {
         if (this.cellStyleId != 0 && content.TableStyle != null)
         {
            this.column.CellStyle = content.TableStyle.CellStyles.GetById(this.cellStyleId);
         }
      }
   }
}

/*
 * Pairs a table row with the cell style id read for it and walks the row's cells in order while
 * reading.
 */
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.IO.Builders
{
   internal class RowBuilder
   {
      private DxfTableRow row;
      private int cellStyleId;
      private int cellIndex;

      public RowBuilder(DxfTableRow row)
      {
         this.row = row;
      }

      /// <summary>
      /// Each call returns the next cell, starting at index 0. The counter is never reset, so the
      /// row must hold at least as many cells as there are calls.
      /// </summary>
      public DxfTableCell NextCell()
      {
         return this.row.Cells[this.cellIndex++];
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
            this.row.CellStyle = content.TableStyle.CellStyles.GetById(this.cellStyleId);
         }
      }
   }
}

/*
 * Holds a table cell with the handle of its content object, its cell style id and child builders.
 * Build completes all three once the table content has resolved its style, as TableContentBuilder
 * does for every cell.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.IO.Builders
{
   internal class TableCellBuilder
   {
      private DxfTableCell cell;
      private ulong contentHandle;
      private int cellStyleId;
      private List<BuilderBase> children = new List<BuilderBase>();

      public TableCellBuilder(DxfTableCell cell)
      {
         this.cell = cell;
      }

      public ulong ContentHandle
      {
         get { return this.contentHandle; }
         set { this.contentHandle = value; }
      }

      public int StyleId
      {
         get { return this.cellStyleId; }
         set { this.cellStyleId = value; }
      }

      public List<BuilderBase> Children
      {
         get { return this.children; }
      }

      /// <summary>
      /// Called after the content's table style, if any, has been resolved, because the style id
      /// is looked up in that style's cell styles.
      /// </summary>
      public void Build(DxfReaderBase context, DxfTableContent table)
      {
         // A zero handle leaves the cell's geometry object untouched.
         if (this.contentHandle != 0UL)
         {
            this.cell.GeometryObject = context.FindObjectByHandle(this.contentHandle);
         }
         // Style ids index the cell styles of the table style, so the id is ignored when there is
         // no table style.
         if (this.cellStyleId != 0 && table.TableStyle != null)
         {
            this.cell.CellStyle = table.TableStyle.CellStyles.GetById(this.cellStyleId);
         }
         foreach (var child in this.children)
         {
            child.ResolveReferences(context);
         }
      }
   }
}

using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.IO.Builders
{
   /// <summary>
   /// Resolves the table style of table content, then the row, column and cell styles that depend
   /// on it.
   /// </summary>
   internal class TableContentBuilder : LinkedTableDataBuilder
   {
      private ulong tableStyleHandle;

      public TableContentBuilder(DxfTableContent instance)
         : base(instance)
      {
      }

      public ulong StyleHandle
      {
         get { return this.tableStyleHandle; }
         set { this.tableStyleHandle = value; }
      }

      public override void ResolveReferences(DxfReaderBase context)
      {
         base.ResolveReferences(context);
         DxfTableContent content = (DxfTableContent)this.HandledObject;
         // Rows, columns and cells are resolved only when a style handle was read; otherwise their
         // style ids and content handles stay unresolved.
         if (this.tableStyleHandle != 0UL)
         {
            content.TableStyle = context.GetHandledObject<DxfTableStyle>(this.tableStyleHandle);
            foreach (RowBuilder row in this.Records)
            {
               row.ApplyStyle(content);
            }
            foreach (ColumnBuilder column in this.Entries)
            {
               column.ApplyStyle(content);
            }
            foreach (TableCellBuilder cell in this.References)
            {
               cell.Build(context, content);
            }
         }
      }
   }
}

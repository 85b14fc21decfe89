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
         // Without a style handle no table style is set, and rows, columns and cells keep no
         // style; their content handles and child items are resolved either way.
         if (this.tableStyleHandle != 0UL)
         {
            content.TableStyle = context.GetHandledObject<DxfTableStyle>(this.tableStyleHandle);
         }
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

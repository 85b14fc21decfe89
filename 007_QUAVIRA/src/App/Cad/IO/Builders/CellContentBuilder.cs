/*
 * Keeps a table cell content with the handle of its value object and any attribute links met while
 * reading. ResolveReferences, called once every handle is known, sets the value object and then
 * lets each link resolve its attribute definition.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.IO.Builders
{
   internal class CellContentBuilder : BuilderBase
   {
      private readonly DxfTableCellContent cellContent;
      private ulong valueHandle;
      private List<TableAttributeLink> attributes;

      public CellContentBuilder(DxfTableCellContent cellContent)
      {
         this.cellContent = cellContent;
      }

      public ulong ValueHandle
      {
         get { return this.valueHandle; }
         set { this.valueHandle = value; }
      }

      /// <summary>
      /// The list is created on first use, so content without attributes allocates none and
      /// resolution skips the loop.
      /// </summary>
      public void BindAttribute(TableAttributeLink attribute)
      {
         if (this.attributes == null)
         {
            this.attributes = new List<TableAttributeLink>();
         }
         this.attributes.Add(attribute);
      }

      public void ResolveReferences(DxfReaderBase context)
      {
         if (this.valueHandle != 0UL)
         {
            this.cellContent.ValueObject = context.FindObjectByHandle(this.valueHandle);
         }
         if (this.attributes != null)
         {
            foreach (TableAttributeLink attribute in this.attributes)
            {
               attribute.Resolve(context);
            }
         }
      }
   }
}

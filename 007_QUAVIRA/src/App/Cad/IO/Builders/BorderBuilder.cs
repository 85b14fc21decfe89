/*
 * Holds a table border together with the handle of its line type as read from the file. Once all
 * objects are loaded, ResolveReferences looks that handle up in the reader context and passes the
 * line type to the border, skipping a zero handle.
 */
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.IO.Builders
{
   internal class BorderBuilder : BuilderBase
   {
      private DxfTableBorder border;
      private ulong lineTypeHandle;

      public ulong LineTypeHandle
      {
         get { return this.lineTypeHandle; }
         set { this.lineTypeHandle = value; }
      }

      public BorderBuilder(DxfTableBorder border)
      {
         this.border = border;
      }

      public void ResolveReferences(DxfReaderBase context)
      {
         if (this.lineTypeHandle != 0UL)
         {
            this.border.SetLineType(context.GetHandledObject<DxfLineType>(this.lineTypeHandle));
         }
      }
   }
}

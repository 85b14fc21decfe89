/*
 * Holds a text entity's style handle and resolves the base entity references first. It then sets
 * the text style only when the handle is nonzero and the lookup finds a text style, so otherwise
 * the entity keeps its current style.
 */
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.IO.Builders
{
   internal class TextEntityBuilder : EntityBuilder
   {
      private ulong styleHandle;

      public TextEntityBuilder(DxfText instance)
         : base(instance)
      {
      }

      public ulong StyleHandle
      {
         get { return this.styleHandle; }
         set { this.styleHandle = value; }
      }

      public override void ResolveReferences(DxfReaderBase context)
      {
         base.ResolveReferences(context);
         if (this.styleHandle != 0UL)
         {
            DxfTextStyle style = context.GetHandledObject<DxfTextStyle>(this.styleHandle);
            if (style != null)
            {
               ((DxfText)this.Entity).Style = style;
            }
         }
      }
   }
}

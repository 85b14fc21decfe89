/*
 * Keeps two user coordinate system handles read for a view table record. Once the base references
 * are resolved, each nonzero handle is looked up and, when it finds a coordinate system, assigned
 * to the view's Ucs.
 */
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.IO.Builders
{
   internal class ViewBuilder : HandledObjectBuilder
   {
      private ulong ucsHandle;
      private ulong baseUcsHandle;

      public ViewBuilder(DxfView instance)
         : base(instance)
      {
      }

      public ulong UcsHandle
      {
         get { return this.ucsHandle; }
         set { this.ucsHandle = value; }
      }

      public ulong BaseUcsHandle
      {
         get { return this.baseUcsHandle; }
         set { this.baseUcsHandle = value; }
      }

      public override void ResolveReferences(DxfReaderBase context)
      {
         base.ResolveReferences(context);
         DxfView view = (DxfView)this.HandledObject;
         // Handles that are zero or find nothing leave Ucs unchanged.
         if (this.ucsHandle != 0UL)
         {
            DxfUcs ucs = context.GetHandledObject<DxfUcs>(this.ucsHandle);
            if (ucs != null)
            {
               view.Ucs = ucs;
            }
         }
         if (this.baseUcsHandle != 0UL)
         {
            DxfUcs ucs = context.GetHandledObject<DxfUcs>(this.baseUcsHandle);
            if (ucs != null)
            {
               view.Ucs = ucs;
            }
         }
      }
   }
}

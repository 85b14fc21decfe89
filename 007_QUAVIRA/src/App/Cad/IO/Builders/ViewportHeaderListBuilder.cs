/*
 * Resolves a list of handles into the model's viewport entity headers after loading. Objects of
 * that type are added to the model in list order. Objects of other types produce an error message
 * naming the handle, both types and the position, and handles that find nothing are skipped.
 */
using System.Collections.Generic;
using System.Text;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.IO.Builders
{
   internal class ViewportHeaderListBuilder : HandledObjectBuilder
   {
      private List<ulong> viewportHandles = new List<ulong>();

      public ViewportHeaderListBuilder(DxfHandledObject instance)
         : base(instance)
      {
      }

      public List<ulong> Handles
      {
         get { return this.viewportHandles; }
      }

      public override void ResolveReferences(DxfReaderBase context)
      {
         base.ResolveReferences(context);
         // arrayIndex counts every handle, including skipped ones, so it matches the handle's
         // position in Handles.
         int arrayIndex = 0;
         foreach (ulong handle in this.viewportHandles)
         {
            this.ResolveHandle(context, handle, arrayIndex);
            arrayIndex++;
         }
      }

      private void ResolveHandle(DxfReaderBase context, ulong handle, int arrayIndex)
      {
         var model = context.Model;
         var dxfObject = context.FindObjectByHandle(handle);
         DxfViewportEntityHeader header = dxfObject as DxfViewportEntityHeader;
         if (header != null)
         {
            model.ViewportEntityHeaders.Add(header);
         }
         else
         {
            if (dxfObject != null)
            {
               // 'Wrong type'-message.
               var message = new DxfMessage(DxfStatus.WrongType, Severity.Error);
               message.Parameters.Add(StringLookup.GetString(89972), handle);
               message.Parameters.Add(StringLookup.GetString(89981), dxfObject.GetType());
               message.Parameters.Add(StringLookup.GetString(89976), typeof(DxfViewportEntityHeader));
               message.Parameters.Add(StringLookup.GetString(89963), arrayIndex);
               context.Messages.Add(message);
            }
         }
      }
   }
}

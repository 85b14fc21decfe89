/*
 * Holds a viewport entity header with the handle of its view. ToString renders the header's
 * handle, its viewport's handle and the view handle with one shared number format, putting a fixed
 * placeholder in place of the viewport when there is none.
 */
using System;
using System.Text;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.IO.Builders
{
   internal class ViewportHeaderBuilder : HandledObjectBuilder
   {
      private ulong viewHandle;

      public ViewportHeaderBuilder(DxfViewportEntityHeader instance)
         : base(instance)
      {
      }

      public ulong ViewHandle
      {
         get { return this.viewHandle; }
         set { this.viewHandle = value; }
      }

      public override String ToString()
      {
         var instance = (DxfViewportEntityHeader)this.HandledObject;
         return String.Format(
            StringLookup.GetString(90001),
            instance.Handle.ToString(StringLookup.GetString(89992)),
            instance.Viewport != null ? instance.Viewport.Handle.ToString(StringLookup.GetString(89992)) : StringLookup.GetString(89974),
            viewHandle.ToString(StringLookup.GetString(89992)));
      }
   }
}

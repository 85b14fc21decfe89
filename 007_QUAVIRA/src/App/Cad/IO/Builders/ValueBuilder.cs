/*
 * Wraps a value with the handle of the object it refers to. ResolveReferences sets that object as
 * the value once all handles are loaded, and skips a zero handle, leaving the value as read.
 */
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.IO.Builders
{
   internal class ValueBuilder : BuilderBase
   {
      private readonly DxfValue value;
      private ulong valueHandle;

      public ValueBuilder(DxfValue value)
      {
         this.value = value;
      }

      public DxfValue Value
      {
         get { return this.value; }
      }

      public ulong ValueHandle
      {
         get { return this.valueHandle; }
         set { this.valueHandle = value; }
      }

      public void ResolveReferences(DxfReaderBase context)
      {
         if (this.valueHandle != 0UL)
         {
            this.value.SetValue(context.FindObjectByHandle(this.valueHandle));
         }
      }
   }
}

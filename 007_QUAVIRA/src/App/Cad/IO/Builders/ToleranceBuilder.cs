/*
 * Completes a tolerance entity after reading. It resolves the base entity references, sets the
 * dimension style from its handle when that handle resolves, and then applies any dimension style
 * overrides stored in the entity's extended data.
 */
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.IO.Builders
{
   internal class ToleranceBuilder : EntityBuilder
   {
      private ulong dimensionStyleHandle;

      public ToleranceBuilder(DxfTolerance instance)
         : base(instance)
      {
      }

      public ulong DimensionStyleHandle
      {
         get { return this.dimensionStyleHandle; }
         set { this.dimensionStyleHandle = value; }
      }

      public override void ResolveReferences(DxfReaderBase context)
      {
         base.ResolveReferences(context);
         DxfTolerance tolerance = (DxfTolerance)this.Entity;
         if (this.dimensionStyleHandle != 0UL)
         {
            DxfDimensionStyle style = context.GetHandledObject<DxfDimensionStyle>(this.dimensionStyleHandle);
            if (style != null)
            {
               tolerance.DimensionStyle = style;
            }
         }
         // Overrides come from extended data filed under the model's dimension style application
         // id. They are applied only when the entity has an overrides object to receive them.
         if (tolerance.DimensionStyleOverrides != null &&
             tolerance.ExtendedDataCollection.TryGetValue(context.Model.DstyleAppId, out DxfExtendedData extendedData))
         {
            DimensionStyleBuilder.ApplyExtendedData(tolerance.DimensionStyleOverrides, extendedData, context);
         }
      }
   }
}

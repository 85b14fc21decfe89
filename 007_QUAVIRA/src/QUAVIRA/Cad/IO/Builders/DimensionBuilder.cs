
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.IO.Builders
{
   /// <summary>
   /// Builder for a <see cref="DxfDimension"/> instance.
   /// </summary>
   internal class DimensionBuilder : EntityBuilder
   {
      /// <summary>
      /// Constructor from a <see cref="DxfDimension"/>.
      /// </summary>
      /// <param name="dimension">Dimension.</param>
      public DimensionBuilder(DxfDimension dimension)
         : base(dimension)
      { }

      /// <summary>
      /// Gets or sets the <see cref="DxfDimensionStyle"/> handle.
      /// </summary>
      public ulong DimensionStyleHandle { get; set; }

      /// <summary>
      /// Gets or sets the <see cref="DxfBlock"/> handle.
      /// </summary>
      public ulong BlockHandle { get; set; }

      /// <summary>
      /// Resolves the dimension style, the style overrides and the block
      /// of the <see cref="DxfDimension"/>.
      /// </summary>
      /// <param name="reader">Reader.</param>
      public override void ResolveReferences( DxfReaderBase reader )
      {
         base.ResolveReferences(reader);
         DxfDimension dimension = (DxfDimension)Entity;
         // An unresolved style handle leaves the dimension's current style in place.
         if (DimensionStyleHandle != 0)
         {
            DxfDimensionStyle dimStyle = reader.GetHandledObject<DxfDimensionStyle>(DimensionStyleHandle);
            if (dimStyle != null)
               dimension.DimensionStyle = dimStyle;
         }
         DxfExtendedData xData;
         // Overrides are only filled in when the dimension has an overrides object and extended
         // data under the model's application name.
         if (dimension.DimensionStyleOverrides != null &&
            dimension.ExtendedDataCollection.TryGetValue(reader.Model.Ac1021ExtendedDataAppName, out xData))
         {
            // Applied after the style is set, so the overrides are read against the resolved
            // dimension style.
            DimensionStyleBuilder.ApplyExtendedData(dimension.DimensionStyleOverrides, xData, reader);
         }
         if (BlockHandle != 0)
         {
            // Unlike the style, the block is assigned even when the handle does not resolve.
            DxfBlock block = reader.GetHandledObject<DxfBlock>(BlockHandle);
            dimension.Block = block;
         }
      }
   }
}

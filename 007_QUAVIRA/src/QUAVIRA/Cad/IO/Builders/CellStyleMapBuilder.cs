using System;
using System.Collections.Generic;
using System.Linq;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.IO.Builders
{
   /// <summary>
   /// Builder for a <see cref="DxfCellStyleMap"/>.
   /// </summary>
   internal class CellStyleMapBuilder : ObjectBuilder
   {
      private int position_;
      private List<CellStyleBuilder> cellStyleBuilders_ = new List<CellStyleBuilder>();
      private CellStyleBuilder cellStyleBuilder_;

      /// <summary>
      /// Constructor from a <see cref="DxfCellStyleMap"/>.
      /// </summary>
      /// <param name="cellStyleMap">Map to build.</param>
      public CellStyleMapBuilder( DxfCellStyleMap cellStyleMap )
         : base( cellStyleMap)
      {
      }

      /// <summary>
      /// Gets or sets the position.
      /// </summary>
      public int Position
      {
         get { return position_; }
         set { position_ = value; }
      }

      /// <summary>
      /// Gets the active <see cref="CellStyleBuilder"/>.
      /// </summary>
      public CellStyleBuilder CurrentCellStyle
      {
         get { return cellStyleBuilder_; }
      }

      /// <summary>
      /// Adds a new cell style builder.
      /// </summary>
      /// <returns>New cell style builder.</returns>
      public CellStyleBuilder AddCellStyle()
      {
         // The new builder becomes the current one, so values read next go to this cell style.
         cellStyleBuilder_ = new CellStyleBuilder(new DxfTableCellStyle());
         cellStyleBuilders_.Add(cellStyleBuilder_);
         return cellStyleBuilder_;
      }

      /// <summary>
      /// Applies properties gotten from cell styles to the style.
      /// </summary>
      /// <param name="reader">Reader.</param>
      /// <param name="style">Table style.</param>
      public void SyncCellStyles( DxfReaderBase reader, DxfTableStyle style )
      {
         foreach (CellStyleBuilder cellStyleBuilder in cellStyleBuilders_)
         {
            int index = -1;
            // Searches from the end, so with duplicate names the last match is replaced.
            for (int i = style.CellStyles.Count - 1; i >= 0; i--)
            {
               // Names match case-insensitively with invariant culture, so "Data" replaces "DATA".
               if (string.Compare(style.CellStyles[i].Name, cellStyleBuilder.Style.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
               {
                  index = i;
                  break;
               }
            }
            // Resolved before being stored so the stored style carries resolved references.
            cellStyleBuilder.Resolve(reader);
            // A matching name is replaced in place; a new name is appended.
            if (index >= 0)
               style.CellStyles[index] = cellStyleBuilder.Style;
            else
               style.CellStyles.Add(cellStyleBuilder.Style);
         }
         // The map is refilled from the style's cell styles after the builders are merged in.
         DxfCellStyleMap styleMap = style.GetCellStyleMap();
         if (styleMap != null)
         {
            styleMap.CellStyles.Clear();
            foreach (DxfTableCellStyle oldStyle in style.CellStyles)
               styleMap.CellStyles.Add(oldStyle);
         }
      }
   }
}

/*
 * Keeps a replaceable dictionary that maps each DXF block to the drawable built for it; the setter
 * swaps the whole map rather than merging.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
   public class DrawableStore
   {
      public Dictionary<DxfBlock, IDrawable> BlockToDrawable
      {
         get { return blockToDrawable; }
         set { blockToDrawable = value; }
      }

      private Dictionary<DxfBlock, IDrawable> blockToDrawable = new Dictionary<DxfBlock, IDrawable>();
   }
}

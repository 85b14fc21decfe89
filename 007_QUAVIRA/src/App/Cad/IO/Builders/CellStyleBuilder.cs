/*
 * Collects the values of one table cell style during reading and finishes it afterwards.
 * Successive numeric values go to margins and spacings by position, and a border flag picks which
 * of the six borders is being read. Child builders gathered along the way are resolved with the
 * style. Resolve first resolves the base value format, then fills in a default name for ids 1 to
 * 3, then resolves the children.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.IO.Builders
{
   internal class CellStyleBuilder : ValueFormatBuilder
   {
      private int borderFlags;
      private short valueCount;
      private LinkedList<BuilderBase> children = new LinkedList<BuilderBase>();

      public CellStyleBuilder(DxfTableCellStyle style)
         : base(style)
      {
      }

      public int BorderFlags
      {
         get { return this.borderFlags; }
         set { this.borderFlags = value; }
      }

      /// <summary>
      /// Only a single-bit flag selects a border: 4 gives the bottom border, while a combined value
      /// such as 3, or 0, gives null.
      /// </summary>
      public DxfTableBorder GetBorder()
      {
         switch (this.borderFlags)
         {
            case 1:
               return this.Style.BorderTop;
            case 2:
               return this.Style.BorderInsideHorizontal;
            case 4:
               return this.Style.BorderBottom;
            case 8:
               return this.Style.BorderLeft;
            case 16:
               return this.Style.BorderInsideVertical;
            case 32:
               return this.Style.BorderRight;
         }
         return null;
      }

      /// <summary>
      /// Values are applied by arrival order through valueSetters, so the third call, with
      /// valueCount 2, sets the bottom margin. From the seventh call on, the counter still grows
      /// but the value is dropped.
      /// </summary>
      public void ApplyNextValue(double value)
      {
         if (this.valueCount < 6)
         {
            valueSetters[this.valueCount](this.Style, value);
         }
         this.valueCount++;
      }

      public ICollection<BuilderBase> Children
      {
         get { return this.children; }
      }

      public DxfTableCellStyle Style
      {
         get { return (DxfTableCellStyle)this.ContentFormat; }
      }

      public void Resolve(DxfReaderBase context)
      {
         base.ResolveReferences(context);
         // A name already read is kept; the default is only set when the name is null or empty.
         if (this.Style.Id != 0)
         {
            switch (this.Style.Id)
            {
               case 1:
                  if (String.IsNullOrEmpty(this.Style.Name))
                  {
                     this.Style.Name = StringLookup.GetString(89652);
                  }
                  break;
               case 2:
                  if (String.IsNullOrEmpty(this.Style.Name))
                  {
                     this.Style.Name = StringLookup.GetString(89661);
                  }
                  break;
               case 3:
                  if (String.IsNullOrEmpty(this.Style.Name))
                  {
                     this.Style.Name = StringLookup.GetString(89637);
                  }
                  break;
            }
         }
         context.ResolveAll(this.children);
      }

      private static StyleSetter[] valueSetters = new StyleSetter[]
      {
         (tableCellStyle, value) => tableCellStyle.SetVerticalMargin(value),
         (tableCellStyle, value) => tableCellStyle.SetHorizontalMargin(value),
         (tableCellStyle, value) => tableCellStyle.SetBottomMargin(value),
         (tableCellStyle, value) => tableCellStyle.SetRightMargin(value),
         (tableCellStyle, value) => tableCellStyle.SetHorizontalSpacing(value),
         (tableCellStyle, value) => tableCellStyle.SetVerticalSpacing(value)
      };

      private delegate void StyleSetter(DxfTableCellStyle tableCellStyle, double value);
   }
}

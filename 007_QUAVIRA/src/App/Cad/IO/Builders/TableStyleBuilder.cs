/*
 * Completes a table style after reading by resolving each collected cell style and placing it on
 * the style. When the style's extension dictionary holds a cell style map for which the context
 * has a builder, that builder syncs the cell styles and nothing else is done here. Otherwise the
 * first three collected styles fill the data, title and header slots in that order if those are
 * empty. Every collected style is then merged into the style's CellStyles by name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.IO.Builders
{
   internal class TableStyleBuilder : ObjectBuilder
   {
      private DxfTableStyle tableStyle;
      private string tableStyleName = String.Empty;
      private DxfTableCellStyle currentCellStyle;
      // Collecting the DXF cell styles before setting them on the table style.
      private List<CellStyleBuilder> cellStyles = new List<CellStyleBuilder>();
      private CellStyleBuilder currentCellStyleBuilder;

      public TableStyleBuilder(DxfTableStyle instance)
         : base(instance)
      {
         this.tableStyle = instance;
      }

      public DxfTableStyle Style
      {
         get { return this.tableStyle; }
      }

      /// <summary>
      /// Gets or sets the name of the table style.
      /// </summary>
      public String StyleName
      {
         get { return this.tableStyleName; }
         set { this.tableStyleName = value; }
      }

      /// <summary>
      /// Gets the current cell style.
      /// </summary>
      public DxfTableCellStyle CellStyle
      {
         get { return this.currentCellStyle; }
      }

      public CellStyleBuilder CurrentCellStyleBuilder
      {
         get { return this.currentCellStyleBuilder; }
      }

      /// <summary>
      /// Creates a new cell style.
      /// </summary>
      public CellStyleBuilder BeginCellStyle()
      {
         // The new style becomes current, so values read next go to it, and it is also queued for
         // resolution.
         this.currentCellStyle = new DxfTableCellStyle();
         this.currentCellStyleBuilder = new CellStyleBuilder(this.currentCellStyle);
         this.cellStyles.Add(this.currentCellStyleBuilder);
         return this.currentCellStyleBuilder;
      }

      /// <summary>
      /// Adds a cell style builder to the table style.
      /// </summary>
      /// <param name="builder">Cell style builder.</param>
      public void AddCellStyle(CellStyleBuilder builder)
      {
         this.cellStyles.Add(builder);
      }

      public override void ResolveReferences(DxfReaderBase context)
      {
         base.ResolveReferences(context);
         // Cell styles are resolved first so that their default names exist before the name-based
         // merging below.
         foreach (var cellStyle in this.cellStyles)
         {
            cellStyle.Resolve(context);
         }
         bool replaced = false;
         if (this.tableStyle.ExtensionDictionary != null && this.tableStyle.ExtensionDictionary.Entries.Count > 0)
         {
            // The entry is looked up by a fixed key. The map counts as replaced only when the
            // entry's value is a cell style map with a registered builder.
            var entry = this.tableStyle.ExtensionDictionary.Entries.GetFirst(StringLookup.GetString(90070));
            if (entry != null)
            {
               DxfCellStyleMap styleMap = entry.Value as DxfCellStyleMap;
               if (styleMap != null)
               {
                  if (context.CellStyleBuilders.TryGetValue(styleMap, out CellStyleMapBuilder builder))
                  {
                     builder.SyncCellStyles(context, this.tableStyle);
                     replaced = true;
                  }
               }
            }
         }
         if (!replaced)
         {
            // Slots are filled by position: with two collected styles, index 0 becomes the data
            // style and index 1 the title style, and the header slot stays as it was. An empty
            // name gets a default before the style is assigned.
            if (this.tableStyle.DataCellStyle == null && this.cellStyles.Count > 0)
            {
               var cellStyle = this.cellStyles[0].Style;
               if (String.IsNullOrEmpty(cellStyle.Name))
               {
                  cellStyle.Name = StringLookup.GetString(90042);
               }
               this.tableStyle.DataCellStyle = cellStyle;
            }
            if (this.tableStyle.TitleCellStyle == null && this.cellStyles.Count > 1)
            {
               var cellStyle = this.cellStyles[1].Style;
               if (String.IsNullOrEmpty(cellStyle.Name))
               {
                  cellStyle.Name = StringLookup.GetString(90020);
               }
               this.tableStyle.TitleCellStyle = cellStyle;
            }
            if (this.tableStyle.HeaderCellStyle == null && this.cellStyles.Count > 2)
            {
               var cellStyle = this.cellStyles[2].Style;
               if (String.IsNullOrEmpty(cellStyle.Name))
               {
                  cellStyle.Name = StringLookup.GetString(90029);
               }
               this.tableStyle.HeaderCellStyle = cellStyle;
            }
            // A collected style whose name matches one already in CellStyles takes that style's
            // index, so order is kept, and new names are appended. The style's own TableCellStyle
            // is left out of the list.
            foreach (var cellStyle in this.cellStyles)
            {
               if (cellStyle.Style != this.tableStyle.TableCellStyle)
               {
                  DxfTableCellStyle newStyle = cellStyle.Style;
                  if (this.tableStyle.CellStyles.TryGetValue(newStyle.Name, out DxfTableCellStyle existingStyle))
                  {
                     int index = this.tableStyle.CellStyles.IndexOf(existingStyle);
                     this.tableStyle.CellStyles[index] = newStyle;
                  }
                  else
                  {
                     this.tableStyle.CellStyles.Add(newStyle);
                  }
               }
            }
         }
      }
   }
}

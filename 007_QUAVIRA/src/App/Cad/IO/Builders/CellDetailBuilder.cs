/*
 * Gathers what is read for one cell's properties: a value handle, a text style given by handle or
 * by name, and the cell's attribute links. AddAttribute creates an attribute on the cell and makes
 * it current, so following reads can fill its definition handle, while AttachAttribute only
 * registers a link built elsewhere. ResolveReferences runs after loading and turns those handles
 * and names into model objects.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.IO.Builders
{
   internal class CellDetailBuilder : BuilderBase
   {
      private TableCellProperties cell;
      private short flags;
      private int sequence;
      private short state;
      private ulong valueHandle;
      private string textStyleName;
      private ulong textStyleHandle;
      private short options;
      private TableAttributeLink currentAttribute;
      private List<TableAttributeLink> attributes;

      public CellDetailBuilder(TableCellProperties cell)
      {
         this.cell = cell;
      }

      public TableCellProperties Cell
      {
         get { return this.cell; }
      }

      public short Flags
      {
         get { return this.flags; }
         set { this.flags = value; }
      }

      public int Sequence
      {
         get { return this.sequence; }
         set { this.sequence = value; }
      }

      public short State
      {
         get { return this.state; }
         set { this.state = value; }
      }

      public ulong ValueHandle
      {
         get { return this.valueHandle; }
         set { this.valueHandle = value; }
      }

      public string TextStyleName
      {
         get { return this.textStyleName; }
         set { this.textStyleName = value; }
      }

      public ulong TextStyleHandle
      {
         get { return this.textStyleHandle; }
         set { this.textStyleHandle = value; }
      }

      public short Options
      {
         get { return this.options; }
         set { this.options = value; }
      }

      public TableAttributeLink CurrentAttribute
      {
         get { return this.currentAttribute; }
      }

      /// <summary>
      /// Adds a new attribute to the cell's own Attributes and wraps it in a link that becomes
      /// CurrentAttribute. It also records that link so ResolveReferences resolves its definition
      /// later.
      /// </summary>
      public TableAttributeLink AddAttribute()
      {
         DxfTableAttribute attribute = new DxfTableAttribute();
         this.cell.Attributes.Add(attribute);
         this.currentAttribute = new TableAttributeLink(attribute);
         if (this.attributes == null)
         {
            this.attributes = new List<TableAttributeLink>();
         }
         this.attributes.Add(this.currentAttribute);
         return this.currentAttribute;
      }

      /// <summary>
      /// Registers a link for resolution only; unlike AddAttribute it neither adds to the cell's
      /// Attributes nor changes CurrentAttribute.
      /// </summary>
      public void AttachAttribute(TableAttributeLink attribute)
      {
         if (this.attributes == null)
         {
            this.attributes = new List<TableAttributeLink>();
         }
         this.attributes.Add(attribute);
      }

      public void ResolveReferences(DxfReaderBase context)
      {
         // The content reference is only replaced when the lookup finds an object, so an
         // unresolved handle leaves the cell's existing reference.
         DxfHandledObject value = context.FindObjectByHandle(this.valueHandle);
         if (value != null)
         {
            this.cell.ContentReference = value;
         }
         // A nonzero handle wins over the name; the name is looked up in the model's text styles
         // only when no handle was read.
         if (this.textStyleHandle != 0UL)
         {
            this.cell.TextStyle = context.GetHandledObject<DxfTextStyle>(this.textStyleHandle);
         }
         else if (!String.IsNullOrEmpty(this.textStyleName))
         {
            this.cell.TextStyle = context.Model.TextStyles[this.textStyleName];
         }
         if (this.attributes != null)
         {
            foreach (TableAttributeLink attribute in this.attributes)
            {
               attribute.Resolve(context);
            }
         }
      }
   }
}

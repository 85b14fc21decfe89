/*
 * Links a table attribute to the handle of its attribute definition, which is read before the
 * definition may exist. Resolve sets the definition from the reader context afterwards.
 */
using System;
using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.IO.Builders
{
   internal class TableAttributeLink
   {
      private DxfTableAttribute attribute;
      private ulong attributeDefinitionHandle;

      public TableAttributeLink(DxfTableAttribute attribute)
      {
         this.attribute = attribute;
      }

      public DxfTableAttribute Attribute
      {
         get { return this.attribute; }
      }

      public ulong DefinitionHandle
      {
         get { return this.attributeDefinitionHandle; }
         set { this.attributeDefinitionHandle = value; }
      }

      /// <summary>
      /// Called by the cell builders that registered this link, during their own ResolveReferences.
      /// </summary>
      public void Resolve(DxfReaderBase context)
      {
         this.attribute.AttributeDefinition = context.GetHandledObject<DxfAttributeDefinition>(this.attributeDefinitionHandle);
      }
   }
}

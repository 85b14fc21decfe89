/*
 * Collects the handles read for a viewport entity, namely its frozen layers, clipping boundary,
 * coordinate systems and entity header. It resolves them into the viewport after loading. For
 * files in the AutoCAD 2004 to 2010 range, the viewport also runs ReadMviewExtendedData against
 * the model first.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.IO.Builders
{
   internal class ViewportBuilder : EntityBuilder
   {
      /// <summary>
      /// Created on first access of FrozenLayerHandles, so it stays null for viewports without
      /// frozen layers.
      /// </summary>
      private List<ulong> frozenLayerHandles;
      private ulong clippingBoundaryHandle;
      private ulong ucsHandle;
      private ulong orthoUcsHandle;
      private ulong headerHandle;
      private int? number;
      private int? order;

      public ViewportBuilder(DxfViewport instance)
         : base(instance)
      {
      }

      /// <summary>
      /// Gets the handles of the frozen layers in this viewport.
      /// </summary>
      public List<ulong> FrozenLayerHandles
      {
         get
         {
            if (this.frozenLayerHandles == null)
            {
               this.frozenLayerHandles = new List<ulong>();
            }
            return this.frozenLayerHandles;
         }
      }

      public ulong ClippingBoundaryHandle
      {
         get { return this.clippingBoundaryHandle; }
         set { this.clippingBoundaryHandle = value; }
      }

      public ulong UcsHandle
      {
         get { return this.ucsHandle; }
         set { this.ucsHandle = value; }
      }

      public ulong OrthoUcsHandle
      {
         get { return this.orthoUcsHandle; }
         set { this.orthoUcsHandle = value; }
      }

      /// <summary>
      /// Gets and sets the entity header handle of this viewport.
      /// </summary>
      public ulong HeaderHandle
      {
         get { return this.headerHandle; }
         set { this.headerHandle = value; }
      }

      public int? Number
      {
         get { return this.number; }
         set { this.number = value; }
      }

      public int? Order
      {
         get { return this.order; }
         set { this.order = value; }
      }

      public override void ResolveReferences(DxfReaderBase context)
      {
         base.ResolveReferences(context);
         DxfViewport viewport = (DxfViewport)this.Entity;
         // Both bounds are inclusive, so files of either end version take this path.
         if (context.Version >= DxfVersion.AutoCad2004 &&
             context.Version <= DxfVersion.AutoCad2010)
         {
            viewport.ReadMviewExtendedData(context.Model);
         }
         // Reads the field rather than the property, so resolving does not create an empty list.
         // Handles that find no layer are skipped, and the rest are added in read order.
         if (this.frozenLayerHandles != null)
         {
            foreach (ulong layerHandle in this.frozenLayerHandles)
            {
               DxfLayer layer = context.GetHandledObject<DxfLayer>(layerHandle);
               if (layer != null)
               {
                  viewport.FrozenLayers.Add(layer);
               }
            }
         }
         // Each reference below is assigned only for a nonzero handle, so a zero keeps the
         // viewport's current value.
         if (this.clippingBoundaryHandle != 0UL)
         {
            viewport.ClippingBoundaryEntity = context.GetHandledObject<DxfEntity>(this.clippingBoundaryHandle);
         }
         if (this.ucsHandle != 0UL)
         {
            viewport.Ucs = context.GetHandledObject<DxfUcs>(this.ucsHandle);
         }
         if (this.orthoUcsHandle != 0UL)
         {
            viewport.Ucs = context.GetHandledObject<DxfUcs>(this.orthoUcsHandle);
         }
         if (this.headerHandle != 0UL)
         {
            viewport.ViewportEntityHeader = context.GetHandledObject<DxfViewportEntityHeader>(this.headerHandle);
         }
      }
   }
}

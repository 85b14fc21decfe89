using System;
using System.Collections.Generic;

using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.IO.Builders
{
   /// <summary>
   /// Builds the contents of a <see cref="DxfBlock"/>.
   /// </summary>
   internal class BlockContentBuilder : HandledObjectBuilder
   {
      /// <summary>
      /// Created on first use by ChildHandles, so it stays null when no child handles were read.
      /// </summary>
      private List<ulong> entityHandles_;
      /// <summary>
      /// Created on first exclusion; null means nothing is to be removed.
      /// </summary>
      private HashSet<DxfEntity> filteredEntities_;
      private readonly List<DxfViewport> viewports_;

      /// <summary>
      /// Constructor from a <see cref="DxfBlock"/>.
      /// </summary>
      /// <param name="block">Block to build.</param>
      public BlockContentBuilder(DxfBlock block)
         : base(block)
      {
         viewports_ = new List<DxfViewport>();
      }

      /// <summary>
      /// Gets or sets the sort order.
      /// </summary>
      public int SortOrder { get; set; }

      /// <summary>
      /// Gets or sets if the block actually represents a layout.
      /// </summary>
      public bool IsLayoutBlock { get; set; }

      /// <summary>
      /// Gets or sets the handle or the first <see cref="DxfEntity"/>.
      /// </summary>
      public ulong FirstEntityHandle { get; set; }

      /// <summary>
      /// Gets or sets the handle of the last <see cref="DxfEntity"/>.
      /// </summary>
      public ulong LastEntityHandle { get; set; }

      /// <summary>
      /// Gets handles to <see cref="DxfEntity"/> instances.
      /// These are used when no first and last entity handles are set.
      /// </summary>
      public List<ulong> ChildHandles
      {
         // Lazily creates the list, which makes a non-null list the sign that child handles were
         // read.
         get
         {
            if (entityHandles_ == null)
               entityHandles_ = new List<ulong>();
            return entityHandles_;
         }
      }

      /// <summary>
      /// Gets or sets the <see cref="DxfBlockBegin"/> handle.
      /// </summary>
      public ulong BlockBeginHandle { get; set; }

      /// <summary>
      /// Gets or sets the <see cref="DxfBlockEnd"/> handle.
      /// </summary>
      public ulong BlockEndHandle { get; set; }

      /// <summary>
      /// Gets or sets <see cref="DxfLayout"/> handle.
      /// </summary>
      public ulong LayoutHandle { get; set; }

      /// <summary>
      /// Gets all <see cref="DxfViewport"/> instances contained in
      /// the block.
      /// </summary>
      public List<DxfViewport> Viewports => viewports_;

      /// <summary>
      /// Registers an entity that is to be removed from the block.
      /// </summary>
      /// <param name="entity">Entity.</param>
      public void ExcludeEntity( DxfEntity entity )
      {
         // The set ignores duplicates, so excluding an entity twice is harmless.
         if (filteredEntities_ == null)
            filteredEntities_ = new HashSet<DxfEntity>();
         if (!filteredEntities_.Contains(entity))
            filteredEntities_.Add(entity);
      }

      /// <summary>
      /// Removes the registered excluded entities from the block.
      /// </summary>
      public void RemoveExcludedEntities()
      {
         if (filteredEntities_ != null)
         {
            // The entities are copied first because the collection is cleared before being
            // refilled.
            DxfBlock block = (DxfBlock)HandledObject;
            DxfEntityCollection entities = block.Entities;
            DxfEntity[] es = entities.ToArray();
            // The block's entities are cleared and the survivors re-added in their original order;
            // EndEntityChanges closes this update.
            block.ClearEntities();
            entities.Clear();
            foreach (DxfEntity e in es)
            {
               if (!filteredEntities_.Contains(e))
                  entities.Add(e);
            }
            block.EndEntityChanges();
         }
      }

      /// <summary>
      /// Debugging support.
      /// </summary>
      /// <returns>ToString.</returns>
      public override string ToString()
      {
         string result = ((DxfBlock)HandledObject).Name;
         // A zero first handle means the range form was not used, so no range is shown.
         if (FirstEntityHandle != 0)
            result += ", " + FirstEntityHandle.ToString("X") + " - " + LastEntityHandle.ToString("X");
         return result;
      }

      /// <summary>
      /// Resolves the block-begin, layout, entities and block-end of the block.
      /// </summary>
      /// <param name="reader">Reader.</param>
      public override void ResolveReferences( DxfReaderBase reader )
      {
         // Block-begin comes first, then layout and entities, then block-end; a zero handle means
         // the reference was absent.
         base.ResolveReferences(reader);
         DxfBlock block = (DxfBlock)HandledObject;
         if (BlockBeginHandle != 0)
            block.BlockBegin = reader.GetHandledObject<DxfBlockBegin>(BlockBeginHandle);
         if (LayoutHandle != 0)
         {
            LayoutBuilder layoutBuilder = reader.FindBuilderByHandle(LayoutHandle) as LayoutBuilder;
            if (layoutBuilder != null)
            {
               // The layout is only linked when it points back to this block; otherwise a warning
               // is recorded and the block keeps its layout.
               if (layoutBuilder.BlockHandle == block.Handle)
               {
                  DxfLayout layout = (DxfLayout)layoutBuilder.HandledObject;
                  if (layout != null)
                     block.Layout = layout;
               }
               else
               {
                  DxfMessage message = new DxfMessage(
                     DxfStatus.BlockLayoutReferenceCorrupt, Severity.Warning, "BlockLayoutWarning",
                     block.Handle
                  );
                  message.Parameters.Add("BlockName", block.Name);
                  reader.Messages.Add(message);
               }
            }
         }
         // The range form needs both ends; it walks builders from the first handle until the last
         // is reached or the chain runs out.
         if (FirstEntityHandle != 0 && LastEntityHandle != 0)
         {
            EntityBuilder entityBuilder = reader.FindReferenceBuilder(FirstEntityHandle);
            while (entityBuilder != null)
            {
               DxfEntity e = entityBuilder.Entity;
               AddToEntityCollection(reader, block, e);
               // The last entity is added before the loop stops, so the range is inclusive.
               if (entityBuilder.HandledObject.Handle == LastEntityHandle)
                  break;
               entityBuilder = reader.FindNextReferenceBuilder(entityBuilder);
            }
         }
         else if (entityHandles_ != null)
         {
            foreach (ulong h in entityHandles_)
            {
               EntityBuilder entityBuilder = reader.FindReferenceBuilder(h);
               if (entityBuilder != null)
               {
                  DxfEntity e = entityBuilder.Entity;
                  AddToEntityCollection(reader, block, e);
               }
            }
         }
         if (BlockEndHandle != 0)
            block.BlockEnd = reader.GetHandledObject<DxfBlockEnd>(BlockEndHandle);
         // An extension dictionary entry under this name marks the external reference as unloaded.
         if (block.ExtensionDictionary != null && block.ExtensionDictionary.Entries.Contains(StringLookup.GetString(89259)))
            block.IsExternalReferenceUnloaded = true;
      }

      /// <summary>
      /// Add entity to the block's collection of entities.
      /// </summary>
      /// <param name="reader">Reader.</param>
      /// <param name="block">Block.</param>
      /// <param name="entity">Entity to add.</param>
      private void AddToEntityCollection( DxfReaderBase reader, DxfBlock block, DxfEntity entity )
      {
         // Viewports are collected separately and never enter the block's entity collection.
         if (entity is DxfViewport viewport)
         {
            viewports_.Add(viewport);
            return;
         }
         // Unknown entities are dropped only when the read configuration says to ignore them.
         if (reader.ReadConfig.ReadUnknownEntityHandling != ReadUnknownEntityHandling.Ignore || !(entity is DxfUnknownEntity))
            block.Entities.Add(entity);
      }
   }
}

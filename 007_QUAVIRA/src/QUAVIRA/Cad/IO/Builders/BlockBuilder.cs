using System;

using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO.Builders
{
   /// <summary>
   /// Builder for the <see cref="DxfBlock"/> of a <see cref="DxfBlockBegin"/> entity.
   /// </summary>
   internal class BlockBuilder : BlockBeginBuilder
   {
      /// <summary>
      /// Constructor from a <see cref="DxfBlockBegin"/> entity.
      /// </summary>
      /// <param name="blockBegin">Block-begin.</param>
      public BlockBuilder(DxfBlockBegin blockBegin)
         : base(blockBegin)
      { }

      /// <summary>
      /// Gets or sets block-type flags.
      /// </summary>
      public BlockFlags? BlockFlags { get; set; }

      /// <summary>
      /// Gets or sets the contained entities.
      /// </summary>
      public DxfEntityCollection Entities { get; set; }

      /// <summary>
      /// Gets or sets the base-point.
      /// </summary>
      public Vector3D BasePoint { get; set; } = Vector3D.Zero;

      /// <summary>
      /// Gets or sets the description.
      /// </summary>
      public string Description { get; set; }

      /// <summary>
      /// Gets or sets the name of the external reference.
      /// </summary>
      public string ExternalReference { get; set; }

      /// <summary>
      /// Gets or sets a flag indicating if the external reference is un-loaded.
      /// </summary>
      public bool? IsExternalReferenceUnloaded { get; set; }

      /// <summary>
      /// Gets or sets the <see cref="DxfBlockEnd"/>.
      /// </summary>
      public DxfBlockEnd BlockEnd { get; set; }

      /// <summary>
      /// Applies the read values to the block of the block-begin entity.
      /// A block that had to be created is handed to the reader.
      /// </summary>
      /// <param name="reader">Reader.</param>
      public override void ResolveReferences( DxfReaderBase reader )
      {
         // The base class resolves shared references before the block is touched; HandledObject
         // may not be a block-begin, in which case nothing is applied.
         base.ResolveReferences(reader);
         DxfBlockBegin blockBegin = HandledObject as DxfBlockBegin;
         if (blockBegin != null)
         {
            DxfBlock block = blockBegin.Block;
            bool addBlockToDocument = false;
            // A block-begin with no block yet gets a new block named after BlockName; only such a
            // new block is handed to the reader at the end.
            if (block == null)
            {
               block = new DxfBlock(BlockName);
               addBlockToDocument = true;
            }
            block.BlockBegin = blockBegin;
            // A missing block-end is replaced by an empty one so the block always ends up with a
            // block end.
            if (BlockEnd == null)
               BlockEnd = new DxfBlockEnd();
            block.BlockEnd = BlockEnd;

            if (BlockFlags.HasValue)
               block.Flags = BlockFlags.Value;

            // Entities, description and external reference are only applied when read, so unread
            // values keep what the block already had.
            if (Entities != null)
               block.SetEntities(Entities);

            // The base point is always applied; when none was read it is the zero vector.
            block.SetBasePoint(BasePoint);

            if (Description != null)
               block.Description = Description;

            if (ExternalReference != null)
               block.ExternalReference = ExternalReference;
            // Restore the block end, in case it was overwritten.
            block.BlockEnd = BlockEnd;

            // Applied after the block end is restored, and only when a value was read.
            if (IsExternalReferenceUnloaded.HasValue)
               block.IsExternalReferenceUnloaded = IsExternalReferenceUnloaded.Value;

            // Handing the block over last lets the reader see it fully populated.
            if (addBlockToDocument)
               reader.ReconcileBlock(block);
         }
      }
   }
}

using System;
using System.Collections.Generic;

using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.IO.Builders
{
   /// <summary>
   /// Base class for builders of objects that hold blocks.
   /// </summary>
   internal class BlockHolderBase : HandledObjectBuilder
   {
      /// <summary>
      /// Constructor from the object to build.
      /// </summary>
      /// <param name="handledObject">Object to build.</param>
      protected BlockHolderBase( DxfHandledObject handledObject )
         : base(handledObject)
      { }

      /// <summary>
      /// Builder that hands all read blocks to the reader.
      /// </summary>
      internal class BlockGroupBuilder : BlockHolderBase
      {
         /// <summary>
         /// Constructor from the object to build.
         /// </summary>
         /// <param name="handledObject">Object to build.</param>
         public BlockGroupBuilder( DxfHandledObject handledObject )
            : base(handledObject)
         { }

         /// <summary>
         /// Hands the block of each table builder to the reader.
         /// </summary>
         /// <param name="reader">Reader.</param>
         public override void ResolveReferences( DxfReaderBase reader )
         {
            // Every table builder is cast to BlockContentBuilder, so the table builders are
            // expected to be block builders only.
            base.ResolveReferences(reader);
            // Each block from a table builder is handed to the reader in table order.
            foreach (BlockContentBuilder blockBuilder in reader.TableBuilders)
               reader.ReconcileBlock((DxfBlock)blockBuilder.HandledObject);
         }
      }

      /// <summary>
      /// Builder that hands the blocks referred to by handles to the reader.
      /// </summary>
      internal class BlockLinkBuilder : BlockHolderBase
      {
         private int sequence_;
         private ulong firstHandle_;
         private ulong secondHandle_;
         private List<ulong> handles_ = new List<ulong>();

         /// <summary>
         /// Constructor from the object to build.
         /// </summary>
         /// <param name="handledObject">Object to build.</param>
         public BlockLinkBuilder( DxfHandledObject handledObject )
            : base(handledObject)
         { }

         /// <summary>
         /// Gets or sets the sequence number.
         /// </summary>
         public int Sequence
         {
            get { return sequence_; }
            set { sequence_ = value; }
         }

         /// <summary>
         /// Gets the additional block handles.
         /// </summary>
         public List<ulong> Handles
         {
            get { return handles_; }
         }

         /// <summary>
         /// Gets or sets the first block handle.
         /// </summary>
         public ulong FirstHandle
         {
            get { return firstHandle_; }
            set { firstHandle_ = value; }
         }

         /// <summary>
         /// Gets or sets the second block handle.
         /// </summary>
         public ulong SecondHandle
         {
            get { return secondHandle_; }
            set { secondHandle_ = value; }
         }

         /// <summary>
         /// Hands each referred block to the reader.
         /// </summary>
         /// <param name="reader">Reader.</param>
         public override void ResolveReferences( DxfReaderBase reader )
         {
            base.ResolveReferences(reader);
            // Zero or unresolvable handles yield no block and are skipped.
            ReconcileBlockByHandle(reader, firstHandle_);
            ReconcileBlockByHandle(reader, secondHandle_);
            // The first and second handles are handed over before the additional ones.
            foreach (ulong handle in handles_)
               ReconcileBlockByHandle(reader, handle);
         }

         private static void ReconcileBlockByHandle( DxfReaderBase reader, ulong handle )
         {
            // Blocks that cannot be found are passed over silently.
            DxfBlock block = reader.GetHandledObject<DxfBlock>(handle);
            if (block != null)
               reader.ReconcileBlock(block);
         }
      }
   }
}

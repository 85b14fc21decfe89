/*
 * Collects block definitions and block builders while a DXF file is read, then uses base-class
 * hooks to link them and to place viewports. Blocks and builders are grouped by block name in the
 * order they arrive. ResolveTableBuilders pairs blocks that lack begin or end markers with
 * builders of the same name by position, then resolves references on the chosen builders.
 * OnLayoutsLoaded gives the model's entities to the model-space block, and OnGroupsLoaded assigns
 * each viewport to a layout and reorders each layout's viewports by number. The hooks read
 * whatever AddBlock and AddBuilder have stored by the time they run.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.IO
{
    internal class DxfFileReader : DxfReaderBase
    {
        private string fileName;
        private object source;
        /// <summary>
        /// Blocks keyed by name. Each value is a list because several blocks may share a name, kept
        /// in AddBlock order so ResolveTableBuilders can pair them with builders by index.
        /// </summary>
        private Dictionary<string, List<DxfBlock>> blocksByName = new Dictionary<string, List<DxfBlock>>();
        /// <summary>
        /// Builders keyed by BlockName, in AddBuilder order; index i here is matched with index i
        /// of the same name in blocksByName.
        /// </summary>
        private Dictionary<string, List<BlockBuilder>> buildersByOwner = new Dictionary<string, List<BlockBuilder>>();
        /// <summary>
        /// Every builder accepted by AddBuilder, in arrival order, regardless of name.
        /// </summary>
        private List<BlockBuilder> blockBuilders = new List<BlockBuilder>();

        public DxfFileReader(DxfModel model, DxfMessageCollection messages, ReadConfig config)
            : base(model, messages, config)
        {
        }

        public override FileFormat SourceFormat
        {
            get { return FileFormat.Dxf; }
        }

        public Dictionary<string, List<DxfBlock>> BlocksByName
        {
            get { return blocksByName; }
        }

        public Dictionary<string, List<BlockBuilder>> BuildersByOwner
        {
            get { return buildersByOwner; }
        }

        public string FileName
        {
            get { return fileName; }
        }

        public object Source
        {
            get { return source; }
        }

        public void SetSource(string fileName, object source)
        {
            this.fileName = fileName;
            this.source = source;
        }

        /// <summary>
        /// Appends the block to the list for its name, creating a one-slot list the first time a
        /// name is seen; duplicate names are kept, not replaced.
        /// </summary>
        public void AddBlock(DxfBlock block)
        {
            List<DxfBlock> blocks;
            if (!blocksByName.TryGetValue(block.Name, out blocks))
            {
                blocks = new List<DxfBlock>(1);
                blocksByName.Add(block.Name, blocks);
            }
            blocks.Add(block);
        }

        public void AddBuilder(BlockBuilder builder)
        {
            // A builder without a name cannot be keyed, so it is rejected before either collection
            // is touched.
            if (builder.BlockName == null)
            {
                throw new ArgumentException(StringLookup.GetString(67819));
            }
            List<BlockBuilder> builders;
            if (!buildersByOwner.TryGetValue(builder.BlockName, out builders))
            {
                builders = new List<BlockBuilder>(1);
                buildersByOwner.Add(builder.BlockName, builders);
            }
            builders.Add(builder);
            blockBuilders.Add(builder);
        }

        /// <summary>
        /// Once layouts exist, the model-space block, if one is found, and its layout, if it has
        /// one, receive the model's top-level entity collection.
        /// </summary>
        protected override void OnLayoutsLoaded()
        {
            DxfBlock modelSpaceBlock = DxfBlock.GetModelSpaceBlock(Model, !Model.Header.Handling, false);
            if (modelSpaceBlock != null)
            {
                modelSpaceBlock.SetEntities(Model.Entities);
                if (modelSpaceBlock.Layout != null)
                {
                    modelSpaceBlock.Layout.SetEntities(Model.Entities, false);
                }
            }
        }

        /// <summary>
        /// Runs the base resolution first, then fills in any missing BlockBegin and BlockEnd on
        /// named blocks from builders, and resolves references only on the builders chosen. Only
        /// names that have builders are visited, so a block whose name has no builder is left
        /// untouched.
        /// </summary>
        protected override void ResolveTableBuilders()
        {
            base.ResolveTableBuilders();
            List<BlockBuilder> buildersToResolve = new List<BlockBuilder>();
            foreach (string blockName in buildersByOwner.Keys)
            {
                List<DxfBlock> blocks;
                List<BlockBuilder> builders = buildersByOwner[blockName];
                if (blocksByName.TryGetValue(blockName, out blocks))
                {
                    // When several blocks share the name, block i takes builder i, and blocks past
                    // the last builder reuse the last one: with 3 blocks and 2 builders, blocks 0,
                    // 1 and 2 take builders 0, 1 and 1. All builders of the name are then
                    // resolved.
                    if (blocks.Count > 1)
                    {
                        for (int i = 0; i < blocks.Count; i++)
                        {
                            DxfBlock block = blocks[i];
                            if (block.BlockBegin == null)
                            {
                                if (i < builders.Count)
                                {
                                    block.BlockBegin = (DxfBlockBegin)builders[i].HandledObject;
                                }
                                else
                                {
                                    block.BlockBegin = (DxfBlockBegin)builders[builders.Count - 1].HandledObject;
                                }
                            }
                            if (block.BlockEnd == null)
                            {
                                if (i < builders.Count)
                                {
                                    block.BlockEnd = builders[i].BlockEnd;
                                }
                                else
                                {
                                    block.BlockEnd = builders[builders.Count - 1].BlockEnd;
                                }
                            }
                        }
                        buildersToResolve.AddRange(builders);
                    }
                    else if (blocks.Count == 1)
                    {
                        // With a single block, only the last builder of its name is used and
                        // resolved; with 3 builders named X, only the third is used.
                        DxfBlock block = blocks[0];
                        if (block.BlockBegin == null)
                        {
                            block.BlockBegin = (DxfBlockBegin)builders[builders.Count - 1].HandledObject;
                        }
                        if (block.BlockEnd == null)
                        {
                            block.BlockEnd = builders[builders.Count - 1].BlockEnd;
                        }
                        buildersToResolve.Add(builders[builders.Count - 1]);
                    }
                }
                else
                {
                    // No block has this name, so nothing is filled in, but every builder of the
                    // name is still resolved.
                    buildersToResolve.AddRange(builders);
                }
            }
            // References are resolved only after all begin and end markers have been filled in.
            foreach (BlockBuilder builder in buildersToResolve)
            {
                builder.ResolveReferences(this);
            }
        }

        /// <summary>
        /// Places each viewport from BlockRecordBuilders into a layout's Viewports, then rebuilds
        /// each layout's list so that unnumbered viewports come first and numbered ones follow in
        /// ascending order.
        /// </summary>
        protected override void OnGroupsLoaded()
        {
            // Maps each viewport entity back to its builder, so the reordering pass can read the
            // builder's Number.
            Dictionary<DxfEntity, ViewportBuilder> buildersByViewport = new Dictionary<DxfEntity, ViewportBuilder>();
            DxfLayout paperSpaceLayout;
            foreach (ViewportBuilder viewportBuilder in BlockRecordBuilders)
            {
                buildersByViewport.Add(viewportBuilder.Entity, viewportBuilder);
            }
            // Null when there is no active paper-space block or when that block has no layout.
            paperSpaceLayout = Model.ActivePaperSpaceBlock?.Layout;
            foreach (ViewportBuilder viewportBuilder in BlockRecordBuilders)
            {
                DxfViewport viewport = (DxfViewport)viewportBuilder.Entity;
                // When no owner is recorded, the first persistent reactor that is a block with a
                // layout becomes the owner and supplies the layout.
                if (viewport.OwnerObjectSoftReference == null)
                {
                    DxfLayout ownerLayout = null;
                    if (viewport.PersistentReactorCount > 0)
                    {
                        foreach (DxfHandledObject reactor in viewport.PersistentReactors)
                        {
                            DxfBlock reactorBlock = reactor as DxfBlock;
                            if (reactorBlock != null && reactorBlock.Layout != null)
                            {
                                viewport.SetOwnerObjectSoftReference(reactorBlock);
                                ownerLayout = reactorBlock.Layout;
                                break;
                            }
                        }
                    }
                    // Fallback without an owner: paper-space viewports go to the active
                    // paper-space layout when one exists, and all others go to the model layout.
                    // No owner reference is set on this path.
                    if (ownerLayout == null)
                    {
                        if (viewport.PaperSpace && paperSpaceLayout != null)
                        {
                            paperSpaceLayout.Viewports.Add(viewport);
                        }
                        else
                        {
                            Model.ModelLayout.Viewports.Add(viewport);
                        }
                    }
                    else
                    {
                        ownerLayout.Viewports.Add(viewport);
                    }
                }
                else
                {
                    // An owner that is recorded but is not a block logs a WrongViewportOwnerType
                    // warning. The owner is then replaced with the active paper-space block for
                    // paper-space viewports, or with the model-space block otherwise.
                    DxfBlock ownerBlock = viewport.OwnerObjectSoftReference as DxfBlock;
                    if (ownerBlock == null)
                    {
                        Messages.Add(new DxfMessage(
                            DxfStatus.WrongViewportOwnerType,
                            Severity.Warning,
                            StringLookup.GetString(67779),
                            viewport,
                            StringLookup.GetString(67788),
                            viewport.OwnerObjectSoftReference));
                        if (viewport.PaperSpace && Model.ActivePaperSpaceBlock != null)
                        {
                            ownerBlock = Model.ActivePaperSpaceBlock;
                        }
                        else
                        {
                            ownerBlock = Model.ModelSpaceBlock;
                        }
                        viewport.SetOwnerObjectSoftReference(ownerBlock);
                    }
                    DxfLayout ownerLayout = ownerBlock.Layout;
                    // An owner block without a layout sends the viewport to the model layout.
                    if (ownerLayout == null)
                    {
                        Model.ModelLayout.Viewports.Add(viewport);
                    }
                    else
                    {
                        ownerLayout.Viewports.Add(viewport);
                    }
                }
            }
            // Reorders each layout. Viewports whose builder Number is null or 0 keep their
            // relative order at the front, and the rest are sorted by Number, so numbers 3, null,
            // 1, 0 become null, 0, 1, 3.
            foreach (DxfLayout layout in Model.Layouts)
            {
                List<DxfViewport> unnumberedViewports = new List<DxfViewport>();
                List<ViewportBuilder> numberedBuilders = new List<ViewportBuilder>();
                foreach (DxfViewport viewport in layout.Viewports)
                {
                    ViewportBuilder viewportBuilder = buildersByViewport[viewport];
                    if (viewportBuilder.Number.HasValue)
                    {
                        if (viewportBuilder.Number.Value != 0)
                        {
                            numberedBuilders.Add(viewportBuilder);
                            continue;
                        }
                    }
                    unnumberedViewports.Add(viewport);
                }
                numberedBuilders.Sort(CompareViewportNumbers);
                // The list is rebuilt in place, so anything holding layout.Viewports sees the new
                // order.
                layout.Viewports.Clear();
                layout.Viewports.AddRange(unnumberedViewports);
                foreach (ViewportBuilder viewportBuilder in numberedBuilders)
                {
                    layout.Viewports.Add((DxfViewport)viewportBuilder.Entity);
                }
            }
        }

        /// <summary>
        /// Orders builders by Number in ascending order, treating a null Number as 0; only builders
        /// with non-zero numbers reach it. List.Sort is not stable, so builders with equal numbers
        /// may swap places.
        /// </summary>
        private static int CompareViewportNumbers(ViewportBuilder x, ViewportBuilder y)
        {
            int xNumber = 0;
            int yNumber = 0;
            if (x.Number.HasValue)
            {
                xNumber = x.Number.Value;
            }
            if (y.Number.HasValue)
            {
                yNumber = y.Number.Value;
            }
            int result;
            if (xNumber < yNumber)
            {
                result = -1;
            }
            else if (xNumber > yNumber)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
            return result;
        }
    }
}

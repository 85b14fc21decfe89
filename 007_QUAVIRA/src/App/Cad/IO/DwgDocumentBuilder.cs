/*
 * Attaches viewports and paper space entities to the model's layouts once the base reader has
 * loaded them. After layouts load, the paper space block's entities are handed to the model. After
 * groups load, viewports are assigned in three passes: from an owner block's builder to each
 * layout that has none of its own, from viewport header entries to the active layout, and from
 * each viewport builder to a block's layout chosen by its LineWeight value. All passes look
 * builders up by handle through the shared base state.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO {
    /// <summary>
    /// Reads Autocad(r) binary drawing files.
    /// </summary>
    internal class DwgDocumentBuilder : DxfReaderBase {
        public DwgDocumentBuilder(DxfModel model, DxfMessageCollection messages, ReadConfig config) : base(model, messages, config) {
        }

        public override FileFormat SourceFormat => FileFormat.Dwg;

        protected override void OnLayoutsLoaded() {
            // When no paper space block is found, the entity assignment is skipped.
            DxfBlock paperSpaceBlock = DxfBlock.GetPaperSpaceBlock(Model, true, false);
            if (paperSpaceBlock != null) {
                Model.AssignPaperSpaceEntities(paperSpaceBlock.Entities);
            }
        }

        protected override void OnGroupsLoaded() {
            foreach (DxfLayout layout in Layouts) {
                LayoutBuilder layoutBuilder = FindBuilderByHandle(layout.Handle) as LayoutBuilder;
                // Only layouts whose own builder collected no viewports borrow them from their
                // owner block's builder; layouts without a registered LayoutBuilder are skipped.
                if (layoutBuilder != null && !layoutBuilder.HasViewports) {
                    DxfBlock ownerBlock = layout.OwnerBlock;
                    if (ownerBlock != null) {
                        BlockContentBuilder blockBuilder = FindBuilderByHandle(ownerBlock.Handle) as BlockContentBuilder;
                        if (blockBuilder != null && blockBuilder.Viewports.Count > 0) {
                            for (int i = 0; i < blockBuilder.Viewports.Count; i++) {
                                DxfViewport dxfViewport = blockBuilder.Viewports[i];
                                // The first viewport whose header name matches the looked-up
                                // string moves to index 0 and the others keep their order, so
                                // [A,B,C] with B matching becomes [B,A,C]; the break stops after
                                // one move.
                                if (dxfViewport.ViewportEntityHeader != null && dxfViewport.ViewportEntityHeader.Name == StringLookup.GetString(71130)) {
                                    blockBuilder.Viewports.RemoveAt(i);
                                    blockBuilder.Viewports.Insert(0, dxfViewport);
                                    break;
                                }
                            }
                            // The reordered list is appended, so any entries already in
                            // layout.Viewports stay ahead of it.
                            layout.Viewports.AddRange(blockBuilder.Viewports);
                        }
                    }
                }
            }
            DxfLayout dxfLayout = Model.GetActiveLayout();
            if (dxfLayout != null) {
                // Each header's viewport joins the active layout unless it is already present,
                // which prevents duplicates of viewports added in the previous pass.
                foreach (ViewportHeaderBuilder headerBuilder in ViewportEntries) {
                    DxfViewport viewport = ((DxfViewportEntityHeader)headerBuilder.HandledObject).Viewport;
                    if (viewport != null && !dxfLayout.Viewports.Contains(viewport)) {
                        dxfLayout.Viewports.Add(viewport);
                    }
                }
            }
            foreach (ViewportBuilder viewportBuilder in BlockRecordBuilders) {
                DxfViewport viewport = (DxfViewport)viewportBuilder.HandledObject;
                // LineWeight selects the target block: 0 uses the block at VisualStyleHandle and
                // also records it as the soft owner, while 1 and 2 use the reserved handles. Any
                // other value leaves the viewport unattached in this pass.
                switch (viewportBuilder.LineWeight) {
                    case 0:
                        if (viewportBuilder.VisualStyleHandle != 0) {
                            DxfBlock ownerBlock = GetHandledObject<DxfBlock>(viewportBuilder.VisualStyleHandle);
                            viewport.SetOwnerObjectSoftReference(ownerBlock);
                            if (ownerBlock.Layout != null && !ownerBlock.Layout.Viewports.Contains(viewport)) {
                                ownerBlock.Layout.Viewports.Add(viewport);
                            }
                        }
                        break;
                    case 1:
                        // A zero handle means no block is looked up for this case.
                        if (ReservedHandleOne != 0) {
                            DxfBlock firstBlock = GetHandledObject<DxfBlock>(ReservedHandleOne);
                            if (firstBlock != null && firstBlock.Layout != null && !firstBlock.Layout.Viewports.Contains(viewport)) {
                                firstBlock.Layout.Viewports.Add(viewport);
                            }
                        }
                        break;
                    case 2:
                        if (ReservedHandleTwo != 0) {
                            DxfBlock secondBlock = GetHandledObject<DxfBlock>(ReservedHandleTwo);
                            if (secondBlock != null && secondBlock.Layout != null && !secondBlock.Layout.Viewports.Contains(viewport)) {
                                secondBlock.Layout.Viewports.Add(viewport);
                            }
                        }
                        break;
                }
            }
        }
    }
}

/*
 * Represents a block reference that carries an optional link to a viewport object and uses that
 * link to decide where it is drawn and visible. Its drawing overrides call ShouldDrawNested, which
 * inspects the root draw context, before handing off to the DxfInsert drawing code.
 * IsVisibleInContext applies a similar test based on the layout, the context's viewport and
 * whether a root block context exists. Cloning carries the viewport link across, sharing it within
 * one model and cloning it into another, and on output the object reports itself as an INSERT
 * entity of class AcDbBlockReference.
 */
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Drawing.Wireframe;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.InventorDrawing
{
    /// <summary>
    /// Description of InventorDrawingBlockReference.
    /// </summary>
    public class DxfIDBlockReference : DxfInsert
    {
        /// <summary>
        /// Held as a DxfObjectReference that starts as DxfObjectReference.Null; the Viewport
        /// property casts its Value to DxfHandledObject on read and wraps assigned values with
        /// GetReference.
        /// </summary>
        private DxfObjectReference m_viewport = DxfObjectReference.Null;
        /// <summary>Constructor.</summary>
        public DxfIDBlockReference() {}

        ///<summary>Constructor.</summary>
        /// <param name="block">Block.</param>
        public DxfIDBlockReference(DxfBlock block)
            : base(block)
        {}

        /// <summary>Constructor.</summary>
        /// <param name="block">Block.</param>
        /// <param name="insertionPoint">Insertion point.</param>
        public DxfIDBlockReference(DxfBlock block, Point3D insertionPoint)
            : base(block, insertionPoint)
        {}

        /// <summary>The viewport in which this block reference must be drawn.</summary>
        public DxfHandledObject Viewport { get { return (DxfHandledObject)m_viewport.Value; } set { m_viewport = DxfObjectReference.GetReference(value); } }

        // --- ACAD OBJECT ---

        /// <summary>
        /// Draws this DxfIDBlockReference in 2d (wireframe).
        /// </summary>
        /// <param name="context"></param>
        /// <param name="graphicsFactory"></param>
        public override void DrawInternal(DrawContext.Wireframe context, IWireframeGraphicsFactory graphicsFactory)
        {
            // Base drawing runs only when ShouldDrawNested allows it for the root context;
            // otherwise this reference draws nothing in this pass.
            if (ShouldDrawNested(context))
                base.DrawInternal(context, graphicsFactory);
        }

        /// <summary>
        /// Draws this DxfIDBlockReference in 2d (wireframe).
        /// </summary>
        /// <param name="context"></param>
        /// <param name="graphicsFactory"></param>
        public override void DrawInternal(DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory)
        {
            if (ShouldDrawNested(context))
                base.DrawInternal(context, graphicsFactory);
        }

        /// <summary>
        /// Draws this DxfIDBlockReference in 2d (wireframe).
        /// </summary>
        /// <param name="context"></param>
        /// <param name="drawableStore"></param>
        /// <param name="drawable"></param>
        public override void DrawInternal(DrawContext.Wireframe context, DrawableStore drawableStore, EntityDrawable drawable)
        {
            // Unlike the other drawing overloads, this one forwards to the base without the
            // ShouldDrawNested check.
            base.DrawInternal(context, drawableStore, drawable);
        }

        /// <summary>
        /// Draws this DxfIDBlockReference in 2d (surface).
        /// </summary>
        /// <param name="context"></param>
        /// <param name="graphicsFactory"></param>
        public override void DrawInternal(DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory)
        {
            if (ShouldDrawNested(context))
                base.DrawInternal(context, graphicsFactory);
        }

        /// <summary>
        /// Draws this DxfIDBlockReference in 2d (surface).
        /// </summary>
        /// <param name="context"></param>
        /// <param name="graphics"></param>
        /// <param name="parentGraphicElementBlock"></param>
        public override void DrawInternal(DrawContext.Surface context, QUAVIRA.Cad.Drawing.Surface.Graphics graphics, QUAVIRA.Cad.Drawing.Surface.IGraphicElementBlock parentGraphicElementBlock)
        {
            if (ShouldDrawNested(context))
                base.DrawInternal(context, graphics, parentGraphicElementBlock);
        }
        #region IGraphCloneable members

        /// <summary>
        /// Clone this DxfIDBlockReference object.
        /// </summary>
        /// <param name="cloneContext"></param>
        /// <returns></returns>
        public override IGraphCloneable Clone(CloneContext cloneContext)
        {
            // GetExistingClone returns a clone already registered for this object, so an object
            // reached twice in one clone operation maps to a single copy.
            DxfIDBlockReference clone = (DxfIDBlockReference)cloneContext.GetExistingClone(this);
            if (clone == null)
            {
                clone = new DxfIDBlockReference();
                // Registering before CopyFrom makes any reference back to this object met while
                // copying resolve to this clone instead of starting another one.
                cloneContext.RegisterClone(this, clone);
                clone.CopyFrom(this, cloneContext);
            }
            return clone;
        }

        #endregion

        /// <summary>
        /// Accepts entity visitor.
        /// </summary>
        public override void Accept(IEntityVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>Returns 'INSERT'.</summary>
        public override string EntityType
        {
            get { return "INSERT"; }
        }

        /// <summary>Returns 'AcDbBlockReference'.</summary>
        public override string AcClass
        {
            get { return "AcDbBlockReference"; }
        }

        internal override DxfClass GetDxfClass(DxfModel model)
        {
            return GetOrAddClass(model);
        }

        internal static DxfClass GetOrAddClass(DxfModel model)
        {
            // Reuses a class already registered under this DXF name and only creates one, with the
            // listed arguments, when the model has none.
            return model.Classes.GetClassWithDxfName("AcDbBlockReference") ??
                    model.Classes.EnsureClassExists("ACDBENTITY", "AcDbBlockReference", "AcDbEntity", DwgVersion.Dwg1021, 1, ProxyFlags.EraseAllowed);
        }

        internal override short GetDwgTypeCode(DxfWriter2 writer)
        {
            return base.GetDwgTypeCode(writer);
        }

        /// <summary>
        /// Copies state of <paramref name="from"/> to this DxfIDBlockReference.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="cloneContext"></param>
        public override void CopyFrom(DxfHandledObject from, CloneContext cloneContext)
        {
            base.CopyFrom(from, cloneContext);
            DxfIDBlockReference fromIDBlockReference = (DxfIDBlockReference)from;
            // A null source viewport clears this one; otherwise the same viewport object is shared
            // when source and target models are the same, and it is cloned through the context
            // when they differ.
            if (fromIDBlockReference.Viewport == null)
                Viewport = null;
            else
            {
                if (cloneContext.SourceModel == cloneContext.TargetModel)
                    Viewport = fromIDBlockReference.Viewport;
                else
                    Viewport = (DxfHandledObject)fromIDBlockReference.Viewport.Clone(cloneContext);
            }
        }

        internal override bool IsVisibleInContext(DrawContext drawContext, bool ignoreFreezing)
        {
            // With no layout or a non-paper-space layout, the reference is hidden unless the
            // context has a root block context.
            if (drawContext.Layout == null || !drawContext.Layout.PaperSpace)
            {
                if (!OutsideViewport(drawContext))
                    return false;
            }
            else if (drawContext.Viewport != null)
            {
                // In paper space, a context viewport equal to this reference's Viewport makes it
                // visible at once, skipping the base checks; other viewports apply the root block
                // context rule, and paper space with no viewport goes straight to the base checks.
                if (drawContext.Viewport == Viewport)
                    return true;
                if (!OutsideViewport(drawContext))
                    return false;
            }
            return base.IsVisibleInContext(drawContext, ignoreFreezing);
        }

        /// <summary>
        /// Decides by the root context's type: model-to-paper draws for the matching viewport and
        /// otherwise only when block contexts differ, paper-to-paper always draws, model space uses
        /// the block-context test alone, and any other root draws. For example, in model space with
        /// drawContext.BlockContext equal to the root's, it returns false and nothing is drawn.
        /// </summary>
        private bool ShouldDrawNested(DrawContext drawContext)
        {
            DrawContext rootDrawContext = drawContext.RootContext;
            if (rootDrawContext is DrawContext.Wireframe.ModelToPaperSpace)
            {
                DrawContext.Wireframe.ModelToPaperSpace modelToPaper = rootDrawContext as DrawContext.Wireframe.ModelToPaperSpace;
                // The null test keeps an unlinked reference from matching a root context whose
                // Viewport is also null.
                if (Viewport != null && modelToPaper.Viewport == Viewport)
                    return true;
                return BlocksDiffer(drawContext, rootDrawContext);
            }
            if (rootDrawContext is DrawContext.Wireframe.PaperToPaperSpace)
                return true;
            if ((rootDrawContext is DrawContext.Wireframe.ModelSpace))
                return BlocksDiffer(drawContext, rootDrawContext);
            return true;
        }

        private static bool BlocksDiffer(DrawContext drawContext, DrawContext rootDrawContext)
        {
            return drawContext.BlockContext != rootDrawContext.BlockContext;
        }

        private bool OutsideViewport(DrawContext drawContext)
        {
            // A false result makes IsVisibleInContext hide the reference.
            return drawContext.RootBlockContext != null;
        }
    }
}

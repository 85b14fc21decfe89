using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe {
    /// <summary>
    /// Drawable for individual entities.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///     Used by the drawable creation mechanism to wrap drawable created for entities, so that entity information
    ///     is available at drawing time, to i.e. look up styles.
    ///     </para>
    /// </remarks>
    public class EntityDrawable : IDrawable, IDrawableWithOptionalBounds, IDrawableFactory {
        private DxfEntity entity;

        /// <summary>
        /// The empty drawable is the default so that drawing a wrapper whose Drawable was never set
        /// draws nothing.
        /// </summary>
        private IDrawable drawable = EmptyDrawable.Empty;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="entity">The entity this drawable is for.</param>
        public EntityDrawable(DxfEntity entity) {
            this.entity = entity;
        }

        /// <summary>
        /// The entity for which this drawable is created.
        /// </summary>
        public DxfEntity Entity {
            get { return entity; }
            set { entity = value; }
        }

        /// <summary>
        /// The drawable created for the <see cref="Entity"/>.
        /// </summary>
        public IDrawable Drawable {
            get { return drawable; }
            set { drawable = value; }
        }

        /// <inheritdoc/>
        public int CsDepthOffset {
            get { return 0; }
        }

        /// <summary>
        /// The drawable that holds the bounds; this drawable itself.
        /// </summary>
        public IDrawable BoundsDrawable {
            get { return this; }
        }

        /// <summary>
        /// Cached bounds; always null.
        /// </summary>
        public IBounds3D Bounds {
            get { return null; }
        }

        /// <inheritdoc/>
        public virtual IBounds3D GetBounds(DrawableDrawContext drawContext, out bool boundsAreStoredAtDrawable) {
            // Bounds are never stored here, so callers must use GetWorldBounds.
            boundsAreStoredAtDrawable = false;
            return null;
        }

        /// <summary>
        /// Has no bounds of its own to test, so it is always drawn; the entity's visibility is
        /// tested in <see cref="Draw"/>.
        /// </summary>
        public bool ClipTest(DrawableDrawContext drawContext, ref bool hasInside) {
            return true;
        }

        /// <summary>
        /// Draws the drawable of a visible entity with the entity as the current one.
        /// </summary>
        public virtual void Draw(DrawableDrawContext drawContext, IDrawer2D drawer) {
            DxfEntity prevEntity = drawContext.SetCurrentEntity(entity);
            if (entity.IsVisible(drawContext, entity.Layer)) {
                DrawAfterVisibilityTest(drawContext, drawer);
            }
            drawContext.CurrentEntity = prevEntity;
        }

        /// <summary>
        /// Called after having performed the visibility test.
        /// </summary>
        /// <param name="drawContext">The drawable draw context.</param>
        /// <param name="drawer">The drawer.</param>
        protected virtual void DrawAfterVisibilityTest(DrawableDrawContext drawContext,
            IDrawer2D drawer) {
            DrawContext.SavedEntityState olds;
            // Styles are restored only when applying them reported a change, so the context is
            // left as it was found.
            bool anyOldStylesApplied = entity.ApplyVisualStyles(drawContext, out olds);

            // Colour, line weight and line type are set before the inner draw so its geometry uses
            // this entity's values. Line type lives on the context, not on the drawer.
            ArgbColor drawColor = drawContext.GetPlotColor(entity);
            drawer.SetColor(drawColor);
            drawer.SetLineWeight(entity.GetLineWeight(drawContext));
            drawContext.LineType = entity.GetLineType(drawContext);
            drawable.Draw(drawContext, drawer);
            if (anyOldStylesApplied) {
                drawContext.RestoreEntitySettings(olds);
            }
        }

        /// <inheritdoc/>
        public virtual void GetWorldBounds(DrawableDrawContext drawContext, Bounds3D bounds, bool includeInvisibleDrawables) {
            // SetCurrentEntity returns the previous entity. It is put back at the end, so the
            // caller's current entity survives this call even when nothing is measured.
            DxfEntity prevEntity = drawContext.SetCurrentEntity(entity);
            if (drawable != null) {
                if (includeInvisibleDrawables
                    || entity.IsVisible(drawContext, entity.Layer)) {
                    DrawContext.SavedEntityState olds;
                    bool anyOldStylesApplied = entity.ApplyVisualStyles(drawContext, out olds);
                    // Needs entity set.
                    drawContext.LineType = entity.GetLineType(drawContext);
                    drawable.GetWorldBounds(drawContext, bounds, includeInvisibleDrawables);
                    if (anyOldStylesApplied) {
                        drawContext.RestoreEntitySettings(olds);
                    }
                }
            }
            drawContext.CurrentEntity = prevEntity;
        }

        /// <inheritdoc/>
        public virtual InsideTestResult Clip(DrawableDrawContext drawContext, out IDrawable clippedDrawable) {
            InsideTestResult r = InsideTestResult.Inside;
            clippedDrawable = this;
            // With no inner drawable the result is Inside and this instance, and the context is
            // left untouched.
            if (drawable != null) {
                var prevEntity = drawContext.SetCurrentEntity(entity);
                DrawContext.SavedEntityState olds;
                bool anyOldStylesApplied = entity.ApplyVisualStyles(drawContext, out olds);
                // Set to get potentially global line type.
                drawContext.LineType = entity.GetLineType(drawContext);
                // The inner result decides the wrapper. None and Inside keep this instance,
                // Outside becomes the shared empty drawable and BothSides wraps the clipped inner
                // drawable for the same entity. The entity's styles and line type are active
                // during the inner clip, so line-type patterns are clipped as they will be drawn.
                r = drawable.Clip(drawContext, out IDrawable clippedInner);
                switch (r) {
                    case InsideTestResult.None:
                    case InsideTestResult.Inside:
                        clippedDrawable = this;
                        break;
                    case InsideTestResult.Outside:
                        clippedDrawable = EmptyDrawable.Empty;
                        break;
                    case InsideTestResult.BothSides:
                        clippedDrawable = CreateNew(clippedInner);
                        break;
                }
                if (anyOldStylesApplied) {
                    drawContext.RestoreEntitySettings(olds);
                }
                drawContext.CurrentEntity = prevEntity;
            }
            return r;
        }

        /// <summary>
        /// Overridable to create a new instance from the given drawable.
        /// </summary>
        /// <param name="drawable">The drawable to wrap.</param>
        public virtual EntityDrawable CreateNew(IDrawable drawable) {
            // The new wrapper keeps the same entity. Subclasses override this so a clipped result
            // keeps their type.
            return new EntityDrawable(entity) { drawable = drawable };
        }

        IDrawableInstance IDrawableFactory.CreateInstance(DrawableDrawContext context) {
            // The instance wraps the inner drawable's instance, so the inner drawable must
            // implement IDrawableFactory.
            return new EmptyDrawableInstance.EntityInstance(context, this, ((IDrawableFactory)drawable).CreateInstance(context));
        }

        /// <summary>
        /// Returns string for debugging.
        /// </summary>
        public override string ToString() {
            return $"{entity}";
        }
    }
}

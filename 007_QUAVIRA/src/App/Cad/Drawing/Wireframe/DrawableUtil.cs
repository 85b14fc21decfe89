using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe {
    /// <summary>
    /// Utility class for drawable objects.
    /// </summary>
    public static class DrawableUtil {
        /// <summary>
        /// Creates drawables for all drawable entities in the model's model space.
        /// </summary>
        /// <param name="drawableStore">Store to keep track of created drawables.</param>
        /// <param name="graphicsConfig">Configuration for some graphical properties. Cannot be null.</param>
        /// <param name="model">The model for which to create drawables for the drawable entities in the model space.</param>
        /// <param name="modelTransform">A model transform.</param>
        /// <returns>A single drawable instance encapsulating all created drawables.</returns>
        public static IDrawable CreateDrawables(
            DrawableStore drawableStore, GraphicsConfig graphicsConfig, DxfModel model, Matrix4D modelTransform) {
            return CreateDrawables(drawableStore, graphicsConfig, model, modelTransform, true);
        }

        /// <summary>
        /// Creates drawables for all drawable entities in the model's model space.
        /// </summary>
        /// <param name="drawableStore">Store to keep track of created drawables.</param>
        /// <param name="graphicsConfig">Configuration for some graphical properties. Cannot be null.</param>
        /// <param name="model">The model for which to create drawables for the drawable entities in the model space.</param>
        /// <param name="modelTransform">A model transform.</param>
        /// <param name="clip">Whether to clip the created drawables.</param>
        /// <returns>A single drawable instance encapsulating all created drawables.</returns>
        public static IDrawable CreateDrawables(
            DrawableStore drawableStore, GraphicsConfig graphicsConfig, DxfModel model,
            Matrix4D modelTransform, bool clip) {
            if (graphicsConfig == null) {
                throw new ArgumentNullException("graphicsConfig");
            }
            // A null store means nothing is cached. The store keeps the model space drawn unclipped
            // with an identity transform; a hit is not redrawn, only clipped when asked.
            bool useStore = drawableStore != null && modelTransform == Matrix4D.Identity;
            IDrawable result = null;
            if (useStore && drawableStore.BlockToDrawable.TryGetValue(model.ModelSpaceBlock, out result) && !clip) {
                return (DrawableList)result;
            }
            using (var drawContext = new DrawContext.Wireframe.ModelSpace(model, graphicsConfig, modelTransform)) {
                IDrawable drawable = result ?? model.Draw(drawContext, drawableStore);
                var drawableDrawContext = new DrawableDrawContext(model, model.ModelLayout, graphicsConfig);
                // Clipping runs with identity transforms, so it adds no transform on top of what
                // the draw context produced.
                drawableDrawContext.SetTransforms(Matrix4D.Identity, Matrix4D.Identity, false);
                if (clip) {
                    drawable.Clip(drawableDrawContext, out IDrawable clippedDrawable);
                    result = clippedDrawable;
                } else {
                    result = drawable;
                }
                if (useStore) {
                    drawableStore.BlockToDrawable[model.ModelSpaceBlock] = drawable;
                }
                return result;
            }
        }

        /// <summary>
        /// Creates drawables for the entities of the model and entities specified.
        /// </summary>
        /// <param name="drawableStore">Optional store to keep track of created drawables. May be null.</param>
        /// <param name="resultDrawables">List that will be filled with the created drawables.</param>
        /// <param name="graphicsConfig">Configuration for some graphical properties. Cannot be null.</param>
        /// <param name="model">The model to get the drawables for.</param>
        /// <param name="entities">The entities to create drawables for.</param>
        /// <param name="modelTransform">Global transformation to apply to all created drawables.</param>
        public static void CreateDrawables(
            DrawableStore drawableStore,
            IList<IDrawable> resultDrawables, GraphicsConfig graphicsConfig,
            DxfModel model, IList<DxfEntity> entities, Matrix4D modelTransform) {
            if (graphicsConfig == null) {
                throw new ArgumentNullException("graphicsConfig");
            }
            using (var drawContext = new DrawContext.Wireframe.ModelSpace(model, graphicsConfig, modelTransform)) {
                foreach (DxfEntity entity in entities) {
                    EntityDrawable r = entity.Draw(drawContext, drawableStore);
                    resultDrawables.Add(r);
                }
            }
        }

        /// <summary>
        /// Creates drawables for the entities of the model and entities specified.
        /// </summary>
        /// <param name="drawableStore">Optional store to keep track of created drawables. May be null.</param>
        /// <param name="resultDrawables">List that will be filled with the created drawables.</param>
        /// <param name="graphicsConfig">Configuration for some graphical properties. Cannot be null.</param>
        /// <param name="model">The model to get the drawables for.</param>
        /// <param name="layout">The layout to use for paper space drawing styles.</param>
        /// <param name="entities">The entities to create drawables for.</param>
        /// <param name="modelTransform">Global transformation to apply to all created drawables.</param>
        public static void CreateDrawables(
            DrawableStore drawableStore, IList<IDrawable> resultDrawables, GraphicsConfig graphicsConfig,
            DxfModel model, DxfLayout layout, IList<DxfEntity> entities,
            Matrix4D modelTransform) {
            // A null or model layout falls back to the model-space overload, which also checks
            // graphicsConfig.
            if (layout == null || !layout.PaperSpace) {
                CreateDrawables(drawableStore, resultDrawables, graphicsConfig, model, entities, modelTransform);
                return;
            }
            using (var drawContext = new DrawContext.Wireframe.PaperToPaperSpace(model, layout, graphicsConfig, modelTransform)) {
                foreach (DxfEntity entity in entities) {
                    EntityDrawable r = entity.Draw(drawContext, drawableStore);
                    resultDrawables.Add(r);
                }
            }
        }

        /// <summary>
        /// Creates drawables in the coordinate system of the given layout.
        /// </summary>
        /// <param name="drawableStore">Store to keep track of created drawables.</param>
        /// <param name="graphicsConfig">Configuration for some graphical properties. Cannot be null.</param>
        /// <param name="model">The model containing the layout.</param>
        /// <param name="layout">The layout to use for drawable creation.</param>
        public static IDrawable CreateDrawables(
            DrawableStore drawableStore, GraphicsConfig graphicsConfig, DxfModel model, DxfLayout layout) {
            if (graphicsConfig == null) {
                throw new ArgumentNullException("graphicsConfig");
            }
            // In paper space the model-space drawable is built unclipped, because each viewport
            // wraps it in its own clipped drawable and the whole list is clipped once at the end.
            // Without a store the model space is drawn fresh for each call; with one, the cached
            // drawable is reused.
            IDrawable modelSpaceDrawable = CreateDrawables(drawableStore, graphicsConfig, model, Matrix4D.Identity, !layout.PaperSpace);
            if (layout.PaperSpace) {
                var drawable = new DrawableList();
                ICollection<DxfViewport> viewports = layout.Viewports;
                // This flag only decides whether the viewport drawables are added before or after
                // the layout's own entities in the list.
                bool drawViewportsFirst = (layout.PlotLayoutFlags & PlotLayoutFlags.DrawViewportsFirst) != 0;
                if (drawViewportsFirst) {
                    DrawViewports(drawable, graphicsConfig, model, layout, viewports, modelSpaceDrawable);
                }
                using (var drawContext = new DrawContext.Wireframe.PaperToPaperSpace(model, layout, graphicsConfig, Matrix4D.Identity)) {
                    drawable.Add(layout.Draw(drawContext, drawableStore));
                }
                if (!drawViewportsFirst) {
                    DrawViewports(drawable, graphicsConfig, model, layout, viewports, modelSpaceDrawable);
                }
                var drawableDrawContext = new DrawableDrawContext(model, layout, graphicsConfig);
                drawableDrawContext.SetTransforms(Matrix4D.Identity, Matrix4D.Identity, false);
                // The list is clipped as a whole, using the layout's context.
                drawable.Clip(drawableDrawContext, out IDrawable clippedDrawable);
                return clippedDrawable;
            } else {
                return modelSpaceDrawable;
            }
        }

        /// <summary>
        /// Creates drawables in the coordinate system of the given layout.
        /// </summary>
        /// <param name="drawableStore">Optional store to keep track of created drawables. May be null.</param>
        /// <param name="resultDrawables">Drawables will be appended to this list.</param>
        /// <param name="graphicsConfig">Configuration for some graphical properties. Cannot be null.</param>
        /// <param name="model">The model containing the layout.</param>
        /// <param name="modelSpaceEntities">The entities of the model space.</param>
        /// <param name="paperSpaceEntities">The entities of the paper space.</param>
        /// <param name="layout">The layout to use for drawable creation.</param>
        /// <param name="viewports">The viewports to use for drawing the model space on paper space. May be null.</param>
        public static void CreateDrawables(
            DrawableStore drawableStore,
            IList<IDrawable> resultDrawables, GraphicsConfig graphicsConfig, DxfModel model,
            IList<DxfEntity> modelSpaceEntities, IList<DxfEntity> paperSpaceEntities,
            DxfLayout layout, ICollection<DxfViewport> viewports) {
            if (graphicsConfig == null) {
                throw new ArgumentNullException("graphicsConfig");
            }
            // A null collection falls back to all of the layout's viewports.
            if (viewports == null) {
                viewports = layout.Viewports;
            }
            bool drawViewportsFirst = (layout.PlotLayoutFlags & PlotLayoutFlags.DrawViewportsFirst) != 0;
            if (drawViewportsFirst) {
                DrawViewports(
                    drawableStore, resultDrawables, graphicsConfig, model, modelSpaceEntities,
                    layout, viewports);
            }
            using (var drawContext = new DrawContext.Wireframe.PaperToPaperSpace(model, layout, graphicsConfig, Matrix4D.Identity)) {
                foreach (DxfEntity entity in paperSpaceEntities) {
                    EntityDrawable r = entity.Draw(drawContext, drawableStore);
                    resultDrawables.Add(r);
                }
            }
            if (!drawViewportsFirst) {
                DrawViewports(
                    drawableStore, resultDrawables, graphicsConfig, model, modelSpaceEntities,
                    layout, viewports);
            }
        }

        private static void DrawViewports(
            IList<IDrawable> r, GraphicsConfig graphicsConfig, DxfModel model, DxfLayout layout,
            ICollection<DxfViewport> viewports, IDrawable modelSpaceDrawable) {
            // All visible viewports share the same model-space drawable. Only the clip polygon
            // differs per viewport, and viewports with model space hidden add nothing.
            foreach (DxfViewport viewport in viewports) {
                if (viewport.ModelSpaceVisible) {
                    var clippedDrawable = new ClippedDrawable(viewport.GetClipPolygon(graphicsConfig), modelSpaceDrawable);
                    var ed = new ViewportDrawable(viewport) { Drawable = clippedDrawable };
                    r.Add(ed);
                }
            }
        }

        private static void DrawViewports(
            DrawableStore drawableStore, IList<IDrawable> r, GraphicsConfig graphicsConfig, DxfModel model,
            IList<DxfEntity> modelSpaceEntities,
            DxfLayout layout, ICollection<DxfViewport> viewports) {
            // Each visible viewport gets its own model-to-paper context, and every model-space
            // entity is drawn again through it. Three viewports and 100 entities give 300 entries
            // in the list.
            foreach (DxfViewport viewport in viewports) {
                if (viewport.ModelSpaceVisible) {
                    using (var viewContext = new DrawContext.Wireframe.ModelToPaperSpace(model, layout, graphicsConfig, viewport, Matrix4D.Identity)) {
                        foreach (DxfEntity entity in modelSpaceEntities) {
                            EntityDrawable drawable = entity.Draw(viewContext, drawableStore);
                            r.Add(drawable);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a drawable instance from a drawable.
        /// </summary>
        /// <param name="context">Drawable drawing context to use for instantiating the drawable.</param>
        /// <param name="drawable">The drawable to instantiate.</param>
        /// <returns>The created instance.</returns>
        public static IDrawableInstance CreateDrawableInstance(DrawableDrawContext context, IDrawable drawable) {
            // The drawable must implement IDrawableFactory, otherwise this cast throws. Update
            // runs before the bounds are calculated.
            IDrawableInstance r = ((IDrawableFactory)drawable).CreateInstance(context);
            r.Update(context);
            // Bounds need transforms. Identity is set only when the caller has not set a
            // coordinate system, so transforms the caller already chose are kept.
            if (context.CurrentCoordSystem == null) {
                context.SetTransforms(Matrix4D.Identity, Matrix4D.Identity, false);
            }
            r.CalculateBounds(context);
            return r;
        }
    }
}

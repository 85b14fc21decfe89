/*
 * Per-draw instances that pair a shared drawable with the state one drawing pass needs, all behind
 * IDrawableInstance's four calls. CalculateBounds, CollectBoundsCorners, Draw and Update are
 * forwarded down a tree: lists hold one child instance per drawable, and entities, groups and
 * viewports wrap an inner instance. Entity instances set the context's current entity and
 * transform scope around each forwarded call and restore them afterwards. Bounds are cached by
 * CalculateBounds and read by CollectBoundsCorners and Draw, so a list's corners are empty until
 * its children's bounds exist. Entity properties are cached by Update, so Update must run before
 * Draw.
 */
using System;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
   /// <summary>
   /// Draws nothing and never calls addPoint, so it adds no corners to any bounds it is collected
   /// into.
   /// </summary>
   internal class EmptyDrawableInstance : IDrawableInstance
   {
      /// <summary>
      /// With the constructor private, every caller shares the Shared instance.
      /// </summary>
      private EmptyDrawableInstance() { }

      public void Draw( DrawableDrawContext context, IDrawer2D drawer, bool clipTest ) { }

      public virtual void CalculateBounds( DrawableDrawContext context ) { }

      public virtual void CollectBoundsCorners( CoordSystemContext context, Action<Point3D> addPoint ) { }

      public virtual void Update( DrawableDrawContext context ) { }

      public static readonly EmptyDrawableInstance Shared = new EmptyDrawableInstance();

      internal class BoundsWrapperInstance : IDrawableInstance
      {
         private IDrawableWithOptionalBounds drawable;

         public BoundsWrapperInstance( IDrawable drawable )
         {
            this.drawable = drawable;
         }

         /// <summary>
         /// When the bounds drawable reports bounds it had to compute (originalBounds false), the
         /// wrapped drawable is replaced by a BoundedDrawable holding them, so later Bounds reads
         /// in Draw and CollectBoundsCorners return them.
         /// </summary>
         public void CalculateBounds( DrawableDrawContext context )
         {
            bool originalBounds;
            var bounds = drawable.BoundsDrawable.GetBounds( context, out originalBounds );
            if ( bounds != null && !originalBounds )
               drawable = new BoundedDrawable( drawable.BoundsDrawable, bounds );
         }

         public void Draw( DrawableDrawContext context, IDrawer2D drawer, bool clipTest )
         {
            // Only draws when ClipTest returns true; clipTest goes by ref so ClipTest can change
            // it.
            if ( drawable.ClipTest( context, ref clipTest ) )
            {
               drawable.BoundsDrawable.Draw( context, drawer );

               if ( context.ShowDrawableBounds )
               {
                  var bounds = drawable.Bounds;
                  if ( bounds != null )
                  {
                     // The outline is drawn after the contents, in the frame at the bounds
                     // drawable's depth offset.
                     DrawableBase.DrawBoundsOutline( context, drawer, bounds, drawable.BoundsDrawable.CsDepthOffset );
                  }
               }
            }
         }

         public void CollectBoundsCorners( CoordSystemContext context, Action<Point3D> addPoint )
         {
            var bounds = drawable.Bounds;
            if ( bounds != null )
            {
               // Bounds are local to the drawable's depth offset; they are mapped into the context
               // frame so corners from siblings can be merged in one frame.
               Matrix4D localToGlobal = context.GetOcsToContextCs( drawable.BoundsDrawable.CsDepthOffset );
               bounds.CollectCorners( localToGlobal, addPoint );
            }
         }

         /// <summary>
         /// Holds no cached state, so there is nothing to refresh.
         /// </summary>
         public void Update( DrawableDrawContext context )
         {
         }

         public override string ToString()
         {
            return drawable.ToString();
         }
      }

      /// <summary>
      /// Entity-level instance: Update caches the entity's drawability, colour, line weight, layer
      /// and line type, and Draw applies that cache around the inner bounds instance.
      /// </summary>
      internal class EntityInstance : IEntityDrawableInstance
      {
         /// <summary>
         /// The draw flag starts false, so Draw outputs nothing until Update has run
         /// UpdateProperties.
         /// </summary>
         public EntityInstance( DrawableDrawContext context, EntityDrawable entityDrawable, IDrawableInstance boundsInstance )
         {
            this.entityDrawable = entityDrawable;
            this.boundsInstance = boundsInstance;
         }

         public EntityDrawable EntityDrawable { get { return entityDrawable; } }
         /// <summary>
         /// Stays null until Update has run.
         /// </summary>
         public DxfLayer Layer { get { return layer; } }

         public bool IsSelected
         {
            get { return isSelected; }
            set { isSelected = value; }
         }

         /// <summary>
         /// Sets the current entity and its transform scope so the inner bounds are computed in the
         /// entity's frame; the line type is read straight from the entity because the cached one
         /// is only filled by Update.
         /// </summary>
         public void CalculateBounds( DrawableDrawContext context )
         {
            DxfEntity entity = entityDrawable.Entity;
            DxfEntity previousEntity = context.SetCurrentEntity( entity );
            DrawContext.SavedEntityState transformScopeState;
            var transformationApplied = entity.TransformationApplied( context, out transformScopeState );
            context.LineType = entity.GetLineType( context );

            boundsInstance.CalculateBounds( context );

            // Each scope that TransformationApplied reports as applied is released once, so an
            // entity's transform does not leak into later entities.
            if ( transformationApplied )
               context.ReleaseTransformScopeState( transformScopeState );
            // Restoring the previous entity leaves the context as it was found for the caller.
            context.CurrentEntity = previousEntity;
         }

         public void Draw( DrawableDrawContext context, IDrawer2D drawer, bool clipTest )
         {
            // When the cached draw flag is false, not even BeginEntity is sent to the drawer.
            if ( draw )
            {
               DxfEntity entity = entityDrawable.Entity;

               DxfEntity previousEntity = context.SetCurrentEntity( entity );
               // BeginEntity and EndEntity bracket the output with this instance so the drawer can
               // tie it to its entity.
               drawer.BeginEntity( this );
               DrawContents( context, drawer, clipTest );
               drawer.EndEntity();
               context.CurrentEntity = previousEntity;
            }
         }

         /// <summary>
         /// Applies the colour, line weight and line type cached by Update inside the entity's
         /// transform scope before drawing the inner instance.
         /// </summary>
         protected void DrawContents( DrawableDrawContext context, IDrawer2D drawer, bool clipTest )
         {
            DrawContext.SavedEntityState transformScopeState;
            var transformationApplied = entityDrawable.Entity.TransformationApplied( context, out transformScopeState );

            drawer.SetColor( dxfColor );
            drawer.SetLineWeight( dxfLineWeight );
            context.LineType = lineType;
            boundsInstance.Draw( context, drawer, clipTest );

            if ( transformationApplied )
               context.ReleaseTransformScopeState( transformScopeState );
         }

         public void CollectBoundsCorners( CoordSystemContext context, Action<Point3D> addPoint )
         {
            boundsInstance.CollectBoundsCorners( context, addPoint );
         }

         public void Update( DrawableDrawContext context )
         {
            // Properties are refreshed first so the inner update below sees the new cached line
            // type.
            UpdateProperties( context );

            DxfEntity entity = entityDrawable.Entity;
            DxfEntity previousEntity = context.SetCurrentEntity( entity );
            DrawContext.SavedEntityState transformScopeState;
            var transformationApplied = entity.TransformationApplied( context, out transformScopeState );
            // The caller's line type is saved because it is replaced for the inner update and put
            // back at the end.
            DxfLineType originalLineType = context.LineType;
            context.LineType = lineType;
            if ( boundsInstance != null )
            {
               boundsInstance.Update( context );
            }

            if ( transformationApplied )
               context.ReleaseTransformScopeState( transformScopeState );
            context.LineType = originalLineType;
            context.CurrentEntity = previousEntity;
         }

         private void UpdateProperties( DrawableDrawContext context )
         {
            DxfEntity entity = entityDrawable.Entity;
            // Whether the entity is drawn is decided by IsDrawable, given the entity's own Visible
            // flag.
            draw = entity.IsDrawable( context, entity.Visible );
            dxfColor = context.GetPlotColor( entity );
            dxfLineWeight = context.GetLineWeight( entity );
            layer = entity.GetLayer( context );
            lineType = entity.GetLineType( context );
         }

         private EntityDrawable entityDrawable;
         private IDrawableInstance boundsInstance;
         private bool draw;
         private ArgbColor dxfColor;
         private short dxfLineWeight;
         private DxfLayer layer;
         private DxfLineType lineType;
         private bool isSelected;

         public override string ToString()
         {
            return entityDrawable.ToString();
         }
      }

      /// <summary>
      /// Holds one child instance per drawable in the list, in list order, plus bounds merged from
      /// all of them.
      /// </summary>
      internal class DrawableListInstance : IDrawableInstance
      {
         private DrawableList drawableList;
         private IDrawableInstance[] drawableInstances;
         private IBounds3D bounds;

         public DrawableListInstance( DrawableDrawContext context, DrawableList drawableList )
         {
            this.drawableList = drawableList;
            drawableInstances = new IDrawableInstance[ drawableList.Count ];
            int drawablesIndex = 0;
            foreach ( IDrawable childDrawable in drawableList )
            {
               // The cast goes through object, so a child that does not implement IDrawableFactory
               // throws InvalidCastException here.
               drawableInstances[ drawablesIndex++ ] = ( ( IDrawableFactory )( object )childDrawable ).CreateInstance( context );
            }
         }

         /// <summary>
         /// Children compute their own bounds first, because their corners are read from those
         /// cached bounds.
         /// </summary>
         public void CalculateBounds( DrawableDrawContext context )
         {
            foreach ( IDrawableInstance drawableInstance in drawableInstances )
            {
               drawableInstance.CalculateBounds( context );
            }

            Bounds3D bounds3D = new Bounds3D();
            // Child corners are mapped into the frame at the list's depth offset, so the merged
            // bounds are local to the list.
            CoordSystemContext coordSystemContext = new CoordSystemContext( context, context.GetRelativeDepth( drawableList.CsDepthOffset ) );
            Action<Point3D> updateBounds = point => bounds3D.Update( point );
            foreach ( IDrawableInstance drawableInstance in drawableInstances )
            {
               drawableInstance.CollectBoundsCorners( coordSystemContext, updateBounds );
            }
            // If no child adds a corner, for example when every child is the empty instance,
            // bounds becomes null.
            if ( bounds3D.Initialized )
               bounds = bounds3D;
            else
               bounds = null;
         }

         public void Draw( DrawableDrawContext context, IDrawer2D drawer, bool clipTest )
         {
            // Children are drawn together through DrawInstances only when the list's bounds pass
            // the clip test, which can change clipTest.
            if ( DrawableBase.TestBoundsClip( context, drawableList, bounds, ref clipTest ) )
            {
               drawableList.DrawInstances( context, drawer, clipTest, drawableInstances );
            }

            // The outline is drawn even when the clip test skipped the contents.
            if ( context.ShowDrawableBounds && bounds != null )
            {
               DrawableBase.DrawBoundsOutline( context, drawer, bounds, drawableList.CsDepthOffset );
            }
         }

         /// <summary>
         /// Uses the bounds cached by CalculateBounds, so before that call it adds no corners.
         /// </summary>
         public void CollectBoundsCorners( CoordSystemContext context, Action<Point3D> addPoint )
         {
            if ( bounds != null )
            {
               Matrix4D localToGlobal = context.GetOcsToContextCs( drawableList.CsDepthOffset );
               bounds.CollectCorners( localToGlobal, addPoint );
            }
         }

         /// <summary>
         /// Only forwards to the children; the merged bounds are not recomputed here.
         /// </summary>
         public void Update( DrawableDrawContext context )
         {
            foreach ( IDrawableInstance drawableInstance in drawableInstances )
            {
               drawableInstance.Update( context );
            }
         }
      }

      /// <summary>
      /// Forwards each call to its GroupDrawable together with topLevelDrawable, the instance for
      /// the group's contents.
      /// </summary>
      internal class GroupInstance : IDrawableInstance
      {
         private GroupDrawable drawable;
         private IDrawableInstance topLevelDrawable;

         public GroupInstance( GroupDrawable drawable, IDrawableInstance topLevelDrawable )
         {
            this.drawable = drawable;
            this.topLevelDrawable = topLevelDrawable;
         }

         public void CalculateBounds( DrawableDrawContext context )
         {
            // For bounds, the collector's ApplyBounds is used instead of a direct bounds
            // calculation.
            drawable.ApplyBounds( context, topLevelDrawable );
         }

         public void Draw( DrawableDrawContext context, IDrawer2D drawer, bool clipTest )
         {
            // Contents are drawn first, then the outline if bounds display is on.
            drawable.Draw( context, drawer, clipTest, topLevelDrawable );

            if ( context.ShowDrawableBounds )
            {
               var bounds = drawable.Bounds;
               if ( bounds != null )
               {
                  DrawableBase.DrawBoundsOutline( context, drawer, bounds, drawable.BoundsDrawable.CsDepthOffset );
               }
            }
         }

         public void CollectBoundsCorners( CoordSystemContext context, Action<Point3D> addPoint )
         {
            drawable.CollectCorners( context, addPoint, topLevelDrawable );
         }

         public void Update( DrawableDrawContext context )
         {
            // Update is skipped when there is no contents instance, but the other calls still pass
            // a null topLevelDrawable on to the drawable.
            if ( topLevelDrawable != null )
            {
               topLevelDrawable.Update( context );
            }
         }

         public override string ToString()
         {
            return drawable.ToString();
         }
      }

      /// <summary>
      /// Behaves like GroupInstance, but also exposes the viewport as an entity so its output is
      /// bracketed by BeginEntity and EndEntity.
      /// </summary>
      internal class ViewportInstance : IDrawableInstance, IEntityDrawableInstance
      {
         private ViewportDrawable drawable;
         private IDrawableInstance topLevelDrawable;
         private bool isSelected;

         public ViewportInstance( ViewportDrawable drawable, IDrawableInstance topLevelDrawable )
         {
            this.drawable = drawable;
            this.topLevelDrawable = topLevelDrawable;
         }

         public EntityDrawable EntityDrawable { get { return drawable; } }

         public bool IsSelected
         {
            get { return isSelected; }
            set { isSelected = value; }
         }

         /// <summary>
         /// ViewportDrawable is used through its GroupDrawable methods, so it must convert to
         /// GroupDrawable or the cast throws.
         /// </summary>
         public void CalculateBounds( DrawableDrawContext context )
         {
            ( ( GroupDrawable )drawable ).ApplyBounds( context, topLevelDrawable );
         }

         public void Draw( DrawableDrawContext context, IDrawer2D drawer, bool clipTest )
         {
            drawer.BeginEntity( this );
            ( ( GroupDrawable )drawable ).Draw( context, drawer, clipTest, topLevelDrawable );
            drawer.EndEntity();

            if ( context.ShowDrawableBounds )
            {
               var bounds = drawable.Bounds;
               if ( bounds != null )
               {
                  DrawableBase.DrawBoundsOutline( context, drawer, bounds, drawable.BoundsDrawable.CsDepthOffset );
               }
            }
         }

         public void CollectBoundsCorners( CoordSystemContext context, Action<Point3D> addPoint )
         {
            ( ( GroupDrawable )drawable ).CollectCorners( context, addPoint, topLevelDrawable );
         }

         /// <summary>
         /// The viewport entity is made current while its contents update, then the previous
         /// viewport is restored.
         /// </summary>
         public void Update( DrawableDrawContext context )
         {
            if ( topLevelDrawable != null )
            {
               var previousViewport = context.Viewport;
               context.SetViewport( ( DxfViewport )drawable.Entity );
               topLevelDrawable.Update( context );
               context.SetViewport( previousViewport );
            }
         }

         public override string ToString()
         {
            return drawable.ToString();
         }
      }
   }
}

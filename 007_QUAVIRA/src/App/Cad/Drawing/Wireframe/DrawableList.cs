using System;
using System.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
  /// <summary>
  /// Describes the contents of a block (e.g. model space block or some user defined block) as an ordered list of
  /// drawables.
  /// </summary>
  public class DrawableList : List<IDrawable>, IDrawable, IDrawableWithOptionalBounds, IDrawableFactory
  {
    public DrawableList()
    {
    }

    public DrawableList(int csDepthOffset)
    {
      m_csDepthOffset = csDepthOffset;
    }

    private int m_csDepthOffset;

    public int CsDepthOffset
    {
      get { return m_csDepthOffset; }
    }

    #region IDrawable Members

    public IBounds3D Bounds
    {
      // This list has no bounds of its own; GetWorldBounds aggregates its children instead.
      get { return null; }
    }

    /// <summary>
    /// The list keeps no bounds of its own.
    /// </summary>
    public IBounds3D GetBounds(DrawableDrawContext drawContext, out bool isOwnBounds)
    {
      isOwnBounds = false;
      return null;
    }

    /// <summary>
    /// Draws the children in order, each one that its clip test keeps.
    /// </summary>
    public void Draw(DrawableDrawContext drawContext, IDrawer2D drawer)
    {
      foreach (IDrawable child in this)
      {
        bool hasInside = false;
        if (child.ClipTest(drawContext, ref hasInside))
          child.Draw(drawContext, drawer);
      }
    }

    /// <summary>
    /// Without bounds of its own the list is always drawn; its children test theirs.
    /// </summary>
    public bool ClipTest(DrawableDrawContext drawContext, ref bool hasInside)
    {
      return true;
    }

    internal void DrawInstances(DrawableDrawContext drawContext, IDrawer2D drawer, bool boundsAvailable, IDrawableInstance[] instances)
    {
      int count = instances.Length;
      for (int i = 0; i < count; i++)
      {
        IDrawableInstance instance = instances[i];
        instance.Draw(drawContext, drawer, boundsAvailable);
      }
    }

    /// <summary>
    /// Computes the bounds of the drawables in this list and adds them to the provided <paramref name="bounds"/> object.
    /// </summary>
    /// <param name="drawContext"></param>
    /// <param name="bounds"></param>
    /// <param name="includeInvisibleDrawables">
    ///	Optionally include the bounds of the drawables that are invisible in this
    /// <paramref name="drawContext"/>, i.e. if false, invisible drawables are not adding to the result set.
    /// </param>
    public void GetWorldBounds(DrawableDrawContext drawContext, Bounds3D bounds, bool includeInvisibleDrawables)
    {
      // The check runs before any child is visited, so a null bounds throws even for an empty
      // list.
      if (bounds == null)
        throw new ArgumentNullException("bounds");

      foreach (IDrawable child in this)
        child.GetWorldBounds(drawContext, bounds, includeInvisibleDrawables);
    }

    /// <summary>
    /// Clips the entity against the clip square in <paramref name="context"/>.
    /// </summary>
    public virtual InsideTestResult Clip(DrawableDrawContext context, out IDrawable clippedDrawable)
    {
      bool allVisible = true, allInvisible = true;
      // The new list records the clip scope's depth offset, or 0 when there is no scope.
      DrawableList drawableList = new DrawableList(context.ContextState == null ? 0 : context.ContextState.ContextCsDepthOffset);

      foreach (IDrawable child in this)
      {
        // Results other than these three leave both flags unchanged.
        switch (child.Clip(context, out IDrawable clippedChild))
        {
          case InsideTestResult.Inside: allInvisible = false; break;
          case InsideTestResult.Outside: allVisible = false; break;
          case InsideTestResult.BothSides: allVisible = allInvisible = false; break;
        }
        // Every clipped child is kept in the original order, including those reported outside.
        drawableList.Add(clippedChild);
      }

      // An empty list, or one where no child reported a position, gives None. No child outside or
      // intersecting gives Inside and returns this list unchanged. All reporting children outside
      // gives Outside and the shared empty drawable. Any mix returns the new list.
      InsideTestResult result = InsideTestResult.BothSides;
      if (allVisible)
      {
        if (allInvisible)
        {
          clippedDrawable = this;
          result = InsideTestResult.None;
        }
        else
        {
          clippedDrawable = this;
          result = InsideTestResult.Inside;
        }
      }
      else
      {
        if (allInvisible)
        {
          clippedDrawable = EmptyDrawable.Empty;
          result = InsideTestResult.Outside;
        }
        else
          clippedDrawable = drawableList;
      }
      return result;
    }

    #endregion

    public IDrawable BoundsDrawable
    {
      get { return this; }
    }

    IDrawableInstance IDrawableFactory.CreateInstance(DrawableDrawContext context)
    {
      return new EmptyDrawableInstance.DrawableListInstance(context, this);
    }
  }

}

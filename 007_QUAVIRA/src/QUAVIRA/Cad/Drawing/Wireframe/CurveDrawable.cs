using System;
using System.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
  /// <summary>
  /// Drawable for a 3D curve (filled or unfilled).
  /// </summary>
  public class CurveDrawable : Drawable
  {
    /// <summary>
    /// The curve.
    /// </summary>
    public Curve4D Curve
    {
      get
      {
        return curve;
      }

      set
      {
        curve = value;
      }
    }

    /// <summary>
    /// Returns a transformed copy of this drawable.
    /// </summary>
    /// <returns>Returns the cloned, transformed Drawable.</returns>
    /// <param name="transform">The transformation matrix.</param>
    public override IDrawable GetTransformed(Matrix4D transform)
    {
      CurveDrawable curveDrawable = new CurveDrawable();
      // The curve is cloned before transforming so this drawable's curve is left unchanged.
      curveDrawable.curve = curve.Clone();
      curveDrawable.curve.Transform(transform);
      curveDrawable.fill = fill;
      return curveDrawable;
    }

    /// <summary>
    /// Calculates draw bounds if they are not yet calculated.
    /// </summary>
    /// <param name="drawContext">Drawing context.</param>
    public override void CalculateBounds(DrawableDrawContext drawContext)
    {
      // Bounds are cached, so they are computed only once; later changes to Curve are not
      // reflected until Bounds is reset.
      if (Bounds != null)
      {
        return;
      }
      Bounds3D bounds3D = new Bounds3D();
      // Flattens the untransformed curve and feeds only the points into the bounds, ignoring where
      // subpaths begin and end.
      curve.Render(drawContext.ShapeFlattenEpsilon, false, delegate
      {
      }, delegate
      {
      }, new Action<Vector4D>(bounds3D.Update));
      Bounds = bounds3D;
    }

    public bool Fill
    {
      get
      {
        return fill;
      }
      set
      {
        fill = value;
      }
    }

    /// <summary>
    /// Draws this thing.
    /// </summary>
    /// <param name="drawContext">Drawable draw context.</param>
    /// <param name="drawer">Drawer implementation.</param>
    /// <param name="skipClipTest">True if the caller has already taken care to see that
    /// the drawable draws within the drawer's clipping bounds.</param>
    public override void Draw(DrawableDrawContext drawContext, IDrawer2D drawer, bool skipClipTest)
    {
      // The bounds test uses Bounds, so CalculateBounds must already have run; an Outside result
      // skips all drawing.
      if (!skipClipTest && drawContext.ClipSquare != null)
      {
        InsideTestResult insideTestResult = drawContext.ClipSquare.ClipTest(drawContext.ToClipTransform, Bounds);
        if (insideTestResult == InsideTestResult.Outside)
        {
          return;
        }
      }
      Matrix4D transform = drawContext.Transform;
      // Line types with fewer than two elements are drawn solid in 2D; otherwise the 3D points are
      // kept so the dash pattern can be applied along the curve.
      if (drawContext.LineType.Elements.Count < 2)
      {
        IList<Point2D> arrayOfPoint2D = null;
        if (fill)
        {
          IList<IList<Point2D>> fillPolygons = new List<IList<Point2D>>();
          curve.Render(transform, drawContext.ShapeFlattenEpsilon, true, delegate
          {
            // Each subpath begins a new point list, and only subpaths that end are added to the
            // fill, so open subpaths are never filled.
            arrayOfPoint2D = new List<Point2D>();
          }, delegate
          {
            fillPolygons.Add(arrayOfPoint2D);
          }, delegate(Vector4D p)
          {
            arrayOfPoint2D.Add((Point2D)p);
          });
          // Skips the fill call when the curve yields no closed subpath.
          if (fillPolygons != null && fillPolygons.Count > 0)
          {
            drawer.FillPath(fillPolygons);
          }
        }
        else
        {
          curve.Render(transform, drawContext.ShapeFlattenEpsilon, true, delegate
          {
            // Starting a new subpath flushes the previous one as open; a subpath that ends instead
            // is drawn closed by the end callback.
            if (arrayOfPoint2D != null)
            {
              drawer.DrawLines(arrayOfPoint2D, false);
            }
            arrayOfPoint2D = drawContext.wcm();
          }, delegate
          {
            drawer.DrawLines(arrayOfPoint2D, true);
            arrayOfPoint2D = null;
          }, delegate(Vector4D p)
          {
            arrayOfPoint2D.Add((Point2D)p);
          });
          // Flushes the last subpath as open after rendering; if the curve rendered nothing, the
          // list stays null and nothing is drawn.
          if (arrayOfPoint2D != null)
          {
            drawer.DrawLines(arrayOfPoint2D, false);
          }
        }
      }
      else
      {
        IList<Point3D> pointList = null;
        curve.Render(drawContext.RelativeShapeFlattenEpsilon, true, delegate
        {
          if (pointList != null)
          {
            double[] array;
            double num;
            auc.wdm(pointList, out array, out num);
            drawContext.abdm.wdk(drawContext, drawer, pointList, array, num, false, drawContext.LineType);
          }
          pointList = drawContext.wcn();
        }, delegate
        {
          double[] array;
          double num;
          auc.wdn(pointList, true, out array, out num);
          drawContext.abdm.wdk(drawContext, drawer, pointList, array, num, true, drawContext.LineType);
          pointList = null;
        }, delegate(Vector4D p)
        {
          pointList.Add((Point3D)p);
        });
        // Same flush for the dashed path: the final open subpath is drawn after rendering.
        if (pointList != null)
        {
          double[] array;
          double num;
          auc.wdm(pointList, out array, out num);
          drawContext.abdm.wdk(drawContext, drawer, pointList, array, num, false, drawContext.LineType);
        }
      }
      if (drawContext.ShowDrawableBounds)
      {
        DrawBounds(drawContext, drawer);
      }
    }

    /// <summary>
    /// Add the world bounds of this <see cref="CurveDrawable" /> to the provided bounds.
    /// </summary>
    /// <param name="drawContext">Draw context for the drawn thing.</param>
    /// <param name="bounds">The <see cref="Bounds3D" /> to expand.</param>
    public override void GetWorldBounds(DrawableDrawContext drawContext, Bounds3D bounds)
    {
      Matrix4D transform = drawContext.Transform;
      // Extends the caller's bounds with the transformed flattened points and never resets them.
      curve.Render(transform, drawContext.ShapeFlattenEpsilon, false, delegate
      {
      }, delegate
      {
      }, new Action<Vector4D>(bounds.Update));
    }

    /// <summary>
    /// Clips the interior of this drawable with the given <see cref="IClipper3D" />.
    /// </summary>
    /// <param name="context">Context in which to do the clipping.</param>
    /// <param name="clipper">Clipping volume.</param>
    /// <param name="clippedDrawable">This method sets the given <see cref="IDrawable" />
    /// variable to the drawable that is the result of clipping this one. If
    /// the return value of this method is <see cref="InsideTestResult.Inside" />,
    /// then this parameter is set to this Drawable.</param>
    /// <returns>See <see cref="InsideTestResult" />.</returns>
    public override InsideTestResult Clip(DrawableDrawContext context, IClipper3D clipper, out IDrawable clippedDrawable)
    {
      // A null clipper means no clipping volume, so the whole curve counts as inside.
      if (clipper == null)
      {
        clippedDrawable = this;
        return InsideTestResult.Inside;
      }
      DrawableList drawableList = new DrawableList();
      // Starts out assuming fully inside and fully outside; each part that is cut or lies outside
      // clears the first, each part that is cut or lies inside clears the second.
      bool flag2 = true;
      bool flag = true;
      if (fill)
      {
        List<Polyline3D> polygons = new List<Polyline3D>();
        Polyline3D pl = null;
        curve.Render(context.Transform, context.ShapeFlattenEpsilon, false, delegate
        {
          pl = new Polyline3D();
        }, delegate
        {
          pl.Closed = true;
          polygons.Add(pl);
        }, delegate(Vector4D p)
        {
          pl.Add((Point3D)p);
        });
        foreach (Polyline3D current in polygons)
        {
          bool flag3;
          IList<IList<Point3D>> pointListList = clipper.ClipPolygon(current, out flag3);
          if (flag3)
          {
            // A polygon that was cut replaces itself with its clipped pieces, each given its own
            // bounds; an uncut polygon is kept whole below.
            flag2 = false;
            foreach (IList<Point3D> current2 in pointListList)
            {
              Bounds3D partBounds = new Bounds3D();
              partBounds.Update(current2);
              drawableList.Add(new PolygonDrawable(current2, partBounds));
            }
            continue;
          }
          Bounds3D polygonBounds = new Bounds3D();
          polygonBounds.Update(current);
          drawableList.Add(new PolygonDrawable(current, polygonBounds));
        }
        // The filled branch never clears the fully-outside flag per polygon; it is cleared only if
        // some polygon or piece was added to the list.
        if (drawableList.Count > 0)
        {
          flag = false;
        }
      }
      else
      {
        List<Polyline3D> polylines = new List<Polyline3D>();
        Polyline3D polyline3D = null;
        // Unlike the filled branch, the polylines are flattened with the identity matrix rather
        // than the context transform.
        curve.Render(Matrix4D.Identity, context.ShapeFlattenEpsilon, false, delegate
        {
          // The polyline is added to the list when it begins, so open subpaths that never end are
          // clipped too.
          polyline3D = new Polyline3D();
          polylines.Add(polyline3D);
        }, delegate
        {
          polyline3D.Closed = true;
        }, delegate(Vector4D p)
        {
          polyline3D.Add((Point3D)p);
        });
        foreach (Polyline3D current3 in polylines)
        {
          ClippedPolyline3D clippedPolyline3D;
          switch (clipper.Clip(new ClippedPolyline3D(current3), out clippedPolyline3D))
          {
            case InsideTestResult.BothSides:
              flag2 = false;
              flag = false;
              drawableList.Add(new ClippedPolylineDrawable(clippedPolyline3D));
              break;
            // An unfilled polyline that is fully inside is added whole, so a mixed result of
            // inside and outside polylines returns an Intersect list that keeps the inside ones.
            case InsideTestResult.Inside:
              flag = false;
              drawableList.Add(new ClippedPolylineDrawable(new ClippedPolyline3D(current3)));
              break;
            case InsideTestResult.Outside:
              flag2 = false;
              break;
          }
        }
      }
      // Checked before the outside test, so a curve with no rendered parts leaves both flags set
      // and is reported as Inside with this drawable unchanged.
      if (flag2)
      {
        clippedDrawable = this;
        return InsideTestResult.Inside;
      }
      if (flag)
      {
        clippedDrawable = aud.wdv;
        return InsideTestResult.Outside;
      }
      clippedDrawable = drawableList;
      return InsideTestResult.BothSides;
    }
    private Curve4D curve;
    private bool fill;
  }
}

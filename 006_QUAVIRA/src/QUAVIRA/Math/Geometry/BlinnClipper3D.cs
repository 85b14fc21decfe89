/*
 * Clips points, segments, polylines, polygons and bounding boxes against a convex region. The
 * region is an ordered array of half-space testers, and each tester says which side of its plane a
 * point is on and where an edge crosses that plane. Every clip feeds the input through the testers
 * in array order, passes each tester's output to the next, and stops early once nothing is left.
 * Results come back as lists, are pushed to callbacks, or, for ClippedPolyline3D, are marked in
 * place by changing point types and inserting crossing points. ClipPipeline and its step classes
 * build a reusable chain of per-tester steps, and those steps share scratch polylines from one
 * call to the next.
 */
using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
   /// <summary>
   /// Implements a 3D clipper.
   /// </summary>
   public class BlinnClipper3D : IClipper3D
   {
      /// <summary>
      /// Builds the four side testers shared by every unit cube clipper, in the order max X, min X,
      /// min Y, max Y. It also builds the zero-length arrays returned for empty results. These
      /// empty results are shared arrays, so callers get a fixed-size list that rejects Add and
      /// Remove.
      /// </summary>
      static BlinnClipper3D()
      {
         standardSideTesters = new IInsideTester[]
         {
            UnitCubeFaces.MaxXFace.MaxXInstance,
            UnitCubeFaces.MinXFace.MinXInstance,
            UnitCubeFaces.MinYFace.MinYInstance,
            UnitCubeFaces.MaxYFace.MaxYInstance
         };
         noPolygons2D = new IList<Point2D>[0];
         noPolygons3D = new IList<Point3D>[0];
         noPolylines = new Polyline3D[0];
         noSegments = new Segment3D[0];
      }

      /// <summary>
      /// Creates a new <see cref="BlinnClipper3D"/> with the unit cube as bounds.
      /// </summary>
      /// <param name="clipFront">If true, the front clip plane is used.</param>
      /// <param name="clipBack">If true, the back clip plane is used.</param>
      public BlinnClipper3D(bool clipFront, bool clipBack)
      {
         // num is the next free slot. The front plane (z at most 1) goes first, then the back
         // plane (z at least 0), then the four shared side testers. With both flags set the array
         // holds six testers, and Clip with a callback takes its six-stage path.
         int num = 0;
         int num2 = GetTesterCount(clipFront, clipBack);
         testers = new IInsideTester[num2];
         if (clipFront)
         {
            testers[num++] = UnitCubeFaces.MaxZFace.MaxZInstance;
         }

         if (clipBack)
         {
            testers[num++] = UnitCubeFaces.MinZFace.MinZInstance;
         }

         for (int i = 0; i < standardSideTesters.Length; i++)
         {
            testers[num++] = standardSideTesters[i];
         }
      }

      /// <summary>
      /// Starts from the four side planes and adds one for each optional depth plane. Both flags
      /// false gives 4, one flag true gives 5, and both true gives 6.
      /// </summary>
      int GetTesterCount(bool clipFront, bool clipBack)
      {
         int num = 4;
         if (clipFront)
         {
            num++;
         }

         if (clipBack)
         {
            num++;
         }

         return num;
      }

      /// <summary>
      /// Same layout as the unit cube constructor, with planes at the given coordinates: front
      /// becomes max Z, back min Z, right max X, left min X, bottom min Y and top max Y. The flag
      /// order here is clipBack before clipFront, the reverse of the unit cube constructor. No
      /// ordering of the limits is checked: with left greater than right, no point passes both X
      /// testers.
      /// </summary>
      public BlinnClipper3D(double left, double right, double bottom, double top, double back, double front, bool clipBack, bool clipFront)
      {
         int num = 0;
         int num2 = GetTesterCount(clipFront, clipBack);
         testers = new IInsideTester[num2];
         if (clipFront)
         {
            testers[num++] = new AxisPlanes.MaxZPlane(front);
         }

         if (clipBack)
         {
            testers[num++] = new AxisPlanes.MinZPlane(back);
         }

         // The side planes follow the optional depth planes, so testers[0] is the front plane
         // whenever clipFront is true.
         testers[num++] = new AxisPlanes.MaxXPlane(right);
         testers[num++] = new AxisPlanes.MinXPlane(left);
         testers[num++] = new AxisPlanes.MinYPlane(bottom);
         testers[num++] = new AxisPlanes.MaxYPlane(top);
      }

      /// <summary>
      /// Creates a new <see cref="BlinnClipper3D"/> with the specified <see cref="IInsideTester"/> objects.
      /// </summary>
      /// <param name="insideTesters">The <see cref="IInsideTester"/> objects to use.</param>
      public BlinnClipper3D(ICollection<IInsideTester> insideTesters)
      {
         // Copies the testers in enumeration order, and that order is the clipping order. An empty
         // collection gives a clipper with no testers, for which IsInside is true for every point.
         testers = new IInsideTester[insideTesters.Count];
         int num = 0;
         foreach (var current in insideTesters)
         {
            testers[num++] = current;
         }
      }

      /// <summary>
      /// Stores the same ClipPlane objects, not clones. A later TransformBy on one of them
      /// therefore moves the plane this clipper tests against.
      /// </summary>
      public BlinnClipper3D(ClipPlane[] clipPlanes)
      {
         testers = new IInsideTester[clipPlanes.Length];
         int num = 0;
         foreach (var current in clipPlanes)
         {
            testers[num++] = current;
         }
      }

      /// <summary>
      /// Tests whether the specified <see cref="Point3D"/> is inside the space defined by all
      /// the <see cref="IInsideTester"/> objects in this <see cref="BlinnClipper3D"/>.
      /// </summary>
      /// <param name="point">The point to test.</param>
      /// <returns>True if the point is inside, false if it is outside.</returns>
      public bool IsInside(Point3D point)
      {
         // A point is inside only if it passes every tester, and the loop stops at the first
         // failure. With no testers the result is true.
         for (int i = 0; i < testers.Length; i++)
         {
            if (!testers[i].IsInside(point))
            {
               return false;
            }
         }
         return true;
      }

      /// <summary>
      /// Tries to determine if a <see cref="Bounds3D"/> is fully inside or outside the clipper.
      /// No guarantees are made about if the bounds are really partially inside, outside or inside.
      /// </summary>
      /// <param name="bounds">The <see cref="Bounds3D"/> to test.</param>
      /// <returns>The result of the test.</returns>
      public InsideTestResult TryIsInside(Bounds3D bounds)
      {
         // Uninitialized bounds have no corners to test, so None is returned instead of a side.
         if (!bounds.Initialized)
         {
            return InsideTestResult.None;
         }

         // Only the distinct corners are tested: one to eight, depending on which extents are
         // zero. Check then reduces their sides per tester to one result.
         Point3D[] array = GetBoundsCorners(bounds);
         return Check(array);
      }

      /// <summary>
      /// Returns the internal array itself, not a copy. ClipPipeline reads it, and writing into it
      /// changes this clipper.
      /// </summary>
      public IInsideTester[] InsideTesters
      {
         get
         {
            return testers;
         }
      }

      /// <summary>
      /// Each tester trims whichever end lies outside its plane. The segment stays one piece
      /// because every half-space is convex. A null after any step means the segment missed the
      /// region, so the loop stops before .Value would be read on null.
      /// </summary>
      public Segment3D? ClipConvex(Segment3D segment)
      {
         Segment3D? segment2 = new Segment3D?(segment);
         for (int i = 0; i < testers.Length; i++)
         {
            segment2 = ClipSegment(segment2.Value, testers[i]);
            if (!segment2.HasValue)
            {
               break;
            }
         }
         return segment2;
      }

      /// <summary>
      /// clipped becomes true as soon as one tester trims or rejects the segment. A rejecting
      /// tester always reports clipped, so the null check only has to run inside that branch.
      /// </summary>
      public Segment3D? ClipConvex(Segment3D segment, out bool clipped)
      {
         Segment3D? segment2 = new Segment3D?(segment);
         clipped = false;
         for (int i = 0; i < testers.Length; i++)
         {
            // stepClipped is false only when both ends were inside this tester.
            segment2 = ClipSegment(segment2.Value, testers[i], out bool stepClipped);
            if (stepClipped)
            {
               clipped = true;
               if (!segment2.HasValue)
               {
                  break;
               }
            }
         }
         return segment2;
      }

      /// <summary>
      /// Same loop as ClipConvex, but the result is returned as a list.
      /// </summary>
      public IList<Segment3D> Clip(Segment3D segment)
      {
         Segment3D? segment2 = new Segment3D?(segment);
         for (int i = 0; i < testers.Length; i++)
         {
            segment2 = ClipSegment(segment2.Value, testers[i]);
            if (!segment2.HasValue)
            {
               break;
            }
         }
         // A rejected segment gives the shared empty array; a surviving one gives a new
         // one-element array.
         if (!segment2.HasValue)
         {
            return noSegments;
         }
         return new Segment3D[] { segment2.Value };
      }

      /// <summary>
      /// Clips an input <see cref="Polyline3D"/> against the inside testers and returns the clipped result.
      /// </summary>
      /// <param name="polyline">The input polyline.</param>
      /// <param name="filled">If true and <paramref name="polyline"/> is closed, it is clipped as a filled polygon.</param>
      /// <param name="subjectClipped">On return is true when the <paramref name="polyline"/> was clipped, false otherwise.</param>
      /// <returns>The clipped polylines, empty when the <paramref name="polyline"/> was fully clipped.</returns>
      public IList<Polyline3D> Clip(Polyline3D polyline, bool filled, out bool subjectClipped)
      {
         // subjectClipped is assigned first because an out parameter must be set on every path.
         // The non-short-circuit & still gives a plain logical AND here. Only a closed polyline
         // clipped as filled is treated as a polygon; open or unfilled ones are cut into pieces by
         // the other overload.
         subjectClipped = false;
         if (!(polyline.Closed & filled))
         {
            return Clip(polyline, out subjectClipped);
         }
         // Each tester turns the polygon into one smaller polygon, so at most one result exists.
         // An empty polygon means it lies outside some half-space, and the loop stops.
         Polyline3D polyline2 = polyline;
         for (int i = 0; i < testers.Length; i++)
         {
            polyline2 = ClipAsPolygon(polyline2, testers[i], out bool flag);
            if (flag)
            {
               subjectClipped = true;
            }

            if (polyline2.Count == 0)
            {
               break;
            }
         }
         if (polyline2.Count != 0)
         {
            return new Polyline3D[] { polyline2 };
         }
         return noPolylines;
      }

      public IList<Polyline3D> Clip(Polyline3D polyline, out bool subjectClipped)
      {
         // list starts as a one-element array holding the input. Each tester may split every piece
         // into several, so the number of pieces can grow from tester to tester.
         IList<Polyline3D> list = new Polyline3D[]
         {
            polyline
         };
         subjectClipped = false;
         for (int i = 0; i < testers.Length; i++)
         {
            // With one piece, the tester's list is used as is, and it may be the shared empty
            // array. With zero or several pieces, each one is clipped and the survivors are
            // gathered into list2.
            if (list.Count == 1)
            {
               list = ClipToList(list[0], false, testers[i], out bool flag);
               if (flag)
               {
                  subjectClipped = true;
               }
            }
            else
            {
               // list2 stays null until some piece survives, so no List is allocated when
               // everything is clipped away.
               List<Polyline3D> list2 = null;
               for (int j = 0; j < list.Count; j++)
               {
                  IList<Polyline3D> list3 = ClipToList(list[j], false, testers[i], out bool flag);
                  if (flag)
                  {
                     subjectClipped = true;
                  }

                  if (list3.Count > 0)
                  {
                     if (list2 == null)
                     {
                        list2 = new List<Polyline3D>();
                     }
                     list2.AddRange(list3);
                  }
               }
               list = list2;
            }

            // null means no piece survived this tester, which includes the case where list was
            // already empty. The result becomes the shared empty array and the remaining testers
            // are skipped.
            if (list == null)
            {
               list = noPolylines;
               break;
            }
         }
         return list;
      }

      public void Clip(Polyline3D polyline, bool filled, Action<Polyline3D> addClippedPolyline)
      {
         // A fresh closure per call holds the fill flag, this clipper and the final callback. The
         // closure's stage methods chain ClipToAction from one tester to the next without building
         // lists.
         ClipClosure closure = new ClipClosure();
         closure.filled = filled;
         closure.owner = this;
         closure.addFinal = addClippedPolyline;
         // Four testers use stages 1 to 3, five use stages 4 to 7, two use stage 8, six use stages
         // 9 to 13, which read testers 1 to 5, and any other count is chained tester by tester.
         // testers[0], when present, is always applied first.
         if (testers.Length == 4)
         {
            ClipToAction(polyline, closure.filled, testers[0], new Action<Polyline3D>(closure.ClipStage1));
         }
         else if (testers.Length == 5)
         {
            ClipToAction(polyline, closure.filled, testers[0], new Action<Polyline3D>(closure.ClipStage4));
         }
         else if (testers.Length == 2)
         {
            ClipToAction(polyline, closure.filled, testers[0], new Action<Polyline3D>(closure.ClipStage8));
         }
         else if (testers.Length == 6)
         {
            ClipToAction(polyline, closure.filled, testers[0], new Action<Polyline3D>(closure.ClipStage9));
         }
         else
         {
            // With zero testers ClipFromTester hands the polyline straight to the callback,
            // untouched.
            ClipFromTester(polyline, filled, 0, addClippedPolyline);
         }
      }

      /// <summary>
      /// Clips against testers[index] and the testers after it, then passes each piece on.
      /// </summary>
      void ClipFromTester(Polyline3D polyline, bool filled, int index, Action<Polyline3D> addClippedPolyline)
      {
         // index equal to the tester count means every tester has been applied, so the piece is
         // final. With three testers, a piece passes index 0, 1 and 2 and reaches the callback
         // when index is 3.
         if (index == testers.Length)
         {
            addClippedPolyline(polyline);
            return;
         }
         // Each piece produced by testers[index] is fed to a new lambda that clips it by the
         // remaining testers. The recursion depth is therefore the tester count.
         ClipToAction(polyline, filled, testers[index], p => ClipFromTester(p, filled, index + 1, addClippedPolyline));
      }

      /// <summary>
      /// Clips a polygon that is on an arbitrary plane.
      /// </summary>
      /// <param name="polygon">The polygon, points are on the plane on which we want to clip.</param>
      /// <param name="polygonBounds">The 2D bounds of the polygons points.</param>
      /// <param name="planeToWorld">The transformation from the 2D plane space to the 3D world space.</param>
      /// <param name="subjectClipped">On return indicates if the polygon was clipped.</param>
      public IList<IList<Point2D>> ClipPolygon(IList<Point2D> polygon, Bounds2D polygonBounds, Matrix4D planeToWorld, out bool subjectClipped)
      {
         // The bounds are needed later to build the world-to-plane transform, so uninitialized
         // bounds are rejected before any work. The message and parameter name come from the
         // string table.
         if (!polygonBounds.Initialized)
         {
            throw new ArgumentException(StringTable.GetString(2088), StringTable.GetString(2506));
         }
         subjectClipped = false;
         // Lifts each 2D point into world space so the 3D testers can be applied directly.
         IList<Point3D> list = new List<Point3D>(polygon.Count);
         for (int i = 0; i < polygon.Count; i++)
         {
            list.Add(planeToWorld.TransformTo3D(polygon[i]));
         }

         // Each tester yields one clipped polygon, and once it is empty there is nothing left to
         // clip.
         for (int j = 0; j < testers.Length; j++)
         {
            list = ClipPolygonPoints(list, testers[j], out bool flag);
            if (flag)
            {
               subjectClipped = true;
            }

            if (list.Count == 0)
            {
               break;
            }
         }

         if (list.Count == 0)
         {
            return noPolygons2D;
         }

         // Maps the clipped 3D points back to plane coordinates using a transform derived from
         // planeToWorld and the 2D bounds. This method returns at most one polygon.
         Matrix4D worldToPlaneTransform = Transformation4D.GetWorldToPlaneTransform(planeToWorld, polygonBounds);
         List<Point2D> list2 = new List<Point2D>(list.Count);
         for (int num = 0; num < list.Count; num++)
         {
            list2.Add(worldToPlaneTransform.TransformTo2D(list[num]));
         }

         return new List<Point2D>[]
         {
            list2
         };
      }

      /// <summary>
      /// Clips a polygon in world 3D space.
      /// </summary>
      /// <param name="polygon">The polygon in world 3D space.</param>
      /// <param name="subjectClipped">On return indicates if the polygon was clipped.</param>
      public IList<IList<Point3D>> ClipPolygon(IList<Point3D> polygon, out bool subjectClipped)
      {
         subjectClipped = false;
         // Works on a copy, so the returned list is never the caller's list object, even when no
         // tester clips anything.
         IList<Point3D> list = new List<Point3D>(polygon);
         for (int i = 0; i < testers.Length; i++)
         {
            list = ClipPolygonPoints(list, testers[i], out bool flag);
            if (flag)
            {
               subjectClipped = true;
            }

            if (list.Count == 0)
            {
               break;
            }
         }

         // Returns the clipped polygon in a one-element array, or the shared empty array when
         // nothing is left.
         if (list.Count != 0)
         {
            return new IList<Point3D>[]
            {
               list
            };
         }
         return noPolygons3D;
      }

      /// <summary>
      /// Given a transform from a space into world 3D space with this clipper's planes, try quickly to determine
      /// if the box is fully inside or outside.
      /// </summary>
      /// <param name="transform">The transformation from the space in which the box is defined into the world space with the 
      /// 3D inside testers of this <see cref="BlinnClipper3D"/>.</param>
      /// <param name="bounds">The <see cref="Bounds3D"/> in the input space of <paramref name="transform"/>.</param>
      /// <returns>The result of the test.</returns>
      internal InsideTestResult TryIsInsideTransformed(Matrix4D transform, Bounds3D bounds)
      {
         // Like TryIsInside, except the corners are moved into the testers' space first. The
         // testers stay untouched. The moved corners may no longer form an axis-aligned box, but
         // Check only needs the points.
         if (!bounds.Initialized)
         {
            return InsideTestResult.None;
         }

         // GetBoundsCorners returns a new array, so overwriting its entries with transformed
         // points affects no other caller.
         Point3D[] array = GetBoundsCorners(bounds);
         for (int i = 0; i < array.Length; i++)
         {
            array[i] = transform.Transform(array[i]);
         }
         return Check(array);
      }

      public InsideTestResult Clip(ClippedPolyline3D polyline, out ClippedPolyline3D clippedPolyline)
      {
         // clippedPolyline is assigned at once so every return path has a value. Input already
         // marked clipped is reported as Outside and handed back unchanged.
         clippedPolyline = polyline;
         if (polyline.IsClipped)
         {
            return InsideTestResult.Outside;
         }
         // Clipping works on this new object, because ClipClipped edits the object it is given in
         // place.
         ClippedPolyline3D clippedPolyline2 = new ClippedPolyline3D(polyline, true);
         bool allInside = true;
         for (int i = 0; i < testers.Length; i++)
         {
            // Each tester returns the edited working object, or null when it rejects the polyline.
            InsideTestResult insideTestResult = ClipClipped(clippedPolyline2, testers[i], out ClippedPolyline3D clippedPolyline3);
            clippedPolyline2 = clippedPolyline3;
            // On the first tester that rejects the polyline, the caller gets a new
            // ClippedPolyline3D built from the input's polyline and point types. The partly edited
            // working object is dropped.
            if (insideTestResult == InsideTestResult.Outside)
            {
               clippedPolyline = new ClippedPolyline3D(polyline.Polyline, polyline.PointTypes);
               return InsideTestResult.Outside;
            }

            // allInside stays true only if no tester cut the polyline, which gives Inside; any cut
            // gives BothSides.
            if (insideTestResult == InsideTestResult.BothSides)
            {
               allInside = false;
            }
         }
         clippedPolyline = clippedPolyline2;
         if (!allInside)
         {
            return InsideTestResult.BothSides;
         }

         return InsideTestResult.Inside;
      }

      public InsideTestResult Clip(Polyline3D polyline, out IList<Polyline3D> clippedPolylines)
      {
         // Maps the list overload's result: nothing cut means Inside, a cut that leaves pieces
         // means BothSides, and a cut that leaves none means Outside.
         clippedPolylines = Clip(polyline, out bool flag);
         if (!flag)
         {
            return InsideTestResult.Inside;
         }

         if (clippedPolylines.Count != 0)
         {
            return InsideTestResult.BothSides;
         }

         return InsideTestResult.Outside;
      }

      /// <summary>
      /// Clips the <paramref name="polyline"/> into the clipper.
      /// </summary>
      /// <param name="polyline">The <see cref="ClippedPolyline3D"/> to clip.</param>
      /// <returns>The new clipped polyline.</returns>
      public ClippedPolyline3D Clip(ClippedPolyline3D polyline)
      {
         // Already clipped input is returned as it is.
         if (polyline.IsClipped)
         {
            return polyline;
         }
         ClippedPolyline3D clippedPolyline = new ClippedPolyline3D(polyline, true);
         for (int i = 0; i < testers.Length; i++)
         {
            InsideTestResult insideTestResult = ClipClipped(clippedPolyline, testers[i], out ClippedPolyline3D clippedPolyline2);
            clippedPolyline = clippedPolyline2;

            // The Outside test must come first, because ClipClipped returns null for a rejected
            // polyline and reading IsClipped on null would throw. A working object that ends up
            // marked clipped is also replaced by a new one built from the input.
            if (insideTestResult == InsideTestResult.Outside || clippedPolyline.IsClipped)
            {
               return new ClippedPolyline3D(polyline.Polyline, polyline.PointTypes);
            }
         }
         return clippedPolyline;
      }

      #region Miscellaneous functions

      /// <summary>
      /// Returns the box corners without duplicates. An axis with zero or negative extent
      /// contributes one coordinate instead of two, giving 8, 4, 2 or 1 points. For example, a box
      /// from (0,0,0) to (2,3,0) has zero Z extent and yields the four corners at z = 0.
      /// </summary>
      internal static Point3D[] GetBoundsCorners(Bounds3D bounds)
      {
         Point3D min = bounds.Min;
         Point3D max = bounds.Max;
         Vector3D vector3D = max - min;
         Point3D[] corners;
         // Each branch tests one extent; the nesting goes X, then Y, then Z.
         if (vector3D.X > 0.0)
         {
            if (vector3D.Y > 0.0)
            {
               if (vector3D.Z > 0.0)
               {
                  corners = new Point3D[]
                  {
                     new Point3D(min.X, min.Y, min.Z),
                     new Point3D(min.X, min.Y, max.Z),
                     new Point3D(min.X, max.Y, min.Z),
                     new Point3D(min.X, max.Y, max.Z),
                     new Point3D(max.X, min.Y, min.Z),
                     new Point3D(max.X, min.Y, max.Z),
                     new Point3D(max.X, max.Y, min.Z),
                     new Point3D(max.X, max.Y, max.Z)
                  };
               }
               else
               {
                  corners = new Point3D[]
                  {
                     new Point3D(min.X, min.Y, min.Z),
                     new Point3D(min.X, max.Y, min.Z),
                     new Point3D(max.X, min.Y, min.Z),
                     new Point3D(max.X, max.Y, min.Z)
                  };
               }
            }
            else
            {
               if (vector3D.Z > 0.0)
               {
                  corners = new Point3D[]
                  {
                     new Point3D(min.X, min.Y, min.Z),
                     new Point3D(min.X, min.Y, max.Z),
                     new Point3D(max.X, min.Y, min.Z),
                     new Point3D(max.X, min.Y, max.Z)
                  };
               }
               else
               {
                  corners = new Point3D[]
                  {
                     new Point3D(min.X, min.Y, min.Z),
                     new Point3D(max.X, min.Y, min.Z)
                  };
               }
            }
         }
         else
         {
            if (vector3D.Y > 0.0)
            {
               if (vector3D.Z > 0.0)
               {
                  corners = new Point3D[]
                  {
                     new Point3D(min.X, min.Y, min.Z),
                     new Point3D(min.X, min.Y, max.Z),
                     new Point3D(min.X, max.Y, min.Z),
                     new Point3D(min.X, max.Y, max.Z)
                  };
               }
               else
               {
                  corners = new Point3D[]
                  {
                     new Point3D(min.X, min.Y, min.Z),
                     new Point3D(min.X, max.Y, min.Z)
                  };
               }
            }
            else
            {
               if (vector3D.Z > 0.0)
               {
                  corners = new Point3D[]
                  {
                     new Point3D(min.X, min.Y, min.Z),
                     new Point3D(min.X, min.Y, max.Z)
                  };
               }
               else
               {
                  corners = new Point3D[]
                  {
                     new Point3D(min.X, min.Y, min.Z)
                  };
               }
            }
         }

         return corners;
      }

      /// <summary>
      /// Cuts a segment against one tester. Both ends inside keeps the segment, one end inside
      /// replaces the outside end with the crossing point, and both ends outside drops it. Dropping
      /// is correct because a segment between two points of one open half-space cannot reach the
      /// other side.
      /// </summary>
      static Segment3D? ClipSegment(Segment3D segment, IInsideTester insideTester)
      {
         bool startInside = insideTester.IsInside(segment.Start);
         bool endInside = insideTester.IsInside(segment.End);
         if (startInside)
         {
            if (endInside)
            {
               return new Segment3D?(segment);
            }
            // The crossing is requested with the inside point first.
            return new Segment3D?(new Segment3D(segment.Start, insideTester.GetIntersection(segment.Start, segment.End)));
         }

         if (endInside)
         {
            return new Segment3D?(new Segment3D(insideTester.GetIntersection(segment.End, segment.Start), segment.End));
         }
         return null;
      }

      /// <summary>
      /// Same cut as the overload above, but it also reports whether the segment changed; that is
      /// false only when both ends are inside.
      /// </summary>
      static Segment3D? ClipSegment(Segment3D segment, IInsideTester insideTester, out bool clipped)
      {
         bool startInside = insideTester.IsInside(segment.Start);
         bool endInside = insideTester.IsInside(segment.End);
         if (startInside)
         {
            if (endInside)
            {
               clipped = false;
               return new Segment3D?(segment);
            }
            clipped = true;
            return new Segment3D?(new Segment3D(segment.Start, insideTester.GetIntersection(segment.Start, segment.End)));
         }

         if (endInside)
         {
            clipped = true;
            return new Segment3D?(new Segment3D(insideTester.GetIntersection(segment.End, segment.Start), segment.End));
         }
         clipped = true;
         return null;
      }

      /// <summary>
      /// Clips an input <see cref="Polyline3D"/> as a polygon against one inside tester and returns the clipped result.
      /// </summary>
      /// <param name="polyline">The input polyline.</param>
      /// <param name="insideTester">The inside tester to clip against.</param>
      /// <param name="clipped">On return is true when the <paramref name="polyline"/> was clipped, false otherwise.</param>
      /// <returns>The clipped polyline, empty when the <paramref name="polyline"/> was fully clipped.</returns>
      static Polyline3D ClipAsPolygon(Polyline3D polyline, IInsideTester insideTester, out bool clipped)
      {
         // A single point is kept or dropped on its own, and an empty polyline passes unchanged,
         // because there is no edge to cut.
         if (polyline.Count < 2)
         {
            if (polyline.Count == 1)
            {
               if (insideTester.IsInside(polyline[0]))
               {
                  clipped = false;
                  return polyline;
               }
               clipped = true;
               return new Polyline3D(0);
            }
            clipped = false;
            return polyline;
         }

         // Tests every vertex once and counts the inside ones. The all-outside and all-inside
         // cases can then return without building a new polyline.
         int count = polyline.Count;
         bool[] inside = new bool[count];
         int insideCount = 0;
         for (int i = 0; i < count; i++)
         {
            inside[i] = insideTester.IsInside(polyline[i]);
            if (inside[i])
            {
               insideCount++;
            }
         }

         if (insideCount == 0)
         {
            clipped = true;
            return new Polyline3D(0);
         }

         if (insideCount == count)
         {
            clipped = false;
            return polyline;
         }

         clipped = true;
         // Walks the edges from vertex 0. An edge staying inside adds its end; an edge leaving
         // adds the crossing point; an edge entering adds the crossing point and then its end; an
         // edge staying outside adds nothing. For a square with A and B inside and C and D
         // outside, the result is A, B, the crossing on B to C, and the crossing on D to A, which
         // the closing step adds.
         Polyline3D result = new Polyline3D(count, polyline.Closed);
         Point3D previous = polyline[0];
         bool previousInside = inside[0];
         if (previousInside)
         {
            result.Add(previous);
         }
         for (int j = 1; j < count; j++)
         {
            Point3D current = polyline[j];
            bool currentInside = inside[j];
            if (previousInside)
            {
               if (currentInside)
               {
                  result.Add(current);
               }
               else
               {
                  result.Add(insideTester.GetIntersection(previous, current));
               }
            }
            else if (currentInside)
            {
               result.Add(insideTester.GetIntersection(current, previous));
               result.Add(current);
            }
            previousInside = currentInside;
            previous = current;
         }

         // The closing edge from the last vertex back to vertex 0 belongs only to a closed
         // polyline. It is handled after the loop, because the loop covers only the edges from j-1
         // to j.
         if (polyline.Closed)
         {
            Point3D first = polyline[0];
            bool firstInside = inside[0];
            if (previousInside)
            {
               if (!firstInside)
               {
                  result.Add(insideTester.GetIntersection(previous, first));
               }
            }
            else if (firstInside)
            {
               result.Add(insideTester.GetIntersection(first, previous));
            }
         }

         return result;
      }

      #endregion

      /// <summary>
      /// The same single-tester polygon step as ClipAsPolygon, but for a plain point list. The
      /// closing edge is always handled and the result is a closed Polyline3D used as an
      /// IList&lt;Point3D&gt;. Input that needs no change is returned as the same list object.
      /// </summary>
      static IList<Point3D> ClipPolygonPoints(IList<Point3D> polygon, IInsideTester insideTester, out bool clipped)
      {
         if (polygon.Count < 2)
         {
            if (polygon.Count == 1)
            {
               if (insideTester.IsInside(polygon[0]))
               {
                  clipped = false;
                  return polygon;
               }
               clipped = true;
               return new Polyline3D(0);
            }
            clipped = false;
            return polygon;
         }

         int count = polygon.Count;
         bool[] inside = new bool[count];
         int insideCount = 0;
         for (int i = 0; i < count; i++)
         {
            inside[i] = insideTester.IsInside(polygon[i]);
            if (inside[i])
            {
               insideCount++;
            }
         }

         if (insideCount == 0)
         {
            clipped = true;
            return new Polyline3D(0);
         }

         if (insideCount == count)
         {
            clipped = false;
            return polygon;
         }

         clipped = true;
         // Capacity is only a starting size: each edge can add up to two points, so the result may
         // hold more points than the input.
         Polyline3D result = new Polyline3D(count, true);
         Point3D previous = polygon[0];
         bool previousInside = inside[0];
         if (previousInside)
         {
            result.Add(previous);
         }
         for (int j = 1; j < count; j++)
         {
            Point3D current = polygon[j];
            bool currentInside = inside[j];
            if (previousInside)
            {
               if (currentInside)
               {
                  result.Add(current);
               }
               else
               {
                  result.Add(insideTester.GetIntersection(previous, current));
               }
            }
            else if (currentInside)
            {
               result.Add(insideTester.GetIntersection(current, previous));
               result.Add(current);
            }
            previousInside = currentInside;
            previous = current;
         }

         // The closing edge from the last point back to the first adds the crossing where that
         // edge leaves or enters the half-space.
         Point3D first = polygon[0];
         bool firstInside = inside[0];
         if (previousInside)
         {
            if (!firstInside)
            {
               result.Add(insideTester.GetIntersection(previous, first));
            }
         }
         else if (firstInside)
         {
            result.Add(insideTester.GetIntersection(first, previous));
         }

         return result;
      }

      /// <summary>
      /// Clips an input <see cref="Polyline3D"/> against one inside tester and returns the clipped result.
      /// </summary>
      /// <param name="polyline">The input polyline.</param>
      /// <param name="filled">If true and <paramref name="polyline"/> is closed, it is clipped as a filled polygon.</param>
      /// <param name="insideTester">The inside tester to clip against.</param>
      /// <param name="clipped">On return is true when the <paramref name="polyline"/> was clipped, false otherwise.</param>
      /// <returns>The clipped polylines, empty when the <paramref name="polyline"/> was fully clipped.</returns>
      static IList<Polyline3D> ClipToList(Polyline3D polyline, bool filled, IInsideTester insideTester, out bool clipped)
      {
         // With fewer than two points, an empty polyline passes in a new one-element array, and a
         // single point is kept only if it is inside.
         if (polyline.Count < 2)
         {
            if (polyline.Count == 1)
            {
               if (insideTester.IsInside(polyline[0]))
               {
                  clipped = false;
                  return new Polyline3D[] { polyline };
               }
               clipped = true;
               return noPolylines;
            }
            clipped = false;
            return new Polyline3D[] { polyline };
         }

         // firstOutside records the lowest index of an outside vertex, which is where the walk of
         // a closed, unfilled polyline starts.
         int count = polyline.Count;
         bool[] inside = new bool[count];
         int insideCount = 0;
         int firstOutside = -1;
         for (int i = 0; i < count; i++)
         {
            inside[i] = insideTester.IsInside(polyline[i]);
            if (inside[i])
            {
               insideCount++;
            }
            else if (firstOutside < 0)
            {
               firstOutside = i;
            }
         }

         if (insideCount == 0)
         {
            clipped = true;
            return noPolylines;
         }

         if (insideCount == count)
         {
            clipped = false;
            return new Polyline3D[] { polyline };
         }

         clipped = true;
         List<Polyline3D> list = null;

         // A closed filled polyline is clipped as one polygon, as in ClipAsPolygon, and the result
         // list holds that single polygon.
         if (filled && polyline.Closed)
         {
            Polyline3D polygon = new Polyline3D(count, true);
            Point3D previous = polyline[0];
            bool previousInside = inside[0];
            if (previousInside)
            {
               polygon.Add(previous);
            }
            for (int j = 1; j < count; j++)
            {
               Point3D current = polyline[j];
               bool currentInside = inside[j];
               if (previousInside)
               {
                  if (currentInside)
                  {
                     polygon.Add(current);
                  }
                  else
                  {
                     polygon.Add(insideTester.GetIntersection(previous, current));
                  }
               }
               else if (currentInside)
               {
                  polygon.Add(insideTester.GetIntersection(current, previous));
                  polygon.Add(current);
               }
               previousInside = currentInside;
               previous = current;
            }

            Point3D first = polyline[0];
            bool firstInside = inside[0];
            if (previousInside)
            {
               if (!firstInside)
               {
                  polygon.Add(insideTester.GetIntersection(previous, first));
               }
            }
            else if (firstInside)
            {
               polygon.Add(insideTester.GetIntersection(first, previous));
            }

            list = new List<Polyline3D>();
            list.Add(polygon);
         }
         else if (polyline.Closed)
         {
            // A closed unfilled outline is walked starting at firstOutside, so each piece begins
            // at an entry crossing and an inside run that wraps past index 0 is not split in two.
            // Example: with vertices 0, 1, 3 and 4 inside and 2 outside, the walk starts at 2 and
            // gives one piece: the crossing on 2 to 3, then 3, 4, 0, 1, and the crossing on 1 to
            // 2.
            Polyline3D part = new Polyline3D(count, false);
            Point3D previous = polyline[firstOutside];
            bool previousInside = inside[firstOutside];
            for (int k = 1; k < count; k++)
            {
               // The modulo wraps the index, so k from 1 to count - 1 visits every vertex except
               // firstOutside exactly once.
               int index = (k + firstOutside) % count;
               Point3D current = polyline[index];
               bool currentInside = inside[index];
               if (previousInside)
               {
                  if (currentInside)
                  {
                     part.Add(current);
                  }
                  else
                  {
                     part.Add(insideTester.GetIntersection(previous, current));
                     if (list == null)
                     {
                        list = new List<Polyline3D>();
                     }
                     list.Add(part);
                     // A leaving edge ends the piece. The finished piece stays in list, so a new
                     // Polyline3D is started instead of clearing the old one.
                     part = new Polyline3D(false);
                  }
               }
               else if (currentInside)
               {
                  part.Add(insideTester.GetIntersection(current, previous));
                  part.Add(current);
               }
               previousInside = currentInside;
               previous = current;
            }

            // The loop covers every edge except the one from the last visited vertex back to
            // firstOutside, which ends outside. If the walk is inside at that point, the piece
            // ends at that edge's crossing.
            if (previousInside)
            {
               part.Add(insideTester.GetIntersection(previous, polyline[firstOutside]));
            }

            // A piece still open when the walk ends is kept. Because the walk started outside, any
            // non-empty piece here began at an entry crossing.
            if (part.Count > 0)
            {
               if (list == null)
               {
                  list = new List<Polyline3D>();
               }
               list.Add(part);
            }
         }
         else
         {
            // An open polyline is walked from index 0 with no closing edge, and each exit crossing
            // ends a piece. Example: inside, outside, inside gives two pieces: point 0 with the
            // crossing on 0 to 1, then the crossing on 1 to 2 with point 2.
            Polyline3D part = new Polyline3D(count, false);
            Point3D previous = polyline[0];
            bool previousInside = inside[0];
            if (previousInside)
            {
               part.Add(previous);
            }
            for (int l = 1; l < count; l++)
            {
               Point3D current = polyline[l];
               bool currentInside = inside[l];
               if (previousInside)
               {
                  if (currentInside)
                  {
                     part.Add(current);
                  }
                  else
                  {
                     part.Add(insideTester.GetIntersection(previous, current));
                     if (list == null)
                     {
                        list = new List<Polyline3D>();
                     }
                     list.Add(part);
                     part = new Polyline3D(false);
                  }
               }
               else if (currentInside)
               {
                  part.Add(insideTester.GetIntersection(current, previous));
                  part.Add(current);
               }
               previousInside = currentInside;
               previous = current;
            }

            if (part.Count > 0)
            {
               if (list == null)
               {
                  list = new List<Polyline3D>();
               }
               list.Add(part);
            }
         }
         // list is not null here: at least one vertex is inside, so one of the branches above has
         // stored a piece.
         return list;
      }

      /// <summary>
      /// Callback form of ClipToList: each piece goes to addClippedPolyline as soon as it is
      /// finished instead of being collected. Pieces are new Polyline3D objects that the callback
      /// may keep, but input that needs no cut is passed on as the same object.
      /// </summary>
      static void ClipToAction(Polyline3D polyline, bool filled, IInsideTester insideTester, Action<Polyline3D> addClippedPolyline)
      {
         if (polyline.Count < 2)
         {
            if (polyline.Count == 1)
            {
               if (insideTester.IsInside(polyline[0]))
               {
                  addClippedPolyline(polyline);
               }
            }
            else
            {
               addClippedPolyline(polyline);
            }
            return;
         }

         int count = polyline.Count;
         bool[] inside = new bool[count];
         int insideCount = 0;
         int firstOutside = -1;
         for (int i = 0; i < count; i++)
         {
            inside[i] = insideTester.IsInside(polyline[i]);
            if (inside[i])
            {
               insideCount++;
            }
            else if (firstOutside < 0)
            {
               firstOutside = i;
            }
         }

         // There is no separate all-outside return. For unfilled input the walks below find no
         // inside vertex and emit nothing, and firstOutside is 0 then, so the closed walk still
         // has a valid start.
         if (insideCount == count)
         {
            addClippedPolyline(polyline);
            return;
         }

         // Closed and filled input becomes one polygon, built as in ClipAsPolygon, which is passed
         // on whole.
         if (filled && polyline.Closed)
         {
            Polyline3D polygon = new Polyline3D(count, true);
            Point3D previous = polyline[0];
            bool previousInside = inside[0];
            if (previousInside)
            {
               polygon.Add(previous);
            }
            for (int j = 1; j < count; j++)
            {
               Point3D current = polyline[j];
               bool currentInside = inside[j];
               if (previousInside)
               {
                  if (currentInside)
                  {
                     polygon.Add(current);
                  }
                  else
                  {
                     polygon.Add(insideTester.GetIntersection(previous, current));
                  }
               }
               else if (currentInside)
               {
                  polygon.Add(insideTester.GetIntersection(current, previous));
                  polygon.Add(current);
               }
               previousInside = currentInside;
               previous = current;
            }

            Point3D first = polyline[0];
            bool firstInside = inside[0];
            if (previousInside)
            {
               if (!firstInside)
               {
                  polygon.Add(insideTester.GetIntersection(previous, first));
               }
            }
            else if (firstInside)
            {
               polygon.Add(insideTester.GetIntersection(first, previous));
            }
            addClippedPolyline(polygon);
            return;
         }

         // Closed but unfilled input is walked from firstOutside, as in ClipToList. firstOutside
         // is always set here, because the all-inside case has already returned.
         if (polyline.Closed)
         {
            Polyline3D part = new Polyline3D(count, false);
            Point3D previous = polyline[firstOutside];
            bool previousInside = inside[firstOutside];
            for (int k = 1; k < count; k++)
            {
               int index = (k + firstOutside) % count;
               Point3D current = polyline[index];
               bool currentInside = inside[index];
               if (previousInside)
               {
                  if (currentInside)
                  {
                     part.Add(current);
                  }
                  else
                  {
                     part.Add(insideTester.GetIntersection(previous, current));
                     // The piece is handed over complete before a new one is started. The callback
                     // may clip it further while this walk continues with the fresh piece.
                     addClippedPolyline(part);
                     part = new Polyline3D(false);
                  }
               }
               else if (currentInside)
               {
                  part.Add(insideTester.GetIntersection(current, previous));
                  part.Add(current);
               }
               previousInside = currentInside;
               previous = current;
            }

            if (previousInside)
            {
               part.Add(insideTester.GetIntersection(previous, polyline[firstOutside]));
            }

            if (part.Count > 0)
            {
               addClippedPolyline(part);
            }
         }
         else
         {
            Polyline3D part = new Polyline3D(count, false);
            Point3D previous = polyline[0];
            bool previousInside = inside[0];
            if (previousInside)
            {
               part.Add(previous);
            }
            for (int l = 1; l < count; l++)
            {
               Point3D current = polyline[l];
               bool currentInside = inside[l];
               if (previousInside)
               {
                  if (currentInside)
                  {
                     part.Add(current);
                  }
                  else
                  {
                     part.Add(insideTester.GetIntersection(previous, current));
                     addClippedPolyline(part);
                     part = new Polyline3D(false);
                  }
               }
               else if (currentInside)
               {
                  part.Add(insideTester.GetIntersection(current, previous));
                  part.Add(current);
               }
               previousInside = currentInside;
               previous = current;
            }

            if (part.Count > 0)
            {
               addClippedPolyline(part);
            }
         }
      }

      /// <summary>
      /// Clips a ClippedPolyline3D against one tester by editing its point types and inserting
      /// crossing points, instead of splitting it into pieces. PointTypes[i], masked with
      /// IsNotClipIntersectionMask, is read as the kind of the edge from point i to the next: Line
      /// edges are drawn and Move edges are not. The object passed in is changed in place and, when
      /// it is cut, is also the object returned.
      /// </summary>
      InsideTestResult ClipClipped(ClippedPolyline3D polyline, IInsideTester insideTester, out ClippedPolyline3D clippedPolyline)
      {
         // A single point is judged on its own, and a rejected point gives null.
         if (polyline.Polyline.Count < 2)
         {
            if (polyline.Polyline.Count == 1)
            {
               if (!insideTester.IsInside(polyline.Polyline[0]))
               {
                  clippedPolyline = null;
                  return InsideTestResult.Outside;
               }
               clippedPolyline = polyline;
               return InsideTestResult.Inside;
            }
            clippedPolyline = polyline;
            return InsideTestResult.Outside;
         }

         int count = polyline.Polyline.Count;
         bool[] inside = new bool[count];
         bool anyInside = false;
         bool anyOutside = false;
         // Only points that touch a drawn edge count toward the inside and outside tally: either
         // the point's own edge is not Move, or the edge ending at it, from the previous point, is
         // Line. In a closed polyline the previous index wraps, so point 0 looks at the last
         // point's type.
         if (polyline.Polyline.Closed)
         {
            for (int i = 0; i < count; i++)
            {
               bool pointInside = insideTester.IsInside(polyline.Polyline[i]);
               if ((polyline.PointTypes[i] & ClipPointType.IsNotClipIntersectionMask) != ClipPointType.Move ||
                  (polyline.PointTypes[(i + polyline.PointTypes.Count - 1) % polyline.PointTypes.Count] & ClipPointType.IsNotClipIntersectionMask) == ClipPointType.Line)
               {
                  if (pointInside)
                  {
                     anyInside = true;
                  }
                  else
                  {
                     anyOutside = true;
                  }
               }
               inside[i] = pointInside;
            }
         }
         else
         {
            // In an open polyline point 0 has no incoming edge. The i < PointTypes.Count test
            // guards points that have no type entry of their own.
            for (int i = 0; i < count; i++)
            {
               bool pointInside = insideTester.IsInside(polyline.Polyline[i]);
               if (i < polyline.PointTypes.Count && (polyline.PointTypes[i] & ClipPointType.IsNotClipIntersectionMask) != ClipPointType.Move ||
                  i > 0 && (polyline.PointTypes[i - 1] & ClipPointType.IsNotClipIntersectionMask) == ClipPointType.Line)
               {
                  if (pointInside)
                  {
                     anyInside = true;
                  }
                  else
                  {
                     anyOutside = true;
                  }
               }
               inside[i] = pointInside;
            }
         }

         // No drawn point is outside, so nothing is cut and the same object is returned as Inside.
         // If no drawn point is inside, everything drawn lies outside this tester, and the result
         // is Outside with null.
         if (!anyOutside)
         {
            clippedPolyline = polyline;
            return InsideTestResult.Inside;
         }

         if (!anyInside)
         {
            clippedPolyline = null;
            return InsideTestResult.Outside;
         }

         // result is the same object as polyline. The insertions below therefore also shift the
         // points and types read through polyline's properties.
         ClippedPolyline3D result = polyline;
         Point3D previous = polyline.Polyline[0];
         bool previousInside = inside[0];
         // flagIndex counts original points for the inside array, while position moves through the
         // growing polyline. After an insertion at position, position is advanced once more, so
         // the next loop step reads the following original point.
         int flagIndex = 1;
         int position;
         for (position = 1; position < count; position++)
         {
            Point3D current = polyline.Polyline[position];
            bool currentInside = inside[flagIndex++];
            // Only drawn edges are cut. On a leaving edge, a crossing is inserted with type Move,
            // so the edge is drawn up to the crossing and stops there. On an entering edge, the
            // start is turned to Move and a crossing with type Line is inserted, so drawing
            // resumes at the crossing. An edge with both ends outside becomes Move.
            if ((polyline.PointTypes[position - 1] & ClipPointType.IsNotClipIntersectionMask) == ClipPointType.Line)
            {
               if (previousInside)
               {
                  if (!currentInside)
                  {
                     result.InsertIntersection(position, insideTester.GetIntersection(previous, current), ClipPointType.Move);
                     position++;
                     count++;
                  }
               }
               else
               {
                  result.PointTypes[position - 1] = ClipPointType.Move;
                  if (currentInside)
                  {
                     result.InsertIntersection(position, insideTester.GetIntersection(previous, current), ClipPointType.Line);
                     position++;
                     count++;
                  }
               }
            }
            previousInside = currentInside;
            previous = current;
         }

         // For a closed polyline, the edge from the last point back to point 0 is handled the same
         // way. Its crossing is appended at the end, because position now equals the grown point
         // count.
         if (polyline.Polyline.Closed)
         {
            Point3D first = polyline.Polyline[0];
            bool firstInside = inside[0];
            if ((polyline.PointTypes[position - 1] & ClipPointType.IsNotClipIntersectionMask) == ClipPointType.Line)
            {
               if (previousInside)
               {
                  if (!firstInside)
                  {
                     result.InsertIntersection(position, insideTester.GetIntersection(previous, first), ClipPointType.Move);
                  }
               }
               else
               {
                  result.PointTypes[position - 1] = ClipPointType.Move;
                  if (firstInside)
                  {
                     result.InsertIntersection(position, insideTester.GetIntersection(previous, first), ClipPointType.Line);
                  }
               }
            }
         }

         // An object still marked Inside is marked BothSides, since this tester has cut it. The
         // method always reports BothSides once it gets this far.
         if (result.InsideTestResult == InsideTestResult.Inside)
         {
            result.InsideTestResult = InsideTestResult.BothSides;
         }
         clippedPolyline = result;
         return InsideTestResult.BothSides;
      }

      /// <summary>
      /// Given an array of <see cref="Point3D"/> objects indicating the points of the corners of a box, establish if the
      /// box is inside this clipper. If true, the entire box is inside. If false, then the box is partially
      /// or completely outside this clipper. This can still be the case when none of the points is outside the clipper.
      /// </summary>
      /// <param name="points">The corners of a box.</param>
      /// <returns><see cref="InsideTestResult.Inside"/> if the box is inside the clipper. <see cref="InsideTestResult.BothSides"/>
      /// if the box is partially inside the clipper. <see cref="InsideTestResult.Outside"/>
      /// if the box is completely outside or not inside the clipper.</returns>
      public InsideTestResult Check(IList<Point3D> points)
      {
         // For each tester, the sides of the corners are OR-ed into one flag set. Once both Inside
         // and Outside have been seen, that set equals BothSides and the remaining corners are
         // skipped.
         InsideTestResult insideTestResult = InsideTestResult.None;

         for (int testerIndex = 0; testerIndex < testers.Length; testerIndex++)
         {
            InsideTestResult insideTestResult2 = InsideTestResult.None;
            IInsideTester insideTester = testers[testerIndex];
            // Every point is tested against this tester before the next tester is tried, so a box
            // wholly outside one plane is found without testing the other planes.
            for (int i = 0; i < points.Count; i++)
            {
               if (insideTester.IsInside(points[i]))
               {
                  insideTestResult2 |= InsideTestResult.Inside;
               }
               else
               {
                  insideTestResult2 |= InsideTestResult.Outside;
               }

               if (insideTestResult2 == InsideTestResult.BothSides)
               {
                  break;
               }
            }
            // If all corners are outside one tester, the box lies outside that half-space and so
            // outside the region, and Outside is returned at once. Otherwise the per-tester
            // results are OR-ed. Example: eight corners, three of them beyond x = 1 for the max X
            // tester and all inside the other testers, give BothSides. With no testers or no
            // points the answer is None.
            if (insideTestResult2 == InsideTestResult.Outside)
            {
               return insideTestResult2;
            }

            insideTestResult |= insideTestResult2;
         }
         return insideTestResult;
      }

      /// <summary>
      /// The half-space testers in clipping order. Every clip applies them from index 0 upward, and
      /// the stage methods of ClipClosure read fixed indices into this array.
      /// </summary>
      readonly IInsideTester[] testers;

      /// <summary>
      /// Shared by every unit cube clipper; the unit cube constructor copies these references after
      /// its optional depth planes.
      /// </summary>
      static readonly IInsideTester[] standardSideTesters;

      /// <summary>
      /// Shared zero-length results; being arrays, they are fixed-size.
      /// </summary>
      static readonly IList<Segment3D> noSegments;

      static readonly IList<Polyline3D> noPolylines;

      static readonly IList<IList<Point2D>> noPolygons2D;

      static readonly IList<IList<Point3D>> noPolygons3D;

      /// <summary>
      /// A clip plane, defined by its plane coefficients.
      /// A point is inside when it is on the plane or on the side opposite to the normal.
      /// </summary>
      public class ClipPlane : BlinnClipper3D.IInsideTester, ICloneable<ClipPlane>
      {
         /// <summary>
         /// Holds the unit normal in X, Y and Z, and minus the plane distance in W. The sign of the
         /// dot product of these coefficients with Vector4D(p) decides the side.
         /// </summary>
         Vector4D coefficients;

         /// <summary>
         /// The normal is normalized before it is stored, and W holds -dist, which Distance turns
         /// back into dist.
         /// </summary>
         public ClipPlane(Vector3D normal, double dist)
         {
            normal.Normalize();
            coefficients = new Vector4D(normal.X, normal.Y, normal.Z, -dist);
         }

         /// <summary>
         /// The distance is the projection of planePoint on the normalized normal, so the plane
         /// passes through planePoint. Example: normal (0,0,2) and point (1,1,3) give normal
         /// (0,0,1) and distance 3.
         /// </summary>
         public ClipPlane(Vector3D normal, Point3D planePoint)
         {
            normal.Normalize();
            double num = Vector3D.DotProduct(normal, (Vector3D)planePoint);
            coefficients = new Vector4D(normal.X, normal.Y, normal.Z, -num);
         }

         private ClipPlane(Vector4D coefficients)
         {
            this.coefficients = coefficients;
         }

         public ClipPlane Clone()
         {
            return new ClipPlane(coefficients);
         }

         public bool IsInside(Point3D p)
         {
            // A point exactly on the plane, where the dot product is zero, counts as inside.
            return Vector4D.DotProduct(coefficients, new Vector4D(p)) <= 0.0;
         }

         public Point3D GetIntersection(Point3D p1, Point3D p2)
         {
            // d and num are the plane values at p1 and p2, and d / (d - num) is the fraction of
            // the way from p1 to p2 at which the value reaches zero. Example: values -1 and 3 give
            // -1 / -4 = 0.25.
            double d = Vector4D.DotProduct(coefficients, new Vector4D(p1));
            double num = Vector4D.DotProduct(coefficients, new Vector4D(p2));
            double num2 = d - num;
            double num3;
            // When the two values are almost equal, the edge is nearly parallel to the plane. The
            // weight 0.5 is used then, instead of dividing by a value near zero.
            if (System.Math.Abs(num2) < 8.881784197001252E-16)
            {
               num3 = 0.5;
            }
            else
            {
               num3 = d / num2;
            }

            return Point3D.GetWeighted(p2, p1, num3);
         }

         /// <summary>
         /// Normal and Distance are read back from the coefficients, so they follow any later
         /// TransformBy.
         /// </summary>
         public Vector3D Normal
         {
            get
            {
               return new Vector3D(coefficients.X, coefficients.Y, coefficients.Z);
            }
         }

         public double Distance
         {
            get
            {
               return -coefficients.W;
            }
         }

         /// <summary>
         /// Rebuilds the plane after a transform. The point normal times distance lies on the
         /// plane, so it is moved with transform. The normal is moved with
         /// inverseTransposedTransform, which must be the inverse transpose of transform for the
         /// normal to stay perpendicular. The normal is then renormalized and the distance
         /// recomputed from the moved point.
         /// </summary>
         public void TransformBy(Matrix4D transform, Matrix4D inverseTransposedTransform)
         {
            Vector3D vector3D = new Vector3D(coefficients.X, coefficients.Y, coefficients.Z);
            Point3D point3D = (Point3D)(vector3D * -coefficients.W);
            vector3D = inverseTransposedTransform.Transform(vector3D);
            point3D = transform.Transform(point3D);
            vector3D.Normalize();
            double num = Vector3D.DotProduct(vector3D, (Vector3D)point3D);
            coefficients = new Vector4D(vector3D.X, vector3D.Y, vector3D.Z, -num);
         }

         public override string ToString()
         {
            return string.Format(StringTable.GetString(2067), coefficients);
         }
      }

      /// <summary>
      /// Interface for left, right, bottom, top, back and front inside planes.
      /// </summary>
      public interface IInsideTester
      {
         /// <summary>
         /// Returns true when p is inside this tester's half-space; points on the boundary count as
         /// inside for every tester here.
         /// </summary>
         bool IsInside(Point3D p);

         /// <summary>
         /// Returns where the edge from p1 to p2 crosses the boundary. ClipSegment and the polygon
         /// and polyline clippers pass the inside point as p1, while ClipClipped passes the earlier
         /// point of the edge.
         /// </summary>
         Point3D GetIntersection(Point3D p1, Point3D p2);

         /// <summary>
         /// Normal and Distance describe the boundary plane. For the axis testers the normal points
         /// away from the inside, and Distance is the offset of the plane along that normal.
         /// </summary>
         Vector3D Normal
         {
            get;
         }

         double Distance
         {
            get;
         }
      }

      /// <summary>
      /// Testers for the faces of the cube spanning 0 to 1 on every axis. Each face has a private
      /// constructor and is used through one static instance.
      /// </summary>
      internal sealed class UnitCubeFaces
      {
         internal sealed class MaxYFace : IInsideTester
         {
            private MaxYFace()
            {
            }

            public bool IsInside(Point3D p)
            {
               // Points with y equal to 1 lie on the face and count as inside.
               return p.Y <= 1.0;
            }

            public Point3D GetIntersection(Point3D p1, Point3D p2)
            {
               // num and num2 are the room left below the face at p1 and p2, and num / (num -
               // num2) is how far along p1 to p2 the y value reaches 1. Example: y values 0.5 and
               // 1.5 give 0.5 / 1.0 = 0.5, halfway.
               double num = 1.0 - p1.Y;
               double num2 = 1.0 - p2.Y;
               double num3 = num - num2;
               double num4;
               if (System.Math.Abs(num3) < 8.881784197001252E-16)
               {
                  num4 = 0.5;
               }
               else
               {
                  num4 = num / num3;
               }

               return Point3D.GetWeighted(p2, p1, num4);
            }

            public Vector3D Normal
            {
               get
               {
                  return Vector3D.YAxis;
               }
            }

            public double Distance
            {
               get
               {
                  return 1.0;
               }
            }

            public static readonly IInsideTester MaxYInstance = new MaxYFace();
         }

         internal sealed class MinYFace : IInsideTester
         {
            private MinYFace()
            {
            }

            public bool IsInside(Point3D p)
            {
               return p.Y >= 0.0;
            }

            public Point3D GetIntersection(Point3D p1, Point3D p2)
            {
               // The distances above y = 0 are the y values themselves. Example: y values 0.5 and
               // -1.5 give 0.5 / 2.0 = 0.25.
               double num = p1.Y;
               double y = p2.Y;
               double num2 = num - y;
               double num3;
               if (System.Math.Abs(num2) < 8.881784197001252E-16)
               {
                  num3 = 0.5;
               }
               else
               {
                  num3 = num / num2;
               }

               return Point3D.GetWeighted(p2, p1, num3);
            }

            public Vector3D Normal
            {
               get
               {
                  return -Vector3D.YAxis;
               }
            }

            public double Distance
            {
               get
               {
                  return 0.0;
               }
            }

            public static readonly IInsideTester MinYInstance = new MinYFace();
         }

         internal sealed class MaxXFace : IInsideTester
         {
            private MaxXFace()
            {
            }

            public bool IsInside(Point3D p)
            {
               return p.X <= 1.0;
            }

            public Point3D GetIntersection(Point3D p1, Point3D p2)
            {
               // The same computation as the max Y face, on x: x values 0 and 2 give 1 / 2, so the
               // crossing is halfway.
               double num = 1.0 - p1.X;
               double num2 = 1.0 - p2.X;
               double num3 = num - num2;
               double num4;
               if (System.Math.Abs(num3) < 8.881784197001252E-16)
               {
                  num4 = 0.5;
               }
               else
               {
                  num4 = num / num3;
               }

               return Point3D.GetWeighted(p2, p1, num4);
            }

            public Vector3D Normal
            {
               get
               {
                  return Vector3D.XAxis;
               }
            }

            public double Distance
            {
               get
               {
                  return 1.0;
               }
            }

            public static IInsideTester MaxXInstance = new MaxXFace();
         }

         internal sealed class MinXFace : IInsideTester
         {
            private MinXFace()
            {
            }

            public bool IsInside(Point3D p)
            {
               return p.X >= 0.0;
            }

            public Point3D GetIntersection(Point3D p1, Point3D p2)
            {
               // The same computation as the min Y face, on x.
               double num = p1.X;
               double x = p2.X;
               double num2 = num - x;
               double num3;
               if (System.Math.Abs(num2) < 8.881784197001252E-16)
               {
                  num3 = 0.5;
               }
               else
               {
                  num3 = num / num2;
               }

               return Point3D.GetWeighted(p2, p1, num3);
            }

            public Vector3D Normal
            {
               get
               {
                  return -Vector3D.XAxis;
               }
            }

            public double Distance
            {
               get
               {
                  return 0.0;
               }
            }

            public static readonly IInsideTester MinXInstance = new MinXFace();
         }

         internal sealed class MinZFace : IInsideTester
         {
            private MinZFace()
            {
            }

            public bool IsInside(Point3D p)
            {
               return p.Z >= 0.0;
            }

            public Point3D GetIntersection(Point3D p1, Point3D p2)
            {
               // The same computation as the min Y face, on z.
               double num = p1.Z;
               double z = p2.Z;
               double num2 = num - z;
               double num3;
               if (System.Math.Abs(num2) < 8.881784197001252E-16)
               {
                  num3 = 0.5;
               }
               else
               {
                  num3 = num / num2;
               }

               return Point3D.GetWeighted(p2, p1, num3);
            }

            public Vector3D Normal
            {
               get
               {
                  return -Vector3D.ZAxis;
               }
            }

            public double Distance
            {
               get
               {
                  return 0.0;
               }
            }

            public static readonly IInsideTester MinZInstance = new MinZFace();
         }

         internal sealed class MaxZFace : IInsideTester
         {
            private MaxZFace()
            {
            }

            public bool IsInside(Point3D p)
            {
               return p.Z <= 1.0;
            }

            public Point3D GetIntersection(Point3D p1, Point3D p2)
            {
               // The same computation as the max Y face, on z.
               double num = 1.0 - p1.Z;
               double num2 = 1.0 - p2.Z;
               double num3 = num - num2;
               double num4;
               if (System.Math.Abs(num3) < 8.881784197001252E-16)
               {
                  num4 = 0.5;
               }
               else
               {
                  num4 = num / num3;
               }

               return Point3D.GetWeighted(p2, p1, num4);
            }

            public Vector3D Normal
            {
               get
               {
                  return Vector3D.ZAxis;
               }
            }

            public double Distance
            {
               get
               {
                  return 1.0;
               }
            }

            public static readonly IInsideTester MaxZInstance = new MaxZFace();
         }
      }

      /// <summary>
      /// Testers for axis-aligned planes at caller-given coordinates, built by the bounds
      /// constructor. Each one works like the matching unit cube face, with the limit kept in a
      /// field.
      /// </summary>
      internal sealed class AxisPlanes
      {
         internal sealed class MaxYPlane : IInsideTester
         {
            private readonly double maxY;

            public MaxYPlane(double maxY)
            {
               this.maxY = maxY;
            }

            public bool IsInside(Point3D p)
            {
               return p.Y <= maxY;
            }

            public Point3D GetIntersection(Point3D p1, Point3D p2)
            {
               // Example: maxY 2 and y values 1 and 4 give 1 / 3, so the crossing is a third of
               // the way from p1 to p2, at y = 2.
               double num = maxY - p1.Y;
               double num2 = maxY - p2.Y;
               double num3 = num - num2;
               double num4;
               if (System.Math.Abs(num3) < 8.881784197001252E-16)
               {
                  num4 = 0.5;
               }
               else
               {
                  num4 = num / num3;
               }

               return Point3D.GetWeighted(p2, p1, num4);
            }

            public Vector3D Normal
            {
               get
               {
                  return Vector3D.YAxis;
               }
            }

            public double Distance
            {
               get
               {
                  return maxY;
               }
            }
         }

         internal sealed class MinYPlane : IInsideTester
         {
            private readonly double minY;

            public MinYPlane(double minY)
            {
               this.minY = minY;
            }

            public bool IsInside(Point3D p)
            {
               return p.Y >= minY;
            }

            public Point3D GetIntersection(Point3D p1, Point3D p2)
            {
               // Example: minY -1 and y values 0 and -3 give -1 / -3 = 1/3, which lands at y = -1.
               double num = minY - p1.Y;
               double num2 = minY - p2.Y;
               double num3 = num - num2;
               double num4;
               if (System.Math.Abs(num3) < 8.881784197001252E-16)
               {
                  num4 = 0.5;
               }
               else
               {
                  num4 = num / num3;
               }

               return Point3D.GetWeighted(p2, p1, num4);
            }

            public Vector3D Normal
            {
               get
               {
                  return -Vector3D.YAxis;
               }
            }

            public double Distance
            {
               get
               {
                  // Minus minY, to match the normal -Y: the boundary is -y = -minY.
                  return -minY;
               }
            }
         }

         internal sealed class MaxXPlane : IInsideTester
         {
            private readonly double maxX;

            public MaxXPlane(double maxX)
            {
               this.maxX = maxX;
            }

            public bool IsInside(Point3D p)
            {
               return p.X <= maxX;
            }

            public Point3D GetIntersection(Point3D p1, Point3D p2)
            {
               double num = maxX - p1.X;
               double num2 = maxX - p2.X;
               double num3 = num - num2;
               double num4;
               if (System.Math.Abs(num3) < 8.881784197001252E-16)
               {
                  num4 = 0.5;
               }
               else
               {
                  num4 = num / num3;
               }

               return Point3D.GetWeighted(p2, p1, num4);
            }

            public Vector3D Normal
            {
               get
               {
                  return Vector3D.XAxis;
               }
            }

            public double Distance
            {
               get
               {
                  return maxX;
               }
            }
         }

         internal sealed class MinXPlane : IInsideTester
         {
            private readonly double minX;

            public MinXPlane(double minX)
            {
               this.minX = minX;
            }

            public bool IsInside(Point3D p)
            {
               return p.X >= minX;
            }

            public Point3D GetIntersection(Point3D p1, Point3D p2)
            {
               double num = minX - p1.X;
               double num2 = minX - p2.X;
               double num3 = num - num2;
               double num4;
               if (System.Math.Abs(num3) < 8.881784197001252E-16)
               {
                  num4 = 0.5;
               }
               else
               {
                  num4 = num / num3;
               }

               return Point3D.GetWeighted(p2, p1, num4);
            }

            public Vector3D Normal
            {
               get
               {
                  return -Vector3D.XAxis;
               }
            }

            public double Distance
            {
               get
               {
                  return -minX;
               }
            }
         }

         internal sealed class MinZPlane : IInsideTester
         {
            private readonly double minZ;

            public MinZPlane(double minZ)
            {
               this.minZ = minZ;
            }

            public bool IsInside(Point3D p)
            {
               return p.Z >= minZ;
            }

            public Point3D GetIntersection(Point3D p1, Point3D p2)
            {
               double num = minZ - p1.Z;
               double num2 = minZ - p2.Z;
               double num3 = num - num2;
               double num4;
               if (System.Math.Abs(num3) < 8.881784197001252E-16)
               {
                  num4 = 0.5;
               }
               else
               {
                  num4 = num / num3;
               }

               return Point3D.GetWeighted(p2, p1, num4);
            }

            public Vector3D Normal
            {
               get
               {
                  return -Vector3D.ZAxis;
               }
            }

            public double Distance
            {
               get
               {
                  return -minZ;
               }
            }
         }

         internal sealed class MaxZPlane : IInsideTester
         {
            private readonly double maxZ;

            public MaxZPlane(double maxZ)
            {
               this.maxZ = maxZ;
            }

            public bool IsInside(Point3D p)
            {
               return p.Z <= maxZ;
            }

            public Point3D GetIntersection(Point3D p1, Point3D p2)
            {
               double num = maxZ - p1.Z;
               double num2 = maxZ - p2.Z;
               double num3 = num - num2;
               double num4;
               if (System.Math.Abs(num3) < 8.881784197001252E-16)
               {
                  num4 = 0.5;
               }
               else
               {
                  num4 = num / num3;
               }

               return Point3D.GetWeighted(p2, p1, num4);
            }

            public Vector3D Normal
            {
               get
               {
                  return Vector3D.ZAxis;
               }
            }

            public double Distance
            {
               get
               {
                  return maxZ;
               }
            }
         }
      }

      /// <summary>
      /// Used to create a Blinn3D clip pipeline for polylines.
      /// </summary>
      public class ClipPipeline
      {
         /// <summary>
         /// Holds the unit cube clipper's internal array, with one step of each kind built per
         /// tester.
         /// </summary>
         BlinnClipper3D.IInsideTester[] insideTesters;

         /// <summary>
         /// filledSteps[i] and notFilledSteps[i] clip against insideTesters[i] and pass each piece
         /// to step i + 1.
         /// </summary>
         BlinnClipper3D.ClipStepForFilledPolyline[] filledSteps;

         BlinnClipper3D.ClipStepForFilledPolyline firstFilledStep;

         BlinnClipper3D.ClipStepForFilledPolyline lastFilledStep;

         BlinnClipper3D.ClipStepForNotFilledPolyline[] notFilledSteps;

         BlinnClipper3D.ClipStepForNotFilledPolyline firstNotFilledStep;

         BlinnClipper3D.ClipStepForNotFilledPolyline lastNotFilledStep;

         /// <summary>
         /// Creates a new clip pipeline with the unit cube as bounds.
         /// </summary>
         /// <param name="clipFront">If true, the front clip plane is used.</param>
         /// <param name="clipBack">If true, the back clip plane is used.</param>
         public ClipPipeline(bool clipFront, bool clipBack)
         {
            // Only the tester array of this clipper is kept.
            var clipper = new BlinnClipper3D(clipFront, clipBack);
            insideTesters = clipper.InsideTesters;
            filledSteps = new ClipStepForFilledPolyline[insideTesters.Length];
            notFilledSteps = new ClipStepForNotFilledPolyline[insideTesters.Length];

            for (int i = 0; i < insideTesters.Length; i++)
            {
               filledSteps[i] = new ClipStepForFilledPolyline(insideTesters[i]);
               notFilledSteps[i] = new ClipStepForNotFilledPolyline(insideTesters[i]);
            }

            // The unit cube clipper always has four to six testers, so index 0 and the last index
            // exist.
            firstFilledStep = filledSteps[0];
            lastFilledStep = filledSteps[insideTesters.Length - 1];
            firstNotFilledStep = notFilledSteps[0];
            lastNotFilledStep = notFilledSteps[insideTesters.Length - 1];

            // Links each step to the next step's Clip. The last step's callback is left unset
            // until Clip supplies it.
            for (int i = 0; i < insideTesters.Length - 1; i++)
            {
               filledSteps[i].AddClippedPolyline = filledSteps[i + 1].Clip;
               notFilledSteps[i].AddClippedPolyline = notFilledSteps[i + 1].Clip;
            }
         }

         /// <summary>
         /// The last step's output is set to the caller's callback on every call and stays set
         /// between calls, so calls to one pipeline must not overlap. Pieces handed to the callback
         /// may be scratch polylines of the steps, which are cleared once the callback returns, so
         /// the callback must copy whatever it keeps.
         /// </summary>
         public void Clip(Polyline3D polyline, bool filled, Action<Polyline3D> addClippedPolyline)
         {
            if (filled)
            {
               lastFilledStep.AddClippedPolyline = addClippedPolyline;
               firstFilledStep.Clip(polyline);
            }
            else
            {
               lastNotFilledStep.AddClippedPolyline = addClippedPolyline;
               firstNotFilledStep.Clip(polyline);
            }
         }
      }

      /// <summary>
      /// Represents one step in an <see cref="ClipPipeline"/>.
      /// </summary>
      public class ClipStepForNotFilledPolyline
      {
         public BlinnClipper3D.IInsideTester InsideTester
         {
            get
            {
               return insideTester;
            }
         }

         public Action<Polyline3D> AddClippedPolyline
         {
            get
            {
               return addClippedPolyline;
            }
            set
            {
               addClippedPolyline = value;
            }
         }

         public ClipStepForNotFilledPolyline(BlinnClipper3D.IInsideTester insideTester)
         {
            this.insideTester = insideTester;
         }

         /// <summary>
         /// One-tester clip for outlines. Closed polylines are walked from the first outside
         /// vertex, as in ClipToList, and open ones from index 0; each piece goes to
         /// AddClippedPolyline. Pieces are built in the reused currentPolyline and cleared right
         /// after the callback returns, so nothing is allocated per piece.
         /// </summary>
         public void Clip(Polyline3D polyline)
         {
            if (polyline.Count < 2)
            {
               if (polyline.Count == 1)
               {
                  if (insideTester.IsInside(polyline[0]))
                  {
                     addClippedPolyline(polyline);
                  }
               }
               else
               {
                  addClippedPolyline(polyline);
               }
               return;
            }

            int count = polyline.Count;
            bool[] inside = new bool[count];
            int insideCount = 0;
            // firstOutside is set whenever some vertex is outside, and the closed branch depends
            // on that after the all-inside return.
            int firstOutside = -1;
            for (int i = 0; i < count; i++)
            {
               inside[i] = insideTester.IsInside(polyline[i]);
               if (inside[i])
               {
                  insideCount++;
               }
               else if (firstOutside < 0)
               {
                  firstOutside = i;
               }
            }

            if (insideCount == count)
            {
               addClippedPolyline(polyline);
               return;
            }

            if (polyline.Closed)
            {
               Point3D previous = polyline[firstOutside];
               bool previousInside = inside[firstOutside];
               for (int j = 1; j < count; j++)
               {
                  int index = (j + firstOutside) % count;
                  Point3D current = polyline[index];
                  bool currentInside = inside[index];
                  if (previousInside)
                  {
                     if (currentInside)
                     {
                        currentPolyline.Add(current);
                     }
                     else
                     {
                        currentPolyline.Add(insideTester.GetIntersection(previous, current));
                        // In the pipeline the next step clips this piece completely before
                        // returning, so it can be cleared here and reused.
                        addClippedPolyline(currentPolyline);
                        currentPolyline.Clear();
                     }
                  }
                  else if (currentInside)
                  {
                     currentPolyline.Add(insideTester.GetIntersection(current, previous));
                     currentPolyline.Add(current);
                  }
                  previousInside = currentInside;
                  previous = current;
               }

               if (previousInside)
               {
                  currentPolyline.Add(insideTester.GetIntersection(previous, polyline[firstOutside]));
               }

               if (currentPolyline.Count > 0)
               {
                  addClippedPolyline(currentPolyline);
                  currentPolyline.Clear();
               }
            }
            else
            {
               Point3D previous = polyline[0];
               bool previousInside = inside[0];
               if (previousInside)
               {
                  currentPolyline.Add(previous);
               }
               for (int j = 1; j < count; j++)
               {
                  Point3D current = polyline[j];
                  bool currentInside = inside[j];
                  if (previousInside)
                  {
                     if (currentInside)
                     {
                        currentPolyline.Add(current);
                     }
                     else
                     {
                        currentPolyline.Add(insideTester.GetIntersection(previous, current));
                        addClippedPolyline(currentPolyline);
                        currentPolyline.Clear();
                     }
                  }
                  else if (currentInside)
                  {
                     currentPolyline.Add(insideTester.GetIntersection(current, previous));
                     currentPolyline.Add(current);
                  }
                  previousInside = currentInside;
                  previous = current;
               }

               if (currentPolyline.Count > 0)
               {
                  addClippedPolyline(currentPolyline);
                  currentPolyline.Clear();
               }
            }
         }

         BlinnClipper3D.IInsideTester insideTester;

         Action<Polyline3D> addClippedPolyline;

         /// <summary>
         /// Scratch buffer for the piece being built, shared by all calls of this step.
         /// </summary>
         Polyline3D currentPolyline = new Polyline3D();
      }

      /// <summary>
      /// Represents one step in an <see cref="ClipPipeline"/>.
      /// </summary>
      public class ClipStepForFilledPolyline
      {
         public BlinnClipper3D.IInsideTester InsideTester
         {
            get
            {
               return insideTester;
            }
         }

         public Action<Polyline3D> AddClippedPolyline
         {
            get
            {
               return addClippedPolyline;
            }
            set
            {
               addClippedPolyline = value;
            }
         }

         public ClipStepForFilledPolyline(BlinnClipper3D.IInsideTester insideTester)
         {
            this.insideTester = insideTester;
         }

         /// <summary>
         /// One-tester clip that keeps closed input as one polygon, as in ClipAsPolygon, and splits
         /// open input into pieces, reusing currentPolyline for the output.
         /// </summary>
         public void Clip(Polyline3D polyline)
         {
            if (polyline.Count < 2)
            {
               if (polyline.Count == 1)
               {
                  if (insideTester.IsInside(polyline[0]))
                  {
                     addClippedPolyline(polyline);
                  }
               }
               else
               {
                  addClippedPolyline(polyline);
               }
               return;
            }

            int count = polyline.Count;
            bool[] inside = new bool[count];
            int insideCount = 0;
            for (int i = 0; i < count; i++)
            {
               inside[i] = insideTester.IsInside(polyline[i]);
               if (inside[i])
               {
                  insideCount++;
               }
            }

            if (insideCount == count)
            {
               addClippedPolyline(polyline);
               return;
            }

            if (polyline.Closed)
            {
               // Closed is set on every call, because the same buffer serves both closed and open
               // input.
               currentPolyline.Closed = true;
               Point3D previous = polyline[0];
               bool previousInside = inside[0];
               if (previousInside)
               {
                  currentPolyline.Add(previous);
               }
               for (int j = 1; j < count; j++)
               {
                  Point3D current = polyline[j];
                  bool currentInside = inside[j];
                  if (previousInside)
                  {
                     if (currentInside)
                     {
                        currentPolyline.Add(current);
                     }
                     else
                     {
                        currentPolyline.Add(insideTester.GetIntersection(previous, current));
                     }
                  }
                  else if (currentInside)
                  {
                     currentPolyline.Add(insideTester.GetIntersection(current, previous));
                     currentPolyline.Add(current);
                  }
                  previousInside = currentInside;
                  previous = current;
               }

               Point3D first = polyline[0];
               bool firstInside = inside[0];
               if (previousInside)
               {
                  if (!firstInside)
                  {
                     currentPolyline.Add(insideTester.GetIntersection(previous, first));
                  }
               }
               else if (firstInside)
               {
                  currentPolyline.Add(insideTester.GetIntersection(first, previous));
               }

               // The whole clipped polygon is handed on at once and then cleared for the next
               // call.
               addClippedPolyline(currentPolyline);
               currentPolyline.Clear();
            }
            else
            {
               currentPolyline.Closed = false;
               Point3D previous = polyline[0];
               bool previousInside = inside[0];
               if (previousInside)
               {
                  currentPolyline.Add(previous);
               }
               for (int j = 1; j < count; j++)
               {
                  Point3D current = polyline[j];
                  bool currentInside = inside[j];
                  if (previousInside)
                  {
                     if (currentInside)
                     {
                        currentPolyline.Add(current);
                     }
                     else
                     {
                        currentPolyline.Add(insideTester.GetIntersection(previous, current));
                        addClippedPolyline(currentPolyline);
                        currentPolyline.Clear();
                     }
                  }
                  else if (currentInside)
                  {
                     currentPolyline.Add(insideTester.GetIntersection(current, previous));
                     currentPolyline.Add(current);
                  }
                  previousInside = currentInside;
                  previous = current;
               }

               if (currentPolyline.Count > 0)
               {
                  addClippedPolyline(currentPolyline);
                  currentPolyline.Clear();
               }
            }
         }

         BlinnClipper3D.IInsideTester insideTester;

         Action<Polyline3D> addClippedPolyline;

         /// <summary>
         /// Scratch buffer for the polygon or piece being built, shared by all calls of this step.
         /// </summary>
         Polyline3D currentPolyline = new Polyline3D();
      }

      /// <summary>
      /// Per-call state for the fixed-length chains in Clip: the fill flag, the clipper whose
      /// testers are read by index, and the caller's final callback.
      /// </summary>
      sealed class ClipClosure
      {
         public bool filled;

         public BlinnClipper3D owner;

         public Action<Polyline3D> addFinal;

         /// <summary>
         /// Each cachedStage field holds the delegate to the stage after the one that uses it,
         /// created on first use. A polyline split into many pieces therefore reuses one delegate
         /// per stage instead of allocating one for each piece.
         /// </summary>
         public Action<Polyline3D> cachedStage2;

         public Action<Polyline3D> cachedStage1;

         public Action<Polyline3D> cachedStage6;

         public Action<Polyline3D> cachedStage5;

         public Action<Polyline3D> cachedStage4;

         public Action<Polyline3D> cachedStage12;

         public Action<Polyline3D> cachedStage11;

         public Action<Polyline3D> cachedStage10;

         public Action<Polyline3D> cachedStage9;

         internal void ClipStage1(Polyline3D polyline)
         {
            if (cachedStage1 == null)
            {
               // cachedStage1 holds ClipStage2, the next stage, not ClipStage1.
               cachedStage1 = new Action<Polyline3D>(ClipStage2);
            }
            BlinnClipper3D.ClipToAction(polyline, filled, owner.testers[1], cachedStage1);
         }

         internal void ClipStage2(Polyline3D polyline)
         {
            if (cachedStage2 == null)
            {
               cachedStage2 = new Action<Polyline3D>(ClipStage3);
            }
            BlinnClipper3D.ClipToAction(polyline, filled, owner.testers[2], cachedStage2);
         }

         internal void ClipStage3(Polyline3D polyline)
         {
            // The last stage of the four-tester chain, so its pieces go to the caller's callback.
            BlinnClipper3D.ClipToAction(polyline, filled, owner.testers[3], addFinal);
         }

         internal void ClipStage4(Polyline3D polyline)
         {
            if (cachedStage4 == null)
            {
               cachedStage4 = new Action<Polyline3D>(ClipStage5);
            }
            BlinnClipper3D.ClipToAction(polyline, filled, owner.testers[1], cachedStage4);
         }

         internal void ClipStage5(Polyline3D polyline)
         {
            if (cachedStage5 == null)
            {
               cachedStage5 = new Action<Polyline3D>(ClipStage6);
            }
            BlinnClipper3D.ClipToAction(polyline, filled, owner.testers[2], cachedStage5);
         }

         internal void ClipStage6(Polyline3D polyline)
         {
            if (cachedStage6 == null)
            {
               cachedStage6 = new Action<Polyline3D>(ClipStage7);
            }
            BlinnClipper3D.ClipToAction(polyline, filled, owner.testers[3], cachedStage6);
         }

         internal void ClipStage7(Polyline3D polyline)
         {
            // The last stage of the five-tester chain, so its pieces are final.
            BlinnClipper3D.ClipToAction(polyline, filled, owner.testers[4], addFinal);
         }

         internal void ClipStage8(Polyline3D polyline)
         {
            // The only stage of the two-tester chain after testers[0]; its pieces are final.
            BlinnClipper3D.ClipToAction(polyline, filled, owner.testers[1], addFinal);
         }

         internal void ClipStage9(Polyline3D polyline)
         {
            if (cachedStage9 == null)
            {
               cachedStage9 = new Action<Polyline3D>(ClipStage10);
            }
            BlinnClipper3D.ClipToAction(polyline, filled, owner.testers[1], cachedStage9);
         }

         internal void ClipStage10(Polyline3D polyline)
         {
            if (cachedStage10 == null)
            {
               cachedStage10 = new Action<Polyline3D>(ClipStage11);
            }
            BlinnClipper3D.ClipToAction(polyline, filled, owner.testers[2], cachedStage10);
         }

         internal void ClipStage11(Polyline3D polyline)
         {
            if (cachedStage11 == null)
            {
               cachedStage11 = new Action<Polyline3D>(ClipStage12);
            }
            BlinnClipper3D.ClipToAction(polyline, filled, owner.testers[3], cachedStage11);
         }

         internal void ClipStage12(Polyline3D polyline)
         {
            if (cachedStage12 == null)
            {
               cachedStage12 = new Action<Polyline3D>(ClipStage13);
            }
            BlinnClipper3D.ClipToAction(polyline, filled, owner.testers[4], cachedStage12);
         }

         internal void ClipStage13(Polyline3D polyline)
         {
            // The last stage of the six-tester chain, so its pieces go to the caller's callback.
            BlinnClipper3D.ClipToAction(polyline, filled, owner.testers[5], addFinal);
         }
      }
   }
}

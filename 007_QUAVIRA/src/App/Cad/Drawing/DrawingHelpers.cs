/*
 * Turns entity geometry into drawing primitives in one of two ways: by calling a wireframe or
 * surface graphics factory, or by adding primitives to a Surface.Geometry. The wireframe helpers
 * wrap one polyline, or a group of them, in a BeginGeometry/EndGeometry pair and choose fill and
 * shell flags per polyline or per group. The surface helpers first map points through the
 * context's surface transformer; the variants that take a matrix compose it into a clone of that
 * transformer. They then reduce each case by point count: one point gives a point or segment, two
 * give a quad, more give walls, strips and caps. Polygons with more than four vertices are
 * projected into their own plane, triangulated with Triangulator2D and mapped back. A lazily
 * created per-thread Graphics on a 1x1 bitmap is also kept here.
 */
using System;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing
{
    /// <summary>
    /// Utilities for handling entities during drawing operations.
    /// </summary>
    static class DrawingHelpers
    {
        /// <summary>
        /// ThreadStatic gives each thread its own slot, starting as null on every thread; a field
        /// initializer would run only once, so the Graphics is created lazily by SharedGraphics
        /// instead.
        /// </summary>
        [ThreadStatic]
        private static System.Drawing.Graphics sharedGraphics;

        /// <summary>
        /// Bitmap that the shared Graphics draws on. It is held here so it stays alive as long as
        /// the Graphics does, and DisposeSharedResources releases both together.
        /// </summary>
        [ThreadStatic]
        private static System.Drawing.Image sharedImage;

        /// <summary>
        /// Returns the calling thread's Graphics. It is created on first access and again after
        /// DisposeSharedResources has cleared it, so a thread never sees another thread's instance.
        /// </summary>
        public static System.Drawing.Graphics SharedGraphics
        {
            get
            {
                // Only the Graphics is tested: the bitmap and the Graphics are always assigned
                // together here and cleared together in DisposeSharedResources, so a null Graphics
                // also means there is no live bitmap for this thread.
                if (sharedGraphics == null)
                {
                    sharedImage = new System.Drawing.Bitmap(1, 1);
                    sharedGraphics = CreateGraphics(sharedImage);
                }
                return sharedGraphics;
            }
        }

        /// <summary>
        /// Wraps Graphics.FromImage and switches text to antialiased rendering. The caller owns the
        /// returned Graphics and must dispose it; GDI+ throws for images with an indexed pixel
        /// format.
        /// </summary>
        public static System.Drawing.Graphics CreateGraphics(System.Drawing.Image image)
        {
            System.Drawing.Graphics result = System.Drawing.Graphics.FromImage(image);
            result.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            return result;
        }

        /// <summary>
        /// Because both fields are ThreadStatic, this releases only the calling thread's pair. The
        /// Graphics is disposed before the bitmap it draws on, and both fields are set to null so
        /// the next SharedGraphics access builds a fresh pair instead of returning a disposed
        /// object.
        /// </summary>
        public static void DisposeSharedResources()
        {
            if (sharedGraphics != null)
            {
                sharedGraphics.Dispose();
                sharedGraphics = null;
            }
            if (sharedImage != null)
            {
                sharedImage.Dispose();
                sharedImage = null;
            }
        }

        /// <summary>
        /// Wireframe drawing utility.
        /// </summary>
        public static void WritePolyline(
            DxfEntity entity, DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory, QUAVIRA.Drawing.ArgbColor color,
            bool flag, bool fill, bool isShellContribution, Polyline4D polyline
        )
        {
            // One polyline gets its own BeginGeometry/EndGeometry bracket, with fill and
            // isShellContribution passed through unchanged and the fourth BeginGeometry argument
            // fixed at false. Begin and End are always paired here, so the factory is never left
            // with an open geometry.
            graphicsFactory.BeginGeometry(entity, context, color, false, fill, isShellContribution);
            graphicsFactory.CreatePolyline(entity, polyline);
            graphicsFactory.EndGeometry();
        }

        /// <summary>
        /// Wireframe drawing utility.
        /// </summary>
        public static void WritePolylines(
            DxfEntity entity, DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory, QUAVIRA.Drawing.ArgbColor color,
            bool flag, bool fill, bool isShellContribution, System.Collections.Generic.IList<Polyline4D> polylines
        )
        {
            int i;
            int count;
            count = polylines.Count;
            // Every polyline gets its own bracket, so fill and shell flags are decided separately
            // for each one instead of once for the whole list.
            for (i = 0; i < count; i++)
            {
                Polyline4D pl;
                bool closed;

                pl = polylines[i];
                // A polyline counts as closed only if it is flagged Closed and has more than two
                // vertices. A closed two-point polyline is just a line: here closed is false, so
                // fill is switched off and isShellContribution is forced to true for it.
                closed = pl.Closed && pl.Count > 2;
                // The bitwise & on two bools gives the same result as &&; fill survives only for
                // truly closed polylines, and every open or degenerate one is marked as a shell
                // contribution.
                graphicsFactory.BeginGeometry(entity, context, color, false, fill & closed, isShellContribution || !closed);
                graphicsFactory.CreatePolyline(entity, pl);
                graphicsFactory.EndGeometry();
            }
        }

        /// <summary>
        /// Wireframe drawing utility.
        /// </summary>
        public static void WritePolylineGroup(
            DxfEntity entity, DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory, QUAVIRA.Drawing.ArgbColor color,
            bool flag, bool fill, bool isShellContribution, bool option, System.Collections.Generic.IList<Polyline4D> polylines
        )
        {
            int j;
            int count;
            // All polylines share a single bracket, so they reach the factory as one geometry with
            // one color, one fill setting and one shell setting. An empty list still produces a
            // Begin/End pair with no polylines inside.
            graphicsFactory.BeginGeometry(entity, context, color, false, fill, isShellContribution);
            count = polylines.Count;
            for (j = 0; j < count; j++)
            {
                graphicsFactory.CreatePolyline(entity, polylines[j]);
            }
            graphicsFactory.EndGeometry();
        }

        /// <summary>
        /// Utility to draw to an affine path factory.
        /// </summary>
        public static void WritePaths(DrawContext.Wireframe context, IWireframeGraphicsFactory graphicsFactory,
            DxfEntity entity, bool fill, bool option, System.Collections.Generic.IList<Polyline4D> polylines)
        {
            // Without fill, every polyline, whatever its size, goes to the factory in one
            // CreatePath call with filling switched off.
            if (!fill)
            {
                // Just draw the composite path, without asking for filling.
                graphicsFactory.CreatePath(entity, context, context.GetPlotColor(entity), false, polylines, false);
            }
            else
            {
                // Fill the entity as a whole.
                int i;
                int count;
                // Both lists get the input count as capacity, an upper bound for each since every
                // polyline lands in exactly one of them.
                System.Collections.Generic.List<Polyline4D> pls0 =
                    new System.Collections.Generic.List<Polyline4D>(polylines.Count);
                System.Collections.Generic.List<Polyline4D> pls1 =
                    new System.Collections.Generic.List<Polyline4D>(polylines.Count);


                count = polylines.Count;
                for (i = 0; i < count; i++)
                {
                    Polyline4D c0;

                    c0 = polylines[i];
                    // Only polylines with more than two vertices can enclose an area, so they go
                    // to the fill list. Points and two-point lines go to the outline list.
                    // Example: input sizes 4, 2 and 5 put the 4- and 5-vertex polylines in pls0
                    // and the 2-vertex one in pls1.
                    if (c0.Count > 2)
                    {
                        pls0.Add(c0);
                    }
                    else
                    {
                        pls1.Add(c0);
                    }
                }

                if (pls0.Count > 0)
                {
                    // The fillable polylines are handed over together through CreatePathAsOne, so
                    // they are filled as one path; fill is always true in this branch.
                    graphicsFactory.CreatePathAsOne(entity, context, context.GetPlotColor(entity), false, pls0, fill);
                }

                if (pls1.Count > 0)
                {
                    // The leftover points and lines are still drawn, but as an unfilled path, so
                    // they appear as outlines only.
                    graphicsFactory.CreatePath(entity, context, context.GetPlotColor(entity), false, pls1, false);
                }
            }
        }

        /// <summary>
        /// Utility to draw to an affine path factory.
        /// </summary>
        public static void WriteClosedAndOpenPolylines(DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory,
            DxfEntity entity, bool fill, bool option, System.Collections.Generic.IList<Polyline4D> polylines)
        {
            // Unlike WritePaths, this split looks only at the Closed flag, not at the vertex
            // count, and each side becomes a separate WritePolylineGroup bracket.
            if (fill)
            {
                System.Collections.Generic.List<Polyline4D> pls0 =
                    new System.Collections.Generic.List<Polyline4D>();
                System.Collections.Generic.List<Polyline4D> pls1 =
                    new System.Collections.Generic.List<Polyline4D>();

                for (int i = 0; i < polylines.Count; i++)
                {
                    Polyline4D c0 = polylines[i];
                    if (c0.Closed)
                    {
                        pls0.Add(c0);
                    }
                    else
                    {
                        pls1.Add(c0);
                    }
                }

                if (pls0.Count > 0)
                {
                    // In this branch fill is true, so the closed group is drawn filled and not
                    // marked as a shell contribution (!fill is false).
                    WritePolylineGroup(entity, context, graphicsFactory, context.GetPlotColor(entity), false, fill, !fill, option, pls0);
                }

                if (pls1.Count > 0)
                {
                    // The open polylines cannot be filled, so their group is always sent with fill
                    // false and isShellContribution true.
                    WritePolylineGroup(entity, context, graphicsFactory, context.GetPlotColor(entity), false, false, true, option, pls1);
                }
            }
            else
            {
                // Without fill, all polylines go out as one group with fill false and
                // isShellContribution true, whether they are open or closed.
                WritePolylineGroup(entity, context, graphicsFactory, context.GetPlotColor(entity), false, fill, !fill, option, polylines);
            }
        }

        /// <summary>
        /// Wireframe drawing utility.
        /// </summary>
        public static void WritePolylineList(DxfEntity entity, DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory,
            System.Collections.Generic.IList<Polyline4D> polylines)
        {
            // Only CreatePolyline is called here. No BeginGeometry/EndGeometry pair is issued,
            // unlike the other Write methods, so any bracketing is left to the caller.
            int i;
            int count;
            count = polylines.Count;
            for (i = 0; i < count; i++)
            {
                graphicsFactory.CreatePolyline(entity, polylines[i]);
            }
        }

        /// <summary>
        /// Each 3D polyline is extruded on its own, all with the same includeBase flag and
        /// extrusion vector.
        /// </summary>
        internal static void ExtrudePolylines(DxfEntity entity, DrawContext.Surface context,
            ISurfaceGraphicsFactory graphicsFactory, System.Collections.Generic.IList<Polyline3D> polylines, bool includeBase, Vector3D extrusion)
        {
            foreach (Polyline3D i in polylines)
            {
                ExtrudePolyline(entity, context, graphicsFactory, i, includeBase, extrusion);
            }
        }

        /// <summary>
        /// Extrudes one 3D polyline along the extrusion vector. One vertex gives a single segment
        /// from p to p plus extrusion. Two vertices give a single quad. More vertices give one wall
        /// quad per vertex, plus filled base and top polygons when includeBase is set.
        /// </summary>
        internal static void ExtrudePolyline(DxfEntity entity, DrawContext.Surface context,
            ISurfaceGraphicsFactory graphicsFactory, Polyline3D polyline, bool includeBase, Vector3D extrusion)
        {
            DrawingEntity m;
            Point3D p0;
            Point3D p1;
            Polyline4D polyline4D;
            Segment4D seg;
            // Everything below is mapped through the DrawingEntity returned by context.GetSurfaceTransformer(), so
            // base, walls and top all land in the same output space.
            m = context.GetSurfaceTransformer();
            if (polyline.Count == 1)
            {
                p0 = polyline[0];
                // The segment is built in model space first and then mapped by m as a whole into a
                // 4D segment for the factory.
                seg = DxfUtil.ToSegment4D(new Segment3D(p0, p0 + extrusion), m);
                graphicsFactory.CreateSegment(seg.Start, seg.End);
            }
            else if (polyline.Count == 2)
            {
                p0 = polyline[0];
                p1 = polyline[1];
                // The four corners p0, p1, p1+e, p0+e form a closed rectangle, and
                // CreateFilledPolygon emits it as one quad because it has exactly four points.
                polyline4D = DxfUtil.ToPolyline4D(new Polyline3D(true, new Point3D[] { p0, p1, p1 + extrusion, p0 + extrusion }), m);
                CreateFilledPolygon(entity, context, graphicsFactory, polyline4D, null);
            }
            else
            {
                if (includeBase)
                {
                    /*
                     * Create base, walls and top as separate geometries.
                     */
                    Polyline4D pl0;
                    Point3D a0;
                    Point3D p2;
                    Polyline3D pl1;
                    Polyline4D pl2;
                    int i;
                    Point3D p3;
                    Point3D p4;
                    Polyline4D pl3;

                    // The base uses the polyline as given; CreateFilledPolygon turns it into a
                    // triangle, a quad or a triangulated polygon depending on its vertex count.
                    pl0 = DxfUtil.ToPolyline4D(polyline, m);
                    CreateFilledPolygon(entity, context, graphicsFactory, pl0, null);
                    // a0 and p2 start at the last vertex and its raised copy, so the first wall
                    // spans from the last vertex to vertex 0. Example: a 4-point square yields
                    // walls 3→0, 0→1, 1→2 and 2→3, four in all.
                    a0 = polyline[polyline.Count - 1];
                    p2 = a0 + extrusion;
                    pl1 = new Polyline3D(polyline.Count, polyline.Closed);
                    for (i = 0; i < polyline.Count; i++)
                    {
                        p3 = polyline[i];
                        p4 = p3 + extrusion;
                        pl1.Add(p4);
                        // The quad is current bottom, previous bottom, previous top, current top,
                        // which walks once around the wall without crossing itself.
                        pl3 = DxfUtil.ToPolyline4D(new Polyline3D(true, new Point3D[] { p3, a0, p2, p4 }), m);
                        CreateFilledPolygon(entity, context, graphicsFactory, pl3, null);
                        // The current bottom and top become the previous corners for the next
                        // wall, so neighbouring walls share an edge.
                        a0 = p3;
                        p2 = p4;
                    }
                    // The raised points collected in the loop form the top cap, with the same
                    // vertex order and Closed flag as the base.
                    pl2 = DxfUtil.ToPolyline4D(pl1, m);
                    CreateFilledPolygon(entity, context, graphicsFactory, pl2, null);
                }
                else
                {
                    /*
                     * Create the walls only.
                     */
                    Point3D a0;
                    Point3D p2;
                    Polyline3D pl0;
                    int i;
                    Point3D p3;
                    Point3D p4;
                    Polyline4D pl1;
                    // Same wall loop as above, starting from the last vertex so that the
                    // wrap-around wall is included, but no base or top polygon is drawn.
                    a0 = polyline[polyline.Count - 1];
                    p2 = a0 + extrusion;
                    pl0 = new Polyline3D(polyline.Count, polyline.Closed);
                    for (i = 0; i < polyline.Count; i++)
                    {
                        p3 = polyline[i];
                        p4 = p3 + extrusion;
                        pl0.Add(p4);
                        pl1 = DxfUtil.ToPolyline4D(new Polyline3D(true, new Point3D[] { p3, a0, p2, p4 }), m);
                        CreateFilledPolygon(entity, context, graphicsFactory, pl1, null);
                        a0 = p3;
                        p2 = p4;
                    }
                }
            }
        }

        /// <summary>
        /// Forwards each polyline to ExtrudeNormalPolyline with the same matrix, extrusion and
        /// thickness; the height comes from thickness, not from the extrusion vector.
        /// </summary>
        internal static void ExtrudeNormalPolylines(DxfEntity entity, DrawContext.Surface context,
            ISurfaceGraphicsFactory graphicsFactory, System.Collections.Generic.IList<Polyline2D2N> polylines, bool filled,
            Matrix4D matrix, Vector3D extrusion, double thickness)
        {
            int i;
            int count;
            count = polylines.Count;
            for (i = 0; i < count; i++)
            {
                ExtrudeNormalPolyline(entity, context, graphicsFactory, polylines[i], filled, matrix, extrusion, thickness);
            }
        }

        /// <summary>
        /// Extrudes a 2D polyline that carries normals by a thickness along local Z. One vertex
        /// gives a vertical segment. Two give either a shaded quad strip or a closed four-point
        /// outline. More give smooth-shaded side walls or a wireframe of verticals plus bottom and
        /// top outlines. No caps are drawn.
        /// </summary>
        internal static void ExtrudeNormalPolyline(DxfEntity entity, DrawContext.Surface context,
            ISurfaceGraphicsFactory graphicsFactory, Polyline2D2N polyline, bool filled, Matrix4D matrix, Vector3D extrusion,
            double thickness)
        {
            DrawingEntity transformation;
            Vector3D d;
            Vector4D offset;
            // Clone before adding the matrix, because GetSurfaceTransformer() hands out an object that other drawing
            // code shares. Changing it in place would move everything drawn after this.
            transformation = (DrawingEntity)context.GetSurfaceTransformer().Clone();
            // The entity matrix is combined into the clone, so one transformation maps the 2D
            // input straight into output space.
            transformation.Compose(matrix);
            // The height is the local vector (0, 0, thickness) sent through the same
            // transformation as the points. Example: thickness 2 gives the transformed image of
            // (0, 0, 2), which is then added to every bottom point to get the matching top point.
            d = transformation.TransformVector3D(new Vector3D(0.0, 0.0, thickness));
            offset = (Vector4D)d;
            if (polyline.Count == 1)
            {
                Point2D2N point0 = polyline[0];
                // The 2D position goes through the combined transformation to a 4D output point;
                // the top end is that point plus the offset.
                Vector4D r0 = transformation.ToVector4D(point0.Position);
                graphicsFactory.CreateSegment(r0, r0 + offset);
            }
            else if (polyline.Count == 2)
            {
                /*
                 * Direct construction (no extra line).
                 */
                if (filled)
                {
                    Point2D2N point0 = polyline[0];
                    Point2D2N point1 = polyline[1];
                    Vector4D r0 = transformation.ToVector4D(point0.Position);
                    Vector4D r1 = transformation.ToVector4D(point1.Position);
                    Vector4D t0 = r0 + offset;
                    Vector4D t1 = r1 + offset;
                    // One strip joins the bottom row r0,r1 to the top row t0,t1. Its two normals
                    // are point0's StartNormal and EndNormal, lifted to 3D with zero z and
                    // transformed, so the wall is shaded by those normals. The indices 0 and 1
                    // span the whole two-point row.
                    graphicsFactory.CreateQuadStrip(
                        new Vector4D[] { r0, r1 },
                        new Vector4D[] { t0, t1 },
                        new Vector3D[]
                        {
                            transformation.TransformVector3D(new Vector3D(point0.StartNormal, 0.0)),
                            transformation.TransformVector3D(new Vector3D(point0.EndNormal, 0.0))
                        },
                        0, 1);
                }
                else
                {
                    Point2D2N point0 = polyline[0];
                    Point2D2N point1 = polyline[1];
                    Vector4D r0 = transformation.ToVector4D(point0.Position);
                    Vector4D r1 = transformation.ToVector4D(point1.Position);
                    Vector4D t0 = r0 + offset;
                    Vector4D t1 = r1 + offset;
                    // Unfilled, the wall is a single closed outline r0, r1, t1, t0 that runs
                    // around its four corners.
                    graphicsFactory.CreatePolyline(new Vector4D[] { r0, r1, t1, t0 }, true);
                }
            }
            else
            {
                int count = polyline.Count;
                bool closed = polyline.Closed;
                // pl is the transformed bottom row. polyline4D is the top row, built by adding d
                // to each bottom point, so top[i] always sits directly above bottom[i].
                Polyline4D pl = DxfUtil.ToPolyline4D(polyline, transformation);
                Polyline4D polyline4D =
                    new Polyline4D(count, closed);
                int i;
                for (i = 0; i < count; i++)
                {
                    polyline4D.Add(pl[i] + d);
                }

                if (filled)
                {
                    // Filled walls go through CreateSideWalls, which merges neighbouring segments
                    // with matching normals into shared quad strips.
                    CreateSideWalls(entity, graphicsFactory, polyline, transformation, pl, polyline4D);
                }
                else
                {
                    // Wireframe output is one vertical segment per vertex, followed by the bottom
                    // and top outlines with the polyline's Closed flag.
                    for (i = 0; i < count; i++)
                    {
                        Vector4D r0 = pl[i];
                        Vector4D r1 = polyline4D[i];
                        graphicsFactory.CreateSegment(r0, r1);
                    }

                    graphicsFactory.CreatePolyline(pl, closed);
                    graphicsFactory.CreatePolyline(polyline4D, closed);
                }
            }
        }

        /// <summary>
        /// Pairs polylines[i] with otherPolylines[i] by index, so otherPolylines needs at least as
        /// many entries as polylines or the indexer fails.
        /// </summary>
        internal static void LoftNormalPolylines(DxfEntity entity, DrawContext.Surface context,
            ISurfaceGraphicsFactory graphicsFactory, System.Collections.Generic.IList<Polyline2D2N> polylines,
            System.Collections.Generic.IList<Polyline2D2N> otherPolylines, bool filled, Matrix4D matrix, Vector3D extrusion,
            double thickness)
        {
            int i;
            int count;
            count = polylines.Count;
            for (i = 0; i < count; i++)
            {
                LoftNormalPolyline(entity, context, graphicsFactory, polylines[i], otherPolylines[i], filled, matrix, extrusion, thickness);
            }
        }

        /// <summary>
        /// Builds a closed slab whose footprint is the band between two matching 2D polylines,
        /// raised by thickness. otherPolyline is read with polyline's indices, so it needs at least
        /// as many vertices. One vertex gives a vertical edge or a vertical rectangle. Two vertices
        /// give a box of quads, or its twelve edges. More give strips for the bottom, top and
        /// sides, plus end quads when the polylines are open.
        /// </summary>
        internal static void LoftNormalPolyline(DxfEntity entity, DrawContext.Surface context,
            ISurfaceGraphicsFactory graphicsFactory, Polyline2D2N polyline, Polyline2D2N otherPolyline, bool filled, Matrix4D matrix, Vector3D extrusion,
            double thickness)
        {
            DrawingEntity transformation;
            Vector3D vec;
            Vector4D offset;
            Point2D2N point0;
            Point2D2N otherPoint0;
            Vector4D r0;
            Vector4D r1;
            Vector4D r2;
            Vector4D[] array;
            transformation = (DrawingEntity)context.GetSurfaceTransformer().Clone();
            transformation.Compose(matrix);
            // The thickness offset goes through the cloned transformation, as in
            // ExtrudeNormalPolyline. The shared GetSurfaceTransformer() object is left as it was.
            vec = transformation.TransformVector3D(new Vector3D(0.0, 0.0, thickness));
            offset = (Vector4D)vec;
            if (polyline.Count == 1)
            {
                point0 = polyline[0];
                otherPoint0 = otherPolyline[0];
                // When both footprints meet in one point the band has no width, so only the
                // vertical edge at that point is drawn, as in ExtrudeNormalPolyline.
                if (point0.Position == otherPoint0.Position)
                {
                    r0 = transformation.ToVector4D((Point3D)point0.Position);
                    graphicsFactory.CreateSegment(r0, r0 + offset);
                }
                else
                {
                    r0 = transformation.ToVector4D(point0.Position);
                    r1 = transformation.ToVector4D(otherPoint0.Position);
                    r2 = r1 + offset;
                    Vector4D r3 = r0 + offset;
                    // r0, r1, r2, r3 are bottom, other bottom, other top and top, which walk once
                    // around the vertical rectangle between the two points.
                    array = new Vector4D[] { r0, r1, r2, r3 };
                    if (filled)
                    {
                        graphicsFactory.CreateQuad(array, null);
                    }
                    else
                    {
                        graphicsFactory.CreatePolyline(array, true);
                    }
                }
            }
            else if (polyline.Count == 2)
            {
                /*
                 * Direct construction (no extra line).
                 */
                point0 = polyline[0];
                Point2D2N point1 = polyline[1];
                otherPoint0 = otherPolyline[0];
                Point2D2N otherPoint1 = otherPolyline[1];
                // Each 2D position is lifted to z = 0 before the transformation, so the bottom
                // face lies in the local XY plane and the top face sits at the thickness offset
                // above it.
                r0 = transformation.ToVector4D(new Point3D(point0.Position, 0.0));
                r1 = transformation.ToVector4D(new Point3D(point1.Position, 0.0));
                r2 = transformation.ToVector4D(new Point3D(otherPoint0.Position, 0.0));
                Vector4D r3 = transformation.ToVector4D(new Point3D(otherPoint1.Position, 0.0));
                Vector4D r4 = r0 + offset;
                Vector4D r5 = r1 + offset;
                Vector4D r6 = r2 + offset;
                Vector4D r7 = r3 + offset;
                // array2 orders the bottom corners point0, point1, otherPoint1, otherPoint0, which
                // runs around the band's outline; array3 holds the matching top corners in the
                // same order.
                Vector4D[] array2 = new Vector4D[] { r0, r1, r3, r2 };
                Vector4D[] array3 = new Vector4D[] { r4, r5, r7, r6 };
                if (filled)
                {
                    // The box is made of bottom and top faces, then the two end faces that join
                    // point0 to otherPoint0 and point1 to otherPoint1, each running bottom,
                    // bottom, top, top.
                    graphicsFactory.CreateQuad(array2, null);
                    graphicsFactory.CreateQuad(array3, null);
                    graphicsFactory.CreateQuad(
                        new Vector4D[] { r0, r2, r6, r4 }, null);
                    graphicsFactory.CreateQuad(new Vector4D[] { r1, r3, r7, r5 }, null);
                    // The long side along polyline is a quad strip shaded with point0's two
                    // normals, lifted to 3D with zero z.
                    graphicsFactory.CreateQuadStrip(
                        new Vector4D[] { r0, r1 },
                        new Vector4D[] { r4, r5 },
                        new Vector3D[]
                        {
                            transformation.TransformVector3D(new Vector3D(point0.StartNormal, 0.0)),
                            transformation.TransformVector3D(new Vector3D(point0.EndNormal, 0.0))
                        },
                        0, 1);
                    // The long side along otherPolyline passes its top row first, the reverse of
                    // the previous strip, and uses otherPoint0's normals.
                    graphicsFactory.CreateQuadStrip(
                        new Vector4D[] { r6, r7 },
                        new Vector4D[] { r2, r3 },
                        new Vector3D[]
                        {
                            transformation.TransformVector3D(new Vector3D(otherPoint0.StartNormal, 0.0)),
                            transformation.TransformVector3D(new Vector3D(otherPoint0.EndNormal, 0.0)),
                        },
                        0, 1);
                }
                else
                {
                    // Wireframe output is the bottom and top outlines plus one vertical edge per
                    // corner: array2[i] joined to array3[i] for all four corners.
                    graphicsFactory.CreatePolyline(array2, true);
                    graphicsFactory.CreatePolyline(array3, true);
                    // Create 4 side walls.
                    for (int  i = 0; i < 4; i++)
                    {
                        graphicsFactory.CreateSegment(array2[i], array3[i]);
                    }
                    
                }
            }
            else
            {
                int count = polyline.Count;
                int last = count - 1;
                bool closed = polyline.Closed;
                // pl and pl1 are the transformed bottom rows of the two polylines. polyline4D and
                // polyline4D2 are their top rows, each point raised by vec.
                Polyline4D pl = DxfUtil.ToPolyline4D(polyline, transformation);
                Polyline4D pl1 = DxfUtil.ToPolyline4D(otherPolyline, transformation);
                Polyline4D polyline4D =
                    new Polyline4D(count, closed);
                Polyline4D polyline4D2 =
                    new Polyline4D(count, closed);
                int i;
                for (i = 0; i < count; i++)
                {
                    polyline4D.Add(pl[i] + vec);
                    polyline4D2.Add(pl1[i] + vec);
                }

                if (filled)
                {
                    // The bottom face is the strip spanning the two bottom rows, and the next call
                    // makes the top face from the two top rows; both receive the extrusion vector
                    // and the Closed flag.
                    graphicsFactory.CreateQuadStrip(pl, pl1, extrusion, closed);
                    graphicsFactory.CreateQuadStrip(polyline4D, polyline4D2, extrusion, closed);
                    // An open band has two exposed ends, so a quad is placed across the
                    // cross-section at vertex 0 and another at the last vertex.
                    if (!closed)
                    {
                        /*
                         * Flat top and bottom end walls.
                         */
                        graphicsFactory.CreateQuad(
                            new Vector4D[]
                            {
                                pl[0], polyline4D[0], polyline4D2[0],
                                pl1[0]
                            }, null);
                        graphicsFactory.CreateQuad(
                            new Vector4D[]
                            {
                                pl[last], polyline4D[last],
                                polyline4D2[last], pl1[last]
                            }, null);
                    }

                    // Side walls run along each polyline. The second call passes the top row
                    // first, the same reversal of row order used in the two-point case.
                    CreateSideWalls(entity, graphicsFactory, polyline, transformation, pl, polyline4D);
                    CreateSideWalls(entity, graphicsFactory, otherPolyline, transformation, polyline4D2, pl1);
                    if (!closed)
                    {
                        Vector4D start0 = pl[0];
                        Vector4D otherStart0 = pl1[0];
                        Vector4D top0 = polyline4D[0];
                        Vector4D otherTop0 = polyline4D2[0];
                        graphicsFactory.CreateQuad(new Vector4D[] { start0, otherStart0, otherTop0, top0 }, null);
                        int lastIndex = count - 1;
                        Vector4D startN = pl[lastIndex];
                        Vector4D otherStartN = pl1[lastIndex];
                        Vector4D topN = polyline4D[lastIndex];
                        Vector4D otherTopN = polyline4D2[lastIndex];
                        graphicsFactory.CreateQuad(new Vector4D[] { startN, otherStartN, otherTopN, topN }, null);
                    }
                }
                else
                {
                    // For closed polylines the walk starts with the last vertex as previous and
                    // loops from 0. Each pass draws the four edges at the previous vertex (bottom
                    // rung, top rung and two verticals) and then moves on. Example: a closed
                    // polyline with count 4 draws them at indices 3, 0, 1 and 2.
                    int startIndex = 0;
                    int firstIndex = 1;
                    if (closed)
                    {
                        startIndex = count - 1;
                        firstIndex = 0;
                    }

                    Vector4D previousBottom = pl[startIndex];
                    Vector4D previousOtherBottom = pl1[startIndex];
                    Vector4D previousTop = polyline4D[startIndex];
                    Vector4D previousOtherTop = polyline4D2[startIndex];
                    for (i = firstIndex; i < count; i++)
                    {
                        Vector4D bottom = pl[i];
                        Vector4D otherBottom = pl1[i];
                        Vector4D top = polyline4D[i];
                        Vector4D otherTop = polyline4D2[i];
                        graphicsFactory.CreateSegment(previousBottom, previousOtherBottom);
                        graphicsFactory.CreateSegment(previousTop, previousOtherTop);
                        graphicsFactory.CreateSegment(previousBottom, previousTop);
                        graphicsFactory.CreateSegment(previousOtherBottom, previousOtherTop);
                        previousBottom = bottom;
                        previousOtherBottom = otherBottom;
                        previousTop = top;
                        previousOtherTop = otherTop;
                    }

                    // The four outlines (both bottom rows and both top rows) close the wireframe,
                    // each with the polyline's Closed flag.
                    graphicsFactory.CreatePolyline(pl, closed);
                    graphicsFactory.CreatePolyline(pl1, closed);
                    graphicsFactory.CreatePolyline(polyline4D, closed);
                    graphicsFactory.CreatePolyline(polyline4D2, closed);
                }
            }
        }

        /// <summary>
        /// Emits side walls between two rows as quad strips, one strip per run of segments whose
        /// normals meet smoothly. A run keeps growing while the current point's EndNormal equals
        /// the next point's StartNormal. num is the run's start vertex and i its end vertex, and
        /// both are handed to CreateQuadStrip with one normal per vertex of the run. Example: an
        /// open 3-point polyline with smooth joins gives one strip from 0 to 2 with normals
        /// p0.Start, p0.End and p1.End; with a break at p1 it gives two strips, 0 to 1 and 1 to 2.
        /// </summary>
        private static void CreateSideWalls(DxfEntity entity, ISurfaceGraphicsFactory graphicsFactory,
            Polyline2D2N polyline, DrawingEntity transformation, Polyline4D bottom, Polyline4D top)
        {
            int count = polyline.Count;
            // A closed polyline starts its first run at the last vertex with i at 0, so the
            // wrap-around segment from the last vertex to vertex 0 is part of the first strip.
            int num = polyline.Closed ? count - 1 : 0;
            for (int i = (!polyline.Closed ? 1 : 0); i < count; i++)
            {
                Point2D2N current = polyline[num];
                Point2D2N first = current;
                int val = i;
                // The loop advances i past each point whose StartNormal matches the previous
                // EndNormal. It stops at the first mismatch, which becomes the end vertex of this
                // run.
                while (i < count)
                {
                    Point2D2N next = polyline[i];
                    if (current.EndNormal != next.StartNormal)
                    {
                        break;
                    }

                    i++;
                    current = next;
                }

                // The scan can run one past the last vertex; stepping back keeps i a valid end
                // index for the strip.
                if (i == count)
                {
                    i--;
                }

                // The array holds two normals from the run's first point plus one EndNormal for
                // each further point. Example: val = 1 and i = 2 gives 2 - 1 + 2 = 3 entries.
                Vector3D[] normals = new Vector3D[i - val + 2];
                normals[0] = transformation.TransformVector3D((Vector3D)first.StartNormal);
                normals[1] = transformation.TransformVector3D((Vector3D)first.EndNormal);
                int num2 = val;
                int num3 = 2;
                while (num2 < i)
                {
                    int index = ((num2 < count) ? num2 : 0);
                    normals[num3] = transformation.TransformVector3D((Vector3D)polyline[index].EndNormal);
                    num2++;
                    num3++;
                }

                graphicsFactory.CreateQuadStrip(bottom, top, normals, num, i);
                // The next run starts where this one ended. The for loop's i++ then makes the
                // first vertex after that boundary the next run's val.
                num = i;
            }
        }

        /// <summary>
        /// Pairs polylines[i] with otherPolylines[i] by index and lofts each pair; otherPolylines
        /// needs at least as many entries as polylines.
        /// </summary>
        internal static void LoftPolylinePairs(DxfEntity entity, DrawContext.Surface context,
            ISurfaceGraphicsFactory graphicsFactory, System.Collections.Generic.IList<Polyline2D2N> polylines,
            System.Collections.Generic.IList<Polyline2D2N> otherPolylines, Matrix4D matrix, Vector3D extrusion, bool filled)
        {
            int i;
            int count;
            count = polylines.Count;
            for (i = 0; i < count; i++)
            {
                LoftPolylinePair(entity, context, graphicsFactory, polylines[i], otherPolylines[i], matrix, extrusion, filled);
            }
        }

        /// <summary>
        /// Joins two matching 2D polylines with a flat band, with no thickness. Equal single points
        /// give a point, and different ones a segment. Two vertices give a quad or its outline.
        /// More give one quad strip, or a wireframe of rungs plus both outlines.
        /// </summary>
        internal static void LoftPolylinePair(DxfEntity entity, DrawContext.Surface context,
            ISurfaceGraphicsFactory graphicsFactory, Polyline2D2N polyline, Polyline2D2N otherPolyline, Matrix4D matrix, Vector3D extrusion, bool filled)
        {
            DrawingEntity transformation;
            Point2D2N point0;
            Point2D2N otherPoint0;
            transformation = (DrawingEntity)context.GetSurfaceTransformer().Clone();
            transformation.Compose(matrix);
            if (polyline.Count == 1)
            {
                point0 = polyline[0];
                otherPoint0 = otherPolyline[0];
                if (point0.Position == otherPoint0.Position)
                {
                    graphicsFactory.CreatePoint(transformation.ToVector4D(point0.Position));
                }
                else
                {
                    graphicsFactory.CreateSegment(transformation.ToVector4D(point0.Position),
                        transformation.ToVector4D(otherPoint0.Position));
                }
            }
            else if (polyline.Count == 2)
            {
                /*
               * Direct construction (no extra line).
               */
                point0 = polyline[0];
                Point2D2N point1 = polyline[1];
                otherPoint0 = otherPolyline[0];
                Point2D2N otherPoint1 = otherPolyline[1];
                // The corners go point0, point1, otherPoint1, otherPoint0, around the band, so the
                // quad or closed outline does not cross itself.
                Vector4D[] array = new Vector4D[]
                {
                    transformation.ToVector4D(point0.Position),
                    transformation.ToVector4D(point1.Position),
                    transformation.ToVector4D(otherPoint1.Position),
                    transformation.ToVector4D(otherPoint0.Position)
                };
                if (filled)
                {
                    graphicsFactory.CreateQuad(array, null);
                }
                else
                {
                    graphicsFactory.CreatePolyline(array, true);
                }
            }
            else
            {
                int count = polyline.Count;
                bool closed = polyline.Closed;
                Polyline4D transformed = DxfUtil.ToPolyline4D(polyline, transformation);
                Polyline4D transformed2 = DxfUtil.ToPolyline4D(otherPolyline, transformation);
                if (filled)
                {
                    // Filled output is a single strip between the two rows, and the method returns
                    // early so no wireframe is added on top of it.
                    graphicsFactory.CreateQuadStrip(transformed, transformed2, extrusion, closed);
                    return;
                }

                // Same previous-vertex walk as in LoftNormalPolyline: closed polylines start from
                // the last vertex and loop from 0, and each pass draws one rung joining the
                // matching vertices of the two rows.
                int index = 0;
                int index2 = 1;
                if (closed)
                {
                    index = count - 1;
                    index2 = 0;
                }

                Vector4D x0 = transformed[index];
                Vector4D otherX0 = transformed2[index];
                for (int i = index2; i < count; i++)
                {
                    Vector4D x1 = transformed[i];
                    Vector4D otherX1 = transformed2[i];
                    graphicsFactory.CreateSegment(x0, otherX0);
                    x0 = x1;
                    otherX0 = otherX1;
                }

                // Both polylines are then drawn as outlines with the first polyline's Closed flag.
                graphicsFactory.CreatePolyline(transformed, closed);
                graphicsFactory.CreatePolyline(transformed2, closed);
            }
        }

        /// <summary>
        /// Adds a 2D polyline to g as the simplest primitive that fits. When no width is set
        /// anywhere, it uses a narrow polyline, or a normal-carrying one when there is thickness.
        /// Otherwise it uses a wide polyline built by WidePolylineBuilder.
        /// </summary>
        internal static void AddPolyline2D(DrawContext context, IVertex2DCollection vertices, bool closed, Matrix4D m,
            double thickness, double startWidth, double endWidth, Surface.Geometry g)
        {
            // Widths count as absent only if both global widths are zero and no segment has a
            // nonzero start or end width.
            bool flag0 = startWidth == 0.0 && endWidth == 0.0;
            if (flag0)
            {
                // Only vertices that start a segment are checked. A closed polyline checks all of
                // them, and an open one skips the last. Example: an open polyline with 5 vertices
                // checks indices 0 to 3.
                int num3 = (closed ? vertices.Count : (vertices.Count - 1));
                for (int i = 0; i < num3; i++)
                {
                    IVertex2D iVertex2D = vertices.GetIVertex2D(i);
                    if (iVertex2D.StartWidth != 0.0 || iVertex2D.EndWidth != 0.0)
                    {
                        flag0 = false;
                        break;
                    }
                }
            }

            if (flag0)
            {
                if (thickness == 0.0)
                {
                    // Zero width and zero thickness give a Polyline2DE from NarrowPolylineBuilder.
                    // With thickness, NormalPolylineBuilder builds a Polyline2D2N instead, the
                    // normal-carrying form used for extrusion elsewhere in this file.
                    g.Add(new Surface.Polyline2DE(WidePolylineBuilder.NarrowPolylineBuilder.CreatePolyline(vertices, context.Config, closed), m));
                }
                else
                {
                    g.Add(new Surface.Polyline2D2N(WidePolylineBuilder.NormalPolylineBuilder.CreatePolyline(vertices, context.Config, closed), m));
                }

                // Returning here keeps the wide-polyline path below from also adding the same
                // outline.
                return;
            }

            // With any width present, a WidePolylineBuilder seeded with the global start and end
            // widths builds the outline. A null or empty result adds nothing, and the model
            // header's FillMode is stored with the primitive.
            if (thickness == 0.0)
            {
                WidePolylineBuilder builder = new WidePolylineBuilder(startWidth, endWidth);
                Polyline2D2WN polyline2D2WN = builder.CreatePolyline(vertices, context.Config, closed);
                if (polyline2D2WN != null && polyline2D2WN.Count > 0)
                {
                    g.Add(new Surface.Polyline2D2WN(polyline2D2WN, context.Model.Header.FillMode, m));
                }
            }
            else
            {
                WidePolylineBuilder builder = new WidePolylineBuilder(startWidth, endWidth);
                Polyline2D2WN polyline2D2WN2 = builder.CreatePolyline(vertices, context.Config, closed);
                if (polyline2D2WN2 != null && polyline2D2WN2.Count > 0)
                {
                    g.Add(new Surface.Polyline2D2WN(polyline2D2WN2, context.Model.Header.FillMode, m));
                }
            }
        }

        /// <summary>
        /// Pairs polylines[i] with otherPolylines[i] by index and lofts each pair straight into g,
        /// without going through a graphics factory.
        /// </summary>
        internal static void LoftPolylines2D(DxfEntity entity, DrawContext.Surface context, Surface.Geometry g, System.Collections.Generic.IList<Polyline2D> polylines,
            System.Collections.Generic.IList<Polyline2D> otherPolylines, Matrix4D m, Vector3D extrusion, bool filled)
        {
            int i;
            int count;
            count = polylines.Count;
            for (i = 0; i < count; i++)
            {
                LoftPolyline2D(entity, context, g, polylines[i], otherPolylines[i], m, extrusion, filled);
            }
        }

        /// <summary>
        /// Geometry counterpart of LoftPolylinePair: points go through m.TransformTo3D into
        /// model-space 3D, and Surface primitives are added to g instead of factory calls being
        /// made. The cases by vertex count are the same.
        /// </summary>
        internal static void LoftPolyline2D(DxfEntity entity, DrawContext.Surface context, Surface.Geometry g, Polyline2D polyline,
            Polyline2D otherPolyline, Matrix4D m, Vector3D extrusion, bool filled)
        {
            if (polyline.Count == 1)
            {
                Point2D p0 = polyline[0];
                Point2D p1 = otherPolyline[0];
                if (p0 == p1)
                {
                    g.Add(new Surface.Point(m.TransformTo3D(p0)));
                }
                else
                {
                    g.Add(new Surface.Segment(m.TransformTo3D(p0), m.TransformTo3D(p1)));
                }
            }
            else if (polyline.Count == 2)
            {
                /*
               * Direct construction (no extra line).
               */
                Point2D p0 = polyline[0];
                Point2D point1 = polyline[1];
                Point2D p1 = otherPolyline[0];
                Point2D otherPoint1 = otherPolyline[1];
                if (filled)
                {
                    // The quad corners go point0, point1, otherPoint1, otherPoint0, so the band's
                    // outline is walked in order without a crossing.
                    g.Add(new Surface.Quad(m.TransformTo3D(p0), m.TransformTo3D(point1), m.TransformTo3D(otherPoint1),
                               m.TransformTo3D(p1)));
                }
                else
                {
                    g.Add(Surface.Polyline3D.CreatePrimitive(new Point3D[]
                        {
                            m.TransformTo3D(p0), m.TransformTo3D(point1),
                            m.TransformTo3D(otherPoint1), m.TransformTo3D(p1)
                        }, true));
                }
            }
            else
            {
                int count = polyline.Count;
                bool closed = polyline.Closed;
                // Both polylines are mapped with the same matrix, so vertex i of one stays paired
                // with vertex i of the other.
                Polyline3D transformed = DxfUtil.TransformPolylineTo3D(polyline, m);
                Polyline3D transformed2 = DxfUtil.TransformPolylineTo3D(otherPolyline, m);
                if (filled)
                {
                    // Filled output is a single QuadStrip1 between the two rows, and the early
                    // return keeps the rungs and outlines from being added as well.
                    g.Add(new Surface.QuadStrip1(transformed, transformed2, extrusion, closed));
                    return;
                }

                // Closed polylines start from the last vertex and loop from 0, so every vertex
                // gets a rung. Open ones start from vertex 0 and loop from 1.
                int index = 0;
                int index2 = 1;
                if (closed)
                {
                    index = count - 1;
                    index2 = 0;
                }

                Point3D p = transformed[index];
                Point3D otherPoint = transformed2[index];
                for (int i = index2; i < count; i++)
                {
                    Point3D p2 = transformed[i];
                    Point3D otherNext = transformed2[i];
                    g.Add(new Surface.Segment(p, otherPoint));
                    p = p2;
                    otherPoint = otherNext;
                }

                // Both mapped polylines are then added as polyline primitives with the first
                // polyline's Closed flag.
                g.Add(Surface.Polyline3D.CreatePrimitive(transformed, closed));
                g.Add(Surface.Polyline3D.CreatePrimitive(transformed2, closed));
            }
        }

        /// <summary>
        /// Maps each 3D polyline through the surface transformer and draws it as an outline with
        /// its own Closed flag; nothing is filled.
        /// </summary>
        public static void CreatePolylines3D(
            DxfEntity entity, DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory,
            System.Collections.Generic.IList<Polyline3D> polylines)
        {
            DrawingEntity m;
            m = context.GetSurfaceTransformer();
            foreach (Polyline3D i in polylines)
            {
                Polyline4D pl = DxfUtil.ToPolyline4D(i, m);
                graphicsFactory.CreatePolyline(pl, i.Closed);
            }
        }

        /// <summary>
        /// Hands each polyline to CreatePolyline3D with the same filled setting.
        /// </summary>
        public static void CreatePolylineSet(
            DxfEntity entity, DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory,
            System.Collections.Generic.IList<Polyline3D> polylines, bool filled)
        {
            foreach (Polyline3D i in polylines)
            {
                CreatePolyline3D(entity, context, graphicsFactory, i, filled);
            }
        }

        /// <summary>
        /// Filled polylines go to CreateFilledPolygon, which treats the vertices as a closed
        /// polygon whatever the Closed flag says. Unfilled ones are drawn as an outline that
        /// respects Closed.
        /// </summary>
        public static void CreatePolyline3D(
            DxfEntity entity, DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory,
            Polyline3D polyline, bool filled)
        {
            DrawingEntity m;
            Polyline4D polyline4D;
            m = context.GetSurfaceTransformer();
            polyline4D = DxfUtil.ToPolyline4D(polyline, m);
            if (filled)
            {
                CreateFilledPolygon(entity, context, graphicsFactory, polyline4D, null);
            }
            else
            {
                graphicsFactory.CreatePolyline(polyline4D, polyline.Closed);
            }
        }

        /// <summary>
        /// Always drawn filled, with per-edge visibility flags passed through for
        /// CreateFilledPolygon to use.
        /// </summary>
        public static void CreateFlaggedPolyline3D(
            DxfEntity entity, DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory,
            Polyline3D polyline, System.Collections.Generic.List<bool> edgeVisibilities)
        {
            DrawingEntity m;
            Polyline4D polyline4D;

            m = context.GetSurfaceTransformer();
            polyline4D = DxfUtil.ToPolyline4D(polyline, m);
            CreateFilledPolygon(entity, context, graphicsFactory, polyline4D, edgeVisibilities);
        }

        /// <summary>
        /// The raw point list is wrapped in a Polyline3D so it can go through the same transformer
        /// and fill path as a polyline.
        /// </summary>
        public static void CreateFlaggedPoints(
            DxfEntity entity, DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory,
            System.Collections.Generic.List<Point3D> points, System.Collections.Generic.List<bool> edgeVisibilities)
        {
            DrawingEntity m;
            Polyline4D polyline4D;
            m = context.GetSurfaceTransformer();
            polyline4D = DxfUtil.ToPolyline4D(new Polyline3D(points), m);
            CreateFilledPolygon(entity, context, graphicsFactory, polyline4D, edgeVisibilities);
        }

        /// <summary>
        /// Chooses the primitive by vertex count: none draws nothing, one a point, two a segment,
        /// three a triangle, four a quad, and more a triangulated polygon. Edge visibility flags
        /// are used only for two to four vertices; triangles from the triangulation get none.
        /// </summary>
        public static void CreateFilledPolygon(
            DxfEntity entity, DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory,
            Polyline4D polyline, System.Collections.Generic.List<bool> edgeVisibilities)
        {
            if (polyline.Count == 0)
            {
                return;
            }

            if (polyline.Count == 1)
            {
                graphicsFactory.CreatePoint(polyline[0]);
                return;
            }

            if (polyline.Count == 2)
            {
                bool flag = true;
                // A null or empty flag list counts as visible. Only an explicit false for the
                // first edge hides the segment.
                if (edgeVisibilities != null && edgeVisibilities.Count != 0 && !edgeVisibilities[0])
                {
                    flag = false;
                }

                if (flag)
                {
                    graphicsFactory.CreateSegment(polyline[0], polyline[1]);
                }

                return;
            }

            if (polyline.Count == 3)
            {
                bool[] array0;
                array0 = null;
                if (edgeVisibilities != null)
                {
                    // The whole list is copied to an array, so the factory receives every flag,
                    // even if there are more than three.
                    array0 = edgeVisibilities.ToArray();
                }

                graphicsFactory.CreateTriangle(polyline[0], polyline[1], polyline[2], array0);
            }
            else if (polyline.Count == 4)
            {
                bool[] array;
                array = null;
                if (edgeVisibilities != null)
                {
                    array = edgeVisibilities.ToArray();
                }

                // The four 4D vertices go over as an array, together with the flag array or null.
                graphicsFactory.CreateQuad(polyline.ToArray(), array);
            }
            else
            {
                /*
                 * Create Polygon3D.
                 */
                int i;
                int count;
                Polygon3D polygon3D;
                System.Nullable<Plane3D> nullable;
                count = polyline.Count;
                // Each 4D vertex is cast to a 3D point so the polygon can find its plane and be
                // projected.
                polygon3D = new Polygon3D(count);
                for (i = 0; i < count; i++)
                {
                    polygon3D.Add((Point3D)polyline[i]);
                }

                // When GetPlane has no value, nothing at all is drawn for this polygon.
                nullable = polygon3D.GetPlane();
                if (nullable.HasValue)
                {
                    Plane3D value;
                    Matrix4D matrix;
                    Matrix4D inverse;
                    Polygon2D polygon2D;
                    System.Collections.Generic.List<Triangulator2D.Triangle> triangles;
                    System.Collections.Generic.List<Point2D> vertices;
                    value = nullable.Value;
                    // matrix builds a frame from the plane's normal and shifts it by Distance
                    // times Normal, so the plane becomes that frame's XY plane. Its inverse takes
                    // the 3D polygon into that frame, where GetProjection2D gives a flat polygon
                    // for the triangulator.
                    matrix = Transformation4D.Translation(value.Distance * value.Normal) *
                        Transformation4D.GetArbitraryCoordSystem(value.Normal);
                    inverse = matrix.GetInverse();
                    polygon2D = polygon3D.GetProjection2D(inverse);
                    triangles = new System.Collections.Generic.List<Triangulator2D.Triangle>();
                    vertices = new System.Collections.Generic.List<Point2D>();
                    // Triangulate fills triangles with index triples into vertices, and vertices
                    // holds the 2D points those indices refer to.
                    Triangulator2D.Triangulate(new Polygon2D[] { polygon2D }, triangles, vertices);
                    foreach (Triangulator2D.Triangle newTriangle in triangles)
                    {
                        // Each triangle's 2D vertices are mapped back onto the plane by matrix,
                        // and null edge flags are passed.
                        graphicsFactory.CreateTriangle(matrix.TransformTo4D(vertices[newTriangle.I0]),
                            matrix.TransformTo4D(vertices[newTriangle.I1]),
                            matrix.TransformTo4D(vertices[newTriangle.I2]), null);
                    }
                }
            }
        }

        /// <summary>
        /// Geometry counterpart of ExtrudePolylines. No surface transformer is applied, so the
        /// points stay in the coordinates they were given in.
        /// </summary>
        internal static void ExtrudeSurfacePolylines(Surface.Geometry geometry,
            System.Collections.Generic.IList<Polyline3D> polylines, bool includeBase, Vector3D extrusion)
        {
            foreach (Polyline3D polyline in polylines)
            {
                ExtrudeSurfacePolyline(geometry, polyline, includeBase, extrusion);
            }
        }

        /// <summary>
        /// Same cases as ExtrudePolyline: one vertex gives a segment and two give a quad. More give
        /// walls plus, when includeBase is set, base and top polygons built by AddPolygon3D.
        /// </summary>
        internal static void ExtrudeSurfacePolyline(Surface.Geometry geometry, Polyline3D polyline, bool includeBase, Vector3D extrusion)
        {
            Point3D p;
            Polyline3D polyline3D;
            int i;
            Point3D point;
            Point3D previous;
            Point3D previousTop;
            if (polyline.Count == 1)
            {
                p = polyline[0];
                geometry.Add(new Surface.Segment(p, p + extrusion));
            }
            else if (polyline.Count == 2)
            {
                p = polyline[0];
                Point3D point1 = polyline[1];
                geometry.Add(new Surface.Quad(p, point1, point1 + extrusion, p + extrusion));
            }
            else
            {
                if (includeBase)
                {
                    /*
                     * Create base, walls and top as separate geometries.
                     */
                    AddPolygon3D(geometry, polyline);
                    // Starting from the last vertex makes the first wall join the last vertex to
                    // vertex 0, so n vertices give n walls.
                    previous = polyline[polyline.Count - 1];
                    previousTop = previous + extrusion;
                    polyline3D = new Polyline3D(polyline.Count, polyline.Closed);
                    for (i = 0; i < polyline.Count; i++)
                    {
                        point = polyline[i];
                        Point3D top = point + extrusion;
                        polyline3D.Add(top);
                        // Corner order is current bottom, previous bottom, previous top, current
                        // top, so the quad is walked once around.
                        geometry.Add(new Surface.Quad(point, previous, previousTop, top));
                        previous = point;
                        previousTop = top;
                    }

                    // The raised points, in the base's order and with the same Closed flag, become
                    // the top cap.
                    AddPolygon3D(geometry, polyline3D);
                }
                else
                {
                    /*
                     * Create the walls only.
                     */
                    previous = polyline[polyline.Count - 1];
                    // The walls are produced by the same loop as above, but no base or top polygon
                    // is added.
                    previousTop = previous + extrusion;
                    polyline3D = new Polyline3D(polyline.Count, polyline.Closed);
                    for (i = 0; i < polyline.Count; i++)
                    {
                        point = polyline[i];
                        Point3D top = point + extrusion;
                        polyline3D.Add(top);
                        geometry.Add(new Surface.Quad(point, previous, previousTop, top));
                        previous = point;
                        previousTop = top;
                    }
                }
            }
        }

        /// <summary>
        /// Filled polylines become polygons through AddPolygon3D; unfilled ones are added as a
        /// single polyline primitive.
        /// </summary>
        public static void AddPolyline3D(
            DxfEntity entity, DrawContext.Surface context, Surface.Geometry g,
            Polyline3D polyline, bool filled)
        {
            if (filled)
            {
                AddPolygon3D(g, polyline);
            }
            else
            {
                g.Add(Surface.Polyline3D.CreatePrimitive(polyline));
            }
        }

        /// <summary>
        /// Uses the same dispatch by vertex count as CreateFilledPolygon, but adds Surface
        /// primitives to the geometry. Triangles from the triangulation carry the triangulator's
        /// three per-edge flags through TriangleWithEdges.
        /// </summary>
        public static void AddPolygon3D(Surface.Geometry geometry, System.Collections.Generic.IList<Point3D> points)
        {
            if (points.Count == 0)
            {
                return;
            }

            if (points.Count == 1)
            {
                geometry.Add(new Surface.Point(points[0]));
                return;
            }

            if (points.Count == 2)
            {
                geometry.Add(new Surface.Segment(points[0], points[1]));
                return;
            }

            if (points.Count == 3)
            {
                geometry.Add(new Surface.Triangle(points[0], points[1], points[2]));
                return;
            }

            if (points.Count == 4)
            {
                geometry.Add(new Surface.Quad(points[0], points[1], points[2], points[3]));
                return;
            }

            /*
             * Create Polygon3D.
             */
            int i;
            int count;
            Polygon3D polygon3D;
            System.Nullable<Plane3D> nullable;

            count = points.Count;
            polygon3D = new Polygon3D(count);
            for (i = 0; i < count; i++)
            {
                polygon3D.Add(points[i]);
            }

            // A polygon whose plane cannot be found adds nothing to the geometry.
            nullable = polygon3D.GetPlane();
            if (nullable.HasValue)
            {
                Plane3D value;
                Matrix4D matrix;
                Matrix4D inverse;
                Polygon2D polygon2D;
                System.Collections.Generic.List<Triangulator2D.Triangle> triangles;
                System.Collections.Generic.List<Point2D> vertices;
                value = nullable.Value;
                // The local frame's XY plane is the polygon's plane. The inverse flattens the
                // points for triangulation, and matrix maps the triangle corners back to 3D.
                matrix = Transformation4D.Translation(value.Distance * value.Normal) *
                    Transformation4D.GetArbitraryCoordSystem(value.Normal);
                inverse = matrix.GetInverse();
                polygon2D = polygon3D.GetProjection2D(inverse);
                triangles = new System.Collections.Generic.List<Triangulator2D.Triangle>();
                vertices = new System.Collections.Generic.List<Point2D>();
                Triangulator2D.Triangulate(new Polygon2D[] { polygon2D }, triangles, vertices);
                foreach (Triangulator2D.Triangle triangle in triangles)
                {
                    geometry.Add(new Surface.TriangleWithEdges(matrix.TransformTo3D(vertices[triangle.I0]),
                        matrix.TransformTo3D(vertices[triangle.I1]),
                        matrix.TransformTo3D(vertices[triangle.I2]),
                        triangle.Edge0HasOddFixCount, triangle.Edge1HasOddFixCount, triangle.Edge2HasOddFixCount));
                }
            }
        }

        /// <summary>
        /// edgeVisibilities is indexed per edge and needs as many entries as the points use. One or
        /// two points read only entry 0, three read entries 0 to 2, and four read 0 to 3. An empty
        /// point list adds nothing, and more than four points throw.
        /// </summary>
        public static void AddFlaggedPolygon3D(Surface.Geometry geometry, System.Collections.Generic.IList<Point3D> points, System.Collections.Generic.IList<bool> edgeVisibilities)
        {
            if (points.Count == 0)
            {
            }
            else if (points.Count == 1)
            {
                // A single point or a two-point segment is added only if its first flag is true.
                if (edgeVisibilities[0])
                {
                    geometry.Add(new Surface.Point(points[0]));
                }
            }
            else if (points.Count == 2)
            {
                if (edgeVisibilities[0])
                {
                    geometry.Add(new Surface.Segment(points[0], points[1]));
                }
            }
            else if (points.Count == 3)
            {
                // Three and four points keep every flag on the primitive instead of dropping
                // hidden edges.
                geometry.Add(new Surface.TriangleWithEdges(points[0], points[1], points[2], edgeVisibilities[0], edgeVisibilities[1], edgeVisibilities[2]));
            }
            else if (points.Count == 4)
            {
                geometry.Add(new Surface.QuadWithEdges(points[0], points[1], points[2], points[3], edgeVisibilities[0], edgeVisibilities[1], edgeVisibilities[2],
                    edgeVisibilities[3]));
            }
            else
            {
                // Polygons with more than four points are not supported here, and the message text
                // comes from StringLookup.
                throw new Exception(StringLookup.GetString(85949));
            }
        }

        /// <summary>
        /// Draws every shape through the path drawer with the same color.
        /// </summary>
        internal static void DrawShapes(IPathDrawer pathDrawer, System.Collections.Generic.IEnumerable<IShape4D> shapes, QUAVIRA.Cad.Model.Color color)
        {
            foreach (IShape4D path in shapes)
            {
                pathDrawer.DrawPath(path, color);
            }
        }

        /// <summary>
        /// Each flat shape is drawn with its own transformation and fill flag, the shared color and
        /// lineWidth; the fifth DrawPath argument is always false.
        /// </summary>
        internal static void DrawFlatShapes(IPathDrawer pathDrawer, System.Collections.Generic.IEnumerable<FlatShape4D> shapes,
            QUAVIRA.Cad.Model.Color color, short unusedValue, double lineWidth)
        {
            foreach (FlatShape4D fp in shapes)
            {
                pathDrawer.DrawPath(fp.FlatShape, fp.Transformation, color, fp.IsFilled, false, lineWidth);
            }
        }

        /// <summary>
        /// Shared color value built once from a packed unsigned value through the ArgbColor
        /// constructor.
        /// </summary>
        internal static QUAVIRA.Drawing.ArgbColor DefaultColor = new QUAVIRA.Drawing.ArgbColor(4294934592u);
    }
}

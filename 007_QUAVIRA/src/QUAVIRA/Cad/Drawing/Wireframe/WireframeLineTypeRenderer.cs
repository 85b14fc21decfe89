/*
 * Lays a line type's pattern of dashes, gaps, dots and shapes along polylines, extruded polylines,
 * clipped polylines, single wide lines and wide arcs, and either draws the result or hands it to
 * callbacks. Every walk starts the same way. The segments are measured into the shared dashLengths
 * buffer, the pattern is scaled by the entity's line type scale, and CalculateRepetitionInfo
 * decides how many repetitions fit and how far the first element runs. The walk then consumes
 * element lengths segment by segment, with GetLineTypeElement turning the element after the last
 * full repetition into an endless one. The AddElement overloads place shape elements, using
 * placement matrices from GetElementTransform. The scratch lists and buffers are instance fields
 * that the drawing methods fill and clear before returning, so calls on one instance must not
 * overlap or nest.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

#nullable enable
namespace QUAVIRA.Cad.Drawing.Wireframe;

/// <summary>
/// Draws polylines, lines and arcs using the dash pattern and shapes of a line type.
/// </summary>
internal class WireframeLineTypeRenderer
{
    /// <summary>
    /// Chooses a walk by where the line type is rendered. Model-space line types take the WCS walk
    /// that also draws shapes. Other line types are walked without shapes: in 2D while entities are
    /// being brushed, and in 3D otherwise. All three walks draw the whole polyline as one solid
    /// line when the pattern would repeat more often than the configured maximum, so no overflow
    /// flag is returned here.
    /// </summary>
    public void DrawPolyline(DrawableDrawContext context, IDrawer2D drawer, IList<Point3D> ocsPolyline, bool closed, DxfLineType lineType)
    {
        if (lineType.IsRenderedInModelSpace(context.Model, false))
        {
            DrawDashedPolylineLcs(context, drawer, ocsPolyline, closed, lineType);
        }
        else if (context.BrushingEntities)
        {
            // The 2D walk measures the converted 2D points, so depth is ignored unless legacy math
            // is enabled.
            DrawSolidPolyline2D(context, drawer, ocsPolyline, closed, lineType, false);
        }
        else
        {
            // The 3D walk keeps Z in the converted points, so segment lengths include depth unless
            // a viewport is present.
            DrawSolidPolyline3D(context, drawer, ocsPolyline, closed, lineType, false);
        }
    }

    /// <summary>
    /// Draws the pattern as an extruded band, passing zAxis on as the extrusion vector that lifts
    /// each dash's top copy. Model-space line types also draw their shapes as extruded outlines.
    /// When the pattern would repeat more often than the configured maximum, nbTooLong is set and
    /// nothing is drawn.
    /// </summary>
    public void DrawPolylineMeasured(DrawableDrawContext context, IDrawer2D drawer, IList<Point3D> ocsPolyline, bool closed, Vector3D zAxis, DxfLineType lineType, out bool nbTooLong)
    {
        if (lineType.IsRenderedInModelSpace(context.Model, false))
        {
            DrawDashedPolylineWithShapes(context, drawer, ocsPolyline, closed, zAxis, lineType, out nbTooLong);
        }
        else
        {
            DrawDashedPolyline(context, drawer, ocsPolyline, closed, zAxis, lineType, out nbTooLong);
        }
    }

    /// <summary>
    /// Makes the same choice as DrawPolylineMeasured but gathers 3D polylines into PolylineSet
    /// objects for addPolylineSet instead of drawing them. The model-space branch also emits each
    /// shape as its own extruded set.
    /// </summary>
    public void DrawPolylineToShapes(DrawableDrawContext context, Action<PolylineSet> addPolylineSet, CoordSystemContext coordSystemContext, CoordSystem entityCS, IList<Point3D> polyline, bool closed, Vector3D zAxis, DxfLineType lineType, out bool nbTooLong)
    {
        if (lineType.IsRenderedInModelSpace(context.Model, false))
        {
            DrawDashedPolylineGeometry(context, addPolylineSet, coordSystemContext, entityCS, polyline, closed, zAxis, lineType, out nbTooLong);
        }
        else
        {
            DrawDashedPolylineToShapes(context, addPolylineSet, coordSystemContext, entityCS, polyline, closed, zAxis, lineType, out nbTooLong);
        }
    }

    /// <summary>
    /// Draws the shape of one pattern element at location, oriented along direction with zAxis as
    /// its vertical, and maps it into drawer coordinates through transform. lineTypeIndex counts
    /// elements across all repetitions, and the modulo maps it back into the pattern: with three
    /// elements, index 7 selects element 1. Non-shape elements, and shapes the model cannot
    /// resolve, draw nothing.
    /// </summary>
    private void AddElement(DrawableDrawContext context, IDrawer2D drawer, DxfLineType lineType, Vector3D zAxis, Matrix4D transform, int lineTypeIndex, Point3D location, Vector3D direction)
    {
        var element = lineType.Elements[lineTypeIndex % lineType.Elements.Count];
        if (element.IsShape)
        {
            FillableShape2D? shape = element.GetExtendedShape(context.Model);
            if (shape != null)
            {
                Matrix4D shapeTransform = transform * GetElementTransform(context, zAxis, location, direction, element);
                // Holds the path being collected between the renderer's begin and close callbacks;
                // null means no path is open.
                IList<Point2D>? currentPath = null;
                if (shape.Filled)
                {
                    // Filled shapes collect each closed path in polyPoints so that all rings are
                    // filled together with the alternate (even-odd) rule, which leaves holes where
                    // rings nest. Paths that are never closed are drawn as open lines instead.
                    ShapeTool.Render4D(shapeTransform, shape.Shape, context.Config.ShapeFlattenEpsilon, true,
                        () =>
                        {
                            // Begin-path callback. A path that was opened but never closed is
                            // drawn as open lines before the next one starts.
                            if (currentPath != null)
                            {
                                if (currentPath.Count > 0)
                                {
                                    drawer.DrawLines(currentPath, false);
                                }
                                currentPath = null;
                            }
                            // Each path needs its own list because closed paths stay referenced in
                            // polyPoints until FillPath runs. Reusing one list would make every
                            // entry the same ring.
                            currentPath = new QuickList<Point2D>();
                        },
                        () =>
                        {
                            // Close-path callback. It hands the ring to the fill list and clears
                            // currentPath, so the next begin callback does not also draw the ring
                            // as lines.
                            polyPoints.Add(currentPath!);
                            currentPath = null;
                        },
                        point => currentPath!.Add((Point2D)point),
                        previousTriPoints);
                    // Draws a final path that the renderer opened but never closed.
                    if (currentPath != null && currentPath.Count > 0)
                    {
                        drawer.DrawLines(currentPath, false);
                    }
                    if (polyPoints.Count > 0)
                    {
                        drawer.FillPath(polyPoints, FillMode.Alternate);
                    }
                    // polyPoints is an instance field shared by every call, so it is emptied
                    // before returning.
                    polyPoints.Clear();
                    return;
                }
                // Outline shapes can reuse the ucsPointList scratch list for every path, because
                // each path is drawn and cleared before the next one starts.
                ShapeTool.Render4D(shapeTransform, shape.Shape, context.Config.ShapeFlattenEpsilon, true,
                    () =>
                    {
                        if (currentPath != null && currentPath.Count > 0)
                        {
                            drawer.DrawLines(currentPath, false);
                            currentPath.Clear();
                        }
                        currentPath = ucsPointList;
                    },
                    () =>
                    {
                        // Close-path callback. The ring is drawn closed, so its last point joins
                        // its first, and the scratch list is emptied for the next path.
                        if (currentPath!.Count > 0)
                        {
                            drawer.DrawLines(currentPath, true);
                            currentPath.Clear();
                        }
                        currentPath = null;
                    },
                    point => currentPath!.Add((Point2D)point),
                    previousTriPoints);
                // Draws a trailing open path and clears the scratch list for its next user.
                if (currentPath != null && currentPath.Count > 0)
                {
                    drawer.DrawLines(currentPath, false);
                    currentPath.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Emits the flattened outline points of a shape element through addPoint instead of drawing
    /// them. The path begin and close callbacks do nothing, so the caller receives one flat point
    /// stream per shape. Flattening uses RelativeShapeFlattenEpsilon, whereas the drawer overload
    /// uses ShapeFlattenEpsilon.
    /// </summary>
    private void AddElement(DrawableDrawContext context, Action<Point3D> addPoint, DxfLineType lineType, Vector3D zAxis, Matrix4D transform, int lineTypeIndex, Point3D location, Vector3D direction)
    {
        var element = lineType.Elements[lineTypeIndex % lineType.Elements.Count];
        if (element.IsShape)
        {
            FillableShape2D? shape = element.GetExtendedShape(context.Model);
            if (shape != null)
            {
                ShapeTool.Render4D(transform * GetElementTransform(context, zAxis, location, direction, element), shape.Shape, context.Config.RelativeShapeFlattenEpsilon, false,
                    () => { },
                    () => { },
                    point => addPoint((Point3D)point),
                    previousTriPoints);
            }
        }
    }

    /// <summary>
    /// Builds the 2D placement of a shape element. The element's insertion transform, scaled by the
    /// entity's line type scale and possibly by the viewport, is applied first, then a rotation
    /// onto angle, then a translation to location. The third row is reset to 0, 0, 1, which drops
    /// any projective terms and keeps the result affine.
    /// </summary>
    private static Matrix3D GetElementTransform(DrawableDrawContext context, QUAVIRA.Math.Point2D location, QUAVIRA.Math.Vector2D angle,
                                                DxfLineType.Element element, CoordSystem? entityCS = null)
    {
        var lineTypeScale = context.CurrentEntity.GetLineTypeScale(context);
        var elementTransform = GetElementTransform(context, element, lineTypeScale);
        elementTransform.M20 = 0;
        elementTransform.M21 = 0;
        elementTransform.M22 = 1;
        return GetElementTransform(context, location, angle, elementTransform, entityCS);
    }

    /// <summary>
    /// Places local X onto angle and local Y onto angle turned a quarter turn counterclockwise;
    /// this is a pure rotation when angle has unit length. For angle (0, 1), local X goes to (0, 1)
    /// and local Y to (-1, 0). The translation to location is applied after the rotation and after
    /// any correction from the entity coordinate system.
    /// </summary>
    private static Matrix3D GetElementTransform(DrawableDrawContext context, QUAVIRA.Math.Point2D location, QUAVIRA.Math.Vector2D angle,
                                                Matrix3D elementTransform, CoordSystem? entityCS = null)
    {
        var v1 = angle;
        var v2 = new Vector2D(-angle.Y, angle.X);
        var wcsToOcs = new Matrix3D(v1.X, v2.X, 0, v1.Y, v2.Y, 0, 0, 0, 1);
        // With an entity coordinate system, its LineTypeScaler adjusts the rotation; without one,
        // the plain rotation is used.
        var wcsToOcsWithOcsCorrection = entityCS == null ? wcsToOcs : entityCS.LineTypeScaler.ApplyWcsToOcsCorrection(wcsToOcs);
        return Transformation3D.Translation(location.X, location.Y) * wcsToOcsWithOcsCorrection * elementTransform;
    }

    /// <summary>
    /// 3D counterpart, used for shapes placed along 3D segments. The element's scaled insertion
    /// transform is set into the plane spanned by the segment direction and the vertical axis.
    /// </summary>
    private static Matrix4D GetElementTransform(DrawableDrawContext context, Vector3D localVerticalAxis, Point3D location, Vector3D localAngleAxis,
                                                DxfLineType.Element element, CoordSystem? entityCS = null)
    {
        var lineTypeScale = context.CurrentEntity.GetLineTypeScale(context);
        var elementTransform = GetElementTransform(context, element, lineTypeScale);
        return GetElementTransform(context, localVerticalAxis, location, localAngleAxis, elementTransform, entityCS);
    }

    /// <summary>
    /// Builds an orthonormal frame with the segment direction as its first column, vertical ×
    /// direction (normalized) as its second, and direction × second as its third. The 2D element
    /// transform is placed in that frame at location.
    /// </summary>
    private static Matrix4D GetElementTransform(DrawableDrawContext context, Vector3D localVerticalAxis, Point3D location,
                                                Vector3D localAngleAxis, Matrix3D elementTransform, CoordSystem? entityCS = null)
    {
        // The direction is not normalized here. Callers pass a unit vector, and r1 has unit length
        // only if r3 does.
        var r3 = localAngleAxis;
        var r2 = Vector3D.CrossProduct(localVerticalAxis, r3);
        var angle = r2.GetLengthSquared();
        // A zero cross product means the vertical is parallel to the direction, so the world Z
        // axis and then the world Y axis are tried instead. For direction (0, 0, 1) with vertical
        // (0, 0, 1), Z fails as well, and Y × Z gives (1, 0, 0).
        if (angle == 0.0)
        {
            r2 = Vector3D.CrossProduct(Vector3D.ZAxis, r3);
            angle = r2.GetLengthSquared();
            if (angle == 0.0)
            {
                r2 = Vector3D.CrossProduct(Vector3D.YAxis, r3);
                angle = r2.GetLengthSquared();
            }
        }
        // For any nonzero direction, at least one of the three tries gives a nonzero length,
        // because Y and Z cannot both be parallel to it. Dividing by the square root of the
        // squared length makes r2 a unit vector.
        r2 /= System.Math.Sqrt(angle);
        var r1 = Vector3D.CrossProduct(r3, r2);
        var wcsToOcs = new Matrix3D(r3.X, r2.X, r1.X, r3.Y, r2.Y, r1.Y, r3.Z, r2.Z, r1.Z);
        var wcsToOcsWithOcsCorrection = entityCS == null ? wcsToOcs : entityCS.LineTypeScaler.ApplyWcsToOcsCorrection(wcsToOcs);
        // The 3x3 element transform is widened to 4x4. Its translation column moves to the fourth
        // column, its third row is dropped, and Z passes through unchanged, so the 2D shape lies
        // in the frame's first two axes.
        return Transformation4D.Translation(location.X, location.Y, location.Z) *
               new Matrix4D(wcsToOcsWithOcsCorrection) *
               new Matrix4D(elementTransform.M00, elementTransform.M01, 0, elementTransform.M02,
                            elementTransform.M10, elementTransform.M11, 0, elementTransform.M12,
                            0, 0, 1, 0,
                            0, 0, 0, 1);
    }

    /// <summary>
    /// Returns the element's shape insertion transform for the given line type scale. It is further
    /// multiplied by the viewport's scale when a paper-space layout is drawn through a viewport
    /// with paper-space line type scaling turned on.
    /// </summary>
    private static Matrix3D GetElementTransform(DrawableDrawContext context, DxfLineType.Element element, double lineTypeScale)
    {
        var x = element.GetShapeInsertionTransformation(lineTypeScale);
        // All four conditions must hold. Otherwise no viewport scale applies and the insertion
        // transform is returned unchanged.
        var activeViewport = context.Layout != null && context.Layout.PaperSpace && context.Viewport != null
                          && context.Layout.PaperSpaceLinetypeScalingEnabled
                             ? context.Viewport
                             : null;
        if (activeViewport != null)
        {
            // Perspective viewports use the lens scale of the viewport divided by the lens scale
            // of its view description; parallel viewports use ScaleFactor directly.
            var scale = activeViewport.PerspectiveMode
                            ? ViewportLensMath.ComputeLensScale(activeViewport.Size, activeViewport.LensLength, activeViewport.ViewHeight) / ViewportLensMath.ComputeViewDescriptionLensScale(activeViewport.ViewDescription)
                            : activeViewport.ScaleFactor;
            x *= scale;
        }
        return x;
    }

    /// <summary>
    /// Emits one shape element as a ShapeDrawable that carries its 2D placement and the context's
    /// refined copy of the shape. shapeDefNo is passed along so the receiver can tell the shapes of
    /// one line apart. Non-shape elements emit nothing.
    /// </summary>
    private void AddElement(DrawableDrawContext context, Action<ShapeDrawable, int> addShape, CoordSystem entityCS, DxfLineType lineType, int lineTypeIndex, Point2D location, Vector2D angle, int shapeDefNo)
    {
        var elementIndex = lineTypeIndex % lineType.Elements.Count;
        var element = lineType.Elements[elementIndex];
        if (element.IsShape)
        {
            var elementShape = element.GetExtendedShape(context.Model);
            if (elementShape != null)
            {
                var shape2DTransform = GetElementTransform(context, location, angle, element, entityCS);
                var fillableShape = context.GetRefinedShape(elementShape);
                addShape(new ShapeDrawable(fillableShape, shape2DTransform), shapeDefNo);
            }
        }
    }

    /// <summary>
    /// 3D version for geometry output. The shape becomes a PolylineSet placed by the frame built
    /// from direction and zAxis, and is passed to addPolylines together with shapeDefNo.
    /// </summary>
    private void AddElement(DrawableDrawContext context, Action<PolylineSet, int> addPolylines, CoordSystem entityCS, DxfLineType lineType, Vector3D zAxis, int lineTypeIndex, Point3D location, Vector3D direction, int shapeDefNo)
    {
        var elementIndex = lineTypeIndex % lineType.Elements.Count;
        var element = lineType.Elements[elementIndex];
        if (element.IsShape)
        {
            var elementShape = element.GetExtendedShape(context.Model);
            if (elementShape != null)
            {
                var elementTransform = GetElementTransform(context, zAxis, location, direction, element, entityCS);
                var polylineSet = PolylineSet.CreateFromShape(context, elementShape, elementTransform);
                addPolylines(polylineSet, shapeDefNo);
            }
        }
    }

    /// <summary>
    /// Decodes one shapeDefs entry. A positive value starts a run of that many shape occurrences;
    /// zero or a negative value starts a run of non-shape occurrences whose size is its absolute
    /// value. With shapeDefs [3, -2], index 0 gives a shape run of 3 and index 1 a non-shape run of
    /// 2. An index past the end gives no shapes and a count of 0.
    /// </summary>
    private static void GetShapeDefAndCount(IList<int> shapeDefs, int index, out bool isShape, out int count)
    {
        if (index >= shapeDefs.Count)
        {
            isShape = false;
            count = 0;
        }
        else
        {
            count = shapeDefs[index];
            if (count > 0)
            {
                isShape = true;
            }
            else
            {
                isShape = false;
                count = -count;
            }
        }
    }

    /// <summary>
    /// Converts the polyline into the ucsPointList scratch list as 2D points, appends one length
    /// per segment to ucsLengths and returns their sum. The caller must clear ucsPointList when
    /// done. Without conversion, the points are only cast to 2D, which drops Z.
    /// </summary>
    private void CalcShapesAndLengths(DrawableDrawContext context, IList<Point3D> ocsPolyline, bool closed, CoordSystem entityCS, bool noConversionNeeded, out IList<Point2D> ucsPolyline, IList<double> ucsLengths, out double ucsTotalLength)
    {
        int noOfPoints = ocsPolyline.Count;
        if (noConversionNeeded)
        {
            ucsPolyline = ucsPointList;
            foreach (var point in ocsPolyline)
                ucsPolyline.Add((Point2D)point);
        }
        else
        {
            ucsPolyline = ucsPointList;
            ConvertOcsPointsToUcsPoints(context, ocsPolyline, entityCS.OcsToLcs.Matrix, ucsPolyline);
        }
        // A closed polyline of n points has n segments, including the closing one; an open
        // polyline has n - 1.
        int noOfLines = closed ? ocsPolyline.Count : ocsPolyline.Count - 1;
        // Legacy math measures from the OCS points, in WCS or in perspective view space. Otherwise
        // the converted 2D points are measured directly.
        if (context.UseLegacyMath2D)
            ucsTotalLength = CalcShapesAndLengthsLegacy(context, ocsPolyline, closed, entityCS, ucsLengths);
        else
            ucsTotalLength = CalcShapesAndLengthsWeights(ucsPolyline, ucsLengths, noOfPoints, noOfLines);
    }

    /// <summary>
    /// Converts the OCS polyline to LCS and calculates the lengths between the points and the total length.
    /// </summary>
    private void CalcShapesAndLengthsWCS(DrawableDrawContext context, IList<Point3D> ocsPolyline, bool closed, CoordSystem entityCS, bool noConversionNeeded, out IList<Point3D> ucsPolyline, IList<double> ucsLengths, out double ucsTotalLength)
    {
        // Without conversion the caller's own list is returned, so the caller must not clear it.
        // DrawSolidPolyline3D checks the same flag before clearing ucsPointList3D.
        if (noConversionNeeded)
        {
            ucsPolyline = ocsPolyline;
        }
        else
        {
            ucsPolyline = ucsPointList3D;
            ConvertOcsPointsToUcsPoints(context, ocsPolyline, entityCS.OcsToLcs.Matrix, ucsPolyline);
        }
        int noOfPoints = ocsPolyline.Count;
        int noOfLines = closed ? ocsPolyline.Count : ocsPolyline.Count - 1;
        if (context.UseLegacyMath2D)
        {
            ucsTotalLength = CalcShapesAndLengthsLegacy(context, ocsPolyline, closed, entityCS, ucsLengths);
            return;
        }
        // With a viewport, segment lengths ignore Z, so the pattern follows the projected 2D
        // length; without one, full 3D lengths are used.
        bool lengthIn2D = context.Viewport != null;
        ucsTotalLength = CalcShapesAndLengthsWeightsWCS(lengthIn2D, ucsPolyline, ucsLengths, noOfPoints, noOfLines);
    }

    /// <summary>
    /// Measures each segment of the OCS polyline, appends the lengths to ucsLengths and returns the
    /// total. When dashVectors is given, it also appends each segment's LCS vector divided by that
    /// segment's length. The polyline needs at least one point, because point 0 is read before the
    /// loop.
    /// </summary>
    private static double CalcShapesAndLengthsLegacy(DrawableDrawContext context, IList<Point3D> ocsPolyline, bool closed, CoordSystem entityCS, IList<double> ucsLengths, IList<Vector4D>? dashVectors = null)
    {
        int noOfPoints = ocsPolyline.Count;
        int noOfLines = closed ? ocsPolyline.Count : ocsPolyline.Count - 1;
        double totalLength = 0;
        Matrix4D ocsToWcs = entityCS.OcsToWcs.Matrix;
        DxfViewport? viewport = context.Viewport;
        // In a perspective viewport, unless the line type is rendered in model space, a segment's
        // length is its LCS 2D length corrected by its view-space slope and multiplied by the
        // viewport scale factor.
        if (viewport != null && viewport.PerspectiveMode && (context.LineType == null || !context.LineType.IsRenderedInModelSpace(context.Model)))
        {
            double scaleFactor = viewport.ScaleFactor;
            Matrix4D ocsToLcs = entityCS.OcsToLcs.Matrix;
            // ocsToView takes OCS points into a frame built from the viewport direction.
            // GetPerspectiveLengthFactor treats the Z of that frame as depth.
            Matrix4D ocsToView = DxfUtil.GetToWCSTransform(viewport.Direction).GetTranspose() * entityCS.OcsToWcs.Matrix;
            Point3D previous = ocsPolyline[0];
            Vector3D previousView = ocsToView.Transform((Vector3D)previous);
            Point2D previousLcs = (Point2D)ocsToLcs.TransformTo4D(previous);
            for (int i = 0; i < noOfLines; ++i)
            {
                Point3D current = ocsPolyline[(i + 1) % noOfPoints];
                Vector3D currentView = ocsToView.Transform((Vector3D)current);
                Point2D currentLcs = (Point2D)ocsToLcs.TransformTo4D(current);
                // A segment whose view-space step is (3, 0, 4) has its LCS length multiplied by
                // sqrt(25 / 9) = 5/3, and then by the scale factor.
                double lineLength = scaleFactor * GetPerspectiveLengthFactor(currentView - previousView) * (currentLcs - previousLcs).GetLength();
                ucsLengths.Add(lineLength);
                if (dashVectors != null)
                {
                    // The vector is divided by lineLength, so a consumer can advance along the
                    // segment by a distance given in the same units as the lengths.
                    dashVectors.Add(ocsToLcs.TransformTo4D(current - previous) / lineLength);
                }
                totalLength += lineLength;
                previous = current;
                previousView = currentView;
                previousLcs = currentLcs;
            }
            return totalLength;
        }

        // Outside that case, lengths are true 3D distances between the WCS images of consecutive
        // points, while the optional vectors still come from LCS.
        Matrix4D ocsToLcsMatrix = entityCS.OcsToLcs.Matrix;
        Point3D first = ocsPolyline[0];
        Point3D firstWcs = ocsToWcs.Transform(first);
        for (int i = 0; i < noOfLines; ++i)
        {
            Point3D second = ocsPolyline[(i + 1) % noOfPoints];
            Point3D secondWcs = ocsToWcs.Transform(second);
            double lineLength = (secondWcs - firstWcs).GetLength();
            ucsLengths.Add(lineLength);
            if (dashVectors != null)
            {
                dashVectors.Add(ocsToLcsMatrix.TransformTo4D(second - first) / lineLength);
            }
            totalLength += lineLength;
            first = second;
            firstWcs = secondWcs;
        }
        return totalLength;
    }

    /// <summary>
    /// Returns the full length of a view-space vector divided by its length in the view plane,
    /// sqrt((x² + y² + z²) / (x² + y²)). This is 1 for a step lying in the plane and grows as the
    /// step tilts toward depth. A step with no in-plane part returns 0, so that segment adds no
    /// length instead of causing a division by zero.
    /// </summary>
    private static double GetPerspectiveLengthFactor(Vector3D vector)
    {
        double lengthSquared2D = vector.X * vector.X + vector.Y * vector.Y;
        double lengthSquared = lengthSquared2D + vector.Z * vector.Z;
        if (lengthSquared2D != 0)
        {
            return System.Math.Sqrt(lengthSquared / lengthSquared2D);
        }
        return 0;
    }

    /// <summary>
    /// Sums plain 2D distances between consecutive points, wrapping to point 0 for the closing
    /// segment of a closed polyline, and records each distance in ucsLengths.
    /// </summary>
    private static double CalcShapesAndLengthsWeights(IList<Point2D> ucsPolyline, IList<double> ucsLengths, int noOfPoints, int noOfLines)
    {
        Point2D first = ucsPolyline[0];
        double ucsTotalLength = 0;
        for (int i = 0; i < noOfLines; ++i)
        {
            Point2D second = ucsPolyline[(i + 1) % noOfPoints];
            double lineLength = (second - first).GetLength();
            ucsLengths.Add(lineLength);
            ucsTotalLength += lineLength;
            first = second;
        }
        return ucsTotalLength;
    }

    /// <summary>
    /// Measures the 2D polyline into the shared dashLengths buffer, in LCS when paper-space line
    /// type scaling is in effect and in WCS otherwise. The buffer is appended to, not replaced, so
    /// it must be empty on entry; each walk that calls this clears it before returning.
    /// </summary>
    private double CalcLengths(DrawableDrawContext context, IList<Point2D> ocsPolyline, bool closed, CoordSystem entityCS)
    {
        double totalLength;
        if (context.IsPaperSpaceLinetypeScaled)
        {
            totalLength = CalcLcsLengths(ocsPolyline, closed, entityCS.OcsToLcs.Matrix, dashLengths);
        }
        else
        {
            totalLength = CalcWcsLengths(ocsPolyline, closed, entityCS.OcsToWcs.Matrix, dashLengths);
        }
        return totalLength;
    }

    /// <summary>
    /// Transforms each point with transform and measures 2D distances. Segment i runs from point i
    /// to point i + 1, and on a closed polyline the last segment returns to point 0.
    /// </summary>
    private static double CalcLcsLengths(IList<Point2D> ocsPolyline, bool closed, Matrix4D transform, IList<double> ucsLengths)
    {
        var noOfPoints = ocsPolyline.Count;
        var noOfLines = noOfPoints - (closed ? 0 : 1);
        var first = transform.Transform(ocsPolyline[0]);
        var result = 0d;

        for (int i = 0; i < noOfLines; ++i)
        {
            Point2D second = transform.Transform(ocsPolyline[(i + 1) % noOfPoints]);
            var lineLength = (second - first).GetLength();
            ucsLengths.Add(lineLength);
            result += lineLength;
            first = second;
        }

        return result;
    }

    /// <summary>
    /// Same walk, but each point is lifted with TransformTo3D, so a transform with Z terms adds
    /// depth to the lengths.
    /// </summary>
    private static double CalcWcsLengths(IList<Point2D> ocsPolyline, bool closed, Matrix4D transform, IList<double> ucsLengths)
    {
        var noOfPoints = ocsPolyline.Count;
        var noOfLines = noOfPoints - (closed ? 0 : 1);
        var first = transform.TransformTo3D(ocsPolyline[0]);
        var result = 0d;

        for (int i = 0; i < noOfLines; ++i)
        {
            Point3D second = transform.TransformTo3D(ocsPolyline[(i + 1) % noOfPoints]);
            var lineLength = (second - first).GetLength();
            ucsLengths.Add(lineLength);
            result += lineLength;
            first = second;
        }

        return result;
    }

    /// <summary>
    /// 3D-point overload of the measurement, using the same buffer and the same choice between LCS
    /// and WCS.
    /// </summary>
    private double CalcLengths(DrawableDrawContext context, IList<Point3D> ocsPolyline, bool closed, CoordSystem entityCS)
    {
        double totalLength;
        if (context.IsPaperSpaceLinetypeScaled)
        {
            totalLength = CalcLcsLengths(ocsPolyline, closed, entityCS.OcsToLcs.Matrix, dashLengths);
        }
        else
        {
            totalLength = CalcWcsLengths(ocsPolyline, closed, entityCS.OcsToWcs.Matrix, dashLengths);
        }
        return totalLength;
    }

    /// <summary>
    /// Each point is reduced with TransformTo2D before measuring, so depth does not count toward
    /// LCS lengths.
    /// </summary>
    private static double CalcLcsLengths(IList<Point3D> ocsPolyline, bool closed, Matrix4D transform, IList<double> ucsLengths)
    {
        var noOfPoints = ocsPolyline.Count;
        var noOfLines = noOfPoints - (closed ? 0 : 1);
        var first = transform.TransformTo2D(ocsPolyline[0]);
        var result = 0d;

        for (var i = 0; i < noOfLines; ++i)
        {
            var second = transform.TransformTo2D(ocsPolyline[(i + 1) % noOfPoints]);
            var lineLength = (second - first).GetLength();
            ucsLengths.Add(lineLength);
            result += lineLength;
            first = second;
        }

        return result;
    }

    /// <summary>
    /// Measures full 3D distances between the WCS images of consecutive points.
    /// </summary>
    private static double CalcWcsLengths(IList<Point3D> ocsPolyline, bool closed, Matrix4D transform, IList<double> ucsLengths)
    {
        var noOfPoints = ocsPolyline.Count;
        var noOfLines = noOfPoints - (closed ? 0 : 1);
        var first = transform.Transform(ocsPolyline[0]);
        var result = 0d;

        for (var i = 0; i < noOfLines; ++i)
        {
            var second = transform.Transform(ocsPolyline[(i + 1) % noOfPoints]);
            var lineLength = (second - first).GetLength();
            ucsLengths.Add(lineLength);
            result += lineLength;
            first = second;
        }

        return result;
    }

    /// <summary>
    /// Works like the 2D weights measurement but on 3D points. lengthIn2D drops Z from each segment
    /// vector before measuring, so a step of (3, 4, 12) counts as 5 instead of 13.
    /// </summary>
    private static double CalcShapesAndLengthsWeightsWCS(bool lengthIn2D, IList<Point3D> ucsPolyline, IList<double> ucsLengths, int noOfPoints, int noOfLines)
    {
        Point3D first = ucsPolyline[0];
        double ucsTotalLength = 0;
        for (int i = 0; i < noOfLines; ++i)
        {
            Point3D second = ucsPolyline[(i + 1) % noOfPoints];
            Vector3D vector = second - first;
            double lineLength = lengthIn2D ? ((Vector2D)vector).GetLength() : vector.GetLength();
            ucsLengths.Add(lineLength);
            ucsTotalLength += lineLength;
            first = second;
        }
        return ucsTotalLength;
    }

    /// <summary>
    /// Appends the 2D image of every OCS point to ucsPoints, which must start empty. Perspective
    /// viewports go through TransformTo2D; all other cases go through Transform4x2.
    /// </summary>
    private static void ConvertOcsPointsToUcsPoints(DrawableDrawContext context, IList<Point3D> ocsPoints, Matrix4D transform, IList<Point2D> ucsPoints)
    {
        if (context.Viewport != null && context.Viewport.PerspectiveMode)
        {
            foreach (Point3D point in ocsPoints)
                ucsPoints.Add(transform.TransformTo2D(point));
        }
        else
        {
            foreach (Point3D point in ocsPoints)
                ucsPoints.Add(transform.Transform4x2(point));
        }
    }

    /// <summary>
    /// 3D variant. In perspective mode only a 2D result is produced and then cast back to a 3D
    /// point, so depth from the transform is not kept on that path.
    /// </summary>
    private static void ConvertOcsPointsToUcsPoints(DrawableDrawContext context, IList<Point3D> ocsPoints, Matrix4D transform, IList<Point3D> ucsPoints)
    {
        if (context.Viewport != null && context.Viewport.PerspectiveMode)
        {
            foreach (Point3D point in ocsPoints)
                ucsPoints.Add((Point3D)transform.TransformTo2D(point));
        }
        else
        {
            foreach (Point3D point in ocsPoints)
                ucsPoints.Add(transform.Transform4x3(point));
        }
    }

    /// <summary>
    /// Transforms the clipped polyline's points into LCS as 4D vectors held in ucsPointList4D,
    /// which is returned as ucsPolyline. It measures every piece into ucsLengths and fills
    /// dashVectorsUcs with per-unit directions. Legacy math measures the OCS points instead and
    /// takes the directions from the LCS images of OCS differences.
    /// </summary>
    private void CalcShapesAndLengthsPerspectiveProjection(DrawableDrawContext context, ClippedPolyline3D polyline, CoordSystem entityCS, out IList<Vector4D> ucsPolyline, IList<Vector4D> dashVectorsUcs, IList<double> ucsLengths, out double ucsTotalLength)
    {
        var ocsToLcs = entityCS.OcsToLcs.Matrix;

        ucsPolyline = ucsPointList4D;
        foreach (var point in polyline.Polyline)
            ucsPolyline.Add(ocsToLcs.TransformTo4D(point));

        if (context.UseLegacyMath2D)
        {
            ucsTotalLength = CalcShapesAndLengthsLegacy(context, polyline.Polyline, polyline.Polyline.Closed, entityCS, ucsLengths, dashVectorsUcs);
        }
        else
        {
            // The non-legacy path wraps the 4D points together with the original point types, so
            // clip intersections can be recognised while measuring.
            ucsTotalLength = CalcShapesAndLengthsWeights(context, new ClippedPolyline4D(new Polyline4D(polyline.Polyline.Closed, ucsPolyline), polyline.PointTypes, polyline.InsideTestResult),
                                                         dashVectorsUcs, ucsLengths);
        }
    }

    /// <summary>
    /// Measures the pieces of a clipped 4D polyline so that the pieces of one original segment add
    /// up to its unclipped length. Each original segment is found by skipping clip intersections
    /// and is measured once. Each piece gets the share found by projecting its 4D vector onto the
    /// segment's, so a segment of length 10 cut one fifth of the way along yields pieces of 2 and
    /// 8. dashVectorsUcs receives the original segment's unit direction for every piece.
    /// </summary>
    private static double CalcShapesAndLengthsWeights(DrawableDrawContext context, ClippedPolyline4D polyline, IList<Vector4D> dashVectorsUcs, IList<double> ucsLengths)
    {
        bool calculateLengthIn2D = NeedsSpecialConversion(context);
        bool closed = polyline.Polyline.Closed;
        int noOfPoints = polyline.Polyline.Count;
        int noOfLines = closed ? polyline.Polyline.Count : polyline.Polyline.Count - 1;
        int index = 0;
        // Point 0 may itself be a clip intersection, so the first original segment can start
        // earlier, wrapping around on a closed polyline.
        GetStartPoint(polyline, noOfPoints, index, out int startIndex, out Vector4D start);
        GetNextPoint(calculateLengthIn2D, polyline, noOfPoints, index, start, out int nextIndex, out Vector4D segment, out Vector4D direction, out double segmentLength);
        Vector4D first = polyline.Polyline[0];
        double ucsTotalLength = 0;
        for (; index < noOfLines; ++index)
        {
            Vector4D second = polyline.Polyline[(index + 1) % noOfPoints];
            // Reaching the end of the current original segment starts the next one at the current
            // point.
            if (index == nextIndex)
            {
                startIndex = nextIndex;
                start = first;
                GetNextPoint(calculateLengthIn2D, polyline, noOfPoints, index, start, out nextIndex, out segment, out direction, out segmentLength);
            }
            dashVectorsUcs.Add(direction);
            double lineLength;
            // A piece that spans a whole original segment, including the closing segment from the
            // last point back to point 0, takes the segment length directly instead of going
            // through the projection.
            if (nextIndex == startIndex + 1 || closed && nextIndex == 0 && startIndex == noOfPoints - 1)
            {
                lineLength = segmentLength;
            }
            else
            {
                // The dot products measure how far along the original segment each end of the
                // piece lies; their difference divided by the squared segment length is the
                // piece's fraction.
                lineLength = segmentLength * (Vector4D.DotProduct(second, segment) - Vector4D.DotProduct(first, segment)) / segment.GetLengthSquared();
            }
            ucsLengths.Add(lineLength);
            ucsTotalLength += lineLength;
            first = second;
        }
        return ucsTotalLength;
    }

    /// <summary>
    /// Decides whether lengths are measured in 2D. That happens only when a viewport exists, and
    /// then when perspective combines with paper-space line type scaling, when there is no current
    /// line type, or when the line type is not rendered in model space. The inner &amp;&amp; binds
    /// tighter than the ||s, and the viewport test guards all three alternatives.
    /// </summary>
    private static bool NeedsSpecialConversion(DrawableDrawContext context)
    {
        return context.Viewport != null && (context.Viewport.PerspectiveMode && context.Layout.PaperSpaceLinetypeScalingEnabled || context.LineType == null || !context.LineType.IsRenderedInModelSpace(context.Model));
    }

    /// <summary>
    /// Walks backward from index over points flagged IsClipIntersection (made by the clipper) to the real start of the original
    /// segment, wrapping to the last point. At most noOfPoints-2 steps are taken, so a fully
    /// flagged ring cannot loop forever.
    /// </summary>
    private static void GetStartPoint(ClippedPolyline4D polyline, int noOfPoints, int index, out int startValue, out Vector4D start)
    {
        startValue = index;
        for (var i = 2; i < noOfPoints; ++i)
        {
            var pt = polyline.PointTypes[startValue];
            // A point without the flag is an original vertex and ends the search.
            if ((pt & ClipPointType.IsClipIntersection) == 0)
                break;
            --startValue;
            if (startValue < 0)
                startValue = polyline.PointTypes.Count - 1;
        }
        start = polyline.Polyline[startValue];
    }

    /// <summary>
    /// Finds the end of the original segment that begins at start. It steps forward from index + 1,
    /// wrapping to 0, over points flagged as clip intersections, taking at most noOfPoints - 2
    /// steps. It returns the segment's 4D vector, its 2D or 3D length, and its unit direction.
    /// </summary>
    private static void GetNextPoint(bool calculateLengthIn2D, ClippedPolyline4D polyline, int noOfPoints, int index, Vector4D start, out int next, out Vector4D segment, out Vector4D direction, out double lineLength)
    {
        next = index + 1;
        if (next >= polyline.PointTypes.Count)
            next = 0;
        for (var i = 2; i < noOfPoints; ++i)
        {
            var pt = polyline.PointTypes[next];
            if ((pt & ClipPointType.IsClipIntersection) == 0)
                break;
            ++next;
            if (next >= polyline.PointTypes.Count)
                next = 0;
        }
        var end = polyline.Polyline[next];
        segment = end - start;
        lineLength = calculateLengthIn2D ? ((Point2D)end - (Point2D)start).GetLength() : ((Point3D)end - (Point3D)start).GetLength();
        // A zero-length segment gets a zero direction instead of causing a division by zero.
        direction = lineLength == 0 ? Vector4D.Zero : 1 / lineLength * segment;
    }

    /// <summary>
    /// Scales every pattern element and the pattern total by the current entity's line type scale,
    /// keeping the signs. In the walks, a positive length is a dash, a negative one a gap and zero
    /// a dot. With scale 2, elements 0.5, -0.25 and 0 become 1, -0.5 and 0.
    /// </summary>
    private static void GetTypeShapesAndLengths(DrawableDrawContext context, DxfLineType lineType, out double[] lineTypeElementLengths, out double lineTypeTotalLength)
    {
        var factor = context.CurrentEntity.GetLineTypeScale(context);
        lineTypeElementLengths = new double[lineType.Elements.Count];
        for (int i = 0; i < lineType.Elements.Count; ++i)
            lineTypeElementLengths[i] = lineType.Elements[i].Length * factor;
        lineTypeTotalLength = lineType.TotalLength * factor;
    }

    /// <summary>
    /// Decides how the pattern is laid along a line of ucsTotalLength. The outputs give the
    /// starting element's index, its signed length, and how much of it remains to be walked before
    /// the next element starts. Callers receive these three as elementIndex, element and remaining.
    /// On closed lines, lineTypeElementLengths may be rescaled in place.
    /// </summary>
    private static void CalculateRepetitionInfo(double ucsTotalLength, double[] lineTypeElementLengths, double lineTypeTotalLength, bool closed, out double numberOfRepetitions, out int lineTypeIndex, out double lineTypeIndexRemainingLength, out double lineTypeElementTargetAtEnd)
    {
        lineTypeIndex = 0;
        // Counts the whole repetitions that fit, with 0.001 of a pattern as tolerance, so 2.9995
        // patterns count as 3.
        numberOfRepetitions = System.Math.Floor((ucsTotalLength / lineTypeTotalLength) + 0.001);

        // A closed line has no ends to balance, so the pattern is stretched until it fits a whole
        // number of times.
        if (closed)
        {
            // Scale the length per repetition such that it fits precisely in the length of the line.
            if (numberOfRepetitions == 0)
            {
                // The line is shorter than one pattern, so the first element is made as long as
                // the whole line. Every later index is past a zero repetition count, so no further
                // element ever ends.
                lineTypeElementLengths[0] = ucsTotalLength;
                lineTypeIndexRemainingLength = ucsTotalLength;
                lineTypeElementTargetAtEnd = ucsTotalLength;
            }
            else
            {
                // For a line of 10 and a pattern of 3, three repetitions fit and every element is
                // stretched by 10 / 9, so the last repetition ends exactly where the line closes.
                var factor = ucsTotalLength / (numberOfRepetitions * lineTypeTotalLength);
                for (int i = 0; i < lineTypeElementLengths.Length; i++)
                    lineTypeElementLengths[i] *= factor;
                lineTypeIndexRemainingLength = lineTypeElementLengths[0];
                lineTypeElementTargetAtEnd = lineTypeIndexRemainingLength;
            }
        }
        else
        {
            // An open line centres the pattern. The leftover length is shared between the two ends
            // by shortening or lengthening the first element and letting the element after the
            // last repetition run to the end.
            lineTypeIndexRemainingLength = 0;
            lineTypeElementTargetAtEnd = 0;
            // remainder is the length left after the whole repetitions; because of the floor it
            // lies between about zero and one pattern length.
            var remainder = ucsTotalLength - (numberOfRepetitions * lineTypeTotalLength);
            var percentageOfLineTypeRepetition = 0.01 * lineTypeTotalLength;
            // When the leftover is within 1% of zero or of a whole pattern, the first element is
            // walked for half its length, and the endless element at the far end supplies the
            // other half. For a line of 9 with dash 2 and gap 1, the line starts with a dash of 1
            // and ends with a dash of 1.
            if (MathUtil.AreApproxEqual(0, remainder, percentageOfLineTypeRepetition) ||
                MathUtil.AreApproxEqual(lineTypeTotalLength, remainder, percentageOfLineTypeRepetition))
            {
                lineTypeIndexRemainingLength = lineTypeElementLengths[lineTypeIndex];
                lineTypeElementTargetAtEnd = 0.5 * System.Math.Abs(lineTypeIndexRemainingLength);
            }
            else
            {
                // Otherwise leading dots are skipped and the first nonzero element absorbs half of
                // the leftover. For a line of 10 with dash 2 and gap 1, the leftover is 1, so the
                // first dash runs 0.5 × (2 + 1) = 1.5, and after three repetitions the endless
                // final dash also covers 1.5.
                bool lastOneWasZero = false;
                while (lineTypeIndex < lineTypeElementLengths.Length)
                {
                    var value = lineTypeElementLengths[lineTypeIndex];
                    if (value == 0)
                        lastOneWasZero = true;
                    else
                    {
                        lineTypeIndexRemainingLength = value;
                        // A gap that follows a dot is walked for only half the leftover. The index
                        // steps back onto the dot, so the next advance lands on the gap and walks
                        // it at full length.
                        if (value < 0 && lastOneWasZero)
                        {
                            lineTypeElementTargetAtEnd = 0.5 * remainder;
                            --lineTypeIndex;
                            break;
                        }
                        lineTypeElementTargetAtEnd = 0.5 * (System.Math.Abs(value) + remainder);
                        break;
                    }
                    ++lineTypeIndex;
                }
            }
        }
    }

    /// <summary>
    /// Returns the signed length of pattern element index, where index counts across repetitions.
    /// Within count whole repetitions the values cycle through the pattern. Past them, a positive
    /// element becomes double.MaxValue and any other element, dots included, becomes
    /// double.MinValue. The absolute value of either never runs out, so the last walked element
    /// covers the rest of the line.
    /// </summary>
    private static double GetLineTypeElement(double[] lineTypeElements, int index, int count)
    {
        var totalCount = count * lineTypeElements.Length;
        // The index right after the last whole repetition returns 0 when the pattern starts with a
        // dot, so the line can end with that dot before the endless element takes over.
        if (index == totalCount && lineTypeElements[0] == 0)
        {
            return 0;
        }
        // With count 0, every index is past the end, so a line shorter than one pattern walks only
        // its first element.
        if (index >= totalCount)
        {
            if (lineTypeElements[index % lineTypeElements.Length] > 0)
                return double.MaxValue;

            return double.MinValue;
        }
        return lineTypeElements[index % lineTypeElements.Length];
    }

    /// <summary>
    /// Draws the collected dash as one open polyline and empties the buffer. The walks check for an
    /// empty buffer to know when the next dash needs its start point.
    /// </summary>
    private void DrawDashedLine(IDrawer2D drawer)
    {
        drawer.DrawLines(dashPolylineUcs, false);
        dashPolylineUcs.Clear();
    }

    /// <summary>
    /// Draws the bottom dash, its copy shifted by the extrusion, and one connecting line per vertex
    /// pair. Both buffers must hold the same number of points, which the walks add in pairs.
    /// </summary>
    private void DrawExtrudedDashedLine(IDrawer2D drawer)
    {
        drawer.DrawLines(dashPolylineUcs, false);
        drawer.DrawLines(erasePolylineUcs, false);
        for (int i = 0, count = dashPolylineUcs.Count; i < count; i++)
            drawer.DrawLine(dashPolylineUcs[i], erasePolylineUcs[i]);
        dashPolylineUcs.Clear();
        erasePolylineUcs.Clear();
    }

    /// <summary>
    /// Flattens each shape instance once with RelativeShapeFlattenEpsilon and caches the result.
    /// Entries live as long as the renderer, so later changes to the epsilon do not reach shapes
    /// already cached.
    /// </summary>
    private Polyline2DCollection GetFlattenedShape(DrawableDrawContext context, QUAVIRA.Math.Geometry.IShape2D shape)
    {
        if (!fillableShapeFlattenCache.TryGetValue(shape, out var flattenedShape))
        {
            flattenedShape = ShapeTool.GetFlattened(shape, context.Config.RelativeShapeFlattenEpsilon);
            fillableShapeFlattenCache.Add(shape, flattenedShape);
        }
        return flattenedShape;
    }

    /// <summary>
    /// Returns the current entity's normal carried into WCS and made unit length; the WCS walks use
    /// it as the vertical axis of placed shapes.
    /// </summary>
    private static Vector3D GetLocalVerticalAxis(DrawableDrawContext context)
    {
        return context.CurrentCoordSystem.OcsToWcs.Matrix.Transform(context.CurrentEntity.GetNormal()).GetUnit();
    }

    /// <summary>
    /// Returns the entity normal carried into the coordSystemContext frame and made unit length;
    /// the geometry walks use it as the vertical axis of placed shapes.
    /// </summary>
    private static Vector3D GetLocalHorizontalAxis(DrawableDrawContext context, CoordSystemContext coordSystemContext)
    {
        return coordSystemContext.OcsToContextCs.Transform(context.CurrentEntity.GetNormal()).GetUnit();
    }

    private void DebugBreakPoint()
    {
    }

    /// <summary>
    /// Draws a shape element as a prism. Each flattened point is mapped once through transform and
    /// once through extrudedTransform, and a line joins the two images.
    /// </summary>
    private void AddElement(DrawableDrawContext context, IDrawer2D drawer, DxfLineType lineType, Vector3D zAxis, Matrix4D transform, Matrix4D extrudedTransform, int lineTypeIndex, Point3D location, Vector3D direction)
    {
        var element = lineType.Elements[lineTypeIndex % lineType.Elements.Count];
        if (element.IsShape)
        {
            var shape = element.GetExtendedShape(context.Model);
            if (shape != null)
            {
                Matrix4D elementTransform = GetElementTransform(context, zAxis, location, direction, element);
                Matrix4D shapeTransform = transform * elementTransform;
                Matrix4D extrudedShapeTransform = extrudedTransform * elementTransform;
                Polyline2DCollection flattenedShape = GetFlattenedShape(context, shape.Shape);
                // Filled shapes collect their closed rings at both ends and fill each end with the
                // alternate rule; rings that are not closed are drawn as two open polylines.
                if (shape.Filled)
                {
                    foreach (Polyline2D polyline in flattenedShape)
                    {
                        // Each ring needs new lists, because closed rings stay referenced in
                        // polyPoints and polyPointsIntervalEnd until the fills run.
                        var bottom = new QuickList<Point2D>();
                        var top = new QuickList<Point2D>();
                        foreach (Point2D point in polyline)
                        {
                            Point2D bottomPoint = shapeTransform.Transform(point);
                            Point2D topPoint = extrudedShapeTransform.Transform(point);
                            drawer.DrawLine(bottomPoint, topPoint);
                            bottom.Add(bottomPoint);
                            top.Add(topPoint);
                        }
                        if (polyline.Closed)
                        {
                            polyPoints.Add(bottom);
                            polyPointsIntervalEnd.Add(top);
                        }
                        else
                        {
                            drawer.DrawLines(bottom, false);
                            drawer.DrawLines(top, false);
                        }
                    }
                    if (polyPoints.Count > 0)
                    {
                        drawer.FillPath(polyPoints, FillMode.Alternate);
                        drawer.FillPath(polyPointsIntervalEnd, FillMode.Alternate);
                    }
                    // Both ring lists are instance fields and are emptied for the next shape.
                    polyPoints.Clear();
                    polyPointsIntervalEnd.Clear();
                    return;
                }
                foreach (Polyline2D polyline in flattenedShape)
                {
                    // Outline shapes reuse two scratch lists for every ring, because each ring is
                    // drawn and cleared before the next one starts.
                    List<Point2D> bottom = ucsPointList;
                    List<Point2D> top = ucsPointListAnticipated;
                    foreach (Point2D point in polyline)
                    {
                        Point2D bottomPoint = shapeTransform.Transform(point);
                        Point2D topPoint = extrudedShapeTransform.Transform(point);
                        drawer.DrawLine(bottomPoint, topPoint);
                        bottom.Add(bottomPoint);
                        top.Add(topPoint);
                    }
                    drawer.DrawLines(bottom, polyline.Closed);
                    drawer.DrawLines(top, polyline.Closed);
                    bottom.Clear();
                    top.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Moves a finished extruded dash into polylineSet: the bottom and top polylines plus one
    /// two-point connector per vertex. Fresh polylines replace the references because the set keeps
    /// the ones just added. bottom and top must have equal counts.
    /// </summary>
    private void FlushExtrudedPolylines(PolylineSet polylineSet, ref Polyline3D bottom, ref Polyline3D top)
    {
        polylineSet.Polylines.Add(bottom);
        polylineSet.Polylines.Add(top);
        for (int i = 0, count = bottom.Count; i < count; i++)
        {
            polylineSet.Polylines.Add(new Polyline3D(new Point3D[] { bottom[i], top[i] }));
        }
        bottom = new Polyline3D();
        top = new Polyline3D();
    }

    /// <summary>
    /// Emits a shape element as one PolylineSet of 3D polylines. The bottom rings are placed by the
    /// element's frame, the top rings are shifted by extrusion, and each point gets a connector.
    /// The set carries the shape's filled flag with the alternate fill mode.
    /// </summary>
    private void AddElement(DrawableDrawContext context, Action<PolylineSet> addPolylineSet, CoordSystem entityCS, DxfLineType lineType, Vector3D zAxis, Vector3D extrusion, int lineTypeIndex, Point3D location, Vector3D direction)
    {
        var element = lineType.Elements[lineTypeIndex % lineType.Elements.Count];
        if (element.IsShape)
        {
            var shape = element.GetExtendedShape(context.Model);
            if (shape != null)
            {
                Matrix4D elementTransform = GetElementTransform(context, zAxis, location, direction, element, entityCS);
                Polyline2DCollection flattenedShape = GetFlattenedShape(context, shape.Shape);
                PolylineSet polylineSet = new PolylineSet { IsFilled = shape.Filled, FillMode = FillMode.Alternate };
                foreach (Polyline2D polyline in flattenedShape)
                {
                    // Empty rings are skipped, so no zero-point polylines enter the set.
                    if (polyline.Count > 0)
                    {
                        Polyline3D bottom = new Polyline3D(polyline.Count, polyline.Closed);
                        Polyline3D top = new Polyline3D(polyline.Count, polyline.Closed);
                        foreach (Point2D point in polyline)
                        {
                            Point3D bottomPoint = elementTransform.TransformTo3D(point);
                            Point3D topPoint = bottomPoint + extrusion;
                            polylineSet.Polylines.Add(new Polyline3D(new Point3D[] { bottomPoint, topPoint }));
                            bottom.Add(bottomPoint);
                            top.Add(topPoint);
                        }
                        polylineSet.Polylines.Add(bottom);
                        polylineSet.Polylines.Add(top);
                    }
                }
                addPolylineSet(polylineSet);
            }
        }
    }

    [Obsolete("Do not use this method, use the 4D version instead.")]
    public void DrawPolylineObsolete(DrawableDrawContext context, IDrawer2D drawer, IList<Point3D> ocsPolyline, bool closed, Vector3D extrusion, DxfLineType lineType)
    {
        throw new Exception(StringLookup.GetString(97603));
    }

    [Obsolete("Do not use this method, use the 4D version instead.")]
    public void DrawPolylineToShapesObsolete(DrawableDrawContext context, Action<PolylineSet> addPolylineSet, CoordSystemContext coordSystemContext, CoordSystem entityCS, IList<Point3D> polyline, bool closed, Vector3D extrusion, DxfLineType lineType)
    {
        throw new Exception(StringLookup.GetString(97567));
    }

    /// <summary>
    /// Draws the pattern along an OCS polyline as an extruded band in DCS. Each dash is drawn at
    /// its position and again shifted by the extrusion, joined by connectors; each dot becomes a
    /// single connector. Lengths come from CalcLengths in LCS or WCS, while cuts are made in DCS by
    /// the same fraction of the segment.
    /// </summary>
    public void DrawDashedPolyline(DrawableDrawContext context, IDrawer2D drawer, IList<Point3D> ocsPolyline, bool closed, Vector3D extrusion, DxfLineType lineType, out bool nbTooLong)
    {
        nbTooLong = false;
        // An empty pattern draws nothing and leaves nbTooLong false.
        if (lineType.Elements.Count == 0)
        {
            return;
        }
        double totalLength = CalcLengths(context, ocsPolyline, closed, context.CurrentCoordSystem);
        Matrix4D ocsToDcs = context.CurrentCoordSystem.OcsToDcs;
        // The extrusion is transformed once and then added to every DCS point to form its top
        // copy.
        Vector4D extrusionDcs = ocsToDcs.TransformTo4D(extrusion);
        GetTypeShapesAndLengths(context, lineType, out double[] elementLengths, out double lineTypeTotalLength);
        // elementIndex, element and remaining are the walk state: the position in the pattern
        // across repetitions, the signed length of the current element, and how much of it is
        // still to be walked.
        CalculateRepetitionInfo(totalLength, elementLengths, lineTypeTotalLength, closed, out double repetitions, out int elementIndex, out double element, out double remaining);
        // Too many repetitions draws nothing here and reports the case through nbTooLong.
        if (repetitions > context.Config.MaxLineTypeRepeatCount)
        {
            nbTooLong = true;
        }
        else
        {
            // The number of whole repetitions; after this many, GetLineTypeElement switches to the
            // endless element.
            int repetitionCount = (int)repetitions;
            int pointIndex = 0;
            int segmentIndex = 0;
            Vector4D start = ocsToDcs.TransformTo4D(ocsPolyline[pointIndex]);
            Vector4D startTop = start + extrusionDcs;
            // A closed polyline needs a second pass for the segment from the last point back to
            // point 0. Pass 1 restarts at index 0, handles that one segment and breaks.
            int passes = closed ? 2 : 1;
            for (int pass = 0; pass < passes; pass++)
            {
                if (pass == 1)
                {
                    pointIndex = -1;
                }
                pointIndex++;
                for (; pointIndex < ocsPolyline.Count; pointIndex++)
                {
                    // dashLengths holds one entry per segment, in order. A zero-length segment is
                    // skipped entirely, and start and the pattern position stay where they are.
                    double segmentLength = dashLengths[segmentIndex % dashLengths.Count];
                    if (segmentLength != 0)
                    {
                        Vector4D end = ocsToDcs.TransformTo4D(ocsPolyline[pointIndex]);
                        Vector4D endTop = end + extrusionDcs;
                        double todo = segmentLength;
                        // The current element lasts beyond this segment. A dash extends its
                        // polyline to the end point, a gap or dot adds nothing, and the element's
                        // remaining length shrinks by the segment length.
                        if (todo <= remaining)
                        {
                            if (element > 0)
                            {
                                // An empty buffer means a new dash starts here, so its start point
                                // and that point's top copy are added first.
                                if (dashPolylineUcs.Count == 0)
                                {
                                    dashPolylineUcs.Add(start.ToPoint2D());
                                    erasePolylineUcs.Add(startTop.ToPoint2D());
                                }
                                dashPolylineUcs.Add(end.ToPoint2D());
                                erasePolylineUcs.Add(endTop.ToPoint2D());
                            }
                            // remaining may reach exactly zero here; the check after the segment
                            // then moves to the next element.
                            remaining -= todo;
                        }
                        else
                        {
                            // Otherwise the segment is cut at every element boundary inside it.
                            // position is the measured distance from the segment start to the next
                            // boundary.
                            Vector4D dashStart = start;
                            Vector4D dashStartTop = startTop;
                            // Dividing the DCS vector by the measured length maps a measured
                            // distance to the same fraction of the DCS segment. For a segment
                            // measured as 4 with a boundary at 1, the cut lies a quarter of the
                            // way along.
                            Vector4D step = (end - start) / segmentLength;
                            double position = remaining;
                            while (todo > 0)
                            {
                                // The current element reaches past the segment end, so the rest of
                                // the segment belongs to it and this segment is finished.
                                if (remaining >= todo)
                                {
                                    if (element > 0)
                                    {
                                        if (dashPolylineUcs.Count == 0)
                                        {
                                            dashPolylineUcs.Add(dashStart.ToPoint2D());
                                            erasePolylineUcs.Add(dashStartTop.ToPoint2D());
                                        }
                                        dashPolylineUcs.Add(end.ToPoint2D());
                                        erasePolylineUcs.Add(endTop.ToPoint2D());
                                    }
                                    remaining -= todo;
                                    break;
                                }
                                // The boundary lies inside the segment, so the current element
                                // ends at this cut.
                                Vector4D dashEnd = start + position * step;
                                Vector4D dashEndTop = startTop + position * step;
                                if (element > 0)
                                {
                                    if (dashPolylineUcs.Count == 0)
                                    {
                                        dashPolylineUcs.Add(dashStart.ToPoint2D());
                                        erasePolylineUcs.Add(dashStartTop.ToPoint2D());
                                    }
                                    dashPolylineUcs.Add(dashEnd.ToPoint2D());
                                    erasePolylineUcs.Add(dashEndTop.ToPoint2D());
                                    // A dash ending inside a segment is complete and is drawn now,
                                    // so the next dash starts a new polyline.
                                    DrawExtrudedDashedLine(drawer);
                                }
                                dashStart = dashEnd;
                                dashStartTop = dashEndTop;
                                todo -= remaining;
                                elementIndex++;
                                // Once the whole repetitions are used up, GetLineTypeElement
                                // returns the endless element, so the loop cannot run out of
                                // elements.
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                // Each dot at this boundary is drawn as a connector between the
                                // bottom and top copies; consecutive dots all land on the same
                                // point.
                                while (element == 0)
                                {
                                    drawer.DrawLine(dashStart.ToPoint2D(), dashStartTop.ToPoint2D());
                                    elementIndex++;
                                    element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                }
                                // Gaps are negative, so the absolute value is the length still to
                                // walk, and position moves on to the next boundary.
                                remaining = System.Math.Abs(element);
                                position += remaining;
                            }
                        }
                        // The end point becomes the next segment's start even when a dash
                        // continues through it, so dashes stay connected across corners.
                        start = end;
                        startTop = endTop;
                        // The element ended exactly at the vertex, so the next element starts
                        // here. A single following dot is drawn at the vertex before moving on.
                        if (remaining <= 0)
                        {
                            elementIndex++;
                            element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                            if (element == 0)
                            {
                                drawer.DrawLine(start.ToPoint2D(), startTop.ToPoint2D());
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                            }
                            remaining = System.Math.Abs(element);
                        }
                    }
                    // segmentIndex advances for skipped segments too, so it stays aligned with
                    // dashLengths.
                    segmentIndex++;
                    if (pass == 1)
                    {
                        break;
                    }
                }
            }
        }
        // Draws a dash that is still open at the end of the line, then empties the shared length
        // buffer, even when nothing was drawn.
        if (dashPolylineUcs.Count > 0)
        {
            DrawExtrudedDashedLine(drawer);
        }
        dashLengths.Clear();
        DebugBreakPoint();
    }

    /// <summary>
    /// Same walk as DrawDashedPolyline, but in the polyline's own coordinates and producing 3D
    /// polylines instead of drawing. Each dash becomes bottom, top and connector polylines in one
    /// PolylineSet, and each dot a single connector. The set is handed to addPolylineSet once, at
    /// the end.
    /// </summary>
    public void DrawDashedPolylineToShapes(DrawableDrawContext context, Action<PolylineSet> addPolylineSet, CoordSystemContext coordSystemContext, CoordSystem entityCS, IList<Point3D> polyline, bool closed, Vector3D extrusion, DxfLineType lineType, out bool nbTooLong)
    {
        nbTooLong = false;
        if (lineType.Elements.Count == 0)
        {
            return;
        }
        // Lengths are measured with entityCS, not with the context's current coordinate system.
        double totalLength = CalcLengths(context, polyline, closed, entityCS);
        GetTypeShapesAndLengths(context, lineType, out double[] elementLengths, out double lineTypeTotalLength);
        CalculateRepetitionInfo(totalLength, elementLengths, lineTypeTotalLength, closed, out double repetitions, out int elementIndex, out double element, out double remaining);
        if (repetitions > context.Config.MaxLineTypeRepeatCount)
        {
            // Too many repetitions produces no set at all.
            nbTooLong = true;
        }
        else
        {
            int repetitionCount = (int)repetitions;
            PolylineSet polylineSet = new PolylineSet();
            Polyline3D dash = new Polyline3D();
            Polyline3D dashTop = new Polyline3D();
            int pointIndex = 0;
            int segmentIndex = 0;
            // Points are used as given, and the extrusion is added to them directly to form the
            // top copies.
            Point3D start = polyline[pointIndex];
            int passes = closed ? 2 : 1;
            for (int pass = 0; pass < passes; pass++)
            {
                if (pass == 1)
                {
                    pointIndex = -1;
                }
                pointIndex++;
                for (; pointIndex < polyline.Count; pointIndex++)
                {
                    double segmentLength = dashLengths[segmentIndex % dashLengths.Count];
                    if (segmentLength != 0)
                    {
                        Point3D end = polyline[pointIndex];
                        double todo = segmentLength;
                        // The whole segment lies inside the current element, so a dash grows by
                        // the end point and its extruded copy.
                        if (todo <= remaining)
                        {
                            if (element > 0)
                            {
                                if (dash.Count == 0)
                                {
                                    dash.Add(start);
                                    dashTop.Add(start + extrusion);
                                }
                                dash.Add(end);
                                dashTop.Add(end + extrusion);
                            }
                            remaining -= todo;
                        }
                        else
                        {
                            // step is the 3D offset per unit of measured length, so a cut at
                            // distance position lies at start + position × step.
                            Vector3D step = (end - start) / segmentLength;
                            Point3D dashStart = start;
                            double position = remaining;
                            while (todo > 0)
                            {
                                if (remaining >= todo)
                                {
                                    if (element > 0)
                                    {
                                        if (dash.Count == 0)
                                        {
                                            dash.Add(dashStart);
                                            dashTop.Add(dashStart + extrusion);
                                        }
                                        dash.Add(end);
                                        dashTop.Add(end + extrusion);
                                    }
                                    remaining -= todo;
                                    break;
                                }
                                Point3D dashEnd = start + position * step;
                                if (element > 0)
                                {
                                    if (dash.Count == 0)
                                    {
                                        dash.Add(dashStart);
                                        dashTop.Add(dashStart + extrusion);
                                    }
                                    dash.Add(dashEnd);
                                    dashTop.Add(dashEnd + extrusion);
                                    // The finished dash moves into the set, and
                                    // FlushExtrudedPolylines replaces dash and dashTop with fresh
                                    // polylines.
                                    FlushExtrudedPolylines(polylineSet, ref dash, ref dashTop);
                                }
                                dashStart = dashEnd;
                                todo -= remaining;
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                while (element == 0)
                                {
                                    // A dot becomes a line from the cut point to its extruded
                                    // copy.
                                    polylineSet.Polylines.Add(new Polyline3D(new Point3D[] { dashStart, dashStart + extrusion }));
                                    elementIndex++;
                                    element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                }
                                remaining = System.Math.Abs(element);
                                position += remaining;
                            }
                        }
                        start = end;
                        // An element that ended exactly at this point gives way to the next one; a
                        // dot here becomes a connector at the point.
                        if (remaining <= 0)
                        {
                            elementIndex++;
                            element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                            if (element == 0)
                            {
                                polylineSet.Polylines.Add(new Polyline3D(new Point3D[] { start, start + extrusion }));
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                            }
                            remaining = System.Math.Abs(element);
                        }
                    }
                    segmentIndex++;
                    if (pass == 1)
                    {
                        break;
                    }
                }
            }
            // A dash still open at the last point is flushed, so the set holds every dash.
            if (dash.Count > 0)
            {
                FlushExtrudedPolylines(polylineSet, ref dash, ref dashTop);
            }
            // The set is passed on only if it holds at least one polyline.
            if (polylineSet.Polylines.Count > 0)
            {
                addPolylineSet(polylineSet);
            }
        }
        dashLengths.Clear();
        DebugBreakPoint();
    }

    /// <summary>
    /// Extruded walk like DrawDashedPolyline that also draws shape elements as prisms. Dash points
    /// are tracked in DCS for drawing and in WCS for placing shapes, both advanced from the same
    /// measured position. Each shape is drawn through wcsToDcs and again through a copy shifted by
    /// the extrusion in WCS.
    /// </summary>
    public void DrawDashedPolylineWithShapes(DrawableDrawContext context, IDrawer2D drawer, IList<Point3D> ocsPolyline, bool closed, Vector3D extrusion, DxfLineType lineType, out bool nbTooLong)
    {
        nbTooLong = false;
        if (lineType.Elements.Count == 0)
        {
            return;
        }
        // Two projections are kept: OCS to WCS for placing shapes and WCS to DCS for drawing.
        Matrix4D ocsToWcs = context.CurrentCoordSystem.OcsToWcs.Matrix;
        Matrix4D wcsToDcs = context.WcsToDcs;
        double totalLength = CalcLengths(context, ocsPolyline, closed, context.CurrentCoordSystem);
        Vector3D verticalAxis = GetLocalVerticalAxis(context);
        Matrix4D ocsToDcs = context.CurrentCoordSystem.OcsToDcs;
        // The extruded projection first moves a WCS point by the extrusion, carried into WCS, and
        // then projects it.
        Matrix4D extrudedWcsToDcs = wcsToDcs * Transformation4D.Translation(ocsToWcs.Transform(extrusion));
        Vector4D extrusionDcs = ocsToDcs.TransformTo4D(extrusion);
        GetTypeShapesAndLengths(context, lineType, out double[] elementLengths, out double lineTypeTotalLength);
        CalculateRepetitionInfo(totalLength, elementLengths, lineTypeTotalLength, closed, out double repetitions, out int elementIndex, out double element, out double remaining);
        if (repetitions > context.Config.MaxLineTypeRepeatCount)
        {
            nbTooLong = true;
        }
        else
        {
            int repetitionCount = (int)repetitions;
            int pointIndex = 0;
            int segmentIndex = 0;
            // The start point is tracked both in WCS and in 4D DCS, and both advance together at
            // every vertex.
            Point3D startWcs = ocsToWcs.Transform(ocsPolyline[pointIndex]);
            Vector4D start = wcsToDcs.TransformTo4D(startWcs);
            Vector4D startTop = start + extrusionDcs;
            int passes = closed ? 2 : 1;
            for (int pass = 0; pass < passes; pass++)
            {
                if (pass == 1)
                {
                    pointIndex = -1;
                }
                pointIndex++;
                for (; pointIndex < ocsPolyline.Count; pointIndex++)
                {
                    double segmentLength = dashLengths[segmentIndex % dashLengths.Count];
                    if (segmentLength != 0)
                    {
                        Point3D endWcs = ocsToWcs.Transform(ocsPolyline[pointIndex]);
                        Vector4D end = wcsToDcs.TransformTo4D(endWcs);
                        Vector4D endTop = end + extrusionDcs;
                        double todo = segmentLength;
                        Vector3D segmentWcs = endWcs - startWcs;
                        // Shapes are oriented along the WCS segment direction, with the entity
                        // normal as their vertical.
                        Vector3D direction = segmentWcs.GetUnit();
                        // WCS offset per unit of measured length, so a shape lands at the same
                        // distance as the matching DCS cut.
                        Vector3D stepWcs = segmentWcs / segmentLength;
                        if (todo <= remaining)
                        {
                            if (element > 0)
                            {
                                if (dashPolylineUcs.Count == 0)
                                {
                                    dashPolylineUcs.Add(start.ToPoint2D());
                                    erasePolylineUcs.Add(startTop.ToPoint2D());
                                }
                                dashPolylineUcs.Add(end.ToPoint2D());
                                erasePolylineUcs.Add(endTop.ToPoint2D());
                            }
                            remaining -= todo;
                        }
                        else
                        {
                            Vector4D dashStart = start;
                            Vector4D dashStartTop = startTop;
                            // DCS offset per unit of measured length, matching stepWcs so that
                            // dash ends and shapes use the same fraction.
                            Vector4D step = (end - start) / segmentLength;
                            double position = remaining;
                            while (todo > 0)
                            {
                                if (remaining >= todo)
                                {
                                    if (element > 0)
                                    {
                                        if (dashPolylineUcs.Count == 0)
                                        {
                                            dashPolylineUcs.Add(dashStart.ToPoint2D());
                                            erasePolylineUcs.Add(dashStartTop.ToPoint2D());
                                        }
                                        dashPolylineUcs.Add(end.ToPoint2D());
                                        erasePolylineUcs.Add(endTop.ToPoint2D());
                                    }
                                    // A shape is placed where its element ends. An element that
                                    // ends at the segment end, within tolerance, therefore has its
                                    // shape drawn at the end point here.
                                    if (MathUtil.AreApproxEqual(remaining, todo))
                                    {
                                        AddElement(context, drawer, lineType, verticalAxis, wcsToDcs, extrudedWcsToDcs, elementIndex, endWcs, direction);
                                    }
                                    remaining -= todo;
                                    break;
                                }
                                Vector4D dashEnd = start + position * step;
                                Vector4D dashEndTop = startTop + position * step;
                                if (element > 0)
                                {
                                    if (dashPolylineUcs.Count == 0)
                                    {
                                        dashPolylineUcs.Add(dashStart.ToPoint2D());
                                        erasePolylineUcs.Add(dashStartTop.ToPoint2D());
                                    }
                                    dashPolylineUcs.Add(dashEnd.ToPoint2D());
                                    erasePolylineUcs.Add(dashEndTop.ToPoint2D());
                                    DrawExtrudedDashedLine(drawer);
                                }
                                // The shape location is the WCS point at the same measured
                                // distance as this cut.
                                Point3D shapeLocation = startWcs + position * stepWcs;
                                dashStart = dashEnd;
                                dashStartTop = dashEndTop;
                                todo -= remaining;
                                // Draws the shape of the element that just ended at its end point,
                                // before the index moves on.
                                AddElement(context, drawer, lineType, verticalAxis, wcsToDcs, extrudedWcsToDcs, elementIndex, shapeLocation, direction);
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                while (element == 0)
                                {
                                    drawer.DrawLine(dashStart.ToPoint2D(), dashStartTop.ToPoint2D());
                                    // Dot elements at the same boundary may carry shapes too; all
                                    // of them are placed at the same location.
                                    AddElement(context, drawer, lineType, verticalAxis, wcsToDcs, extrudedWcsToDcs, elementIndex, shapeLocation, direction);
                                    elementIndex++;
                                    element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                }
                                remaining = System.Math.Abs(element);
                                position += remaining;
                            }
                        }
                        // The WCS and DCS starts move to the end point together.
                        startWcs = endWcs;
                        start = end;
                        startTop = endTop;
                        if (remaining <= 0)
                        {
                            elementIndex++;
                            element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                            if (element == 0)
                            {
                                drawer.DrawLine(start.ToPoint2D(), startTop.ToPoint2D());
                                // A dot that follows an element ending on the vertex gets its
                                // shape placed at the vertex, oriented along the segment just
                                // walked.
                                AddElement(context, drawer, lineType, verticalAxis, wcsToDcs, extrudedWcsToDcs, elementIndex, startWcs, direction);
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                            }
                            remaining = System.Math.Abs(element);
                        }
                    }
                    segmentIndex++;
                    if (pass == 1)
                    {
                        break;
                    }
                }
            }
        }
        // Draws a dash still open at the end, then empties the length buffer.
        if (dashPolylineUcs.Count > 0)
        {
            DrawExtrudedDashedLine(drawer);
        }
        dashLengths.Clear();
        DebugBreakPoint();
    }

    /// <summary>
    /// Geometry counterpart of DrawDashedPolylineWithShapes. Dashes are gathered as extruded 3D
    /// polylines in one PolylineSet, while each shape is emitted as its own set through
    /// addPolylineSet as soon as it is placed, so shape sets reach the callback before the dash
    /// set.
    /// </summary>
    public void DrawDashedPolylineGeometry(DrawableDrawContext context, Action<PolylineSet> addPolylineSet, CoordSystemContext coordSystemContext, CoordSystem entityCS, IList<Point3D> polyline, bool closed, Vector3D extrusion, DxfLineType lineType, out bool nbTooLong)
    {
        nbTooLong = false;
        if (lineType.Elements.Count == 0)
        {
            return;
        }
        double totalLength = CalcLengths(context, polyline, closed, entityCS);
        // The entity normal in the coordSystemContext frame serves as the shapes' vertical axis.
        Vector3D verticalAxis = GetLocalHorizontalAxis(context, coordSystemContext);
        GetTypeShapesAndLengths(context, lineType, out double[] elementLengths, out double lineTypeTotalLength);
        CalculateRepetitionInfo(totalLength, elementLengths, lineTypeTotalLength, closed, out double repetitions, out int elementIndex, out double element, out double remaining);
        if (repetitions > context.Config.MaxLineTypeRepeatCount)
        {
            nbTooLong = true;
        }
        else
        {
            int repetitionCount = (int)repetitions;
            PolylineSet polylineSet = new PolylineSet();
            Polyline3D dash = new Polyline3D();
            Polyline3D dashTop = new Polyline3D();
            int pointIndex = 0;
            int segmentIndex = 0;
            Point3D start = polyline[pointIndex];
            int passes = closed ? 2 : 1;
            for (int pass = 0; pass < passes; pass++)
            {
                if (pass == 1)
                {
                    pointIndex = -1;
                }
                pointIndex++;
                for (; pointIndex < polyline.Count; pointIndex++)
                {
                    double segmentLength = dashLengths[segmentIndex % dashLengths.Count];
                    if (segmentLength != 0)
                    {
                        Point3D end = polyline[pointIndex];
                        double todo = segmentLength;
                        Vector3D segment = end - start;
                        Vector3D direction = segment.GetUnit();
                        // 3D offset per unit of measured length; cuts and shapes sit at start +
                        // position × step.
                        Vector3D step = segment / segmentLength;
                        if (todo <= remaining)
                        {
                            if (element > 0)
                            {
                                if (dash.Count == 0)
                                {
                                    dash.Add(start);
                                    dashTop.Add(start + extrusion);
                                }
                                dash.Add(end);
                                dashTop.Add(end + extrusion);
                            }
                            remaining -= todo;
                        }
                        else
                        {
                            Point3D dashStart = start;
                            double position = remaining;
                            while (todo > 0)
                            {
                                if (remaining >= todo)
                                {
                                    if (element > 0)
                                    {
                                        if (dash.Count == 0)
                                        {
                                            dash.Add(dashStart);
                                            dashTop.Add(dashStart + extrusion);
                                        }
                                        dash.Add(end);
                                        dashTop.Add(end + extrusion);
                                    }
                                    // The element ends at the segment end within tolerance, so its
                                    // shape is emitted at the end point.
                                    if (MathUtil.AreApproxEqual(remaining, todo))
                                    {
                                        AddElement(context, addPolylineSet, entityCS, lineType, verticalAxis, extrusion, elementIndex, end, direction);
                                    }
                                    remaining -= todo;
                                    break;
                                }
                                Point3D dashEnd = start + position * step;
                                if (element > 0)
                                {
                                    if (dash.Count == 0)
                                    {
                                        dash.Add(dashStart);
                                        dashTop.Add(dashStart + extrusion);
                                    }
                                    dash.Add(dashEnd);
                                    dashTop.Add(dashEnd + extrusion);
                                    // The finished dash goes into the set, and fresh polylines
                                    // start the next one.
                                    FlushExtrudedPolylines(polylineSet, ref dash, ref dashTop);
                                }
                                dashStart = dashEnd;
                                todo -= remaining;
                                // Emits the shape of the element that ends at this cut, at the cut
                                // point.
                                AddElement(context, addPolylineSet, entityCS, lineType, verticalAxis, extrusion, elementIndex, dashStart, direction);
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                while (element == 0)
                                {
                                    polylineSet.Polylines.Add(new Polyline3D(new Point3D[] { dashStart, dashStart + extrusion }));
                                    AddElement(context, addPolylineSet, entityCS, lineType, verticalAxis, extrusion, elementIndex, dashStart, direction);
                                    elementIndex++;
                                    element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                }
                                remaining = System.Math.Abs(element);
                                position += remaining;
                            }
                        }
                        start = end;
                        if (remaining <= 0)
                        {
                            elementIndex++;
                            element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                            if (element == 0)
                            {
                                // A dot at the vertex becomes a connector and, if it carries a
                                // shape, an extruded shape set.
                                polylineSet.Polylines.Add(new Polyline3D(new Point3D[] { start, start + extrusion }));
                                AddElement(context, addPolylineSet, entityCS, lineType, verticalAxis, extrusion, elementIndex, start, direction);
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                            }
                            remaining = System.Math.Abs(element);
                        }
                    }
                    segmentIndex++;
                    if (pass == 1)
                    {
                        break;
                    }
                }
            }
            if (dash.Count > 0)
            {
                // Flushes a dash still open at the last point before the set is handed on.
                FlushExtrudedPolylines(polylineSet, ref dash, ref dashTop);
            }
            if (polylineSet.Polylines.Count > 0)
            {
                addPolylineSet(polylineSet);
            }
        }
        dashLengths.Clear();
        DebugBreakPoint();
    }

    /// <summary>
    /// Walks the pattern along a 2D polyline drawn as a band of varying width. getOffset gives the
    /// half-width vector at each vertex, and the band's edges run through point - offset and point
    /// + offset. Each dash goes to addBand as a pair of edge polylines; each dot goes as a
    /// one-point band, which is a line across the width.
    /// </summary>
    internal void DrawDashedPolyline2D(DrawableDrawContext context, Action<IList<Point2D>, IList<Point2D>> addBand, DxfLineType lineType, IList<Point2D> polyline, bool closed, VectorProvider getOffset, out bool nbTooLong)
    {
        DebugBreakPoint();
        nbTooLong = false;
        if (lineType.Elements.Count == 0)
        {
            return;
        }
        double totalLength = CalcLengths(context, polyline, closed, context.CurrentCoordSystem);
        GetTypeShapesAndLengths(context, lineType, out double[] elementLengths, out double lineTypeTotalLength);
        CalculateRepetitionInfo(totalLength, elementLengths, lineTypeTotalLength, closed, out double repetitions, out int elementIndex, out double element, out double remaining);
        if (repetitions > context.Config.MaxLineTypeRepeatCount)
        {
            nbTooLong = true;
        }
        else
        {
            int repetitionCount = (int)repetitions;
            int pointIndex = 0;
            int segmentIndex = 0;
            Point2D firstPoint = polyline[pointIndex];
            Vector2D firstOffset = getOffset(pointIndex);
            // dashPolylineUcs collects the left edge and erasePolylineUcs the right edge of the
            // dash being built.
            Point2D startLeft = firstPoint - firstOffset;
            Point2D startRight = firstPoint + firstOffset;
            int passes = closed ? 2 : 1;
            for (int pass = 0; pass < passes; pass++)
            {
                if (pass == 1)
                {
                    pointIndex = -1;
                }
                pointIndex++;
                for (; pointIndex < polyline.Count; pointIndex++)
                {
                    // The end point is read before the length check, but a zero-length segment
                    // still changes nothing.
                    Point2D end = polyline[pointIndex];
                    double segmentLength = dashLengths[segmentIndex % dashLengths.Count];
                    if (segmentLength != 0)
                    {
                        // inverseLength turns a measured distance into the fraction of the segment
                        // used to interpolate both edges.
                        double inverseLength = 1d / segmentLength;
                        Vector2D endOffset = getOffset(pointIndex);
                        Point2D endLeft = end - endOffset;
                        Point2D endRight = end + endOffset;
                        double todo = segmentLength;
                        // The whole segment lies inside a dash, so both edges extend to the end
                        // vertex's offset points.
                        if (todo <= remaining)
                        {
                            if (element > 0)
                            {
                                if (dashPolylineUcs.Count == 0)
                                {
                                    dashPolylineUcs.Add(startLeft);
                                    erasePolylineUcs.Add(startRight);
                                }
                                dashPolylineUcs.Add(endLeft);
                                erasePolylineUcs.Add(endRight);
                            }
                            remaining -= todo;
                        }
                        else
                        {
                            Point2D dashStartLeft = startLeft;
                            Point2D dashStartRight = startRight;
                            double position = remaining;
                            while (todo > 0)
                            {
                                if (remaining >= todo)
                                {
                                    if (element > 0)
                                    {
                                        if (dashPolylineUcs.Count == 0)
                                        {
                                            dashPolylineUcs.Add(dashStartLeft);
                                            erasePolylineUcs.Add(dashStartRight);
                                        }
                                        dashPolylineUcs.Add(endLeft);
                                        erasePolylineUcs.Add(endRight);
                                    }
                                    remaining -= todo;
                                    break;
                                }
                                // The weight is the fraction of the segment walked; for a measured
                                // length of 4 and a boundary at 1 it is 0.25, applied to both
                                // edges.
                                double weight = position * inverseLength;
                                Point2D dashEndLeft = Point2D.GetWeighted(endLeft, startLeft, weight);
                                Point2D dashEndRight = Point2D.GetWeighted(endRight, startRight, weight);
                                if (element > 0)
                                {
                                    if (dashPolylineUcs.Count == 0)
                                    {
                                        dashPolylineUcs.Add(dashStartLeft);
                                        erasePolylineUcs.Add(dashStartRight);
                                    }
                                    dashPolylineUcs.Add(dashEndLeft);
                                    erasePolylineUcs.Add(dashEndRight);
                                    // A dash ending inside a segment is complete and is passed on
                                    // as a band; FlushBand empties both edge lists.
                                    FlushBand(addBand, dashPolylineUcs, erasePolylineUcs);
                                }
                                dashStartLeft = dashEndLeft;
                                dashStartRight = dashEndRight;
                                todo -= remaining;
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                while (element == 0)
                                {
                                    // Each dot at this boundary becomes a cross line, passed as a
                                    // band with one point per edge.
                                    EmitBandLine(addBand, dashStartLeft, dashStartRight);
                                    elementIndex++;
                                    element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                }
                                remaining = System.Math.Abs(element);
                                position += remaining;
                            }
                        }
                        // The offset points at the vertex become the next segment's start edges.
                        startLeft = endLeft;
                        startRight = endRight;
                        if (remaining <= 0)
                        {
                            elementIndex++;
                            element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                            if (element == 0)
                            {
                                EmitBandLine(addBand, startLeft, startRight);
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                            }
                            remaining = System.Math.Abs(element);
                        }
                    }
                    segmentIndex++;
                    if (pass == 1)
                    {
                        break;
                    }
                }
            }
        }
        // Passes on a band still open at the end.
        if (dashPolylineUcs.Count > 0)
        {
            FlushBand(addBand, dashPolylineUcs, erasePolylineUcs);
        }
        // Also empties the perspective scratch lists, so they start empty for the next call.
        ucsPointList4D.Clear();
        dashVectorsUcsPerspective.Clear();
        dashLengths.Clear();
        DebugBreakPoint();
    }

    /// <summary>
    /// Hands both edges to addBand and then clears them. The same lists are reused, so the receiver
    /// must copy any points it keeps.
    /// </summary>
    private void FlushBand(Action<IList<Point2D>, IList<Point2D>> addBand, Polyline2D left, Polyline2D right)
    {
        addBand(left, right);
        left.Clear();
        right.Clear();
    }

    /// <summary>
    /// Adds one point to each edge list and flushes, producing a band that is just a line across
    /// the width. Any points already pending in the lists are flushed with it.
    /// </summary>
    private void EmitBandLine(Action<IList<Point2D>, IList<Point2D>> addBand, Point2D left, Point2D right)
    {
        dashPolylineUcs.Add(left);
        erasePolylineUcs.Add(right);
        FlushBand(addBand, dashPolylineUcs, erasePolylineUcs);
    }

    /// <summary>
    /// Walks the pattern along a single 2D segment whose width changes linearly from startWidth to
    /// endWidth. Dashes go to addPolygon as quads, dots to addLine as lines across the width, and
    /// shape elements to addShape with a running shape number. The length comes from CalcLengths,
    /// so distances follow the LCS or WCS rule while cuts are made in the given 2D coordinates.
    /// </summary>
    public void DrawDashedLine2D(DrawableDrawContext context, Action<IList<Point2D>> addPolygon, Action<Point2D, Point2D> addLine, Action<ShapeDrawable, int> addShape, Point2D start, Point2D end, double startWidth, double endWidth, DxfLineType lineType, out bool nbTooLong)
    {
        nbTooLong = false;
        GetTypeShapesAndLengths(context, lineType, out double[] elementLengths, out double lineTypeTotalLength);
        Vector2D segment = end - start;
        // The unit normal is the direction turned a quarter turn counterclockwise; half of the
        // width is laid out on each side of it.
        Vector2D normal = new Vector2D(-segment.Y, segment.X).GetUnit();
        // startEnd is a reused two-point array, so measuring the segment allocates nothing.
        startEnd[0] = start;
        startEnd[1] = end;
        double totalLength = CalcLengths(context, startEnd, false, context.CurrentCoordSystem);
        CoordSystem entityCS = context.CurrentCoordSystem;
        // 2D offset per unit of measured length; on a line measured as 10, a boundary at 2.5 lies
        // a quarter of the way along.
        Vector2D step = segment / totalLength;
        Vector2D direction = segment.GetUnit();
        // This is an open line, so the leftover length is split between both ends.
        CalculateRepetitionInfo(totalLength, elementLengths, lineTypeTotalLength, false, out double repetitions, out int elementIndex, out double element, out double remaining);
        if (repetitions > context.Config.MaxLineTypeRepeatCount)
        {
            nbTooLong = true;
        }
        else
        {
            int repetitionCount = (int)repetitions;
            // A pattern whose starting element is a dot draws its cross line at the start point
            // before any length is walked.
            if (element == 0)
            {
                EmitCrossLine(addLine, start, normal, startWidth);
                elementIndex++;
                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
            }
            // A zero-length line gets no dashes and no shapes.
            if (end != start)
            {
                // shapeIndex counts the shape elements passed and gives each emitted shape its
                // number.
                int shapeIndex = 0;
                double todo = totalLength;
                Point2D dashStart = start;
                double dashStartWidth = startWidth;
                // The whole line lies inside the first element: one quad for a dash, nothing for a
                // gap.
                if (todo <= remaining)
                {
                    if (element > 0)
                    {
                        EmitDashQuad(addPolygon, start, end, normal, startWidth, endWidth);
                    }
                    remaining -= todo;
                }
                else
                {
                    // Width grows by widthStep per unit of measured length, so a cut at distance d
                    // has width startWidth + d × widthStep.
                    double widthStep = (endWidth - startWidth) / totalLength;
                    double position = remaining;
                    while (todo > 0)
                    {
                        if (remaining >= todo)
                        {
                            if (element > 0)
                            {
                                EmitDashQuad(addPolygon, dashStart, end, normal, dashStartWidth, endWidth);
                            }
                            // The element ends at the line end within tolerance, so its shape is
                            // placed at the end point.
                            if (MathUtil.AreApproxEqual(remaining, todo))
                            {
                                AddElement(context, addShape, entityCS, lineType, elementIndex, end, direction, shapeIndex);
                            }
                            remaining -= todo;
                            break;
                        }
                        // Cut point and width at measured distance position from the start.
                        Point2D dashEnd = start + position * step;
                        double dashEndWidth = startWidth + position * widthStep;
                        if (element > 0)
                        {
                            EmitDashQuad(addPolygon, dashStart, dashEnd, normal, dashStartWidth, dashEndWidth);
                        }
                        dashStart = dashEnd;
                        dashStartWidth = dashEndWidth;
                        todo -= remaining;
                        // Emits the shape of the element that ends at this cut, numbered by
                        // shapeIndex before the index advances.
                        AddElement(context, addShape, entityCS, lineType, elementIndex, dashStart, direction, shapeIndex);
                        // Only shape elements advance the shape number, so non-shape elements
                        // leave no gaps in the numbering.
                        if (lineType.Elements[elementIndex % lineType.Elements.Count].IsShape)
                        {
                            shapeIndex++;
                        }
                        elementIndex++;
                        element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                        while (element == 0)
                        {
                            EmitCrossLine(addLine, dashStart, normal, dashStartWidth);
                            AddElement(context, addShape, entityCS, lineType, elementIndex, dashStart, direction, shapeIndex);
                            elementIndex++;
                            element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                        }
                        remaining = System.Math.Abs(element);
                        position += remaining;
                    }
                }
                // The element ended exactly at the line end, so the walk advances once more and,
                // for a dot, draws its cross line and shape.
                if (remaining <= 0)
                {
                    elementIndex++;
                    element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                    if (element == 0)
                    {
                        EmitCrossLine(addLine, dashStart, normal, dashStartWidth);
                        AddElement(context, addShape, entityCS, lineType, elementIndex, start, direction, shapeIndex);
                        elementIndex++;
                        element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                    }
                    remaining = System.Math.Abs(element);
                }
            }
        }
        // Only dashLengths needs clearing, because the quad buffer is cleared as each quad is
        // emitted.
        dashLengths.Clear();
        DebugBreakPoint();
    }

    /// <summary>
    /// Builds the dash outline with corners start minus half width, end minus half width, end plus
    /// half width and start plus half width along normal, so the four corners run around the quad
    /// without crossing. The scratch list is cleared after addPolygon, so the receiver must copy
    /// what it keeps.
    /// </summary>
    private void EmitDashQuad(Action<IList<Point2D>> addPolygon, Point2D start, Point2D end, Vector2D normal, double startWidth, double endWidth)
    {
        dashPolylineUcs.Add(start - 0.5 * startWidth * normal);
        dashPolylineUcs.Add(end - 0.5 * endWidth * normal);
        dashPolylineUcs.Add(end + 0.5 * endWidth * normal);
        dashPolylineUcs.Add(start + 0.5 * startWidth * normal);
        addPolygon(dashPolylineUcs);
        dashPolylineUcs.Clear();
    }

    /// <summary>
    /// Line across the band at point, reaching half the width to each side.
    /// </summary>
    private void EmitCrossLine(Action<Point2D, Point2D> addLine, Point2D point, Vector2D normal, double width)
    {
        Vector2D halfWidth = 0.5 * width * normal;
        addLine(point - halfWidth, point + halfWidth);
    }

    /// <summary>
    /// Walks the pattern along an arc drawn as a band whose width changes from startWidth to
    /// endWidth. The arc is sampled into chords whose points lie at radius plus half the width, and
    /// each band reaches one full width inward from there, so it is centred on radius. For radius
    /// 10 and width 2, samples lie at 11 and the band spans 9 to 11. Dashes go to addPolygon as
    /// closed outlines, dots to addLine, and shapes to addShape.
    /// </summary>
    public void DrawDashedArc(DrawableDrawContext context, Action<IList<Point2D>> addPolygon, Action<Point2D, Point2D> addLine, Action<ShapeDrawable, int> addShape, Point2D center, double startAngle, double endAngle, bool outwardNormals, double radius, double startWidth, double endWidth, DxfLineType lineType, out bool nbTooLong)
    {
        nbTooLong = false;
        GetTypeShapesAndLengths(context, lineType, out double[] elementLengths, out double lineTypeTotalLength);
        // Angles run counterclockwise, so an end angle below the start is moved up a full turn;
        // from 3π/2 to π/2 this gives a sweep of π.
        if (endAngle < startAngle)
        {
            endAngle += 2 * System.Math.PI;
        }
        double sweepAngle = endAngle - startAngle;
        // The chord count is proportional to the sweep: at 64 segments per full circle, a quarter
        // turn gets ceil(16) = 16 chords. It is never below the configured minimum.
        int segmentCount = (int)System.Math.Ceiling(System.Math.Abs(sweepAngle) * context.Config.NoOfArcLineSegments / (2 * System.Math.PI));
        if (segmentCount < context.Config.NoOfArcLineSegmentsMinimum)
        {
            segmentCount = context.Config.NoOfArcLineSegmentsMinimum;
        }
        double angleStep = sweepAngle / segmentCount;
        double widthStep = (endWidth - startWidth) / segmentCount;
        // Produces segmentCount + 1 sample points with their normals; each point's half width
        // grows linearly with its index.
        for (int i = 0; i <= segmentCount; i++)
        {
            double halfWidth = 0.5 * (startWidth + i * widthStep);
            Vector2D radial = Vector2D.FromAngle(startAngle + i * angleStep);
            ucsPointList.Add(center + (radius + halfWidth) * radial);
            // The stored normal points outward or inward as outwardNormals says; the factors below
            // use it to place the band inside the sample points either way.
            arcNormals.Add(outwardNormals ? radial : -radial);
        }
        // arcSegmentVectors keeps each chord's vector for the cuts made later.
        Point2D previous = ucsPointList[0];
        for (int i = 1; i <= segmentCount; i++)
        {
            Point2D current = ucsPointList[i];
            arcSegmentVectors.Add(current - previous);
            previous = current;
        }
        // Lengths are measured on the sampled chords, giving one dashLengths entry per chord.
        double totalLength = CalcLengths(context, ucsPointList, false, context.CurrentCoordSystem);
        CoordSystem entityCS = context.CurrentCoordSystem;
        CalculateRepetitionInfo(totalLength, elementLengths, lineTypeTotalLength, false, out double repetitions, out int elementIndex, out double element, out double remaining);
        if (repetitions > context.Config.MaxLineTypeRepeatCount)
        {
            nbTooLong = true;
        }
        else
        {
            int repetitionCount = (int)repetitions;
            // With outward normals, the left edge is the sample point and the right edge lies one
            // width inward. With inward normals, the left edge lies one width inward and the right
            // edge is the sample point.
            double leftFactor = outwardNormals ? 0 : 1;
            double rightFactor = outwardNormals ? -1 : 0;
            int shapeIndex = 0;
            Point2D start = ucsPointList[0];
            Vector2D startNormal = arcNormals[0];
            double startPointWidth = startWidth;
            if (element == 0)
            {
                // Dot lines always run from the sample point one full width toward the centre:
                // outward normals are negated and inward ones are used as they are.
                EmitDotLine(addLine, start, outwardNormals ? -startNormal : startNormal, startPointWidth);
                elementIndex++;
                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
            }
            for (int pointIndex = 1; pointIndex < ucsPointList.Count; pointIndex++)
            {
                Point2D end = ucsPointList[pointIndex];
                // Width at this sample, linear in the sample index.
                double endPointWidth = startWidth + (endWidth - startWidth) * pointIndex / segmentCount;
                Vector2D endNormal = arcNormals[pointIndex];
                if (end != start)
                {
                    double todo = dashLengths[pointIndex - 1];
                    if (todo <= remaining)
                    {
                        // A dash covering a whole chord emits a polygon for that chord alone, so
                        // each chord of a long dash becomes its own outline.
                        if (element > 0)
                        {
                            if (erasePolylineLeft.Count == 0)
                            {
                                erasePolylineLeft.Add(start + leftFactor * startPointWidth * startNormal);
                                erasePolylineRight.Add(start + rightFactor * startPointWidth * startNormal);
                            }
                            erasePolylineLeft.Add(end + leftFactor * endPointWidth * endNormal);
                            erasePolylineRight.Add(end + rightFactor * endPointWidth * endNormal);
                            EmitArcBand(addPolygon, erasePolylineLeft, erasePolylineRight);
                        }
                        remaining -= todo;
                    }
                    else
                    {
                        // State of the dash being cut: its start point, width and normal, updated
                        // at every cut.
                        Point2D dashStart = start;
                        double dashStartWidth = startPointWidth;
                        Vector2D dashStartNormal = startNormal;
                        double position = remaining;
                        Vector2D segmentVector = arcSegmentVectors[pointIndex - 1];
                        // Offset per unit of measured length along this chord.
                        Vector2D step = segmentVector / dashLengths[pointIndex - 1];
                        Vector2D direction = segmentVector.GetUnit();
                        // Width changes at a constant rate per unit of the arc's total measured
                        // length.
                        double widthPerLength = (endWidth - startWidth) / totalLength;
                        while (todo > 0)
                        {
                            if (remaining >= todo)
                            {
                                if (element > 0)
                                {
                                    if (erasePolylineLeft.Count == 0)
                                    {
                                        erasePolylineLeft.Add(dashStart + leftFactor * dashStartWidth * dashStartNormal);
                                        erasePolylineRight.Add(dashStart + rightFactor * dashStartWidth * dashStartNormal);
                                    }
                                    erasePolylineLeft.Add(end + leftFactor * endPointWidth * endNormal);
                                    erasePolylineRight.Add(end + rightFactor * endPointWidth * endNormal);
                                }
                                // The element ends at the chord end within tolerance, so its shape
                                // is placed at the end point.
                                if (MathUtil.AreApproxEqual(remaining, todo))
                                {
                                    AddElement(context, addShape, entityCS, lineType, elementIndex, end, direction, shapeIndex);
                                }
                                remaining -= todo;
                                break;
                            }
                            // The cut is taken at the angle of the point reached along the chord
                            // and pushed back out to radius plus half the local width, so dash
                            // ends lie on the curve rather than on the chord.
                            Vector2D radial = Vector2D.FromAngle((start + position * step - center).GetAngle());
                            double width = startPointWidth + position * widthPerLength;
                            Point2D dashEnd = center + (radius + 0.5 * width) * radial;
                            Vector2D normal = outwardNormals ? radial : -radial;
                            if (element > 0)
                            {
                                if (erasePolylineLeft.Count == 0)
                                {
                                    erasePolylineLeft.Add(dashStart + leftFactor * dashStartWidth * dashStartNormal);
                                    erasePolylineRight.Add(dashStart + rightFactor * dashStartWidth * dashStartNormal);
                                }
                                erasePolylineLeft.Add(dashEnd + leftFactor * width * normal);
                                erasePolylineRight.Add(dashEnd + rightFactor * width * normal);
                                // A dash ending inside a chord is complete and is emitted as a
                                // closed outline.
                                EmitArcBand(addPolygon, erasePolylineLeft, erasePolylineRight);
                            }
                            dashStart = dashEnd;
                            dashStartWidth = width;
                            dashStartNormal = normal;
                            todo -= remaining;
                            // Emits the shape of the element that ends at this cut, oriented along
                            // the chord.
                            AddElement(context, addShape, entityCS, lineType, elementIndex, dashStart, direction, shapeIndex);
                            if (lineType.Elements[elementIndex % lineType.Elements.Count].IsShape)
                            {
                                shapeIndex++;
                            }
                            elementIndex++;
                            element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                            while (element == 0)
                            {
                                EmitDotLine(addLine, dashStart, outwardNormals ? -dashStartNormal : dashStartNormal, dashStartWidth);
                                AddElement(context, addShape, entityCS, lineType, elementIndex, dashStart, direction, shapeIndex);
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                            }
                            remaining = System.Math.Abs(element);
                            position += remaining;
                        }
                    }
                    // Sample point, width and normal move on to the chord's end.
                    start = end;
                    startPointWidth = endPointWidth;
                    startNormal = endNormal;
                    if (remaining <= 0)
                    {
                        elementIndex++;
                        element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                        if (element == 0)
                        {
                            EmitDotLine(addLine, start, outwardNormals ? -startNormal : startNormal, startPointWidth);
                            Vector2D direction = (end - start).GetUnit();
                            AddElement(context, addShape, entityCS, lineType, elementIndex, start, direction, shapeIndex);
                            elementIndex++;
                            element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                        }
                        remaining = System.Math.Abs(element);
                    }
                }
            }
            // Emits a dash still open at the end of the arc.
            if (erasePolylineLeft.Count > 0)
            {
                EmitArcBand(addPolygon, erasePolylineLeft, erasePolylineRight);
            }
        }
        // All arc scratch lists and the length buffer are emptied for the next call.
        ucsPointList.Clear();
        arcNormals.Clear();
        arcSegmentVectors.Clear();
        dashLengths.Clear();
        DebugBreakPoint();
    }

    /// <summary>
    /// Line from point one full width along normal; the arc walk passes a normal that points toward
    /// the centre.
    /// </summary>
    private void EmitDotLine(Action<Point2D, Point2D> addLine, Point2D point, Vector2D normal, double width)
    {
        Vector2D offset = width * normal;
        addLine(point, point + offset);
    }

    /// <summary>
    /// Closes the band outline by appending the left edge, reversed, to the right edge, so the
    /// polygon runs out along one edge and back along the other. Left [A, B] and right [C, D] give
    /// C, D, B, A. Both lists are cleared afterwards, so the receiver must copy the points it
    /// keeps.
    /// </summary>
    private void EmitArcBand(Action<IList<Point2D>> addPolygon, List<Point2D> left, List<Point2D> right)
    {
        for (int i = left.Count - 1; i >= 0; i--)
        {
            right.Add(left[i]);
        }
        addPolygon(right);
        left.Clear();
        right.Clear();
    }

    /// <summary>
    /// Walks the pattern along the polyline in 2D LCS and draws dashes in DCS through the drawer,
    /// with dots as DrawDot and no shapes. A pattern with no length, or one that would repeat too
    /// often, is drawn as one solid polyline instead.
    /// </summary>
    internal void DrawSolidPolyline2D(DrawableDrawContext context, IDrawer2D drawer, IList<Point3D> ocsPolyline, bool closed, DxfLineType lineType, bool noConversionNeeded = false)
    {
        if (lineType.Elements.Count == 0)
        {
            return;
        }
        // Fills ucsPointList with the converted points and dashLengths with the segment lengths;
        // both are cleared at the end.
        CalcShapesAndLengths(context, ocsPolyline, closed, context.CurrentCoordSystem, noConversionNeeded, out IList<Point2D> ucsPolyline, dashLengths, out double totalLength);
        Matrix4D lcsToDcs = context.LcsToDcs;
        GetTypeShapesAndLengths(context, lineType, out double[] elementLengths, out double lineTypeTotalLength);
        CalculateRepetitionInfo(totalLength, elementLengths, lineTypeTotalLength, closed, out double repetitions, out int elementIndex, out double element, out double remaining);
        // Division by a zero pattern length in CalculateRepetitionInfo is floating-point and does
        // not throw; this test keeps such patterns out of the walk and draws them solid.
        if (lineTypeTotalLength == 0 || repetitions > context.Config.MaxLineTypeRepeatCount)
        {
            Matrix4D ocsToDcs = context.CurrentCoordSystem.OcsToDcs;
            // The context supplies the buffer for the fallback, which maps the OCS points straight
            // to DCS.
            IList<Point2D> dcsPolyline = context.GetPoints2DBuffer();
            for (int i = 0, count = ocsPolyline.Count; i < count; i++)
            {
                dcsPolyline.Add(ocsToDcs.TransformTo2D(ocsPolyline[i]));
            }
            drawer.DrawLines(dcsPolyline, closed);
        }
        else
        {
            int repetitionCount = (int)repetitions;
            int pointIndex = 0;
            int segmentIndex = 0;
            Point2D start = ucsPolyline[pointIndex];
            // Each UCS point is mapped to DCS when it is reached, and cuts are interpolated in DCS
            // by fractions of the measured length.
            Point2D startDcs = lcsToDcs.Transform(start);
            int passes = closed ? 2 : 1;
            for (int pass = 0; pass < passes; pass++)
            {
                if (pass == 1)
                {
                    pointIndex = -1;
                }
                pointIndex++;
                for (; pointIndex < ucsPolyline.Count; pointIndex++)
                {
                    Point2D end = ucsPolyline[pointIndex];
                    // Repeated points are skipped; segmentIndex still advances below, so it stays
                    // aligned with dashLengths.
                    if (end != start)
                    {
                        Point2D endDcs = lcsToDcs.Transform(end);
                        double segmentLength = dashLengths[segmentIndex % dashLengths.Count];
                        double todo = segmentLength;
                        if (todo <= remaining)
                        {
                            if (element > 0)
                            {
                                if (dashPolylineUcs.Count == 0)
                                {
                                    dashPolylineUcs.Add(startDcs);
                                }
                                dashPolylineUcs.Add(endDcs);
                            }
                            remaining -= todo;
                        }
                        else
                        {
                            double position = remaining;
                            Point2D dashStart = startDcs;
                            Vector2D step = (endDcs - startDcs) / segmentLength;
                            while (todo > 0)
                            {
                                if (remaining >= todo)
                                {
                                    if (element > 0)
                                    {
                                        if (dashPolylineUcs.Count == 0)
                                        {
                                            dashPolylineUcs.Add(dashStart);
                                        }
                                        dashPolylineUcs.Add(endDcs);
                                    }
                                    remaining -= todo;
                                    break;
                                }
                                Point2D dashEnd = startDcs + position * step;
                                if (element > 0)
                                {
                                    if (dashPolylineUcs.Count == 0)
                                    {
                                        dashPolylineUcs.Add(dashStart);
                                    }
                                    dashPolylineUcs.Add(dashEnd);
                                    DrawDashedLine(drawer);
                                }
                                dashStart = dashEnd;
                                todo -= remaining;
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                while (element == 0)
                                {
                                    // A dot at the cut is drawn as a single point.
                                    drawer.DrawDot(dashStart);
                                    elementIndex++;
                                    element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                }
                                remaining = System.Math.Abs(element);
                                position += remaining;
                            }
                        }
                        start = end;
                        startDcs = endDcs;
                        if (remaining <= 0)
                        {
                            elementIndex++;
                            element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                            if (element == 0)
                            {
                                // The vertex is mapped to DCS again for the dot drawn on it.
                                drawer.DrawDot(lcsToDcs.TransformTo2D(start));
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                            }
                            remaining = System.Math.Abs(element);
                        }
                    }
                    segmentIndex++;
                    if (pass == 1)
                    {
                        break;
                    }
                }
            }
        }
        if (dashPolylineUcs.Count > 0)
        {
            DrawDashedLine(drawer);
        }
        // Clearing through the returned reference empties ucsPointList.
        ucsPolyline.Clear();
        dashLengths.Clear();
        DebugBreakPoint();
    }

    /// <summary>
    /// 3D counterpart of DrawSolidPolyline2D. Points keep Z, lengths come from
    /// CalcShapesAndLengthsWCS, and cuts are interpolated between 4D DCS images before being
    /// reduced to 2D.
    /// </summary>
    internal void DrawSolidPolyline3D(DrawableDrawContext context, IDrawer2D drawer, IList<Point3D> ocsPolyline, bool closed, DxfLineType lineType, bool noConversionNeeded = false)
    {
        if (lineType.Elements.Count == 0)
        {
            return;
        }
        CalcShapesAndLengthsWCS(context, ocsPolyline, closed, context.CurrentCoordSystem, noConversionNeeded, out IList<Point3D> ucsPolyline, dashLengths, out double totalLength);
        Matrix4D lcsToDcs = context.LcsToDcs;
        GetTypeShapesAndLengths(context, lineType, out double[] elementLengths, out double lineTypeTotalLength);
        CalculateRepetitionInfo(totalLength, elementLengths, lineTypeTotalLength, closed, out double repetitions, out int elementIndex, out double element, out double remaining);
        // A zero pattern length or too many repetitions draws the whole polyline once as a solid
        // line.
        if (lineTypeTotalLength == 0 || repetitions > context.Config.MaxLineTypeRepeatCount)
        {
            Matrix4D ocsToDcs = context.CurrentCoordSystem.OcsToDcs;
            IList<Point2D> dcsPolyline = context.GetPoints2DBuffer();
            for (int i = 0, count = ocsPolyline.Count; i < count; i++)
            {
                dcsPolyline.Add(ocsToDcs.TransformTo2D(ocsPolyline[i]));
            }
            drawer.DrawLines(dcsPolyline, closed);
        }
        else
        {
            int repetitionCount = (int)repetitions;
            int pointIndex = 0;
            int segmentIndex = 0;
            Point3D start = ucsPolyline[pointIndex];
            // DCS points are kept as 4D vectors, so cuts are interpolated before the final
            // reduction to 2D.
            Vector4D startDcs = lcsToDcs.TransformTo4D(start);
            int passes = closed ? 2 : 1;
            for (int pass = 0; pass < passes; pass++)
            {
                if (pass == 1)
                {
                    pointIndex = -1;
                }
                pointIndex++;
                for (; pointIndex < ucsPolyline.Count; pointIndex++)
                {
                    Point3D end = ucsPolyline[pointIndex];
                    // Repeated points are skipped, and segmentIndex still advances to stay aligned
                    // with dashLengths.
                    if (end != start)
                    {
                        Vector4D endDcs = lcsToDcs.TransformTo4D(end);
                        double segmentLength = dashLengths[segmentIndex % dashLengths.Count];
                        double todo = segmentLength;
                        if (todo <= remaining)
                        {
                            if (element > 0)
                            {
                                if (dashPolylineUcs.Count == 0)
                                {
                                    dashPolylineUcs.Add(startDcs.ToPoint2D());
                                }
                                dashPolylineUcs.Add(endDcs.ToPoint2D());
                            }
                            remaining -= todo;
                        }
                        else
                        {
                            double position = remaining;
                            Vector4D dashStart = startDcs;
                            // 4D offset per unit of measured length.
                            Vector4D step = (endDcs - startDcs) / segmentLength;
                            while (todo > 0)
                            {
                                if (remaining >= todo)
                                {
                                    if (element > 0)
                                    {
                                        if (dashPolylineUcs.Count == 0)
                                        {
                                            dashPolylineUcs.Add(dashStart.ToPoint2D());
                                        }
                                        dashPolylineUcs.Add(endDcs.ToPoint2D());
                                    }
                                    remaining -= todo;
                                    break;
                                }
                                Vector4D dashEnd = startDcs + position * step;
                                if (element > 0)
                                {
                                    if (dashPolylineUcs.Count == 0)
                                    {
                                        dashPolylineUcs.Add(dashStart.ToPoint2D());
                                    }
                                    dashPolylineUcs.Add(dashEnd.ToPoint2D());
                                    DrawDashedLine(drawer);
                                }
                                dashStart = dashEnd;
                                todo -= remaining;
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                while (element == 0)
                                {
                                    // A dot at the cut is drawn as a single point.
                                    drawer.DrawDot(dashStart.ToPoint2D());
                                    elementIndex++;
                                    element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                }
                                remaining = System.Math.Abs(element);
                                position += remaining;
                            }
                        }
                        start = end;
                        startDcs = endDcs;
                        if (remaining <= 0)
                        {
                            elementIndex++;
                            element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                            if (element == 0)
                            {
                                drawer.DrawDot(lcsToDcs.TransformTo2D(start));
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                            }
                            remaining = System.Math.Abs(element);
                        }
                    }
                    segmentIndex++;
                    if (pass == 1)
                    {
                        break;
                    }
                }
            }
        }
        if (dashPolylineUcs.Count > 0)
        {
            DrawDashedLine(drawer);
        }
        // Only the scratch list is cleared; without conversion, ucsPolyline is the caller's own
        // list and must stay intact.
        if (!noConversionNeeded)
        {
            ucsPointList3D.Clear();
        }
        dashLengths.Clear();
        DebugBreakPoint();
    }

    /// <summary>
    /// Walks the pattern along a polyline that a clipper has split and marked. Only visible
    /// stretches are drawn, in DCS, while the pattern keeps advancing through hidden ones, so
    /// dashes stay in phase on both sides of a clipped-away part. Shapes are not drawn; shape runs
    /// from shapeDefs are only counted.
    /// </summary>
    public void DrawClippedDashedPolyline2D(DrawableDrawContext context, CoordSystem entityCS, IDrawer2D drawer, ClippedPolyline3D polyline, IList<int> shapeDefs, DxfLineType lineType, out bool nbTooLong)
    {
        nbTooLong = false;
        if (lineType.Elements.Count == 0)
        {
            return;
        }
        // A polyline entirely outside the clip region draws nothing.
        if (polyline.InsideTestResult == InsideTestResult.Outside)
        {
            return;
        }
        bool closed = polyline.Polyline.Closed;
        // The clipped points are converted with entityCS and measured into dashLengths;
        // ucsPolyline is the ucsPointList scratch list and is cleared at the end.
        CalcShapesAndLengths(context, polyline.Polyline, closed, entityCS, false, out IList<Point2D> ucsPolyline, dashLengths, out double totalLength);
        Matrix4D ocsToDcs = entityCS.OcsToDcs;
        GetTypeShapesAndLengths(context, lineType, out double[] elementLengths, out double lineTypeTotalLength);
        CalculateRepetitionInfo(totalLength, elementLengths, lineTypeTotalLength, closed, out double repetitions, out int elementIndex, out double element, out double remaining);
        if (repetitions > context.Config.MaxLineTypeRepeatCount)
        {
            nbTooLong = true;
        }
        else
        {
            int repetitionCount = (int)repetitions;
            bool isShape = false;
            int shapeCount = 0;
            int shapeDefIndex = 0;
            // Shape runs are tracked only for line types rendered in model space and only when
            // shapeDefs is given.
            if (lineType.IsRenderedInModelSpace(context.Model) && shapeDefs != null)
            {
                GetShapeDefAndCount(shapeDefs, shapeDefIndex, out isShape, out shapeCount);
            }
            int pointCount = polyline.Polyline.Count;
            if (pointCount > 0)
            {
                // Drawing points go from OCS straight to DCS, independent of the converted list
                // used for measuring.
                Point2D start = ocsToDcs.TransformTo2D(polyline.Polyline[0]);
                // The IsClipIntersection flag is masked off so that only the inside or outside state decides
                // visibility.
                bool visible = (polyline.PointTypes[0] & ~ClipPointType.IsClipIntersection) != ClipPointType.Move;
                int passes = closed ? 2 : 1;
                int segmentIndex = 0;
                for (int pass = 0; pass < passes; pass++)
                {
                    // Pass 0 walks from point 1; pass 1 handles only the closing segment that ends
                    // at point 0. segmentIndex needs no wrapping, because after pass 0 it already
                    // points at the closing segment's length.
                    int pointIndex = pass == 1 ? 0 : 1;
                    while (pointIndex < pointCount)
                    {
                        double segmentLength = dashLengths[segmentIndex];
                        ClipPointType pointType = polyline.PointTypes[pointIndex];
                        if (segmentLength != 0)
                        {
                            Point2D end = ocsToDcs.TransformTo2D(polyline.Polyline[pointIndex]);
                            double todo = segmentLength;
                            if (todo <= remaining)
                            {
                                // Inside a dash, a visible stretch extends the pending polyline; a
                                // hidden stretch only uses up length.
                                if (visible && element > 0)
                                {
                                    if (dashPolylineUcs.Count == 0)
                                    {
                                        dashPolylineUcs.Add(start);
                                    }
                                    dashPolylineUcs.Add(end);
                                }
                                remaining -= todo;
                            }
                            else
                            {
                                Point2D dashStart = start;
                                double position = remaining;
                                Vector2D step = (end - start) / segmentLength;
                                while (todo > 0)
                                {
                                    if (remaining >= todo)
                                    {
                                        if (visible && element > 0)
                                        {
                                            if (dashPolylineUcs.Count == 0)
                                            {
                                                dashPolylineUcs.Add(dashStart);
                                            }
                                            dashPolylineUcs.Add(end);
                                        }
                                        remaining -= todo;
                                        break;
                                    }
                                    // In a hidden stretch no cuts are computed, so dashStart keeps
                                    // its value until the walk becomes visible again.
                                    if (visible)
                                    {
                                        Point2D dashEnd = start + position * step;
                                        if (element > 0)
                                        {
                                            if (dashPolylineUcs.Count == 0)
                                            {
                                                dashPolylineUcs.Add(dashStart);
                                            }
                                            dashPolylineUcs.Add(dashEnd);
                                            DrawDashedLine(drawer);
                                        }
                                        dashStart = dashEnd;
                                    }
                                    todo -= remaining;
                                    // Passing a shape element counts down the current shape run;
                                    // an exhausted run moves on to the next shapeDefs entry.
                                    if (lineType.Elements[elementIndex % lineType.Elements.Count].IsShape)
                                    {
                                        shapeCount--;
                                        if (shapeDefs != null && shapeCount == 0)
                                        {
                                            shapeDefIndex++;
                                            GetShapeDefAndCount(shapeDefs, shapeDefIndex, out isShape, out shapeCount);
                                        }
                                    }
                                    elementIndex++;
                                    element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                    while (element == 0)
                                    {
                                        if (visible)
                                        {
                                            drawer.DrawDot(dashStart);
                                        }
                                        elementIndex++;
                                        element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                    }
                                    remaining = System.Math.Abs(element);
                                    position += remaining;
                                }
                            }
                            start = end;
                            // The end point's type decides the next segment's visibility: a point
                            // of type Move, ignoring the intersection flag, makes the following
                            // segment hidden.
                            visible = (pointType & ~ClipPointType.IsClipIntersection) != ClipPointType.Move;
                            if (remaining <= 0)
                            {
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                if (element == 0)
                                {
                                    if (visible)
                                    {
                                        drawer.DrawDot(start);
                                    }
                                    elementIndex++;
                                    element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                }
                                remaining = System.Math.Abs(element);
                            }
                        }
                        // Entering a hidden stretch draws the pending dash, so no dash bridges the
                        // clipped-away part.
                        if (!visible && dashPolylineUcs.Count > 0)
                        {
                            DrawDashedLine(drawer);
                        }
                        if (pass == 1)
                        {
                            break;
                        }
                        pointIndex++;
                        segmentIndex++;
                    }
                }
            }
            // Draws any dash still pending after the last segment.
            if (dashPolylineUcs.Count > 0)
            {
                DrawDashedLine(drawer);
            }
        }
        ucsPolyline.Clear();
        dashLengths.Clear();
        DebugBreakPoint();
    }

    /// <summary>
    /// Clipped walk that measures the pieces on the LCS images of the points. Clip intersections
    /// divide each original segment by projection. Cuts are interpolated in 4D DCS before being
    /// reduced to 2D, with the same visibility rules as the 2D clipped walk.
    /// </summary>
    public void DrawClippedDashedPolyline4D(DrawableDrawContext context, CoordSystem entityCS, IDrawer2D drawer, ClippedPolyline3D polyline, IList<int> shapeDefs, DxfLineType lineType, out bool nbTooLong)
    {
        nbTooLong = false;
        if (lineType.Elements.Count == 0)
        {
            return;
        }
        if (polyline.InsideTestResult == InsideTestResult.Outside)
        {
            return;
        }
        bool closed = polyline.Polyline.Closed;
        Matrix4D ocsToLcs = entityCS.OcsToLcs.Matrix;
        double totalLength;
        List<Vector4D> dashVectors = dashVectorsUcsPerspective;
        if (context.UseLegacyMath2D)
        {
            // Legacy math measures directly from the OCS points.
            totalLength = CalcShapesAndLengthsLegacy(context, polyline.Polyline, polyline.Polyline.Closed, entityCS, dashLengths);
        }
        else
        {
            // The pieces are measured on the LCS images together with the original point types, so
            // the pieces of a clipped segment share its unclipped length.
            totalLength = CalcShapesAndLengthsWeights(context, new ClippedPolyline4D(new Polyline4D(polyline.Polyline.Closed, ocsToLcs, polyline.Polyline), polyline.PointTypes, polyline.InsideTestResult), dashVectors, dashLengths);
        }
        // Drawing points are projected with the context's current OCS-to-DCS transform.
        Matrix4D ocsToDcs = context.CurrentCoordSystem.OcsToDcs;
        GetTypeShapesAndLengths(context, lineType, out double[] elementLengths, out double lineTypeTotalLength);
        CalculateRepetitionInfo(totalLength, elementLengths, lineTypeTotalLength, closed, out double repetitions, out int elementIndex, out double element, out double remaining);
        if (repetitions > context.Config.MaxLineTypeRepeatCount)
        {
            nbTooLong = true;
        }
        else
        {
            int repetitionCount = (int)repetitions;
            bool isShape = false;
            int shapeCount = 0;
            int shapeDefIndex = 0;
            if (lineType.IsRenderedInModelSpace(context.Model) && shapeDefs != null)
            {
                GetShapeDefAndCount(shapeDefs, shapeDefIndex, out isShape, out shapeCount);
            }
            int pointCount = polyline.Polyline.Count;
            if (pointCount > 0)
            {
                // Points stay 4D in DCS until each cut is reduced to 2D.
                Vector4D start = ocsToDcs.TransformTo4D(polyline.Polyline[0]);
                bool visible = (polyline.PointTypes[0] & ~ClipPointType.IsClipIntersection) != ClipPointType.Move;
                int passes = closed ? 2 : 1;
                int segmentIndex = 0;
                for (int pass = 0; pass < passes; pass++)
                {
                    int pointIndex = pass == 1 ? 0 : 1;
                    while (pointIndex < pointCount)
                    {
                        ClipPointType pointType = polyline.PointTypes[pointIndex];
                        double segmentLength = dashLengths[segmentIndex];
                        if (segmentLength != 0)
                        {
                            Vector4D end = ocsToDcs.TransformTo4D(polyline.Polyline[pointIndex]);
                            double todo = segmentLength;
                            if (todo <= remaining)
                            {
                                if (visible && element > 0)
                                {
                                    if (dashPolylineUcs.Count == 0)
                                    {
                                        dashPolylineUcs.Add(start.ToPoint2D());
                                    }
                                    dashPolylineUcs.Add(end.ToPoint2D());
                                }
                                remaining -= todo;
                            }
                            else
                            {
                                Vector4D dashStart = start;
                                Vector4D step = (end - start) / segmentLength;
                                double position = remaining;
                                while (todo > 0)
                                {
                                    if (remaining >= todo)
                                    {
                                        if (visible && element > 0)
                                        {
                                            if (dashPolylineUcs.Count == 0)
                                            {
                                                dashPolylineUcs.Add(dashStart.ToPoint2D());
                                            }
                                            dashPolylineUcs.Add(end.ToPoint2D());
                                        }
                                        remaining -= todo;
                                        break;
                                    }
                                    // Hidden stretches compute no cuts and only consume length.
                                    if (visible)
                                    {
                                        Vector4D dashEnd = start + position * step;
                                        if (element > 0)
                                        {
                                            if (dashPolylineUcs.Count == 0)
                                            {
                                                dashPolylineUcs.Add(dashStart.ToPoint2D());
                                            }
                                            dashPolylineUcs.Add(dashEnd.ToPoint2D());
                                            DrawDashedLine(drawer);
                                        }
                                        dashStart = dashEnd;
                                    }
                                    todo -= remaining;
                                    if (lineType.Elements[elementIndex % lineType.Elements.Count].IsShape)
                                    {
                                        shapeCount--;
                                        if (shapeDefs != null && shapeCount == 0)
                                        {
                                            shapeDefIndex++;
                                            GetShapeDefAndCount(shapeDefs, shapeDefIndex, out isShape, out shapeCount);
                                        }
                                    }
                                    elementIndex++;
                                    element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                    while (element == 0)
                                    {
                                        if (visible)
                                        {
                                            drawer.DrawDot(dashStart.ToPoint2D());
                                        }
                                        elementIndex++;
                                        element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                    }
                                    remaining = System.Math.Abs(element);
                                    position += remaining;
                                }
                            }
                            start = end;
                            // The end point's type sets the visibility of the next segment.
                            visible = (pointType & ~ClipPointType.IsClipIntersection) != ClipPointType.Move;
                            if (remaining <= 0)
                            {
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                if (element == 0)
                                {
                                    if (visible)
                                    {
                                        drawer.DrawDot(start.ToPoint2D());
                                    }
                                    elementIndex++;
                                    element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                }
                                remaining = System.Math.Abs(element);
                            }
                        }
                        // A pending dash is drawn as soon as the walk enters a hidden stretch.
                        if (!visible && dashPolylineUcs.Count > 0)
                        {
                            DrawDashedLine(drawer);
                        }
                        if (pass == 1)
                        {
                            break;
                        }
                        pointIndex++;
                        segmentIndex++;
                    }
                }
            }
            if (dashPolylineUcs.Count > 0)
            {
                DrawDashedLine(drawer);
            }
        }
        // Empties the clipped scratch lists and the length buffer.
        ucsPointList4D.Clear();
        dashVectors.Clear();
        dashLengths.Clear();
        DebugBreakPoint();
    }

    /// <summary>
    /// Clipped walk that also draws shapes. Lengths and per-unit LCS directions come from
    /// CalcShapesAndLengthsPerspectiveProjection, dash cuts advance along those directions carried
    /// into DCS, and shapes are placed in WCS at the matching measured distance. Shapes are drawn
    /// only while the current shapeDefs run is a shape run.
    /// </summary>
    public void DrawClippedDashedPolylineVectors(DrawableDrawContext context, CoordSystem entityCS, IDrawer2D drawer, ClippedPolyline3D polyline, IList<int> shapeDefs, DxfLineType lineType, out bool nbTooLong)
    {
        nbTooLong = false;
        if (lineType.Elements.Count == 0)
        {
            return;
        }
        if (polyline.InsideTestResult == InsideTestResult.Outside)
        {
            return;
        }
        bool closed = polyline.Polyline.Closed;
        Vector3D verticalAxis = GetLocalVerticalAxis(context);
        List<Vector4D> dashVectors = dashVectorsUcsPerspective;
        CalcShapesAndLengthsPerspectiveProjection(context, polyline, entityCS, out _, dashVectors, dashLengths, out double totalLength);
        Matrix4D ocsToWcs = entityCS.OcsToWcs.Matrix;
        Matrix4D lcsToDcs = context.LcsToDcs;
        // Chains the context transform with LCS-to-DCS to project WCS points.
        Matrix4D wcsToDcs = lcsToDcs * context.transform.Matrix;
        GetTypeShapesAndLengths(context, lineType, out double[] elementLengths, out double lineTypeTotalLength);
        CalculateRepetitionInfo(totalLength, elementLengths, lineTypeTotalLength, closed, out double repetitions, out int elementIndex, out double element, out double remaining);
        if (repetitions > context.Config.MaxLineTypeRepeatCount)
        {
            nbTooLong = true;
        }
        else
        {
            int repetitionCount = (int)repetitions;
            bool isShape = false;
            int shapeCount = 0;
            int shapeDefIndex = 0;
            if (lineType.IsRenderedInModelSpace(context.Model) && shapeDefs != null)
            {
                GetShapeDefAndCount(shapeDefs, shapeDefIndex, out isShape, out shapeCount);
            }
            int pointCount = polyline.Polyline.Count;
            if (pointCount > 0)
            {
                // Each point is tracked in WCS for shapes and in 4D DCS for drawing.
                Point3D startWcs = ocsToWcs.Transform(polyline.Polyline[0]);
                Vector4D start = wcsToDcs.TransformTo4D(startWcs);
                bool visible = (polyline.PointTypes[0] & ~ClipPointType.IsClipIntersection) != ClipPointType.Move;
                int passes = closed ? 2 : 1;
                int segmentIndex = 0;
                for (int pass = 0; pass < passes; pass++)
                {
                    int pointIndex = pass == 1 ? 0 : 1;
                    while (pointIndex < pointCount)
                    {
                        double segmentLength = dashLengths[segmentIndex];
                        if (segmentLength != 0)
                        {
                            Point3D endWcs = ocsToWcs.Transform(polyline.Polyline[pointIndex]);
                            ClipPointType pointType = polyline.PointTypes[pointIndex];
                            Vector4D end = wcsToDcs.TransformTo4D(endWcs);
                            Vector3D segmentWcs = endWcs - startWcs;
                            // WCS offset per unit of measured length; shapes sit at startWcs +
                            // position × stepWcs.
                            Vector3D stepWcs = segmentWcs / segmentLength;
                            Vector3D direction = segmentWcs.GetUnit();
                            double todo = segmentLength;
                            if (todo <= remaining)
                            {
                                if (visible && element > 0)
                                {
                                    if (dashPolylineUcs.Count == 0)
                                    {
                                        dashPolylineUcs.Add(start.ToPoint2D());
                                    }
                                    dashPolylineUcs.Add(end.ToPoint2D());
                                }
                                remaining -= todo;
                            }
                            else
                            {
                                // The direction stored for this piece by the measurement, indexed
                                // like dashLengths.
                                Vector4D dashVector = dashVectors[segmentIndex];
                                Vector4D dashStart = start;
                                // The LCS direction is carried into DCS, so position × step moves
                                // the measured distance along the projected piece.
                                Vector4D step = lcsToDcs.Transform(dashVector);
                                double position = remaining;
                                while (todo > 0)
                                {
                                    if (remaining >= todo)
                                    {
                                        if (visible && element > 0)
                                        {
                                            if (dashPolylineUcs.Count == 0)
                                            {
                                                dashPolylineUcs.Add(dashStart.ToPoint2D());
                                            }
                                            dashPolylineUcs.Add(end.ToPoint2D());
                                        }
                                        // The element ends at the piece end within tolerance, so
                                        // its shape is placed there when shapes are active.
                                        if (isShape && MathUtil.AreApproxEqual(remaining, todo))
                                        {
                                            AddElement(context, drawer, lineType, verticalAxis, wcsToDcs, elementIndex, endWcs, direction);
                                        }
                                        remaining -= todo;
                                        break;
                                    }
                                    if (visible)
                                    {
                                        Vector4D dashEnd = start + position * step;
                                        if (element > 0)
                                        {
                                            if (dashPolylineUcs.Count == 0)
                                            {
                                                dashPolylineUcs.Add(dashStart.ToPoint2D());
                                            }
                                            dashPolylineUcs.Add(dashEnd.ToPoint2D());
                                            DrawDashedLine(drawer);
                                        }
                                        dashStart = dashEnd;
                                    }
                                    todo -= remaining;
                                    // Shape placement depends only on the run state from
                                    // shapeDefs, not on the visible flag.
                                    if (isShape)
                                    {
                                        Point3D location = startWcs + position * stepWcs;
                                        AddElement(context, drawer, lineType, verticalAxis, wcsToDcs, elementIndex, location, direction);
                                    }
                                    // The run counter is decremented after the shape is drawn, so
                                    // the last shape of a run is still drawn under that run's
                                    // setting.
                                    if (lineType.Elements[elementIndex % lineType.Elements.Count].IsShape)
                                    {
                                        shapeCount--;
                                        if (shapeDefs != null && shapeCount == 0)
                                        {
                                            shapeDefIndex++;
                                            GetShapeDefAndCount(shapeDefs, shapeDefIndex, out isShape, out shapeCount);
                                        }
                                    }
                                    elementIndex++;
                                    element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                    while (element == 0)
                                    {
                                        if (visible)
                                        {
                                            drawer.DrawDot(dashStart.ToPoint2D());
                                        }
                                        if (isShape)
                                        {
                                            Point3D location = startWcs + position * stepWcs;
                                            AddElement(context, drawer, lineType, verticalAxis, wcsToDcs, elementIndex, location, direction);
                                        }
                                        elementIndex++;
                                        element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                    }
                                    remaining = System.Math.Abs(element);
                                    position += remaining;
                                }
                            }
                            startWcs = endWcs;
                            start = end;
                            // The end point's type sets the visibility of the next piece.
                            visible = (pointType & ~ClipPointType.IsClipIntersection) != ClipPointType.Move;
                            if (remaining <= 0)
                            {
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                if (element == 0)
                                {
                                    if (visible)
                                    {
                                        drawer.DrawDot(start.ToPoint2D());
                                    }
                                    // A dot that follows an element ending on the vertex places
                                    // its shape at the vertex when shapes are active.
                                    if (isShape)
                                    {
                                        AddElement(context, drawer, lineType, verticalAxis, wcsToDcs, elementIndex, startWcs, direction);
                                    }
                                    elementIndex++;
                                    element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                }
                                remaining = System.Math.Abs(element);
                            }
                        }
                        if (!visible && dashPolylineUcs.Count > 0)
                        {
                            DrawDashedLine(drawer);
                        }
                        if (pass == 1)
                        {
                            break;
                        }
                        pointIndex++;
                        segmentIndex++;
                    }
                }
            }
            // Draws a dash still pending after the last piece.
            if (dashPolylineUcs.Count > 0)
            {
                DrawDashedLine(drawer);
            }
        }
        ucsPointList4D.Clear();
        dashVectors.Clear();
        dashLengths.Clear();
        DebugBreakPoint();
    }

    /// <summary>
    /// Places only the shapes of a clipped polyline, as PolylineSet objects with a running shape
    /// number; no dash lines are produced. Too many repetitions produces no output and raises no
    /// flag.
    /// </summary>
    public void DrawClippedDashedGeometry(DrawableDrawContext context, Action<PolylineSet, int> addPolylines, CoordSystemContext coordSystemContext, CoordSystem entityCS, ClippedPolyline3D polyline, IList<int> shapeDefs, DxfLineType lineType)
    {
        if (lineType.Elements.Count == 0)
        {
            return;
        }
        if (polyline.InsideTestResult == InsideTestResult.Outside)
        {
            return;
        }
        bool closed = polyline.Polyline.Closed;
        Vector3D verticalAxis = GetLocalHorizontalAxis(context, coordSystemContext);
        List<Vector4D> dashVectors = dashVectorsUcsPerspective;
        // Measures the pieces and keeps their LCS 4D points, which serve here only to detect
        // coinciding pieces.
        CalcShapesAndLengthsPerspectiveProjection(context, polyline, entityCS, out IList<Vector4D> ucsPolyline, dashVectors, dashLengths, out double totalLength);
        GetTypeShapesAndLengths(context, lineType, out double[] elementLengths, out double lineTypeTotalLength);
        CalculateRepetitionInfo(totalLength, elementLengths, lineTypeTotalLength, closed, out double repetitions, out int elementIndex, out double element, out double remaining);
        if (!(repetitions > context.Config.MaxLineTypeRepeatCount))
        {
            int repetitionCount = (int)repetitions;
            bool isShape = false;
            int shapeCount = 0;
            int shapeDefIndex = 0;
            if (lineType.IsRenderedInModelSpace(context.Model) && shapeDefs != null)
            {
                GetShapeDefAndCount(shapeDefs, shapeDefIndex, out isShape, out shapeCount);
            }
            int pointCount = polyline.Polyline.Count;
            if (pointCount > 0)
            {
                // Shapes are placed from the OCS points, while the LCS images decide which pieces
                // are degenerate.
                Point3D start = polyline.Polyline[0];
                Point2D startUcs = (Point2D)ucsPolyline[0];
                int passes = closed ? 2 : 1;
                int segmentIndex = 0;
                int shapeIndex = 0;
                for (int pass = 0; pass < passes; pass++)
                {
                    int pointIndex = pass == 1 ? 0 : 1;
                    while (pointIndex < pointCount)
                    {
                        Point3D end = polyline.Polyline[pointIndex];
                        Point2D endUcs = (Point2D)ucsPolyline[pointIndex];
                        // Pieces whose LCS 2D images coincide are skipped and start is left
                        // unchanged, so the next piece is measured from the last distinct point.
                        if (endUcs != startUcs)
                        {
                            Vector3D segment = end - start;
                            Vector3D direction = segment.GetUnit();
                            double segmentLength = dashLengths[segmentIndex];
                            Vector3D step = segment / segmentLength;
                            double todo = segmentLength;
                            // The whole piece lies inside the current element, so only length is
                            // consumed.
                            if (todo <= remaining)
                            {
                                remaining -= todo;
                            }
                            else
                            {
                                double position = remaining;
                                while (todo > 0)
                                {
                                    if (remaining >= todo)
                                    {
                                        // The element ends at the piece end within tolerance, so
                                        // its shape is placed there when shapes are active.
                                        if (isShape && MathUtil.AreApproxEqual(remaining, todo))
                                        {
                                            AddElement(context, addPolylines, entityCS, lineType, verticalAxis, elementIndex, end, direction, shapeIndex);
                                        }
                                        remaining -= todo;
                                        break;
                                    }
                                    Point3D location = start + position * step;
                                    todo -= remaining;
                                    if (isShape)
                                    {
                                        AddElement(context, addPolylines, entityCS, lineType, verticalAxis, elementIndex, location, direction, shapeIndex);
                                    }
                                    if (lineType.Elements[elementIndex % lineType.Elements.Count].IsShape)
                                    {
                                        shapeCount--;
                                        // shapeIndex advances for every shape element passed,
                                        // including those in non-shape runs, so the numbers follow
                                        // positions in the pattern along the whole line.
                                        shapeIndex++;
                                        if (shapeDefs != null && shapeCount == 0)
                                        {
                                            shapeDefIndex++;
                                            GetShapeDefAndCount(shapeDefs, shapeDefIndex, out isShape, out shapeCount);
                                        }
                                    }
                                    elementIndex++;
                                    element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                    while (element == 0)
                                    {
                                        // Dots at the same boundary place their shapes at the same
                                        // location when shapes are active.
                                        if (isShape)
                                        {
                                            AddElement(context, addPolylines, entityCS, lineType, verticalAxis, elementIndex, location, direction, shapeIndex);
                                        }
                                        elementIndex++;
                                        element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                    }
                                    remaining = System.Math.Abs(element);
                                    position += remaining;
                                }
                            }
                            start = end;
                            startUcs = endUcs;
                            if (remaining <= 0)
                            {
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                if (element == 0)
                                {
                                    if (isShape)
                                    {
                                        AddElement(context, addPolylines, entityCS, lineType, verticalAxis, elementIndex, start, direction, shapeIndex);
                                    }
                                    elementIndex++;
                                    element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                }
                                remaining = System.Math.Abs(element);
                            }
                        }
                        if (pass == 1)
                        {
                            break;
                        }
                        pointIndex++;
                        segmentIndex++;
                    }
                }
            }
        }
        ucsPointList4D.Clear();
        dashVectors.Clear();
        dashLengths.Clear();
        DebugBreakPoint();
    }

    /// <summary>
    /// Emits the flattened shape outlines along a clipped polyline as points through addPoint,
    /// projected with entityCS's OCS-to-DCS transform; no dashes are produced.
    /// </summary>
    public void DrawClippedDashedPoints(DrawableDrawContext context, Action<Point3D> addPoint, CoordSystem entityCS, ClippedPolyline3D polyline, IList<int> shapeDefs, DxfLineType lineType)
    {
        if (lineType.Elements.Count == 0)
        {
            return;
        }
        if (polyline.InsideTestResult == InsideTestResult.Outside)
        {
            return;
        }
        bool closed = polyline.Polyline.Closed;
        Vector3D verticalAxis = GetLocalVerticalAxis(context);
        List<Vector4D> dashVectors = dashVectorsUcsPerspective;
        CalcShapesAndLengthsPerspectiveProjection(context, polyline, entityCS, out _, dashVectors, dashLengths, out double totalLength);
        Matrix4D ocsToDcs = entityCS.OcsToDcs;
        GetTypeShapesAndLengths(context, lineType, out double[] elementLengths, out double lineTypeTotalLength);
        CalculateRepetitionInfo(totalLength, elementLengths, lineTypeTotalLength, closed, out double repetitions, out int elementIndex, out double element, out double remaining);
        if (!(repetitions > context.Config.MaxLineTypeRepeatCount))
        {
            int repetitionCount = (int)repetitions;
            bool isShape = false;
            int shapeCount = 0;
            int shapeDefIndex = 0;
            if (lineType.IsRenderedInModelSpace(context.Model) && shapeDefs != null)
            {
                GetShapeDefAndCount(shapeDefs, shapeDefIndex, out isShape, out shapeCount);
            }
            int pointCount = polyline.Polyline.Count;
            if (pointCount > 0)
            {
                Point3D start = polyline.Polyline[0];
                int passes = closed ? 2 : 1;
                int segmentIndex = 0;
                for (int pass = 0; pass < passes; pass++)
                {
                    int pointIndex = pass == 1 ? 0 : 1;
                    while (pointIndex < pointCount)
                    {
                        double segmentLength = dashLengths[segmentIndex];
                        if (segmentLength != 0)
                        {
                            Point3D end = polyline.Polyline[pointIndex];
                            // location starts at the segment start and follows each cut, so dots
                            // at a boundary reuse the last cut point.
                            Point3D location = start;
                            Vector3D segment = end - start;
                            Vector3D direction = segment.GetUnit();
                            Vector3D step = segment / segmentLength;
                            double todo = segmentLength;
                            if (todo <= remaining)
                            {
                                remaining -= todo;
                            }
                            else
                            {
                                double position = remaining;
                                while (todo > 0)
                                {
                                    if (remaining >= todo)
                                    {
                                        // The element ends at the segment end within tolerance, so
                                        // its outline points are emitted there when shapes are
                                        // active.
                                        if (isShape && MathUtil.AreApproxEqual(remaining, todo))
                                        {
                                            AddElement(context, addPoint, lineType, verticalAxis, ocsToDcs, elementIndex, end, direction);
                                        }
                                        remaining -= todo;
                                        break;
                                    }
                                    location = start + position * step;
                                    todo -= remaining;
                                    if (isShape)
                                    {
                                        AddElement(context, addPoint, lineType, verticalAxis, ocsToDcs, elementIndex, location, direction);
                                    }
                                    // Shape runs count down per shape element passed, advancing
                                    // through shapeDefs as each run is exhausted.
                                    if (lineType.Elements[elementIndex % lineType.Elements.Count].IsShape)
                                    {
                                        shapeCount--;
                                        if (shapeDefs != null && shapeCount == 0)
                                        {
                                            shapeDefIndex++;
                                            GetShapeDefAndCount(shapeDefs, shapeDefIndex, out isShape, out shapeCount);
                                        }
                                    }
                                    elementIndex++;
                                    element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                    while (element == 0)
                                    {
                                        if (isShape)
                                        {
                                            AddElement(context, addPoint, lineType, verticalAxis, ocsToDcs, elementIndex, location, direction);
                                        }
                                        elementIndex++;
                                        element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                    }
                                    remaining = System.Math.Abs(element);
                                    position += remaining;
                                }
                            }
                            start = end;
                            if (remaining <= 0)
                            {
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                if (element == 0)
                                {
                                    if (isShape)
                                    {
                                        AddElement(context, addPoint, lineType, verticalAxis, ocsToDcs, elementIndex, start, direction);
                                    }
                                    elementIndex++;
                                    element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                }
                                remaining = System.Math.Abs(element);
                            }
                        }
                        if (pass == 1)
                        {
                            break;
                        }
                        pointIndex++;
                        segmentIndex++;
                    }
                }
            }
        }
        ucsPointList4D.Clear();
        dashVectors.Clear();
        dashLengths.Clear();
        DebugBreakPoint();
    }

    /// <summary>
    /// Draws dashes, dots and shapes along an OCS polyline. Points are converted to WCS for placing
    /// shapes and to 4D DCS for drawing, and lengths follow CalcLengths. Too many repetitions draws
    /// the plain polyline instead, so this walk has no overflow flag.
    /// </summary>
    public void DrawDashedPolylineLcs(DrawableDrawContext context, IDrawer2D drawer, IList<Point3D> ocsPolyline, bool closed, DxfLineType lineType)
    {
        if (lineType.Elements.Count == 0)
        {
            return;
        }
        Matrix4D ocsToWcs = context.CurrentCoordSystem.OcsToWcs.Matrix;
        Matrix4D wcsToDcs = context.WcsToDcs;
        double totalLength = CalcLengths(context, ocsPolyline, closed, context.CurrentCoordSystem);
        Vector3D verticalAxis = GetLocalVerticalAxis(context);
        GetTypeShapesAndLengths(context, lineType, out double[] elementLengths, out double lineTypeTotalLength);
        CalculateRepetitionInfo(totalLength, elementLengths, lineTypeTotalLength, closed, out double repetitions, out int elementIndex, out double element, out double remaining);
        // Too many repetitions draws the whole polyline once as a solid line in DCS.
        if (repetitions > context.Config.MaxLineTypeRepeatCount)
        {
            IList<Point2D> dcsPolyline = context.GetPoints2DBuffer();
            Matrix4D ocsToDcs = context.CurrentCoordSystem.OcsToDcs;
            for (int i = 0; i < ocsPolyline.Count; i++)
            {
                dcsPolyline.Add(ocsToDcs.TransformTo2D(ocsPolyline[i]));
            }
            drawer.DrawLines(dcsPolyline, closed);
        }
        else
        {
            int repetitionCount = (int)repetitions;
            int pointIndex = 0;
            int segmentIndex = 0;
            // The start point is kept both in WCS and in 4D DCS.
            Point3D startWcs = ocsToWcs.Transform(ocsPolyline[pointIndex]);
            Vector4D start = wcsToDcs.TransformTo4D(startWcs);
            int passes = closed ? 2 : 1;
            for (int pass = 0; pass < passes; pass++)
            {
                if (pass == 1)
                {
                    pointIndex = -1;
                }
                pointIndex++;
                for (; pointIndex < ocsPolyline.Count; pointIndex++)
                {
                    double segmentLength = dashLengths[segmentIndex % dashLengths.Count];
                    if (segmentLength != 0)
                    {
                        Point3D endWcs = ocsToWcs.Transform(ocsPolyline[pointIndex]);
                        Vector4D end = wcsToDcs.TransformTo4D(endWcs);
                        double todo = segmentLength;
                        Vector3D segmentWcs = endWcs - startWcs;
                        Vector3D direction = segmentWcs.GetUnit();
                        Vector3D stepWcs = segmentWcs / segmentLength;
                        if (todo <= remaining)
                        {
                            if (element > 0)
                            {
                                if (dashPolylineUcs.Count == 0)
                                {
                                    dashPolylineUcs.Add(start.ToPoint2D());
                                }
                                dashPolylineUcs.Add(end.ToPoint2D());
                            }
                            remaining -= todo;
                        }
                        else
                        {
                            Vector4D dashStart = start;
                            Vector4D step = (end - start) / segmentLength;
                            double position = remaining;
                            while (todo > 0)
                            {
                                if (remaining >= todo)
                                {
                                    if (element > 0)
                                    {
                                        if (dashPolylineUcs.Count == 0)
                                        {
                                            dashPolylineUcs.Add(dashStart.ToPoint2D());
                                        }
                                        dashPolylineUcs.Add(end.ToPoint2D());
                                    }
                                    // The element ends at the segment end within tolerance, so its
                                    // shape is drawn at the end point.
                                    if (MathUtil.AreApproxEqual(remaining, todo))
                                    {
                                        AddElement(context, drawer, lineType, verticalAxis, wcsToDcs, elementIndex, endWcs, direction);
                                    }
                                    remaining -= todo;
                                    break;
                                }
                                Vector4D dashEnd = start + position * step;
                                if (element > 0)
                                {
                                    if (dashPolylineUcs.Count == 0)
                                    {
                                        dashPolylineUcs.Add(dashStart.ToPoint2D());
                                    }
                                    dashPolylineUcs.Add(dashEnd.ToPoint2D());
                                    DrawDashedLine(drawer);
                                }
                                dashStart = dashEnd;
                                todo -= remaining;
                                // The shape location is the WCS point at the measured distance of
                                // this cut.
                                Point3D location = startWcs + position * stepWcs;
                                AddElement(context, drawer, lineType, verticalAxis, wcsToDcs, elementIndex, location, direction);
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                while (element == 0)
                                {
                                    // A dot at the cut is drawn as a point, and any shape it
                                    // carries is placed at the same location.
                                    drawer.DrawDot(dashStart.ToPoint2D());
                                    AddElement(context, drawer, lineType, verticalAxis, wcsToDcs, elementIndex, location, direction);
                                    elementIndex++;
                                    element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                }
                                remaining = System.Math.Abs(element);
                                position += remaining;
                            }
                        }
                        startWcs = endWcs;
                        start = end;
                        if (remaining <= 0)
                        {
                            elementIndex++;
                            element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                            if (element == 0)
                            {
                                // A dot on the vertex is drawn as a point, with its shape placed
                                // at the vertex.
                                drawer.DrawDot(start.ToPoint2D());
                                AddElement(context, drawer, lineType, verticalAxis, wcsToDcs, elementIndex, startWcs, direction);
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                            }
                            remaining = System.Math.Abs(element);
                        }
                    }
                    segmentIndex++;
                    if (pass == 1)
                    {
                        break;
                    }
                }
            }
        }
        if (dashPolylineUcs.Count > 0)
        {
            DrawDashedLine(drawer);
        }
        dashLengths.Clear();
        DebugBreakPoint();
    }

    /// <summary>
    /// Places only the shapes of the pattern along the polyline, in WCS, as PolylineSet objects
    /// numbered by shapeIndex; dashes and dots produce nothing themselves. Too many repetitions
    /// produces no output.
    /// </summary>
    public void DrawDashedPolylineShapes(DrawableDrawContext context, Action<PolylineSet, int> addPolylines, CoordSystemContext coordSystemContext, CoordSystem entityCS, IList<Point3D> polyline, bool closed, DxfLineType lineType)
    {
        if (lineType.Elements.Count == 0)
        {
            return;
        }
        Matrix4D ocsToWcs = context.CurrentCoordSystem.OcsToWcs.Matrix;
        double totalLength = CalcLengths(context, polyline, closed, entityCS);
        Vector3D verticalAxis = GetLocalHorizontalAxis(context, coordSystemContext);
        GetTypeShapesAndLengths(context, lineType, out double[] elementLengths, out double lineTypeTotalLength);
        CalculateRepetitionInfo(totalLength, elementLengths, lineTypeTotalLength, closed, out double repetitions, out int elementIndex, out double element, out double remaining);
        if (!(repetitions > context.Config.MaxLineTypeRepeatCount))
        {
            int repetitionCount = (int)repetitions;
            int pointIndex = 0;
            int segmentIndex = 0;
            int shapeIndex = 0;
            // Points are converted with the current coordinate system's OCS-to-WCS matrix, while
            // the lengths were measured with entityCS.
            Point3D start = ocsToWcs.Transform(polyline[pointIndex]);
            int passes = closed ? 2 : 1;
            for (int pass = 0; pass < passes; pass++)
            {
                if (pass == 1)
                {
                    pointIndex = -1;
                }
                pointIndex++;
                for (; pointIndex < polyline.Count; pointIndex++)
                {
                    double segmentLength = dashLengths[segmentIndex % dashLengths.Count];
                    if (segmentLength != 0)
                    {
                        Point3D end = ocsToWcs.Transform(polyline[pointIndex]);
                        double todo = segmentLength;
                        Vector3D segment = end - start;
                        Vector3D direction = segment.GetUnit();
                        Vector3D step = segment / segmentLength;
                        // The whole segment lies inside an element, so there is nothing to place.
                        if (todo <= remaining)
                        {
                            remaining -= todo;
                        }
                        else
                        {
                            double position = remaining;
                            while (todo > 0)
                            {
                                if (remaining >= todo)
                                {
                                    // The element ends at the segment end within tolerance, so its
                                    // shape is emitted at the end point.
                                    if (MathUtil.AreApproxEqual(remaining, todo))
                                    {
                                        AddElement(context, addPolylines, entityCS, lineType, verticalAxis, elementIndex, end, direction, shapeIndex);
                                    }
                                    remaining -= todo;
                                    break;
                                }
                                todo -= remaining;
                                Point3D location = start + position * step;
                                // Emits the shape of the element ending at this cut; for non-shape
                                // elements, AddElement returns without output.
                                AddElement(context, addPolylines, entityCS, lineType, verticalAxis, elementIndex, location, direction, shapeIndex);
                                if (lineType.Elements[elementIndex % lineType.Elements.Count].IsShape)
                                {
                                    // Only shape elements advance the shape number.
                                    shapeIndex++;
                                }
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                while (element == 0)
                                {
                                    AddElement(context, addPolylines, entityCS, lineType, verticalAxis, elementIndex, location, direction, shapeIndex);
                                    elementIndex++;
                                    element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                }
                                remaining = System.Math.Abs(element);
                                position += remaining;
                            }
                        }
                        start = end;
                        if (remaining <= 0)
                        {
                            elementIndex++;
                            element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                            if (element == 0)
                            {
                                // A dot on the vertex emits its shape there, using the last
                                // segment's direction.
                                AddElement(context, addPolylines, entityCS, lineType, verticalAxis, elementIndex, start, direction, shapeIndex);
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                            }
                            remaining = System.Math.Abs(element);
                        }
                    }
                    segmentIndex++;
                    if (pass == 1)
                    {
                        break;
                    }
                }
            }
        }
        dashLengths.Clear();
        DebugBreakPoint();
    }

    /// <summary>
    /// Emits the flattened shape outlines of the pattern along the polyline as points through
    /// addPoint, placed in WCS and projected with wcsToDcs; no dashes are produced. Too many
    /// repetitions emits nothing.
    /// </summary>
    public void DrawDashedPolylinePoints(DrawableDrawContext context, Action<Point3D> addPoint, IList<Point3D> ocsPolyline, bool closed, DxfLineType lineType)
    {
        if (lineType.Elements.Count == 0)
        {
            return;
        }
        Matrix4D ocsToWcs = context.CurrentCoordSystem.OcsToWcs.Matrix;
        Matrix4D wcsToDcs = context.WcsToDcs;
        double totalLength = CalcLengths(context, ocsPolyline, closed, context.CurrentCoordSystem);
        Vector3D verticalAxis = GetLocalVerticalAxis(context);
        GetTypeShapesAndLengths(context, lineType, out double[] elementLengths, out double lineTypeTotalLength);
        CalculateRepetitionInfo(totalLength, elementLengths, lineTypeTotalLength, closed, out double repetitions, out int elementIndex, out double element, out double remaining);
        if (!(repetitions > context.Config.MaxLineTypeRepeatCount))
        {
            int repetitionCount = (int)repetitions;
            int pointIndex = 0;
            int segmentIndex = 0;
            Point3D start = ocsToWcs.Transform(ocsPolyline[pointIndex]);
            int passes = closed ? 2 : 1;
            for (int pass = 0; pass < passes; pass++)
            {
                if (pass == 1)
                {
                    pointIndex = -1;
                }
                pointIndex++;
                for (; pointIndex < ocsPolyline.Count; pointIndex++)
                {
                    double segmentLength = dashLengths[segmentIndex % dashLengths.Count];
                    if (segmentLength != 0)
                    {
                        Point3D end = ocsToWcs.Transform(ocsPolyline[pointIndex]);
                        double todo = segmentLength;
                        Vector3D segment = end - start;
                        Vector3D direction = segment.GetUnit();
                        Vector3D step = segment / segmentLength;
                        if (todo <= remaining)
                        {
                            remaining -= todo;
                        }
                        else
                        {
                            // location follows each cut, so dots at a boundary reuse the last cut
                            // point.
                            Point3D location = start;
                            double position = remaining;
                            while (todo > 0)
                            {
                                if (remaining >= todo)
                                {
                                    if (MathUtil.AreApproxEqual(remaining, todo))
                                    {
                                        // The element ends at the segment end within tolerance, so
                                        // its outline points are emitted at the end point.
                                        AddElement(context, addPoint, lineType, verticalAxis, wcsToDcs, elementIndex, end, direction);
                                    }
                                    remaining -= todo;
                                    break;
                                }
                                todo -= remaining;
                                location = start + position * step;
                                AddElement(context, addPoint, lineType, verticalAxis, wcsToDcs, elementIndex, location, direction);
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                while (element == 0)
                                {
                                    AddElement(context, addPoint, lineType, verticalAxis, wcsToDcs, elementIndex, location, direction);
                                    elementIndex++;
                                    element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                                }
                                remaining = System.Math.Abs(element);
                                position += remaining;
                            }
                        }
                        start = end;
                        if (remaining <= 0)
                        {
                            elementIndex++;
                            element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                            if (element == 0)
                            {
                                // A dot on the vertex emits its shape's points there.
                                AddElement(context, addPoint, lineType, verticalAxis, wcsToDcs, elementIndex, start, direction);
                                elementIndex++;
                                element = GetLineTypeElement(elementLengths, elementIndex, repetitionCount);
                            }
                            remaining = System.Math.Abs(element);
                        }
                    }
                    segmentIndex++;
                    if (pass == 1)
                    {
                        break;
                    }
                }
            }
        }
        dashLengths.Clear();
        DebugBreakPoint();
    }

    /// <summary>
    /// Buffer for the dash being built. The extruded walks use it for the bottom copy, the band
    /// walk for the left edge and EmitDashQuad for the quad corners.
    /// </summary>
    private Polyline2D dashPolylineUcs = new();
    /// <summary>
    /// Partner of dashPolylineUcs, filled point for point with it: the extruded top copy or the
    /// band's right edge.
    /// </summary>
    private Polyline2D erasePolylineUcs = new();

    // For keeping around temporary lists.
    List<Vector2D> arcSegmentVectors = new();
    /// <summary>
    /// Per-piece unit directions filled by the clipped measurements and emptied by the clipped
    /// walks.
    /// </summary>
    List<Vector4D> dashVectorsUcsPerspective = new();
    /// <summary>
    /// Shared 2D scratch list holding converted points in the 2D walks, arc sample points, and
    /// outline rings while shapes are drawn; each user clears it when done.
    /// </summary>
    List<Point2D> ucsPointList = new();
    /// <summary>
    /// Second scratch ring for extruded outline shapes, holding the top copy.
    /// </summary>
    List<Point2D> ucsPointListAnticipated = new();
    /// <summary>
    /// Scratch list for converted 3D points in DrawSolidPolyline3D.
    /// </summary>
    List<Point3D> ucsPointList3D = new();
    /// <summary>
    /// LCS 4D points of the clipped polyline being measured.
    /// </summary>
    List<Vector4D> ucsPointList4D = new();
    /// <summary>
    /// Per-sample normals of the arc, kept in step with ucsPointList.
    /// </summary>
    List<Vector2D> arcNormals = new();
    /// <summary>
    /// Edges of the arc band being built; EmitArcBand joins them into one outline and clears both.
    /// </summary>
    List<Point2D> erasePolylineLeft = new();
    List<Point2D> erasePolylineRight = new();
    /// <summary>
    /// Segment lengths of the line being walked, one entry per segment. The measuring methods
    /// append to it and each walk clears it at the end; an entry left from an earlier call would
    /// shift every segment.
    /// </summary>
    List<double> dashLengths = new();
    /// <summary>
    /// Two-point array reused to measure a single line.
    /// </summary>
    Point2D[] startEnd = new Point2D[2];
    /// <summary>
    /// Rings of the current filled shape, waiting to be filled together.
    /// </summary>
    IList<IList<Point2D>> polyPoints = new List<IList<Point2D>>();
    /// <summary>
    /// Top rings of an extruded filled shape, filled alongside polyPoints.
    /// </summary>
    IList<IList<Point2D>> polyPointsIntervalEnd = new List<IList<Point2D>>();
    /// <summary>
    /// Three-point scratch array passed to every ShapeTool.Render4D call.
    /// </summary>
    Point2D[] previousTriPoints = new Point2D[3];
    /// <summary>
    /// Flattened shapes keyed by shape instance, filled by GetFlattenedShape.
    /// </summary>
    private readonly Dictionary<QUAVIRA.Math.Geometry.IShape2D, Polyline2DCollection> fillableShapeFlattenCache
        = new Dictionary<QUAVIRA.Math.Geometry.IShape2D, Polyline2DCollection>();

    /// <summary>
    /// Supplies the half-width offset vector for a vertex index in DrawDashedPolyline2D. It is
    /// called for every vertex, and again for index 0 on the closing segment of a closed polyline.
    /// </summary>
    internal delegate Vector2D VectorProvider(int index);
}

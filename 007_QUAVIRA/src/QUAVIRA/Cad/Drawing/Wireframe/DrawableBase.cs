/*
 * DrawableBase is the abstract base that concrete drawables fill in with bounds, drawing and
 * clipping. It supplies defaults: depth offset 0, no bounds, itself as the bounds drawable, and a
 * factory instance that wraps it in a BoundsWrapperInstance. Its static helpers test bounds
 * against the view clip square, draw the outline of bounds in device coordinates, and widen bounds
 * for line-type shape elements.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
    /// <summary>
    /// A base class for <see cref="IDrawable"/> implementations.
    /// </summary>
    internal abstract class DrawableBase : IDrawable, IDrawableWithOptionalBounds, IDrawableFactory
    {
        /// <inheritdoc/>
        public abstract IBounds3D GetBounds(DrawableDrawContext drawContext, out bool hasInside);

        /// <inheritdoc/>
        public abstract void Draw(DrawableDrawContext drawContext, IDrawer2D drawer);

        /// <inheritdoc/>
        public abstract void GetWorldBounds(DrawableDrawContext drawContext, Bounds3D bounds3,
            bool includeInvisibleEntities);

        /// <inheritdoc/>
        public abstract InsideTestResult Clip(DrawableDrawContext drawContext, out IDrawable drawable);

        /// <summary>
        /// Tests whether this drawable needs to be clipped.
        /// </summary>
        public abstract bool ClipTest(DrawableDrawContext drawContext, ref bool hasInside);

        /// <summary>
        /// Gets the depth offset from the current coordinate system at which
        /// this drawable is drawn.
        /// </summary>
        public virtual int CsDepthOffset
        {
            get { return 0; }
        }

        /// <summary>
        /// Gets the bounds of this drawable. Can be null for drawables that directly provide a hasInside result.
        /// </summary>
        public virtual IBounds3D Bounds
        {
            get { return null; }
        }

        /// <summary>
        /// Gets a drawable that can be used to get a hasInside result for clipping.
        /// </summary>
        public IDrawable BoundsDrawable
        {
            get { return this; }
        }

        IDrawableInstance IDrawableFactory.CreateInstance(DrawableDrawContext drawContext)
        {
            // The default factory instance wraps this drawable so its bounds drive the instance.
            return new EmptyDrawableInstance.BoundsWrapperInstance(this);
        }

        internal static bool TestBounds(DrawableDrawContext drawContext, IDrawableWithOptionalBounds drawable, ref bool hasInside)
        {
            return TestBoundsClip(drawContext, drawable, drawable.Bounds, ref hasInside);
        }

        internal static bool TestBoundsClip(DrawableDrawContext drawContext, IDrawableWithOptionalBounds drawable, IBounds3D bounds3, ref bool hasInside)
        {
            // Null bounds pass the test and leave hasInside unchanged.
            bool result = true;
            if (bounds3 != null)
            {
                // Starts as BothSides, so the cases that skip the test never set
                // hasInside.
                InsideTestResult testResult = InsideTestResult.BothSides;
                ITransform4D ocsToViewClipCs = drawContext.GetRelativeCoordSystem(drawable.BoundsDrawable.CsDepthOffset).OcsToViewClipCs;
                // The test is skipped when hasInside is already true or there is no clip square.
                // Otherwise the bounds are tested in view-clip coordinates, and only an Outside
                // result fails. For example, a first call that tests Inside returns true and sets
                // hasInside, so later calls skip the test.
                result = hasInside || drawContext.ClipSquare == null || ( testResult = drawContext.ClipSquare.ClipTest(ocsToViewClipCs.Matrix, bounds3) ) != InsideTestResult.Outside;
                hasInside = hasInside || testResult == InsideTestResult.Inside;
            }
            return result;
        }

        internal static void DrawBoundsOutline(DrawableDrawContext drawContext, IDrawer2D drawer, IBounds3D bounds3, int csDepthOffset = 0)
        {
            IList<Point3D> corners = bounds3.GetCorners();
            // Bounds with fewer than three corners draw nothing. Exactly three corners are drawn
            // as a closed triangle, and more are reduced to their 2D convex hull so that, for
            // example, a box's eight projected corners give one outline.
            if (corners.Count > 2)
            {
                Point2D[] points = new Point2D[corners.Count];
                Matrix4D ocsToDcs = drawContext.GetRelativeCoordSystem(csDepthOffset).OcsToDcs;
                for (int i = 0; i < points.Length; i++)
                {
                    points[i] = ocsToDcs.TransformTo2D(corners[i]);
                }
                if (points.Length > 3)
                {
                    Polygon2D hull = ConvexHull2D.FromUnorderedPoints(points);
                    drawer.DrawLines(hull, true);
                }
                else
                    drawer.DrawLines(points, true);
            }
        }

        internal static IBounds3D ExpandBoundsForLineType(DrawableDrawContext drawContext, IBounds3D result, int csDepthOffset)
        {
            // Returns null when the line type does not approximate a continuous type, and callers
            // then keep their own bounds.
            if (drawContext.LineType.ApproximatesContinuousType(drawContext.Model))
            {
                double maxAbsY = 0.0;
                double lineTypeScale = drawContext.CurrentEntity.GetLineTypeScale(drawContext);
                Matrix3D wcsToOcsLine = drawContext.GetRelativeCoordSystem(csDepthOffset).LineTypeScaler.ApplyWcsToOcsCorrection(Matrix3D.Identity);
                foreach (DxfLineType.Element element in drawContext.LineType.Elements)
                {
                    FillableShape2D shape = element.GetExtendedShape(drawContext.Model);
                    if (shape != null)
                    {
                        // Each shape is placed with the element's insertion transform at the
                        // entity's line-type scale, corrected by the coordinate system's
                        // WCS-to-OCS line-type correction.
                        Matrix3D ocsToLine = wcsToOcsLine * element.GetShapeInsertionTransformation(lineTypeScale);
                        Bounds2D shapeBounds = new Bounds2D();
                        shape.AddToBounds(shapeBounds);
                        Point2D[] shapeCorners = shapeBounds.Corners;
                        for (int i = 0; i < shapeCorners.Length; i++)
                        {
                            // Only the absolute Y of each transformed corner counts, and the
                            // largest becomes the margin.
                            double absTransformedY = System.Math.Abs(ocsToLine.Transform(shapeCorners[i]).Y);
                            if (absTransformedY > maxAbsY)
                                maxAbsY = absTransformedY;
                        }
                    }
                }
                // With no shapes the margin stays 0 and the bounds come back unchanged but
                // non-null. For example, a shape corner at y = 0.5 under a transform that scales
                // by 2 widens the bounds by 1.0.
                if (maxAbsY != 0.0)
                    result = result.GetExpandedBounds(maxAbsY);
                return result;
            }
            return null;
        }
    }
}

/*
 * Draws one 4D line segment, clipped against the render state's clipper on the GDI+ path and drawn
 * unclipped on the raster path. Transform rewrites the segment endpoints, and the optional point
 * stored with them, in place, so every later render uses the transformed coordinates.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.GDI;

internal class ClippedSegment(Vector4D? a, Segment4D b, ArgbColor c, short e) : StrokeStyle(c, e), ICadDrawable
{
    private Vector4D? referencePoint = a;

    private Segment4D segment = b;

    public void Render(GdiRenderState a)
    {
        // Both endpoints go through the view matrix before clipping, so the clipper works on
        // transformed coordinates.
        var start = a.Matrix.Transform(segment.Start);
        var end = a.Matrix.Transform(segment.End);
        DrawClipped(a.Graphics, a.Clipper, a, start, end);
    }

    public void Render(RasterContext a)
    {
        var point = a.Matrix.TransformTo2D(segment.Start);
        var point2 = a.Matrix.TransformTo2D(segment.End);
        a.Rasterizer.DrawLineSegment(point, point2, Color.ArgbUInt32);
    }

    private void DrawClipped(Graphics a, BlinnClipper4D b, GdiRenderState c, Vector4D e, Vector4D g)
    {
        // When Clip returns an empty list, no pen is configured and nothing is drawn; several
        // pieces all share one pen.
        var list = b.Clip(new Segment4D(e, g));
        if (list.Count > 0)
        {
            var pen = ConfigurePenWithWeight(c);
            foreach (var item in list)
            {
                // Each piece is cast to a 3D point and only X and Y reach DrawLine, so Z is
                // dropped.
                var start = (Point3D)item.Start;
                var end = (Point3D)item.End;
                a.DrawLine(pen, (float)start.X, (float)start.Y, (float)end.X, (float)end.Y);
            }
        }
    }

    public void UpdateBounds(Bounds3D a, Matrix4D b)
    {
    }

    public void Transform(ITransformer4D a, GraphicsConfig b)
    {
        if (referencePoint.HasValue)
        {
            referencePoint = a.Transform(referencePoint.Value);
        }

        segment.Start = a.Transform(segment.Start);
        segment.End = a.Transform(segment.End);
    }
}

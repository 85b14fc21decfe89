/*
 * Fills a region bounded by geometry elements with a two-color gradient brush chosen by the
 * gradient's name. Render starts with an empty path; the chosen brush builder adds the elements to
 * that path, sometimes measuring their screen bounds, and derives the brush from those bounds, the
 * stored points, direction and offset. The path is then filled and the brush disposed. A shared
 * static table of sine and cosine samples shapes the blend curves of the radial and cylindrical
 * brushes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.GDI;
using Math = System.Math;

internal class GradientFill : ICadDrawable
{
    /// <summary>
    /// X of each sample scales blend positions and Y becomes the blend factor.
    /// </summary>
    private static readonly PointF[] blendSamples;

    private DxfColorGradient gradient;

    /// <summary>
    /// Indexes 0 through 4 are read by the builders, so the cylindrical brush needs at least five
    /// points and the linear one at least three.
    /// </summary>
    private IList<Vector4D> points;

    private Vector4D offset;

    private Vector4D direction;

    private readonly IGeometryElement[] elements;

    private readonly bool filled;

    private ColorBlend colorBlend;

    static GradientFill()
    {
        double[] array = [15.0, 30.0, 45.0];
        blendSamples = new PointF[array.Length];
        for (int i = 0; i < array.Length; i++)
        {
            // Degrees become radians before Sin and Cos; 30 degrees gives 0.5236 rad, stored as
            // (0.5, 0.866).
            double num = array[i] * (Math.PI / 180.0);
            blendSamples[i] = new PointF((float)Math.Sin(num), (float)Math.Cos(num));
        }
    }

    public GradientFill(DxfColorGradient a, IList<Vector4D> b, Vector4D c, Vector4D e, IGeometryElement[] g, bool i, short m)
    {
        gradient = a;
        points = b;
        offset = c;
        direction = e;
        elements = g;
        filled = i;
    }

    public void Render(GdiRenderState a)
    {
        using GraphicsPath graphicsPath = new GraphicsPath();
        Brush brush = null;
        // Only the first two gradient colors are used, each resolved against the config's indexed
        // color table.
        ArgbColor argbColor = gradient.GradientColors[0].Color.ToArgbColor(a.Config.IndexedColors);
        ArgbColor argbColor2 = gradient.GradientColors[1].Color.ToArgbColor(a.Config.IndexedColors);
        try
        {
            string name = gradient.Name;
            // Each name picks a builder and an order of the two colors; swapping the order swaps
            // which color sits at the center or the ends. Any unmatched name falls back to the
            // linear brush.
            if (name == StringLookup.GetString(95433))
            {
                brush = CreateRadialBrush(a, graphicsPath, argbColor2, argbColor);
            }
            else if (name == StringLookup.GetString(95390))
            {
                brush = CreateWideOffsetRadialBrush(a, graphicsPath, argbColor, argbColor2);
            }
            else if (name == StringLookup.GetString(95364))
            {
                brush = CreateRadialBrush(a, graphicsPath, argbColor, argbColor2);
            }
            else if (name == StringLookup.GetString(95351))
            {
                brush = CreateCylindricalBrush(a, graphicsPath, argbColor, argbColor2);
            }
            else if (name == StringLookup.GetString(95358))
            {
                brush = CreateCylindricalBrush(a, graphicsPath, argbColor2, argbColor);
            }
            else if (name == StringLookup.GetString(95322))
            {
                brush = CreateOffsetRadialBrush(a, graphicsPath, argbColor2, argbColor);
            }
            else if (name == StringLookup.GetString(95729))
            {
                brush = CreateOffsetRadialBrush(a, graphicsPath, argbColor, argbColor2);
            }
            else if (name == StringLookup.GetString(95712))
            {
                brush = CreateWideOffsetRadialBrush(a, graphicsPath, argbColor2, argbColor);
            }
            else
            {
                brush = CreateLinearBrush(a, graphicsPath, argbColor, argbColor2);
            }

            // The builder has already put the geometry into the path, so the fill uses it; every
            // builder here returns a new brush.
            if (brush != null)
            {
                a.Graphics.FillPath(brush, graphicsPath);
            }
        }
        finally
        {
            // The brush is disposed even if filling throws; the path is disposed by its using
            // declaration.
            brush?.Dispose();
        }
    }

    private Brush CreateLinearBrush(GdiRenderState a, GraphicsPath b, ArgbColor c, ArgbColor e)
    {
        AddToPath(a, b);
        // Coinciding axis points in model space give no gradient direction, so the first color
        // fills solid.
        if (Vector4D.AreApproxEqual(points[1], points[2]))
        {
            return new SolidBrush((Color)c);
        }

        PointF pointF = a.Matrix.TransformToPointF(points[1]);
        PointF pointF2 = a.Matrix.TransformToPointF(points[2]);
        // The axis is checked again after projection; if X and Y both lie within 0.001 the
        // gradient has no length on screen and the solid fallback below is taken.
        if (!MathUtil.AreApproxEqual(pointF.X, pointF2.X, 0.001f) || !MathUtil.AreApproxEqual(pointF.Y, pointF2.Y, 0.001f))
        {
            LinearGradientBrush linearGradientBrush = new LinearGradientBrush(pointF, pointF2, (Color)c, (Color)e);
            // With a nonzero shift the blend reaches the full second color at two thirds of the
            // axis and holds it to the end.
            if (gradient.Shift != 0.0)
            {
                Blend blend = new Blend(3)
                {
                    Positions = [0f, 2f / 3f, 1f],
                    Factors = [0f, 1f, 1f]
                };
                linearGradientBrush.Blend = blend;
            }

            return linearGradientBrush;
        }

        return new SolidBrush((Color)c);
    }

    private Brush CreateRadialBrush(GdiRenderState a, GraphicsPath b, ArgbColor c, ArgbColor e)
    {
        Matrix4D matrix = a.Matrix;
        Bounds2F bounds2F = new Bounds2F();
        // Adding the elements also gathers their screen-space bounding box, which sizes the
        // ellipse.
        AddToPathWithBounds(a, b, bounds2F);
        using GraphicsPath graphicsPath = new GraphicsPath();
        Vector2F vector2F = bounds2F.Delta;
        Point2F point2F = bounds2F.Center;
        // The circle's diameter is 1.5 times the box diagonal and num2 is the longer side; a 30 by
        // 40 box gives 75 and 40.
        float num = vector2F.GetLength() * 1.5f;
        float num2 = (float)Math.Max(vector2F.X, vector2F.Y);
        float num3 = 0.5f * num;
        if (gradient.Shift != 0.0)
        {
            // With a shift, the center moves by 0.15 of the diameter along the normalized screen
            // direction of direction minus offset; a zero vector leaves it in place.
            Vector2F vector2F2 = (Vector2F)(Vector2D)(Vector3D)matrix.Transform(-offset + direction);
            if (vector2F2 != Vector2F.Zero)
            {
                vector2F2.Normalize();
            }

            point2F += 0.15f * num * vector2F2;
        }

        graphicsPath.AddEllipse((float)(point2F.X - (double)num3), (float)(point2F.Y - (double)num3), num, num);
        PathGradientBrush pathGradientBrush = new PathGradientBrush(graphicsPath);
        Blend blend = new Blend();
        // A side never exceeds the diagonal, so this ratio stays at most 2/3 and position 1 below
        // stays at least 1/3.
        float num4 = (float)(num2 / num);
        blend.Positions = new float[blendSamples.Length + 3];
        blend.Factors = new float[blendSamples.Length + 3];
        int num5 = blendSamples.Length + 2;
        blend.Positions[num5] = 1f;
        blend.Factors[num5] = 1f;
        int num6 = 0;
        // Fills indexes 4 down to 2 with the 15, 30 and 45 degree samples; index 0 keeps position
        // 0 and factor 0, and index 5 is 1 and 1. With ratio 0.533 the positions are 0, 0.467,
        // 0.698, 0.787, 0.890, 1 and the factors 0, 0, 0.707, 0.866, 0.966, 1, ascending as a
        // Blend needs.
        for (num5--; num5 > 1; num5--)
        {
            PointF pointF = blendSamples[num6];
            blend.Positions[num5] = 1f - 0.8f * pointF.X * num4;
            blend.Factors[num5] = pointF.Y;
            num6++;
        }

        blend.Positions[num5] = 1f - num4;
        pathGradientBrush.Blend = blend;
        // For a path gradient, position 0 is the ellipse outline and 1 its center, so factor 1
        // gives the full center color.
        pathGradientBrush.CenterColor = (Color)c;
        pathGradientBrush.SurroundColors = [(Color)e];
        return pathGradientBrush;
    }

    private Brush CreateOffsetRadialBrush(GdiRenderState a, GraphicsPath b, ArgbColor c, ArgbColor e)
    {
        Matrix4D matrix = a.Matrix;
        Bounds2F bounds2F = new Bounds2F();
        AddToPathWithBounds(a, b, bounds2F);
        using GraphicsPath graphicsPath = new GraphicsPath();
        Vector2F vector2F = bounds2F.Delta;
        Point2F point2F = bounds2F.Center;
        // The radius equals the box diagonal and the center moves half a diagonal along the
        // projected negated direction; a 50 diagonal gives a 100 wide circle moved by 25.
        float num = vector2F.GetLength();
        float num2 = 1f * num;
        Vector2D vector2D = (Vector2D)(Vector3D)matrix.Transform(-direction);
        if (vector2D != Vector2D.Zero)
        {
            vector2D.Normalize();
        }

        vector2D = (num2 - 0.5 * (double)num) * vector2D;
        point2F = new Point2F((float)(point2F.X + vector2D.X), (float)(point2F.Y + vector2D.Y));
        graphicsPath.AddEllipse((float)(point2F.X - (double)num2), (float)(point2F.Y - (double)num2), 2f * num2, 2f * num2);
        PathGradientBrush pathGradientBrush = new PathGradientBrush(graphicsPath);
        // The four entries replace the constructor's arrays: surround color up to 0.1 of the way
        // in, rising to the full center color at 0.8.
        Blend blend = new Blend(3);
        blend.Positions = new float[4];
        blend.Factors = new float[4];
        blend.Positions[1] = 0.1f;
        blend.Factors[1] = 0f;
        blend.Positions[2] = 0.8f;
        blend.Factors[2] = 1f;
        blend.Positions[3] = 1f;
        blend.Factors[3] = 1f;
        pathGradientBrush.Blend = blend;
        pathGradientBrush.CenterColor = (Color)c;
        pathGradientBrush.SurroundColors = [(Color)e];
        return pathGradientBrush;
    }

    private Brush CreateWideOffsetRadialBrush(GdiRenderState a, GraphicsPath b, ArgbColor c, ArgbColor e)
    {
        Matrix4D matrix = a.Matrix;
        Bounds2F bounds2F = new Bounds2F();
        AddToPathWithBounds(a, b, bounds2F);
        using GraphicsPath graphicsPath = new GraphicsPath();
        Vector2F vector2F = bounds2F.Delta;
        Point2F point2F = bounds2F.Center;
        float num = vector2F.GetLength();
        // The radius is 1.25 diagonals and the shift is 0.75 of one; a 40 diagonal gives radius 50
        // and a shift of 30.
        float num2 = 1.25f * num;
        Vector2D vector2D = (Vector2D)(Vector3D)matrix.Transform(-direction);
        if (vector2D != Vector2D.Zero)
        {
            vector2D.Normalize();
        }

        vector2D = (num2 - 0.5 * (double)num) * vector2D;
        point2F = new Point2F((float)(point2F.X + vector2D.X), (float)(point2F.Y + vector2D.Y));
        graphicsPath.AddEllipse((float)(point2F.X - (double)num2), (float)(point2F.Y - (double)num2), 2f * num2, 2f * num2);
        PathGradientBrush pathGradientBrush = new PathGradientBrush(graphicsPath);
        // Two entries at position 0 with factor 0 start the fade right at the outline; it reaches
        // the full center color at 0.7.
        Blend blend = new Blend(3);
        blend.Positions = new float[4];
        blend.Factors = new float[4];
        blend.Positions[1] = 0f;
        blend.Factors[1] = 0f;
        blend.Positions[2] = 0.7f;
        blend.Factors[2] = 1f;
        blend.Positions[3] = 1f;
        blend.Factors[3] = 1f;
        pathGradientBrush.Blend = blend;
        pathGradientBrush.CenterColor = (Color)c;
        pathGradientBrush.SurroundColors = [(Color)e];
        return pathGradientBrush;
    }

    private Brush CreateCylindricalBrush(GdiRenderState a, GraphicsPath b, ArgbColor c, ArgbColor e)
    {
        Matrix4D matrix = a.Matrix;
        Bounds2F bounds2F = new Bounds2F();
        AddToPathWithBounds(a, b, bounds2F);
        // points[1] to points[2] gives the band vector, and points[3] to points[4] a second
        // direction; together they fix the plane.
        Point3D point3D = matrix.TransformTo3D(points[1]);
        Point3D point3D2 = matrix.TransformTo3D(points[2]);
        Vector3D vector3D = point3D2 - point3D;
        Vector3D vector3D2 = vector3D;
        if (vector3D2 != Vector3D.Zero)
        {
            vector3D2.Normalize();
        }

        Point3D point3D4 = matrix.TransformTo3D(points[3]);
        Vector3D vector3D3 = matrix.TransformTo3D(points[4]) - point3D4;
        if (vector3D3 != Vector3D.Zero)
        {
            vector3D3.Normalize();
        }

        // The plane normal crossed with the second direction gives the in-plane axis across which
        // the gradient runs.
        Vector3D vector3D4 = Vector3D.CrossProduct(vector3D2, vector3D3);
        if (vector3D4 != Vector3D.Zero)
        {
            vector3D4.Normalize();
        }

        Vector3D vector3D5 = Vector3D.CrossProduct(vector3D4, vector3D3);
        // Half the band vector's length along that axis sets how far each gradient end lies from
        // points[0], symmetric about it.
        double num = 0.5 * Vector3D.DotProduct(vector3D, vector3D5);
        Point3D point3D3 = matrix.TransformTo3D(points[0]);
        point3D = point3D3 - num * vector3D5;
        point3D2 = point3D3 + num * vector3D5;
        LinearGradientBrush linearGradientBrush = new LinearGradientBrush((PointF)point3D, (PointF)point3D2, (Color)c, (Color)e);
        Blend blend = new Blend();
        float num2 = 1f;
        // Eleven entries: a peak at index 5, three sample pairs mirrored around it and two
        // zero-factor entries at each end.
        int num3 = (blendSamples.Length << 1) + 5;
        blend.Positions = new float[num3];
        blend.Factors = new float[num3];
        int num4 = blendSamples.Length + 2;
        int num5 = num4;
        int num6 = 0;
        float num7;
        float num8 = 0.5f * (1f - num2);
        // Without a shift the peak sits halfway along the axis; with one it moves to one third.
        if (gradient.Shift == 0.0)
        {
            num7 = 0.5f;
        }
        else
        {
            num7 = 1f / 3f;
        }

        blend.Positions[num4] = num7;
        blend.Factors[num4] = 1f;
        num4--;
        num5++;
        // Each sample sets a left and a right entry with factor cos(angle), stepping outward. With
        // the peak at 0.5 the pairs are 0.422/0.578 at 0.966, 0.35/0.65 at 0.866 and 0.288/0.712
        // at 0.707.
        while (num4 > 1)
        {
            PointF pointF = blendSamples[num6];
            float num9 = 0.3f * pointF.X * num2;
            blend.Positions[num4] = num7 - (num7 - num8) / (0.5f - num8) * num9;
            blend.Positions[num5] = num7 + (1f - num7) * 2f * num9;
            blend.Factors[num4] = (blend.Factors[num5] = pointF.Y);
            num4--;
            num5++;
            num6++;
        }

        // Indexes 0 and 1 sit at position 0 and indexes 9 and 10 at 1, all with factor 0, so both
        // ends show the start color c and the peak shows e.
        blend.Positions[num4] = num8;
        blend.Positions[num5] = num7 + (1f - num7) * num2;
        num5++;
        blend.Positions[num5] = 1f;
        linearGradientBrush.Blend = blend;
        return linearGradientBrush;
    }

    private void AddToPath(GdiRenderState a, GraphicsPath b)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            elements[i].Draw(b, filled, a.Matrix);
        }
    }

    /// <summary>
    /// Works like AddToPath, but each element also extends the given screen-space bounds.
    /// </summary>
    private void AddToPathWithBounds(GdiRenderState a, GraphicsPath b, Bounds2F c)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            elements[i].Draw(b, filled, a.Matrix, c);
        }
    }

    public void Render(RasterContext a)
    {
    }

    /// <summary>
    /// Model bounds come from the elements, measured through the supplied matrix.
    /// </summary>
    public void UpdateBounds(Bounds3D a, Matrix4D b)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            elements[i].UpdateBounds(a, b);
        }
    }

    public void Transform(ITransformer4D a, GraphicsConfig b)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            elements[i].Transform(a);
        }
    }
}

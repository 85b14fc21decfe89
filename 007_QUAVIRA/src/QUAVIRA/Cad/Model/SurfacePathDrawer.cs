/*
 * Records 2D path geometry, optionally extruded, as graphic elements in a surface's graphics,
 * grouped by plot color. The first Draw call registers a new node for the entity and block. Later
 * calls append to the current node while the color stays the same and chain a new node through
 * Next when it changes. Each call wraps its output in TextBegin and TextEnd markers. Unfilled
 * paths become 3D polylines through DrawToEdges. Filled paths become triangles, and a non-zero
 * hatch adds an offset copy joined by caps and quad strips. Points go through the shape transform
 * alone.
 */
using System.Collections.Generic;
using System.Drawing;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using static QUAVIRA.Cad.Drawing.DrawContext;
using QUAVIRA.Cad.Drawing.Surface;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using Graphics = QUAVIRA.Cad.Drawing.Surface.Graphics;
using Polyline3D = QUAVIRA.Math.Geometry.Polyline3D;
using Segment = QUAVIRA.Cad.Drawing.Surface.Segment;
using Triangle = QUAVIRA.Cad.Drawing.Surface.Triangle;

namespace QUAVIRA.Cad.Model
{
  /// <summary>
  /// Path drawer that uses a surface to output graphic elements with geometry and style info.
  /// </summary>
  internal class SurfacePathDrawer : IPathDrawer
  {
    private readonly DxfEntity ent;
    private readonly Surface context;
    private readonly bool filled;
    private readonly Graphics graphics;
    private readonly IGraphicElementBlock block;
    /// <summary>
    /// Tail of this drawer's node chain; it is null until the first non-empty path is drawn and is
    /// shared by every later call.
    /// </summary>
    private GraphicElement1Node currenNode;

    /// <summary>
    /// Construct a path drawer.
    /// </summary>
    /// <param name="ent">Owning entity.</param>
    /// <param name="context">Draw context.</param>
    /// <param name="filled">Are the paths to be output filled.</param>
    public SurfacePathDrawer(DxfEntity ent, Surface context, bool filled, Graphics graphics, IGraphicElementBlock block)
    {
      this.ent = ent;
      this.context = context;
      this.filled = filled;
      this.graphics = graphics;
      this.block = block;
    }

    public void DrawPath(IShape4D path, Color color)
    {
      // Same routing as the 2D overloads, but with the flat shape's own transform and filled flag
      // and no hatch.
      FlatShape4D flatShape4D = path.ToFlatShape();
      Draw(flatShape4D.FlatShape, color, flatShape4D.Transformation, flatShape4D.IsFilled, 0, false);
    }

    public void DrawPath(IShape2D path, Matrix4D shape2DTransformation, Color color, bool filled, bool polygon, double hatch)
    {
      Draw(path, color, shape2DTransformation, filled, hatch, false);
    }

    public void DrawCharPath(IShape2D path, Matrix4D shape2DTransformation, Color color, bool filled, double hatch)
    {
      // Character paths use the triangulation cache and keep per-edge flags on their triangles.
      Draw(path, color, shape2DTransformation, filled, hatch, true);
    }

    public bool IsSeparateCharDrawingPreferred()
    {
      return true;
    }

    /// <summary>
    /// Draw the specified path in the specified color.
    /// </summary>
    /// <param name="path">Path.</param>
    /// <param name="color">Color.</param>
    /// <param name="shape2DTransformation">Shape2D to 4D transformation.</param>
    private void Draw(IShape2D path, Color color, Matrix4D shape2DTransformation, bool filled, double hatch, bool isChar)
    {
      // Returning here means an empty path creates no node and no begin or end markers.
      if (!path.HasSegments)
        return;

      ArgbColor plotColor = context.GetPlotColor(ent, color, false);
      if (currenNode == null)
      {
        // Only this first node is registered with graphics; later nodes hang off it through Next.
        currenNode = new GraphicElement1Node(plotColor);
        graphics.AddNewGraphicElement(ent, block, currenNode);
      }
      else
      {
        // Consecutive paths of one color share a node, and a color change appends a node, so
        // colors A, A, B produce two nodes.
        if (currenNode.Color != plotColor)
        {
          currenNode.Next = new GraphicElement1Node(plotColor);
          currenNode = currenNode.Next;
        }
      }

      // Every non-empty path is bracketed by TextBegin here and TextEnd at the end, whatever its
      // kind.
      currenNode.Geometry.Add(TextBegin.Instance);
      if (!filled)
      {
        DrawToEdges(path, shape2DTransformation, hatch);
      }
      else
      {
        List<Triangulator2D.Triangle> triangles;
        List<Point2D> points;

        // Use cached result for char paths.
        if (isChar)
        {
          // The cached triangles index into the cache's Points, not into a fresh flattening.
          CharTriangulation triangulationResult = context.CharTriangulationCache.GetTriangulation(path, context.Config);
          triangles = triangulationResult.Triangles;
          points = triangulationResult.Points;
        }
        else
        {
          triangles = new List<Triangulator2D.Triangle>();
          points = new List<Point2D>();
          // Only the non-character branch flattens here; the hatch branch flattens again because
          // cached characters skip this step.
          Polyline2DCollection flattened = ShapeTool.GetFlattened(path, context.Config.ShapeFlattenEpsilon);
          IList<IList<Point2D>> pointListsToTriangulate = new List<IList<Point2D>>();
          foreach (Polyline2D polyline2D in flattened)
          {
            pointListsToTriangulate.Add(polyline2D);
          }
          Triangulator2D.Triangulate(pointListsToTriangulate, triangles, points);
        }
        // Wrapping the points in a polyline maps them all with the shape transform in one call,
        // and triangle indices then address points3D.
        Polyline2D pointsPolyline2D = new Polyline2D(points);
        Polyline3D points3D = pointsPolyline2D.ToPolyline3D(shape2DTransformation);
        if (hatch == 0)
        {

          // Add triangles.
          for (int i = 0; i < triangles.Count; i++)
          {
            Triangulator2D.Triangle triangle = triangles[i];
            // Evaluate borders created by triangulation. Set bits for those edges.
            if (isChar)
              currenNode.Geometry.Add(new TriangleWithEdges(points3D[triangle.I0], points3D[triangle.I1], points3D[triangle.I2], triangle.Edge0FixCount > 0, triangle.Edge1FixCount > 0, triangle.Edge2FixCount > 0));
            else
              currenNode.Geometry.Add(new Triangle(points3D[triangle.I0], points3D[triangle.I1], points3D[triangle.I2]));
          }
        }
        else if (hatch != 0)
        {
          IList<Polyline2D> flattenedPath = ShapeTool.GetFlattened(path, context.Config.ShapeFlattenEpsilon);
          IList<Polyline3D> paths = flattenedPath.ToPolyline3Ds(shape2DTransformation);
          // The offset transform is a new matrix, leaving shape2DTransformation unchanged for the
          // base geometry and the normals.
          Matrix4D shape2DTransformation2 = shape2DTransformation * Transformation4D.Translation(0, 0, hatch);
          Polyline3D points3D2 = pointsPolyline2D.ToPolyline3D(shape2DTransformation2);
          IList<Polyline3D> extrusion = flattenedPath.ToPolyline3Ds(shape2DTransformation2);
          // Positive hatch reverses the base cap (I0, I2, I1) and negative hatch reverses the
          // offset cap, so the caps always have opposite winding.
          if (hatch > 0) {
            for (int i = 0; i < triangles.Count; i++)
            {
              Triangulator2D.Triangle triangle = triangles[i];
              currenNode.Geometry.Add(new Triangle(points3D[triangle.I0], points3D[triangle.I2], points3D[triangle.I1]));
            }
            for (int i = 0; i < triangles.Count; i++)
            {
              Triangulator2D.Triangle triangle = triangles[i];
              currenNode.Geometry.Add(new Triangle(points3D2[triangle.I0],
                                                  points3D2[triangle.I1],
                                                  points3D2[triangle.I2]));
            }
          }
          else
          {
            for (int i = 0; i < triangles.Count; i++)
            {
              Triangulator2D.Triangle triangle = triangles[i];
              currenNode.Geometry.Add(new Triangle(points3D[triangle.I0], points3D[triangle.I1], points3D[triangle.I2]));
            }
            for (int i = 0; i < triangles.Count; i++)
            {
              Triangulator2D.Triangle triangle = triangles[i];
              currenNode.Geometry.Add(new Triangle(points3D2[triangle.I0],
                                                  points3D2[triangle.I2],
                                                  points3D2[triangle.I1]));
            }
          }
          // paths, extrusion and flattenedPath share indices because all three come from one
          // flattening.
          for (int i = paths.Count - 1; i >= 0; i--)
          {
            Polyline3D p1 = paths[i];
            Polyline3D p2 = extrusion[i];
            Polyline2D original = flattenedPath[i];
            IList<Vector3D> normals = new List<Vector3D>(p1.Count + 1);
            // Normal j belongs to the edge from vertex j to vertex (j + 1) % Count, so with 4
            // vertices edge 3 wraps to vertex 0. (dir.Y, -dir.X) maps direction (1, 0) to (0, -1,
            // 0).
            for (int j = 0; j < p1.Count; j++)
            {
              int next = (j + 1) % p1.Count;
              Vector2D dir = original[next] - original[j];
              normals.Add(shape2DTransformation.Transform(new Vector3D(dir.Y, -dir.X, 0)));
            }
            // The repeated first normal leaves Count + 1 normals for the closed strip.
            normals.Add(normals[0]);
            currenNode.Geometry.Add(new QuadStrip2(p1,
                                                  p2,
                                                  normals,
                                                  0, 0));
          }
        }
      }

      currenNode.Geometry.Add(TextEnd.Instance);
    }

    private void DrawToEdges(IShape2D path, Matrix4D shape2DTransformation, double hatch)
    {
      IList<Polyline2D> flattenedPath = ShapeTool.GetFlattened(path, context.Config.ShapeFlattenEpsilon);
      IList<Polyline3D> paths = flattenedPath.ToPolyline3Ds(shape2DTransformation);
      foreach (Polyline3D points3D in paths)
      {
        // The full name picks the surface primitive, since Polyline3D alone means the geometry
        // type from the alias.
        currenNode.Geometry.Add(QUAVIRA.Cad.Drawing.Surface.Polyline3D.CreatePrimitive(points3D));
      }
      if (hatch != 0)
      {
        // Builds offset copies of every contour with the shape transform multiplied by a Z
        // translation of hatch.
        IList<Polyline3D> extrusion = flattenedPath.ToPolyline3Ds(shape2DTransformation * Transformation4D.Translation(0, 0, hatch));
        foreach (Polyline3D translationPath in extrusion)
        {
          currenNode.Geometry.Add(QUAVIRA.Cad.Drawing.Surface.Polyline3D.CreatePrimitive(translationPath));
        }
        // Each base vertex is joined to its offset twin by a segment, walking contours and
        // vertices from last to first.
        for (int i = paths.Count - 1; i >= 0; i--)
        {
          Polyline3D p1 = paths[i];
          Polyline3D p2 = extrusion[i];
          for (int j = p1.Count - 1; j >= 0; j--)
          {
            currenNode.Geometry.Add(new Segment(p1[j], p2[j]));
          }
        }
      }
    }
  }
}

/*
 * Writes 2D path geometry, optionally extruded, to a surface graphics factory. Each public draw
 * call funnels into Draw. Draw flattens the path, sets the entity's plot color on the factory, and
 * maps points through a clone of the surface transformer composed with the shape transform.
 * Unfilled paths become polylines. Filled paths are triangulated, and character paths take their
 * triangulation from the context's cache. A non-zero hatch adds a copy offset by Translation(0, 0,
 * hatch), joined to the base by connecting lines or, when filled, by caps and quad-strip side
 * walls.
 */
using System.Collections.Generic;
using System.Drawing;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using static QUAVIRA.Cad.Drawing.DrawContext;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model
{
  /// <summary>
  /// Path drawer that uses an <see cref="ISurfaceGraphicsFactory"/> to output its geometry.
  /// </summary>
  internal class FactoryPathDrawer : IPathDrawer
  {
    /// <summary>
    /// Passed with each color to the context to resolve the plot color set on the factory.
    /// </summary>
    private readonly DxfEntity ent;
    /// <summary>
    /// Supplies the flatten tolerance, plot colors, surface transformer and character triangulation
    /// cache.
    /// </summary>
    private readonly Surface context;
    private readonly bool filled;
    private readonly ISurfaceGraphicsFactory surfaceGraphicsFactory;

    /// <summary>
    /// Construct a path drawer.
    /// </summary>
    /// <param name="ent">Owning entity.</param>
    /// <param name="context">Context.</param>
    /// <param name="filled">Are the paths to be output filled.</param>
    /// <param name="surfaceGraphicsFactory">Surface graphics factory where the geometry is written to.</param>
    public FactoryPathDrawer(DxfEntity ent, Surface context, bool filled, ISurfaceGraphicsFactory surfaceGraphicsFactory)
    {
      this.ent = ent;
      this.context = context;
      this.filled = filled;
      this.surfaceGraphicsFactory = surfaceGraphicsFactory;
    }

    public void DrawPath(IShape4D path, Color color)
    {
      // The flat shape carries its own transform and filled flag; 4D shapes are drawn without
      // hatch and never as characters.
      FlatShape4D flatShape4D = path.ToFlatShape();
      Draw(flatShape4D.FlatShape, color, flatShape4D.Transformation, flatShape4D.IsFilled, 0, false);
    }

    public void DrawPath(IShape2D path, Matrix4D shape2DTransformation, Color color, bool filled, bool polygon, double hatch)
    {
      Draw(path, color, shape2DTransformation, filled, hatch, false);
    }

    public void DrawCharPath(IShape2D path, Matrix4D shape2DTransformation, Color color, bool filled, double hatch)
    {
      // Marking the path as a character lets Draw reuse cached triangulations and pass per-edge
      // flags with each triangle.
      Draw(path, color, shape2DTransformation, filled, hatch, true);
    }

    public bool IsSeparateCharDrawingPreferred()
    {
      // Always true, so callers that check it can route each character through DrawCharPath.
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
      // A path without segments emits nothing, and the factory color is left unchanged.
      if (!path.HasSegments)
        return;
      ISurfaceGraphicsFactory factory = surfaceGraphicsFactory;
      // The flattened contours feed the outlines, the side walls and the non-character
      // triangulation.
      IList<Polyline2D> flattened = ShapeTool.GetFlattened(path, context.Config.ShapeFlattenEpsilon);

      surfaceGraphicsFactory.SetColor(context.GetPlotColor(ent, color, false));

      // Cloning keeps the compositions below, including the hatch translation, from altering the
      // context's own transformer.
      DrawingEntity transformationStack = (DrawingEntity) context.GetSurfaceTransformer().Clone();
      transformationStack.Compose(shape2DTransformation);
      if (!filled)
      {
        // Converted before the hatch translation is composed into the same stack, so these stay at
        // the base position.
        IList<Polyline4D> flattenedPolylines = flattened.ToPolyline4Ds(transformationStack);
        foreach (Polyline4D flattenedPolyline in flattenedPolylines)
        {
          factory.CreatePolyline(flattenedPolyline, flattenedPolyline.Closed);
        }
        if (hatch != 0)
        {
          // Compose changes the stack in place, so every point converted after this line lands on
          // the offset copy.
          transformationStack.Compose(Transformation4D.Translation(0, 0, hatch));
          IList<Polyline4D> translatedPolylines = flattened.ToPolyline4Ds(transformationStack);
          foreach (Polyline4D translatedPolyline in translatedPolylines)
          {
            factory.CreatePolyline(translatedPolyline, translatedPolyline.Closed);
          }
          // One two-point polyline is refilled for every connecting line instead of allocating one
          // per vertex.
          Polyline4D points = new Polyline4D(2);
          points.Add(Vector4D.Zero);
          points.Add(Vector4D.Zero);
          // Contours and vertices match by index in both lists because both come from the same
          // flattened list; each vertex pair becomes a line from base to offset copy.
          for (int i = flattenedPolylines.Count - 1; i >= 0; i--)
          {
            Polyline4D p1 = flattenedPolylines[i];
            Polyline4D p2 = translatedPolylines[i];
            for (int j = p1.Count - 1; j >= 0; j--)
            {
              points[0] = p1[j];
              points[1] = p2[j];
              factory.CreatePolyline(points, false);
            }
          }
        }
      }
      else
      {
        List<Triangulator2D.Triangle> triangles;
        List<Point2D> points;
        
        // Use cached result for char paths.
        if (isChar)
        {
          // The cached triangles index into the cache's own Points list, not into the flattening
          // above.
          CharTriangulation triangulationResult = context.CharTriangulationCache.GetTriangulation(path, context.Config);
          triangles = triangulationResult.Triangles;
          points = triangulationResult.Points;
        }
        else
        {
          triangles = new List<Triangulator2D.Triangle>();
          points = new List<Point2D>();
          // All contours are passed to Triangulate together, and it fills the triangle and point
          // lists.
          IList<IList<Point2D>> pointListsToTriangulate = new List<IList<Point2D>>();
          foreach (Polyline2D polyline2D in flattened)
          {
            pointListsToTriangulate.Add(polyline2D);
          }
          Triangulator2D.Triangulate(pointListsToTriangulate, triangles, points);
        }
        // Wrapping the points in a polyline transforms every vertex at once, and triangle indices
        // I0, I1 and I2 then address points4D directly.
        Polyline2D pointsPolyline2D = new Polyline2D(points);
        Polyline4D points4D = pointsPolyline2D.ToPolyline4D(transformationStack);
        if (hatch == 0)
        {
          // Add triangles
          for (int i = 0; i < triangles.Count; i++)
          {
            Triangulator2D.Triangle triangle = triangles[i];
            // Evaluate borders created by triangulation. Set bits for those edges.
            if (isChar)
              surfaceGraphicsFactory.CreateTriangle(points4D[triangle.I0], points4D[triangle.I1], points4D[triangle.I2], new bool[] { triangle.Edge0FixCount > 0, triangle.Edge1FixCount > 0, triangle.Edge2FixCount > 0 });
            else
              surfaceGraphicsFactory.CreateTriangle(points4D[triangle.I0], points4D[triangle.I1], points4D[triangle.I2], null);
          }
        }
        else if (hatch != 0)
        {
          // Side-wall base contours are taken before the translation is composed; after it, the
          // translated points and contours come from the same stack.
          IList<Polyline4D> flattenedPolylines = flattened.ToPolyline4Ds(transformationStack);

          transformationStack.Compose(Transformation4D.Translation(0, 0, hatch));
          Polyline4D translatedPoints4D = pointsPolyline2D.ToPolyline4D(transformationStack);
          IList<Polyline4D> translatedPolylines = flattened.ToPolyline4Ds(transformationStack);
          // For positive hatch the base cap is emitted with I1 and I2 swapped, and for negative
          // hatch the offset cap is, so the two caps always have opposite winding.
          if (hatch>0) {
            for (int i = 0; i < triangles.Count; i++)
            {
              Triangulator2D.Triangle triangle = triangles[i];
              surfaceGraphicsFactory.CreateTriangle(points4D[triangle.I0], points4D[triangle.I2], points4D[triangle.I1], null);
            }
            for (int i = 0; i < triangles.Count; i++)
            {
              Triangulator2D.Triangle triangle = triangles[i];
              surfaceGraphicsFactory.CreateTriangle(translatedPoints4D[triangle.I0],
                                                   translatedPoints4D[triangle.I1],
                                                   translatedPoints4D[triangle.I2], null);
            }
          }
          else
          {
            for (int i = 0; i < triangles.Count; i++)
            {
              Triangulator2D.Triangle triangle = triangles[i];
              surfaceGraphicsFactory.CreateTriangle(points4D[triangle.I0], points4D[triangle.I1], points4D[triangle.I2], null);
            }
            for (int i = 0; i < triangles.Count; i++)
            {
              Triangulator2D.Triangle triangle = triangles[i];
              surfaceGraphicsFactory.CreateTriangle(translatedPoints4D[triangle.I0],
                                                   translatedPoints4D[triangle.I2],
                                                   translatedPoints4D[triangle.I1], null);
            }
          }

          for (int i = flattenedPolylines.Count - 1; i >= 0; i--)
          {
            Polyline4D p1 = flattenedPolylines[i];
            Polyline4D p2 = translatedPolylines[i];
            Polyline2D original = flattened[i];
            // There is one normal per edge from vertex j to the next, wrapping to vertex 0 after
            // the last. (dir.Y, -dir.X) turns the 2D direction a quarter turn clockwise, so
            // direction (1, 0) gives normal (0, -1, 0).
            IList<Vector3D> normals = new List<Vector3D>(p1.Count + 1);
            for (int j = 0; j < p1.Count; j++)
            {
              int next = (j + 1) % p1.Count;
              Vector2D dir = original[next] - original[j];
              normals.Add(transformationStack.TransformVector3D(new Vector3D(dir.Y, -dir.X, 0)));
            }
            // Repeating the first normal gives Count + 1 entries, closing the strip back to its
            // start.
            normals.Add(normals[0]);
            factory.CreateQuadStrip(p1,
                                      p2,
                                      normals,
                                      0,
                                      0);
          }
        }
      }

    }
  }
}

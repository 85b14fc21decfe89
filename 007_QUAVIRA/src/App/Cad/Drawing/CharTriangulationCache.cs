/*
 * Turns a character outline into triangles and caches the result per shape object and flattening
 * tolerance, so repeated requests reuse the earlier work. On a cache miss the shape is flattened
 * into polylines, the overlapping outlines are merged into one set of loops, and those loops are
 * triangulated into a triangle list and a point list.
 */
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using System.Collections.Generic;

namespace QUAVIRA.Cad.Drawing {
   /// <summary>Cache of character tessellation.</summary>
   public class CharTriangulationCache {
      /// <summary>
      /// On a miss, builds the triangulation and stores it, so a later call with the same shape
      /// object and epsilon returns that same instance; entries are never removed.
      /// </summary>
      internal CharTriangulation GetTriangulation( IShape2D shape, GraphicsConfig gc ) {
         CharTriangulation result;
         CharTriangulationKey key = new CharTriangulationKey( shape, gc.ShapeFlattenEpsilon );
         if ( triangulations.TryGetValue( key, out result ) ) {
            return result;
         }
         result = new CharTriangulation( shape, gc );
         triangulations.Add( key, result );
         return result;
      }
      private Dictionary<CharTriangulationKey, CharTriangulation> triangulations = new Dictionary<CharTriangulationKey, CharTriangulation>();
   }

   internal struct CharTriangulationKey {
      internal CharTriangulationKey( IShape2D shape, double shapeFlattenEpsilon ) {
         this.shape = shape;
         this.shapeFlattenEpsilon = shapeFlattenEpsilon;
      }
      /// <summary>
      /// Hashes only the shape, so keys differing only in epsilon share a bucket and are told apart
      /// by Equals.
      /// </summary>
      public override int GetHashCode() {
         return shape.GetHashCode();
      }
      public override bool Equals( object obj ) {
         CharTriangulationKey other = (CharTriangulationKey)obj;
         // Shape is compared by reference through the interface, so an equal but distinct shape
         // object misses the cache.
         return shape == other.shape && shapeFlattenEpsilon == other.shapeFlattenEpsilon;
      }
      private IShape2D shape;
      private double shapeFlattenEpsilon;
   }

   internal class CharTriangulation {
      internal CharTriangulation( IShape2D shape, GraphicsConfig gc ) {
         IList<Polyline2D> polylines = ShapeTool.GetFlattened( shape, gc.ShapeFlattenEpsilon );
         // When flattening yields null, both lists become null, so readers of Triangles and Points
         // must expect null.
         if ( polylines != null ) {
            List<Polygon2D> polygons = new List<Polygon2D>( polylines.Count );
            for ( int i = 0; i < polylines.Count; ++i ) {
               Polygon2D polygon = new Polygon2D( polylines[ i ] );
               polygons.Add( polygon );
            }
            // A union with nonzero fill merges overlapping outlines into non-overlapping loops
            // before triangulation.
            IList<Polygon2D> union = GarlaviaClipper2D.Clip( GarlaviaClipOperation.Union, polygons, false, EmptyPolygonArray, PolygonFillMode.NonZero );
            List<IList<Point2D>> loops = new List<IList<Point2D>>( union.Count );
            loops.AddRange( union );
            Triangulator2D.Triangulate( loops, triangles, points, 1e-10 );
         } else {
            triangles = null;
            points = null;
         }
      }
      public List<Triangulator2D.Triangle> Triangles {
         get { return triangles; }
      }
      public List<Point2D> Points {
         get { return points; }
      }
      private List<Triangulator2D.Triangle> triangles = new List<Triangulator2D.Triangle>();
      private List<Point2D> points = new List<Point2D>();
      private static readonly Polygon2D[] EmptyPolygonArray = new Polygon2D[ 0 ];
   }
}

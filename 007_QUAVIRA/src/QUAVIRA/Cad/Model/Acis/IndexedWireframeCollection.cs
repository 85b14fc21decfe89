using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Model.Acis.SatEntities;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis
{
   /// <summary>
   ///    A set of wireframe entities (lines, loops, etc.). The advantage of this wireframe collection is that it can reuse
   ///    points, which greatly reduces the number of points. E.g., the wires a, b, c, and d in the example below use only 5 points:
   ///    ---------
   ///    ------- |
   ///    | |
   ///    c d | |
   ///    | |
   ///    | | |
   ///    | | |
   ///    a------- b
   /// 
   ///    Each line of wireframe data is either a line between to points or a loop connecting one or more points. A point
   ///    may occur any number of times as a start or end point of wires. Wires are only stored once if they are exact
   ///    duplicates. Duplicate points are stored once and reused by re-indexing.
   ///    
   ///    Optionally a transformation can be passed in. If so, all points will be transformed by it before added. If a cheap
   ///    transformation is known that can be applied to the entire IndexedWireframeCollection, it may be beneficial to
   ///    apply it as transformation to the entire IndexedWireframeCollection through SetTransform.
   /// </summary>
   ///
   public class IndexedWireframeCollection
   {
      /// <summary>
      /// The accuracy is only stored and handed back through Accuracy; point reuse below matches
      /// points by Point3D equality, not by this tolerance.
      /// </summary>
      public IndexedWireframeCollection( Accuracy accuracy )
      {
         this.accuracy = accuracy;
      }



      /// <summary>
      /// Returns the index of an equal point already stored, or appends the point and returns its
      /// new index. Points are never removed, so an index handed out stays valid for the life of
      /// the collection.
      /// </summary>
      private int AddTransformedPoint( Point3D point )
      {
         if ( !this.pointIndexes.TryGetValue( point, out int num ) )
         {
            // The new index equals the count before the add, so points and pointIndexes always
            // stay in step: points[pointIndexes[p]] is p.
            num = this.points.Count;
            this.pointIndexes[ point ] = num;
            this.points.Add( point );
         }

         return num;
      }

      /// <summary>
      /// The current transform is applied before the lookup, so two inputs that differ but map to
      /// the same transformed point share one index.
      /// </summary>
      public int AddPoint( Point3D point )
      {
         return this.AddTransformedPoint( this.transform.Transform( point ) );
      }

      public int AddPoint( SatPoint point )
      {
         return this.AddTransformedPoint( point.GetTransformedLocation( this.transform ) );
      }

      /// <summary>
      /// Only one transform may be active at a time; a second call without UnsetTransform in
      /// between throws. Points added earlier keep the transform that was in effect when they were
      /// added.
      /// </summary>
      public void SetTransform( Matrix4D trafo )
      {
         // The check is against Identity, so passing Identity here never counts as setting a
         // transform.
         if ( this.transform != Matrix4D.Identity )
         {
            throw new NotSupportedException( StringLookup.GetString( 42752 ) );
         }

         this.transform = trafo;
      }

      public void UnsetTransform()
      {
         this.transform = Matrix4D.Identity;
      }

      public Accuracy Accuracy
      {
         get
         {
            return this.accuracy;
         }
      }

      /// <summary>
      /// The indexes are not checked against the point list; an out-of-range index only fails
      /// later, when GetPoints indexes into the point array.
      /// </summary>
      public void AddWire( int startIndex, int endIndex )
      {
         LineWire wire = new LineWire( startIndex, endIndex );
         // The dictionary is keyed by the wire's own value, so an exact duplicate replaces the
         // stored entry instead of adding a second one. Because LineWire orders its two indexes,
         // (3, 7) and (7, 3) count as the same wire.
         this.lineWires[ wire ] = wire;
      }

      public void AddWire( SatPoint startPoint, SatPoint endPoint )
      {
         this.AddWire( this.AddPoint( startPoint ), this.AddPoint( endPoint ) );
      }

      public void AddWire( Point3D startPoint, Point3D endPoint )
      {
         this.AddWire( this.AddPoint( startPoint ), this.AddPoint( endPoint ) );
      }

      /// <summary>
      /// Loops are not deduplicated: adding the same loop twice stores it twice. The array is kept
      /// by reference, so a caller that changes it afterwards also changes the stored loop.
      /// </summary>
      public void AddLoop( int[] indexes, bool closed )
      {
         this.loopWires.Add( new LoopWire( indexes, closed ) );
      }

      /// <summary>
      /// Points are indexed in the order the collection enumerates them, so loop order follows that
      /// enumeration.
      /// </summary>
      public void AddLoop( ICollection<Point3D> loopPoints, bool closed )
      {
         int[] array = new int[ loopPoints.Count ];
         int num = 0;
         foreach ( Point3D item in loopPoints )
         {
            array[ num++ ] = this.AddPoint( item );
         }

         this.AddLoop( array, closed );
      }

      /// <summary>
      ///    This method returns a copy of the added points. For large amounts of wires this may be inefficient. A more optimal
      ///    implementation may use a cached array.
      /// </summary>
      ///
      public Point3D[] Points
      {
         get
         {
            return this.points.ToArray();
         }
      }

      /// <summary>
      ///    This method returns a copy of the added wires. For large amounts of wires this may be inefficient. A more optimal
      ///    implementation may use a cached array.
      /// </summary>
      ///
      public IWire[] Wires
      {
         get
         {
            // Line wires come first, then loops. Dictionary order is not guaranteed, so the order
            // of line wires in this array may differ from the order in which they were added.
            IWire[] array = new IWire[ this.lineWires.Count + this.loopWires.Count ];
            int num = 0;
            foreach ( LineWire value in this.lineWires.Values )
            {
               array[ num++ ] = value;
            }

            foreach ( LoopWire item in this.loopWires )
            {
               array[ num++ ] = item;
            }

            return array;
         }
      }

      /// <summary>
      ///    Includes the bounds of all points in the wireframe collection in the specified bounds.
      /// </summary>
      ///
      /// <param name="bounds"> The bounds to be updated. </param>
      /// <param name="transformation"> A transformation to be applied. </param>
      /// <returns> The number of wires included. </returns>
      ///
      public int AddBounds( Bounds3D bounds, Matrix4D transformation )
      {
         foreach ( Point3D point in this.points )
         {
            // This transformation is applied on top of any transform already applied when the
            // points were added.
            bounds.Update( transformation.Transform( point ) );
         }

         return this.lineWires.Count + this.loopWires.Count;
      }
      
      private readonly Accuracy accuracy;
      private readonly List<Point3D> points = new List<Point3D>();
      private readonly IDictionary<Point3D, int> pointIndexes = new Dictionary<Point3D, int>();
      private readonly Dictionary<LineWire, LineWire> lineWires = new Dictionary<LineWire, LineWire>();
      private readonly List<LoopWire> loopWires = new List<LoopWire>();
      private Matrix4D transform = Matrix4D.Identity;

      /// <summary>
      /// Undirected edge between two point indexes, stored with the smaller index first so that
      /// equality and hashing do not depend on direction.
      /// </summary>
      public class LineWire : IWire
      {
         public LineWire( int startIndex, int endIndex )
         {
            // When both indexes are equal, both branches give the same result, and the wire is a
            // single point.
            if ( startIndex < endIndex )
            {
               this.startIndex = startIndex;
               this.endIndex = endIndex;
            }
            else
            {
               this.startIndex = endIndex;
               this.endIndex = startIndex;
            }
         }

         public int[] Indexes
         {
            get
            {
               // A degenerate wire whose start equals its end reports one index instead of two;
               // GetPoints and NumberPoints use the same rule so all three always agree.
               if ( this.startIndex != this.endIndex )
               {
                  return new int[] { this.startIndex, this.endIndex };
               }

               return new int[] { this.startIndex };
            }
         }

         public Point3D[] GetPoints( Point3D[] pointSet )
         {
            if ( this.startIndex != this.endIndex )
            {
               return new Point3D[] { this.GetStartPoint( pointSet ), this.GetEndPoint( pointSet ) };
            }

            return new Point3D[] { this.GetStartPoint( pointSet ) };
         }

         public int NumberPoints
         {
            get
            {
               if ( this.startIndex != this.endIndex )
               {
                  return 2;
               }

               return 1;
            }
         }

         /// <summary>
         /// Relies on the ordering done in the constructor; two wires are equal only when both
         /// ordered indexes match.
         /// </summary>
         public override bool Equals( object o )
         {
            if ( this == o )
            {
               return true;
            }

            LineWire lineWire = o as LineWire;
            if ( lineWire == null )
            {
               return false;
            }

            if ( this.endIndex != lineWire.endIndex )
            {
               return false;
            }

            if ( this.startIndex != lineWire.startIndex )
            {
               return false;
            }

            return true;
         }

         public override int GetHashCode()
         {
            // Standard 31-multiplier combination. For example, (2, 5) hashes to 31 * 2 + 5 = 67.
            // Overflow simply wraps, since C# is unchecked by default.
            int num = this.startIndex;
            num = 31 * num + this.endIndex;
            return num;
         }

         private Point3D GetStartPoint( Point3D[] pointSet )
         {
            return pointSet[ this.startIndex ];
         }

         private Point3D GetEndPoint( Point3D[] pointSet )
         {
            return pointSet[ this.endIndex ];
         }

         private readonly int startIndex;
         private readonly int endIndex;
      }

      /// <summary>
      /// Polyline through the given point indexes; when closed, the first point is repeated at the
      /// end. An empty index array with closed set throws IndexOutOfRangeException on access to
      /// element 0.
      /// </summary>
      public class LoopWire : IWire
      {
         public LoopWire( int[] indexes, bool closed )
         {
            this.indexes = indexes;
            this.closed = closed;
         }

         public int[] Indexes
         {
            get
            {
               // For example, indexes {4, 1, 9} with closed set give {4, 1, 9, 4}, which has
               // length 4.
               int[] array = new int[ this.closed ? this.indexes.Length + 1 : this.indexes.Length ];
               Array.Copy( this.indexes, array, this.indexes.Length );
               if ( this.closed )
               {
                  array[ this.indexes.Length ] = array[ 0 ];
               }

               return array;
            }
         }

         public Point3D[] GetPoints( Point3D[] pointSet )
         {
            Point3D[] array = new Point3D[ this.closed ? this.indexes.Length + 1 : this.indexes.Length ];
            // Filling order does not matter because each slot is written independently; slot 0 is
            // always filled before the closing copy reads it.
            for ( int num = this.indexes.Length - 1; num >= 0; num-- )
            {
               array[ num ] = pointSet[ this.indexes[ num ] ];
            }

            if ( this.closed )
            {
               array[ this.indexes.Length ] = array[ 0 ];
            }

            return array;
         }

         public int NumberPoints
         {
            get
            {
               if ( !this.closed )
               {
                  return this.indexes.Length;
               }

               return this.indexes.Length + 1;
            }
         }

         private readonly int[] indexes;
         private readonly bool closed;
      }

      /// <summary>
      ///    Either a LineWire or a LoopWire. The concept allows a unified way of mixing both types of wires in one
      ///    IndexedWireframeCollection.
      /// </summary>
      ///
      public interface IWire
      {
         /// <summary>
         ///    The indexes of the points defining the line wire or loop wire. A line wire two points if the start and end-point
         ///    are
         ///    different. A point-wire has just one index. A closed loop wire has its first index repeated at the end of the
         ///    array.
         /// </summary>
         ///
         int[] Indexes { get; }

         /// <summary>
         ///    Given a set of points, returns an array with the points defining the wire. Essentially an indexing operation into
         ///    pointSet based on Indexes. A closed loop wire has its first point repeated at the end of the array.
         /// </summary>
         ///
         Point3D[] GetPoints( Point3D[] pointSet );

         /// <summary>
         ///    The total number of points for the wire. Equal to the length in GetPoints(Point3D[]) and Indexes.
         /// </summary>
         ///
         int NumberPoints { get; }
      }
   }
}

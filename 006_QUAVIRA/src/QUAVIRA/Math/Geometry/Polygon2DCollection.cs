using System;
using System.Collections.Generic;
using System.IO;
using QUAVIRA.Math.Exact.Geometry;

namespace QUAVIRA.Math.Geometry
{
	/// Represents a list of 2D polygons.
	[Serializable]
	public class Polygon2DCollection: List<Polygon2D>,
		IShape2D
	{
		#region Construction

		/// Creates an empty instance.
		public Polygon2DCollection()
		{
		}

		/// Creates an empty instance with the specified capacity.
		/// The number of polygons the list initially can hold.
		public Polygon2DCollection( int capacity )
			: base( capacity )
		{
		}

		/// Creates an instance containing the polygons from the specified 
		/// collection.
		/// A collection of polygons.
		public Polygon2DCollection( IEnumerable<Polygon2D> collection )
			: base( collection )
		{
		}

		/// Creates an instance that is the concatenation of the
		/// specified polygon collections.
		/// The polygon collections that should be concatenated into one.
		public Polygon2DCollection( params IEnumerable<Polygon2D>[] collections )
		{
			// Collections are appended in argument order, and each keeps its own polygon order.
			foreach (IEnumerable<Polygon2D> collection in collections)
				foreach (Polygon2D polygon in collection)
					Add( polygon );
		}

		/// Creates a polygon collection for the specified faces, representing them as 2D
		/// polygons.
		/// The faces to convert to 2D polygons.
		public Polygon2DCollection( ICollection<Polygon2BR> polygons )
			: base( polygons.Count )
		{
			// The list is presized to the face count, since exactly one polygon is added per face.
			foreach (Polygon2BR polygon in polygons)
				Add( polygon.ToPolygon2D() );
		}

		/// Creates a polygon collection for the specified faces, representing them as 2D
		/// polygons.
		/// The faces to convert to 2D polygons.
		/// Another collection of faces to convert to 2D polygons.
		public Polygon2DCollection( ICollection<Polygon2BR> polygons1, ICollection<Polygon2BR> polygons2 )
			: base( polygons1.Count + polygons2.Count )
		{
			// Faces from the first collection come before those from the second, matching the
			// capacity sum above.
			foreach (Polygon2BR polygon in polygons1)
				Add( polygon.ToPolygon2D() );
			foreach (Polygon2BR polygon in polygons2)
				Add( polygon.ToPolygon2D() );
		}

		/// Creates a polygon collection for the specified faces, representing them as 2D
		/// polygons.
		/// The faces to convert to 2D polygons.
		public Polygon2DCollection( ICollection<Polygon2LR> polygons )
			: base( polygons.Count )
		{
			foreach (Polygon2LR polygon in polygons)
				Add( polygon.ToPolygon2D() );
		}

		/// Creates a polygon collection for the specified faces, representing them as 2D
		/// polygons.
		/// The faces to convert to 2D polygons.
		/// Another collection of faces to convert to 2D polygons.
		public Polygon2DCollection( ICollection<Polygon2LR> polygons1, ICollection<Polygon2LR> polygons2 )
			: base( polygons1.Count + polygons2.Count )
		{
			foreach (Polygon2LR polygon in polygons1)
				Add( polygon.ToPolygon2D() );
			foreach (Polygon2LR polygon in polygons2)
				Add( polygon.ToPolygon2D() );
		}

		/// Creates a polygon collection from the specified polyline collection, closing
		/// the polylines to form polygons.
		/// A collection of polylines.
		public Polygon2DCollection( IEnumerable<Polyline2D> collection )
		{
			// Each polyline is closed into a polygon, so the result keeps one polygon per
			// polyline, in input order.
			foreach (Polyline2D polyline in collection)
				Add( new Polygon2D( polyline ) );
		}

		#endregion

		#region Methods

		/// Creates a segment iterator for the segments of the polygons in this
		/// collection.
		/// A segment iterator instance.
		public ISegment2DIterator CreateIterator()
		{
			return Shape2DCollectionIterator.Create( this, false );
		}

		/// Expands the specified bounding box to fit this list of polygons.
		/// The bounding box to expand.
		public void AddToBounds( Bounds2D bounds )
		{
			foreach (Polygon2D polygon in this)
				polygon.AddToBounds( bounds );
		}

		#endregion

		#region Properties

		/// Indicates whether this shape contains at least one segment.
		/// true if this shape contains at least one segment.
		public bool HasSegments
		{
			get
			{
				// Stops at the first polygon that has a segment; an empty collection, or one whose
				// polygons are all empty, reports false.
				foreach (Polygon2D polygon in this)
					if (polygon.HasSegments)
						return true;

				return false;
			}
		}

		#endregion

		#region Serialization

		/// Writes this object to the specified binary writer.
		public void Write( BinaryWriter w )
		{
			// The count goes first so Read knows how many polygons follow; it must stay a uint to
			// match ReadUInt32 in Read.
			w.Write( (uint)Count );

			// Polygons are written in list order, and Read appends them in the same order, so a
			// round trip keeps their order.
			foreach (Polygon2D polygon in this)
				polygon.Write( w );
		}

		/// Reads a polygon collection from the specified reader.
		/// The reader to read the polygon collection from.
		/// A polygon collection.
		public static Polygon2DCollection Read( BinaryReader r )
		{
			uint count = r.ReadUInt32();

			// The count is stored as an unsigned 32-bit value, so a value above int.MaxValue
			// cannot fit in the int capacity or in List indexing; it is rejected before the cast
			// below, which would otherwise turn negative and throw from the capacity constructor.
			if (count > int.MaxValue)
				throw new Exception( $"{StringTable.GetString( 360 )}{count}{StringTable.GetString( 380 )}{int.MaxValue}{StringTable.GetString( 358 )}" );

			// Presizing to the stored count avoids regrowing the list while reading; a count of
			// zero yields an empty collection and reads nothing further.
			Polygon2DCollection polygons = new( (int)count );

			for (uint i = 0; i < count; i++)
				polygons.Add( Polygon2D.Read( r ) );

			return polygons;
		}
		#endregion
	}
}

/*
 * Clips world-space geometry against a 2D polygon that lies in a clip space, either removing what
 * lies inside the polygon or what lies outside it. It keeps the clip-to-world matrix together with
 * its inverse. It maps points, polygons and polylines into clip space, hands them to Garlavia
 * clippers that share one single-element polygon array, and maps the results back. A polygon whose
 * plane is seen edge-on in clip space is handled as a line: the line is clipped in 2D, and the
 * polygon is then cut between planes through the ends of each kept piece. One-element buffers and
 * a line segment are reused on every call.
 */
#region --- Using directives ---

using System;
using System.Collections.Generic;

using QUAVIRA.Cad.Base;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using Polyline3D = QUAVIRA.Math.Geometry.Polyline3D;

#endregion

namespace QUAVIRA.Cad.Drawing;

/// <summary>
/// Clips 3D models against a (2D clipping) polygon.
/// </summary>
internal class ViewportClipper : IClipper3D
{
	/// <summary>Initializes an instance for the given clipping polygon.</summary>
	/// <param name="clipToWorld">Transformation from clip space to world space.</param>
	/// <param name="clippingPolygon">
	/// Clipping polygon. The coordinates are in clip space.
	/// </param>
	/// <param name="inside">True if the polygons must be clipped from the inside, false otherwise.</param>
	public ViewportClipper( Matrix4D clipToWorld, Polygon2D clippingPolygon, bool inside )
	{
		// The three clippers are built over clippingPolygons, a one-element array, so each of them
		// sees the same polygon.
		polygon = clippingPolygon;
		clipInside = inside;
		clippingPolygons[ 0 ] = clippingPolygon;
		clipper2D = new GarlaviaClipper2D( clippingPolygons, inside, FillMode );
		clipper3D = new GarlaviaClipper3D( clippingPolygons, inside, FillMode );
		polylineClipper = new GarlaviaNonDestructivePolylineClipper3D( clippingPolygons, inside, FillMode );
		// The bounds centre and diagonal are stored for the edge-on case, where a line long enough
		// to cross the polygon must be built.
		polygonBounds = clippingPolygon.GetBounds();
		transform = clipToWorld;
		boundsCenter = polygonBounds.Center;
		boundsDiagonal = polygonBounds.Delta.GetLength();
		bool invertible;
		inverseTransform = clipToWorld.GetInverse( out invertible );
		// A singular matrix is rejected because every clip operation works through the inverse.
		if( !invertible ) throw new ArgumentException( StringLookup.GetString( 81962 ) );
	}

	/// <summary>
	/// Clones refer to the same polygon and matrices, but they get their own clippers and scratch
	/// buffers, so the buffers of one instance are never written by another.
	/// </summary>
	private ViewportClipper(ViewportClipper other)
	{
		clippingPolygons[ 0 ] = other.clippingPolygons[ 0 ];
		polygon = other.polygon;
		// These overloads receive the inside flag, like those called in the public constructor.
		clipper2D = new GarlaviaClipper2D( clippingPolygons, other.clipInside, FillMode );
		clipper3D = new GarlaviaClipper3D( clippingPolygons, other.clipInside, FillMode );
		polylineClipper = new GarlaviaNonDestructivePolylineClipper3D( clippingPolygons, other.clipInside, FillMode );
		clipInside = other.clipInside;
		polygonBounds = new Bounds2D( other.polygonBounds );
		boundsCenter = other.boundsCenter;
		boundsDiagonal = other.boundsDiagonal;
		transform = other.transform;
		inverseTransform = other.inverseTransform;
	}

	#region IClipper3D Members

	public Matrix4D InverseMatrix => inverseTransform;

	public Matrix4D Matrix => transform;

	/// <summary>
	/// All eight corners of the box are mapped, so the projected 2D bounds cover the box under any
	/// rotation. Overlapping the polygon's bounding box is only a coarse test, so it answers
	/// BothSides. A box that misses the polygon entirely is removed when the outside is clipped,
	/// and kept when the inside is clipped. Uninitialized bounds give the default result.
	/// </summary>
	public InsideTestResult TryIsInside( Bounds3D bounds )
	{
		if( !bounds.Initialized ) return default( InsideTestResult );
		Bounds2D boundsFromCornerPoints = new Bounds2D();
		Point3D min = bounds.Min;
		Point3D max = bounds.Max;
		boundsFromCornerPoints.Update( inverseTransform.TransformTo2D( min ) );
		boundsFromCornerPoints.Update( inverseTransform.TransformTo2D( new Point3D( min.X, min.Y, max.Z ) ) );
		boundsFromCornerPoints.Update( inverseTransform.TransformTo2D( new Point3D( min.X, max.Y, min.Z ) ) );
		boundsFromCornerPoints.Update( inverseTransform.TransformTo2D( new Point3D( min.X, max.Y, max.Z ) ) );
		boundsFromCornerPoints.Update( inverseTransform.TransformTo2D( new Point3D( max.X, min.Y, min.Z ) ) );
		boundsFromCornerPoints.Update( inverseTransform.TransformTo2D( new Point3D( max.X, min.Y, max.Z ) ) );
		boundsFromCornerPoints.Update( inverseTransform.TransformTo2D( new Point3D( max.X, max.Y, min.Z ) ) );
		boundsFromCornerPoints.Update( inverseTransform.TransformTo2D( max ) );
		if( boundsFromCornerPoints.Overlaps( polygonBounds ) ) return InsideTestResult.BothSides;
		if( !clipInside ) return InsideTestResult.Outside; // The bounds are fully clipped.
		return InsideTestResult.Inside;
	}

	/// <summary>
	/// The new matrix is multiplied onto the existing transform rather than replacing it, and the
	/// inverse is recomputed so that both stay consistent.
	/// </summary>
	public void ApplyTransform( Matrix4D matrix )
	{
		transform = matrix * transform;
		bool invertible;
		inverseTransform = transform.GetInverse( out invertible );
		if( !invertible ) throw new ArgumentException( StringLookup.GetString( 82420 ) );
	}

	public ViewportClipper Clone()
	{
		return new ViewportClipper( this );
	}

	public System.Boolean IsInside( Point3D p3D )
	{
		Point2D p2D = inverseTransform.TransformToPoint2D( p3D );
		return getIsInside( p2D );
	}

	/// <summary>
	/// Handles points given in their own 2D space, placed in world space by clip_points_to_clip.
	/// The result is in the plane space that GetWorldToPlaneTransform builds from that matrix and
	/// the bounds. No points is not counted as fully clipped. A single point is kept or dropped by
	/// getIsInside and is returned in its original list.
	/// </summary>
	public IList<IList<Point2D>> ClipPolygon( IList<Point2D> clip_points, Bounds2D bounds, Matrix4D clip_points_to_clip, out System.Boolean fullyClipped )
	{
		PolygonClipState state = new();
		// The bounds are needed later to build the world-to-plane transform, so they are checked
		// before any work is done.
		if( !bounds.Initialized ) throw new ArgumentException( StringLookup.GetString( 82398 ), StringLookup.GetString( 82364 ) );
		int count = clip_points.Count;
		if( count == 0 )
		{
			fullyClipped = false;
			return EmptyPolygons2D;
		}
		Matrix4D toClip = inverseTransform * clip_points_to_clip;
		bool isInside;
		IList<IList<Point2D>> singlePoint;
		if( count == 1 )
		{
			isInside = getIsInside( toClip.Transform( clip_points[ 0 ] ) );
			fullyClipped = !isInside;
			if( !isInside ) return EmptyPolygons2D;
			singlePoint = new IList<Point2D>[]
			{
				clip_points
			};
			return singlePoint;
		}
		state.Result = EmptyPolygons2D;
		// The z = 0 plane of the points' own space; its normal is mapped into clip space so the
		// edge-on test below can be made.
		Plane3D plane2D = new(Vector3D.ZAxis, Point3D.Zero);
		Vector3D normal = toClip.Transform(plane2D.Normal);
		normal.Normalize();
		// A normal with no clip-space Z means the plane is seen edge-on, so the polygon projects
		// onto a line instead of an area.
		if( MathUtil.AreApproxEqual(normal.Z, 0.0) )
		{
			// Distance times the normal is taken as a point on the plane; for the z = 0 plane this
			// is the origin.
			Point3D point3D = ( Point3D )( plane2D.Distance * plane2D.Normal );
			Point2D point2D = toClip.TransformTo2D( point3D );
			// Rotating the normal's XY part by 90° gives the direction of the projected line,
			// which has about unit length because the Z part is near zero.
			Vector2D direction = new(normal.Y, -normal.X);
			// Projects the bounds centre onto the line. The segment then reaches one diagonal
			// either way, so for bounds of 3 by 4 it is 10 long and crosses the whole polygon.
			double distance = Vector2D.DotProduct(boundsCenter - point2D, direction);
			Point2D linePoint = point2D + distance * direction;
			Vector2D halfLine = boundsDiagonal * direction;
			( ( List<Point2D> )( lineSegment ) )[ 0 ] = linePoint - halfLine;
			( ( List<Point2D> )( lineSegment ) )[ 1 ] = linePoint + halfLine;
			lineBuffer[ 0 ] = lineSegment;
			// Clipping the 2D line shows which stretches of the edge-on polygon survive;
			// fullyClipped comes from this call.
			IList<Polyline2D> clippedLines = clipper2D.Clip(lineBuffer, out fullyClipped);
			if( clippedLines.Count == 0 ) return EmptyPolygons2D;
			state.Result = new List<IList<Point2D>>();
			Vector3D clipDirection = transform.TransformTo3D( direction );
			Polyline3D polyline3D = new(clip_points.Count, true);
			// The points are lifted into world space once, and each kept stretch below cuts this
			// same polyline.
			for( int i = 0; i < clip_points.Count; i++ ) polyline3D.Add( clip_points_to_clip.TransformTo3D( clip_points[ i ] ) );
			state.WorldToPlane = Transformation4D.GetWorldToPlaneTransform( clip_points_to_clip, bounds );
			foreach( Polyline2D polyline2D in clippedLines )
			{
				// Only two-point pieces are used, since each one gives exactly the start and end
				// of a cut.
				if(polyline2D.Count == 2 )
				{
					Point3D start = transform.TransformTo3D( ( ( List<Point2D> ) polyline2D )[ 0 ] );
					Point3D end = transform.TransformTo3D( ( ( List<Point2D> ) polyline2D )[ 1 ] );
					// Two planes with opposite normals, through the start and the end of the kept
					// stretch, bound the slab the polygon is cut to.
					BlinnClipper3D blinnClipper3D = new(new BlinnClipper3D.ClipPlane[]
					{
						new(-clipDirection, start),
						new(clipDirection, end)
					});
					// The callback is created on first use and reused afterwards; each cut piece
					// goes through WorldToPlane into the result.
					blinnClipper3D.Clip(polyline3D, true, state.Callback ??= state.AddClipped);
				}
			}
		}
		else
		{
			Polygon2D polygon2D = new(clip_points.Count);
			int pointCount;
			IList<Polygon2D> clippedPolygons;
			Matrix4D worldToPlane;
			{
				pointCount = clip_points.Count;
				for( int index = 0; index < pointCount; index++ ) polygon2D.Add( toClip.TransformTo2D( clip_points[ index ] ) );
			}
			polygonBuffer[ 0 ] = polygon2D;
			clippedPolygons = clipper2D.Clip(polygonBuffer, out fullyClipped);
			if( clippedPolygons.Count == 0 ) return EmptyPolygons2D;
			state.Result = new List<IList<Point2D>>(clippedPolygons.Count);
			toClip.M20 = 0.0;
			toClip.M21 = 0.0;
			toClip.M22 = 0.0;
			toClip.M23 = 0.0;
			// The clipped points are already in clip space, so this one matrix maps them straight
			// into plane space.
			worldToPlane = Transformation4D.GetWorldToPlaneTransform( toClip, bounds );
			foreach( Polygon2D clippedPolygon in clippedPolygons )
			{
				Polygon2D resultPolygon = new(clippedPolygon.Count);
				for( int i = 0; i < clippedPolygon.Count; i++ ) resultPolygon.Add( worldToPlane.Transform( ( ( List<Point2D> ) clippedPolygon )[ i ] ) );
				state.Result.Add(resultPolygon);
			}
		}
		return state.Result;
	}

	/// <summary>
	/// Clips a world-space polygon and returns world-space pieces. Empty input and single points
	/// are handled as in the 2D overload. When the points define no plane, because there are fewer
	/// than three of them or they are all collinear, everything counts as clipped.
	/// </summary>
	public System.Collections.Generic.IList<System.Collections.Generic.IList<Point3D>> ClipPolygon( System.Collections.Generic.IList<Point3D> points, out System.Boolean fullyClipped )
	{
		PolylineClipState state = new();
		int count = points.Count;
		if( count == 0 )
		{
			fullyClipped = false;
			return EmptyPolygons3D;
		}
		Matrix4D toClip = inverseTransform;
		bool isInside;
		IList<IList<Point3D>> singlePoint;
		if( count == 1 )
		{
			isInside = getIsInside( toClip.TransformToPoint2D( points[ 0 ] ) );
			fullyClipped = !isInside;
			if( !isInside ) return EmptyPolygons3D;
			singlePoint = new IList<Point3D>[]
			{
				points
			};
			return singlePoint;
		}
		state.Result = EmptyPolygons3D;
		Plane3D? plane3D = getPlane( points );
		if( plane3D.HasValue )
		{
			Vector3D normal = toClip.Transform(plane3D.Value.Normal);
			normal.Normalize();
			if( MathUtil.AreApproxEqual(normal.Z, 0.0) )
			{
				Point3D point3D = ( Point3D )( plane3D.Value.Distance * plane3D.Value.Normal );
				Point2D point2D = toClip.TransformTo2D( point3D );
				Vector2D direction = new(normal.Y, -normal.X);
				double distance = Vector2D.DotProduct(boundsCenter - point2D, direction);
				Point2D linePoint = point2D + distance * direction;
				Vector2D halfLine = boundsDiagonal * direction;
				( ( List<Point2D> )( lineSegment ) )[ 0 ] = linePoint - halfLine;
				( ( List<Point2D> )( lineSegment ) )[ 1 ] = linePoint + halfLine;
				lineBuffer[ 0 ] = lineSegment;
				IList<Polyline2D> clippedLines = clipper2D.Clip(lineBuffer, out fullyClipped);
				if( clippedLines.Count == 0 ) return EmptyPolygons3D;
				state.Result = new List<IList<Point3D>>();
				Vector3D clipDirection = transform.TransformTo3D( direction );
				foreach( Polyline2D polyline2D in clippedLines )
				{
					if(polyline2D.Count == 2 )
					{
						Point3D start = transform.TransformTo3D( ( ( List<Point2D> ) polyline2D )[ 0 ] );
						Point3D end = transform.TransformTo3D( ( ( List<Point2D> ) polyline2D )[ 1 ] );
						BlinnClipper3D blinnClipper3D = new(new BlinnClipper3D.ClipPlane[]
						{
							new(-clipDirection, start),
							new(clipDirection, end)
						});
						// Each kept stretch cuts the whole polygon again, passed as a closed
						// polyline.
						blinnClipper3D.Clip(new Polyline3D(true, points), true, state.Callback ??= state.AddClipped);
					}
				}
			}
			else
			{
				Polygon2D polygon2D = new(points.Count);
				int pointCount;
				IList<Polygon2D> clippedPolygons;
				double inverseZ;
				Point3D planePoint;
				double planeDistance;
				Matrix4D planeToClip, planeToWorld;
				{
					pointCount = points.Count;
					for( int index = 0; index < pointCount; index++ ) polygon2D.Add( toClip.TransformTo2D( points[ index ] ) );
				}
				polygonBuffer[ 0 ] = polygon2D;
				clippedPolygons = clipper2D.Clip(polygonBuffer, out fullyClipped);
				if( clippedPolygons.Count == 0 ) return EmptyPolygons3D;
				// In clip space the polygon's plane is n·p = d, so z = (d − nx·x − ny·y) / nz.
				// planeToClip encodes this: x and y map to (1, 0, −nx/nz) and (0, 1, −ny/nz), and
				// the origin lifts to z = d/nz. This is possible because nz is not near zero in
				// this branch.
				inverseZ = 1.0 / normal.Z;
				planePoint = ( Point3D )( plane3D.Value.Normal * plane3D.Value.Distance );
				planeDistance = Vector3D.DotProduct( ( Vector3D )toClip.Transform( planePoint ), normal );
				planeToClip = Transformation4D.GetCoordSystem(new Vector3D(1.0, 0.0, -normal.X * inverseZ), new Vector3D(0.0, 1.0, -normal.Y * inverseZ), Vector3D.Zero, new Point3D(0.0, 0.0, planeDistance * inverseZ));
				// Composing with the transform lets each clipped 2D point go straight back to
				// world space on the original plane.
				planeToWorld = transform * planeToClip;
				state.Result = new List<IList<Point3D>>(clippedPolygons.Count);
				foreach( Polygon2D clippedPolygon in clippedPolygons ) state.Result.Add(DxfUtil.TransformPolygonTo3D(clippedPolygon, planeToWorld));
			}
		}
		else fullyClipped = true;
		return state.Result;
	}

	/// <summary>
	/// Clips <paramref name="segment"/> as a polyline of two points.
	/// </summary>
	public IList<Segment3D> Clip( Segment3D segment )
	{
		// A kept part of n points gives n − 1 segments; an input that is fully clipped gives an
		// empty list.
		Clip( new Polyline3D( segment.Start, segment.End ), out IList<Polyline3D> parts );
		List<Segment3D> result = new List<Segment3D>();
		foreach( Polyline3D part in parts )
			for( int i = 1; i < part.Count; i++ ) result.Add( new Segment3D( part[ i - 1 ], part[ i ] ) );
		return result;
	}

	/// <summary>
	/// Returns Inside when nothing was cut, BothSides when something was cut and parts remain, and
	/// Outside when nothing remains or the polyline is empty.
	/// </summary>
	public InsideTestResult Clip( Polyline3D polyline, out IList<Polyline3D> polylineParts )
	{
		if(polyline.Count == 0 )
		{
			polylineParts = EmptyPolylines;
			return InsideTestResult.Outside;
		}
		polylineBuffer[ 0 ] = polyline;
		bool clipped;
		polylineParts = clipper3D.Clip(polylineBuffer, out clipped);
		if( !clipped ) return InsideTestResult.Inside;
		if( polylineParts.Count != 0 ) return InsideTestResult.BothSides;
		return InsideTestResult.Outside;
	}

	/// <summary>
	/// A polyline that is empty or already marked clipped is returned unchanged as Outside.
	/// Otherwise a copy transformed into clip space is clipped, only the first result is used, and
	/// its polyline is transformed back to world space in place. An empty result gives null.
	/// </summary>
	public InsideTestResult Clip( ClippedPolyline3D polyline, out ClippedPolyline3D clippedPolyline )
	{
		if(polyline.Polyline.Count == 0 || polyline.IsClipped )
		{
			clippedPolyline = polyline;
			return InsideTestResult.Outside;
		}
		clippedPolylineBuffer[ 0 ] = new(polyline.Polyline.GetTransformed(inverseTransform), polyline.PointTypes, polyline.InsideTestResult);
		bool clipped;
		IList<ClippedPolyline3D> list = polylineClipper.Clip(clippedPolylineBuffer, out clipped);
		if( list.Count > 0 )
		{
			clippedPolyline = list[ 0 ];
			clippedPolyline.Polyline.Transform( transform );
			if( clippedPolyline.IsClipped ) return InsideTestResult.Outside;
		}
		else
		{
			clippedPolyline = null;
			return InsideTestResult.Outside;
		}
		if( !clipped ) return InsideTestResult.Inside;
		return InsideTestResult.BothSides;
	}

	#endregion

	#region --- Methods ---

	public static ViewportClipper Create( Matrix4D clipToWorld, Polygon2D clippingPolygon, bool inside )
	{
		return new ViewportClipper( clipToWorld, clippingPolygon, inside );
	}

	#endregion

	#region --- Private methods ---

	/// <summary>
	/// Uses the first point as origin and the second as a fixed edge, and looks for the first later
	/// point whose edge is not parallel to it. For (0,0,0), (1,0,0), (2,0,0), (0,1,0), the third
	/// point gives a zero cross product, and the fourth gives the normal (0,0,1). If the first two
	/// points coincide, every cross product is zero and null is returned.
	/// </summary>
	private static Plane3D? getPlane( IList<Point3D> points )
	{
		int count = points.Count;
		if( count < 3 ) return null;
		Point3D origin = points[ 0 ];
		Vector3D firstEdge = points[ 1 ] - origin;
		for( int i = 2; i < count; i++ )
		{
			Vector3D edge = points[ i ] - origin;
			Vector3D vector3D = Vector3D.CrossProduct(firstEdge, edge);
			if( !Vector3D.AreApproxEqual( vector3D, Vector3D.Zero ) )
			{
				vector3D.Normalize();
				return new Plane3D(vector3D, origin);
			}
		}
		return null;
	}

	/// <summary>
	/// Returns whether the point is kept. A point outside the polygon's bounding box is kept only
	/// when the inside is clipped. Inside the box, the point is kept if it lies outside the polygon
	/// when the inside is clipped, and if it lies inside the polygon otherwise.
	/// </summary>
	private bool getIsInside( Point2D p2D )
	{
		Point2D min = polygonBounds.Min;
		Point2D max = polygonBounds.Max;
		if( min.X > p2D.X || max.X < p2D.X || min.Y > p2D.Y || max.Y < p2D.Y ) return clipInside;
		if( clipInside ) return !polygon.IsInside( p2D );
		return polygon.IsInside( p2D );
	}

	#endregion

	#region --- Fields ---

	/// <summary>
	/// Every clipper uses the non-zero winding rule, so overlapping loops of the same direction
	/// count as inside.
	/// </summary>
	private const PolygonFillMode FillMode = PolygonFillMode.NonZero;
	private readonly Polygon2D[] clippingPolygons = new Polygon2D[ 1 ];
	private readonly Polygon2D polygon;
	private readonly bool clipInside;
	private GarlaviaClipper2D clipper2D;
	private GarlaviaClipper3D clipper3D;
	private GarlaviaNonDestructivePolylineClipper3D polylineClipper;
	/// <summary>
	/// Starts as NaN points and is overwritten before each use in the edge-on branches.
	/// </summary>
	private readonly Polyline2D lineSegment = new(new Point2D[]
	{
		Point2D.NaN,
		Point2D.NaN
	});
	private readonly Point2D boundsCenter;
	private readonly double boundsDiagonal;
	private Matrix4D transform;
	private Matrix4D inverseTransform;
	private readonly Bounds2D polygonBounds;
	/// <summary>
	/// One-element arrays reused to pass a single item to clippers that take lists, overwritten on
	/// each call.
	/// </summary>
	private readonly Polygon2D[] polygonBuffer = new Polygon2D[ 1 ];
	private readonly Polyline2D[] lineBuffer = new Polyline2D[ 1 ];
	private readonly Polyline3D[] polylineBuffer = new Polyline3D[ 1 ];
	private readonly ClippedPolyline3D[] clippedPolylineBuffer = new ClippedPolyline3D[ 1 ];
	/// <summary>
	/// Shared empty results; they are zero-length arrays, so they cannot grow.
	/// </summary>
	protected static readonly IList<Polyline3D> EmptyPolylines = new Polyline3D[ 0 ];
	protected static readonly IList<IList<Point2D>> EmptyPolygons2D = new Polygon2D[ 0 ];
	protected static readonly IList<IList<Point3D>> EmptyPolygons3D = new Polygon3D[ 0 ];

	#endregion

	#region --- Nested types ---

	/// <summary>
	/// Holds the state for the BlinnClipper3D callback: the growing result list and the matrix that
	/// maps each cut world-space piece into 2D plane space.
	/// </summary>
	private sealed class PolygonClipState
	{
		public IList<IList<Point2D>> Result;
		public Matrix4D WorldToPlane;
		public Action<Polyline3D> Callback;

		internal void AddClipped( Polyline3D polyline )
		{
			Result.Add( polyline.TransformTo2D( WorldToPlane ) );
		}
	}

	/// <summary>
	/// Collects each cut world-space piece unchanged.
	/// </summary>
	private sealed class PolylineClipState
	{
		public IList<IList<Point3D>> Result;
		public Action<Polyline3D> Callback;

		internal void AddClipped( Polyline3D polyline )
		{
			Result.Add( polyline );
		}
	}

	#endregion
}

using System.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Base
{
	/// <summary>
	/// Transforms that entities and the drawing code share: the entity coordinate system of a
	/// normal, and polylines taken through a transformer or a transform.
	/// </summary>
	public static class DxfUtil
	{
		/// <summary>
		/// The $ACADVER names of the versions a DXF file names ("AC1015" is version 15, AutoCAD
		/// 2000).
		/// </summary>
		private static readonly KeyValuePair<string, QUAVIRA.Cad.Model.DxfVersion>[] acadVersionNames =
		{
			new KeyValuePair<string, QUAVIRA.Cad.Model.DxfVersion>( "AC1009", QUAVIRA.Cad.Model.DxfVersion.Dxf12 ),
			new KeyValuePair<string, QUAVIRA.Cad.Model.DxfVersion>( "AC1012", QUAVIRA.Cad.Model.DxfVersion.Dxf13 ),
			new KeyValuePair<string, QUAVIRA.Cad.Model.DxfVersion>( "AC1014", QUAVIRA.Cad.Model.DxfVersion.Dxf14 ),
			new KeyValuePair<string, QUAVIRA.Cad.Model.DxfVersion>( "AC1015", QUAVIRA.Cad.Model.DxfVersion.Dxf15 ),
			new KeyValuePair<string, QUAVIRA.Cad.Model.DxfVersion>( "AC1018", QUAVIRA.Cad.Model.DxfVersion.Dxf18 ),
			new KeyValuePair<string, QUAVIRA.Cad.Model.DxfVersion>( "AC1021", QUAVIRA.Cad.Model.DxfVersion.Dxf21 ),
			new KeyValuePair<string, QUAVIRA.Cad.Model.DxfVersion>( "AC1024", QUAVIRA.Cad.Model.DxfVersion.Dxf24 ),
			new KeyValuePair<string, QUAVIRA.Cad.Model.DxfVersion>( "AC1027", QUAVIRA.Cad.Model.DxfVersion.Dxf27 ),
			new KeyValuePair<string, QUAVIRA.Cad.Model.DxfVersion>( "AC1032", QUAVIRA.Cad.Model.DxfVersion.Dxf32 ),
		};

		/// <summary>
		/// The version of a $ACADVER name, or Unknown.
		/// </summary>
		public static QUAVIRA.Cad.Model.DxfVersion ParseVersion( string acadVersionName )
		{
			foreach ( KeyValuePair<string, QUAVIRA.Cad.Model.DxfVersion> pair in acadVersionNames )
			{
				if ( pair.Key == acadVersionName )
				{
					return pair.Value;
				}
			}
			return QUAVIRA.Cad.Model.DxfVersion.Unknown;
		}

		/// <summary>
		/// The $ACADVER name of a version; versions without their own name write as version 15.
		/// </summary>
		public static string GetAcadVersionName( QUAVIRA.Cad.Model.DxfVersion version )
		{
			foreach ( KeyValuePair<string, QUAVIRA.Cad.Model.DxfVersion> pair in acadVersionNames )
			{
				if ( pair.Value == version )
				{
					return pair.Key;
				}
			}
			return "AC1015";
		}

		/// <summary>
		/// Opens a file for reading, sharing it with other readers.
		/// </summary>
		public static System.IO.Stream OpenFileRead( string filename )
		{
			return new System.IO.FileStream( filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read );
		}

		/// <summary>
		/// The transform from the object coordinate system of <paramref name="zAxis"/> to world
		/// coordinates, by the arbitrary axis rule of the DXF format: the X axis is world Y cross
		/// the normal when the normal lies near the world Z axis (both X and Y components below
		/// 1/64), else world Z cross the normal.
		/// </summary>
		public static Matrix4D GetToWCSTransform( Vector3D zAxis )
		{
			Vector3D z = zAxis.GetUnit();
			const double limit = 1.0 / 64.0;
			Vector3D x = System.Math.Abs( z.X ) < limit && System.Math.Abs( z.Y ) < limit
				? Vector3D.CrossProduct( Vector3D.YAxis, z ).GetUnit()
				: Vector3D.CrossProduct( Vector3D.ZAxis, z ).GetUnit();
			Vector3D y = Vector3D.CrossProduct( z, x ).GetUnit();
			return new Matrix4D(
				x.X, y.X, z.X, 0,
				x.Y, y.Y, z.Y, 0,
				x.Z, y.Z, z.Z, 0,
				0, 0, 0, 1 );
		}

		/// <summary>
		/// The parts of <paramref name="polylines"/> that <paramref name="transformer"/> keeps,
		/// transformed.
		/// </summary>
		public static IList<Polyline4D> TransformAndClip( IList<Polyline2D> polylines, bool filled, IClippingTransformer transformer )
		{
			List<Polyline4D> result = new List<Polyline4D>( polylines.Count );
			foreach ( Polyline2D polyline in polylines )
				result.AddRange( transformer.Transform( new Polyline3D( polyline ), filled ) );
			return result;
		}

		/// <summary>
		/// The parts of <paramref name="polyline"/> that <paramref name="transformer"/> keeps,
		/// transformed.
		/// </summary>
		public static IList<Polyline4D> GetTransformedPolylines4D( Polyline3D polyline, bool filled, IClippingTransformer transformer )
		{
			return transformer.Transform( polyline, filled );
		}

		/// <summary>
		/// <paramref name="polyline"/> transformed by <paramref name="transform"/>.
		/// </summary>
		public static Polyline4D TransformPolylineTo4D( IList<Point3D> polyline, Matrix4D transform )
		{
			Polyline4D result = new Polyline4D( polyline.Count, IsClosed( polyline ) );
			foreach ( Point3D point in polyline )
				result.Add( transform.TransformTo4D( point ) );
			return result;
		}

		/// <summary>
		/// The closed polyline of <paramref name="polygon"/> transformed by
		/// <paramref name="transform"/>.
		/// </summary>
		public static Polyline4D TransformPolygonTo4D( IList<Point2D> polygon, Matrix4D transform )
		{
			Polyline4D result = new Polyline4D( polygon.Count, true );
			foreach ( Point2D point in polygon )
				result.Add( transform.TransformTo4D( point ) );
			return result;
		}

		/// <summary>
		/// The bounds of the corners of <paramref name="bounds"/> transformed by
		/// <paramref name="transform"/>.
		/// </summary>
		public static Bounds3D TransformBounds( Bounds3D bounds, Matrix4D transform )
		{
			Bounds3D result = new Bounds3D();
			if ( bounds.Initialized )
			{
				Point3D c1 = bounds.Corner1, c2 = bounds.Corner2;
				for ( int i = 0; i < 8; i++ )
					result.Update( transform.Transform( new Point3D( ( i & 1 ) == 0 ? c1.X : c2.X, ( i & 2 ) == 0 ? c1.Y : c2.Y, ( i & 4 ) == 0 ? c1.Z : c2.Z ) ) );
			}
			return result;
		}

		/// <summary>
		/// The points of <paramref name="polygon"/> placed in 3D by <paramref name="transform"/>.
		/// </summary>
		public static IList<Point3D> TransformPolygonTo3D( IList<Point2D> polygon, Matrix4D transform )
		{
			Polyline3D result = new Polyline3D( polygon.Count, true );
			foreach ( Point2D point in polygon )
				result.Add( transform.TransformTo3D( point ) );
			return result;
		}

		/// <summary>
		/// The points of <paramref name="polyline"/> placed in 3D by <paramref name="transform"/>.
		/// </summary>
		public static Polyline3D TransformPolylineTo3D( Polyline2D polyline, Matrix4D transform )
		{
			Polyline3D result = new Polyline3D( polyline.Count, polyline.Closed );
			foreach ( Point2D point in polyline )
				result.Add( transform.TransformTo3D( point ) );
			return result;
		}

		/// <summary>
		/// <paramref name="segment"/> taken to the output by <paramref name="transform"/>.
		/// </summary>
		internal static Segment4D ToSegment4D( Segment3D segment, DrawingEntity transform )
		{
			return new Segment4D( transform.ToVector4D( segment.Start ), transform.ToVector4D( segment.End ) );
		}

		/// <summary>
		/// <paramref name="polyline"/> taken to the output by <paramref name="transform"/>.
		/// </summary>
		internal static Polyline4D ToPolyline4D( Polyline3D polyline, DrawingEntity transform )
		{
			Polyline4D result = new Polyline4D( polyline.Count, polyline.Closed );
			foreach ( Point3D point in polyline )
				result.Add( transform.ToVector4D( point ) );
			return result;
		}

		/// <summary>
		/// The positions of <paramref name="polyline"/> taken to the output by
		/// <paramref name="transform"/>.
		/// </summary>
		internal static Polyline4D ToPolyline4D( Polyline2D2N polyline, DrawingEntity transform )
		{
			Polyline4D result = new Polyline4D( polyline.Count, polyline.Closed );
			foreach ( Point2D2N point in polyline )
				result.Add( transform.ToVector4D( point.Position ) );
			return result;
		}

		/// <summary>
		/// <paramref name="polyline"/> taken to the output by <paramref name="transform"/>.
		/// </summary>
		internal static Polyline4D ToPolyline4D( this IList<Point2D> polyline, DrawingEntity transform )
		{
			Polyline4D result = new Polyline4D( polyline.Count, IsClosed( polyline ) );
			foreach ( Point2D point in polyline )
				result.Add( transform.ToVector4D( point ) );
			return result;
		}

		/// <summary>
		/// Each of <paramref name="polylines"/> taken to the output by <paramref name="transform"/>.
		/// </summary>
		internal static IList<Polyline4D> ToPolyline4Ds( this IList<Polyline2D> polylines, DrawingEntity transform )
		{
			List<Polyline4D> result = new List<Polyline4D>( polylines.Count );
			foreach ( Polyline2D polyline in polylines )
				result.Add( polyline.ToPolyline4D( transform ) );
			return result;
		}

		/// <summary>
		/// The uniform scaling that fits the box <paramref name="from1"/>-<paramref name="from2"/>
		/// into <paramref name="to1"/>-<paramref name="to2"/> and takes
		/// <paramref name="fromCenter"/> to <paramref name="toCenter"/>; an axis is mirrored where
		/// the two boxes run opposite ways.
		/// </summary>
		public static Matrix4D GetScaleTransform( Point3D from1, Point3D from2, Point3D fromCenter, Point3D to1, Point3D to2, Point3D toCenter )
		{
			return Transformation4D.GetScaleTransform( from1, from2, fromCenter, to1, to2, toCenter, out _ );
		}

		/// <summary>
		/// As <see cref="GetScaleTransform(Point3D, Point3D, Point3D, Point3D, Point3D, Point3D)"/>,
		/// giving the scale too.
		/// </summary>
		public static Matrix4D GetScaleTransform( Point3D from1, Point3D from2, Point3D fromCenter, Point3D to1, Point3D to2, Point3D toCenter, out double scale )
		{
			return Transformation4D.GetScaleTransform( from1, from2, fromCenter, to1, to2, toCenter, out scale );
		}

		/// <summary>
		/// As <see cref="GetScaleTransform(Point3D, Point3D, Point3D, Point3D, Point3D, Point3D)"/>
		/// in the XY plane, as a WPF transform.
		/// </summary>
		public static System.Windows.Media.MatrixTransform GetScaleWMMatrixTransform( Point2D from1, Point2D from2, Point2D fromCenter, Point2D to1, Point2D to2, Point2D toCenter )
		{
			Matrix4D m = GetScaleTransform( (Point3D)from1, (Point3D)from2, (Point3D)fromCenter, (Point3D)to1, (Point3D)to2, (Point3D)toCenter );
			return new System.Windows.Media.MatrixTransform( m.M00, m.M10, m.M01, m.M11, m.M03, m.M13 );
		}

		private static bool IsClosed<T>( IList<T> points )
		{
			return points is Polyline<T> polyline && polyline.Closed;
		}

		/// <summary>
		/// The point where two lines cross; null when they are parallel.
		/// </summary>
		internal static Point2D? GetIntersection( Line2D a, Line2D b )
		{
			double denominator = a.Direction.X * b.Direction.Y - a.Direction.Y * b.Direction.X;
			if ( System.Math.Abs( denominator ) <= 1e-12 * a.Direction.GetLength() * b.Direction.GetLength() )
				return null;
			Vector2D offset = b.Origin - a.Origin;
			double t = ( offset.X * b.Direction.Y - offset.Y * b.Direction.X ) / denominator;
			return a.Origin + t * a.Direction;
		}

		/// <summary>
		/// Adds to <paramref name="polylineSets"/> <paramref name="polylines"/> and their copy
		/// moved by <paramref name="thickness"/> along <paramref name="zAxis"/>, and to
		/// <paramref name="extrusionLines"/> the line from each point to its copy.
		/// </summary>
		internal static void Extrude( IList<Polyline3D> polylines, double thickness, Vector3D zAxis,
			IList<IList<Polyline3D>> polylineSets, IList<Polyline3D> extrusionLines )
		{
			Vector3D extrusion = thickness * zAxis;
			List<Polyline3D> top = new List<Polyline3D>( polylines.Count );
			foreach ( Polyline3D polyline in polylines )
			{
				Polyline3D copy = new Polyline3D( polyline.Count, polyline.Closed );
				foreach ( Point3D point in polyline )
				{
					copy.Add( point + extrusion );
					extrusionLines.Add( new Polyline3D( point, point + extrusion ) );
				}
				top.Add( copy );
			}
			polylineSets.Add( polylines );
			polylineSets.Add( top );
		}

		/// <summary>
		/// Adds <paramref name="polylines"/> (with their normals, which are left out) placed in 3D
		/// by <paramref name="transform"/> to <paramref name="result"/>: those whose flag in
		/// <paramref name="selection"/> equals <paramref name="selected"/>, or all when there
		/// are no flags.
		/// </summary>
		internal static void GetPolylines3D( IList<Polyline2D2N> polylines, IList<bool> selection, Matrix4D transform,
			IList<Polyline3D> result, bool selected )
		{
			for ( int i = 0; i < polylines.Count; ++i )
			{
				if ( selection != null && selection[i] != selected )
					continue;
				Polyline2D2N polyline = polylines[i];
				Polyline3D polyline3D = new Polyline3D( polyline.Count, polyline.Closed );
				foreach ( Point2D2N point in polyline )
					polyline3D.Add( transform.TransformTo3D( point.Position ) );
				result.Add( polyline3D );
			}
		}

		/// <summary>
		/// Adds the polylines of a group placed in 3D by <paramref name="transform"/> to
		/// <paramref name="polylines"/>, then those that divide it, with a flag each in
		/// <paramref name="isDividing"/>; the dividing ones are left out unless
		/// <paramref name="includeDividing"/> is set.
		/// </summary>
		internal static void GetDividedPolylines3D( IList<Polyline2D> group, IList<Polyline2D> dividingGroup, Matrix4D transform,
			IList<Polyline3D> polylines, IList<bool> isDividing, bool includeDividing )
		{
			foreach ( Polyline2D polyline in group )
			{
				polylines.Add( TransformPolylineTo3D( polyline, transform ) );
				isDividing.Add( false );
			}
			if ( !includeDividing || dividingGroup == null )
				return;
			foreach ( Polyline2D polyline in dividingGroup )
			{
				polylines.Add( TransformPolylineTo3D( polyline, transform ) );
				isDividing.Add( true );
			}
		}
	}
}

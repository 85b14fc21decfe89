using System.Collections.Generic;
using QUAVIRA.Actions;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfEllipse
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfEllipse()
		{
		}

		/// <summary>
		/// A full ellipse around <paramref name="center"/> (world coordinates) with the major
		/// axis from the center to its end and the ratio of the minor axis to it.
		/// </summary>
		public DxfEllipse( Point3D center, Vector3D majorAxisEndPoint, double minorToMajorRatio )
		{
			center_ = center;
			majorAxisEndPoint_ = majorAxisEndPoint;
			minorToMajorRatio_ = minorToMajorRatio;
			startParameter_ = 0;
			endParameter_ = 2 * System.Math.PI;
		}

		/// <summary>
		/// Sets the ratio of the minor axis to the major axis (DWG reading).
		/// </summary>
		internal void SetAxisRatio( double ratio )
		{
			minorToMajorRatio_ = ratio;
		}

		/// <summary>
		/// Sets the ratio of the minor axis to the major axis (DXF group 40).
		/// </summary>
		internal void SetMinorAxisRatio( double ratio )
		{
			minorToMajorRatio_ = ratio;
		}

		/// <summary>
		/// The ellipse parameter of the point seen at <paramref name="angle"/> (radians, from the
		/// major axis) on an ellipse with the given ratio of minor to major axis; it lies in the
		/// same turn as the angle.
		/// </summary>
		public static double AngleToParameter( double angle, double minorToMajorRatio )
		{
			double parameter = System.Math.Atan2( System.Math.Sin( angle ), minorToMajorRatio * System.Math.Cos( angle ) );
			double turns = System.Math.Round( ( angle - parameter ) / ( 2 * System.Math.PI ) );
			return parameter + turns * 2 * System.Math.PI;
		}

		/// <summary>
		/// The minor axis from the center: perpendicular to the major axis in the plane of
		/// <see cref="ZAxis"/>, its length the ratio times the major axis length.
		/// </summary>
		public Vector3D MinorAxisEndPoint
		{
			get { return minorToMajorRatio_ * Vector3D.CrossProduct( zAxis_.GetUnit(), majorAxisEndPoint_ ); }
		}

		/// <inheritdoc />
		internal override Vector3D GetZAxis()
		{
			return zAxis_;
		}

		/// <summary>
		/// The point at <paramref name="parameter"/>.
		/// </summary>
		public Point3D GetPoint( double parameter )
		{
			return center_ + System.Math.Cos( parameter ) * majorAxisEndPoint_ + System.Math.Sin( parameter ) * MinorAxisEndPoint;
		}

		/// <summary>
		/// The flattened curve from the start to the end parameter (counter-clockwise about the
		/// normal), closed when it goes round.
		/// </summary>
		IList<Polyline3D> GetWcsPolylines( DrawContext context )
		{
			double sweep = endParameter_ - startParameter_;
			while ( sweep <= 0 )
				sweep += 2 * System.Math.PI;
			bool full = sweep >= 2 * System.Math.PI - 1e-9;
			int n = EntityDrawingUtil.GetArcSegmentCount( context?.Config, sweep );
			Polyline3D curve = new Polyline3D( n + 1, full );
			for ( int i = 0; i <= ( full ? n - 1 : n ); ++i )
				curve.Add( GetPoint( startParameter_ + sweep * i / n ) );
			return new Polyline3D[] { curve };
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory graphicsFactory )
		{
			EntityDrawingUtil.Draw( this, context, graphicsFactory, GetWcsPolylines( context ), false );
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory )
		{
			EntityDrawingUtil.Draw( this, context, graphicsFactory, GetWcsPolylines( context ), false );
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory )
		{
			EntityDrawingUtil.Draw( this, context, graphicsFactory, GetWcsPolylines( context ) );
		}

		/// <summary>
		/// Transforms the ellipse with <paramref name="matrix"/>: the transformed axes are
		/// conjugate diameters of the new ellipse, from which its principal axes are found; the
		/// parameters shift with them.
		/// </summary>
		public override void TransformMe( TransformConfig config, Matrix4D matrix, CommandGroup undoGroup )
		{
			Point3D oldCenter = center_;
			Vector3D oldMajor = majorAxisEndPoint_, oldZAxis = zAxis_;
			double oldRatio = minorToMajorRatio_, oldStart = startParameter_, oldEnd = endParameter_;
			Vector3D u = matrix.Transform( majorAxisEndPoint_ );
			Vector3D v = matrix.Transform( MinorAxisEndPoint );
			center_ = matrix.Transform( center_ );
			Vector3D normal = Vector3D.CrossProduct( u, v );
			double t0 = 0.5 * System.Math.Atan2( 2 * Vector3D.DotProduct( u, v ), Vector3D.DotProduct( u, u ) - Vector3D.DotProduct( v, v ) );
			Vector3D major = System.Math.Cos( t0 ) * u + System.Math.Sin( t0 ) * v;
			Vector3D minor = -System.Math.Sin( t0 ) * u + System.Math.Cos( t0 ) * v;
			if ( minor.GetLength() > major.GetLength() )
			{
				Vector3D swap = major;
				major = minor;
				minor = -swap;
				t0 += 0.5 * System.Math.PI;
			}
			if ( normal.GetLength() > 0 )
				zAxis_ = normal.GetUnit();
			majorAxisEndPoint_ = major;
			minorToMajorRatio_ = major.GetLength() == 0 ? 0 : minor.GetLength() / major.GetLength();
			startParameter_ -= t0;
			endParameter_ -= t0;
			if ( undoGroup != null )
			{
				Point3D newCenter = center_;
				Vector3D newMajor = majorAxisEndPoint_, newZAxis = zAxis_;
				double newRatio = minorToMajorRatio_, newStart = startParameter_, newEnd = endParameter_;
				undoGroup.UndoStack.Push( new Command( this,
					() => { center_ = newCenter; majorAxisEndPoint_ = newMajor; zAxis_ = newZAxis; minorToMajorRatio_ = newRatio; startParameter_ = newStart; endParameter_ = newEnd; },
					() => { center_ = oldCenter; majorAxisEndPoint_ = oldMajor; zAxis_ = oldZAxis; minorToMajorRatio_ = oldRatio; startParameter_ = oldStart; endParameter_ = oldEnd; } ) );
			}
		}
	}
}

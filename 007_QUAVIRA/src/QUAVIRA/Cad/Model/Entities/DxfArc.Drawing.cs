using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfArc
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfArc()
		{
		}

		/// <summary>
		/// Constructor taking the center, the radius and the start and end angles (radians,
		/// counter-clockwise from the X axis of the arc's coordinate system).
		/// </summary>
		public DxfArc( Point3D center, double radius, double startAngle, double endAngle )
			: base( center, radius )
		{
			startAngle_ = startAngle;
			endAngle_ = endAngle;
		}

		/// <summary>
		/// From the start angle counter-clockwise to the end angle.
		/// </summary>
		internal override void GetAngles( out double startAngle, out double sweep )
		{
			startAngle = startAngle_;
			sweep = endAngle_ - startAngle_;
			while ( sweep <= 0 )
				sweep += 2 * System.Math.PI;
		}

		/// <summary>
		/// The angles follow the transformed start and end points into the new coordinate
		/// system; a mirroring matrix swaps them.
		/// </summary>
		internal override void OnTransformed( Matrix4D oldToWcs, Matrix4D matrix )
		{
			Matrix4D toNew = Transform.GetInverse() * matrix * oldToWcs;
			Point3D start = toNew.Transform( new Point3D( System.Math.Cos( startAngle_ ), System.Math.Sin( startAngle_ ), 0 ) );
			Point3D end = toNew.Transform( new Point3D( System.Math.Cos( endAngle_ ), System.Math.Sin( endAngle_ ), 0 ) );
			Point3D center = toNew.Transform( Point3D.Zero );
			double a0 = System.Math.Atan2( start.Y - center.Y, start.X - center.X );
			double a1 = System.Math.Atan2( end.Y - center.Y, end.X - center.X );
			if ( matrix.GetDeterminant() < 0 )
			{
				startAngle_ = a1;
				endAngle_ = a0;
			}
			else
			{
				startAngle_ = a0;
				endAngle_ = a1;
			}
		}
	}
}

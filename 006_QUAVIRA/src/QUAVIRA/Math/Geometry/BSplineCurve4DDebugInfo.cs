/*
 * Serializable holder pairing a BSplineCurve4D with a segment's first point, both settable through
 * properties.
 */
using System;

namespace QUAVIRA.Math.Geometry
{
	/// <summary>
	/// Debug information about BSplineCurve4DLL.
	/// </summary>
	[Serializable]
	public class BSplineCurve4DDebugInfo
	{
		private BSplineCurve4D spline;

		/// <summary>
		/// No constructor sets this, so it keeps its default until assigned through
		/// SegmentFirstPoint.
		/// </summary>
		private Point3D segmentFirstPoint;

		public BSplineCurve4DDebugInfo() { }

		public BSplineCurve4DDebugInfo(BSplineCurve4D spline)
		{
			this.spline = spline;
		}

		/// <summary>
		/// Stores a new BSplineCurve4D built from the given BSplineCurve4DLL rather than the
		/// argument itself.
		/// </summary>
		public BSplineCurve4DDebugInfo(BSplineCurve4DLL spline)
		{
			this.spline = new BSplineCurve4D(spline);
		}

		public BSplineCurve4D Spline
		{
			get { return spline; }
			set { spline = value; }
		}

		public Point3D SegmentFirstPoint
		{
			get { return segmentFirstPoint; }
			set { segmentFirstPoint = value; }
		}
	}
}

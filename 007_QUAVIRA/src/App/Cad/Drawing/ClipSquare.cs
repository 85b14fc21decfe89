using System.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// This class accelerates entity bounds clipping by approximating the clip cube by
	/// the clip square. Outside bounds will be correctly clipped. Inside bounds will be
	/// kept inside. Overlapping bounds will be retained. The exceptions are when the
	/// simple bounds test yields outside for the square, while in reality it's overlapping.
	/// This outside-overlapping will result in some unnecessary computational work, but
	/// the result will be correct.
	/// </summary>
	public class ClipSquare
	{
		/// <summary>
		/// Returns the total number of tests.
		/// </summary>
		public int TestCount
		{
			get { return _testCount; }
		}

		/// <summary>
		/// Returns the number of tests that were inside.
		/// </summary>
		public int InsideCount
		{
			get { return _insideCount; }
		}

		/// <summary>
		/// Returns the number of tests that both sides were inside or outside.
		/// </summary>
		public int BothSidesCount
		{
			get { return _bothSidesCount; }
		}

		/// <summary>
		/// Gets or sets the count of cases in which the result was inside or
		/// the line was partially inside.
		/// </summary>
		public int InsideOrBothSidesCount
		{
			get { return _insideOrBothSidesCount; }
			set { _insideOrBothSidesCount = value; }
		}

		/// <summary>
		/// Returns the number of tests that were outside.
		/// </summary>
		public int OutsideCount
		{
			get { return _outsideCount; }
		}

		public ClipSquare()
		{
			_clipper = new BlinnClipper2D.PolygonClipper(UpdateAddCount);
		}

		#region ClipTest

		/// <summary>
		/// Returns whether the given bounding box is either inside or overlapping
		/// the unit clip square.
		/// </summary>
		/// <param name="toClipTransform">The transformation that maps world
		/// coordinates onto clip coordinates</param>
		/// <param name="boundsWcs">Given bounds in world coordinates to clip</param>
		/// <returns>Whether the given bounding box is considered inside or overlapping
		/// the unit clip cube</returns>
		public InsideTestResult ClipTest(
			Matrix4D toClipTransform,
			IBounds3D boundsWcs)
		{
			_corners.Clear();
			boundsWcs.CollectCorners(_corners);
			int amountOfCorners = _corners.Count;
			// No corners means Outside, and none of the counters change.
			if (amountOfCorners == 0)
				return InsideTestResult.Outside;
			// _cornersClip holds eight points, so CollectCorners must add at most eight corners.
			for (int i = 0; i < amountOfCorners; i++)
				_cornersClip[i] = toClipTransform.TransformTo2D(_corners[i]);
			// The one- and two-corner cases update the counters themselves and return before
			// _testCount is raised here, so no test is counted twice.
			if (amountOfCorners == 1)
				return ClipTest(_cornersClip[0]);
			if (amountOfCorners == 2)
				return ClipTest(_cornersClip[0], _cornersClip[1]);

			_testCount++;
			// _bounds is reused across calls, so it is reset before taking the new corners.
			_bounds.Reset();
			for (int i = amountOfCorners; i < _cornersClip.Length; i++)
				_cornersClip[i] = _cornersClip[0];
			_bounds.Update(_cornersClip);
			_clip.IsInside(_bounds, out bool interior, out bool overlap);
			if (interior)
			{
				_insideCount++;
				return InsideTestResult.Inside;
			}
			if (overlap)
			{
				_bothSidesCount++;
				return InsideTestResult.BothSides;
			}
			_outsideCount++;
			return InsideTestResult.Outside;
		}

		/// <summary>
		/// Returns whether the given line is either inside or overlapping
		/// the unit clip square.
		/// </summary>
		/// <param name="p0">The begin point in clip coordinates of the line
		/// segment to clip.</param>
		/// <param name="p1">The end point in clip coordinates of the line
		/// segment to clip.</param>
		/// <returns>Whether the given line is considered inside or 
		/// overlapping the unit clip square</returns>
		public InsideTestResult ClipTest(Point2D p0, Point2D p1)
		{
			// A segment is rejected only when both ends lie past the same edge on one axis. Any
			// other segment, whether wholly inside or not, is reported as BothSides
			// and counted in _insideOrBothSidesCount.
			_testCount++;
			if (ClipLine(p0.X, p1.X, 0d, UnitIntervalD))
			{
				_outsideCount++;
				return InsideTestResult.Outside;
			}
			if (ClipLine(p0.Y, p1.Y, 0d, UnitIntervalD))
			{
				_outsideCount++;
				return InsideTestResult.Outside;
			}
			_insideOrBothSidesCount++;
			return InsideTestResult.BothSides;
		}

		private static readonly IntervalD UnitIntervalD = new IntervalD(0d, false, 1d, false);

		/// <summary>
		/// Returns true only when the segment's extent on one axis lies wholly beyond one end of
		/// range. The swap orders su and sv first, so su=1.5, sv=-0.2 becomes -0.2..1.5, which
		/// overlaps 0..1 and gives false.
		/// </summary>
		private static bool ClipLine(double su, double sv, double d, IntervalD range)
		{
			if (su > sv)
			{
				double tmp = su;
				su = sv;
				sv = tmp;
			}
			return (su > range.Max || sv < range.Min);
		}

		/// <summary>
		/// Returns whether the given point is inside the unit clip square.
		/// </summary>
		/// <param name="p">The point in clip coordinates to clip.</param>
		/// <returns>Whether the given point is considered inside 
		/// the unit clip square</returns>
		public InsideTestResult ClipTest(Point2D p)
		{
			_testCount++;
			// The edges count as inside, so a point at exactly 0 or 1 is Inside.
			if (p.X >= 0d &&
				p.X <= 1d &&
				p.Y >= 0d &&
				p.Y <= 1d)
			{
				_insideCount++;
				return InsideTestResult.Inside;
			}
			_outsideCount++;
			return InsideTestResult.Outside;
		}

		#endregion //ClipTest

		/// <summary>
		/// Resets the different metrics to zero.
		/// </summary>
		public void ResetMetrics()
		{
			_testCount = 0;
			_insideCount = 0;
			_bothSidesCount = 0;
			_insideOrBothSidesCount = 0;
			_outsideCount = 0;
		}

		private BlinnClipper2D.PolygonClipper _clipper;

		private void UpdateAddCount(Point2D point)
		{
			_addCount++;
		}

		#region Metrics
		private int _addCount;

		private int _testCount;
		private int _insideCount;
		private int _bothSidesCount;
		private int _insideOrBothSidesCount;
		private int _outsideCount;
		#endregion //Metrics

		private List<Point3D> _corners = new List<Point3D>(8);
		private Point2D[] _cornersClip = new Point2D[8];

		private Polygon2D _polygon = new Polygon2D(16);
		private Bounds2D _bounds = new Bounds2D();
		private Bounds2D _clip = new Bounds2D(Point2D.Zero, new Point2D(1, 1));
	}
}

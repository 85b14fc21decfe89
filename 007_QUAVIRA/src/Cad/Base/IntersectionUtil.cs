using System;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using System.Collections.Generic;

namespace QUAVIRA.Cad.Base
{
	using Math = System.Math;
	/// <summary>
	/// Utility methods to generically trim entities (bounded entities) with each other.
	/// </summary>
	public static class IntersectionUtil
	{
		/// <summary>
		/// Returns the angles on the circle, in [0, 2π) and measured from the center, where the
		/// segment meets it: none, one or two, in the order t1 then t2. This solves |Start +
		/// Delta·t − Center|² = Radius² for t.
		/// </summary>
		public static double[] GetIntersectionAngles(Segment2D line, Circle2D circle)
		{
			var delta = line.GetDelta();
			var a = delta.X * delta.X + delta.Y * delta.Y;
			var startVector = line.Start - circle.Center;
			var b = 2.0 * (startVector.X * delta.X + startVector.Y * delta.Y);
			var c = startVector.X * startVector.X + startVector.Y * startVector.Y - circle.Radius * circle.Radius;
			// A negative discriminant means the infinite line misses the circle.
			var discriminant = b * b - 4 * a * c;
			if (discriminant < 0.0)
				return new double[0];
			var sqrtD = Math.Sqrt(discriminant);
			// Only roots within [0, 1] lie on the segment itself.
			var t1 = (-b - sqrtD) / (2 * a);
			var list = new List<double>(2);
			if (t1 >= 0.0 && t1 <= 1.0)
			{
				var x = startVector.X + delta.X * t1;
				var y = startVector.Y + delta.Y * t1;
				var angle = Math.Atan2(y, x);
				// Atan2 returns (−π, π], so shift into [0, 2π); for example, −π/2 becomes 3π/2.
				if (angle < 0)
					angle += 2 * Math.PI;
				list.Add(angle);
			}
			// A zero discriminant is a tangent touch, and skipping t2 keeps the same angle from
			// being reported twice.
			if (sqrtD != 0)
			{
				var t2 = (-b + sqrtD) / (2 * a);
				if (t2 >= 0.0 && t2 <= 1.0)
				{
					var x = startVector.X + delta.X * t2;
					var y = startVector.Y + delta.Y * t2;
					var angle = Math.Atan2(y, x);
					if (angle < 0)
						angle += 2 * Math.PI;
					list.Add(angle);
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Same as the circle overload, but keeps only angles inside the arc's start-to-end
		/// interval.
		/// </summary>
		public static double[] GetIntersectionAngles(Segment2D line, Arc2D arc)
		{
			var delta = line.GetDelta();
			// Quadratic equation with respect to t: 'Start + Delta * t' = 'Center + Radius * exp(j * w))'
			var a = delta.X * delta.X + delta.Y * delta.Y;
			var startVector = line.Start - arc.Center;
			var b = 2.0 * (startVector.X * delta.X + startVector.Y * delta.Y);
			var c = startVector.X * startVector.X + startVector.Y * startVector.Y - arc.Radius * arc.Radius;
			var discriminant = b * b - 4 * a * c;
			if (discriminant < 0.0)
				return new double[0];
			var sqrtD = Math.Sqrt(discriminant);
			var t1 = (-b - sqrtD) / (2 * a);
			var list = new List<double>(2);
			var angleInterval = new AngleIntervalD(arc.StartAngle, arc.EndAngle);
			if (t1 >= 0.0 && t1 <= 1.0)
			{
				// Evaluate the line at t1. Take the inverse tan to get the angle of the intersection on the circle.
				var x = startVector.X + delta.X * t1;
				var y = startVector.Y + delta.Y * t1;
				var angle = Math.Atan2(y, x);
				if (angle < 0)
					angle += 2 * Math.PI;
				if (angleInterval.Contains(angle))
					list.Add(angle);
			}
			if (sqrtD != 0)
			{
				var t2 = (-b + sqrtD) / (2 * a);
				if (t2 >= 0.0 && t2 <= 1.0)
				{
					// Evaluate the line at t2. Take the inverse tan to get the angle of the intersection on the circle.
					var x = startVector.X + delta.X * t2;
					var y = startVector.Y + delta.Y * t2;
					var angle = Math.Atan2(y, x);
					if (angle < 0)
						angle += 2 * Math.PI;
					if (angleInterval.Contains(angle))
						list.Add(angle);
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Cuts a rectangle out of an arc, returning the parts of the arc that lie outside the rectangle.
		/// </summary>
		public static Arc2D[] CutRectangleFromArc(Vector2D rectOrigin, Vector2D rectDx, Vector2D rectDy, Arc2D arc)
		{
			// The corners run in order so the four edges form a closed loop. The entering test
			// below assumes this loop turns counterclockwise, with rectDx turning left onto
			// rectDy; the opposite turn swaps entering and leaving.
			var v1 = rectOrigin;
			var v2 = rectOrigin + rectDx;
			var v3 = rectOrigin + rectDx + rectDy;
			var v4 = rectOrigin + rectDy;
			// Extract the rectangle as 4 line segments.
			var lineSegments = new Segment2D[]
			{
				new Segment2D(v1.X, v1.Y, v2.X, v2.Y),
				new Segment2D(v2.X, v2.Y, v3.X, v3.Y),
				new Segment2D(v3.X, v3.Y, v4.X, v4.Y),
				new Segment2D(v4.X, v4.Y, v1.X, v1.Y)
			};
			// Gather intersections.
			var intersections = new List<AngleCrossing>();
			for (int lineSegmentIndex = 0; lineSegmentIndex < lineSegments.Length; ++lineSegmentIndex)
			{
				var rectLineSegment = lineSegments[lineSegmentIndex];
				var arcIntersectionAngles = GetIntersectionAngles(rectLineSegment, arc);
				foreach (var aa in arcIntersectionAngles)
				{
					var arcIntersectionAngle = aa;
					// Direction of the arc (tangent) at the intersection point.
					var rectLineSegmentDelta = rectLineSegment.GetDelta();
					var n = arcIntersectionAngle + Math.PI / 2.0;
					var normal = new Vector2D(Math.Cos(n), Math.Sin(n));
					// Test if forward intersection (going along the arc) 
					// is going from outside rectangle to inside.
					var intersectionEndsInside = rectLineSegmentDelta.X * normal.Y - normal.X * rectLineSegmentDelta.Y > 0.0;
					// Normalize it to go from [0, 2pi). Relative to start angle of this arc (i.e. this arc's beginning will be 0, end will be positive.
					arcIntersectionAngle -= arc.StartAngle;
					if (arcIntersectionAngle < 0.0)
						arcIntersectionAngle += 2.0 * Math.PI;
					intersections.Add(new AngleCrossing(arcIntersectionAngle, intersectionEndsInside));
				}
			}
			// With no crossings the arc is wholly inside or wholly outside, so testing one point
			// decides it.
			if (intersections.Count == 0)
			{
				// If no intersections, the result is either the original arc or nothing (if arc is inside rectangle,
				// we need to examine one arc point to see if it's inside the rectangle).
				var arcStartPoint = (Vector2D)(arc.Center + arc.Radius * new Vector2D(Math.Cos(arc.StartAngle), Math.Sin(arc.StartAngle))) - rectOrigin;
				var rectDxLengthSquared = rectDx.GetLength();
				rectDxLengthSquared *= rectDxLengthSquared;
				var rectDyLengthSquared = rectDy.GetLength();
				rectDyLengthSquared *= rectDyLengthSquared;
				// The point is inside when each dot product lies between 0 and that side's squared
				// length. Example: rectDx (4,0) and point (2,1) give 8, which is within [0, 16].
				var projectionX = Vector2D.DotProduct(arcStartPoint, rectDx);
				var projectionY = Vector2D.DotProduct(arcStartPoint, rectDy);
				if (projectionX >= 0.0 && projectionX <= rectDxLengthSquared && projectionY >= 0.0 && projectionY <= rectDyLengthSquared)
					return new Arc2D[0];
				else
					return new Arc2D[] { arc };
			}
			// Sort the list of intersections.
			intersections.Sort();
			// Check the first and last intersection being consistent with each other.
			var firstIntersection = intersections[0];
			var lastIntersection = intersections[intersections.Count - 1];
			// Pad both ends with the opposite state of the nearest real crossing, so every stretch
			// of the arc lies between two entries.
			if (firstIntersection.Angle != 0.0)
				intersections.Insert(0, new AngleCrossing(0.0, !firstIntersection.Entering));
			// Relative end angle: start 5π/3 and end π/3 give −4π/3, which wraps to 2π/3.
			var endToIntersectionAngle = arc.EndAngle - arc.StartAngle;
			if (endToIntersectionAngle < 0.0)
				endToIntersectionAngle += 2.0 * Math.PI;
			// lastIntersection was read before the insert at index 0, so it is still the last real
			// crossing.
			if (lastIntersection.Angle != endToIntersectionAngle)
				intersections.Add(new AngleCrossing(endToIntersectionAngle, !lastIntersection.Entering));
			var result = new List<Arc2D>(3);
			// Generate an arc for every angle interval that remains outside the rectangle.
			for (int i = 0; i < intersections.Count - 1; i++)
			{
				var curIntersection = intersections[i];
				var nextIntersection = intersections[i + 1];
				// A stretch is outside when it begins by leaving and ends by entering.
				if (!curIntersection.Entering && nextIntersection.Entering)
				{
					var startAngle = arc.StartAngle + curIntersection.Angle;
					if (startAngle >= 2.0 * Math.PI)
						startAngle -= 2.0 * Math.PI;
					var endAngle = arc.StartAngle + nextIntersection.Angle;
					if (endAngle >= 2.0 * Math.PI)
						endAngle -= 2.0 * Math.PI;
					// Drops zero-length pieces, such as when a crossing lies exactly at the arc
					// start.
					if (startAngle != endAngle)
					{
						var a = new Arc2D(arc.Center, arc.Radius, startAngle, endAngle);
						result.Add(a);
					}
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// A boundary crossing at an angle relative to the arc start. Entering is true when moving
		/// along the arc goes into the rectangle. Ordering uses the angle only.
		/// </summary>
		private struct AngleCrossing : IComparable
		{
			private double angle;
			private bool entering;

			public AngleCrossing(double angle, bool entering)
			{
				this.angle = angle;
				this.entering = entering;
			}

			public int CompareTo(object obj)
			{
				// Unboxing throws when obj is not an AngleCrossing.
				var other = (AngleCrossing)obj;
				return angle.CompareTo(other.angle);
			}

			public double Angle
			{
				get { return angle; }
			}

			public bool Entering
			{
				get { return entering; }
			}
		}
	}
}

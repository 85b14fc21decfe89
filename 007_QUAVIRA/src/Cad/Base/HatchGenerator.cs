/*
 * Fills 2D boundary loops with parallel hatch lines, optionally broken into dashes. The public
 * entry points take either an angle and spacing or an offset and direction vector.
 * ComputeTransforms picks a local frame whose X axis follows the hatch direction. ScanHatchLines
 * then sweeps the boundary edges upward one hatch line at a time and pairs the sorted edge
 * crossings into inside spans. Those spans are either collected as world-space segments or
 * polylines, or streamed in local coordinates after the caller receives the local-to-world matrix
 * through setTransform.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Base
{
	using Math = System.Math;
	internal class HatchGenerator
	{
		internal static List<Polyline2D> HatchLinesByAngle(GraphicsConfig config, Polyline2D[] boundaries, Point2D origin, double angle, double spacing, bool excludeIslands)
		{
			return HatchGenerator.HatchLinesByAngleDashed(config, boundaries, origin, angle, spacing, null, excludeIslands);
		}

		/// <summary>
		/// The angle is in radians, and the offset between lines is spacing times (-sin, cos),
		/// perpendicular to the direction. For example, angle 0 and spacing 2 give direction (1,0)
		/// and offset (0,2), so horizontal lines fall every 2 units. A negative spacing only flips
		/// the offset, and the scan undoes that flip.
		/// </summary>
		internal static List<Polyline2D> HatchLinesByAngleDashed(GraphicsConfig config, Polyline2D[] boundaries, Point2D origin, double angle, double spacing, double[] dashPattern, bool excludeIslands)
		{
			if (spacing == 0.0)
			{
				throw new ArgumentException(StringLookup.GetString(93101));
			}
			double num = Math.Cos(angle);
			double num2 = Math.Sin(angle);
			return HatchGenerator.CollectHatchLines(config, boundaries, origin, new Vector2D(-spacing * num2, spacing * num), new Vector2D(num, num2), dashPattern, excludeIslands);
		}

		internal static void EmitHatchByAngle(GraphicsConfig config, Polyline2D[] boundaries, Point2D origin, double angle, double spacing, bool excludeIslands, Action<Matrix3D> setTransform, Action<Point2D, Point2D> emitLine)
		{
			HatchGenerator.EmitHatchByAngleDashed(config, boundaries, origin, angle, spacing, null, excludeIslands, setTransform, emitLine);
		}

		/// <summary>
		/// Same geometry as HatchLinesByAngleDashed, but the results are streamed. setTransform
		/// receives the local-to-world matrix before any emitLine call, and the points passed to
		/// emitLine stay in local coordinates.
		/// </summary>
		internal static void EmitHatchByAngleDashed(GraphicsConfig config, Polyline2D[] boundaries, Point2D origin, double angle, double spacing, double[] dashPattern, bool excludeIslands, Action<Matrix3D> setTransform, Action<Point2D, Point2D> emitLine)
		{
			if (spacing == 0.0)
			{
				throw new ArgumentException(StringLookup.GetString(93044));
			}
			double num = Math.Cos(angle);
			double num2 = Math.Sin(angle);
			HatchGenerator.EmitHatch(config, boundaries, origin, new Vector2D(-spacing * num2, spacing * num), new Vector2D(num, num2), dashPattern, excludeIslands, setTransform, emitLine);
		}

		internal static List<Polyline2D> HatchLinesByVector(GraphicsConfig config, Polyline2D[] boundaries, Point2D origin, Vector2D offset, Vector2D direction, bool excludeIslands)
		{
			return HatchGenerator.HatchLinesByVectorDashed(config, boundaries, origin, offset, direction, null, excludeIslands);
		}

		/// <summary>
		/// The direction is normalized here, but the offset is used as given and need not be
		/// perpendicular to the direction. Its component along the direction shifts the dash phase
		/// from one line to the next.
		/// </summary>
		internal static List<Polyline2D> HatchLinesByVectorDashed(GraphicsConfig config, Polyline2D[] boundaries, Point2D origin, Vector2D offset, Vector2D direction, double[] dashPattern, bool excludeIslands)
		{
			double length = direction.GetLength();
			if (length == 0.0)
			{
				throw new ArgumentException(StringLookup.GetString(93019));
			}
			if (offset == Vector2D.Zero)
			{
				throw new ArgumentException(StringLookup.GetString(92945));
			}
			return HatchGenerator.CollectHatchLines(config, boundaries, origin, offset, direction / length, dashPattern, excludeIslands);
		}

		internal static void EmitHatchByVector(GraphicsConfig config, Polyline2D[] boundaries, Point2D origin, Vector2D offset, Vector2D direction, bool excludeIslands, Action<Matrix3D> setTransform, Action<Point2D, Point2D> emitLine)
		{
			HatchGenerator.EmitHatchByVectorDashed(config, boundaries, origin, offset, direction, null, excludeIslands, setTransform, emitLine);
		}

		internal static void EmitHatchByVectorDashed(GraphicsConfig config, Polyline2D[] boundaries, Point2D origin, Vector2D offset, Vector2D direction, double[] dashPattern, bool excludeIslands, Action<Matrix3D> setTransform, Action<Point2D, Point2D> emitLine)
		{
			double length = direction.GetLength();
			if (length == 0.0)
			{
				throw new ArgumentException(StringLookup.GetString(93418));
			}
			if (offset == Vector2D.Zero)
			{
				throw new ArgumentException(StringLookup.GetString(93344));
			}
			HatchGenerator.EmitHatch(config, boundaries, origin, offset, direction / length, dashPattern, excludeIslands, setTransform, emitLine);
		}

		/// <summary>
		/// Undashed only. Each segment is converted to world coordinates inside the callback, and
		/// the result is a List of Segment2D exposed as a non-generic IList.
		/// </summary>
		internal static System.Collections.IList HatchSegmentsByAngle(GraphicsConfig config, Polyline2D[] boundaries, Point2D origin, double angle, double spacing, bool excludeIslands)
		{
			if (spacing == 0.0)
			{
				throw new ArgumentException(StringLookup.GetString(93305));
			}
			double num = Math.Cos(angle);
			double num2 = Math.Sin(angle);
			Vector2D vector2D = new Vector2D(-spacing * num2, spacing * num);
			Matrix3D matrix3D;
			Matrix3D toWorld;
			HatchGenerator.ComputeTransforms(boundaries, origin, vector2D, new Vector2D(num, num2), null, out matrix3D, out toWorld);
			List<Segment2D> segments = new List<Segment2D>();
			HatchGenerator.ScanHatchLines(config, boundaries, matrix3D, vector2D, null, excludeIslands, (start, end) => segments.Add(new Segment2D(toWorld.Transform(start), toWorld.Transform(end))));
			return segments;
		}

		/// <summary>
		/// The caller must apply the matrix given to setTransform to every later emitLine pair,
		/// because those pairs are in the rotated local frame.
		/// </summary>
		internal static void EmitTransformedHatchByAngle(GraphicsConfig config, Polyline2D[] boundaries, Point2D origin, double angle, double spacing, bool excludeIslands, Action<Matrix3D> setTransform, Action<Point2D, Point2D> emitLine)
		{
			if (spacing == 0.0)
			{
				throw new ArgumentException(StringLookup.GetString(93248));
			}
			double num = Math.Cos(angle);
			double num2 = Math.Sin(angle);
			Vector2D vector2D = new Vector2D(-spacing * num2, spacing * num);
			Matrix3D matrix3D;
			Matrix3D matrix3D2;
			HatchGenerator.ComputeTransforms(boundaries, origin, vector2D, new Vector2D(num, num2), null, out matrix3D, out matrix3D2);
			setTransform(matrix3D2);
			HatchGenerator.ScanHatchLines(config, boundaries, matrix3D, vector2D, null, excludeIslands, (start, end) => emitLine(start, end));
		}

		internal static System.Collections.IList HatchSegmentsByVector(GraphicsConfig config, Polyline2D[] boundaries, Point2D origin, Vector2D offset, Vector2D direction, bool excludeIslands)
		{
			return HatchGenerator.HatchSegmentsByVectorDashed(config, boundaries, origin, offset, direction, null, excludeIslands);
		}

		internal static System.Collections.IList HatchSegmentsByVectorDashed(GraphicsConfig config, Polyline2D[] boundaries, Point2D origin, Vector2D offset, Vector2D direction, double[] dashPattern, bool excludeIslands)
		{
			double length = direction.GetLength();
			if (length == 0.0)
			{
				throw new ArgumentException(StringLookup.GetString(93207));
			}
			if (offset == Vector2D.Zero)
			{
				throw new ArgumentException(StringLookup.GetString(93677));
			}
			Matrix3D matrix3D;
			Matrix3D toWorld;
			HatchGenerator.ComputeTransforms(boundaries, origin, offset, direction / length, dashPattern, out matrix3D, out toWorld);
			List<Segment2D> segments = new List<Segment2D>();
			HatchGenerator.ScanHatchLines(config, boundaries, matrix3D, offset, dashPattern, excludeIslands, (start, end) => segments.Add(new Segment2D(toWorld.Transform(start), toWorld.Transform(end))));
			return segments;
		}

		internal static void EmitTransformedHatchByVector(GraphicsConfig config, Polyline2D[] boundaries, Point2D origin, Vector2D offset, Vector2D direction, bool excludeIslands, Action<Matrix3D> setTransform, Action<Point2D, Point2D> emitLine)
		{
			HatchGenerator.EmitTransformedHatchByVectorDashed(config, boundaries, origin, offset, direction, null, excludeIslands, setTransform, emitLine);
		}

		internal static void EmitTransformedHatchByVectorDashed(GraphicsConfig config, Polyline2D[] boundaries, Point2D origin, Vector2D offset, Vector2D direction, double[] dashPattern, bool excludeIslands, Action<Matrix3D> setTransform, Action<Point2D, Point2D> emitLine)
		{
			double length = direction.GetLength();
			if (length == 0.0)
			{
				throw new ArgumentException(StringLookup.GetString(93606));
			}
			if (offset == Vector2D.Zero)
			{
				throw new ArgumentException(StringLookup.GetString(93564));
			}
			Matrix3D matrix3D;
			Matrix3D matrix3D2;
			HatchGenerator.ComputeTransforms(boundaries, origin, offset, direction / length, dashPattern, out matrix3D, out matrix3D2);
			setTransform(matrix3D2);
			HatchGenerator.ScanHatchLines(config, boundaries, matrix3D, offset, dashPattern, excludeIslands, (start, end) => emitLine(start, end));
		}

		/// <summary>
		/// One polyline is built per segment. A segment whose ends coincide, as a zero-length dash
		/// entry produces, becomes a single-point polyline.
		/// </summary>
		private static List<Polyline2D> CollectHatchLines(GraphicsConfig config, Polyline2D[] boundaries, Point2D origin, Vector2D offset, Vector2D direction, double[] dashPattern, bool excludeIslands)
		{
			Matrix3D matrix3D;
			Matrix3D toWorld;
			HatchGenerator.ComputeTransforms(boundaries, origin, offset, direction, dashPattern, out matrix3D, out toWorld);
			IList<Segment2D> segments = new List<Segment2D>();
			HatchGenerator.ScanHatchLines(config, boundaries, matrix3D, offset, dashPattern, excludeIslands, (start, end) => segments.Add(new Segment2D(toWorld.Transform(start), toWorld.Transform(end))));
			List<Polyline2D> list = new List<Polyline2D>();
			foreach (Segment2D segment2D in segments)
			{
				Polyline2D polyline2D = new Polyline2D();
				polyline2D.Add(segment2D.Start);
				if (segment2D.Start != segment2D.End)
				{
					polyline2D.Add(segment2D.End);
				}
				list.Add(polyline2D);
			}
			return list;
		}

		/// <summary>
		/// setTransform must run before ScanHatchLines so the consumer already holds the matrix
		/// when the first line arrives.
		/// </summary>
		private static void EmitHatch(GraphicsConfig config, Polyline2D[] boundaries, Point2D origin, Vector2D offset, Vector2D direction, double[] dashPattern, bool excludeIslands, Action<Matrix3D> setTransform, Action<Point2D, Point2D> emitLine)
		{
			Matrix3D matrix3D;
			Matrix3D matrix3D2;
			HatchGenerator.ComputeTransforms(boundaries, origin, offset, direction, dashPattern, out matrix3D, out matrix3D2);
			setTransform(matrix3D2);
			HatchGenerator.ScanHatchLines(config, boundaries, matrix3D, offset, dashPattern, excludeIslands, (start, end) => emitLine(start, end));
		}

		/// <summary>
		/// Moves the origin near the first point of the first boundary, but only by steps that keep
		/// the set of hatch lines, origin plus n times offset, and the dash phase unchanged. The
		/// result is a rotation that maps the direction onto +X, plus its inverse. If the first
		/// boundary is empty, the origin stays where it was.
		/// </summary>
		private static void ComputeTransforms(Polyline2D[] boundaries, Point2D origin, Vector2D offset, Vector2D direction, double[] dashPattern, out Matrix3D toLocal, out Matrix3D toWorld)
		{
			foreach (Polyline2D polyline2D in boundaries)
			{
				foreach (Point2D p in polyline2D)
				{
					// The dash period is the sum of absolute pattern entries, since negative
					// entries are gaps that still take length.
					double num = 0.0;
					if (dashPattern != null)
					{
						foreach (double num2 in dashPattern)
						{
							num += Math.Abs(num2);
						}
					}
					// Two passes are made because, when the offset is not perpendicular to the
					// direction, moving along the direction changes the offset projection. The
					// second pass recomputes both steps from the moved origin.
					for (int k = 0; k < 2; k++)
					{
						// Flooring moves the origin only by whole offsets, so it stays on one of
						// the hatch lines.
						double num3 = Math.Floor(Vector2D.DotProduct(offset, p - origin) / offset.GetLengthSquared());
						origin += num3 * offset;
						// Without dashes, any slide along the line keeps the same line, so the
						// origin moves all the way to p's projection.
						if (num == 0.0)
						{
							double num4 = Vector2D.DotProduct(direction, p - origin) / direction.GetLengthSquared();
							origin += num4 * direction;
						}
						else
						{
							// With dashes, the origin may only move by whole periods, or the
							// dashes would shift.
							Vector2D vector2D = direction * num;
							double num5 = Math.Floor(Vector2D.DotProduct(vector2D, p - origin) / (num * num));
							origin += num5 * vector2D;
						}
					}
					break;
				}
				break;
			}
			double num6 = Math.Atan2(direction.Y, direction.X);
			// In the local frame, every hatch line is horizontal, at y equal to a multiple of the
			// local offset's Y.
			toLocal = Transformation3D.Rotate(-num6) * Transformation3D.Translation(-origin.X, -origin.Y);
			toWorld = Transformation3D.Translation(origin.X, origin.Y) * Transformation3D.Rotate(num6);
		}

		/// <summary>
		/// A scanline sweep over local coordinates: edges become active when the current line
		/// reaches their lower end and drop out once it reaches their upper end. Each line's
		/// crossings are sorted by X and paired as even-odd inside spans.
		/// </summary>
		private static void ScanHatchLines(GraphicsConfig config, Polyline2D[] boundaries, Matrix3D toLocal, Vector2D offset, double[] dashPattern, bool excludeIslands, Action<Point2D, Point2D> emitLine)
		{
			Vector2D vector2D = toLocal.Transform(offset);
			// A zero local Y means the offset runs along the direction, so there would be no line
			// spacing and nothing is drawn.
			if (vector2D.Y == 0.0)
			{
				return;
			}
			// The sweep runs upward. The lines form the set of all integer multiples of the
			// offset, so flipping it does not change them.
			if (vector2D.Y < 0.0)
			{
				vector2D = -vector2D;
			}
			List<HatchEdge> list = new List<HatchEdge>();
			double num = 0.0;
			if (dashPattern != null)
			{
				foreach (double num2 in dashPattern)
				{
					num += Math.Abs(num2);
				}
			}
			// Closed polylines get indices 0, 1, 2 and so on, and open ones get -1, -2 and so on,
			// so the sign alone gives IsClosedLoop.
			int closedIndex = 0;
			int openIndex = -1;
			foreach (Polyline2D polyline2D in boundaries)
			{
				int loopIndex;
				if (!polyline2D.Closed)
				{
					loopIndex = openIndex;
					openIndex = loopIndex - 1;
				}
				else
				{
					loopIndex = closedIndex;
					closedIndex = loopIndex + 1;
				}
				for (int l = polyline2D.Count - 1; l > 0; l--)
				{
					list.Add(new HatchEdge(loopIndex, toLocal.Transform(polyline2D[l]), toLocal.Transform(polyline2D[l - 1])));
				}
				// A closing edge is added only with three or more points, because a two-point
				// loop's closing edge would repeat its only edge.
				if (polyline2D.Closed && polyline2D.Count >= 3)
				{
					list.Add(new HatchEdge(loopIndex, toLocal.Transform(polyline2D[0]), toLocal.Transform(polyline2D[polyline2D.Count - 1])));
				}
			}
			if (list.Count == 0)
			{
				return;
			}
			// Sorting by lower endpoint lets activation simply pop from the front of the list.
			list.Sort(HatchGenerator.startPointComparer);
			List<HatchEdge> list2 = new List<HatchEdge>();
			double num12 = list[0].Start.Y;
			double num13 = double.NegativeInfinity;
			foreach (HatchEdge edge in list)
			{
				if (edge.End.Y > num13)
				{
					num13 = edge.End.Y;
				}
			}
			// The first line is the lowest multiple of the spacing at or above the lowest edge.
			// For example, with minY -3.5 and spacing 2, Ceiling(-1.75) is -1, so the first line
			// is at y = -2 and its dash phase X is -1 times the offset's X.
			double num14 = Math.Ceiling(num12 / vector2D.Y);
			double num15 = vector2D.X * num14;
			double num16 = vector2D.Y * num14;
			// When the line count would exceed the configured limit, the method returns without
			// emitting anything.
			if ((num13 - num16) / vector2D.Y > (double)config.MaxHatchPatternLineRepeatCount)
			{
				return;
			}
			while (num16 <= num13)
			{
				// Edges use a half-open rule: the start is counted and the end is not. A vertex
				// shared by a rising edge and a falling edge is therefore counted once, and
				// horizontal edges never become active.
				while (list.Count > 0 && list[0].Start.Y <= num16)
				{
					HatchEdge edge2 = list[0];
					list.RemoveAt(0);
					if (edge2.End.Y > num16)
					{
						list2.Add(edge2);
					}
				}
				List<EdgeCrossing> list3 = new List<EdgeCrossing>();
				// The loop runs backwards so finished edges can be removed in place.
				for (int num17 = list2.Count - 1; num17 >= 0; num17--)
				{
					HatchEdge edge3 = list2[num17];
					if (edge3.End.Y <= num16)
					{
						list2.RemoveAt(num17);
					}
					else
					{
						list3.Add(edge3.CrossingAt(num16));
					}
				}
				if (list3.Count >= 2)
				{
					list3.Sort();
					// An odd count cannot pair up, so one crossing is dropped, preferably one from
					// an open polyline.
					if (list3.Count % 2 != 0)
					{
						HatchGenerator.RemoveUnpairedCrossing(list3);
					}
					// Two crossings at the same X cancel each other, so both are removed as a
					// pair.
					for (int j = list3.Count - 1; j > 0; j--)
					{
						if (list3[j].X == list3[j - 1].X)
						{
							list3.RemoveAt(j);
							list3.RemoveAt(--j);
						}
					}
					if (list3.Count > 0)
					{
						if (num > 0.0)
						{
							List<Pair<double>> list4 = new List<Pair<double>>();
							int count = list3.Count;
							for (int num18 = 0; num18 < count / 2; num18++)
							{
								EdgeCrossing crossing = list3[num18 << 1];
								EdgeCrossing crossing2 = list3[(num18 << 1) + 1];
								HatchGenerator.AddDashRanges(config, list4, num15, crossing.X, crossing2.X, dashPattern, num);
							}
							foreach (Pair<double> pair in list4)
							{
								Point2D point2D = new Point2D(pair.First, num16);
								Point2D point2D2 = new Point2D(pair.Second, num16);
								emitLine(point2D, point2D2);
							}
						}
						else
						{
							for (int k = 0; k < list3.Count; k += 2)
							{
								Point2D point2D3 = new Point2D(list3[k].X, num16);
								Point2D point2D4 = new Point2D(list3[k + 1].X, num16);
								emitLine(point2D3, point2D4);
							}
						}
					}
				}
				num15 += vector2D.X;
				num16 += vector2D.Y;
			}
		}

		/// <summary>
		/// Walks the dash pattern across the span from e to g. c is this line's phase, and m is the
		/// period. c is first pulled back to the last period start at or before e. For example,
		/// with pattern {2,-1}, m 3, c 0.5, e 4 and g 9: c becomes 3.5, and the ranges are (4, 5.5)
		/// and (6.5, 8.5). Entries at or above zero are dashes, and zero gives a dot.
		/// </summary>
		private static void AddDashRanges(GraphicsConfig config, List<Pair<double>> ranges, double c, double e, double g, double[] dashPattern, double m)
		{
			double num = Math.Floor((e - c) / m);
			c += num * m;
			int num2 = 0;
			while (c <= g)
			{
				double num3 = dashPattern[num2];
				if (c >= e)
				{
					if (num3 >= 0.0)
					{
						ranges.Add(new Pair<double>(c, Math.Min(c + num3, g)));
					}
				}
				else if (num3 >= 0.0 && c + num3 >= e)
				{
					ranges.Add(new Pair<double>(e, Math.Min(c + num3, g)));
				}
				c += Math.Abs(num3);
				num2 = (num2 + 1) % dashPattern.Length;
				// The ranges list is shared by every span on one line, so this limit counts dashes
				// across the whole line, and exceeding it throws rather than truncating.
				if (ranges.Count >= config.MaxHatchPatternDashPatternRepeatCount)
				{
					throw new OverflowException(StringLookup.GetString(93493));
				}
			}
		}

		/// <summary>
		/// Removes exactly one crossing: the first one from an open polyline, or the leftmost if
		/// all crossings come from closed loops.
		/// </summary>
		private static void RemoveUnpairedCrossing(List<EdgeCrossing> crossings)
		{
			for (int i = 0; i < crossings.Count; i++)
			{
				if (!crossings[i].Edge.IsClosedLoop)
				{
					crossings.RemoveAt(i);
					return;
				}
			}
			crossings.RemoveAt(0);
		}

		private static YXPointComparer yxPointComparer = new YXPointComparer();

		private static StartPointComparer startPointComparer = new StartPointComparer();

		/// <summary>
		/// Orders points by Y and then X. Edges use it to pick their lower end, and their sort
		/// order comes from it.
		/// </summary>
		private class YXPointComparer : IComparer<Point2D>
		{
			public int Compare(Point2D a, Point2D b)
			{
				int num = a.Y.CompareTo(b.Y);
				if (num == 0)
				{
					return a.X.CompareTo(b.X);
				}
				return num;
			}
		}

		private class StartPointComparer : IComparer<HatchEdge>
		{
			public int Compare(HatchEdge a, HatchEdge b)
			{
				return HatchGenerator.yxPointComparer.Compare(a.Start, b.Start);
			}
		}

		/// <summary>
		/// Start is always the lower endpoint by Y, with X breaking ties.
		/// </summary>
		private class HatchEdge
		{
			public HatchEdge(int loopIndex, Point2D b, Point2D c)
			{
				this.LoopIndex = loopIndex;
				if (HatchGenerator.yxPointComparer.Compare(b, c) <= 0)
				{
					this.Start = b;
					this.End = c;
					return;
				}
				this.Start = c;
				this.End = b;
			}

			public bool IsClosedLoop
			{
				get
				{
					return this.LoopIndex >= 0;
				}
			}

			/// <summary>
			/// Interpolates linearly along the edge. It is only called on active edges, where
			/// Start.Y &lt;= y &lt; End.Y, so the divisor is positive.
			/// </summary>
			public EdgeCrossing CrossingAt(double y)
			{
				return new EdgeCrossing(this, this.Start.X + (y - this.Start.Y) * (this.End.X - this.Start.X) / (this.End.Y - this.Start.Y));
			}

			internal readonly int LoopIndex;

			internal readonly Point2D Start;

			internal readonly Point2D End;
		}

		/// <summary>
		/// Crossings sort by X alone, and each one keeps its edge so RemoveUnpairedCrossing can
		/// check which loop it came from.
		/// </summary>
		private class EdgeCrossing : IComparable<EdgeCrossing>
		{
			public EdgeCrossing(HatchEdge edge, double x)
			{
				this.Edge = edge;
				this.X = x;
			}

			public int CompareTo(EdgeCrossing other)
			{
				return this.X.CompareTo(other.X);
			}

			internal readonly HatchEdge Edge;

			internal readonly double X;
		}
	}
}

using System;
using System.Collections.Generic;
using QUAVIRA.Collections.Generic;

namespace QUAVIRA.Math.Geometry {
	/// <summary>A generalized [B-]spline curve in homogeneous 4D space.</summary>
	public class Curve4D {
		/// <summary>The type of each segment in the curve.</summary>
		private CurveSegmentType[] segmentTypes;
		/// <summary>Non-point parameters.</summary>
		private int[] ints;
		/// <summary>Non-point parameters.</summary>
		private double[] doubles;
		/// <summary>
		/// Parameters of type point, corresponding to the control points
		/// of a B-spline.
		/// </summary>
		private Vector4D[] points;

		/// <summary>Default curve.</summary>
		internal static Curve4D defaultCurve = new Curve4D() {
			segmentTypes = new CurveSegmentType[] { }
		};

		/// <summary>Segment type specification.</summary>
		private static readonly CurveSegmentType[] circleTypes =
			new CurveSegmentType[] {
				CurveSegmentType.MoveTo,
				CurveSegmentType.QuadBSplineTo
			};
		/// <summary>Corresponds to circleInts.</summary>
		private static readonly double[] circleDoubles =
			new double[] {
				0, 0, 0, 1, 1, 2, 2, 3, 3, 3
			};
		/// <summary>Non-point parameter specifications.</summary>
		private static readonly int[] circleInts =
			new int[] {
				7 // 3 + 2 + 2 point parameters
			};
		/// <summary>Non-point parameter specifications.</summary>
		private static readonly double[][] standardKnots = new double[][] {
			null,
			new double[] { 0, 0, 0, 1, 1, 1 },
			new double[] { 0, 0, 0, 1, 1, 2, 2, 2 },
			new double[] { 0, 0, 0, 1, 1, 2, 2, 3, 3, 3 }
		};
		/// <summary>Non-point parameter specifications.</summary>
		private static readonly int[][] arcIntParams = new int[][] {
			null,
			new int[] { 3 },
			new int[] { 5 },
			new int[] { 7 }
		};

		/// <summary>
		/// Describes the different segment types in a path - these are the
		/// basic building instructions. Segments consists of moves, lines,
		/// Bezier curves and B-splines. A segment takes a number of block
		/// specifiers along with them or, in some cases, is added to the
		/// previous segment.
		/// </summary>
		public CurveSegmentType[] SegmentTypes {
			get {
				return segmentTypes;
			}
			set {
				segmentTypes = value;
			}
		}

		/// <summary>
		/// Contains integer, or depending on context float, parameters
		/// required for path segments. Currently the only integer parameters
		/// are control point counts. The actually used weights are found in
		/// <see cref="Points"/>.
		/// </summary>
		public int[] Ints {
			get {
				return ints;
			}
			set {
				ints = value;
			}
		}

		/// <summary>
		/// Contains floating point parameters used by path segments.
		/// Currently these parameters are always knot values. The
		/// interpretation of the data stored here is dictated by <see
		/// cref="SegmentTypes"/>, <see cref="Ints"/> and <see cref="Points"/>.
		/// </summary>
		public double[] Doubles {
			get {
				return doubles;
			}
			set {
				doubles = value;
			}
		}

		/// <summary>
		/// Contains floating point parameters of block type, such as control
		/// points for B-spline curves. The interpretation of the actual
		/// values stored here is dictated by <see cref="SegmentTypes"/>.
		/// </summary>
		public Vector4D[] Points {
			get {
				return points;
			}
			set {
				points = value;
			}
		}

		/// <summary>
		/// Creates a circle transformed by <paramref name="m"/>.
		/// </summary>
		/// <param name="m">An arbitrary matrix.</param>
		public static Curve4D CreateCircle(Matrix4D m) {
			// The circle is one quadratic rational B-spline with three spans of 120 degrees. The
			// three weight-0.5 points are at distance 2 from the origin, and sin(30 degrees) = 0.5
			// is the weight that keeps the radius at 1. The first and last point are the same, (0,
			// -1).
			return new Curve4D {
				SegmentTypes = circleTypes,
				Points = new Vector4D[] {
					m.TransformTo4D(new Point3D(0, -1, 0)),
					m.Transform(Vector4D.FromWeightedEuclidean(new Point3D(-System.Math.Sqrt(3), -1, 0), 0.5)),
					m.Transform(new Vector4D(new Point3D(-System.Math.Sqrt(3) / 2, 0.5, 0))),
					m.Transform(Vector4D.FromWeightedEuclidean(new Point3D(0, 2, 0), 0.5)),
					m.Transform(new Vector4D(new Point3D(System.Math.Sqrt(3) / 2, 0.5, 0))),
					m.Transform(Vector4D.FromWeightedEuclidean(new Point3D(System.Math.Sqrt(3), -1, 0), 0.5)),
					m.TransformTo4D(new Point3D(0, -1, 0))
				},
				Ints = circleInts,
				Doubles = circleDoubles
			};
		}

		/// <summary>
		/// Creates an arc between the given angles such that the radius is
		/// one at all points along the arc. The arc is transformed by the
		/// specified matrix. The normal vector of the arc is (0, 0, 1) prior
		/// to the transformation. The parameter <paramref name="m"/> can only
		/// reasonably be a 2D transformation matrix, since otherwise the
		/// resulting arc would no longer be described as an arc in three
		/// dimensions. The curve starts at <paramref name="startAngle"/> and
		/// continues counter-clockwise until <paramref name="endAngle"/>.
		/// </summary>
		/// <param name="m">
		/// The transformation matrix to apply to the arc.
		/// </param>
		/// <param name="startAngle">The starting angle.</param>
		/// <param name="endAngle">The ending angle.</param>
		public static Curve4D CreateArc(
			Matrix4D m,
			double startAngle,
			double endAngle
		) {
			// Both angles are normalized and the end is shifted up one turn when it is smaller, so
			// the arc always runs counter-clockwise with a span in [0, 2π). Equal angles give a
			// span of 0, not a full circle.
			startAngle = MathUtil.NormalizeAngleTwoPi(startAngle);
			endAngle = MathUtil.NormalizeAngleTwoPi(endAngle);
			if (endAngle < startAngle) {
				endAngle += 2 * System.Math.PI;
			}
			double arcAngle = endAngle - startAngle;
			int arcCount;
			// Each span covers at most 120 degrees so that the middle weight stays at least sin(30
			// degrees) = 0.5. The count also picks the matching knot vector and point count: 3, 5
			// or 7 points.
			if (arcAngle <= 2 * System.Math.PI / 3) {
				arcCount = 1;
			} else if (arcAngle <= 4 * System.Math.PI / 3) {
				arcCount = 2;
			} else {
				arcCount = 3;
			}
			double dAngle = arcAngle / arcCount;

			var acr = new Curve4D();
			acr.SegmentTypes = new CurveSegmentType[] {
				CurveSegmentType.MoveTo,
				CurveSegmentType.QuadBSplineTo
			};
			int pointParamCount = arcIntParams[arcCount][0];
			acr.Points = new Vector4D[pointParamCount];
			int pointIndex = 0;
			acr.Points[pointIndex++] = m.TransformTo4D(
				(Point3D) Vector3D.FromAngle(startAngle)
			);
			double halfDAngle = 0.5 * dAngle;
			// For a span d, alpha = (π - d) / 2 and sin(alpha) = cos(d / 2). The middle control
			// point sits at radius 1 / cos(d / 2) with weight cos(d / 2). For d = 90 degrees, the
			// radius is about 1.414 and the weight about 0.707.
			double alpha = 0.5 * (System.Math.PI - dAngle);
			double cosAlpha = System.Math.Sin(alpha);
			double oneOverCosAlpha = 1 / cosAlpha;
			acr.Points[pointIndex++] = m.Transform(
				Vector4D.FromWeightedEuclidean(
					(Point3D) (Vector3D.FromAngle(startAngle + halfDAngle) * oneOverCosAlpha),
					cosAlpha
				)
			);
			// Each additional span adds an on-arc joint point and a weighted middle point, which
			// matches the 2n + 1 point count in arcIntParams.
			for (int n = 1; n < arcCount; n++) {
				acr.Points[pointIndex++] = m.TransformTo4D(
					(Point3D) Vector3D.FromAngle(startAngle + n * dAngle)
				);
				acr.Points[pointIndex++] = m.Transform(
					Vector4D.FromWeightedEuclidean(
						(Point3D) (
							Vector3D.FromAngle(startAngle + (n + 0.5) * dAngle) *
							oneOverCosAlpha
						),
						cosAlpha
					)
				);
			}
			acr.Points[pointIndex++] = m.TransformTo4D(
				(Point3D) Vector3D.FromAngle(endAngle)
			);
			acr.Ints = arcIntParams[arcCount];
			acr.Doubles = standardKnots[arcCount];
			return acr;
		}

		/// <summary>
		/// Creates an arc between the the given angles.
		/// The radius of the arc is 1 and its center is the origin.
		/// </summary>
		/// <param name="startAngle">The starting angle.</param>
		/// <param name="endAngle">The ending angle.</param>
		public static Curve4D CreateArc(
			double startAngle,
			double endAngle
		) {
			startAngle = MathUtil.NormalizeAngleTwoPi(startAngle);
			endAngle = MathUtil.NormalizeAngleTwoPi(endAngle);
			if (endAngle < startAngle) {
				endAngle += 2 * System.Math.PI;
			}
			double arcAngle = endAngle - startAngle;
			int arcCount;
			if (arcAngle <= 2 * System.Math.PI / 3) {
				arcCount = 1;
			} else if (arcAngle <= 4 * System.Math.PI / 3) {
				arcCount = 2;
			} else {
				arcCount = 3;
			}
			double dAngle = arcAngle / arcCount;

			var acr = new Curve4D();
			acr.SegmentTypes = new CurveSegmentType[] {
				CurveSegmentType.MoveTo,
				CurveSegmentType.QuadBSplineTo
			};
			int pointParamCount = arcIntParams[arcCount][0];
			acr.Points = new Vector4D[pointParamCount];
			int pointIndex = 0;
			acr.Points[pointIndex++] = (Vector4D) (Point3D)
				Vector3D.FromAngle(startAngle);
			double halfDAngle = 0.5 * dAngle;
			double alpha = 0.5 * (System.Math.PI - dAngle);
			double cosAlpha = System.Math.Sin(alpha);
			double oneOverCosAlpha = 1 / cosAlpha;
			acr.Points[pointIndex++] = Vector4D.FromWeightedEuclidean(
				(Point3D) (
					Vector3D.FromAngle(startAngle + halfDAngle) *
					oneOverCosAlpha
				),
				cosAlpha
			);
			for (int n = 1; n < arcCount; n++) {
				acr.Points[pointIndex++] = (Vector4D) (Point3D)
					Vector3D.FromAngle(startAngle + n * dAngle);
				acr.Points[pointIndex++] = Vector4D.FromWeightedEuclidean(
					(Point3D) (
						Vector3D.FromAngle(startAngle + (n + 0.5) * dAngle) *
						oneOverCosAlpha
					),
					cosAlpha
				);
			}
			acr.Points[pointIndex++] = (Vector4D)
				(Point3D) Vector3D.FromAngle(endAngle);
			acr.Ints = arcIntParams[arcCount];
			acr.Doubles = standardKnots[arcCount];
			return acr;
		}

		/// <summary>
		/// Renders the curve.
		/// </summary>
		/// <param name="epsilon">Curve rendering epsilon.</param>
		/// <param name="epsilonInXYPlane">
		/// Whether <paramref name="epsilon"/> is to be interpreted as a
		/// deviation from the spline in the XY-plane or in 3D.
		/// </param>
		/// <param name="moveTo">
		/// The action to perform on move commands. Called without parameters.
		/// </param>
		/// <param name="close">
		/// The action to perform on close commands. Called without parameters.
		/// </param>
		/// <param name="addPoint">
		/// The action to perform on addition of points. The vector is a point
		/// vector.
		/// </param>
		/// <remarks>
		/// This method restarts the B-spline curve produced by each new segment
		/// at control point 0.
		/// </remarks>
		public void Render(
			double epsilon,
			bool epsilonInXYPlane,
			Action moveTo,
			Action close,
			Action<Vector4D> addPoint
		) {
			// The "current" point is undefined at start. Don't make it the
			// origin or something like that. Undefined is undefined!
			var current = new Vector4D(
				Double.NaN,
				Double.NaN,
				Double.NaN,
				Double.NaN
			);
			// Index in 'this.points'.
			int b = 0;
			// Index in 'this.ints'.
			int i = 0;
			// Index in 'this.doubles'.
			int d = 0;
			Vector4D move = current;
			for (int s = 0; s < SegmentTypes.Length; s++) {
				switch (SegmentTypes[s]) {
					case CurveSegmentType.MoveTo: {
						// A MoveTo consumes one point; the callback order is moveTo, then addPoint
						// with the new start point, so consumers open a subpath before receiving
						// its first vertex.
						current = Points[b++];
						moveTo();
						addPoint(current);
						move = current;
						break;
					}
					case CurveSegmentType.LineTo: {
						var point = Points[b++];
						addPoint(point);
						current = point;
						break;
					}
					case CurveSegmentType.QuadBezierTo: {
						int controlPointCount = 2;
						// The Bezier curve gets the current point as its implicit first control
						// point, so only controlPointCount further points are read from Points.
						// Before any MoveTo the current point is all NaN.
						var curve = BSplineCurve4D.FromBezier(
							controlPointCount
						);
						// The first point is the current point, since this is
						// a Bezier curve.
						curve.ControlPoints.AddLast(current);
						int pi = 0;
						for (
							;
							pi < controlPointCount - 1;
							++pi
						) {
							curve.ControlPoints.AddLast(Points[b++]);
						}
						// Only the last consumed point becomes the new current point; the earlier
						// ones are off-curve handles.
						for (; pi < controlPointCount; ++pi) {
							curve.ControlPoints.AddLast(
								current = Points[b++]
							);
						}
						RenderCurve(epsilon, epsilonInXYPlane, curve, addPoint);
						break;
					}
					case CurveSegmentType.CubicBezierTo: {
						int controlPointCount = 3;
						var curve = BSplineCurve4D.FromBezier(
							controlPointCount
						);
						// The first point is the current point, since this is
						// a Bezier curve.
						curve.ControlPoints.AddLast(current);
						int pi = 0;
						for (
							;
							pi < controlPointCount - 1;
							++pi
						) {
							curve.ControlPoints.AddLast(Points[b++]);
						}
						for (; pi < controlPointCount; ++pi) {
							curve.ControlPoints.AddLast(
								current = Points[b++]
							);
						}
						RenderCurve(epsilon, epsilonInXYPlane, curve, addPoint);
						break;
					}
					case CurveSegmentType.BSplineTo: {
						// BSplineTo reads its degree from Ints and then RenderBSpline reads the
						// control point count, so each such segment uses two ints, while the Quad
						// and Cubic variants use one.
						int degree = Ints[i++];
						RenderBSpline(
							epsilon,
							epsilonInXYPlane,
							ref current,
							ref b,
							ref i,
							d,
							addPoint,
							degree
						);
						d += Ints[i - 1] + degree + 1;
						break;
					}
					case CurveSegmentType.QuadBSplineTo: {
						int degree = 2;
						RenderBSpline(
							epsilon,
							epsilonInXYPlane,
							ref current,
							ref b,
							ref i,
							d,
							addPoint,
							degree
						);
						d += Ints[i - 1] + degree + 1;
						break;
					}
					case CurveSegmentType.CubicBSplineTo: {
						int degree = 3;
						RenderBSpline(
							epsilon,
							epsilonInXYPlane,
							ref current,
							ref b,
							ref i,
							d,
							addPoint,
							degree
						);
						d += Ints[i - 1] + degree + 1;
						break;
					}
					case CurveSegmentType.Close: {
						// The subpath start is captured before close() runs, and after closing the
						// current point returns to that start, so a following curve segment begins
						// where the closed subpath began.
						var temp = move;
						close();
						current = temp;
						break;
					}
					case CurveSegmentType.End: {
						// Setting the loop counter to the length ends the outer loop; segments
						// after End are never read, and their points and ints stay unconsumed.
						s = SegmentTypes.Length;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Renders the curve transformed by the specified matrix.
		/// </summary>
		/// <param name="transform">The transformation matrix.</param>
		/// <param name="epsilon">Curve rendering epsilon.</param>
		/// <param name="epsilonInXYPlane">
		/// Whether <paramref name="epsilon"/> is to be interpreted as a
		/// deviation from the spline in the XY-plane or in 3D.
		/// </param>
		/// <param name="moveTo">
		/// The action to perform on move commands. Called without parameters.
		/// </param>
		/// <param name="close">
		/// The action to perform on close commands. Called without parameters.
		/// </param>
		/// <param name="addPoint">
		/// The action to perform on addition of points. The vector is a point
		/// vector.
		/// </param>
		/// <remarks>
		/// This method restarts the B-spline curve produced by each new segment
		/// at control point 0.
		/// </remarks>
		public void Render(
			Matrix4D transform,
			double epsilon,
			bool epsilonInXYPlane,
			Action moveTo,
			Action close,
			Action<Vector4D> addPoint
		) {
			// The "current" point is undefined at start. Don't make it the
			// origin or something like that. Undefined is undefined!
			var current = new Vector4D(
				Double.NaN,
				Double.NaN,
				Double.NaN,
				Double.NaN
			);
			// Index in 'this.points'.
			int b = 0;
			// Index in 'this.ints'.
			int i = 0;
			// Index in 'this.doubles'.
			int d = 0;
			Vector4D move = current;
			for (int s = 0; s < SegmentTypes.Length; s++) {
				switch (SegmentTypes[s]) {
					case CurveSegmentType.MoveTo: {
						current = transform.Transform(Points[b++]);
						moveTo();
						addPoint(current);
						move = current;
						break;
					}
					case CurveSegmentType.LineTo: {
						var point = transform.Transform(Points[b++]);
						addPoint(point);
						current = point;
						break;
					}
					case CurveSegmentType.QuadBezierTo: {
						int controlPointCount = 2;
						var curve = BSplineCurve4D.FromBezier(
							controlPointCount
						);
						// The first point is the current point, since this is
						// a Bezier curve.
						curve.ControlPoints.AddLast(current);
						int pi = 0;
						for (
							;
							pi < controlPointCount - 1;
							++pi
						) {
							curve.ControlPoints.AddLast(transform.Transform(
								Points[b++]
							));
						}
						for (; pi < controlPointCount; ++pi) {
							curve.ControlPoints.AddLast(
								current = transform.Transform(Points[b++])
							);
						}
						RenderCurve(epsilon, epsilonInXYPlane, curve, addPoint);
						break;
					}
					case CurveSegmentType.CubicBezierTo: {
						int controlPointCount = 3;
						var curve = BSplineCurve4D.FromBezier(
							controlPointCount
						);
						// The first point is the current point, since this is
						// a Bezier curve.
						curve.ControlPoints.AddLast(current);
						int pi = 0;
						for (
							;
							pi < controlPointCount - 1;
							++pi
						) {
							curve.ControlPoints.AddLast(transform.Transform(
								Points[b++]
							));
						}
						for (; pi < controlPointCount; ++pi) {
							curve.ControlPoints.AddLast(
								current = transform.Transform(Points[b++])
							);
						}
						RenderCurve(epsilon, epsilonInXYPlane, curve, addPoint);
						break;
					}
					case CurveSegmentType.BSplineTo: {
						int degree = Ints[i++];
						RenderBSpline(
							epsilon,
							epsilonInXYPlane,
							ref transform,
							ref current,
							ref b,
							ref i,
							d,
							addPoint,
							degree
						);
						d += Ints[i - 1] + degree + 1;
						break;
					}
					case CurveSegmentType.QuadBSplineTo: {
						int degree = 2;
						RenderBSpline(
							epsilon,
							epsilonInXYPlane,
							ref transform,
							ref current,
							ref b,
							ref i,
							d,
							addPoint,
							degree
						);
						d += Ints[i - 1] + degree + 1;
						break;
					}
					case CurveSegmentType.CubicBSplineTo: {
						int degree = 3;
						RenderBSpline(
							epsilon,
							epsilonInXYPlane,
							ref transform,
							ref current,
							ref b,
							ref i,
							d,
							addPoint,
							degree
						);
						d += Ints[i - 1] + degree + 1;
						break;
					}
					case CurveSegmentType.Close: {
						var temp = move;
						close();
						current = temp;
						break;
					}
					case CurveSegmentType.End: {
						s = SegmentTypes.Length;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Returns a deep copy of this instance.
		/// </summary>
		public Curve4D Clone() {
			// Null arrays stay null in the copy. Vector4D elements are copied by Array.Copy, so
			// the copy shares no array with this instance.
			var copy = new Curve4D();
			if (segmentTypes != null) {
				copy.segmentTypes = new CurveSegmentType[segmentTypes.Length];
				Array.Copy(
					segmentTypes,
					copy.segmentTypes,
					segmentTypes.Length
				);
			}
			if (ints != null) {
				copy.ints = new int[ints.Length];
				Array.Copy(
					ints,
					copy.ints,
					ints.Length
				);
			}
			if (doubles != null) {
				copy.doubles = new double[doubles.Length];
				Array.Copy(
					doubles,
					copy.doubles,
					doubles.Length
				);
			}
			if (points != null) {
				copy.points = new Vector4D[points.Length];
				Array.Copy(
					points,
					copy.points,
					points.Length
				);
			}
			return copy;
		}

		/// <summary>
		/// Transforms this curve with the specified transformation matrix.
		/// </summary>
		/// <param name="m">The matrix.</param>
		public void Transform(Matrix4D m) {
			// In 'points'.
			int b = 0;
			// In 'ints'.
			int i = 0;
			for (int s = 0; s < SegmentTypes.Length; s++) {
				switch (SegmentTypes[s]) {
					case CurveSegmentType.MoveTo: {
						// The post-increment in the argument is evaluated after the left index, so
						// each point is replaced in place and b moves past it.
						points[b] = m.Transform(points[b++]);
						break;
					}
					case CurveSegmentType.LineTo: {
						points[b] = m.Transform(points[b++]);
						break;
					}
					case CurveSegmentType.QuadBezierTo: {
						points[b] = m.Transform(points[b++]);
						points[b] = m.Transform(points[b++]);
						break;
					}
					case CurveSegmentType.CubicBezierTo: {
						points[b] = m.Transform(points[b++]);
						points[b] = m.Transform(points[b++]);
						points[b] = m.Transform(points[b++]);
						break;
					}
					case CurveSegmentType.BSplineTo: {
						int degree = ints[i++];
						// For BSplineTo, Transform reads the count as the next int after the
						// degree, and the count includes the current point, which belongs to the
						// previous segment. That is why one is subtracted before transforming the
						// points this segment owns.
						int numberOfControlPoints = ints[i++] - 1; // Can't write to last point.
						for (int j = 0; j < numberOfControlPoints; j++) {
							points[b] = m.Transform(points[b++]);
						}
						break;
					}
					case CurveSegmentType.QuadBSplineTo: {
						int numberOfControlPoints = ints[i++] - 1;
						for (int j = 0; j < numberOfControlPoints; j++) {
							points[b] = m.Transform(points[b++]);
						}
						break;
					}
					case CurveSegmentType.CubicBSplineTo: {
						int numberOfControlPoints = ints[i++] - 1;
						for (int j = 0; j < numberOfControlPoints; j++) {
							points[b] = m.Transform(points[b++]);
						}
						break;
					}
					case CurveSegmentType.End: {
						// Stop - we're transforming only the points.
						s = SegmentTypes.Length;
						break;
					}
					case CurveSegmentType.Close: {
						// Do nothing, we're only transforming the points.
						break;
					}
				}
			}
		}

		/// <summary>
		/// Returns the bounds of the curve in 3D.
		/// </summary>
		/// <param name="epsilon">Curve rendering epsilon.</param>
		public Bounds3D GetBounds3D(double epsilon) {
			var bounds = new Bounds3D();
			// The bounds are taken over the rendered vertices, including the refined control
			// points. They cover the flattened curve within epsilon. An empty curve leaves the
			// bounds in their initial state.
			Render(
				epsilon,
				false,
				NullAction,
				NullAction,
				bounds.Update
			);
			return bounds;
		}

		/// <summary>
		/// Returns the bounds of the curve in 2D.
		/// </summary>
		/// <param name="epsilon">Curve rendering epsilon.</param>
		public Bounds2D GetBounds2D(double epsilon) {
			var bounds = new Bounds2D();
			Render(
				epsilon,
				true,
				NullAction,
				NullAction,
				bounds.Update
			);
			return bounds;
		}

		private void RenderBSpline(
			double epsilon,
			bool epsilonInXYPlane,
			ref Vector4D current,
			ref int pointIndex,
			ref int intIndex,
			int spi,
			Action<Vector4D> addPoint,
			int degree
		) {
			// The count in Ints includes the current point, so only numberOfControlPoints - 1
			// points are read from Points. For the three-span arc, the count is 7: the start point
			// comes from the preceding MoveTo and six are read here.
			int numberOfControlPoints = Ints[intIndex++];
			var curve = new BSplineCurve4D(degree);
			int offset = spi;
			int length = numberOfControlPoints + degree + 1;
			// Knots are read from offset spi, which the caller advances past the knots of each
			// earlier B-spline segment, so each segment uses its own knot vector in Doubles. The
			// length is count + degree + 1, for example 7 + 2 + 1 = 10 for circleDoubles.
			curve.AddKnots(Doubles, offset, length);
			curve.ControlPoints.AddLast(current);
			int pi = 0;
			// All but the last read point are interior control points; the last one also becomes
			// the current point for the next segment.
			for (; pi < numberOfControlPoints - 2; ++pi) {
				curve.ControlPoints.AddLast(Points[pointIndex++]);
			}
			for (; pi < numberOfControlPoints - 1; ++pi) {
				curve.ControlPoints.AddLast(
					current = Points[pointIndex++]
				);
			}
			RenderCurve(
				epsilon,
				epsilonInXYPlane,
				curve,
				addPoint
			);
		}

		private void RenderBSpline(
			double epsilon,
			bool epsilonInXYPlane,
			ref Matrix4D transform,
			ref Vector4D current,
			ref int pointIndex,
			ref int intIndex,
			int spi,
			Action<Vector4D> addPoint,
			int degree
		) {
			int numberOfControlPoints = Ints[intIndex++];
			var curve = new BSplineCurve4D(degree);
			int offset = spi;
			int length = numberOfControlPoints + degree + 1;
			curve.AddKnots(Doubles, offset, length);
			// The current point has already been transformed when it was read, so it is added as
			// it is and not transformed a second time.
			curve.ControlPoints.AddLast(current);
			int pi = 0;
			for (; pi < numberOfControlPoints - 2; ++pi) {
				curve.ControlPoints.AddLast(transform.Transform(
					Points[pointIndex++]
				));
			}
			for (; pi < numberOfControlPoints - 1; ++pi) {
				curve.ControlPoints.AddLast(
					current = transform.Transform(Points[pointIndex++])
				);
			}
			RenderCurve(
				epsilon,
				epsilonInXYPlane,
				curve,
				addPoint
			);
		}

		internal static void RenderCurve(
			double epsilon,
			bool epsilonInXYPlane,
			BSplineCurve4D curve,
			Action<Vector4D> addPoint
		) {
			if (epsilonInXYPlane) {
				// The refinement changes the curve's own control polygon until it stays within
				// epsilon, so the emitted vertices are the refined control points and not the
				// original ones.
				curve.RefineKnotsXY(epsilon);
			} else {
				curve.RefineKnots(epsilon);
			}
			// The first vertex repeats the segment's start point, which was already emitted by the
			// previous segment, so consumers see consecutive duplicate points at segment joins.
			var prev = curve.ControlPoints.First.Value;
			addPoint(prev);
			var node = curve.ControlPoints.First.Next;
			while (node != null) {
				Vector4D current = node.Value;
				addPoint(current); // Save a vertex
				node = node.Next;
			}
		}

		private static void NullAction() {
		}

		/// <summary>
		/// Is used at construction time to build instances of this class
		/// imperatively.
		/// </summary>
		public class Builder {
			/// <summary>Backing store.</summary>
			private QuickList<CurveSegmentType> segmentTypes;
			/// <summary>Backing store.</summary>
			private QuickList<int> ints;
			/// <summary>Backing store.</summary>
			private QuickList<double> doubles;
			/// <summary>Backing store.</summary>
			private QuickList<Vector4D> points;

			/// <summary>Creates a curve builder instance.</summary>
			public Builder() {
				this.segmentTypes = new QuickList<CurveSegmentType>();
				this.ints = new QuickList<int>();
				this.doubles = new QuickList<double>();
				this.points = new QuickList<Vector4D>();
			}

			/// <summary>
			/// Creates a curve builder instance with the specified capacities.
			/// </summary>
			/// <param name="segmentTypeCount">
			/// Initial capacity of the <see cref="SegmentTypes"/> buffer.
			/// </param>
			/// <param name="intCount">
			/// Initial capacity of the <see cref="Ints"/> buffer.
			/// </param>
			/// <param name="doubleCount">
			/// Initial capacity of the <see cref="Doubles"/> buffer.
			/// </param>
			/// <param name="pointCount">
			/// Initial capacity of the <see cref="Points"/> buffer.
			/// </param>
			public Builder(
				int segmentTypeCount = 0,
				int intCount = 0,
				int doubleCount = 0,
				int pointCount = 0
			) {
				// These all return the empty buffers if the length is 0.
				this.segmentTypes = segmentTypeCount == 0 ?
					new QuickList<CurveSegmentType>() :
					new QuickList<CurveSegmentType>(segmentTypeCount);
				this.ints = intCount == 0 ?
					new QuickList<int>() :
					new QuickList<int>(intCount);
				this.doubles = doubleCount == 0 ?
					new QuickList<double>() :
					new QuickList<double>(doubleCount);
				this.points = pointCount == 0 ?
					new QuickList<Vector4D>() :
					new QuickList<Vector4D>(pointCount);
			}

			/// <summary>
			/// Gets the segment type list being built.
			/// </summary>
			public IList<CurveSegmentType> SegmentTypes {
				get {
					return this.segmentTypes;
				}
			}

			/// <summary>
			/// Gets the integer list being built.
			/// </summary>
			public IList<int> Ints {
				get {
					return this.ints;
				}
			}

			/// <summary>
			/// Gets the floating point list being built.
			/// </summary>
			public IList<double> Doubles {
				get {
					return this.doubles;
				}
			}

			/// <summary>
			/// Gets the point list being built.
			/// </summary>
			public IList<Vector4D> Points {
				get {
					return this.points;
				}
			}

			/// <summary>Adds a move segment to the block list.</summary>
			/// <param name="p">The point to move to.</param>
			public void MoveTo(Vector4D p) {
				this.segmentTypes.Add(CurveSegmentType.MoveTo);
				this.points.Add(p);
			}

			/// <summary>Adds a line segment to the block list.</summary>
			/// <param name="p">The end point of the line segment.</param>
			public void LineTo(Vector4D p) {
				this.segmentTypes.Add(CurveSegmentType.LineTo);
				this.points.Add(p);
			}

			/// <summary>
			/// Adds an arc with the specified start and end angle
			/// transformed by <paramref name="m"/>. When viewed in
			/// a 2D perspective, the transformation should primarily
			/// be a 2D rotation and scaling transformation.
			/// </summary>
			/// <param name="m">The transformation matrix.</param>
			/// <param name="startAngle">
			/// The counter-clockwise start angle in radians.
			/// </param>
			/// <param name="endAngle">
			/// The counter-clockwise end angle in radians.
			/// </param>
			/// <param name="clockwise">If true the arc
			/// spans from the start to the end angle clockwise. Otherwise
			/// it spans in the equivalent counter-clockwise direction.
			/// </param>
			public void AddArc(
				Matrix4D m,
				double startAngle,
				double endAngle,
				bool clockwise
			) {
				startAngle = MathUtil.NormalizeAngleTwoPi(startAngle);
				endAngle = MathUtil.NormalizeAngleTwoPi(endAngle);
				if (endAngle < startAngle) {
					endAngle += 2 * System.Math.PI;
				}
				double arcAngle = endAngle - startAngle;
				// In the clockwise case the span becomes negative. Only its absolute value chooses
				// the span count and the weight, while the signed dAngle makes the points run
				// clockwise.
				if (clockwise) {
					arcAngle -= 2 * System.Math.PI;
				}
				double absArcAngle = System.Math.Abs(arcAngle);
				// AddArc writes no MoveTo and no start point. The arc continues from the current
				// point, so the caller must be positioned at the arc's start angle beforehand. The
				// points written are pointParamCount - 1.
				this.segmentTypes.Add(CurveSegmentType.QuadBSplineTo);
				int arcCount;
				if (absArcAngle <= 2 * System.Math.PI / 3) {
					arcCount = 1;
				} else if (absArcAngle <= 4 * System.Math.PI / 3) {
					arcCount = 2;
				} else {
					arcCount = 3;
				}
				double dAngle = arcAngle / arcCount;

				int pointParamCount = Curve4D.arcIntParams[arcCount][0];
				double halfDAngle = 0.5 * dAngle;
				double alpha = 0.5 * (System.Math.PI - System.Math.Abs(dAngle));
				double cosAlpha = System.Math.Sin(alpha);
				double oneOverCosAlpha = 1 / cosAlpha;
				this.points.Add(m.Transform(Vector4D.FromWeightedEuclidean(
					(Point3D) (
						Vector3D.FromAngle(startAngle + halfDAngle) *
						oneOverCosAlpha
					),
					cosAlpha
				)));
				for (int n = 1; n < arcCount; n++) {
					this.points.Add(m.TransformTo4D(
						(Point3D) Vector3D.FromAngle(startAngle + n * dAngle)
					));
					this.points.Add(m.Transform(Vector4D.FromWeightedEuclidean(
						(Point3D) (
							Vector3D.FromAngle(
								startAngle + (n + 0.5) * dAngle
							) *
							oneOverCosAlpha
						),
						cosAlpha
					)));
				}
				this.points.Add(m.TransformTo4D(
					(Point3D) Vector3D.FromAngle(endAngle)
				));
				// The int written here is the count including the current point, which is what
				// RenderBSpline expects. The whole standard knot vector is appended, and rendering
				// reads each segment's knots from its own offset.
				this.ints.Add(pointParamCount);
				var dbls = Curve4D.standardKnots[arcCount];
				for (int i = 0; i < dbls.Length; ++i) {
					this.doubles.Add(dbls[i]);
				}
			}

			/// <summary>
			/// Adds a quadratic Bezier curve with the specified control
			/// points.
			/// </summary>
			/// <param name="controlPoints">
			/// The control points.
			/// </param>
			public void QuadBezierTo(
				IList<Vector4D> controlPoints
			) {
				// Only the first two entries of controlPoints are used; the start point is the
				// current point at render time.
				int numberOfControlPoints = 2;
				this.segmentTypes.Add(CurveSegmentType.QuadBezierTo);
				for (int i = 0; i < numberOfControlPoints; ++i) {
					this.points.Add(controlPoints[i]);
				}
			}

			/// <summary>
			/// Adds a cubic Bezier curve with the specified control points.
			/// </summary>
			/// <param name="controlPoints">
			/// The control points.
			/// </param>
			public void CubicBezierTo(
				IList<Vector4D> controlPoints
			) {
				int numberOfControlPoints = 3;
				this.segmentTypes.Add(CurveSegmentType.CubicBezierTo);
				for (int i = 0; i < numberOfControlPoints; ++i) {
					this.points.Add(controlPoints[i]);
				}
			}

			/// <summary>Adds a close segment to the block list.</summary>
			public void Close() {
				this.segmentTypes.Add(CurveSegmentType.Close);
			}

			/// <summary>
			/// Adds an end segment to the block list. This terminates
			/// the currently open curve, if there is any.
			/// </summary>
			public void End() {
				this.segmentTypes.Add(CurveSegmentType.End);
			}

			/// <summary>
			/// Returns a curve instance corresponding to the
			/// building instructions given to this instance.
			/// </summary>
			public Curve4D GetCurve() {
				// GetBuffer may hand the lists' backing arrays to the curve directly, so changes
				// made through the builder afterwards could show up in the curve.
				return new Curve4D {
					segmentTypes = this.segmentTypes.GetBuffer(),
					ints = this.ints.GetBuffer(),
					doubles = this.doubles.GetBuffer(),
					points = this.points.GetBuffer()
				};
			}
		}
	}

	/// <summary>Enum specifying built-in curve segment types.</summary>
	public enum CurveSegmentType : byte {
		//The enum values are group-aligned by decimal values.
		/// <summary>Unspecified.</summary>
		None = 0,
		/// <summary>Moves to the specified point.</summary>
		MoveTo = 1,
		/// <summary>
		/// Draws a line to the specified point and continues to the
		/// next point.
		/// </summary>
		LineTo = 2,
		/// <summary>
		/// A quadratic Bezier curve.
		/// </summary>
		QuadBezierTo = 11,
		/// <summary>
		/// A cubic Bezier curve.
		/// </summary>
		CubicBezierTo = 12,
		/// <summary>
		/// A B-spline curve with an arbitrary specified degree.
		/// </summary>
		BSplineTo = 20,
		/// <summary>
		/// A closed B-spline curve. Both ends continue onto the start
		/// of the curve.
		/// </summary>
		ClosedBSpline = 21,
		/// <summary>
		/// A quadratic B-spline curve.
		/// </summary>
		QuadBSplineTo = 22,
		/// <summary>
		/// A cubic B-spline curve.
		/// </summary>
		CubicBSplineTo = 23,
		/// <summary>Closes the curved that was started with a move.</summary>
		Close = 0xFE,
		/// <summary>End of the block list.</summary>
		End = 0xFF
	}
}

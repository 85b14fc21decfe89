/*
 * Stores a B-spline curve as a degree, a knot list and a control-point list, and evaluates points
 * and derivatives by running de Boor style knot insertion on a small working copy of the control
 * points around the parameter. Knot insertion, midpoint refinement, differentiation and clamping
 * build a new curve through the degree-only constructor and fill its lists. They do not edit this
 * one. GetClamped is the exception when the curve is already clamped, since it then returns this
 * instance. RefineKnots and RefineKnotsXY repeat midpoint refinement until every window of
 * Degree+1 consecutive control points is nearly straight, and Render outputs the refined control
 * points as a polyline. The Init and AddKnots methods append to the existing lists, so they expect
 * those lists to start empty.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Collections.Generic;

namespace QUAVIRA.Math.Geometry {
    /// <summary>
    /// A 3 dimensional B-spline curve.
    /// </summary>
    [Serializable]
    public class BSplineCurve3D {
        /// <summary>
        /// Initializes a new instance of the <see cref="BSplineCurve3D"/> class.
        /// </summary>
        public BSplineCurve3D() {
            // Starts with degree 0 and empty lists; callers set the degree and knots through the
            // Init methods or AddKnots, and add control points through ControlPoints.
            knots =  new QuickList<double>();
            controlPoints = new QuickList<Point3D>();
        }

        /// <summary>
        /// Used by every method that builds a result curve: it fixes the degree and leaves both
        /// lists empty for the caller to fill.
        /// </summary>
        public BSplineCurve3D( int degree ) : this() {
            this.degree = degree;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BSplineCurve3D"/> class.
        /// </summary>
        public BSplineCurve3D( BSplineCurve3DLL spline ) {
            // Builds new QuickList instances from the other spline's knots and control points.
            degree = spline.Degree;
            knots = new QuickList<double>( spline.Knots );
            controlPoints =  new QuickList<Point3D>( spline.ControlPoints );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BSplineCurve3D"/> class.
        /// </summary>
        public BSplineCurve3D( int degree, IList<double> knots, IList<Point3D> controlPoints ) {
            // Stores the given lists by reference, so later edits through either the caller's
            // lists or this curve are visible to both. If an array is passed, the methods that
            // append or remove entries throw, since arrays have a fixed size.
            this.degree = degree;
            this.knots = knots;
            this.controlPoints = controlPoints;
        }

        /// <summary>
        /// Specifies the degree of the curve.
        /// </summary>
        public int Degree {
            get { return degree; }
            set { degree = value; }
        }
        private int degree;

        /// <summary>
        /// Specifies the knots.
        /// </summary>
        public IList<double> Knots {
            get { return knots; }
            set { knots = value; }
        }
        /// <summary>
        /// InsertKnot copies knots up to index ControlPoints.Count + Degree, so the list is
        /// expected to hold ControlPoints.Count + Degree + 1 values.
        /// </summary>
        private IList<double> knots;

        /// <summary>
        /// Specifies the control points.
        /// </summary>
        public IList<Point3D> ControlPoints {
            get { return controlPoints; }
            set { controlPoints = value; }
        }
        private IList<Point3D> controlPoints;

        /// <summary>
        /// Is the curve clamped at both ends (first and last knot occur <see cref="Degree"/>+1
        /// times)?
        /// </summary>
        public bool IsClamped {
            // Compares the first Degree+1 knots with each other and the last Degree+1 knots with
            // each other. For example, degree 3 with knots 0,0,0,0,0.5,1,1,1,1 gives true. With
            // degree 0 both loops are skipped and the result is true.
            get {
                for ( int i = 0; i < degree; ++i ) {
                    if ( knots[i] != knots[i + 1] )
                        return false;
                }
                for ( int i = 0; i < degree; ++i ) {
                    if ( knots[knots.Count - 1 - i] != knots[knots.Count - 2 - i] )
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Evaluate the boundary NURBS curve at the specified point.
        /// </summary>
        public Point3D Evaluate( double u ) {
            return Evaluate( degree, controlPoints, knots, u );
        }

        /// <summary>
        /// Evaluate the boundary NURBS curve at the specified point.
        /// </summary>
        public static Point3D Evaluate( int degree, IList<Point3D> controlPoints, IList<double> knots,
            double u ) {
            // The range is closed, so u equal to the last knot is accepted and handled by the
            // end-point branch below.
            if ( u < knots[0] || u > knots[knots.Count - 1] )
                throw new ArgumentOutOfRangeException( "u" );
            int knotSpan;
            int knotIndex = BSplineUtilD.GetKnotIndex( u, knots, degree, out knotSpan );
            // The number of insertions needed is the degree minus the span value that GetKnotIndex
            // returns, clamped at zero.
            int multiplicityAtU = degree - knotSpan;
            if ( multiplicityAtU < 0 )
                multiplicityAtU = 0;
            // When no insertion is needed the curve passes through a control point. That is the
            // last one at the end parameter and controlPoints[knotIndex - degree] otherwise.
            if ( multiplicityAtU == 0 ) {
                if ( u >= knots[knots.Count - 1] )
                    return controlPoints[controlPoints.Count - 1];
                return controlPoints[knotIndex - degree];
            }
            // Copies the multiplicityAtU+1 control points that the insertion affects. After
            // InsertKnotForward collapses them, result[0] holds the curve point.
            var result = new Point3D[multiplicityAtU + 1];
            for ( int i = 0; i <= multiplicityAtU; i++ ) {
                result[i] = controlPoints[knotIndex - degree + i];
            }
            InsertKnotForward( degree, knots, u, result, knotIndex, multiplicityAtU );
            return result[0];
        }

        /// <summary>
        /// Evaluate the boundary NURBS curve at the specified point, returning the specified
        /// derivatives.
        /// </summary>
        public void Evaluate( double u, int maxDerivative, Point3D[] result ) {
            Evaluate( degree, controlPoints, knots, u, maxDerivative, result );
        }

        /// <summary>
        /// Evaluate the boundary NURBS curve at the specified point, returning the specified
        /// derivatives.
        /// </summary>
        public static void Evaluate( int degree, IList<Point3D> controlPoints,
            IList<double> knots, double u, int maxDerivative, Point3D[] result ) {
            if ( u < knots[0] || u > knots[knots.Count - 1] )
                throw new ArgumentOutOfRangeException( "u" );
            int knotSpan;
            int knotIndex = BSplineUtilD.GetKnotIndex( u, knots, degree, out knotSpan );
            int multiplicityAtU = degree - knotSpan;
            if ( multiplicityAtU < 0 )
                multiplicityAtU = 0;
            // tmp has Degree+1 slots, so the larger of the insertion count and maxDerivative must
            // not exceed the degree. result must hold maxDerivative+1 entries.
            var tmp = new Point3D[degree + 1];
            // Spans before the last one read control points forward from knotIndex - degree.
            // Otherwise the points are read backward from knotIndex-1 and InsertKnotBackward is
            // used, which keeps every index inside the list at the end of the range.
            if ( knotIndex < knots.Count - degree - 1 ) {
                int maxTemp = System.Math.Max( multiplicityAtU, maxDerivative );
                for ( int i = 0; i <= maxTemp; i++ ) {
                    tmp[i] = controlPoints[knotIndex - degree + i];
                }
                InsertKnotForward( degree, knots, u, tmp, knotIndex, multiplicityAtU );
                result[0] = tmp[0];
                // After insertion, tmp holds the leading control points of the curve restricted to
                // start at u. Each pass replaces them by scaled differences, and the first entry
                // of pass j is the j-th derivative. For degree 3 and j=1 the factor is 3 /
                // (t[knotIndex+i+1] - u).
                for ( int j = 1; j <= maxDerivative; j++ ) {
                    int k = degree - j + 1;
                    // i must rise, because each step reads tmp[i+1] before that entry is
                    // overwritten.
                    for ( int i = 0; i <= maxDerivative - j; i++ ) {
                        tmp[i] = (Point3D)( (double)k / ( knots[knotIndex + i + 1] - u ) *
                            ( tmp[i + 1] - tmp[i] ) );
                    }
                    result[j] = tmp[0];
                }
            }
            else {
                int maxTemp = System.Math.Max( multiplicityAtU, maxDerivative );
                for ( int i = 0; i <= maxTemp; i++ ) {
                    // The points are stored in reverse order here, so tmp[0] is the rightmost
                    // affected control point.
                    tmp[i] = controlPoints[knotIndex - i - 1];
                }
                InsertKnotBackward( degree, knots, u, tmp, knotIndex, multiplicityAtU );
                result[0] = tmp[0];
                for ( int j = 1; j <= maxDerivative; j++ ) {
                    int k = degree - j + 1;
                    for ( int i = 0; i <= maxDerivative - j; i++ ) {
                        // The difference is taken as tmp[i] - tmp[i+1] and divided by u minus a
                        // knot to the left, which matches the reversed storage order.
                        tmp[i] = (Point3D)( (double)k / ( u - knots[knotIndex - i - 1] ) *
                            ( tmp[i] - tmp[i + 1] ) );
                    }
                    result[j] = tmp[0];
                }
            }
        }

        /// <summary>
        /// Insert a knot that belongs to the knotIndex'th knot span. This is the knot interval t_k
        /// &lt;= u &lt; t_k+1.
        /// </summary>
        private static void InsertKnotForward( int degree, IList<double> knots, double u,
            Point3D[] points, int knotIndex, int insertCount ) {
            // Triangular scheme: pass j rewrites entries 0 to insertCount-j from each entry and
            // its right neighbour, so after insertCount passes only points[0] is meaningful. For
            // example, with degree 2, knotIndex 4 and two passes, the first pass uses alpha =
            // (u-t3)/(t5-t3) and (u-t4)/(t6-t4), and the second uses (u-t4)/(t5-t4).
            for ( int j = 1; j <= insertCount; j++ ) {
                for ( int m = 0; m <= insertCount - j; m++ ) {
                    int n = knotIndex - degree + j + m;
                    double alpha = ( u - knots[n] ) / ( knots[n + degree - j + 1] - knots[n] );
                    // m rises so that points[m+1] is still the previous pass's value when it is
                    // read.
                    points[m] = Point3D.GetWeighted( points[m + 1], points[m], alpha );
                }
            }
        }

        /// <summary>
        /// Insert a knot that belong to the knotIndex'th knot span. This is the knot interval t_k-1
        /// &lt; = u &lt; t_k.
        /// </summary>
        private static void InsertKnotBackward( int degree, IList<double> knots, double u,
            Point3D[] points, int knotIndex, int insertCount ) {
            for ( int j = 1; j <= insertCount; j++ ) {
                for ( int m = 0; m <= insertCount - j; m++ ) {
                    // Mirrors InsertKnotForward for the reversed array: entry m lies left of knot
                    // knotIndex-1-m, so the knot index falls as m rises and the arguments of
                    // GetWeighted are swapped.
                    int n = knotIndex - 1 - m;
                    double alpha = ( u - knots[n] ) / ( knots[n + degree - j + 1] - knots[n] );
                    points[m] = Point3D.GetWeighted( points[m], points[m + 1], alpha );
                }
            }
        }

        /// <summary>
        /// The derivative is a spline of one lower degree whose knot list drops the first and last
        /// knots. Its control points are degree/(t[j+degree]-t[j]) * (P[j]-P[j-1]), one fewer than
        /// the original. For example, degree 2 with knots 0,0,0,1,1,1 and points P0,P1,P2 gives
        /// degree 1, knots 0,0,1,1 and points 2(P1-P0), 2(P2-P1).
        /// </summary>
        public BSplineCurve3D GetDerivative() {
            var result = new BSplineCurve3D( degree - 1 );

            int count = knots.Count - 1;
            int i1 = 1;
            while ( i1 < count ) {
                result.knots.Add( knots[i1] );
                i1++;
            }

            int j = 1;
            while ( j < controlPoints.Count ) {
                result.controlPoints.Add(
                    (Point3D)( (double)degree / ( knots[j + degree] - knots[j] ) *
                        ( controlPoints[j] - controlPoints[j - 1] ) ) );
                j++;
            }

            return result;
        }

        /// <summary>
        /// Appends Degree+1 zeros and then Degree+1 ones, giving the clamped knot vector of a
        /// single Bezier segment on [0,1]. Degree 2 gives 0,0,0,1,1,1. Because it appends, the knot
        /// list must be empty first.
        /// </summary>
        public void InitKnotsFromBezier( int degree ) {
            this.degree = degree;
            for ( int i = 0; i <= degree; i++ )
                knots.Add( 0 );
            for ( int i = 0; i <= degree; i++ )
                knots.Add( 1 );
        }

        /// <summary>
        /// Same result as InitKnotsFromBezier(2), written out, and it also appends to the current
        /// list.
        /// </summary>
        public void InitKnotsQuadraticBezier() {
            degree = 2;
            knots.Add( 0 );
            knots.Add( 0 );
            knots.Add( 0 );
            knots.Add( 1 );
            knots.Add( 1 );
            knots.Add( 1 );
        }

        /// <summary>
        /// Same result as InitKnotsFromBezier(3): four zeros then four ones, appended.
        /// </summary>
        public void InitKnotsCubicBezier() {
            degree = 3;
            knots.Add( 0 );
            knots.Add( 0 );
            knots.Add( 0 );
            knots.Add( 0 );
            knots.Add( 1 );
            knots.Add( 1 );
            knots.Add( 1 );
            knots.Add( 1 );
        }

        /// <summary>
        /// Appends in the given order; nothing is sorted or checked for repeats.
        /// </summary>
        public void AddKnots( IList<double> knots ) {
            foreach ( double knot in knots )
                this.knots.Add( knot );
        }

        /// <summary>
        /// Appends each value in argument order.
        /// </summary>
        public void AddKnots( params double[] knots ) {
            int i = 0;
            double d = 0.0;
            double[] array = knots;
            for ( int j = 0; j < array.Length; j++ ) {
                d = array[j];
                this.knots.Add( d );
                i++;
            }
        }

        /// <summary>
        /// Copies length values from startIndex onward. startIndex only moves inside this method,
        /// and the range must lie within the given list.
        /// </summary>
        public void AddKnots( IList<double> knots, int startIndex, int length ) {
            int i = 0;
            double d = 0.0;
            while ( i < length ) {
                d = knots[startIndex++];
                this.knots.Add( d );
                i++;
            }
        }

        /// <summary>
        /// Returns the same instance, not a copy, when the curve is already clamped, so later edits
        /// to the result also change this curve.
        /// </summary>
        public BSplineCurve3D GetClamped() {
            if ( IsClamped )
                return this;
            // Initial capacity of 2*Degree fits the most that GetClampingKnots adds when both end
            // knots appear once, Degree copies at each end.
            var list = new QuickList<double>( degree << 1 );
            GetClampingKnots( list, out var d, out var d2 );
            // Inserting the collected knots raises the knots at the ends of the valid range to
            // multiplicity Degree+1. TrimToRange then removes the outer knots and control points
            // that lie beyond that range.
            BSplineCurve3D result = RefineKnots( list );
            result.TrimToRange( d, d2 );
            return result;
        }

        /// <summary>
        /// Insert the knot u, repeating <paramref name="insertCount" />, times, if there already
        /// are <paramref name="currentKnotMultiplicity" /> knots u.
        /// </summary>
        public BSplineCurve3D InsertKnot( double u, int currentKnotMultiplicity,
            int insertCount ) {
            // Boehm-style insertion of u, insertCount times, into a new curve. For example, degree
            // 3 with 7 points, u in span 4, multiplicity 0 and one insertion gives 12 knots and 8
            // points. Points 0 to 1 are kept, positions 2 to 4 are recomputed, and old points 4 to
            // 6 move to positions 5 to 7.
            var result = new BSplineCurve3D( degree );

            // Load new knot vector
            int knotSpanIndex = GetKnotSpanIndex( u );
            // With the expected knot count, lastControlPointIndex + degree + 1 is the last knot
            // index used below.
            int lastControlPointIndex = controlPoints.Count - 1;
            int knot0 = degree;
            int listIndex = 0;
            // New knot list: old knots up to and including the span, then u repeated insertCount
            // times, then the remaining old knots.
            while ( listIndex <= knotSpanIndex ) {
                result.knots.Add( knots[listIndex] );
                listIndex++;
            }

            int i = 1;
            while ( i <= insertCount ) {
                result.knots.Add( u );
                i++;
            }

            for ( int i1 = knotSpanIndex + 1; i1 <= lastControlPointIndex + knot0 + 1; i1++ ) {
                result.knots.Add( knots[i1] );
            }

            // Control points up to span - degree are unaffected and keep their positions.
            int i2 = 0;
            while ( i2 <= knotSpanIndex - knot0 ) {
                result.controlPoints.Add( controlPoints[i2] );
                i2++;
            }

            // NaN placeholders reserve the slots that the insertion loop below overwrites. The
            // count keeps the total at the old point count plus insertCount.
            int j = 0;
            while ( j < knot0 + insertCount - currentKnotMultiplicity - 1 ) {
                result.controlPoints.Add( Point3D.NaN );
                j++;
            }

            // Points from span - multiplicity onward are unchanged but shift right by insertCount.
            for ( int k = knotSpanIndex - currentKnotMultiplicity; k <= lastControlPointIndex; k++ ) {
                result.controlPoints.Add( controlPoints[k] );
            }

            // Save unaltered control points
            var points =
                new Point3D[knot0 + 1 - currentKnotMultiplicity];
            int index = 0;
            // Working copy of the Degree+1-multiplicity control points that the insertion touches.
            while ( index <= knot0 - currentKnotMultiplicity ) {
                points[index] = controlPoints[knotSpanIndex - knot0 + index];
                index++;
            }

            // Insert the knot insertCount times
            int firstIndex = int.MinValue;
            int step = 1;
            while ( step <= insertCount ) {
                // Each pass shrinks the working triangle by one entry, and its left edge moves one
                // index right.
                firstIndex = knotSpanIndex - knot0 + step;
                int m = 0;
                while ( m <= knot0 - step - currentKnotMultiplicity ) {
                    double alpha = ( u - knots[firstIndex + m] ) /
                        ( knots[m + knotSpanIndex + 1] - knots[firstIndex + m] );
                    points[m] = Point3D.GetWeighted( points[m + 1], points[m], alpha );
                    m++;
                }

                // Each pass finalizes the leftmost and rightmost new points of the triangle. The
                // middle ones are written after the loop from what remains in points.
                result.controlPoints[firstIndex] = points[0];
                result.controlPoints[knotSpanIndex + insertCount - step - currentKnotMultiplicity] =
                    points[knot0 - step - currentKnotMultiplicity];
                step++;
            }

            // Fills the slots between the last left edge and the unchanged tail from the final
            // working array, completing the placeholder range.
            int j2 = firstIndex + 1;
            while ( j2 < knotSpanIndex - currentKnotMultiplicity ) {
                result.controlPoints[j2] = points[j2 - firstIndex];
                j2++;
            }

            return result;
        }

        /// <summary>
        /// Refine knot, but while the curve is farther away from the control polyline than
        /// <paramref name="epsilon" />, without inserting more than
        /// <paramref name="maxRefinementCount" /> times.
        /// </summary>
        /// <remarks>
        /// A negative epsilon is relative: its absolute value is multiplied with the length of the
        /// diagonal of the bounds of the control points.
        /// </remarks>
        public BSplineCurve3D RefineKnots( double epsilon, int maxRefinementCount = 10 ) {
            // Zero is rejected because the closeness test throws for non-positive epsilon, and the
            // positive and negative cases below are handled differently.
            if ( epsilon == 0 )
                throw new ArgumentException( "epsilon" );
            if ( !IsClamped )
                throw new Exception( "B-spline is not clamped at the ends" );
            List<Point3D> pointBuffer;
            // A negative epsilon is scaled by the diagonal of the control points' bounding box.
            // For example, -0.01 with a diagonal of 200 gives 2.
            if ( epsilon < 0) {
                var bounds = new Bounds3D();
                bounds.Update(controlPoints);
                epsilon = -epsilon * bounds.Delta.GetLength();
            }
            pointBuffer = new List<Point3D>( degree + 1 );
            BSplineCurve3D result = this;
            int refinementCount = 0;
            // Each Refine call inserts a midpoint into every non-empty span, so ten passes can
            // multiply the span count by up to 1024. If the curve already passes the test, this
            // instance itself is returned.
            while ( !result.IsCloseToControlPolygon( epsilon, pointBuffer ) &&
                refinementCount < maxRefinementCount ) {
                result = result.Refine();
                // The closeness test appends to the buffer and leaves it filled, so it must be
                // emptied before the next test.
                pointBuffer.Clear();
                refinementCount++;
            }
            return result;
        }

        /// <summary>
        /// Refine knots while the curve is farther away from the control polyline than
        /// <paramref name="epsilon" />, using an alternative closeness test, without inserting
        /// more than <paramref name="maxRefinementCount" /> times.
        /// </summary>
        public BSplineCurve3D RefineKnotsXY( double epsilon, int maxRefinementCount = 10 ) {
            // Same loop as RefineKnots(double, int), but it uses IsCloseToControlPolygonXY as its
            // stopping test.
            if ( epsilon == 0 )
                throw new ArgumentException( "epsilon" );
            if ( !IsClamped )
                throw new Exception( "B-spline is not clamped at the ends" );
            List<Point3D> pointBuffer;
            if ( epsilon < 0) {
                var bounds = new Bounds3D();
                bounds.Update(controlPoints);
                epsilon = -epsilon * bounds.Delta.GetLength();
            }
            pointBuffer = new List<Point3D>( degree + 1 );
            BSplineCurve3D result = this;
            int refinementCount = 0;
            while ( !result.IsCloseToControlPolygonXY( epsilon, pointBuffer ) && refinementCount < maxRefinementCount ) {
                result = result.Refine();
                pointBuffer.Clear();
                refinementCount++;
            }
            return result;
        }

        /// <summary>
        /// Performs exactly one midpoint refinement pass. Clamping is required, as in the
        /// epsilon-driven overloads.
        /// </summary>
        public BSplineCurve3D RefineKnots() {
            if ( !IsClamped )
                throw new Exception( "B-spline is not clamped at the ends" );
            return Refine();
        }

        /// <summary>
        /// The knots to insert must be non-empty and ascending, since RefineKnotVector takes the
        /// first and last entries as the bounds of the affected spans and walks the list backward.
        /// </summary>
        public BSplineCurve3D RefineKnots( IList<double> knotsToBeInserted ) {
            var result = new BSplineCurve3D( degree );
            RefineKnotVector( knotsToBeInserted, result );
            return result;
        }

        public int GetKnotSpanIndex( double u ) {
            // Passes the control point count so the utility can work out the valid span range for
            // this curve.
            return BSplineUtilD.GetKnotSpanIndex( u, degree, knots, controlPoints.Count );
        }

        /// <summary>
        /// Return true if the curve is completely within <paramref name="maxDistance" /> from the
        /// control polyline.
        /// </summary>
        public bool CurveIsCloseToControlPolyline( double maxDistance ) {
            // Uses a fresh buffer on each call, because the test leaves its buffer filled.
            var pointBuffer = new List<Point3D>( degree + 1 );
            return IsCloseToControlPolygon( maxDistance, pointBuffer );
        }

        public void Clear() {
            // Empties the lists in place, so lists shared through the list-taking constructor are
            // emptied for their other holders too.
            degree = 0;
            knots.Clear();
            controlPoints.Clear();
        }

        public void Render( double epsilon, bool epsilonInXYPlane, Action<Point3D> addPoint, bool outputFirstPoint ) {
            // The refined control polygon stands in for the curve: when the loop stops on the
            // test, each window of Degree+1 control points lies within epsilon of its chord.
            BSplineCurve3D spline = epsilonInXYPlane ?
                RefineKnotsXY( epsilon ) :
                RefineKnots( epsilon );
            int count = spline.ControlPoints.Count;
            // Skipping index 0 lets a caller leave out a first point that it has already emitted,
            // such as the end of a previous piece.
            int i = ( !outputFirstPoint ) ? 1 : 0;
            while ( i < count ) {
                addPoint( spline.ControlPoints[i] );
                i++;
            }
        }

        /// <summary>
        /// Returns Q, where Q[k], k = 0, ..., n - 1. that results in Q[i] = C(u[i]).
        /// </summary>
        public static IList<Point3D> Interpolate( IList<Point3D> Q, int degree, IList<double> knots, IList<double> uk, double tolerance ) {
            // Collocation system: row i holds the basis function values at uk[i], so the solution
            // contains one control point per data point, with Q as the right-hand side. If the LU
            // decomposition fails at the given tolerance, the method returns null.
            int lastIndex = Q.Count - 1;
            BandMatrixD matrix = new BandMatrixD(Q.Count, degree - 1);
            double[] basis = new double[degree + 1];
            int i = 0;
            while (i <= lastIndex) {
                AddInterpolationRow(degree, knots, uk, degree, matrix, basis, i, i);
                i++;
            }
            if (!matrix.LUDecomposition(tolerance)) {
                return null;
            }
            return BandMatrixD.Solve(matrix, Q);
        }

        /// <summary>
        /// Same as interpolate above, but you can specify custom tangents at both ends.
        /// </summary>
        public static IList<Point3D> Interpolate( IList<Point3D> Q, Vector3D startTangent,
            Vector3D endTangent, int degree, IList<double> knots, IList<double> uk,
            double tolerance ) {
            int lastIndex = Q.Count - 1;
            // Two extra unknowns and rows hold the end tangents. For example, 4 points give rows:
            // point 0, start tangent, points 1 and 2, end tangent, point 3.
            BandMatrixD matrix = new BandMatrixD(Q.Count + 2, degree - 1);
            var rightHandSide = new Point3D[Q.Count + 2];
            var basis = new double[degree + 1];
            int i = 0;
            int row = 0;

            // First point
            AddInterpolationRow(degree, knots, uk, degree, matrix, basis, i, row);
            rightHandSide[row] = Q[i];
            i++;
            row++;

            // Start tangent
            matrix[row, 0] = -1.0;
            matrix[row, 1] = 1.0;
            double firstKnot = knots[1];
            rightHandSide[row] =
                (Point3D)( ( knots[degree + 1] - firstKnot ) / degree * startTangent );
            row++;

            // Inner points
            for (; i < lastIndex; row++) {
                AddInterpolationRow(degree, knots, uk, degree, matrix, basis, i, row);
                rightHandSide[row] = Q[i];
                i++;
            }

            // End tangent
            matrix[row, row] = -1.0;
            matrix[row, row + 1] = 1.0;
            double lastKnot = knots[knots.Count - 2];
            // Mirror of the start row: the last two control points differ by (t[Count-2] -
            // t[Count-degree-2]) / degree times the end tangent.
            rightHandSide[row] =
                (Point3D)( ( lastKnot - knots[knots.Count - degree - 2] ) / degree * endTangent );
            row++;

            // Last point
            AddInterpolationRow(degree, knots, uk, degree, matrix, basis, i, row);
            rightHandSide[row] = Q[i];

            if (!matrix.LUDecomposition(tolerance))
                return null;
            return BandMatrixD.Solve( matrix, rightHandSide );
        }

        /// <summary>
        /// Add a new row to matrix E[uk][k:k+2] = Ni[k:k+2].
        /// </summary>
        private static void AddInterpolationRow( int degree, IList<double> knots, IList<double> uk,
            int columnOffset, BandMatrixD matrix, double[] basis, int pointIndex, int row ) {
            // Finds the span of uk[pointIndex], evaluates the Degree+1 basis functions there, and
            // writes them from column span - columnOffset onward. Every caller passes the degree
            // as columnOffset.
            int knotIndex1 = BSplineUtilD.GetKnotSpanIndex( uk[pointIndex], knots, degree );
            BSplineUtilD.EvaluateBasisFunctions( knotIndex1, uk[pointIndex], degree, knots, basis );
            int column = knotIndex1 - columnOffset;
            for ( int k = 0; k <= degree; k++ ) {
                // Only non-zero values are written, so zero basis values leave the matrix entry
                // untouched.
                if ( basis[k] != 0 ) {
                    matrix[row, column] = basis[k];
                }
                column++;
            }
        }

        /// <summary>
        /// Close the curve by appending its first <see cref="Degree"/> control points.
        /// </summary>
        public void WrapControlPoints() {
            WrapControlPoints( degree, controlPoints );
        }

        /// <summary>
        /// Close the curve by appending its first <paramref name="degree"/> control points.
        /// </summary>
        public static void WrapControlPoints( int degree, IList<Point3D> controlPoints ) {
            // Appends the first degree points in order. For example, degree 3 with P0..P5 becomes
            // P0..P5,P0,P1,P2. The knot list is not changed, so the caller must supply knots that
            // match the new count.
            int i = 0;
            while ( i < degree ) {
                controlPoints.Add( controlPoints[i] );
                i++;
            }
        }

        /// <summary>
        /// Returns a deep copy of the spline.
        /// </summary>
        public BSplineCurve3D Clone() {
            // The new List instances mean that adding or removing entries on the clone leaves this
            // curve's lists alone.
            return new BSplineCurve3D( degree, new List<double>( knots ),
                new List<Point3D>( controlPoints ) );
        }

        /// <summary>
        /// Returns a refined curve, with a knot inserted at the middle of every non-empty knot
        /// span.
        /// </summary>
        private BSplineCurve3D Refine() {
            var result = new BSplineCurve3D( degree );
            InsertMidpointKnots( result );
            return result;
        }

        /// <summary>
        /// Fills <paramref name="refined" /> with this curve, with a knot inserted at the middle
        /// of every non-empty knot span.
        /// </summary>
        private void InsertMidpointKnots( BSplineCurve3D refined ) {
            // Knot refinement that inserts the midpoint of every non-empty span into the prefilled
            // lists of refined, writing from the right end toward the left. For example, degree 2
            // with knots 0,0,0,0.5,1,1,1 gives knots 0,0,0,0.25,0.5,0.75,1,1,1 and 6 control
            // points in place of 4.
            IList<Point3D> newPoints = refined.controlPoints;
            IList<double> newKnots = refined.knots;
            int lastKnotIndex = knots.Count - 1;
            int lastControlPointIndex = controlPoints.Count - 1;

            // Count the non-empty knot spans, minus one
            int lastInsertIndex = -1;
            // Checks each span from knots[degree] to knots[Count-degree-1] and counts those with
            // distinct ends. The example above has two, so lastInsertIndex becomes 1.
            for ( int k = knots.Count - degree - 1; k > degree; k-- ) {
                if ( knots[k - 1] != knots[k] ) {
                    lastInsertIndex++;
                }
            }
            // The lists are prefilled with NaN to their final lengths, so the backward pass below
            // can assign by index.
            for ( int k = controlPoints.Count + lastInsertIndex + 1; k > 0; k-- ) {
                newPoints.Add( Point3D.NaN );
            }
            for ( int k = knots.Count + lastInsertIndex + 1; k > 0; k-- ) {
                newKnots.Add( double.NaN );
            }

            int firstSpan = degree;
            int lastSpan = knots.Count - degree - 1;
            // Only the first control point and the first Degree+1 knots come before any inserted
            // knot and keep their positions.
            for ( int k = 0; k <= firstSpan - degree; k++ ) {
                newPoints[k] = controlPoints[k];
            }
            // The tail control points and the final knot move right by the number of inserted
            // knots.
            for ( int k = lastSpan - 1; k <= lastControlPointIndex; k++ ) {
                newPoints[k + lastInsertIndex + 1] = controlPoints[k];
            }
            for ( int k = 0; k <= firstSpan; k++ ) {
                newKnots[k] = knots[k];
            }
            for ( int k = lastSpan + degree; k <= lastKnotIndex; k++ ) {
                newKnots[k + lastInsertIndex + 1] = knots[k];
            }

            int i = lastSpan + degree - 1;
            int j = lastSpan + degree + lastInsertIndex;
            // Walks the old knots leftward. Each step copies one knot and its control point to the
            // shifted position j, and if the span just passed is non-empty, it recomputes degree
            // control points and writes that span's midpoint. In the example, 0.75 is inserted
            // before 0.25.
            while ( i > degree ) {
                newPoints[j - degree - 1] = controlPoints[i - degree - 1];
                newKnots[j] = knots[i];
                j--;
                i--;
                double knotLow = knots[i];
                double knotHigh = knots[i + 1];
                if ( knotLow == knotHigh )
                    continue;
                double midpoint = 0.5 * ( knotLow + knotHigh );
                newPoints[j - degree - 1] = newPoints[j - degree];
                for ( int m = 1; m <= degree; m++ ) {
                    int index = j - degree + m;
                    double alpha = newKnots[j + m] - midpoint;
                    // alpha is zero when the knot to the right equals the midpoint, and then no
                    // blending is done.
                    if ( alpha == 0 ) {
                        newPoints[index - 1] = controlPoints[index];
                    }
                    else {
                        alpha /= newKnots[j + m] - knots[i - degree + m];
                        newPoints[index - 1] = Point3D.GetWeighted( newPoints[index - 1],
                            newPoints[index], alpha );
                    }
                }
                newKnots[j] = midpoint;
                j--;
            }
        }

        /// <summary>
        /// Insert new knots into curve.
        /// </summary>
        private void RefineKnotVector( IList<double> knotsToInsert, BSplineCurve3D refined ) {
            // Same backward scheme as InsertMidpointKnots, but for an arbitrary ascending list of
            // knots. Only spans between the first and last inserted knot are rewritten; the points
            // and knots outside them are copied unchanged.
            IList<Point3D> newPoints = refined.controlPoints;
            IList<double> newKnots = refined.knots;
            int lastControlPointIndex = controlPoints.Count - 1;
            int lastKnotIndex = knots.Count - 1;
            int lastInsertIndex = knotsToInsert.Count - 1;
            int k = controlPoints.Count + lastInsertIndex + 1;
            while ( k > 0 ) {
                newPoints.Add( Point3D.NaN );
                k--;
            }
            for ( k = knots.Count + lastInsertIndex + 1; k > 0; k-- ) {
                newKnots.Add( double.NaN );
            }
            int knotSpanIndex = GetKnotSpanIndex( knotsToInsert[0] );
            for ( k = 0; k <= knotSpanIndex - degree; k++ ) {
                newPoints[k] = controlPoints[k];
            }
            int lastSpan = GetKnotSpanIndex( knotsToInsert[knotsToInsert.Count - 1] ) + 1;
            for ( k = lastSpan - 1; k <= lastControlPointIndex; k++ ) {
                newPoints[k + lastInsertIndex + 1] = controlPoints[k];
            }
            for ( k = 0; k <= knotSpanIndex; k++ ) {
                newKnots[k] = knots[k];
            }
            for ( k = lastSpan + degree; k <= lastKnotIndex; k++ ) {
                newKnots[k + lastInsertIndex + 1] = knots[k];
            }
            int i = lastSpan + degree - 1;
            int j = lastSpan + degree + lastInsertIndex;
            int insertIndex = lastInsertIndex;
            while ( insertIndex >= 0 ) {
                // Copies old knots that are at or above the knot being inserted, so a new knot
                // equal to an existing one ends up to its left.
                while ( knotsToInsert[insertIndex] <= knots[i] && i > knotSpanIndex ) {
                    newPoints[j - degree - 1] = controlPoints[i - degree - 1];
                    newKnots[j] = knots[i];
                    j--;
                    i--;
                }
                newPoints[j - degree - 1] = newPoints[j - degree];
                int m = 1;
                while ( m <= degree ) {
                    int index = j - degree + m;
                    double alpha =
                        newKnots[j + m] - knotsToInsert[insertIndex];
                    if ( alpha == 0 ) {
                        newPoints[index - 1] = newPoints[index];
                    }
                    else {
                        alpha /= newKnots[j + m] - knots[i - degree + m];
                        newPoints[index - 1] =
                            Point3D.GetWeighted( newPoints[index - 1], newPoints[index], alpha );
                    }
                    m++;
                }
                newKnots[j] = knotsToInsert[insertIndex];
                j--;
                insertIndex--;
            }
        }

        /// <summary>
        /// Return true iff P is within epsilon of the control polygon, it will attempt to put the
        /// points of the control polygon into P.
        /// </summary>
        private bool IsCloseToControlPolygon( double epsilon, IList<Point3D> pointBuffer ) {
            // Sliding window of Degree+1 consecutive control points. The buffer starts with a NaN
            // placeholder plus the first degree points, and each step drops the oldest entry
            // before testing, so the placeholder is never tested. There are Count - degree
            // windows, and the method returns false at the first window that fails.
            pointBuffer.Add( Point3D.NaN );
            int i = 0;
            while ( i < degree ) {
                pointBuffer.Add( controlPoints[i] );
                i++;
            }

            int j = 0;
            while ( j < controlPoints.Count - degree ) {
                pointBuffer.RemoveAt( 0 );
                pointBuffer.Add( controlPoints[j + degree] );
                if ( !IsWithinEpsilon( pointBuffer, epsilon ) )
                    return false;
                j++;
            }

            return true;
        }

        /// <summary>
        /// Return true iff the inner points are within epsilon of the line through the first and
        /// the last point, or of the first point if both coincide.
        /// </summary>
        private bool IsWithinEpsilon( IList<Point3D> points, double epsilon ) {
            // Tests only the inner points 1 to degree-1, against the whole line through the end
            // points rather than the segment. Epsilon must be positive.
            bool result = true;
            if ( epsilon <= 0.0 )
                throw new ArgumentException( "epsilon" );
            Point3D start = points[0];
            Point3D end = points[degree];
            // When the end points nearly coincide there is no line direction, so the inner points
            // are compared by their distance to the start.
            if ( Point3D.AreApproxEqual( start, end ) ) {
                double epsilonSquared = epsilon * epsilon;
                int i = 1;
                while ( i < degree ) {
                    Vector3D offset = points[i] - start;
                    if ( offset.GetLengthSquared() > epsilonSquared ) {
                        result = false;
                        break;
                    }
                    i++;
                }
            }
            else {
                Vector3D direction = end - start;
                double lengthSquared = direction.GetLengthSquared();
                // The distance to the line is |d x o| / |d|. Comparing |d x o|^2 with epsilon^2 *
                // |d|^2 avoids a division and a square root. For example, start (0,0,0), end
                // (2,0,0), point (1,0.5,0) and epsilon 0.4 give 1 > 0.64, so the test fails
                // (distance 0.5).
                double threshold = epsilon * epsilon * lengthSquared;
                int i = 1;
                while ( i < degree ) {
                    Vector3D offset = points[i] - start;
                    Vector3D cross = Vector3D.CrossProduct( direction, offset );
                    if ( cross.GetLengthSquared() > threshold ) {
                        result = false;
                        break;
                    }
                    i++;
                }
            }
            return result;
        }

        /// <summary>
        /// Return true iff P is within epsilon of the control polygon, it will attempt to put the
        /// points of the control polygon into P.
        /// </summary>
        private bool IsCloseToControlPolygonXY( double epsilon, IList<Point3D> pointBuffer ) {
            // Same sliding window as IsCloseToControlPolygon, but each window is tested with
            // IsWithinEpsilonXY. The buffer is also left filled on return.
            bool result = true;
            pointBuffer.Add( Point3D.NaN );
            int i = 0;
            while ( i < degree ) {
                pointBuffer.Add( controlPoints[i] );
                i++;
            }

            int j = 0;
            while ( j < controlPoints.Count - degree ) {
                pointBuffer.RemoveAt( 0 );
                pointBuffer.Add( controlPoints[j + degree] );
                if ( !IsWithinEpsilonXY( pointBuffer, epsilon ) )
                    return false;
                j++;
            }

            return result;
        }

        /// <summary>
        /// Return true iff the inner points are within epsilon of the line through the first and
        /// the last point, or of the first point if both coincide.
        /// </summary>
        private bool IsWithinEpsilonXY( IList<Point3D> points, double epsilon ) {
            // Applies the coincident-end distance check and the cross-product line check to the
            // inner points, with the same threshold form as IsWithinEpsilon.
            bool result = true;
            if ( epsilon <= 0.0 )
                throw new ArgumentException( "epsilon" );
            Point3D start = points[0];
            Point3D end = points[degree];
            if ( Point3D.AreApproxEqual( start, end ) ) {
                double epsilonSquared = epsilon * epsilon;
                int i = 1;
                while ( i < degree ) {
                    Vector3D offset = points[i] - start;
                    if ( offset.GetLengthSquared() > epsilonSquared ) {
                        result = false;
                        break;
                    }
                    i++;
                }
            }
            else {
                Vector3D direction = end - start;
                double lengthSquared = direction.GetLengthSquared();
                double threshold = epsilon * epsilon * lengthSquared;
                int i = 1;
                while ( i < degree ) {
                    Vector3D offset = points[i] - start;
                    Vector3D cross = Vector3D.CrossProduct( direction, offset );
                    double crossLengthSquared = cross.GetLengthSquared();
                    if ( crossLengthSquared > threshold ) {
                        result = false;
                        break;
                    }
                    i++;
                }
            }
            return result;
        }

        private int GetKnotMultiplicity( int knotIndex ) {
            return BSplineUtilD.GetKnotMultiplicity( knotIndex, knots );
        }

        /// <summary>
        /// start and end are knots[degree] and knots[Count-degree-1], the ends of the valid
        /// parameter range. Each is added once for every count from its reported multiplicity up to
        /// Degree inclusive. For example, a reported multiplicity of 1 with degree 3 adds three
        /// copies.
        /// </summary>
        private void GetClampingKnots( IList<double> knotsToInsert, out double start, out double end ) {
            start = knots[degree];
            end = knots[knots.Count - degree - 1];
            int i = GetKnotMultiplicity( degree );
            while ( i <= degree ) {
                knotsToInsert.Add( start );
                i++;
            }

            i = GetKnotMultiplicity( knots.Count - degree - 1 );
            while ( i <= degree ) {
                knotsToInsert.Add( end );
                i++;
            }
        }

        /// <summary>
        /// Removes up to degree trailing knots while the last knot exceeds end, then up to degree
        /// leading knots while the first is below start. Each knot is removed together with a
        /// control point, so the gap between the knot and point counts stays the same.
        /// </summary>
        private void TrimToRange( double start, double end ) {
            int i = 0;
            while ( i < degree && knots[knots.Count - 1] > end ) {
                knots.RemoveAt( knots.Count - 1 );
                controlPoints.RemoveAt( controlPoints.Count - 1 );
                i++;
            }
            int j = 0;
            while ( j < degree && knots[0] < start ) {
                knots.RemoveAt( 0 );
                controlPoints.RemoveAt( 0 );
                j++;
            }
        }
    }
}

/*
 * Holds a 2D B-spline as a degree, a knot vector and a list of control points, and evaluates,
 * refines, clamps and interpolates it. Evaluation finds the knot span through BSplineUtilD, copies
 * the affected control points into a scratch array and blends them in place with EvaluateForward
 * or EvaluateBackward. Refining and clamping build new curves instead of editing this one:
 * RefineKnots(epsilon) repeats the midpoint Refine until each run of degree + 1 control points
 * lies close to the line through its end points, and Render outputs the refined points as a
 * polyline. GetClamped chains PopulateKnots, list-based knot insertion and StretchToKnotRange in
 * that order.
 */
using System.Collections.Generic;
using QUAVIRA.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    [System.Serializable]
    public class BSplineCurve2D
    {
        /// <summary>
        /// Polynomial degree p; every algorithm below indexes knots and control points relative to
        /// it.
        /// </summary>
        private int degree;
        /// <summary>
        /// Knot vector; InsertKnot and Refine read it as having controlPoints.Count + degree + 1
        /// entries, so the two lists must be kept in step.
        /// </summary>
        private IList<double> knots;
        private IList<Point2D> controlPoints;

        /// <summary>
        /// Starts with degree 0 and empty QuickList storage, so knots and points can be appended
        /// afterwards.
        /// </summary>
        public BSplineCurve2D()
        {
            knots = new QuickList<double>();
            controlPoints = new QuickList<Point2D>();
        }

        /// <summary>
        /// Chains to the parameterless constructor so both lists exist before the degree is set.
        /// </summary>
        public BSplineCurve2D(int degree)
            : this()
        {
            this.degree = degree;
        }

        /// <summary>
        /// Builds new QuickList instances from the other curve's control points and knots.
        /// </summary>
        public BSplineCurve2D(BSplineCurve2DLL spline)
        {
            degree = spline.Degree;
            controlPoints = new QuickList<Point2D>(spline.ControlPoints);
            knots = new QuickList<double>(spline.Knots);
        }

        /// <summary>
        /// Stores the given list references directly, so AddKnots, Clear and the Init methods act
        /// on the caller's lists.
        /// </summary>
        public BSplineCurve2D(int degree, IList<double> knots, IList<Point2D> controlPoints)
        {
            this.degree = degree;
            this.knots = knots;
            this.controlPoints = controlPoints;
        }

        public int Degree
        {
            get { return degree; }
            set { degree = value; }
        }

        public IList<double> Knots
        {
            get { return knots; }
            set { knots = value; }
        }

        public IList<Point2D> ControlPoints
        {
            get { return controlPoints; }
            set { controlPoints = value; }
        }

        /// <summary>
        /// True when the first degree + 1 knots are all equal and the last degree + 1 knots are all
        /// equal. For example, degree 3 with {0,0,0,0,1,1,1,1} gives true, and {0,1,2,3,4,5,6,7}
        /// gives false at the first comparison. With degree 0 neither loop runs and the result is
        /// true.
        /// </summary>
        public bool IsClamped
        {
            get
            {
                for (int i = 0; i < degree; i++)
                {
                    if (knots[i] != knots[i + 1])
                        return false;
                }
                for (int i = 0; i < degree; i++)
                {
                    if (knots[knots.Count - 1 - i] != knots[knots.Count - 2 - i])
                        return false;
                }
                return true;
            }
        }

        public Point2D Evaluate(double u)
        {
            return Evaluate(degree, controlPoints, knots, u);
        }

        /// <summary>
        /// Finds the point at parameter u, which must lie within [knots[0], last knot].
        /// GetKnotIndex gives the span and an out value; degree minus that value is the number of
        /// blending rounds, clamped at zero.
        /// </summary>
        public static Point2D Evaluate(int degree, IList<Point2D> controlPoints, IList<double> knots, double u)
        {
            if (u < knots[0] || u > knots[knots.Count - 1])
                throw new System.ArgumentOutOfRangeException("u");

            int knotSpanIndex;
            int knotIndex = BSplineUtilD.GetKnotIndex(u, knots, degree, out knotSpanIndex);
            int diff = degree - knotSpanIndex;
            if (diff < 0)
                diff = 0;

            // In case the knot of interest has a multiplicity >= degree,
            // then the resulting curve is clamped, and we are *on* the
            // control point itself.
            if (diff == 0)
            {
                // At the very last knot the curve ends on the last control point, so that point is
                // returned directly instead of indexing from knotIndex.
                if (u >= knots[knots.Count - 1])
                    return controlPoints[controlPoints.Count - 1];
                else
                    return controlPoints[knotIndex - degree];
            }

            // Only diff + 1 control points, starting at knotIndex - degree, affect the result;
            // EvaluateForward reduces them in place so that P[0] holds the point.
            Point2D[] P = new Point2D[diff + 1];
            for (int i = 0; i <= diff; i++)
                P[i] = controlPoints[knotIndex - degree + i];

            EvaluateForward(degree, knots, u, P, knotIndex, diff);
            return P[0];
        }

        public void Evaluate(double u, int maxDerivative, Point2D[] result)
        {
            Evaluate(degree, controlPoints, knots, u, maxDerivative, result);
        }

        /// <summary>
        /// Fills result[0] with the point and result[1..maxDerivative] with the values of the
        /// derivative passes, so result needs at least maxDerivative + 1 slots. P has degree + 1
        /// slots, so maxDerivative and diff must not exceed degree.
        /// </summary>
        public static void Evaluate(int degree, IList<Point2D> controlPoints, IList<double> knots, double u, int maxDerivative, Point2D[] result)
        {
            if (u < knots[0] || u > knots[knots.Count - 1])
                throw new System.ArgumentOutOfRangeException("u");

            int knotSpanIndex;
            int knotIndex = BSplineUtilD.GetKnotIndex(u, knots, degree, out knotSpanIndex);
            int diff = degree - knotSpanIndex;
            if (diff < 0)
                diff = 0;
            Point2D[] P = new Point2D[degree + 1];
            // Spans before the last degree + 1 knots gather control points forward from knotIndex
            // - degree; otherwise they are gathered backwards from knotIndex - 1 and blended by
            // EvaluateBackward.
            if (knotIndex < knots.Count - degree - 1)
            {
                // Enough points are loaded for both the blending rounds and the derivative passes,
                // whichever needs more.
                int d = System.Math.Max(diff, maxDerivative);
                for (int i = 0; i <= d; i++)
                {
                    P[i] = controlPoints[knotIndex - degree + i];
                }
                EvaluateForward(degree, knots, u, P, knotIndex, diff);
                result[0] = P[0];
                // Each pass j overwrites P[0..maxDerivative-j] with neighbour differences scaled
                // by (degree - j + 1) over the gap between a knot and u, and stores the new P[0]
                // as result[j].
                for (int j = 1; j <= maxDerivative; j++)
                {
                    int dist = degree - j + 1;
                    for (int i = 0; i <= maxDerivative - j; i++)
                        P[i] = (Point2D)((double)dist /
                            (knots[knotIndex + i + 1] - u) * (P[i + 1] - P[i]));
                    result[j] = P[0];
                }
                return;
            }
            else
            {
                int d = System.Math.Max(diff, maxDerivative);
                for (int i = 0; i <= d; i++)
                    P[i] = controlPoints[knotIndex - i - 1];
                EvaluateBackward(degree, knots, u, P, knotIndex, diff);
                result[0] = P[0];
                // Mirror of the forward passes: differences are taken as P[i] - P[i + 1], because
                // P was filled in reverse order, and the gap is u minus a knot to the left.
                for (int j = 1; j <= maxDerivative; j++)
                {
                    int dist = degree - j + 1;
                    for (int i = 0; i <= maxDerivative - j; i++)
                        P[i] = (Point2D)((double)dist /
                            (u - knots[knotIndex - i - 1]) * (P[i] - P[i + 1]));
                    result[j] = P[0];
                }
            }
        }

        /// <summary>
        /// Runs s rounds of triangular blending over P, with R as the degree, V as the knots and k
        /// as the knot index. Round i blends P[j] with P[j + 1] using a = (u - V[m]) / (V[m+R-i+1]
        /// - V[m]). For example, R = 1, V[k] = 0, V[k+1] = 2 and u = 0.5 give a = 0.25. After the
        /// last round P[0] is the result.
        /// </summary>
        private static void EvaluateForward(int R, IList<double> V, double u, Point2D[] P, int k, int s)
        {
            double a;
            for (int i = 1; i <= s; i++)
            {
                for (int j = 0; j <= s - i; j++)
                {
                    int m = k - R + i + j;
                    a = (u - V[m]) / (V[m + R - i + 1] - V[m]);
                    P[j] = Point2D.GetWeighted(P[j + 1], P[j], a);
                }
            }
        }

        /// <summary>
        /// Same rounds as EvaluateForward, but m = k - 1 - j counts leftwards and the blend order
        /// of P[j] and P[j + 1] is swapped, matching the reversed gathering.
        /// </summary>
        private static void EvaluateBackward(int R, IList<double> V, double u, Point2D[] P, int k, int s)
        {
            double a;
            for (int i = 1; i <= s; i++)
            {
                for (int j = 0; j <= s - i; j++)
                {
                    int m = k - 1 - j;
                    a = (u - V[m]) / (V[m + R - i + 1] - V[m]);
                    P[j] = Point2D.GetWeighted(P[j], P[j + 1], a);
                }
            }
        }

        /// <summary>
        /// Generate a BSplineCurve2D that represents the derivative of this spline.
        /// </summary>
        public BSplineCurve2D GetDerivative()
        {
            // The derivative has one degree less, drops the first and last knot and has one
            // control point fewer. Degree 2 with {0,0,0,1,1,1} gives knots {0,0,1,1} and Q0 = 2 /
            // (knots[3] - knots[1]) * (P1 - P0) = 2 * (P1 - P0).
            BSplineCurve2D spline = new BSplineCurve2D(degree - 1);

            for (int i = 1, end = knots.Count - 1; i < end; i++)
                spline.knots.Add(knots[i]);

            for (int i = 1; i < controlPoints.Count; i++)
                spline.ControlPoints.Add((Point2D)(degree / (knots[i + degree] - knots[i]) * (controlPoints[i] - controlPoints[i - 1])));
            return spline;
        }

        /// <summary>
        /// Initialize the spline to Bezier (so clamped) with the specified degree.
        /// </summary>
        public void InitKnotsFromBezier(int degree)
        {
            // Appends rather than replaces, so the knot list should be empty first; degree 2
            // yields {0,0,0,1,1,1}, and the curve then needs degree + 1 control points.
            this.degree = degree;
            for (int i = 0; i <= degree; i++)
                knots.Add(0.0);
            for (int i = 0; i <= degree; i++)
                knots.Add(1.0);
        }

        /// <summary>
        /// Appends the same knots as InitKnotsFromBezier(2).
        /// </summary>
        public void InitKnotsQuadraticBezier()
        {
            degree = 2;
            knots.Add(0);
            knots.Add(0);
            knots.Add(0);
            knots.Add(1);
            knots.Add(1);
            knots.Add(1);
        }

        /// <summary>
        /// Appends the same knots as InitKnotsFromBezier(3).
        /// </summary>
        public void InitKnotsCubicBezier()
        {
            degree = 3;
            knots.Add(0);
            knots.Add(0);
            knots.Add(0);
            knots.Add(0);
            knots.Add(1);
            knots.Add(1);
            knots.Add(1);
            knots.Add(1);
        }

        public void AddKnots(IList<double> knots)
        {
            foreach (double knot in knots)
                this.knots.Add(knot);
        }

        public void AddKnots(params double[] knots)
        {
            for (int i = 0; i < knots.Length; i++)
                this.knots.Add(knots[i]);
        }

        /// <summary>
        /// Appends length knots read from startIndex onwards in the given list.
        /// </summary>
        public void AddKnots(IList<double> knots, int startIndex, int length)
        {
            for (int i = 0; i < length; i++)
                this.knots.Add(knots[startIndex++]);
        }

        /// <summary>
        /// Return a clamped version of this curve.
        /// </summary>
        public BSplineCurve2D GetClamped()
        {
            // An already clamped curve is returned as the same instance, not a copy, so later
            // edits to either result affect both.
            if (IsClamped)
                return this;

            // newKnots gets the extra copies of the two range-end knots; the capacity is only a
            // size hint.
            QuickList<double> newKnots = new QuickList<double>(degree * 2);

            double firstKnot, lastKnot;
            PopulateKnots(newKnots, out firstKnot, out lastKnot);

            // Inserting those knots gives both range ends full multiplicity; StretchToKnotRange
            // then trims the knots and control points that lie outside the range.
            BSplineCurve2D ret = RefineKnots(newKnots);
            ret.StretchToKnotRange(firstKnot, lastKnot);
            return ret;
        }

        /// <summary>
        /// Returns a new curve with u inserted insertCount times, given u's current multiplicity.
        /// Knots become U[0..k], then the repeated u, then U[k+1..m]; the control points grow by
        /// insertCount, keeping P[0..k-p] and P[k-s..n] and recomputing the ones in between.
        /// </summary>
        public BSplineCurve2D InsertKnot(double u, int currentKnotMultiplicity, int insertCount)
        {
            BSplineCurve2D spline = new BSplineCurve2D(degree);
            int p = degree;
            IList<Point2D> Q = spline.controlPoints; // closer match to the algorithm
            IList<Point2D> Pw = controlPoints; // closer match to the algorithm
            IList<double> U = knots; // closer match to the algorithm
            IList<double> uBar = spline.knots; // closer match to the algorithm
            int k = GetKnotSpanIndex(u);
            for (int i = 0; i <= k; ++i)
                uBar.Add(U[i]);
            for (int i = 1; i <= insertCount; ++i)
                uBar.Add(u);
            int lastIndex = controlPoints.Count - 1;
            int m = lastIndex + p + 1;
            for (int i = k + 1; i <= m; ++i)
                uBar.Add(U[i]);
            for (int i = 0; i <= k - p; ++i)
                Q.Add(Pw[i]);
            // L placeholder slots lie between the two kept runs; with p = 3, s = 0 and insertCount
            // = 1, L = 3, and the total count becomes n + 1 + insertCount.
            int L = p - currentKnotMultiplicity + insertCount - 1;
            for (int i = 0; i < L; ++i)
                Q.Add(Point2D.NaN);
            for (int i = k - currentKnotMultiplicity; i <= lastIndex; i++)
                Q.Add(Pw[i]);
            // Rw starts with the p - s + 1 control points influenced by the new knot and is
            // blended down by one point per insertion round.
            Point2D[] Rw = new Point2D[p - currentKnotMultiplicity + 1];
            for (int i = 0; i <= p - currentKnotMultiplicity; ++i)
                Rw[i] = Pw[k - p + i];
            int M = int.MinValue;
            for (int j = 1; j <= insertCount; ++j)
            {
                // Each round fixes one new point at each end of the changed stretch: Q[M] on the
                // left and Q[k + insertCount - j - s] on the right.
                M = k - p + j;
                for (int i = 0; i <= p - j - currentKnotMultiplicity; ++i)
                {
                    var _alfa = (u - U[M + i]) / (U[i + k + 1] - U[M + i]);
                    Rw[i] = Point2D.GetWeighted(Rw[i + 1], Rw[i], _alfa);
                }
                Q[M] = Rw[0];
                Q[k + insertCount - j - currentKnotMultiplicity] = Rw[p - j - currentKnotMultiplicity];
            }
            // set remaining
            for (int i = M + 1; i < k - currentKnotMultiplicity; ++i)
                Q[i] = Rw[i - M];
            return spline;
        }

        /// <summary>
        /// Refines the knots until the curve is close enough to its
        /// control polyline.
        /// </summary>
        /// <param name="epsilon">The maximum distance. A negative value is
        /// relative: the tolerance then is -epsilon times the size of the
        /// bounds of the control points.
        /// </param>
        /// <param name="maxRefinementCount">The maximum number of
        /// times knots can be refined until we're done.</param>
        public BSplineCurve2D RefineKnots(double epsilon, int maxRefinementCount = 10)
        {
            // Refines until the check passes or maxRefinementCount rounds are done. A negative
            // epsilon scales the bounds diagonal: -0.01 with a bounds delta of length 200 gives a
            // tolerance of 2. The curve must be clamped.
            if (epsilon == 0)
                throw new System.ArgumentException();
            if (!IsClamped)
                throw new System.Exception();

            if (epsilon < 0)
            {
                var bounds = new Bounds2D();
                bounds.Update(this.controlPoints);
                epsilon = (-epsilon) * bounds.Delta.GetLength();
            }

            // If the curve already passes the check, this same instance is returned unchanged.
            BSplineCurve2D ret = this;
            // Scratch list for the sliding window, named like the field but holding Point3D
            // values. It is cleared after each failed check, because IsCloseToControlPolyline
            // appends to it.
            List<Point3D> controlPoints = new List<Point3D>(degree + 1);
            for (int i = 0; !ret.IsCloseToControlPolyline(epsilon, controlPoints) && i < maxRefinementCount; i++)
            {
                ret = ret.Refine();
                controlPoints.Clear();
            }
            return ret;
        }

        /// <summary>
        /// One midpoint refinement round; the curve must be clamped.
        /// </summary>
        public BSplineCurve2D RefineKnots()
        {
            if (!IsClamped)
                throw new System.Exception();
            return Refine();
        }

        /// <summary>
        /// Inserts the given knots, which must be sorted and non-empty because X[0] and the last
        /// entry are read, into a fresh curve of the same degree.
        /// </summary>
        public BSplineCurve2D RefineKnots(IList<double> knotsToBeInserted)
        {
            BSplineCurve2D ret = new BSplineCurve2D(degree);
            RefineKnots(knotsToBeInserted, ret);
            return ret;
        }

        private BSplineCurve2D Refine()
        {
            BSplineCurve2D spline = new BSplineCurve2D(degree);
            Refine(spline);
            return spline;
        }

        /// <summary>
        /// Inserts a knot in the middle of every non-empty knot span.
        /// </summary>
        private void Refine(BSplineCurve2D spline)
        {
            // p, m, n, P, Q, U and Ubar alias the degree, the last knot and control point indices,
            // and the source and target lists.
            int p = degree;
            int m = knots.Count - 1;
            int n = controlPoints.Count - 1;
            IList<Point2D> P = controlPoints;
            IList<Point2D> Q = spline.controlPoints;
            IList<double> U = knots;
            IList<double> Ubar = spline.knots;

            // r + 1 is the number of knots to be inserted.
            int r = -1;
            for (int index = knots.Count - degree - 1; index > degree; index--)
            {
                if (knots[index - 1] != knots[index])
                    r++;
            }
            // The target lists are pre-sized with NaN placeholders so they can be written by index
            // from the back.
            for (int count = controlPoints.Count + r + 1; count > 0; count--)
                Q.Add(Point2D.NaN);
            for (int count = knots.Count + r + 1; count > 0; count--)
                Ubar.Add(double.NaN);

            // a and b are the first and last knot indices of the valid range; the control points
            // and knots outside [a, b] are copied over unchanged.
            int a = degree;
            int b = knots.Count - degree - 1;
            for (int j = 0; j <= a - p; j++)
                Q[j] = P[j];
            for (int j = b - 1; j <= n; j++)
                Q[j + r + 1] = P[j];
            for (int j = 0; j <= a; j++)
                Ubar[j] = U[j];
            for (int j = b + p; j <= m; j++)
                Ubar[j + r + 1] = U[j];

            // i walks the old knots from the back and k walks the new ones; each step copies one
            // old point and knot, then, for a non-empty span, inserts its midpoint.
            int i = b + p - 1;
            int k = b + p + r;
            while (i > degree)
            {
                Q[k - p - 1] = P[i - p - 1];
                Ubar[k] = U[i];
                k--;
                i--;
                double high = knots[i + 1];
                double low = knots[i];
                // Repeated knots form an empty span with no midpoint to insert.
                if (low == high)
                    continue;
                double mid = 0.5 * (low + high);
                // Each new knot shifts the affected points by one slot and blends the p points
                // around the insertion; alfa is the relative position of mid within the reach of
                // each basis function.
                Q[k - p - 1] = Q[k - p];
                for (int l = 1; l <= p; l++)
                {
                    int ind = k - p + l;
                    double alfa = Ubar[k + l] - mid;
                    if (alfa == 0.0)
                        Q[ind - 1] = P[ind];
                    else
                    {
                        alfa /= Ubar[k + l] - U[i - p + l];
                        Q[ind - 1] = Point2D.GetWeighted(Q[ind - 1], Q[ind], alfa);
                    }
                }
                // The midpoint takes the slot just before the copied knot, which keeps Ubar
                // sorted.
                Ubar[k] = mid;
                k--;
            }
        }

        /// <summary>
        /// Inserts the given (sorted) knots into this curve and stores the
        /// result in the given spline.
        /// </summary>
        private void RefineKnots(IList<double> X, BSplineCurve2D spline)
        {
            int p = degree;
            int m = knots.Count - 1;
            int n = controlPoints.Count - 1;
            IList<Point2D> P = controlPoints;
            IList<Point2D> Q = spline.controlPoints;
            IList<double> U = knots;
            IList<double> Ubar = spline.knots;
            // r + 1 is the number of knots being inserted, so both target lists grow by exactly
            // that many entries.
            int r = X.Count - 1;

            for (int count = controlPoints.Count + r + 1; count > 0; count--)
                Q.Add(Point2D.NaN);
            for (int count = knots.Count + r + 1; count > 0; count--)
                Ubar.Add(double.NaN);

            // Only the control points between the spans of the first and last new knot change; the
            // ones outside are copied directly.
            int a = GetKnotSpanIndex(X[0]);
            int b = GetKnotSpanIndex(X[X.Count - 1]) + 1;
            for (int j = 0; j <= a - p; j++)
                Q[j] = P[j];
            for (int j = b - 1; j <= n; j++)
                Q[j + r + 1] = P[j];
            for (int j = 0; j <= a; j++)
                Ubar[j] = U[j];
            for (int j = b + p; j <= m; j++)
                Ubar[j + r + 1] = U[j];

            int i = b + p - 1;
            int k = b + p + r;
            for (int j = r; j >= 0; j--)
            {
                // Old knots and points at or above X[j] are moved to their shifted slots before
                // X[j] is inserted, keeping the new knot vector sorted.
                while (X[j] <= U[i] && i > a)
                {
                    Q[k - p - 1] = P[i - p - 1];
                    Ubar[k] = U[i];
                    k--;
                    i--;
                }
                Q[k - p - 1] = Q[k - p];
                for (int l = 1; l <= p; l++)
                {
                    int ind = k - p + l;
                    // alfa is zero when X[j] equals an existing knot, and the point is then copied
                    // instead of blended, which avoids a zero divisor.
                    double alfa = Ubar[k + l] - X[j];
                    if (alfa == 0.0)
                        Q[ind - 1] = Q[ind];
                    else
                    {
                        alfa /= Ubar[k + l] - U[i - p + l];
                        Q[ind - 1] = Point2D.GetWeighted(Q[ind - 1], Q[ind], alfa);
                    }
                }
                Ubar[k] = X[j];
                k--;
            }
        }

        public int GetKnotSpanIndex(double u)
        {
            // Passes the control point count so BSplineUtilD can bound the search.
            return BSplineUtilD.GetKnotSpanIndex(u, degree, knots, controlPoints.Count);
        }

        /// <summary>
        /// Uses a fresh scratch list on each call; a non-positive maxDistance throws once at least
        /// one window is checked.
        /// </summary>
        public bool CurveIsCloseToControlPolyline(double maxDistance)
        {
            List<Point3D> controlPoints = new List<Point3D>(degree + 1);
            return IsCloseToControlPolyline(maxDistance, controlPoints);
        }

        /// <summary>
        /// Resets degree to 0 and empties the current lists, which may be lists shared with a
        /// caller.
        /// </summary>
        public void Clear()
        {
            degree = 0;
            controlPoints.Clear();
            knots.Clear();
        }

        /// <summary>
        /// Has the same preconditions as RefineKnots(epsilon): epsilon is non-zero and the curve is
        /// clamped. Only the refined control points are output, and index 0 is skipped when
        /// outputFirstPoint is false.
        /// </summary>
        public void Render(double epsilon, System.Action<Point2D> addPoint, bool outputFirstPoint)
        {
            BSplineCurve2D refined = RefineKnots(epsilon);
            int outputStart = outputFirstPoint ? 0 : 1;
            int outputEnd = refined.ControlPoints.Count;
            for (int i = outputStart; i < outputEnd; i++)
                addPoint(refined.ControlPoints[i]);
        }

        #region Interpolation

        /// <summary>
        /// Solves for control points whose curve passes through Q[i] at parameter uk[i]. Each row
        /// holds the non-zero basis values at one uk, the band half-width is degree - 1, and null
        /// is returned when LU decomposition fails at the given tolerance.
        /// </summary>
        public static IList<Point2D> Interpolate(IList<Point2D> Q, int degree, IList<double> knots, IList<double> uk, double tolerance)
        {
            int n = Q.Count - 1;

            int nt = degree;
            BandMatrixD bm = new BandMatrixD(Q.Count, nt - 1);
            double[] N = new double[degree + 1];
            for (int i = 0; i <= n; i++)
            {
                SetBasisFunctionRow(degree, knots, uk, nt, bm, N, i, i);
            }
            if (!bm.LUDecomposition(tolerance))
                return null;
            return BandMatrixD.Solve(bm, Q);
        }

        /// <summary>
        /// Adds two unknowns and two rows to the plain interpolation system. The rows run first
        /// point, start tangent, interior points, end tangent, last point, so there are Q.Count + 2
        /// control points.
        /// </summary>
        public static IList<Point2D> Interpolate(
                            IList<Point2D> Q, Vector2D startTangent, Vector2D endTangent,
                            int degree, IList<double> knots, IList<double> uk, double tolerance)
        {
            int n = Q.Count - 1;
            int nt = degree;
            BandMatrixD bm = new BandMatrixD(Q.Count + 2, nt - 1);
            Point2D[] f = new Point2D[Q.Count + 2];
            double[] N = new double[degree + 1];
            int i = 0;
            int j = 0;
            // First point.
            SetBasisFunctionRow(degree, knots, uk, nt, bm, N, i, j);
            f[j] = Q[i];
            i++;
            j++;
            // Start tangent.
            bm[j, 0] = -1.0;
            bm[j, 1] = 1.0;
            f[j] = (Point2D)((knots[degree + 1] - knots[1]) / degree * startTangent);
            j++;
            for (; i < n; i++, j++)
            {
                SetBasisFunctionRow(degree, knots, uk, nt, bm, N, i, j);
                f[j] = Q[i];
            }
            // End tangent.
            bm[j, j] = -1.0;
            bm[j, j + 1] = 1.0;
            double t = knots[knots.Count - 2];
            f[j] = (Point2D)((t - knots[knots.Count - degree - 2]) / degree * endTangent);
            j++;
            // Last point.
            SetBasisFunctionRow(degree, knots, uk, nt, bm, N, i, j);
            f[j] = Q[i];
            if (!bm.LUDecomposition(tolerance))
                return null; // Singular...
            IList<Point2D> B = BandMatrixD.Solve(bm, f);
            return B;
        }

        /// <summary>
        /// Writes the basis values at uk[i] into row j; the plain interpolation uses j = i, and the
        /// tangent version shifts j. Zero values are skipped, so band entries stay untouched, and
        /// nt equals p at both call sites, giving columns span - p .. span.
        /// </summary>
        private static void SetBasisFunctionRow(int p, IList<double> U, IList<double> uk, int nt, BandMatrixD bm, double[] N, int i, int j)
        {
            int span = BSplineUtilD.GetKnotSpanIndex(uk[i], U, p);
            BSplineUtilD.EvaluateBasisFunctions(span, uk[i], p, U, N);
            for (int k = 0; k <= p; k++)
            {
                if (N[k] != 0)
                {
                    int columnIndex = span - nt + k;
                    bm[j, columnIndex] = N[k];
                }
            }
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Copies the first "degree" control points to the end of the (closed)
        /// spline.
        /// </summary>
        public void WrapControlPoints()
        {
            WrapControlPoints(degree, controlPoints);
        }

        /// <summary>
        /// Copies the first "degree" control points to the end of the (closed)
        /// spline.
        /// </summary>
        public static void WrapControlPoints(int degree, IList<Point2D> controlPoints)
        {
            // Appends copies of the first degree points, reading each index before appending
            // further.
            for (int i = 0; i < degree; i++)
                controlPoints.Add(controlPoints[i]);
        }

        public BSplineCurve2D Clone()
        {
            // The clone gets its own List instances, so adding or removing points or knots on one
            // does not change the other.
            return new BSplineCurve2D(degree, new List<double>(knots),
                new List<Point2D>(controlPoints));
        }

        #endregion

        #region Private

        /// <summary>
        /// Checks if every run of degree + 1 control points lies within
        /// maxDistance of the line through its outer points.
        /// </summary>
        /// <param name="maxDistance">The maximum distance.</param>
        /// <param name="points">Just passed as a means to avoid allocations.</param>
        private bool IsCloseToControlPolyline(double maxDistance, IList<Point3D> points)
        {
            // The NaN entry is a dummy that the first RemoveAt(0) drops, so each iteration slides
            // a window of exactly degree + 1 points; Count - degree windows are checked.
            points.Add(Point3D.NaN);

            for (int i = 0; i < degree; i++)
                points.Add((Point3D)controlPoints[i]);
            for (int i = 0; i < controlPoints.Count - degree; i++)
            {
                points.RemoveAt(0);
                points.Add((Point3D)controlPoints[i + degree]);
                if (!IsInsideHull(points, maxDistance))
                    return false;
            }
            return true;
        }

        private bool IsInsideHull(IList<Point3D> points, double maxDistance)
        {
            if (maxDistance <= 0)
                throw new System.ArgumentException("must be positive");
            // Tests whether the inner points lie within maxDistance of the line through the
            // window's first and last point.
            Point3D o = points[0];
            Point3D e = points[degree];
            double d2 = maxDistance * maxDistance;
            if (!Point3D.AreApproxEqual(o, e))
            {
                Vector3D dir = e - o;
                double dir_dist = dir.GetLengthSquared();
                // Compares |dir × v|² with maxDistance² * |dir|², which avoids a square root and a
                // division. With dir = (4,0,0) and v = (1,3,0), 144 > 4 * 16 = 64, so a point 3
                // away fails a tolerance of 2.
                double d2_dir = d2 * dir_dist;
                for (int i = 1; i < degree; i++)
                {
                    Vector3D v = points[i] - o;
                    if (Vector3D.CrossProduct(dir, v).GetLengthSquared() > d2_dir)
                        return false;
                }
                return true;
            }
            // When the end points coincide there is no line, so the plain distance from o is
            // tested.
            for (int i = 1; i < degree; i++)
            {
                Vector3D v = points[i] - o;
                if (v.GetLengthSquared() > d2)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The same sliding window as IsCloseToControlPolyline, kept in 2D without the Point3D
        /// conversion.
        /// </summary>
        private bool IsCloseToControlPolyline2D(double maxDistance, IList<Point2D> points)
        {
            points.Add(Point2D.NaN);

            for (int i = 0; i < degree; i++)
                points.Add(controlPoints[i]);
            for (int i = 0; i < controlPoints.Count - degree; i++)
            {
                points.RemoveAt(0);
                points.Add(controlPoints[i + degree]);
                if (!IsInsideHull2D(points, maxDistance))
                    return false;
            }
            return true;
        }

        private bool IsInsideHull2D(IList<Point2D> points, double maxDistance)
        {
            if (maxDistance <= 0)
                throw new System.ArgumentException("must be positive");
            Point2D o = points[0];
            Point2D e = points[degree];
            double d2 = maxDistance * maxDistance;
            if (!Point2D.AreApproxEqual(o, e))
            {
                Vector2D dir = e - o;
                double dir_dist = dir.GetLengthSquared();
                double d2_dir = d2 * dir_dist;
                for (int i = 1; i < degree; i++)
                {
                    Vector2D v = points[i] - o;
                    // In 2D the cross product is a scalar, so its square takes the place of the
                    // squared length of the 3D cross vector.
                    double N = Vector2D.CrossProduct(dir, v);
                    if (N * N > d2_dir)
                        return false;
                }
                return true;
            }
            for (int i = 1; i < degree; i++)
            {
                Vector2D v = points[i] - o;
                if (v.GetLengthSquared() > d2)
                    return false;
            }
            return true;
        }

        // Returns the multiplicity of the found knot occurence.
        private int GetKnotMultiplicity(int inx)
        {
            return BSplineUtilD.GetKnotMultiplicity(inx, knots);
        }

        /// <summary>
        /// Populate the given list with new knots,
        /// that stretch the curve in such a way that it doesn't change,
        /// but is clamped.
        /// </summary>
        /// <param name="first">The first knot of the control polygon of this curve.</param>
        /// <param name="last">The last knot of the control polygon of this curve.</param>
        private void PopulateKnots(IList<double> newKnots,
            out double first, out double last)
        {
            first = knots[degree];
            last = knots[knots.Count - degree - 1];

            for (int i = GetKnotMultiplicity(degree); i <= degree; i++)
                newKnots.Add(first);
            for (int i = GetKnotMultiplicity(knots.Count - degree - 1); i <= degree; i++)
                newKnots.Add(last);
        }

        /// <summary>
        /// Stretch the self spline to use span [first, last],
        /// removing the knots and control points that made up for
        /// the changes to the knot vector by PopulateKnots.
        /// </summary>
        private void StretchToKnotRange(double first, double last)
        {
            // Knots beyond last are dropped from the end, along with one control point each, at
            // most degree times. In the cubic example, inserting {3,3,3,4,4,4} gives 14 knots and
            // 10 points; trimming 5, 6, 7 and then 0, 1, 2 leaves {3,3,3,3,4,4,4,4} with 4 points.
            for (int i = 0; i < degree; i++)
            {
                if (!(knots[knots.Count - 1] > last))
                    break;
                knots.RemoveAt(knots.Count - 1);
                controlPoints.RemoveAt(controlPoints.Count - 1);
            }
            // Trimming then repeats at the front for knots below first, again removing one control
            // point per knot.
            for (int i = 0; i < degree; i++)
            {
                if (!(knots[0] < first))
                    break;
                knots.RemoveAt(0);
                controlPoints.RemoveAt(0);
            }
        }

        #endregion
    }
}

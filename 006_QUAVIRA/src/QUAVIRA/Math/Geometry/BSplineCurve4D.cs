using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// B-spline curve (rational when the weights differ) with control points in homogeneous
    /// coordinates. Refining the knots brings the control polygon within a given distance of the
    /// curve, so the control points then serve as the curve's vertices.
    /// </summary>
    public class BSplineCurve4D
    {
        private int degree;
        private readonly List<double> knots = new List<double>();
        private readonly LinkedList<Vector4D> controlPoints = new LinkedList<Vector4D>();

        public BSplineCurve4D()
        {
        }

        public BSplineCurve4D(int degree)
        {
            this.degree = degree;
        }

        public BSplineCurve4D(BSplineCurve4DLL spline)
        {
            degree = spline.Degree;
            knots.AddRange(spline.Knots);
            foreach (Vector4D p in spline.ControlPoints)
                controlPoints.AddLast(p);
        }

        /// <summary>
        /// A Bezier curve of the given degree: degree + 1 control points are to be added, the
        /// knots are 0 and 1, each degree + 1 times.
        /// </summary>
        public static BSplineCurve4D FromBezier(int degree)
        {
            BSplineCurve4D curve = new BSplineCurve4D(degree);
            for (int i = 0; i <= degree; i++)
                curve.knots.Add(0);
            for (int i = 0; i <= degree; i++)
                curve.knots.Add(1);
            return curve;
        }

        public int Degree
        {
            get { return degree; }
            set { degree = value; }
        }

        /// <summary>
        /// Drop the knots and control points (for reuse from a cache).
        /// </summary>
        public void Clear()
        {
            knots.Clear();
            controlPoints.Clear();
        }

        public IList<double> Knots
        {
            get { return knots; }
        }

        public LinkedList<Vector4D> ControlPoints
        {
            get { return controlPoints; }
        }

        public void AddKnots(IList<double> source, int offset, int length)
        {
            for (int i = offset; i < offset + length; i++)
                knots.Add(source[i]);
        }

        /// <summary>
        /// Insert knots until every span's control polygon lies within epsilon of its chord, in
        /// 3D (after dividing by the weights).
        /// </summary>
        public void RefineKnots(double epsilon)
        {
            Refine(epsilon, false);
        }

        /// <summary>
        /// As <see cref="RefineKnots"/>, measuring distances in the XY plane only.
        /// </summary>
        public void RefineKnotsXY(double epsilon)
        {
            Refine(epsilon, true);
        }

        private void Refine(double epsilon, bool xyOnly)
        {
            if (degree < 2 || controlPoints.Count <= degree)
                return;
            List<Vector4D> points = new List<Vector4D>(controlPoints);
            // Each pass splits every span that is not flat yet in the middle; the number of passes
            // is bounded so a curve with a degenerate (zero or negative) weight cannot loop on.
            for (int pass = 0; pass < 32; pass++)
            {
                List<double> inserts = new List<double>();
                for (int span = degree; span < points.Count; span++)
                {
                    double u0 = knots[span];
                    double u1 = knots[span + 1];
                    if (u1 > u0 && !IsFlat(points, span - degree, epsilon, xyOnly))
                        inserts.Add(0.5 * (u0 + u1));
                }
                if (inserts.Count == 0)
                    break;
                foreach (double u in inserts)
                    InsertKnot(points, u);
            }
            controlPoints.Clear();
            foreach (Vector4D p in points)
                controlPoints.AddLast(p);
        }

        /// <summary>
        /// Whether the degree + 1 control points from first on lie within epsilon of the chord
        /// between the first and the last of them.
        /// </summary>
        private bool IsFlat(List<Vector4D> points, int first, double epsilon, bool xyOnly)
        {
            Point3D a = points[first].ToPoint3D();
            Point3D b = points[first + degree].ToPoint3D();
            if (xyOnly)
            {
                a.Z = 0;
                b.Z = 0;
            }
            Vector3D chord = b - a;
            double lengthSquared = chord.GetLengthSquared();
            for (int i = first + 1; i < first + degree; i++)
            {
                Point3D p = points[i].ToPoint3D();
                if (xyOnly)
                    p.Z = 0;
                if (double.IsNaN(p.X) || double.IsInfinity(p.X))
                    return false;
                Vector3D d = p - a;
                double distance;
                if (lengthSquared == 0)
                {
                    distance = d.GetLength();
                }
                else
                {
                    double t = Vector3D.DotProduct(d, chord) / lengthSquared;
                    distance = t < 0 ? d.GetLength() : t > 1 ? (p - b).GetLength() :
                        Vector3D.CrossProduct(d, chord).GetLength() / System.Math.Sqrt(lengthSquared);
                }
                if (distance > epsilon)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Boehm's knot insertion of u, in homogeneous coordinates.
        /// </summary>
        private void InsertKnot(List<Vector4D> points, double u)
        {
            int k = BSplineUtilD.GetKnotSpanIndex(u, degree, knots, points.Count);
            Vector4D[] inserted = new Vector4D[degree];
            for (int i = k - degree + 1; i <= k; i++)
            {
                double alpha = (u - knots[i]) / (knots[i + degree] - knots[i]);
                inserted[i - (k - degree + 1)] = (1 - alpha) * points[i - 1] + alpha * points[i];
            }
            points.RemoveRange(k - degree + 1, degree - 1);
            points.InsertRange(k - degree + 1, inserted);
            knots.Insert(k + 1, u);
        }
    }
}

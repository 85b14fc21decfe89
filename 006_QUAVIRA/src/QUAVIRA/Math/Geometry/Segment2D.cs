using System;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// 2D line segment.
    /// </summary>
    [Serializable]
    public struct Segment2D : IShape2D
    {
        public Point2D Start;
        public Point2D End;

        public Segment2D(Point2D start, Point2D end)
        {
            Start = start;
            End = end;
        }

        public Segment2D(double startX, double startY, double endX, double endY)
        {
            Start = new Point2D(startX, startY);
            End = new Point2D(endX, endY);
        }

        public bool HasSegments
        {
            get { return true; }
        }

        public ISegment2DIterator CreateIterator()
        {
            return new Line2D(Start, End - Start).CreateIterator();
        }

        public void AddToBounds(Bounds2D bounds)
        {
            bounds.Update(Start);
            bounds.Update(End);
        }

        /// <summary>
        /// The point of the segment nearest to p.
        /// </summary>
        public Point2D GetClosestPoint(Point2D p)
        {
            Vector2D d = GetDelta();
            double lengthSquared = d.GetLengthSquared();
            if (lengthSquared == 0)
                return Start;
            double t = Vector2D.DotProduct(p - Start, d) / lengthSquared;
            return Start + System.Math.Max(0, System.Math.Min(1, t)) * d;
        }

        public Vector2D GetDelta()
        {
            return End - Start;
        }

        /// <summary>
        /// Whether the segments meet, with the parameters along each (0 at Start, 1 at End) of
        /// where: one each for a crossing, the two ends of the shared part for collinear
        /// overlapping segments.
        /// </summary>
        public static bool GetIntersectionParameters(Segment2D a, Segment2D b,
            out double[] parameters, out double[] otherParameters)
        {
            return GetIntersectionParameters(a, b, out parameters, out otherParameters, 0);
        }

        /// <summary>
        /// As above, with a tolerance: parameters up to it beyond 0 or 1 count, and segments whose
        /// directions differ by up to it (as a sine), with b's start up to it away from a's line,
        /// count as collinear.
        /// </summary>
        public static bool GetIntersectionParameters(Segment2D a, Segment2D b,
            out double[] parameters, out double[] otherParameters, double tolerance)
        {
            Vector2D da = a.GetDelta();
            Vector2D db = b.GetDelta();
            Vector2D ab = b.Start - a.Start;
            double denominator = Vector2D.CrossProduct(da, db);
            if (System.Math.Abs(denominator) > tolerance * da.GetLength() * db.GetLength())
            {
                double t = Vector2D.CrossProduct(ab, db) / denominator;
                double s = Vector2D.CrossProduct(ab, da) / denominator;
                if (t >= -tolerance && t <= 1 + tolerance && s >= -tolerance && s <= 1 + tolerance)
                {
                    parameters = new[] { t };
                    otherParameters = new[] { s };
                    return true;
                }
            }
            else if (System.Math.Abs(Vector2D.CrossProduct(ab, da)) <= tolerance * da.GetLength())
            {
                double daa = Vector2D.DotProduct(da, da);
                double dbb = Vector2D.DotProduct(db, db);
                if (daa != 0 && dbb != 0)
                {
                    // Collinear: the overlap of b's ends projected on a with [0, 1].
                    double t0 = Vector2D.DotProduct(b.Start - a.Start, da) / daa;
                    double t1 = Vector2D.DotProduct(b.End - a.Start, da) / daa;
                    double low = System.Math.Max(0, System.Math.Min(t0, t1));
                    double high = System.Math.Min(1, System.Math.Max(t0, t1));
                    if (low <= high)
                    {
                        parameters = low == high ? new[] { low } : new[] { low, high };
                        otherParameters = new double[parameters.Length];
                        for (int i = 0; i < parameters.Length; i++)
                            otherParameters[i] = Vector2D.DotProduct(a.Start + parameters[i] * da - b.Start, db) / dbb;
                        return true;
                    }
                }
            }
            parameters = null;
            otherParameters = null;
            return false;
        }

        /// <summary>
        /// Whether the segments meet; touching tells that every point where they meet is an end
        /// of one of them (collinear segments that overlap always touch).
        /// </summary>
        public static bool Intersects(Segment2D a, Segment2D b, out bool touching)
        {
            double[] parameters, otherParameters;
            touching = false;
            if (!GetIntersectionParameters(a, b, out parameters, out otherParameters))
                return false;
            touching = true;
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i] != 0 && parameters[i] != 1 && otherParameters[i] != 0 && otherParameters[i] != 1)
                    touching = false;
            }
            return true;
        }

        public override string ToString()
        {
            return Start + " - " + End;
        }
    }
}

using System;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// 2D line segment.
    /// </summary>
    [Serializable]
    public struct Segment2D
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
            Vector2D da = a.GetDelta();
            Vector2D db = b.GetDelta();
            Vector2D ab = b.Start - a.Start;
            double denominator = Vector2D.CrossProduct(da, db);
            if (denominator != 0)
            {
                double t = Vector2D.CrossProduct(ab, db) / denominator;
                double s = Vector2D.CrossProduct(ab, da) / denominator;
                if (t >= 0 && t <= 1 && s >= 0 && s <= 1)
                {
                    parameters = new[] { t };
                    otherParameters = new[] { s };
                    return true;
                }
            }
            else if (Vector2D.CrossProduct(ab, da) == 0)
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

        public override string ToString()
        {
            return Start + " - " + End;
        }
    }
}

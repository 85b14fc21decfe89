using System;

namespace QUAVIRA.Math.Exact
{
    /// <summary>
    /// 2D vector with integer components.
    /// </summary>
    [Serializable]
    public struct Vector2I
    {
        public int X;
        public int Y;

        public Vector2I(int x, int y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Compare the angles of two vectors measured counter clockwise from the positive X axis
        /// in [0, 2 pi), exactly: negative when a's angle is smaller.
        /// </summary>
        public static int CompareAngles(Vector2I a, Vector2I b)
        {
            int ha = GetHalf(a);
            int hb = GetHalf(b);
            if (ha != hb)
                return ha.CompareTo(hb);
            long cross = (long)a.X * b.Y - (long)a.Y * b.X;
            return cross > 0 ? -1 : (cross < 0 ? 1 : 0);
        }

        private static int GetHalf(Vector2I v)
        {
            // 0 for angles in [0, pi), 1 for [pi, 2 pi).
            return (v.Y > 0 || (v.Y == 0 && v.X >= 0)) ? 0 : 1;
        }
    }
}

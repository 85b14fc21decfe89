using System;
using System.Runtime.InteropServices;

namespace QUAVIRA.Math
{
    /// <summary>
    /// 2D point with single precision components, laid out as 2 consecutive floats (as OpenGL reads
    /// them).
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct Point2F
    {
        public float X, Y;

        public Point2F(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static Point2F operator +(Point2F p, Vector2F v)
        {
            return new Point2F(p.X + v.X, p.Y + v.Y);
        }
    }
}

using System;
using System.Runtime.InteropServices;

namespace QUAVIRA.Math
{
    /// <summary>
    /// 4D (homogeneous) vector with single precision components, laid out as 4 consecutive floats (as OpenGL reads
    /// them).
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct Vector4F
    {
        public float X, Y, Z, W;
    }
}

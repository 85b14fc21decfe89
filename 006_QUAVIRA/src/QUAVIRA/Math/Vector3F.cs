using System;
using System.Runtime.InteropServices;

namespace QUAVIRA.Math
{
    /// <summary>
    /// 3D vector with single precision components, laid out as 3 consecutive floats (as OpenGL reads
    /// them).
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct Vector3F
    {
        public float X, Y, Z;
    }
}

using System;
using System.Runtime.InteropServices;

namespace QUAVIRA.Math
{
    /// <summary>
    /// 4x4 matrix with single precision elements; Mrc is the element at row r, column c. The
    /// fields are laid out column after column, the order OpenGL's glLoadMatrixf reads.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct Matrix4F
    {
        public float M00, M10, M20, M30;
        public float M01, M11, M21, M31;
        public float M02, M12, M22, M32;
        public float M03, M13, M23, M33;
    }
}

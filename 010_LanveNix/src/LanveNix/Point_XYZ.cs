/*
 * Holds a point as three Cartesian coordinates x, y and z in public fields, with no checks.
 */
namespace LanveNix
{
    /// <summary>
    /// 空间直角坐标
    /// </summary>
    public class Point_XYZ
    {
        public double x;
        public double y;
        public double z;
    }
}

/*
 * Holds a point as latitude, longitude and height in public fields, with no checks on their
 * values.
 */
namespace LanveNix
{
    /// <summary>
    /// 大地坐标
    /// </summary>
    public class Point_BLH
    {
        public double lat;
        public double lng;
        public double h;
    }
}

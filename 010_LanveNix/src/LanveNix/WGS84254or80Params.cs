using System;
using System.Windows.Forms;

namespace LanveNix
{
    /// <summary>
    /// 椎体之间转换参数
    /// </summary>
    public class Seven_Par
    {
        /// <summary>
        /// Δx
        /// </summary>
        public double dX;
        /// <summary>
        /// Δy
        /// </summary>
        public double dY;
        /// <summary>
        /// Δz
        /// </summary>
        public double dZ;
        /// <summary>
        /// λx
        /// </summary>
        public double Cita_X;
        /// <summary>
        /// λy
        /// </summary>
        public double Cita_Y;
        /// <summary>
        /// λz
        /// </summary>
        public double Cita_Z;
        /// <summary>
        /// 尺度因子ppm=D*1e-6
        /// </summary>
        public double ppm;
        /// <summary>
        /// 尺度因子
        /// </summary>
        public int D;
    }

    /// <summary>
    /// 空间直角 与 投影坐标 之间的转换
    /// </summary>
    public class CoordinateConverter
    {
        #region 纯坐标转换（椭球体不变的情况下）

        #region Cartesian3 坐标转换

        /// <summary>
        ///  根据 从当前坐标到目标坐标的转换参数=sp 将 当前空间直角坐标系下的坐标abc 转换为 目标空间直角坐标系下的坐标ABC
        /// </summary>
        /// <param name="from"></param>
        /// <param name="sp"></param>
        /// <returns>目标空间直角坐标系下的坐标ABC</returns>
        private Point_XYZ passXYZBy7Param(Point_XYZ from, Seven_Par sp)
        {
            // D holds the scale in whole parts per million, so ppm is always derived from D here.
            // D = 3 gives 3e-6, which adds 3 m for every 1000 km of coordinate.
            double ppm = sp.D * Math.Pow(10, -6);
            Point_XYZ tempXYZ = new Point_XYZ();
            // The Cita_* values are multiplied straight into the coordinates, so they must be in
            // radians. This is the linear small-angle form: each axis gets its shift, two rotation
            // cross terms and ppm times its own input.
            tempXYZ.x = from.x + sp.dX - sp.Cita_Z * from.y + sp.Cita_Y * from.z + ppm * from.x;
            tempXYZ.y = from.y + sp.dY + sp.Cita_Z * from.x - sp.Cita_X * from.z + ppm * from.y;
            tempXYZ.z = from.z + sp.dZ - sp.Cita_Y * from.x + sp.Cita_X * from.y + ppm * from.z;
            return tempXYZ;
        }

        /// <summary>
        /// 2个椎体下的 直角坐标系相互转换
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <param name="semiMajor"></param>
        /// <param name="flattening"></param>
        /// <returns></returns>
        private Point_XYZ passXYZBy2Elisp(double x, double y, double z, double semiMajor, double flattening)
        {
            double B_Di, L_Cr, H_Z, e2, N;
            L_Cr = Math.Atan(y / x);
            H_Z = Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2)) / Math.Cos(Math.Atan(z / Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2))));
            double t = 0;
            double oldB_Di = Math.Atan(Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2)) / z);
            B_Di = oldB_Di;
            do
            {
                e2 = 1 - Math.Pow(1 - flattening, 2);
                B_Di = Math.Atan(Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2)) / z * Math.Pow(1 - e2 * Math.Pow(Math.Sin(B_Di), 2), -2.0 / 3));
                t = Math.Abs(B_Di - oldB_Di);
                oldB_Di = B_Di;
            } while (t > 0.0000001);
            N = semiMajor / Math.Sqrt(1 - e2 * Math.Pow(Math.Sin(B_Di), 2));
            Point_XYZ xyz = new Point_XYZ();
            xyz.x = x;
            xyz.y = y;
            xyz.z = z;
            return xyz;
        }

        /// <summary>
        /// 参数中椭球体的 Cartesian3 坐标XYZ 转 大地坐标
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <param name="semiMajor"></param>
        /// <param name="flattening"></param>
        /// <returns></returns>
        private Point_BLH passXYZToBLH(double x, double y, double z, double semiMajor, double flattening)
        {
            double B_Di, L_Cr, H_Z, e2, N;
            // Math.Atan2 returns -π to π and uses the signs of both y and x, so (x, y) and
            // (-x, -y) give different longitudes.
            L_Cr = Math.Atan2(y, x);
            // Dividing sqrt(x²+y²) by cos(atan(z/p)) gives sqrt(x²+y²+z²). This is the distance
            // from the origin; the height above the ellipsoid replaces it once the latitude is known.
            H_Z = Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2)) / Math.Cos(Math.Atan(z / Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2))));
            double t = 0;
            // The starting latitude comes from z/p. When p is 0 the ratio is infinite and Atan
            // gives ±π/2.
            double oldB_Di = Math.Atan(z / Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2)));
            B_Di = oldB_Di;
            do
            {
                // This is e² = 2f − f². For f = 1/298.257223563 it is about 0.0066944.
                e2 = 1 - Math.Pow(1 - flattening, 2);
                B_Di = Math.Atan((z + e2 * semiMajor / Math.Sqrt(1 - e2 * Math.Pow(Math.Sin(B_Di), 2)) * Math.Sin(B_Di)) / Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2)));
                t = Math.Abs(B_Di - oldB_Di);
                oldB_Di = B_Di;
            } while (t > 0.0000001);
            N = semiMajor / Math.Sqrt(1 - e2 * Math.Pow(Math.Sin(B_Di), 2));
            H_Z = Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2)) * Math.Cos(B_Di) + z * Math.Sin(B_Di) - semiMajor * semiMajor / N;
            Point_BLH blh = new Point_BLH();
            // lat, lng and h are returned as computed, so both angles are in radians.
            blh.lat = B_Di;
            blh.lng = L_Cr;
            blh.h = H_Z;
            return blh;
        }

        #endregion

        #endregion
    }
}

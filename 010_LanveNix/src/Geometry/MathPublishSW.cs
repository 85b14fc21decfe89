using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Timers;


namespace Geometry
{
    /// <summary>
    /// 三参数极限代数矩阵坐标转换
    /// </summary>
    internal class CoordinateTransform
    {
        public double ScaleX;

        public double ScaleY;

        /// <summary>
        /// X轴初始x基线
        /// </summary>
        private double baseX;

        /// <summary>
        /// X轴初始y基线
        /// </summary>
        private double baseY;

        /// <summary>
        /// X轴初始x2基线
        /// </summary>
        private double baseX2;

        public double OffsetX;

        public double OffsetY;

        public double OffsetZ;

        public double Scale;

        public double SigmaX;

        public double SigmaY;

        /// <summary>
        /// 主方向的旋转值
        /// </summary>
        private double mainRotation;
    }
    /// <summary>
    /// 六参数极限代数矩阵坐标转换
    /// </summary>
    internal class NormalEquationsSolver
    {
        /// <summary>
        /// 随机倾角
        /// </summary>
        private double tiltAngle;

        /// <summary>
        /// 主方向夹角
        /// </summary>
        private double mainAngle;

        /// <summary>
        /// 非垂直度
        /// </summary>
        private double nonPerpendicularity;

        public double Cell14;
        public double Cell15;
        public double Cell16;
        public double Cell17;
        /// <summary>
        /// X轴的旋转值
        /// </summary>
        private double rotationX;

        /// <summary>
        /// Y轴的旋转值
        /// </summary>
        private double rotationY;

        /// <summary>
        /// X轴初始x1基线
        /// </summary>
        private double baseX1;

        /// <summary>
        /// X轴初始y1基线
        /// </summary>
        private double baseY1;

        /// <summary>
        /// X轴初始x2基线
        /// </summary>
        private double baseX2;

        /// <summary>
        /// Y轴初始x1基线
        /// </summary>
        private double baseYX1;

        /// <summary>
        /// Y轴初始y基线
        /// </summary>
        private double baseYY;

        /// <summary>
        /// Y轴初始x2基线
        /// </summary>
        private double baseYX2;

        /// <summary>
        /// X轴缩小系数
        /// </summary>
        private double scaleX;

        /// <summary>
        /// Y轴缩小系数
        /// </summary>
        private double scaleY;

        /// <summary>
        /// X轴偏移值
        /// </summary>
        private double offsetX;

        /// <summary>
        /// Y轴偏移值
        /// </summary>
        private double offsetY;

        public double Cell36;

        /// <summary>
        /// 非垂直度Y轴分量
        /// </summary>
        private double nonPerpendicularityY;

        /// <summary>
        /// TS，TP矩阵值
        /// </summary>
        private double matrixTsTp;

        /// <summary>
        /// TV,_TU矩阵值
        /// </summary>
        private double matrixTvTu;
        /// <summary>
        /// TS矩阵值
        /// </summary>
        private double matrixTs;

        public double Cell44;

        public double Cell45;

        public double Cell46;

		public double Cell47;
    }
  
}

namespace Geometry
{
    /// <summary>
	/// 长方形的矩形类,功能：求出两个矩形间的最小面积的矩形（长方形）。
	/// </summary>
    internal class LineSegment
    {
        /// <summary>
        /// 左上
        /// </summary>
        public System.Drawing.PointF Start = new System.Drawing.PointF();
        /// <summary>
        /// 右下
        /// </summary>
        public System.Drawing.PointF End = new System.Drawing.PointF();


        /// <summary>
        /// Start and End are already set to (0,0) at declaration, so a new segment has zero length
        /// until both are assigned.
        /// </summary>
        public LineSegment()
        {
           
        }
    }
    /// <summary>
    /// 用于求得矩形相交
    /// </summary>
    internal class PolygonIntersector
    {
    }
}

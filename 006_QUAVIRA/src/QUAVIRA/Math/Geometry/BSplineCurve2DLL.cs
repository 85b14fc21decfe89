using System;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// 2D B-spline curve held in plain arrays: degree, knots and control points.
    /// </summary>
    public class BSplineCurve2DLL
    {
        private int _degree;
        private double[] _knots;
        private Point2D[] _controlPoints;

        public BSplineCurve2DLL(int degree, double[] knots, Point2D[] controlPoints)
        {
            _degree = degree;
            _knots = knots;
            _controlPoints = controlPoints;
        }

        public int Degree
        {
            get { return _degree; }
        }

        public double[] Knots
        {
            get { return _knots; }
        }

        public Point2D[] ControlPoints
        {
            get { return _controlPoints; }
        }
    }
}

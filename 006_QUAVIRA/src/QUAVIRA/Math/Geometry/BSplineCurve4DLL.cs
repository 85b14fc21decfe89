using System;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// 4D B-spline curve held in plain arrays: degree, knots and homogeneous control points.
    /// </summary>
    public class BSplineCurve4DLL
    {
        private int _degree;
        private double[] _knots;
        private Vector4D[] _controlPoints;

        public BSplineCurve4DLL(int degree, double[] knots, Vector4D[] controlPoints)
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

        public Vector4D[] ControlPoints
        {
            get { return _controlPoints; }
        }
    }
}

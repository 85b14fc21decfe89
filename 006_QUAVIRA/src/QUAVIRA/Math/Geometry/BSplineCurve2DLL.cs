/*
 * Stores a 2D B-spline's degree, knots and control points, copying the given sequences into new
 * linked lists at construction. The properties return those same lists, so callers can change
 * knots and control points in place; the degree has no setter.
 */
using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// 2D B-spline curve held in linked lists: degree, knots and control points.
    /// </summary>
    public class BSplineCurve2DLL
    {
        private int _degree;
        private readonly LinkedList<double> _knots;
        private readonly LinkedList<Point2D> _controlPoints;

        public BSplineCurve2DLL(int degree, IEnumerable<double> knots, IEnumerable<Point2D> controlPoints)
        {
            _degree = degree;
            _knots = new LinkedList<double>(knots);
            _controlPoints = new LinkedList<Point2D>(controlPoints);
        }

        public int Degree
        {
            get { return _degree; }
        }

        public LinkedList<double> Knots
        {
            get { return _knots; }
        }

        public LinkedList<Point2D> ControlPoints
        {
            get { return _controlPoints; }
        }
    }
}

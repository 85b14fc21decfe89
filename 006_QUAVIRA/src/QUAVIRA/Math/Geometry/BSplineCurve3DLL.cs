/*
 * Holds a 3D B-spline curve as a degree, a knot array and control points. It evaluates the curve
 * at a parameter with de Boor's triangular scheme. It splits the curve by running the same scheme
 * and keeping the triangle's edges as new control points. Both methods first get the span index
 * and the knot multiplicity at u from BSplineUtilD.GetKnotIndex.
 */
using System;
using QUAVIRA.Math;

namespace QUAVIRA.Math.Geometry {
	public class BSplineCurve3DLL {
		private int _degree;
		private double[] _knots;
		private Point3D[] _controlPoints;

		/// <summary>
		/// The arrays are kept, not copied, and the properties return those same arrays. The code
		/// reads knot ControlPoints.Length + Degree as the last parameter, so the knot array needs
		/// at least that many entries plus one.
		/// </summary>
		public BSplineCurve3DLL(int degree, double[] knots, Point3D[] controlPoints) {
			_degree = degree;
			_knots = knots;
			_controlPoints = controlPoints;
		}

		public int Degree {
			get { return _degree; }
		}

		public double[] Knots {
			get { return _knots; }
		}

		public Point3D[] ControlPoints {
			get { return _controlPoints; }
		}

		public Point3D EvaluateDeBoor(double u) {
			// The first and last knot return the end control points directly, without running the
			// scheme.
			if (u == _knots[0]) {
				return _controlPoints[0];
			}
			if (u == _knots[_controlPoints.Length + _degree]) {
				return _controlPoints[_controlPoints.Length - 1];
			}

			int multiplicity;
			int knotIndex = BSplineUtilD.GetKnotIndex(u, _knots, _degree, out multiplicity);
			// If u is already a knot repeated Degree times or more, m is clamped to 0 and the
			// control point at knotIndex - Degree is returned unchanged.
			int m = _degree - multiplicity;
			if (m < 0) {
				m = 0;
			}
			Point3D[] v = new Point3D[_degree + 1];
			for (int k = 0; k <= m; k++) {
				v[k] = _controlPoints[knotIndex - _degree + k];
			}

			// Example: with degree 3 and multiplicity 0, three rounds update 3, 2 and 1 entries,
			// leaving the result in v[0].
			for (int j = 1; j <= m; j++) {
				for (int k = 0; k <= m - j; k++) {
					int i = k + knotIndex;
					int offset = i - _degree + j;
					double alpha = (u - _knots[offset]) / (_knots[i + 1] - _knots[offset]);
					v[k] = Point3D.GetWeighted(v[k + 1], v[k], alpha);
				}
			}

			return v[0];
		}

		/// <summary>
		/// Split the curve into two curves at the specified position u. Returns false if the curve
		/// would not be split.
		/// </summary>
		public bool Split(double u, out BSplineCurve3DLL splitCurve1, out BSplineCurve3DLL splitCurve2) {
			// Only a u strictly inside the knot range splits the curve, so m here never needs the
			// clamp used in EvaluateDeBoor.
			if (u <= _knots[0] || u >= _knots[_controlPoints.Length + _degree]) {
				splitCurve1 = null;
				splitCurve2 = null;
				return false;
			}

			int multiplicity;
			int knotIndex = BSplineUtilD.GetKnotIndex(u, _knots, _degree, out multiplicity);
			int m = _degree - multiplicity;
			Point3D[] v = new Point3D[_degree + 1];
			for (int i = 0; i <= m; i++) {
				v[i] = _controlPoints[knotIndex - _degree + i];
			}

			// Construct new knots for curve 1 and 2.
			double[] knots1 = new double[knotIndex + m + 2];
			// Example: with degree 3, multiplicity 0 and knotIndex k, knots1 gets k+5 entries: the
			// first k+1 knots, then u four times. That leaves k+1 control points.
			Point3D[] ctrlPnts1 = new Point3D[knots1.Length - _degree - 1];
			for (int i = 0; i < knots1.Length - m - 1; i++) {
				knots1[i] = _knots[i];
			}
			for (int i = 0; i < m + 1; i++) {
				knots1[i + knots1.Length - m - 1] = u;
			}

			double[] knots2 = new double[_knots.Length - knotIndex + _degree];
			Point3D[] ctrlPnts2 = new Point3D[knots2.Length - _degree - 1];
			for (int i = 0; i < m + 1; i++) {
				knots2[i] = u;
			}
			// This starts past the copies of u already in the knots, so knots2 fills exactly.
			int index = knotIndex - multiplicity + 1;
			for (int i = m + 1; i < knots2.Length; i++) {
				knots2[i] = _knots[index];
				index++;
			}

			// Copy over original control points for curve 1.
			for (int i = 0; i < ctrlPnts1.Length - m; i++) {
				ctrlPnts1[i] = _controlPoints[i];
			}

			// Copy over original control points for curve 2.
			for (int i = ctrlPnts2.Length - 1; i >= m; i--) {
				ctrlPnts2[i] = _controlPoints[knotIndex - _degree + i];
			}

			// Compute the new control points at the split position.
			for (int j = 1; j <= m; j++) {
				for (int k = 0; k <= m - j; k++) {
					int i = k + knotIndex;
					int offset = i - _degree + j;
					double alpha = (u - _knots[offset]) / (_knots[i + 1] - _knots[offset]);
					v[k] = Point3D.GetWeighted(v[k + 1], v[k], alpha);
				}

				// End of the control points of curve 1 modified.
				ctrlPnts1[ctrlPnts1.Length - m + j - 1] = v[0];
				// Control points of curve 2 modified at the beginning.
				ctrlPnts2[m - j] = v[m - j];
			}

			splitCurve1 = new BSplineCurve3DLL(_degree, knots1, ctrlPnts1);
			splitCurve2 = new BSplineCurve3DLL(_degree, knots2, ctrlPnts2);
			
			return true;
		}
	}
}

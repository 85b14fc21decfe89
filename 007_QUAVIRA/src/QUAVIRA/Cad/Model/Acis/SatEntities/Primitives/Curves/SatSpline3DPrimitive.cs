/*
 * Reads a 3D B-spline from its SAT layout into a SplineCurve3D, writes it back, and adds fit
 * points of it to a loop approximation. ReadFields checks the knot table, derives the
 * control-point count from the multiplicities, expands the compressed knots into a full knot
 * vector and builds the curve. It keeps the raw coefs and mults for WriteFields. A null spline
 * leaves splineCurve null, and both WriteFields and AddToApproxmation treat that as the null case.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Support;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves
{
	/// <summary>
	/// A 3D spline primitive.
	/// </summary>
	public class SatSpline3DPrimitive : SatCurvePrimitive
	{
        private BSplineCloseType.BSplineCloseTypeEnum close;
        private SplineCurve3D splineCurve;
        /// <summary>
        /// These are the distinct knot values and multiplicities as read. WriteFields writes the
        /// knot table from them rather than from splineCurve, so they must stay consistent with the
        /// curve's knot vector.
        /// </summary>
        private double[] coefs;
        private int[] mults;

        public override string GetTag(int version)
        {
            return "";
        }

        internal override void ReadFields(SatReaderBase reader)
        {
            BSplineType.BSplineTypeEnum type = BSplineType.ReadBSplineType(reader);
            if (type == BSplineType.BSplineTypeEnum.NullBSpline)
            {
                return;
            }
            int degree = reader.ReadInt();
            close = BSplineCloseType.ReadCloseType(reader);
            int knotCount = reader.ReadInt();
            if (degree < 0 || knotCount < 0)
            {
                throw new SatFormatException("Invalid spline degree or knot count");
            }
            List<double> coefList = new List<double>();
            List<int> multList = new List<int>();
            // Upper bound on the expanded knot count, checked after every knot so that an
            // oversized multiplicity fails before the knot array is allocated; for example, 3
            // knots at degree 3 allow at most 11.
            long maxKnotCount = (long)knotCount * degree + 2;
            long totalKnotCount = 0;
            for (int i = 0; i < knotCount; i++)
            {
                double coef = reader.ReadDouble();
                coefList.Add(coef);
                int mult = reader.ReadInt();
                if (mult < 0)
                {
                    throw new SatFormatException("Invalid spline knot multiplicity");
                }
                multList.Add(mult);
                totalKnotCount += mult;
                // End knots count one more than their stored multiplicity, matching the expansion
                // loop below.
                if (i == 0 || i == knotCount - 1)
                {
                    ++totalKnotCount;
                }
                if (totalKnotCount > maxKnotCount || totalKnotCount > int.MaxValue)
                {
                    throw new SatFormatException("Invalid spline knot multiplicity");
                }
            }
            coefs = coefList.ToArray();
            mults = multList.ToArray();
            // For example, degree 3 with multiplicities 3, 1, 3 gives 4 + 1 + 4 = 9 knots and 9 -
            // 3 - 1 = 5 control points.
            long controlPointCount = totalKnotCount - degree - 1;
            if (controlPointCount < 0)
            {
                throw new SatFormatException("Invalid spline control point count");
            }
            List<Point3D> pointList = new List<Point3D>();
            List<double> weightList = new List<double>();
            for (long i = 0; i < controlPointCount; i++)
            {
                pointList.Add(SatPointCodec.ReadPoint(reader));
                if (type == BSplineType.BSplineTypeEnum.RationalBSpline)
                {
                    weightList.Add(reader.ReadDouble());
                }
            }
            Point3D[] controlPoints = pointList.ToArray();
            double[] weights = type == BSplineType.BSplineTypeEnum.RationalBSpline
                ? weightList.ToArray()
                : new double[controlPoints.Length];
            double[] knots = new double[(int)totalKnotCount];
            int knotIndex = 0;
            // Repeats each distinct knot by its multiplicity, plus one more at both ends. For
            // coefs a, b, c with multiplicities 3, 1, 3 this gives a, a, a, a, b, c, c, c, c,
            // filling exactly totalKnotCount slots.
            for (int i = 0; i < knotCount; i++)
            {
                int mult = mults[i];
                if (i == 0 || i == knotCount - 1)
                {
                    ++mult;
                }
                for (int j = 0; j < mult; j++)
                {
                    knots[knotIndex++] = coefs[i];
                }
            }
            // Only rational splines pass weights to the curve.
            if (type == BSplineType.BSplineTypeEnum.RationalBSpline)
            {
                splineCurve = new SplineCurve3D(degree, knots, controlPoints, weights);
            }
            else
            {
                splineCurve = new SplineCurve3D(degree, knots, controlPoints);
            }
        }

        internal override void WriteFields(SatWriterBase writer)
        {
            if (splineCurve == null)
            {
                BSplineType.WriteBSplineType(writer, BSplineType.BSplineTypeEnum.NullBSpline);
                return;
            }
            // The type that was read is not stored; rational or non-rational is chosen by whether
            // the curve's Weights is null.
            if (splineCurve.Weights == null)
            {
                BSplineType.WriteBSplineType(writer, BSplineType.BSplineTypeEnum.NonRationalBSpline);
            }
            else
            {
                BSplineType.WriteBSplineType(writer, BSplineType.BSplineTypeEnum.RationalBSpline);
            }
            // The degree comes from the curve, but the knot count comes from coefs.Length.
            int degree = splineCurve.KnotInfo.Degree;
            writer.WriteInt(degree);
            BSplineCloseType.WriteCloseType(writer, close);
            int knotCount = coefs.Length;
            writer.WriteInt(knotCount);
            writer.WriteNewLine();
            for (int i = 0; i < knotCount; i++)
            {
                writer.WriteDouble(coefs[i]);
                writer.WriteInt(mults[i]);
                if ((i + 1) % 5 == 0)
                {
                    writer.WriteNewLine();
                }
            }
            if (knotCount % 5 != 0)
            {
                writer.WriteNewLine();
            }
            for (int i = 0; i < splineCurve.ControlPoints.Length; i++)
            {
                writer.WriteDouble(splineCurve.ControlPoints[i].X);
                writer.WriteDouble(splineCurve.ControlPoints[i].Y);
                writer.WriteDouble(splineCurve.ControlPoints[i].Z);
                if (splineCurve.Weights != null)
                {
                    writer.WriteDouble(splineCurve.Weights[i]);
                }
                writer.WriteNewLine();
            }
        }

        public override void AddToApproxmation(SatLoop loop, SatCurve curve, SatCoedge coedge, ApproximatedCurve approximation, Accuracy accuracy)
        {
            if (splineCurve == null)
            {
                return;
            }
            double deviation;
            // With relative accuracy, the diagonal length of the control polygon's bounding box is
            // passed to GetEpsilon to get the tolerance; absolute accuracy uses Epsilon directly.
            if (!accuracy.Absolute)
            {
                Bounds3D bounds = splineCurve.ControlPolygonBounds;
                deviation = accuracy.GetEpsilon(bounds.Delta.GetLength());
            }
            else
            {
                deviation = accuracy.Epsilon;
            }
            Point3D[] points = splineCurve.CreateFitPoints(deviation, 0.01);
            // Points are added reversed when exactly one of the curve's and the coedge's reversal
            // flags is set; when both are set, they cancel.
            approximation.AddPoints (points, curve.Reversed ^ coedge.DirectionReversed);
        }
    }
}

/*
 * Reads and writes a 2D B-spline stored as a type, degree, closure, knot table and control points,
 * with one weight per point for rational splines. ReadFields checks counts as it reads and derives
 * the control-point count from the knot multiplicities. WriteFields writes the stored arrays back
 * in the same layout. A null spline carries only its type, and every other field stays unset.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Support;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves
{
    /// <summary>
    /// A 2D spline primitive.
    /// </summary>
    public class SatSpline2DPrimitive : SatCurvePrimitive
    {
        private BSplineCloseType.BSplineCloseTypeEnum close;
        private BSplineType.BSplineTypeEnum type;
        private int degree;
        private int knotCount;
        private double[] coefs;
        private int[] mults;
        private Point2D[] controlPoints;
        private double[] weights;

        public override string GetTag(int version)
        {
            return "";
        }

        public BSplineType.BSplineTypeEnum Type { get { return type; } set { type = value; } }

        internal override void ReadFields(SatReaderBase reader)
        {
            type = BSplineType.ReadBSplineType(reader);
            if (type == BSplineType.BSplineTypeEnum.NullBSpline)
            {
                // A null spline stops after its type, and WriteFields returns at the same point,
                // so the unset arrays are never used.
                return;
            }
            degree = reader.ReadInt();
            close = BSplineCloseType.ReadCloseType(reader);
            knotCount = reader.ReadInt();
            if (degree < 0 || knotCount < 0)
            {
                throw new SatFormatException("Invalid spline degree or knot count");
            }
            List<double> coefList = new List<double>();
            List<int> multList = new List<int>();
            // Kept as a long so that a sum of many large multiplicities cannot overflow int before
            // the range check below.
            long totalCount = 0;
            for (int i = 0; i < knotCount; i++)
            {
                coefList.Add(reader.ReadDouble());
                int mult = reader.ReadInt();
                if (mult < 0)
                {
                    throw new SatFormatException("Invalid spline knot multiplicity");
                }
                multList.Add(mult);
                totalCount += mult;
                // The first and last knots each count one more than their stored multiplicity.
                if (i == 0 || i == knotCount - 1)
                {
                    ++totalCount;
                }
            }
            coefs = coefList.ToArray();
            mults = multList.ToArray();
            // Example: degree 3 with multiplicities 3, 1, 3 gives totalCount 4 + 1 + 4 = 9, so 9 -
            // 3 - 1 = 5 control points. A negative result, or one above int.MaxValue, is rejected.
            long controlPointCount = totalCount - degree - 1;
            if (controlPointCount < 0 || controlPointCount > int.MaxValue)
            {
                throw new SatFormatException("Invalid spline control point count");
            }
            List<Point2D> pointList = new List<Point2D>();
            List<double> weightList = new List<double>();
            for (long i = 0; i < controlPointCount; i++)
            {
                Point2D point = new Point2D();
                point.X = reader.ReadDouble();
                point.Y = reader.ReadDouble();
                pointList.Add(point);
                // Rational splines place one weight after each point's X and Y; weights is
                // assigned only for rational splines.
                if (type == BSplineType.BSplineTypeEnum.RationalBSpline)
                {
                    weightList.Add(reader.ReadDouble());
                }
            }
            controlPoints = pointList.ToArray();
            if (type == BSplineType.BSplineTypeEnum.RationalBSpline)
            {
                weights = weightList.ToArray();
            }
        }

        internal override void WriteFields(SatWriterBase writer)
        {
            BSplineType.WriteBSplineType(writer, type);
            if (type == BSplineType.BSplineTypeEnum.NullBSpline)
            {
                return;
            }
            writer.WriteInt(degree);
            BSplineCloseType.WriteCloseType(writer, close);
            writer.WriteInt(knotCount);
            // Knot pairs are written five to a line. The newline after the loop closes a partial
            // last line, so seven knots break after the fifth and the seventh, while zero knots
            // add no extra line.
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
            for (int i = 0; i < controlPoints.Length; i++)
            {
                writer.WriteDouble(controlPoints[i].X);
                writer.WriteDouble(controlPoints[i].Y);
                if (type == BSplineType.BSplineTypeEnum.RationalBSpline)
                {
                    writer.WriteDouble(weights[i]);
                }
                writer.WriteNewLine();
            }
        }
    }
}

/*
 * Reads and writes an ACIS spline surface, in this order: type, two degrees, rationality (rational
 * only), close and singularity types per direction, knot counts, knot value and multiplicity pairs
 * for U then V, and finally the control points. The knot multiplicities and degrees determine how
 * many control points are read, and every count is checked for being negative or overflowing. A
 * null spline stops right after its type on both read and write. WriteData emits the fields in the
 * same order that ReadData consumes them.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Support;
using QUAVIRA.Math;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces
{
	/// <summary>
	/// Represents an ACIS spline surface.
	/// </summary>
	public class SatSplineSurface3DPrimitive : ISatEntity
	{
		private BSplineType.BSplineTypeEnum splineType;
		private BSplineRationalityType.BSplineRationalityTypeEnum splineRationalityType;
		private BSplineCloseType.BSplineCloseTypeEnum closeTypeU;
		private BSplineCloseType.BSplineCloseTypeEnum closeTypeV;
		private BSplineSingularityType.BSplineSingularityTypeEnum singularityTypeU;
		private BSplineSingularityType.BSplineSingularityTypeEnum singularityTypeV;
		/// <summary>
		/// Each knot array runs parallel to its multiplicity array, and the two always have the
		/// same length after a read.
		/// </summary>
		private double[] knotValuesU;
		private double[] knotValuesV;
		private int[] knotMultiplicitiesU;
		private int[] knotMultiplicitiesV;
		/// <summary>
		/// The control point grid is stored flat in file order; the weights are filled only for
		/// rational splines and share the points' indices.
		/// </summary>
		private Point3D[] controlPoints;
		private double[] controlPointWeights;
		private int degU;
		private int degV;

		void ISatEntity.ReadFrom(SatReaderBase reader)
		{
			ReadData(reader);
		}

		void ISatEntity.WriteTo(SatWriterBase writer)
		{
			WriteData(writer);
		}

		internal void ReadData(SatReaderBase reader)
		{
			splineType = BSplineType.ReadBSplineType(reader);
			// For a null spline nothing more is read, so every other field keeps its prior value.
			if (splineType == BSplineType.BSplineTypeEnum.NullBSpline)
				return;

			degU = reader.ReadInt();
			degV = reader.ReadInt();

			if (splineType == BSplineType.BSplineTypeEnum.RationalBSpline)
				splineRationalityType = BSplineRationalityType.ReadRationalityType(reader);
			closeTypeU = BSplineCloseType.ReadCloseType(reader);
			closeTypeV = BSplineCloseType.ReadCloseType(reader);
			singularityTypeU = BSplineSingularityType.ReadSingularityType(reader);
			singularityTypeV = BSplineSingularityType.ReadSingularityType(reader);
			// ReadCount rejects negative values before they are used as loop bounds.
			int knotValueCountU = ReadCount(reader);
			int knotValueCountV = ReadCount(reader);

			// Per direction, the control count is 2 plus the sum of the multiplicities, minus
			// (degree + 1). With degU 3 and two knots of multiplicity 4: 2 + 8 - 4 = 6 control
			// points in U.
			int controlCountU = 2; // Minimal value.
			int controlCountV = 2; // Minimal value.
			List<double> valuesU = new List<double>();
			List<int> multiplicitiesU = new List<int>();
			for (int i = 0; i < knotValueCountU; i++)
			{
				valuesU.Add(reader.ReadDouble());
				int multiplicity = ReadCount(reader);
				multiplicitiesU.Add(multiplicity);
				// checked makes an overflowing sum throw OverflowException instead of wrapping to
				// a small or negative count.
				controlCountU = checked(controlCountU + multiplicity);
			}
			knotValuesU = valuesU.ToArray();
			knotMultiplicitiesU = multiplicitiesU.ToArray();
			List<double> valuesV = new List<double>();
			List<int> multiplicitiesV = new List<int>();
			for (int i = 0; i < knotValueCountV; i++)
			{
				valuesV.Add(reader.ReadDouble());
				int multiplicity = ReadCount(reader);
				multiplicitiesV.Add(multiplicity);
				controlCountV = checked(controlCountV + multiplicity);
			}
			knotValuesV = valuesV.ToArray();
			knotMultiplicitiesV = multiplicitiesV.ToArray();

			controlCountU = checked(controlCountU - (degU + 1));
			controlCountV = checked(controlCountV - (degV + 1));
			// A count that goes negative after subtracting the degree means the knots are too few
			// for the degree, and this is reported as SatFormatException.
			if (controlCountU < 0 || controlCountV < 0)
				throw new SatFormatException("Invalid control point count: " + controlCountU + " x " + controlCountV);

			// The U by V product is checked as well, so a huge grid throws instead of wrapping.
			int controlPointCount = checked(controlCountU * controlCountV);
			List<Point3D> points = new List<Point3D>();
			// In rational files each point is followed directly by its weight, so points and
			// weights must be read interleaved.
			if (splineType == BSplineType.BSplineTypeEnum.RationalBSpline)
			{
				List<double> weights = new List<double>();
				for (int i = 0; i < controlPointCount; i++)
				{
					points.Add(SatPointCodec.ReadPoint(reader));
					weights.Add(reader.ReadDouble());
				}
				controlPointWeights = weights.ToArray();
			}
			else
				for (int i = 0; i < controlPointCount; i++)
					points.Add(SatPointCodec.ReadPoint(reader));
			controlPoints = points.ToArray();
		}

		private static int ReadCount(SatReaderBase reader)
		{
			int count = reader.ReadInt();
			if (count < 0)
				throw new SatFormatException("Negative count: " + count);
			return count;
		}

		internal void WriteData(SatWriterBase writer)
		{
			BSplineType.WriteBSplineType(writer, splineType);
			if (splineType == BSplineType.BSplineTypeEnum.NullBSpline)
				return;
			// Both degrees share a line, and a newline ends it.
			writer.WriteInt(degU);
			writer.WriteInt(degV);
			writer.WriteNewLine();
			if (splineType == BSplineType.BSplineTypeEnum.RationalBSpline)
				BSplineRationalityType.WriteRationalityType(writer, splineRationalityType);

			writer.WriteIdentifier(BSplineCloseType.BSplineCloseTypeEnumValues, (int)closeTypeU);
			writer.WriteIdentifier(BSplineCloseType.BSplineCloseTypeEnumValues, (int)closeTypeV);
			writer.WriteIdentifier(BSplineSingularityType.BSplineSingularityTypeEnumValues, (int)singularityTypeU);
			writer.WriteIdentifier(BSplineSingularityType.BSplineSingularityTypeEnumValues, (int)singularityTypeV);
			writer.WriteInt(knotValuesU.Length);
			writer.WriteInt(knotValuesV.Length);
			for (int i = 0; i < knotValuesU.Length; i++)
			{
				writer.WriteDouble(knotValuesU[i]);
				writer.WriteInt(knotMultiplicitiesU[i]);
				// A newline follows every fifth knot pair.
				if ((i + 1) % 5 == 0)
					writer.WriteNewLine();
			}
			// The closing newline is skipped when the count is a multiple of 5. For example, 7
			// knots break after the 5th and the 7th, while 10 knots break after the 5th and 10th
			// only. Zero knots write no line.
			if (knotValuesU.Length % 5 != 0)
				writer.WriteNewLine();
			for (int i = 0; i < knotValuesV.Length; i++)
			{
				writer.WriteDouble(knotValuesV[i]);
				writer.WriteInt(knotMultiplicitiesV[i]);
				if ((i + 1) % 5 == 0)
					writer.WriteNewLine();
			}
			if (knotValuesV.Length % 5 != 0)
				writer.WriteNewLine();

			// Writes each weight right after its point, mirroring the interleaved read;
			// controlPointWeights must be at least as long as controlPoints.
			if (splineType == BSplineType.BSplineTypeEnum.RationalBSpline)
				for (int i = 0; i < controlPoints.Length; i++)
				{
					writer.WriteDouble(controlPoints[i].X);
					writer.WriteDouble(controlPoints[i].Y);
					writer.WriteDouble(controlPoints[i].Z);
					writer.WriteDouble(controlPointWeights[i]);
					writer.WriteNewLine();
				}
			else
				for (int i = 0; i < controlPoints.Length; i++)
				{
					writer.WriteDouble(controlPoints[i].X);
					writer.WriteDouble(controlPoints[i].Y);
					writer.WriteDouble(controlPoints[i].Z);
					writer.WriteNewLine();
				}
		}
	}
}

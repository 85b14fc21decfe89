/*
 * Reads and writes a net spline surface record: a list of v-curves, a list of u-curves, then one
 * pair of cross parameters for every u/v combination. After those come version-gated pair values,
 * a flag, one vector per crossing and four law definitions, and the shared approximation data ends
 * the record. ReadContent and WriteContent walk the fields in the same order behind the same
 * version checks, so a change to one must be mirrored in the other. ReadCount guards both curve
 * counts before any array is built.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Law;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.SkinSupport;
using QUAVIRA.Math;
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces;

public class SatNetSplineSurfacePrimitive : SatSubSurfacePrimitive
{
	private SatNetSplineUCurve[] uCurves;

	private SatNetSplineVCurve[] vCurves;

	/// <summary>
	/// Both cross parameter arrays hold uCurves.Length * vCurves.Length entries with the v index
	/// varying fastest. Entry j + i * vCount belongs to u-curve i and v-curve j.
	/// </summary>
	private double[] secondCrossParameters;

	private double[] firstCrossParameters;

	private SatLawDefinition firstLaw;

	private SatLawDefinition secondLaw;

	private SatLawDefinition thirdLaw;

	private SatLawDefinition fourthLaw;

	/// <summary>
	/// Holds twice the smaller of the two curve counts. For 3 v-curves and 2 u-curves that is
	/// min(3, 2) * 2 = 4 values, written two per line.
	/// </summary>
	private double[] pairValues;

	private int netFlag;

	private Vector3D[] intersectionVectors;

	public const string TagName = "net_spl_sur";

	public const string OldTagName = "netsur";

	public override string GetTag(int version)
	{
		return "net_spl_sur";
	}

	internal override void ReadContent(SatReaderBase reader)
	{
		// The v-curve list comes before the u-curve list in the stream, so num is the v count and
		// num2 the u count throughout both methods.
		int num = ReadCount(reader);
		List<SatNetSplineVCurve> vCurveList = new List<SatNetSplineVCurve>();
		for (int i = 0; i < num; i++)
		{
			SatNetSplineVCurve vCurve = new SatNetSplineVCurve();
			vCurve.ReadBody(reader);
			vCurveList.Add(vCurve);
		}
		vCurves = vCurveList.ToArray();
		int num2 = ReadCount(reader);
		List<SatNetSplineUCurve> uCurveList = new List<SatNetSplineUCurve>();
		for (int i = 0; i < num2; i++)
		{
			SatNetSplineUCurve uCurve = new SatNetSplineUCurve();
			uCurve.ReadBody(reader);
			uCurveList.Add(uCurve);
		}
		uCurves = uCurveList.ToArray();
		// checked makes an oversized product throw OverflowException instead of wrapping to a
		// wrong loop bound. With 3 v-curves and 2 u-curves, six parameter pairs follow.
		int crossCount = checked(num2 * num);
		List<double> firstList = new List<double>();
		List<double> secondList = new List<double>();
		for (int i = 0; i < crossCount; i++)
		{
			// Each crossing stores its two parameters interleaved, so they are split into two
			// parallel arrays at the same index.
			firstList.Add(reader.ReadDouble());
			secondList.Add(reader.ReadDouble());
		}
		firstCrossParameters = firstList.ToArray();
		secondCrossParameters = secondList.ToArray();
		if (reader.Version >= AcisFormat.AcisVersion212_0_Gate69)
		{
			int num3 = ((num < num2) ? num : num2) * 2;
			pairValues = new double[num3];
			for (int i = 0; i < num3; i++)
			{
				pairValues[i] = reader.ReadDouble();
			}
			netFlag = reader.ReadInt();
			List<Vector3D> vectorList = new List<Vector3D>();
			for (int i = 0; i < crossCount; i++)
			{
				vectorList.Add(reader.ReadVector());
			}
			intersectionVectors = vectorList.ToArray();
		}
		// The laws follow the crossing data even though their version gate is the older one; the
		// writer keeps this same order.
		if (reader.Version >= AcisFormat.AcisVersion7_0_Gate64)
		{
			firstLaw = new SatLawDefinition();
			firstLaw.ReadFrom(reader);
			secondLaw = new SatLawDefinition();
			secondLaw.ReadFrom(reader);
			thirdLaw = new SatLawDefinition();
			thirdLaw.ReadFrom(reader);
			fourthLaw = new SatLawDefinition();
			fourthLaw.ReadFrom(reader);
		}
		// For this type the approximation data is read unconditionally, after all net fields.
		ReadApproximation(reader);
	}

	internal override void WriteContent(SatWriterBase writer)
	{
		int num = vCurves.Length;
		int num2 = uCurves.Length;
		writer.WriteInt(num);
		writer.WriteNewLine();
		for (int i = 0; i < num; i++)
		{
			vCurves[i].Write(writer);
		}
		writer.WriteInt(num2);
		writer.WriteNewLine();
		for (int i = 0; i < num2; i++)
		{
			uCurves[i].Write(writer);
			writer.WriteNewLine();
		}
		// An outer loop over u-curves with an inner loop over v-curves reproduces the flat order
		// in which ReadContent filled the arrays.
		for (int i = 0; i < num2; i++)
		{
			for (int j = 0; j < num; j++)
			{
				writer.WriteDouble(firstCrossParameters[j + i * num]);
				writer.WriteDouble(secondCrossParameters[j + i * num]);
				writer.WriteNewLine();
			}
		}
		if (writer.Version >= AcisFormat.AcisVersion212_0_Gate69)
		{
			int i = ((num < num2) ? num : num2) * 2;
			for (int j = 0; j < i; j++)
			{
				writer.WriteDouble(pairValues[j]);
				// A line break follows every second value (j = 1, 3, ...), so each pair sits on
				// its own line.
				if ((j + 1) % 2 == 0)
				{
					writer.WriteNewLine();
				}
			}
			writer.WriteInt(netFlag);
			writer.WriteNewLine();
			for (int j = 0; j < num2 * num; j++)
			{
				writer.WriteVector(intersectionVectors[j]);
				writer.WriteNewLine();
			}
		}
		if (writer.Version >= AcisFormat.AcisVersion7_0_Gate64)
		{
			firstLaw.WriteTo(writer);
			secondLaw.WriteTo(writer);
			thirdLaw.WriteTo(writer);
			fourthLaw.WriteTo(writer);
		}
		WriteApproximation(writer);
	}

	/// <summary>
	/// Returns a fixed value and does not consult the reader.
	/// </summary>
	internal override int ReadSpecialIndex(SatReaderBase reader)
	{
		return 20900;
	}

	private static int ReadCount(SatReaderBase reader)
	{
		int count = reader.ReadInt();
		// A count of zero is accepted and yields an empty array. Only negative counts are
		// rejected, before they can reach a loop bound or the cross-count product.
		if (count < 0)
		{
			throw new FormatException("Negative curve count in net spline surface.");
		}
		return count;
	}
}

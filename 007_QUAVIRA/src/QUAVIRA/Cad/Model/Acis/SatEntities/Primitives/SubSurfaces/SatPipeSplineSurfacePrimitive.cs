/*
 * Reads and writes a pipe spline surface: a radius and spine curve held in tube base class fields,
 * a second curve and a parameter interval, followed by version-dependent trailing data. From
 * version 5.0 the shared approximation data follows. Between 3.0 and 5.0 two discontinuity records
 * are stored instead, and earlier files carry neither.
 */
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Support;
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces;

public class SatPipeSplineSurfacePrimitive : SatTubeSplineSurfacePrimitive
{
	private BasicSatInterval parameterInterval;

	private SatCurvePrimitive secondCurve;

	private ToggleOptions.ToggleOption01 option;

	public const string TagName = "pipe_spl_sur";

	public const string OldTagName = "pipesur";

	public override string GetTag(int version)
	{
		// Any version of 21200 or higher gets the long tag; any lower version gets the short older
		// tag.
		if (version >= 21200)
		{
			return "pipe_spl_sur";
		}
		return "pipesur";
	}

	internal override void ReadContent(SatReaderBase reader)
	{
		radius = reader.ReadDouble();
		curve = SatCurvePrimitive.ReadCurve(reader);
		secondCurve = SatCurvePrimitive.ReadCurve(reader);
		parameterInterval = new BasicSatInterval(reader);
		if (AcisFormat.AcisVersion5_0_Gate48 > reader.Version)
		{
			if (AcisFormat.AcisVersion3_0_Gate36 <= reader.Version)
			{
				discontinuityInfoU = new SatDiscontinuity(reader);
				discontinuityInfoV = new SatDiscontinuity(reader);
			}
		}
		else
		{
			ReadApproximation(reader);
		}
	}

	internal override void WriteContent(SatWriterBase writer)
	{
		writer.WriteDouble(radius);
		writer.WriteNewLine();
		SatCurvePrimitive.WriteCurve(writer, curve);
		writer.WriteNewLine();
		SatCurvePrimitive.WriteCurve(writer, secondCurve);
		writer.WriteNewLine();
		parameterInterval.WriteInterval(writer);
		if (AcisFormat.AcisVersion5_0_Gate48 > writer.Version)
		{
			if (AcisFormat.AcisVersion3_0_Gate36 <= writer.Version)
			{
				discontinuityInfoU.WriteValues(writer);
				discontinuityInfoV.WriteValues(writer);
			}
		}
		else
		{
			WriteApproximation(writer);
		}
	}

	internal override int ReadSpecialIndex(SatReaderBase reader)
	{
		return 20900;
	}
}

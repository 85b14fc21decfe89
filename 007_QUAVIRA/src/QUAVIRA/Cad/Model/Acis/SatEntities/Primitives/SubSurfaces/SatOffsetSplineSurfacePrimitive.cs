/*
 * Reads and writes an offset spline surface: a nested base surface, the offset distance and a
 * series of toggle options whose presence depends on the file version. Files before version 5.0
 * store explicit u and v parameter intervals in place of the approximation data, which appears
 * only from 5.0 on. Options that older files lack are set to false on read and omitted on write,
 * so the two methods stay aligned field by field.
 */
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Support;
using QUAVIRA.Math;
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces;

public class SatOffsetSplineSurfacePrimitive : SatSubSurfacePrimitive
{
	private QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces.SatSurfacePrimitive baseSurface;

	private double offsetDistance;

	private BasicSatInterval uInterval;

	private BasicSatInterval vInterval;

	private ToggleOptions.ToggleOption03 firstOption;

	private ToggleOptions.ToggleOption03 secondOption;

	private long flags;

	private ToggleOptions.ToggleOption01 thirdOption;

	private ToggleOptions.ToggleOption01 fourthOption;

	public const string TagName = "off_spl_sur";

	public const string OldTagName = "offsur";

	public override string GetTag(int tagVersion)
	{
		return "off_spl_sur";
	}

	internal override void ReadContent(SatReaderBase reader)
	{
		baseSurface = QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces.SatSurfacePrimitive.ReadSurface(reader);
		offsetDistance = reader.ReadDouble();
		// Files older than 5.0 carry the parameter ranges as four raw doubles: u start and end,
		// then v start and end.
		if (reader.Version < AcisFormat.AcisVersion5_0_Gate48)
		{
			double a = reader.ReadDouble();
			double b = reader.ReadDouble();
			uInterval = new BasicSatInterval(a, b);
			a = reader.ReadDouble();
			b = reader.ReadDouble();
			vInterval = new BasicSatInterval(a, b);
		}
		firstOption = new ToggleOptions.ToggleOption03(reader);
		if (reader.Version >= AcisFormat.AcisVersion2_2_Gate35)
		{
			secondOption = new ToggleOptions.ToggleOption03(reader);
		}
		else
		{
			// Files older than 2.2 do not store this option, so it gets a defined value of false.
			secondOption = new ToggleOptions.ToggleOption03(false);
		}
		if (reader.Version >= AcisFormat.AcisVersion215_0_Gate71)
		{
			thirdOption = new ToggleOptions.ToggleOption01(reader);
		}
		else
		{
			thirdOption = new ToggleOptions.ToggleOption01(false);
		}
		if (reader.Version >= AcisFormat.AcisVersion216_0_Gate72)
		{
			fourthOption = new ToggleOptions.ToggleOption01(reader);
		}
		else
		{
			fourthOption = new ToggleOptions.ToggleOption01(false);
		}
		if (reader.Version >= AcisFormat.AcisVersion5_0_Gate48)
		{
			ReadApproximation(reader);
		}
	}

	internal override void WriteContent(SatWriterBase writer)
	{
		// The record body starts on a new line, ahead of the nested base surface.
		writer.WriteNewLine();
		QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces.SatSurfacePrimitive.WriteSurface(writer, baseSurface);
		writer.WriteNewLine();
		writer.WriteDouble(offsetDistance);
		writer.WriteNewLine();
		// Mirrors the read side: the four interval bounds are emitted only for output older than
		// 5.0, in the same u-then-v order.
		if (writer.Version < AcisFormat.AcisVersion5_0_Gate48)
		{
			writer.WriteDouble(uInterval.Start);
			writer.WriteDouble(uInterval.End);
			writer.WriteDouble(vInterval.Start);
			writer.WriteDouble(vInterval.End);
		}
		writer.WriteSymbol(firstOption);
		if (writer.Version >= AcisFormat.AcisVersion2_2_Gate35)
		{
			writer.WriteSymbol(secondOption);
		}
		if (writer.Version >= AcisFormat.AcisVersion215_0_Gate71)
		{
			writer.WriteSymbol(thirdOption);
		}
		if (writer.Version >= AcisFormat.AcisVersion216_0_Gate72)
		{
			writer.WriteSymbol(fourthOption);
		}
		if (writer.Version >= AcisFormat.AcisVersion5_0_Gate48)
		{
			WriteApproximation(writer);
		}
	}

	internal override int ReadSpecialIndex(SatReaderBase reader)
	{
		return 20900;
	}
}

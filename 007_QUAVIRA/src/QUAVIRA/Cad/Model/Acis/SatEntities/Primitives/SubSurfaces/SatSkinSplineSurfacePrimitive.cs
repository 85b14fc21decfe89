/*
 * Reads and writes a skin spline surface: three toggle options from version 2.2, a counted list of
 * net curves, a counted list of extra curves from version 4.0, and then the base sub-surface
 * content. Both directions follow the same order and the same version tests. ReadCount checks each
 * count and rejects negative values before any list is built.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.SkinSupport;
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces;

public class SatSkinSplineSurfacePrimitive : SatSubSurfacePrimitive
{
	private ToggleOptions.ToggleOption24 firstOption;

	private ToggleOptions.ToggleOption25 secondOption;

	private ToggleOptions.ToggleOption26 thirdOption;

	private SatSkinSurfaceNetCurve[] netCurves;

	private SatCurvePrimitive[] extraCurves;

	public const string TagName = "skin_spl_sur";

	public const string OldTagName = "skinsur";

	public override string GetTag(int version)
	{
		return "skin_spl_sur";
	}

	internal override void ReadContent(SatReaderBase reader)
	{
		// Files older than 2.2 store no options, so on read the three option fields keep their
		// default values.
		if (AcisFormat.AcisVersion2_2_Gate32 <= reader.Version)
		{
			firstOption = new ToggleOptions.ToggleOption24(reader);
			secondOption = new ToggleOptions.ToggleOption25(reader);
			thirdOption = new ToggleOptions.ToggleOption26(reader);
		}
		int num = ReadCount(reader);
		List<SatSkinSurfaceNetCurve> netCurveList = new List<SatSkinSurfaceNetCurve>();
		for (int i = 0; i < num; i++)
		{
			SatSkinSurfaceNetCurve netCurve = new SatSkinSurfaceNetCurve();
			netCurve.ReadBody(reader);
			netCurveList.Add(netCurve);
		}
		netCurves = netCurveList.ToArray();
		// The extra curve list exists only from version 4.0; below that version extraCurves stays
		// null and is written as an empty list.
		if (AcisFormat.AcisVersion4_0_Gate42 <= reader.Version)
		{
			num = ReadCount(reader);
			List<SatCurvePrimitive> extraCurveList = new List<SatCurvePrimitive>();
			for (int i = 0; i < num; i++)
			{
				extraCurveList.Add(SatCurvePrimitive.ReadCurve(reader));
			}
			extraCurves = extraCurveList.ToArray();
		}
		// The inherited content is read last, after both curve lists, which matches where
		// WriteContent emits it.
		base.ReadContent(reader);
	}

	internal override void WriteContent(SatWriterBase writer)
	{
		if (AcisFormat.AcisVersion2_2_Gate32 <= writer.Version)
		{
			writer.WriteSymbol(firstOption);
			writer.WriteSymbol(secondOption);
			writer.WriteSymbol(thirdOption);
		}
		int num = netCurves.Length;
		writer.WriteInt(num);
		writer.WriteNewLine();
		for (int i = 0; i < num; i++)
		{
			netCurves[i].Write(writer);
			writer.WriteNewLine();
		}
		if (AcisFormat.AcisVersion4_0_Gate42 <= writer.Version)
		{
			num = extraCurves?.Length ?? 0;
			writer.WriteInt(num);
			writer.WriteNewLine();
			for (int i = 0; i < num; i++)
			{
				SatCurvePrimitive.WriteCurve(writer, extraCurves[i]);
			}
		}
		base.WriteContent(writer);
	}

	internal override int ReadSpecialIndex(SatReaderBase reader)
	{
		return 20900;
	}

	private static int ReadCount(SatReaderBase reader)
	{
		int count = reader.ReadInt();
		// A count of zero passes and yields an empty array. A negative count would otherwise turn
		// into a silent empty loop, so it is rejected with FormatException.
		if (count < 0)
		{
			throw new FormatException("Negative curve count in skin spline surface.");
		}
		return count;
	}
}

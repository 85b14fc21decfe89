/*
 * Extends the edge taper surface record with a sine and cosine pair from version 3.0 and a ruled
 * type integer from 6.0, both appended after the base fields.
 */
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces;

public class SatRuledTaperSplineSurfacePrimitive : SatEdgeTaperSplineSurfacePrimitive
{
	private int ruledType;

	public const string TagName = "ruled_tpr_spl_sur";

	public const string OldTagName = "ruledtapersur";

	public override string GetTag(int version)
	{
		return "ruled_tpr_spl_sur";
	}

	internal override void ReadContent(SatReaderBase reader)
	{
		// The base fields come first in the stream, so the extra values must be read after them
		// and written at the same point.
		base.ReadContent(reader);
		if (reader.Version >= AcisFormat.AcisVersion3_0_Gate38)
		{
			sinValue = reader.ReadDouble();
			cosValue = reader.ReadDouble();
			if (reader.Version >= AcisFormat.AcisVersion6_0_Gate55)
			{
				ruledType = reader.ReadInt();
			}
		}
	}

	internal override void WriteContent(SatWriterBase writer)
	{
		base.WriteContent(writer);
		if (writer.Version >= AcisFormat.AcisVersion3_0_Gate38)
		{
			writer.WriteDouble(sinValue);
			writer.WriteDouble(cosValue);
			if (writer.Version >= AcisFormat.AcisVersion6_0_Gate55)
			{
				writer.WriteInt(ruledType);
			}
		}
	}
}

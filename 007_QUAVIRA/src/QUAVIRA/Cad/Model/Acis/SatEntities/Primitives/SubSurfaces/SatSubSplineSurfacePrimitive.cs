/*
 * Reads and writes a restricted part of another surface: a u range and a v range, followed by the
 * nested surface they restrict. The tag depends on the output version. The binary-format read hook
 * and the flag write hook are overridden with empty bodies, so this type reads and writes nothing
 * through them.
 */
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces;

public class SatSubSplineSurfacePrimitive : SatSubSurfacePrimitive
{
	private BasicSatInterval uRange;

	private BasicSatInterval vRange;

	protected QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces.SatSurfacePrimitive subSurface;

	public const string TagName = "sub_spl_sur";

	public const string OldTagName = "subsur";

	internal override int ReadSpecialIndex(SatReaderBase reader)
	{
		return 20900;
	}

	public override string GetTag(int version)
	{
		// Versions at or above AcisVersion212_0_Gate69 get the long tag; anything older gets the
		// short tag.
		if (version >= AcisFormat.AcisVersion212_0_Gate69)
		{
			return "sub_spl_sur";
		}
		return "subsur";
	}

	internal override void ReadContent(SatReaderBase reader)
	{
		uRange = new BasicSatInterval(reader);
		vRange = new BasicSatInterval(reader);
		subSurface = QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces.SatSurfacePrimitive.ReadSurface(reader);
	}

	internal override void WriteContent(SatWriterBase writer)
	{
		uRange.WriteInterval(writer);
		vRange.WriteInterval(writer);
		QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces.SatSurfacePrimitive.WriteSurface(writer, subSurface);
	}

	internal override void ReadContentBinaryFormat(SatReaderBase reader)
	{
	}

	internal override void WriteFlag(SatWriterBase writer)
	{
	}
}

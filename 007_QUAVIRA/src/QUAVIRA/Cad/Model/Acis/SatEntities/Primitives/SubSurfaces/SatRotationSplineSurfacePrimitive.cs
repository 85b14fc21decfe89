/*
 * Reads and writes a surface of revolution record: a profile curve, an axis origin point and an
 * axis direction vector. Files older than 5.0 then store explicit u and v intervals in the
 * inherited interval fields, plus discontinuity records from 3.0 on. Version 5.0 and later store
 * the approximation data instead.
 */
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Support;
using QUAVIRA.Math;
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces;

public class SatRotationSplineSurfacePrimitive : SatSubSurfacePrimitive
{
	private SatCurvePrimitive profileCurve;

	private Point3D axisOrigin;

	private Vector3D axisDirection;

	public const string TagName = "rot_spl_sur";

	public const string OldTagName = "rotsur";

	public override string GetTag(int version)
	{
		return "rot_spl_sur";
	}

	internal override void ReadContent(SatReaderBase reader)
	{
		profileCurve = SatCurvePrimitive.ReadCurve(reader);
		axisOrigin = reader.ReadPoint();
		axisDirection = reader.ReadVector();
		// The 5.0 boundary splits the format. The writer uses the same test, so both sides agree
		// on whether intervals or approximation data follow the axis.
		if (reader.Version < AcisFormat.AcisVersion5_0_Gate48)
		{
			intervalInUDirection = new BasicSatInterval(reader);
			intervalInVDirection = new BasicSatInterval(reader);
			if (reader.Version >= AcisFormat.AcisVersion3_0_Gate36)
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
		writer.WriteNewLine();
		SatCurvePrimitive.WriteCurve(writer, profileCurve);
		writer.WriteNewLine();
		writer.WritePosition(axisOrigin);
		writer.WriteVector(axisDirection);
		writer.WriteNewLine();
		if (writer.Version < AcisFormat.AcisVersion5_0_Gate48)
		{
			intervalInUDirection.WriteInterval(writer);
			intervalInVDirection.WriteInterval(writer);
			if (writer.Version >= AcisFormat.AcisVersion3_0_Gate36)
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

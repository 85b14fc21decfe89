using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Support;
using QUAVIRA.Math;


namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces
{
	/// <summary>
	/// Summary spline surface primitive.
	/// </summary>
	public class SatSummarySplineSurfacePrimitive : SatSubSurfacePrimitive
	{
		/// <summary>
		/// Sat tag name.
		/// </summary>
		public const string TagName = "sum_spl_sur";
		/// <summary>
		/// Previous sat tag name.
		/// </summary>
		public const string OldTagName = "sumsur";

		/// <summary>
		/// Curve in the U direction.
		/// </summary>
		protected SatCurvePrimitive curveInUDirection;
		/// <summary>
		/// Curve in the V direction.
		/// </summary>
		protected SatCurvePrimitive curveInVDirection;
		/// <summary>
		/// Point.
		/// </summary>
		protected Point3D point;

		/// <summary>
		/// Gets the tag that appears in the sat file.
		/// </summary>
		/// <param name="version">Format version.</param>
		/// <returns>The tag name.</returns>
		public override string GetTag(int version)
		{
            // Always the current tag, whatever the version. The old tag is only recognised when
            // reading.
            return TagName;
		}

		internal override void ReadContent(SatReaderBase reader)
		{
			// This override replaces the base ReadContent, so for newer files the approximation
			// data is read explicitly at the end.
			curveInUDirection = SatCurvePrimitive.ReadCurve(reader);
			curveInVDirection = SatCurvePrimitive.ReadCurve(reader);
			point = reader.ReadPoint();
			// Older files store the bounds and discontinuities directly, with no approximation
			// level or nested spline.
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
		/// <summary>
		/// Must mirror ReadContent field for field and under the same version checks, or the file
		/// cannot be read back.
		/// </summary>
		internal override void WriteContent(SatWriterBase writer)
		{
			writer.WriteNewLine();
			SatCurvePrimitive.WriteCurve(writer, curveInUDirection);
			writer.WriteNewLine();
			SatCurvePrimitive.WriteCurve(writer, curveInVDirection);
			writer.WriteNewLine();
			writer.WritePosition(point);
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
			// No index is stored in files older than TypeIndexVersion, so a fixed value is
			// returned and nothing is consumed from the reader.
			return 20900;
		}
	}
}

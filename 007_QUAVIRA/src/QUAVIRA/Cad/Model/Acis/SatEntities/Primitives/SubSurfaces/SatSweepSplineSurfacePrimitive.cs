/*
 * Reads and writes the record body of a sweep spline surface as a fixed sequence of fields.
 * ReadContent fills the private fields in stream order and WriteContent emits them in the same
 * order, so the two methods must change together. Some fields exist only for certain format
 * versions, and the same version checks guard both directions. The base class handles the rest of
 * the record after these fields.
 */
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Law;
using QUAVIRA.Math;


namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces
{
	/// <summary>
	/// Sweep spline surface primitive.
	/// </summary>
	public class SatSweepSplineSurfacePrimitive : SatSubSurfacePrimitive
	{
		/// <summary>
		/// Sat tag name.
		/// </summary>
		public const string TagName = "sweep_spl_sur";
		/// <summary>
		/// Previous sat tag name.
		/// </summary>
		public const string OldTagName = "sweepsur";

		/// <summary>
		/// Gets the tag that appears in the sat file.
		/// </summary>
		/// <param name="version">Format version.</param>
		/// <returns>The tag name.</returns>
		public override string GetTag(int version)
		{
            return TagName;
		}

		/// <summary>
		/// Fields are read strictly in stream order, so adding, removing or reordering any read
		/// without matching WriteContent breaks round-tripping.
		/// </summary>
		internal override void ReadContent(SatReaderBase reader)
		{
			firstOption = new ToggleOptions.ToggleOption21(reader);
			profileCurve = SatCurvePrimitive.ReadCurve(reader);
			pathCurve = SatCurvePrimitive.ReadCurve(reader);
			secondOption = new ToggleOptions.ToggleOption21(reader);
			normal = reader.ReadVector();
			// Older versions carry no skew direction, so skewDirection keeps its default value
			// when reading them.
			if (reader.Version >= AcisFormat.TypeIndexVersion)
			{
				skewDirection = reader.ReadVector();
			}
			point = reader.ReadPoint();
			referencePoint = reader.ReadVector();
			normalEvaluation = reader.ReadVector();
			skewVector = reader.ReadVector();
			// Only versions before 5.0 gate 48 store scaling and skewness; for newer versions both
			// stay at their default values.
			if (reader.Version < AcisFormat.AcisVersion5_0_Gate48)
			{
				scaling = reader.ReadDouble();
				skewness = reader.ReadDouble();
			}
			minEdgeBlend = reader.ReadDouble();
			maxEdgeBlend = reader.ReadDouble();
			firstParameter = reader.ReadDouble();
			secondParameter = reader.ReadDouble();
			// The laws are read into existing instances, which is why the law fields are created
			// at declaration.
			if (reader.Version >= AcisFormat.AcisVersion2_2_Gate34)
			{
				law1.ReadFrom(reader);
				law2.ReadFrom(reader);
				law3.ReadFrom(reader);
			}

			// The base part follows this class's fields in the stream, so calling it earlier would
			// misalign every later read.
			base.ReadContent(reader);
		}
		internal override void WriteContent(SatWriterBase writer)
		{
			// Mirrors ReadContent field by field with the same version gates; the newlines only
			// shape the layout.
			writer.WriteSymbol(firstOption);
			writer.WriteNewLine();
			SatCurvePrimitive.WriteCurve(writer, profileCurve);
			writer.WriteNewLine();
			SatCurvePrimitive.WriteCurve(writer, pathCurve);
			writer.WriteNewLine();
			writer.WriteSymbol(secondOption);
			writer.WriteNewLine();
			writer.WriteVector(normal);
			writer.WriteNewLine();
			if (writer.Version >= AcisFormat.TypeIndexVersion)
			{
				writer.WriteVector(skewDirection);
				writer.WriteNewLine();
			}
			writer.WritePosition(point);
			writer.WriteNewLine();
			writer.WriteVector(referencePoint);
			writer.WriteNewLine();
			writer.WriteVector(normalEvaluation);
			writer.WriteNewLine();
			writer.WriteVector(skewVector);
			writer.WriteNewLine();
			if (writer.Version < AcisFormat.AcisVersion5_0_Gate48)
			{
				writer.WriteDouble(scaling);
				writer.WriteDouble(skewness);
			}
			writer.WriteDouble(minEdgeBlend);
			writer.WriteDouble(maxEdgeBlend);
			writer.WriteNewLine();
			writer.WriteDouble(firstParameter);
			writer.WriteDouble(secondParameter);
			if (writer.Version >= AcisFormat.AcisVersion2_2_Gate34)
			{
				law1.WriteTo(writer);
				law2.WriteTo(writer);
				law3.WriteTo(writer);
			}

			base.WriteContent(writer);
		}
		internal override int ReadSpecialIndex(SatReaderBase reader)
		{
			return 20900;
		}

		private ToggleOptions.ToggleOption21 firstOption;
		private SatCurvePrimitive profileCurve;
		private SatCurvePrimitive pathCurve;
		private ToggleOptions.ToggleOption21 secondOption;
		private Vector3D normal;
		private Vector3D skewDirection;
		private Point3D point;
		private Vector3D referencePoint;
		private Vector3D normalEvaluation;
		private Vector3D skewVector;
		private double scaling;
		private double skewness;
		private double minEdgeBlend;
		private double maxEdgeBlend;
		private double firstParameter;
		private double secondParameter;
		/// <summary>
		/// With versions before 2.2 gate 34, these instances are neither read nor written and stay
		/// freshly constructed.
		/// </summary>
		private SatLawDefinition law1 = new SatLawDefinition();
		private SatLawDefinition law2 = new SatLawDefinition();
		private SatLawDefinition law3 = new SatLawDefinition();
	}
}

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

		internal override void ReadContent(SatReaderBase reader)
		{
			firstOption = new ToggleOptions.ToggleOption21(reader);
			profileCurve = SatCurvePrimitive.Create(reader);
			pathCurve = SatCurvePrimitive.Create(reader);
			secondOption = new ToggleOptions.ToggleOption21(reader);
			normal = reader.ReadVector3DWithoutSpaceZip();
			if (reader.CurrentFormatVersion >= AcisFormat.TypeIndexVersion)
			{
				skewDirection = reader.ReadVector3DWithoutSpaceZip();
			}
			point = reader.ReadPoint3DWithoutSpaceZip();
			referencePoint = reader.ReadVector3DWithoutSpaceZip();
			normalEvaluation = reader.ReadVector3DWithoutSpaceZip();
			skewVector = reader.ReadVector3DWithoutSpaceZip();
			if (reader.CurrentFormatVersion < AcisFormat.AcisVersion5_0_Gate48)
			{
				scaling = reader.ReadDouble();
				skewness = reader.ReadDouble();
			}
			minEdgeBlend = reader.ReadDouble();
			maxEdgeBlend = reader.ReadDouble();
			firstParameter = reader.ReadDouble();
			secondParameter = reader.ReadDouble();
			if (reader.CurrentFormatVersion >= AcisFormat.AcisVersion2_2_Gate34)
			{
				law1.ReadFrom(reader);
				law2.ReadFrom(reader);
				law3.ReadFrom(reader);
			}

			base.ReadContent(reader);
		}
		internal override void WriteContent(SatWriter writer)
		{
			writer.WriteFlag(firstOption);
			writer.WriteEntryTerminator();
			SatCurvePrimitive.Write(writer, profileCurve);
			writer.WriteEntryTerminator();
			SatCurvePrimitive.Write(writer, pathCurve);
			writer.WriteEntryTerminator();
			writer.WriteFlag(secondOption);
			writer.WriteEntryTerminator();
			writer.WriteVector3DWithoutSpaceZip(normal);
			writer.WriteEntryTerminator();
			if (writer.FormatVersion >= AcisFormat.TypeIndexVersion)
			{
				writer.WriteVector3DWithoutSpaceZip(skewDirection);
				writer.WriteEntryTerminator();
			}
			writer.WritePoint3DWithoutSpaceZip(point);
			writer.WriteEntryTerminator();
			writer.WriteVector3DWithoutSpaceZip(referencePoint);
			writer.WriteEntryTerminator();
			writer.WriteVector3DWithoutSpaceZip(normalEvaluation);
			writer.WriteEntryTerminator();
			writer.WriteVector3DWithoutSpaceZip(skewVector);
			writer.WriteEntryTerminator();
			if (writer.FormatVersion < AcisFormat.AcisVersion5_0_Gate48)
			{
				writer.WriteDouble(scaling);
				writer.WriteDouble(skewness);
			}
			writer.WriteDouble(minEdgeBlend);
			writer.WriteDouble(maxEdgeBlend);
			writer.WriteEntryTerminator();
			writer.WriteDouble(firstParameter);
			writer.WriteDouble(secondParameter);
			if (writer.FormatVersion >= AcisFormat.AcisVersion2_2_Gate34)
			{
				law1.WriteContentTextFormatCore(writer);
				law2.WriteContentTextFormatCore(writer);
				law3.WriteContentTextFormatCore(writer);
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
		private SatLawDefinition law1 = new SatLawDefinition();
		private SatLawDefinition law2 = new SatLawDefinition();
		private SatLawDefinition law3 = new SatLawDefinition();
	}
}

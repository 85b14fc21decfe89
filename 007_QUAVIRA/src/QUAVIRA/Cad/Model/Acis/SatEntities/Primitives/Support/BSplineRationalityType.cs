using QUAVIRA.Text;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Support
{
	/// <summary>
	/// ACIS BSpline rationality types.
	/// </summary>
	public abstract class BSplineRationalityType
	{
		#region BSplineRationalityTypeEnum enum

		/// <summary>
		/// BSpline rationality types used when reading and writing ACIS .sat files.
		/// </summary>
		public enum BSplineRationalityTypeEnum
		{
			///<summary>Rational U and V.</summary>
			RationalInUV,
			///<summary>Rational U, non-rational V.</summary>
			RationalInU,
			///<summary>Non-rational U, rational V.</summary>
			RationalInV
		}

		#endregion

		/// <summary>
		/// Rationality type values as written to a .sat file.
		/// </summary>
		public static readonly string[] BSplineRationalityTypeEnumValues = new string[]
			{"both", "rational_u", "rational_v"};


		/// <summary>
		/// There is no version switch here: rationality is always a plain string compared exactly.
		/// An unknown string throws. The writer looks up the table by enum value, so table order
		/// and enum order must stay aligned, or a value would be read back as a different one.
		/// </summary>
		internal static BSplineRationalityTypeEnum ReadRationalityType(SatReaderBase reader)
		{
			string rationalityType = reader.ReadString();
			if (rationalityType == BSplineRationalityTypeEnumValues[0])
				return BSplineRationalityTypeEnum.RationalInUV;
			else if (rationalityType == BSplineRationalityTypeEnumValues[1])
				return BSplineRationalityTypeEnum.RationalInU;
			else if (rationalityType == BSplineRationalityTypeEnumValues[2])
				return BSplineRationalityTypeEnum.RationalInV;
			else
				throw new SatFormatException("Unknown BSPline rationality type string: " + rationalityType);
		}

		/// <summary>
		/// Any value outside the three defined members, such as an arbitrary int cast to the enum,
		/// throws before anything is written. This keeps the table lookup within its three entries.
		/// </summary>
		internal static void WriteRationalityType(SatWriterBase writer, BSplineRationalityTypeEnum type)
		{
			string closeType;
			if (type == BSplineRationalityTypeEnum.RationalInUV)
				closeType = BSplineRationalityTypeEnumValues[(int)BSplineRationalityTypeEnum.RationalInUV];
			else if (type == BSplineRationalityTypeEnum.RationalInU)
				closeType = BSplineRationalityTypeEnumValues[(int)BSplineRationalityTypeEnum.RationalInU];
			else if (type == BSplineRationalityTypeEnum.RationalInV)
				closeType = BSplineRationalityTypeEnumValues[(int)BSplineRationalityTypeEnum.RationalInV];
			else
				throw new SatFormatException("Unknown BSpline rationality type: ");
			writer.WriteString(closeType);
		}
	}
}

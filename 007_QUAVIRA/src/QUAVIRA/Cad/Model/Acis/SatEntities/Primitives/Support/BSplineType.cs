using QUAVIRA.Text;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Support
{
	/// <summary>
	/// ACIS BSpline types.
	/// </summary>
	public abstract class BSplineType
	{
		#region BSplineTypeEnum enum

		/// <summary>
		/// BSpline types used when reading and writing ACIS .sat files.
		/// </summary>
		public enum BSplineTypeEnum
		{
			///<summary>Non-rational BSpline.</summary>
			NonRationalBSpline,
			///<summary>Rational BSpline.</summary>
			RationalBSpline,
			/// <summary>
			/// Null BSplines are indicated via a question mark in the spline type
			/// indicator position.
			/// </summary>
			NullBSpline
		}

		#endregion

		/// <summary>
		/// BSpline type values as written to a .sat file.
		/// </summary>
		public static readonly string[] BSplineTypeEnumValues = new string[]
			{"nubs", "nurbs", "?"};

		/// <summary>
		/// The type is always a plain string, with no version switch. "?" yields NullBSpline, after
		/// which callers read nothing further for the spline. Any other unknown string throws.
		/// </summary>
		internal static BSplineTypeEnum ReadBSplineType(SatReaderBase reader)
		{
			string type = reader.ReadString();
			if (type == BSplineTypeEnumValues[0])
				return BSplineTypeEnum.NonRationalBSpline;
			else if (type == BSplineTypeEnumValues[1])
				return BSplineTypeEnum.RationalBSpline;
			else if (type == BSplineTypeEnumValues[2])
				return BSplineTypeEnum.NullBSpline;
			else
				throw new SatFormatException("Unknown BSPline type string: " + type);
		}

		/// <summary>
		/// The table is indexed by enum value, so its order must match the enum. Values outside the
		/// three members throw before anything is written.
		/// </summary>
		internal static void WriteBSplineType(SatWriterBase writer, BSplineTypeEnum type)
		{
			string splineType;
			if (type == BSplineTypeEnum.NonRationalBSpline)
				splineType = BSplineTypeEnumValues[(int)BSplineTypeEnum.NonRationalBSpline];
			else if (type == BSplineTypeEnum.RationalBSpline)
				splineType = BSplineTypeEnumValues[(int)BSplineTypeEnum.RationalBSpline];
			else if (type == BSplineTypeEnum.NullBSpline)
				splineType = BSplineTypeEnumValues[(int)BSplineTypeEnum.NullBSpline];
			else
				throw new SatFormatException("Unknown BSpline type: ");
			writer.WriteString(splineType);
		}
	}
}

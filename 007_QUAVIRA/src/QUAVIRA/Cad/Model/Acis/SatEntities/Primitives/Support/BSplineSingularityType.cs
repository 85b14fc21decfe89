/*
 * Maps the four BSpline singularity types (none, low, high, both) to and from their .sat text.
 * Files at or below version 1.7 Gate27 hold a plain string that is matched against
 * BSplineSingularityTypeEnumValues. Newer files use the reader's ReadEnum and the writer's
 * WriteIdentifier on the same array. The enum's integer value doubles as the array index, so the
 * array order must match the enum order.
 */
using System;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Support
{
	/// <summary>
	/// ACIS BSpline singularity types.
	/// </summary>
	public abstract class BSplineSingularityType
	{
		#region BSplineSingularityTypeEnum enum

		/// <summary>
		/// BSpline singularity types used when reading and writing ACIS .sat files.
		/// </summary>
		public enum BSplineSingularityTypeEnum
		{
			///<summary>None.</summary>
			None,
			///<summary>Low.</summary>
			Low,
			///<summary>High.</summary>
			High,
			///<summary>Both.</summary>
			Both
		}

		#endregion

		/// <summary>
		/// Singularity values as written to a .sat file.
		/// </summary>
		public static readonly string[] BSplineSingularityTypeEnumValues = new string[]
			{"none", "low", "high", "both"};

		/// <summary>
		/// Old-version example: the string "high" equals element 2 and returns High. Any string not
		/// in the array, including a differently cased one, throws SatFormatException.
		/// </summary>
		internal static BSplineSingularityTypeEnum ReadSingularityType(SatReaderBase reader)
		{
			if (reader.Version <= AcisFormat.AcisVersion1_7_Gate27)
			{
				string singularityType = reader.ReadString();
				if (singularityType == BSplineSingularityTypeEnumValues[0])
					return BSplineSingularityTypeEnum.None;
				else if (singularityType == BSplineSingularityTypeEnumValues[1])
					return BSplineSingularityTypeEnum.Low;
				else if (singularityType == BSplineSingularityTypeEnumValues[2])
					return BSplineSingularityTypeEnum.High;
				else if (singularityType == BSplineSingularityTypeEnumValues[3])
					return BSplineSingularityTypeEnum.Both;
				else
					throw new SatFormatException("Unknown BSPline singularity type string: " + singularityType);
			}
			else
				return (BSplineSingularityTypeEnum)reader.ReadEnum(BSplineSingularityTypeEnumValues);
		}

		/// <summary>
		/// In the old branch, Both is cast to 3 and writes "both". A value outside 0 to 3 throws
		/// there, while the newer branch hands the integer to WriteIdentifier as is.
		/// </summary>
		internal static void WriteSingularityType(SatWriterBase writer, BSplineSingularityTypeEnum type)
		{
			if (writer.Version <= AcisFormat.AcisVersion1_7_Gate27)
			{
				string closeType;
				if (type == BSplineSingularityTypeEnum.None)
					closeType = BSplineSingularityTypeEnumValues[(int)BSplineSingularityTypeEnum.None];
				else if (type == BSplineSingularityTypeEnum.Low)
					closeType = BSplineSingularityTypeEnumValues[(int)BSplineSingularityTypeEnum.Low];
				else if (type == BSplineSingularityTypeEnum.High)
					closeType = BSplineSingularityTypeEnumValues[(int)BSplineSingularityTypeEnum.High];
				else if (type == BSplineSingularityTypeEnum.Both)
					closeType = BSplineSingularityTypeEnumValues[(int)BSplineSingularityTypeEnum.Both];
				else
					throw new SatFormatException("Unknown BSpline singularity type: ");
				// Reached only after one of the four branches has assigned closeType, since the
				// last branch throws instead.
				writer.WriteString(closeType);
			}
			else
				writer.WriteIdentifier(BSplineSingularityTypeEnumValues, (int)type);
		}
	}
}

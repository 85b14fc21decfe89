/*
 * Maps the three BSpline close types to and from their .sat text. For files at or below version
 * 1.7 Gate27, the value is a plain string that is compared against BSplineCloseTypeEnumValues.
 * Later versions go through the reader's ReadEnum and the writer's WriteIdentifier with the same
 * array. Because the enum's integer value indexes that array, the array order must match the enum
 * order.
 */
using System;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Support
{
	/// <summary>
	/// ACIS BSpline close types.
	/// </summary>
	public abstract class BSplineCloseType
	{
		#region BSplineCloseTypeEnum enum

		/// <summary>
		/// BSpline close types used when reading and writing ACIS .sat files.
		/// </summary>
		public enum BSplineCloseTypeEnum
		{
			///<summary>Open.</summary>
			Open,
			///<summary>Closed.</summary>
			Closed,
			///<summary>Periodic.</summary>
			Periodic
		}

		#endregion

		/// <summary>
		/// Close types as written to a .sat file.
		/// </summary>
		public static readonly string[] BSplineCloseTypeEnumValues = new string[]
			{"open", "closed", "periodic"};

		/// <summary>
		/// Comparison is exact and case-sensitive, so "Open" or any other unmatched string in an
		/// old file throws SatFormatException.
		/// </summary>
		internal static BSplineCloseTypeEnum ReadCloseType(SatReaderBase reader)
		{
			if (reader.Version <= AcisFormat.AcisVersion1_7_Gate27)
			{
				string closeType = reader.ReadString();
				if (closeType == BSplineCloseTypeEnumValues[0])
					return BSplineCloseTypeEnum.Open;
				else if (closeType == BSplineCloseTypeEnumValues[1])
					return BSplineCloseTypeEnum.Closed;
				else if (closeType == BSplineCloseTypeEnumValues[2])
					return BSplineCloseTypeEnum.Periodic;
				else
					throw new SatFormatException("Unknown BSPline close type string: " + closeType);
			}
			else
				return (BSplineCloseTypeEnum)reader.ReadEnum(BSplineCloseTypeEnumValues);
		}

		/// <summary>
		/// The int cast indexes the string array. An enum value outside 0 to 2 throws in the
		/// old-version branch, but the newer branch passes the integer to WriteIdentifier without
		/// this check.
		/// </summary>
		internal static void WriteCloseType(SatWriterBase writer, BSplineCloseTypeEnum type)
		{
			if (writer.Version <= AcisFormat.AcisVersion1_7_Gate27)
			{
				string closeType;
				if (type == BSplineCloseTypeEnum.Open)
					closeType = BSplineCloseTypeEnumValues[(int)BSplineCloseTypeEnum.Open];
				else if (type == BSplineCloseTypeEnum.Closed)
					closeType = BSplineCloseTypeEnumValues[(int)BSplineCloseTypeEnum.Closed];
				else if (type == BSplineCloseTypeEnum.Periodic)
					closeType = BSplineCloseTypeEnumValues[(int)BSplineCloseTypeEnum.Periodic];
				else
					throw new SatFormatException("Unknown BSpline close type: ");
				// Only the text is written; no newline follows, so the caller controls line
				// layout.
				writer.WriteString(closeType);
			}
			else
				writer.WriteIdentifier(BSplineCloseTypeEnumValues, (int)type);
		}
	}
}

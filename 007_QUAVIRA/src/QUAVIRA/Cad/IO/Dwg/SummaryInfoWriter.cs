/*
 * Writes the summary fields in a fixed order: eight 16-bit-prefixed strings, the editing time, and
 * the creation and modification times. These are followed by a property count with that many
 * name/value pairs, then two zero 32-bit integers.
 */
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.IO.Dwg;

internal class SummaryInfoWriter
{
	public static void WriteSummaryInfo(DwgBinaryStream stream, SummaryInfo summaryInfo)
	{
		stream.WriteInt16PrefixedString(summaryInfo.Title);
		stream.WriteInt16PrefixedString(summaryInfo.Subject);
		stream.WriteInt16PrefixedString(summaryInfo.Author);
		stream.WriteInt16PrefixedString(summaryInfo.Keywords);
		stream.WriteInt16PrefixedString(summaryInfo.Comments);
		stream.WriteInt16PrefixedString(summaryInfo.LastSavedBy);
		stream.WriteInt16PrefixedString(summaryInfo.RevisionNumber);
		stream.WriteInt16PrefixedString(summaryInfo.HyperLinkBase);
		stream.WriteTimeSpan(summaryInfo.TotalEditingTime);
		stream.WriteDateTime(summaryInfo.CreationDateTime);
		stream.WriteDateTime(summaryInfo.ModifiedDateTime);
		// The count comes before the pairs so a reader knows how many name/value strings follow.
		stream.WriteUInt16((ushort)summaryInfo.Properties.Count);
		foreach (SummaryInfo.Property property in summaryInfo.Properties)
		{
			stream.WriteInt16PrefixedString(property.Name);
			stream.WriteInt16PrefixedString(property.Value);
		}
		stream.WriteInt32(0);
		stream.WriteInt32(0);
	}
}

/*
 * Describes a window of length bytes, starting at offset, within a stream. All three values are
 * fixed at construction and never checked against the stream's size. Dump passes the window to the
 * writer, and ToString shows offset and length.
 */
using System.IO;
using QUAVIRA.Diagnostics;

namespace QUAVIRA.Cad.Model.DataStorage;

internal class StreamSegment : IDumpable
{
	private Stream stream;

	private int offset;

	private int length;

	public Stream Stream => stream;

	public int Offset => offset;

	public int Length => length;

	public StreamSegment(Stream stream, int offset, int length)
	{
		this.stream = stream;
		this.offset = offset;
		this.length = length;
	}

	public void Dump(DumpWriter dumpWriter)
	{
		dumpWriter.WriteField(StringLookup.GetString(41961), offset);
		dumpWriter.WriteField(StringLookup.GetString(41938), length);
		dumpWriter.WriteField(StringLookup.GetString(41947), stream, offset, length);
	}

	public override string ToString()
	{
		return string.Format(StringLookup.GetString(41924), offset, length);
	}
}

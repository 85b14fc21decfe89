/*
 * A dictionary of stream lists keyed by a 64-bit value. AddStream creates each list on first use
 * and then appends, duplicates included.
 */
using System.Collections.Generic;
using System.IO;
using QUAVIRA.Collections.Generic;

namespace QUAVIRA.Cad.Model.DataStorage;

internal class StreamMap : Dictionary<ulong, List<Stream>>
{
	public void AddStream(ulong key, Stream stream)
	{
		if (!TryGetValue(key, out var streams))
		{
			streams = new List<Stream>();
			Add(key, streams);
		}
		streams.Add(stream);
	}
}

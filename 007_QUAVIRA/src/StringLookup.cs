/*
 * Reads length-prefixed strings from an embedded resource of the executing assembly, named by
 * DecodeString(0), into one shared table built once, and returns them by integer id through
 * GetString.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class StringLookup
{
	private sealed class ResourceStringTable
	{
		private static readonly StringDecoder decoder = DecodeString;

		public static readonly ResourceStringTable Instance = new ResourceStringTable();

		private Dictionary<int, string> strings;

		private ResourceStringTable()
		{
			Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(decoder(0));
			long length = stream.Length;
			BinaryReader reader = new BinaryReader(stream);
			strings = new Dictionary<int, string>();
			while (stream.Position < length)
			{
				// The key uses the position before ReadString advances the stream, so the first
				// string, at position 0, gets id (0 + 25) ^ 6391 = 6382.
				strings.Add(((int)stream.Position + 25) ^ 6391, reader.ReadString());
			}
		}

		public string Find(int id)
		{
			// An id not in the table throws KeyNotFoundException.
			return strings[id];
		}
	}

	private delegate string StringDecoder(int id);

	public static string GetString(int id)
	{
		return ResourceStringTable.Instance.Find(id);
	}

	public static string DecodeString(int seed)
	{
		char[] array = "8/:!-".ToCharArray();
		int num = array.Length;
		while ((num = num - 1) >= 0)
		{
			array[num] ^= (char)(87 ^ seed);
		}
		return new string(array);
	}
}

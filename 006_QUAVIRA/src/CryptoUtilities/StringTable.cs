using System.Collections.Generic;
using System.IO;
using System.Reflection;

/// <summary>
/// The library's message strings, kept in a resource of the assembly and looked up by id, as
/// StringLookup does. This build ships no such resource, so the first lookup fails.
/// </summary>
internal static class StringTable
{
	/// <summary>
	/// One resource of strings; StringResources and StringDecoder read theirs through it too.
	/// </summary>
	internal sealed class ResourceStringTable
	{
		private Dictionary<int, string> strings;

		public ResourceStringTable(string resourceName)
		{
			Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
			long length = stream.Length;
			BinaryReader reader = new BinaryReader(stream);
			strings = new Dictionary<int, string>();
			while (stream.Position < length)
			{
				// Each string is keyed by its start offset in the resource.
				strings.Add((int)stream.Position, reader.ReadString());
			}
		}

		public string Find(int id)
		{
			return strings[id];
		}
	}

	/// <summary>
	/// Loaded once, on the first GetString call.
	/// </summary>
	private static readonly ResourceStringTable table = new ResourceStringTable(typeof(StringTable).Name);

	public static string GetString(int id)
	{
		return table.Find(id);
	}
}

using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Licensing.Text
{
	/// <summary>
	/// The library's message strings, kept in a resource of the assembly and looked up by id, as
	/// StringLookup does. This build ships no such resource, so the first lookup fails.
	/// </summary>
	internal static class StringResources
	{
		private sealed class ResourceStringTable
		{
			/// <summary>
			/// Loaded once, on the first LookupString call.
			/// </summary>
			public static readonly ResourceStringTable Instance = new ResourceStringTable();

			private Dictionary<int, string> strings;

			private ResourceStringTable()
			{
				Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(StringResources).Name);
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

		public static string LookupString(int id)
		{
			return ResourceStringTable.Instance.Find(id);
		}
	}
}

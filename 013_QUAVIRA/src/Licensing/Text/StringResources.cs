namespace Licensing.Text
{
	/// <summary>
	/// The licence part's message strings, kept in a resource of the assembly and looked up by id,
	/// as StringLookup does. This build ships no such resource, so the first lookup fails.
	/// </summary>
	internal static class StringResources
	{
		/// <summary>
		/// Loaded once, on the first LookupString call.
		/// </summary>
		private static readonly StringTable.ResourceStringTable table = new StringTable.ResourceStringTable(typeof(StringResources).Name);

		public static string LookupString(int id)
		{
			return table.Find(id);
		}
	}
}

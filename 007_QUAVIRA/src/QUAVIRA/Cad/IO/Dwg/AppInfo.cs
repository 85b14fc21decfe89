namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// What the application info section of a 2004 and later DWG file says about the program that
	/// wrote it: a name, a version, a comment and a product, each text with a 16-byte checksum.
	/// </summary>
	internal class AppInfo
	{
		public uint ClassVersion { get; set; } = 3;

		public string Name { get; set; } = "AppInfoDataList";

		public uint Unknown { get; set; } = 2;

		public byte[] VersionChecksum { get; set; } = new byte[16];

		public string Version { get; set; } = string.Empty;

		public byte[] CommentChecksum { get; set; } = new byte[16];

		public string Comment { get; set; } = string.Empty;

		public byte[] ProductChecksum { get; set; } = new byte[16];

		public string Product { get; set; } = string.Empty;
	}
}

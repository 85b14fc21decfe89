using System;

namespace QUAVIRA.Drawing
{
	/// <summary>
	/// The size and time of last change of a file that a font file loader found.
	/// </summary>
	public class FileInfo
	{
		public FileInfo( DateTime lastWriteTime, long length )
		{
			LastWriteTime = lastWriteTime;
			Length = length;
		}

		public DateTime LastWriteTime { get; }

		/// <summary>
		/// The size in bytes.
		/// </summary>
		public long Length { get; }
	}
}

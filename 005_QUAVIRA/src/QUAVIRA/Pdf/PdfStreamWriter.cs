using System.IO;
using System.Collections.Generic;

namespace QUAVIRA.Pdf
{
	/// <summary>
	/// Counts bytes as they pass so that object offsets can be recorded without seeking the stream.
	/// </summary>
	internal class PdfStreamWriter : IStreamSink
	{
		private readonly Stream fStream;
		private readonly List<ObjectOffsetEntry> fEntries = new List<ObjectOffsetEntry>();
		private long fPosition;


		public PdfStreamWriter(Stream stream)
		{
			this.fStream = stream;
		}



		/// <summary>
		/// Returns the live list; callers add entries to it directly.
		/// </summary>
		public List<ObjectOffsetEntry> Objects
		{
			get { return this.fEntries; }
		}


		/// <summary>
		/// The number of bytes written so far: the offset of the next object.
		/// </summary>
		public long Position
		{
			get { return this.fPosition; }
		}


		public bool UseFilters
		{
			get { return true; }
		}


		public void Write(byte[] buffer, int offset, int count)
		{
			this.fStream.Write(buffer, offset, count);
			// Counts only bytes written through this writer. If the stream already held data,
			// positions are relative to where writing began.
			this.fPosition += count;
		}
	}
}

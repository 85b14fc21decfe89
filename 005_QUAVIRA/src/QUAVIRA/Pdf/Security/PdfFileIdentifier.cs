namespace QUAVIRA.Pdf.Security
{
	/// <summary>
	/// The file identifier of a PDF document (the trailer's ID). Its first part, set when the file
	/// is created, enters the standard security handler's encryption key.
	/// </summary>
	class PdfFileIdentifier
	{
		public PdfFileIdentifier(byte[] createdPart)
		{
			this.createdPart = createdPart;
		}

		public byte[] CreatedPart
		{
			get { return this.createdPart; }
		}

		private readonly byte[] createdPart;
	}
}

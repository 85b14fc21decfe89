namespace QUAVIRA.Pdf
{
	/// <summary>
	/// The PDF null object.
	/// </summary>
	public class PdfNull : IPdfObject
	{
		public static readonly PdfNull Null = new PdfNull();

		private PdfNull()
		{
		}

		public void Write(ExtendedPdfOutput output)
		{
			output.Write("null");
		}
	}
}

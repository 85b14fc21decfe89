namespace QUAVIRA.Pdf
{
	/// <summary>
	/// Writes the text of PDF objects to a stream sink. PDF syntax is 8-bit, so each character is
	/// written as one byte (ISO 8859-1).
	/// </summary>
	public class ExtendedPdfOutput
	{
		private readonly IStreamSink sink;

		internal ExtendedPdfOutput(IStreamSink sink)
		{
			this.sink = sink;
		}

		public void Write(string text)
		{
			byte[] bytes = new byte[text.Length];
			for (int i = 0; i < text.Length; i++)
				bytes[i] = (byte)text[i];
			sink.Write(bytes, 0, bytes.Length);
		}
	}
}

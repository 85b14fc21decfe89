using System.Text;

namespace QUAVIRA.Pdf
{
	/// <summary>
	/// A PDF name object such as /DCTDecode.
	/// </summary>
	public class PdfName : IPdfObject
	{
		private readonly string name;

		public PdfName(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// Characters outside ! to ~, the delimiters and # are written as #xx (hexadecimal).
		/// </summary>
		public void Write(ExtendedPdfOutput output)
		{
			StringBuilder sb = new StringBuilder("/");
			foreach (char c in name)
			{
				if (c < '!' || c > '~' || "#()<>[]{}/%".IndexOf(c) >= 0)
					sb.Append('#').Append(((int)c).ToString("X2"));
				else
					sb.Append(c);
			}
			output.Write(sb.ToString());
		}
	}
}

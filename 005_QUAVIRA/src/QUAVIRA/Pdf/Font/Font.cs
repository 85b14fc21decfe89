namespace QUAVIRA.Pdf.Font
{
	/// <summary>
	/// A font of a PDF document.
	/// </summary>
	internal abstract class Font
	{
		/// <summary>
		/// The PDF font type (the /Subtype of the font dictionary).
		/// </summary>
		public abstract PdfFontTypeEnum Type { get; }
	}
}

using System.Drawing;

namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>
	/// The system font that a font name was found as: its family name and the style it has.
	/// </summary>
	internal class FontDescriptor
	{
		public FontDescriptor( string familyName, FontStyle style )
		{
			FamilyName = familyName;
			Style = style;
		}

		public string FamilyName { get; }

		public FontStyle Style { get; }

		public override string ToString()
		{
			return FamilyName + " " + Style;
		}
	}
}

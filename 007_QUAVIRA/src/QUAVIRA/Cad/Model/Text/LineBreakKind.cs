using QUAVIRA.Cad.IO;

namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>
	/// How the lines of a paragraph are aligned; the values are those of the paragraph alignment
	/// of a multiline text.
	/// </summary>
	internal enum LineBreakKind : short
	{
		None,
		Left,
		Right,
		Centre,
		Justified,
		Distributed,
	}
}

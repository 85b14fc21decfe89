/*
 * Marks characters that have a special meaning in text; each nonzero value is the ASCII code of
 * the character its name gives.
 */
using QUAVIRA.Cad.IO;

namespace QUAVIRA.Cad.Model.Text
{
	internal enum SpecialChar : ushort
	{
		Null,
		Slash = 47,
		Caret = 94,
		Hash = 35,
		Tilde = 126,
	}
}

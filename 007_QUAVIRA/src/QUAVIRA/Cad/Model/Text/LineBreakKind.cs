using QUAVIRA.Cad.IO;

namespace QUAVIRA.Cad.Model.Text
{
	internal enum LineBreakKind : short
	{
		None,
		Soft,
		Hard,
		/// <summary>
		/// Forced is set to 4, so Final is 5 and no member has the value 3.
		/// </summary>
		Forced = 4,
		Final,
	}
}

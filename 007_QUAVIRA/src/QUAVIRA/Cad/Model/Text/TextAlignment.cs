/*
 * Three alignment choices stored as a short; Default is zero, so an unset field of this type reads
 * as Default.
 */
namespace QUAVIRA.Cad.Model.Text
{
	internal enum TextAlignment : short
	{
		Default,
		Leading,
		Trailing,
	}
}

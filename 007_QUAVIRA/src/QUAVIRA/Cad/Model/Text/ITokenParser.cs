/*
 * Reads opening and closing tags from text; the position is passed by ref, so each call can move
 * it.
 */
namespace QUAVIRA.Cad.Model.Text
{
	internal interface ITokenParser
	{
		Pair<string, string> ReadOpenTag(string text, ref int position);
		Pair<string, string> ReadCloseTag(string text, ref int position);
	}
}

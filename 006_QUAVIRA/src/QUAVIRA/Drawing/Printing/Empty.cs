/*
 * Declares a public class with no members, so its instances hold no state.
 */
namespace QUAVIRA.Drawing.Printing
{
	public class Empty { }
}

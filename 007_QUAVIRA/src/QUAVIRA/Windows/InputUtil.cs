using System.Windows.Forms;

namespace QUAVIRA.Windows
{
	/// <summary>
	/// The state of the keyboard's modifier keys.
	/// </summary>
	public static class InputUtil
	{
		/// <summary>
		/// Whether a shift key is held down.
		/// </summary>
		public static bool IsShiftPressed()
		{
			return ( Control.ModifierKeys & Keys.Shift ) != 0;
		}
	}
}

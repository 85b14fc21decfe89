using System;

namespace QUAVIRA.OpenGL.Win
{
	/// <summary>
	/// The constants of a pixel format descriptor.
	/// </summary>
	public static class PFD
	{
		/// <summary>
		/// What a pixel format supports (the values of the PFD_ flags).
		/// </summary>
		[Flags]
		public enum Flags : uint
		{
			/// <summary>
			/// A back buffer that <see cref="RenderingContext.SwapBuffers"/> shows.
			/// </summary>
			DOUBLEBUFFER = 0x1,
			/// <summary>
			/// Drawing to a window.
			/// </summary>
			DRAW_TO_WINDOW = 0x4,
			/// <summary>
			/// Drawing with OpenGL.
			/// </summary>
			SUPPORT_OPENGL = 0x20
		}
	}
}

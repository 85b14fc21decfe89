namespace QUAVIRA.OpenGL.Win
{
	/// <summary>
	/// The pixel format asked of a rendering context. A value type: a copy of
	/// <see cref="RGBA"/> can be changed freely.
	/// </summary>
	public struct PixelFormatDescriptor
	{
		/// <summary>
		/// RGBA pixels drawn with OpenGL.
		/// </summary>
		public static PixelFormatDescriptor RGBA
		{
			get { return new PixelFormatDescriptor { Flags = PFD.Flags.SUPPORT_OPENGL }; }
		}

		/// <summary>
		/// What the format supports.
		/// </summary>
		public PFD.Flags Flags;

		/// <summary>
		/// The bits of the accumulation buffer asked for.
		/// </summary>
		public byte AccumBits;
	}
}

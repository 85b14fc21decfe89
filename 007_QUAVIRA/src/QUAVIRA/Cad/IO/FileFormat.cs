namespace QUAVIRA.Cad.IO
{
	/// <summary>
	/// The file format a drawing is read from or written to.
	/// </summary>
	public enum FileFormat
	{
		/// <summary>
		/// The DXF format, text or binary.
		/// </summary>
		Dxf,
		/// <summary>
		/// The DWG format.
		/// </summary>
		Dwg,
	}
}

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// The data type of a <see cref="DxfValue"/>, as stored in the value's format (group 90).
	/// </summary>
	public enum ValueDataType
	{
		None = 0,
		Int = 1,
		Double = 2,
		String = 4,
		Date = 8,
		Point2D = 16,
		Point3D = 32,
		ObjectHandle = 64,
		Buffer = 128,
		ResultBuffer = 256,
		General = 512
	}
}

namespace QUAVIRA.Cad.IO
{
	/// <summary>
	/// Write behaviour handed to the DXF and DWG writers; the defaults write the model as it is.
	/// </summary>
	public class WriteConfig
	{
	}
}

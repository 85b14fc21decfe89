namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// How a transformation treats what hangs on the transformed entity.
	/// </summary>
	public class TransformConfig
	{
	}
}

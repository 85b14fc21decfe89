namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// Options of an entity transformation (<c>DxfEntity.TransformMe</c>); the defaults transform
	/// the entity as it is.
	/// </summary>
	public class TransformConfig
	{
	}
}

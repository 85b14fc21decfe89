namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// Reads the current object of a DWG object stream; one is registered per object type.
	/// </summary>
	internal delegate void ObjectReader();
}

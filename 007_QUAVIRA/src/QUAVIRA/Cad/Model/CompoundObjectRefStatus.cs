namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// The state of a compound object reference, as a reader left it; the reference keeps and
	/// copies it without looking at it.
	/// </summary>
	public enum CompoundObjectRefStatus
	{
	}
}

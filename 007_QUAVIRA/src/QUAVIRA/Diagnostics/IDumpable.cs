namespace QUAVIRA.Diagnostics
{
	/// <summary>
	/// Something that writes its fields to a <see cref="DumpWriter"/>, to be read by a person.
	/// </summary>
	public interface IDumpable
	{
		void Dump( DumpWriter writer );
	}
}

namespace QUAVIRA.Cad.IO.Dwg.Dwg2007
{
	/// <summary>
	/// One page of a 2007 file section as its section map lists it: the section's page size, the
	/// page's offset in the section's data, the page number (<see cref="ObjectRecord.Offset"/>),
	/// its data size, its stored size and the checksums of its data and of its stored bytes.
	/// </summary>
	internal class ChecksumState : ObjectRecord
	{
		public ulong Word0;
		public ulong Word1;
		public ulong Word2;
		public ulong Word3;
		public ulong Word4;
		public ulong Word5;

		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
}

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// Counts the objects of one kind that a reader or writer met and could not handle.
	/// </summary>
	public class UnsupportedObject
	{
		private string name_;
		private short dwgObjectType_;
		private uint count_;

		public UnsupportedObject()
		{
		}

		public UnsupportedObject( string name )
		{
			name_ = name;
		}

		/// <summary>
		/// The object's DXF name, where known.
		/// </summary>
		public string Name
		{
			get { return name_; }
			set { name_ = value; }
		}

		/// <summary>
		/// The DWG object type number, for objects met in a DWG file.
		/// </summary>
		public short DwgObjectType
		{
			get { return dwgObjectType_; }
			set { dwgObjectType_ = value; }
		}

		/// <summary>
		/// How many objects of this kind were met.
		/// </summary>
		public uint Count
		{
			get { return count_; }
			set { count_ = value; }
		}
	}
}

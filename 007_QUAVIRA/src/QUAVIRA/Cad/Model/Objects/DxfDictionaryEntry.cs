namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// An entry of a <see cref="DxfDictionary"/>: a name and the object stored under it.
	/// </summary>
	public class DxfDictionaryEntry : IDictionaryEntry
	{
		private string name_;
		private DxfObjectReference valueRef_ = DxfObjectReference.Null;
		private bool valueReferenceIsHard_;

		/// <summary>
		/// Initializes an entry without a name or a value.
		/// </summary>
		public DxfDictionaryEntry()
		{
		}

		/// <summary>
		/// Initializes an entry with a name and a value.
		/// </summary>
		public DxfDictionaryEntry( string name, DxfObject value )
		{
			name_ = name;
			Value = value;
		}

		/// <summary>
		/// Gets or sets the name of the entry.
		/// </summary>
		public string Name
		{
			get { return name_; }
			set { name_ = value; }
		}

		/// <summary>
		/// Gets or sets the object stored under the name.
		/// </summary>
		public DxfObject Value
		{
			get { return (DxfObject)valueRef_.Value; }
			set { valueRef_ = DxfObjectReference.GetReference( value ); }
		}

		/// <summary>
		/// Gets or sets whether the dictionary owns the object hard (DXF group code 360).
		/// </summary>
		public bool ValueReferenceIsHard
		{
			get { return valueReferenceIsHard_; }
			set { valueReferenceIsHard_ = value; }
		}

		/// <summary>
		/// Sets the object read for this entry.
		/// </summary>
		internal void SetItem( DxfObject value )
		{
			Value = value;
		}

		/// <summary>
		/// Returns the name.
		/// </summary>
		public override string ToString()
		{
			return name_;
		}
	}
}

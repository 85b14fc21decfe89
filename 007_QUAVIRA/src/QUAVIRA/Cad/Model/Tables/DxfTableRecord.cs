using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// Base class of the named records of the symbol tables (layers, line types, text styles, ...).
	/// </summary>
	public abstract class DxfTableRecord : DxfHandledObject, INamedObject
	{
		private string name_;
		private StandardFlags standardFlags_;

		/// <summary>
		/// Initializes a record without a name.
		/// </summary>
		protected DxfTableRecord()
		{
		}

		/// <summary>
		/// Initializes a record with the specified name.
		/// </summary>
		protected DxfTableRecord( string name )
		{
			name_ = name;
		}

		/// <summary>
		/// Gets or sets the name, the key of the record in its table.
		/// </summary>
		public virtual string Name
		{
			get { return name_; }
			set { name_ = value; }
		}

		/// <summary>
		/// Gets or sets the standard flags (DXF group code 70).
		/// </summary>
		public StandardFlags StandardFlags
		{
			get { return standardFlags_; }
			set { standardFlags_ = value; }
		}

		/// <summary>
		/// Gets or sets whether the record depends on an external reference.
		/// </summary>
		public bool IsExternallyDependent
		{
			get { return ( standardFlags_ & StandardFlags.IsExternallyDependent ) != 0; }
			set { SetFlag( StandardFlags.IsExternallyDependent, value ); }
		}

		/// <summary>
		/// Gets or sets whether the record was referenced when the drawing was last edited.
		/// </summary>
		public bool IsReferenced
		{
			get { return ( standardFlags_ & StandardFlags.IsReferenced ) != 0; }
			set { SetFlag( StandardFlags.IsReferenced, value ); }
		}

		/// <summary>
		/// Sets the name as read from a file.
		/// </summary>
		internal void SetName( string name )
		{
			name_ = name;
		}

		/// <summary>
		/// Copies the name and flags of <paramref name="from"/>.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfTableRecord record = (DxfTableRecord)from;
			name_ = record.name_;
			standardFlags_ = record.standardFlags_;
		}

		/// <summary>
		/// Returns the name.
		/// </summary>
		public override string ToString()
		{
			return name_;
		}

		private void SetFlag( StandardFlags flag, bool value )
		{
			if ( value )
				standardFlags_ |= flag;
			else
				standardFlags_ &= ~flag;
		}
	}
}

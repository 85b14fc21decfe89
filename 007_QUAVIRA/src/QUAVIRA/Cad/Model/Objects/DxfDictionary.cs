using System;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// A dictionary: named entries that point at objects. The root dictionary of a drawing holds
	/// the named object dictionaries (groups, layouts, styles, ...); an extension dictionary holds
	/// the private data of the object it is attached to.
	/// </summary>
	public class DxfDictionary : DxfObject
	{
		private readonly DxfDictionaryEntryCollection entries_;
		private bool hardOwner_;
		private DuplicateRecordCloning duplicateRecordCloning_ = DuplicateRecordCloning.KeepExisting;

		/// <summary>
		/// Initializes an empty dictionary.
		/// </summary>
		public DxfDictionary()
		{
			entries_ = new DxfDictionaryEntryCollection( this );
		}

		/// <summary>
		/// Gets the entries.
		/// </summary>
		public DxfDictionaryEntryCollection Entries
		{
			get { return entries_; }
		}

		/// <summary>
		/// Gets or sets whether the dictionary owns its entries hard (DXF group code 280).
		/// </summary>
		public bool HardOwner
		{
			get { return hardOwner_; }
			set { hardOwner_ = value; }
		}

		/// <summary>
		/// Gets or sets what happens to an entry whose name is taken when records are copied
		/// (DXF group code 281).
		/// </summary>
		public DuplicateRecordCloning DuplicateRecordCloning
		{
			get { return duplicateRecordCloning_; }
			set { duplicateRecordCloning_ = value; }
		}

		/// <summary>
		/// Returns the object of the first entry with the name, or null.
		/// </summary>
		public DxfObject GetValueByName( string name )
		{
			DxfDictionaryEntry entry = entries_.GetFirst( name );
			return entry == null ? null : entry.Value;
		}

		/// <summary>
		/// Returns the name of the first entry that holds the object, or null.
		/// </summary>
		public string GetEntryName( DxfObject value )
		{
			foreach ( DxfDictionaryEntry entry in entries_ )
			{
				if ( entry.Value == value )
					return entry.Name;
			}
			return null;
		}

		/// <summary>
		/// Completes the dictionary once a file is read: the objects of its entries that have no
		/// owner get this dictionary as owner.
		/// </summary>
		internal void CompleteLoad()
		{
			foreach ( DxfDictionaryEntry entry in entries_ )
			{
				if ( entry.Value != null && entry.Value.OwnerObjectSoftReference == null )
					entry.Value.SetOwnerObjectSoftReference( this );
			}
		}

		/// <summary>Returns "DICTIONARY".</summary>
		public override string ObjectType
		{
			get { return "DICTIONARY"; }
		}

		/// <summary>Returns "AcDbDictionary".</summary>
		public override string AcClass
		{
			get { return "AcDbDictionary"; }
		}

		/// <summary>Calls visitor.Visit(this).</summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Returns the clone of this dictionary in <paramref name="cloneContext"/>, creating it if
		/// needed.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfDictionary clone = (DxfDictionary)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfDictionary();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the flags and the entries of <paramref name="from"/>. The objects this dictionary
		/// owns are cloned; the others are resolved as references.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfDictionary dictionary = (DxfDictionary)from;
			hardOwner_ = dictionary.hardOwner_;
			duplicateRecordCloning_ = dictionary.duplicateRecordCloning_;
			entries_.Clear();
			foreach ( DxfDictionaryEntry entry in dictionary.entries_ )
			{
				DxfObject value = entry.Value;
				if ( value != null )
				{
					value = value.OwnerObjectSoftReference == dictionary
						? (DxfObject)cloneContext.Clone( value )
						: (DxfObject)cloneContext.CloneReference( value );
				}
				DxfDictionaryEntry clone = new DxfDictionaryEntry( entry.Name, value );
				clone.ValueReferenceIsHard = entry.ValueReferenceIsHard;
				entries_.Add( clone );
			}
		}

		/// <summary>
		/// Runs the action on this dictionary and on the objects it owns.
		/// </summary>
		protected internal override void ExecuteDeepHelper( Action<IGraphNode> action, ExecutionContext context )
		{
			base.ExecuteDeepHelper( action, context );
			foreach ( DxfDictionaryEntry entry in entries_ )
			{
				if ( entry.Value != null && entry.Value.OwnerObjectSoftReference == this )
					entry.Value.ExecuteDeepInternal( action, context );
			}
		}
	}
}

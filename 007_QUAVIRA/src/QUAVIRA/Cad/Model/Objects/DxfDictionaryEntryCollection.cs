using System;
using System.Collections;
using System.Collections.Generic;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// The entries of a <see cref="DxfDictionary"/>, in their order. Names need not be unique;
	/// the first entry of a name is the one found by name. An object added to the entries of a
	/// dictionary that has no owner yet gets the dictionary as owner.
	/// </summary>
	public class DxfDictionaryEntryCollection : IEnumerable<DxfDictionaryEntry>
	{
		private readonly List<DxfDictionaryEntry> entries_ = new List<DxfDictionaryEntry>();
		private readonly DxfDictionary owner_;

		/// <summary>
		/// Initializes a collection that belongs to no dictionary.
		/// </summary>
		public DxfDictionaryEntryCollection()
		{
		}

		internal DxfDictionaryEntryCollection( DxfDictionary owner )
		{
			owner_ = owner;
		}

		/// <summary>
		/// Gets the number of entries.
		/// </summary>
		public int Count
		{
			get { return entries_.Count; }
		}

		/// <summary>
		/// Gets the entry at the index.
		/// </summary>
		public DxfDictionaryEntry this[int index]
		{
			get { return entries_[index]; }
		}

		/// <summary>
		/// Adds an entry at the end.
		/// </summary>
		public void Add( DxfDictionaryEntry entry )
		{
			entries_.Add( entry );
			TakeOwnership( entry.Value );
		}

		/// <summary>
		/// Adds an entry with the name and the object, and returns it.
		/// </summary>
		public DxfDictionaryEntry Add( string name, DxfObject value )
		{
			DxfDictionaryEntry entry = new DxfDictionaryEntry( name, value );
			Add( entry );
			return entry;
		}

		/// <summary>
		/// Removes every entry with the name (compared ignoring case); returns how many.
		/// </summary>
		public int RemoveAll( string name )
		{
			return entries_.RemoveAll( entry => NameEquals( entry.Name, name ) );
		}

		/// <summary>
		/// Removes all entries.
		/// </summary>
		public void Clear()
		{
			entries_.Clear();
		}

		/// <summary>
		/// Gets whether an entry has the name (compared ignoring case).
		/// </summary>
		public bool Contains( string name )
		{
			return GetFirst( name ) != null;
		}

		/// <summary>
		/// Returns the first entry with the name (compared ignoring case), or null.
		/// </summary>
		public DxfDictionaryEntry GetFirst( string name )
		{
			return entries_.Find( entry => NameEquals( entry.Name, name ) );
		}

		/// <summary>
		/// Enumerates the entries.
		/// </summary>
		public IEnumerator<DxfDictionaryEntry> GetEnumerator()
		{
			return entries_.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return entries_.GetEnumerator();
		}

		private void TakeOwnership( DxfObject value )
		{
			if ( owner_ != null && value != null && value.OwnerObjectSoftReference == null )
			{
				value.SetOwnerObjectSoftReference( owner_ );
			}
		}

		private static bool NameEquals( string a, string b )
		{
			return string.Equals( a, b, StringComparison.OrdinalIgnoreCase );
		}

		/// <summary>
		/// A view of the entries whose values are of type <typeparamref name="T"/>.
		/// </summary>
		public class TypedWrapper<T> : IEnumerable<T> where T : DxfObject
		{
			private readonly DxfDictionaryEntryCollection wrappedEntries_;

			/// <summary>
			/// Initializes the view of the entries.
			/// </summary>
			public TypedWrapper( DxfDictionaryEntryCollection wrappedEntries )
			{
				wrappedEntries_ = wrappedEntries;
			}

			/// <summary>
			/// Enumerates the values of type <typeparamref name="T"/>.
			/// </summary>
			public IEnumerator<T> GetEnumerator()
			{
				foreach ( DxfDictionaryEntry entry in wrappedEntries_ )
				{
					T item = entry.Value as T;
					if ( item != null )
						yield return item;
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}
	}
}

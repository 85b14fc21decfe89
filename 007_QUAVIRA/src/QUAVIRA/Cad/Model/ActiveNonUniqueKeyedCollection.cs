using System.Collections.Generic;
using QUAVIRA.Collections.Generic;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// A list whose items are found by a key that several items may share, such as block names;
	/// a lookup gives the first item with the key. The key is read from the item at each lookup,
	/// so an item renamed after it was added is found under its new name.
	/// </summary>
	public abstract class ActiveNonUniqueKeyedCollection<TKey, TItem> : ActiveList<TItem>
	{
		private readonly IEqualityComparer<TKey> comparer_;

		protected ActiveNonUniqueKeyedCollection()
			: this( EqualityComparer<TKey>.Default )
		{
		}

		protected ActiveNonUniqueKeyedCollection( IEqualityComparer<TKey> comparer )
		{
			comparer_ = comparer;
		}

		/// <summary>
		/// The key of an item.
		/// </summary>
		protected abstract TKey GetKeyForItem( TItem item );

		/// <summary>
		/// The first item with the key; throws when there is none.
		/// </summary>
		public TItem this[TKey key]
		{
			get
			{
				TItem item;
				if ( !TryGetValue( key, out item ) )
				{
					throw new KeyNotFoundException( key == null ? "null" : key.ToString() );
				}
				return item;
			}
		}

		/// <summary>
		/// The keys of the items, in their order; a key that several items share is repeated.
		/// </summary>
		public IEnumerable<TKey> Keys
		{
			get
			{
				foreach ( TItem item in this )
				{
					yield return GetKeyForItem( item );
				}
			}
		}

		/// <summary>
		/// Finds the first item with the key.
		/// </summary>
		public bool TryGetValue( TKey key, out TItem item )
		{
			foreach ( TItem candidate in this )
			{
				if ( candidate != null && comparer_.Equals( GetKeyForItem( candidate ), key ) )
				{
					item = candidate;
					return true;
				}
			}
			item = default( TItem );
			return false;
		}

		/// <summary>
		/// Tells whether an item has the key.
		/// </summary>
		public bool Contains( TKey key )
		{
			TItem item;
			return TryGetValue( key, out item );
		}
	}
}

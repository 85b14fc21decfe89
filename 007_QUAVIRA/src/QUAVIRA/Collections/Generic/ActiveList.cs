using System;
using System.Collections;
using System.Collections.Generic;

namespace QUAVIRA.Collections.Generic
{
	/// <summary>
	/// A list that tells when an item is added, removed or replaced: through its events, and to
	/// derived classes through the On... methods, which raise the events.
	/// </summary>
	public class ActiveList<T> : IList<T>
	{
		private readonly List<T> items_;

		/// <summary>
		/// Raised after an item was added at an index.
		/// </summary>
		public event ItemEventHandler<T> Added;

		/// <summary>
		/// Raised after an item was removed from an index.
		/// </summary>
		public event ItemEventHandler<T> Removed;

		/// <summary>
		/// Raised after the item at an index was replaced.
		/// </summary>
		public event ItemSetEventHandler<T> Set;

		public ActiveList()
		{
			items_ = new List<T>();
		}

		public ActiveList( int capacity )
		{
			items_ = new List<T>( capacity );
		}

		/// <summary>
		/// A list holding the given items; each is announced as added.
		/// </summary>
		public ActiveList( IEnumerable<T> collection )
		{
			items_ = new List<T>();
			AddRange( collection );
		}

		public T this[int index]
		{
			get { return items_[index]; }
			set
			{
				T oldItem = items_[index];
				items_[index] = value;
				OnSet( index, oldItem, value );
			}
		}

		public int Count
		{
			get { return items_.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public void Add( T item )
		{
			items_.Add( item );
			OnAdded( items_.Count - 1, item );
		}

		/// <summary>
		/// Adds the items in order.
		/// </summary>
		public void AddRange( IEnumerable<T> collection )
		{
			foreach ( T item in collection )
			{
				Add( item );
			}
		}

		public void Insert( int index, T item )
		{
			items_.Insert( index, item );
			OnAdded( index, item );
		}

		public bool Remove( T item )
		{
			int index = items_.IndexOf( item );
			if ( index < 0 )
			{
				return false;
			}
			RemoveAt( index );
			return true;
		}

		public void RemoveAt( int index )
		{
			T item = items_[index];
			items_.RemoveAt( index );
			OnRemoved( index, item );
		}

		/// <summary>
		/// Removes every item, last first, announcing each.
		/// </summary>
		public void Clear()
		{
			for ( int i = items_.Count - 1; i >= 0; i-- )
			{
				RemoveAt( i );
			}
		}

		public bool Contains( T item )
		{
			return items_.Contains( item );
		}

		public int IndexOf( T item )
		{
			return items_.IndexOf( item );
		}

		public T[] ToArray()
		{
			return items_.ToArray();
		}

		public void CopyTo( T[] array, int arrayIndex )
		{
			items_.CopyTo( array, arrayIndex );
		}

		public List<T>.Enumerator GetEnumerator()
		{
			return items_.GetEnumerator();
		}

		IEnumerator<T> IEnumerable<T>.GetEnumerator()
		{
			return items_.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items_.GetEnumerator();
		}

		/// <summary>
		/// Called after an item was added; raises <see cref="Added"/>.
		/// </summary>
		protected virtual void OnAdded( int index, T item )
		{
			Added?.Invoke( this, index, item );
		}

		/// <summary>
		/// Called after an item was removed; raises <see cref="Removed"/>.
		/// </summary>
		protected virtual void OnRemoved( int index, T item )
		{
			Removed?.Invoke( this, index, item );
		}

		/// <summary>
		/// Called after an item was replaced; raises <see cref="Set"/>.
		/// </summary>
		protected virtual void OnSet( int index, T oldItem, T newItem )
		{
			Set?.Invoke( this, index, oldItem, newItem );
		}
	}
}

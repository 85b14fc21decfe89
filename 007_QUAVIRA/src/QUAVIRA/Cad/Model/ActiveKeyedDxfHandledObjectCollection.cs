using System.Collections.Generic;
using QUAVIRA.Collections.Generic;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// A keyed collection of handled objects, such as a symbol table, that tells through its
	/// events when an object is added, removed or replaced.
	/// </summary>
	public abstract class ActiveKeyedDxfHandledObjectCollection<TKey, TItem> : KeyedDxfHandledObjectCollection<TKey, TItem>
		where TItem : DxfHandledObject
	{
		/// <summary>
		/// Raised after an object was added at an index.
		/// </summary>
		public event ItemEventHandler<TItem> Added;

		/// <summary>
		/// Raised after an object was removed from an index.
		/// </summary>
		public event ItemEventHandler<TItem> Removed;

		/// <summary>
		/// Raised after the object at an index was replaced.
		/// </summary>
		public event ItemSetEventHandler<TItem> Set;

		protected ActiveKeyedDxfHandledObjectCollection()
		{
		}

		protected ActiveKeyedDxfHandledObjectCollection( IEqualityComparer<TKey> comparer )
			: base( comparer )
		{
		}

		protected override void OnInserted( int index, TItem item )
		{
			Added?.Invoke( this, index, item );
		}

		protected override void OnRemoved( int index, TItem item )
		{
			Removed?.Invoke( this, index, item );
		}

		protected override void OnSet( int index, TItem oldItem, TItem newItem )
		{
			Set?.Invoke( this, index, oldItem, newItem );
		}
	}
}

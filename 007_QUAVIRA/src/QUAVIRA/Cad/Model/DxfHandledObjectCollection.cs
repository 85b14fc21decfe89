using System.Collections.Generic;
using QUAVIRA.Collections.Generic;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// A list of handled objects. When it has an owner, each object added gets that owner.
	/// </summary>
	public class DxfHandledObjectCollection<T> : ActiveList<T> where T : DxfHandledObject
	{
		private readonly DxfObjectReference owner_;

		/// <summary>
		/// An empty collection.
		/// </summary>
		/// <param name="owner">The owner given to the objects added, or null.</param>
		public DxfHandledObjectCollection( DxfObjectReference owner = null )
		{
			owner_ = owner;
		}

		/// <summary>
		/// An empty collection with an initial capacity.
		/// </summary>
		public DxfHandledObjectCollection( int capacity, DxfObjectReference owner = null )
			: base( capacity )
		{
			owner_ = owner;
		}

		/// <summary>
		/// A collection holding the given objects.
		/// </summary>
		public DxfHandledObjectCollection( IEnumerable<T> collection, DxfObjectReference owner = null )
		{
			owner_ = owner;
			AddRange( collection );
		}

		/// <summary>
		/// The reference to the owner of the objects, or null.
		/// </summary>
		public DxfObjectReference Owner
		{
			get { return owner_; }
		}

		protected override void OnAdded( int index, T item )
		{
			SetOwner( item );
			base.OnAdded( index, item );
		}

		protected override void OnSet( int index, T oldItem, T newItem )
		{
			SetOwner( newItem );
			base.OnSet( index, oldItem, newItem );
		}

		private void SetOwner( T item )
		{
			if ( item != null && owner_ != null && owner_.Value != null )
			{
				item.SetOwnerObjectSoftReference( owner_.Value );
			}
		}

		/// <summary>
		/// Adds the object a resolved reference points at, when it is a <typeparamref name="T"/>.
		/// </summary>
		public void AddReference( DxfObjectReference reference )
		{
			T item = reference == null ? null : reference.Value as T;
			if ( item != null )
			{
				Add( item );
			}
		}
	}

	/// <summary>
	/// A list of handled objects that owns them, such as the entities of a block; the model
	/// listens to its events to give added objects their handles.
	/// </summary>
	public class ActiveDxfHandledObjectCollection<T> : DxfHandledObjectCollection<T> where T : DxfHandledObject
	{
		public ActiveDxfHandledObjectCollection( DxfObjectReference owner = null )
			: base( owner )
		{
		}

		public ActiveDxfHandledObjectCollection( int capacity, DxfObjectReference owner = null )
			: base( capacity, owner )
		{
		}

		public ActiveDxfHandledObjectCollection( IEnumerable<T> collection, DxfObjectReference owner = null )
			: base( collection, owner )
		{
		}
	}
}

using System;
using System.Collections.Generic;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;

namespace QUAVIRA.Cad.Model {
	/// <summary>
	/// A typed reference to another DXF handled object.
	/// </summary>
	/// <remarks>
	/// <para>
	/// A typed reference specifies the <see cref="ReferenceType"/> of the reference. The reference type specifies
	/// a owner or pointer reference relationship (<see cref="IsOwnerReferenceType"/>, <see cref="IsPointerReferenceType"/>)
	/// that further indications the type of object that is referenced.
	/// </para>
	/// <para>
	/// DxfObjectTypedReference supports proper cloning, i.e. cloning graphs of <see cref="DxfObject"/> instances.
	/// Another reference instance will cloned as well as everything it refers to, if any of things it refers to
	/// are also being cloned in the same graph traversal. If a DxfObject is encountered during a cloning operation
	/// that was already cloned before by this reference, the new clone will be used to assign the <see cref="Value"/>
	/// property on the new reference being created.
	/// </para>
	/// </remarks>
	public class DxfObjectTypedReference : IGraphCloneable {
		/// <summary>
		/// Call this from deserialization code to set serialized reference type.
		/// </summary>
		/// <param name="referenceType">The serialized reference type.</param>
		internal DxfObjectTypedReference(ReferenceType referenceType) {
			// Used by deserialization before the target is known; the object reference stays null
			// until a resolver sets it.
			_referenceType = referenceType;
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		internal DxfObjectTypedReference() { }

		/// <summary>
		/// Constructor that accepts reference type and referenced object.
		/// </summary>
		/// <param name="referenceType">The reference type of this reference.</param>
		/// <param name="objectReference">The reference.</param>
		public DxfObjectTypedReference(ReferenceType referenceType, DxfObjectReference objectReference) {
			_referenceType = referenceType;
			_objectReference = objectReference;
		}

		/// <summary>
		/// Indicates how a DXF object references another DXF object.
		/// </summary>
		/// <seealso cref="IsOwnerReferenceType"/>
		/// <seealso cref="IsPointerReferenceType"/>
		public ReferenceType ReferenceType { get => _referenceType; internal set => _referenceType = value; }

		/// <summary>
		/// Indicates whether this reference type indicates an owner relationship.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Using this property you can determine whether your object is the reference owner of the referenced
		/// object, or that you are a pointer reference. Lots of DXF objects refer to other DXF objects. Sometimes
		/// such references create an owner relationship. E.g. the symbols in a symbol table are owned by the table.
		/// Some references create a pointer reference relationship. Some objects refer to other symbols in symbols
		/// tables. These reference don't link up an owner object, but only a pointer reference.
		/// </para>
		/// <para>
		/// Determining the reference owner of an object is important to maintain a reference count. E.g. when
		/// removing a dictionary entry, the reference count of the dictionary's reference owner needs to be oped
		/// if to handles are to be properly put back in the pool of available handles.
		/// </para>
		/// </remarks>
		/// <seealso cref="ReferenceType"/>
		/// <seealso cref="IsPointerReferenceType"/>
		public bool IsOwnerReferenceType => _referenceType == ReferenceType.SoftOwnershipReference || _referenceType == ReferenceType.HardOwnershipReference;

		/// <summary>
		/// Indicates whether this reference type indicates a pointer relationship.
		/// </summary>
		/// <remarks>
		/// See <see cref="IsOwnerReferenceType"/> for more information.
		/// </remarks>
		public bool IsPointerReferenceType => _referenceType == ReferenceType.SoftPointerReference || _referenceType == ReferenceType.HardPointerReference;

		/// <summary>
		/// Gets or sets the referenced object reference.
		/// </summary>
		public DxfObjectReference ObjectReference { get => _objectReference; internal set => _objectReference = value ?? DxfObjectReference.Null; }

		/// <summary>
		/// Gets or sets the referenced value.
		/// </summary>
		public IDxfHandledObject Value { get => _objectReference.Value; set => _objectReference = DxfObjectReference.GetReference(value); }

		/// <summary>
		/// Soft-own an owned (referenced) handled object.
		/// </summary>
		/// <param name="owner">The owner to set.</param>
		/// <remarks>
		/// <para>
		/// Assumes that the ObjectReference does not indicate an object that owns the reference (unhandled object).
		/// </para>
		/// </remarks>
		public void SetOwnerObjectSoftReference(IDxfHandledObject owner) {
			// Only DxfHandledObject exposes the owner setter; any other kind of value, including
			// an empty reference, leaves nothing to update.
			DxfHandledObject value = _objectReference.Value as DxfHandledObject;
			if (value != null) {
				value.SetOwnerObjectSoftReference(owner);
			}
		}

		public override string ToString() => _referenceType + " -> " + _objectReference;

		private ReferenceType _referenceType;
		/// <summary>
		/// Starts as the null reference so Value and ToString never see a null field; the internal
		/// setter keeps it that way.
		/// </summary>
		private DxfObjectReference _objectReference = DxfObjectReference.Null;

		#region Serialization

		/// <summary>
		/// While loading, only the handle is known. The resolver keeps it and points this reference
		/// at the real object once all objects exist.
		/// </summary>
		internal ReferenceResolver CreateResolver(ulong handle) => new ReferenceResolver(this) { Handle = handle };

		internal class ReferenceResolver : BuilderBase {
			public ReferenceResolver(DxfObjectTypedReference r) => m = r;

			public ulong Handle { get; set; }

			public void ResolveReferences(DxfReaderBase reader) {
				// This must run after every object of the drawing has been read; until then a
				// handle may not map to an object yet.
				DxfHandledObject h = reader.FindObjectByHandle(Handle);
				// When no object carries the handle, the reference keeps its previous value, which
				// is the null reference unless it was set earlier.
				if (h != null) {
					m.ObjectReference = h.Reference;
				}
			}

			private DxfObjectTypedReference m;
		}

		#endregion

		#region IGraphCloneable Members

		public IGraphCloneable Clone(CloneContext cloneContext) {
			// A graph traversal can reach the same reference more than once, so an existing clone
			// is reused first; this keeps shared references shared in the cloned graph instead of
			// duplicating them.
			DxfObjectTypedReference clone = (DxfObjectTypedReference)cloneContext.GetExistingClone(this);
			if (clone == null) {
				// The referenced object goes through the same clone context, so it becomes the new
				// clone when it is also part of the traversal.
				clone = new DxfObjectTypedReference(ReferenceType, (DxfObjectReference)cloneContext.Clone(ObjectReference));
				// Registering the clone in the context is what lets later encounters of this
				// reference return the same instance.
				cloneContext.RegisterClone(this, clone);
			}
			return clone;
		}

		#endregion
	}

	/// <summary>
	/// A type-specific collection of DXF object typed references.
	/// </summary>
	/// <typeparam name="T">The base type of the referenced handled objects.</typeparam>
	/// <remarks>
	/// <para>
	/// This collection provide a type-specific API that works with instances of type T. Many
	/// classes that relate to symbol table handled objects refer to collections of symbols tables
	/// using some child class. This generic collection class implements that typed collection for
	/// those cases, in order not to have to write a new collection class for each child type.
	/// </para>
	/// </remarks>
	public class DxfObjectTypedReferenceCollection<T> : IList<DxfObjectTypedReference>
		where T : DxfHandledObject {
		/// <summary>
		/// Create new collection, optionally referenced by some owner handled object.
		/// </summary>
		/// <param name="ownerRef">The owner reference.</param>
		/// <remarks>
		/// <para>
		/// When an owner reference is specified, owner references that are added to, set in or removed from
		/// this collection get their owner object set to, or cleared from, the owner.
		/// </para>
		/// </remarks>
		public DxfObjectTypedReferenceCollection(DxfObjectReference ownerRef = null) {
			// The owner reference is kept as given. The constructors pass null when no owner is
			// wanted, which switches owner bookkeeping off.
			_items = new List<DxfObjectTypedReference>();
			_ownerRef = ownerRef;
		}

		/// <summary>
		/// Create new collection of some initial capacity, optionally referenced by some owner handled object.
		/// </summary>
		/// <param name="capacity">The initial capacity.</param>
		/// <param name="ownerRef">The owner reference.</param>
		/// <remarks>
		/// See the 1-argument constructor for remarks.
		/// </remarks>
		public DxfObjectTypedReferenceCollection(int capacity, DxfObjectReference ownerRef = null) {
			// Capacity only presizes the list; the list still grows beyond it.
			_items = new List<DxfObjectTypedReference>(capacity);
			_ownerRef = ownerRef;
		}

		#region IList<T> Members

		/// <summary>
		/// Gets or sets the reference at the specified position.
		/// </summary>
		/// <param name="index">The zero-based position of the reference.</param>
		/// <returns>The typed reference at the specified position.</returns>
		public DxfObjectTypedReference this[int index] {
			get => _items[index];
			set {
				DxfObjectTypedReference old = _items[index];
				// The hooks follow a fixed order: OnSetting before the list changes, OnSet after
				// it. The owner link is updated only in the after-hook.
				OnSetting(index, old, value);
				_items[index] = value;
				OnSet(index, old, value);
			}
		}

		/// <summary>
		/// Determines the index of a specified reference in the collection.
		/// </summary>
		/// <param name="item">The referent to locate in the collection.</param>
		/// <returns>The zero-based index of item if found in the collection; otherwise, -1.</returns>
		public int IndexOf(DxfObjectTypedReference item) => _items.IndexOf(item);

		/// <summary>
		/// Inserts a reference to an item at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="item">The reference to insert.</param>
		public void Insert(int index, DxfObjectTypedReference item) {
			// Add, Insert and the typed overloads all share the pattern OnAdding, list change,
			// OnAdded, so an override of a hook sees every kind of insertion.
			OnAdding(index, item);
			_items.Insert(index, item);
			OnAdded(index, item);
		}

		/// <summary>
		/// Removes the reference at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the reference to remove.</param>
		public void RemoveAt(int index) {
			// The entry is read first, so an out-of-range index throws before any hook runs.
			DxfObjectTypedReference old = _items[index];
			OnRemoving(index, old);
			_items.RemoveAt(index);
			OnRemoved(index, old);
		}

		#endregion

		#region ICollection<T> Members

		/// <summary>
		/// Adds an item to the collection.
		/// </summary>
		/// <param name="item">The reference to add to the collection.</param>
		public void Add(DxfObjectTypedReference item) {
			// The index handed to both hooks is the position the item will take, which is the
			// count before adding.
			int i = _items.Count;
			OnAdding(i, item);
			_items.Add(item);
			OnAdded(i, item);
		}

		/// <summary>
		/// Determines whether the collection contains a specific value.
		/// </summary>
		/// <param name="item">The referent to locate in the collection.</param>
		/// <returns>true if item is found in the collection; otherwise false.</returns>
		public bool Contains(DxfObjectTypedReference item) => _items.Contains(item);

		/// <summary>
		/// Copies the collection of references to an array, starting at a particular array index.
		/// </summary>
		/// <param name="array">The one-dimensional array that is the destination of the references copied from the collection. The array must have zero-based indexing.</param>
		/// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
		public void CopyTo(DxfObjectTypedReference[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);

		/// <summary>
		/// Removes the first occurrence of a specific reference from the ICollection&lt;T&gt;.
		/// </summary>
		/// <param name="item">The reference to remove from the ICollection&lt;T&gt;.</param>
		/// <returns>true if item was successfully removed from the ICollection&lt;T&gt;; otherwise, false. This method also returns false if item is not found in the original ICollection&lt;T&gt;.</returns>
		public bool Remove(DxfObjectTypedReference item) {
			// This overload looks up the reference instance itself, not the referenced object; see
			// IndexOf(T) for lookup by value.
			int index = IndexOf(item);
			if (index < 0) {
				return false;
			}
			RemoveAt(index);
			return true;
		}

		#endregion

		#region IEnumerable<DxfObjectTypedReference> Members

		IEnumerator<DxfObjectTypedReference> IEnumerable<DxfObjectTypedReference>.GetEnumerator() => _items.GetEnumerator();

		#endregion

		public int Count => _items.Count;
		public bool IsReadOnly => ((ICollection<DxfObjectTypedReference>)_items).IsReadOnly;
		/// <summary>
		/// Removal runs from the end through RemoveAt, so every entry passes through the removal
		/// hooks and ownership entries have their owner cleared. A bare list clear would skip that.
		/// </summary>
		public void Clear() { for (int i = _items.Count - 1; i >= 0; --i) { RemoveAt(i); } }
		public IEnumerator<DxfObjectTypedReference> GetEnumerator() => _items.GetEnumerator();

		#region IEnumerable Members

		/// <summary>
		/// The non-generic enumerator yields the referenced objects, while the generic one yields
		/// the typed references.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => new ValueEnumerator<T>(_items.GetEnumerator());

		#endregion

		/// <summary>
		/// Gets or sets the number of elements that the underlying List&lt;T&gt; can currently store.
		/// </summary>
		public int Capacity { get => _items.Capacity; set => _items.Capacity = value; }

		/// <summary>
		/// Get the referenced handled object at the specified position.
		/// </summary>
		/// <param name="index">The position of the referenced object.</param>
		/// <returns>The referenced handled object at the specified position.</returns>
		public T GetValue(int index) => (T)_items[index].Value;

		/// <summary>
		/// Get an enumerator over the referenced handled objects.
		/// </summary>
		/// <returns>Returns an enumerator over the referenced handled objects..</returns>
		public IEnumerator<T> GetValueEnumerator() => new ValueEnumerator<T>(_items.GetEnumerator());

		/// <summary>
		/// Add a handled object that needs to be owned.
		/// </summary>
		/// <param name="referenceType">The reference type of the reference.</param>
		/// <param name="o">The referenced handled object.</param>
		public void Add(ReferenceType referenceType, DxfObjectReference o) {
			// The index is taken before the list grows, so both hooks see the same position.
			int i = _items.Count;
			// The collection creates the typed reference itself, so the caller cannot pass the
			// same entry to two collections this way.
			var v = new DxfObjectTypedReference(referenceType, o);
			OnAdding(i, v);
			_items.Add(v);
			OnAdded(i, v);
		}

		/// <summary>
		/// Add an item of type T to this collection of references.
		/// </summary>
		/// <param name="referenceType">The reference type of the new object.</param>
		/// <param name="item">The reference item to add.</param>
		public void Add(ReferenceType referenceType, T item) {
			int i = _items.Count;
			// A null item is stored as a reference to nothing rather than as a null entry, so
			// owner and value lookups on the entry still work.
			var v = new DxfObjectTypedReference(referenceType, item == null ? DxfObjectReference.Null : item.Reference);
			OnAdding(i, v);
			_items.Add(v);
			OnAdded(i, v);
		}

		/// <summary>
		/// Insert an item of type T into this collection of references.
		/// </summary>
		/// <param name="index">The index where to insert.</param>
		/// <param name="referenceType">The reference type of the new object.</param>
		/// <param name="item">The item to insert.</param>
		public void Insert(int index, ReferenceType referenceType, T item) {
			// A null item becomes an empty reference here, as in Add.
			var v = new DxfObjectTypedReference(referenceType, item == null ? DxfObjectReference.Null : item.Reference);
			OnAdding(index, v);
			_items.Insert(index, v);
			OnAdded(index, v);
		}

		/// <summary>
		/// Structural-less copy the current items to a destination array.
		/// </summary>
		/// <param name="array">The destination array.</param>
		/// <param name="arrayIndex">The first index of the destination array that should contain a copied item.</param>
		/// <remarks>
		/// This does not require a real structural copy back to the destination array (since the array did not structurally change).
		/// </remarks>
		public void CopyTo(T[] array, int arrayIndex) {
			for (int i = 0; i < _items.Count; i++) {
				// The destination must hold Count items from arrayIndex onward. For example, with
				// 3 items and arrayIndex 2, positions 2 to 4 are written.
				array[arrayIndex + i] = (T)_items[i].Value;
			}
		}

		/// <summary>
		/// Remove a value item from the collection.
		/// </summary>
		/// <param name="item">The item to remove.</param>
		/// <returns>True if the item occurred and was removed. False there was no item to remove.</returns>
		public bool Remove(T item) {
			// Unlike Remove(DxfObjectTypedReference), this overload finds the entry by the object
			// it references.
			int i = IndexOf(item);
			if (i < 0) {
				return false;
			}
			// The entry is read before removal, so the removal hooks receive the typed reference
			// and not only the object.
			var v = this[i];
			OnRemoving(i, v);
			_items.RemoveAt(i);
			OnRemoved(i, v);
			return true;
		}

		/// <summary>
		/// Determines the index of a specified item in the collection.
		/// </summary>
		/// <param name="item">The referent to locate in the collection.</param>
		/// <returns>The zero-based index of item if found in the collection; otherwise, -1.</returns>
		public int IndexOf(T item) {
			int n = _items.Count;
			for (int i = 0; i < n; i++) {
				// Matching is by object identity on the referenced value, so two references to the
				// same object count as equal. A null item matches the first entry whose value is
				// null.
				if (_items[i].Value == item) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Determines whether the collection contains a specific value.
		/// </summary>
		/// <param name="item">The referent to locate in the collection.</param>
		/// <returns>true if item is found in the collection; otherwise false.</returns>
		public bool Contains(T item) => IndexOf(item) >= 0;

		/// <summary>
		/// Copy the list to a new T[] array.
		/// </summary>
		/// <returns>Returns the new array.</returns>
		public T[] ToValueArray() {
			var a = new T[_items.Count];
			for (int i = 0, n = _items.Count; i < n; i++) {
				a[i] = (T)_items[i].Value;
			}
			return a;
		}

		/// <summary>
		/// Sort the items in the collection.
		/// </summary>
		public void Sort() => _items.Sort();

		/// <summary>
		/// Sort the items in the collection.
		/// </summary>
		/// <param name="comparison">The comparison to use.</param>
		public void Sort(Comparison<T> comparison) => _items.Sort((a, b) => comparison((T)a.Value, (T)b.Value));

		/// <summary>
		/// Sort the items in the collection.
		/// </summary>
		/// <param name="comparer">The comparer to be used.</param>
		public void Sort(IComparer<T> comparer) => _items.Sort(new ValueComparer<T>(comparer));

		/// <summary>
		/// Sort a subrange of items in the collection.
		/// </summary>
		/// <param name="index">The range's first index.</param>
		/// <param name="count">The range's count.</param>
		/// <param name="comparer">The item comparer.</param>
		public void Sort(int index, int count, IComparer<T> comparer) => _items.Sort(index, count, new ValueComparer<T>(comparer));

		/// <summary>
		/// Find items that match a predicate.
		/// </summary>
		/// <param name="match">The match predicate.</param>
		/// <returns>Returns the list of items that match the predicate.</returns>
		public List<T> FindAll(Predicate<T> match) {
			var result = new List<T>();
			// Enumerating "this" binds to the public generic enumerator, so r is a typed reference
			// and its value is cast to T.
			foreach (var r in this) {
				T item = (T)r.Value;
				if (match(item)) {
					result.Add(item);
				}
			}
			return result;
		}

		/// <summary>
		/// Find the first item that matches the predicate.
		/// </summary>
		/// <param name="match">The match predicate.</param>
		/// <returns>Returns the first item that matches the predicate or the default value for the item type.</returns>
		public T Find(Predicate<T> match) {
			foreach (var r in this) {
				T item = (T)r.Value;
				if (match(item)) {
					return item;
				}
			}
			// An empty collection, or one with no match, gives null.
			return null;
		}

		/// <summary>
		/// Find the index of the first item that matches the predicate.
		/// </summary>
		/// <param name="match">The match predicate.</param>
		/// <returns>Returns the index of the first item that matches the predicate, or -1 if none match.</returns>
		public int FindIndex(Predicate<T> match) {
			for (int i = 0; i < Count; i++) {
				if (match(GetValue(i))) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Find the index of the first item that matches the predicate, starting the search at the specified index.
		/// </summary>
		/// <param name="startIndex">The index where to start searching.</param>
		/// <param name="match">The match predicate.</param>
		/// <returns>Returns the index of the first item that matches the predicate, or -1 if none match.</returns>
		public int FindIndex(int startIndex, Predicate<T> match) {
			// A startIndex at or past Count returns -1 without calling the predicate.
			for (int i = startIndex; i < Count; i++) {
				if (match(GetValue(i))) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Find the index of the first item that matches the predicate, starting the search at the specified index,
		/// and for a maximum number of items.
		/// </summary>
		/// <param name="startIndex">The index where to start searching.</param>
		/// <param name="count">The maximum number of items to check.</param>
		/// <param name="match">The match predicate.</param>
		/// <returns>Returns the index of the first item that matches the predicate, or -1 if none match.</returns>
		public int FindIndex(int startIndex, int count, Predicate<T> match) {
			// The range covers startIndex to startIndex + count - 1. For example, startIndex 2 and
			// count 3 check indexes 2, 3 and 4.
			for (int i = startIndex, end = startIndex + count; i < end; i++) {
				if (match(GetValue(i))) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Find the last item that matches the predicate.
		/// </summary>
		/// <param name="match">The match predicate.</param>
		/// <returns>Returns the last item that matches the predicate or the default value for the item type.</returns>
		public T FindLast(Predicate<T> match) {
			for (int i = Count - 1; i >= 0; i--) {
				T item = GetValue(i);
				if (match(item)) {
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Find the index of the last item that matches the predicate.
		/// </summary>
		/// <param name="match">The match predicate.</param>
		/// <returns>Returns the index of the last item that matches the predicate, or -1 if none match.</returns>
		public int FindLastIndex(Predicate<T> match) {
			for (int i = Count - 1; i >= 0; i--) {
				if (match(GetValue(i))) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Find the index of the last item that matches the predicate, ending the search at the specified index.
		/// </summary>
		/// <param name="startIndex">The index where the backward search ends.</param>
		/// <param name="match">The match predicate.</param>
		/// <returns>Returns the index of the last item that matches the predicate, or -1 if none match.</returns>
		public int FindLastIndex(int startIndex, Predicate<T> match) {
			// The search runs backward from the last entry and stops at startIndex, so with 5
			// entries and startIndex 2 it checks indexes 4, 3 and 2.
			for (int i = Count - 1; i >= startIndex; i--) {
				if (match(GetValue(i))) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Find the index of the last item that matches the predicate, ending the search at the specified index,
		/// and for a maximum number of items.
		/// </summary>
		/// <param name="startIndex">The index where the backward search ends.</param>
		/// <param name="count">The number of items from the start of the collection to consider.</param>
		/// <param name="match">The match predicate.</param>
		/// <returns>Returns the index of the last item that matches the predicate, or -1 if none match.</returns>
		public int FindLastIndex(int startIndex, int count, Predicate<T> match) {
			for (int i = count - 1; i >= startIndex; i--) {
				if (match(GetValue(i))) {
					return i;
				}
			}
			return -1;
		}

		#region Overridable virtual methods

		/// <summary>
		/// Called after item has been set.
		/// </summary>
		/// <param name="index">The item's index.</param>
		/// <param name="oldItem">The old item value at the index.</param>
		/// <param name="newItem">The new item value at the index.</param>
		protected virtual void OnSet(int index, DxfObjectTypedReference oldItem, DxfObjectTypedReference newItem) {
			// With no owner reference, the collection only stores links and never changes the
			// owner of the referenced objects.
			if (_ownerRef != null) {
				// The old entry is released before the new one is given the owner. When both
				// entries point at the same object, it therefore still ends with this collection's
				// owner.
				if (oldItem.IsOwnerReferenceType) {
					oldItem.SetOwnerObjectSoftReference(null);
				}
				if (newItem.IsOwnerReferenceType) {
					newItem.SetOwnerObjectSoftReference(_ownerRef.Value);
				}
			}
		}

		/// <summary>
		/// Called before item will be (re-) set.
		/// </summary>
		/// <param name="index">The item's index.</param>
		/// <param name="oldItem">The item's old value.</param>
		/// <param name="newItem">The item's new value.</param>
		protected virtual void OnSetting(int index, DxfObjectTypedReference oldItem, DxfObjectTypedReference newItem) {
		}

		/// <summary>
		/// Called after an item was added.
		/// </summary>
		/// <param name="index">The item's index.</param>
		/// <param name="item">The new item added.</param>
		protected virtual void OnAdded(int index, DxfObjectTypedReference item) {
			// Only ownership references pass the owner on; pointer references leave the referenced
			// object's owner as it is.
			if (_ownerRef != null && item.IsOwnerReferenceType) {
				item.SetOwnerObjectSoftReference(_ownerRef.Value);
			}
		}

		/// <summary>
		/// Called before an item will be added.
		/// </summary>
		/// <param name="index">The index where the item will be added.</param>
		/// <param name="item">The item to be added.</param>
		protected virtual void OnAdding(int index, DxfObjectTypedReference item) {
		}

		/// <summary>
		/// Called before an item will be removed.
		/// </summary>
		/// <param name="index">The item's index.</param>
		/// <param name="item">The item to be removed.</param>
		protected virtual void OnRemoving(int index, DxfObjectTypedReference item) {
		}

		/// <summary>
		/// Called after item has been removed.
		/// </summary>
		/// <param name="index">The item's index.</param>
		/// <param name="item">The item that was removed.</param>
		protected virtual void OnRemoved(int index, DxfObjectTypedReference item) {
			// The owner is cleared only after the entry has left the list, so an OnRemoving
			// override still sees the object with its owner set.
			if (_ownerRef != null && item.IsOwnerReferenceType) {
				item.SetOwnerObjectSoftReference(null);
			}
		}
		#endregion

		/// <summary>
		/// Enumerator over the referenced values of a collection of typed references.
		/// </summary>
		private class ValueEnumerator<T1> : IEnumerator<T1> where T1 : DxfHandledObject {
			/// <summary>
			/// The value enumerator shares the list's enumerator, so changing the collection while
			/// enumerating fails the same way it does for the list.
			/// </summary>
			public ValueEnumerator(IEnumerator<DxfObjectTypedReference> enumerator) => _enumerator = enumerator;
			IEnumerator<DxfObjectTypedReference> _enumerator;

			/// <summary>
			/// The cast throws when a referenced object is not a T1.
			/// </summary>
			public T1 Current => ((T1)_enumerator.Current.Value);

			public void Dispose() => _enumerator.Dispose();

			object System.Collections.IEnumerator.Current => _enumerator.Current.Value;

			public bool MoveNext() => _enumerator.MoveNext();

			public void Reset() => _enumerator.Reset();
		}

		private class ValueComparer<T1> : IComparer<DxfObjectTypedReference> where T1 : DxfHandledObject {
			public ValueComparer(IComparer<T1> comparer) => _comparer = comparer;
			IComparer<T1> _comparer;
			/// <summary>
			/// Both entries are compared by the objects they reference; empty references reach the
			/// comparer as null.
			/// </summary>
			public int Compare(DxfObjectTypedReference x, DxfObjectTypedReference y) => _comparer.Compare((T1)x.Value, (T1)y.Value);
		}

		List<DxfObjectTypedReference> _items;

		/// <summary>
		/// Reference to owner object.
		/// Must, when set, be an owner reference.
		/// </summary>
		DxfObjectReference _ownerRef = DxfObjectReference.Null;
	}
}

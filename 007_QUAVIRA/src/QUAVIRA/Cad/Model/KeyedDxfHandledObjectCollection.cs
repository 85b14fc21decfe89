/*
 * Keeps an ordered, key-indexed list of DXF handled objects by storing each item's
 * DxfObjectReference in a nested KeyedCollection and casting the reference's Value back to TItem
 * on every read. A subclass supplies each item's key through GetKeyForItem, and the nested
 * collection calls back into its owner for keys. Every change made through Add, Insert, the index
 * setter, Remove, RemoveAt or Clear passes through the nested InsertItem, SetItem or RemoveItem
 * overrides. Those overrides raise OnInserted, OnSet or OnRemoved once the change has been made.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QUAVIRA.Cad.Model {
public abstract class KeyedDxfHandledObjectCollection<TKey, TItem> : IList<TItem>, ICollection
    where TItem : DxfHandledObject {

    /// <summary>
    /// Called by the nested collection whenever it needs an item's key, such as on insert, replace
    /// and remove; it receives the Value of the stored reference, so a null item arrives through
    /// DxfObjectReference.Null.
    /// </summary>
    protected abstract TKey GetKeyForItem(TItem item);

    protected KeyedDxfHandledObjectCollection() {
        this.items = new ReferenceKeyedCollection(this);
    }

    protected KeyedDxfHandledObjectCollection(IEqualityComparer<TKey> comparer) {
        this.items = new ReferenceKeyedCollection(comparer, this);
    }

    /// <summary>
    /// KeyedCollection builds its key dictionary only once the count exceeds this threshold; until
    /// then, key lookups scan the list.
    /// </summary>
    protected KeyedDxfHandledObjectCollection(
        IEqualityComparer<TKey> comparer, int dictionaryCreationThreshold) {

        this.items = new ReferenceKeyedCollection(
            comparer, dictionaryCreationThreshold, this);
    }

    #region IList<TItem> Members

    public bool Contains(TKey key) {
        return this.items.Contains(key);
    }

    /// <summary>
    /// Unlike Add and Insert, the methods IndexOf, Contains(TItem) and Remove(TItem) read
    /// item.Reference directly, so item must not be null.
    /// </summary>
    public int IndexOf(TItem item) {
        return this.items.IndexOf(item.Reference);
    }

    public void Insert(int index, TItem item) {
        // A null item is stored as DxfObjectReference.Null, and the nested InsertItem then
        // enforces unique keys before calling OnInserted.
        this.items.Insert(index, item == null ? DxfObjectReference.Null : item.Reference);
    }

    public bool Remove(TKey key) {
        return this.items.Remove(key);
    }

    public void RemoveAt(int index) {
        this.items.RemoveAt(index);
    }

    public TItem this[int index] {
        get { return (TItem)this.items[index].Value; }
        // Goes through the nested SetItem, which lets KeyedCollection update the key and then
        // calls OnSet with the old and new items.
        set { this.items[index] = DxfObjectReference.GetReference(value); }
    }

    public TItem this[TKey key] {
        // KeyedCollection's key indexer throws KeyNotFoundException for an absent key, which is
        // why TryGetValue checks Contains first.
        get { return (TItem)this.items[key].Value; }
    }

    public bool TryGetValue(TKey key, out TItem item) {
        if (!Contains(key)) {
            item = null;
            return false;
        }
        item = (TItem)this.items[key].Value;
        return true;
    }

    public ICollection<TKey> Keys {
        // Null until the underlying dictionary exists; with a creation threshold, it exists only
        // after the count has passed that threshold.
        get { return this.items.DictionaryKeys; }
    }

    /// <summary>
    /// The nested collection calls these hooks after the change has been applied, so a subclass
    /// sees the list already updated.
    /// </summary>
    protected virtual void OnInserted(int index, TItem item) {
    }

    protected virtual void OnSet(int index, TItem oldItem, TItem newItem) {
    }

    protected virtual void OnRemoved(int index, TItem item) {
    }

    #endregion

    #region ICollection<TItem> and ICollection Members

    public void Add(TItem item) {
        this.items.Add(item == null ? DxfObjectReference.Null : item.Reference);
    }

    public void Clear() {
        this.items.Clear();
    }

    public bool Contains(TItem item) {
        return this.items.Contains(item.Reference);
    }

    /// <summary>
    /// Copies the unwrapped items in list order starting at arrayIndex, so the array needs room for
    /// Count items from that position.
    /// </summary>
    public void CopyTo(TItem[] array, int arrayIndex) {
        int count = this.items.Count;
        for (int i = 0; i < count; ++i, ++arrayIndex)
            array[arrayIndex] = (TItem)this.items[i].Value;
    }

    public int Count {
        get { return this.items.Count; }
    }

    public bool IsReadOnly {
        get { return false; }
    }

    public bool Remove(TItem item) {
        return this.items.Remove(item.Reference);
    }

    #endregion

    #region IEnumerable<TItem> Members

    public IEnumerator<TItem> GetEnumerator() {
        return new ItemEnumerator(this.items.GetEnumerator());
    }

    #endregion

    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator() {
        return new ItemEnumerator(this.items.GetEnumerator());
    }

    #endregion

    #region ICollection Members

    /// <summary>
    /// Each unwrapped Value is written as an object, so the element type of arr must accept TItem.
    /// </summary>
    void ICollection.CopyTo(System.Array arr, int index) {
        for (int i = 0; i < this.items.Count; ++i)
            arr.SetValue(this.items[i].Value, index + i);
    }

    int ICollection.Count {
        get { return this.items.Count; }
    }

    bool ICollection.IsSynchronized {
        get { return ((ICollection)this.items).IsSynchronized; }
    }
    object ICollection.SyncRoot {
        get { return ((ICollection)this.items).SyncRoot; }
    }

    #endregion

    #region Nested Types

    /// <summary>
    /// Holds references instead of the objects themselves, and uses owner both to compute keys and
    /// to raise the change hooks.
    /// </summary>
    private class ReferenceKeyedCollection :
        KeyedCollection<TKey, DxfObjectReference> {

        public ReferenceKeyedCollection(KeyedDxfHandledObjectCollection<TKey, TItem> owner) {
            this.owner = owner;
        }

        public ReferenceKeyedCollection(
            IEqualityComparer<TKey> comparer, KeyedDxfHandledObjectCollection<TKey, TItem> owner) : base(comparer) {

            this.owner = owner;
        }

        public ReferenceKeyedCollection(
            IEqualityComparer<TKey> comparer, int dictionaryCreationThreshold,
            KeyedDxfHandledObjectCollection<TKey, TItem> owner) : base(comparer, dictionaryCreationThreshold) {

            this.owner = owner;
        }

        public ICollection<TKey> DictionaryKeys {
            get { return Dictionary == null ? null : Dictionary.Keys; }
        }

        protected override TKey GetKeyForItem(DxfObjectReference item) {
            return this.owner.GetKeyForItem((TItem)item.Value);
        }

        protected override void InsertItem(int index, DxfObjectReference item) {
            // KeyedCollection reports a duplicate key as an ArgumentException, which is rethrown
            // with the item type and key in the message.
            try {
                base.InsertItem(index, item);
            } catch (System.ArgumentException) {
                throw new System.ArgumentException(
                    "A item of type " + typeof(TItem) + " with key " +
                    this.GetKeyForItem(item) + " cannot be added because an item " +
                    "with the same key has already been added.");
            }
            // Reached only after a successful insert, because a rejected item throws before this
            // line.
            this.owner.OnInserted(index, (TItem)item.Value);
        }

        protected override void SetItem(int index, DxfObjectReference item) {
            // The old reference is read before base.SetItem overwrites it, so OnSet can still
            // report the replaced item.
            DxfObjectReference oldItem = this[index];
            base.SetItem(index, item);
            owner.OnSet(index, (TItem)oldItem.Value, (TItem)item.Value);
        }

        protected override void RemoveItem(int index) {
            // Captured before removal so OnRemoved receives the item that was at this index.
            DxfObjectReference item = this[index];
            base.RemoveItem(index);
            owner.OnRemoved(index, (TItem)item.Value);
        }

        /// <summary>
        /// Removing one item at a time from the end makes OnRemoved fire for each item; with three
        /// items, it fires for indexes 2, 1 and 0 in that order.
        /// </summary>
        protected override void ClearItems() {
            for (int i = Count - 1; i >= 0; --i)
                RemoveItem(i);
        }

        private KeyedDxfHandledObjectCollection<TKey, TItem> owner;
    }

    private class ItemEnumerator : IEnumerator<TItem> {

        /// <summary>
        /// Each Current unwraps the inner reference's Value, and MoveNext and Reset pass straight
        /// through to the inner enumerator.
        /// </summary>
        public ItemEnumerator(IEnumerator<DxfObjectReference> e) {
            this.e = e;
        }

        #region IEnumerator<TItem> Members

        public TItem Current {
            get { return (TItem)e.Current.Value; }
        }

        #endregion

        #region IDisposable Members

        public void Dispose() {
            e.Dispose();
        }

        #endregion

        #region IEnumerator Members

        object IEnumerator.Current {
            get { return e.Current.Value; }
        }

        public bool MoveNext() {
            return e.MoveNext();
        }

        public void Reset() {
            e.Reset();
        }

        #endregion

        private IEnumerator<DxfObjectReference> e;
    }

    #endregion

    private ReferenceKeyedCollection items;
}
}

namespace QUAVIRA.Collections.Generic
{
	/// <summary>
	/// Handles an item that was added to or removed from a list at the given index.
	/// </summary>
	public delegate void ItemEventHandler<T>( object sender, int index, T item );

	/// <summary>
	/// Handles an item of a list that was replaced by another at the given index.
	/// </summary>
	public delegate void ItemSetEventHandler<T>( object sender, int index, T oldItem, T newItem );
}

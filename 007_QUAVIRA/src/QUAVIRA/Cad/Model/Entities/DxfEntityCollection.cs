using System;
using System.Collections.Generic;
using QUAVIRA.Actions;

namespace QUAVIRA.Cad.Model.Entities;

/// <summary>
/// Specialization of <see cref="ActiveDxfHandledObjectCollection{T}" /> for <see cref="DxfEntity" />.
/// </summary>
public class DxfEntityCollection : ActiveDxfHandledObjectCollection<DxfEntity>
{
	/// <summary>
	/// Constructs an empty collection.
	/// </summary>
	/// <param name="owner">
	/// Optional owner.
	/// </param>
	public DxfEntityCollection(DxfObjectReference owner = null)
		: base(owner)
	{
	}

	/// <summary>
	/// Constructs a collection from the given items.
	/// </summary>
	/// <param name="collection">
	/// Object collection holding the active objects.
	/// </param>
	/// <param name="owner">
	/// Optional owner.
	/// </param>
	public DxfEntityCollection(IEnumerable<DxfEntity> collection, DxfObjectReference owner = null)
		: base(collection, owner)
	{
	}

	/// <summary>
	/// Constructs an empty collection with initial capacity.
	/// </summary>
	/// <param name="capacity">
	/// Initial capacity.
	/// </param>
	/// <param name="owner">
	/// Optional owner.
	/// </param>
	public DxfEntityCollection(int capacity, DxfObjectReference owner = null)
		: base(capacity, owner)
	{
	}

	/// <summary>
	/// The DXF reader's name for <see cref="ActiveList{T}.Add"/>, used when it puts an entity it
	/// read into its block.
	/// </summary>
	internal void AddInternal(DxfEntity entity)
	{
		Add(entity);
	}

	/// <summary>
	/// Adds the specified items to the end of this collection.
	/// </summary>
	/// <param name="entities">
	/// Entities to add.
	/// </param>
	public void AddRange(params DxfEntity[] entities)
	{
		// The base qualifier is required: an unqualified AddRange(entities) would bind to this
		// params overload again and recurse without end.
		base.AddRange(entities);
	}

	/// <summary>
	/// Commands that can be invoked on <see cref="DxfEntityCollection" />.
	/// </summary>
	public static class Actions
	{
		/// <summary>
		/// Add an entity to the end of a <see cref="DxfEntityCollection" />.
		/// </summary>
		public class Add : ICommand
		{
			private DxfEntityCollection collection;
			private DxfEntity added;

			/// <summary>
			/// Sets up the command.
			/// </summary>
			/// <param name="entities">
			/// The collection to add the entity to.
			/// </param>
			/// <param name="entity">
			/// The entity to add.
			/// </param>
			public Add(DxfEntityCollection entities, DxfEntity entity)
			{
				collection = entities;
				added = entity;
			}

			/// <summary>
			/// Gets the target of the operation.
			/// </summary>
			public object Target
			{
				get { return collection; }
			}

			/// <summary>
			/// Executes the command.
			/// </summary>
			/// <param name="commandInvoker">
			/// Not used.
			/// </param>
			public void Do(CommandInvoker commandInvoker)
			{
				collection.Add(added);
			}

			/// <summary>
			/// Undos the command.
			/// </summary>
			/// <param name="commandInvoker">
			/// Not used.
			/// </param>
			public void Undo(CommandInvoker commandInvoker)
			{
				// Undo is only valid while the added entity is still last, so nothing may have
				// been appended since Do; otherwise it throws rather than remove another entity.
				if (!object.ReferenceEquals(collection[collection.Count - 1], added))
					throw new Exception("Last entity has changed?");
				// Removes by position, not by reference, so an earlier occurrence of the same
				// entity stays in place.
				collection.RemoveAt(collection.Count - 1);
			}
		}

		/// <summary>
		/// Remove an entity from a <see cref="DxfEntityCollection" />.
		/// </summary>
		public class Remove : ICommand
		{
			private DxfEntityCollection collection;
			private DxfEntity removed;
			private int index;

			/// <summary>
			/// Sets up the command.
			/// </summary>
			/// <param name="entities">
			/// The collection to remove the entity from.
			/// </param>
			/// <param name="index">
			/// Index of the entity to remove.
			/// </param>
			public Remove(DxfEntityCollection entities, int index)
			{
				collection = entities;
				this.index = index;
				// The entity is captured now, so index must be valid at construction; Do checks
				// against it and Undo reinserts it.
				removed = entities[index];
			}

			/// <summary>
			/// Gets the target of the operation.
			/// </summary>
			public object Target
			{
				get { return collection; }
			}

			/// <summary>
			/// Executes the command.
			/// </summary>
			/// <param name="commandInvoker">
			/// Not used.
			/// </param>
			public void Do(CommandInvoker commandInvoker)
			{
				// Refuses to remove if the slot no longer holds the captured entity, for example
				// after other edits shifted the list between construction and Do.
				if (!object.ReferenceEquals(collection[index], removed))
					throw new Exception("Entity at index has changed?");
				collection.RemoveAt(index);
			}

			/// <summary>
			/// Undos the command.
			/// </summary>
			/// <param name="commandInvoker">
			/// Not used.
			/// </param>
			public void Undo(CommandInvoker commandInvoker)
			{
				// Restores the original position, which assumes the collection is still in the
				// state Do left it.
				collection.Insert(index, removed);
			}
		}
	}
}

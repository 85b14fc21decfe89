using System;
using System.Collections.Generic;

namespace QUAVIRA.Cad.Model.Entities;

/// <summary>
/// Specialization of <see cref="ActiveDxfHandledObjectCollection{T}" /> for <see cref="DxfEntity" />.
/// </summary>
public partial class DxfEntityCollection : ActiveDxfHandledObjectCollection<DxfEntity>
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
}

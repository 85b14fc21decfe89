using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// An entry of a <see cref="DxfSortEntsTable"/>: an entity and the handle that gives its place
	/// in the drawing order.
	/// </summary>
	public class DxfEntitySortWrapper
	{
		private readonly DxfObjectReference entityRef_;
		private readonly ulong sortHandle_;

		/// <summary>
		/// Initializes the entry.
		/// </summary>
		public DxfEntitySortWrapper( DxfEntity entity, ulong sortHandle )
		{
			entityRef_ = DxfObjectReference.GetReference( entity );
			sortHandle_ = sortHandle;
		}

		/// <summary>
		/// Gets the entity.
		/// </summary>
		public DxfEntity Entity
		{
			get { return (DxfEntity)entityRef_.Value; }
		}

		/// <summary>
		/// Gets the handle that orders the entity: entities are drawn in the order of these
		/// handles.
		/// </summary>
		public ulong SortHandle
		{
			get { return sortHandle_; }
		}
	}
}

using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// An entity as it was drawn: the entity, the transform to the device it was drawn with and,
	/// for an entity drawn within another (a block reference), the info of that one.
	/// </summary>
	public class RenderedEntityInfo
	{
		public RenderedEntityInfo( DxfEntity entity, Matrix4D ocsToDcs, RenderedEntityInfo parent )
		{
			entity_ = entity;
			ocsToDcs_ = ocsToDcs;
			parent_ = parent;
		}

		/// <summary>
		/// The entity.
		/// </summary>
		public DxfEntity Entity
		{
			get { return entity_; }
		}

		/// <summary>
		/// The transform from the entity's coordinates to the device.
		/// </summary>
		public Matrix4D OcsToDcs
		{
			get { return ocsToDcs_; }
		}

		/// <summary>
		/// The info of the entity this one was drawn within, or null.
		/// </summary>
		public RenderedEntityInfo Parent
		{
			get { return parent_; }
		}

		private readonly DxfEntity entity_;
		private readonly Matrix4D ocsToDcs_;
		private readonly RenderedEntityInfo parent_;
	}
}

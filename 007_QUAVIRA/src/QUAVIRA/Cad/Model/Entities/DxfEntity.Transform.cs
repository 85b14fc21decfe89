using QUAVIRA.Actions;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	public abstract partial class DxfEntity
	{
		/// <summary>
		/// Transforms the entity by the matrix.
		/// </summary>
		public virtual void TransformMe( TransformConfig config, Matrix4D matrix )
		{
			TransformMe( config, matrix, null );
		}

		/// <summary>
		/// Transforms the entity by the matrix, adding the undo of the change to the group when
		/// one is given.
		/// </summary>
		public virtual void TransformMe( TransformConfig config, Matrix4D matrix, CommandGroup undoGroup )
		{
		}
	}
}

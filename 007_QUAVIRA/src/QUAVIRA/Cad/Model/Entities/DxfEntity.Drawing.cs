using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	public abstract partial class DxfEntity
	{
		/// <summary>
		/// Draws the entity as wireframe through the graphics factory.
		/// </summary>
		public virtual void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory graphicsFactory )
		{
		}

		/// <summary>
		/// Draws the entity as wireframe through the graphics factory.
		/// </summary>
		public virtual void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory )
		{
		}

		/// <summary>
		/// Draws the entity as surfaces through the graphics factory.
		/// </summary>
		public virtual void DrawInternal( DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory )
		{
		}

		/// <summary>
		/// The transformation from the entity's own coordinate system to world coordinates;
		/// identity for entities given in world coordinates.
		/// </summary>
		public virtual Matrix4D Transform
		{
			get { return Matrix4D.Identity; }
		}

		/// <summary>
		/// The normal of the entity's plane, the world Z axis by default.
		/// </summary>
		internal virtual Vector3D GetZAxis()
		{
			return Vector3D.ZAxis;
		}
	}
}

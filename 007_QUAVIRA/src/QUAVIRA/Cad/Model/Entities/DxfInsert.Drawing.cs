using QUAVIRA.Actions;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfInsert
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfInsert()
		{
		}

		/// <summary>
		/// Constructor taking the block.
		/// </summary>
		public DxfInsert( DxfBlock block )
		{
			Block = block;
		}

		/// <summary>
		/// Constructor taking the block and the insertion point.
		/// </summary>
		public DxfInsert( DxfBlock block, Point3D insertionPoint )
			: this( block )
		{
			InsertionPoint = insertionPoint;
		}

		/// <summary>
		/// Draws the block's entities, carried by the block transform, then the attributes.
		/// </summary>
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory graphicsFactory )
		{
			if ( Block != null )
			{
				using ( DrawContext.Wireframe blockContext = (DrawContext.Wireframe)context.CreateBlockContext( this, BlockTransform ) )
				{
					foreach ( DxfEntity entity in Block.Entities )
						if ( blockContext.IsVisible( entity ) )
							entity.DrawInternal( blockContext, graphicsFactory );
				}
			}
			foreach ( DxfAttribute attribute in Attributes )
				if ( context.IsVisible( attribute ) )
					attribute.DrawInternal( context, graphicsFactory );
		}

		/// <inheritdoc cref="DrawInternal(DrawContext.Wireframe, IWireframeGraphicsFactory)" />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory )
		{
			if ( Block != null )
			{
				using ( DrawContext.Wireframe blockContext = (DrawContext.Wireframe)context.CreateBlockContext( this, BlockTransform ) )
				{
					foreach ( DxfEntity entity in Block.Entities )
						if ( blockContext.IsVisible( entity ) )
							entity.DrawInternal( blockContext, graphicsFactory );
				}
			}
			foreach ( DxfAttribute attribute in Attributes )
				if ( context.IsVisible( attribute ) )
					attribute.DrawInternal( context, graphicsFactory );
		}

		/// <inheritdoc cref="DrawInternal(DrawContext.Wireframe, IWireframeGraphicsFactory)" />
		public override void DrawInternal( DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory )
		{
			if ( Block != null )
			{
				using ( DrawContext.Surface blockContext = (DrawContext.Surface)context.CreateBlockContext( this, BlockTransform ) )
				{
					foreach ( DxfEntity entity in Block.Entities )
						if ( blockContext.IsVisible( entity ) )
							entity.DrawInternal( blockContext, graphicsFactory );
				}
			}
			foreach ( DxfAttribute attribute in Attributes )
				if ( context.IsVisible( attribute ) )
					attribute.DrawInternal( context, graphicsFactory );
		}

		/// <summary>
		/// Transforms the insert with <paramref name="matrix"/>: the insertion point moves, the
		/// rotation and scale follow the transformed block axes; the attributes are transformed
		/// with it.
		/// </summary>
		public override void TransformMe( TransformConfig config, Matrix4D matrix, CommandGroup undoGroup )
		{
			TransformInsert( matrix );
			foreach ( DxfAttribute attribute in Attributes )
				attribute.TransformMe( config, matrix, undoGroup );
		}
	}
}

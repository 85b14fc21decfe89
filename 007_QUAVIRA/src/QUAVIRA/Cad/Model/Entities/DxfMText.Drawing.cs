using System.Collections.Generic;
using QUAVIRA.Actions;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model.Text;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfMText
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfMText()
		{
		}

		/// <summary>
		/// Constructor taking the text, its insertion point (world coordinates) and height.
		/// </summary>
		public DxfMText( string text, Point3D insertionPoint, double height )
		{
			text_ = text;
			insertionPoint_ = insertionPoint;
			height_ = height;
		}

		/// <summary>
		/// From the text's own coordinates (X along <see cref="XAxis"/>, the insertion point at
		/// the origin) to world coordinates.
		/// </summary>
		public override Matrix4D Transform
		{
			get
			{
				Vector3D z = zAxis_.GetLength() > 0 ? zAxis_.GetUnit() : Vector3D.ZAxis;
				Vector3D x = xAxis_ - Vector3D.DotProduct( xAxis_, z ) * z;
				x = x.GetLength() > 1e-12 ? x.GetUnit() : DxfUtil.GetToWCSTransform( z ).Transform( Vector3D.XAxis );
				return Transformation4D.GetCoordSystem( x, Vector3D.CrossProduct( z, x ), z, insertionPoint_ );
			}
		}

		/// <inheritdoc />
		internal override Vector3D GetZAxis()
		{
			return zAxis_;
		}

		/// <summary>
		/// The text style the text is written with: its own, else the model's default.
		/// </summary>
		internal DxfTextStyle GetEffectiveTextStyle( DxfModel model )
		{
			return GetStyle( model );
		}

		/// <summary>
		/// The extents of the laid out text in its own coordinates (<see cref="Transform"/>).
		/// </summary>
		public Bounds2D GetBounds( DxfModel model, BoundsMode mode )
		{
			Bounds2D bounds = new Bounds2D();
			TextLayoutter.LayoutMTextBounds( CreateLayoutContext( TextDefaults.NullResolver, LayoutContext.DefaultWhiteSpaceFlags ),
				model, this, EntityDrawingUtil.GetColor( this ), Matrix4D.Identity, bounds, mode, false );
			return bounds;
		}

		/// <summary>
		/// The laid out text in world coordinates, and the box around it in the text's own
		/// coordinates when it has a background fill or frame, else null.
		/// </summary>
		IList<TextChunk> GetChunks( DrawContext context, out GeneralShape2D box )
		{
			Bounds2D bounds = new Bounds2D();
			IList<TextChunk> chunks = TextLayoutter.LayoutMTextBounds( CreateLayoutContext( TextDefaults.NullResolver, LayoutContext.DefaultWhiteSpaceFlags ),
				context?.Model, this, EntityDrawingUtil.GetColor( this ), Matrix4D.Identity, bounds, BoundsMode.Medium, true );
			box = null;
			if ( ( backgroundFillFlags_ & ( BackgroundFillFlags.UseBackgroundFillColor | BackgroundFillFlags.TextFrame ) ) != 0 && bounds.Initialized )
			{
				double factor = backgroundFillInfo_ == null ? 1.5 : backgroundFillInfo_.BorderOffsetFactor;
				double margin = 0.5 * ( factor - 1 ) * height_;
				box = new GeneralShape2D();
				box.MoveTo( bounds.Min.X - margin, bounds.Min.Y - margin );
				box.LineTo( bounds.Max.X + margin, bounds.Min.Y - margin );
				box.LineTo( bounds.Max.X + margin, bounds.Max.Y + margin );
				box.LineTo( bounds.Min.X - margin, bounds.Max.Y + margin );
				box.Close();
			}
			return chunks;
		}

		/// <summary>
		/// Draws the box, filled in the background colour when one is set and outlined when the
		/// text has a frame, then the text.
		/// </summary>
		void Draw( DrawContext context, IPathDrawer drawer )
		{
			GeneralShape2D box;
			IList<TextChunk> chunks = GetChunks( context, out box );
			if ( box != null )
			{
				if ( ( backgroundFillFlags_ & BackgroundFillFlags.UseBackgroundFillColor ) != 0 && backgroundFillInfo_ != null )
					drawer.DrawPath( box, Transform, backgroundFillInfo_.Color, true, false, 0 );
				if ( ( backgroundFillFlags_ & BackgroundFillFlags.TextFrame ) != 0 )
					drawer.DrawPath( box, Transform, EntityDrawingUtil.GetColor( this ), false, false, 0 );
			}
			EntityDrawingUtil.DrawChunks( chunks, drawer, 0 );
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory graphicsFactory )
		{
			Draw( context, EntityDrawingUtil.GetPathDrawer( this, context, graphicsFactory ) );
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory )
		{
			Draw( context, EntityDrawingUtil.GetPathDrawer( this, context, graphicsFactory ) );
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory )
		{
			Draw( context, EntityDrawingUtil.GetPathDrawer( this, context, graphicsFactory, true ) );
		}

		/// <summary>
		/// Transforms the text with <paramref name="matrix"/>: the insertion point moves, the
		/// direction and normal turn, and the height and widths scale with the matrix across
		/// the text's X axis.
		/// </summary>
		public override void TransformMe( TransformConfig config, Matrix4D matrix, CommandGroup undoGroup )
		{
			Point3D oldInsertionPoint = insertionPoint_;
			Vector3D oldXAxis = xAxis_, oldZAxis = zAxis_;
			double oldHeight = height_, oldWidth = referenceRectangleWidth_, oldRectangleHeight = referenceRectangleHeight_;
			Matrix4D oldToWcs = Transform;
			Vector3D x = matrix.Transform( oldToWcs.Transform( Vector3D.XAxis ) );
			Vector3D y = matrix.Transform( oldToWcs.Transform( Vector3D.YAxis ) );
			Vector3D z = Vector3D.CrossProduct( x, y );
			insertionPoint_ = matrix.Transform( insertionPoint_ );
			xAxis_ = x.GetUnit();
			zAxis_ = z.GetUnit();
			double yScale = z.GetLength() / x.GetLength();
			height_ *= yScale;
			referenceRectangleHeight_ *= yScale;
			referenceRectangleWidth_ *= x.GetLength();
			if ( undoGroup != null )
			{
				Point3D newInsertionPoint = insertionPoint_;
				Vector3D newXAxis = xAxis_, newZAxis = zAxis_;
				double newHeight = height_, newWidth = referenceRectangleWidth_, newRectangleHeight = referenceRectangleHeight_;
				undoGroup.UndoStack.Push( new Command( this,
					() => { insertionPoint_ = newInsertionPoint; xAxis_ = newXAxis; zAxis_ = newZAxis; height_ = newHeight; referenceRectangleWidth_ = newWidth; referenceRectangleHeight_ = newRectangleHeight; },
					() => { insertionPoint_ = oldInsertionPoint; xAxis_ = oldXAxis; zAxis_ = oldZAxis; height_ = oldHeight; referenceRectangleWidth_ = oldWidth; referenceRectangleHeight_ = oldRectangleHeight; } ) );
			}
		}
	}
}

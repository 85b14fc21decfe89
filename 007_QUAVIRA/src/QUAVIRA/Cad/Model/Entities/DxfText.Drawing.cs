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
	public partial class DxfText
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfText()
		{
		}

		/// <summary>
		/// Constructor taking the text, its insertion point and height.
		/// </summary>
		public DxfText( string text, Point3D alignmentPoint1, double height )
		{
			text_ = text;
			alignmentPoint1_ = alignmentPoint1;
			height_ = height;
		}

		/// <summary>
		/// Whether the text is placed by its second alignment point: every alignment but left on
		/// the baseline, when the point is given.
		/// </summary>
		bool IsPlacedBySecondPoint => alignmentPoint2_.HasValue &&
			( horizontalAlignment_ != TextHorizontalAlignment.Left || verticalAlignment_ != TextVerticalAlignment.Baseline );

		/// <summary>
		/// From the text's own coordinates (the placing point at the origin, the baseline along
		/// X) to world coordinates: the plane of <see cref="ZAxis"/>, the rotation (for fitted
		/// and aligned text the direction from the first to the second alignment point), and
		/// the mirroring of the text generation flags.
		/// </summary>
		public override Matrix4D Transform
		{
			get
			{
				Point3D origin = IsPlacedBySecondPoint ? alignmentPoint2_.Value : alignmentPoint1_;
				double rotation = rotation_;
				if ( alignmentPoint2_.HasValue && ( horizontalAlignment_ == TextHorizontalAlignment.Fit || horizontalAlignment_ == TextHorizontalAlignment.Aligned ) )
				{
					Vector3D direction = alignmentPoint2_.Value - alignmentPoint1_;
					if ( direction.GetLength() > 0 )
						rotation = System.Math.Atan2( direction.Y, direction.X );
				}
				double scaleX = ( textGenerationFlags_ & TextGenerationFlags.MirroredInX ) != 0 ? -1 : 1;
				double scaleY = ( textGenerationFlags_ & TextGenerationFlags.MirroredInY ) != 0 ? -1 : 1;
				return DxfUtil.GetToWCSTransform( zAxis_ ) * Transformation4D.Translation( (Vector3D)origin ) *
					EntityDrawingUtil.RotateZ( rotation ) * Transformation4D.Scaling( scaleX, scaleY, 1 );
			}
		}

		/// <inheritdoc />
		internal override Vector3D GetZAxis()
		{
			return zAxis_;
		}

		/// <summary>
		/// The text style: the text's own, else the model's default.
		/// </summary>
		internal DxfTextStyle GetStyle( DxfModel model )
		{
			return style_ ?? model?.DefaultTextStyle;
		}

		/// <summary>
		/// The laid out text in world coordinates; <paramref name="bounds"/>, when given, gets
		/// the extents in the text's own coordinates.
		/// </summary>
		internal IList<TextChunk> GetChunks( DxfModel model, Bounds2D bounds )
		{
			DxfTextStyle style = style_;
			style_ = GetStyle( model );
			try
			{
				if ( style_ == null )
					return new TextChunk[0];
				return TextLayoutter.LayoutDxfText( this, EntityDrawingUtil.GetColor( this ), Transform, bounds );
			}
			finally
			{
				style_ = style;
			}
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory graphicsFactory )
		{
			EntityDrawingUtil.DrawChunks( GetChunks( context.Model, null ), EntityDrawingUtil.GetPathDrawer( this, context, graphicsFactory ), thickness_ );
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory )
		{
			EntityDrawingUtil.DrawChunks( GetChunks( context.Model, null ), EntityDrawingUtil.GetPathDrawer( this, context, graphicsFactory ), thickness_ );
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory )
		{
			EntityDrawingUtil.DrawChunks( GetChunks( context.Model, null ), EntityDrawingUtil.GetPathDrawer( this, context, graphicsFactory, true ), thickness_ );
		}

		/// <summary>
		/// Transforms the text with <paramref name="matrix"/>: the alignment points move, the
		/// rotation and normal follow the transformed baseline, the height scales across it and
		/// the width factor with the ratio of the two scales; a mirroring matrix flips the text
		/// in X.
		/// </summary>
		public override void TransformMe( TransformConfig config, Matrix4D matrix, CommandGroup undoGroup )
		{
			Point3D oldPoint1 = alignmentPoint1_;
			Point3D? oldPoint2 = alignmentPoint2_;
			Vector3D oldZAxis = zAxis_;
			double oldRotation = rotation_, oldHeight = height_, oldWidthFactor = widthFactor_, oldThickness = thickness_;
			TextGenerationFlags oldFlags = textGenerationFlags_;
			Matrix4D oldToOcs = DxfUtil.GetToWCSTransform( zAxis_ );
			Matrix4D baseline = oldToOcs * EntityDrawingUtil.RotateZ( rotation_ );
			Vector3D x = matrix.Transform( baseline.Transform( Vector3D.XAxis ) );
			Vector3D y = matrix.Transform( baseline.Transform( Vector3D.YAxis ) );
			Vector3D z = Vector3D.CrossProduct( x, y );
			Vector3D thicknessAxis = matrix.Transform( zAxis_ );
			Point3D wcs1 = oldToOcs.Transform( alignmentPoint1_ );
			Point3D? wcs2 = alignmentPoint2_.HasValue ? oldToOcs.Transform( alignmentPoint2_.Value ) : null;
			bool mirrored = Vector3D.DotProduct( z, thicknessAxis ) < 0;
			if ( mirrored )
			{
				// Keep the normal on the side the transformed normal points to, and mirror the
				// text in X instead.
				z = -z;
				x = -x;
				textGenerationFlags_ ^= TextGenerationFlags.MirroredInX;
			}
			zAxis_ = z.GetUnit();
			Matrix4D toOcs = DxfUtil.GetToWCSTransform( zAxis_ ).GetInverse();
			alignmentPoint1_ = toOcs.Transform( matrix.Transform( wcs1 ) );
			if ( wcs2.HasValue )
				alignmentPoint2_ = toOcs.Transform( matrix.Transform( wcs2.Value ) );
			Vector3D ocsX = toOcs.Transform( x );
			rotation_ = System.Math.Atan2( ocsX.Y, ocsX.X );
			double xScale = x.GetLength(), yScale = z.GetLength() / xScale;
			height_ *= yScale;
			widthFactor_ *= xScale / yScale;
			thickness_ *= Vector3D.DotProduct( thicknessAxis, zAxis_ );
			if ( undoGroup != null )
			{
				Point3D newPoint1 = alignmentPoint1_;
				Point3D? newPoint2 = alignmentPoint2_;
				Vector3D newZAxis = zAxis_;
				double newRotation = rotation_, newHeight = height_, newWidthFactor = widthFactor_, newThickness = thickness_;
				TextGenerationFlags newFlags = textGenerationFlags_;
				undoGroup.UndoStack.Push( new Command( this,
					() => { alignmentPoint1_ = newPoint1; alignmentPoint2_ = newPoint2; zAxis_ = newZAxis; rotation_ = newRotation; height_ = newHeight; widthFactor_ = newWidthFactor; thickness_ = newThickness; textGenerationFlags_ = newFlags; },
					() => { alignmentPoint1_ = oldPoint1; alignmentPoint2_ = oldPoint2; zAxis_ = oldZAxis; rotation_ = oldRotation; height_ = oldHeight; widthFactor_ = oldWidthFactor; thickness_ = oldThickness; textGenerationFlags_ = oldFlags; } ) );
			}
		}
	}
}

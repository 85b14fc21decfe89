using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// What a view shows, for the perspective scale of line types: the size of the viewport and
	/// the focal length of its lens.
	/// </summary>
	public interface IViewDescription
	{
		/// <summary>
		/// The viewport's width.
		/// </summary>
		double ViewportWidth { get; }

		/// <summary>
		/// The viewport's height.
		/// </summary>
		double ViewportHeight { get; }

		/// <summary>
		/// The lens' focal length, in millimetres.
		/// </summary>
		double FocalLength { get; }
	}

	/// <summary>
	/// The viewport's view: the transforms from the model to the viewport's clip space and to
	/// the paper, its scale, and its clipping.
	/// The model is seen from <see cref="Direction"/> towards <see cref="Target"/>, turned by
	/// <see cref="TwistAngle"/>; the window <see cref="ViewCenter"/> ± (width, <see cref="ViewHeight"/>) / 2
	/// of that view fills the viewport, <see cref="Center"/> ± <see cref="Size"/> / 2 on the paper.
	/// </summary>
	public partial class DxfViewport : IViewDescription
	{
		/// <summary>
		/// Gets the scale from the model to the paper (paper height over the view's height).
		/// </summary>
		public double ScaleFactor
		{
			get
			{
				double viewHeight = ViewHeight;
				return viewHeight == 0.0 ? 1.0 : Size.Y / viewHeight;
			}
		}

		/// <summary>
		/// Gets the description of the view (the viewport itself).
		/// </summary>
		public IViewDescription ViewDescription => this;

		double IViewDescription.ViewportWidth => Size.X;

		double IViewDescription.ViewportHeight => Size.Y;

		double IViewDescription.FocalLength => LensLength;

		/// <summary>
		/// The transform from world coordinates to the view's coordinates: the target at the
		/// origin, the view direction along Z, the view turned by the twist angle and moved so
		/// that the view centre is at the origin.
		/// </summary>
		internal Matrix4D GetModelToViewTransform()
		{
			Vector3D direction = Direction;
			if ( direction.X == 0.0 && direction.Y == 0.0 && direction.Z == 0.0 )
				direction = Vector3D.ZAxis;
			Matrix4D toView = DxfUtil.GetToWCSTransform( direction ).GetInverse();
			double cos = System.Math.Cos( -TwistAngle );
			double sin = System.Math.Sin( -TwistAngle );
			Matrix4D twist = new Matrix4D(
				cos, -sin, 0, 0,
				sin, cos, 0, 0,
				0, 0, 1, 0,
				0, 0, 0, 1 );
			Point3D target = Target;
			Point2D viewCenter = ViewCenter;
			return Transformation4D.Translation( -viewCenter.X, -viewCenter.Y, 0 ) * twist * toView * Transformation4D.Translation( -target.X, -target.Y, -target.Z );
		}

		/// <summary>
		/// The transform from the model to the paper: the view scaled by
		/// <see cref="ScaleFactor"/> about the viewport's centre.
		/// </summary>
		public Matrix4D GetTransform()
		{
			Point3D center = Center;
			return Transformation4D.Translation( center.X, center.Y, center.Z ) * Transformation4D.Scaling( ScaleFactor ) * GetModelToViewTransform();
		}

		/// <summary>
		/// The transform from the model to the viewport's clip space: the view's window to
		/// [-1, 1] in X and Y, the front and back clipping planes to 1 and -1 in Z.
		/// </summary>
		internal Matrix4D GetModelToClipTransform()
		{
			Size2D size = Size;
			double halfHeight = ViewHeight / 2.0;
			double halfWidth = size.Y == 0.0 ? halfHeight : halfHeight * size.X / size.Y;
			if ( halfHeight == 0.0 )
				halfHeight = halfWidth = 1.0;
			double front = FrontClipPlaneZValue;
			double back = BackClipPlaneZValue;
			if ( !( front > back ) )
			{
				front = 1.0;
				back = -1.0;
			}
			// The projection looks along -Z: the box's near side is at z = -near.
			return Transformation4D.GetOrthographicProjectionTransform( -halfWidth, halfWidth, -halfHeight, halfHeight, -front, -back ) * GetModelToViewTransform();
		}

		/// <summary>
		/// The transform from the viewport's clip space to the paper: [-1, 1] in X and Y to the
		/// viewport's rectangle.
		/// </summary>
		internal Matrix4D GetClipToPaperTransform()
		{
			Point3D center = Center;
			Size2D size = Size;
			return Transformation4D.Translation( center.X, center.Y, center.Z ) * Transformation4D.Scaling( size.X / 2.0, size.Y / 2.0, 1.0 );
		}

		/// <summary>
		/// Where <paramref name="bounds"/>, taken to clip space by <paramref name="toClip"/>,
		/// lies with respect to the clip square [-1, 1]²: inside, outside (wholly past one of its
		/// sides) or on both sides.
		/// </summary>
		public InsideTestResult ClipTest( Matrix4D toClip, IBounds3D bounds )
		{
			if ( bounds == null )
				return InsideTestResult.None;
			bool allInside = true;
			int outsideLeft = 0, outsideRight = 0, outsideBottom = 0, outsideTop = 0, count = 0;
			foreach ( Point3D corner in bounds.GetCorners() )
			{
				Vector4D p = toClip.TransformTo4D( corner );
				double w = p.W == 0.0 ? 1.0 : p.W;
				double x = p.X / w;
				double y = p.Y / w;
				count++;
				if ( x < -1.0 ) outsideLeft++;
				if ( x > 1.0 ) outsideRight++;
				if ( y < -1.0 ) outsideBottom++;
				if ( y > 1.0 ) outsideTop++;
				if ( x < -1.0 || x > 1.0 || y < -1.0 || y > 1.0 )
					allInside = false;
			}
			if ( count == 0 )
				return InsideTestResult.None;
			if ( allInside )
				return InsideTestResult.Inside;
			if ( outsideLeft == count || outsideRight == count || outsideBottom == count || outsideTop == count )
				return InsideTestResult.Outside;
			return InsideTestResult.BothSides;
		}

		/// <summary>
		/// True when the viewport shows <paramref name="entity"/>: the entity is visible in the
		/// context and its layer is not frozen in this viewport.
		/// </summary>
		public bool IsVisible( DrawContext drawContext, DxfEntity entity )
		{
			if ( !entity.IsVisibleInContext( drawContext, false ) )
				return false;
			DxfLayer layer = entity.GetLayer( drawContext );
			return layer == null || !FrozenLayers.Contains( layer );
		}

		/// <summary>
		/// The clipper that keeps what the viewport shows of the model: the outline of
		/// <see cref="ClippingBoundaryEntity"/> on the paper when the viewport has one (a light
		/// weight or 2D polyline, or a circle), else the viewport's rectangle with its front and
		/// back clipping planes.
		/// </summary>
		internal IClipper3D GetClipPolygon( GraphicsConfig config )
		{
			double linearTolerance = config == null ? 1e-6 : config.ShapeFlattenEpsilon;
			double angularTolerance = config == null ? 1e-3 : config.AngularTolerance;
			Polygon2D boundary = GetBoundaryPolygon( config );
			if ( boundary == null || boundary.Count < 3 )
				return new ViewportClipper3D( this, linearTolerance, angularTolerance );
			bool invertible;
			Matrix4D paperToModel = GetTransform().GetInverse( out invertible );
			if ( !invertible )
				return new ViewportClipper3D( this, linearTolerance, angularTolerance );
			return new ViewportClipper( paperToModel, boundary, true );
		}

		private Polygon2D GetBoundaryPolygon( GraphicsConfig config )
		{
			DxfEntity boundary = ClippingBoundaryEntity;
			IList<Point2D> points = null;
			if ( boundary is DxfLwPolyline lwPolyline )
				points = EntityDrawingUtil.GetPolyline2D( config, lwPolyline, true );
			else if ( boundary is DxfPolyline2D polyline )
				points = EntityDrawingUtil.GetPolyline2D( config, polyline.Vertices, true );
			else if ( boundary is DxfCircle circle )
			{
				int segments = config == null ? 64 : System.Math.Max( 8, config.NoOfArcLineSegments );
				List<Point2D> circlePoints = new List<Point2D>( segments );
				for ( int i = 0; i < segments; i++ )
				{
					double angle = 2.0 * System.Math.PI * i / segments;
					circlePoints.Add( new Point2D( circle.Center.X + circle.Radius * System.Math.Cos( angle ), circle.Center.Y + circle.Radius * System.Math.Sin( angle ) ) );
				}
				points = circlePoints;
			}
			if ( points == null )
				return null;
			Polygon2D polygon = new Polygon2D();
			polygon.AddRange( points );
			return polygon;
		}
	}
}

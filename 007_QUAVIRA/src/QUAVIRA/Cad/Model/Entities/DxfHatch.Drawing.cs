using System.Collections.Generic;
using QUAVIRA.Actions;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfHatch
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfHatch()
		{
		}

		/// <summary>
		/// Gives the hatch a new, empty pattern for the DXF reader to fill.
		/// </summary>
		internal void CreatePattern()
		{
			pattern_ = new DxfPattern( name_ );
		}

		/// <summary>
		/// Gives the hatch a new, empty pattern for the DWG reader to fill.
		/// </summary>
		internal void CreateNewPattern()
		{
			CreatePattern();
		}

		/// <summary>
		/// From the hatch's coordinate system (given by <see cref="ZAxis"/>, at the elevation of
		/// <see cref="ElevationPoint"/>) to world coordinates.
		/// </summary>
		public override Matrix4D Transform => DxfUtil.GetToWCSTransform( zAxis_ ) * Transformation4D.Translation( 0, 0, elevationPoint_.Z );

		/// <inheritdoc />
		internal override Vector3D GetZAxis()
		{
			return zAxis_;
		}

		/// <summary>
		/// Whether the hatch fills solid: it has no pattern lines.
		/// </summary>
		bool IsSolid => pattern_ == null || pattern_.Lines.Count == 0;

		/// <summary>
		/// The boundary loops in the hatch's coordinate system.
		/// </summary>
		List<Polyline2D> GetLoops( GraphicsConfig config )
		{
			List<Polyline2D> loops = new List<Polyline2D>();
			foreach ( BoundaryPath path in boundaryPaths_ )
			{
				Polyline2D loop = path.GetLoop( config );
				if ( loop.Count > 2 )
					loops.Add( loop );
			}
			return loops;
		}

		static IList<Polyline3D> ToWcs( IList<Polyline2D> polylines, Matrix4D toWcs )
		{
			List<Polyline3D> result = new List<Polyline3D>( polylines.Count );
			foreach ( Polyline2D polyline in polylines )
				result.Add( EntityDrawingUtil.ToWcs( polyline, toWcs ) );
			return result;
		}

		/// <summary>
		/// What the hatch draws: <paramref name="fill"/> loops (world coordinates) to fill as one
		/// area (even-odd), and <paramref name="lines"/> (world coordinates) to draw, the
		/// pattern's dashes or the boundary when the pattern is too dense and the configuration
		/// says so. Nothing while the drawing's fill mode is off.
		/// </summary>
		void GetGeometry( DrawContext context, out IList<Polyline3D> fill, out IList<Polyline3D> lines )
		{
			fill = new Polyline3D[0];
			lines = new Polyline3D[0];
			if ( context.Model != null && !context.Model.Header.FillMode )
				return;
			GraphicsConfig config = context.Config;
			List<Polyline2D> loops = GetLoops( config );
			Matrix4D toWcs = Transform;
			if ( IsSolid )
			{
				fill = ToWcs( loops, toWcs );
				return;
			}
			bool overflow;
			List<Polyline2D> segments = pattern_.GetSegments( loops, config.MaxHatchPatternLineRepeatCount, config.MaxHatchPatternDashPatternRepeatCount, out overflow );
			if ( !overflow )
				lines = ToWcs( segments, toWcs );
			else if ( config.HatchOverflowHandling == HatchOverflowHandling.SolidFill )
				fill = ToWcs( loops, toWcs );
			else if ( config.HatchOverflowHandling == HatchOverflowHandling.DrawBoundary )
				lines = ToWcs( loops, toWcs );
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory graphicsFactory )
		{
			IList<Polyline3D> fill, lines;
			GetGeometry( context, out fill, out lines );
			IList<Polyline4D> area = EntityDrawingUtil.Transform( context, fill, true );
			if ( area.Count > 0 )
				graphicsFactory.CreatePathAsOne( this, context, context.GetPlotColor( this ), false, area, true );
			EntityDrawingUtil.Draw( this, context, graphicsFactory, lines, false );
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory )
		{
			IList<Polyline3D> fill, lines;
			GetGeometry( context, out fill, out lines );
			IList<Polyline4D> area = EntityDrawingUtil.Transform( context, fill, true );
			if ( area.Count > 0 )
				DrawingHelpers.WritePolylineGroup( this, context, graphicsFactory, context.GetPlotColor( this ), false, true, false, false, area );
			EntityDrawingUtil.Draw( this, context, graphicsFactory, lines, false );
		}

		/// <summary>
		/// Draws the filled area as triangles (holes left out) and the pattern as lines.
		/// </summary>
		public override void DrawInternal( DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory )
		{
			IList<Polyline3D> fill, lines;
			GetGeometry( context, out fill, out lines );
			if ( fill.Count > 0 )
			{
				Matrix4D toWcs = Transform, fromWcs = toWcs.GetInverse();
				List<IList<Point2D>> loops = new List<IList<Point2D>>();
				foreach ( Polyline3D loop in fill )
				{
					List<Point2D> points = new List<Point2D>( loop.Count );
					foreach ( Point3D point in loop )
						points.Add( fromWcs.TransformTo2D( point ) );
					loops.Add( points );
				}
				List<Triangulator2D.Triangle> triangles = new List<Triangulator2D.Triangle>();
				List<Point2D> vertices = new List<Point2D>();
				Triangulator2D.Triangulate( loops, triangles, vertices );
				List<Polyline3D> faces = new List<Polyline3D>( triangles.Count );
				foreach ( Triangulator2D.Triangle triangle in triangles )
					faces.Add( new Polyline3D( true, toWcs.TransformTo3D( vertices[triangle.I0] ), toWcs.TransformTo3D( vertices[triangle.I1] ), toWcs.TransformTo3D( vertices[triangle.I2] ) ) );
				EntityDrawingUtil.DrawFilled( this, context, graphicsFactory, faces );
			}
			EntityDrawingUtil.Draw( this, context, graphicsFactory, lines );
		}

		/// <summary>
		/// Transforms the hatch with <paramref name="matrix"/>: its plane follows the transformed
		/// normal, and the boundaries, seed points and pattern are carried into the new
		/// coordinate system.
		/// </summary>
		public override void TransformMe( TransformConfig config, Matrix4D matrix, CommandGroup undoGroup )
		{
			List<BoundaryPath> oldPaths = new List<BoundaryPath>();
			foreach ( BoundaryPath path in boundaryPaths_ )
				oldPaths.Add( path.Clone() );
			List<Point2D> oldSeeds = new List<Point2D>( seedPoints_ );
			DxfPattern oldPattern = pattern_?.Clone();
			Vector3D oldZAxis = zAxis_;
			Point3D oldElevation = elevationPoint_;
			double oldScale = scale_, oldAngle = hatchPatternAngle_;
			Matrix4D oldToWcs = Transform;
			zAxis_ = Vector3D.CrossProduct( matrix.Transform( oldToWcs.Transform( Vector3D.XAxis ) ), matrix.Transform( oldToWcs.Transform( Vector3D.YAxis ) ) ).GetUnit();
			Matrix4D toNew = DxfUtil.GetToWCSTransform( zAxis_ ).GetInverse() * matrix * oldToWcs;
			elevationPoint_ = new Point3D( elevationPoint_.X, elevationPoint_.Y, toNew.Transform( Point3D.Zero ).Z );
			toNew = Transform.GetInverse() * matrix * oldToWcs;
			foreach ( BoundaryPath path in boundaryPaths_ )
				path.TransformBy( toNew );
			for ( int i = 0; i < seedPoints_.Count; ++i )
				seedPoints_[i] = toNew.TransformTo2D( seedPoints_[i] );
			pattern_?.TransformBy( toNew );
			Vector3D x = toNew.Transform( Vector3D.XAxis );
			scale_ *= x.GetLength();
			hatchPatternAngle_ += System.Math.Atan2( x.Y, x.X );
			if ( undoGroup != null )
			{
				List<BoundaryPath> newPaths = new List<BoundaryPath>();
				foreach ( BoundaryPath path in boundaryPaths_ )
					newPaths.Add( path.Clone() );
				List<Point2D> newSeeds = new List<Point2D>( seedPoints_ );
				DxfPattern newPattern = pattern_?.Clone();
				Vector3D newZAxis = zAxis_;
				Point3D newElevation = elevationPoint_;
				double newScale = scale_, newAngle = hatchPatternAngle_;
				undoGroup.UndoStack.Push( new Command( this,
					() => Restore( newPaths, newSeeds, newPattern, newZAxis, newElevation, newScale, newAngle ),
					() => Restore( oldPaths, oldSeeds, oldPattern, oldZAxis, oldElevation, oldScale, oldAngle ) ) );
			}
		}

		void Restore( List<BoundaryPath> paths, List<Point2D> seeds, DxfPattern pattern, Vector3D zAxis, Point3D elevation, double scale, double angle )
		{
			boundaryPaths_.Clear();
			foreach ( BoundaryPath path in paths )
				boundaryPaths_.Add( path.Clone() );
			seedPoints_.Clear();
			seedPoints_.AddRange( seeds );
			pattern_ = pattern?.Clone();
			zAxis_ = zAxis;
			elevationPoint_ = elevation;
			scale_ = scale;
			hatchPatternAngle_ = angle;
		}
	}
}

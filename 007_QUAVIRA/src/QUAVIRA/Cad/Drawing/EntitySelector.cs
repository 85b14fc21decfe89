using System.Collections.Generic;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// Finds the entities drawn nearest to a point.
	/// </summary>
	public static class EntitySelector
	{
		/// <summary>
		/// The visible model space entities of <paramref name="model"/> whose drawing, transformed
		/// by <paramref name="transform"/> and projected onto z = 0, passes nearest to
		/// <paramref name="point"/>: one list for each entity at that least distance, the entity
		/// followed, for a part drawn by an entity within it (a block reference's), by that
		/// entity. <paramref name="distance"/> receives the least distance, in the coordinates of
		/// <paramref name="point"/>; it is left as it is when nothing is drawn.
		/// </summary>
		public static IList<IList<DxfEntity>> GetClosestEntities( DxfModel model, GraphicsConfig config, Matrix4D transform, Point2D point, ref double distance )
		{
			List<IList<DxfEntity>> closest = new List<IList<DxfEntity>>();
			double least = double.MaxValue;
			DistanceCollector collector = new DistanceCollector( point, config.ShapeFlattenEpsilon );
			using ( DrawContext.Wireframe.ModelSpace context = new DrawContext.Wireframe.ModelSpace( model, config, transform ) )
			{
				foreach ( DxfEntity entity in model.Entities )
				{
					if ( !context.IsVisible( entity ) )
						continue;
					collector.Reset();
					entity.DrawInternal( context, collector );
					if ( collector.Nearest == null || collector.Distance > least )
						continue;
					if ( collector.Distance < least )
						closest.Clear();
					least = collector.Distance;
					closest.Add( collector.Nearest == entity ? new DxfEntity[] { entity } : new DxfEntity[] { entity, collector.Nearest } );
				}
			}
			if ( closest.Count > 0 )
				distance = least;
			return closest;
		}

		/// <summary>
		/// Keeps the least distance from the point to what is drawn, and the entity that drew it.
		/// </summary>
		private sealed class DistanceCollector : IWireframeGraphicsFactory2
		{
			public DistanceCollector( Point2D point, double shapeFlattenEpsilon )
			{
				point_ = point;
				shapeFlattenEpsilon_ = shapeFlattenEpsilon;
			}

			public DxfEntity Nearest { get; private set; }

			public double Distance { get; private set; }

			public void Reset()
			{
				Nearest = null;
				Distance = double.MaxValue;
			}

			public void BeginGeometry( DxfEntity entity, DrawContext.Wireframe drawContext, ArgbColor color, bool forText, bool fill, bool isShellContribution )
			{
			}

			public void EndGeometry()
			{
			}

			public void CreatePolyline( DxfEntity entity, Polyline4D polyline )
			{
				int count = polyline.Count;
				if ( count == 0 )
					return;
				Point2D previous = (Point2D)polyline[polyline.Closed ? count - 1 : 0];
				Update( entity, previous );
				for ( int i = polyline.Closed ? 0 : 1; i < count; i++ )
				{
					Point2D next = (Point2D)polyline[i];
					Update( entity, new Segment2D( previous, next ).GetClosestPoint( point_ ) );
					previous = next;
				}
			}

			public void CreateShape( DxfEntity entity, IShape4D shape )
			{
				foreach ( Polyline4D polyline in shape.ToPolylines4D( shapeFlattenEpsilon_ ) )
					CreatePolyline( entity, polyline );
			}

			private void Update( DxfEntity entity, Point2D p )
			{
				double d = ( p - point_ ).GetLength();
				if ( d < Distance )
				{
					Distance = d;
					Nearest = entity;
				}
			}

			private readonly Point2D point_;
			private readonly double shapeFlattenEpsilon_;
		}
	}
}

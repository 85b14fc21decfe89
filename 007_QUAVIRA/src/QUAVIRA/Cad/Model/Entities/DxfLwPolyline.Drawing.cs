using System.Collections.Generic;
using QUAVIRA.Actions;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfLwPolyline : IVertex2DCollection
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfLwPolyline()
		{
		}

		/// <summary>
		/// Constructor taking the vertex positions.
		/// </summary>
		public DxfLwPolyline( IEnumerable<Point2D> points )
		{
			foreach ( Point2D point in points )
				vertices_.Add( new Vertex( point ) );
		}

		/// <summary>
		/// Whether the last vertex joins the first.
		/// </summary>
		public bool Closed
		{
			get => ( rawFlags_ & PolylineFlags.Closed ) != 0;
			set => rawFlags_ = value ? rawFlags_ | PolylineFlags.Closed : rawFlags_ & ~PolylineFlags.Closed;
		}

		/// <summary>
		/// The polyline flags, as written (DXF group 70); the readers set them as
		/// <see cref="RawFlags"/>.
		/// </summary>
		public PolylineFlags Type
		{
			get => rawFlags_;
			set => rawFlags_ = value;
		}

		/// <summary>
		/// From the polyline's coordinate system (given by <see cref="ZAxis"/>, at
		/// <see cref="Elevation"/>) to world coordinates.
		/// </summary>
		public override Matrix4D Transform => DxfUtil.GetToWCSTransform( zAxis_ ) * Transformation4D.Translation( 0, 0, elevation_ );

		/// <inheritdoc />
		internal override Vector3D GetZAxis()
		{
			return zAxis_;
		}

		int IVertex2DCollection.Count => vertices_.Count;

		IVertex2D IVertex2DCollection.GetIVertex2D( int index )
		{
			return vertices_[index];
		}

		/// <summary>
		/// The outline in world coordinates, and with a thickness its extruded copy and the lines
		/// joining the vertices.
		/// </summary>
		IList<Polyline3D> GetWcsPolylines( DrawContext context )
		{
			Matrix4D toWcs = Transform;
			Polyline3D outline = EntityDrawingUtil.ToWcs( EntityDrawingUtil.GetPolyline2D( context?.Config, this, Closed ), toWcs );
			List<Polyline3D> polylines = new List<Polyline3D>();
			polylines.Add( outline );
			if ( thickness_ != 0 )
			{
				Vector3D extrusion = thickness_ * zAxis_;
				Polyline3D top = new Polyline3D( outline.Count, outline.Closed );
				foreach ( Point3D point in outline )
				{
					top.Add( point + extrusion );
					polylines.Add( new Polyline3D( point, point + extrusion ) );
				}
				polylines.Add( top );
			}
			return polylines;
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory graphicsFactory )
		{
			EntityDrawingUtil.Draw( this, context, graphicsFactory, GetWcsPolylines( context ), false );
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory )
		{
			EntityDrawingUtil.Draw( this, context, graphicsFactory, GetWcsPolylines( context ), false );
		}

		/// <inheritdoc />
		public override void DrawInternal( DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory )
		{
			EntityDrawingUtil.Draw( this, context, graphicsFactory, GetWcsPolylines( context ) );
		}

		/// <summary>
		/// Transforms the polyline with <paramref name="matrix"/>: the vertices are carried into
		/// the new coordinate system of the transformed normal; widths and thickness scale.
		/// </summary>
		public override void TransformMe( TransformConfig config, Matrix4D matrix, CommandGroup undoGroup )
		{
			Matrix4D oldToWcs = Transform;
			Vector3D z = matrix.Transform( zAxis_ );
			Vector3D newZAxis = Vector3D.CrossProduct( matrix.Transform( oldToWcs.Transform( Vector3D.XAxis ) ), matrix.Transform( oldToWcs.Transform( Vector3D.YAxis ) ) ).GetUnit();
			Matrix4D toNew = DxfUtil.GetToWCSTransform( newZAxis ).GetInverse() * matrix * oldToWcs;
			double scale = toNew.Transform( Vector3D.XAxis ).GetLength();
			bool mirrored = matrix.GetDeterminant() < 0;
			zAxis_ = newZAxis;
			thickness_ *= Vector3D.DotProduct( z, zAxis_ );
			elevation_ = toNew.Transform( Point3D.Zero ).Z;
			constantWidth_ *= scale;
			foreach ( Vertex vertex in vertices_ )
			{
				vertex.Position = toNew.TransformTo2D( vertex.Position );
				vertex.StartWidth *= scale;
				vertex.EndWidth *= scale;
				if ( mirrored )
					vertex.Bulge = -vertex.Bulge;
			}
		}

		public partial class Vertex
		{
			/// <summary>
			/// Constructor.
			/// </summary>
			public Vertex()
			{
			}

			/// <summary>
			/// Constructor taking the position.
			/// </summary>
			public Vertex( Point2D position )
			{
				position_ = position;
			}
		}
	}
}

using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using QUAVIRA.OpenGL.Win;
using GL = QUAVIRA.OpenGL.GL;
using Mode = QUAVIRA.OpenGL.Mode;

namespace QUAVIRA.Cad.Drawing.OpenGL
{
	/// <summary>
	/// Draws a model with OpenGL in a rendering context. The entities draw themselves through the
	/// wireframe graphics factory into lines and filled triangles in the coordinates of the
	/// transform given; <see cref="EndDrawableCreation"/> compiles them into a display list that
	/// <see cref="Paint"/> replays. The projection and model-view matrices are the caller's.
	/// </summary>
	public class GLGraphics3D : IWireframeGraphicsFactory2, IDisposable
	{
		/// <summary>
		/// Creates the graphics with a copy of the black background settings.
		/// </summary>
		public GLGraphics3D()
		{
			config_ = (GraphicsConfig)GraphicsConfig.BlackBackgroundCorrectForBackColor.Clone();
		}

		/// <summary>
		/// The graphics configuration the drawables are made with.
		/// </summary>
		public GraphicsConfig GraphicsConfig
		{
			get { return config_; }
		}

		/// <summary>
		/// The rendering context drawn in, null before <see cref="Initialize"/>.
		/// </summary>
		public RenderingContext RenderingContext
		{
			get { return renderingContext_; }
		}

		/// <summary>
		/// Draws from now on in <paramref name="renderingContext"/>, which becomes current.
		/// </summary>
		public void Initialize( RenderingContext renderingContext )
		{
			renderingContext_ = renderingContext;
			renderingContext_.MakeCurrent();
		}

		/// <summary>
		/// Adds the drawables of the visible model space entities of <paramref name="model"/>, with
		/// <paramref name="transform"/> applied.
		/// </summary>
		public void CreateDrawables( DxfModel model, Matrix4D transform )
		{
			using ( DrawContext.Wireframe.ModelSpace context = new DrawContext.Wireframe.ModelSpace( model, config_, transform ) )
			{
				foreach ( DxfEntity entity in model.Entities )
				{
					if ( context.IsVisible( entity ) )
						entity.DrawInternal( context, this);
				}
			}
		}

		/// <summary>
		/// Compiles the drawables added since the last call into the display list that
		/// <see cref="Paint"/> draws, in place of the former one.
		/// </summary>
		public void EndDrawableCreation()
		{
			renderingContext_.MakeCurrent();
			if ( displayList_ != 0 )
				GL.DeleteLists( displayList_, 1 );
			displayList_ = GL.GenLists( 1 );
			GL.NewList( displayList_, QUAVIRA.OpenGL.ListMode.COMPILE );
			foreach ( Primitive primitive in primitives_ )
			{
				GL.Color3ub( primitive.Color.R, primitive.Color.G, primitive.Color.B );
				GL.Begin( primitive.Mode );
				foreach ( Vector4D point in primitive.Points )
					GL.Vertex4d( point.X, point.Y, point.Z, point.W );
				GL.End();
			}
			GL.EndList();
			primitives_.Clear();
		}

		/// <summary>
		/// Sets the viewport to the client area of <paramref name="width"/> by
		/// <paramref name="height"/> pixels; nothing before <see cref="Initialize"/>.
		/// </summary>
		public void Resize( int width, int height )
		{
			if ( renderingContext_ == null )
				return;
			renderingContext_.MakeCurrent();
			GL.Viewport( 0, 0, width, height );
		}

		/// <summary>
		/// Clears the client area of <paramref name="width"/> by <paramref name="height"/> pixels,
		/// draws the display list with the current matrices and shows the frame.
		/// </summary>
		public void Paint( int width, int height )
		{
			if ( renderingContext_ == null )
				return;
			renderingContext_.MakeCurrent();
			GL.Viewport( 0, 0, width, height );
			GL.Clear( QUAVIRA.OpenGL.ClearBufferFlags.COLOR_BUFFER_BIT | QUAVIRA.OpenGL.ClearBufferFlags.DEPTH_BUFFER_BIT );
			if ( displayList_ != 0 )
				GL.CallList( displayList_ );
			renderingContext_.SwapBuffers();
		}

		/// <summary>
		/// Releases the rendering context, and with it the display list.
		/// </summary>
		public void Dispose()
		{
			if ( renderingContext_ != null )
				renderingContext_.Dispose();
			renderingContext_ = null;
			displayList_ = 0;
		}

		/// <summary>
		/// A geometry's closed polylines are filled together when it is filled (inner ones make
		/// holes); a shell contribution is drawn as lines.
		/// </summary>
		public void BeginGeometry( DxfEntity entity, DrawContext.Wireframe drawContext, ArgbColor color, bool forText, bool fill, bool isShellContribution )
		{
			color_ = color;
			fill_ = fill && !isShellContribution;
			loops_.Clear();
		}

		public void CreatePolyline( DxfEntity entity, Polyline4D polyline )
		{
			if ( fill_ && polyline.Closed && polyline.Count > 2 )
				loops_.Add( polyline );
			else
				AddLines( polyline );
		}

		/// <summary>
		/// The shape is flattened with the configuration's flatten epsilon; a filled shape is
		/// filled on its own.
		/// </summary>
		public void CreateShape( DxfEntity entity, IShape4D shape )
		{
			if ( shape.IsEmpty )
				return;
			IList<Polyline4D> polylines = shape.ToPolylines4D( config_.ShapeFlattenEpsilon );
			if ( shape.IsFilled )
				AddFill( polylines );
			else
			{
				foreach ( Polyline4D polyline in polylines )
					AddLines( polyline );
			}
		}

		public void EndGeometry()
		{
			if ( loops_.Count > 0 )
				AddFill( loops_ );
			loops_.Clear();
		}

		private void AddLines( Polyline4D polyline )
		{
			if ( polyline.Count == 0 )
				return;
			Mode mode = polyline.Count == 1 ? Mode.POINTS : polyline.Closed ? Mode.LINE_LOOP : Mode.LINE_STRIP;
			primitives_.Add( new Primitive( color_, mode, new List<Vector4D>( polyline ) ) );
		}

		/// <summary>
		/// Fills the region of the closed polylines (even-odd) with triangles, triangulated in the
		/// XY plane at the depth of the first point.
		/// </summary>
		private void AddFill( IList<Polyline4D> polylines )
		{
			List<IList<Point2D>> loops = new List<IList<Point2D>>( polylines.Count );
			double z = 0;
			foreach ( Polyline4D polyline in polylines )
			{
				List<Point2D> loop = new List<Point2D>( polyline.Count );
				foreach ( Vector4D point in polyline )
				{
					if ( loops.Count == 0 && loop.Count == 0 )
						z = ( (Point3D)point ).Z;
					loop.Add( (Point2D)point );
				}
				loops.Add( loop );
			}
			List<Triangulator2D.Triangle> triangles = new List<Triangulator2D.Triangle>();
			List<Point2D> vertices = new List<Point2D>();
			Triangulator2D.Triangulate( loops, triangles, vertices );
			if ( triangles.Count == 0 )
				return;
			List<Vector4D> points = new List<Vector4D>( 3 * triangles.Count );
			foreach ( Triangulator2D.Triangle triangle in triangles )
			{
				points.Add( new Point3D( vertices[triangle.I0].X, vertices[triangle.I0].Y, z ) );
				points.Add( new Point3D( vertices[triangle.I1].X, vertices[triangle.I1].Y, z ) );
				points.Add( new Point3D( vertices[triangle.I2].X, vertices[triangle.I2].Y, z ) );
			}
			primitives_.Add( new Primitive( color_, Mode.TRIANGLES, points ) );
		}

		/// <summary>
		/// What one Begin/End pair draws.
		/// </summary>
		private sealed class Primitive
		{
			public Primitive( ArgbColor color, Mode mode, List<Vector4D> points )
			{
				Color = color;
				Mode = mode;
				Points = points;
			}

			public readonly ArgbColor Color;
			public readonly Mode Mode;
			public readonly List<Vector4D> Points;
		}

		private readonly GraphicsConfig config_;
		private readonly List<Primitive> primitives_ = new List<Primitive>();
		private readonly List<Polyline4D> loops_ = new List<Polyline4D>();
		private RenderingContext renderingContext_;
		private uint displayList_;
		private ArgbColor color_;
		private bool fill_;
	}
}

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wpf
{
	/// <summary>
	/// Draws wireframe graphics onto WPF: each geometry becomes a drawing visual of
	/// <see cref="Canvas"/>, in drawing coordinates (the canvas's render transform places them).
	/// Lines are one pixel wide where the caller sets <see cref="GraphicsConfig.DotsPerInch"/>
	/// to 100 times the drawing units a pixel spans, as the WPF viewer does.
	/// </summary>
	public class WpfWireframeGraphics3DUsingDrawingVisual
	{
		/// <summary>
		/// Creates the graphics with an empty canvas.
		/// </summary>
		public WpfWireframeGraphics3DUsingDrawingVisual()
		{
			canvas_ = new VisualCanvas();
		}

		/// <summary>
		/// The graphics configuration.
		/// </summary>
		public GraphicsConfig Config
		{
			get { return config_; }
			set { config_ = value; }
		}

		/// <summary>
		/// The canvas showing the drawing visuals.
		/// </summary>
		public Canvas Canvas
		{
			get { return canvas_; }
		}

		/// <summary>
		/// The drawing visuals of the canvas; clear them to draw anew.
		/// </summary>
		public VisualCollection DrawingVisuals
		{
			get { return canvas_.Visuals; }
		}

		/// <summary>
		/// A factory adding what is drawn through it to <see cref="DrawingVisuals"/>.
		/// </summary>
		public IWireframeGraphicsFactory2 CreateGraphicsFactory()
		{
			return new GraphicsFactory( this );
		}

		/// <summary>
		/// A canvas whose visual children are its drawing visuals.
		/// </summary>
		private sealed class VisualCanvas : Canvas
		{
			public VisualCanvas()
			{
				Visuals = new VisualCollection( this );
			}

			public readonly VisualCollection Visuals;

			protected override int VisualChildrenCount
			{
				get { return Visuals.Count; }
			}

			protected override Visual GetVisualChild( int index )
			{
				return Visuals[index];
			}
		}

		/// <summary>
		/// Turns each geometry into a drawing visual: its polylines and shapes as one path
		/// geometry, filled or stroked in its colour.
		/// </summary>
		private sealed class GraphicsFactory : IWireframeGraphicsFactory2
		{
			public GraphicsFactory( WpfWireframeGraphics3DUsingDrawingVisual owner )
			{
				owner_ = owner;
			}

			public void BeginGeometry( DxfEntity entity, DrawContext.Wireframe drawContext, ArgbColor color, bool forText, bool fill, bool isShellContribution )
			{
				brush_ = new SolidColorBrush( Color.FromArgb( color.A, color.R, color.G, color.B ) );
				fill_ = fill && !isShellContribution;
				geometry_ = new PathGeometry();
			}

			public void CreatePolyline( DxfEntity entity, Polyline4D polyline )
			{
				if ( polyline.Count == 0 )
					return;
				PathFigure figure = new PathFigure();
				figure.StartPoint = ToPoint( polyline[0] );
				figure.IsClosed = polyline.Closed;
				figure.IsFilled = fill_;
				List<Point> points = new List<Point>( polyline.Count );
				for ( int i = 1; i < polyline.Count; i++ )
					points.Add( ToPoint( polyline[i] ) );
				figure.Segments.Add( new PolyLineSegment( points, true ) );
				geometry_.Figures.Add( figure );
			}

			/// <summary>
			/// The shape is flattened to within half a pixel.
			/// </summary>
			public void CreateShape( DxfEntity entity, IShape4D shape )
			{
				bool fill = fill_;
				fill_ = shape.IsFilled;
				foreach ( Polyline4D polyline in shape.ToPolylines4D( 0.5 * GetPixelSize() ) )
					CreatePolyline( entity, polyline );
				fill_ = fill;
			}

			public void EndGeometry()
			{
				if ( geometry_.Figures.Count == 0 )
					return;
				geometry_.FillRule = FillRule.EvenOdd;
				DrawingVisual visual = new DrawingVisual();
				using ( DrawingContext context = visual.RenderOpen() )
					context.DrawGeometry( brush_, new Pen( brush_, GetPixelSize() ), geometry_ );
				owner_.DrawingVisuals.Add( visual );
			}

			private double GetPixelSize()
			{
				return owner_.Config.DotsPerInch / 100;
			}

			private static Point ToPoint( Vector4D point )
			{
				return new Point( point.X / point.W, point.Y / point.W );
			}

			private readonly WpfWireframeGraphics3DUsingDrawingVisual owner_;
			private SolidColorBrush brush_;
			private bool fill_;
			private PathGeometry geometry_;
		}

		private readonly VisualCanvas canvas_;
		private GraphicsConfig config_ = GraphicsConfig.WhiteBackground;
	}
}

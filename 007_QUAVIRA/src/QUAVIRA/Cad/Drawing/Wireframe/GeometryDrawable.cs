using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	/// <summary>
	/// Base class of drawables representing simple entities (points/lines/polylines) that support static clipping
	/// with an IClipper3D.
	/// </summary>
	internal abstract class GeometryDrawable : IDrawable, IDrawableWithOptionalBounds, IDrawableFactory
	{
		private int _csDepthOffset;

		#region Constructors and destructors
		/// <summary>
		/// Default constructor.
		/// </summary>
		protected GeometryDrawable()
		{ }

		/// <summary>
		/// Constructor with CS depth offset.
		/// </summary>
		/// <param name="csDepthOffset">The CS depth offset.</param>
		protected GeometryDrawable(int csDepthOffset)
		{
			_csDepthOffset = csDepthOffset;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The CS depth above OCS CS at which this drawable should be drawn.
		/// </summary>
		public int CsDepthOffset
		{
			get { return _csDepthOffset; }
			set { _csDepthOffset = value; }
		}

		/// <summary>
		/// Get a drawable really representing the bounds or null, if its not clear/available.
		/// </summary>
		public IDrawable BoundsDrawable
		{
			get { return this; }
		}

		/// <summary>
		/// Get the bounds expected to be returned from GetBounds.
		/// </summary>
		public virtual IBounds3D? Bounds
		{
			get { return null; }
		}
		#endregion

		#region Public abstract functions
		/// <summary>
		/// Gets the bounds of the drawable in the OCS of the current context.
		/// </summary>
		public abstract IBounds3D? GetBounds(DrawableDrawContext context, out bool transformed);

		/// <summary>
		/// Clips this drawable against the clipping planes in a draw context.
		/// </summary>
		/// <param name="context">The draw context for which the clipping should be performed.</param>
		/// <param name="clippedDrawable">Gets the result of the clip.</param>
		/// <returns>Whether the drawable was inside, outside or crossed the clipping planes.</returns>
		public abstract InsideTestResult Clip(DrawableDrawContext context, out IDrawable clippedDrawable);

		/// <summary>
		/// Draw the drawable to a drawer.
		/// </summary>
		/// <param name="context">Draw context to use for the drawing.</param>
		/// <param name="drawer">The drawer to draw to.</param>
		public abstract void Draw(DrawableDrawContext context, IDrawer2D drawer);

		/// <summary>
		/// Gets the world-axis aligned bounds of this drawable in the CS of the context.
		/// </summary>
		/// <param name="context">The draw context with which this request is made.</param>
		/// <param name="worldBounds">Bounds into which the world bounds are added.</param>
		/// <param name="byZoomExtents">Whether to include only what we want included as bounds for zoom extents.</param>
		public abstract void GetWorldBounds(DrawableDrawContext context, Bounds3D worldBounds,
		                                    bool byZoomExtents);

		/// <summary>
		/// Whether a drawable is visible under a draw context.
		/// </summary>
		/// <returns>True if visible, else false.</returns>
		public abstract bool ClipTest(DrawableDrawContext context, ref bool allInside);
		#endregion

		#region Private functions

		/// <summary>
		/// Turns the clipper's verdict on a polyline already in the context CS into a drawable.
		/// Inside keeps this object, Outside gives the shared empty drawable, and Crossing builds
		/// new drawables at the context CS depth from the pieces.
		/// </summary>
		private InsideTestResult Clip(
			DrawableDrawContext context, IClipper3D clipper, Polyline3D polyline, out IDrawable clippedDrawable)
		{
			IList<Polyline3D?> polylines;
			InsideTestResult result = clipper.Clip(polyline, out polylines);

			switch (result)
			{
				case InsideTestResult.Inside:
					clippedDrawable = this;
					break;

				case InsideTestResult.Outside:
					clippedDrawable = EmptyDrawable.Empty;
					break;

				case InsideTestResult.BothSides:
					int csDepthOffset = context.ContextState!.ContextCsDepthOffset;
					// With a single piece the result is a point, segment or polyline rather than a
					// list of one. The null-forgiving operator assumes the clipper never returns
					// an empty piece here.
					if (polylines.Count == 1)
					{
						// Simple special case.
						clippedDrawable = CreateDrawable(csDepthOffset, polylines[0]!)!;
					}
					else
					{
						// Empty pieces are skipped by AddDrawable, so the list may hold fewer
						// entries than the clipper returned.
						DrawableList clippedList = new DrawableList(csDepthOffset);
						foreach (Polyline3D? pl in polylines)
						{
							AddDrawable(clippedList, csDepthOffset, pl!);
						}
						clippedDrawable = clippedList;
					}
					break;

				default:
					// Any verdict other than the three handled above is treated as an error.
					throw new Exception($"{StringLookup.GetString(97834)}{result}{StringLookup.GetString(98295)}");
			}

			return result;
		}

		#endregion

		#region Public Static Functions

		/// <summary>
		/// Create the appropriate specialized simple drawable to represent the polyline.
		/// </summary>
		/// <param name="csDepthOffset">The cs depth offset of the drawable.</param>
		/// <param name="polyline">The polyline.</param>
		/// <returns>The drawable.</returns>
		/// <remarks>The polyline is assumed to be non-empty. If the input polyline is empty, we may return null.</remarks>
		public static IDrawable? CreateDrawable(int csDepthOffset, Polyline3D polyline)
		{
			// An empty polyline gives null; callers must check for it, as AddDrawable does.
			if (polyline.Count == 0)
			{
				return null;
			}
			IDrawable drawable;
			// The kind is chosen by point count: more than 2 gives a polyline, exactly 2 a
			// segment, and 1 a point. A closed two-point polyline therefore becomes an open
			// segment.
			if (polyline.Count > 2)
			{
				// The polyline is stored by reference, not copied, so later edits to it show
				// through.
				drawable = new PolylineDrawable(csDepthOffset, polyline);
			}
			else if (polyline.Count == 2)
			{
				drawable = new SegmentDrawable(csDepthOffset, polyline[0], polyline[1]);
			}
			else
			{
				drawable = new PointDrawable(csDepthOffset, polyline[0]);
			}
			return drawable;
		}

		/// <summary>
		/// Move the given polyline to the appropriate specialized simple drawable in the draw list.
		/// </summary>
		/// <param name="list">The list to which to add our drawable.</param>
		/// <param name="csDepthOffset">The csDepthOffset of this drawable.</param>
		/// <param name="polyline">The polyline.</param>
		public static void AddDrawable(IList<IDrawable> list, int csDepthOffset, Polyline3D polyline)
		{
			IDrawable? drawable = CreateDrawable(csDepthOffset, polyline);
			if (drawable != null)
			{
				list.Add(drawable);
			}
		}
		#endregion

		IDrawableInstance IDrawableFactory.CreateInstance(DrawableDrawContext context)
		{
			// Each call wraps this drawable in a new instance of its own.
			return new EmptyDrawableInstance.BoundsWrapperInstance(this);
		}

		/// <summary>
		/// A wireframe drawable point.
		/// </summary>
		internal class PointDrawable : GeometryDrawable
		{
			/// <summary>
			/// Default constructor.
			/// </summary>
			public PointDrawable()
			{
			}

			/// <summary>
			/// Constructor with cs depth offset.
			/// </summary>
			/// <param name="csDepthOffset">The cs depth offset.</param>
			public PointDrawable(int csDepthOffset) : base(csDepthOffset)
			{
			}

			/// <summary>
			/// Constructor with position.
			/// </summary>
			/// <param name="point">The position.</param>
			public PointDrawable(Point3D point)
			{
				_point = point;
			}

			/// <summary>
			/// Constructor with cs depth offset and position.
			/// </summary>
			/// <param name="csDepthOffset">The cs depth offset.</param>
			/// <param name="point">The position.</param>
			public PointDrawable(int csDepthOffset, Point3D point) : base(csDepthOffset)
			{
				_point = point;
			}

			/// <summary>
			/// The position of the drawable.
			/// </summary>
			public Point3D Point
			{
				get { return _point; }
				set { _point = value; }
			}
			private Point3D _point;

			#region IDrawableWithStaticBounds Members
			/// <summary>
			/// Get the bounds expected to be returned from GetBounds.
			/// </summary>
			public override IBounds3D Bounds => _point;

			///<summary>
			/// Whether a drawable is visible under a draw context.
			///</summary>
			///<returns>True if visible, else false.</returns>
			public override bool ClipTest(DrawableDrawContext context, ref bool allInside)
			{
				Matrix4D viewClipCs = context.CurrentCoordSystem.OcsToViewClipCs.Matrix;
				// If a parent is already known to be inside, or there is no clip square, the test
				// passes. Otherwise only the 2D projection is tested against the square, so depth
				// is ignored.
				return allInside || context.ClipSquare == null ||
				       context.ClipSquare.ClipTest(viewClipCs.TransformTo2D(_point)) !=
				       InsideTestResult.Outside;
			}

			/// <summary>
			/// Gets the bounds of the drawable in the OCS of the current context.
			/// </summary>
			public override IBounds3D? GetBounds(DrawableDrawContext context, out bool transformed)
			{
				transformed = true;
				return _point;
			}

			/// <summary>
			/// Clips this drawable against the clipping planes in a draw context.
			/// </summary>
			/// <param name="context">The draw context for which the clipping should be performed.</param>
			/// <param name="clippedDrawable">Gets the result of the clip.</param>
			/// <returns>Whether the drawable was inside, outside or crossed the clipping planes.</returns>
			public override InsideTestResult Clip(DrawableDrawContext context, out IDrawable clippedDrawable)
			{
				IClipper3D? clipper = context.ContextState?.Clipper;
				if (clipper == null)
				{
					clippedDrawable = this;
					return InsideTestResult.Inside;
				}

				Matrix4D ocsToContextCs = context.ContextState!.GetOcsToContextCs(CsDepthOffset);
				// A single point is passed as a one-point polyline, so a Crossing result becomes a
				// PointDrawable again via CreateDrawable.
				Polyline3D line = new Polyline3D(ocsToContextCs.Transform(_point));

				return Clip(context, clipper, line, out clippedDrawable);
			}

			/// <summary>
			/// Draw the drawable to a drawer.
			/// </summary>
			/// <param name="context">Draw context to use for the drawing.</param>
			/// <param name="drawer">The drawer to draw to.</param>
			public override void Draw(DrawableDrawContext context, IDrawer2D drawer)
			{
				Matrix4D ocsToDcs = context.GetRelativeCoordSystem(CsDepthOffset).OcsToDcs;
				drawer.DrawDot(ocsToDcs.TransformTo2D(_point));
			}

			/// <summary>
			/// Gets the world-axis aligned bounds of this drawable in the CS of the context.
			/// </summary>
			/// <param name="context">The draw context with which this request is made.</param>
			/// <param name="worldBounds">Bounds into which the world bounds are added.</param>
			/// <param name="byZoomExtents">Whether to include only what we want included as bounds for zoom extents.</param>
			public override void GetWorldBounds(DrawableDrawContext context, Bounds3D worldBounds, bool byZoomExtents)
			{
				Matrix4D ocsToDcs = context.GetRelativeCoordSystem(CsDepthOffset).OcsToDcs;
				worldBounds.Update(ocsToDcs.Transform(_point));
			}
			#endregion
		}

		/// <summary>
		/// A wireframe drawable polyline.
		/// </summary>
		internal class PolylineDrawable : GeometryDrawable
		{
			/// <summary>
			/// Default constructor.
			/// </summary>
			public PolylineDrawable()
			{
			}

			/// <summary>
			/// Constructor with cs depth offset.
			/// </summary>
			/// <param name="csDepthOffset">The cs depth offset.</param>
			public PolylineDrawable(int csDepthOffset) : base(csDepthOffset)
			{
			}

			/// <summary>
			/// Constructor with cs depth offset and polyline.
			/// </summary>
			/// <param name="csDepthOffset">The cs depth offset.</param>
			/// <param name="polyline">The polyline.</param>
			public PolylineDrawable(int csDepthOffset, Polyline3D polyline) : base(csDepthOffset)
			{
				_polyline = polyline;
			}

			/// <summary>
			/// The drawable polyline.
			/// </summary>
			public Polyline3D Polyline
			{
				get { return _polyline; }
				set { _polyline = value; }
			}
			private Polyline3D _polyline = null!;

			private IBounds3D? _bounds;

			#region IDrawableWithStaticBounds Members
			/// <summary>
			/// Get the bounds expected to be returned from GetBounds.
			/// </summary>
			public override IBounds3D? Bounds => _bounds;

			///<summary>
			/// Whether a drawable is visible under a draw context.
			///</summary>
			///<returns>True if visible, else false.</returns>
			public override bool ClipTest(DrawableDrawContext context, ref bool allInside)
			{
				// The shared bounds test relies on Bounds, which stays null until GetBounds has
				// run once.
				return DrawableBase.TestBounds(context, this, ref allInside);
			}

			/// <summary>
			/// Gets the bounds of the drawable in the OCS of the current context.
			/// </summary>
			public override IBounds3D? GetBounds(DrawableDrawContext context, out bool transformed)
			{
				transformed = true;
				if (_bounds == null)
				{
					// The box is cached on first use and is not cleared when the Polyline setter
					// swaps in a different polyline.
					_bounds = OrientedBox3D.FromPoints(_polyline);
				}
				return _bounds;
			}

			/// <summary>
			/// Clips this drawable against the clipping planes in a draw context.
			/// </summary>
			/// <param name="context">The draw context for which the clipping should be performed.</param>
			/// <param name="clippedDrawable">Gets the result of the clip.</param>
			/// <returns>Whether the drawable was inside, outside or crossed the clipping planes.</returns>
			public override InsideTestResult Clip(DrawableDrawContext context, out IDrawable clippedDrawable)
			{
				IClipper3D? clipper = context.ContextState?.Clipper;
				if (clipper == null)
				{
					clippedDrawable = this;
					return InsideTestResult.Inside;
				}

				Matrix4D ocsToContextCs = context.ContextState!.GetOcsToContextCs(CsDepthOffset);
				Polyline3D line = _polyline.GetTransformed(ocsToContextCs);

				return Clip(context, clipper, line, out clippedDrawable);
			}

			/// <summary>
			/// Draw the drawable to a drawer.
			/// </summary>
			/// <param name="context">Draw context to use for the drawing.</param>
			/// <param name="drawer">The drawer to draw to.</param>
			public override void Draw(DrawableDrawContext context, IDrawer2D drawer)
			{
				Matrix4D ocsToDcs = context.GetRelativeCoordSystem(CsDepthOffset).OcsToDcs;
				// The work list is filled in point order because DrawLines connects consecutive
				// points. The Closed flag adds the closing edge.
				IList<Point2D> vertices = context.GetPoints2DBuffer();
				int count = _polyline.Count;
				for (int i = 0; i < count; i++)
				{
					vertices.Add(ocsToDcs.TransformTo2D(_polyline[i]));
				}
				drawer.DrawLines(vertices, _polyline.Closed);
			}

			/// <summary>
			/// Gets the world-axis aligned bounds of this drawable in the CS of the context.
			/// </summary>
			/// <param name="context">The draw context with which this request is made.</param>
			/// <param name="worldBounds">Bounds into which the world bounds are added.</param>
			/// <param name="byZoomExtents">Whether to include only what we want included as bounds for zoom extents.</param>
			public override void GetWorldBounds(DrawableDrawContext context, Bounds3D worldBounds, bool byZoomExtents)
			{
				Matrix4D ocsToDcs = context.GetRelativeCoordSystem(CsDepthOffset).OcsToDcs;
				// Every polyline point widens the bounds, including the points of a closed
				// polyline's closing edge.
				int count = _polyline.Count;
				for (int i = 0; i < count; i++)
				{
					worldBounds.Update(ocsToDcs.Transform(_polyline[i]));
				}
			}
			#endregion
		}

		/// <summary>
		/// A wireframe drawable line.
		/// </summary>
		internal class SegmentDrawable : GeometryDrawable
		{
			/// <summary>
			/// Default constructor.
			/// </summary>
			public SegmentDrawable()
			{
			}

			/// <summary>
			/// Constructor with cs depth offset.
			/// </summary>
			/// <param name="csDepthOffset">The cs depth offset.</param>
			public SegmentDrawable(int csDepthOffset) : base(csDepthOffset)
			{
			}

			/// <summary>
			/// Constructor with cs depth offset and segment.
			/// </summary>
			/// <param name="csDepthOffset">The cs depth offset.</param>
			/// <param name="segment">The segment</param>
			public SegmentDrawable(int csDepthOffset, Segment3D segment) : base(csDepthOffset)
			{
				_segment = segment;
			}

			/// <summary>
			/// Constructor with cs depth offset and segment start and end point.
			/// </summary>
			/// <param name="csDepthOffset">The cs depth offset.</param>
			/// <param name="start">The segment start.</param>
			/// <param name="end">The segment end.</param>
			public SegmentDrawable(int csDepthOffset, Point3D start, Point3D end) : base(csDepthOffset)
			{
				_segment = new Segment3D(start, end);
			}

			/// <summary>
			/// The drawable line segment.
			/// </summary>
			public Segment3D Segment
			{
				get { return _segment; }
				set { _segment = value; }
			}
			private Segment3D _segment;

			#region IDrawableWithStaticBounds Members
			/// <summary>
			/// Get the bounds expected to be returned from GetBounds.
			/// </summary>
			public override IBounds3D Bounds => _segment;

			///<summary>
			/// Whether a drawable is visible under a draw context.
			///</summary>
			///<returns>True if visible, else false.</returns>
			public override bool ClipTest(DrawableDrawContext context, ref bool allInside)
			{
				Matrix4D viewClipCs = context.CurrentCoordSystem.OcsToViewClipCs.Matrix;
				// The segment is visible if any part of its 2D projection reaches the clip square,
				// not only if its endpoints lie inside.
				return allInside || context.ClipSquare == null ||
				       context.ClipSquare.ClipTest(viewClipCs.TransformTo2D(_segment.Start),
				                                   viewClipCs.TransformTo2D(_segment.End)) != InsideTestResult.Outside;
			}

			/// <summary>
			/// Gets the bounds of the drawable in the OCS of the current context.
			/// </summary>
			public override IBounds3D? GetBounds(DrawableDrawContext context, out bool transformed)
			{
				transformed = true;
				return _segment;
			}

			/// <summary>
			/// Clips this drawable against the clipping planes in a draw context.
			/// </summary>
			/// <param name="context">The draw context for which the clipping should be performed.</param>
			/// <param name="clippedDrawable">Gets the result of the clip.</param>
			/// <returns>Whether the drawable was inside, outside or crossed the clipping planes.</returns>
			public override InsideTestResult Clip(DrawableDrawContext context, out IDrawable clippedDrawable)
			{
				IClipper3D? clipper = context.ContextState?.Clipper;
				if (clipper == null)
				{
					clippedDrawable = this;
					return InsideTestResult.Inside;
				}

				Matrix4D ocsToContextCs = context.ContextState!.GetOcsToContextCs(CsDepthOffset);
				Polyline3D line = new Polyline3D(ocsToContextCs.Transform(_segment.Start),
				                                 ocsToContextCs.Transform(_segment.End));

				return Clip(context, clipper, line, out clippedDrawable);
			}

			/// <summary>
			/// Draw the drawable to a drawer.
			/// </summary>
			/// <param name="context">Draw context to use for the drawing.</param>
			/// <param name="drawer">The drawer to draw to.</param>
			public override void Draw(DrawableDrawContext context, IDrawer2D drawer)
			{
				Matrix4D ocsToDcs = context.GetRelativeCoordSystem(CsDepthOffset).OcsToDcs;
				drawer.DrawLine(ocsToDcs.TransformTo2D(_segment.Start), ocsToDcs.TransformTo2D(_segment.End));
			}

			/// <summary>
			/// Gets/adds the world-axis aligned bounds of this drawable in the CS of the context, to an input world bounds.
			/// </summary>
			/// <param name="context">The draw context with which this request is made.</param>
			/// <param name="worldBounds">Bounds into which the world bounds are added.</param>
			/// <param name="byZoomExtents">Whether to include only what we want included as bounds for zoom extents.</param>
			public override void GetWorldBounds(DrawableDrawContext context, Bounds3D worldBounds, bool byZoomExtents)
			{
				Matrix4D ocsToDcs = context.GetRelativeCoordSystem(CsDepthOffset).OcsToDcs;
				worldBounds.Update(ocsToDcs.Transform(_segment.Start));
				worldBounds.Update(ocsToDcs.Transform(_segment.End));
			}
			#endregion
		}
	}
}

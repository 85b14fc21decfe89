/*
 * Turns a 2D polyline's vertices into a list of line and arc segments, each with its own start and
 * end width, and hands drawing, bounds and frustum clipping to those segments. The vertex-based
 * constructor builds the segment list once. The list-based constructor is used by Clip to wrap the
 * pieces that survive clipping into a new polyline with the same source geometry and thickness.
 * GetBounds computes the segment bounds on first use and caches them, and the Bounds property only
 * returns that cache.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	/// <summary>
	/// Draws a 2D polyline.
	/// </summary>
	internal class VariableWidthPolyline : IDrawable, IDrawableWithOptionalBounds, IDrawableFactory
	{
		/// <summary>
		/// Source polyline; GetSegmentPath rereads its vertices, and clipped copies share it.
		/// </summary>
		private LinetypeDrawable polylineGeometry;
		private IList<WireframeEntity> segments;
		private double extrusionThickness;
		/// <summary>
		/// Union of all segment bounds, filled by GetBounds; it stays null when the segment list is
		/// empty.
		/// </summary>
		private IBounds3D bounds;
		/// <summary>
		/// Set on the first GetBounds call even when there are no segments, so the computation runs
		/// at most once and a later change to Segments does not refresh the cache.
		/// </summary>
		private bool boundsInitialized;

		#region Construction

		/// <summary>
		/// Constructor.
		/// </summary>
		public VariableWidthPolyline(LinetypeDrawable polyline, double extrusionThickness, IList<WireframeEntity> segments)
		{
			polylineGeometry = polyline;
			this.extrusionThickness = extrusionThickness;
			this.segments = segments;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public VariableWidthPolyline(LinetypeDrawable polyline)
		{
			polylineGeometry = polyline;
			int count = polyline.Vertices.Count;
			// An open polyline with n vertices yields up to n-1 segments, and a closed one adds a
			// segment from the last vertex back to vertex 0; for example, 4 vertices give 3 open
			// or 4 closed.
			int max = polyline.IsClosed ? count : count - 1;
			segments = new List<WireframeEntity>(max);
			// The thickness is initialised from the polyline's Elevation.
			extrusionThickness = polyline.Elevation;
			for (int i = 0; i < max; i++)
			{
				IVertex2D start = polyline.Vertices.GetIVertex2D(i);
				// The modulo wraps the end of the closing segment to vertex 0; with a single
				// closed vertex start and end coincide and the segment is skipped.
				IVertex2D end = polyline.Vertices.GetIVertex2D((i + 1) % count);
				// Zero-length segments are dropped, so the list can be shorter than max. The index
				// given to each entity is its start vertex index, not its list position.
				if (end.Position == start.Position)
					continue;
				WireframeEntity segment;
				if (start.Bulge == 0)
				{
					// A zero vertex width falls back to the polyline-wide StartWidth or EndWidth.
					segment = new WireframeEntity.LineEntity(i)
						{
							StartPoint = start.Position,
							EndPoint = end.Position,
							StartWidth = start.StartWidth == 0 ? polyline.StartWidth : start.StartWidth,
							EndWidth = start.EndWidth == 0 ? polyline.EndWidth : start.EndWidth
						};
				}
				else
				{
					Point2D arcCenter = DxfVertex2D.GetArcCenterFromEndPointsAndBulge(
						start.Position, end.Position, start.Bulge);
					Vector2D startVector = start.Position - arcCenter;
					// Both arc branches share the same center and radius. A negative bulge swaps
					// the angles, so every ArcEntity sweeps from StartAngle to EndAngle in the
					// same rotational sense as a positive-bulge arc. It also swaps the widths so
					// that each width stays at its original vertex end.
					if (start.Bulge >= 0)
					{
						segment = new WireframeEntity.ArcEntity(i)
							{
								Center = arcCenter,
								StartAngle = startVector.GetAngle(),
								EndAngle = (end.Position - arcCenter).GetAngle(),
								StartWidth = start.StartWidth == 0 ? polyline.StartWidth : start.StartWidth,
								EndWidth = start.EndWidth == 0 ? polyline.EndWidth : start.EndWidth,
								Radius = startVector.GetLength()
							};
					}
					else
					{
						segment = new WireframeEntity.ArcEntity(i)
							{
								Center = arcCenter,
								StartAngle = (end.Position - arcCenter).GetAngle(), // reverse
								EndAngle = startVector.GetAngle(), // reverse
                                EndWidth = start.StartWidth == 0 ? polyline.StartWidth : start.StartWidth, // swap
                                StartWidth = start.EndWidth == 0 ? polyline.EndWidth : start.EndWidth, // swap
								Radius = startVector.GetLength()
							};
					}
				}
				segments.Add(segment);
			}
		}

		#endregion

		#region Properties
		
		/// <summary>
		/// Gets or sets the segments.
		/// </summary>
		/// <value>The segments.</value>
		public IList<WireframeEntity> Segments
		{
			get { return segments; }
			set { segments = value; }
		}

		/// <summary>
		/// Gets or sets the extrusion thickness.
		/// </summary>
		/// <value>The extrusion thickness.</value>
		public double Thickness
		{
			get { return extrusionThickness; }
			set { extrusionThickness = value; }
		}

		#endregion

		#region Public Methods
		
		/// <summary>
		/// Gets the path of the segment that starts at the given vertex.
		/// </summary>
		/// <param name="startIndex">Index of the vertex at which to start.</param>
		public Path4D GetSegmentPath(int startIndex)
		{
			// Pairs startIndex with the next vertex, wrapping to vertex 0 after the last one.
			// WidePolylinePathWriter then builds the wide outline of that single segment, with the
			// polyline-wide widths passed as start and end widths.
			Vertex2DList subList = new Vertex2DList(2);
			subList.Add(polylineGeometry.Vertices.GetIVertex2D(startIndex));
			subList.Add(polylineGeometry.Vertices.GetIVertex2D((startIndex + 1) % polylineGeometry.Vertices.Count));
			WidePolylineBuilder.WidePolylinePathWriter path = new WidePolylineBuilder.WidePolylinePathWriter();
			return path.CreatePath(subList, false, polylineGeometry.StartWidth, polylineGeometry.EndWidth, false);
		}

		#endregion

		#region IDrawable Members

		/// <summary>
		/// Gets a depth offset for the <see cref="IDrawable"/>, which is used to make sure that
		/// new <see cref="IDrawable"/>s are not created (when clipping an <see cref="IDrawable"/>) at an index
		/// where different (e.g. coplanar) <see cref="IDrawable"/>s exist.
		/// </summary>
		public int CsDepthOffset { get { return 0; } }

		/// <summary>
		/// Draws this geometry.
		/// </summary>
		/// <param name="drawContext">Context of the draw.</param>
		/// <param name="drawer"></param>
		public void Draw(
			DrawableDrawContext drawContext, IDrawer2D drawer)
		{
			// Each segment draws its own outline and receives this polyline as its owner.
			foreach (WireframeEntity segment in segments)
				segment.DrawOutline(this, drawContext, drawer);
		}

		public void GetWorldBounds(DrawableDrawContext drawContext, Bounds3D bounds, bool continuous)
		{
			// Expands the caller's bounds in place; nothing is cached here.
			foreach (WireframeEntity segment in segments)
				segment.ExpandBounds(this, drawContext, bounds, continuous);
		}

		/// <summary>
		/// Gets the bounds of all segments.
		/// </summary>
		public IBounds3D GetBounds(DrawableDrawContext drawContext, out bool canClip)
		{
			// canClip is always true, even when no bounds exist.
			canClip = true;
			if (!boundsInitialized)
			{
				boundsInitialized = true;
				if (segments.Count > 0)
				{
					Bounds3D bounds = new Bounds3D();
					for (int i = 0; i < segments.Count; i++)
					{
						WireframeEntity segment = segments[i];
						// Each segment refreshes its own bounds before its corners are folded into
						// the shared box.
						segment.UpdateBounds(this, drawContext);
						segment.Bounds.CollectCorners(bounds.Update);
					}
					this.bounds = bounds;
				}
			}
			return bounds;
		}

		public InsideTestResult Clip(
			DrawableDrawContext drawContext, out IDrawable clippedDrawable)
		{
			// Without a context state there is nothing to clip against, so the whole polyline
			// counts as inside.
			if (drawContext.ContextState == null)
			{
				clippedDrawable = this;
				return InsideTestResult.Inside;
			}
			Matrix4D matrix = drawContext.ContextState.OcsToContextCs;
			List<WireframeEntity> clippedSegments = new List<WireframeEntity>();
			DrawableList toBeAddedDrawables = new DrawableList(
				drawContext.ContextState.ContextCsDepthOffset);
			// atLeastInside stays true only while every segment reports Inside, and atLeastOutside
			// only while every segment reports Outside; any other result clears both. With no
			// segments both stay true and the Inside branch wins.
			bool atLeastInside = true;
			bool atLeastOutside = true;
			int count = segments.Count;
			for (int i = 0; i < count; i++)
			{
				WireframeEntity segment = segments[i];
				// ClipToFrustum appends surviving pieces to clippedSegments and any extra
				// drawables to toBeAddedDrawables.
				switch (segment.ClipToFrustum(this, drawContext, matrix, clippedSegments, toBeAddedDrawables))
				{
					case InsideTestResult.Inside:
					{
						atLeastOutside = false;
						break;
					}
					case InsideTestResult.Outside:
					{
						atLeastInside = false;
						break;
					}
					default:
					{
						atLeastInside = false;
						atLeastOutside = false;
						break;
					}
				}
			}
			if (atLeastInside)
			{
				clippedDrawable = this;
				return InsideTestResult.Inside;
			}
			if (atLeastOutside)
			{
				clippedDrawable = EmptyDrawable.Empty;
				return InsideTestResult.Outside;
			}
			// In the mixed case, for example Inside then Outside, both flags are false. The
			// surviving pieces become a new polyline appended after the other added drawables, and
			// the whole list is returned as BothSides.
			if (clippedSegments.Count > 0)
			{
				VariableWidthPolyline clippedPolyLine = new VariableWidthPolyline(polylineGeometry, extrusionThickness, clippedSegments);
				toBeAddedDrawables.Add(clippedPolyLine);
			}
			clippedDrawable = toBeAddedDrawables;
			return InsideTestResult.BothSides;
		}

		#endregion

		public IDrawable BoundsDrawable { get { return this; } }

		/// <summary>
		/// Null until GetBounds has run.
		/// </summary>
		public IBounds3D Bounds { get { return bounds; } }

		public bool ClipTest(DrawableDrawContext drawContext, ref bool isSimple)
		{
			return DrawableBase.TestBounds(drawContext, this, ref isSimple);
		}

		IDrawableInstance IDrawableFactory.CreateInstance(DrawableDrawContext drawContext)
		{
			return new EmptyDrawableInstance.BoundsWrapperInstance(this);
		}
	}
}

/*
 * Draws, bounds and clips a ClippedPolyline3D, whose vertices carry ClipPointType flags, at a
 * coordinate-depth offset, with an optional list of packed pattern indices. Draw takes either the
 * continuous path or one of the dashed paths on PendingState, and redraws continuously if some
 * line-type elements went undrawn. Clip brings the polyline into the context coordinate system and
 * clips it. When the line type approximates a continuous type and pattern indices exist, Clip
 * replays the dashed geometry through ClipState.AddSegment. That replay builds run-length pattern
 * indices and collects the clipped pieces of partly visible elements, and these decide the
 * drawable that is returned.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model;
using QUAVIRA.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	internal class ClippedPolylineDrawable : DrawableBase
	{
		/// <summary>
		/// Masking clears the bit with value 8 before the switch in DrawAsContinuousPolyline. A
		/// point whose remaining value is none of Dot, Line, None or Move is skipped, because that
		/// switch has no default.
		/// </summary>
		private const ClipPointType PointTypeMask = (ClipPointType)247;

		ClippedPolyline3D m_polyline;
		int m_csDepthOffset;
		public static IList<int> DefaultIndices = new[] { int.MaxValue };
		/// <summary>
		/// After Clip rebuilds it, this holds signed run lengths: a positive count of consecutive
		/// visible pattern elements, then a negative count of skipped ones (see
		/// AddVisibleContinuousLine).
		/// </summary>
		IList<int> m_polylineColors;

		public ClippedPolylineDrawable(int csDepthOffset)
		{
			m_csDepthOffset = csDepthOffset;
		}

		public ClippedPolylineDrawable(ClippedPolyline3D polyline, int csDepthOffset, IList<int> polylineColors) : this(csDepthOffset)
		{
			m_polyline = polyline;
			m_polylineColors = polylineColors;
		}

		/// <summary>
		/// Gets or sets contents of the clipped polyline.
		/// </summary>
		public ClippedPolyline3D Polyline
		{
			get { return m_polyline; }
			set { m_polyline = value; }
		}

		/// <summary>
		/// Gets or sets the packed colors to use for each element in the polyline. 
		/// Colors must be sequenced.
		/// If <see langword="null"/> then no sequencing is needed.
		/// </summary>
		public IList<int> PatternIndices { get => m_polylineColors; set => m_polylineColors = value; }

		public override bool ClipTest(DrawableDrawContext drawContext, ref bool hasInside)
		{
			return false;
		}
        
		public override int CsDepthOffset
		{
			get { return m_csDepthOffset; }
		}

		public override IBounds3D GetBounds(DrawableDrawContext drawContext, out bool hasInside)
		{
			PointCollector boundsCollector = new PointCollector();
			hasInside = false;
			boundsCollector.Points = new List<Point3D>();
			// Vertices are gathered only for a polyline that is not clipped, so a clipped polyline
			// reports null bounds.
			if (!m_polyline.IsClipped)
			{
				m_polyline.IterateNonClippedVertices(boundsCollector.AddPoint);
			}
			IBounds3D result = null;
			if ( boundsCollector.Points.Count > 0 )
            {
				result = OrientedBox3D.FromPoints(boundsCollector.Points);
				// ExpandBoundsForLineType returns null when it does not apply, in which case the
				// oriented box is kept.
				IBounds3D newBounds = ExpandBoundsForLineType(drawContext, result, m_csDepthOffset);
				if (newBounds != null)
					result = newBounds;
			}
			return result;
		}

		public override void Draw(DrawableDrawContext drawContext, IDrawer2D drawer)
		{
			CoordSystem current = drawContext.GetRelativeCoordSystem(m_csDepthOffset);
			if (drawContext.DrawContinuousLineType)
			{
				DrawAsContinuousPolyline(drawContext, drawer, current);
			}
			else
			{
				bool undrawnLineTypeElelemnts;
				// The dashed path reports through undrawnLineTypeElelemnts whether it left
				// elements undrawn.
				if (drawContext.LineType.ApproximatesContinuousType(drawContext.Model, false))
				{
					drawContext.PendingState.DrawClippedDashedPolylineVectors(drawContext, current, drawer, m_polyline, m_polylineColors, drawContext.LineType, out undrawnLineTypeElelemnts);
				}
				else
				{
					if (!drawContext.IsPerspectiveLinetype)
					{
						drawContext.PendingState.DrawClippedDashedPolyline2D(drawContext, current, drawer, m_polyline, m_polylineColors, drawContext.LineType, out undrawnLineTypeElelemnts);
					}
					else
					{
						drawContext.PendingState.DrawClippedDashedPolyline4D(drawContext, current, drawer, m_polyline, m_polylineColors, drawContext.LineType, out undrawnLineTypeElelemnts);
					}
				}
				if (undrawnLineTypeElelemnts)
				{
					// The fallback draws the same polyline continuously, so undrawn elements still
					// leave a visible line.
					DrawAsContinuousPolyline(drawContext, drawer, current);
				}
			}
		}

        private void DrawAsContinuousPolyline(DrawableDrawContext drawContext, IDrawer2D drawer, CoordSystem csInfo)
        {
			Matrix4D ocsToDcs = csInfo.OcsToDcs;
			IList<Point2D> points = new QuickList<Point2D>();
			int polycount = m_polyline.Polyline.Count;
			int pointCount = polycount;
			// For a closed polyline one extra pass wraps back to vertex 0 through i % polycount.
			// For example, 4 vertices run i = 0 to 4, and i = 4 reads vertex 0 again to close the
			// outline.
			if (m_polyline.Polyline.Closed)
				pointCount++;
			for (int i = 0; i < pointCount; ++i)
			{
				Point3D point = m_polyline.Polyline[i % polycount];
				// A Line point is collected into the pending run. A None or Move point ends the
				// run by adding itself as its last vertex, or is ignored if nothing is pending. A
				// Dot point flushes the pending run and is drawn alone.
				switch (m_polyline.PointTypes[i % polycount] & PointTypeMask)
				{
					case ClipPointType.Dot:
						if (points.Count > 0)
						{
							// The closed flag passed to DrawLines is true only when the whole
							// polyline is Inside and Closed.
							drawer.DrawLines(points, m_polyline.InsideTestResult == InsideTestResult.Inside && m_polyline.Polyline.Closed);
							points.Clear();
						}

						drawer.DrawDot(ocsToDcs.TransformTo2D(point));
						break;
					case ClipPointType.Line:
						points.Add(ocsToDcs.TransformTo2D(point));
						break;
					case ClipPointType.None:
					case ClipPointType.Move:
						if (points.Count > 0)
						{
							points.Add(ocsToDcs.TransformTo2D(point));
							drawer.DrawLines(points, m_polyline.InsideTestResult == InsideTestResult.Inside && m_polyline.Polyline.Closed);
							points.Clear();
						}
						break;
				}
			}
			// A leftover run is flushed. A single collected point is drawn as a dot rather than a
			// one-point line.
			if (points.Count > 0)
			{
				if (points.Count == 1)
					drawer.DrawDot(points[0]);
				else
					drawer.DrawLines(points, m_polyline.InsideTestResult == InsideTestResult.Inside && m_polyline.Polyline.Closed);
				points.Clear();
			}
		}

		public override void GetWorldBounds(DrawableDrawContext drawContext, Bounds3D bounds3, bool includeInvisibleEntities)
		{
			// Vertices are transformed by OcsToDcs before they update bounds3. The dashed points
			// added further on go through AddRawPoint, which applies no transform.
			BoundsUpdater worldBoundsCollector = new BoundsUpdater();
			worldBoundsCollector.bounds = bounds3;
			CoordSystem drawingCS = drawContext.GetRelativeCoordSystem(m_csDepthOffset);
			worldBoundsCollector.transform = drawingCS.OcsToDcs;
			m_polyline.IterateNonClippedVertices(worldBoundsCollector.AddTransformedPoint);

			if (!drawContext.DrawContinuousLineType && drawContext.LineType.ApproximatesContinuousType(drawContext.Model))
			{
				drawContext.PendingState.DrawClippedDashedPoints(drawContext, worldBoundsCollector.AddRawPoint, drawingCS, m_polyline, m_polylineColors, drawContext.LineType);
			}
		}

		public override InsideTestResult Clip(DrawableDrawContext drawContext, out IDrawable drawable)
		{
			ClipState clipPolylineContext = new ClipState();
			// Without a clipper in the context state there is nothing to clip, and the drawable
			// counts as fully inside.
			clipPolylineContext.clipper = drawContext.ContextState?.Clipper;
			if (clipPolylineContext.clipper == null)
			{
				drawable = this;
				return InsideTestResult.Inside;
			}

			// The geometry is transformed into the context coordinate system only when its depth
			// offset differs from the context's. The point types are reused as they are.
			ClippedPolyline3D polyline = new ClippedPolyline3D( 
                m_csDepthOffset == drawContext.ContextState.ContextCsDepthOffset ? 
                    m_polyline.Polyline : 
                    m_polyline.Polyline.GetTransformed(drawContext.ContextState.GetOcsToContextCs(m_csDepthOffset)), 
                m_polyline.PointTypes);
			ClippedPolyline3D clippedPolyline;
			InsideTestResult clipResult = clipPolylineContext.clipper.Clip(polyline, out clippedPolyline);
			switch (clipResult)
			{
				case InsideTestResult.Inside:
					drawable = this;
					break;
				case InsideTestResult.Outside:
					drawable = EmptyDrawable.Empty;
					break;
				default:
					// The clipped copy takes the context depth offset, because its vertices are
					// now in the context coordinate system.
					drawable = new ClippedPolylineDrawable(clippedPolyline, drawContext.ContextState.ContextCsDepthOffset, m_polylineColors);
					break;
			}
			if (!drawContext.DrawContinuousLineType && drawContext.LineType.ApproximatesContinuousType(drawContext.Model) && m_polylineColors != null)
			{
				// Bit harder. We'll need to process the line type and clip all the continuous bits.
				clipPolylineContext.continuousOpen = true;
				clipPolylineContext.continuousClosed = true;
				clipPolylineContext.pieces = new List<PolylineSet>();
				clipPolylineContext.runIndices = new List<int>();
				clipPolylineContext.runLength = 0;
				// A lastDepth of -1 makes the first element index 0 count as the direct follower
				// of a previous element.
				clipPolylineContext.lastDepth = -1;
				CoordSystem drawingCS = drawContext.GetRelativeCoordSystem(drawContext.ContextState.ContextCsDepthOffset);
				drawContext.PendingState.DrawClippedDashedGeometry(drawContext, clipPolylineContext.AddSegment, 
					        drawContext.ContextState, drawingCS, clippedPolyline, m_polylineColors, drawContext.LineType);
				if (clipPolylineContext.runLength != 0)
				{
					// Flush the run still open after the last segment.
					clipPolylineContext.runIndices.Add(clipPolylineContext.runLength);
				}
				if (clipPolylineContext.lastDepth < 0)
				{
					// A lastDepth that is still negative means AddSegment was never called, so no
					// indices are stored.
					clipPolylineContext.runIndices = null;
				}
				if (clipPolylineContext.continuousOpen)
				{
					// Important parts of the line type are visible.
					// The original polyline should be also drawn in whole to reset the line type sequencer.
					if (clipResult == InsideTestResult.Outside)
					{
						// Outside is promoted to BothSides so the whole source polyline is still
						// drawn, carrying the new run indices.
						clipResult = InsideTestResult.BothSides;
						drawable = new ClippedPolylineDrawable(new ClippedPolyline3D(m_polyline.Polyline, true), m_csDepthOffset, clipPolylineContext.runIndices);
					}
					else if (clipResult == InsideTestResult.BothSides)
					{
						((ClippedPolylineDrawable)drawable).m_polylineColors = clipPolylineContext.runIndices;
					}
				}
				else if (clipPolylineContext.continuousClosed)
				{
					// Big parts of the line type are invisible.
					// The original polyline does not have to be drawn in whole.
					if (clipResult == InsideTestResult.Inside)
					{
						// When the clip was Inside, drawable is this instance: a copy takes the
						// new pattern indices, so this instance keeps its own.
						drawable = new ClippedPolylineDrawable(m_polyline, m_csDepthOffset, null);
						clipResult = InsideTestResult.BothSides;
					}
					// In the BothSides case the drawable is the copy built in the switch default,
					// so it takes the run indices and this instance keeps its own.
					if (clipResult == InsideTestResult.BothSides)
					{
						((ClippedPolylineDrawable)drawable).m_polylineColors = clipPolylineContext.runIndices;
					}
				}
				else
				{
					// Only very small parts of the line type are visible.
					// The original polyline must be drawn in whole.
					if (clipResult == InsideTestResult.Outside)
					{
						drawable = new ClippedPolylineDrawable(new ClippedPolyline3D(m_polyline.Polyline, true), m_csDepthOffset, clipPolylineContext.runIndices);
						clipResult = InsideTestResult.BothSides;
					}
					// After these two checks the result is always BothSides and the drawable is a
					// fresh ClippedPolylineDrawable, so the cast below holds.
					if (clipResult == InsideTestResult.Inside)
					{
						drawable = new ClippedPolylineDrawable(m_polyline, m_csDepthOffset, null);
						clipResult = InsideTestResult.BothSides;
					}
					((ClippedPolylineDrawable)drawable).m_polylineColors = clipPolylineContext.runIndices;
					int csDepth = drawContext.ContextState.ContextCsDepthOffset;
					// The list holds the polyline drawable first, then each clipped piece of a
					// partly visible pattern element, all at the context depth.
					DrawableList list = new DrawableList(csDepth);
					list.Add(drawable);
					foreach (PolylineSet polyline3D in clipPolylineContext.pieces)
					{
						list.Add(polyline3D.ToDrawable(csDepth));
					}
					drawable = list;
				}
			}
			return clipResult;
		}

		/// <summary>
		/// Clips one pattern element, numbered by color, and records it in the run indices. A
		/// filled element clips its closed polylines as closed and its open ones as open; an
		/// unfilled element clips every polyline as open. An element with any clipped part counts
		/// as invisible in the indices, and its surviving pieces are kept in clippedLines so they
		/// can be drawn separately.
		/// </summary>
		private static void ClipContinuousLineTypePolyline(IClipper3D clipper, PolylineSet line, int color, List<PolylineSet> clippedLines,
			List<int> clippedColors, ref bool hasInside, ref bool hasOutside, ref int prevIndex, ref int prevColor)
		{
			PolylineSet newPolyline = new PolylineSet { IsFilled = line.IsFilled };
			bool hasClippedParts = false;
			if (line.IsFilled)
			{
				foreach (Polyline3D polyline in line.Polylines)
				{
					if (polyline.Closed)
					{
						PolylineSet.ClipClosedPolyline(clipper, newPolyline, polyline, ref hasClippedParts, ref hasInside, ref hasOutside);
					}
					else
					{
						PolylineSet.ClipPolyline(clipper, newPolyline, polyline, ref hasClippedParts, ref hasInside, ref hasOutside);
					}
				}
			}
			else
			{
				foreach (Polyline3D polyline in line.Polylines)
				{
					PolylineSet.ClipPolyline(clipper, newPolyline, polyline, ref hasClippedParts, ref hasInside, ref hasOutside);
				}
			}

			if (hasClippedParts)
			{
				prevIndex = AddInvisibileContinuousLine(clippedColors, prevIndex, color, prevColor);
			}
			else
			{
				prevIndex = AddVisibleContinuousLine(clippedColors, prevIndex, color, prevColor);
			}
			if (hasClippedParts && newPolyline.Polylines.Count > 0)
			{
				clippedLines.Add(newPolyline);
			}
			// prevColor lets the next call measure the gap between element indices.
			prevColor = color;
		}

		/// <summary>
		/// For example, with prevIndex = 0, prevColor = -1 and visible elements 0 and 1, prevIndex
		/// becomes 1 and then 2. If element 2 is then invisible, 2 is added and prevIndex becomes
		/// -1. A visible element 3 then adds -1 and restarts at 1. After the final flush the list
		/// is [2, -1, 1].
		/// </summary>
		private static int AddVisibleContinuousLine(List<int> clippedColors, int prevIndex, int color, int prevColor)
		{
			if (prevIndex < 0)
			{
				// Previous line was invisible. Add end of invisible line.
				prevIndex -= color - prevColor - 1;
				clippedColors.Add(prevIndex);
				// New visible line starts.
				prevIndex = 1;
			}
			else
			{
				if (color == prevColor + 1)
				{
					// Continue previous visible line.
					prevIndex++;
				}
				else
				{
					clippedColors.Add(prevIndex);
					// A jump in element indices records the skipped indices as an invisible run.
					// For example, from visible 0 to visible 3 the list gets 1 and then -2.
					clippedColors.Add(-( color - prevColor - 1 ));
					prevIndex = 1;
				}
			}
			return prevIndex;
		}

		private static int AddInvisibileContinuousLine(List<int> clippedColors, int prevIndex, int color, int prevColor)
		{
			if (prevIndex > 0)
			{
				// Previous line was visible. Add end of visible line.
				clippedColors.Add(prevIndex);
				// The negative run counts this element plus any indices skipped since prevColor.
				prevIndex = -( color - prevColor );
			}
			else
			{
				// Continue previous invisible line.
				prevIndex -= ( color - prevColor );
			}
			return prevIndex;
		}

		/// <summary>
		/// Collects points through a method-group callback; GetBounds sets Points before use.
		/// </summary>
		private sealed class PointCollector
		{
			public List<Point3D> Points;

			internal void AddPoint(Point3D point)
			{
				Points.Add(point);
			}
		}

		/// <summary>
		/// Callback target for GetWorldBounds; bounds and transform must be set before any point
		/// arrives.
		/// </summary>
		private sealed class BoundsUpdater
		{
			public Bounds3D bounds;
			public Matrix4D transform;

			internal void AddTransformedPoint(Point3D point)
			{
				bounds.Update(transform.Transform(point));
			}

			internal void AddRawPoint(Point3D point)
			{
				bounds.Update(point);
			}
		}

		/// <summary>
		/// Carries the running clip and run-length state across the AddSegment callbacks of one
		/// Clip call.
		/// </summary>
		private sealed class ClipState
		{
			public IClipper3D clipper;
			public List<PolylineSet> pieces;
			public List<int> runIndices;
			public bool continuousOpen;
			public bool continuousClosed;
			public int runLength;
			public int lastDepth;

			internal void AddSegment(PolylineSet line, int color)
			{
				// The field order maps continuousOpen to hasInside, continuousClosed to
				// hasOutside, runLength to prevIndex and lastDepth to prevColor.
				ClipContinuousLineTypePolyline(clipper, line, color, pieces, runIndices, ref continuousOpen, ref continuousClosed, ref runLength, ref lastDepth);
			}
		}
	}
}

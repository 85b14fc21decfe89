/*
 * Represents a 3D polyline for wireframe drawing, drawn either as plain 2D lines or through the
 * pending state with the current line type. The constructors are private, so outside this class
 * instances come from CreateDrawable, which picks a point or segment drawable for one or two
 * points. Clip clips the polyline in the context coordinate system. For a patterned line type it
 * also clips each pattern shape, recording signed run lengths of kept and clipped shapes that
 * steer which pattern parts the clipped polyline draws.
 */
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using System;
using System.Collections.Generic;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	/// <summary>
	/// A drawable for a 3D polyline.
	/// </summary>
	internal class PolylineDrawable2 : DrawableBase
	{
		#region Constructors

		PolylineDrawable2()
		{
		}

		/// <summary>
		/// Create an instance with a single polyline.
		/// </summary>
		/// <param name="polyline"></param>
		PolylineDrawable2(Polyline3D polyline)
		{
			this.polyline = polyline;
		}

		#endregion

		#region Instance Data

		Polyline3D polyline;
		IBounds3D bounds;

		#endregion

		#region Instance Method

		public Polyline3D Polyline
		{
			get => polyline;
			set => polyline = value;
		}

		#endregion

		#region IDrawable Members

		public override IBounds3D Bounds => bounds;

		public override bool ClipTest(DrawableDrawContext info, ref bool fullyClipped)
		{
			return TestBounds(info, this, ref fullyClipped);
		}

		public override IBounds3D GetBounds(DrawableDrawContext info, out bool isFinal)
		{
			if (bounds == null)
			{
				bounds = OrientedBox3D.FromPoints(polyline);
			}
			// Line-type expansion may widen the cached box; the plain box is final only when the
			// expansion returns nothing.
			IBounds3D adjusted = ExpandBoundsForLineType(info, bounds, 0);
			isFinal = adjusted == null;
			return adjusted ?? bounds;
		}

		public override void Draw(DrawableDrawContext info, IDrawer2D drawer2D)
		{
			// A continuous line is projected to 2D and drawn directly, closed when the polyline is
			// closed; otherwise the pending state applies the line type pattern.
			if (info.DrawContinuousLineType)
			{
				Matrix4D ocsToDcs = info.CurrentCoordSystem.OcsToDcs;
				IList<Point2D> points2D = info.GetPoints2DBuffer();
				int count = polyline.Count;
				for (int i = 0; i < count; i++)
				{
					points2D.Add(ocsToDcs.TransformTo2D(polyline[i]));
				}
				drawer2D.DrawLines(points2D, polyline.Closed);
			}
			else
			{
				info.PendingState.DrawPolyline(
					info, drawer2D, polyline, polyline.Closed, info.LineType);
			}
		}

		public override void GetWorldBounds(
			DrawableDrawContext info, Bounds3D worldBounds, bool recursive)
		{
			BoundsCollector boundsCollector = new BoundsCollector();
			boundsCollector.bounds = worldBounds;
			Matrix4D ocsToDcs = info.CurrentCoordSystem.OcsToDcs;
			int count = polyline.Count;
			for (int i = 0; i < count; i++)
			{
				boundsCollector.bounds.Update(ocsToDcs.Transform(polyline[i]));
			}
			// Pattern shapes can reach past the polyline's own points, so their points are fed
			// into the same bounds through the collector.
			if (!info.DrawContinuousLineType && info.LineType.HasNonZeroLength(info.Model))
			{
				info.PendingState.DrawDashedPolylinePoints(
					info, new Action<Point3D>(boundsCollector.AddPoint), polyline, polyline.Closed,
					info.LineType);
			}
		}

		public override InsideTestResult Clip(
			DrawableDrawContext info, out IDrawable clippedDrawable)
		{
			ClipState clipState = new ClipState();
			clipState.clipper = info.ContextState?.Clipper;
			if (clipState.clipper == null)
			{
				clippedDrawable = this;
				return InsideTestResult.Inside;
			}
			// The polyline is transformed into the context CS before clipping; a partial result
			// becomes a ClippedPolylineDrawable at the context depth.
			var clippedPolyline = clipState.clipper.Clip(
				new ClippedPolyline3D(polyline.GetTransformed(info.ContextState.OcsToContextCs)),
				out ClippedPolyline3D tmpClippedPolyLine);
			switch (clippedPolyline)
			{
			case InsideTestResult.Inside:
				clippedDrawable = this;
				break;
			case InsideTestResult.Outside:
				clippedDrawable = EmptyDrawable.Empty;
				break;
			default:
				clippedDrawable = new ClippedPolylineDrawable(
					tmpClippedPolyLine, info.ContextState.ContextCsDepthOffset, null);
				break;
			}
			// For a patterned line type each pattern shape is clipped too: CollectClippedPart
			// receives the shapes, gathers their clipped parts and fills clipIndices with signed
			// run lengths.
			if (!info.DrawContinuousLineType && info.LineType.HasNonZeroLength(info.Model))
			{
				clipState.allOutside = true;
				clipState.allInside = true;
				clipState.clippedParts = new List<PolylineSet>();
				clipState.clipIndices = new List<int>();
				clipState.currentRun = 0;
				info.PendingState.DrawDashedPolylineShapes(
					info, new Action<PolylineSet, int>(clipState.CollectClippedPart), info.ContextState,
					info.CurrentCoordSystem, polyline, polyline.Closed, info.LineType);
				// The last run is flushed here, because runs are only recorded when their sign
				// changes.
				if (clipState.currentRun != 0)
				{
					clipState.clipIndices.Add(clipState.currentRun);
				}
				// If allOutside is still set, an Outside polyline is returned as BothSides over
				// the whole polyline with default pattern indices, and a BothSides one switches to
				// the default indices.
				if (clipState.allOutside)
				{
					if (clippedPolyline == InsideTestResult.Outside)
					{
						clippedPolyline = InsideTestResult.BothSides;
						clippedDrawable = new ClippedPolylineDrawable(
							new ClippedPolyline3D(polyline, true), CsDepthOffset,
							ClippedPolylineDrawable.DefaultIndices);
					}
					else if (clippedPolyline == InsideTestResult.BothSides)
					{
						((ClippedPolylineDrawable)clippedDrawable).PatternIndices =
							ClippedPolylineDrawable.DefaultIndices;
					}
				}
				else if (clipState.allInside)
				{
					// If only allInside is still set, an Inside polyline is reported as BothSides
					// while keeping the drawable itself.
					if (clippedPolyline == InsideTestResult.Inside)
					{
						clippedPolyline = InsideTestResult.BothSides;
					}
				}
				else
				{
					// Mixed pattern parts: the result is always BothSides. The run lengths
					// steer which pattern parts the clipped polyline draws, and the clipped
					// pattern parts are drawn alongside it in the context CS depth. A polyline
					// wholly outside or inside gets a clipped polyline drawable to carry them.
					if (clippedPolyline == InsideTestResult.Outside)
					{
						clippedPolyline = InsideTestResult.BothSides;
						clippedDrawable = new ClippedPolylineDrawable(
							new ClippedPolyline3D(polyline, true), CsDepthOffset, null);
					}
					if (clippedPolyline == InsideTestResult.Inside)
					{
						clippedPolyline = InsideTestResult.BothSides;
						clippedDrawable = new ClippedPolylineDrawable(
							new ClippedPolyline3D(polyline), CsDepthOffset, null);
					}
					((ClippedPolylineDrawable)clippedDrawable).PatternIndices = clipState.clipIndices;
					int csDepthOffset = info.ContextState.ContextCsDepthOffset;
					var drawableList = new DrawableList(csDepthOffset);
					drawableList.Add(clippedDrawable);
					foreach (PolylineSet part in clipState.clippedParts)
					{
						drawableList.Add(part.ToDrawable(csDepthOffset));
					}
					clippedDrawable = drawableList;
				}
			}
			return clippedPolyline;
		}

		static void clipClosedPolyline(
			IClipper3D drawableClipper,
			PolylineSet clippedPart,
			Polyline3D line,
			List<int> splitPoints,
			ref bool isClipped,
			ref int adjust,
			ref bool allOutside,
			ref bool allInside)
		{
			bool intersects;
			var clippedPolygons = drawableClipper.ClipPolygon(line, out intersects);
			// Polygons are collected only when the shape crosses the boundary.
			if (intersects)
			{
				foreach (var clippedPolygon in clippedPolygons)
				{
					clippedPart.Polylines.Add(new Polyline3D(true, clippedPolygon));
				}
			}
			// Runs are signed: a crossing shape extends a negative run, any other shape a positive
			// one, and a sign change records the finished run. Example: not crossing, not
			// crossing, crossing, not crossing gives 2 and -1, then 1 when flushed.
			if (intersects)
			{
				isClipped = true;
				allOutside = false;
				if (adjust > 0)
				{
					splitPoints.Add(adjust);
					adjust = -1;
				}
				else
				{
					adjust--;
				}
			}
			else
			{
				if (adjust < 0)
				{
					splitPoints.Add(adjust);
					adjust = 1;
				}
				else
				{
					adjust++;
				}
			}
			if (clippedPolygons != null && clippedPolygons.Count > 0)
			{
				allInside = false;
			}
		}

		static void clipOpenPolyline(
			IClipper3D drawableClipper,
			PolylineSet clippedPart,
			Polyline3D line,
			List<int> splitPoints,
			ref bool isClipped,
			ref int adjust,
			ref bool allOutside,
			ref bool allInside)
		{
			ClippedPolyline3D clippedLines;
			var insideTest = drawableClipper.Clip(
				new ClippedPolyline3D(line), out clippedLines);
			// Only a partial result adds clipped pieces; an Inside or Outside shape adds none.
			if (insideTest == InsideTestResult.BothSides)
			{
				foreach (Polyline3D clippedLine in clippedLines.ToPolylines())
				{
					clippedPart.Polylines.Add(clippedLine);
				}
			}
			switch (insideTest)
			{
			case InsideTestResult.Inside:
				allInside = false;
				break;
			case InsideTestResult.BothSides:
				allOutside = false;
				allInside = false;
				break;
			case InsideTestResult.Outside:
				allOutside = false;
				break;
			}
			// Only an Inside shape extends a positive run; Outside and BothSides extend a negative
			// run and mark the part clipped, using the same encoding as clipClosedPolyline.
			if (insideTest == InsideTestResult.Inside)
			{
				if (adjust < 0)
				{
					splitPoints.Add(adjust);
					adjust = 1;
				}
				else
				{
					adjust++;
				}
			}
			else
			{
				isClipped = true;
				if (adjust > 0)
				{
					splitPoints.Add(adjust);
					adjust = -1;
				}
				else
				{
					adjust--;
				}
			}
		}

		#endregion

		#region Static Method

		/// <summary>
		/// Throws on null. One point becomes a point drawable, two become a line segment, and any
		/// other count, including zero, becomes a polyline drawable.
		/// </summary>
		public static IDrawable CreateDrawable(Polyline3D p)
		{
			if (p == null)
			{
				throw new ArgumentNullException();
			}
			if (p.Count == 1)
			{
				return new PointDrawable(p[0]);
			}
			if (p.Count == 2)
			{
				return new LineSegmentDrawable(p[0], p[1]);
			}
			return new PolylineDrawable2(p);
		}

		#endregion

		/// <summary>
		/// Adapts Bounds3D.Update to the point callback used when walking the dashed pattern.
		/// </summary>
		sealed class BoundsCollector
		{
			public Bounds3D bounds;

			internal void AddPoint(Point3D point)
			{
				bounds.Update(point);
			}
		}

		sealed class ClipState
		{
			public IClipper3D clipper;
			public List<int> clipIndices;
			public int currentRun;
			public bool allOutside;
			public bool allInside;
			public List<PolylineSet> clippedParts;

			internal void CollectClippedPart(PolylineSet polylineSet, int index)
			{
				PolylineSet clippedPart = new PolylineSet
				{
					IsFilled = polylineSet.IsFilled
				};
				// flag records whether any line of this set was clipped. Filled sets clip closed
				// lines as polygons and open lines as lines, while unfilled sets clip every line
				// as open. The part is kept only if flag is set and pieces remain.
				bool flag = false;
				if (polylineSet.IsFilled)
				{
					foreach (Polyline3D line in polylineSet.Polylines)
					{
						if (line.Closed)
						{
							clipClosedPolyline(
								clipper, clippedPart, line, clipIndices, ref flag, ref currentRun,
								ref allOutside, ref allInside);
						}
						else
						{
							clipOpenPolyline(
								clipper, clippedPart, line, clipIndices, ref flag, ref currentRun,
								ref allOutside, ref allInside);
						}
					}
				}
				else
				{
					foreach (Polyline3D line2 in polylineSet.Polylines)
					{
						clipOpenPolyline(
							clipper, clippedPart, line2, clipIndices, ref flag, ref currentRun,
							ref allOutside, ref allInside);
					}
				}
				if (flag && clippedPart.Polylines.Count > 0)
				{
					clippedParts.Add(clippedPart);
				}
			}
		}
	}
}

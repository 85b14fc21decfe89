/*
 * Holds a hatch as boundaries made of closed 2D loops in the hatch's OCS, together with the matrix
 * to its parent system, and bounds, clips and draws them. Clip runs every loop through the context
 * clipper; if anything was cut, it builds a new HatchDrawable from the surviving loops and
 * recomputes that copy's repeat-count sums. Draw uses those sums to choose between the hatch
 * pattern and a fallback of solid fill, outline or nothing. deltaLength and totalLength stay zero
 * until ComputeRepeatCounts runs.
 */
using System;
using System.Collections.Generic;

using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	internal class HatchDrawable : DrawableBase
	{
		/// <summary>
		/// Transformation from /ocs/ to parent coordinate system (wcs or esp).
		/// </summary>
		public Matrix4D Transform
		{
			get { return hatchToParentTransformation; }
			set { hatchToParentTransformation = value; }
		}

		public List<HatchBoundary> Boundaries
		{
			get { return paths; }
		}

		public override IBounds3D Bounds
		{
			get { return bounds; }
		}

		public override bool ClipTest(DrawableDrawContext drawContext, ref bool clippedBounds)
		{
			return TestBounds(drawContext, this, ref clippedBounds);
		}

		public override IBounds3D GetBounds(
			DrawableDrawContext drawContext, out bool clippedBounds)
		{
			clippedBounds = true;
			// Cached after the first call, so later changes to Boundaries do not update it.
			// Example: loops spanning x 0..10 and y 0..4 give a box at the mapped (0,0), with
			// edges mapped from (10,0,0) and (0,4,0) and zero depth.
			if (bounds == null)
			{
				Bounds2D boundsOcs = new Bounds2D();
				foreach (HatchBoundary path in paths)
				{
					foreach (HatchLoop polygon in path.Loops)
					{
						boundsOcs.Update(polygon.Polyline);
					}
				}
				Vector2D delta = boundsOcs.Delta;
				bounds = new OrientedBox3D(
					hatchToParentTransformation.TransformTo3D(boundsOcs.Min),
					hatchToParentTransformation.Transform(new Vector3D(delta.X, 0, 0)),
					hatchToParentTransformation.Transform(new Vector3D(0, delta.Y, 0)),
					Vector3D.Zero);
			}
			return bounds;
		}

		public override InsideTestResult Clip(DrawableDrawContext drawContext, out IDrawable clippedDrawable)
		{
			IClipper3D clipper = drawContext.ContextState?.Clipper;
			if (clipper == null)
			{
				// No clipper - entirely inside clip volume.
				clippedDrawable = this;
				return InsideTestResult.Inside;
			}
			InsideTestResult result = InsideTestResult.Inside;
			HatchDrawable exposedHatcPath = new HatchDrawable
			{
				Transform = hatchToParentTransformation
			};
			// Stays true only if the clipper reports no cut for any loop; in that case this
			// drawable is returned as it is and the copy is dropped.
			bool unclipped = true;
			foreach (HatchBoundary path in paths)
			{
				HatchBoundary clippedPath = new HatchBoundary(
					path.Origin, new List<HatchLoop>(path.Loops.Count),
					path.DashRepeatCount,
					path.LineRepeatCount);
				// Loops reach the clipper's system by combining the hatch-to-parent matrix with
				// ContextState.OcsToContextCs.
				Matrix4D transformation = drawContext.ContextState.OcsToContextCs *
										  hatchToParentTransformation;
				foreach (HatchLoop polygon in path.Loops)
				{
					bool clipped;
					IList<IList<Point2D>> clippedPoints = clipper.ClipPolygon(
						polygon.Polyline, polygon.Bounds2, transformation, out clipped);
					if (clipped)
					{
						unclipped = false;
					}
					if (clippedPoints.Count > 0)
					{
						foreach (IList<Point2D> points in clippedPoints)
						{
							// Pieces with two or fewer points cannot enclose an area and are
							// dropped.
							if (points.Count > 2)
							{
								Polyline2D newPolyline = new Polyline2D(true, points);
								clippedPath.Loops.Add(new HatchLoop(newPolyline));
							}
						}
					}
				}
				// Boundaries left without loops are skipped, so an empty result means everything
				// was outside.
				if (clippedPath.Loops.Count > 0)
				{
					exposedHatcPath.Boundaries.Add(clippedPath);
				}
			}
			if (unclipped)
			{
				clippedDrawable = this;
				return InsideTestResult.Inside;
			}
			// The three outcomes are: nothing cut gives Inside and this; everything cut away gives
			// Outside and EmptyDrawable.Empty; otherwise the result is BothSides and the copy.
			if (exposedHatcPath.Boundaries.Count == 0)
			{
				clippedDrawable = EmptyDrawable.Empty;
				result = InsideTestResult.Outside;
			}
			else
			{
				// The copy's sums are rebuilt from its boundaries, which carry the original repeat
				// counts unchanged.
				exposedHatcPath.ComputeRepeatCounts();
				clippedDrawable = exposedHatcPath;
				result = InsideTestResult.BothSides;
			}
			return result;
		}

		public override void Draw(DrawableDrawContext drawContext, IDrawer2D drawer)
		{
			// When the header's fill mode is off, hatches draw nothing.
			bool isHatchFilled = drawContext.Model.Header.FillMode;
			if (!isHatchFilled)
			{
				return;
			}
			DxfHatch hatch = (DxfHatch) drawContext.CurrentEntity;
			bool overflow = false;
			// The assignments inside the condition record why the fallback is taken. A null
			// pattern leaves overflow false and gives a plain solid fill, while exceeding either
			// configured maximum sets it. Example: with MaxHatchPatternDashPatternRepeatCount 1000
			// and deltaLength 1500, overflow is true and HatchOverflowHandling decides what is
			// drawn.
			if (hatch.Pattern == null ||
				(overflow = deltaLength > drawContext.Config.MaxHatchPatternDashPatternRepeatCount) ||
				(overflow = totalLength > drawContext.Config.MaxHatchPatternLineRepeatCount))
			{
				// Loops go straight from hatch OCS to DCS, so the drawer gets display points.
				Matrix4D dcsTransformation = drawContext.CurrentCoordSystem.OcsToDcs *
											 hatchToParentTransformation;
				QuickList<IList<Point2D>> polygons = new QuickList<IList<Point2D>>();
				foreach (HatchBoundary path in paths)
				{
					foreach (HatchLoop polygon in path.Loops)
					{
						QuickList<Point2D> dcsPoints = new QuickList<Point2D>();
						foreach (Point2D p in polygon.Polyline)
						{
							dcsPoints.Add(dcsTransformation.Transform(p));
						}
						polygons.Add(dcsPoints);
					}
					if (overflow)
					{
						switch (drawContext.Config.HatchOverflowHandling)
						{
							case HatchOverflowHandling.Discard:
								break;
							case HatchOverflowHandling.SolidFill:
								drawer.FillPath(polygons, default(FillMode));
								break;
							case HatchOverflowHandling.DrawBoundary:
								foreach (IList<Point2D> polygon in polygons)
								{
									drawer.DrawLines(polygon, true);
								}
								break;
							// Any other enum value throws, with that value placed in the message.
							default:
								throw new Exception(
									StringLookup.GetString(97393) + StringLookup.GetString(97351) +
									StringLookup.GetString(97352) + StringLookup.GetString(97334) +
									StringLookup.GetString(97312) + drawContext.Config.HatchOverflowHandling +
									StringLookup.GetString(97352));
						}
					}
					else
					{
						drawer.FillPath(polygons, default(FillMode));
					}
				}
			}
			else
			{
				// The pattern receives this drawable and the drawer and does its own drawing.
				hatch.Pattern.Draw(hatch, this, drawContext, drawer);
			}
		}

		public override void GetWorldBounds(
			DrawableDrawContext drawContext, Bounds3D worldBounds, bool projectInsteadOfClip)
		{
			// Every loop vertex is mapped with OcsToDcs after the hatch transform and then updates
			// worldBounds; projectInsteadOfClip is not read.
			Matrix4D dcsTransformation = drawContext.CurrentCoordSystem.OcsToDcs *
										 hatchToParentTransformation;
			foreach (HatchBoundary path in paths)
			{
				foreach (HatchLoop polygon in path.Loops)
				{
					Polyline2D points = polygon.Polyline;
					int nPoints = points.Count;
					for (int i = 0; i < nPoints; i++)
					{
						worldBounds.Update(dcsTransformation.TransformTo3D(points[i]));
					}
				}
			}
		}

		/// <summary>
		/// Sums the counts of all boundaries; Draw compares these sums with the configured
		/// maximums. Example: two boundaries with dash counts 300 and 400 give deltaLength 700.
		/// </summary>
		internal void ComputeRepeatCounts()
		{
			deltaLength = 0;
			totalLength = 0;
			foreach (HatchBoundary path in paths)
			{
				deltaLength += path.DashRepeatCount;
				totalLength += path.LineRepeatCount;
			}
		}

		private Matrix4D hatchToParentTransformation;
		private IBounds3D bounds;

		private readonly List<HatchBoundary> paths = new List<HatchBoundary>();

		/// <summary>
		/// Sum of the dash pattern repeat counts of the individual boundaries.
		/// </summary>
		private double deltaLength;
		/// <summary>
		/// Sum of the line repeat counts of the individual boundaries.
		/// </summary>
		private double totalLength;

		/// <summary>
		/// One hatch boundary: its loops, plus an origin and repeat counts stored exactly as given.
		/// </summary>
		internal class HatchBoundary
		{
			public HatchBoundary(Point2D origin, IList<HatchLoop> loops,
				double dashRepeatCount,
				double lineRepeatCount)
			{
				this.origin = origin;
				this.loops = loops;
				this.dashRepeatCount = dashRepeatCount;
				this.lineRepeatCount = lineRepeatCount;
			}

			/// <summary>
			/// Wraps each polyline in a HatchLoop, which computes its bounds right away.
			/// </summary>
			public HatchBoundary(Point2D origin, IList<Polyline2D> polylines,
				double dashRepeatCount,
				double lineRepeatCount)
			{
				this.origin = origin;
				loops = new List<HatchLoop>(polylines.Count);
				foreach (Polyline2D polyline in polylines)
				{
					loops.Add(new HatchLoop(polyline));
				}
				this.dashRepeatCount = dashRepeatCount;
				this.lineRepeatCount = lineRepeatCount;
			}

			public Point2D Origin
			{
				get { return origin; }
			}

			/// <summary>
			/// List of <see cref="HatchLoop"/> for this boundary.
			/// </summary>
			public IList<HatchLoop> Loops
			{
				get { return loops; }
			}

			public double DashRepeatCount
			{
				get { return dashRepeatCount; }
			}

			public double LineRepeatCount
			{
				get { return lineRepeatCount; }
			}

			/// <summary>
			/// Builds a new array on each read; the polylines in it are the same ones the loops
			/// hold.
			/// </summary>
			public Polyline2D[] Polylines
			{
				get
				{
					Polyline2D[] polylines = new Polyline2D[loops.Count];
					for (int i = 0; i < polylines.Length; i++)
					{
						polylines[i] = loops[i].Polyline;
					}
					return polylines;
				}
			}

			/// <summary>
			/// A loop computes bounds only while it has none, so loops that already have bounds
			/// keep them.
			/// </summary>
			public void UpdateLoopBounds()
			{
				if (loops != null)
				{
					foreach (HatchLoop loop in loops)
					{
						loop.UpdateBounds();
					}
				}
			}

			private readonly Point2D origin;
			private readonly IList<HatchLoop> loops;
			private readonly double dashRepeatCount;
			private readonly double lineRepeatCount;
		}

		/// <summary>
		/// A closed polyline with cached 2D bounds; Clip passes both to the clipper.
		/// </summary>
		internal class HatchLoop
		{
			/// <summary>
			/// <see cref="Polyline2D"/> polygon for hatch.
			/// </summary>
			public Polyline2D Polyline
			{
				get { return polygon; }
			}

			/// <summary>
			/// Bounds of <see cref="Polyline2D"/>.
			/// </summary>
			public Bounds2D Bounds2
			{
				get { return bounds; }
			}

			public HatchLoop(Polyline2D polygon)
			{
				this.polygon = polygon;
				UpdateBounds();
			}

			/// <summary>
			/// Bounds are filled only once, so later edits to the polyline are not reflected in
			/// them.
			/// </summary>
			public void UpdateBounds()
			{
				if (bounds == null)
				{
					bounds = new Bounds2D();
					bounds.Update(polygon);
				}
			}

			private readonly Polyline2D polygon;
			private Bounds2D bounds;
		}
	}
}

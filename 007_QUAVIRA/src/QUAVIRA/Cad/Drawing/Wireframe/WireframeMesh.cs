using System.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	/// <summary>
	/// A wireframe made of points and line segments between them, given by point indices.
	/// </summary>
	internal class WireframeMesh : DrawableBase
	{
		private int _csDepthOffset;

		private IBounds3D? _bounds;

		/// <summary>
		/// The vertices of the wireframe.
		/// </summary>
		public List<Point3D> Points
		{
			get { return _vertices; }
		}

		private List<Point3D> _vertices = new List<Point3D>();

		/// <summary>
		/// The list of segments, each between two vertices.
		/// </summary>
		public List<IndexedEdge> Edges
		{
			get { return _segments; }
		}

		private List<IndexedEdge> _segments = new List<IndexedEdge>();

		/// <summary>
		/// The CS depth above OCS CS at which this drawable should be drawn.
		/// </summary>
		public override int CsDepthOffset
		{
			get { return _csDepthOffset; }
		}

		/// <summary>
		/// Get the bounds expected to be returned from GetBounds.
		/// </summary>
		public override IBounds3D? Bounds
		{
			get { return _bounds; }
		}

		/// <summary>
		/// A line by its vertex indices.
		/// </summary>
		internal class IndexedEdge
		{
			/// <summary>
			/// Default constructor.
			/// </summary>
			public IndexedEdge()
			{
			}

			/// <summary>
			/// Constructor with two vertex indices.
			/// </summary>
			/// <param name="i1">First vertex index.</param>
			/// <param name="i2">Second vertex index.</param>
			public IndexedEdge(int i1, int i2)
			{
				_i1 = i1;
				_i2 = i2;
			}

			/// <summary>
			/// The first vertex index.
			/// </summary>
			public int StartIndex
			{
				get { return _i1; }
				set { _i1 = value; }
			}
			private int _i1;

			/// <summary>
			/// The second vertex index.
			/// </summary>
			public int EndIndex
			{
				get { return _i2; }
				set { _i2 = value; }
			}
			private int _i2;
		}

		#region IDrawable Members

		/// <summary>
		/// Whether a drawable is visible under a draw context.
		/// </summary>
		/// <returns>True if visible, else false.</returns>
		public override bool ClipTest(DrawableDrawContext context, ref bool allInside)
		{
			return TestBounds(context, this, ref allInside);
		}

		/// <summary>
		/// Gets the bounds of the drawable in the OCS of the current context.
		/// </summary>
		/// <param name="transformed">Expected to be true.</param>
		public override IBounds3D? GetBounds(DrawableDrawContext context, out bool transformed)
		{
			transformed = true;
			if (_bounds == null)
			{
				// The box is computed once from the vertices and cached; it is never reset here,
				// so changing Points or Edges afterwards leaves the cached bounds stale.
				_bounds = OrientedBox3D.FromPoints(_vertices);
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

			// Get vertices in context CS.

			List<Point3D> vertices = new List<Point3D>(_vertices.Count * 2);
			// When the mesh already lives at the context CS depth its vertices are copied
			// unchanged; otherwise each one is moved into the context CS so the clipper sees all
			// points in one system.
			if (CsDepthOffset == context.ContextState!.ContextCsDepthOffset)
			{
				vertices.AddRange(_vertices);
			}
			else
			{
				Matrix4D ocsToContextCs = context.ContextState.GetOcsToContextCs(CsDepthOffset);
				// This replaces the list allocated above. Any extra room for vertices added while
				// clipping grows on demand.
				vertices = new List<Point3D>(_vertices.Count);
				int count = _vertices.Count;
				for (int i = 0; i < count; i++)
				{
					vertices.Add(ocsToContextCs.Transform(_vertices[i]));
				}
			}

			// Clip segments.

			Polyline3D line = new Polyline3D(2);
			bool allSegmentsInside = true;
			bool allSegmentsOutside = true;
			// New edges index into the local vertex list, which may grow beyond the original count
			// as clip points are appended.
			List<IndexedEdge> segments = new List<IndexedEdge>(_segments.Count * 2);
			foreach (IndexedEdge segment in _segments)
			{
				line.Clear();
				Point3D p1 = vertices[segment.StartIndex];
				Point3D p2 = vertices[segment.EndIndex];
				line.Add(p1);
				line.Add(p2);

				IList<Polyline3D?> clippedLines;
				InsideTestResult result = clipper.Clip(line, out clippedLines);

				switch (result)
				{
					case InsideTestResult.Inside:
						// Segment was inside. Keep it in the list.
						segments.Add(segment);
						allSegmentsOutside = false;
						break;
					case InsideTestResult.Outside:
						// Segment was outside. Not added to the list, so removed from result.
						allSegmentsInside = false;
						break;
					case InsideTestResult.BothSides:
						// The segment crosses one or two segment boundaries. They will just be returned as separate
						// line segments.
						foreach (Polyline3D? clippedLine in clippedLines)
						{
							// Each consecutive point pair of a clipped piece becomes its own edge.
							// A piece with one point adds no edge.
							for (int i = 1; i < clippedLine!.Count; i++)
							{
								Point3D t1 = clippedLine[i - 1];
								Point3D t2 = clippedLine[i];
								int n1;
								// Clip points that equal an original endpoint reuse that
								// endpoint's index rather than adding a duplicate vertex. Only
								// exact equality is matched, so a nearly equal point is still
								// appended as a new vertex.
								if (t1 == p1)
								{
									n1 = segment.StartIndex;
								}
								else if (t1 == p2)
								{
									n1 = segment.EndIndex;
								}
								else
								{
									// The index is read before Add, so it points at the vertex
									// about to be appended.
									n1 = vertices.Count;
									vertices.Add(t1);
								}
								int n2;
								if (t2 == p1)
								{
									n2 = segment.StartIndex;
								}
								else if (t2 == p2)
								{
									n2 = segment.EndIndex;
								}
								else
								{
									n2 = vertices.Count;
									vertices.Add(t2);
								}
								segments.Add(new IndexedEdge(n1, n2));
							}
						}
						allSegmentsInside = false;
						allSegmentsOutside = false;
						break;
				}
			}

			// If every edge was fully inside, the original mesh is returned unchanged at its own
			// CS depth. An empty edge list also lands here.
			if (allSegmentsInside)
			{
				clippedDrawable = this;
				return InsideTestResult.Inside;
			}

			// Only reached when no edge was kept or crossed and at least one was outside.
			if (allSegmentsOutside)
			{
				clippedDrawable = EmptyDrawable.Empty;
				return InsideTestResult.Outside;
			}

			// Keep only the vertices used by the remaining segments.

			bool[] used = new bool[vertices.Count];
			foreach (IndexedEdge segment in segments)
			{
				used[segment.StartIndex] = true;
				used[segment.EndIndex] = true;
			}
			int usedCount = 0;
			int[] newIndices = new int[vertices.Count];
			for (int i = 0; i < used.Length; i++)
			{
				if (used[i])
				{
					newIndices[i] = usedCount++;
				}
			}

			// Create the clipped drawable.

			WireframeMesh clipped = new WireframeMesh()
			                        {
				                        _csDepthOffset = context.ContextState!.ContextCsDepthOffset,
			                        };
			clipped._vertices.Capacity = usedCount;
			for (int i = 0; i < used.Length; i++)
			{
				if (used[i])
				{
					clipped._vertices.Add(vertices[i]);
				}
			}
			clipped._segments.Capacity = segments.Count;
			foreach (IndexedEdge segment in segments)
			{
				clipped._segments.Add(new IndexedEdge(newIndices[segment.StartIndex], newIndices[segment.EndIndex]));
			}

			clippedDrawable = clipped;
			return InsideTestResult.BothSides;
		}

		/// <summary>
		/// Draw the drawable to a drawer.
		/// </summary>
		/// <param name="context">Draw context to use for the drawing.</param>
		/// <param name="drawer">The drawer to draw to.</param>
		public override void Draw(DrawableDrawContext context, IDrawer2D drawer)
		{
			Matrix4D ocsToDcs = context.GetRelativeCoordSystem(CsDepthOffset).OcsToDcs;
			// Index i of the work list must match _vertices[i] for the edge lookups below. This
			// assumes the list handed out by the context starts empty.
			IList<Point2D> vertices = context.GetPoints2DBuffer();
			int count = _vertices.Count;
			for (int i = 0; i < count; i++)
			{
				vertices.Add(ocsToDcs.TransformTo2D(_vertices[i]));
			}
			// Edges may share vertices, so each shared line end is transformed only once.
			foreach (IndexedEdge segment in _segments)
			{
				drawer.DrawLine(vertices[segment.StartIndex], vertices[segment.EndIndex]);
			}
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
			IList<Point3D> vertices = context.GetPoints3DBuffer();
			int count = _vertices.Count;
			for (int i = 0; i < count; i++)
			{
				vertices.Add(ocsToDcs.Transform(_vertices[i]));
			}
			// Only vertices referenced by an edge widen the bounds. Isolated points are ignored.
			foreach (IndexedEdge segment in _segments)
			{
				worldBounds.Update(vertices[segment.StartIndex]);
				worldBounds.Update(vertices[segment.EndIndex]);
			}
		}
		#endregion
	}
}

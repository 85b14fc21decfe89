namespace QUAVIRA.Cad.Drawing.Wireframe
{
	using System;
	using System.Collections.Generic;
	using QUAVIRA.Cad.Model;
	using QUAVIRA.Math;
	using QUAVIRA.Math.Geometry;

	/// <summary>
	/// Wireframe mesh drawable.
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	public class MeshDrawable : Drawable
	{
		#region ...Types...

		/// <summary>
		///   Mesh edge.
		/// </summary>
		public class Edge
		{
			#region ...Construction...

			/// <summary>
			///   Constructor.
			/// </summary>
			public Edge()
			{
			}


			/// <summary>
			///   Constructor.
			/// </summary>
			/// <param name="v0">Vertex 0.</param>
			/// <param name="v1">Vertex 1.</param>
			public Edge(int v0, int v1)
			{
				V0 = v0;
				V1 = v1;
			}

			#endregion

			#region ...Properties...

			/// <summary>
			///   Get/set vertex 0.
			/// </summary>
			public int V0
			{
				get { return v0; }
				set { v0 = value; }
			}


			/// <summary>
			///   Get/set vertex 1.
			/// </summary>
			public int V1
			{
				get { return v1; }
				set { v1 = value; }
			}

			#endregion

			#region ...Variables...

			private int v0;
			private int v1;

			#endregion
		}

		#endregion

		#region ...Constructors...

		/// <summary>
		///  Constructor.
		/// </summary>
		public MeshDrawable()
		{
		}

		#endregion

		#region ...Properties...

		/// <summary>
		///  Get the vertices.
		/// </summary>
		public List<Point3D> Vertices
		{
			get { return vertices; }
		}


		/// <summary>
		///  Get the edges.
		/// </summary>
		public List<Edge> Edges
		{
			get { return edges; }
		}


		/// <summary>
		///   Get the depth offset in Cs.
		/// </summary>
		public override int CsDepthOffset
		{
			get { return depthOffset; }
		}

		#endregion

		#region ...Methods...

		/// <summary>
		///   Calculate the bounds the drawable.
		/// </summary>
		/// <param name="drawContext">The draw context.</param>
		public override void CalculateBounds(DrawableDrawContext drawContext)
		{
			if (Bounds == null)
			{
				// Bounds are computed once and cached. After the vertex list changes, they stay
				// stale until Bounds is reset to null.
				Bounds = OrientedBox3D.FromPoints(vertices);
			}
		}


		/// <summary>
		///   Clips the mesh to the inside of the clipPolygon and returns the clipped drawable.
		/// </summary>
		/// <param name="context">The draw context.</param>
		/// <param name="clippedDrawable">Returns clipped remaining visible part of the mesh. If
		///   the mesh is completely outside, this is set to <see langword="null"/>, otherwise
		///   the same shape instance is returned or a new shape instance.</param>
		/// <returns>Indication of whether the shape is completely outside or at least
		///   partially inside.</returns>
		public override InsideTestResult Clip(DrawableDrawContext context, out IDrawable clippedDrawable)
		{
			DrawContext drawContext = context.DrawContext;
			if (drawContext == null)
			{
				clippedDrawable = this;
				return InsideTestResult.Inside;
			}

			IClipper3D clipper = drawContext.Clipper;
			if (clipper == null)
			{
				clippedDrawable = this;
				return InsideTestResult.Inside;
			}

			// Only vertices already in the context depth offset are copied unchanged. Otherwise
			// they are transformed, so every clipped point lies in context coordinates.
			List<Point3D> clippedVertices = new List<Point3D>(vertices.Count * 2); // Rough heuristic.
			if (depthOffset == drawContext.ContextCsDepthOffset)
			{
				clippedVertices.AddRange(vertices);
			}
			else
			{
				Matrix4D ocsToContextCs = drawContext.GetOcsToContextCs(depthOffset);
				// This replaces the list created above, so its capacity starts at the plain vertex
				// count and grows as clip points are appended.
				clippedVertices = new List<Point3D>(vertices.Count);
				int n = vertices.Count;
				for (int i = 0; i < n; i++)
				{
					clippedVertices.Add(ocsToContextCs.Transform(vertices[i]));
				}
			}

			Polyline3D polyline = new Polyline3D(2);
			bool allInside = true;
			bool allOutside = true;
			List<Edge> clippedEdges = new List<Edge>(edges.Count * 2);
			foreach (Edge edge in edges)
			{
				polyline.Clear();
				// Edge indices refer to positions in the vertex list, so each must be below
				// Vertices.Count; a larger index throws ArgumentOutOfRangeException here.
				Point3D v0 = clippedVertices[edge.V0];
				Point3D v1 = clippedVertices[edge.V1];
				polyline.Add(v0);
				polyline.Add(v1);
				IList<Polyline3D> polylineResult;
				InsideTestResult result = clipper.Clip(polyline, out polylineResult);
				// Any result other than Inside, Outside or Intersect changes neither flag and adds
				// no edges for this edge.
				switch (result)
				{
					case InsideTestResult.Inside:
						clippedEdges.Add(edge);
						allOutside = false;
						break;
					case InsideTestResult.Outside:
						allInside = false;
						break;
					case InsideTestResult.BothSides:
						foreach (Polyline3D line in polylineResult)
						{
							// Do a poor one-at-a-time version for now.
							for (int i = 1; i < line.Count; i++)
							{
								Point3D c0 = line[i - 1];
								Point3D c1 = line[i];
								int t0;
								int t1;
								// Clipped endpoints that equal an original endpoint reuse its
								// index. Any other point is appended after the original vertices,
								// so a new point shared by two segments is stored twice.
								if (c0 == v0)
								{
									t0 = edge.V0;
								}
								else if (c0 == v1)
								{
									t0 = edge.V1;
								}
								else
								{
									// Appended indices begin at vertices.Count. For 4 vertices,
									// the first new clip point becomes index 4, the next one index
									// 5.
									t0 = clippedVertices.Count;
									clippedVertices.Add(c0);
								}
								if (c1 == v0)
								{
									t1 = edge.V0;
								}
								else if (c1 == v1)
								{
									t1 = edge.V1;
								}
								else
								{
									t1 = clippedVertices.Count;
									clippedVertices.Add(c1);
								}
								clippedEdges.Add(new Edge(t0, t1));
							}
						}
						allInside = false;
						allOutside = false;
						break;
				}
			}

			InsideTestResult insideTestResult = InsideTestResult.None;
			// With no edges, both flags stay true and this branch wins, so an empty mesh comes
			// back as Inside and unchanged.
			if (allInside)
			{
				// The original instance can be returned only when every edge is fully inside. A
				// partial result always builds a new mesh.
				clippedDrawable = this;
				insideTestResult = InsideTestResult.Inside;
			}
			else if (allOutside)
			{
				// The mesh is reported Outside only when no edge produced any visible part.
				clippedDrawable = null;
				insideTestResult = InsideTestResult.Outside;
			}
			else
			{
				// Finalize.
				// Count the new use of vertices.
				bool[] vertexUses = new bool[clippedVertices.Count];
				// Vertices used by no surviving edge are marked unused. These are originals whose
				// edges were all clipped away.
				foreach (Edge clippedEdge in clippedEdges)
				{
					vertexUses[clippedEdge.V0] = true;
					vertexUses[clippedEdge.V1] = true;
				}
				// Create and fill new mesh.
				int remainingVertices = 0;
				int[] vertexRenumberTable = new int[clippedVertices.Count];
				for (int v = 0; v < vertexUses.Length; v++)
				{
					if (vertexUses[v])
					{
						// Used vertices are packed in their original order. For example, if flags
						// are [true, false, true], indices 0 and 2 become 0 and 1. Entries for
						// unused vertices keep 0, but no edge reads them.
						vertexRenumberTable[v] = remainingVertices++;
					}
				}
				// The new mesh stores context coordinates, so it takes the context depth offset.
				// Later draws then see that offset and apply no second transform.
				MeshDrawable meshDrawable = new MeshDrawable {depthOffset = drawContext.ContextCsDepthOffset};
				meshDrawable.vertices.Capacity = remainingVertices;
				for (int v = 0; v < vertexUses.Length; v++)
				{
					if (vertexUses[v])
					{
						meshDrawable.vertices.Add(clippedVertices[v]);
					}
				}
				meshDrawable.edges.Capacity = clippedEdges.Count;
				foreach (Edge clippedEdge in clippedEdges)
				{
					meshDrawable.edges.Add(new Edge(vertexRenumberTable[clippedEdge.V0], vertexRenumberTable[clippedEdge.V1]));
				}
				insideTestResult = InsideTestResult.BothSides;
				clippedDrawable = meshDrawable;
			}

			return insideTestResult;
		}


		/// <summary>
		///   Clone if needed.
		/// </summary>
		/// <returns>The shape to use.</returns>
		/// <remarks>Drawing shapes that implement <see cref="IDrawable"/> should be cloned from a
		///   template since its properties could change after drawing in different layouts.</remarks>
		public override IDrawable CloneIfNeeded()
		{
			return this;
		}


		/// <summary>
		///   Draw.
		/// </summary>
		/// <param name="drawContext">Draw context.</param>
		/// <param name="drawer">Input.Normalized device drawer to use drawing.</param>
		/// <param name="skipClipTest">If <see langword="true"/> the clip test to see if the drawable
		///  is visible, is skipped since it was only partially visible. If <see langword="false"/> a clip test
		///  will be performed.</param>
		public override void Draw(DrawableDrawContext drawContext, IDrawer2D drawer, bool skipClipTest)
		{
			var ocsTransforms = drawContext.GetOcsTransforms(depthOffset);

			Matrix4D ocsToCs = ocsTransforms.OcsToCs;
			// Culling against the clip square uses Bounds, so CalculateBounds must already have
			// run. Otherwise null bounds reach the test.
			if (!skipClipTest && drawContext.ClipSquare != null)
			{
				// The bounds are tested in Cs through OcsToCs, while lines are projected through
				// OcsToWcs below.
				if (drawContext.ClipSquare.ClipTest(ocsToCs, Bounds) == InsideTestResult.Outside)
				{
					return;
				}
			}

			Matrix4D ocsToWcs = ocsTransforms.OcsToWcs;
			// The reusable list is assumed to start empty. Edge indices address it from position
			// 0, so stale entries would shift every lookup.
			IList<Point2D> vertices2D = drawContext.GetReusablePoint2DList();
			int n = this.vertices.Count;
			for (int i = 0; i < n; i++)
			{
				vertices2D.Add(ocsToWcs.TransformTo2D(this.vertices[i]));
			}
			foreach (Edge edge in edges)
			{
				drawer.DrawLine(vertices2D[edge.V0], vertices2D[edge.V1]);
			}

			if (drawContext.ShowDrawableBounds)
			{
				DrawBounds(drawContext, drawer);
			}
		}


		/// <summary>
		/// Calculates the world bounds by transforming the local bounds and adding
		///   the result to the bounds.
		/// </summary>
		/// <param name="drawContext">Draw context to use (most importantly the
		///  coordinate system and view direction).</param>
		/// <param name="bounds">Bounds to add to.</param>
		/// <param name="includeInvisibleDrawables">If <see langword="true"/>, bounds are also
		///  calculated for invisible drawables, otherwise they are excluded.</param>
		public override void GetWorldBounds(DrawableDrawContext drawContext, Bounds3D bounds, bool includeInvisibleDrawables)
		{
			Matrix4D ocsToWcs = drawContext.GetOcsTransforms(depthOffset).OcsToWcs;
			// Only vertices reached by an edge extend the bounds. A vertex used by no edge does
			// not count, and a mesh without edges leaves bounds unchanged.
			IList<Point3D> vertices3D = drawContext.GetReusablePoint3DList();
			int nv = this.vertices.Count;
			for (int i = 0; i < nv; i++)
			{
				vertices3D.Add(ocsToWcs.Transform(this.vertices[i]));
			}
			foreach (Edge edge in edges)
			{
				bounds.Update(vertices3D[edge.V0]);
				bounds.Update(vertices3D[edge.V1]);
			}
		}

		#endregion

		#region ...Variables...

		private int depthOffset;
		private List<Point3D> vertices = new List<Point3D>();
		private List<Edge> edges = new List<Edge>();

		#endregion
	}
}

/*
 * Turns a proxy-graphics mesh or shell into faces, and draws, bounds and clips them. Each face
 * holds edge groups (pairs of point indices) and closed outline loops over one shared point list.
 * Draw projects every point to 2D once, then lets each face draw either its edges or its loops,
 * taking per-face and per-edge layers and colors from the source's FaceData and EdgeData by
 * running position. Clip moves the points into the context coordinate system and clips each edge
 * and loop. On a partial result it builds a new MeshDrawable over the same source with compacted
 * points, keeping one new face per face and one new edge group per group so those positions still
 * line up.
 */
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.ProxyGraphics;
using QUAVIRA.Collections.Generic;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	/// <summary>
	/// Drawable for a vertex-face-edge based mesh.
	/// </summary>
	internal class MeshDrawable : DrawableBase
	{
		#region Constructors

		public MeshDrawable(MeshBase meshBase)
		{
			this.meshBase = meshBase;
			points = meshBase.Points;
		}

		public MeshDrawable(global::QUAVIRA.Cad.Model.ProxyGraphics.Mesh mesh)
			: this((MeshBase)mesh)
		{
			// Each grid cell takes the next four point indices in the order upper-left,
			// upper-right, lower-right, lower-left, so cell (r, c) starts at 4*(r*ColumnCount+c);
			// with 3 columns, cell (1, 0) uses points 12 to 15. Each face gets four one-edge
			// groups around the cell and one outline loop, and is always visible.
			int i = 0;
			for (int r = 0; r < mesh.RowCount; r++)
			{
				for (int c = 0; c < mesh.ColumnCount; c++)
				{
					int ul = i++;
					int ur = i++;
					int lr = i++;
					int ll = i++;
					MeshEdge2[] triangles = new MeshEdge2[]
					{
						new MeshEdge2(new VertexPair(ul, ur)),
						new MeshEdge2(new VertexPair(ur, lr)),
						new MeshEdge2(new VertexPair(lr, ll)),
						new MeshEdge2(new VertexPair(ll, ul))
					};
					VertexLoop outline = new VertexLoop(
						new int[] { ul, ur, lr, ll });
					MeshFace step = new MeshFace(true, triangles, outline);
					this.faces.Add(step);
				}
			}
		}

		public MeshDrawable(global::QUAVIRA.Cad.Model.ProxyGraphics.Shell shell)
			: this((MeshBase)shell)
		{
			// Faces is a flat list: for each face an edge count, then that many point indices. A
			// negative count marks an invisible face and int.MinValue ends the list. Example: [3,
			// 0, 1, 2, -2, 4, 5] gives a visible face with edges (0,1), (1,2), (2,0) and an
			// invisible face with edges (4,5), (5,4).
			uint total = shell.FaceCount;
			uint i = 0;
			int faceDataCount = shell.Faces.Count();
			int pointCount = points.Count;
			// Reading stops at FaceCount faces or at the end of the data, whichever comes first.
			while (this.faces.Count < total && i < faceDataCount)
			{
				int edgeCount = shell.Faces[(int)i++];
				if (edgeCount == int.MinValue)
				{
					break;
				}
				int n = System.Math.Abs(edgeCount);
				long remaining = faceDataCount - (long)i;
				// A face needs n more entries, and at least one for its first index even when n is
				// zero; a short tail ends reading rather than reading past the list.
				if (System.Math.Max(n, 1) > remaining)
				{
					break;
				}
				bool visible = edgeCount > 0;
				int[] ints = new int[n];
				MeshEdge2[] triangles = new MeshEdge2[n];
				int firstIndex = shell.Faces[(int)i++];
				// The unsigned cast makes negative indices fail the same test as indices at or
				// past the point count. Any bad index ends reading and drops the face being read,
				// while faces built so far are kept.
				if ((uint)firstIndex >= (uint)pointCount)
				{
					break;
				}
				bool validIndices = true;
				int curIndex = firstIndex;
				for (int j = 0; j < n; j++)
				{
					// The last edge closes back to the first index, so n edges consume only n
					// indices.
					int nextIndex = j == n - 1 ? firstIndex : shell.Faces[(int)i++];
					if ((uint)nextIndex >= (uint)pointCount)
					{
						validIndices = false;
						break;
					}
					ints[j] = curIndex;
					triangles[j] = new MeshEdge2(new VertexPair(curIndex, nextIndex));
					curIndex = nextIndex;
				}
				if (!validIndices)
				{
					break;
				}
				MeshFace face = new MeshFace(visible, triangles, new VertexLoop(ints));
				this.faces.Add(face);
			}
		}

		#endregion

		#region Instance Data

		MeshBase meshBase;
		IList<Point3D> points;
		/// <summary>
		/// Coordinate-system depth the points are expressed in; zero for a constructed mesh, set to
		/// the context depth on clipped copies.
		/// </summary>
		int csDepthOffset;
		IList<MeshFace> faces = new List<MeshFace>();
		/// <summary>
		/// Filled lazily by GetBounds; a clipped copy starts with null and computes it from its own
		/// points.
		/// </summary>
		IBounds3D bounds;

		#endregion

		#region IDrawable Members

		public override int CsDepthOffset => csDepthOffset;

		public override IBounds3D Bounds => bounds;

		public override bool ClipTest(DrawableDrawContext info, ref bool fullyClipped)
		{
			return TestBounds(info, this, ref fullyClipped);
		}

		public override IBounds3D GetBounds(DrawableDrawContext info, out bool isFinal)
		{
			isFinal = true;
			// Computed once from all points, including points no face references, then cached; the
			// result is always final.
			if (bounds == null)
			{
				bounds = OrientedBox3D.FromPoints(points);
			}
			return bounds;
		}

		public override InsideTestResult Clip(DrawableDrawContext info, out IDrawable clippedDrawable)
		{
			IClipper3D clipper = info.ContextState?.Clipper;
			// Without a clipper there is nothing to clip against, so the mesh is returned whole.
			if (clipper == null)
			{
				clippedDrawable = this;
				return InsideTestResult.Inside;
			}
			// First make a copy of the points, transformed into the desired context CS.
			List<Point3D> newPoints = new List<Point3D>(points.Count * 2);
			// Points already at the context depth are copied as they are; otherwise each one is
			// transformed with the OCS-to-context matrix for this mesh's depth. New intersection
			// points are only appended, so original indices stay valid.
			if (csDepthOffset == info.ContextState.ContextCsDepthOffset)
			{
				newPoints.AddRange(points);
			}
			else
			{
				Matrix4D matrix = info.ContextState.GetOcsToContextCs(csDepthOffset);
				newPoints = new List<Point3D>(points.Count);
				int count = points.Count;
				for (int i = 0; i < count; i++)
				{
					newPoints.Add(matrix.Transform(points[i]));
				}
			}

			Polyline3D polyLine = new Polyline3D();
			bool fullyOutside = true;
			bool fullyInside = true;
			List<MeshFace> newFaces = new List<MeshFace>();
			// These record the clipped versions of edges. The same edges can be used by
			// multiple faces.
			Dictionary<VertexPair, IList<VertexPair>> edgeGroups = new Dictionary<VertexPair, IList<VertexPair>>();
			// These record the clipped versions of points. The same point can be used by
			// multiple edges.
			Dictionary<Point3D, int> pointDict = new Dictionary<Point3D, int>();
			foreach (MeshFace face in faces)
			{
				List<MeshEdge2> triangles    = new List<MeshEdge2>(face.Edges.Count);
				List<VertexLoop> outlines    = new List<VertexLoop>();
				// Every face gets a replacement even if nothing of it survives, which keeps face
				// positions aligned with FaceData.
				MeshFace         newFace     = new MeshFace(face.IsVisible, triangles, outlines);
				newFaces.Add(newFace);
				// Edges are clipped before loops. Both steps share newPoints and the scratch
				// polyline, and both update the two flags.
				clipEdges(clipper, face, newFace, newPoints, polyLine, ref fullyInside,
				          ref fullyOutside, edgeGroups);
				clipOutlines(clipper, face, newFace, newPoints, polyLine, ref fullyInside, 
				             ref fullyOutside, pointDict);
			}
			// fullyInside survives only if no edge was cut or fell outside and no loop crossed the
			// boundary. fullyOutside survives only if nothing at all was kept. A mesh with no
			// faces ends as Inside.
			InsideTestResult insideTestResult = 0;
			if (fullyInside)
			{
				clippedDrawable = this;
				insideTestResult = InsideTestResult.Inside;
			}
			else if (fullyOutside)
			{
				clippedDrawable = EmptyDrawable.Empty;
				insideTestResult = InsideTestResult.Outside;
			}
			else
			{
				// On a partial result, unreferenced points are dropped and indices remapped. The
				// copy keeps meshBase so face and edge data lookups still work, and its points are
				// now at the context depth.
				List<Point3D> adjustedPoints = adjustClippedPoints(newPoints, newFaces);
				var mesh = new MeshDrawable(meshBase) { 
					csDepthOffset = info.ContextState.ContextCsDepthOffset, faces = newFaces, 
					points = adjustedPoints };
				clippedDrawable = mesh;
				insideTestResult = InsideTestResult.BothSides;
			}
			return insideTestResult;
		}

		void clipOutlines(
			IClipper3D clipper, MeshFace face, MeshFace newFace, List<Point3D> newPoints,
			Polyline3D polyLine, ref bool fullyInside, ref bool fullyOutside, 
			Dictionary<Point3D, int> pointDict)
		{
			// Each loop is rebuilt in the scratch polyline and clipped as a polygon.
			foreach (VertexLoop outline in face.Loops)
			{
				for (int i = 0; i < outline.Indices.Count; i++)
				{
					polyLine.Add(newPoints[outline.Indices[i]]);
				}
				IList<IList<Point3D>> clippedOutlines = clipper.ClipPolygon(
					polyLine, out bool intersects);
				// When the loop crosses the boundary, each resulting polygon becomes a new loop.
				// Points made by polygon clipping are deduplicated by value through pointDict,
				// which is shared by all faces, and appended to newPoints.
				if (intersects)
				{
					fullyInside = false;
					if (clippedOutlines.Count > 0)
					{
						fullyOutside = false;
						foreach (var clippedOutline in clippedOutlines)
						{
							var newOutline = new VertexLoop();
							newFace.Loops.Add(newOutline);
							foreach (var p in clippedOutline)
							{
								if (!pointDict.TryGetValue(p, out var index))
								{
									index = newPoints.Count;
									newPoints.Add(p);
									pointDict[p] = index;
								}
								newOutline.Indices.Add(index);
							}
						}
					}
				}
				else
				{
					// A loop the clipper reports as not intersecting keeps its original indices
					// and counts as kept.
					fullyOutside = false;
					newFace.Loops.Add(new VertexLoop(new List<int>(outline.Indices)));
				}
				// Cleared so the next loop starts from an empty scratch polyline.
				polyLine.Clear();
			}
		}

		static void clipEdges(
			IClipper3D clipper, MeshFace face, MeshFace newFace, List<Point3D> newPoints,
			Polyline3D polyLine, ref bool fullyInside, ref bool fullyOutside,
			Dictionary<VertexPair, IList<VertexPair>> edgeGroups)
		{
			// Each source edge group yields exactly one new group, possibly empty, so the running
			// group index used for EdgeData stays aligned.
			foreach (MeshEdge2 triangle in face.Edges)
			{
				List<VertexPair> newEdges = new List<VertexPair>();
				MeshEdge2 newTriangle = new MeshEdge2(newEdges);
				newFace.Edges.Add(newTriangle);
				foreach (VertexPair edge in triangle.Edges)
				{
					int index1 = edge.StartIndex;
					int index2 = edge.EndIndex;
					// The key puts the smaller index first, so an edge walked as (5,2) by one face
					// and (2,5) by its neighbor is clipped once and its cached result reused.
					if (index2 < index1)
					{
						MathUtil.Swap(ref index1, ref index2);
					}
					VertexPair key = new VertexPair(index1, index2);
					if (edgeGroups.TryGetValue(key, out IList<VertexPair> clippedGroup))
					{
						newEdges.AddRange(clippedGroup);
						continue;
					}
					polyLine.Clear();
					Point3D point = newPoints[edge.StartIndex];
					Point3D point2 = newPoints[edge.EndIndex];
					polyLine.Add(point);
					polyLine.Add(point2);
					// The edge is clipped as a two-point polyline in context coordinates.
					InsideTestResult insideTestResult = clipper.Clip(
						polyLine, out IList<Polyline3D> clippedLines);
					switch (insideTestResult)
					{
					// Inside caches the edge itself and Outside caches an empty group; any other
					// result is skipped without caching.
					case InsideTestResult.Inside:
						edgeGroups.Add(key, new VertexPair[] { key });
						newEdges.Add(key);
						fullyOutside = false;
						continue;
					case InsideTestResult.Outside:
						edgeGroups.Add(key, new VertexPair[0]);
						fullyInside = false;
						continue;
					case InsideTestResult.BothSides:
						break;
					default:
						continue;
					}
					clippedGroup = new List<VertexPair>();
					edgeGroups.Add(key, clippedGroup);
					// Each consecutive point pair of a clipped piece becomes an edge. A point
					// equal to an original endpoint reuses that endpoint's index, and any other
					// point is appended. Example: with 10 points, edge (0,1) whose far half is cut
					// off yields the pair (0,10), with the new point stored at index 10.
					foreach (var clippedLine in clippedLines)
					{
						int m = 1;
						while (m < clippedLine.Count)
						{
							Point3D prevPoint = clippedLine[m - 1];
							Point3D ptThis = clippedLine[m];
							int prevIndex;
							if (prevPoint == point)
							{
								prevIndex = edge.StartIndex;
							}
							else if (prevPoint == point2)
							{
								prevIndex = edge.EndIndex;
							}
							else
							{
								prevIndex = newPoints.Count;
								newPoints.Add(prevPoint);
							}
							int thisIndex;
							if (ptThis == point)
							{
								thisIndex = edge.StartIndex;
							}
							else if (ptThis == point2)
							{
								thisIndex = edge.EndIndex;
							}
							else
							{
								thisIndex = newPoints.Count;
								newPoints.Add(ptThis);
							}
							VertexPair clippedEdge = new VertexPair(prevIndex, thisIndex);
							newEdges.Add(clippedEdge);
							clippedGroup.Add(clippedEdge);
							m = m + 1;
						}
					}
					// A cut edge means the mesh is neither fully inside nor fully outside.
					fullyInside = false;
					fullyOutside = false;
				}
			}
		}

		/// <summary>
		/// Compacts points to those referenced, keeping their order. Example: usage [T,F,T] maps 0
		/// to 0 and 2 to 1. Edges are replaced by remapped pairs, since VertexPair objects are shared
		/// between edge groups.
		/// </summary>
		static List<Point3D> adjustClippedPoints(
			List<Point3D> points, List<MeshFace> faces)
		{
			// The first pass marks every point referenced by any edge or loop.
			bool[] usage = new bool[points.Count];
			foreach (MeshFace face2 in faces)
			{
				foreach (MeshEdge2 triangle in face2.Edges)
				{
					foreach (VertexPair edge in triangle.Edges)
					{
						usage[edge.StartIndex] = true;
						usage[edge.EndIndex] = true;
					}
				}
				foreach (VertexLoop outline in face2.Loops)
				{
					foreach (int i in outline.Indices)
					{
						usage[i] = true;
					}
				}
			}
			int newCount = 0;
			int[] indexMap = new int[points.Count];
			for (int i = 0; i < usage.Length; i++)
			{
				if (usage[i])
				{
					indexMap[i] = newCount++;
				}
			}
			// The second pass rewrites edges and loops through indexMap; the last pass copies the
			// marked points in order, so the new list matches the map.
			foreach (MeshFace face in faces)
			{
				foreach (MeshEdge2 triangle in face.Edges)
				{
					for (int e = 0; e < triangle.Edges.Count; e++)
					{
						VertexPair edge = triangle.Edges[e];
						triangle.Edges[e] = new VertexPair(indexMap[edge.StartIndex], indexMap[edge.EndIndex]);
					}
				}
				foreach (VertexLoop outline in face.Loops)
				{
					for (int j = 0; j < outline.Indices.Count; j++)
					{
						outline.Indices[j] = indexMap[outline.Indices[j]];
					}
				}
			}
			List<Point3D> newPoints = new List<Point3D>(newCount);
			int k = 0;
			int length = usage.Length;
			while (k < length)
			{
				if (usage[k])
				{
					newPoints.Add(points[k]);
				}
				k++;
			}
			return newPoints;
		}

		public override void Draw(DrawableDrawContext info, IDrawer2D drawer2D)
		{
			// Every point is projected to 2D once with this mesh's OCS-to-DCS matrix, and all
			// faces index into the same buffer.
			Matrix4D ocsToDcs = info.GetRelativeCoordSystem(csDepthOffset).OcsToDcs;
			IList<Point2D> points2D = info.GetPoints2DBuffer();
			int count = points.Count;
			for (int i = 0; i < count; i++)
			{
				points2D.Add(ocsToDcs.TransformTo2D(points[i]));
			}
			int index = 0;
			// adjust counts edge groups across all faces and serves as the EdgeData index; index
			// is the face's position and serves as the FaceData index.
			int adjust = 0;
			foreach (MeshFace visibleFace in faces)
			{
				visibleFace.DrawFace(
					this, info, drawer2D, index, ref adjust, points2D);
				index++;
			}
		}

		public override void GetWorldBounds(
			DrawableDrawContext info, Bounds3D worldBounds, bool recursive)
		{
			Matrix4D ocsToDcs = info.GetRelativeCoordSystem(csDepthOffset).OcsToDcs;
			IList<Point3D> transformedPoints = info.GetPoints3DBuffer();
			int count = points.Count;
			for (int i = 0; i < count; i++)
			{
				transformedPoints.Add(ocsToDcs.Transform(points[i]));
			}
			// Only points referenced by outline loops, transformed to DCS, extend the bounds;
			// points used only by edges are not counted.
			foreach (MeshFace face in faces)
			{
				foreach (VertexLoop outline in face.Loops)
				{
					foreach (int index in outline.Indices)
					{
						worldBounds.Update(transformedPoints[index]);
					}
				}
			}
		}

		#endregion

		#region Nested types: MeshFace

		/// <summary>
		/// One face of a mesh, with its edge groups and its outline loops.
		/// </summary>
		internal class MeshFace
		{
			#region Constructors

			public MeshFace(bool visible, IList<MeshEdge2> edges, VertexLoop outline)
			{
				this.visible = visible;
				this.edges = edges;
				this.loops = new VertexLoop[] { outline };
			}

			public MeshFace(bool visible, IList<MeshEdge2> edges, IList<VertexLoop> loops)
			{
				this.visible = visible;
				this.edges = edges;
				this.loops = loops;
			}

			#endregion

			#region Instance Data

			bool                   visible;
			IList<MeshEdge2>       edges;
			IList<VertexLoop>      loops;

			#endregion

			#region Instance Property

			public bool IsVisible
			{
				get => visible;
				set => visible = value;
			}

			internal IList<MeshEdge2> Edges
			{
				get => edges;
				set => edges = value;
			}

			internal IList<VertexLoop> Loops
			{
				get => loops;
				set => loops = value;
			}

			#endregion

			#region Instance Method

			public void DrawFace(
				MeshDrawable mesh, DrawableDrawContext info, IDrawer2D drawer2D,
				int index, ref int adjust, IList<Point2D> points2D)
			{
				FaceData faceData = mesh.meshBase.FaceData;
				DxfLayer savedLayer = null;
				// A per-face layer replaces the entity layer for the whole call and is restored at
				// the end.
				if (faceData != null && faceData.Layers != null)
				{
					savedLayer = info.CurrentEntity.Layer;
					info.CurrentEntity.Layer = faceData.Layers[index];
				}
				// With edge visibility data, edges are drawn group by group with their own
				// attributes. adjust advances for every group, even on invisible faces, so
				// EdgeData indices stay aligned.
				if (mesh.meshBase.EdgeData != null &&
				    mesh.meshBase.EdgeData.Visibilities != null)
				{
					foreach (MeshEdge2 triangle in edges)
					{
						if (visible)
						{
							triangle.DrawEdges(
								mesh, info, drawer2D, adjust, points2D);
						}
						adjust++;
					}
				}
				else if (visible && 
				         DxfEntity.shouldBeDrawn(info, info.CurrentEntity.Layer, true))
				{
					EntityColor savedColor = info.CurrentEntity.Color;
					if (faceData != null && faceData.Colors != null)
					{
						info.CurrentEntity.Color = EntityColor.CreateFromColorIndex((short) faceData.Colors[index]);
					}
					// True colors are applied after indexed colors, so they win when both are
					// present.
					if (faceData != null && faceData.TrueColors != null)
					{
						info.CurrentEntity.Color = faceData.TrueColors[index];
					}
					if (faceData != null && (faceData.Colors != null || faceData.TrueColors != null))
					{
						drawer2D.SetColor(info.GetPlotColor(info.CurrentEntity));
					}
					foreach (var outline2 in loops)
					{
						outline2.DrawLoop(info, drawer2D, points2D);
					}
					// The entity color and the drawer color are restored only when they were
					// changed.
					if (faceData != null && (faceData.Colors != null || faceData.TrueColors != null))
					{
						info.CurrentEntity.Color = savedColor;
						drawer2D.SetColor(info.GetPlotColor(info.CurrentEntity));
					}
				}
				if (faceData != null && faceData.Layers != null)
				{
					info.CurrentEntity.Layer = savedLayer;
				}
			}

			#endregion
		}

		#endregion

		#region Nested types: MeshEdge2

		/// <summary>
		/// A group of edges of a mesh face.
		/// </summary>
		internal class MeshEdge2
		{
			#region Constructors

			public MeshEdge2(VertexPair edge)
			{
				this.edges = new VertexPair[] { edge };
			}

			public MeshEdge2(IList<VertexPair> edges)
			{
				this.edges = edges;
			}

			#endregion

			#region Instance Data

			IList<VertexPair> edges;
			#endregion

			#region Instance Property

			internal IList<VertexPair> Edges
			{
				get => edges;
				set => edges = value;
			}

			#endregion

			#region Instance Method

			public void DrawEdges(
				MeshDrawable mesh, DrawableDrawContext info, IDrawer2D drawer2D,
				int index, IList<Point2D> points2D)
			{
				EdgeData edgeData = mesh.meshBase.EdgeData;
				// index is the running group number; a group marked invisible draws nothing and
				// changes no state.
				if (edgeData.Visibilities != null && !edgeData.Visibilities[index])
				{
					return;
				}
				// Layer and color come from EdgeData for this group, with true color overriding
				// the indexed color, and both are restored after drawing.
				DxfLayer savedLayer = null;
				if (edgeData.Layers != null)
				{
					savedLayer = info.CurrentEntity.Layer;
					info.CurrentEntity.Layer = edgeData.Layers[index];
				}
				EntityColor savedColor = info.CurrentEntity.Color;
				if (edgeData.Colors != null)
				{
					info.CurrentEntity.Color = EntityColor.CreateFromColorIndex((short)edgeData.Colors[index]);
				}
				if (edgeData.TrueColors != null)
				{
					info.CurrentEntity.Color = edgeData.TrueColors[index];
				}
				if (edgeData.Colors != null || edgeData.TrueColors != null)
				{
					drawer2D.SetColor(info.GetPlotColor(info.CurrentEntity));
				}
				// The layer test uses the group's own layer when one was set.
				if (DxfEntity.shouldBeDrawn(info, info.CurrentEntity.Layer, true))
				{
					for (int i = 0; i < edges.Count; i++)
					{
						VertexPair edge = edges[i];
						drawer2D.DrawLine(points2D[edge.StartIndex], points2D[edge.EndIndex]);
					}
				}
				if (edgeData.Layers != null)
				{
					info.CurrentEntity.Layer = savedLayer;
				}
				if (edgeData.Colors != null || edgeData.TrueColors != null)
				{
					info.CurrentEntity.Color = savedColor;
					drawer2D.SetColor(info.GetPlotColor(info.CurrentEntity));
				}
			}

			#endregion
		}

		#endregion

		#region Nested types: VertexLoop

		/// <summary>
		/// Represents one closed outline of a mesh face, as vertex indices.
		/// </summary>
		internal class VertexLoop
		{
			#region Constructors

			public VertexLoop() { }

			public VertexLoop(IList<int> indices)
			{
				this.indices = indices;
			}

			#endregion

			#region Instance Data

			IList<int> indices = new List<int>();
			#endregion

			#region Instance Property

			public IList<int> Indices => indices;

			#endregion

			#region Instance Method

			public void DrawLoop(
				DrawableDrawContext info, IDrawer2D drawer2D, IList<Point2D> points2D)
			{
				// Loop points are gathered from the projected buffer and drawn closed, joining the
				// last point back to the first.
				var tempPoints = new QuickList<Point2D>();
				int count = indices.Count;
				for (int i = 0; i < count; i++)
				{
					tempPoints.Add(points2D[indices[i]]);
				}
				drawer2D.DrawLines(tempPoints, true);
			}

			#endregion
		}

		#endregion

		#region Nested types: VertexPair

		/// <summary>
		/// Represents an edge.
		/// </summary>
		internal class VertexPair
		{
			#region Constructor

			public VertexPair(int index1, int index2)
			{
				this.index1 = index1;
				this.index2 = index2;
			}

			#endregion

			#region Instance Data

			int index1;
			int index2;

			#endregion

			#region Instance Property

			public int StartIndex
			{
				get => index1;
				set => index1 = value;
			}

			public int EndIndex
			{
				get => index2;
				set => index2 = value;
			}

			#endregion

			#region Instance Method

			/// <summary>
			/// Equality compares ordered indices, so (2,5) and (5,2) are different keys; clipEdges
			/// orders a pair before using it for lookup.
			/// </summary>
			public override int GetHashCode()
			{
				return index1 ^ index2;
			}

			public override bool Equals(object obj)
			{
				VertexPair vertexPair = obj as VertexPair;
				return vertexPair != null && index1 == vertexPair.index1 && index2 == vertexPair.index2;
			}

			#endregion
		}

		#endregion
	}
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace QUAVIRA.Math.Geometry
{
	/// <summary>
	/// A <see cref="Polyline4D"/> that has been clipped using an <see cref="IClipper4D"/>.
	/// Contains <see cref="ClipPointType"/> elements that indicate whether a point is a
	/// clip intersection, dot or line.
	/// </summary>
	public class ClippedPolyline4D
	{
		/// <summary>
		/// Construct an empty <see cref="ClippedPolyline4D"/>.
		/// </summary>
		public ClippedPolyline4D()
		{
			pointTypes = new List<ClipPointType>();
			// Inside is the default because an unclipped polyline is drawn entirely.
			insideTestResult = InsideTestResult.Inside; // Good default.
		}

		/// <summary>
		/// Constructs a <see cref="ClippedPolyline4D"/> from the given <see cref="Polyline4D"/>.
		/// All the elements of <see cref="PointTypes"/> will have the value
		/// <see cref="ClipPointType.Line"/>.
		/// </summary>
		/// <param name="polyline"><see cref="Polyline"/> to take from.</param>
		public ClippedPolyline4D(Polyline4D polyline)
		{
			this.polyline = polyline;
			AssignClipPointTypes(ClipPointType.Line);
			insideTestResult = InsideTestResult.Inside;
		}

		/// <summary>
		/// Constructs a <see cref="ClippedPolyline4D"/> from the given <see cref="Polyline4D"/>.
		/// All the elements of <see cref="PointTypes"/> will have the value
		/// <see cref="ClipPointType.Move"/> if <paramref name="clippedAway"/>, otherwise
		/// they will have the value <see cref="ClipPointType.Line"/>.
		/// </summary>
		/// <param name="polyline"><see cref="Polyline"/> to take from.</param>
		/// <param name="clippedAway">True iff the line is completely clipped away.</param>
		public ClippedPolyline4D(Polyline4D polyline, bool clippedAway)
		{
			this.polyline = polyline;
			AssignClipPointTypes(clippedAway ? ClipPointType.Move : ClipPointType.Line);
			insideTestResult = clippedAway
								   ? InsideTestResult.Outside
								   : InsideTestResult.Inside;
		}

		/// <summary>
		/// Constructs a <see cref="ClippedPolyline4D"/> from the specified
		/// <paramref name="polyline"/>, <paramref name="clipPointTypes"/>
		/// list and <paramref name="insideTestResult"/>.
		/// </summary>
		/// <param name="polyline"><see cref="Polyline4D"/> to take from.</param>
		/// <param name="clipPointTypes">Point types of the vertices.</param>
		/// <param name="insideTestResult">How the polyline is clipped.</param>
		public ClippedPolyline4D(
			Polyline4D polyline, IList<ClipPointType> clipPointTypes,
			InsideTestResult insideTestResult)
		{
			this.polyline = polyline;
			pointTypes = clipPointTypes;
			this.insideTestResult = insideTestResult;
		}

		/// <summary>
		/// Constructs a <see cref="ClippedPolyline4D"/> from the
		/// <paramref name="polyline"/> and the given <paramref
		/// name="sectionVertexCounts"/> and <paramref name="clipPointTypes"/>
		/// lists.
		/// </summary>
		/// <param name="polyline"><see cref="Polyline4D"/> to take from.</param>
		/// <param name="sectionVertexCounts">List of the section vertex
		/// counts.</param>
		/// <param name="clipPointTypes">List of the section clip point
		/// types.</param>
		public ClippedPolyline4D(
			Polyline4D polyline, IList<int> sectionVertexCounts, IList<ClipPointType> clipPointTypes)
		{
			// sectionVertexCounts is not used; only the point types set the inside test result.
			this.polyline = polyline;
			pointTypes = clipPointTypes;
			AssignClipPointTypes(clipPointTypes);
		}

		/// <summary>
		/// Constructs a <see cref="ClippedPolyline4D"/> from the given
		/// <paramref name="clippedPolyline"/>.
		/// </summary>
		/// <param name="clippedPolyline">The <see cref="ClippedPolyline4D"/> to
		/// clone.</param>
		/// <param name="clonePolyline">True iff the <see
		/// cref="ClippedPolyline4D.Polyline"/> property must be cloned.</param>
		public ClippedPolyline4D(ClippedPolyline4D clippedPolyline, bool clonePolyline)
		{
			polyline = clonePolyline ? new Polyline4D(clippedPolyline.Polyline) : clippedPolyline.Polyline;
			// The point types are copied into a new list, so changing them does not touch the
			// source. The polyline is shared unless clonePolyline is true.
			pointTypes = new List<ClipPointType>(clippedPolyline.PointTypes);
			insideTestResult = clippedPolyline.insideTestResult;
		}

		/// <summary>
		/// Gets/sets the <see cref="Polyline4D"/>.
		/// </summary>
		public Polyline4D Polyline
		{
			get
			{
				return polyline;
			}
			set
			{
				polyline = value;
			}
		}

		/// <summary>
		/// True iff this has been clipped away completely, i.e. <see
		/// cref="InsideTestResult"/> is Outside.
		/// </summary>
		public bool IsClipped
		{
			get
			{
				return insideTestResult == InsideTestResult.Outside;
			}
		}

		/// <summary>
		/// Gets/sets how the polyline result is clipped.
		/// </summary>
		public InsideTestResult InsideTestResult
		{
			get
			{
				return insideTestResult;
			}
			set
			{
				insideTestResult = value;
			}
		}

		/// <summary>
		/// Gets/sets the list of <see cref="ClipPointType"/> elements, where there is
		/// one <see cref="ClipPointType"/> element per <see cref="Polyline4D"/>
		/// vertex.
		/// </summary>
		public IList<ClipPointType> PointTypes
		{
			get
			{
				return pointTypes;
			}
			set
			{
				pointTypes = value;
			}
		}

		/// <summary>
		/// Inserts a clip intersection vertex at the specified position.
		/// </summary>
		/// <param name="i">The index at which to insert the vertex.</param>
		/// <param name="p">Position of the vertex to insert.</param>
		/// <param name="pointType">Specifies how vertex is clipped or part of
		/// section, see also <see cref="ClipPointType"/>.</param>
		public void InsertIntersection(int i, Vector4D p, ClipPointType pointType)
		{
			// The intersection flag is always added to whatever type the caller passes. The vertex
			// and its type are inserted at the same index so the two lists stay aligned.
			pointType |= ClipPointType.IsClipIntersection;
			polyline.Insert(i, p);
			pointTypes.Insert(i, pointType);
		}

		/// <summary>
		/// This method asserts that the ClippedPolyline is valid.
		/// </summary>
		public void AssertIsValid()
		{
			// The types list must hold exactly one entry per polyline vertex. Most members index
			// both lists with the same i.
			if (pointTypes.Count != polyline.Count)
				throw new Exception("ClippedPolyline point count differs from polyline point count.");
		}

		/// <summary>
		/// Get clipped polyline with reversed direction.
		/// </summary>
		public ClippedPolyline4D GetReverse()
		{
			ClippedPolyline4D reverse =
				new ClippedPolyline4D { insideTestResult = insideTestResult };

			if (polyline != null)
			{
				// A closed polyline keeps vertex 0 first and reverses the rest, so reversed vertex
				// 0 is the start of the old closing segment. This matches how the point types are
				// rebuilt below.
				if (polyline.Closed)
				{
					reverse.polyline = new Polyline4D(polyline.Count, polyline.Closed);
					{
						reverse.polyline.Add(polyline[0]);
						for (int i = polyline.Count - 1; i > 0; i--)
							reverse.polyline.Add(polyline[i]);
					}
				}
				else
				{
					reverse.polyline = polyline.GetReverse();
				}
			}

			if (pointTypes != null)
			{
				reverse.pointTypes = new List<ClipPointType>(pointTypes.Count);

				// Do point types of interior points first.
				int i;
				// Walks backwards so each reversed vertex i takes its Dot and IsClipIntersection
				// bits from old vertex i but its Move/Line bit from old vertex i-1, because the
				// segment that used to end at i now starts there. For old types [Line, Move, None]
				// this yields [Move, Line] before the final entry is added.
				for (i = pointTypes.Count - 1; i > 0; i--)
				{
					ClipPointType oldLineType = pointTypes[i - 1] & (ClipPointType.Move | ClipPointType.Line);
					ClipPointType newPointType = pointTypes[i] &
						(ClipPointType.Dot | ClipPointType.IsClipIntersection) | oldLineType;
					reverse.pointTypes.Add(newPointType);
				}

				// The entry for old vertex 0 is added after the loop so the
				// list keeps one type per vertex.
				if (pointTypes.Count > 0)
				{
					// On a closed polyline the closing segment runs from the last vertex back to
					// vertex 0. Reversed, vertex 0 starts that segment, so it takes the last
					// vertex's Move/Line bit.
					if (polyline.Closed)
					{
						// Do any closed part of the polyline.
						ClipPointType lineType = pointTypes[pointTypes.Count - 1] &
												 (ClipPointType.Move | ClipPointType.Line);
						ClipPointType newPointType = pointTypes[0] &
							(ClipPointType.Dot | ClipPointType.IsClipIntersection) | lineType;
						reverse.pointTypes.Insert(0, newPointType);
					}
					else
					{
						// Do the first point.
						ClipPointType newPointType = pointTypes[0] &
							(ClipPointType.Dot | ClipPointType.IsClipIntersection);
						reverse.pointTypes.Add(newPointType);
					}
				}
			}

			return reverse;
		}

		/// <returns>
		/// List of approximating connected <see cref="Polyline4D"/>s.
		/// </returns>
		public IList<Polyline4D> ToPolylines()
		{
			IList<Polyline4D> polylines = new List<Polyline4D>();

			Polyline4D polyline = null;
			for (int i = 0; i < this.polyline.Count; i++)
			{
				// Intersection marks are ignored when building sections; only Dot, Line and Move
				// decide where a section starts or ends. A Dot becomes a one-point polyline and
				// ends any open section.
				ClipPointType pointType = pointTypes[i] & ClipPointType.IsNotClipIntersectionMask;
				switch (pointType)
				{
					case ClipPointType.Dot:
						polyline = new Polyline4D();
						polyline.Add(this.polyline[i]);
						polylines.Add(polyline);
						polyline = null;
						break;

					case ClipPointType.Line:
						if (polyline == null)
						{
							polyline = new Polyline4D();
							polylines.Add(polyline);
						}
						polyline.Add(this.polyline[i]);
						break;

					case ClipPointType.Move:
						polyline = null;
						break;
				}
			}

			// For a closed polyline whose last vertex starts a Line, the closing segment back to
			// vertex 0 is appended to the section that is still open. The section is marked closed
			// only when the whole shape lies inside.
			if (this.polyline.Closed &&
				(pointTypes[pointTypes.Count - 1] & ClipPointType.IsNotClipIntersectionMask) == ClipPointType.Line)
			{
				// A last vertex typed Line always leaves a section open after the loop, so a null
				// here means the type list and the polyline disagree.
				if (polyline == null) throw new Exception("Polyline cannot be null in this case.");
				polyline.Add(this.polyline[0]);

				if (insideTestResult == InsideTestResult.Inside)
					polyline.Closed = true;
			}

			return polylines;
		}

		/// <summary>
		/// Iterate over every vertex
		/// <param name="processPoint"></param> 
		/// helper delegate.
		/// </summary>
		public void IterateVertices(Action<int, ClipPointType> processPoint)
		{
			ClippedPolyline3D.IterateVerticesWithTypes(pointTypes, polyline.Closed, processPoint);
		}

		/// <summary>
		/// Iterate over non-clipped vertices
		/// <param name="processPoint"></param>
		/// helper delegate.
		/// </summary>
		public void IterateNonClippedVertices(Action<int, Vector4D> processPoint)
		{
			int count = pointTypes.Count;
			int i = 0;
			ClipPointType prevPointType = ClipPointType.None;
			while (i < count)
			{
				// A Move or None that follows a Line is the end point of that visible segment, so
				// it is reported even though no line starts there.
				ClipPointType pointType = pointTypes[i] & ClipPointType.IsNotClipIntersectionMask;
				switch (pointType)
				{
					case ClipPointType.None:
					case ClipPointType.Move:
						if (prevPointType == ClipPointType.Line)
						{
							// It is the end
							processPoint(i, polyline[i]);
						}
						break;
					case ClipPointType.Dot:
						processPoint(i, polyline[i]);
						break;
					case ClipPointType.Line:
						processPoint(i, polyline[i]);
						break;
					case ClipPointType.Move | ClipPointType.Dot:
						break;
				}
				prevPointType = pointType;
				++i;
			}

			// Closing the polyline
			if (polyline.Closed)
			{
				i = 0;
				var pointType = pointTypes[i] & ClipPointType.IsNotClipIntersectionMask;
				if ((pointType == ClipPointType.None || pointType == ClipPointType.Move) && prevPointType == ClipPointType.Line)
				{
					processPoint(i, polyline[i]);
				}
			}
		}

		/// <summary>
		/// Iterate over non-clipped vertices, using simple delegate with Vector4D parameter.
		/// </summary>
		public void IterateNonClippedVertices(Action<Vector4D> processPoint)
		{
			int count = pointTypes.Count;
			int i = 0;
			ClipPointType prevPointType = ClipPointType.None;
			while (i < count)
			{
				// Same walk as the index overload, reporting only positions.
				ClipPointType pointType = pointTypes[i] & ClipPointType.IsNotClipIntersectionMask;
				switch (pointType)
				{
					case ClipPointType.None:
					case ClipPointType.Move:
						if (prevPointType == ClipPointType.Line)
						{
							// It is the end
							processPoint(polyline[i]);
						}
						break;
					case ClipPointType.Dot:
						processPoint(polyline[i]);
						break;
					case ClipPointType.Line:
						processPoint(polyline[i]);
						break;
					case ClipPointType.Move | ClipPointType.Dot:
						break;
				}
				prevPointType = pointType;
				++i;
			}

			// Closing the polyline
			if (polyline.Closed)
			{
				i = 0;
				var pointType = pointTypes[i] & ClipPointType.IsNotClipIntersectionMask;
				if ((pointType == ClipPointType.None || pointType == ClipPointType.Move) && prevPointType == ClipPointType.Line)
				{
					processPoint(polyline[i]);
				}
			}
		}

		/// <returns><see cref="ClippedPolyline4D"/> that is transformed by
		/// multiplying with the given transform matrix.</returns>
		public ClippedPolyline4D GetTransformed(Matrix4D transform)
		{
			return new ClippedPolyline4D(
				polyline.GetTransformed(transform),
				new List<ClipPointType>(this.pointTypes),
				insideTestResult);
		}

		/// <returns><see cref="ClippedPolyline3D"/> that is transformed by
		/// multiplying with the given transform matrix.
		/// </returns>
		public ClippedPolyline3D GetTransformed3D(Matrix4D transform)
		{
			return new ClippedPolyline3D(
				polyline.GetTransformed3D(transform),
				new List<ClipPointType>(this.pointTypes), insideTestResult);
		}

		/// <returns>Clone of this.</returns>
		public ClippedPolyline4D Clone()
		{
			return new ClippedPolyline4D(
				new Polyline4D(polyline),
				new List<ClipPointType>(this.pointTypes), insideTestResult);
		}

		/// <returns>true if <paramref name="a"/> and <paramref name="b"/> are
		/// approximately equal with given <paramref name="precision"/>
		/// (i.e. their points do not deviate further than <paramref
		/// name="precision"/>).</returns>
		public static bool AreApproxEqual(ClippedPolyline4D a, ClippedPolyline4D b, double precision)
		{
			if (a.insideTestResult != b.insideTestResult ||
				a.polyline.Count != b.polyline.Count ||
				a.polyline.Closed != b.polyline.Closed ||
				a.pointTypes.Count != b.pointTypes.Count ||
				!Polyline4D.AreApproxEqual(a.polyline, b.polyline, precision))
				return false;

			for (int i = 0; i < a.pointTypes.Count; i++)
			{
				if (a.pointTypes[i] != b.pointTypes[i])
					return false;
			}

			return true;
		}

		internal void NormalizeEndPoint()
		{
			IterateVertices(SetClipPointType);

			if (!polyline.Closed)
			{
				if (pointTypes.Count > 0)
				{
					// An open polyline has no segment after its last vertex, so any type there
					// except a plain Dot is reset to None.
					if (pointTypes[pointTypes.Count - 1] != ClipPointType.Dot)
						pointTypes[pointTypes.Count - 1] = ClipPointType.None;
				}
			}
		}

		private void AssignClipPointTypes(ClipPointType clipPointType)
		{
			pointTypes = new List<ClipPointType>(new ClipPointType[polyline.Count]);
			for (int i = 0; i < pointTypes.Count; i++)
				pointTypes[i] = clipPointType;

			// An open polyline with zero vertices makes index -1 here and throws.
			if (!polyline.Closed)
			{
				// Final point will not have a point or line described.
				pointTypes[pointTypes.Count - 1] = ClipPointType.None;
			}
		}

		private void AssignClipPointTypes(IList<ClipPointType> clipPointTypes)
		{
			bool allInclusiveChecks = true;
			bool allExclusiveChecks = true;
			// None entries count toward both checks. A list of only None entries, or an empty
			// list, therefore gives Inside.
			foreach (ClipPointType clipPointType in clipPointTypes)
			{
				ClipPointType withoutOption = clipPointType & ClipPointType.IsNotClipIntersectionMask;
				switch (withoutOption)
				{
					case ClipPointType.Dot:
					case ClipPointType.Line:
						allExclusiveChecks = false;
						break;
					case ClipPointType.Move:
						allInclusiveChecks = false;
						break;
				}
			}

			if (allInclusiveChecks)
			{
				insideTestResult = InsideTestResult.Inside;
				return;
			}

			if (allExclusiveChecks)
			{
				insideTestResult = InsideTestResult.Outside;
				return;
			}

			insideTestResult = InsideTestResult.BothSides;
		}

		private void SetClipPointType(int index, ClipPointType pointType)
		{
			pointTypes[index] = pointType;
		}

		private Polyline4D polyline;
		private IList<ClipPointType> pointTypes;
		private InsideTestResult insideTestResult;
	}
}

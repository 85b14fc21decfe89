/*
 * Pairs a Polyline3D with a parallel list of ClipPointType flags, one per vertex, plus an
 * InsideTestResult for the whole line. The flag at index i carries Move or Line bits for the
 * segment from vertex i to the next (wrapping to vertex 0 when closed), Dot for a lone point, and
 * IsClipIntersection for inserted crossing points. Both lists must stay the same length:
 * InsertIntersection updates them together and AssertIsValid checks it. ToPolylines and the
 * iterate methods read the flags to yield the drawn parts, while GetReverse, GetTransformed and
 * Clone build new instances with copied flag lists.
 */
using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
	public class ClippedPolyline3D
	{
		/// <summary>
		/// Leaves polyline null, so Polyline must be set before any method that reads it;
		/// GetReverse uses this constructor and fills both fields itself.
		/// </summary>
		public ClippedPolyline3D()
		{
      pointTypes = new List<ClipPointType>();
			insideTestResult = InsideTestResult.Inside;
		}

		/// <summary>
		/// Every vertex gets Line (the last of an open polyline gets None, via SetAsClipped), so
		/// the whole line is drawn and Inside.
		/// </summary>
		public ClippedPolyline3D(Polyline3D polyline)
		{
			this.polyline = polyline;
			SetAllAsClipped();
			insideTestResult = InsideTestResult.Inside;
		}

		/// <summary>
		/// With clippedAway every vertex gets Move and the result is Outside, so nothing is drawn;
		/// otherwise it matches the single-argument constructor.
		/// </summary>
		public ClippedPolyline3D(Polyline3D polyline, bool clippedAway)
		{
			this.polyline = polyline;
			SetAsClipped(clippedAway ? ClipPointType.Move : ClipPointType.Line);
			insideTestResult = clippedAway ? InsideTestResult.Outside : InsideTestResult.Inside;
		}

		/// <summary>
		/// Stores the given list itself, not a copy, so later changes by the caller show here.
		/// </summary>
		public ClippedPolyline3D(Polyline3D polyline, IList<ClipPointType> clipPointTypes, InsideTestResult insideTestResult)
		{
			this.polyline = polyline;
			this.pointTypes = clipPointTypes;
			this.insideTestResult = insideTestResult;
		}

    /// <summary>
    /// Also keeps the list as given, and derives InsideTestResult from its flags through
    /// DetermineClippedType.
    /// </summary>
    public ClippedPolyline3D(Polyline3D polyline, IList<ClipPointType> clipPointTypes)
    {
      this.polyline = polyline;
      this.pointTypes = clipPointTypes;
      DetermineClippedType(clipPointTypes);
    }

    /// <summary>
    /// The type list is always copied, while the polyline is shared unless clonePolyline is true.
    /// </summary>
    public ClippedPolyline3D(ClippedPolyline3D clippedPolyline, bool clonePolyline)
    {
      this.polyline = clonePolyline ? new Polyline3D(clippedPolyline.Polyline) : clippedPolyline.Polyline;
      this.pointTypes = new List<ClipPointType>(clippedPolyline.PointTypes);
      this.insideTestResult = clippedPolyline.insideTestResult;
    }

		public Polyline3D Polyline
		{
			get { return polyline; }
			set { polyline = value; }
		}

		public bool IsClipped
		{
			// Only Outside counts as clipped; BothSides gives false.
			get { return insideTestResult == InsideTestResult.Outside; }
		}

		public InsideTestResult InsideTestResult
		{
			get { return insideTestResult; }
			set { insideTestResult = value; }
		}

		public IList<ClipPointType> PointTypes
		{
			get { return pointTypes; }
			set { pointTypes = value; }
		}

		public void InsertIntersection(int i, Point3D p, ClipPointType pointType)
		{
			// Inserting at the same index in both lists keeps each flag aligned with its vertex;
			// the intersection bit is added to whatever type the caller passes.
			pointType |= ClipPointType.IsClipIntersection;
			polyline.Insert(i, p);
			pointTypes.Insert(i, pointType);
		}

		public void AssertIsValid()
		{
			if (pointTypes.Count != polyline.Count)
				throw new Exception("Number of points types must match polyline point count.");
		}

		/// <summary>
		/// A closed line keeps vertex 0 first and lists the rest backwards, so A,B,C,D becomes
		/// A,D,C,B. Each vertex keeps its own Dot and intersection bits but takes the Move or Line
		/// bits of the vertex before it, since the segment that entered it now leaves it. Example:
		/// open A,B,C with Line, Move, None gives C,B,A with Move, Line and no segment bits on A.
		/// </summary>
		public ClippedPolyline3D GetReverse()
		{
      ClippedPolyline3D clippedPolyline2D = new ClippedPolyline3D()
      {
        insideTestResult = this.insideTestResult
      };
			if (polyline != null)
			{
				if (polyline.Closed)
				{
					int index;
					clippedPolyline2D.polyline = new Polyline3D(polyline.Count, polyline.Closed);
					clippedPolyline2D.polyline.Add(polyline[0]);
					for (index = polyline.Count - 1; index > 0; --index)
					{
						clippedPolyline2D.polyline.Add(polyline[index]);
					}
				}
				else
					clippedPolyline2D.polyline = polyline.GetReverse();
			}
			if (pointTypes != null)
			{
				clippedPolyline2D.pointTypes = new List<ClipPointType>(pointTypes.Count);
				for (int index = pointTypes.Count - 1; index > 0; --index)
				{
					ClipPointType clipType = pointTypes[index - 1] & (ClipPointType.Move | ClipPointType.Line);
					ClipPointType pointType = pointTypes[index] & (ClipPointType.Dot | ClipPointType.IsClipIntersection) | clipType;
					clippedPolyline2D.pointTypes.Add(pointType);
				}
				if (pointTypes.Count > 0)
				{
					// On a closed polyline the wrapping segment from the last vertex back to
					// vertex 0 becomes the segment leaving vertex 0, which stays first.
					if (polyline.Closed)
					{
						ClipPointType clipType = pointTypes[pointTypes.Count - 1] & (ClipPointType.Move | ClipPointType.Line);
						ClipPointType pointType = pointTypes[0] & (ClipPointType.Dot | ClipPointType.IsClipIntersection) | clipType;
						clippedPolyline2D.pointTypes.Insert(0, pointType);
					}
					else
					{
						// Vertex 0 ends the reversed open line, so no segment leaves it and only
						// its point bits are kept.
						ClipPointType pointType = pointTypes[0] & (ClipPointType.Dot | ClipPointType.IsClipIntersection);
						clippedPolyline2D.pointTypes.Add(pointType);
					}
				}
			}
			return clippedPolyline2D;
		}

		/// <summary>
		/// Each Line vertex starts or extends the current run; a None or Move vertex right after a
		/// Line ends that run and is added as its endpoint, and a Dot becomes a one-point polyline.
		/// Example: open A..E with Line, Line, Move, Line, None yields [A,B,C] and [D,E].
		/// </summary>
		public IList<Polyline3D> ToPolylines()
		{
			Polyline3D polyline3D = null;
			ClipPointType previousNonClippedClipPointType = ClipPointType.None;
			IList<Polyline3D> polyline3DList = new List<Polyline3D>();
			int index = 0;
			while (true)
			{
				if (index < polyline.Count)
				{
					ClipPointType clipPointType = pointTypes[index] & ClipPointType.IsNotClipIntersectionMask;
					switch (clipPointType)
					{
						case ClipPointType.None:
						case ClipPointType.Move:
							if (previousNonClippedClipPointType == ClipPointType.Line)
								polyline3D.Add(polyline[index]);
							if (polyline3D != null)
							{
								polyline3D = null;
								break;
							}
							break;
						case ClipPointType.Dot:
							polyline3D = new Polyline3D();
							polyline3DList.Add(polyline3D);
							polyline3D.Add(polyline[index]);
							polyline3D = null;
							break;
						case ClipPointType.Line:
							if (polyline3D == null)
							{
								polyline3D = new Polyline3D();
								polyline3DList.Add(polyline3D);
							}
							polyline3D.Add(polyline[index]);
							break;
						// Move combined with Dot is passed over without ending the current run,
						// though it still becomes the previous type.
						case ClipPointType.Move | ClipPointType.Dot:
							previousNonClippedClipPointType = clipPointType;
							++index;
							continue;
					}
					previousNonClippedClipPointType = clipPointType;
					++index;
					continue;
				}
				// A Line on the last vertex of a closed polyline means the wrap segment to vertex
				// 0 is drawn: if the whole line is Inside the single run is marked closed,
				// otherwise vertex 0 is appended to finish the run.
				if (polyline.Closed && previousNonClippedClipPointType == ClipPointType.Line)
				{
					if (polyline3D == null)
						throw new Exception("Current Polyline3D instance must not be null.");
					if (insideTestResult == InsideTestResult.Inside)
						polyline3D.Closed = true;
					else
						polyline3D.Add(polyline[0]);
				}
				return polyline3DList;
			}
		}

    /// <summary>
    /// Method iterates through all the points, including the intersections.
    /// </summary>
    /// <param name="processPoint">Closure that receives the index of each point in the polyline
    /// and its clip point type.</param>
    public void IterateVertices(Action<int, ClipPointType> processPoint)
    {
      IterateVerticesWithTypes(pointTypes, polyline.Closed, processPoint);
    }

    /// <summary>
    /// Calls processPoint for each vertex whose type, without the intersection bit, is exactly
    /// Move, Dot or Line; None and combined flags are skipped. For a closed line whose last segment
    /// is Line, a final call with index 0 and None marks the wrap back to the start.
    /// </summary>
    internal static void IterateVerticesWithTypes(IList<ClipPointType> clipPointTypes, bool closed, Action<int, ClipPointType> processPoint)
    {
      int i = 0;
      for (int count = clipPointTypes.Count; i < count; ++i)
      {
        ClipPointType clipType = clipPointTypes[i] & ClipPointType.IsNotClipIntersectionMask;
        switch (clipType)
        {
          case ClipPointType.Move:
          case ClipPointType.Dot:
          case ClipPointType.Line:
            processPoint(i, clipType);
            break;
        }
      }
      i = 0;
      if (closed && ((clipPointTypes[clipPointTypes.Count - 1] & ClipPointType.IsNotClipIntersectionMask) == ClipPointType.Line))
        processPoint(i, ClipPointType.None);
    }

    /// <summary>
    /// Method iterates through all the polyline vertices that are NOT clipped,
    /// </summary>
    /// <param name="processPoint">Closure that is called with the non-clipped points</param>
    public void IterateNonClippedVertices(Action<int, Point3D> processPoint)
    {
      int count = pointTypes.Count;
      for (int index = 0; index < count; ++index)
      {
        ClipPointType clipType = pointTypes[index] & ClipPointType.IsNotClipIntersectionMask;
        switch (clipType)
        {
          case ClipPointType.Dot:
            processPoint(index, polyline[index]);
            break;
          case ClipPointType.Line:
            processPoint(index, polyline[index]);
            break;
        }
      }
      int index1 = 0;
      // Unlike the single-argument overload, a None or Move vertex that ends a Line run is not
      // reported; only this wrap back to vertex 0 is added, with index 0.
      if (polyline.Closed && ((pointTypes[pointTypes.Count - 1] & ClipPointType.IsNotClipIntersectionMask) == ClipPointType.Line))
        processPoint(index1, polyline[index1]);
    }

		/// <summary>
		/// Reports, as one flat sequence, the points ToPolylines would place in its runs: Line and
		/// Dot vertices, plus a None or Move vertex that ends a Line run; Move combined with Dot is
		/// passed over.
		/// </summary>
		public void IterateNonClippedVertices(Action<Point3D> processPoint)
		{
			int count = pointTypes.Count;
			ClipPointType previousClipPointType = ClipPointType.None;
			for (int index = 0; index < count; ++index)
			{
				ClipPointType clipType = pointTypes[index] & ClipPointType.IsNotClipIntersectionMask;
				switch (clipType)
				{
					case ClipPointType.None:
					case ClipPointType.Move:
						if (previousClipPointType == ClipPointType.Line)
							processPoint(polyline[index]);
						break;
					case ClipPointType.Dot:
						processPoint(polyline[index]);
						break;
					case ClipPointType.Line:
						processPoint(polyline[index]);
						break;
					case ClipPointType.Move | ClipPointType.Dot:
						break;
				}
				previousClipPointType = clipType;
			}
			int index1 = 0;
			// When a closed line's last segment is drawn, vertex 0 is reported again only if its
			// masked type compares numerically no greater than Move.
			if (polyline.Closed && ((pointTypes[index1] & ClipPointType.IsNotClipIntersectionMask) <= ClipPointType.Move) && previousClipPointType == ClipPointType.Line)
				processPoint(polyline[index1]);
		}

		public ClippedPolyline3D GetTransformed(Matrix4D transform)
		{
			// Flags are copied, so changing the result's types leaves this instance untouched;
			// positions come from Polyline3D.GetTransformed.
			return new ClippedPolyline3D(
				polyline.GetTransformed(transform),
				new List<ClipPointType>(pointTypes),
				insideTestResult);
		}

    public ClippedPolyline4D GetTransformed4D(Matrix4D transform)
    {
      return new ClippedPolyline4D(
        polyline.GetTransformed4D(transform),
        new List<ClipPointType>(pointTypes),
        insideTestResult);
    }

    /// <summary>
    /// Both the polyline, through the Polyline3D constructor taking a polyline, and the type list
    /// are new objects, unlike with the list-taking constructors.
    /// </summary>
    public ClippedPolyline3D Clone()
    {
      return new ClippedPolyline3D(new Polyline3D(polyline), new List<ClipPointType>(pointTypes), insideTestResult);
    }

		public static bool AreApproxEqual(ClippedPolyline3D a, ClippedPolyline3D b, double precision)
		{
			// Cheap state, count and closed checks run first; positions are compared within
			// precision by Polyline3D.AreApproxEqual, while flags must match exactly, intersection
			// bits included.
			if (a.insideTestResult != b.insideTestResult || a.polyline.Count != b.polyline.Count)
				return false;
			if (a.pointTypes.Count != b.pointTypes.Count)
				return false;
			if (a.polyline.Closed != b.polyline.Closed)
				return false;
			if (!Polyline3D.AreApproxEqual(a.polyline, b.polyline, precision))
				return false;
			for (int index = 0; index < a.pointTypes.Count; ++index)
			{
				if (a.pointTypes[index] != b.pointTypes[index])
					return false;
			}
			return true;
		}

		private void SetAllAsClipped()
		{
			SetAsClipped(ClipPointType.Line);
		}

		private void SetAsClipped(ClipPointType type)
		{
			// Makes one entry per vertex; an open polyline's last vertex gets None because no
			// segment leaves it, while a closed one keeps the type for its wrap segment.
			pointTypes = new List<ClipPointType>(new ClipPointType[polyline.Count]);
			int index = 0;
			for (int count = pointTypes.Count; index < count; ++index)
				pointTypes[index] = type;
			if (pointTypes.Count > 0)
			{
				if (!polyline.Closed)
					pointTypes[pointTypes.Count - 1] = ClipPointType.None;
			}
		}

		private void DetermineClippedType(IList<ClipPointType> types)
		{
			// hasDrawablePoints stays true only when no vertex is Dot or Move, giving Inside;
			// otherwise all stays true only when no Dot or Line is found, giving Outside; anything
			// else is BothSides. Other masked values, such as None, change nothing, so an empty
			// list gives Inside. Example: Line, Move, None gives BothSides.
			var hasDrawablePoints = true;
			var all = true;
			foreach (ClipPointType type in types)
			{
				switch (type & ClipPointType.IsNotClipIntersectionMask)
				{
					case ClipPointType.Dot:
						all = false;
						hasDrawablePoints = false;
						break;
					case ClipPointType.Line:
						all = false;
						break;
					case ClipPointType.Move:
						hasDrawablePoints = false;
						break;
					default:
						continue;
				}
			}
			if (hasDrawablePoints)
				insideTestResult = InsideTestResult.Inside;
			else if (all)
				insideTestResult = InsideTestResult.Outside;
			else
				insideTestResult = InsideTestResult.BothSides;
		}

		private Polyline3D polyline;
		/// <summary>
		/// Parallel to the polyline's vertices; AssertIsValid checks that the counts match.
		/// </summary>
		private IList<ClipPointType> pointTypes;
		private InsideTestResult insideTestResult;
	}
}

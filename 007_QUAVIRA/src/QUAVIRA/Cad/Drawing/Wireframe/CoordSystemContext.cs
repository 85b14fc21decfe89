using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	/// <summary>
	/// Represents context information for transforming coordinates.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Clipping methods operate on world coordinates (only if <see cref="DrawableDrawContext.ClipSquare">
	/// ClipSquare</see> is defined). This object keeps track of the combined transformationmatrix of
	/// object-local coordinates to world coordinates.
	/// </para>
	/// </remarks>
	public class CoordSystemContext
	{
		/// <summary>
		/// m_ocsToParentCsList[i] holds the object-to-clip transform at depth m_clipCsDepth + i, so
		/// its entry count always equals m_ocsCsDepth - m_clipCsDepth + 1.
		/// </summary>
		Matrix4D m_ocsToClipCs;
		int m_clipCsDepth = 0;
		int m_ocsCsDepth;

		/// <summary>
		/// Constructs object for the current coordinate system of <paramref name="drawContext"/>
		/// relative to the coordinate system at <paramref name="clipCsDepth"/>.
		/// </summary>
		public CoordSystemContext(DrawableDrawContext drawContext, int clipCsDepth) :
			this(Matrix4D.Identity, clipCsDepth)
		{
			// Walks from one level below the clip depth down to the current depth and adds each
			// level's ToParentCs. For example, clip depth 1 and current depth 3 visit offsets 1
			// then 0, which leaves 3 list entries and an object depth of 3.
			for (int csDepth = clipCsDepth + 1; csDepth <= drawContext.CurrentCsDepth; csDepth++)
			{
				int csDepthOffset = drawContext.CurrentCsDepth - csDepth;
				Matrix4D toParentCs = drawContext.GetRelativeCoordSystem(csDepthOffset).ToParentCs;
				SetPreTransform(toParentCs);
			}
		}

		private List<Matrix4D> m_ocsToParentCsList = new List<Matrix4D>();
		/// <summary>
		/// Constructs object with initial transformation matrix of <paramref name="ocsToClipCs"/>
		/// while clipping with <paramref name="clipCsDepth"/>.
		/// </summary>
		public CoordSystemContext(Matrix4D ocsToClipCs, int clipCsDepth)
		{
			m_ocsToClipCs = ocsToClipCs;
			m_clipCsDepth = clipCsDepth;
			m_ocsCsDepth = clipCsDepth;
			// Entry 0 is the transform at the clip depth itself.
			m_ocsToParentCsList.Add(ocsToClipCs);
		}

		/// <summary>
		/// Gets and sets the object-local to clipping coordinates transformation matrix.
		/// </summary>
		public Matrix4D OcsToContextCs
		{
			get { return m_ocsToClipCs; }
			set { m_ocsToClipCs = value; }
		}

		/// <summary>
		/// Gets the list of transforms that are applied to the original OCS at the start.
		/// </summary>
		public List<Matrix4D> OcsToContextCsList
		{
			get { return m_ocsToParentCsList; }
		}

		/// <summary>
		/// Gets the depth level offset of object-local coordinates (i.e. how embedded inner block instances are).
		/// </summary>
		public int ContextCsDepthOffset
		{
			get { return m_ocsCsDepth - m_clipCsDepth; }
		}

		/// <summary>
		/// Gets or sets the current clipping coordinate system context.
		/// The clipping square is in terms of this context. 
		/// </summary>
		public int ContextCsDepth
		{
			get { return m_clipCsDepth; }
			set { m_clipCsDepth = value; }
		}

		/// <summary>
		/// Gets the matrix with which object-local coordinates need to be transformed
		/// to current coordinate system context that is used for clipping.
		/// </summary>
		public Matrix4D GetOcsToContextCs(int csDepthOffset)
		{
			if (csDepthOffset < 0)
				throw new ArgumentException(StringLookup.GetString(96858));
			// For example, object depth 3, clip depth 1 and offset 1 give index 2, which reads
			// list entry 1. An offset that reaches above the clip depth throws.
			int index = m_ocsCsDepth - csDepthOffset;
			if (index < m_clipCsDepth)
				throw new ArgumentException(StringLookup.GetString(96858));
			return m_ocsToParentCsList[index - m_clipCsDepth];
		}

		/// <summary>
		/// Snapshot of the matrix and object depth. RestoreState also pops the last list entry, so
		/// each state must be restored exactly once, in reverse order of the SetPreTransform calls.
		/// </summary>
		public class State
		{
			private Matrix4D m_ocsToClipCs;
			private int m_ocsCsDepth;

			public State(CoordSystemContext context)
			{
				m_ocsToClipCs = context.m_ocsToClipCs;
				m_ocsCsDepth = context.m_ocsCsDepth;
			}

			public static State Create(CoordSystemContext context)
			{
				if (context != null)
					return new State(context);
				return null;
			}

			public void RestoreState(CoordSystemContext context)
			{
				context.m_ocsToClipCs = m_ocsToClipCs;
				context.m_ocsCsDepth = m_ocsCsDepth;
				context.m_ocsToParentCsList.RemoveAt(context.m_ocsToParentCsList.Count - 1);
			}
		}

		/// <summary>
		/// With isIdentity set, the multiply is skipped, but an entry is still pushed and the depth
		/// is still raised, so the list and the depth stay in step.
		/// </summary>
		public State SetPreTransform(in Matrix4D transform, bool isIdentity = false)
		{
			State state = new State(this);
			if (!isIdentity)
			{
				m_ocsToClipCs *= transform;
			}
			m_ocsToParentCsList.Add(m_ocsToClipCs);
			m_ocsCsDepth++;
			return state;
		}
	}
}

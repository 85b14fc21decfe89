#region Using directives

using System.Collections.Generic;

using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

#endregion

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// 2D polyline of points with normal.
	/// </summary>
	public class Polyline2DN : Polyline<Point2DN>
	{
		#region Constructors

		/// <summary>
		/// create empty polyline.
		/// </summary>
		public Polyline2DN()
		{
		}

		/// <summary>
		/// create empty closed/not closed polyline.
		/// </summary>
		/// <param name="closed">closed or not </param>
		public Polyline2DN(bool closed)
			: base(closed)
		{
		}

		/// <summary>
		/// create empty closed/not closed polyline with capacity.
		/// </summary>
		public Polyline2DN(int capacity,bool closed)
			: base(capacity, closed)
		{
		}

		/// <summary>
		/// create closed/not closed polyline with <paramref name="vertices"/>.
		/// </summary>
		/// <param name="closed">closed or not.</param>
		/// <param name="vertices">vertices</param>
		public Polyline2DN(bool closed,IEnumerable<Point2DN> vertices)
			: base(closed,vertices)
		{
		}

		/// <summary>
		/// create closed/not closed polyline with <paramref name="vertices"/>.
		/// </summary>
		/// <param name="closed">closed or not.</param>
		/// <param name="vertices">vertices</param>
		public Polyline2DN(bool closed,params Point2DN[] vertices)
			: base(closed,vertices)
		{
		}
		/// <summary>
		/// create polyline with <paramref name="vertices"/> as last argument. 
		/// </summary>
		/// <param name="vertices">vertices</param>
		public Polyline2DN(params Point2DN[] vertices)
			: base(vertices)
		{
		}


		#endregion
	}
}

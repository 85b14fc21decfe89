using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfMLine
	{
		public partial class Segment
		{
			/// <summary>
			/// Constructor.
			/// </summary>
			public Segment()
			{
			}

			/// <summary>
			/// Constructor taking the vertex, the direction of the segment that starts there and
			/// the direction of the miter.
			/// </summary>
			public Segment( Point3D position, Vector3D direction, Vector3D miterDirection )
			{
				Position = position;
				Direction = direction;
				MiterDirection = miterDirection;
			}

			public partial class Element
			{
				/// <summary>
				/// Where the element's line type dashes start and stop along the segment.
				/// </summary>
				public List<double> Parameters { get; } = new List<double>();

				/// <summary>
				/// Where the element's area fill starts and stops along the segment.
				/// </summary>
				public List<double> AreaFillParameters { get; } = new List<double>();
			}
		}
	}
}

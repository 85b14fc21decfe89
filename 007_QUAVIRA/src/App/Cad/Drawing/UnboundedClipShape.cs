using System.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// The clip shape of a drawing without bounds (model space drawn to drawables, which clip later
	/// against the view): everything lies inside and nothing is cut.
	/// </summary>
	internal class UnboundedClipShape : IClipShape, ICloneable<IClipShape>
	{
		public bool IsInside( Vector4D point )
		{
			return true;
		}

		public InsideTestResult TryIsInside( Bounds3D bounds )
		{
			return InsideTestResult.Inside;
		}

		public IList<Segment4D> Clip( Segment4D segment )
		{
			return new Segment4D[] { segment };
		}

		public IList<Polyline4D> Clip( Polyline4D polyline, bool filled, out bool clippedAway )
		{
			clippedAway = false;
			return new Polyline4D[] { polyline };
		}

		public void ApplyTransform( Matrix4D transform )
		{
		}

		public IClipShape Clone()
		{
			return this;
		}
	}
}

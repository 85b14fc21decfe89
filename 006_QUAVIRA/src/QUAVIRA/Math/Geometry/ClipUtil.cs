using System;

namespace QUAVIRA.Math.Geometry
{
	/// <summary>
	/// Class with utility methods for clipping.
	/// </summary>
	public static class ClipUtil
	{
		/// <param name="clipper">Clipper to use for integral clipping.</param>
		/// <param name="shape">Shape to test clipping of.</param>
		/// <param name="shapeFlattenEpsilonForBoundsCalculation">Epsilon that specifies the deviation from the exact
		/// result of the flattened shape that is used to apply the test.</param>
		/// <returns>How <paramref name="shape"/> lies with regards to the
		/// clipper's clip region.</returns>
		public static InsideTestResult IsInside(IClipper4D clipper, IShape4D shape,
												double shapeFlattenEpsilonForBoundsCalculation)
		{
			InsideTestResult result = InsideTestResult.None;
			foreach (Polyline4D polyline in shape.ToPolylines4D(shapeFlattenEpsilonForBoundsCalculation))
			{
				bool clippedAway;
				// One returned piece that was not clipped away means this polyline lies entirely
				// inside. More than one piece, or a single piece that is only partly kept, means
				// it crosses the clip boundary.
				int lineCount = clipper.Clip(polyline, shape.IsFilled, out clippedAway).Count;
				if (lineCount > 0)
				{
					if (lineCount == 1 && !clippedAway)
					{
						// Inside will be 'or-ed', so if it was already
						// outside then it will become Inside|Outside (=BothSides).
						result = result | InsideTestResult.Inside;
					}
					else
						result = InsideTestResult.BothSides;
				}
				else
				{
					// No pieces means this polyline is entirely outside. Or-ing with an earlier
					// Inside gives BothSides.
					result = result | InsideTestResult.Outside;
				}

				// BothSides cannot change any further, so the remaining polylines are skipped. A
				// shape with no polylines returns None.
				if (result == InsideTestResult.BothSides)
					break; // success
			}

			return result;
		}
	}
}

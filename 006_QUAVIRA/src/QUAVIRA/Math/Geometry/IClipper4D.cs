using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// Clipper of polylines in homogeneous coordinates.
    /// </summary>
    public interface IClipper4D
    {
        /// <summary>
        /// The parts of the polyline inside the clip region; clippedAway tells whether anything
        /// was cut off.
        /// </summary>
        IList<Polyline4D> Clip(Polyline4D polyline, bool filled, out bool clippedAway);
    }
}

using QUAVIRA.Math.Geometry.GarlaviaClipping;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// The rules of one boolean clip operation (intersection, union, difference, exclusive or),
    /// as the Garlavia clippers apply them; see <see cref="GarlaviaClipOperation"/>.
    /// </summary>
    public interface IGarlaviaClipOperation
    {
        /// <summary>
        /// Whether the subject's region is taken reversed (inside out).
        /// </summary>
        bool SubjectRegionReversed { get; }

        IntersectionType GetIntersectionType(byte side1, bool state1, byte side2, bool state2);

        bool IsEdgeContributingFillModeNonZero(bool value);

        bool IsEdgeContributingFillModeEvenOdd(bool value);

        byte GetOutputPolygonSide(byte s, bool inverse);
    }
}

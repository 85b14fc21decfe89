using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves
{
    /// <summary>
    /// Represents a null curve, not much more info known about this.
    /// </summary>
    public class SatNullCurvePrimitive : SatCurvePrimitive
    {
        public const string TagName = "null_curve";

        /// <summary>
        /// Gets the curves tag.
        /// </summary>
        /// <param name="version">The ACIS version used for the tag composition.</param>
        /// <returns>The curve's tag.</returns>
        public override string GetTag(int version)
        {
            return TagName;
        }

        /// <summary>
        /// A null curve has no data at all, not even the interval, so Interval stays unbounded.
        /// </summary>
        internal override void ReadData(SatReaderBase reader)
        {
        }

        internal override void WriteData(SatWriterBase writer)
        {
        }

        /// <summary>
        /// Adds no points.
        /// </summary>
        public override void AddToApproxmation(SatLoop loop, SatCurve curve, SatCoedge coedge, ApproximatedCurve approximation, Accuracy accuracy)
        {
        }
    }
}

using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves
{
	/// <summary>
	/// Represents a degenerate curve, not much more info known about this.
	/// </summary>
	public class SatDegeneratePrimitive : SatCurvePrimitive
	{
        private Point3D location;

        public const string TagName = "degenerate_curve";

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
        /// The location is the only field and precedes the interval that the base reads.
        /// </summary>
        internal override void ReadFields(SatReaderBase reader)
        {
            location = reader.ReadPoint();
            base.ReadFields(reader);
        }

        internal override void WriteFields(SatWriterBase writer)
        {
            writer.WritePosition(location);
            base.WriteFields(writer);
        }

        /// <summary>
        /// The stored location is not used; the coedge endpoints give the drawn points.
        /// </summary>
        public override void AddToApproxmation(SatLoop loop, SatCurve curve, SatCoedge coedge, ApproximatedCurve approximation, Accuracy accuracy)
        {
            approximation.AddPoint(coedge.StartLocation);
            approximation.AddPoint(coedge.EndLocation);
        }
    }
}

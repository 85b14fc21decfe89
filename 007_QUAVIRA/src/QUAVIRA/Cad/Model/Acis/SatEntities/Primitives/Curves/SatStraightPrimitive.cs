using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves
{
	/// <summary>
	/// A straight line primitive.
	/// </summary>
	public class SatStraightPrimitive : SatCurvePrimitive
	{
		private Point3D position;
		private Vector3D direction;

        public const string TagName = "straight";

		/// <summary>
		/// Gets the tag associated with this curve type.
		/// </summary>
		/// <param name="version">The ACIS version used for tag composition.</param>
		/// <returns>The curve type's tag.</returns>
		public override string GetTag(int version)
		{
			return TagName;
		}

        /// <summary>
        /// Position then direction; WriteFields must keep this order, and the base reads the
        /// interval after them.
        /// </summary>
        internal override void ReadFields(SatReaderBase reader)
        {
            position = reader.ReadPoint();
            direction = reader.ReadVector();
            base.ReadFields(reader);
        }

        internal override void WriteFields(SatWriterBase writer)
        {
            writer.WritePosition(position);
            writer.WriteVector(direction);
            base.WriteFields(writer);
        }

        /// <summary>
        /// The coedge endpoints are used instead of position and direction, so the drawn segment is
        /// bounded by the coedge.
        /// </summary>
        public override void AddToApproxmation(SatLoop loop, SatCurve curve, SatCoedge coedge, ApproximatedCurve approximation, Accuracy accuracy)
        {
            approximation.AddPoint(coedge.StartLocation);
            approximation.AddPoint(coedge.EndLocation);
        }

        /// <summary>
		/// Gets or sets the line's position.
		/// </summary>
        public Point3D Position { get { return position; } set { position = value; } }
		
		/// <summary>
		/// Gets or sets the line's direction.
		/// </summary>
        public Vector3D Direction { get { return direction; } set { direction = value; } }
	}
}

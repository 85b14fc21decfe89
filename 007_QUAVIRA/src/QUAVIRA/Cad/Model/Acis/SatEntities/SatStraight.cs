using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;

namespace QUAVIRA.Cad.Model.Acis.SatEntities
{
    /// <summary>
    /// Class SatStraight.
    /// </summary>
    public class SatStraight : SatCurve
    {
        #region Properties

        /// <summary>
        /// Gets the sat tag name.
        /// </summary>
        /// <param name="version"></param>
        /// <returns>Sat tag name.</returns>
        public override string GetTag(int version)
        {
            // The tag does not depend on the version.
            return StringLookup.GetString(59125);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the curve primitive.
        /// </summary>
        /// <returns></returns>
        protected override IApproximatableCurve CreateCurvePrimitive()
        {
            // Supplies the primitive type for straight curves in place of the base curve's
            // default.
            return new SatStraightPrimitive();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the straight primitive.
        /// </summary>
        /// <value>The straight primitive.</value>
        public SatStraightPrimitive StraightPrimitive
        {
            // The cast throws InvalidCastException if CurvePrimitive holds any other type. A null
            // CurvePrimitive passes through as null.
            get { return (SatStraightPrimitive) CurvePrimitive; }
        }

        #endregion

        #region Constants

        /// <summary>
        /// SAT identifier of this entity type.
        /// </summary>
        public const string TagName = "straight-curve";

        #endregion
    }
}

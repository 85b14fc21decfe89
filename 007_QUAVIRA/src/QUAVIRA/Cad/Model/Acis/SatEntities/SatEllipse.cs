using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.ParameterSpaceCurves;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities
{
    /// <summary>Represents the SAT ellipse curve entity.</summary>
    public class SatEllipse : SatCurve
    {
        /// <summary>
        /// The tag of this entity.
        /// </summary>
        public const string TagName = "ellipse-curve";

        /// <see cref="SatEntity.GetTag" />
        public override string GetTag(int version)
        {
            // The tag comes from the string lookup, not from TagName, and the version argument
            // plays no part.
            return StringLookup.GetString(49291);
        }

        /// <inheritdoc />
        protected override IApproximatableCurve CreateCurvePrimitive()
        {
            // EllipsePrimitive casts CurvePrimitive to this type, so an override returning
            // anything else would make that getter throw.
            return new SatEllipsePrimitive();
        }

        /// <summary>
        /// Gets the <see cref="SatEllipsePrimitive" /> object.
        /// </summary>
        public SatEllipsePrimitive EllipsePrimitive
        {
            get { return (SatEllipsePrimitive)CurvePrimitive; }
        }
    }
}

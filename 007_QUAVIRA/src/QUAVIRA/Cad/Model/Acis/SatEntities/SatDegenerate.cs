/*
 * Degenerate curve entity that supplies its tag and builds a degenerate primitive as its curve
 * geometry, with no field handling of its own.
 */
using System.Diagnostics.CodeAnalysis;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;

namespace QUAVIRA.Cad.Model.Acis.SatEntities
{
    public class SatDegenerate : SatCurve
    {
        public const string TagName = "degenerate_curve-curve";

        public override string GetTag(int version)
        {
            return "degenerate_curve-curve";
        }

        protected override IApproximatableCurve CreateCurvePrimitive()
        {
            return new SatDegeneratePrimitive();
        }
    }
}

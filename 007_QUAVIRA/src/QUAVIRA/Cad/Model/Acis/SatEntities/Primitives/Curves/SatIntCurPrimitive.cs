/*
 * Holds an intcurve: a reversal toggle followed by an embedded subcurve, whose approximation is
 * used for tessellation. ReadData and WriteData override the base sequence so that the toggle and
 * subcurve come before the inherited fields and interval.
 */
using System;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubCurves;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves
{
    /// <summary>
    /// An integral curve created during a surface intersection.
    /// </summary>
    public class SatIntCurPrimitive : SatCurvePrimitive
    {
        private ToggleOptions.ToggleOption03 reversed;
        private SatSubCurvePrimitive subCurveType;

        public const string TagName = "intcurve";

        /// <summary>
        /// Returns the tag associated with the derived class.
        /// </summary>
        /// <param name="version">The ACIS version used for tag composition.</param>
        /// <returns>The derived class' tag.</returns>
        public override string GetTag(int version)
        {
            return TagName;
        }

        internal override void ReadData(SatReaderBase reader)
        {
            reversed = new ToggleOptions.ToggleOption03(reader);
            // Versions before AcisVersion1_3_Gate05 are rejected, and by this point the reversal
            // toggle has already been read from the stream.
            if (reader.Version < AcisFormat.AcisVersion1_3_Gate05)
            {
                throw new SatFormatException("Acis int_cur prior to version 3.0 not supported");
            }
            subCurveType = SatSubCurvePrimitive.ReadSubEntity(reader.Fork());
            // This runs after the subcurve, so the inherited fields, and from
            // AcisVersion1_6_Gate16 on the interval, come last in the record.
            base.ReadData(reader);
        }

        internal override void WriteData(SatWriterBase writer)
        {
            writer.WriteSymbol(reversed);
            if (writer.Version < AcisFormat.AcisVersion1_3_Gate05)
            {
                throw new SatFormatException("Acis int_cur prior to version 3.0 not supported");
            }
            SatSubCurvePrimitive.WriteSubEntity(writer, subCurveType);
            base.WriteData(writer);
        }

        public override void AddToApproxmation(SatLoop loop, SatCurve curve, SatCoedge coedge, ApproximatedCurve approximation, Accuracy accuracy)
        {
            // Delegates to the subcurve's approximation primitive; when that is null, nothing is
            // added and the coedge contributes no points.
            SatCurvePrimitive approximatedCurvePrimitive = subCurveType.Approximation;
            if (approximatedCurvePrimitive != null)
            {
                approximatedCurvePrimitive.AddToApproxmation(loop, curve, coedge, approximation, accuracy);
            }
        }

        public bool IsReversed { get { return reversed.IsEnabled; } }
    }
}

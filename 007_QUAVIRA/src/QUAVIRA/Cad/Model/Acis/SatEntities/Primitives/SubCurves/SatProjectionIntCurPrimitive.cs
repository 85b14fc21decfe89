/*
 * Reads and writes a SAT sub-curve made from a nested projected curve, an interval that is stored
 * only in files below the 214 gate, and a ToggleOption10 symbol. The interval starts unbounded,
 * from negative to positive infinity, and is replaced only when a pre-214 file is read.
 */
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubCurves;

/// <summary>
/// SAT projection int principal curve.
/// </summary>
public class SatProjectionIntCurPrimitive : SatSubCurvePrimitive
{
    internal override void ReadFrom(SatReaderBase reader)
    {
        base.ReadFrom(reader);
        projectedCurve = SatCurvePrimitive.ReadCurve(reader);
        if (AcisFormat.AcisVersion214_0_Gate70 > reader.Version)
        {
            interval = new BasicSatInterval(reader);
        }

        // The option is read at every version, after the optional interval, so its position in the
        // stream shifts with the version.
        projectionOption = new ToggleOptions.ToggleOption10(reader);
    }

    internal override void WriteTo(SatWriterBase writer)
    {
        base.WriteTo(writer);
        SatCurvePrimitive.WriteCurve(writer, projectedCurve);
        if (AcisFormat.AcisVersion214_0_Gate70 > writer.Version)
        {
            // Unbounded if the object was read at a version that stores no interval.
            interval.WriteInterval(writer);
        }

        writer.WriteSymbol(projectionOption);
        writer.WriteNewLine();
    }

    /// <inheritdoc/>
    public override string GetTag(int version)
    {
        return StringLookup.GetString(64112);
    }

    private BasicSatInterval interval = new BasicSatInterval(double.NegativeInfinity, double.PositiveInfinity);
    private SatCurvePrimitive projectedCurve;
    private ToggleOptions.ToggleOption10 projectionOption;
    public const string TagName = "proj_int_cur";
    public const string OldTagName = "projcur";
}

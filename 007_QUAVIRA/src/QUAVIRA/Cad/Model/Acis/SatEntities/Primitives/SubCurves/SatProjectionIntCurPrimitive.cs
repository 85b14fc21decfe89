using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubCurves;

/// <summary>
/// SAT projection int principal curve.
/// </summary>
public class SatProjectionIntCurPrimitive : SatSubCurvePrimitive
{
    /// <summary>
    /// The interval is stored only for versions below nop. The projection option is always present.
    /// </summary>
    internal override void ReadFrom(SatReaderBase reader)
    {
        base.ReadFrom(reader);
        projectedCurve = SatCurvePrimitive.ReadCurve(reader);
        if (AcisFormat.AcisVersion214_0_Gate70 > reader.Version)
        {
            interval = new BasicSatInterval(reader);
        }

        projectionOption = new ToggleOptions.ToggleOption10(reader);
    }

    internal override void WriteTo(SatWriterBase writer)
    {
        base.WriteTo(writer);
        SatCurvePrimitive.WriteCurve(writer, projectedCurve);
        if (AcisFormat.AcisVersion214_0_Gate70 > writer.Version)
        {
            // Null here if the object was read at nop or later and is written below nop.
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

    private BasicSatInterval interval;
    private SatCurvePrimitive projectedCurve;
    private ToggleOptions.ToggleOption10 projectionOption;
    public const string TagName = "proj_int_cur";
    public const string OldTagName = "projcur";
}

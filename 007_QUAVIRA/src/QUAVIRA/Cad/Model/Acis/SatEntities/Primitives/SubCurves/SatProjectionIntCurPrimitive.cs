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
        if (AcisFormat.nop > reader.acko)
        {
            interval = new BasicSatInterval(reader);
        }

        projectionOption = new ToggleOptions.ToggleOption10(reader);
    }

    internal override void __nd50d2feda83fe20b09b1fd1f(SatWriter writer)
    {
        base.__nd50d2feda83fe20b09b1fd1f(writer);
        SatCurvePrimitive.WriteCurve(writer, projectedCurve);
        if (AcisFormat.nop > writer.ackp)
        {
            // Null here if the object was read at nop or later and is written below nop.
            interval.WriteInterval(writer);
        }

        writer.__n2f2b7bc4b75684a0974ef782(projectionOption);
        writer.__n14cc67280c53330c5bb5bddf();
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

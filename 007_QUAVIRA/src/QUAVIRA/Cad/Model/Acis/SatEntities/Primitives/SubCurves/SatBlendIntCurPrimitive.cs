/*
 * Reads and writes one kind of SAT sub-curve whose record is the base sub-curve data, followed
 * from the 1.5 gate onward by a single ToggleOption10 symbol. GetTag returns the same lookup
 * string at every version, and the default data stream version is 20900.
 */
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubCurves;

/// <summary>
/// SAT blend int principal curve.
/// </summary>
public class SatBlendIntCurPrimitive : SatSubCurvePrimitive
{
    internal override void ReadFrom(SatReaderBase reader)
    {
        base.ReadFrom(reader);
        // Files older than the gate carry no option, so nothing is read and blendOption keeps its
        // previous value.
        if (reader.Version >= AcisFormat.AcisVersion1_5_Gate10)
        {
            blendOption = new ToggleOptions.ToggleOption10(reader);
        }
    }

    internal override void WriteTo(SatWriterBase writer)
    {
        base.WriteTo(writer);
        if (writer.Version >= AcisFormat.AcisVersion1_5_Gate10)
        {
            writer.WriteSymbol(blendOption);
        }
    }

    /// <inheritdoc/>
    public override string GetTag(int version)
    {
        return StringLookup.GetString(63846);
    }

    /// <inheritdoc/>
    protected override int GetDefaultDataStreamVersion()
    {
        return 20900;
    }

    private ToggleOptions.ToggleOption10 blendOption;
    public const string TagName = "blend_int_cur";
    public const string OldTagName = "bldcur";
}

using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubCurves;

/// <summary>
/// SAT blend int principal curve.
/// </summary>
public class SatBlendIntCurPrimitive : SatSubCurvePrimitive
{
    /// <summary>
    /// The blend option is present only from the 1.5 gate onward. For older files the field stays
    /// unset, and the writer skips it for those versions.
    /// </summary>
    internal override void ReadFrom(SatReaderBase reader)
    {
        base.ReadFrom(reader);
        if (reader.acko >= AcisFormat.AcisVersion1_5_Gate10)
        {
            blendOption = new ToggleOptions.ToggleOption10(reader);
        }
    }

    internal override void __nd50d2feda83fe20b09b1fd1f(SatWriter writer)
    {
        base.__nd50d2feda83fe20b09b1fd1f(writer);
        if (writer.ackp >= AcisFormat.AcisVersion1_5_Gate10)
        {
            writer.__n2f2b7bc4b75684a0974ef782(blendOption);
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

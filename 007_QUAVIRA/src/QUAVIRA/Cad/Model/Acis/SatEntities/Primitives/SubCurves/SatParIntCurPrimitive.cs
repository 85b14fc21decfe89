/*
 * Reads and writes a SAT sub-curve that follows the base data with up to two toggle symbols, each
 * gated by version. The first appears from the 1.5 gate and the second from the 217 gate, and the
 * default data stream version is 20900.
 */
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubCurves;

/// <summary>
/// SAT par int principal curve.
/// </summary>
public class SatParIntCurPrimitive : SatSubCurvePrimitive
{
    internal override void ReadFrom(SatReaderBase reader)
    {
        base.ReadFrom(reader);
        if (reader.Version >= AcisFormat.AcisVersion1_5_Gate10)
        {
            firstOption = new ToggleOptions.ToggleOption10(reader);
        }

        if (reader.Version >= AcisFormat.AcisVersion217_0_Gate73)
        {
            parameterCurveOption = new ToggleOptions.ToggleOption01(reader);
        }
        else
        {
            // Older files carry no such symbol, so the option is built as false rather than left
            // unset; unlike firstOption, it always has a value after reading.
            parameterCurveOption = new ToggleOptions.ToggleOption01(false);
        }
    }

    internal override void WriteTo(SatWriterBase writer)
    {
        base.WriteTo(writer);
        if (writer.Version >= AcisFormat.AcisVersion1_5_Gate10)
        {
            writer.WriteSymbol(firstOption);
        }

        if (writer.Version >= AcisFormat.AcisVersion217_0_Gate73)
        {
            writer.WriteSymbol(parameterCurveOption);
        }
    }

    /// <inheritdoc/>
    public override string GetTag(int version)
    {
        return StringLookup.GetString(64140);
    }

    /// <inheritdoc/>
    protected override int GetDefaultDataStreamVersion()
    {
        return 20900;
    }

    private ToggleOptions.ToggleOption10 firstOption;
    private ToggleOptions.ToggleOption01 parameterCurveOption;
    public const string TagName = "par_int_cur";
    public const string OldTagName = "parcur";
}

/*
 * Reads and writes a SAT sub-curve that adds two doubles after the base sub-curve data, read and
 * written in the same order. Its default data stream version is 20900.
 */
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubCurves;

/// <summary>
/// SAT off int principal curve.
/// </summary>
public class SatOffIntCurPrimitive : SatSubCurvePrimitive
{
    internal override void ReadFrom(SatReaderBase reader)
    {
        base.ReadFrom(reader);
        // Order matters here: swapping these reads would silently exchange the two values.
        firstValue = reader.ReadDouble();
        secondValue = reader.ReadDouble();
    }

    internal override void WriteTo(SatWriterBase writer)
    {
        base.WriteTo(writer);
        writer.WriteDouble(firstValue);
        writer.WriteDouble(secondValue);
    }

    /// <inheritdoc/>
    public override string GetTag(int version)
    {
        return StringLookup.GetString(64184);
    }

    /// <inheritdoc/>
    protected override int GetDefaultDataStreamVersion()
    {
        return 20900;
    }

    private double firstValue;
    private double secondValue;
    public const string TagName = "off_int_cur";
    public const string OldTagName = "offintcur";
}

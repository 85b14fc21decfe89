/*
 * Reads and writes a law-based parameter space curve. After the explicit base data it holds a law
 * definition plus a start and end parameter, which are kept together as an interval.
 */
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Law;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubParameterSpaceCurves;

/// <summary>
/// SAT law; parameter space curve.
/// </summary>
public class SatLawSubPCurvePrimitive : SatExplicitSubPCurvePrimitive
{
    internal override void ReadData(SatReaderBase reader)
    {
        base.ReadData(reader);
        lawDefinition.ReadFrom(reader);
        double start = reader.ReadDouble();
        double end = reader.ReadDouble();
        // The two doubles are read separately and then combined; WriteData writes them back as the
        // interval's start, then its end.
        interval = new BasicSatInterval(start, end);
    }

    internal override void WriteData(SatWriterBase writer)
    {
        base.WriteData(writer);
        lawDefinition.WriteTo(writer);
        writer.WriteDouble(interval.Start);
        writer.WriteDouble(interval.End);
    }

    /// <inheritdoc/>
    public override string GetTag(int version)
    {
        return StringLookup.GetString(63974);
    }

    private SatLawDefinition lawDefinition = new SatLawDefinition();
    protected IInterval interval;
    public const string TagName = "law_par_cur";
    public const string OldTagName = "lawpc";
}

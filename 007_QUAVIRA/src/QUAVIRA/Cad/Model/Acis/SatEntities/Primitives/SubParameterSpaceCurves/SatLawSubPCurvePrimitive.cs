using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Law;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubParameterSpaceCurves;

/// <summary>
/// SAT law; parameter space curve.
/// </summary>
public class SatLawSubPCurvePrimitive : SatExplicitSubPCurvePrimitive
{
    /// <summary>
    /// Reads the explicit base fields, then the law, then the start and end of the interval, in
    /// that order. The write method must emit the same sequence so that a written file reads back.
    /// </summary>
    internal override void ReadData(SatReaderBase reader)
    {
        base.ReadData(reader);
        lawDefinition.ReadFrom(reader);
        double start = reader.__n86eed88b66694e8a8a7e78c4();
        double end = reader.__n86eed88b66694e8a8a7e78c4();
        interval = new BasicSatInterval(start, end);
    }

    /// <summary>
    /// Mirrors ReadData field for field: base fields, the law, then interval start and end.
    /// </summary>
    internal override void __nd50d2feda83fe20b09b1fd1f(SatWriter writer)
    {
        base.__nd50d2feda83fe20b09b1fd1f(writer);
        lawDefinition.__nd50d2feda83fe20b09b1fd1f(writer);
        writer.__nb471ea6f5b4692ec0dcc1826(interval.Start);
        writer.__nb471ea6f5b4692ec0dcc1826(interval.End);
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

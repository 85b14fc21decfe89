namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubCurves;

/// <summary>
/// SAT off int principal curve.
/// </summary>
public class SatOffIntCurPrimitive : SatSubCurvePrimitive
{
    /// <summary>
    /// Two plain numbers follow the base fields. They are written back unchanged in the same order.
    /// </summary>
    internal override void ReadFrom(SatReaderBase reader)
    {
        base.ReadFrom(reader);
        firstValue = reader.__n86eed88b66694e8a8a7e78c4();
        secondValue = reader.__n86eed88b66694e8a8a7e78c4();
    }

    internal override void __nd50d2feda83fe20b09b1fd1f(SatWriter writer)
    {
        base.__nd50d2feda83fe20b09b1fd1f(writer);
        writer.__nb471ea6f5b4692ec0dcc1826(firstValue);
        writer.__nb471ea6f5b4692ec0dcc1826(secondValue);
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

using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Law;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubCurves;

/// <summary>
/// SAT law int principal curve.
/// </summary>
public class SatLawIntCurPrimitive : SatSubCurvePrimitive
{
    /// <summary>
    /// Files older than the 5.0 gate carry a start and end parameter before the law. Newer files
    /// omit them.
    /// </summary>
    internal override void ReadFrom(SatReaderBase reader)
    {
        base.ReadFrom(reader);
        if (reader.acko < AcisFormat.AcisVersion5_0_Gate48)
        {
            start = reader.__n86eed88b66694e8a8a7e78c4();
            end = reader.__n86eed88b66694e8a8a7e78c4();
        }

        law = new SatLawDefinition();
        law.ReadFrom(reader);
        // A count of zero yields an empty array of sub-laws, not null.
        int count = reader.__n17afd8cc08103d25e6cbd156();
        subLaws = new SatLawDefinition[count];
        for (int i = 0; i < count; i++)
        {
            subLaws[i] = new SatLawDefinition();
            subLaws[i].ReadFrom(reader);
        }
    }

    internal override void __nd50d2feda83fe20b09b1fd1f(SatWriter writer)
    {
        base.__nd50d2feda83fe20b09b1fd1f(writer);
        if (writer.ackp < AcisFormat.AcisVersion5_0_Gate48)
        {
            writer.__nb471ea6f5b4692ec0dcc1826(start);
            writer.__nb471ea6f5b4692ec0dcc1826(end);
            // Only at exactly the 4.0 gate does an extra separator follow the start and end
            // values.
            if (writer.ackp == AcisFormat.AcisVersion4_0_Gate81)
            {
                writer.__n14cc67280c53330c5bb5bddf();
            }
        }

        law.__nd50d2feda83fe20b09b1fd1f(writer);
        writer.__n14cc67280c53330c5bb5bddf();
        int count = subLaws.Length;
        writer.__nc70931da4054637ae72f46ae(count);
        for (int i = 0; i < count; i++)
        {
            subLaws[i].__nd50d2feda83fe20b09b1fd1f(writer);
        }
    }

    /// <inheritdoc/>
    public override string GetTag(int version)
    {
        return StringLookup.GetString(64180);
    }

    public SatLawIntCurPrimitive()
    {
    }

    private double start;
    private double end;
    private SatLawDefinition law;
    private SatLawDefinition[] subLaws;
    public const string TagName = "law_int_cur";
    public const string OldTagName = "lawintcur";
}

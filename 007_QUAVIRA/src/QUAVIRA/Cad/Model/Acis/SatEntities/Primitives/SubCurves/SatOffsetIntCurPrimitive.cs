using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Law;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubCurves;

/// <summary>
/// SAT off set principal int curve.
/// </summary>
public class SatOffsetIntCurPrimitive : SatSubCurvePrimitive
{
    internal override void ReadFrom(SatReaderBase reader)
    {
        base.ReadFrom(reader);
        baseCurve = SatCurvePrimitive.ReadCurve(reader);
        firstValue = reader.__n86eed88b66694e8a8a7e78c4();
        secondValue = reader.__n86eed88b66694e8a8a7e78c4();
        direction = reader.__nb3be234474ce52b7146ddfbe();
        // Before the 2.2 gate the offsets are two constants. From then on they are two law
        // definitions. An object read one way and written the other way emits whatever the unread
        // form holds.
        if (AcisFormat.AcisVersion2_2_Gate34 > reader.acko)
        {
            firstOffset = reader.__n86eed88b66694e8a8a7e78c4();
            secondOffset = reader.__n86eed88b66694e8a8a7e78c4();
            return;
        }

        firstOffsetLaw.ReadFrom(reader);
        secondOffsetLaw.ReadFrom(reader);
    }

    internal override void __nd50d2feda83fe20b09b1fd1f(SatWriter writer)
    {
        base.__nd50d2feda83fe20b09b1fd1f(writer);
        SatCurvePrimitive.WriteCurve(writer, baseCurve);
        writer.__nb471ea6f5b4692ec0dcc1826(firstValue);
        writer.__nb471ea6f5b4692ec0dcc1826(secondValue);
        // The reader reads no separators, so these writer calls emit layout only and are not read
        // back as values.
        writer.__n14cc67280c53330c5bb5bddf();
        writer.__n8881a555b0ec7ff63507524b(direction);
        writer.__n14cc67280c53330c5bb5bddf();
        if (AcisFormat.AcisVersion2_2_Gate34 > writer.ackp)
        {
            writer.__nb471ea6f5b4692ec0dcc1826(firstOffset);
            writer.__nb471ea6f5b4692ec0dcc1826(secondOffset);
            return;
        }

        firstOffsetLaw.__nd50d2feda83fe20b09b1fd1f(writer);
        writer.__n14cc67280c53330c5bb5bddf();
        secondOffsetLaw.__nd50d2feda83fe20b09b1fd1f(writer);
        writer.__n14cc67280c53330c5bb5bddf();
    }

    /// <inheritdoc/>
    public override string GetTag(int version)
    {
        return StringLookup.GetString(64172);
    }

    private SatCurvePrimitive baseCurve;
    private double firstValue;
    private double secondValue;
    private Vector3D direction;
    private double firstOffset;
    private double secondOffset;
    private SatLawDefinition firstOffsetLaw = new SatLawDefinition();
    private SatLawDefinition secondOffsetLaw = new SatLawDefinition();
    public const string TagName = "offset_int_cur";
    public const string OldTagName = "offsetintcur";
}

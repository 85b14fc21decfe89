/*
 * Reads and writes a SAT sub-curve built on another curve. Its record holds the base data, a
 * nested base curve, two doubles and a direction vector, then offsets whose form depends on the
 * version. Files below the 2.2 gate store two constant offsets as doubles, and later files store
 * two offset laws in their place.
 */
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
        firstValue = reader.ReadDouble();
        secondValue = reader.ReadDouble();
        direction = reader.ReadVector();
        // The gate is on the left of the comparison, so this is true for versions older than the
        // 2.2 gate; the early return then skips the laws.
        if (AcisFormat.AcisVersion2_2_Gate34 > reader.Version)
        {
            firstOffset = reader.ReadDouble();
            secondOffset = reader.ReadDouble();
            return;
        }

        firstOffsetLaw.ReadFrom(reader);
        secondOffsetLaw.ReadFrom(reader);
    }

    internal override void WriteTo(SatWriterBase writer)
    {
        base.WriteTo(writer);
        SatCurvePrimitive.WriteCurve(writer, baseCurve);
        writer.WriteDouble(firstValue);
        writer.WriteDouble(secondValue);
        // Line breaks are emitted only on write; ReadFrom reads the same values with no matching
        // calls.
        writer.WriteNewLine();
        writer.WriteVector(direction);
        writer.WriteNewLine();
        if (AcisFormat.AcisVersion2_2_Gate34 > writer.Version)
        {
            writer.WriteDouble(firstOffset);
            writer.WriteDouble(secondOffset);
            return;
        }

        firstOffsetLaw.WriteTo(writer);
        writer.WriteNewLine();
        secondOffsetLaw.WriteTo(writer);
        writer.WriteNewLine();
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

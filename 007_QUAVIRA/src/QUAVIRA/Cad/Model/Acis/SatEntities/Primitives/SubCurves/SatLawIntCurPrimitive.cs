/*
 * Reads and writes a law-based SAT sub-curve. After the base data come a start and end parameter
 * (only in files below the 5.0 gate), then one main law and a counted list of sub-laws. WriteTo
 * mirrors ReadFrom field for field.
 */
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Law;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubCurves;

/// <summary>
/// SAT law int principal curve.
/// </summary>
public class SatLawIntCurPrimitive : SatSubCurvePrimitive
{
    internal override void ReadFrom(SatReaderBase reader)
    {
        base.ReadFrom(reader);
        if (reader.Version < AcisFormat.AcisVersion5_0_Gate48)
        {
            start = reader.ReadDouble();
            end = reader.ReadDouble();
        }

        law = new SatLawDefinition();
        law.ReadFrom(reader);
        // The count comes before the sub-laws, and each entry is read fully in turn; a count of 0
        // gives an empty array.
        int count = reader.ReadInt();
        subLaws = new SatLawDefinition[count];
        for (int i = 0; i < count; i++)
        {
            subLaws[i] = new SatLawDefinition();
            subLaws[i].ReadFrom(reader);
        }
    }

    internal override void WriteTo(SatWriterBase writer)
    {
        base.WriteTo(writer);
        if (writer.Version < AcisFormat.AcisVersion5_0_Gate48)
        {
            writer.WriteDouble(start);
            writer.WriteDouble(end);
            // A line break follows the two parameters only when the target version is exactly the
            // 4.0 gate.
            if (writer.Version == AcisFormat.AcisVersion4_0_Gate81)
            {
                writer.WriteNewLine();
            }
        }

        law.WriteTo(writer);
        // The count is written after a line break that ends the main law.
        writer.WriteNewLine();
        int count = subLaws.Length;
        writer.WriteInt(count);
        for (int i = 0; i < count; i++)
        {
            subLaws[i].WriteTo(writer);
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

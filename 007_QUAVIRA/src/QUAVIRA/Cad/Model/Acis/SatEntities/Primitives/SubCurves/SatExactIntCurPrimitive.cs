using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubCurves;

/// <summary>
/// SAT exact int principal curve.
/// </summary>
public class SatExactIntCurPrimitive : SatSubCurvePrimitive
{
    /// <summary>
    /// The interval exists only from the 2.1 gate. The extend types exist only from the 215 gate;
    /// before that, both ends default to index 4 of EnumExtendType.
    /// </summary>
    internal override void ReadFrom(SatReaderBase reader)
    {
        base.ReadFrom(reader);
        if (reader.Version >= AcisFormat.AcisVersion2_1_Gate30)
        {
            interval = new BasicSatInterval(reader);
        }

        if (reader.Version >= AcisFormat.AcisVersion215_0_Gate71)
        {
            startExtendType = reader.ReadEnum(EnumExtendType);
            endExtendType = reader.ReadEnum(EnumExtendType);
            return;
        }

        // Index 4 is the last entry of EnumExtendType. It matches the constructor default.
        startExtendType = 4;
        endExtendType = 4;
    }

    internal override void WriteTo(SatWriterBase writer)
    {
        base.WriteTo(writer);
        if (writer.Version >= AcisFormat.AcisVersion2_1_Gate30)
        {
            // If the object was read from a file older than the 2.1 gate and is written at 2.1 or
            // later, the interval is unbounded here.
            interval.WriteInterval(writer);
        }

        if (writer.Version >= AcisFormat.AcisVersion215_0_Gate71)
        {
            writer.WriteIdentifier(EnumExtendType, startExtendType);
            writer.WriteIdentifier(EnumExtendType, endExtendType);
        }
    }

    /// <inheritdoc/>
    public override string GetTag(int version)
    {
        return StringLookup.GetString(63848);
    }

    /// <inheritdoc/>
    protected override int GetDefaultDataStreamVersion()
    {
        return 20900;
    }

    public SatExactIntCurPrimitive()
    {
        startExtendType = (endExtendType = 4);
    }

    /// <summary>
    /// Allowed values for the extend type of an exact int curve.
    /// </summary>
    public static readonly string[] EnumExtendType = new string[5]
    {
        StringLookup.GetString(63834), StringLookup.GetString(63823), StringLookup.GetString(63793), StringLookup.GetString(63779), StringLookup.GetString(63785)
    };

    private BasicSatInterval interval = new BasicSatInterval(double.NegativeInfinity, double.PositiveInfinity);
    private int startExtendType;
    private int endExtendType;
    public const string TagName = "exact_int_cur";
    public const string OldTagName = "exactcur";
}

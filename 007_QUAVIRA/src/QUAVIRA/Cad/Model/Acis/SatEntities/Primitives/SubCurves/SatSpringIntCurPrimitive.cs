/*
 * Reads and writes a SAT sub-curve whose extra data is an edge type. Files from the 214 gate store
 * it as an identifier from EdgeTypeEnumValues. Older files store only a ToggleOption11, which maps
 * enabled to Left and disabled to Right. The default data stream version is 20900.
 */
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubCurves;

/// <summary>
/// SAT spring int principal curve.
/// </summary>
public class SatSpringIntCurPrimitive : SatSubCurvePrimitive
{
    /// <summary>
    /// Valid edge type values.
    /// </summary>
    public enum EdgeType
    {
        /// <summary>
        /// These numeric values index EdgeTypeEnumValues, so their order must stay in step with
        /// that array.
        /// </summary>
        Left = 0,
        Middle = 1,
        Right = 2
    }

    internal override void ReadFrom(SatReaderBase reader)
    {
        base.ReadFrom(reader);
        if (reader.Version < AcisFormat.AcisVersion214_0_Gate70)
        {
            ToggleOptions.ToggleOption11 option = new ToggleOptions.ToggleOption11(reader);
            edgeType = (option.IsEnabled ? EdgeType.Left : EdgeType.Right);
            return;
        }

        edgeType = (EdgeType)reader.ReadEnum(EdgeTypeEnumValues);
    }

    internal override void WriteTo(SatWriterBase writer)
    {
        base.WriteTo(writer);
        if (writer.Version < AcisFormat.AcisVersion214_0_Gate70)
        {
            // The older toggle cannot express Middle: it is written as disabled, and reading that
            // back gives Right.
            ToggleOptions.ToggleOption11 option = new ToggleOptions.ToggleOption11(edgeType == EdgeType.Left);
            writer.WriteSymbol(option);
        }
        else
        {
            writer.WriteIdentifier(EdgeTypeEnumValues, (int)edgeType);
        }
    }

    /// <inheritdoc/>
    public override string GetTag(int version)
    {
        return StringLookup.GetString(64099);
    }

    /// <inheritdoc/>
    protected override int GetDefaultDataStreamVersion()
    {
        return 20900;
    }

    /// <summary>
    /// Allowed values for edge type strings.
    /// </summary>
    public static readonly string[] EdgeTypeEnumValues = new string[3]
    {
        StringLookup.GetString(64084), StringLookup.GetString(64095), StringLookup.GetString(64088)
    };

    private EdgeType edgeType;
    public const string TagName = "spring_int_cur";
    public const string OldTagName = "blndsprngcur";
}

/*
 * Defines a SAT sub-curve with no extra fields: reading and writing are inherited, and only the
 * tag and a default data stream version of 20900 are given here.
 */
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubCurves;

/// <summary>
/// SAT int int principal curve.
/// </summary>
public class SatIntIntCurPrimitive : SatSubCurvePrimitive
{
    /// <inheritdoc/>
    public override string GetTag(int version)
    {
        return StringLookup.GetString(64192);
    }

    /// <inheritdoc/>
    protected override int GetDefaultDataStreamVersion()
    {
        return 20900;
    }

    public const string TagName = "int_int_cur";
    public const string OldTagName = "surfintcur";
}

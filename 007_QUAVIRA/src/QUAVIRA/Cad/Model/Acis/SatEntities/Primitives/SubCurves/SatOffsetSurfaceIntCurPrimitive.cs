/*
 * Reads and writes a SAT sub-curve that holds, after the base data, two intervals, a nested base
 * curve, the curve's own interval and three doubles. ReadFrom and WriteTo use one fixed order with
 * no version checks, so a change to one must be made to the other.
 */
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubCurves;

/// <summary>
/// SAT off set surface int principal curve.
/// </summary>
public class SatOffsetSurfaceIntCurPrimitive : SatSubCurvePrimitive
{
    internal override void ReadFrom(SatReaderBase reader)
    {
        base.ReadFrom(reader);
        firstInterval = new BasicSatInterval(reader);
        secondInterval = new BasicSatInterval(reader);
        // The nested curve sits between the two leading intervals and its own interval, so it is
        // read through SatCurvePrimitive.ReadCurve at exactly this point.
        baseCurve = SatCurvePrimitive.ReadCurve(reader);
        curveInterval = new BasicSatInterval(reader);
        firstValue = reader.ReadDouble();
        secondValue = reader.ReadDouble();
        thirdValue = reader.ReadDouble();
    }

    internal override void WriteTo(SatWriterBase writer)
    {
        base.WriteTo(writer);
        firstInterval.WriteInterval(writer);
        secondInterval.WriteInterval(writer);
        SatCurvePrimitive.WriteCurve(writer, baseCurve);
        curveInterval.WriteInterval(writer);
        writer.WriteDouble(firstValue);
        writer.WriteDouble(secondValue);
        writer.WriteDouble(thirdValue);
    }

    /// <inheritdoc/>
    public override string GetTag(int version)
    {
        return StringLookup.GetString(64157);
    }

    private BasicSatInterval firstInterval;
    private BasicSatInterval secondInterval;
    private SatCurvePrimitive baseCurve;
    private BasicSatInterval curveInterval;
    private double firstValue;
    private double secondValue;
    private double thirdValue;
    public const string TagName = "off_surf_int_cur";
    public const string OldTagName = "offsurfintcur";
}

/*
 * Reads and writes a helix-shaped SAT sub-curve made of an interval, a root point, major and minor
 * axes, a pitch vector and a scale. From the 214 gate it also holds an axis direction, two
 * surfaces and two 2D parameter curves. ReadFrom fills the fields in stream order and WriteTo
 * emits them in the same order, so the two must change together. Files older than the 214 gate get
 * null surfaces, null B-spline parameter curves and an axis direction taken from the pitch.
 */
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Support;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubCurves;

/// <summary>
/// SAT helix int principal curve.
/// </summary>
public class SatHelixIntCurPrimitive : SatSubCurvePrimitive
{
    internal override void ReadFrom(SatReaderBase reader)
    {
        // Only the data stream version is read from the base part, instead of calling
        // base.ReadFrom.
        ReadDataStreamVersion(reader);
        interval = new BasicSatInterval(reader);
        rootPoint = reader.ReadPoint();
        majorAxis = reader.ReadVector();
        minorAxis = reader.ReadVector();
        pitch = reader.ReadVector();
        scale = reader.ReadDouble();
        if (reader.Version >= AcisFormat.AcisVersion214_0_Gate70)
        {
            axisDirection = reader.ReadVector();
            firstSurface = SatSurfacePrimitive.ReadSurface(reader);
            secondSurface = SatSurfacePrimitive.ReadSurface(reader);
            firstParamCurve2d.ReadData(reader);
            secondParamCurve2d.ReadData(reader);
        }
        else
        {
            firstSurface = new SatNullSurfacePrimitive();
            secondSurface = new SatNullSurfacePrimitive();
            firstParamCurve2d.Type = BSplineType.BSplineTypeEnum.NullBSpline;
            secondParamCurve2d.Type = BSplineType.BSplineTypeEnum.NullBSpline;
            // Example: a pitch of (0, 0, 5) gives an axis direction of (0, 0, 1).
            axisDirection = pitch;
            axisDirection.Normalize();
        }
    }

    internal override void WriteTo(SatWriterBase writer)
    {
        // Writing below the 208 gate is refused with an exception rather than producing an older
        // layout.
        if (writer.Version < AcisFormat.AcisVersion208_0_Gate76)
        {
            throw new SatFormatException(StringLookup.GetString(64244));
        }

        WriteDataStreamVersion(writer);
        interval.WriteInterval(writer);
        writer.WritePosition(rootPoint);
        writer.WriteVector(majorAxis);
        writer.WriteVector(minorAxis);
        writer.WriteVector(pitch);
        writer.WriteDouble(scale);
        if (writer.Version >= AcisFormat.AcisVersion214_0_Gate70)
        {
            writer.WriteVector(axisDirection);
            SatSurfacePrimitive.WriteSurface(writer, firstSurface);
            SatSurfacePrimitive.WriteSurface(writer, secondSurface);
            firstParamCurve2d.WriteData(writer);
            secondParamCurve2d.WriteData(writer);
        }
    }

    /// <inheritdoc/>
    public override string GetTag(int version)
    {
        // The tag depends on the target version and switches at the same gate as the layout in
        // ReadFrom and WriteTo.
        if (version >= AcisFormat.AcisVersion214_0_Gate70)
        {
            return StringLookup.GetString(63774);
        }

        return StringLookup.GetString(63744);
    }

    private Point3D rootPoint;
    private Vector3D majorAxis;
    private Vector3D minorAxis;
    private Vector3D pitch;
    private Vector3D axisDirection;
    private double scale;
    private BasicSatInterval interval;
    public const string OldTagName = "helixintcur";
    public const string TagName = "helix_int_cur";
}

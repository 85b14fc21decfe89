using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Support;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubCurves;

/// <summary>
/// SAT helix int principal curve.
/// </summary>
public class SatHelixIntCurPrimitive : SatSubCurvePrimitive
{
    /// <summary>
    /// Unlike most sub-curves, this does not call base.ReadFrom; it reads only the data-stream
    /// version itself. The write method uses the same framing.
    /// </summary>
    internal override void ReadFrom(SatReaderBase reader)
    {
        ReadDataStreamVersion(reader);
        interval = new BasicSatInterval(reader);
        rootPoint = reader.__nc0f93ea0286af9e208fdd0c8();
        majorAxis = reader.__nb3be234474ce52b7146ddfbe();
        minorAxis = reader.__nb3be234474ce52b7146ddfbe();
        pitch = reader.__nb3be234474ce52b7146ddfbe();
        scale = reader.__n86eed88b66694e8a8a7e78c4();
        if (reader.acko >= AcisFormat.nop)
        {
            axisDirection = reader.__nb3be234474ce52b7146ddfbe();
            firstSurface = SatSurfacePrimitive.ofw(reader);
            secondSurface = SatSurfacePrimitive.ofw(reader);
            firstParamCurve2d.__n48b2fb1ebbb88bdb96385282(reader);
            secondParamCurve2d.__n48b2fb1ebbb88bdb96385282(reader);
        }
        else
        {
            firstSurface = new SatNullSurfacePrimitive();
            secondSurface = new SatNullSurfacePrimitive();
            firstParamCurve2d.Type = BSplineType.BSplineTypeEnum.NullBSpline;
            secondParamCurve2d.Type = BSplineType.BSplineTypeEnum.NullBSpline;
            // In older files the axis direction is not stored, so it is derived as the unit pitch
            // vector. For example, a pitch of (0, 0, 2) gives (0, 0, 1).
            axisDirection = pitch;
            axisDirection.Normalize();
        }
    }

    internal override void __nd50d2feda83fe20b09b1fd1f(SatWriter writer)
    {
        // Writing is refused for any target version below the 208 gate.
        if (writer.ackp < AcisFormat.AcisVersion208_0_Gate76)
        {
            throw new SatFormatException(StringLookup.GetString(64244));
        }

        WriteDataStreamVersion(writer);
        interval.WriteInterval(writer);
        writer.__n88988e9f4408220ef1306823(rootPoint);
        writer.__n8881a555b0ec7ff63507524b(majorAxis);
        writer.__n8881a555b0ec7ff63507524b(minorAxis);
        writer.__n8881a555b0ec7ff63507524b(pitch);
        writer.__nb471ea6f5b4692ec0dcc1826(scale);
        if (writer.ackp >= AcisFormat.nop)
        {
            writer.__n8881a555b0ec7ff63507524b(axisDirection);
            SatSurfacePrimitive.ofx(writer, firstSurface);
            SatSurfacePrimitive.ofx(writer, secondSurface);
            firstParamCurve2d.__n29b110474c4f76e1776d09dc(writer);
            secondParamCurve2d.__n29b110474c4f76e1776d09dc(writer);
        }
    }

    /// <inheritdoc/>
    public override string GetTag(int version)
    {
        // The tag depends on the target version, so the version passed in must be the one the data
        // is written at.
        if (version >= AcisFormat.nop)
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

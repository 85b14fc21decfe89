/*
 * Turns DXF tags for dimension, circle, arc, ellipse, raster image and shape entities into model
 * objects. Each entity reader creates a builder and registers it with documentBuilder. It then
 * loops over tags from the shared tagReader until the next group code 0. In the circle, arc,
 * ellipse and shape readers, a code 100 marker routes to a sub-reader that runs until a closing
 * string matches; other tags go to a per-entity Tag method. A Tag method returns true after
 * consuming its tag with AdvanceToken, or hands unknown codes to a more general reader; a false
 * result makes the caller skip the tag itself. Dimension values are gathered into a DimensionData,
 * which the Create methods map onto the concrete dimension type.
 */
using System;
using QUAVIRA;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO
{
  public partial class DxfReader : IDisposable
  {
    /// <summary>
    /// Multiplies a degree value from the file into radians: 90 * π/180 = π/2 ≈ 1.5708, and 180
    /// gives π.
    /// </summary>
    private const double RadiansPerDegree = System.Math.PI / 180d;

    /// <summary>
    /// Fills one field of the intermediate DimensionData from the current tag, whatever dimension
    /// type it will later become. Handled codes consume the tag and return true. Any other code
    /// goes to TryReadGroupWithData, whose result is returned as is and without advancing, so a
    /// false result leaves the tag for the caller to skip.
    /// </summary>
    private bool ReadCommonDimensionTag(EntityBuilder builder, DimensionData data)
    {
        var processed = true;
        switch (tagReader.GroupCode)
        {
            // name of the anonymous block that contains the elements of the dimension
            case 2:
                // The block name is stored on DimensionData here, whereas ReadDimensionTag appends
                // the same group to dimensionStyleNames as a pair.
                data.BlockName = (string)tagReader.Value;
                break;

            // dimension text
            case 1:
                data.Text = (string)tagReader.Value;
                break;

            case 10:
                {
                    // Coordinates arrive as separate X, Y and Z tags, so each case copies the
                    // current point, changes one component and stores the whole point back. A
                    // point whose Z tag never arrives keeps the Z it had before.
                    var p = data.DimensionLineArcPoint;
                    p.X = (double)tagReader.Value;
                    data.DimensionLineArcPoint = p;
                }
                break;

            case 20:
                {
                    var p = data.DimensionLineArcPoint;
                    p.Y = (double)tagReader.Value;
                    data.DimensionLineArcPoint = p;
                }
                break;

            case 30:
                {
                    var p = data.DimensionLineArcPoint;
                    p.Z = (double)tagReader.Value;
                    data.DimensionLineArcPoint = p;
                }
                break;

            case 11:
                {
                    var p = data.TextMiddlePoint;
                    p.X = (double)tagReader.Value;
                    data.TextMiddlePoint = p;
                }
                break;

            case 21:
                {
                    var p = data.TextMiddlePoint;
                    p.Y = (double)tagReader.Value;
                    data.TextMiddlePoint = p;
                }
                break;

            case 31:
                {
                    var p = data.TextMiddlePoint;
                    p.Z = (double)tagReader.Value;
                    data.TextMiddlePoint = p;
                }
                break;

            case 12:
                {
                    var p = data.InsertionPointWcs;
                    p.X = (double)tagReader.Value;
                    data.InsertionPointWcs = p;
                }
                break;

            case 22:
                {
                    var p = data.InsertionPointWcs;
                    p.Y = (double)tagReader.Value;
                    data.InsertionPointWcs = p;
                }
                break;

            case 32:
                {
                    var p = data.InsertionPointWcs;
                    p.Z = (double)tagReader.Value;
                    data.InsertionPointWcs = p;
                }
                break;

            case 13:
                {
                    var p = data.ExtensionLine1StartPoint;
                    p.X = (double)tagReader.Value;
                    data.ExtensionLine1StartPoint = p;
                }
                break;

            case 23:
                {
                    var p = data.ExtensionLine1StartPoint;
                    p.Y = (double)tagReader.Value;
                    data.ExtensionLine1StartPoint = p;
                }
                break;

            case 33:
                {
                    var p = data.ExtensionLine1StartPoint;
                    p.Z = (double)tagReader.Value;
                    data.ExtensionLine1StartPoint = p;
                }
                break;

            case 14:
                {
                    var p = data.ExtensionLine2StartPoint;
                    p.X = (double)tagReader.Value;
                    data.ExtensionLine2StartPoint = p;
                }
                break;

            case 24:
                {
                    var p = data.ExtensionLine2StartPoint;
                    p.Y = (double)tagReader.Value;
                    data.ExtensionLine2StartPoint = p;
                }
                break;

            case 34:
                {
                    var p = data.ExtensionLine2StartPoint;
                    p.Z = (double)tagReader.Value;
                    data.ExtensionLine2StartPoint = p;
                }
                break;

            // Group 15 is kept as Center2D, but the Create methods give it different roles: the
            // first arc intersection for diametric, the arc intersection for radial, the vertex
            // for 3-point angular and the second line's start for 4-point angular.
            case 15:
                {
                    var p = data.Center2D;
                    p.X = (double)tagReader.Value;
                    data.Center2D = p;
                }
                break;

            case 25:
                {
                    var p = data.Center2D;
                    p.Y = (double)tagReader.Value;
                    data.Center2D = p;
                }
                break;

            case 35:
                {
                    var p = data.Center2D;
                    p.Z = (double)tagReader.Value;
                    data.Center2D = p;
                }
                break;

            case 16:
                {
                    var p = data.ArcDefinitionPoint;
                    p.X = (double)tagReader.Value;
                    data.ArcDefinitionPoint = p;
                }
                break;

            case 26:
                {
                    var p = data.ArcDefinitionPoint;
                    p.Y = (double)tagReader.Value;
                    data.ArcDefinitionPoint = p;
                }
                break;

            case 36:
                {
                    var p = data.ArcDefinitionPoint;
                    p.Z = (double)tagReader.Value;
                    data.ArcDefinitionPoint = p;
                }
                break;

            case 70:
                // Flags keeps all bits as read; CreateOrdinateDimension tests bit 64 and
                // ApplyCommonDimensionData tests bit 128, and no other bit is tested by the
                // methods here.
                data.Flags = (short)tagReader.Value;
                break;

            case 71:
                // The short is cast straight to the enum with no range check, so a value with no
                // named member is kept as that number.
                data.AttachmentPoint = (AttachmentPoint)(short)tagReader.Value;
                break;

            case 72:
                data.LineSpacingStyle = (LineSpacingStyle)(short)tagReader.Value;
                break;

            case 41:
                data.LineSpacingFactor = (double)tagReader.Value;
                break;

            case 42:
                data.Measurement = (double)tagReader.Value;
                break;

            case 50:
                // All five angle groups, 50 to 54, arrive in degrees and are stored in radians;
                // for example, 45 becomes π/4 ≈ 0.7854.
                data.Rotation = (double)tagReader.Value * RadiansPerDegree;
                break;

            case 51:
                data.HorizontalDirection = (double)tagReader.Value * RadiansPerDegree;
                break;

            case 52:
                data.ObliqueAngle = (double)tagReader.Value * RadiansPerDegree;
                break;

            case 53:
                data.TextRotation = (double)tagReader.Value * RadiansPerDegree;
                break;

            case 54:
                data.InsertionRotation = (double)tagReader.Value * RadiansPerDegree;
                break;

            case 210:
                {
                    // The normal is only used after all tags are read, when
                    // ApplyCommonDimensionData builds the transform from it, so the order of 210,
                    // 220 and 230 among other tags does not matter.
                    var n = data.ZAxis;
                    n.X = (double)tagReader.Value;
                    data.ZAxis = n;
                }
                break;

            case 220:
                {
                    var n = data.ZAxis;
                    n.Y = (double)tagReader.Value;
                    data.ZAxis = n;
                }
                break;

            case 230:
                {
                    var n = data.ZAxis;
                    n.Z = (double)tagReader.Value;
                    data.ZAxis = n;
                }
                break;

            case 3:
                {
                    // Resolves the style name against the model at once. An unknown name adds an
                    // error message and leaves DimensionStyle unchanged. If a style was already
                    // set, the first one stays, and a warning records the new style's handle, the
                    // reader's location and the name.
                    var name = (string)tagReader.Value;
                    var dimstyle = model.GetDimensionStyleWithName(name);
                    if (dimstyle == null)
                    {
                        var msg = new DxfMessage(DxfStatus.UnresolvedReference, Severity.Error);
                        msg.Parameters.Add(StringLookup.GetString(79217), StringLookup.GetString(79211));
                        msg.Parameters.Add(StringLookup.GetString(79186), name);
                        messages.Add(msg);
                    }
                    else
                    {
                        if (data.DimensionStyle == null)
                        {
                            data.DimensionStyle = dimstyle;
                        }
                        else
                        {
                            var msg = new DxfMessage(DxfStatus.DimStyleAlreadySet, Severity.Warning);
                            msg.Parameters.Add(StringLookup.GetString(79197), dimstyle.Handle);
                            msg.Parameters.Add(StringLookup.GetString(79174), context.Location);
                            msg.Parameters.Add(StringLookup.GetString(79181), name);
                            messages.Add(msg);
                        }
                    }
                }
                break;

            default:
                return TryReadGroupWithData(builder, data);
        }
        // Only the handled cases reach this point, because the default case has already returned.
        if (processed)
        {
            AdvanceToken();
        }
        return true;
    }

    /// <summary>
    /// Reads a tag straight into a DxfDimension instead of DimensionData. The definition point,
    /// groups 10/20/30, goes into the caller's nullable someDefinitionPoint, so the caller decides
    /// which property it becomes. Only 51, 53 and 54 are read as angles here; 50 and 52 fall
    /// through to TryReadCommonGroup. That method's result is returned without advancing.
    /// </summary>
    private bool ReadDimensionTag(EntityBuilder builder, DxfDimension dimension,
        ref Point3D? someDefinitionPoint)
    {
        switch (tagReader.GroupCode)
        {
            // name of the anonymous block that contains the elements of the dimension
            case 2:
            {
                string blockName = (string)tagReader.Value;
                // The block name is not stored on the dimension; the dimension and the name are
                // appended as a pair to dimensionStyleNames.
                dimensionStyleNames.Add(new Pair<DxfDimension, string>(dimension, blockName));
                break;
            }

            // the definition point, different meaning for each dimension type
            case 10:
                // The first coordinate tag creates a default Point3D, so a point missing one of
                // its tags keeps that component from the default.
                if (!someDefinitionPoint.HasValue)
                {
                    someDefinitionPoint = new Point3D();
                }
                var p = someDefinitionPoint.Value;
                p.X = (double)tagReader.Value;
                someDefinitionPoint = p;
                break;

            case 20:
                if (!someDefinitionPoint.HasValue)
                {
                    someDefinitionPoint = new Point3D();
                }
                // p is the variable declared under case 10; all sections of one switch share a
                // scope, so later cases reuse it instead of declaring their own.
                p = someDefinitionPoint.Value;
                p.Y = (double)tagReader.Value;
                someDefinitionPoint = p;
                break;

            case 30:
                if (!someDefinitionPoint.HasValue)
                {
                    someDefinitionPoint = new Point3D();
                }
                p = someDefinitionPoint.Value;
                p.Z = (double)tagReader.Value;
                someDefinitionPoint = p;
                break;

            // text start position
            case 11:
                p = dimension.TextMiddlePoint;
                p.X = (double)tagReader.Value;
                dimension.TextMiddlePoint = p;
                break;

            case 21:
                p = dimension.TextMiddlePoint;
                p.Y = (double)tagReader.Value;
                dimension.TextMiddlePoint = p;
                break;

            case 31:
                p = dimension.TextMiddlePoint;
                p.Z = (double)tagReader.Value;
                dimension.TextMiddlePoint = p;
                break;

            // insertion point
            case 12:
                p = dimension.InsertionPointWcs;
                p.X = (double)tagReader.Value;
                dimension.InsertionPointWcs = p;
                break;

            case 22:
                p = dimension.InsertionPointWcs;
                p.Y = (double)tagReader.Value;
                dimension.InsertionPointWcs = p;
                break;

            case 32:
                p = dimension.InsertionPointWcs;
                p.Z = (double)tagReader.Value;
                dimension.InsertionPointWcs = p;
                break;

            // attachment point
            case 71:
                dimension.AttachmentPoint = (AttachmentPoint)(short)tagReader.Value;
                break;

            // line spacing type
            case 72:
                dimension.LineSpacingStyle = (LineSpacingStyle)(short)tagReader.Value;
                break;

            // line spacing factor
            case 41:
                dimension.LineSpacingFactor = (double)tagReader.Value;
                break;

            // actual measurement
            case 42:
                dimension.Measurement = (double)tagReader.Value;
                break;

            // text string
            case 1:
                dimension.Text = (string)tagReader.Value;
                break;

            // horizontal direction for the dimension entity
            case 51:
                dimension.HorizontalDirection = (double)tagReader.Value * RadiansPerDegree;
                break;

            // text line rotation angle
            case 53:
                dimension.TextRotation = (double)tagReader.Value * RadiansPerDegree;
                break;

            // insertion rotation angle
            case 54:
                dimension.InsertionRotation = (double)tagReader.Value * RadiansPerDegree;
                break;

            // normal vector
            case 210:
            {
                var n = dimension.ZAxis;
                n.X = (double)tagReader.Value;
                dimension.ZAxis = n;
            }
                break;

            case 220:
            {
                var n = dimension.ZAxis;
                n.Y = (double)tagReader.Value;
                dimension.ZAxis = n;
            }
                break;

            case 230:
            {
                var n = dimension.ZAxis;
                n.Z = (double)tagReader.Value;
                dimension.ZAxis = n;
            }
                break;

            // DimStyle name
            case 3:
            {
                // Same rules as in ReadCommonDimensionTag: an unknown name gives an error message,
                // and a second style gives a warning while the first is kept.
                var name = (string)tagReader.Value;
                var dimstyle = model.GetDimensionStyleWithName(name);
                if (dimstyle == null)
                {
                    var msg = new DxfMessage(DxfStatus.UnresolvedReference, Severity.Error);
                    msg.Parameters.Add(StringLookup.GetString(79595), StringLookup.GetString(79557));
                    msg.Parameters.Add(StringLookup.GetString(79564), name);
                    messages.Add(msg);
                }
                else
                {
                    if (dimension.DimensionStyle == null)
                    {
                        dimension.DimensionStyle = dimstyle;
                    }
                    else
                    {
                        var msg = new DxfMessage(DxfStatus.DimStyleAlreadySet, Severity.Warning);
                        msg.Parameters.Add(StringLookup.GetString(79543), dimstyle.Handle);
                        msg.Parameters.Add(StringLookup.GetString(79536), context.Location);
                        msg.Parameters.Add(StringLookup.GetString(79527), name);
                        messages.Add(msg);
                    }
                }
            }
                break;

            default:
                return TryReadCommonGroup(builder);
            // Group 70 is consumed without storing anything; placing it after default does not
            // change which case matches.
            case 70:
                break;
        }
        AdvanceToken();
        return true;
    }

    // Reads arc dimension specific data. Other values are read as generic dimension values.
    private void ReadArcDimensionBody(DimensionBuilder builder, DxfDimension.Arc arc)
    {
        // The same looked-up string is passed to ExpectString before reading and matched again to
        // end the loop. Each tag inside is offered to ReadArcDimensionTag. A false result means
        // nothing consumed the tag, so it is skipped here and the loop keeps moving.
        ExpectString(StringLookup.GetString(79496));
        AdvanceToken();

        while (!TryMatchString(StringLookup.GetString(79496)))
        {
            if (!ReadArcDimensionTag(builder, arc))
            {
                AdvanceToken();
            }
        }
    }

    /// <summary>
    /// Handles the codes specific to arc dimensions and otherwise falls back to ReadDimensionTag.
    /// Because 40, 41, 70 and 71 match here first, they mean start angle, end angle, partial flag
    /// and leader flag. As a result, 41 is never read as a line spacing factor and 71 never as an
    /// attachment point for an arc dimension.
    /// </summary>
    private bool ReadArcDimensionTag(EntityBuilder builder, DxfDimension.Arc data)
    {
        switch (tagReader.GroupCode)
        {
            case 13:
            {
                var p = data.ExtensionLine1StartPoint;
                p.X = (double)tagReader.Value;
                data.ExtensionLine1StartPoint = p;
                break;
            }

            case 23:
            {
                var p = data.ExtensionLine1StartPoint;
                p.Y = (double)tagReader.Value;
                data.ExtensionLine1StartPoint = p;
                break;
            }

            case 33:
            {
                var p = data.ExtensionLine1StartPoint;
                p.Z = (double)tagReader.Value;
                data.ExtensionLine1StartPoint = p;
                break;
            }

            case 14:
            {
                var p = data.ExtensionLine2StartPoint;
                p.X = (double)tagReader.Value;
                data.ExtensionLine2StartPoint = p;
                break;
            }

            case 24:
            {
                var p = data.ExtensionLine2StartPoint;
                p.Y = (double)tagReader.Value;
                data.ExtensionLine2StartPoint = p;
                break;
            }

            case 34:
            {
                var p = data.ExtensionLine2StartPoint;
                p.Z = (double)tagReader.Value;
                data.ExtensionLine2StartPoint = p;
                break;
            }

            case 15:
            {
                var p = data.Center;
                p.X = (double)tagReader.Value;
                data.Center = p;
                break;
            }

            case 25:
            {
                var p = data.Center;
                p.Y = (double)tagReader.Value;
                data.Center = p;
                break;
            }

            case 35:
            {
                var p = data.Center;
                p.Z = (double)tagReader.Value;
                data.Center = p;
                break;
            }

            case 70:
                data.IsPartial = ShortToBool((short)tagReader.Value);
                break;

            case 40:
                // Start and end angles become radians: 30 and 150 degrees give about 0.5236 and
                // 2.618.
                data.StartAngle = RadiansPerDegree * (double)tagReader.Value;
                break;

            case 41:
                data.EndAngle = RadiansPerDegree * (double)tagReader.Value;
                break;

            case 71:
                data.HasLeader = ShortToBool((short)tagReader.Value);
                break;

            case 16:
            {
                var p = data.LeaderPoint1;
                p.X = (double)tagReader.Value;
                data.LeaderPoint1 = p;
                break;
            }

            case 26:
            {
                var p = data.LeaderPoint1;
                p.Y = (double)tagReader.Value;
                data.LeaderPoint1 = p;
                break;
            }

            case 36:
            {
                var p = data.LeaderPoint1;
                p.Z = (double)tagReader.Value;
                data.LeaderPoint1 = p;
                break;
            }

            case 17:
            {
                var p = data.LeaderPoint2;
                p.X = (double)tagReader.Value;
                data.LeaderPoint2 = p;
                break;
            }

            case 27:
            {
                var p = data.LeaderPoint2;
                p.Y = (double)tagReader.Value;
                data.LeaderPoint2 = p;
                break;
            }

            case 37:
            {
                var p = data.LeaderPoint2;
                p.Z = (double)tagReader.Value;
                data.LeaderPoint2 = p;
                break;
            }

            default:
                // An arc dimension's definition point is its DimensionLineArcPoint. It is wrapped
                // in a nullable that already holds a value, so ReadDimensionTag updates it in
                // place and pp.Value cannot fail. The point is written back for every other code
                // too, which stores the same point again.
                Point3D? pp = data.DimensionLineArcPoint;
                var processed = ReadDimensionTag(builder, data, ref pp);
                data.DimensionLineArcPoint = pp.Value;
                return processed;
        }

        AdvanceToken();
        return true;
    }

    /// <summary>
    /// Each Create method builds the concrete dimension for the model and copies the shared fields
    /// through ApplyCommonDimensionData. It then maps the generic DimensionData points onto the
    /// roles that type gives them.
    /// </summary>
    private DxfDimension CreateAlignedDimension(DimensionData data)
    {
        // Create an aligned dimension.
        var aligned = new DxfDimension.Aligned(model);
        ApplyAlignedDimensionData(data, aligned);
        return aligned;
    }

    /// <summary>
    /// A linear dimension is filled as an aligned one (ApplyAlignedDimensionData takes it as
    /// DxfDimension.Aligned), plus Rotation and ObliqueAngle, which that method does not copy. Both
    /// are already in radians.
    /// </summary>
    private DxfDimension CreateLinearDimension(DimensionData data)
    {
        // Create a linear dimension.
        var linear = new DxfDimension.Linear(model);
        ApplyAlignedDimensionData(data, linear);
        linear.Rotation = data.Rotation;
        linear.ObliqueAngle = data.ObliqueAngle;
        return linear;
    }

    /// <summary>
    /// Group 15 (Center2D) and group 10 (DimensionLineArcPoint) become the two points where the
    /// diameter line meets the arc.
    /// </summary>
    private DxfDimension CreateDiametricDimension(DimensionData data)
    {
        // Create a diametric dimension.
        var diametric = new DxfDimension.Diametric(model);
        ApplyCommonDimensionData(data, diametric);
        diametric.ArcLineIntersectionPoint1 = data.Center2D;
        diametric.ArcLineIntersectionPoint2 = data.DimensionLineArcPoint;
        diametric.LeaderLength = data.LeaderLength;
        return diametric;
    }

    /// <summary>
    /// Group 15 becomes the arc intersection point and group 10 becomes Center.
    /// </summary>
    private DxfDimension CreateRadialDimension(DimensionData data)
    {
        // Create a radial dimension.
        var radial = new DxfDimension.Radial(model);
        ApplyCommonDimensionData(data, radial);
        radial.ArcLineIntersectionPoint = data.Center2D;
        radial.Center = data.DimensionLineArcPoint;
        radial.LeaderLength = data.LeaderLength;
        return radial;
    }

    /// <summary>
    /// Group 15 becomes the angle vertex, 13 and 14 the starts of the two extension lines, and 10
    /// the point that places the dimension arc.
    /// </summary>
    private DxfDimension CreateAngular3PointDimension(DimensionData data)
    {
        var dim = new DxfDimension.Angular3Point(model);
        ApplyCommonDimensionData(data, dim);
        dim.AngleVertex = data.Center2D;
        dim.ExtensionLine1StartPoint = data.ExtensionLine1StartPoint;
        dim.ExtensionLine2StartPoint = data.ExtensionLine2StartPoint;
        dim.DimensionLineArcPoint = data.DimensionLineArcPoint;
        return dim;
    }

    /// <summary>
    /// The line points come from groups 13, 14, 15 and 10 in that order: 13 and 14 define the first
    /// line, and 15 and 10 the second. Group 16 (ArcDefinitionPoint) places the arc.
    /// </summary>
    private DxfDimension CreateAngular4PointDimension(DimensionData data)
    {
        var dim = new DxfDimension.Angular4Point(model);
        ApplyCommonDimensionData(data, dim);
        dim.ExtensionLine1StartPoint = data.ExtensionLine1StartPoint;
        dim.ExtensionLine1EndPoint = data.ExtensionLine2StartPoint;
        dim.ExtensionLine2StartPoint = data.Center2D;
        dim.ExtensionLine2EndPoint = data.DimensionLineArcPoint;
        dim.DimensionLineArcPoint = data.ArcDefinitionPoint;
        return dim;
    }

    /// <summary>
    /// Bit 64 of Flags selects ShowX: Flags 70 (64 + 6) gives true, and Flags 6 gives false. Group
    /// 13 is the feature position, 14 the leader end and 10 the UCS origin.
    /// </summary>
    private DxfDimension CreateOrdinateDimension(DimensionData data)
    {
        // OrdinateType value. Either X or Y.
        var ordinateX = (data.Flags & 64) != 0;

        var dim = new DxfDimension.Ordinate(model);
        ApplyCommonDimensionData(data, dim);
        dim.FeaturePosition = data.ExtensionLine1StartPoint;
        dim.LeaderEndPoint = data.ExtensionLine2StartPoint;
        dim.UcsOrigin = data.DimensionLineArcPoint;
        dim.ShowX = ordinateX;
        return dim;
    }

    /// <summary>
    /// Copies the fields every dimension type shares. Only the insertion point is converted: the
    /// inverse of the WCS transform built from ZAxis moves InsertionPointWcs into the dimension's
    /// own system, while TextMiddlePoint is copied unchanged. Bit 128 of Flags sets
    /// UseTextMiddlePoint, so Flags 133 (128 + 5) gives true. TextRotation is assigned only when
    /// its tag was read; otherwise the dimension keeps its own value.
    /// </summary>
    private void ApplyCommonDimensionData(DimensionData data, DxfDimension dim)
    {
        ApplyEntityCommon(data, dim);
        dim.AttachmentPoint = data.AttachmentPoint;
        dim.HorizontalDirection = data.HorizontalDirection;
        var toLocalTransform = DxfUtil.GetToWCSTransform(data.ZAxis).GetInverse();
        dim.InsertionPoint = toLocalTransform.Transform(data.InsertionPointWcs);
        dim.LineSpacingFactor = data.LineSpacingFactor;
        dim.LineSpacingStyle = data.LineSpacingStyle;
        dim.Measurement = data.Measurement;
        dim.Text = data.Text;
        dim.TextMiddlePoint = data.TextMiddlePoint;
        dim.UseTextMiddlePoint = (data.Flags & 128) != 0;
        if (data.TextRotation.HasValue)
        {
            dim.TextRotation = data.TextRotation.Value;
        }
        dim.ZAxis = data.ZAxis;
        dim.InsertionScaleFactor = data.InsertionScaleFactor;
        dim.InsertionRotation = data.InsertionRotation;
        dim.DimensionStyle = data.DimensionStyle;
    }

    /// <summary>
    /// Sets the points shared by aligned and linear dimensions: group 10 places the dimension line,
    /// and 13 and 14 start the extension lines.
    /// </summary>
    private void ApplyAlignedDimensionData(DimensionData data, DxfDimension.Aligned dim)
    {
        ApplyCommonDimensionData(data, dim);
        dim.DimensionLineLocation = data.DimensionLineArcPoint;
        dim.ExtensionLine1StartPoint = data.ExtensionLine1StartPoint;
        dim.ExtensionLine2StartPoint = data.ExtensionLine2StartPoint;
    }

    private void ReadCircle(DxfCircle circle)
    {
        // The builder is added to documentBuilder before any tag is read, so it stays registered
        // even if reading stops part way.
        var builder = new EntityBuilder(circle);
        documentBuilder.EntityBuilders.Add(builder);
        // Moves off the tag current on entry; the loop then runs until the next group 0, which
        // starts another entity. A code 100 marker starts the circle block or the sub-entity data,
        // and any other marker is skipped. Other tags go straight to ReadCircleTag, so tags
        // outside a marked block are read too.
        AdvanceToken();
        while (tagReader.GroupCode != 0)
        {
            if (tagReader.GroupCode == 100)
            {
                var subclassMarker = (string)tagReader.Value;
                if (subclassMarker == StringLookup.GetString(79411))
                {
                    ReadCircleSubclassData(builder, circle);
                }
                else if (subclassMarker == StringLookup.GetString(79365))
                {
                    ReadSubEntity(builder);
                }
                else
                {
                    AdvanceToken();
                }
            }
            else if (!ReadCircleTag(builder, circle))
            {
                AdvanceToken();
            }
        }
    }

    private void ReadCircleSubclassData(EntityBuilder builder, DxfCircle circle)
    {
        // The opening and closing string here is a different lookup from the marker that led to
        // this method. Each tag is offered to ReadCircleTag, and tags it leaves are skipped.
        ExpectString(StringLookup.GetString(79370));
        AdvanceToken();
        while (!TryMatchString(StringLookup.GetString(79370)))
        {
            if (!ReadCircleTag(builder, circle))
            {
                AdvanceToken();
            }
        }
    }

    /// <summary>
    /// Handles center, thickness, radius and normal, and sends every other code to
    /// TryReadCommonGroup. ReadArcTag falls back to this method, so arcs share these codes.
    /// </summary>
    private bool ReadCircleTag(EntityBuilder builder, DxfCircle circle)
    {
        switch (tagReader.GroupCode)
        {
            // center
            case 10:
            {
                var p = circle.Center;
                p.X = (double)tagReader.Value;
                circle.Center = p;
                break;
            }

            case 20:
            {
                var p = circle.Center;
                p.Y = (double)tagReader.Value;
                circle.Center = p;
                break;
            }

            case 30:
            {
                var p = circle.Center;
                p.Z = (double)tagReader.Value;
                circle.Center = p;
                break;
            }

            // thickness
            case 39:
                circle.Thickness = (double)tagReader.Value;
                break;

            // radius
            case 40:
                circle.Radius = (double)tagReader.Value;
                break;

            // normal vector
            case 210:
            {
                var v = circle.ZAxis;
                v.X = (double)tagReader.Value;
                circle.ZAxis = v;
                break;
            }

            case 220:
            {
                var v = circle.ZAxis;
                v.Y = (double)tagReader.Value;
                circle.ZAxis = v;
                break;
            }

            case 230:
            {
                var v = circle.ZAxis;
                v.Z = (double)tagReader.Value;
                circle.ZAxis = v;
                break;
            }

            default:
                return TryReadCommonGroup(builder);
        }
        AdvanceToken();
        return true;
    }

    /// <summary>
    /// Arcs accept three markers: one for the circle part, one for the arc part and one for
    /// sub-entity data. Both subclass readers use ReadArcTag, which also covers the circle codes,
    /// so a tag is read the same way whichever block holds it.
    /// </summary>
    private void ReadArc(DxfArc arc)
    {
        var builder = new EntityBuilder(arc);
        documentBuilder.EntityBuilders.Add(builder);
        AdvanceToken();
        while (tagReader.GroupCode != 0)
        {
            if (tagReader.GroupCode == 100)
            {
                var subclassMarker = (string)tagReader.Value;
                if (subclassMarker == StringLookup.GetString(79871))
                {
                    ReadCircleBaseData(builder, arc);
                }
                else if (subclassMarker == StringLookup.GetString(79847))
                {
                    ReadArcSubclassData(builder, arc);
                }
                else if (subclassMarker == StringLookup.GetString(79852))
                {
                    ReadSubEntity(builder);
                }
                else
                {
                    AdvanceToken();
                }
            }
            else if (!ReadArcTag(builder, arc))
            {
                AdvanceToken();
            }
        }
    }

    private void ReadCircleBaseData(EntityBuilder builder, DxfArc arc)
    {
        // Tags in this block go to ReadArcTag, so arc angles and circle codes are both accepted
        // here.
        ExpectString(StringLookup.GetString(79825));
        AdvanceToken();
        while (!TryMatchString(StringLookup.GetString(79825)))
        {
            if (!ReadArcTag(builder, arc))
            {
                AdvanceToken();
            }
        }
    }

    private void ReadArcSubclassData(EntityBuilder builder, DxfArc arc)
    {
        ExpectString(StringLookup.GetString(79833));
        AdvanceToken();
        while (!TryMatchString(StringLookup.GetString(79833)))
        {
            if (!ReadArcTag(builder, arc))
            {
                AdvanceToken();
            }
        }
    }

    /// <summary>
    /// The normal is handled before the fallback, so ReadCircleTag is reached only for center,
    /// thickness, radius and common codes. DxfArc is passed where DxfCircle is expected, so an arc
    /// is a kind of circle here.
    /// </summary>
    private bool ReadArcTag(EntityBuilder builder, DxfArc arc)
    {
        switch (tagReader.GroupCode)
        {
            // start angle
            case 50:
                // Degrees become radians; for example, 270 becomes 3π/2 ≈ 4.7124.
                arc.StartAngle = (double)tagReader.Value * RadiansPerDegree;
                break;

            // end angle
            case 51:
                arc.EndAngle = (double)tagReader.Value * RadiansPerDegree;
                break;

            // normal vector
            case 210:
            {
                var v = arc.ZAxis;
                v.X = (double)tagReader.Value;
                arc.ZAxis = v;
            }
                break;

            case 220:
            {
                var v = arc.ZAxis;
                v.Y = (double)tagReader.Value;
                arc.ZAxis = v;
            }
                break;

            case 230:
            {
                var v = arc.ZAxis;
                v.Z = (double)tagReader.Value;
                arc.ZAxis = v;
            }
                break;

            default:
                return ReadCircleTag(builder, arc);
        }
        AdvanceToken();
        return true;
    }

    /// <summary>
    /// Same loop as ReadCircle, with its own markers: one starts the ellipse block, one the
    /// sub-entity data, and any other marker is skipped.
    /// </summary>
    private void ReadEllipse(DxfEllipse ellipse)
    {
        var builder = new EntityBuilder(ellipse);
        documentBuilder.EntityBuilders.Add(builder);
        AdvanceToken();
        while (tagReader.GroupCode != 0)
        {
            if (tagReader.GroupCode == 100)
            {
                var subclassMarker = (string)tagReader.Value;
                if (subclassMarker == StringLookup.GetString(79822))
                {
                    ReadEllipseSubclassData(builder, ellipse);
                }
                else if (subclassMarker == StringLookup.GetString(79794))
                {
                    ReadSubEntity(builder);
                }
                else
                {
                    AdvanceToken();
                }
            }
            else if (!ReadEllipseTag(builder, ellipse))
            {
                AdvanceToken();
            }
        }
    }

    private void ReadEllipseSubclassData(EntityBuilder builder, DxfEllipse ellipse)
    {
        ExpectString(StringLookup.GetString(79783));
        AdvanceToken();
        while (!TryMatchString(StringLookup.GetString(79783)))
        {
            if (!ReadEllipseTag(builder, ellipse))
            {
                AdvanceToken();
            }
        }
    }

    /// <summary>
    /// Start and end parameters, groups 41 and 42, are stored as read with no degree conversion,
    /// unlike arc angles. The axis ratio goes through SetMinorAxisRatio instead of a property.
    /// </summary>
    private bool ReadEllipseTag(EntityBuilder builder, DxfEllipse ellipse)
    {
        switch (tagReader.GroupCode)
        {
            // center
            case 10:
            {
                var p = ellipse.Center;
                p.X = (double)tagReader.Value;
                ellipse.Center = p;
                break;
            }

            case 20:
            {
                var p = ellipse.Center;
                p.Y = (double)tagReader.Value;
                ellipse.Center = p;
                break;
            }

            case 30:
            {
                var p = ellipse.Center;
                p.Z = (double)tagReader.Value;
                ellipse.Center = p;
                break;
            }

            // endpoint of major axis, relative to the center
            case 11:
            {
                var p = ellipse.MajorAxisEndPoint;
                p.X = (double)tagReader.Value;
                ellipse.MajorAxisEndPoint = p;
                break;
            }

            case 21:
            {
                var p = ellipse.MajorAxisEndPoint;
                p.Y = (double)tagReader.Value;
                ellipse.MajorAxisEndPoint = p;
                break;
            }

            case 31:
            {
                var p = ellipse.MajorAxisEndPoint;
                p.Z = (double)tagReader.Value;
                ellipse.MajorAxisEndPoint = p;
                break;
            }

            // ratio of minor axis to major axis
            case 40:
                ellipse.SetMinorAxisRatio((double)tagReader.Value);
                break;

            // start parameter
            case 41:
                ellipse.StartParameter = (double)tagReader.Value;
                break;

            // end parameter
            case 42:
                ellipse.EndParameter = (double)tagReader.Value;
                break;

            // normal vector
            case 210:
            {
                var v = ellipse.ZAxis;
                v.X = (double)tagReader.Value;
                ellipse.ZAxis = v;
            }
                break;

            case 220:
            {
                var v = ellipse.ZAxis;
                v.Y = (double)tagReader.Value;
                ellipse.ZAxis = v;
            }
                break;

            case 230:
            {
                var v = ellipse.ZAxis;
                v.Z = (double)tagReader.Value;
                ellipse.ZAxis = v;
            }
                break;

            default:
                return TryReadCommonGroup(builder);
        }
        AdvanceToken();
        return true;
    }

    /// <summary>
    /// Raster images have no marker handling: every tag, including code 100, goes to
    /// ReadRasterImageTag, which passes unknown codes to TryReadCommonGroup.
    /// </summary>
    private void ReadRasterImage(DxfRasterImage image)
    {
        var builder = new EntityBuilder(image);
        documentBuilder.EntityBuilders.Add(builder);
        AdvanceToken();
        while (tagReader.GroupCode != 0)
        {
            if (!ReadRasterImageTag(builder, image))
            {
                AdvanceToken();
            }
        }
        // acad adds the first point of the boundary vertices also as the last. Delete that last one due to that.
        if (image.BoundaryVertices.Count > 2)
        {
            // The trim needs more than two vertices, so a two-point boundary is never shortened.
            // With five vertices whose first and last are equal, four remain.
            if (image.BoundaryVertices[0] == image.BoundaryVertices[image.BoundaryVertices.Count - 1])
            {
                image.BoundaryVertices.RemoveAt(image.BoundaryVertices.Count - 1);
            }
        }
    }

    /// <summary>
    /// Stores image tags directly on the DxfRasterImage. Handled codes consume the tag, and the
    /// rest go to TryReadCommonGroup.
    /// </summary>
    private bool ReadRasterImageTag(EntityBuilder builder, DxfRasterImage image)
    {
        switch (tagReader.GroupCode)
        {
            // image definition soft pointer
            case 340:
            {
                // The image definition is not looked up here; the image and its handle are
                // appended as a pair to rasterImageHandles.
                var imageDefId = (ulong)tagReader.Value;
                rasterImageHandles.Add(new Pair<DxfRasterImage, ulong>(image, imageDefId));
            }
                break;

            // class version
            case 90:
                image.ClassVersion = (int)tagReader.Value;
                break;

            // insertion point
            case 10:
            {
                var p = image.InsertionPoint;
                p.X = (double)tagReader.Value;
                image.InsertionPoint = p;
            }
                break;

            case 20:
            {
                var p = image.InsertionPoint;
                p.Y = (double)tagReader.Value;
                image.InsertionPoint = p;
            }
                break;

            case 30:
            {
                var p = image.InsertionPoint;
                p.Z = (double)tagReader.Value;
                image.InsertionPoint = p;
            }
                break;

            // scale factors related to a single pixel
            case 11:
            {
                var v = image.XAxis;
                v.X = (double)tagReader.Value;
                image.XAxis = v;
            }
                break;

            case 21:
            {
                var v = image.XAxis;
                v.Y = (double)tagReader.Value;
                image.XAxis = v;
            }
                break;

            case 31:
            {
                var v = image.XAxis;
                v.Z = (double)tagReader.Value;
                image.XAxis = v;
            }
                break;

            // v-vector direction
            case 12:
            {
                var v = image.YAxis;
                v.X = (double)tagReader.Value;
                image.YAxis = v;
            }
                break;

            case 22:
            {
                var v = image.YAxis;
                v.Y = (double)tagReader.Value;
                image.YAxis = v;
            }
                break;

            case 32:
            {
                var v = image.YAxis;
                v.Z = (double)tagReader.Value;
                image.YAxis = v;
            }
                break;

            // column, row count
            case 13:
            {
                // Size holds the column count in X and the row count in Y, both read as doubles.
                var s = image.Size;
                s.X = (double)tagReader.Value;
                image.Size = s;
            }
                break;

            case 23:
            {
                var s = image.Size;
                s.Y = (double)tagReader.Value;
                image.Size = s;
            }
                break;

            // display options
            case 70:
                // Reads ShortValue instead of casting Value, then casts to the flags enum without
                // checking the bits.
                image.ImageDisplayFlags = (ImageDisplayFlags)tagReader.ShortValue;
                break;

            // clipping enabled
            case 280:
                // Clipping, brightness, contrast and fade are all read from byte-valued groups 280
                // to 283.
                image.ClippingEnabled = ByteToBool((byte)tagReader.Value);
                break;

            // brightness
            case 281:
                image.Brightness = (byte)tagReader.Value;
                break;

            // contrast
            case 282:
                image.Contrast = (byte)tagReader.Value;
                break;

            // fade
            case 283:
                image.Fade = (byte)tagReader.Value;
                break;

            // clip boundary type
            case 290:
                bool modeValue = (bool)tagReader.Value;
                // A true value selects Inside and false selects Outside.
                image.ClipMode = modeValue ? DxfRasterImage.ClipModes.Inside : DxfRasterImage.ClipModes.Outside;
                break;

            // clip vertices
            case 14:
            {
                // A clip vertex comes as an X tag (14) followed by its Y tag (24). The X tag
                // appends a new vertex with Y 0, and the Y tag overwrites the last vertex. The
                // pairs must therefore arrive in that order; a 24 before any 14 would use index
                // -1.
                var v = new Point2D((double)tagReader.Value, 0);
                image.BoundaryVertices.Add(v);
            }
                break;

            case 24:
            {
                var idx = image.BoundaryVertices.Count - 1;
                var v = image.BoundaryVertices[idx];
                v.Y = (double)tagReader.Value;
                image.BoundaryVertices[idx] = v;
            }
                break;

            default:
                return TryReadCommonGroup(builder);

            // Groups 71 and 360 are consumed without storing anything.
            case 71:
            case 360:
                break;
        }

        AdvanceToken();
        return true;
    }

    private void ReadShape(DxfShape shape)
    {
        // Shapes use a ShapeLinks builder. It is registered with documentBuilder and passed to
        // ReadSubEntity and TryReadCommonGroup like the other builders. The loop, markers and
        // skipping follow ReadCircle.
        var builder = new ShapeLinks(shape);
        documentBuilder.EntityBuilders.Add(builder);
        AdvanceToken();
        while (tagReader.GroupCode != 0)
        {
            if (tagReader.GroupCode == 100)
            {
                string subclassMarker = (string)tagReader.Value;
                if (subclassMarker == StringLookup.GetString(79732))
                {
                    ReadShapeSubclassData(builder, shape);
                }
                else if (subclassMarker == StringLookup.GetString(79683))
                {
                    ReadSubEntity(builder);
                }
                else
                {
                    AdvanceToken();
                }
            }
            else
            {
                if (!ReadShapeTag(builder, shape))
                {
                    AdvanceToken();
                }
            }
        }
    }

    private void ReadShapeSubclassData(ShapeLinks builder, DxfShape shape)
    {
        // Each tag between the opening string and its match is offered to ReadShapeTag, and tags
        // it leaves are skipped.
        ExpectString(StringLookup.GetString(76030));
        AdvanceToken();
        while (!TryMatchString(StringLookup.GetString(76030)))
        {
            if (!ReadShapeTag(builder, shape))
            {
                AdvanceToken();
            }
        }
    }

    private bool ReadShapeTag(ShapeLinks builder, DxfShape shape)
    {
        switch (tagReader.GroupCode)
        {
            // thickness
            case 39:
                shape.Thickness = (double)tagReader.Value;
                break;

            // insertion point
            case 10:
            {
                var p = shape.InsertionPoint;
                p.X = (double)tagReader.Value;
                shape.InsertionPoint = p;
            }
                break;

            case 20:
            {
                var p = shape.InsertionPoint;
                p.Y = (double)tagReader.Value;
                shape.InsertionPoint = p;
            }
                break;

            case 30:
            {
                var p = shape.InsertionPoint;
                p.Z = (double)tagReader.Value;
                shape.InsertionPoint = p;
            }
                break;

            // size
            case 40:
                shape.ScaleFactor = (double)tagReader.Value;
                break;

            // shape name
            case 2:
                shape.Name = (string)tagReader.Value;
                break;

            // shape number
            case 70:
                // The short is cast to ushort, so negative values wrap: -1 becomes 65535, and
                // -32768 becomes 32768.
                shape.SetShapeNumber((ushort)(short)tagReader.Value);
                break;

            // rotation angle
            case 50:
                // Rotation and oblique angle arrive in degrees and are stored in radians, so 30
                // becomes about 0.5236.
                shape.Rotation = (double)tagReader.Value * RadiansPerDegree;
                break;

            // relative X scale factor (width factor)
            case 41:
                shape.RelativeXScaleFactor = (double)tagReader.Value;
                break;

            // oblique angle
            case 51:
                shape.ObliqueAngle = (double)tagReader.Value * RadiansPerDegree;
                break;

            // normal vector
            case 210:
            {
                var v = shape.ZAxis;
                v.X = (double)tagReader.Value;
                shape.ZAxis = v;
            }
                break;

            case 220:
            {
                var v = shape.ZAxis;
                v.Y = (double)tagReader.Value;
                shape.ZAxis = v;
            }
                break;

            case 230:
            {
                var v = shape.ZAxis;
                v.Z = (double)tagReader.Value;
                shape.ZAxis = v;
            }
                break;

            default:
                return TryReadCommonGroup(builder);
        }
        AdvanceToken();
        return true;
    }
  }
}

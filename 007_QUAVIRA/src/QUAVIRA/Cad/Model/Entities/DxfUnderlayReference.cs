/*
 * An abstract drawing entity that points at an underlay definition object and stores placement
 * (insertion point, scale, rotation, normal), display settings (flags, contrast, fade) and a 2D
 * clip polygon. The three nested subclasses change only their type names, visitor dispatch,
 * cloning and DXF class registration, while all state and file I/O live in the base. Data enters
 * through ReadDxfData or ReadDwgData, leaves through WriteDxfData or WriteDwgData, and is
 * duplicated by Clone followed by CopyFrom. The definition is not read inline: its handle is
 * registered with the builder or context, and a callback later assigns the resolved reference. The
 * drawing overrides produce no geometry.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Math;
#nullable enable
namespace QUAVIRA.Cad.Model.Entities;
public abstract class DxfUnderlayReference : DxfEntity
{
    /// <summary>
    /// Dgn supplies names, dispatch, cloning and class registration, and takes every field and I/O
    /// step from the base class.
    /// </summary>
    public class Dgn : DxfUnderlayReference
    {
        public override string EntityType => StringLookup.GetString(45403);

        public override string AcClass => StringLookup.GetString(45391);

        public override void Accept(IEntityVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// The existing-clone lookup maps each source to one copy within a context. Registering the
        /// new instance before CopyFrom means any recursive clone that leads back here gets this
        /// instance instead of creating a second one.
        /// </summary>
        public override IGraphCloneable Clone(CloneContext cloneContext)
        {
            Dgn dgn = (Dgn)cloneContext.GetExistingClone(this);
            if (dgn == null)
            {
                dgn = new Dgn();
                cloneContext.RegisterClone(this, dgn);
                dgn.CopyFrom(this, cloneContext);
            }
            return dgn;
        }

        /// <summary>
        /// Reuses the model's class entry found by DXF name and adds one only when none exists, so
        /// repeated calls do not create duplicates.
        /// </summary>
        internal override DxfClass GetDxfClass(DxfModel model)
        {
            return model.Classes.GetClassWithDxfName(StringLookup.GetString(45351)) ?? model.Classes.AddClass(StringLookup.GetString(45812), StringLookup.GetString(45351), DwgVersion.Dwg1021Beta, 0, ProxyFlags.All);
        }
    }

    /// <summary>
    /// Dwf follows the same pattern as Dgn and differs only in the looked-up strings.
    /// </summary>
    public class Dwf : DxfUnderlayReference
    {
        public override string EntityType => StringLookup.GetString(45795);

        public override string AcClass => StringLookup.GetString(46560);

        public override void Accept(IEntityVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override IGraphCloneable Clone(CloneContext cloneContext)
        {
            Dwf dwf = (Dwf)cloneContext.GetExistingClone(this);
            if (dwf == null)
            {
                dwf = new Dwf();
                cloneContext.RegisterClone(this, dwf);
                dwf.CopyFrom(this, cloneContext);
            }
            return dwf;
        }

        internal override DxfClass GetDxfClass(DxfModel model)
        {
            return model.Classes.GetClassWithDxfName(StringLookup.GetString(46535)) ?? model.Classes.AddClass(StringLookup.GetString(46539), StringLookup.GetString(46535), DwgVersion.Dwg1021Beta, 0, ProxyFlags.All);
        }
    }

    /// <summary>
    /// Pdf follows the same pattern as Dgn and differs only in the looked-up strings.
    /// </summary>
    public class Pdf : DxfUnderlayReference
    {
        public override string EntityType => StringLookup.GetString(46522);

        public override string AcClass => StringLookup.GetString(46510);

        public override void Accept(IEntityVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override IGraphCloneable Clone(CloneContext cloneContext)
        {
            Pdf pdf = (Pdf)cloneContext.GetExistingClone(this);
            if (pdf == null)
            {
                pdf = new Pdf();
                cloneContext.RegisterClone(this, pdf);
                pdf.CopyFrom(this, cloneContext);
            }
            return pdf;
        }

        internal override DxfClass GetDxfClass(DxfModel model)
        {
            return model.Classes.GetClassWithDxfName(StringLookup.GetString(46493)) ?? model.Classes.AddClass(StringLookup.GetString(46465), StringLookup.GetString(46493), DwgVersion.Dwg1021Beta, 0, ProxyFlags.All);
        }
    }

    /// <summary>
    /// Starts as DxfObjectReference.Null rather than C# null, so the UnderlayDefinition getter can
    /// read Value without a null check.
    /// </summary>
    private DxfObjectReference underlayDefinition = DxfObjectReference.Null;

    private Point3D insertionPoint;

    /// <summary>
    /// Unit scale is the default that WriteDxfData omits, so a DXF file without groups 41 to 43
    /// reads back as this value.
    /// </summary>
    private Vector3D scaleFactor = new Vector3D(1.0, 1.0, 1.0);

    /// <summary>
    /// Held in radians. DXF reading converts from degrees and DXF writing uses WriteAngleInDegrees,
    /// while DWG reads and writes the stored value unchanged.
    /// </summary>
    private double rotation;

    private Vector3D normal = Vector3D.ZAxis;

    private UnderlayFlags flags = UnderlayFlags.Default;

    /// <summary>
    /// Contrast defaults to 100 and fade to 0. Both are written to DXF even when they hold these
    /// defaults.
    /// </summary>
    private byte contrast = 100;

    private byte fade;

    /// <summary>
    /// Readers append to this list without replacing it, so it must be non-null while reading.
    /// CopyFrom and both writers accept null and treat it as no clip points.
    /// </summary>
    private IList<Point2D> clipPolygon = new List<Point2D>();

    /// <summary>
    /// The setter wraps the object with DxfObjectReference.GetReference, and the getter casts the
    /// referenced object back to a definition.
    /// </summary>
    public DxfUnderlayDefinition? UnderlayDefinition
    {
        get
        {
            return (DxfUnderlayDefinition?)underlayDefinition.Value;
        }
        set
        {
            underlayDefinition = DxfObjectReference.GetReference(value);
        }
    }

    public Point3D InsertionPoint
    {
        get
        {
            return insertionPoint;
        }
        set
        {
            insertionPoint = value;
        }
    }

    public Vector3D ScaleFactor
    {
        get
        {
            return scaleFactor;
        }
        set
        {
            scaleFactor = value;
        }
    }

    public double Rotation
    {
        get
        {
            return rotation;
        }
        set
        {
            rotation = value;
        }
    }

    public Vector3D Zaxis
    {
        get
        {
            return normal;
        }
        set
        {
            normal = value;
        }
    }

    public UnderlayFlags UnderlayFlags
    {
        get
        {
            return flags;
        }
        set
        {
            flags = value;
        }
    }

    public byte Contrast
    {
        get
        {
            return contrast;
        }
        set
        {
            contrast = value;
        }
    }

    public byte Fade
    {
        get
        {
            return fade;
        }
        set
        {
            fade = value;
        }
    }

    /// <summary>
    /// The setter stores the caller's list itself, so later changes the caller makes to that list
    /// show up in this entity.
    /// </summary>
    public IList<Point2D>? ClipPolygon
    {
        get
        {
            return clipPolygon;
        }
        set
        {
            clipPolygon = value;
        }
    }

    protected DxfUnderlayReference()
    {
    }

    /// <summary>
    /// The source must be a DxfUnderlayReference or the cast throws. The definition goes through
    /// cloneContext.Clone, so the copy points at whatever that context yields for it. Struct fields
    /// copy by value, and the clip polygon gets a fresh list, so editing the copy's points leaves
    /// the source untouched.
    /// </summary>
    public override void CopyFrom(DxfHandledObject from, CloneContext cloneContext)
    {
        base.CopyFrom(from, cloneContext);
        DxfUnderlayReference dxfUnderlayReference = (DxfUnderlayReference)from;
        UnderlayDefinition = (DxfUnderlayDefinition)cloneContext.Clone(dxfUnderlayReference.UnderlayDefinition);
        insertionPoint = dxfUnderlayReference.insertionPoint;
        scaleFactor = dxfUnderlayReference.scaleFactor;
        rotation = dxfUnderlayReference.rotation;
        normal = dxfUnderlayReference.normal;
        flags = dxfUnderlayReference.flags;
        contrast = dxfUnderlayReference.contrast;
        fade = dxfUnderlayReference.fade;
        if (dxfUnderlayReference.clipPolygon == null)
        {
            clipPolygon = null;
        }
        else
        {
            clipPolygon = new List<Point2D>(dxfUnderlayReference.clipPolygon);
        }
    }

    /// <summary>
    /// Deep operations continue into the definition object after the base walk, so the definition
    /// is reached with its referencing entity. Nothing extra happens when no definition is set.
    /// </summary>
    protected internal override void ExecuteDeepHelper(Action<IGraphNode> action, ExecutionContext context)
    {
        base.ExecuteDeepHelper(action, context);
        if (UnderlayDefinition != null)
        {
            UnderlayDefinition.ExecuteDeepInternal(action, context);
        }
    }

    /// <summary>
    /// Lets the definition resolve its own references in the same pass as this entity before
    /// writing.
    /// </summary>
    internal override void ResolveReferences(DxfWriter2 writer)
    {
        base.ResolveReferences(writer);
        if (UnderlayDefinition != null)
        {
            UnderlayDefinition.ResolveReferences(writer);
        }
    }

    /// <summary>
    /// Both wireframe overloads are empty, so an underlay adds nothing to wireframe output.
    /// </summary>
    public override void DrawInternal(DrawContext.Wireframe context, IWireframeGraphicsFactory graphicsFactory)
    {
    }

    public override void DrawInternal(DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory)
    {
    }

    /// <summary>
    /// The entity is reported as supported only for models whose header version is Dxf21 or later.
    /// </summary>
    internal override bool SupportsModelVersion(DxfModel model)
    {
        return model.Header.AcadVersion >= DxfVersion.Dxf21;
    }

    /// <summary>
    /// Reads until group code 0 is reached. A subclass marker (code 100) chooses the handler for
    /// the groups that follow: one marker goes to ReadXDataHelper and another to ReadSubEntity,
    /// which needs builder to be an EntityBuilder or the cast throws. Unknown markers and unhandled
    /// groups are skipped one token at a time, so the loop always moves forward.
    /// </summary>
    internal override void ReadDxfData(DxfReader reader, HandledObjectBuilder builder)
    {
        while (reader.CurrentToken.GroupCode != 0)
        {
            if (reader.CurrentToken.GroupCode == 100)
            {
                string subclassMarker = (string)reader.CurrentToken.Value;
                if (subclassMarker == StringLookup.GetString(45538))
                {
                    ReadXDataHelper(reader, builder);
                }
                else if (subclassMarker == StringLookup.GetString(45532))
                {
                    reader.ReadSubEntity((EntityBuilder)builder);
                }
                else
                {
                    reader.AdvanceToken();
                }
            }
            else if (!ReadCommonGroup(reader, builder))
            {
                reader.AdvanceToken();
            }
        }
    }

    /// <summary>
    /// The opening string is expected first and advanced past. Groups are then consumed until
    /// TryMatchString reports the same string again, which serves as the closing bracket.
    /// </summary>
    private void ReadXDataHelper(DxfReader reader, HandledObjectBuilder builder)
    {
        reader.ExpectString(StringLookup.GetString(45505));
        reader.AdvanceToken();
        while (!reader.TryMatchString(StringLookup.GetString(45505)))
        {
            if (!ReadXDataCode(reader, builder))
            {
                reader.AdvanceToken();
            }
        }
    }

    /// <summary>
    /// Each recognised code sets one field and advances one token, then returns true. Unrecognised
    /// codes go to ReadCommonGroup, and its result decides whether the caller skips the token.
    /// </summary>
    private bool ReadXDataCode(DxfReader reader, HandledObjectBuilder builder)
    {
        bool result = false;
        switch (reader.CurrentToken.GroupCode)
        {
            case 340:
                // Only the handle is known at this point. The builder calls the delegate with the
                // resolved reference, so the definition need not have been read yet.
                reader.Builder.AddReferenceResolution((ulong)reader.CurrentToken.Value, delegate (DxfObjectReference r)
                {
                    underlayDefinition = r;
                });
                break;
            case 10:
                // The coordinate arrives one component per group, and each component is written
                // into the struct field in place.
                insertionPoint.X = (double)reader.CurrentToken.Value;
                break;
            case 20:
                insertionPoint.Y = (double)reader.CurrentToken.Value;
                break;
            case 30:
                insertionPoint.Z = (double)reader.CurrentToken.Value;
                break;
            case 41:
                scaleFactor.X = (double)reader.CurrentToken.Value;
                break;
            case 42:
                scaleFactor.Y = (double)reader.CurrentToken.Value;
                break;
            case 43:
                scaleFactor.Z = (double)reader.CurrentToken.Value;
                break;
            case 50:
                // Converts DXF degrees to radians. For example, 90 becomes 90 × 0.0174533, about
                // 1.5708.
                rotation = 0.017453292519943295 * (double)reader.CurrentToken.Value;
                break;
            case 210:
                normal.X = (double)reader.CurrentToken.Value;
                break;
            case 220:
                normal.Y = (double)reader.CurrentToken.Value;
                break;
            case 230:
                normal.Z = (double)reader.CurrentToken.Value;
                break;
            case 280:
                // The token value must be a boxed byte, because unboxing to any other type throws
                // before the enum conversion.
                flags = (UnderlayFlags)(byte)reader.CurrentToken.Value;
                break;
            case 281:
                contrast = (byte)reader.CurrentToken.Value;
                break;
            case 282:
                fade = (byte)reader.CurrentToken.Value;
                break;
            case 11:
                // Clip vertices arrive in pairs: code 11 appends a point with Y set to 0, and the
                // following 21 fills in Y. For example, 11 = 2.5 then 21 = 4.0 yields (2.5, 4.0).
                clipPolygon.Add(new Point2D((double)reader.CurrentToken.Value, 0.0));
                break;
            case 21:
                {
                    // This step relies on a preceding 11, since with an empty list the index is -1
                    // and the indexer throws. Point2D is a struct, so it is read out, changed and
                    // stored back.
                    int index = clipPolygon.Count - 1;
                    Point2D value = clipPolygon[index];
                    value.Y = (double)reader.CurrentToken.Value;
                    clipPolygon[index] = value;
                    break;
                }
            default:
                return ReadCommonGroup(reader, builder);
        }
        if (!result)
        {
            reader.AdvanceToken();
        }
        return true;
    }

    /// <summary>
    /// Writes the base groups, then the subclass marker and this entity's groups. Scale, rotation,
    /// extrusion and flags are omitted at their defaults, which are the same defaults a fresh
    /// instance starts with when reading.
    /// </summary>
    internal override void WriteDxfData(DxfWriter writer)
    {
        base.WriteDxfData(writer);
        writer.WriteValue(100, StringLookup.GetString(45461));
        writer.WriteObjectReference(340, UnderlayDefinition);
        writer.WritePoint3D(10, insertionPoint);
        // Uses an exact comparison with unit scale, so a scale such as (1.0000001, 1, 1) is still
        // written out.
        if (scaleFactor != new Vector3D(1.0, 1.0, 1.0))
        {
            writer.WriteValue(41, scaleFactor.X);
            writer.WriteValue(42, scaleFactor.Y);
            writer.WriteValue(43, scaleFactor.Z);
        }
        if (rotation != 0.0)
        {
            writer.WriteAngleInDegrees(50, rotation);
        }
        writer.WriteExtrusionIfNotDefault(normal);
        if (flags != UnderlayFlags.Default)
        {
            writer.WriteValue(280, (byte)flags);
        }
        writer.WriteValue(281, contrast);
        writer.WriteValue(282, fade);
        if (clipPolygon != null)
        {
            foreach (Point2D item in clipPolygon)
            {
                writer.WritePoint2D(11, item);
            }
        }
    }

    /// <summary>
    /// The reads must keep the order used by WriteDwgData: handle, normal, insertion point,
    /// rotation, scale, flags, contrast, fade, point count, then the points. Any mismatch shifts
    /// every later field.
    /// </summary>
    internal override void ReadDwgData(DwgEntityReader reader, HandledObjectBuilder builder)
    {
        base.ReadDwgData(reader, builder);
        DwgBitReader acdsRecordStream = reader.CurrentStream;
        reader.Context.AddReferenceResolution(acdsRecordStream.ReadHandleReference(true), delegate (DxfObjectReference r)
        {
            underlayDefinition = r;
        });
        normal = acdsRecordStream.ReadVector3D();
        insertionPoint = acdsRecordStream.ReadPoint3D();
        rotation = acdsRecordStream.ReadBitDouble();
        scaleFactor = acdsRecordStream.ReadVector3D();
        flags = (UnderlayFlags)acdsRecordStream.ReadBitPair();
        contrast = acdsRecordStream.ReadBitPair();
        fade = acdsRecordStream.ReadBitPair();
        // A zero or negative count reads no points. Points are appended to the current list rather
        // than replacing it.
        int num = acdsRecordStream.ReadBitLong();
        for (int i = 0; i < num; i++)
        {
            clipPolygon.Add(acdsRecordStream.ReadRawPoint2D());
        }
    }

    /// <summary>
    /// A null clip polygon is written as a count of 0, so ReadDwgData reads no points for it.
    /// </summary>
    internal override void WriteDwgData(DwgEntityWriter writer, bool write2007Pre)
    {
        base.WriteDwgData(writer, write2007Pre);
        DwgBitWriter acdsRecordStream = writer.RecordWriter;
        acdsRecordStream.WriteHardPointerReference(UnderlayDefinition);
        acdsRecordStream.WriteVector3D(normal);
        acdsRecordStream.WriteBitPoint3D(insertionPoint);
        acdsRecordStream.WriteBitDouble(rotation);
        acdsRecordStream.WriteVector3D(scaleFactor);
        acdsRecordStream.WriteBitCode((byte)flags);
        acdsRecordStream.WriteBitCode(contrast);
        acdsRecordStream.WriteBitCode(fade);
        acdsRecordStream.WriteBitLong((clipPolygon == null) ? 0 : clipPolygon.Count);
        if (clipPolygon != null)
        {
            foreach (Point2D item in clipPolygon)
            {
                acdsRecordStream.WriteRawPoint2D(item);
            }
        }
    }
}

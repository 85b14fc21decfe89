/*
 * Models a light entity as a set of plain properties and moves them between memory, the two file
 * formats and an extension record. Text-format reading walks group codes through ReadDxfData,
 * ReadLightSubclass and ReadLightProperty, while WriteDxfData emits the same codes. The binary
 * pair ReadDwgData and WriteDwgData read and write the same fields in one fixed order with no
 * codes. Photometric settings, extra shadow settings and whether a target exists are kept outside
 * the main record, in a named XRecord of the extension dictionary handled by ReadExtensionData and
 * WriteExtensionData. Clone and CopyFrom duplicate every field for graph copies, and both
 * DrawInternal overloads draw nothing.
 */
using System;
using System.Collections.Generic;

using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Drawing.GDI;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
    using Math = System.Math;
    /// <summary>
    /// Represents a DXF LIGHT entity.
    /// </summary>
    public class DxfLight : DxfEntity
    {
        /// <summary>
        /// Keys into StringLookup that resolve to the entity type name and the subclass marker;
        /// ReadLightSubclass expects the AcClass marker at its start and stops when it matches it
        /// again.
        /// </summary>
        private const int EntityTypeKey = 37883;
        private const int AcClassKey = 37861;

        /// <summary>
        /// Written as code 90 in text data and as the first field of the binary record.
        /// </summary>
        private int version = 1;
        private string name = "";
        private LightType lightType = LightType.Point;
        private bool isOn;
        private Color lightColor = QUAVIRA.Cad.Model.Color.Default;
        private bool isPlottable;
        private double intensity = 1;
        private Point3D position;
        /// <summary>
        /// Null means the light has no target; writers then store Position in the target slot and
        /// record the absence separately through code 76 of the extension record.
        /// </summary>
        private Point3D? target = null;
        private AttenuationType attenuationType = AttenuationType.InverseSquare;
        private bool useAttenuationLimits;
        private double attenuationStartLimit = 1;
        private double attenuationEndLimit = 10;
        /// <summary>
        /// Angles are held in radians: the hotspot default π/4 is 45 degrees, and the falloff
        /// default is 50 degrees, about 0.873 radians; text data carries degrees and is converted
        /// on read and write.
        /// </summary>
        private double hotspotAngle = Math.PI / 4;
        private double falloffAngle = 50 * (Math.PI / 180);
        /// <summary>
        /// Never null, because the property setter rejects null; reading, writing and CopyFrom all
        /// update this instance in place.
        /// </summary>
        private ShadowParameters shadowParameters = new ShadowParameters();
        private string webFile;
        private PhysicalIntensityMethod physicalIntensityMethod;
        /// <summary>
        /// Defaults for values that only the extension record carries; they stay at these values
        /// when that record is missing or lacks a code.
        /// </summary>
        private double physicalIntensity = 1500;
        private double illuminationDistance = 1;
        private LampColorType lampColorType = LampColorType.Preset;
        private double lampColorTemperature = 3600;
        private LampColorPreset lampColorPreset;
        private Vector3D webRotation = Vector3D.Zero;
        private ColorRgb lampColor;
        private GlyphDisplayType glyphDisplayType;
        internal const string PhotometricLightInfoKey = "ADSK_XREC_PHOTOMETRICLIGHTINFO";

        /// <summary>
        /// Initializes a new <see cref="T:QUAVIRA.Cad.Model.Entities.DxfLight" /> instance.
        /// </summary>
        public DxfLight() { }

        /// <summary>
        /// Initializes a new <see cref="T:QUAVIRA.Cad.Model.Entities.DxfLight" /> instance.
        /// </summary>
        /// <param name="name">Name for this entity.</param>
        public DxfLight(string name)
        {
            this.name = name;
        }

        public int Version
        {
            get => version;
            set => version = value;
        }

        public string Name
        {
            get => name;
            set => name = value;
        }

        /// <summary>
        /// See <see cref="T:QUAVIRA.Cad.Model.Entities.LightType" />.
        /// </summary>
        public LightType LightType
        {
            get => lightType;
            set => lightType = value;
        }

        public bool IsOn
        {
            get => isOn;
            set => isOn = value;
        }

        public Color LightColor
        {
            get => lightColor;
            set => lightColor = value;
        }

        public bool IsPlottable
        {
            get => isPlottable;
            set => isPlottable = value;
        }

        public double Intensity
        {
            get => intensity;
            set => intensity = value;
        }

        public Point3D Position
        {
            get => position;
            set => position = value;
        }

        public Point3D? Target
        {
            get => target;
            set => target = value;
        }

        /// <summary>
        /// See <see cref="T:QUAVIRA.Cad.Model.Entities.AttenuationType" />.
        /// </summary>
        public AttenuationType AttenuationType
        {
            get => attenuationType;
            set => attenuationType = value;
        }

        public bool UseAttenuationLimits
        {
            get => useAttenuationLimits;
            set => useAttenuationLimits = value;
        }

        public double AttenuationStartLimit
        {
            get => attenuationStartLimit;
            set => attenuationStartLimit = value;
        }

        public double AttenuationEndLimit
        {
            get => attenuationEndLimit;
            set => attenuationEndLimit = value;
        }

        /// <summary>
        /// Measured in radians.
        /// </summary>
        public double HotspotAngle
        {
            get => hotspotAngle;
            set => hotspotAngle = value;
        }

        /// <summary>
        /// Measured in radians.
        /// </summary>
        public double FalloffAngle
        {
            get => falloffAngle;
            set => falloffAngle = value;
        }

        /// <summary>
        /// Rejecting null keeps the shadow object always present, since every read, write and copy
        /// path dereferences it without a check.
        /// </summary>
        public ShadowParameters ShadowParameters
        {
            get => shadowParameters;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                shadowParameters = value;
            }
        }

        public string WebFile
        {
            get => webFile;
            set => webFile = value;
        }

        public PhysicalIntensityMethod PhysicalIntensityMethod
        {
            get => physicalIntensityMethod;
            set => physicalIntensityMethod = value;
        }

        public double PhysicalIntensity
        {
            get => physicalIntensity;
            set => physicalIntensity = value;
        }

        public double IlluminationDistance
        {
            get => illuminationDistance;
            set => illuminationDistance = value;
        }

        public LampColorType LampColorType
        {
            get => lampColorType;
            set => lampColorType = value;
        }

        public double LampColorTemperature
        {
            get => lampColorTemperature;
            set => lampColorTemperature = value;
        }

        public LampColorPreset LampColorPreset
        {
            get => lampColorPreset;
            set => lampColorPreset = value;
        }

        public Vector3D WebRotation
        {
            get => webRotation;
            set => webRotation = value;
        }

        public ColorRgb LampColor
        {
            get => lampColor;
            set => lampColor = value;
        }

        public GlyphDisplayType GlyphDisplayType
        {
            get => glyphDisplayType;
            set => glyphDisplayType = value;
        }

        /// <summary>
        /// See <see cref="P:QUAVIRA.Cad.Model.Entities.DxfEntity.EntityType" />.
        /// </summary>
        public override string EntityType => StringLookup.GetString(EntityTypeKey);
        /// <inheritdoc />
        public override string AcClass => StringLookup.GetString(AcClassKey);
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

        /// <summary>
        /// Double dispatch: passing this as a DxfLight selects the visitor's overload for this
        /// type.
        /// </summary>
        public override void Accept(IEntityVisitor visitor) => visitor.Visit(this);

        /// <summary>
        /// Registers the new clone with the context before copying fields, so any reference back to
        /// this light reached during CopyFrom resolves to the same clone instead of starting a
        /// second one; a light already cloned in this context is returned as is.
        /// </summary>
        public override IGraphCloneable Clone(CloneContext cloneContext)
        {
            DxfLight clone = (DxfLight)cloneContext.GetExistingClone(this);
            if (clone == null)
            {
                clone = new DxfLight();
                cloneContext.RegisterClone(this, clone);
                clone.CopyFrom(this, cloneContext);
            }
            return clone;
        }public override void CopyFrom(
        DxfHandledObject from,
        CloneContext cloneContext)
        {
            // Base state is copied first; the cast assumes the source is a light and throws
            // InvalidCastException otherwise.
            base.CopyFrom(from, cloneContext);
            DxfLight dxfLight = (DxfLight)from;
            version = dxfLight.version;
            name = dxfLight.name;
            lightType = dxfLight.lightType;
            isOn = dxfLight.isOn;
            lightColor = dxfLight.lightColor;
            IsPlottable = dxfLight.isPlottable;
            intensity = dxfLight.intensity;
            position = dxfLight.position;
            target = dxfLight.target;
            attenuationType = dxfLight.attenuationType;
            useAttenuationLimits = dxfLight.useAttenuationLimits;
            attenuationStartLimit = dxfLight.attenuationStartLimit;
            attenuationEndLimit = dxfLight.AttenuationEndLimit;
            hotspotAngle = dxfLight.hotspotAngle;
            falloffAngle = dxfLight.falloffAngle;
            // Copies into this object's own shadow settings rather than taking the source's
            // instance, so the two lights keep separate ShadowParameters objects.
            shadowParameters.CopyFrom(dxfLight.shadowParameters);
            webFile = dxfLight.webFile;
            physicalIntensityMethod = dxfLight.physicalIntensityMethod;
            physicalIntensity = dxfLight.physicalIntensity;
            illuminationDistance = dxfLight.illuminationDistance;
            lampColorType = dxfLight.lampColorType;
            lampColorTemperature = dxfLight.lampColorTemperature;
            lampColorPreset = dxfLight.lampColorPreset;
            webRotation = dxfLight.webRotation;
            lampColor = dxfLight.lampColor;
            glyphDisplayType = dxfLight.glyphDisplayType;
        }

        /// <summary>
        /// Lights contribute no wireframe geometry; both overloads return without drawing.
        /// </summary>
        public override void DrawInternal(
          DrawContext.Wireframe context,
          IWireframeGraphicsFactory graphicsFactory)
        {
        }

        public override void DrawInternal(
          DrawContext.Wireframe context,
          IWireframeGraphicsFactory2 graphicsFactory)
        {
        }

        /// <summary>
        /// Only models whose header version is Dxf21 or later can hold this entity.
        /// </summary>
        internal override bool IsAvailableFor(DxfModel dxfModel) => dxfModel.Header.AcadVersion >= DxfVersion.Dxf21;

        /// <summary>
        /// Reuses the class registered under the light's DXF name when present; otherwise it
        /// registers the class with the version, number and proxy flags given here, and later calls
        /// find that entry by the same name.
        /// </summary>
        internal override DxfClass GetOrAddClass(DxfModel dxfModel)
        {
            DxfClass dxfClass = dxfModel.Classes.GetClassWithDxfName(StringLookup.GetString(37867));
            if (dxfClass == null)
                dxfClass = dxfModel.Classes.AddClass(StringLookup.GetString(37845), StringLookup.GetString(37867), StringLookup.GetString(37851), DwgVersion.Dwg1032, 197, ProxyFlags.EraseAllowed | ProxyFlags.DisablesProxyWarningDialog);
            return dxfClass;
        }

        internal override void ReadDxfData(
          DxfReader reader,
          HandledObjectBuilder context)
        {
            // Reads until the next group code 0, which ends this entity's data.
            while (reader.CurrentToken.GroupCode != 0)
            {
                int code = reader.CurrentToken.GroupCode;
                // Codes other than 100 go to the common entity groups; any code those do not
                // handle is skipped one token at a time.
                if (code != 100)
                {
                    if (!ReadCommonGroup(reader, context))
                        reader.AdvanceToken();
                }
                else
                {
                    // A 100 code names a subclass: one marker string switches to the light's own
                    // groups, another to the entity subclass read through the builder, and any
                    // other marker is skipped.
                    string str = (string)reader.CurrentToken.Value;
                    if (!(str == StringLookup.GetString(37827)))
                    {
                        if (!(str == StringLookup.GetString(37833)))
                            reader.AdvanceToken();
                        else
                            reader.ReadSubEntity((EntityBuilder)context);
                    }
                    else
                        ReadLightSubclass(reader, context);
                }
            }
        }

        private void ReadLightSubclass(DxfReader reader, HandledObjectBuilder context)
        {
            // The current token must be the light's subclass marker; reading then continues past
            // it until TryMatchString reports that marker again.
            reader.ExpectString(AcClass);
            reader.AdvanceToken();
            while (!reader.TryMatchString(AcClass))
            {
                if (!ReadLightProperty(reader, context))
                    reader.AdvanceToken();
            }
        }

        /// <summary>
        /// Returns true after a light code is consumed, and the token is advanced here for every
        /// code listed in the switch. Other codes go to ReadCommonGroup, whose result is returned
        /// without advancing, so the caller skips the token when that returns false.
        /// </summary>
        private bool ReadLightProperty(DxfReader reader, HandledObjectBuilder context)
        {
            bool flag = false;
            int code = reader.CurrentToken.GroupCode;
            switch (code)
            {
                case 1:
                    name = (string)reader.CurrentToken.Value;
                    break;
                // Points arrive as separate X, Y and Z groups; each case rebuilds the point with
                // one new component and keeps the other two, so the groups may come in any order.
                case 10:
                    position = new Point3D((double)reader.CurrentToken.Value, position.Y, position.Z);
                    break;
                case 11:
                    // A missing target starts from the origin, so any one of codes 11, 21 or 31
                    // makes Target non-null; for example, a lone 21 of 5.0 gives a target of (0,
                    // 5, 0).
                    Point3D point3D1 = target.HasValue ? target.Value : Point3D.Zero;
                    target = new Point3D?(new Point3D((double)reader.CurrentToken.Value, point3D1.Y, point3D1.Z));
                    break;
                case 20:
                    position = new Point3D(position.X, (double)reader.CurrentToken.Value, position.Z);
                    break;
                case 21:
                    Point3D point3D2 = target.HasValue ? target.Value : Point3D.Zero;
                    target = new Point3D?(new Point3D(point3D2.X, (double)reader.CurrentToken.Value, point3D2.Z));
                    break;
                case 30:
                    position = new Point3D(position.X, position.Y, (double)reader.CurrentToken.Value);
                    break;
                case 31:
                    Point3D point3D3 = target.HasValue ? target.Value : Point3D.Zero;
                    target = new Point3D?(new Point3D(point3D3.X, point3D3.Y, (double)reader.CurrentToken.Value));
                    break;
                case 40:
                    intensity = (double)reader.CurrentToken.Value;
                    break;
                case 42:
                    AttenuationEndLimit = (double)reader.CurrentToken.Value;
                    break;
                case 41:
                    AttenuationStartLimit = (double)reader.CurrentToken.Value;
                    break;
                case 50:
                    // Text data stores degrees; for example, a hotspot of 45 becomes 45 × π/180 ≈
                    // 0.785 radians.
                    hotspotAngle = (Math.PI / 180) * (double)reader.CurrentToken.Value;
                    break;
                case 51:
                    falloffAngle = (Math.PI / 180) * (double)reader.CurrentToken.Value;
                    break;
                case 63:
                    // Code 63 gives an indexed color and 421 a packed RGB value; both write the
                    // same field, so whichever comes later in the stream wins.
                    lightColor = QUAVIRA.Cad.Model.Color.CreateFromColorIndex((short)reader.CurrentToken.Value);
                    break;
                case 70:
                    lightType = (LightType)(short)reader.CurrentToken.Value;
                    break;
                case 72:
                    attenuationType = (AttenuationType)(short)reader.CurrentToken.Value;
                    break;
                case 73:
                    // The value arrives as a short and is narrowed to a byte before becoming the
                    // enum.
                    shadowParameters.ShadowType = (LightShadowType)(byte)(short)reader.CurrentToken.Value;
                    break;
                case 90:
                    version = (int)reader.CurrentToken.Value;
                    break;
                case 91:
                    // The 32-bit value is narrowed to ushort, so sizes from 0 to 65535 are kept as
                    // read.
                    shadowParameters.ShadowMapSize = (ushort)(int)reader.CurrentToken.Value;
                    break;
                case 280:
                    shadowParameters.ShadowMapSoftness = (byte)reader.CurrentToken.Value;
                    break;
                case 290:
                    isOn = (bool)reader.CurrentToken.Value;
                    break;
                case 291:
                    isPlottable = (bool)reader.CurrentToken.Value;
                    break;
                case 292:
                    useAttenuationLimits = (bool)reader.CurrentToken.Value;
                    break;
                case 293:
                    shadowParameters.CastShadows = (bool)reader.CurrentToken.Value;
                    break;
                case 421:
                    lightColor = QUAVIRA.Cad.Model.Color.CreateFromRgb((int)reader.CurrentToken.Value);
                    break;
                default:
                    return ReadCommonGroup(reader, context);
            }
            if (!flag)
                reader.AdvanceToken();
            return true;
        }

        /// <summary>
        /// Base groups come first, then the subclass marker and the light's groups;
        /// ReadLightProperty matches by code, so it does not depend on the order of groups after
        /// the marker.
        /// </summary>
        internal override void WriteDxfData(DxfWriter writer)
        {
            base.WriteDxfData(writer);
            writer.WriteValue(100, AcClass);
            writer.WriteValue(90, Version);
            writer.WriteValue(1, name);
            writer.WriteValue(70, (short)lightType);
            writer.WriteValue(290, isOn);
            writer.WriteColorFull(63, lightColor, Colors.Default, true, true);
            writer.WriteValue(291, isPlottable);
            writer.WriteValue(40, intensity);
            writer.WritePoint3D(10, position);
            // Without a target, the position is written in the target slot so the file always has
            // both points; the extension record's code 76 tells a reader that the target was
            // absent.
            writer.WritePoint3D(11, target.GetValueOrDefault(position));
            writer.WriteValue(72, (short)attenuationType);
            writer.WriteValue(292, UseAttenuationLimits);
            writer.WriteValue(41, AttenuationStartLimit);
            writer.WriteValue(42, AttenuationEndLimit);
            // Radians are turned back into degrees for the file; the default falloff of about
            // 0.873 radians is written as 50.
            writer.WriteValue(50, (hotspotAngle * (180 / Math.PI)));
            writer.WriteValue(51, (falloffAngle * (180 / Math.PI)));
            writer.WriteValue(293, shadowParameters.CastShadows);
            writer.WriteValue(73, (short)shadowParameters.ShadowType);
            writer.WriteValue(91, (int)shadowParameters.ShadowMapSize);
            writer.WriteValue(280, shadowParameters.ShadowMapSoftness);
        }

        /// <summary>
        /// The binary record has no group codes, so every field must be read in exactly the order
        /// WriteDwgData writes it; adding or moving a field needs the same change in both methods.
        /// Angles are read as stored, in radians, with no conversion.
        /// </summary>
        internal override void ReadDwgData(DwgEntityReader reader, HandledObjectBuilder context)
        {
            base.ReadDwgData(reader, context);
            DwgBitReader stream = reader.CurrentStream;
            version = stream.ReadBitLong();
            name = stream.ReadString();
            lightType = (LightType)stream.ReadBitShort();
            isOn = stream.ReadBit();
            lightColor = stream.ReadColor();
            isPlottable = stream.ReadBit();
            intensity = stream.ReadBitDouble();
            position = stream.ReadPoint3D();
            // A binary record always carries a target point, so Target is non-null after this
            // call; code 76 of the extension record can clear it.
            target = new Point3D?(stream.ReadPoint3D());
            attenuationType = (AttenuationType)stream.ReadBitShort();
            useAttenuationLimits = stream.ReadBit();
            attenuationStartLimit = stream.ReadBitDouble();
            attenuationEndLimit = stream.ReadBitDouble();
            hotspotAngle = stream.ReadBitDouble();
            falloffAngle = stream.ReadBitDouble();
            shadowParameters.CastShadows = stream.ReadBit();
            shadowParameters.ShadowType = (LightShadowType)(byte)stream.ReadBitShort();
            // Read as a short and reinterpreted as ushort, so a size of 40000, written as the
            // short -25536, comes back as 40000.
            shadowParameters.ShadowMapSize = (ushort)stream.ReadBitShort();
            shadowParameters.ShadowMapSoftness = stream.ReadByte();
        }

        /// <summary>
        /// Mirrors ReadDwgData field for field; angles are written in radians, as held.
        /// </summary>
        internal override void WriteDwgData(
          DwgEntityWriter writer,
          bool writeEmbeddedObject)
        {
            base.WriteDwgData(writer, writeEmbeddedObject);
            DwgBitWriter recordWriter = writer.RecordWriter;
            recordWriter.WriteBitLong(Version);
            recordWriter.WriteString(Name);
            recordWriter.WriteBitShort((short)LightType);
            recordWriter.WriteBit(IsOn);
            recordWriter.WriteColor(LightColor);
            recordWriter.WriteBit(IsPlottable);
            recordWriter.WriteBitDouble(intensity);
            recordWriter.WriteBitPoint3D(Position);
            recordWriter.WriteBitPoint3D(target.GetValueOrDefault(Position));
            recordWriter.WriteBitShort((short)attenuationType);
            recordWriter.WriteBit(UseAttenuationLimits);
            recordWriter.WriteBitDouble(AttenuationStartLimit);
            recordWriter.WriteBitDouble(AttenuationEndLimit);
            recordWriter.WriteBitDouble(HotspotAngle);
            recordWriter.WriteBitDouble(FalloffAngle);
            recordWriter.WriteBit(ShadowParameters.CastShadows);
            // The shadow type is narrowed to a byte and widened to a short, matching the byte cast
            // on read.
            recordWriter.WriteBitShort((byte)ShadowParameters.ShadowType);
            recordWriter.WriteBitShort((short)ShadowParameters.ShadowMapSize);
            recordWriter.WriteByte(ShadowParameters.ShadowMapSoftness);
        }
        /// <summary>
        /// Loads the extended data.
        /// </summary>
        internal override void ReadExtensionData(
          DxfModel dxfModel,
          DxfReaderBase hostData)
        {
            // Runs after base handling. Nothing is changed when the light has no extension
            // dictionary or when the named entry is missing or is not an XRecord, which leaves
            // these fields at their defaults or earlier values.
            base.ReadExtensionData(dxfModel, hostData);
            if (ExtensionDictionary != null)
            {
                DxfXRecord valueByName = ExtensionDictionary.GetValueByName(StringLookup.GetString(37822)) as DxfXRecord;
                if (valueByName != null)
                {
                    foreach (DxfXRecordValue dxfXrecordValue in valueByName.Values)
                    {
                        // Values are matched by code, so their order in the record does not
                        // matter; a later value with the same code overwrites an earlier one, and
                        // unknown codes are ignored.
                        switch (dxfXrecordValue.Code)
                        {
                            case 40:
                                physicalIntensity = (double)dxfXrecordValue.Value;
                                break;
                            case 41:
                                illuminationDistance = (double)dxfXrecordValue.Value;
                                break;
                            case 42:
                                lampColorTemperature = (double)dxfXrecordValue.Value;
                                break;
                            case 43:
                                // Rotation and lamp color components arrive one per code and are
                                // rebuilt component by component, like points in the text reader.
                                webRotation = new Vector3D((double)dxfXrecordValue.Value, webRotation.Y, webRotation.Z);
                                continue;
                            case 44:
                                webRotation = new Vector3D(webRotation.X, (double)dxfXrecordValue.Value, webRotation.Z);
                                continue;
                            case 45:
                                webRotation = new Vector3D(webRotation.X, webRotation.Y, (double)dxfXrecordValue.Value);
                                continue;
                            case 46:
                                shadowParameters.ExtendedLightLength = (double)dxfXrecordValue.Value;
                                continue;
                            case 47:
                                shadowParameters.ExtendedLightWidth = (double)dxfXrecordValue.Value;
                                continue;
                            case 48:
                                shadowParameters.ExtendedLightRadius = (double)dxfXrecordValue.Value;
                                continue;
                            case 49:
                                lampColor = new ColorRgb((double)dxfXrecordValue.Value, lampColor.G, lampColor.B);
                                continue;
                            case 50:
                                lampColor = new ColorRgb(lampColor.R, (double)dxfXrecordValue.Value, lampColor.B);
                                continue;
                            case 51:
                                lampColor = new ColorRgb(lampColor.R, lampColor.G, (double)dxfXrecordValue.Value);
                                continue;
                            case 70:
                                physicalIntensityMethod = (PhysicalIntensityMethod)(short)dxfXrecordValue.Value;
                                continue;
                            case 71:
                                lampColorType = (LampColorType)(short)dxfXrecordValue.Value;
                                continue;
                            case 72:
                                lampColorPreset = (LampColorPreset)(short)dxfXrecordValue.Value;
                                continue;
                            case 73:
                                shadowParameters.ExtendedLightShape = (ExtendedLightShape)(short)dxfXrecordValue.Value;
                                continue;
                            case 74:
                                shadowParameters.ShadowSamples = (ushort)(short)dxfXrecordValue.Value;
                                continue;
                            case 75:
                                // Any nonzero short counts as visible.
                                shadowParameters.ShapeVisible = (short)dxfXrecordValue.Value != (short)0;
                                continue;
                            case 76:
                                // Zero means the light had no target, so Target is reset to null
                                // even if the point groups or the binary record supplied one; any
                                // nonzero value keeps the target already read.
                                if ((short)dxfXrecordValue.Value == (short)0)
                                {
                                    target = new Point3D?();
                                    continue;
                                }
                                continue;
                            case 77:
                                glyphDisplayType = (GlyphDisplayType)(short)dxfXrecordValue.Value;
                                continue;
                            case 290:
                                // Code 290 is written only when no web file is set and carries
                                // nothing to restore.
                                continue;
                            case 300:
                                webFile = (string)dxfXrecordValue.Value;
                                continue;
                            default:
                                continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the extension dictionary if needed, then fills the named XRecord from scratch;
        /// an existing record is cleared first so repeated writes do not pile up duplicate values.
        /// </summary>
        internal override void WriteExtensionData(DxfWriter2 target)
        {
            base.WriteExtensionData(target);
            if (ExtensionDictionary == null)
                ExtensionDictionary = new DxfDictionary();
            DxfXRecord dxfXrecord = ExtensionDictionary.GetValueByName(StringLookup.GetString(37791)) as DxfXRecord;
            if (dxfXrecord == null)
            {
                dxfXrecord = new DxfXRecord();
                ExtensionDictionary.Entries.Add(StringLookup.GetString(37791), dxfXrecord);
            }
            else
                dxfXrecord.Values.Clear();
            // Exactly one of code 300 with the web file name or code 290 with false is written,
            // depending on whether a non-empty web file is set.
            if (!string.IsNullOrEmpty(webFile))
                dxfXrecord.Values.Add(300, webFile);
            else
                dxfXrecord.Values.Add(290, false);
            dxfXrecord.Values.Add(70, (short)physicalIntensityMethod);
            dxfXrecord.Values.Add(40, physicalIntensity);
            dxfXrecord.Values.Add(41, illuminationDistance);
            dxfXrecord.Values.Add(71, (short)lampColorType);
            dxfXrecord.Values.Add(42, lampColorTemperature);
            dxfXrecord.Values.Add(72, (short)lampColorPreset);
            dxfXrecord.Values.Add(43, webRotation.X);
            dxfXrecord.Values.Add(44, webRotation.Y);
            dxfXrecord.Values.Add(45, webRotation.Z);
            dxfXrecord.Values.Add(73, (short)shadowParameters.ExtendedLightShape);
            dxfXrecord.Values.Add(46, shadowParameters.ExtendedLightLength);
            dxfXrecord.Values.Add(47, shadowParameters.ExtendedLightWidth);
            dxfXrecord.Values.Add(48, shadowParameters.ExtendedLightRadius);
            dxfXrecord.Values.Add(74, (short)shadowParameters.ShadowSamples);
            dxfXrecord.Values.Add(75, (short)(shadowParameters.ShapeVisible ? 1 : 0));
            // Records whether Target is set, since the main data always carries a target point;
            // ReadExtensionData turns 0 back into a null Target. this.target is needed because the
            // parameter named target hides the field.
            dxfXrecord.Values.Add(76, (short)(this.target.HasValue ? 1 : 0));
            dxfXrecord.Values.Add(49, lampColor.R);
            dxfXrecord.Values.Add(50, lampColor.G);
            dxfXrecord.Values.Add(51, lampColor.B);
            dxfXrecord.Values.Add(77, (short)glyphDisplayType);
        }
#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member
    }
}

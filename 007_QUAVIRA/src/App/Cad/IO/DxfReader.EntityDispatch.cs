/*
 * Reads the entity records of a DXF tag stream into model entities. ReadEntities walks the tags
 * and switches on the group 0 type name. Each type goes either to a dedicated Read* method or to
 * the builder path in CreateEntity and ReadEntityWithBuilder. Every reader shares one cursor,
 * tagReader, and one contract: it is entered on the tag that starts its record and returns on the
 * next group 0 tag. The TryRead*Group helpers return true once they have consumed and advanced
 * past a tag; on false the caller advances. Builders are collected in documentBuilder, layer names
 * not yet known are queued in layerNames, and unknown type names are counted in
 * unsupportedObjects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using QUAVIRA;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.InventorDrawing;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.IO;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO
{
    public partial class DxfReader : IDisposable
    {
        /// <summary>
        /// Fills the caller's list until the current tag equals stopCondition or the Sentinel
        /// value. Paper-space entities are diverted to paperSpaceEntities instead.
        /// </summary>
        private void ReadEntities(IList<DxfEntity> entities, GroupValue stopCondition)
        {
            while (tagReader != stopCondition && tagReader != GroupValue.Sentinel)
            {
                // Only a group 0 tag starts an entity, so any other tag between records is skipped
                // one at a time.
                if (tagReader.GroupCode != 0)
                {
                    AdvanceToken();
                    continue;
                }

                DxfEntity entity = null;
                // The name is uppercased with the invariant culture so matching ignores case in
                // every locale; the uppercased name is also used for the class lookup after the
                // switch.
                string entityName = ((string) tagReader.Value).ToUpper(CultureInfo.InvariantCulture);
                switch (entityName)
                {
                    case "3DFACE":
                        entity = new Dxf3DFace();
                        Read3DFace((Dxf3DFace) entity);
                        break;
                    case "3DSOLID":
                        entity = new Dxf3DSolid();
                        Read3DSolid((Dxf3DSolid) entity);
                        break;
                    case "ACAD_PROXY_ENTITY":
                        // Builder-based types are created by CreateEntity, which registers their
                        // builder and lets the entity read its own groups.
                        entity = CreateEntity<DxfProxyEntity>();
                        break;
                    case "ACAD_TABLE":
                        // TableData is created before ReadTable runs, so the reader has an object
                        // to fill.
                        var table = new DxfTable();
                        table.TableData = new TableEntity();
                        entity = table;
                        ReadTable(table);
                        break;
                    case "ARC":
                        entity = new DxfArc();
                        ReadArc((DxfArc) entity);
                        break;
                    case "ATTDEF":
                        entity = new DxfAttributeDefinition();
                        ReadAttributeDefinition((DxfAttributeDefinition) entity);
                        break;
                    case "BODY":
                        entity = new DxfBody();
                        ReadBody((DxfBody) entity);
                        break;
                    case "CIRCLE":
                        entity = new DxfCircle();
                        ReadCircle((DxfCircle) entity);
                        break;
                    case "DGNUNDERLAY":
                        entity = CreateEntity<DxfUnderlayReference.Dgn>();
                        break;
                    case "DIMENSION":
                        // ReadDimension and ReadPolyline construct the entity themselves and
                        // return it.
                        entity = ReadDimension();
                        break;
                    case "DWFUNDERLAY":
                        entity = CreateEntity<DxfUnderlayReference.Dwf>();
                        break;
                    case "ELLIPSE":
                        entity = new DxfEllipse();
                        ReadEllipse((DxfEllipse) entity);
                        break;
                    case "EXTRUDEDSURFACE":
                        entity = CreateEntity<DxfSurface.Extruded>();
                        break;
                    case "HATCH":
                        var hatch = new DxfHatch();
                        entity = hatch;
                        ReadHatch(hatch);
                        break;
                    case "HELIX":
                        entity = CreateEntity<DxfHelix>();
                        break;
                    case "IMAGE":
                        entity = new DxfImage();
                        ReadRasterImage((DxfRasterImage) entity);
                        break;
                    case "INSERT":
                        entity = new DxfInsert();
                        ReadInsert((DxfInsert) entity);
                        break;
                    case "LEADER":
                        // DxfLeader and DxfTolerance are the only types here whose constructors
                        // take the model.
                        entity = new DxfLeader(model);
                        ReadLeader((DxfLeader) entity);
                        break;
                    case "LIGHT":
                        entity = CreateEntity<DxfLight>();
                        break;
                    case "LINE":
                        entity = new DxfLine();
                        ReadLine((DxfLine) entity);
                        break;
                    case "LOFTEDSURFACE":
                        entity = CreateEntity<DxfSurface.Lofted>();
                        break;
                    case "LWPOLYLINE":
                        entity = new DxfLwPolyline();
                        ReadLwPolyline((DxfLwPolyline) entity);
                        break;
                    case "MESH":
                        entity = CreateEntity<DxfMesh>();
                        break;
                    case "MULTILEADER":
                        // Same route as CreateEntity, but with an instance built here.
                        entity = ReadEntityWithBuilder(new DxfMLeader());
                        break;
                    case "MLINE":
                        entity = new DxfMLine();
                        ReadMLine((DxfMLine) entity);
                        break;
                    case "OLE2FRAME":
                        var ole = new DxfOle();
                        entity = ole;
                        ReadOle(ole);
                        break;
                    case "PDFUNDERLAY":
                        entity = CreateEntity<DxfUnderlayReference.Pdf>();
                        break;
                    case "PLANESURFACE":
                        entity = CreateEntity<DxfSurface.Plane>();
                        break;
                    case "POINT":
                        entity = new DxfPoint();
                        ReadPoint((DxfPoint) entity);
                        break;
                    case "POLYLINE":
                        entity = ReadPolyline();
                        break;
                    case "RAY":
                        entity = new DxfRay();
                        ReadRay((DxfRay) entity);
                        break;
                    case "REGION":
                        entity = new DxfRegion();
                        ReadRegion((DxfRegion) entity);
                        break;
                    case "REVOLVEDSURFACE":
                        entity = CreateEntity<DxfSurface.Revolved>();
                        break;
                    case "SHAPE":
                        entity = new DxfShape();
                        ReadShape((DxfShape) entity);
                        break;
                    case "SOLID":
                        entity = new DxfSolid();
                        ReadSolid((DxfSolid) entity);
                        break;
                    case "SPLINE":
                        entity = CreateEntity<DxfSpline>();
                        break;
                    case "SURFACE":
                        entity = CreateEntity<DxfSurface>();
                        break;
                    case "SWEPTSURFACE":
                        entity = CreateEntity<DxfSurface.Swept>();
                        break;
                    case "TEXT":
                        entity = new DxfText();
                        ReadText((DxfText) entity);
                        break;
                    case "TOLERANCE":
                        entity = new DxfTolerance(model);
                        ReadTolerance((DxfTolerance) entity);
                        break;
                    case "VIEWPORT":
                        var viewport = new DxfViewport();
                        // The header's QuickSetup flag selects which of the two viewport readers
                        // parses the record.
                        if (model.Header.QuickSetup)
                            ReadViewportBlocks(viewport);
                        else
                            ReadViewportEntity(viewport);
                        // The viewport is never assigned to entity, so the shared layer default
                        // and list placement below skip it; its zero-layer default is set here
                        // instead.
                        if (viewport.Layer == null)
                            viewport.Layer = model.ZeroLayer;
                        break;
                    case "WIPEOUT":
                        var wipeout = new DxfWipeout();
                        entity = wipeout;
                        ReadRasterImage(wipeout);
                        // Remove repeated boundary vertices.
                        while (wipeout.BoundaryVertices.Count > 1 && 
                            wipeout.BoundaryVertices[0] == wipeout.BoundaryVertices[wipeout.BoundaryVertices.Count - 1])
                        {
                            wipeout.BoundaryVertices.RemoveAt(wipeout.BoundaryVertices.Count - 1);
                        }
                        break;
                    case "XLINE":
                        entity = new DxfXLine();
                        ReadXLine((DxfXLine) entity);
                        break;
                    default:
                        // These names come from StringLookup at run time, so they cannot be switch
                        // cases and are tested in sequence. Each one maps to an existing reader or
                        // entity type.
                        if (entityName == StringLookup.GetString(70843))
                        {
                            entity = ReadArcDimension();
                        }
                        else if (entityName == StringLookup.GetString(70763))
                        {
                            entity = new DxfLine();
                            ReadLine((DxfLine) entity);
                        }
                        else if (entityName == StringLookup.GetString(70815))
                        {
                            entity = CreateEntity<DxfSection>();
                        }
                        else if (entityName == StringLookup.GetString(70938))
                        {
                            entity = new DxfSolid();
                            ReadSolid((DxfSolid) entity);
                        }
                        else if (entityName == StringLookup.GetString(70920))
                        {
                            entity = new DxfMText();
                            ReadMText((DxfMText) entity);
                        }
                        else if (entityName == StringLookup.GetString(68696))
                        {
                            var idBlockReference = new DxfIDBlockReference();
                            entity = idBlockReference;
                            ReadInventorBlockReference(idBlockReference);
                        }
                        else
                        {
                            // Unknown types are counted under the raw, un-uppercased name, so
                            // names that differ only in case are counted apart. The record is then
                            // skipped.
                            CountUnsupportedObject((string) tagReader.Value);
                            ReadUnknownEntity();
                        }
                        break;
                }
                // A null entity means the record was skipped or handled in its own case.
                if (entity != null)
                {
                    // An entity whose group 8 name was not yet in model.Layers still has a null
                    // layer. It gets the zero layer here, and its pair stays queued in layerNames.
                    if (entity.Layer == null)
                        entity.Layer = model.ZeroLayer;
                    if (entity.PaperSpace)
                        paperSpaceEntities.Add(entity);
                    else
                        entities.Add(entity);
                    // The class is looked up by the uppercased type name.
                    entity.Class = model.Classes.GetClassWithDxfName(entityName);
                }
            }
        }

        /// <summary>
        /// The new() constraint lets any entity type with a parameterless constructor use the
        /// generic builder path.
        /// </summary>
        private DxfEntity CreateEntity<T>() where T : DxfEntity, new()
        {
            var entity = new T();
            return ReadEntityWithBuilder(entity);
        }

        private DxfEntity ReadEntityWithBuilder(DxfEntity entity)
        {
            // The builder created for the DXF format is cast to EntityBuilder; any other builder
            // type makes this cast throw.
            var entityBuilder = (EntityBuilder)entity.CreateBuilder(FileFormat.Dxf);
            documentBuilder.EntityBuilders.Add(entityBuilder);
            
            // The cursor is still on the group 0 type name, so it is advanced first and ReadDxf
            // starts on the entity's first property tag.
            AdvanceToken();
            entity.ReadDxf(this, entityBuilder);

            return entity;
        }

        /// <summary>
        /// The first sighting of a name creates its record and every sighting adds one, so three
        /// unknown records of one type give Count 3.
        /// </summary>
        private void CountUnsupportedObject(string name)
        {
            UnsupportedObject unsupportedObj;
            if (!unsupportedObjects.TryGetValue(name, out unsupportedObj))
            {
                unsupportedObj = new UnsupportedObject(name);
                unsupportedObjects[name] = unsupportedObj;
            }
            unsupportedObj.Count++;
        }

        /// <summary>
        /// Advances reader past an unrecognized entity, reading the common
        /// entity properties where the "AcDbEntity" subclass marker is found.
        /// </summary>
        private void ReadUnknownEntity()
        {
            // A placeholder entity receives whatever common groups the skipped record carries.
            EntityBuilder entityBuilder = new EntityBuilder(new DxfUnknownEntity());
            AdvanceToken();
            
            // The loop ends at the next group 0 tag, which ReadEntities then dispatches.
            while (tagReader.GroupCode != 0)
            {
                // Subclass markers other than AcDbEntity are skipped as single tags; only
                // AcDbEntity opens the common-property reader.
                if (tagReader.GroupCode == 100)
                {
                    if ((string)tagReader.Value == DxfSubclassMarker.AcDbEntity)
                        ReadSubEntity(entityBuilder);
                    else
                        AdvanceToken();
                }
                else if (!TryReadCommonGroup(entityBuilder))
                    AdvanceToken();
            }
            // The placeholder's builder is handed to RegisterBuilder only after the whole record
            // is consumed.
            RegisterBuilder(entityBuilder);
        }

        /// <summary>
        /// Checks the current tag against the AcDbEntity marker, advances past it, then consumes
        /// tags until TryMatchString reports a match. Each tag is either taken by
        /// TryReadCommonGroup or skipped.
        /// </summary>
        internal void ReadSubEntity(EntityBuilder entityBuilder)
        {
            ExpectString(DxfSubclassMarker.AcDbEntity);
            AdvanceToken();
            while (!TryMatchString(DxfSubclassMarker.AcDbEntity))
            {
                if (!TryReadCommonGroup(entityBuilder))
                    AdvanceToken();
            }
        }

        /// <summary>
        /// Writes common entity groups directly onto the entity. Unhandled codes go to the entity's
        /// TryReadDxfGroup, and its result is returned without advancing here. Handled codes
        /// advance one tag and return true.
        /// </summary>
        internal bool TryReadCommonGroup(EntityBuilder entityBuilder)
        {
            // The binder wraps the entity so that AssignPlotStyle can be passed as the callback
            // for the plot-style handle.
            DxfReader.EntityPropertyBinder lineHandler = new DxfReader.EntityPropertyBinder();
            lineHandler.Entity = entityBuilder.Entity;

            switch (tagReader.GroupCode)
            {
                case 8:
                    string layerName = (string) tagReader.Value;
                    DxfLayer layer;

                    // A known layer is bound at once; an unknown name is queued with its entity in
                    // layerNames.
                    if (model.Layers.TryGetValue(layerName, out layer))
                        lineHandler.Entity.Layer = layer;
                    else
                    {
                        // Add to pending list of entities where the layer has yet to be set.
                        layerNames.Add(
                            new Pair<DxfEntity, string>(lineHandler.Entity, layerName));
                    }
                    break;
                case 5:
                    string handleString = (string) tagReader.Value;
                    // The builder is handed to documentBuilder.AddEntityBuilder only once the
                    // entity's handle has been set.
                    lineHandler.Entity.SetHandle(handleString);
                    documentBuilder.AddEntityBuilder(entityBuilder);
                    break;
                case 6:
                    entityBuilder.LineTypeName = (string) tagReader.Value;
                    break;
                case 48:
                    lineHandler.Entity.LineTypeScale = (double) tagReader.Value;
                    break;
                case 60:
                    // Only the value 1 hides the entity; any other value, such as 0, leaves it
                    // visible.
                    lineHandler.Entity.Visible = ((short) tagReader.Value != 1);
                    break;
                case 62:
                    short colorIndex = (short) tagReader.Value;
                    // Groups 62 and 420 both set the color, so whichever comes later in the record
                    // wins. An RGB tag after an index tag replaces it.
                    lineHandler.Entity.SetColor(EntityColor.CreateFromColorIndex(colorIndex));
                    break;
                case 67:
                    // The value 1 sets the paper-space flag; other values leave it as it was and
                    // never clear it.
                    if ((short) tagReader.Value == 1)
                        lineHandler.Entity.PaperSpace = true;
                    break;
                case 370:
                    lineHandler.Entity.LineWeight = tagReader.ShortValue;
                    break;
                case 420:
                    int rgb = (int) tagReader.Value;
                    lineHandler.Entity.SetColor(EntityColor.CreateFromRgb(rgb));
                    break;
                case 430:
                    entityBuilder.ColorName = (string) tagReader.Value;
                    break;
                case 440:
                    // The int is cast to uint, so in the default unchecked context a negative
                    // value such as -1 becomes 0xFFFFFFFF.
                    lineHandler.Entity.Transparency = new Transparency((uint) (int) tagReader.Value);
                    break;
                case 390:
                    ReadObjectHandle(lineHandler.AssignPlotStyle);
                    break;
                case 347:
                    entityBuilder.MaterialHandle = (ulong) tagReader.Value;
                    break;
                // Groups 92 and 310 are consumed and discarded.
                case 92:
                case 310:
                    break;
                default:
                    return lineHandler.Entity.TryReadDxfGroup(this, entityBuilder);
            }
            AdvanceToken();
            return true;
        }

        /// <summary>
        /// Handles the same common groups as TryReadCommonGroup but stores them in a
        /// CommonEntityData record. It also takes the group 102 extension dictionary, the owner
        /// handle (330) and extended data (1001). Unhandled codes return false without advancing.
        /// </summary>
        private bool TryReadGroupWithData(EntityBuilder entityBuilder, CommonEntityData lineHandler)
        {
            bool nextGroupCodeValue = true;

            switch (tagReader.GroupCode)
            {
                case 8:
                    // The layer name is kept as text here rather than resolved against
                    // model.Layers.
                    lineHandler.LayerName = (string)tagReader.Value;
                    break;
                case 6:
                    lineHandler.LinetypeName = (string) tagReader.Value;
                    break;
                case 48:
                    lineHandler.LinetypeScale = (double) tagReader.Value;
                    break;
                case 60:
                    lineHandler.IsVisible = ((short) tagReader.Value != 1);
                    break;
                case 62:
                    short colorIndex = (short) tagReader.Value;
                    lineHandler.Color = EntityColor.CreateFromColorIndex(colorIndex);
                    break;
                case 67:
                    if ((short) tagReader.Value == 1)
                        lineHandler.PaperSpace = true;
                    break;
                case 370:
                    lineHandler.LineWeight = tagReader.ShortValue;
                    break;
                case 420:
                    int rgb = (int) tagReader.Value;
                    lineHandler.Color = EntityColor.CreateFromRgb(rgb);
                    break;
                case 430:
                    entityBuilder.ColorName = (string) tagReader.Value;
                    break;
                case 440:
                    lineHandler.Transparency = new Transparency((uint) (int) tagReader.Value);
                    break;
                case 390:
                    entityBuilder.PlotStyleHandle = (ulong) tagReader.Value;
                    break;
                case 347:
                    entityBuilder.MaterialHandle = (ulong) tagReader.Value;
                    break;
                case 5:
                    // The handle string is parsed into a number with DxfHandledObject.Parse.
                    ulong handle = DxfHandledObject.Parse((string) tagReader.Value);
                    lineHandler.Handle = handle;
                    break;
                case 102:
                    DxfHandledObject.ReadExtensionDictionary(this, entityBuilder);
                    break;
                case 330:
                    entityBuilder.OwnerHandle = (ulong) tagReader.Value;
                    break;
                case 1001:
                    string appIdName = (string) tagReader.Value;
                    DxfAppId appId = null;
                    // TryGetValue leaves appId null when the application name is not registered,
                    // and the extended data is still kept.
                    model.AppIds.TryGetValue(appIdName, out appId);
                    DxfExtendedData extData = new DxfExtendedData(appId,
                        DxfExtendedData.ValueCollection.Read(entityBuilder, this));
                    lineHandler.ExtendedData.Add(extData);
                    // ValueCollection.Read has already moved past the data, so advancing again
                    // would lose the first tag after it.
                    nextGroupCodeValue = false; // Already advanced.
                    break;
                case 92:
                case 310:
                    break;
                default:
                    return false;
            }
            if (nextGroupCodeValue)
                AdvanceToken();
            return true;
        }

        /// <summary>
        /// Throws a plain Exception whose message holds the expected and the actual group code.
        /// Neither this method nor the Expect* helpers below advance the cursor.
        /// </summary>
        private void ExpectGroupCode(int code)
        {
            if (tagReader.GroupCode != code)
            {
                throw new Exception(StringLookup.GetString(68623) + code.ToString() +
                    StringLookup.GetString(69107) + tagReader.GroupCode.ToString() + StringLookup.GetString(69098));
            }
        }
        
        private byte ExpectByte(int code)
        {
            ExpectGroupCode(code);
            // Unboxing needs the exact boxed type, so a value read as another type throws
            // InvalidCastException even when the group code matches.
            return (byte) tagReader.Value;
        }

        private bool ExpectBool(int code)
        {
            ExpectGroupCode(code);
            return (bool) tagReader.Value;
        }
        
        private string ExpectString(int code)
        {
            ExpectGroupCode(code);
            return (string) tagReader.Value;
        }

        private short ExpectShort(int code)
        {
            ExpectGroupCode(code);
            return (short) tagReader.Value;
        }

        private double ExpectDouble(int code)
        {
            ExpectGroupCode(code);
            return (double) tagReader.Value;
        }
        
        private int ExpectInt(int code)
        {
            ExpectGroupCode(code);
            return (int) tagReader.Value;
        }

        private ulong ExpectUInt64(int code)
        {
            ExpectGroupCode(code);
            return (ulong) tagReader.Value;
        }

        /// <summary>
        /// Same check and cast as ExpectUInt64.
        /// </summary>
        private ulong ExpectObjectHandle(int code)
        {
            ExpectGroupCode(code);
            return (ulong) tagReader.Value;
        }

        /// <summary>
        /// Adds a warning to messages with the group code, its value and context.Location. It does
        /// not advance, so the caller still has to skip the tag.
        /// </summary>
        private void ReportUnexpectedGroupCode()
        {
            var message = new DxfMessage(DxfStatus.DxfDiscardedUnexpectedGroupCode, Severity.Warning,
                Strings.DxfUnexpectedGroupCode, tagReader.GroupCode);
            message.Parameters.Add(Strings.DxfUnexpectedGroupCodeValue, tagReader.Value);
            message.Parameters.Add(Strings.DxfFileLineNumber, context.Location);
            messages.Add(message);
        }
        
        private void ReadPoint(DxfPoint entity)
        {
            // The point's builder is added to documentBuilder before any group is read.
            var pointBuilder = new EntityBuilder(entity);
            documentBuilder.EntityBuilders.Add(pointBuilder);
            
            AdvanceToken();
            while (tagReader.GroupCode != 0)
            {
                if (tagReader.GroupCode == 100)
                {
                    string subclassMarker = (string) tagReader.Value;
                    // The AcDbPoint marker opens the point-group reader and AcDbEntity opens the
                    // common reader; any other marker is skipped.
                    if (subclassMarker == DxfSubclassMarker.AcDbPoint)
                        ReadPointSubclassData(pointBuilder, entity);
                    else if (subclassMarker == DxfSubclassMarker.AcDbEntity)
                        ReadSubEntity(pointBuilder);
                    else
                        AdvanceToken();
                }
                else if (!TryReadPointGroup(pointBuilder, entity))
                {
                    AdvanceToken();
                }
            }
        }
        
        /// <summary>
        /// Reads point groups after the AcDbPoint marker until TryMatchString matches the same
        /// marker.
        /// </summary>
        private void ReadPointSubclassData(EntityBuilder pointBuilder, DxfPoint point)
        {
            ExpectString(DxfSubclassMarker.AcDbPoint);
            AdvanceToken();
            
            while (!TryMatchString(DxfSubclassMarker.AcDbPoint))
            {
                if (!TryReadPointGroup(pointBuilder, point))
                    AdvanceToken();
            }
        }

        /// <summary>
        /// Each coordinate arrives in its own tag (10/20/30, 210/220/230), so the vector is copied,
        /// one component is set, and it is written back. Codes not handled here fall through to
        /// TryReadCommonGroup.
        /// </summary>
        private bool TryReadPointGroup(EntityBuilder pointBuilder, DxfPoint point)
        {
            switch (tagReader.GroupCode)
            {
                case 10:
                    var position = point.Position;
                    position.X = (double) tagReader.Value;
                    point.Position = position;
                    break;
                case 20:
                    position = point.Position;
                    position.Y = (double) tagReader.Value;
                    point.Position = position;
                    break;
                case 30:
                    position = point.Position;
                    position.Z = (double) tagReader.Value;
                    point.Position = position;
                    break;
                case 39:
                    point.Thickness = (double) tagReader.Value;
                    break;
                case 50:
                    // The angle is stored in degrees and converted to radians, so 90 becomes π/2 ≈
                    // 1.5708.
                    point.XAxisAngle = (double) tagReader.Value*(System.Math.PI/180.0);
                    break;
                case 210:
                    var extrusionDirection = point.ZAxis;
                    extrusionDirection.X = (double) tagReader.Value;
                    point.ZAxis = extrusionDirection;
                    break;
                case 220:
                    extrusionDirection = point.ZAxis;
                    extrusionDirection.Y = (double) tagReader.Value;
                    point.ZAxis = extrusionDirection;
                    break;
                case 230:
                    extrusionDirection = point.ZAxis;
                    extrusionDirection.Z = (double) tagReader.Value;
                    point.ZAxis = extrusionDirection;
                    break;
                default:
                    return TryReadCommonGroup(pointBuilder);
            }
            AdvanceToken();
            return true;
        }

        private void ReadLeader(DxfLeader entity)
        {
            // Leader tags are applied through a LeaderBuilder, which is added to documentBuilder
            // only after the whole record is read.
            var entityBuilder = new LeaderBuilder(entity);
            AdvanceToken();

            while (tagReader.GroupCode != 0)
            {
                // ApplyLeaderTag follows the TryRead contract: on false the tag is skipped here.
                if (!ApplyLeaderTag(entityBuilder, entity))
                    AdvanceToken();
            }
            
            // The origin is taken from the first vertex, so at least one vertex must have been
            // read.
            entity.Origin = entity.Vertices[0];
            documentBuilder.EntityBuilders.Add(entityBuilder);
        }
    }
}

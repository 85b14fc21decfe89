/*
 * Reads polyline-family, block-reference, dimension, construction-line, multiline and
 * modeler-geometry entities from a DXF tag stream into model objects. All of them share the
 * tagReader cursor and documentBuilder. Each reader steps past its group-0 tag and loops until the
 * next group 0, or until TryMatchString succeeds in a subclass section. Inside the loop it hands
 * every tag to a per-entity code method. That method consumes the tag and returns true, or falls
 * back to TryReadCommonGroup or TryReadGroupWithData, and the loop advances itself when the result
 * is false. Layer, linetype, style and block references are collected as name or handle pairs
 * rather than resolved. Polyline and dimension readers buffer header data first, build the
 * concrete object afterwards, then consume the vertex, attribute and sequence-end records that
 * follow.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;
using Char = System.Char;
using Double = System.Double;
using Int16 = System.Int16;
using Int32 = System.Int32;
using String = System.String;

namespace QUAVIRA.Cad.IO
{
    public partial class DxfReader : IDisposable
    {
        /// <summary>
        /// Fills a modeler-geometry object and accumulates its text payload into the caller-owned
        /// acisText. ExpectString checks the opening marker string and AdvanceToken steps past it.
        /// Tags are then handled until TryMatchString accepts that same looked-up marker.
        /// </summary>
        internal void ReadModelerGeometry(EntityBuilder aBuilder, DxfModelerGeometry dxfObject, StringBuilder acisText)
        {
            ExpectString(StringLookup.GetString(80141));
            AdvanceToken();

            while (!TryMatchString(StringLookup.GetString(80141)))
            {
                if (!ReadModelerGeometryCode(aBuilder, dxfObject, acisText))
                    AdvanceToken();
            }
        }

        /// <summary>
        /// Handles one tag of the modeler section and returns true after advancing; unknown codes
        /// go to TryReadCommonGroup. Which codes carry data depends on documentBuilder.Version. The
        /// Guid (code 2) is read only above Dxf24, while text (codes 1 and 3) and the format
        /// version (code 70) are read only below Dxf27. For a Dxf27 file a code-1 tag still lands
        /// in its case and is consumed, but its text is dropped.
        /// </summary>
        private bool ReadModelerGeometryCode(EntityBuilder aBuilder, DxfModelerGeometry modeler, StringBuilder acisText)
        {
            switch (tagReader.GroupCode)
            {
                case 2:
                    if (documentBuilder.Version > DxfVersion.Dxf24)
                        modeler.Guid = new Guid((String) tagReader.Value);
                    break;
                case 1:
                    // Both text codes pass through DxfModelerGeometry.Decrypt, but only code 1
                    // appends the looked-up separator string after its text. Consecutive code-3
                    // pieces are therefore concatenated with nothing between them.
                    if (documentBuilder.Version < DxfVersion.Dxf27)
                        acisText.Append(DxfModelerGeometry.Decrypt((String) tagReader.Value)).Append(StringLookup.GetString(80633));
                    break;
                case 3:
                    if (documentBuilder.Version < DxfVersion.Dxf27)
                        acisText.Append(DxfModelerGeometry.Decrypt((String) tagReader.Value));
                    break;
                case 70:
                    if (documentBuilder.Version < DxfVersion.Dxf27)
                        modeler.AcisFormatIntegrationVersion = tagReader.ShortValue;
                    break;
                default:
                    return TryReadCommonGroup(aBuilder);
            }

            // Reached for every listed code, including the version-skipped ones, so the tag is
            // consumed even when its value is ignored.
            AdvanceToken();
            return true;
        }

        /// <summary>
        /// Reads a construction-line entity until the next group 0, which is left current for the
        /// caller.
        /// </summary>
        private void ReadXLine(DxfXLine entity)
        {
            EntityBuilder builder = new EntityBuilder(entity);
            // The builder is listed before any tag is read; the tags below then fill the same
            // entity object in place.
            documentBuilder.EntityBuilders.Add(builder);

            AdvanceToken();
            
            while (tagReader.GroupCode != 0)
            {
                if (!ReadXLineCode(builder, entity))
                    AdvanceToken();
            }
        }

        /// <summary>
        /// Codes 10/20/30 set StartPoint X/Y/Z and 11/21/31 set Direction X/Y/Z. This follows the
        /// DXF rule that the units digit picks the point and the tens digit the axis. Each
        /// coordinate goes through a local copy because Point3D is a value type (it is used as
        /// Point3D? below). Assigning to entity.StartPoint.X directly would not compile, and the
        /// copy keeps the other two coordinates intact.
        /// </summary>
        private bool ReadXLineCode(EntityBuilder aBuilder, DxfXLine entity)
        {
            switch (tagReader.GroupCode)
            {
                case 10:
                    Point3D point = entity.StartPoint;
                    point.X = (double) tagReader.Value;
                    entity.StartPoint = point;
                    break;
                case 20:
                    point = entity.StartPoint;
                    point.Y = (double) tagReader.Value;
                    entity.StartPoint = point;
                    break;
                case 30:
                    point = entity.StartPoint;
                    point.Z = (double) tagReader.Value;
                    entity.StartPoint = point;
                    break;
                case 11:
                    Vector3D vector = entity.Direction;
                    vector.X = (double) tagReader.Value;
                    entity.Direction = vector;
                    break;
                case 21:
                    vector = entity.Direction;
                    vector.Y = (double) tagReader.Value;
                    entity.Direction = vector;
                    break;
                case 31:
                    vector = entity.Direction;
                    vector.Z = (double) tagReader.Value;
                    entity.Direction = vector;
                    break;
                default:
                    return TryReadCommonGroup(aBuilder);
            }

            AdvanceToken();
            return true;
        }

        /// <summary>
        /// Reads a multiline entity. segment and element are the segment and element currently
        /// being filled. They live here and are passed by ref, so they survive across the one-tag
        /// calls to ReadMLineCode. Both start null, so a segment must be opened before any
        /// per-segment code arrives.
        /// </summary>
        private void ReadMLine(DxfMLine entity)
        {
            EntityBuilder builder = new EntityBuilder(entity);
            documentBuilder.EntityBuilders.Add(builder);

            AdvanceToken();

            DxfMLine.Segment segment = null;
            DxfMLine.Segment.Element element = null;
            while (tagReader.GroupCode != 0)
            {
                if (!ReadMLineCode(builder, entity, ref segment, ref element))
                    AdvanceToken();
            }
        }

        /// <summary>
        /// Top-level codes fill the entity directly. Code 11 opens a new segment and clears
        /// element; codes 21 to 33 fill the open segment's position, direction and miter direction.
        /// Code 74 opens an element in the open segment, and codes 41/42 append to the open
        /// element. For example, the sequence 11, 21, 31, 74, 41, 41, 74, 41 yields one segment
        /// with two elements holding two parameters and one parameter.
        /// </summary>
        private bool ReadMLineCode(EntityBuilder aBuilder, DxfMLine entity, ref DxfMLine.Segment segment, ref DxfMLine.Segment.Element element)
        {
            switch (tagReader.GroupCode)
            {
                case 340:
                    // The style is recorded as an (entity, handle) pair in mLineStyleHandles
                    // instead of being looked up here.
                    ulong styleId = (ulong) tagReader.Value;
                    mLineStyleHandles.Add(new Pair<DxfMLine, ulong>(entity, styleId));
                    break;
                case 40:
                    entity.ScaleFactor = (double) tagReader.Value;
                    break;
                case 70:
                    entity.Alignment = (MLineAlignment) tagReader.ShortValue;
                    break;
                case 71:
                    // UShortValue is narrowed to short before the enum cast in the default
                    // unchecked context, so 65535 keeps its bit pattern as -1.
                    entity.Flags = (MLineFlags) (short) tagReader.UShortValue;
                    break;
                case 10:
                    Point3D point = entity.StartPoint;
                    point.X = (double) tagReader.Value;
                    entity.StartPoint = point;
                    break;
                case 20:
                    point = entity.StartPoint;
                    point.Y = (double) tagReader.Value;
                    entity.StartPoint = point;
                    break;
                case 30:
                    point = entity.StartPoint;
                    point.Z = (double) tagReader.Value;
                    entity.StartPoint = point;
                    break;
                case 210:
                    Vector3D vector = entity.ZAxis;
                    vector.X = (double) tagReader.Value;
                    entity.ZAxis = vector;
                    break;
                case 220:
                    vector = entity.ZAxis;
                    vector.Y = (double) tagReader.Value;
                    entity.ZAxis = vector;
                    break;
                case 230:
                    vector = entity.ZAxis;
                    vector.Z = (double) tagReader.Value;
                    entity.ZAxis = vector;
                    break;
                case 11:
                    // Each code 11 creates a segment whose Position X arrives on this same tag.
                    // Resetting element ensures codes 41/42 cannot land in an element of the
                    // previous segment.
                    segment = new DxfMLine.Segment();
                    element = null;
                    entity.Segments.Add(segment);

                    point = segment.Position;
                    point.X = (double) tagReader.Value;
                    segment.Position = point;
                    break;
                case 21:
                    point = segment.Position;
                    point.Y = (double) tagReader.Value;
                    segment.Position = point;
                    break;
                case 31:
                    point = segment.Position;
                    point.Z = (double) tagReader.Value;
                    segment.Position = point;
                    break;
                case 12:
                    vector = segment.Direction;
                    vector.X = (double) tagReader.Value;
                    segment.Direction = vector;
                    break;
                case 22:
                    vector = segment.Direction;
                    vector.Y = (double) tagReader.Value;
                    segment.Direction = vector;
                    break;
                case 32:
                    vector = segment.Direction;
                    vector.Z = (double) tagReader.Value;
                    segment.Direction = vector;
                    break;
                case 13:
                    vector = segment.MiterDirection;
                    vector.X = (double) tagReader.Value;
                    segment.MiterDirection = vector;
                    break;
                case 23:
                    vector = segment.MiterDirection;
                    vector.Y = (double) tagReader.Value;
                    segment.MiterDirection = vector;
                    break;
                case 33:
                    vector = segment.MiterDirection;
                    vector.Z = (double) tagReader.Value;
                    segment.MiterDirection = vector;
                    break;
                case 74:
                    // Only the occurrence of code 74 matters; its own value is not stored.
                    element = new DxfMLine.Segment.Element();
                    segment.Elements.Add(element);
                    break;
                case 41:
                    element.Parameters.Add((double) tagReader.Value);
                    break;
                case 42:
                    element.AreaFillParameters.Add((double) tagReader.Value);
                    break;
                // These codes are consumed and their values discarded.
                case 2:
                case 72:
                case 73:
                case 75:
                    break;
                default:
                    return TryReadCommonGroup(aBuilder);
            }

            AdvanceToken();
            return true;
        }

        /// <summary>
        /// Reads a lightweight polyline. Outside subclass sections each tag goes to
        /// ReadLwPolylineCode. A code-100 tag selects the vertex section reader or ReadSubEntity by
        /// comparing with looked-up marker strings. Any other marker is stepped over so the loop
        /// continues with the tags after it.
        /// </summary>
        private void ReadLwPolyline(DxfLwPolyline entity)
        {
            EntityBuilder builder = new EntityBuilder(entity);
            documentBuilder.EntityBuilders.Add(builder);

            AdvanceToken();

            while (tagReader.GroupCode != 0)
            {
                if (tagReader.GroupCode == 100)
                {
                    string subclassMarker = (string) tagReader.Value;
                    if (subclassMarker == StringLookup.GetString(80614))
                        ReadLwPolylineVertices(builder, entity);
                    else if (subclassMarker == StringLookup.GetString(80617))
                        ReadSubEntity(builder);
                    else
                        AdvanceToken();
                }
                else if (!ReadLwPolylineCode(builder, entity))
                {
                    AdvanceToken();
                }
            }
        }

        /// <summary>
        /// Consumes one subclass section. ExpectString checks the current tag against the looked-up
        /// marker and AdvanceToken steps past it. Tags then go to the same ReadLwPolylineCode as at
        /// the top level until TryMatchString succeeds for that marker.
        /// </summary>
        private void ReadLwPolylineVertices(EntityBuilder aBuilder, DxfLwPolyline entity)
        {
            ExpectString(StringLookup.GetString(80606));

            AdvanceToken();
            while (!TryMatchString(StringLookup.GetString(80606)))
            {
                if (!ReadLwPolylineCode(aBuilder, entity))
                    AdvanceToken();
            }
        }

        /// <summary>
        /// Vertices are built incrementally: code 10 appends a vertex, and codes 20, 40, 41, 42 and
        /// 91 modify the last appended one. Per-vertex data must therefore follow its own code 10.
        /// Tags 10=1, 20=2, 42=0.5, 10=3, 20=4 end as vertices (1, 2, bulge 0.5) and (3, 4).
        /// </summary>
        private bool ReadLwPolylineCode(EntityBuilder aBuilder, DxfLwPolyline entity)
        {
            switch (tagReader.GroupCode)
            {
                case 10:
                    // Y is preset to 0, so a vertex without a code 20 keeps Y = 0.
                    entity.Vertices.Add(new DxfLwPolyline.Vertex((double) tagReader.Value, 0.0));
                    break;
                case 20:
                    entity.Vertices[entity.Vertices.Count - 1].Y = (double) tagReader.Value;
                    break;
                case 38:
                    entity.Elevation = (double) tagReader.Value;
                    break;
                case 39:
                    entity.Thickness = (double) tagReader.Value;
                    break;
                case 40:
                    // Width, bulge and id tags that arrive before any vertex exists are reported
                    // through ReportUnexpectedGroupCode instead of stored. They are still consumed
                    // like any other listed code.
                    if (entity.Vertices.Count > 0)
                        entity.Vertices[entity.Vertices.Count - 1].StartWidth = (double) tagReader.Value;
                    else
                        ReportUnexpectedGroupCode();
                    break;
                case 41:
                    if (entity.Vertices.Count > 0)
                        entity.Vertices[entity.Vertices.Count - 1].EndWidth = (double) tagReader.Value;
                    else
                        ReportUnexpectedGroupCode();
                    break;
                case 42:
                    if (entity.Vertices.Count > 0)
                        entity.Vertices[entity.Vertices.Count - 1].Bulge = (double) tagReader.Value;
                    else
                        ReportUnexpectedGroupCode();
                    break;
                case 43:
                    // Elevation, Thickness and ConstantWidth apply to the whole polyline and are
                    // accepted at any point among the vertex tags.
                    entity.ConstantWidth = (double) tagReader.Value;
                    break;
                case 70:
                    // The boxed value is unboxed as short before the enum conversion, since a
                    // boxed value can only be unboxed to its exact type.
                    entity.RawFlags = (PolylineFlags) (short) tagReader.Value;
                    break;
                case 91:
                    if (entity.Vertices.Count > 0)
                        entity.Vertices[entity.Vertices.Count - 1].Id = (int) tagReader.Value;
                    else
                        ReportUnexpectedGroupCode();
                    break;
                case 210:
                    Vector3D zAxis = entity.ZAxis;
                    zAxis.X = (double) tagReader.Value;
                    entity.ZAxis = zAxis;
                    break;
                case 220:
                    zAxis = entity.ZAxis;
                    zAxis.Y = (double) tagReader.Value;
                    entity.ZAxis = zAxis;
                    break;
                case 230:
                    zAxis = entity.ZAxis;
                    zAxis.Z = (double) tagReader.Value;
                    entity.ZAxis = zAxis;
                    break;
                default:
                    return TryReadCommonGroup(aBuilder);
            }

            AdvanceToken();
            return true;
        }

        /// <summary>
        /// Reads a classic polyline and its vertex records. The concrete type depends on flag bits
        /// that can appear anywhere in the header. Header tags therefore go into a PolylineData
        /// first, and the EntityBuilder starts with a null entity. After the header loop stops at
        /// group 0, one Build method consumes the following vertex records. A sequence-end record,
        /// if current, then supplies handles for entity.SeqEnd.
        /// </summary>
        private DxfPolylineBase ReadPolyline()
        {
            PolylineData properties = new PolylineData();
            EntityBuilder builder = new EntityBuilder(null);

            AdvanceToken();
            
            while (tagReader.GroupCode != 0)
            {
                if (!ReadPolylineCode(builder, properties))
                    AdvanceToken();
            }

            DxfPolylineBase entity = null;

            // Flag checks run in a fixed order: 3D polyline beats polygon mesh, which beats
            // polyface mesh, and anything else is a 2D polyline. IsSplineFit picks the spline
            // variant for each kind except the polyface mesh, which has none. A header flagged
            // both 3D and spline-fit yields a DxfPolyline3DSpline.
            if (properties.Is3DPolyline)
            {
                if (properties.IsSplineFit)
                    entity = BuildPolyline3DSpline(properties);
                else
                    entity = BuildPolyline3D(properties);
            }
            else if (properties.IsPolygonMesh)
            {
                if (properties.IsSplineFit)
                    entity = BuildPolygonSplineMesh(properties);
                else
                    entity = BuildPolygonMesh(properties);
            }
            else if (properties.IsPolyfaceMesh)
            {
                entity = BuildPolyfaceMesh(properties);
            }
            else
            {
                if (properties.IsSplineFit)
                    entity = BuildPolyline2DSpline(properties);
                else
                    entity = BuildPolyline2D(properties);
            }

            // When the tag after the vertices is not ZeroCodeValue19, SeqEnd gets no handle from
            // this call and the tag is left for the caller.
            if (tagReader == CommonGroupValues.ZeroCodeValue19)
                ReadObjectHandles(entity.SeqEnd);

            // Only now does the builder receive the entity, so RegisterBuilder and the document's
            // builder list see the finished polyline with its vertices attached.
            builder.Entity = entity;
            RegisterBuilder(builder);

            documentBuilder.EntityBuilders.Add(builder);

            return entity;
        }

        /// <summary>
        /// Writes each header tag into aProperties, since no entity exists yet. Unlisted codes go
        /// to TryReadGroupWithData, which also receives the same PolylineData.
        /// </summary>
        private bool ReadPolylineCode(EntityBuilder aBuilder, PolylineData aProperties)
        {
            switch (tagReader.GroupCode)
            {
                case 30:
                    aProperties.Elevation = (double) tagReader.Value;
                    break;
                case 39:
                    aProperties.Thickness = (double) tagReader.Value;
                    break;
                case 40:
                    aProperties.DefaultStartWidth = (double) tagReader.Value;
                    break;
                case 41:
                    aProperties.DefaultEndWidth = (double) tagReader.Value;
                    break;
                case 70:
                    aProperties.Flags = (PolylineFlags) (short) tagReader.Value;
                    break;
                case 71:
                    // Counts and densities are unboxed as short, then converted to ushort, so a
                    // stored -1 becomes 65535 while 0 to 32767 pass unchanged.
                    aProperties.MVertexCount = (ushort) (short) tagReader.Value;
                    break;
                case 72:
                    aProperties.NVertexCount = (ushort) (short) tagReader.Value;
                    break;
                case 73:
                    aProperties.MSurfaceDensity = (ushort) (short) tagReader.Value;
                    break;
                case 74:
                    aProperties.NSurfaceDensity = (ushort) (short) tagReader.Value;
                    break;
                case 75:
                    aProperties.SplineType = (SplineType) tagReader.Value;
                    break;
                case 210:
                    Vector3D zAxis = aProperties.ZAxis;
                    zAxis.X = (double) tagReader.Value;
                    aProperties.ZAxis = zAxis;
                    break;
                case 220:
                    zAxis = aProperties.ZAxis;
                    zAxis.Y = (double) tagReader.Value;
                    aProperties.ZAxis = zAxis;
                    break;
                case 230:
                    zAxis = aProperties.ZAxis;
                    zAxis.Z = (double) tagReader.Value;
                    aProperties.ZAxis = zAxis;
                    break;
                default:
                    return TryReadGroupWithData(aBuilder, aProperties);
            }

            AdvanceToken();
            return true;
        }

        /// <summary>
        /// Builds a 3D spline-fit polyline from the header, then consumes vertex records while the
        /// current tag is ZeroCodeValue17. Each vertex goes to ControlPoints or ApproximationPoints
        /// according to its own IsControlPoint. Within each list the order follows the file.
        /// </summary>
        private DxfPolyline3DSpline BuildPolyline3DSpline(PolylineData aProperties)
        {
            DxfPolyline3DSpline entity = new DxfPolyline3DSpline();
            ApplyEntityCommon(aProperties, entity);

            entity.Closed = aProperties.Closed;
            entity.SplineType = aProperties.SplineType;

            // ReadVertexData steps past this group-0 tag and stops at the next group 0. Each pass
            // consumes exactly one vertex record, and the loop ends at the first record that is
            // not a vertex.
            while (tagReader == CommonGroupValues.ZeroCodeValue17)
            {
                EntityBuilder builder = new EntityBuilder(null);
                VertexData vertexProperties = ReadVertexData(builder);
                DxfVertex3D vertex = ReadVertex3D(vertexProperties);

                // As with the polyline, the vertex builder starts empty and is filled after the
                // vertex is built. Vertex builders go into documentBuilder.EntityBuilders but are
                // not passed to RegisterBuilder.
                builder.Entity = vertex;
                documentBuilder.EntityBuilders.Add(builder);

                if (vertexProperties.IsControlPoint)
                    entity.ControlPoints.Add(vertex);
                else
                    entity.ApproximationPoints.Add(vertex);
            }

            return entity;
        }

        /// <summary>
        /// Same vertex loop as the spline variant, but every vertex goes to Vertices; Plinegen
        /// comes from PlineGen in the header data.
        /// </summary>
        private DxfPolyline3D BuildPolyline3D(PolylineData aProperties)
        {
            DxfPolyline3D entity = new DxfPolyline3D();
            ApplyEntityCommon(aProperties, entity);

            entity.Closed = aProperties.Closed;
            entity.Plinegen = aProperties.PlineGen;

            while (tagReader == CommonGroupValues.ZeroCodeValue17)
            {
                EntityBuilder builder = new EntityBuilder(null);
                VertexData vertexProperties = ReadVertexData(builder);

                DxfVertex3D vertex = ReadVertex3D(vertexProperties);

                builder.Entity = vertex;
                documentBuilder.EntityBuilders.Add(builder);

                entity.Vertices.Add(vertex);
            }

            return entity;
        }

        /// <summary>
        /// ApplyPolyline2DBase copies the shared 2D header fields, and each vertex is read as a
        /// DxfVertex2D.
        /// </summary>
        private DxfPolyline2D BuildPolyline2D(PolylineData aProperties)
        {
            DxfPolyline2D entity = new DxfPolyline2D();
            ApplyEntityCommon(aProperties, entity);
            ApplyPolyline2DBase(aProperties, entity);

            entity.Plinegen = aProperties.PlineGen;

            while (tagReader == CommonGroupValues.ZeroCodeValue17)
            {
                EntityBuilder builder = new EntityBuilder(null);
                VertexData vertexProperties = ReadVertexData(builder);

                DxfVertex2D vertex = ReadVertex2D(vertexProperties);

                builder.Entity = vertex;
                documentBuilder.EntityBuilders.Add(builder);

                entity.Vertices.Add(vertex);
            }

            return entity;
        }

        /// <summary>
        /// Like BuildPolyline2D, but vertices are split between ControlPoints and
        /// ApproximationPoints by IsControlPoint, and SplineType comes from header code 75.
        /// </summary>
        private DxfPolyline2DSpline BuildPolyline2DSpline(PolylineData aProperties)
        {
            DxfPolyline2DSpline entity = new DxfPolyline2DSpline();
            ApplyEntityCommon(aProperties, entity);
            ApplyPolyline2DBase(aProperties, entity);

            entity.SplineType = aProperties.SplineType;

            while (tagReader == CommonGroupValues.ZeroCodeValue17)
            {
                EntityBuilder builder = new EntityBuilder(null);
                VertexData vertexProperties = ReadVertexData(builder);

                DxfVertex2D vertex = ReadVertex2D(vertexProperties);

                builder.Entity = vertex;
                documentBuilder.EntityBuilders.Add(builder);

                if (vertexProperties.IsControlPoint)
                    entity.ControlPoints.Add(vertex);
                else
                    entity.ApproximationPoints.Add(vertex);
            }

            return entity;
        }

        /// <summary>
        /// Copies the header fields shared by both 2D polyline kinds; Flags is copied whole
        /// alongside the derived Closed value.
        /// </summary>
        private void ApplyPolyline2DBase(PolylineData aProperties, DxfPolyline2DBase aPolyline)
        {
            aPolyline.Flags = aProperties.Flags;
            aPolyline.Closed = aProperties.Closed;
            aPolyline.Thickness = aProperties.Thickness;
            aPolyline.ZAxis = aProperties.ZAxis;
            aPolyline.Elevation = aProperties.Elevation;
            aPolyline.DefaultStartWidth = aProperties.DefaultStartWidth;
            aPolyline.DefaultEndWidth = aProperties.DefaultEndWidth;
        }

        /// <summary>
        /// The header M/N vertex counts become control-point counts, and codes 73/74 become the
        /// smooth-surface densities. Vertices are split by IsControlPoint as in the other spline
        /// builders.
        /// </summary>
        private DxfPolygonSplineMesh BuildPolygonSplineMesh(PolylineData aProperties)
        {
            DxfPolygonSplineMesh entity = new DxfPolygonSplineMesh();
            ApplyEntityCommon(aProperties, entity);
            ApplyPolygonMeshBase(aProperties, entity);

            entity.SplineType = aProperties.SplineType;
            entity.MControlPointCount = aProperties.MVertexCount;
            entity.NControlPointCount = aProperties.NVertexCount;
            entity.SmoothSurfaceMDensity = aProperties.MSurfaceDensity;
            entity.SmoothSurfaceNDensity = aProperties.NSurfaceDensity;

            while (tagReader == CommonGroupValues.ZeroCodeValue17)
            {
                EntityBuilder builder = new EntityBuilder(null);
                VertexData vertexProperties = ReadVertexData(builder);

                DxfVertex3D vertex = ReadVertex3D(vertexProperties);

                builder.Entity = vertex;
                documentBuilder.EntityBuilders.Add(builder);

                if (vertexProperties.IsControlPoint)
                    entity.ControlPoints.Add(vertex);
                else
                    entity.ApproximationPoints.Add(vertex);
            }

            return entity;
        }

        /// <summary>
        /// Plain polygon mesh: vertices go to Vertices in file order, and the M/N counts are copied
        /// from the header as read.
        /// </summary>
        private DxfPolygonMesh BuildPolygonMesh(PolylineData aProperties)
        {
            DxfPolygonMesh entity = new DxfPolygonMesh();
            ApplyEntityCommon(aProperties, entity);
            ApplyPolygonMeshBase(aProperties, entity);

            entity.MVertexCount = aProperties.MVertexCount;
            entity.NVertexCount = aProperties.NVertexCount;

            while (tagReader == CommonGroupValues.ZeroCodeValue17)
            {
                EntityBuilder builder = new EntityBuilder(null);
                VertexData vertexProperties = ReadVertexData(builder);

                DxfVertex3D vertex = ReadVertex3D(vertexProperties);

                builder.Entity = vertex;
                documentBuilder.EntityBuilders.Add(builder);

                entity.Vertices.Add(vertex);
            }
            return entity;
        }

        /// <summary>
        /// Closed maps to the M direction and Closed2 to the N direction.
        /// </summary>
        private void ApplyPolygonMeshBase(PolylineData aProperties, DxfPolygonMeshBase aPolyline)
        {
            aPolyline.ClosedInMDirection = aProperties.Closed;
            aPolyline.ClosedInNDirection = aProperties.Closed2;
        }

        /// <summary>
        /// Each record after the header is either a face or a vertex, decided by IsFace. Faces get
        /// up to four corners from codes 71 to 74, and an index of 0 means the corner is absent.
        /// Indices 1, 2, -3, 0 therefore give three corners. The third is built from -3 with false
        /// as its second argument, because only positive raw indices pass true.
        /// </summary>
        private DxfPolyfaceMesh BuildPolyfaceMesh(PolylineData aProperties)
        {
            DxfPolyfaceMesh entity = new DxfPolyfaceMesh();
            // Only the common entity data is applied here; the widths, elevation and flags
            // collected in PolylineData are not copied to a polyface mesh.
            ApplyEntityCommon(aProperties, entity);

            while (tagReader == CommonGroupValues.ZeroCodeValue17)
            {
                EntityBuilder builder = new EntityBuilder(null);
                VertexData vertexProperties = ReadVertexData(builder);

                if (vertexProperties.IsFace)
                {
                    DxfMeshFace face = ReadMeshFace(vertexProperties);
                    // The raw index is converted by ToZeroBasedIndex, and its sign is passed
                    // separately as index > 0.
                    if (vertexProperties.VertexIndex1 != 0)
                        face.Corners.Add(new DxfMeshFace.Corner(VertexData.ToZeroBasedIndex(vertexProperties.VertexIndex1), vertexProperties.VertexIndex1 > 0));
                    if (vertexProperties.VertexIndex2 != 0)
                        face.Corners.Add(new DxfMeshFace.Corner(VertexData.ToZeroBasedIndex(vertexProperties.VertexIndex2), vertexProperties.VertexIndex2 > 0));
                    if (vertexProperties.VertexIndex3 != 0)
                        face.Corners.Add(new DxfMeshFace.Corner(VertexData.ToZeroBasedIndex(vertexProperties.VertexIndex3), vertexProperties.VertexIndex3 > 0));
                    if (vertexProperties.VertexIndex4 != 0)
                        face.Corners.Add(new DxfMeshFace.Corner(VertexData.ToZeroBasedIndex(vertexProperties.VertexIndex4), vertexProperties.VertexIndex4 > 0));

                    // A face record's builder takes the face and a vertex record's builder the
                    // vertex. Either way the builder is added to the document list once, after the
                    // branch.
                    builder.Entity = face;
                    entity.Faces.Add(face);
                }
                else
                {
                    DxfVertex3D vertex = ReadVertex3D(vertexProperties);

                    builder.Entity = vertex;
                    entity.Vertices.Add(vertex);
                }

                documentBuilder.EntityBuilders.Add(builder);
            }

            return entity;
        }

        /// <summary>
        /// Copies the common data collected while reading a record onto a freshly built entity.
        /// This covers space, transparency, color, linetype scale, visibility and line weight.
        /// Layer and linetype names are recorded as (entity, name) pairs in layerNames and
        /// lineTypeNames only when present. ApplyExtendedData runs last, after all other fields are
        /// set.
        /// </summary>
        private void ApplyEntityCommon(CommonEntityData aProperties, DxfEntity aCreatedEntity)
        {
            aCreatedEntity.PaperSpace = aProperties.PaperSpace;
            aCreatedEntity.Transparency = aProperties.Transparency;
            aCreatedEntity.SetColor(aProperties.Color);
            if (aProperties.LayerName != null)
                layerNames.Add(new Pair<DxfEntity, string>(aCreatedEntity, aProperties.LayerName));
            if (aProperties.LinetypeName != null)
                lineTypeNames.Add(new Pair<DxfEntity, string>(aCreatedEntity, aProperties.LinetypeName));
            aCreatedEntity.LineTypeScale = aProperties.LinetypeScale;
            aCreatedEntity.Transparency = aProperties.Transparency;
            aCreatedEntity.Visible = aProperties.IsVisible;
            aCreatedEntity.LineWeight = aProperties.LineWeight;

            aProperties.ApplyExtendedData(aCreatedEntity);
        }

        /// <summary>
        /// Each vertex record carries its own common entity data (VertexData is passed as
        /// CommonEntityData), so vertices and faces go through ApplyEntityCommon too.
        /// </summary>
        private DxfVertex3D ReadVertex3D(VertexData aProperties)
        {
            DxfVertex3D vertex = new DxfVertex3D(aProperties.Vertex);
            ApplyEntityCommon(aProperties, vertex);
            return vertex;
        }

        /// <summary>
        /// The Z coordinate read from code 30 is dropped. Bulge, widths, vertex flags and tangent
        /// direction, already in radians, are copied from the record.
        /// </summary>
        private DxfVertex2D ReadVertex2D(VertexData aProperties)
        {
            DxfVertex2D vertex = new DxfVertex2D(aProperties.Vertex.X, aProperties.Vertex.Y);
            ApplyEntityCommon(aProperties, vertex);

            vertex.Bulge = aProperties.Bulge;
            vertex.StartWidth = aProperties.StartWidth;
            vertex.EndWidth = aProperties.EndWidth;
            vertex.InternalFlags = aProperties.VertexFlags;
            vertex.TangentDirection = aProperties.TangentDirection;
            return vertex;
        }

        private DxfMeshFace ReadMeshFace(VertexData aProperties)
        {
            DxfMeshFace face = new DxfMeshFace();
            ApplyEntityCommon(aProperties, face);
            return face;
        }

        /// <summary>
        /// Steps past the group-0 tag and reads up to the next group 0, acting only on code 5. Each
        /// code-5 tag sets the handle and registers a HandledObjectBuilder for the object; every
        /// other code is skipped without inspection.
        /// </summary>
        private void ReadObjectHandles(DxfHandledObject entity)
        {
            AdvanceToken();

            while (tagReader.GroupCode != 0)
            {
                if (tagReader.GroupCode == 5)
                {
                    string handle = (String) tagReader.Value;
                    entity.SetHandle(handle);

                    RegisterBuilder(new HandledObjectBuilder(entity));
                }
                AdvanceToken();
            }
        }

        /// <summary>
        /// Parses one vertex or face record into a fresh VertexData. It returns with the next group
        /// 0 current, and the Build loops test that tag for another vertex.
        /// </summary>
        private VertexData ReadVertexData(EntityBuilder aBuilder)
        {
            VertexData properties = new VertexData();
            AdvanceToken();

            while (tagReader.GroupCode != 0)
            {
                if (!ReadVertexDataCode(aBuilder, properties))
                    AdvanceToken();
            }

            return properties;
        }

        /// <summary>
        /// Coordinates use the same copy, change, store step as elsewhere because Point3D is a
        /// value type. Unlisted codes go to TryReadGroupWithData so common entity data lands in the
        /// same VertexData.
        /// </summary>
        private bool ReadVertexDataCode(EntityBuilder aBuilder, VertexData properties)
        {
            switch (tagReader.GroupCode)
            {
                case 10:
                    Point3D vertex = properties.Vertex;
                    vertex.X = (double) tagReader.Value;
                    properties.Vertex = vertex;
                    break;
                case 20:
                    vertex = properties.Vertex;
                    vertex.Y = (double) tagReader.Value;
                    properties.Vertex = vertex;
                    break;
                case 30:
                    vertex = properties.Vertex;
                    vertex.Z = (double) tagReader.Value;
                    properties.Vertex = vertex;
                    break;
                case 40:
                    properties.StartWidth = (double) tagReader.Value;
                    break;
                case 41:
                    properties.EndWidth = (double) tagReader.Value;
                    break;
                case 42:
                    properties.Bulge = (double) tagReader.Value;
                    break;
                case 50:
                    // The tangent arrives in degrees and is stored in radians: 90 becomes 90 ×
                    // π/180 ≈ 1.5708.
                    properties.TangentDirection = (double) tagReader.Value * (System.Math.PI / 180.0);
                    break;
                case 70:
                    properties.VertexFlags = (VertexFlags) (short) tagReader.Value;
                    break;
                case 71:
                    // Codes 71 to 74 are the face corner indices used by BuildPolyfaceMesh, where
                    // 0 marks a missing corner.
                    properties.VertexIndex1 = tagReader.ShortValue;
                    break;
                case 72:
                    properties.VertexIndex2 = tagReader.ShortValue;
                    break;
                case 73:
                    properties.VertexIndex3 = tagReader.ShortValue;
                    break;
                case 74:
                    properties.VertexIndex4 = tagReader.ShortValue;
                    break;
                default:
                    return TryReadGroupWithData(aBuilder, properties);
            }

            AdvanceToken();
            return true;
        }

        /// <summary>
        /// Reads a block reference. A code-100 tag selects one of three subclass readers or is
        /// stepped over. The continue skips ReadInsertCode for that tag, since the chosen reader or
        /// AdvanceToken has already moved on. Only when code 66 set builder.IsMarked does the
        /// method go on to the attribute records and the trailing sequence-end handle.
        /// </summary>
        private void ReadInsert(DxfInsert entity)
        {
            InsertBuilder builder = new InsertBuilder(entity);
            documentBuilder.EntityBuilders.Add(builder);

            AdvanceToken();

            while (tagReader.GroupCode != 0)
            {
                if (tagReader.GroupCode == 100)
                {
                    string subclassMarker = (string) tagReader.Value;
                    if (subclassMarker == StringLookup.GetString(80833))
                        ReadInsertSubclass(builder, entity);
                    else if (subclassMarker == StringLookup.GetString(79018))
                        ReadInsertAttributes(builder, entity);
                    else if (subclassMarker == StringLookup.GetString(79001))
                        ReadSubEntity(builder);
                    else
                        AdvanceToken();
                    continue;
                }

                if (!ReadInsertCode(builder, entity))
                    AdvanceToken();
            }

            // If code 66 carried a value other than 1, the records that follow are left for the
            // caller. Otherwise each ZeroCodeValue18 record becomes a new DxfAttribute in file
            // order.
            if (builder.IsMarked)
            {
                while (tagReader == CommonGroupValues.ZeroCodeValue18)
                {
                    DxfAttribute attrib = new DxfAttribute();
                    ReadAttribute(attrib);
                    entity.Attributes.Add(attrib);
                }

                if (tagReader == CommonGroupValues.ZeroCodeValue19)
                    ReadObjectHandles(entity.SeqEnd);
            }
        }

        /// <summary>
        /// Checks the marker with ExpectString, then hands every tag to ReadInsertCode until
        /// TryMatchString succeeds for the same marker. Header fields are therefore accepted in
        /// this section as well as at the top level.
        /// </summary>
        private void ReadInsertSubclass(InsertBuilder aBuilder, DxfInsert entity)
        {
            ExpectString(StringLookup.GetString(78975));
            AdvanceToken();

            while (!TryMatchString(StringLookup.GetString(78975)))
            {
                if (!ReadInsertCode(aBuilder, entity))
                    AdvanceToken();
            }
        }

        private void ReadInsertAttributes(InsertBuilder aBuilder, DxfInsert entity)
        {
            ExpectString(StringLookup.GetString(78938));
            AdvanceToken();

            while (!TryMatchString(StringLookup.GetString(78938)))
            {
                if (!ReadInsertCode(aBuilder, entity))
                    AdvanceToken();
            }
        }

        /// <summary>
        /// The block name goes to the InsertBuilder rather than to the entity. Code 66 sets the
        /// builder's IsMarked flag, which ReadInsert checks after the header.
        /// </summary>
        private bool ReadInsertCode(InsertBuilder aBuilder, DxfInsert entity)
        {
            switch (tagReader.GroupCode)
            {
                case 2:
                    aBuilder.BlockName = (string) tagReader.Value;
                    break;
                case 10:
                    Point3D point = entity.InsertionPoint;
                    point.X = (double) tagReader.Value;
                    entity.InsertionPoint = point;
                    break;
                case 20:
                    point = entity.InsertionPoint;
                    point.Y = (double) tagReader.Value;
                    entity.InsertionPoint = point;
                    break;
                case 30:
                    point = entity.InsertionPoint;
                    point.Z = (double) tagReader.Value;
                    entity.InsertionPoint = point;
                    break;
                case 41:
                    Vector3D scaleFactor = entity.ScaleFactor;
                    scaleFactor.X = (double) tagReader.Value;
                    // A zero scale factor on any axis is replaced by 1. Code 41 = 0 followed by 42
                    // = 2 gives ScaleFactor X = 1, Y = 2, so these codes never store a zero
                    // factor.
                    if (scaleFactor.X == 0)
                        scaleFactor.X = 1;
                    entity.ScaleFactor = scaleFactor;
                    break;
                case 42:
                    scaleFactor = entity.ScaleFactor;
                    scaleFactor.Y = (double) tagReader.Value;
                    if (scaleFactor.Y == 0)
                        scaleFactor.Y = 1;

                    entity.ScaleFactor = scaleFactor;
                    break;
                case 43:
                    scaleFactor = entity.ScaleFactor;
                    scaleFactor.Z = (double) tagReader.Value;
                    if (scaleFactor.Z == 0)
                        scaleFactor.Z = 1;

                    entity.ScaleFactor = scaleFactor;
                    break;
                case 50:
                    // Rotation arrives in degrees and is stored in radians: 45 becomes about
                    // 0.7854.
                    entity.Rotation = (double) tagReader.Value * (System.Math.PI / 180.0);
                    break;
                case 66:
                    // Only the value 1 sets the flag; any other value, including 0, clears it.
                    aBuilder.IsMarked = (short) tagReader.Value == 1;
                    break;
                case 70:
                    // Column and row counts are unboxed as short and reinterpreted as ushort, so
                    // -1 would become 65535.
                    entity.ColumnCount = (ushort) (short) tagReader.Value;
                    break;
                case 71:
                    entity.RowCount = (ushort) (short) tagReader.Value;
                    break;
                case 44:
                    entity.ColumnSpacing = (double) tagReader.Value;
                    break;
                case 45:
                    entity.RowSpacing = (double) tagReader.Value;
                    break;
                case 210:
                    Vector3D zAxis = entity.ZAxis;
                    zAxis.X = (double) tagReader.Value;
                    entity.ZAxis = zAxis;
                    break;
                case 220:
                    zAxis = entity.ZAxis;
                    zAxis.Y = (double) tagReader.Value;
                    entity.ZAxis = zAxis;
                    break;
                case 230:
                    zAxis = entity.ZAxis;
                    zAxis.Z = (double) tagReader.Value;
                    entity.ZAxis = zAxis;
                    break;
                default:
                    return TryReadCommonGroup(aBuilder);
            }

            AdvanceToken();
            return true;
        }

        /// <summary>
        /// Reads a dimension whose concrete class is unknown until the flags are read. Header tags
        /// therefore collect into DimensionData, and the DimensionBuilder starts with a null
        /// entity. After the header, the low three bits of Flags choose a Create method. The result
        /// is paired with BlockName in dimensionStyleNames, attached to the builder, registered and
        /// added to the document's builders.
        /// </summary>
        private DxfDimension ReadDimension()
        {
            DimensionData dimensionProperties = new DimensionData();

            DimensionBuilder builder = new DimensionBuilder(null);

            AdvanceToken();

            while (tagReader.GroupCode != 0)
            {
                if (!ReadCommonDimensionTag(builder, dimensionProperties))
                    AdvanceToken();
            }

            DxfDimension entity = null;

            // Masking with 0x07 keeps bits 0 to 2 and drops the higher flag bits: Flags = 0x22
            // gives 0x22 & 0x07 = 2.
            switch ((DimensionType) (dimensionProperties.Flags & 0x07))
            {
                case DimensionType.Linear:
                    entity = CreateLinearDimension(dimensionProperties);
                    break;
                case DimensionType.Aligned:
                    entity = CreateAlignedDimension(dimensionProperties);
                    break;
                case DimensionType.Angular2Line:
                    entity = CreateAngular4PointDimension(dimensionProperties);
                    break;
                case DimensionType.Angular3Point:
                    entity = CreateAngular3PointDimension(dimensionProperties);
                    break;
                case DimensionType.Diameter:
                    entity = CreateDiametricDimension(dimensionProperties);
                    break;
                case DimensionType.Radius:
                    entity = CreateRadialDimension(dimensionProperties);
                    break;
                case DimensionType.Ordinate:
                    entity = CreateOrdinateDimension(dimensionProperties);
                    break;
                case DimensionType.Unknown:
                    // DimensionType.Unknown aborts the read with an exception carrying the
                    // looked-up message.
                    throw new Exception(StringLookup.GetString(78921));
            }

            dimensionStyleNames.Add(new Pair<DxfDimension, string>(entity, dimensionProperties.BlockName));

            builder.Entity = entity;
            RegisterBuilder(builder);

            documentBuilder.EntityBuilders.Add(builder);

            return entity;
        }

        /// <summary>
        /// Reads an arc-length dimension. Unlike ReadDimension, the DxfDimension.Arc is created up
        /// front with model and given to the builder at once. Data is read only inside subclass
        /// sections, and outside them every tag is skipped. Each marker selects the body reader,
        /// the point reader or ReadSubEntity, and unknown markers are stepped over.
        /// </summary>
        private DxfDimension.Arc ReadArcDimension()
        {
            DxfDimension.Arc arc = new DxfDimension.Arc(model);
            DimensionBuilder builder = new DimensionBuilder(arc);
            AdvanceToken();

            // position stays null unless ReadDimensionTag assigns it inside the point section;
            // only then is DimensionLineArcPoint overwritten.
            Point3D? position = null;

            while (tagReader.GroupCode != 0)
            {
                if (tagReader.GroupCode == 100)
                {
                    string subclassMarker = (string) tagReader.Value;
                    if (subclassMarker == StringLookup.GetString(78891))
                    {
                        ReadArcDimensionBody(builder, arc);
                    }
                    else if (subclassMarker == StringLookup.GetString(78874))
                    {
                        ReadArcPoint(builder, arc, ref position);
                        if (position.HasValue)
                            arc.DimensionLineArcPoint = position.Value;
                    }
                    else if (subclassMarker == StringLookup.GetString(78860))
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
                    AdvanceToken();
                }
            }
            
            RegisterBuilder(builder);
            documentBuilder.EntityBuilders.Add(builder);

            return arc;
        }

        /// <summary>
        /// Reads the point subclass section, passing each tag to ReadDimensionTag with position by
        /// ref so that any value it assigns reaches ReadArcDimension. It stops when TryMatchString
        /// succeeds for the section marker.
        /// </summary>
        private void ReadArcPoint(DimensionBuilder aBuilder, DxfDimension arc, ref Point3D? position)
        {
            ExpectString(StringLookup.GetString(79323));
            AdvanceToken();

            while (!TryMatchString(StringLookup.GetString(79323)))
            {
                if (!ReadDimensionTag(aBuilder, arc, ref position))
                    AdvanceToken();
            }
        }
    }
}

/*
 * Turns model objects into DXF group-code and value pairs: groups, image definitions, layouts, the
 * document data store, and the dynamic-block evaluation graph, parameters and actions. The object
 * writers build on the small primitives here, such as WriteValue, WriteInt16, WritePoint3D,
 * WriteObjectReference and the color writers. These primitives hand tags to the shared tagWriter
 * and check the model header and the target version. An object reference writes the handle and,
 * when the target is a DxfObject, passes it to QueueObject. Composite writers call their base
 * writer first (object header, parameter base or action base) and then write their own subclass
 * marker and fields, so the order of calls sets the order of tags in the output.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.DataStorage;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Objects.DynamicBlock;
using QUAVIRA.Cad.Model.Objects.DynamicBlock.Utils;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Drawing;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO
{
    public partial class DxfWriter
    {
        /// <summary>
        /// Writes a group's body: subclass marker, description at 300, and the anonymous and
        /// selectable flags as 0/1 shorts at 70 and 71. Then it writes one 340 reference per member
        /// in list order. Each member goes through WriteObjectReference, so a member with handle 0
        /// throws and DxfObject members are queued.
        /// </summary>
        void WriteGroup2( DxfGroup entity )
        {
            WriteSubclassMarker( StringLookup.GetString( 101319 ) );
            WriteValue( 300, entity.Description );
            WriteValue( 70, (short) ( entity.IsAnonymous ? 1 : 0 ) );
            WriteValue( 71, (short) ( entity.Selectable ? 1 : 0 ) );
            foreach ( DxfHandledObject member in entity.Members )
                WriteObjectReference( 340, member );
        }

        /// <summary>
        /// The object header is written first, then the image-definition subclass tags.
        /// </summary>
        void WriteImageDef( DxfImageDef imageDef )
        {
            WriteObjectHeader( imageDef );
            WriteImageDefData( imageDef );
        }

        void WriteImageDefData( DxfImageDef imageDef )
        {
            WriteSubclassMarker( StringLookup.GetString( 101325 ) );
            WriteValue( 90, imageDef.ClassVersion );
            WriteValue( 1, imageDef.Filename );
            // Size and default pixel size each take a code pair, 10/20 and 11/21, through
            // WriteSize2D's +10 offset.
            WriteSize2D( 10, imageDef.Size );
            WriteSize2D( 11, imageDef.DefaultPixelSize );
            WriteBoolAsByte( 280, imageDef.ImageIsLoaded );
            // Resolution units are narrowed to a byte for code 281.
            WriteValue( 281, (byte) imageDef.ResolutionUnits );
        }

        /// <summary>
        /// Tag order is object header, then the plot-settings subclass, then the layout subclass,
        /// so a layout carries its plot settings inside the same object.
        /// </summary>
        void WriteLayout( DxfLayout layout )
        {
            WriteObjectHeader( layout );
            WritePlotSettingsData( layout );
            WriteLayoutData( layout );
        }

        void WriteLayoutData( DxfLayout layout )
        {
            WriteSubclassMarker( StringLookup.GetString( 101306 ) );
            WriteValue( 1, layout.Name );
            // Options go through WriteInt16, while tab order uses WriteInt16Variant, which uses
            // the unsigned 16-bit writer unless the code table types the code as Int32.
            WriteInt16( 70, (short) layout.Options );
            WriteInt16Variant( 71, (short) layout.TabOrder );
            WritePoint2D( 10, layout.Limits.Corner1 );
            WritePoint2D( 11, layout.Limits.Corner2 );
            WritePoint3D( 12, layout.InsertionBasePoint );
            WritePoint3D( 14, layout.MinExtents );
            WritePoint3D( 15, layout.MaxExtents );
            // The UCS tags (146, 13, 16, 17, 76) are written only when the layout has a UCS;
            // without one, none of them appear.
            DxfUcs ucs = layout.Ucs;
            if ( ucs != null )
            {
                WriteValue( 146, ucs.Elevation );
                WritePoint3D( 13, ucs.Origin );
                WriteVector3D( 16, ucs.XAxis );
                WriteVector3D( 17, ucs.YAxis );
                WriteValue( 76, (short) layout.UcsOrthographicType );
            }

            // Owner block and last active viewport are optional: when null, no tag is written at
            // all, rather than the 0 handle that WriteObjectReference would write.
            if ( layout.OwnerBlock != null )
                WriteObjectReference( 330, layout.OwnerBlock );
            if ( layout.LastActiveViewport != null )
                WriteObjectReference( 331, layout.LastActiveViewport );

            // A UCS with handle 0 is not referenced, which avoids the exception
            // WriteObjectReference throws for such objects. The code is 345 when the orthographic
            // type is None and 346 otherwise.
            if ( ucs != null && ucs.Handle != 0 )
            {
                if ( layout.UcsOrthographicType == OrthographicType.None )
                    WriteObjectReference( 345, ucs );
                else
                    WriteObjectReference( 346, ucs );
            }
        }

        /// <summary>
        /// Writes the document data store only when its stream maps hold at least one entry in
        /// total. For example, two maps with 0 and 3 entries give a count of 3 and the serializer
        /// runs, while two empty maps write nothing.
        /// </summary>
        void WriteDataStorage()
        {
            DocumentData dataStorage = model.GetDocumentData();

            if ( dataStorage.Streams.Count > 0 )
            {
                int count = 0;
                foreach ( KeyValuePair<DataStorageKey, StreamMap> entry in dataStorage.Streams )
                    count += entry.Value.Count;

                if ( count > 0 )
                {
                    // The serializer receives this writer and emits its tags through it.
                    DocumentData.DwgModelSerializer serializer = new DocumentData.DwgModelSerializer();
                    serializer.WriteDxf( dataStorage, this );
                }
            }
        }

        /// <summary>
        /// Hands an entry writer to the model through AddDataStorageEntry; nothing is written here.
        /// </summary>
        void WriteDataStorageEntry( DxfWriter2 entryWriter ) =>
            model.AddDataStorageEntry( entryWriter );

        /// <summary>
        /// True when the header has either the SupportH or the Handling flag set.
        /// </summary>
        internal bool IsSubclassWriteEnabled => model.Header.SupportH || model.Header.Handling;

        /// <summary>
        /// Writes the object's own handle at code 5. A handle of 0 is rejected with a DxfException
        /// formatted with the object's runtime type name, so handles must be assigned before
        /// writing.
        /// </summary>
        internal void WriteHandle( IDxfHandledObject handledObject )
        {
            if ( handledObject.Handle == 0 )
                throw new DxfException(
                    string.Format( StringLookup.GetString( 101295 ), handledObject.GetType().FullName ) );
            WriteValue( 5, handledObject.Handle );
        }

        /// <summary>
        /// Writes the owner soft pointer at 330 only when the object has an owner reference and the
        /// header's HasEWMode is set. The handle is formatted by HandleInSoftPointer rather than
        /// written raw.
        /// </summary>
        internal void WriteOwnerReference( DxfHandledObject obj )
        {
            if ( obj.OwnerObjectSoftReference != null && model.Header.HasEWMode )
                WriteValue( 330, DxfHandledObject.HandleFormatter.HandleInSoftPointer( obj.OwnerObjectSoftReference.Handle ) );
        }

        /// <summary>
        /// Writes a handle reference. A null target gives handle 0, and a non-model object with
        /// handle 0 throws; otherwise the handle is written. A DxfObject target is then passed to
        /// QueueObject. DxfModel is exempt from the zero-handle check.
        /// </summary>
        internal void WriteObjectReference( int groupCode, IDxfHandledObject handledObject )
        {
            if ( handledObject == null )
                WriteValue( groupCode, (ulong) 0 );
            else if ( handledObject.Handle == 0 && !( handledObject is DxfModel ) )
                throw new DxfException( string.Format( StringLookup.GetString( 101217 ), handledObject.GetType().FullName ) );
            else
            {
                WriteValue( groupCode, handledObject.Handle );
                if ( handledObject is DxfObject o )
                    QueueObject( o );
            }
        }

        /// <summary>
        /// Follows the same null, zero-handle and queueing rules as WriteObjectReference, but the
        /// group code is the base code adjusted by the code table for r.ReferenceType.
        /// </summary>
        internal void WriteTypedReference( int baseGroupCode, DxfObjectTypedReference r )
        {
            int groupCode = DxfGroupCodeTable.AdjustGroupCodeForReference( baseGroupCode, r.ReferenceType );
            IDxfHandledObject handledObject = r.Value;
            if ( handledObject == null )
                WriteValue( groupCode, (ulong) 0 );
            else if ( handledObject.Handle == 0 && !( handledObject is DxfModel ) )
                throw new DxfException( string.Format( StringLookup.GetString( 101155 ), handledObject.GetType().FullName ) );
            else
            {
                WriteValue( groupCode, handledObject.Handle );
                if ( handledObject is DxfObject o )
                    QueueObject( o );
            }
        }

        /// <summary>
        /// The value writers in this file all end in tagWriter, either through these two methods or
        /// by calling it directly.
        /// </summary>
        internal void WriteTag( GroupValue gv ) => tagWriter.WriteGroup( gv );

        internal void WriteTagAt( int groupCode, GroupValue gv ) => tagWriter.WriteGroup( groupCode, gv );

        internal void WriteValue( int groupCode, object val ) => WriteTag( new GroupValue( groupCode, val ) );

        /// <summary>
        /// The tag is written at groupCode while the value carries groupCodeOffset; WritePoint3D
        /// uses this for its Y and Z parts.
        /// </summary>
        internal void WriteCoordinateValue( int groupCode, int groupCodeOffset, object val ) =>
            WriteTagAt( groupCode, new GroupValue( groupCodeOffset, val ) );

        /// <summary>
        /// Picks the value width from the group code table. If the code is typed Int32, the short
        /// is widened and written as a plain group; otherwise it goes through tagWriter's 16-bit
        /// writer. For example, WriteBoolAsInt16 at an Int16 code writes a short 1 or 0.
        /// </summary>
        internal void WriteInt16( int groupCode, short val )
        {
            GroupValue gv;
            if ( DxfGroupCodeTable.GetValueType( groupCode ) == GroupValueType.Int32 )
            {
                gv = new GroupValue( groupCode, (int) val );
                tagWriter.WriteGroup( gv );
            }
            else
            {
                gv = new GroupValue( groupCode, val );
                tagWriter.WriteInt16( gv );
            }
        }

        /// <summary>
        /// Behaves like WriteInt16, except that codes not typed Int32 go to tagWriter.WriteUInt16
        /// instead of WriteInt16.
        /// </summary>
        internal void WriteInt16Variant( int groupCode, short val )
        {
            GroupValue gv;
            if ( DxfGroupCodeTable.GetValueType( groupCode ) == GroupValueType.Int32 )
            {
                gv = new GroupValue( groupCode, (int) val );
                tagWriter.WriteGroup( gv );
            }
            else
            {
                gv = new GroupValue( groupCode, val );
                tagWriter.WriteUInt16( gv );
            }
        }

        internal void WriteBoolAsInt16( int groupCode, bool val ) => WriteInt16( groupCode, val ? (short) 1 : (short) 0 );

        /// <summary>
        /// Writes a one-byte 0/1 value rather than a 16-bit one.
        /// </summary>
        internal void WriteBoolAsByte( int groupCode, bool val ) =>
            tagWriter.WriteGroup( new GroupValue( groupCode, (byte) ( val ? 1 : 0 ) ) );

        internal void WriteString( int groupCode, string val ) => tagWriter.WriteString( new GroupValue( groupCode, val ) );

        /// <summary>
        /// X goes at the base code, and Y and Z are tied to base+10 and base+20. For base 10 that
        /// gives codes 10, 20 and 30; for 1011 it gives 1011, 1021 and 1031.
        /// </summary>
        internal void WritePoint3D( int groupCode, Point3D p )
        {
            WriteValue( groupCode, p.X );
            WriteCoordinateValue( groupCode, groupCode + 10, p.Y );
            WriteCoordinateValue( groupCode, groupCode + 20, p.Z );
        }

        /// <summary>
        /// Two-component writers use the base code and base+10, e.g. 10 and 20.
        /// </summary>
        internal void WriteSize2D( int groupCode, Size2D s )
        {
            WriteValue( groupCode, s.X );
            WriteValue( groupCode + 10, s.Y );
        }

        internal void WritePoint2D( int groupCode, Point2D p )
        {
            WriteValue( groupCode, p.X );
            WriteValue( groupCode + 10, p.Y );
        }

        /// <summary>
        /// Unlike WritePoint3D, Y and Z are written as plain tags at base+10 and base+20.
        /// </summary>
        internal void WriteVector3D( int groupCode, Vector3D v )
        {
            WriteValue( groupCode, v.X );
            WriteValue( groupCode + 10, v.Y );
            WriteValue( groupCode + 20, v.Z );
        }

        internal void WriteVector2D( int groupCode, Vector2D v )
        {
            WriteValue( groupCode, v.X );
            WriteValue( groupCode + 10, v.Y );
        }

        /// <summary>
        /// All sixteen entries are written row by row (M00 to M03, then M10 onward) under the same
        /// group code.
        /// </summary>
        internal void WriteMatrix4D( int groupCode, Matrix4D m )
        {
            WriteValue( groupCode, m.M00 );
            WriteValue( groupCode, m.M01 );
            WriteValue( groupCode, m.M02 );
            WriteValue( groupCode, m.M03 );
            WriteValue( groupCode, m.M10 );
            WriteValue( groupCode, m.M11 );
            WriteValue( groupCode, m.M12 );
            WriteValue( groupCode, m.M13 );
            WriteValue( groupCode, m.M20 );
            WriteValue( groupCode, m.M21 );
            WriteValue( groupCode, m.M22 );
            WriteValue( groupCode, m.M23 );
            WriteValue( groupCode, m.M30 );
            WriteValue( groupCode, m.M31 );
            WriteValue( groupCode, m.M32 );
            WriteValue( groupCode, m.M33 );
        }

        /// <summary>
        /// Multiplies by 180/π to convert radians to degrees, e.g. π/2 becomes 90.
        /// </summary>
        internal void WriteAngleInDegrees( int groupCode, double a ) => WriteValue( groupCode, 57.29577951308232 * a );

        /// <summary>
        /// The default extrusion (the Z axis) is omitted; any other vector is written at
        /// 210/220/230.
        /// </summary>
        internal void WriteExtrusionIfNotDefault( Vector3D extrusion )
        {
            if ( extrusion != Vector3D.ZAxis )
                WriteVector3D( 210, extrusion );
        }

        internal void WriteExtrusion( Vector3D extrusion ) => WriteVector3D( 210, extrusion );

        /// <summary>
        /// Keeps only the low 24 RGB bits and drops alpha, e.g. 0xFF102030 becomes 0x102030. When
        /// the RGB part is 0, no tag is written.
        /// </summary>
        void WriteArgbColor( int groupCode, ArgbColor c )
        {
            int i = unchecked(c.Argb & 0xffffff);
            if ( i != 0 )
                WriteValue( groupCode, i );
        }

        /// <summary>
        /// ByLayer is omitted here because writeDefault is false.
        /// </summary>
        internal void WriteEntityColor( int groupCode, EntityColor color ) => WriteEntityColorWithLayer( groupCode, color, false );

        /// <summary>
        /// ByLayer becomes 256 only when writeDefault is set, ByBlock becomes 0, and an indexed
        /// color writes its index. Any other color writes the index that DxfIndexedColorSet picks
        /// for its ARGB value. For versions after AC1015, a ByColor color also writes its RGB value
        /// at groupCode+358; for code 62, that extra tag is 420.
        /// </summary>
        internal void WriteEntityColorWithLayer( int groupCode, EntityColor color, bool writeDefault )
        {
            if ( color == EntityColor.ByLayer )
            {
                if ( writeDefault )
                    WriteInt16( groupCode, 256 );
                return;
            }

            if ( color == EntityColor.ByBlock )
            {
                WriteInt16( groupCode, 0 );
                return;
            }

            if ( color.ColorType == ColorType.ByColorIndex )
            {
                WriteInt16( groupCode, color.ColorIndex );
                return;
            }

            WriteInt16( groupCode, DxfIndexedColorSet.GetColorIndex( color.ToArgbColor() ) );
            if ( version > DxfVersion.AC1015 && color.ColorType == ColorType.ByColor )
                WriteValue( 358 + groupCode, color.Rgb );
        }

        /// <summary>
        /// In this wrapper chain, WriteColor uses ByLayer as the default without forcing it,
        /// WriteColorDefault lets the caller force the default, and WriteColorWithDefault allows
        /// true colors.
        /// </summary>
        internal void WriteColor( int groupCode, Color color ) => WriteColorDefault( groupCode, color, false );

        internal void WriteColorDefault( int groupCode, Color color, bool writeDefault ) =>
            WriteColorWithDefault( groupCode, color, Color.ByLayer, writeDefault );

        internal void WriteColorWithDefault( int groupCode, Color color, Color defaultColor, bool writeDefault ) =>
            WriteColorFull( groupCode, color, defaultColor, writeDefault, true );

        /// <summary>
        /// Returns without writing when the color equals the default and writeDefault is false.
        /// Otherwise it checks, in this order: None maps to 257, ByLayer to 256, ByBlock to 0, and
        /// indexed colors to their index. Any other color is converted to ARGB using the classic
        /// indexed palette, and the matching index is written. For versions after AC1015 with true
        /// colors allowed, a ByColor RGB follows at groupCode+358. If a color name or color book
        /// name is set, extended color info follows at groupCode+368 (430 for code 62).
        /// </summary>
        internal void WriteColorFull( int groupCode, Color color, Color defaultColor, bool writeDefault, bool trueColorsAllowed )
        {
            if ( color == defaultColor && !writeDefault )
                return;

            if ( color == Color.None )
            {
                WriteInt16( groupCode, 257 );
                return;
            }

            if ( color == Color.ByLayer )
            {
                WriteInt16( groupCode, 256 );
                return;
            }

            if ( color == Color.ByBlock )
            {
                WriteInt16( groupCode, 0 );
                return;
            }

            if ( color.ColorType == ColorType.ByColorIndex )
            {
                WriteInt16( groupCode, color.ColorIndex );
                return;
            }

            WriteInt16( groupCode, DxfIndexedColorSet.GetColorIndex( color.ToArgbColor( DxfIndexedColorSet.AcadClassicIndexedColors ) ) );
            if ( version > DxfVersion.AC1015 && trueColorsAllowed )
            {
                if ( color.ColorType == ColorType.ByColor )
                    WriteValue( 358 + groupCode, color.Rgb );
                if ( !string.IsNullOrEmpty( color.Name ) || !string.IsNullOrEmpty( color.ColorBookName ) )
                    WriteValue( 368 + groupCode, color.GetExtendedColorInfo() );
            }
        }

        /// <summary>
        /// Subclass markers are written only when the header's SupportH flag is set. The
        /// dynamic-block writers below write code 100 directly with WriteValue, so they emit it
        /// regardless of that flag.
        /// </summary>
        internal void WriteSubclassMarker( string val )
        {
            if ( model.Header.SupportH )
                WriteValue( 100, val );
        }

        /// <summary>
        /// Extended-data pairs start with a 1070 short carrying the target group code, followed by
        /// the value under its extended-data code. A null object gives an empty string at 1005
        /// instead of a handle.
        /// </summary>
        void WriteXDataHandle( int groupCode, DxfHandledObject dxfHandledObject )
        {
            WriteValue( 1070, (short) groupCode );
            WriteValue( 1005, dxfHandledObject == null ? string.Empty : dxfHandledObject.Handle );
        }

        void WriteXDataString( int groupCode, string val )
        {
            WriteValue( 1070, (short) groupCode );
            WriteValue( 1000, val );
        }

        void WriteXDataInt16( int groupCode, short val )
        {
            WriteValue( 1070, (short) groupCode );
            WriteValue( 1070, val );
        }

        /// <summary>
        /// The unsigned value is cast to short, so 40000 is written as -25536.
        /// </summary>
        void WriteXDataUInt16( int groupCode, ushort val )
        {
            WriteValue( 1070, (short) groupCode );
            WriteValue( 1070, (short) val );
        }

        void WriteXDataInt32( int groupCode, int val )
        {
            WriteValue( 1070, (short) groupCode );
            WriteValue( 1071, val );
        }

        /// <summary>
        /// Bools go out as a 1070 pair with value 1 or 0.
        /// </summary>
        void WriteXDataBool( int groupCode, bool val ) => WriteXDataInt16( groupCode, val ? (short) 1 : (short) 0 );

        void WriteXDataDouble( int groupCode, double val )
        {
            WriteValue( 1070, (short) groupCode );
            WriteValue( 1040, val );
        }

        /// <summary>
        /// Counts the number of times a particular unsupported object has been written.
        /// </summary>
        /// <param name="objectName"></param>
        internal void CountUnsupportedObject( string objectName )
        {
            // The first occurrence of a name creates its record, so after the first call for a
            // name its Count is 1, and each later call adds one.
            if ( !unsupportedObjects.TryGetValue( objectName, out var objectCount ) )
            {
                objectCount = new UnsupportedObject( objectName );
                unsupportedObjects[ objectName ] = objectCount;
            }

            objectCount.Count++;
        }

        /// <summary>
        /// The result depends on the writer's target version as well as the name.
        /// </summary>
        string ResolveVersionName( string objectDxfName )
        {
            return LegacyNameNormalizer.NormalizeName( version, objectDxfName );
        }

        /// <summary>
        /// Exposes the writer's options object.
        /// </summary>
        internal ExtendedDataVisitor Options => options;

        /// <summary>
        /// Each of these per-type entry points forwards to one body writer below.
        /// </summary>
        void WriteEvalGraph( DxfEvalGraph dxfEvalGraph ) => WriteEvalGraphBody( dxfEvalGraph );

        void WriteAlignmentParameter( DxfBlockAlignmentParameter dxfBlockAlignmentParameter ) =>
            WriteAlignmentParameter2( dxfBlockAlignmentParameter );

        void WriteFlipParameter( DxfBlockFlipParameter dxfBlockFlipParameter ) =>
            WriteFlipParameterBody( dxfBlockFlipParameter );

        void WriteLinearParameter( DxfBlockLinearParameter dxfBlockLinearParameter ) =>
            WriteLinearParameterBody( dxfBlockLinearParameter );

        void WritePolarParameter( DxfBlockPolarParameter dxfBlockPolarParameter ) =>
            WritePolarParameterBody( dxfBlockPolarParameter );

        void WriteRotationParameter( DxfBlockRotationParameter dxfBlockRotationParameter ) =>
            WriteRotationParameterBody( dxfBlockRotationParameter );

        void WriteXYParameter( DxfBlockXYParameter dxfBlockXyParameter ) =>
            WriteXYParameter2( dxfBlockXyParameter );

        void WriteBasePointParameter( DxfBlockBasePointParameter dxfBlockBasePointParameter ) =>
            WriteBasePointParameter2( dxfBlockBasePointParameter );

        void WriteLookUpParameter( DxfBlockLookUpParameter dxfBlockLookupParameter ) =>
            WriteLookUpParameterBody( dxfBlockLookupParameter );

        void WriteVisibilityParameter( DxfBlockVisibilityParameter dxfBlockVisibilityParameter ) =>
            WriteVisibilityParameterBody( dxfBlockVisibilityParameter );

        void WritePropertiesTable( DxfBlockPropertiesTable dxfBlockPropertiesTable ) =>
            WritePropertiesTableBody( dxfBlockPropertiesTable );

        void WriteArrayAction( DxfBlockArrayAction dxfBlockArrayAction ) =>
            WriteArrayAction2( dxfBlockArrayAction );

        void WriteFlipAction( DxfBlockFlipAction dxfBlockFlipAction ) =>
            WriteFlipActionBody( dxfBlockFlipAction );

        void WriteLookupAction( DxfBlockLookupAction dxfBlockLookupAction ) =>
            WriteLookupActionBody( dxfBlockLookupAction );

        void WriteMoveAction( DxfBlockMoveAction dxfBlockMoveAction ) =>
            WriteMoveActionBody( dxfBlockMoveAction );

        void WritePolarStretchAction( DxfBlockPolarStretchAction dxfBlockPolarStretchAction ) =>
            WritePolarStretchActionBody( dxfBlockPolarStretchAction );

        void WriteStretchAction( DxfBlockStretchAction dxfBlockStretchAction ) =>
            WriteStretchActionBody( dxfBlockStretchAction );

        void WriteRotateAction( DxfBlockRotateAction dxfBlockRotateAction ) =>
            WriteRotateActionBody( dxfBlockRotateAction );

        void WriteScaleAction( DxfBlockScaleAction dxfBlockScaleAction ) =>
            WriteScaleActionBody( dxfBlockScaleAction );

        void WritePointParameter( DxfBlockPointParameter dxfBlockPointParameter ) =>
            WritePointParameterBody( dxfBlockPointParameter );

        void WriteUserParameter( DxfBlockUserParameter dxfBlockUserParameter ) =>
            WriteUserParameterBody( dxfBlockUserParameter );

        /// <summary>
        /// Writes the evaluation graph: object header, marker, and LastNodeId at both 96 and 97.
        /// Then it writes the nodes and edges; each count comes from DynamicBlockHelpers, and
        /// records are written in index order with their index first.
        /// </summary>
        void WriteEvalGraphBody( DxfEvalGraph dxfEvalGraph )
        {
            WriteObjectHeader( dxfEvalGraph );
            WriteValue( 100, StringLookup.GetString( 101605 ) );
            WriteValue( 96, dxfEvalGraph.LastNodeId.Id );
            WriteValue( 97, dxfEvalGraph.LastNodeId.Id );

            int n = DynamicBlockHelpers.CountGraphNodes( dxfEvalGraph.Nodes );
            for ( int i = 0; i < n; i++ )
            {
                // Each node record holds its index at 91, a constant 32 at 93, the node id at 95,
                // and the expression's handle at 360. Then come the first and last incoming and
                // outgoing edge indices, all at 92.
                WriteValue( 91, i );
                WriteValue( 93, 32 );
                WriteValue( 95, dxfEvalGraph.Nodes[ i ].Id.Id );
                // The expression handle is written raw, not through WriteObjectReference, so the
                // expression is not queued here and a zero handle is not rejected.
                WriteValue( 360, dxfEvalGraph.Nodes[ i ].Expression.Handle );
                WriteValue( 92, dxfEvalGraph.Nodes[ i ].FirstIncomingEdge );
                WriteValue( 92, dxfEvalGraph.Nodes[ i ].LastIncomingEdge );
                WriteValue( 92, dxfEvalGraph.Nodes[ i ].FirstOutgoingEdge );
                WriteValue( 92, dxfEvalGraph.Nodes[ i ].LastOutgoingEdge );
            }

            n = DynamicBlockHelpers.CountGraphEdges( dxfEvalGraph.Edges );
            for ( int i = 0; i < n; i++ )
            {
                // Each edge record holds its index at 92, flags at 93, reference count at 94, and
                // start and end nodes at 91. Then come the previous/next incoming, previous/next
                // outgoing and reverse edge indices, all at 92.
                WriteValue( 92, i );
                WriteValue( 93, dxfEvalGraph.Edges[ i ].Flags );
                WriteValue( 94, dxfEvalGraph.Edges[ i ].ReferenceCount );
                WriteValue( 91, dxfEvalGraph.Edges[ i ].StartNode );
                WriteValue( 91, dxfEvalGraph.Edges[ i ].EndNode );
                WriteValue( 92, dxfEvalGraph.Edges[ i ].PreviousIncoming );
                WriteValue( 92, dxfEvalGraph.Edges[ i ].NextIncoming );
                WriteValue( 92, dxfEvalGraph.Edges[ i ].PreviousOutgoing );
                WriteValue( 92, dxfEvalGraph.Edges[ i ].NextOutgoing );
                WriteValue( 92, dxfEvalGraph.Edges[ i ].ReverseEdgeIndex );
            }
        }

        /// <summary>
        /// Writes the single-point parameter base first, then this subclass: label text,
        /// description, and label position at 1011/1021/1031.
        /// </summary>
        void WritePointParameterBody( DxfBlockPointParameter dxfBlockPointParameter )
        {
            WriteSinglePointParameter( dxfBlockPointParameter );
            WriteValue( 100, StringLookup.GetString( 101591 ) );
            WriteValue( 303, dxfBlockPointParameter.LabelText );
            WriteValue( 304, dxfBlockPointParameter.Description );
            WritePoint3D( 1011, dxfBlockPointParameter.LabelPosition );
        }

        /// <summary>
        /// The 16-bit field is widened to an int for code 90. The variable is referenced at 330 and
        /// queued if it is a DxfObject. Code 309 gets a fixed lookup string, not a field.
        /// </summary>
        void WriteUserParameterBody( DxfBlockUserParameter dxfBlockUserParameter )
        {
            WriteSinglePointParameter( dxfBlockUserParameter );
            WriteValue( 100, StringLookup.GetString( 101583 ) );
            WriteValue( 90, (int) dxfBlockUserParameter.UnknownInt16 );
            WriteObjectReference( 330, dxfBlockUserParameter.Variable );
            WriteValue( 301, dxfBlockUserParameter.UnknownString );
            WriteValue( 309, StringLookup.GetString( 101560 ) );
            WriteValue( 170, dxfBlockUserParameter.ValueType );
        }

        /// <summary>
        /// The first flag is written as a byte at 281, but the second as an int at 91. Then come
        /// the parameter's handle set and each visibility state.
        /// </summary>
        void WriteVisibilityParameterBody( DxfBlockVisibilityParameter dxfBlockVisibilityParameter )
        {
            WriteSinglePointParameter( dxfBlockVisibilityParameter );
            WriteValue( 100, StringLookup.GetString( 101531 ) );
            WriteValue( 281, (byte) ( dxfBlockVisibilityParameter.UnknownFlag ? 1 : 0 ) );
            WriteValue( 301, dxfBlockVisibilityParameter.LabelText );
            WriteValue( 302, dxfBlockVisibilityParameter.Description );
            WriteValue( 91, dxfBlockVisibilityParameter.UnknownFlag2 ? 1 : 0 );

            // This list is count-prefixed: 93 carries the number of handles from the helper,
            // followed by one 331 reference each.
            int length = DynamicBlockHelpers.CountHandledObjectList( dxfBlockVisibilityParameter.HandleSet );
            WriteValue( 93, length );
            for ( int i = 0; i < length; i++ )
                WriteObjectReference( 331, dxfBlockVisibilityParameter.HandleSet[ i ] );

            // For each state, the name goes at 303, the first selection set as a 94 count plus 332
            // references, and the second as a 95 count plus 333 references. For example, a state
            // with 2 and 0 entries writes 303, 94=2, 332, 332, 95=0.
            length = DynamicBlockHelpers.CountVisibilityStates( dxfBlockVisibilityParameter.VisibilityStates );
            WriteValue( 92, length );
            for ( int j = 0; j < length; j++ )
            {
                WriteValue( 303, dxfBlockVisibilityParameter.VisibilityStates[ j ].Name );

                int setLength = DynamicBlockHelpers.CountHandledObjectList( dxfBlockVisibilityParameter.VisibilityStates[ j ].SelectionSet1 );
                WriteValue( 94, setLength );
                for ( int i = 0; i < setLength; i++ )
                    WriteObjectReference( 332, dxfBlockVisibilityParameter.VisibilityStates[ j ].SelectionSet1[ i ] );

                setLength = DynamicBlockHelpers.CountHandledObjectList( dxfBlockVisibilityParameter.VisibilityStates[ j ].SelectionSet2 );
                WriteValue( 95, setLength );
                for ( int i = 0; i < setLength; i++ )
                    WriteObjectReference( 333, dxfBlockVisibilityParameter.VisibilityStates[ j ].SelectionSet2[ i ] );
            }
        }

        /// <summary>
        /// Column definition: parameter reference, two ints, a string, the connection string and
        /// id, two values through WriteXRecordValue, five flags at 290 to 294, another string and a
        /// trailing reference. Code 340 appears both first and last.
        /// </summary>
        void WritePropertiesTableColumn( DxfBlockPropertiesTableColumnDefinition columnDef )
        {
            WriteObjectReference( 340, columnDef.Parameter );
            WriteValue( 170, columnDef.UnknownInt1 );
            WriteValue( 171, columnDef.UnknownInt2 );
            WriteValue( 300, columnDef.UnknownString1 );
            WriteValue( 301, columnDef.ConnectionPoint.ConnectionString );
            WriteValue( 90, columnDef.ConnectionPoint.ConnectionPointId.Id );
            WriteXRecordValue( columnDef.UnknownValue1, true );
            WriteXRecordValue( columnDef.DefaultDoNotMatchValue, true );
            WriteValue( 290, columnDef.UnknownFlag1 );
            WriteValue( 291, columnDef.UnknownFlag2 );
            WriteValue( 292, columnDef.UnknownFlag3 );
            WriteValue( 293, columnDef.UnknownFlag4 );
            WriteValue( 294, columnDef.UnknownFlag5 );
            WriteValue( 302, columnDef.UnknownString2 );
            WriteObjectReference( 340, columnDef.UnknownObject1 );
        }

        /// <summary>
        /// Table layout: column count at 91 followed by each column definition, then the row count
        /// at 92 followed by each row, then the trailing fields.
        /// </summary>
        void WritePropertiesTableBody( DxfBlockPropertiesTable dxfBlockPropertiesTable )
        {
            WriteSinglePointParameter( dxfBlockPropertiesTable );
            WriteValue( 100, StringLookup.GetString( 101502 ) );
            WriteValue( 90, dxfBlockPropertiesTable.NodeId.Id );
            WriteValue( 300, dxfBlockPropertiesTable.TableName );
            WriteValue( 301, dxfBlockPropertiesTable.DescriptionString );

            // ColumnInformation.Length is read directly, so the array must be non-null here,
            // unlike DataNodeId below.
            int colCount = dxfBlockPropertiesTable.ColumnInformation.Length;
            WriteValue( 91, colCount );
            foreach ( DxfBlockPropertiesTableColumnDefinition column in dxfBlockPropertiesTable.ColumnInformation )
                WritePropertiesTableColumn( column );

            // A null DataNodeId means zero rows.
            int rowCount = dxfBlockPropertiesTable.DataNodeId == null ? 0 : dxfBlockPropertiesTable.DataNodeId.Length;
            WriteValue( 92, rowCount );
            // Each row writes its node id at 90 and then one value per column. Data is indexed
            // column first, so row j reads Data[i][j] for each column i. With 2 columns and 3
            // rows, that gives 90, Data[0][0], Data[1][0], then 90, Data[0][1], Data[1][1], and so
            // on.
            for ( int j = 0; j < rowCount; j++ )
            {
                WriteValue( 90, dxfBlockPropertiesTable.DataNodeId[ j ] );
                for ( int i = 0; i < colCount; i++ )
                    WriteXRecordValue( dxfBlockPropertiesTable.Data[ i ][ j ], true );
            }

            WriteValue( 93, dxfBlockPropertiesTable.Unknown1 );
            WriteValue( 290, dxfBlockPropertiesTable.PropertiesCanBeModifiedIndividually );
            WriteValue( 291, dxfBlockPropertiesTable.UnknownFlag2 );
            WriteValue( 292, dxfBlockPropertiesTable.UnknownFlag3 );
        }

        void WriteConnectionPoints( DxfConnectionPoint[] points, int connectionIdGroupCode, int connectionStringGroupCode ) =>
            WriteConnectionPointsEx( points, connectionIdGroupCode, connectionStringGroupCode, false );

        /// <summary>
        /// Writes as many connection points as the helper counts, using base+i as the code for
        /// point i in each list. Interleaved, two points at 92/301 give 92, 301, 93, 302. Not
        /// interleaved, the scale action's 94/303 give 94, 95, 303, 304.
        /// </summary>
        void WriteConnectionPointsEx( DxfConnectionPoint[] points, int connectionIdGroupCode, int connectionStringGroupCode, bool interleaved )
        {
            int srcLen = DynamicBlockHelpers.CountConnectionPoints( points );
            if ( interleaved )
            {
                for ( int i = 0; i < srcLen; i++ )
                {
                    WriteValue( connectionIdGroupCode + i, points[ i ].ConnectionPointId.Id );
                    WriteValue( connectionStringGroupCode + i, points[ i ].ConnectionString );
                }
            }
            else
            {
                for ( int i = 0; i < srcLen; i++ )
                    WriteValue( connectionIdGroupCode + i, points[ i ].ConnectionPointId.Id );
                for ( int i = 0; i < srcLen; i++ )
                    WriteValue( connectionStringGroupCode + i, points[ i ].ConnectionString );
            }
        }

        /// <summary>
        /// Writes a single connection point at fixed codes, with no index offset.
        /// </summary>
        void WriteConnectionPoint( DxfConnectionPoint point, int connectionIdGroupCode, int connectionStringGroupCode )
        {
            WriteValue( connectionIdGroupCode, point.ConnectionPointId.Id );
            WriteValue( connectionStringGroupCode, point.ConnectionString );
        }

        /// <summary>
        /// Tail shared by move and stretch actions: distance coefficient at 140, angle offset at
        /// 141, and scale type as a byte at 280.
        /// </summary>
        void WriteAngleOffsetAction( DxfBlockAngleOffsetAction action )
        {
            WriteValue( 140, action.DistanceCoefficient );
            WriteValue( 141, action.AngleOffset );
            WriteValue( 280, (byte) action.ScaleType );
        }

        /// <summary>
        /// Writes the action base, marker and interleaved connections first. Then come frame
        /// points, stretched entities and stretched nodes, each count-prefixed with a short, and
        /// finally the shared angle-offset tail.
        /// </summary>
        void WriteStretchActionBody( DxfBlockStretchAction dxfBlockStretchAction )
        {
            WriteAction( dxfBlockStretchAction );
            WriteValue( 100, StringLookup.GetString( 101461 ) );
            WriteConnectionPointsEx( dxfBlockStretchAction.ActionConnections, 92, 301, true );

            int nFrames = DynamicBlockHelpers.CountPoints2D( dxfBlockStretchAction.Frame );
            // The counts in this method are written as shorts at codes 72 through 76.
            WriteValue( 72, (short) nFrames );
            for ( int i = 0; i < nFrames; i++ )
                WritePoint2D( 1011, dxfBlockStretchAction.Frame[ i ] );
            int nStretchEntities = DynamicBlockHelpers.CountStretchEntities( dxfBlockStretchAction.StretchEntities );
            WriteValue( 73, (short) nStretchEntities );
            // Each stretched entity gets a reference at 331 (queued if a DxfObject), its
            // point-index count at 74, and the indexes as ints at 94.
            for ( int i = 0; i < nStretchEntities; i++ )
            {
                WriteObjectReference( 331, dxfBlockStretchAction.StretchEntities[ i ].Entity );
                int nPtsIdx = DynamicBlockHelpers.CountInts( dxfBlockStretchAction.StretchEntities[ i ].PointIndexes );
                WriteValue( 74, (short) nPtsIdx );
                for ( int j = 0; j < nPtsIdx; j++ )
                    WriteValue( 94, dxfBlockStretchAction.StretchEntities[ i ].PointIndexes[ j ] );
            }

            int nStretchNodes = DynamicBlockHelpers.CountStretchNodes( dxfBlockStretchAction.StretchNodes );
            WriteValue( 75, (short) nStretchNodes );
            // Each stretched node gets its node id at 95, its index count at 76, and its indexes
            // at 94.
            for ( int i = 0; i < nStretchNodes; i++ )
            {
                WriteValue( 95, dxfBlockStretchAction.StretchNodes[ i ].Node.Id );
                int nPtsIdx = DynamicBlockHelpers.CountInts( dxfBlockStretchAction.StretchNodes[ i ].PointIndexes );
                WriteValue( 76, (short) nPtsIdx );
                for ( int j = 0; j < nPtsIdx; j++ )
                    WriteValue( 94, dxfBlockStretchAction.StretchNodes[ i ].PointIndexes[ j ] );
            }

            WriteAngleOffsetAction( dxfBlockStretchAction );
        }

        /// <summary>
        /// Writes the base-point action fields and marker, then connection ids from 94 onward and
        /// strings from 303 onward.
        /// </summary>
        void WriteScaleActionBody( DxfBlockScaleAction dxfBlockScaleAction )
        {
            WriteBasePointAction( dxfBlockScaleAction );
            WriteValue( 100, StringLookup.GetString( 101454 ) );
            WriteConnectionPoints( dxfBlockScaleAction.ActionConnections, 94, 303 );
        }

        /// <summary>
        /// Writes an empty string at listGroupCode first, then the flags. Bounds, increment and
        /// list values follow at consecutive codes starting from boundedBelowGroupCode. For the
        /// rotation angle (96, 141, 175, 307), that gives 307 empty, 96 flags, 141 lower, 142
        /// upper, 143 increment, 175 list count, then each list value at 144.
        /// </summary>
        internal void WriteValueSet(
            DxfBlockParametersValueSet valueSet, short valueSetFlagsGroupCode, short boundedBelowGroupCode, short listCountGroupCode, short listGroupCode)
        {
            WriteValue( listGroupCode, string.Empty );
            WriteValue( valueSetFlagsGroupCode, (int) valueSet.ValueSetFlags );
            WriteValue( boundedBelowGroupCode, valueSet.BoundedBelow );
            WriteValue( boundedBelowGroupCode + 1, valueSet.BoundedAbove );
            WriteValue( boundedBelowGroupCode + 2, valueSet.Increment );
            int listCount = DynamicBlockHelpers.CountDoubles( valueSet.List );
            WriteValue( listCountGroupCode, (short) listCount );
            for ( int i = 0; i < listCount; i++ )
                WriteValue( boundedBelowGroupCode + 3, valueSet.List[ i ] );
        }

        /// <summary>
        /// Writes the two-point parameter base, marker and labels, then the start point at 1011,
        /// the label offset at 140, and the angle value set.
        /// </summary>
        void WriteRotationParameterBody( DxfBlockRotationParameter dxfBlockRotationParameter )
        {
            WriteTwoPointsParameter( dxfBlockRotationParameter );
            WriteValue( 100, StringLookup.GetString( 101433 ) );
            WriteValue( 305, dxfBlockRotationParameter.LabelText );
            WriteValue( 306, dxfBlockRotationParameter.Description );
            WritePoint3D( 1011, dxfBlockRotationParameter.StartPoint );
            WriteValue( 140, dxfBlockRotationParameter.LabelOffset);
            WriteValueSet( dxfBlockRotationParameter.Angle, 96, 141, 175, 307 );
        }

        /// <summary>
        /// The rotate action writes a single connection, at 94 and 303.
        /// </summary>
        void WriteRotateActionBody( DxfBlockRotateAction dxfBlockRotateAction )
        {
            WriteBasePointAction( dxfBlockRotateAction );
            WriteValue( 100, StringLookup.GetString( 101406 ) );
            WriteConnectionPoint( dxfBlockRotateAction.ActionConnection, 94, 303 );
        }

        /// <summary>
        /// Uses different codes from the stretch action. The frame count is at 73, and the rotate
        /// selection at 72/331. Entities go at 74/332 with indexes as shorts at 76, and nodes at
        /// 78/98 with indexes at 76. Then 141 and 140 are written in that order, instead of calling
        /// WriteAngleOffsetAction.
        /// </summary>
        void WritePolarStretchActionBody( DxfBlockPolarStretchAction action )
        {
            WriteAction( action );
            WriteValue( 100, StringLookup.GetString( 101878 ) );
            WriteConnectionPointsEx( action.ActionConnections, 92, 301, true );

            int nFrames = DynamicBlockHelpers.CountPoints2D( action.Frame );
            WriteValue( 73, (short) nFrames );
            for ( int i = 0; i < nFrames; i++ )
                WritePoint2D( 1011, action.Frame[ i ] );

            int nSelSets = DynamicBlockHelpers.CountHandledObjectList( action.RotateSelection );
            WriteValue( 72, (short) nSelSets );
            for ( int i = 0; i < nSelSets; i++ )
                WriteObjectReference( 331, action.RotateSelection[ i ] );

            int nStChData = DynamicBlockHelpers.CountStretchEntities( action.StretchEntities );
            WriteValue( 74, (short) nStChData );
            for ( int i = 0; i < nStChData; i++ )
            {
                WriteObjectReference( 332, action.StretchEntities[ i ].Entity );
                int nPtsIdx = DynamicBlockHelpers.CountInts( action.StretchEntities[ i ].PointIndexes );
                WriteValue( 75, (short) nPtsIdx );
                for ( int j = 0; j < nPtsIdx; j++ )
                    WriteValue( 76, (short) action.StretchEntities[ i ].PointIndexes[ j ] );
            }

            int nConnChData = DynamicBlockHelpers.CountStretchNodes( action.StretchNodes );
            WriteValue( 78, (short) nConnChData );
            for ( int i = 0; i < nConnChData; i++ )
            {
                WriteValue( 98, action.StretchNodes[ i ].Node.Id );
                int nPtsIdx = DynamicBlockHelpers.CountInts( action.StretchNodes[ i ].PointIndexes );
                WriteValue( 79, (short) nPtsIdx );
                for ( int j = 0; j < nPtsIdx; j++ )
                    WriteValue( 76, (short) action.StretchNodes[ i ].PointIndexes[ j ] );
            }

            WriteValue( 141, action.DistanceCoefficient);
            WriteValue( 140, action.AngleOffset);

            // A null second set still writes a 77 count of 0, so the count tag is always present.
            if ( action.SelectionSet2 != null )
            {
                WriteValue( 77, (short) action.SelectionSet2.Length );
                foreach ( DxfEvalGraph.GraphNodeId id in action.SelectionSet2 )
                    WriteValue( 91, id.Id );
            }
            else
                WriteValue( 77, (short) 0 );
        }

        /// <summary>
        /// The polar parameter has two value sets: the distance set uses 141 to 144, and the angle
        /// set uses 145 to 148.
        /// </summary>
        void WritePolarParameterBody( DxfBlockPolarParameter dxfBlockPolarPar )
        {
            WriteTwoPointsParameter( dxfBlockPolarPar );
            WriteValue( 100, StringLookup.GetString( 101866 ) );
            WriteValue( 305, dxfBlockPolarPar.LabelText );
            WriteValue( 306, dxfBlockPolarPar.Description );
            WriteValue( 307, dxfBlockPolarPar.AngleLabelText );
            WriteValue( 308, dxfBlockPolarPar.AngleDescription );
            WriteValue( 140, dxfBlockPolarPar.LabelOffset);
            WriteValueSet( dxfBlockPolarPar.Distance, 96, 141, 175, 309 );
            WriteValueSet( dxfBlockPolarPar.Angle, 97, 145, 176, 410 );
        }

        /// <summary>
        /// Writes the block element base first, passing arrayLabel through to WriteBlockElement.
        /// Then come the marker and two flags as bytes at 280 and 281.
        /// </summary>
        void WriteParameterBase( DxfBlockParameter dxfBlockPar, bool arrayLabel )
        {
            WriteBlockElement( dxfBlockPar, arrayLabel );
            WriteValue( 100, StringLookup.GetString( 101826 ) );
            WriteValue( 280, (byte) ( dxfBlockPar.ShowProperties ? 1 : 0 ) );
            WriteValue( 281, (byte) ( dxfBlockPar.ChainActions ? 1 : 0 ) );
        }

        /// <summary>
        /// Writes the action base and marker, then interleaved connections from 92/301, then the
        /// angle-offset tail.
        /// </summary>
        void WriteMoveActionBody( DxfBlockMoveAction dxfBlockMoveAction )
        {
            WriteAction( dxfBlockMoveAction );
            WriteValue( 100, StringLookup.GetString( 101823 ) );
            WriteConnectionPointsEx( dxfBlockMoveAction.ActionConnections, 92, 301, true );
            WriteAngleOffsetAction( dxfBlockMoveAction );
        }

        /// <summary>
        /// Writes the single-point base, the labels, and the action id at 94.
        /// </summary>
        void WriteLookUpParameterBody( DxfBlockLookUpParameter dxfBlockLookupPar )
        {
            WriteSinglePointParameter( dxfBlockLookupPar );
            WriteValue( 100, StringLookup.GetString( 101803 ) );
            WriteValue( 303, dxfBlockLookupPar.LabelText );
            WriteValue( 304, dxfBlockLookupPar.Description );
            WriteValue( 94, dxfBlockLookupPar.ActionId.Id );
        }

        /// <summary>
        /// Writes the row and column counts, an empty 301, and every text cell at 302 in stored
        /// order. Then comes one block of column information per column, and finally a byte flag at
        /// 280.
        /// </summary>
        void WriteLookupActionBody( DxfBlockLookupAction dxfBlockLookupAction )
        {
            WriteAction( dxfBlockLookupAction );
            WriteValue( 100, StringLookup.GetString( 101762 ) );
            WriteValue( 92, dxfBlockLookupAction.NumberOfRows );
            WriteValue( 93, dxfBlockLookupAction.NumberOfColumns );
            WriteValue( 301, string.Empty );
            // The text array is flat, so 2 rows and 3 columns read Text[0] through Text[5]; the
            // product is computed in unsigned arithmetic.
            for ( uint i = 0; i < dxfBlockLookupAction.NumberOfRows * dxfBlockLookupAction.NumberOfColumns; i++ )
                WriteValue( 302, dxfBlockLookupAction.Text[ (int) i ] );
            // Each column writes an empty 303, id at 94, resource type at 95, type at 96, a
            // property-type byte at 282, the unmatched value at 305, an allow-editing byte at 281,
            // and connection text at 304.
            for ( uint i = 0; i < dxfBlockLookupAction.NumberOfColumns; i++ )
            {
                WriteValue( 303, string.Empty );
                WriteValue( 94, dxfBlockLookupAction.Information[ (int) i ].Id.Id );
                WriteValue( 95, dxfBlockLookupAction.Information[ (int) i ].ResourceType );
                WriteValue( 96, dxfBlockLookupAction.Information[ (int) i ].Type );
                WriteValue( 282, (byte) ( dxfBlockLookupAction.Information[ (int) i ].PropertyType ? 1 : 0 ) );
                WriteValue( 305, dxfBlockLookupAction.Information[ (int) i ].Unmatched );
                WriteValue( 281, (byte) ( dxfBlockLookupAction.Information[ (int) i ].AllowEditing ? 1 : 0 ) );
                WriteValue( 304, dxfBlockLookupAction.Information[ (int) i ].ConnectionText );
            }

            WriteValue( 280, (byte) ( dxfBlockLookupAction.UnknownFlag ? 1 : 0 ) );
        }

        /// <summary>
        /// Writes the two-point base, marker, labels and label offset, then the distance value set:
        /// empty string at 307, flags at 96, values at 141 to 144, count at 175.
        /// </summary>
        void WriteLinearParameterBody( DxfBlockLinearParameter dxfBlockLinearPar )
        {
            WriteTwoPointsParameter( dxfBlockLinearPar );
            WriteValue( 100, StringLookup.GetString( 101756 ) );
            WriteValue( 305, dxfBlockLinearPar.LabelText );
            WriteValue( 306, dxfBlockLinearPar.Description );
            WriteValue( 140, dxfBlockLinearPar.LabelOffset);
            WriteValueSet( dxfBlockLinearPar.Distance, 96, 141, 175, 307 );
        }

        /// <summary>
        /// Writes the labels, the two state names at 307 and 308, the label position at
        /// 1012/1022/1032, and one connection at 309 and 96.
        /// </summary>
        void WriteFlipParameterBody( DxfBlockFlipParameter dxfBlockFlipParameter )
        {
            WriteTwoPointsParameter( dxfBlockFlipParameter );
            WriteValue( 100, StringLookup.GetString( 101715 ) );
            WriteValue( 305, dxfBlockFlipParameter.LabelText );
            WriteValue( 306, dxfBlockFlipParameter.Description );
            WriteValue( 307, dxfBlockFlipParameter.NotFlippedState );
            WriteValue( 308, dxfBlockFlipParameter.FlippedState );
            WritePoint3D( 1012, dxfBlockFlipParameter.LabelPosition );
            WriteValue( 309, dxfBlockFlipParameter.Connection.ConnectionString );
            WriteValue( 96, dxfBlockFlipParameter.Connection.ConnectionPointId.Id );
        }

        /// <summary>
        /// Writes the action base and marker, then connection ids from 92 onward and strings from
        /// 301 onward, not interleaved.
        /// </summary>
        void WriteFlipActionBody( DxfBlockFlipAction dxfBlockFlipAction )
        {
            WriteAction( dxfBlockFlipAction );
            WriteValue( 100, StringLookup.GetString( 101708 ) );
            WriteConnectionPoints( dxfBlockFlipAction.ActionConnections, 92, 301 );
        }
    }
}

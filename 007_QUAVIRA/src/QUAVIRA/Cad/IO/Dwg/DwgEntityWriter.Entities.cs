/*
 * Serializes CAD entities into DWG object records, choosing field layouts by the target version
 * (R12–R14, R15, R18, and later). Each entity Visit method writes its fields into the bit writer
 * and then calls WriteObjectRecord. That call prefixes the buffered bytes with their size, appends
 * a CRC, and records the handle and its stream offset in objectLocations. Shared helpers write the
 * common parts: the entity header's handle references, dimension and insert fields, and attribute
 * bodies. WriteInsertAttributes temporarily takes over the previousEntity and nextEntity fields so
 * that an insert's attributes form their own chain, then restores them.
 */
using System;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.InventorDrawing;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO.Dwg;

internal partial class DwgEntityWriter :
   IEntityVisitor, IObjectVisitor, DxfHatch.BoundaryPath.IEdgeVisitor
{
   /// <summary>
   /// Writes the entity's handle references: reactors, the extension dictionary, layer, linetype,
   /// previous and next links, color, material and plot style. R15 matches both the previous/next
   /// block and the R15+ layer block, so it gets both. R12–R14 write the layer and any non-ByLayer
   /// linetype in the first block. From R15 on, the linetype pointer is left out when the linetype
   /// is ByLayer, ByBlock or Continuous. The previous/next soft pointers appear only up to R15 and
   /// only when handles are not contiguous; a null neighbour becomes handle 0 through
   /// WriteReference.
   /// </summary>
   private void WriteEntityHeader( 
      DxfEntity entity, DxfEntity previous, DxfEntity next )
   {
      WritePersistentReactors( entity );
      WriteExtensionDictionary( entity.ExtensionDictionary );
      if (
         version >= DxfVersion.Dxf12
         && version <= DxfVersion.Dxf14
      )
      {
         writer.WriteHardPointerReference( model.GetLayer( entity ) );
         if ( !HasByLayerLineType( entity ) )
         {
            writer.WriteHardPointerReference( entity.LineType );
         }
      }
      if (
         version <= DxfVersion.Dxf15
         && !handlesContiguous
      )
      {
         WriteSoftPointer( entity, previous );
         WriteSoftPointer( entity, next );
      }
      // A color object is referenced only from R18 on. It must already have a handle, because a
      // zero handle could not be resolved later, so the method throws instead of writing it.
      if ( version >= DxfVersion.Dxf18 && entity.DxfColor != null )
      {
         if ( entity.DxfColor.Handle == 0 )
         {
            throw new Exception( "Entity has null color object." );
         }
         writer.WriteHardPointerReference( entity.DxfColor );
      }
      if ( version >= DxfVersion.Dxf15 )
      {
         writer.WriteHardPointerReference( model.GetLayer( entity ) );
         if (
            !HasByLayerLineType( entity ) &&
            entity.LineType != model.ByBlockLineType &&
            entity.LineType != model.ContinuousLineType
         )
         {
            writer.WriteHardPointerReference( entity.LineType );
         }
         // The material pointer needs a version above R18, while the plot style pointer is written
         // from R15 whenever one is set.
         if (
            version > DxfVersion.Dxf18
            && entity.Material != null
         )
         {
            writer.WriteHardPointerReference( entity.Material );
         }
         if ( entity.PlotStyle != null )
         {
            writer.WriteHardPointerReference( entity.PlotStyle );
         }
      }
   }

   /// <summary>
   /// Writes one soft pointer for each persistent reactor. Objects whose ManagesReactors is false
   /// contribute no reactor references at all.
   /// </summary>
   public void WritePersistentReactors( DxfHandledObject handledObject )
   {
      if ( handledObject.ManagesReactors )
      {
         foreach ( DxfHandledObject reactorObj in handledObject.PersistentReactors )
         {
            writer.WriteSoftPointerReference( reactorObj );
         }
      }
   }

   public void WriteSoftPointer( IDxfHandledObject owner, IDxfHandledObject handledObject )
   {
      WriteReference(
         ReferenceType.SoftPointerReference, owner, handledObject
      );
   }

   /// <summary>
   /// A null target is written as handle 0 with the requested reference type. A non-null target
   /// goes through the writer's handle-reference encoding.
   /// </summary>
   public void WriteReference(
      ReferenceType referenceType,
      IDxfHandledObject owner,
      IDxfHandledObject handledObject
   )
   {
      if ( handledObject == null )
      {
         writer.WriteHandle( referenceType, 0UL );
      }
      else
      {
         writer.WriteHandleReference( referenceType, handledObject );
      }
   }

   /// <summary>
   /// Before R18 the hard-ownership reference is always written, even when the dictionary is null.
   /// From R18 on it is written only for a non-null dictionary. A non-null dictionary is also
   /// queued with EnqueueObject so that it gets its own record later.
   /// </summary>
   public void WriteExtensionDictionary( DxfDictionary dictionary )
   {
      if ( version < DxfVersion.Dxf18 || dictionary != null )
      {
         writer.WriteHardOwnershipReference( dictionary );
      }
      if ( dictionary != null )
      {
         EnqueueObject( dictionary );
      }
   }

   /// <summary>
   /// Hands the handle code and child flag to the object, which writes its own handle, then has it
   /// write its chain of object handles through this writer.
   /// </summary>
   public void WriteObject(
      short handleCode, DxfHandledObject handledObject, bool hasChild
   )
   {
      handledObject.WriteHandle( this, handleCode, hasChild );
      handledObject.WriteObjectHandleChain( this );
   }

   private void WriteRecordStart()
   {
      writer.Reset();
   }

   public void WriteRecordEnd()
   {
      // Reserves a long-sized slot in the writer for the record end.
      writer.WriteLongPlaceholder();
   }

   /// <summary>
   /// Frames the entity buffer as one object record in the output stream. It flushes the bit
   /// writer, notes the record's start offset, and then writes through a CompressedWriter seeded
   /// with 0xC0C1 so that a CRC builds up. The size, the optional varint and the buffer all pass
   /// through that CRC writer. The CRC itself is written directly to the stream as a UInt16, so it
   /// is not part of its own checksum.
   /// </summary>
   public void WriteObjectRecord( DxfHandledObject handledObject )
   {
      BeginObjectRecord();
      long position = stream.Position;
      CompressedWriter crcStream = new CompressedWriter( stream, 0xC0C1 );
      long patchBitPosition = 0;
      uint memoryStreamLength = (uint)entityBuffer.Length;
      if ( version > DxfVersion.Dxf21 )
      {
         // Above R21, the writer must be a Dwg2007Writer, or the cast throws. The patch value is
         // the buffer length in bits minus the writer's HandleOffset. For example, a 100-byte
         // buffer gives 800 bits, and with a HandleOffset of 650 the value written is 150.
         patchBitPosition =
            ( entityBuffer.Length << 3 ) - ( (Dwg2007.Dwg2007Writer)writer ).HandleOffset;
      }
      DwgPrimitiveCodec.WriteModularShort( crcStream, memoryStreamLength, recordState );
      if ( version > DxfVersion.Dxf21 )
      {
         DwgPrimitiveCodec.WriteUnsignedLongVarint( crcStream, (ulong)patchBitPosition, recordState );
      }
      crcStream.Write( entityBuffer.GetBuffer(), 0, (int)entityBuffer.Length );
      StreamHelpers.WriteUInt16Traced( stream, crcStream.Crc, recordState );
      // objectLocations pairs the handle with the offset captured before the size prefix, so that
      // offset points at the start of the framed record.
      objectLocations.Add( new HandleOffset( handledObject.Handle, position ) );
   }

   private void BeginObjectRecord()
   {
      // Flushing first makes sure entityBuffer holds every pending bit before its length is read.
      writer.Flush();
   }

   /// <summary>
   /// Serializes the extended-data values into the separate dataWriter buffer, then writes the byte
   /// length, the AppId handle and the raw bytes. A length above 65535 throws before anything goes
   /// to the main writer. dataWriter is reset at the start and again at the end, so bytes from one
   /// call never leak into the next.
   /// </summary>
   public void WriteExtendedData( DxfExtendedData extendedData )
   {
      dataWriter.Reset();
      foreach ( IExtendedDataValue extendedDataValue in extendedData.Values )
      {
         extendedDataValue.Accept( dataWriter );
      }
      if ( dataWriter.Stream.Length > 65535L )
      {
         throw new ArgumentOutOfRangeException( "extendedData" );
      }
      writer.WriteBitShort( (short)dataWriter.Stream.Length );
      writer.WriteHandleReference( ReferenceType.HardPointerReference, extendedData.AppId.Handle );
      writer.WriteBytes(
         dataWriter.Stream.GetBuffer(), 0, (int)dataWriter.Stream.Length
      );
      dataWriter.Reset();
   }

   private void WriteLegacyPadding()
   {
      // Before R21 a zero bit short goes into the stream here; later versions write nothing.
      if ( version < DxfVersion.Dxf21 )
      {
         writer.WriteBitShort( 0 );
      }
   }

   public string EncodeString( string str )
   {
      // Delegates to LegacyNameNormalizer with the current target version, so the same name can
      // come out differently depending on the version.
      return LegacyNameNormalizer.NormalizeName( version, str );
   }

   #region IEntityVisitor Members

   /// <summary>
   /// A face with fewer than four points repeats its first point as the fourth. R12–R14 write all
   /// four points in full, followed by the invisible-edge flags.
   /// </summary>
   public void Visit( Dxf3DFace entity )
   {
      WriteEntity( entity, false );
      if ( version >= DxfVersion.Dxf12 && version <= DxfVersion.Dxf14 )
      {
         writer.WriteBitPoint3D( entity.Points[0] );
         writer.WriteBitPoint3D( entity.Points[1] );
         writer.WriteBitPoint3D( entity.Points[2] );
         if ( entity.Points.Count >= 4 )
         {
            writer.WriteBitPoint3D( entity.Points[3] );
         }
         else
         {
            writer.WriteBitPoint3D( entity.Points[0] );
         }
         writer.WriteBitShort( (short)entity.GetInvisibleEdgeFlags() );
      }
      if ( version >= DxfVersion.Dxf15 )
      {
         InvisibleEdgeFlags invisibleEdgeFlags = entity.GetInvisibleEdgeFlags();
         // From R15 on, one bit marks that all edges are visible, and a second bit marks a first
         // point with Z equal to 0. When that second bit is set, only the first point's X and Y
         // are written raw. Each later point is coded against the point before it, and the edge
         // flags follow only when some edge is invisible.
         bool flag = invisibleEdgeFlags == InvisibleEdgeFlags.None;
         writer.WriteBit( flag );
         Point3D point3D = entity.Points[0];
         bool flag2 = point3D.Z == 0.0;
         writer.WriteBit( flag2 );
         writer.WriteRawDouble( point3D.X );
         writer.WriteRawDouble( point3D.Y );
         if ( !flag2 )
         {
            writer.WriteRawDouble( point3D.Z );
         }
         Point3D point3D2 = entity.Points[1];
         writer.WriteBitPoint3DWithDefault( point3D2, point3D );
         Point3D point3D3 = entity.Points[2];
         writer.WriteBitPoint3DWithDefault( point3D3, point3D2 );
         if ( entity.Points.Count >= 4 )
         {
            Point3D point3D4 = entity.Points[3];
            writer.WriteBitPoint3DWithDefault( point3D4, point3D3 );
         }
         else
         {
            // With only three points, the fourth slot gets the first point again, coded against
            // the third.
            writer.WriteBitPoint3DWithDefault( point3D, point3D3 );
         }
         if ( !flag )
         {
            writer.WriteBitShort( (short)invisibleEdgeFlags );
         }
      }
      WriteObjectRecord( entity );
   }

   /// <summary>
   /// Arcs and circles share the same layout: center, radius, thickness, then the Z axis through
   /// the default-aware vector encoding. An arc adds its start and end angles after that.
   /// </summary>
   public void Visit( DxfArc arc )
   {
      WriteEntity( arc, false );
      writer.WriteBitPoint3D( arc.Center );
      writer.WriteBitDouble( arc.Radius );
      writer.WriteBitThickness( arc.Thickness );
      writer.WriteVector3DDefault( arc.ZAxis );
      writer.WriteBitDouble( arc.StartAngle );
      writer.WriteBitDouble( arc.EndAngle );
      WriteObjectRecord( arc );
   }

   public void Visit( DxfAttribute attribute )
   {
      WriteAttribute( attribute );
   }

   private void WriteAttribute( DxfAttribute attribute )
   {
      WriteAttributeBase( attribute );
      WriteObjectRecord( attribute );
   }

   /// <summary>
   /// Writes the fields that attributes and attribute definitions share: entity, text geometry,
   /// content, style and, above R21, a format version byte. attributeMode stays SingleLine unless
   /// the version is above R27 and an MText is attached. In the MText branch the tag, flags and
   /// lock bit are written there, and the trailing single-line block is skipped.
   /// </summary>
   private void WriteAttributeBase( DxfAttributeBase attribute )
   {
      WriteEntity( attribute, false );
      WriteTextGeometry( attribute );
      WriteTextContent( attribute );
      WriteTextStyle( attribute );
      if ( version > DxfVersion.Dxf21 )
      {
         writer.WriteByte( attribute.FormatVersion );
      }
      AttributeMode attributeMode = AttributeMode.SingleLine;
      if ( version > DxfVersion.Dxf27 )
      {
         DxfMText mtext = attribute.Mtext;
         // Above R27, a missing MText is marked with byte 1 and the attribute continues as
         // single-line.
         if ( mtext == null )
         {
            writer.WriteByte( 1 );
         }
         else
         {
            attributeMode = attribute.Mode;
            // An attached MText together with SingleLine mode is inconsistent, so the method
            // throws instead of writing a mixed layout.
            if ( attributeMode == AttributeMode.SingleLine )
            {
               throw new Exception( "Writing attribute with MText." );
            }
            writer.WriteByte( (byte)attribute.Mode );
            WriteMTextBody( mtext, true );
            // Annotative MText attributes carry the fixed MtextExtendedData bytes, preceded by
            // their length and followed by the registered application pointer. Non-annotative ones
            // write only a zero count.
            if ( attribute.IsAnnotative )
            {
               writer.WriteBitShort( (short)DxfAttributeBase.MtextExtendedData.Length );
               writer.WriteBytes( DxfAttributeBase.MtextExtendedData );
               writer.WriteHardPointerReference( attribute.RegisteredApplication );
               writer.WriteBitShort( 0 );
            }
            else
            {
               writer.WriteBitShort( 0 );
            }
            writer.WriteString( attribute.TagString );
            writer.WriteBitShort( 0 );
            writer.WriteByte(attribute.FlagsValue);
            writer.WriteBit( attribute.LockPosition );
         }
      }
      // Where the tag goes depends on the version. Before R21 it comes before the zero short and
      // the flags. From R21 on it comes after the lock-position bit, which exists only from R21.
      if ( attributeMode == AttributeMode.SingleLine )
      {
         if ( version < DxfVersion.Dxf21 )
         {
            writer.WriteString( attribute.TagString );
         }
         writer.WriteBitShort( 0 );
         writer.WriteByte(attribute.FlagsValue);
         if ( version >= DxfVersion.Dxf21 )
         {
            writer.WriteBit( attribute.LockPosition );
         }
         if ( version >= DxfVersion.Dxf21 )
         {
            writer.WriteString( attribute.TagString );
         }
      }
   }

   /// <summary>
   /// An attribute definition writes the shared attribute body, a definition version byte above
   /// R21, and then the prompt string.
   /// </summary>
   public void Visit( DxfAttributeDefinition attributeDefinition )
   {
      WriteAttributeBase( attributeDefinition );
      if ( version > DxfVersion.Dxf21 )
      {
         writer.WriteByte( attributeDefinition.DefinitionVersion );
      }
      writer.WriteString( attributeDefinition.PromptString );
      WriteObjectRecord( attributeDefinition );
   }

   public void Visit( DxfCircle circle )
   {
      WriteEntity( circle, false );
      writer.WriteBitPoint3D( circle.Center );
      writer.WriteBitDouble( circle.Radius );
      writer.WriteBitThickness( circle.Thickness );
      writer.WriteVector3DDefault( circle.ZAxis );
      WriteObjectRecord( circle );
   }

   /// <summary>
   /// Aligned and linear dimensions share WriteAlignedDimension. A linear dimension inserts its
   /// rotation after the oblique angle and before the dimension text.
   /// </summary>
   public void Visit( DxfDimension.Aligned aligned )
   {
      WriteAlignedDimension( aligned );
      WriteDimensionText( aligned );
      WriteDimensionStyleAndBlock( aligned );
      WriteObjectRecord( aligned );
   }

   public void Visit( DxfDimension.Angular3Point angular3Point )
   {
      WriteDimensionBase( angular3Point );
      writer.WriteBitPoint3D( angular3Point.DimensionLineArcPoint );
      writer.WriteBitPoint3D( angular3Point.ExtensionLine1StartPoint );
      writer.WriteBitPoint3D( angular3Point.ExtensionLine2StartPoint );
      writer.WriteBitPoint3D( angular3Point.AngleVertex );
      WriteDimensionText( angular3Point );
      WriteDimensionStyleAndBlock( angular3Point );
      WriteObjectRecord( angular3Point );
   }

   /// <summary>
   /// The four-point angular dimension writes only the X and Y of its arc point, as raw doubles,
   /// while the four extension-line points are written as full 3D points.
   /// </summary>
   public void Visit( DxfDimension.Angular4Point angular4Point )
   {
      WriteDimensionBase( angular4Point );
      writer.WriteRawDouble( angular4Point.DimensionLineArcPoint.X );
      writer.WriteRawDouble( angular4Point.DimensionLineArcPoint.Y );
      writer.WriteBitPoint3D( angular4Point.ExtensionLine1StartPoint );
      writer.WriteBitPoint3D( angular4Point.ExtensionLine1EndPoint );
      writer.WriteBitPoint3D( angular4Point.ExtensionLine2StartPoint );
      writer.WriteBitPoint3D( angular4Point.ExtensionLine2EndPoint );
      WriteDimensionText( angular4Point );
      WriteDimensionStyleAndBlock( angular4Point );
      WriteObjectRecord( angular4Point );
   }

   public void Visit( DxfDimension.Diametric diametric )
   {
      WriteDimensionBase( diametric );
      writer.WriteBitPoint3D( diametric.ArcLineIntersectionPoint1 );
      writer.WriteBitPoint3D( diametric.ArcLineIntersectionPoint2 );
      writer.WriteBitDouble( diametric.LeaderLength );
      WriteDimensionText( diametric );
      WriteDimensionStyleAndBlock( diametric );
      WriteObjectRecord( diametric );
   }

   public void Visit( DxfDimension.Linear linear )
   {
      WriteAlignedDimension( linear );
      writer.WriteBitDouble( linear.Rotation );
      WriteDimensionText( linear );
      WriteDimensionStyleAndBlock( linear );
      WriteObjectRecord( linear );
   }

   public void Visit( DxfDimension.Ordinate ordinate )
   {
      WriteDimensionBase( ordinate );
      writer.WriteBitPoint3D( ordinate.UcsOrigin );
      writer.WriteBitPoint3D( ordinate.FeaturePosition );
      writer.WriteBitPoint3D( ordinate.LeaderEndPoint );
      // ShowX is written as a whole byte, 1 for true and 0 for false.
      byte value = (byte)( ordinate.ShowX ? 1 : 0 );
      writer.WriteByte( value );
      WriteDimensionText( ordinate );
      WriteDimensionStyleAndBlock( ordinate );
      WriteObjectRecord( ordinate );
   }

   public void Visit( DxfDimension.Radial radial )
   {
      WriteDimensionBase( radial );
      writer.WriteBitPoint3D( radial.Center );
      writer.WriteBitPoint3D( radial.ArcLineIntersectionPoint );
      writer.WriteBitDouble( radial.LeaderLength );
      WriteDimensionText( radial );
      WriteDimensionStyleAndBlock( radial );
      WriteObjectRecord( radial );
   }

   public void Visit( DxfDimension.Arc arcDimension )
   {
      WriteDimensionBase( arcDimension );
      writer.WriteBitPoint3D( arcDimension.DimensionLineArcPoint );
      writer.WriteBitPoint3D( arcDimension.ExtensionLine1StartPoint );
      writer.WriteBitPoint3D( arcDimension.ExtensionLine2StartPoint );
      writer.WriteBitPoint3D( arcDimension.Center );
      writer.WriteBit( arcDimension.IsPartial );
      writer.WriteBitDouble( arcDimension.StartAngle );
      writer.WriteBitDouble( arcDimension.EndAngle );
      writer.WriteBit( arcDimension.HasLeader );
      writer.WriteBitPoint3D( arcDimension.LeaderPoint1 );
      writer.WriteBitPoint3D( arcDimension.LeaderPoint2 );
      WriteDimensionText( arcDimension );
      WriteDimensionStyleAndBlock( arcDimension );
      WriteObjectRecord( arcDimension );
   }

   private void WriteAlignedDimension( DxfDimension.Aligned aligned )
   {
      WriteDimensionBase( aligned );
      writer.WriteBitPoint3D( aligned.ExtensionLine1StartPoint );
      writer.WriteBitPoint3D( aligned.ExtensionLine2StartPoint );
      writer.WriteBitPoint3D( aligned.DimensionLineLocation );
      writer.WriteBitDouble( aligned.ObliqueAngle );
   }

   /// <summary>
   /// Writes the fields that every dimension type shares, before its specific points. The text
   /// middle point contributes only X and Y here, and the insertion point is split: Z comes early
   /// and X, Y come last. The flag byte sets 1 when the text middle point is not used and 8 when
   /// style overrides exist. For example, both conditions give 9. Before R21 the text string is
   /// written here; from R21 on it moves to WriteDimensionText.
   /// </summary>
   private void WriteDimensionBase( DxfDimension dimBase )
   {
      WriteEntity( dimBase, false );
      if ( version > DxfVersion.Dxf21 )
      {
         writer.WriteByte( dimBase.VersionNumber );
      }
      writer.WriteVector3D( dimBase.ZAxis );
      writer.WriteRawDouble( dimBase.TextMiddlePoint.X );
      writer.WriteRawDouble( dimBase.TextMiddlePoint.Y );
      writer.WriteBitDouble( dimBase.InsertionPoint.Z );
      byte value = 0;
      if ( !dimBase.UseTextMiddlePoint )
      {
         value |= 1;
      }
      if ( dimBase.DimensionStyleOverrides.HasOverrides )
      {
         value |= 8;
      }
      writer.WriteByte( value );
      if ( version < DxfVersion.Dxf21 )
      {
         writer.WriteString( dimBase.Text );
      }
      writer.WriteBitDouble( dimBase.TextRotation );
      writer.WriteBitDouble( dimBase.HorizontalDirection );
      writer.WriteBitDouble( dimBase.InsertionScaleFactor.X );
      writer.WriteBitDouble( dimBase.InsertionScaleFactor.Y );
      writer.WriteBitDouble( dimBase.InsertionScaleFactor.Z );
      writer.WriteBitDouble( dimBase.InsertionRotation );
      if ( version >= DxfVersion.Dxf15 )
      {
         writer.WriteBitShort( (short)dimBase.AttachmentPoint );
         writer.WriteBitShort( (short)dimBase.LineSpacingStyle );
         writer.WriteBitDouble( dimBase.LineSpacingFactor );
         writer.WriteBitDouble( dimBase.Measurement );
      }
      // From R21 on, three false bits are written at this point.
      if ( version >= DxfVersion.Dxf21 )
      {
         writer.WriteBit( false );
         writer.WriteBit( false );
         writer.WriteBit( false );
      }
      writer.WriteRawDouble( dimBase.InsertionPoint.X );
      writer.WriteRawDouble( dimBase.InsertionPoint.Y );
   }

   /// <summary>
   /// Writes the text only from R21 on, because older versions already wrote it inside
   /// WriteDimensionBase.
   /// </summary>
   private void WriteDimensionText( DxfDimension dimension )
   {
      if ( version >= DxfVersion.Dxf21 )
      {
         writer.WriteString( dimension.Text );
      }
   }

   private void WriteDimensionStyleAndBlock( DxfDimension dimension )
   {
      writer.WriteHardPointerReference( dimension.DimensionStyle );
      // A null block still produces a hard pointer slot, through the null-reference path of
      // WriteHardPointerReference.
      writer.WriteHardPointerReference( dimension.Block == null ? null : dimension.Block );
   }

   public void Visit( DxfEllipse ellipse )
   {
      WriteEntity( ellipse, false );
      writer.WriteBitPoint3D( ellipse.Center );
      writer.WriteVector3D( ellipse.MajorAxisEndPoint );
      writer.WriteVector3D( ellipse.ZAxis );
      writer.WriteBitDouble( ellipse.MinorToMajorRatio );
      writer.WriteBitDouble( ellipse.StartParameter );
      writer.WriteBitDouble( ellipse.EndParameter );
      WriteObjectRecord( ellipse );
   }

   /// <summary>
   /// Writes a hatch in a fixed order: gradient data from R18 on, plane, name, the solid bit,
   /// boundaries, style, pattern, seed points, and finally the boundary-object pointers. The solid
   /// bit is true when Pattern is null, and in that case the pattern angle, scale, double flag and
   /// pattern data are skipped.
   /// </summary>
   public void Visit( DxfHatch hatch )
   {
      WriteEntity( hatch, false );
      if ( version >= DxfVersion.Dxf18 )
      {
         // A missing gradient is written as DxfColorGradient.Empty, so the gradient fields are
         // present in every R18+ hatch.
         DxfColorGradient dxfColorGradient = hatch.ColorGradient ?? DxfColorGradient.Empty;
         writer.WriteBitLong( dxfColorGradient.Enabled ? 1 : 0 );
         writer.WriteBitLong( dxfColorGradient.Reserved1 );
         writer.WriteBitDouble( dxfColorGradient.Angle );
         writer.WriteBitDouble( dxfColorGradient.Shift );
         writer.WriteBitLong( dxfColorGradient.IsSingleColorGradient ? 1 : 0 );
         writer.WriteBitDouble( dxfColorGradient.ColorTint );
         writer.WriteBitLong( dxfColorGradient.GradientColors.Count );
         foreach ( DxfGradientColor gradientColor in dxfColorGradient.GradientColors )
         {
            writer.WriteBitDouble( gradientColor.Value );
            writer.WriteCmColor( gradientColor.Color );
         }
         writer.WriteString( dxfColorGradient.Name );
      }
      writer.WriteBitDouble( hatch.ElevationPoint.Z );
      writer.WriteVector3D( hatch.ZAxis );
      writer.WriteString( hatch.Name );
      writer.WriteBit( hatch.Pattern == null );
      writer.WriteBit( hatch.Associative );
      writer.WriteBitLong( hatch.BoundaryPaths.Count );
      bool flag = false;
      for ( int i = 0; i < hatch.BoundaryPaths.Count; i++ )
      {
         DxfHatch.BoundaryPath boundaryPath = hatch.BoundaryPaths[i];
         // Each path writes its own geometry through the edge visitor, followed by its boundary
         // object count. Finding any Derived path sets the flag that makes the pixel size get
         // written later.
         if ( ( boundaryPath.Type & BoundaryPathType.Derived ) != 0 )
         {
            flag = true;
         }
         boundaryPath.Accept( this );
         writer.WriteBitLong( boundaryPath.BoundaryObjects.Count );
      }
      writer.WriteBitShort( (short)hatch.HatchStyle );
      writer.WriteBitShort( (short)hatch.HatchPatternType );
      if ( hatch.Pattern != null )
      {
         writer.WriteBitDouble( hatch.HatchPatternAngle );
         writer.WriteBitDouble( hatch.Scale );
         writer.WriteBit( hatch.IsDouble );
         hatch.Pattern.Write( writer );
      }
      if ( flag )
      {
         writer.WriteBitDouble( hatch.PixelSize );
      }
      writer.WriteBitLong( hatch.SeedPoints.Count );
      for ( int j = 0; j < hatch.SeedPoints.Count; j++ )
      {
         writer.WriteRawPoint2D( hatch.SeedPoints[j] );
      }
      // The soft pointers to boundary objects come after all the hatch data, in path order and
      // then in object order within each path. They must match the counts written per path above.
      foreach ( DxfHatch.BoundaryPath boundaryPath2 in hatch.BoundaryPaths )
      {
         foreach ( DxfEntity boundaryObject in boundaryPath2.BoundaryObjects )
         {
            writer.WriteSoftPointerReference( boundaryObject );
         }
      }
      WriteObjectRecord( hatch );
   }

   public void Visit( DxfHelix helix )
   {
      // Helix, light and mesh entities write their own DWG body through WriteDwgData. This visitor
      // only closes the record.
      helix.WriteDwgData( this, false );
      WriteObjectRecord( helix );
   }

   public void Visit( DxfInsert insert )
   {
      WriteInsertBase( insert );
      // The array fields are written only when there is more than one row or column: column count,
      // then row count, then the two spacings.
      if ( insert.RowCount > 1 || insert.ColumnCount > 1 )
      {
         writer.WriteBitShort( (short)insert.ColumnCount );
         writer.WriteBitShort( (short)insert.RowCount );
         writer.WriteBitDouble( insert.ColumnSpacing );
         writer.WriteBitDouble( insert.RowSpacing );
      }
      WriteInsertBlock( insert );
      // The insert's record is written before its attributes, and each attribute, plus the closing
      // sequence end, then becomes a separate record.
      WriteObjectRecord( insert );
      if ( insert.Attributes.Count > 0 )
      {
         WriteInsertAttributes( insert );
      }
   }

   /// <summary>
   /// Both branches write the base and then the block references. The only difference is that the
   /// array fields go in between when there is more than one row or column. The viewport soft
   /// pointer comes after the block references.
   /// </summary>
   public void Visit( DxfIDBlockReference idBlockReference )
   {
      if ( idBlockReference.RowCount > 1 || idBlockReference.ColumnCount > 1 )
      {
         WriteInsertBase( idBlockReference );
         writer.WriteBitShort( (short)idBlockReference.ColumnCount );
         writer.WriteBitShort( (short)idBlockReference.RowCount );
         writer.WriteBitDouble( idBlockReference.ColumnSpacing );
         writer.WriteBitDouble( idBlockReference.RowSpacing );
         WriteInsertBlock( idBlockReference );
      }
      else
      {
         WriteInsertBase( idBlockReference );
         WriteInsertBlock( idBlockReference );
      }
      writer.WriteHandleReference( ReferenceType.SoftPointerReference, idBlockReference.Viewport );
      WriteObjectRecord( idBlockReference );
      if ( idBlockReference.Attributes.Count > 0 )
      {
         WriteInsertAttributes( idBlockReference );
      }
   }

   /// <summary>
   /// Writes each attribute of the insert as its own record, chained to its neighbours. For
   /// example, with attributes A0, A1 and A2, A0 gets previous null and next A1, A1 gets A0 and A2,
   /// and A2 gets A1 and null. The sequence end follows. Callers must ensure there is at least one
   /// attribute, because element 0 is read without a check. The outer previous/next entities and
   /// the current object are restored at the end.
   /// </summary>
   private void WriteInsertAttributes( DxfInsert insert )
   {
      SetCurrentObject( insert );
      DxfEntity savedPrevious = previousEntity;
      DxfEntity savedNext = nextEntity;
      int count = insert.Attributes.Count;
      previousEntity = null;
      DxfEntity attribute = insert.Attributes[0];
      for ( int i = 1; i < count; i++ )
      {
         nextEntity = insert.Attributes[i];
         WriteAttribute( (DxfAttribute)attribute );
         previousEntity = attribute;
         attribute = nextEntity;
      }
      nextEntity = null;
      WriteAttribute( (DxfAttribute)attribute );
      WriteSequenceEnd( insert.SeqEnd );
      previousEntity = savedPrevious;
      nextEntity = savedNext;
      SetCurrentObject( null );
   }

   private void WriteInsertBase( DxfInsertBase insertBase )
   {
      WriteEntity( insertBase, false );
      writer.WriteBitPoint3D( insertBase.InsertionPoint );
      if ( version >= DxfVersion.Dxf12 && version <= DxfVersion.Dxf14 )
      {
         writer.WriteVector3D( insertBase.ScaleFactor );
      }
      // From R15 on, the scale factor uses a two-bit code. Code 3 means the scale is (1,1,1), with
      // no values. Code 2 means a uniform scale with one raw X. Code 1 means X equals 1, with Y
      // and Z coded against 1. Code 0 writes a raw X, then Y and Z coded against X. For example,
      // (2,2,2) gives code 2 and 2.0, while (1,3,1) gives code 1.
      if ( version >= DxfVersion.Dxf15 )
      {
         if (
            insertBase.ScaleFactor.X == 1 &&
            insertBase.ScaleFactor.Y == 1 &&
            insertBase.ScaleFactor.Z == 1
         )
         {
            writer.WriteBitCode( 3 );
         }
         else if (
            insertBase.ScaleFactor.X == insertBase.ScaleFactor.Y &&
            insertBase.ScaleFactor.X == insertBase.ScaleFactor.Z
         )
         {
            writer.WriteBitCode( 2 );
            writer.WriteRawDouble( insertBase.ScaleFactor.X );
         }
         else if ( insertBase.ScaleFactor.X == 1.0 )
         {
            writer.WriteBitCode( 1 );
            writer.WriteBitDoubleWithDefault( insertBase.ScaleFactor.Y, 1.0 );
            writer.WriteBitDoubleWithDefault( insertBase.ScaleFactor.Z, 1.0 );
         }
         else
         {
            writer.WriteBitCode( 0 );
            writer.WriteRawDouble( insertBase.ScaleFactor.X );
            writer.WriteBitDoubleWithDefault( insertBase.ScaleFactor.Y, insertBase.ScaleFactor.X );
            writer.WriteBitDoubleWithDefault( insertBase.ScaleFactor.Z, insertBase.ScaleFactor.X );
         }
      }
      writer.WriteBitDouble( insertBase.Rotation );
      writer.WriteVector3D( insertBase.ZAxis );
      // One bit records whether attributes exist. From R18 on, their count follows when they do.
      bool flag = insertBase.Attributes.Count > 0;
      writer.WriteBit( flag );
      if ( version >= DxfVersion.Dxf18 && flag )
      {
         writer.WriteBitLong( insertBase.Attributes.Count );
      }
   }

   private void WriteInsertBlock( DxfInsertBase insertBase )
   {
      writer.WriteHardPointerReference( insertBase.Block );
      if ( insertBase.Attributes.Count > 0 )
      {
         // R12–R15 refer only to the first and last attribute with soft pointers. Later versions
         // own every attribute with a hard reference. Either way, the sequence end is owned last.
         if ( version >= DxfVersion.Dxf12 && version <= DxfVersion.Dxf15 )
         {
            writer.WriteSoftPointerReference( insertBase.Attributes[0] );
            writer.WriteSoftPointerReference( insertBase.Attributes[insertBase.Attributes.Count - 1] );
         }
         else if ( version > DxfVersion.Dxf15 )
         {
            for ( int i = 0; i < insertBase.Attributes.Count; i++ )
            {
               writer.WriteHardOwnershipReference( insertBase.Attributes[i] );
            }
         }
         writer.WriteHardOwnershipReference( insertBase.SeqEnd );
      }
   }

   public void Visit( DxfLeader leader )
   {
      WriteEntity( leader, false );
      // Leaders write fixed zero and false values in several slots, plus version-dependent sizes.
      // From R14 on, the offset from the annotation is added. Up to R21, the annotation height and
      // width are added.
      writer.WriteBit( false );
      writer.WriteBitShort( (short)leader.CreationType );
      writer.WriteBitShort( (short)leader.PathType );
      writer.WriteBitLong( leader.Vertices.Count );
      for ( int i = 0; i < leader.Vertices.Count; i++ )
      {
         writer.WriteBitPoint3D( leader.Vertices[i] );
      }
      writer.WriteBitPoint3D( leader.Origin );
      writer.WriteVector3D( leader.ZAxis );
      writer.WriteVector3D( leader.HorizontalDirection );
      writer.WriteVector3D( leader.LastVertexOffsetFromBlock );
      if ( version >= DxfVersion.Dxf14 )
      {
         writer.WriteVector3D( leader.LastVertexOffsetFromAnnotation );
      }
      if ( version >= DxfVersion.Dxf12 && version <= DxfVersion.Dxf14 )
      {
         writer.WriteBitDouble( leader.DimensionStyleOverrides.DimensionLineGap );
      }
      if ( version <= DxfVersion.Dxf21 )
      {
         writer.WriteBitDouble( leader.TextAnnotationHeight );
         writer.WriteBitDouble( leader.TextAnnotationWidth );
      }
      // The hook-line bit is true only for HookLineDirection.Same.
      writer.WriteBit( leader.HookLineDirection == HookLineDirection.Same );
      writer.WriteBit( leader.ArrowHeadEnabled );
      if ( version >= DxfVersion.Dxf12 && version <= DxfVersion.Dxf14 )
      {
         writer.WriteBitShort( 0 );
         // The R12–R14 arrow size is stored already scaled: the override's ArrowSize multiplied by
         // its ScaleFactor. For example, 0.18 × 2 gives 0.36.
         writer.WriteBitDouble(
            leader.DimensionStyleOverrides.ArrowSize *
            leader.DimensionStyleOverrides.ScaleFactor
         );
         writer.WriteBit( false );
         writer.WriteBit( false );
         writer.WriteBitShort( 0 );
         writer.WriteBitShort( 0 );
         writer.WriteBit( false );
         writer.WriteBit( false );
      }
      if ( version >= DxfVersion.Dxf15 )
      {
         writer.WriteBitShort( 0 );
         writer.WriteBit( false );
         writer.WriteBit( false );
      }
      writer.WriteHardPointerReference( leader.AssociatedAnnotation );
      writer.WriteHardPointerReference( leader.DimensionStyle );
      WriteObjectRecord( leader );
   }

   public void Visit( DxfLight light )
   {
      light.WriteDwgData( this, false );
      WriteObjectRecord( light );
   }

   public void Visit( DxfLine line )
   {
      WriteEntity( line, false );
      // R12–R14 write full points. From R15 on, the Z values are dropped when both are zero, and
      // each end coordinate is coded against the start.
      if ( version >= DxfVersion.Dxf12 && version <= DxfVersion.Dxf14 )
      {
         writer.WriteBitPoint3D( line.Start );
         writer.WriteBitPoint3D( line.End );
      }
      if ( version >= DxfVersion.Dxf15 )
      {
         // The flag is true only when both Z values are 0. For example, a line from (1,2,0) to
         // (4,2,0) sets the flag, writes start X as raw 1 and end X coded against 1, does the same
         // for Y, and writes no Z values.
         bool value = line.Start.Z == 0.0 && line.End.Z == 0.0;
         writer.WriteBit( value );
         writer.WriteRawDouble( line.Start.X );
         writer.WriteBitDoubleWithDefault( line.End.X, line.Start.X );
         writer.WriteRawDouble( line.Start.Y );
         writer.WriteBitDoubleWithDefault( line.End.Y, line.Start.Y );
         if ( !value )
         {
            writer.WriteRawDouble( line.Start.Z );
            writer.WriteBitDoubleWithDefault( line.End.Z, line.Start.Z );
         }
      }
      writer.WriteBitThickness( line.Thickness );
      writer.WriteVector3DDefault( line.ZAxis );
      WriteObjectRecord( line );
   }

   public void Visit( DxfMesh mesh )
   {
      mesh.WriteDwgData( this, false );
      WriteObjectRecord( mesh );
   }

   public void Visit( DxfLwPolyline lwPolyline )
   {
      WriteEntity( lwPolyline, false );
      // The lightweight polyline writes its own body straight into the bit writer, after the
      // entity data and before the record is closed.
      lwPolyline.Write( writer );
      WriteObjectRecord( lwPolyline );
   }

   #endregion
}

/*
 * Serializes the symbol-table records, block definitions, queued objects and the common entity
 * header into the binary DWG stream, with each field's presence and order chosen by the target
 * `version`. Table writers emit a record count followed by one hard-ownership handle per record.
 * Record writers place the name before or after the data depending on version, then write a soft
 * pointer back to their owning table. `WriteBlocks` walks each block's filtered entities while
 * keeping `previousEntity` and `nextEntity` set, because `WriteEntity` reads them to decide handle
 * contiguity. `WriteObjectQueue` drains a queue seeded with the root dictionary, which record
 * writers such as `WriteVPort` extend through `EnqueueObject`.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;
namespace QUAVIRA.Cad.IO.Dwg
{
  internal partial class DwgEntityWriter : IEntityVisitor, IObjectVisitor,
    DxfHatch.BoundaryPath.IEdgeVisitor
  {
    private void WriteUcs(DxfUcs ucs)
    {
      // The fixed type code passed here starts the record; every record writer below follows the
      // same pattern of opening with WriteObject and closing with WriteObjectRecord.
      WriteObject(63, ucs, false);
      // Before AC1021 the name is written, encoded, ahead of the flag header; from AC1021 on it is
      // written plainly after the geometry, so only one of the two branches runs for any version.
      if (version < DxfVersion.AC1021)
      {
        writer.WriteString(EncodeString(ucs.Name));
      }
      WriteTableRecordHeader(ucs);
      writer.WriteBitPoint3D(ucs.Origin);
      writer.WriteVector3D(ucs.XAxis);
      writer.WriteVector3D(ucs.YAxis);
      // From AC1015 on, elevation is followed by two zero shorts, keeping later fields aligned
      // with what readers of those versions expect.
      if (version >= DxfVersion.AC1015)
      {
        writer.WriteBitDouble(ucs.Elevation);
        writer.WriteBitShort(0);
        writer.WriteBitShort(0);
      }
      if (version >= DxfVersion.AC1021)
      {
        writer.WriteString(ucs.Name);
      }
      // Back-reference to the owning UCS table, then reactors and extension dictionary, in the
      // same order every table record uses.
      writer.WriteSoftPointerReference(model.UcsTable);
      WritePersistentReactors(ucs);
      WriteExtensionDictionary(ucs.ExtensionDictionary);
      writer.WriteHardPointerReference(null);
      // Two extra null hard pointers exist only from AC1015 on, matching the extra fields written
      // above for those versions.
      if (version >= DxfVersion.AC1015)
      {
        writer.WriteHardPointerReference(null);
        writer.WriteHardPointerReference(null);
      }
      WriteObjectRecord(ucs);
    }

    /// <summary>
    /// Versions before AC1021 store separate referenced and externally-dependent bits around legacy
    /// padding; newer versions fold the dependency into one short, 256 when externally dependent
    /// and 0 otherwise, and drop the referenced flag.
    /// </summary>
    public void WriteTableRecordHeader(DxfTableRecord tableRecord)
    {
      if (version < DxfVersion.AC1021)
      {
        writer.WriteBit(tableRecord.IsReferenced);
        WriteLegacyPadding();
        writer.WriteBit(tableRecord.IsExternallyDependent);
      }
      else
      {
        writer.WriteBitShort(tableRecord.IsExternallyDependent
          ? (short)256
          : (short)0);
      }
    }

    /// <summary>
    /// The count must equal the number of handles the loop writes, since both come from the same
    /// model.VPorts collection; records follow in collection order.
    /// </summary>
    private void WriteVPortTable()
    {
      WriteObject(64, model.VPortTable, false);
      writer.WriteBitLong(model.VPorts.Count);
      writer.WriteSoftPointerReference(null);
      WriteExtensionDictionary(model.VPortTable.ExtensionDictionary);
      foreach (DxfVPort vPort in model.VPorts)
      {
        writer.WriteHandleReference(ReferenceType.HardOwnership, vPort);
      }
      WriteObjectRecord(model.VPortTable);
    }

    private void WriteVPort(DxfVPort vPort)
    {
      WriteObject(65, vPort, false);
      if (version < DxfVersion.AC1021)
      {
        writer.WriteString(EncodeString(vPort.Name));
      }
      WriteTableRecordHeader(vPort);
      writer.WriteBitDouble(vPort.Height);
      // The second value is a width derived from the height, not the ratio itself: for example
      // Height 10 and AspectRatio 1.5 give 15.
      writer.WriteBitDouble(vPort.AspectRatio * vPort.Height);
      writer.WriteRawPoint2D(vPort.Center);
      writer.WriteBitPoint3D(vPort.Target);
      writer.WriteVector3D(vPort.Direction);
      writer.WriteBitDouble(vPort.TwistAngle);
      writer.WriteBitDouble(vPort.LensLength);
      writer.WriteBitDouble(vPort.FrontClippingPlane);
      writer.WriteBitDouble(vPort.BackClippingPlane);
      writer.WriteBit(vPort.PerspectiveMode);
      writer.WriteBit(vPort.FrontClippingActive);
      writer.WriteBit(vPort.BackClippingActive);
      // The model property is negated, so a true ClipFrontNotAtEye writes a 0 bit.
      writer.WriteBit(!vPort.ClipFrontNotAtEye);
      if (version >= DxfVersion.AC1015)
      {
        writer.WriteByte((byte)vPort.RenderMode);
      }
      if (version >= DxfVersion.AC1021)
      {
        writer.WriteBit(vPort.UseDefaultLighting);
        writer.WriteByte((byte)vPort.DefaultLightingType);
        writer.WriteBitDouble(vPort.Brightness);
        writer.WriteBitDouble(vPort.Contrast);
        writer.WriteCmColor(vPort.AmbientColor);
      }
      writer.WriteRawPoint2D(vPort.BottomLeft);
      writer.WriteRawPoint2D(vPort.TopRight);
      writer.WriteBit(vPort.FollowUCS);
      writer.WriteBitShort(vPort.CircleZoomPercent);
      // The two constant true bits sit between the model flags to keep the fixed field layout;
      // they do not come from the viewport.
      writer.WriteBit(true);
      writer.WriteBit(vPort.DisplayUcs);
      writer.WriteBit(true);
      writer.WriteBit(vPort.ShowGrid);
      writer.WriteRawVector2D(vPort.GridSpacing);
      writer.WriteBit(vPort.Snap);
      // Only an isometric snap style sets this bit; every other style writes 0.
      writer.WriteBit(vPort.SnapStyle == SnapStyle.Isometric);
      writer.WriteBitShort(vPort.SnapIsoPair);
      writer.WriteBitDouble(vPort.SnapRotationAngle);
      writer.WriteRawPoint2D(vPort.SnapBasePoint);
      writer.WriteRawVector2D(vPort.SnapSpacing);
      if (version >= DxfVersion.AC1015)
      {
        // The leading false bit and the embedded UCS origin, axes, elevation and orthographic type
        // appear only from AC1015 on.
        writer.WriteBit(false);
        writer.WriteBit(vPort.UcsPerViewport);
        writer.WriteBitPoint3D(vPort.Ucs.Origin);
        writer.WriteVector3D(vPort.Ucs.XAxis);
        writer.WriteVector3D(vPort.Ucs.YAxis);
        writer.WriteBitDouble(vPort.Ucs.Elevation);
        writer.WriteBitShort((short)vPort.UcsOrthographicType);
      }
      if (version >= DxfVersion.AC1021)
      {
        writer.WriteBitShort((short)vPort.GridFlags);
        writer.WriteBitShort(vPort.MinorGridLinesPerMajorGridLine);
      }
      if (version >= DxfVersion.AC1021)
      {
        writer.WriteString(vPort.Name);
      }
      writer.WriteSoftPointerReference(model.VPortTable);
      WritePersistentReactors(vPort);
      WriteExtensionDictionary(vPort.ExtensionDictionary);
      writer.WriteHardPointerReference(null);
      // Visual style and sun are referenced only from AC1021 on; each non-null one is also
      // enqueued so WriteObjectQueue writes its record later, after this viewport.
      if (version >= DxfVersion.AC1021)
      {
        writer.WriteSoftPointerReference(null);
        writer.WriteHardPointerReference(vPort.VisualStyle);
        if (vPort.VisualStyle != null)
        {
          EnqueueObject(vPort.VisualStyle);
        }
        writer.WriteHardOwnershipReference(vPort.Sun);
        if (vPort.Sun != null)
        {
          EnqueueObject(vPort.Sun);
        }
      }
      // An orthographic type of 0 puts the UCS in the first of the two pointer slots and null in
      // the second; any other type swaps them, so the UCS always occupies exactly one slot.
      if (version >= DxfVersion.AC1015)
      {
        if (vPort.UcsOrthographicType == 0)
        {
          writer.WriteHardPointerReference(vPort.Ucs);
          writer.WriteHardPointerReference(null);
        }
        else
        {
          writer.WriteHardPointerReference(null);
          writer.WriteHardPointerReference(vPort.Ucs);
        }
      }
      WriteObjectRecord(vPort);
    }

    /// <summary>
    /// Same layout as the other table writers: count, null soft pointer, extension dictionary, then
    /// one hard-ownership handle per application id.
    /// </summary>
    private void WriteAppIdTable()
    {
      WriteObject(66, model.AppIdTable, false);
      writer.WriteBitLong(model.AppIds.Count);
      writer.WriteSoftPointerReference(null);
      WriteExtensionDictionary(model.AppIdTable.ExtensionDictionary);
      foreach (DxfAppId appId in model.AppIds)
      {
        writer.WriteHandleReference(ReferenceType.HardOwnership, appId);
      }
      WriteObjectRecord(model.AppIdTable);
    }

    private void WriteAppId(DxfAppId appId)
    {
      WriteObject(67, appId, false);
      if (version < DxfVersion.AC1021)
      {
        writer.WriteString(EncodeString(appId.Name));
      }
      WriteTableRecordHeader(appId);
      // A constant zero byte follows the header for every version; nothing from the app id feeds
      // it.
      writer.WriteByte(0);
      if (version >= DxfVersion.AC1021)
      {
        writer.WriteString(appId.Name);
      }
      writer.WriteSoftPointerReference(model.AppIdTable);
      WritePersistentReactors(appId);
      WriteExtensionDictionary(appId.ExtensionDictionary);
      writer.WriteHardPointerReference(null);
      WriteObjectRecord(appId);
    }

    /// <summary>
    /// The dimension style table differs from the other tables only by a zero byte after the count
    /// from AC1015 on.
    /// </summary>
    private void WriteDimensionStyleTable()
    {
      WriteObject(68, model.DimensionStyleTable, false);
      writer.WriteBitLong(model.DimensionStyles.Count);
      if (version >= DxfVersion.AC1015)
      {
        writer.WriteByte(0);
      }
      writer.WriteSoftPointerReference(null);
      WriteExtensionDictionary(model.DimensionStyleTable.ExtensionDictionary);
      foreach (DxfDimensionStyle dimStyle in model.DimensionStyles)
      {
        writer.WriteHandleReference(ReferenceType.HardOwnership, dimStyle);
      }
      WriteObjectRecord(model.DimensionStyleTable);
    }

    private void WriteDimensionStyle(DxfDimensionStyle dimStyle)
    {
      WriteObject(69, dimStyle, false);
      // Unlike the other records, the encoded name is written before the header for every version,
      // with no AC1021 branch after the data.
      writer.WriteString(EncodeString(dimStyle.Name));
      WriteTableRecordHeader(dimStyle);
      // Versions AC1012 through AC1014 use their own compact field order, mixing bits, bytes and
      // shorts; this block does not run for AC1015 and later, which write the same properties in a
      // different order below.
      if (version >= DxfVersion.AC1012 && version <= DxfVersion.AC1014)
      {
        writer.WriteBit(dimStyle.GenerateTolerances);
        writer.WriteBit(dimStyle.LimitsGeneration);
        writer.WriteBit(dimStyle.TextInsideHorizontal);
        writer.WriteBit(dimStyle.TextOutsideHorizontal);
        writer.WriteBit(dimStyle.SuppressFirstExtensionLine);
        writer.WriteBit(dimStyle.SuppressSecondExtensionLine);
        writer.WriteBit(dimStyle.AlternateUnitDimensioning);
        writer.WriteBit(dimStyle.TextOutsideExtensions);
        writer.WriteBit(dimStyle.SeparateArrowBlocks);
        writer.WriteBit(dimStyle.TextInsideExtensions);
        writer.WriteBit(dimStyle.SuppressOutsideExtensions);
        writer.WriteByte((byte)dimStyle.AlternateUnitDecimalPlaces);
        writer.WriteByte((byte)dimStyle.ZeroHandling);
        writer.WriteBit(dimStyle.SuppressFirstDimensionLine);
        writer.WriteBit(dimStyle.SuppressSecondDimensionLine);
        writer.WriteByte((byte)dimStyle.ToleranceAlignment);
        writer.WriteByte((byte)dimStyle.TextHorizontalAlignment);
        // The constant 3 is written in place of a model property; the AC1015 layout writes the
        // same constant as a short further down.
        writer.WriteByte(3);
        writer.WriteBit(
          dimStyle.CursorUpdate == CursorUpdate.ControlsTextAndLinePosition);
        writer.WriteByte((byte)dimStyle.ToleranceZeroHandling);
        writer.WriteByte((byte)dimStyle.AlternateUnitZeroHandling);
        writer.WriteByte((byte)dimStyle.AlternateUnitToleranceZeroHandling);
        writer.WriteByte((byte)dimStyle.TextVerticalAlignment);
        writer.WriteBitShort(0);
        writer.WriteBitShort((byte)dimStyle.AngularUnit);
        writer.WriteBitShort(dimStyle.DecimalPlaces);
        writer.WriteBitShort(dimStyle.ToleranceDecimalPlaces);
        writer.WriteBitShort((byte)dimStyle.AlternateUnitFormat);
        writer.WriteBitShort(dimStyle.AlternateUnitToleranceDecimalPlaces);
        writer.WriteBitDouble(dimStyle.ScaleFactor);
        writer.WriteBitDouble(dimStyle.ArrowSize);
        writer.WriteBitDouble(dimStyle.ExtensionLineOffset);
        writer.WriteBitDouble(dimStyle.DimensionLineIncrement);
        writer.WriteBitDouble(dimStyle.ExtensionLineExtension);
        writer.WriteBitDouble(dimStyle.Rounding);
        writer.WriteBitDouble(dimStyle.DimensionLineExtension);
        writer.WriteBitDouble(dimStyle.PlusTolerance);
        writer.WriteBitDouble(dimStyle.MinusTolerance);
        writer.WriteBitDouble(dimStyle.TextHeight);
        writer.WriteBitDouble(dimStyle.CenterMarkSize);
        writer.WriteBitDouble(dimStyle.TickSize);
        writer.WriteBitDouble(dimStyle.AlternateUnitScaleFactor);
        writer.WriteBitDouble(dimStyle.LinearScaleFactor);
        writer.WriteBitDouble(dimStyle.TextVerticalPosition);
        writer.WriteBitDouble(dimStyle.ToleranceScaleFactor);
        writer.WriteBitDouble(dimStyle.DimensionLineGap);
        writer.WriteString(dimStyle.PostFix);
        writer.WriteString(dimStyle.AlternateDimensioningSuffix);
        // Arrow blocks are written by name in this layout, and a missing block writes an empty
        // string instead of dereferencing null.
        writer.WriteString(dimStyle.ArrowBlock == null
          ? string.Empty
          : dimStyle.ArrowBlock.Name);
        writer.WriteString(dimStyle.FirstArrowBlock == null
          ? string.Empty
          : dimStyle.FirstArrowBlock.Name);
        writer.WriteString(dimStyle.SecondArrowBlock == null
          ? string.Empty
          : dimStyle.SecondArrowBlock.Name);
        writer.WriteCmColor(dimStyle.DimensionLineColor);
        writer.WriteCmColor(dimStyle.ExtensionLineColor);
        writer.WriteCmColor(dimStyle.TextColor);
      }
      // For AC1015 and later the properties are spread across several version-gated blocks that
      // interleave with AC1021-only fields, so the order of these if statements is part of the
      // format and must not be merged or reordered.
      if (version >= DxfVersion.AC1015)
      {
        writer.WriteString(dimStyle.PostFix);
        writer.WriteString(dimStyle.AlternateDimensioningSuffix);
        writer.WriteBitDouble(dimStyle.ScaleFactor);
        writer.WriteBitDouble(dimStyle.ArrowSize);
        writer.WriteBitDouble(dimStyle.ExtensionLineOffset);
        writer.WriteBitDouble(dimStyle.DimensionLineIncrement);
        writer.WriteBitDouble(dimStyle.ExtensionLineExtension);
        writer.WriteBitDouble(dimStyle.Rounding);
        writer.WriteBitDouble(dimStyle.DimensionLineExtension);
        writer.WriteBitDouble(dimStyle.PlusTolerance);
        writer.WriteBitDouble(dimStyle.MinusTolerance);
      }
      if (version >= DxfVersion.AC1021)
      {
        writer.WriteBitDouble(dimStyle.FixedExtensionLineLength);
        writer.WriteBitDouble(dimStyle.JoggedRadiusDimensionTransverseSegmentAngle);
        writer.WriteBitShort((short)dimStyle.TextBackgroundFillMode);
        writer.WriteCmColor(dimStyle.TextBackgroundColor);
      }
      if (version >= DxfVersion.AC1015)
      {
        writer.WriteBit(dimStyle.GenerateTolerances);
        writer.WriteBit(dimStyle.LimitsGeneration);
        writer.WriteBit(dimStyle.TextInsideHorizontal);
        writer.WriteBit(dimStyle.TextOutsideHorizontal);
        writer.WriteBit(dimStyle.SuppressFirstExtensionLine);
        writer.WriteBit(dimStyle.SuppressSecondExtensionLine);
        writer.WriteBitShort((byte)dimStyle.TextVerticalAlignment);
        writer.WriteBitShort((byte)dimStyle.ZeroHandling);
        writer.WriteBitShort((byte)dimStyle.AngularZeroHandling);
      }
      if (version >= DxfVersion.AC1021)
      {
        writer.WriteBitShort((short)dimStyle.ArcLengthSymbolPosition);
      }
      if (version >= DxfVersion.AC1015)
      {
        writer.WriteBitDouble(dimStyle.TextHeight);
        writer.WriteBitDouble(dimStyle.CenterMarkSize);
        writer.WriteBitDouble(dimStyle.TickSize);
        writer.WriteBitDouble(dimStyle.AlternateUnitScaleFactor);
        writer.WriteBitDouble(dimStyle.LinearScaleFactor);
        writer.WriteBitDouble(dimStyle.TextVerticalPosition);
        writer.WriteBitDouble(dimStyle.ToleranceScaleFactor);
        writer.WriteBitDouble(dimStyle.DimensionLineGap);
        writer.WriteBitDouble(dimStyle.AlternateUnitRounding);
        writer.WriteBit(dimStyle.AlternateUnitDimensioning);
        writer.WriteBitShort(dimStyle.AlternateUnitDecimalPlaces);
        writer.WriteBit(dimStyle.TextOutsideExtensions);
        writer.WriteBit(dimStyle.SeparateArrowBlocks);
        writer.WriteBit(dimStyle.TextInsideExtensions);
        writer.WriteBit(dimStyle.SuppressOutsideExtensions);
        writer.WriteCmColor(dimStyle.DimensionLineColor);
        writer.WriteCmColor(dimStyle.ExtensionLineColor);
        writer.WriteCmColor(dimStyle.TextColor);
        writer.WriteBitShort(dimStyle.AngularDimensionDecimalPlaces);
        writer.WriteBitShort(dimStyle.DecimalPlaces);
        writer.WriteBitShort(dimStyle.ToleranceDecimalPlaces);
        writer.WriteBitShort((short)dimStyle.AlternateUnitFormat);
        writer.WriteBitShort(dimStyle.AlternateUnitToleranceDecimalPlaces);
        writer.WriteBitShort((short)dimStyle.AngularUnit);
        writer.WriteBitShort((short)dimStyle.FractionFormat);
        writer.WriteBitShort((short)dimStyle.LinearUnitFormat);
        writer.WriteBitShort((short)dimStyle.DecimalSeparator);
        writer.WriteBitShort((short)dimStyle.TextMovement);
        writer.WriteBitShort((byte)dimStyle.TextHorizontalAlignment);
        writer.WriteBit(dimStyle.SuppressFirstDimensionLine);
        writer.WriteBit(dimStyle.SuppressSecondDimensionLine);
        writer.WriteBitShort((byte)dimStyle.ToleranceAlignment);
        writer.WriteBitShort((byte)dimStyle.ToleranceZeroHandling);
        writer.WriteBitShort((byte)dimStyle.AlternateUnitZeroHandling);
        writer.WriteBitShort((byte)dimStyle.AlternateUnitToleranceZeroHandling);
        writer.WriteBit(dimStyle.CursorUpdate ==
          CursorUpdate.ControlsTextAndLinePosition);
        writer.WriteBitShort(3);
      }
      if (version >= DxfVersion.AC1021)
      {
        writer.WriteBit(dimStyle.IsExtensionLineLengthFixed);
      }
      // The strict comparison limits text direction and the zero-suppression fields to versions
      // after AC1021, not AC1021 itself.
      if (version > DxfVersion.AC1021)
      {
        writer.WriteBit(
          dimStyle.TextDirection == TextDirection.RightToLeft);
        writer.WriteBitDouble(dimStyle.AltMzf);
        writer.WriteString(dimStyle.AltMzs);
        writer.WriteBitDouble(dimStyle.Mzf);
        writer.WriteString(dimStyle.Mzs);
      }
      if (version >= DxfVersion.AC1015)
      {
        writer.WriteBitShort(dimStyle.DimensionLineWeight);
        writer.WriteBitShort(dimStyle.ExtensionLineWeight);
      }
      // This false bit is written for every version, after all version-specific data and before
      // the references.
      writer.WriteBit(false);
      writer.WriteSoftPointerReference(model.DimensionStyleTable);
      WritePersistentReactors(dimStyle);
      WriteExtensionDictionary(dimStyle.ExtensionDictionary);
      writer.WriteHardPointerReference(null);
      // The text style pointer is written for every version; arrow blocks become handle references
      // from AC1015 on, and line types are added from AC1021 on.
      writer.WriteHardPointerReference(dimStyle.TextStyle);
      if (version >= DxfVersion.AC1015)
      {
        writer.WriteHardPointerReference(dimStyle.LeaderArrowBlock);
        writer.WriteHardPointerReference(dimStyle.ArrowBlock);
        writer.WriteHardPointerReference(dimStyle.FirstArrowBlock);
        writer.WriteHardPointerReference(dimStyle.SecondArrowBlock);
      }
      if (version >= DxfVersion.AC1021)
      {
        writer.WriteHardPointerReference(dimStyle.DimensionLineLineType);
        writer.WriteHardPointerReference(dimStyle.FirstExtensionLineLineType);
        writer.WriteHardPointerReference(dimStyle.SecondExtensionLineLineType);
      }
      WriteObjectRecord(dimStyle);
    }

    /// <summary>
    /// Writes the viewport entity header table, with the count and owned handles taken from
    /// model.VportEntityHeaders.
    /// </summary>
    private void WriteViewportTable()
    {
      WriteObject(70, model.VportEntityHeaderTable, false);
      writer.WriteBitLong(model.VportEntityHeaders.Count);
      writer.WriteSoftPointerReference(null);
      WriteExtensionDictionary(model.VportEntityHeaderTable.ExtensionDictionary);
      foreach (DxfViewportEntityHeader h in model.VportEntityHeaders)
      {
        writer.WriteHandleReference(ReferenceType.HardOwnership, h);
      }
      WriteObjectRecord(model.VportEntityHeaderTable);
    }

    /// <summary>
    /// nextInTable is supplied by the caller and written as a hard pointer, linking each header to
    /// the following one; passing null ends that chain.
    /// </summary>
    private void WriteViewportEntityHeader(DxfViewportEntityHeader h,
      DxfViewportEntityHeader nextInTable)
    {
      WriteObject(71, h, false);
      if (version < DxfVersion.AC1021)
      {
        // The name here is written without EncodeString, unlike the other records' pre-AC1021
        // names.
        writer.WriteString(h.Name);
      }
      WriteTableRecordHeader(h);
      writer.WriteBit(h.IsEnabled);
      if (version >= DxfVersion.AC1021)
      {
        writer.WriteString(h.Name);
      }
      WriteSoftPointer(h, model.VportEntityHeaderTable);
      WritePersistentReactors(h);
      WriteExtensionDictionary(h.ExtensionDictionary);
      writer.WriteHardPointerReference(null);
      // The soft pointer refers to the viewport entity that this header describes.
      writer.WriteSoftPointerReference(h.Viewport);
      writer.WriteHardPointerReference(nextInTable);
      WriteObjectRecord(h);
    }

    /// <summary>
    /// The block-begin entity carries the block's encoded name after the common entity data.
    /// </summary>
    private void WriteBlockBegin(DxfBlockBegin blockBegin)
    {
      WriteEntity(blockBegin, false);
      writer.WriteString(EncodeString(blockBegin.Block.Name));
      WriteObjectRecord(blockBegin);
    }

    private void WriteBlockEnd(DxfBlockEnd blockEnd)
    {
      WriteEntity(blockEnd, false);
      WriteObjectRecord(blockEnd);
    }

    /// <summary>
    /// Named blocks are written before anonymous ones, each as a begin entity, its contents and an
    /// end entity.
    /// </summary>
    private void WriteBlocks()
    {
      foreach (DxfBlock block in model.Blocks)
      {
        WriteBlock2(block);
      }
      foreach (DxfBlock block in model.AnonymousBlocks)
      {
        WriteBlock2(block);
      }
    }

    /// <summary>
    /// Entities are visited one step behind the loop index so that previousEntity and nextEntity
    /// are set while each entity is written. For entities A, B and C, A is written with previous
    /// null and next B, then B with A and C, and finally C after the loop with B and null.
    /// </summary>
    private void WriteBlock2(DxfBlock block)
    {
      List<DxfEntity> entities = GetBlockEntities(block);

      // currentBlock is the fallback owner that WriteEntity uses for its soft pointer when no
      // other handled object is current.
      currentBlock = block;
      previousEntity = null;
      nextEntity = null;

      WriteBlockBegin(block.BlockBegin);

      int n = entities.Count;
      if (n > 0)
      {
        previousEntity = null;
        DxfEntity entity = entities[0];
        for (int i = 1; i < n; i++)
        {
          nextEntity = entities[i];
          entity.Accept(this);
          previousEntity = entity;
          entity = nextEntity;
        }
        nextEntity = null;
        // Write last one here, because adjacent ones need to know about one another.
        entity.Accept(this);
      }

      // Both neighbours are cleared so the block-end entity, and anything written after this
      // block, sees no stale neighbours from the last entity.
      previousEntity = null;
      nextEntity = null;
      WriteBlockEnd(block.BlockEnd);
    }

    /// <summary>
    /// The list is built once per block and cached in blockEntities, so repeated calls return the
    /// same instance. Entities the filter rejects are left out, and for a block with a layout its
    /// viewports are appended after the regular entities.
    /// </summary>
    private List<DxfEntity> GetBlockEntities(DxfBlock block)
    {
      List<DxfEntity> entities;
      if (!blockEntities.TryGetValue(block, out entities))
      {
        entities = new List<DxfEntity>();
        foreach (DxfEntity entity in block.Entities)
        {
          // The filter is a visitor whose IsSupported result reflects the entity it visited last,
          // so it must be read straight after Accept.
          entity.Accept(entityFilter);
          if (entityFilter.IsSupported)
          {
            entities.Add(entity);
          }
        }

        if (block != null && block.Layout != null)
        {
          foreach (DxfViewport vport in block.Layout.Viewports)
          {
            entities.Add(vport);
          }
        }

        blockEntities.Add(block, entities);
      }
      return entities;
    }

    /// <summary>
    /// Objects can enqueue further objects while being written, as WriteVPort does for visual
    /// styles and suns, so the loop runs until the queue is empty rather than over a fixed list.
    /// </summary>
    private void WriteObjectQueue()
    {
      EnqueueObject(model.DictionaryRoot);
      while (objectQueue.Count > 0)
      {
        DxfObject obj = objectQueue.Dequeue();
        obj.Accept(entityFilter);
        // Objects the filter rejects are dequeued but never written.
        if (entityFilter.IsSupported)
        {
          obj.Accept(this);
        }
      }
    }

    /// <summary>
    /// With inBlockAlready false, this writes the full record start: a registered handle, a nonzero
    /// type code, the handle, xdata, graphic data, block kind and an owner pointer. With it true,
    /// only a default block kind and a zero hard pointer are written. Both paths then write the
    /// shared entity fields and end with WriteEntityHeader.
    /// </summary>
    public void WriteEntity(DxfEntity entity, bool inBlockAlready)
    {
      if (!inBlockAlready)
      {
        RegisterHandle(entity);
        WriteRecordStart();
        short entityType = entity.GetEntityType(context);
        // A type code of 0 means the entity has no known DWG type, so writing stops with an
        // exception rather than emitting an unreadable record.
        if (entityType == 0)
        {
          throw new Exception("Can't write entity, DxfObject entity name is not known for " +
            entityType);
        }
        writer.WriteBitShortChecked(entityType);
        // For versions after AC1014 and before AC1024, WriteRecordEnd is called straight after the
        // type code; for AC1012 through AC1014 it is called after the graphic data instead.
        if (version > DxfVersion.AC1014 && version < DxfVersion.AC1024)
        {
          WriteRecordEnd();
        }
        writer.WriteHandleReference(null, entity.Handle);
        entity.WriteXData(this);
        entity.WriteGraphicData(this);
        if (version >= DxfVersion.AC1012 && version <= DxfVersion.AC1014)
        {
          WriteRecordEnd();
        }
        BlockKind blockKind = GetBlockKind();
        writer.WriteBitCode((byte)blockKind);
        // Only the default block kind writes an owner pointer. The owner is currentHandledObject
        // if set, otherwise currentBlock, and having neither is treated as an internal error.
        if (blockKind == default(BlockKind))
        {
          IDxfHandledObject referencer = currentHandledObject ?? currentBlock;
          if (referencer == null)
          {
            throw new InternalException("Expected a non-null referencer");
          }
          WriteSoftPointer(entity, referencer);
        }
      }
      else
      {
        BlockKind blockKind = default(BlockKind);
        writer.WriteBitCode((byte)blockKind);
        writer.WriteHandleReference(ReferenceType.HardPointer, 0UL);
      }

      entity.WriteDwgData(this);

      if (version >= DxfVersion.AC1012 && version <= DxfVersion.AC1014)
      {
        writer.WriteBit(HasByLayerLineType(entity));
      }
      // From AC1018 on, contiguity is always assumed and no bit is written. Earlier versions write
      // true only when both neighbours exist with handles exactly one below and one above: 0x40,
      // 0x41 and 0x42 give true, while a next handle of 0x44 gives false.
      if (version >= DxfVersion.AC1018)
      {
        handlesContiguous = true;
      }
      else
      {
        handlesContiguous = previousEntity != null &&
          previousEntity.Handle == entity.Handle - 1 &&
          nextEntity != null && nextEntity.Handle == entity.Handle + 1;
        writer.WriteBit(handlesContiguous);
      }
      writer.WriteEntityColor(entity.Color, entity.Transparency,
        entity.DxfColor != null);
      writer.WriteBitDouble(entity.LineTypeScale);
      // The line type is written as a two-bit code: 0 for by-layer (including a null line type), 1
      // for by-block, 2 for continuous, and 3 for any other line type. Comparisons are by
      // reference against the model's shared instances.
      if (version >= DxfVersion.AC1015)
      {
        if (HasByLayerLineType(entity))
        {
          writer.WriteBitCode(0);
        }
        else if (object.ReferenceEquals(entity.LineType, model.ByBlockLineType))
        {
          writer.WriteBitCode(1);
        }
        else if (object.ReferenceEquals(entity.LineType, model.ContinuousLineType))
        {
          writer.WriteBitCode(2);
        }
        else
        {
          writer.WriteBitCode(3);
        }
        if (version >= DxfVersion.AC1021)
        {
          // Material and plot style codes are 0 when the property is null and 3 otherwise.
          writer.WriteBitCode(entity.Material == null ? (byte)0 : (byte)3);
          writer.WriteByte(0);
        }
        writer.WriteBitCode(entity.PlotStyle == null ? (byte)0 : (byte)3);
        if (version > DxfVersion.AC1021)
        {
          writer.WriteBit(false);
          writer.WriteBit(false);
          writer.WriteBit(false);
        }
      }
      // Visibility is inverted: a visible entity writes 0 and a hidden one writes 1.
      writer.WriteBitShort((short)(entity.Visible ? 0 : 1));
      if (version >= DxfVersion.AC1015)
      {
        // From AC1015 on, the line weight is written as an index byte produced by
        // DwgUtilities.ToLineWeightIndex.
        byte lineWeight = DwgUtilities.ToLineWeightIndex(
          entity.LineWeight);
        writer.WriteByte(lineWeight);
      }

      WriteEntityHeader(entity, previousEntity, nextEntity);
    }

    /// <summary>
    /// A null line type counts as by-layer, the same as the model's ByLayerLineType instance.
    /// </summary>
    private bool HasByLayerLineType(DxfEntity entity)
    {
      return entity.LineType == null || object.ReferenceEquals(entity.LineType, model.ByLayerLineType);
    }
  }
}

/*
 * Serializes the drawing's non-graphical objects as DXF group-code/value pairs, as part of the
 * partial DxfWriter class. WriteObject is the entry point: it skips any object for which
 * IsEnabledInHeader(model) is false, picks a type-specific writer from ObjectType, and then calls
 * OnWritten. Most type-specific writers begin with WriteObjectHeader, which writes the 0 code and
 * then, through WriteHandledObjectWithCode, the handle, extension dictionary, reactors and owner
 * reference; subclass markers and data follow. Objects that are only referenced, such as graph
 * node expressions and owned XRecord values, go to QueueObject rather than being written inline.
 * Flags on model.Header decide whether color objects, XRecords and extended references are written
 * at all.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Objects.DynamicBlock;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO
{
   
   public partial class DxfWriter
   {
      /// <summary>
      /// Writes one object only when IsEnabledInHeader(model) is true; otherwise nothing is written
      /// and OnWritten is not called. Each case casts to the concrete class that belongs to its
      /// ObjectType code, so an object whose runtime class does not match its code throws
      /// InvalidCastException.
      /// </summary>
      private void WriteObject(DxfObject o)
      {
         if (o.IsEnabledInHeader(model))
         {
            switch (o.ObjectType)
            {
               case DxfObjectCode.Dictionary: WriteDictionary((DxfDictionary)o); break;
               case DxfObjectCode.DictionaryVariable: WriteDictionaryVariable((DxfDictionaryVariable)o); break;
               case DxfObjectCode.Field: WriteField((DxfField)o); break;
               case DxfObjectCode.FieldList: WriteFieldList((DxfFieldList)o); break;
               case DxfObjectCode.Group: WriteGroup((DxfGroup)o); break;
               case DxfObjectCode.IdBuffer: WriteIdBuffer((DxfIdBuffer)o); break;
               case DxfObjectCode.ImageDefinition: WriteImageDef((DxfImageDef)o); break;
               case DxfObjectCode.LayoutLegacy: WriteLayout((DxfLayout)o); break;
               case DxfObjectCode.MultiLineStyle: WriteMLineStyle((DxfMLineStyle)o); break;
               case DxfObjectCode.PlaceHolder: WritePlaceHolder((DxfPlaceHolder)o); break;
               case DxfObjectCode.PlotSettings: WritePlotSettings((DxfPlotSettings)o); break;
               case DxfObjectCode.SortEntitiesTable: WriteSortEntsTable((DxfSortEntsTable)o); break;
               case DxfObjectCode.SpatialFilter: WriteSpatialFilter((DxfSpatialFilter)o); break;
               case DxfObjectCode.TableStyle: WriteTableStyle((DxfTableStyle)o); break;
               case DxfObjectCode.TableCellStyleMap: WriteCellStyleMap((DxfCellStyleMap)o); break;
               case DxfObjectCode.XRecord: WriteXRecord((DxfXRecord)o); break;
               case DxfObjectCode.DictionaryWithDefault: WriteDictionaryWithDefault((DxfDictionaryWithDefault)o); break;
               case DxfObjectCode.Color: WriteColor((DxfColor)o); break;
               // The evaluation graph is written first. Then each node's Expression is queued, so
               // the expressions become separate objects that the graph references, not data
               // nested inside the graph's output.
               case DxfObjectCode.GraphNode:
                  DxfEvalGraph graph = (DxfEvalGraph)o;
                  WriteEvalGraph(graph);
                  foreach (DxfEvalGraph.GraphNode node in graph.Nodes)
                     QueueObject(node.Expression);
                  break;
               case DxfObjectCode.PointParameter: WritePointParameter((DxfBlockPointParameter)o); break;
               case DxfObjectCode.UserParameter: WriteUserParameter((DxfBlockUserParameter)o); break;
               case DxfObjectCode.BasePointParameter: WriteBasePointParameter((DxfBlockBasePointParameter)o); break;
               case DxfObjectCode.LookUpParameter: WriteLookUpParameter((DxfBlockLookUpParameter)o); break;
               case DxfObjectCode.VisibilityParameter: WriteVisibilityParameter((DxfBlockVisibilityParameter)o); break;
               case DxfObjectCode.PropertiesTable: WritePropertiesTable((DxfBlockPropertiesTable)o); break;
               case DxfObjectCode.AlignmentParameter: WriteAlignmentParameter((DxfBlockAlignmentParameter)o); break;
               case DxfObjectCode.FlipParameter: WriteFlipParameter((DxfBlockFlipParameter)o); break;
               case DxfObjectCode.LinearParameter: WriteLinearParameter((DxfBlockLinearParameter)o); break;
               case DxfObjectCode.PolarParameter: WritePolarParameter((DxfBlockPolarParameter)o); break;
               case DxfObjectCode.RotationParameter: WriteRotationParameter((DxfBlockRotationParameter)o); break;
               case DxfObjectCode.XYParameter: WriteXYParameter((DxfBlockXYParameter)o); break;
               case DxfObjectCode.RotateAction: WriteRotateAction((DxfBlockRotateAction)o); break;
               case DxfObjectCode.LookUpAction: WriteLookupAction((DxfBlockLookupAction)o); break;
               case DxfObjectCode.ScaleAction: WriteScaleAction((DxfBlockScaleAction)o); break;
               case DxfObjectCode.ArrayAction: WriteArrayAction((DxfBlockArrayAction)o); break;
               case DxfObjectCode.FlipAction: WriteFlipAction((DxfBlockFlipAction)o); break;
               case DxfObjectCode.MoveAction: WriteMoveAction((DxfBlockMoveAction)o); break;
               case DxfObjectCode.PolarStretchAction: WritePolarStretchAction((DxfBlockPolarStretchAction)o); break;
               case DxfObjectCode.StretchAction: WriteStretchAction((DxfBlockStretchAction)o); break;
               case DxfObjectCode.AlignmentGrip: WriteAlignmentGrip((DxfBlockAlignmentGrip)o); break;
               case DxfObjectCode.FlipGrip: WriteFlipGrip((DxfBlockFlipGrip)o); break;
               case DxfObjectCode.RepresentationData: WriteRepresentationData((DxfBlockRepresentationData)o); break;
               case DxfObjectCode.ConstructionPurgePrevent: WritePurgePreventer((DxfBlockPurgePreventer)o); break;
               case DxfObjectCode.LinearGrip: WriteLinearGrip((DxfBlockLinearGrip)o); break;
               case DxfObjectCode.LookUpGrip: WriteLookupGrip((DxfBlockLookupGrip)o); break;
               case DxfObjectCode.PolarGrip: WritePolarGrip((DxfBlockPolarGrip)o); break;
               case DxfObjectCode.PropertiesTableGrip: WritePropertiesTableGrip((DxfBlockPropertiesTableGrip)o); break;
               case DxfObjectCode.RotationGrip: WriteRotationGrip((DxfBlockRotationGrip)o); break;
               case DxfObjectCode.VisibilityGrip: WriteVisibilityGrip((DxfBlockVisibilityGrip)o); break;
               case DxfObjectCode.XYGrip: WriteXYGrip((DxfBlockXYGrip)o); break;
               case DxfObjectCode.BlockGripExpression: WriteGripExpression((DxfBlockGripExpression)o); break;
               case DxfObjectCode.EvalProxyNode: WriteDynamicBlockProxyNode((DxfDynamicBlockProxyNode)o); break;
               // Types without a dedicated writer get only their 0 code here; the handle and the
               // rest of the object come from the object's own WriteDxf.
               default:
                  WriteValue(0, o.ObjectType);
                  o.WriteDxf(this);
                  break;
            }
            // OnWritten runs after each branch of the switch, the default branch included, once
            // the object's data has been written.
            o.OnWritten(this);
         }
      }

      /// <summary>
      /// Writes the common header, then the entries shared with ordinary dictionaries, then the
      /// AcDbDictionaryWithDefault subclass. The derived subclass therefore follows the base
      /// dictionary data.
      /// </summary>
      private void WriteDictionaryWithDefault(DxfDictionaryWithDefault o)
      {
         WriteObjectHeader(o);
         WriteDictionaryEntries(o);
         WriteDefaultEntry(o);
      }

      /// <summary>
      /// Writes the specific dictionary with default data.
      /// </summary>
      /// <param name="o">The o.</param>
      private void WriteDefaultEntry(DxfDictionaryWithDefault o)
      {
         // The subclass marker is always written, but the 340 reference only when a default entry
         // is set. A null DefaultEntry yields a bare marker.
         WriteSubclassMarker(@"AcDbDictionaryWithDefault");
         if (o.DefaultEntry != null)
            WriteObjectReference(340, o.DefaultEntry);
      }

      /// <summary>
      /// Writes a dictionary variable object.
      /// </summary>
      /// <param name="o">The object.</param>
      private void WriteDictionaryVariable(DxfDictionaryVariable o)
      {
         // The 280 group is a fixed zero byte, written ahead of the variable's value under group
         // 1.
         WriteObjectHeader(o);
         WriteSubclassMarker(@"DictionaryVariables");
         WriteValue(280, (byte)0);
         WriteValue(1, o.Value);
      }

      /// <summary>
      /// Writes the name, flags, description and fill color, then the start and end angles in
      /// degrees. A 71 element count follows, then one 49 offset and 62 color per element, with an
      /// optional 6 line type name.
      /// </summary>
      private void WriteMLineStyle(DxfMLineStyle mlineStyle)
      {
         WriteObjectHeader(mlineStyle);
         WriteSubclassMarker(@"MlineStyle");
         WriteValue(2, mlineStyle.Name);
         WriteValue(70, (short)mlineStyle.Flags);
         WriteValue(3, mlineStyle.Description);
         WriteColor(62, mlineStyle.FillColor);
         // Multiplying by 180/π converts radians to degrees; for example, 0.7854 becomes about
         // 45.0 and π/2 becomes 90.
         WriteValue(51, mlineStyle.StartAngle * (180 / System.Math.PI));
         WriteValue(52, mlineStyle.EndAngle * (180 / System.Math.PI));
         // The count is cast to short, so it must fit in 16 bits. It comes before the elements so
         // a reader knows how many element groups follow.
         WriteValue(71, (short)mlineStyle.Elements.Count);
         foreach (DxfMLineStyle.Element element in mlineStyle.Elements)
         {
            WriteValue(49, element.Offset);
            WriteColor(62, element.Color);
            // An element without a line type omits code 6 entirely instead of writing an empty
            // name.
            if (element.LineType != null)
               WriteValue(6, element.LineType.Name);
         }
      }

      /// <summary>
      /// Writes the color object.
      /// </summary>
      /// <param name="color">The color.</param>
      private void WriteColor(DxfColor color)
      {
         // When the header does not support color objects, nothing is written for this object, not
         // even its 0 code. WriteObject still calls OnWritten afterwards.
         if( model.Header.SupportsColorObjects )
         {
            WriteObjectHeader(color);
            WriteColorData(color);
         }
      }

      /// <summary>
      /// Writes the color object data.
      /// </summary>
      /// <param name="color">The color.</param>
      private void WriteColorData(DxfColor color)
      {
         WriteSubclassMarker(@"ACDBCOLOR");
         WriteColor(62, color.Color);
      }

      /// <summary>
      /// Writes an ID buffer.
      /// </summary>
      /// <param name="buffer">The buffer.</param>
      private void WriteIdBuffer(DxfIdBuffer buffer)
      {
         // Each referenced object becomes a 330 reference, in the buffer's order. An empty buffer
         // yields only the header and the marker.
         WriteObjectHeader(buffer);
         WriteSubclassMarker(@"IdBuffer");
         foreach (DxfHandledObject handledObject in buffer.HandledObjects)
            WriteObjectReference(330, handledObject);
      }

      /// <summary>
      /// Writes a place holder object.
      /// </summary>
      /// <param name="placeHolder">The place holder.</param>
      private void WritePlaceHolder(DxfPlaceHolder placeHolder)
      {
         // A place holder has no data of its own, so the common header is everything it writes.
         WriteObjectHeader(placeHolder);
      }

      /// <summary>
      /// Writes the specified table style.
      /// </summary>
      /// <param name="tableStyle">The table style.</param>
      private void WriteTableStyle(DxfTableStyle tableStyle)
      {
         // Writes the table-wide settings, then the three cell styles in data, title, header
         // order. WriteTableCellStyle silently skips a null style.
         WriteObjectHeader(tableStyle);
         WriteSubclassMarker(@"AcDbTableStyle");
         WriteValue(3, tableStyle.Description);
         WriteValue(70, (short)tableStyle.FlowDirection);
         WriteValue(71, (short)tableStyle.Flags);
         WriteValue(40, tableStyle.HorizontalCellMargin);
         WriteValue(41, tableStyle.VerticalCellMargin);
         // Both suppression booleans go out as one-byte flags, under 280 and 281.
         WriteBoolAsByte(280, tableStyle.SuppressTitle);
         WriteBoolAsByte(281, tableStyle.SuppressHeaderRow);
         WriteTableCellStyle(tableStyle.DataCellStyle);
         WriteTableCellStyle(tableStyle.TitleCellStyle);
         WriteTableCellStyle(tableStyle.HeaderCellStyle);
      }

      /// <summary>
      /// Writes the specified cell style.
      /// </summary>
      /// <param name="cellStyle">The cell style.</param>
      private void WriteTableCellStyle(DxfTableCellStyle cellStyle)
      {
         // A null cell style writes nothing at all.
         if (cellStyle == null)
            return;
         // Falls back to the model's default text style name when the cell has none, so every
         // non-null cell style writes a code 7.
         if (cellStyle.TextStyle != null)
            WriteValue(7, cellStyle.TextStyle.Name);
         else
            WriteValue(7, model.DefaultTextStyle.Name);
         WriteValue(140, cellStyle.TextHeight);
         WriteValue(170, (short)cellStyle.CellAlignment);
         WriteColor(62, cellStyle.ContentColor);
         // The 63 background color is written only when the background is enabled. The 283 flag is
         // written in both cases, so the flag is present even without a color.
         if( cellStyle.IsBackColorEnabled )
            WriteColor(63, cellStyle.BackColor);
         WriteBoolAsByte(283, cellStyle.IsBackColorEnabled);
         // A missing ValueFormat maps to None for both the data type (90) and the unit type (91).
         WriteValue(90, (int)(cellStyle.ValueFormat == null ? ValueDataType.None : cellStyle.ValueFormat.DataType));
         WriteValue(91, (int)(cellStyle.ValueFormat == null ? ValueUnitType.None : cellStyle.ValueFormat.UnitType));
         // Each of the six borders writes line weight, visibility and color under its own codes:
         // top 274/284/64, inside horizontal 275/285/65, bottom 276/286/66, left 277/287/67,
         // inside vertical 278/288/68, right 279/289/69. The borders are read without null checks,
         // so every one of them must be set.
         WriteValue(274, cellStyle.BorderTop.LineWeight);
         WriteBoolAsByte(284, cellStyle.BorderTop.Visible);
         WriteColor(64, cellStyle.BorderTop.Color);
         WriteValue(275, cellStyle.BorderInsideHorizontal.LineWeight);
         WriteBoolAsByte(285, cellStyle.BorderInsideHorizontal.Visible);
         WriteColor(65, cellStyle.BorderInsideHorizontal.Color);
         WriteValue(276, cellStyle.BorderBottom.LineWeight);
         WriteBoolAsByte(286, cellStyle.BorderBottom.Visible);
         WriteColor(66, cellStyle.BorderBottom.Color);
         WriteValue(277, cellStyle.BorderLeft.LineWeight);
         WriteBoolAsByte(287, cellStyle.BorderLeft.Visible);
         WriteColor(67, cellStyle.BorderLeft.Color);
         WriteValue(278, cellStyle.BorderInsideVertical.LineWeight);
         WriteBoolAsByte(288, cellStyle.BorderInsideVertical.Visible);
         WriteColor(68, cellStyle.BorderInsideVertical.Color);
         WriteValue(279, cellStyle.BorderRight.LineWeight);
         WriteBoolAsByte(289, cellStyle.BorderRight.Visible);
         WriteColor(69, cellStyle.BorderRight.Color);
      }

      /// <summary>
      /// Writes the cell style map.
      /// </summary>
      /// <param name="cellStyleMap">The cell style map.</param>
      private void WriteCellStyleMap(DxfCellStyleMap cellStyleMap)
      {
         // The map takes its styles from the table style two owners up: the map's owner must be a
         // dictionary, and that dictionary's owner must be the table style. If either owner is
         // null, nothing is written; a non-null owner of another type makes the cast throw.
         DxfDictionary parent = (DxfDictionary)cellStyleMap.OwnerObjectSoftReference;
         if (parent != null)
         {
            DxfTableStyle tableStyle = (DxfTableStyle)parent.OwnerObjectSoftReference;
            if (tableStyle != null)
            {
               WriteObjectHeader(cellStyleMap);
               WriteSubclassMarker(@"AcDbCellStyleMap");
               // The 90 count equals the number of cell styles. Each style then writes itself by
               // calling its own Write method with this writer.
               WriteValue(90, tableStyle.CellStyles.Count);
               foreach (DxfTableCellStyle cellStyle in tableStyle.CellStyles)
                  cellStyle.Write(this);
            }
         }
      }

      /// <summary>
      /// Writes the XRecord object data.
      /// </summary>
      /// <param name="xrecord">The XRecord object.</param>
      private void WriteXRecord(DxfXRecord xrecord)
      {
         // XRecords are written only when the header supports extended objects; otherwise the
         // whole record is dropped.
         if (model.Header.SupportsExtendedObjects)
         {
            WriteObjectHeader(xrecord);
            WriteXRecordValues(xrecord);
         }
      }

      /// <summary>
      /// Writes the XRecord object data.
      /// </summary>
      /// <param name="xrecord">The XRecord object.</param>
      private void WriteXRecordValues(DxfXRecord xrecord)
      {
         WriteSubclassMarker(@"OBJ_XRECORD");
         // The cloning flag goes out first, as a byte under 280, before any stored values.
         WriteValue(280, (byte)xrecord.DuplicateRecordCloningFlag);
         foreach (DxfXRecordValue value in xrecord.Values)
         {
            // The group code alone decides the encoding through DxfGroupCodeTable, not the runtime
            // type of Value. A value whose type does not fit its code's category, such as a
            // non-Point3D under a point code, fails its cast.
            GroupValueType groupValueType = DxfGroupCodeTable.GetValueType(value.Code);
            switch (groupValueType)
            {
               case GroupValueType.Point3D:
                  Point3D v = (Point3D)value.Value;
                  WritePoint3D(value.Code, v);
                  break;
               // All four pointer kinds are written as references to the handle of the object
               // stored in Value.
               case GroupValueType.Handle:
               case GroupValueType.ObjectId:
               case GroupValueType.HardPointer:
               case GroupValueType.SoftPointer:
                  WriteObjectReference(value.Code, (DxfHandledObject)value.Value);
                  break;
               // Owner references are written like pointers. When the owned value is a DxfObject,
               // it is also queued so that it gets its own entry in the output.
               case GroupValueType.HardOwner:
               case GroupValueType.SoftOwner:
                  WriteObjectReference(value.Code, (DxfHandledObject)value.Value);
                  var o = value.Value as DxfObject;
                  if (o != null)
                     QueueObject(o);
                  break;
               // Handle-as-string values are written from their ToString text instead of being
               // resolved to an object's handle.
               case GroupValueType.HandleAsString:
                  WriteString(value.Code, value.Value.ToString());
                  break;
               case GroupValueType.EmptyToBeDiscarded:
                  break;// don't write
               default:
                  // Every other category goes to the generic WriteValue with the code and the
                  // boxed value.
                  WriteValue(value.Code, value.Value);
                  break;
            }
         }
      }

      /// <summary>
      /// Writes the plot settings.
      /// </summary>
      /// <param name="plotSettings">The plot settings.</param>
      private void WritePlotSettings(DxfPlotSettings plotSettings)
      {
         WriteObjectHeader(plotSettings);
         WritePlotSettingsData(plotSettings);
      }

      /// <summary>
      /// Writes the sort entities table.
      /// </summary>
      /// <param name="sortEntsTable">The sort entities table.</param>
      private void WriteSortEntsTable(DxfSortEntsTable sortEntsTable)
      {
         WriteObjectHeader(sortEntsTable);
         WriteSortEntsTableData(sortEntsTable);
      }

      private void WriteSortEntsTableData(DxfSortEntsTable sortEntsTable)
      {
         // The owning block is written first under 330, then one 331 and 5 pair per entity.
         WriteSubclassMarker(@"AcDbSortentsTable");
         WriteObjectReference(330, sortEntsTable.OwnerBlock);
         foreach (DxfEntitySortWrapper entSortWrapper in sortEntsTable.EntitySortWrappers)
         {
            // Entries with no entity, or whose entity still has handle 0, are skipped, so each
            // written 331 points to an entity that has a handle. The 5 group carries the sort
            // handle, not the entity's own handle.
            if (entSortWrapper.Entity != null && entSortWrapper.Entity.Handle != 0)
            {
               WriteObjectReference(331, entSortWrapper.Entity);
               WriteValue(5, entSortWrapper.SortHandle);
            }
         }
      }

      /// <summary>
      /// Writes the spatial filter.
      /// </summary>
      /// <param name="spatialFilter">The spatial filter.</param>
      private void WriteSpatialFilter(DxfSpatialFilter spatialFilter)
      {
         // The generic AcDbFilter subclass is written first, then the AcDbSpatialFilter subclass
         // with the data.
         WriteObjectHeader(spatialFilter);
         WriteSpatialFilterHeader();
         WriteSpatialFilterData(spatialFilter);
      }

      /// <summary>
      /// Writes the spatial filter header.
      /// </summary>
      private void WriteSpatialFilterHeader()
      {
         WriteSubclassMarker(@"AcDbFilter");
      }

      /// <summary>
      /// Writes the spatial filter data.
      /// </summary>
      /// <param name="spatialFilter">The spatial filter.</param>
      private void WriteSpatialFilterData(DxfSpatialFilter spatialFilter)
      {
         WriteSubclassMarker(@"AcDbSpatialFilter");
         // The 70 count comes before the boundary points, and each point is written in 2D under
         // 10.
         WriteValue(70, (short)spatialFilter.ClipBoundaryPoints.Count);
         foreach (Point2D pt in spatialFilter.ClipBoundaryPoints)
            WritePoint2D(10, pt);
         WriteVector3D(210, spatialFilter.ClipBoundaryPlaneNormal);
         WritePoint3D(11, spatialFilter.ClipBoundaryPlaneOrigin);
         // The display setting becomes a short, 1 when enabled and 0 when not.
         WriteValue(71, spatialFilter.ClipBoundaryDisplayEnabled ? (short)1 : (short)0);
         // Each optional clipping plane writes a short flag (72 for front, 73 for back), plus the
         // distance under 40 or 41 only when one is set. For example, a front distance of 2.5
         // gives 72=1 then 40=2.5, while no distance gives just 72=0.
         double? dbl = spatialFilter.FrontClippingPlaneDistance;
         if( dbl != null )
         {
            WriteValue(72, (short)1);
            WriteValue(40, dbl.Value);
         }
         else
            WriteValue(72, (short)0);
         dbl = spatialFilter.BackClippingPlaneDistance;
         if( dbl != null )
         {
            WriteValue(73, (short)1);
            WriteValue(41, dbl.Value);
         }
         else
            WriteValue(73, (short)0);
         // Only the first three rows of each 4×4 matrix are written, row by row, with the inverse
         // insertion transform first. That makes 12 + 12 = 24 values, all under group 40; the
         // fourth row of each matrix is left out.
         Matrix4D insertionInvTransform = spatialFilter.InverseInsertionTransform;
         Matrix4D clipBoundaryTransform = spatialFilter.ClipBoundaryTransform;
         double[] transforms =
         {
            insertionInvTransform.M00, insertionInvTransform.M01, insertionInvTransform.M02, insertionInvTransform.M03,
            insertionInvTransform.M10, insertionInvTransform.M11, insertionInvTransform.M12, insertionInvTransform.M13,
            insertionInvTransform.M20, insertionInvTransform.M21, insertionInvTransform.M22, insertionInvTransform.M23,
            clipBoundaryTransform.M00, clipBoundaryTransform.M01, clipBoundaryTransform.M02, clipBoundaryTransform.M03,
            clipBoundaryTransform.M10, clipBoundaryTransform.M11, clipBoundaryTransform.M12, clipBoundaryTransform.M13,
            clipBoundaryTransform.M20, clipBoundaryTransform.M21, clipBoundaryTransform.M22, clipBoundaryTransform.M23
         };
         foreach (double f in transforms)
            WriteValue(40, f);
      }

      /// <summary>
      /// Writes the object.
      /// </summary>
      /// <param name="obj">The object.</param>
      internal void WriteHandledObject(DxfHandledObject obj)
      {
         // Uses group code 5, the DXF code for an object's own handle.
         WriteHandledObjectWithCode(obj, 5);
      }

      /// <summary>
      /// Writes the object with the specified code.
      /// </summary>
      /// <param name="obj">The object.</param>
      /// <param name="code">The code.</param>
      internal void WriteHandledObjectWithCode(DxfHandledObject obj, int code)
      {
         // AssignHandle runs on every call, before the checks below, so it runs even when nothing
         // ends up being written.
         model.AssignHandle(obj);
         // Nothing is written when subclass writing is off or the handle is still 0 after
         // AssignHandle.
         if (IsSubclassWriteEnabled && obj.Handle != 0)
         {
            WriteObjectReference(code, obj);
            // The extension dictionary, reactors and owner reference are written only when the
            // header supports extended objects; otherwise only the handle is written.
            if (model.Header.SupportsExtendedObjects)
            {
               if (obj.ExtensionDictionary != null)
               {
                  // The 102 groups bracket the 360 extension dictionary reference and the 330
                  // reactor references. Each opening tag is closed by the 102 "}" written after
                  // its contents.
                  WriteValue(102, @"{ACAD_XDICTIONARY");
                  WriteObjectReference(360, obj.ExtensionDictionary);
                  WriteValue(102, @"}");
               }
               if (obj.HasPersistentReactors)
               {
                  WriteValue(102, @"{ACAD_REACTORS");
                  foreach (DxfHandledObject reactor in obj.PersistentReactors)
                  {
                     WriteObjectReference(330, reactor);
                  }
                  WriteValue(102, @"}");
               }
               // The soft owner reference comes last, after any reactor block, and is skipped when
               // there is no owner.
               if (obj.OwnerObjectSoftReference != null)
                  WriteObjectReference(330, obj.OwnerObjectSoftReference);
            }
         }
      }

        /// <summary>
        /// Writes the specified dxf object.
        /// </summary>
        /// <param name="o">The dxf object.</param>
        private void WriteObjectHeader(DxfObject o)
        {
            // The 0 code names the object type and starts the record; the handle and common
            // references follow. Every writer that calls this method therefore begins its object
            // the same way.
            WriteValue(0, o.ObjectType);
            WriteHandledObject(o);
        }

      /// <summary>
      /// Writes the plot settings data.
      /// </summary>
      /// <param name="plotSettings">The plot settings.</param>
      private void WritePlotSettingsData(DxfPlotSettings plotSettings)
      {
         // Writes a fixed sequence of codes: the names, the four unprintable margins (40–43),
         // paper size, plot origin, window corners, and the custom scale as numerator and
         // denominator. Flags, the enumerated settings, the style sheet, the scale factor and the
         // paper image origin follow.
         WriteSubclassMarker(StringLookup.GetString(100874));
         WriteValue(1, plotSettings.PageSetupName);
         WriteValue(2, plotSettings.PlotConfigurationFile);
         WriteValue(4, plotSettings.PaperSizeName);
         WriteValue(6, plotSettings.PlotViewName);
         WriteValue(40, plotSettings.UnprintableMarginLeft);
         WriteValue(41, plotSettings.UnprintableMarginBottom);
         WriteValue(42, plotSettings.UnprintableMarginRight);
         WriteValue(43, plotSettings.UnprintableMarginTop);
         WriteValue(44, plotSettings.PlotPaperSize.X);
         WriteValue(45, plotSettings.PlotPaperSize.Y);
         WriteValue(46, plotSettings.PlotOrigin.X);
         WriteValue(47, plotSettings.PlotOrigin.Y);
         // The plot window's first corner goes under 48/49 and the second corner under 140/141.
         WriteValue(48, plotSettings.PlotWindowArea.X1);
         WriteValue(49, plotSettings.PlotWindowArea.Y1);
         WriteValue(140, plotSettings.PlotWindowArea.X2);
         WriteValue(141, plotSettings.PlotWindowArea.Y2);
         WriteValue(142, plotSettings.CustomPrintScaleNumerator);
         WriteValue(143, plotSettings.CustomPrintScaleDenominator);
         // Layout flags use WriteInt16, while the enumerated settings below use WriteInt16Variant.
         WriteInt16(70, (short)plotSettings.PlotLayoutFlags);
         WriteInt16Variant(72, (short)plotSettings.PlotPaperUnits);
         WriteInt16Variant(73, (short)plotSettings.PlotRotation);
         WriteInt16Variant(74, (short)plotSettings.PlotArea);
         WriteValue(7, plotSettings.CurrentStyleSheet);
         WriteInt16Variant(75, plotSettings.StandardScaleType);
         WriteValue(147, plotSettings.StandardScaleFactor);
         WriteInt16Variant(76, (short)plotSettings.ShadePlotMode);
         WriteInt16Variant(77, (short)plotSettings.ShadePlotResolution);
         WriteInt16Variant(78, plotSettings.ShadePlotCustomDpi);
         WriteValue(148, plotSettings.PaperImageOrigin.X);
         WriteValue(149, plotSettings.PaperImageOrigin.Y);
      }

      /// <summary>
      /// Writes the field.
      /// </summary>
      /// <param name="field">The field.</param>
      private void WriteField(DxfField field)
      {
         WriteObjectHeader(field);
         WriteFieldData(field);
      }

      /// <summary>
      /// Writes the field data.
      /// </summary>
      /// <param name="field">The field.</param>
      private void WriteFieldData(DxfField field)
      {
         // Writes the evaluator id and the field code, which WriteGroupText spreads over groups 2
         // and 3. Then come counted child field references (90 then 360 each) and counted object
         // references (97 then 331 each).
         WriteSubclassMarker(StringLookup.GetString(101369));
         WriteValue(1, field.EvaluatorId);
         WriteGroupText(2, 3, field.FieldCode);
         WriteValue(90, field.ChildFields.Count);
         foreach (DxfField childField in field.ChildFields)
            WriteObjectReference(360, childField);
         WriteValue(97, field.FieldObjects.Count);
         foreach (DxfHandledObject fieldObject in field.FieldObjects)
            WriteObjectReference(331, fieldObject);
         // The format string under 4 is left out when the header marks it obsolete.
         if (!model.Header.IsFieldFormatStringObsolete)
            WriteValue(4, field.FormatString);
         WriteValue(91, (int)field.EvalutationOptionFlags);
         WriteValue(92, (int)field.FilingOptionFlags);
         WriteValue(94, (int)field.FieldStateFlags);
         WriteValue(95, (int)field.EvaluationStatusFlags);
         WriteValue(96, field.EvaluationErrorCode);
         WriteValue(300, field.EvaluationErrorMessage);
         // Code 93 gives the number of named values. Each value is written as a 6 key followed by
         // the value's own encoding.
         WriteValue(93, field.Values.Count);
         foreach (KeyValuePair<string, DxfValue> entry in field.Values)
         {
            WriteValue(6, entry.Key);
            entry.Value.WriteDxfValue(this);
         }
         // The field's key and value come after the named list, under 7 and the value's own
         // groups.
         WriteValue(7, field.Key);
         field.Value.WriteDxfValue(this);
         // The value string is spread across 301 and 9, and its full length follows under 98; a
         // 10-character string gives 98=10. ValueString is read without a null check.
         WriteGroupText(301, 9, field.ValueString);
         WriteValue(98, field.ValueString.Length);
      }

      /// <summary>
      /// Writes the field list.
      /// </summary>
      /// <param name="fieldList">The field list.</param>
      private void WriteFieldList(DxfFieldList fieldList)
      {
         // The field references go out under 330, between two subclass markers.
         WriteObjectHeader(fieldList);
         WriteSubclassMarker(StringLookup.GetString(101359));
         foreach (DxfHandledObject field in fieldList.Fields)
            WriteObjectReference(330, field);
         WriteSubclassMarker(StringLookup.GetString(101333));
      }

      /// <summary>
      /// Writes the group.
      /// </summary>
      /// <param name="group">The group.</param>
      private void WriteGroup(DxfGroup group)
      {
         // The group's data is handed to WriteGroup2 after the common header.
         WriteObjectHeader(group);
         WriteGroup2(group);
      }
    }
}

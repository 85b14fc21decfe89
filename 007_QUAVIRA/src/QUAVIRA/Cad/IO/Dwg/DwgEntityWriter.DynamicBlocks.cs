/*
 * Writes the DWG binary form of dynamic-block objects (actions, parameters, grips, grip
 * expressions, the evaluation graph and representation data) through the shared bit writer
 * `writer`. Each public Visit first calls the object's WriteReferences with this writer, then a
 * private Write method that lays down the type's fields, then WriteObjectRecord. The private
 * methods build on base writers such as WriteBlockAction, WriteTwoPointsParameter,
 * WriteSinglePointParameter, WriteGrip and WriteEvalGraphExpression, so a subtype's fields follow
 * its base fields in a fixed order. Lists are written as a BitLong count from DynamicBlockHelpers
 * followed by that many items, and WriteXRecordValue encodes typed values by group code. The
 * nested DwgStreamWriter writes extended-data values into a MemoryStream as a code byte followed
 * by raw bytes.
 */
using System.Globalization;
using System.IO;
using System;
using System.Text;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Objects.DynamicBlock;
using QUAVIRA.Cad.Model.Objects.DynamicBlock.Utils;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO.Dwg
{
  internal partial class DwgEntityWriter : IEntityVisitor, IObjectVisitor, DxfHatch.BoundaryPath.IEdgeVisitor
  {
    /// <summary>
    /// Lays out a stretch action in this order: base action fields, two connection points, the
    /// frame points, the stretched entities, the stretched graph nodes, and then the angle/offset
    /// tail with false as the second argument. Each list is a BitLong count followed by exactly
    /// that many items, so the loops go only up to the helper's count.
    /// </summary>
    private void WriteStretchAction(DxfBlockStretchAction action)
    {
      WriteBlockAction(action);
      // Indexing here assumes ActionConnections holds at least two entries, written first then
      // second.
      WriteConnectionPoint(action.ActionConnections[0]);
      WriteConnectionPoint(action.ActionConnections[1]);
      int frameCount = DynamicBlockHelpers.CountPoints2D(action.Frame);
      writer.WriteBitLong(frameCount);
      for (int i = 0; i < frameCount; ++i)
        writer.WriteBitPoint2D(action.Frame[i]);
      int entityCount = DynamicBlockHelpers.CountStretchEntities(action.StretchEntities);
      writer.WriteBitLong(entityCount);
      for (int i = 0; i < entityCount; ++i)
      {
        // Each stretched entity is a soft handle reference followed by its own counted list of
        // point indexes. For example, an entity with indexes {0, 3} writes the handle, then 2, 0,
        // 3.
        writer.WriteHandleReference(ReferenceType.SoftPointer, action.StretchEntities[i].Entity);
        int indexCount = DynamicBlockHelpers.CountInts(action.StretchEntities[i].PointIndexes);
        writer.WriteBitLong(indexCount);
        for (int j = 0; j < indexCount; ++j)
          writer.WriteBitLong(action.StretchEntities[i].PointIndexes[j]);
      }
      int nodeCount = DynamicBlockHelpers.CountStretchNodes(action.StretchNodes);
      writer.WriteBitLong(nodeCount);
      for (int i = 0; i < nodeCount; ++i)
      {
        // Nodes are identified by their graph node id written as a plain BitLong, not by a handle
        // reference as entities are.
        writer.WriteBitLong(action.StretchNodes[i].Node.Id);
        int indexCount = DynamicBlockHelpers.CountInts(action.StretchNodes[i].PointIndexes);
        writer.WriteBitLong(indexCount);
        for (int j = 0; j < indexCount; ++j)
          writer.WriteBitLong(action.StretchNodes[i].PointIndexes[j]);
      }
      WriteAngleOffsetAction(action, false);
    }

    /// <summary>
    /// An array action carries four connection points and then the row offset and column offset as
    /// doubles, with no counts in between.
    /// </summary>
    private void WriteArrayAction(DxfBlockArrayAction action)
    {
      WriteBlockAction(action);
      WriteConnectionPoint(action.ActionConnections[0]);
      WriteConnectionPoint(action.ActionConnections[1]);
      WriteConnectionPoint(action.ActionConnections[2]);
      WriteConnectionPoint(action.ActionConnections[3]);
      writer.WriteBitDouble(action.RowOffset);
      writer.WriteBitDouble(action.ColumnOffset);
    }

    /// <summary>
    /// A rotate action reuses the base-point action layout and adds a single connection point.
    /// </summary>
    private void WriteRotateAction(DxfBlockRotateAction action)
    {
      WriteBasePointAction(action);
      WriteConnectionPoint(action.ActionConnection);
    }

    /// <summary>
    /// The start point sits between the two-point base fields and the label strings. The angle
    /// value set is written last through its own Write method.
    /// </summary>
    private void WriteRotationParameter(DxfBlockRotationParameter parameter)
    {
      WriteTwoPointsParameter(parameter);
      writer.WriteBitPoint3D(parameter.StartPoint);
      writer.WriteString(parameter.LabelText);
      writer.WriteString(parameter.Description);
      writer.WriteBitDouble(parameter.LabelOffset);
      parameter.Angle.Write(writer);
    }

    private void WriteLinearParameter(DxfBlockLinearParameter parameter)
    {
      WriteTwoPointsParameter(parameter);
      writer.WriteString(parameter.LabelText);
      writer.WriteString(parameter.Description);
      writer.WriteBitDouble(parameter.LabelOffset);
      parameter.Distance.Write(writer);
    }

    /// <summary>
    /// Label texts and descriptions are written Y before X, while label offsets and the two value
    /// sets go X before Y. This sequence is the record layout, so swapping any pair changes the
    /// bytes written.
    /// </summary>
    private void WriteXYParameter(DxfBlockXYParameter parameter)
    {
      WriteTwoPointsParameter(parameter);
      writer.WriteString(parameter.LabelTextY);
      writer.WriteString(parameter.LabelTextX);
      writer.WriteString(parameter.DescriptionY);
      writer.WriteString(parameter.DescriptionX);
      writer.WriteBitDouble(parameter.LabelOffsetX);
      writer.WriteBitDouble(parameter.LabelOffsetY);
      parameter.ParameterValueSetX.Write(writer);
      parameter.ParameterValueSetY.Write(writer);
    }

    /// <summary>
    /// After the base fields, the flip parameter writes the label and description, then the two
    /// state names (not-flipped before flipped), the label position, and a connection point last.
    /// </summary>
    private void WriteFlipParameter(DxfBlockFlipParameter parameter)
    {
      WriteTwoPointsParameter(parameter);
      writer.WriteString(parameter.LabelText);
      writer.WriteString(parameter.Description);
      writer.WriteString(parameter.NotFlippedState);
      writer.WriteString(parameter.FlippedState);
      writer.WriteBitPoint3D(parameter.LabelPosition);
      WriteConnectionPoint(parameter.Connection);
    }

    /// <summary>
    /// Base layout shared by every grip: block element fields, the ids (not handles) of two grip
    /// expressions, the position, the cycling flag as one bit, and the cycling weight. Subtype
    /// writers append their own fields after this call.
    /// </summary>
    private void WriteGrip(DxfBlockGrip grip)
    {
      WriteBlockElement(grip);
      writer.WriteBitLong(grip.GripExpression1.Id);
      writer.WriteBitLong(grip.GripExpression2.Id);
      writer.WriteBitPoint3D(grip.Position);
      writer.WriteBit(grip.CyclingFlag);
      writer.WriteBitLong(grip.CyclingWeight);
    }

    private void WriteAlignmentGrip(DxfBlockAlignmentGrip grip)
    {
      WriteGrip(grip);
      writer.WriteBitDouble(grip.Alignment.X);
      writer.WriteBitDouble(grip.Alignment.Y);
      writer.WriteBitDouble(grip.Alignment.Z);
    }

    /// <summary>
    /// A grip expression is an evaluation-graph expression followed by one connection point; the
    /// proxy node below writes only the expression part.
    /// </summary>
    private void WriteGripExpression(DxfBlockGripExpression expression)
    {
      WriteEvalGraphExpression(expression);
      WriteConnectionPoint(expression.ActionConnection);
    }

    private void WriteProxyNode(DxfDynamicBlockProxyNode node) => WriteEvalGraphExpression(node);

    private void WriteLinearGrip(DxfBlockLinearGrip grip)
    {
      WriteGrip(grip);
      writer.WriteBitDouble(grip.Distance.X);
      writer.WriteBitDouble(grip.Distance.Y);
      writer.WriteBitDouble(grip.Distance.Z);
    }

    /// <summary>
    /// A flip grip adds the flip expression's id before its three orientation components.
    /// </summary>
    private void WriteFlipGrip(DxfBlockFlipGrip grip)
    {
      WriteGrip(grip);
      writer.WriteBitLong(grip.FlipExpression.Id);
      writer.WriteBitDouble(grip.Orientation.X);
      writer.WriteBitDouble(grip.Orientation.Y);
      writer.WriteBitDouble(grip.Orientation.Z);
    }

    /// <summary>
    /// Representation data is a BitShort version followed by a hard pointer to the dynamic block.
    /// The purge preventer writes exactly this same layout.
    /// </summary>
    private void WriteRepresentationData(DxfBlockRepresentationData data)
    {
      writer.WriteBitShort(data.Version);
      writer.WriteHandleReference(ReferenceType.HardPointer, data.DynamicBlock);
    }

    private void WritePurgePreventer(DxfBlockPurgePreventer preventer) => WriteRepresentationData(preventer);

    private void WriteAlignmentParameter(DxfBlockAlignmentParameter parameter)
    {
      WriteTwoPointsParameter(parameter);
      writer.WriteBit(parameter.IsPerpendicular);
    }

    /// <summary>
    /// The action is written by its Id value, not as a handle reference.
    /// </summary>
    private void WriteLookUpParameter(DxfBlockLookUpParameter parameter)
    {
      WriteSinglePointParameter(parameter);
      writer.WriteBitLong(parameter.ActionId.Id);
      writer.WriteString(parameter.LabelText);
      writer.WriteString(parameter.Description);
    }

    /// <summary>
    /// After the single-point base and the text fields, this writes the handle set as soft pointers
    /// and then each visibility state in full through WriteVisibilityState.
    /// </summary>
    private void WriteVisibilityParameter(DxfBlockVisibilityParameter parameter)
    {
      WriteSinglePointParameter(parameter);
      writer.WriteBit(parameter.UnknownFlag);
      writer.WriteString(parameter.LabelText);
      writer.WriteString(parameter.Description);
      writer.WriteBit(parameter.UnknownFlag2);
      int handleCount = DynamicBlockHelpers.CountHandledObjectList(parameter.HandleSet);
      writer.WriteBitLong(handleCount);
      for (int i = 0; i < handleCount; ++i)
        writer.WriteHandleReference(ReferenceType.SoftPointer, parameter.HandleSet[i]);
      int stateCount = DynamicBlockHelpers.CountVisibilityStates(parameter.VisibilityStates);
      writer.WriteBitLong(stateCount);
      for (int i = 0; i < stateCount; ++i)
        WriteVisibilityState(parameter.VisibilityStates[i]);
    }

    /// <summary>
    /// Column definition fields, in fixed order: a hard pointer to the parameter, two shorts,
    /// strings, the connection point as a string plus an id, two optional typed values, five flags,
    /// a string, and a hard-owner reference last. Both typed values pass allowNull true, so a
    /// missing one becomes the null marker instead of an exception.
    /// </summary>
    private void WriteColumnDefinition(DxfBlockPropertiesTableColumnDefinition column)
    {
      writer.WriteHandleReference(ReferenceType.HardPointer, column.Parameter);
      writer.WriteBitShort(column.UnknownInt1);
      writer.WriteBitShort(column.UnknownInt2);
      writer.WriteString(column.UnknownString1);
      writer.WriteString(column.ConnectionPoint.ConnectionString);
      writer.WriteBitLong(column.ConnectionPoint.ConnectionPointId.Id);
      WriteXRecordValue(column.UnknownValue1, true);
      WriteXRecordValue(column.DefaultDoNotMatchValue, true);
      writer.WriteBit(column.UnknownFlag1);
      writer.WriteBit(column.UnknownFlag2);
      writer.WriteBit(column.UnknownFlag3);
      writer.WriteBit(column.UnknownFlag4);
      writer.WriteBit(column.UnknownFlag5);
      writer.WriteString(column.UnknownString2);
      writer.WriteHandleReference(ReferenceType.HardOwner, column.UnknownObject1);
    }

    /// <summary>
    /// Writes a typed value as a BitShort group code followed by a payload whose encoding is chosen
    /// from the value type of that code. The code is first converted by
    /// DxfWriter.ConvertResourceTypeForEvalGraphExpression, and the type lookup uses the converted
    /// code, so the payload follows the code that is actually written.
    /// </summary>
    private void WriteXRecordValue(DxfXRecordValue value, bool allowNull)
    {
      if (value == null)
      {
        if (allowNull)
        {
          // A null value with allowNull writes only the -9999 code and no payload bytes.
          writer.WriteBitShort((short) -9999);
          return;
        }
        // A null value with allowNull false is treated as an error rather than encoded.
        throw new InternalException(StringLookup.GetString(74256));
      }
      else
      {
        short code = DxfWriter.ConvertResourceTypeForEvalGraphExpression(value.Code);
        writer.WriteBitShort(code);
        GroupValueType valueType = DxfGroupCodeTable.GetValueType(code);
        // Cases that read the value call RequireValue first. The pointer, owner and handle cases
        // skip it and write a zero handle or an empty string when the value is null.
        switch (valueType)
        {
          case GroupValueType.Bool:
            RequireValue(value);
            // A boolean takes a whole byte, 1 or 0, not a single bit.
            writer.WriteByte(Convert.ToBoolean(value.Value, CultureInfo.InvariantCulture) ? (byte) 1 : (byte) 0);
            break;
          case GroupValueType.Int16:
          case GroupValueType.UInt16:
            // For example, 40000 passes through Convert.ToInt32 as 40000 and the unchecked cast
            // stores -25536. In the Int16 case, Convert.ToInt16 throws OverflowException for
            // anything outside -32768..32767 instead of wrapping.
            RequireValue(value);
            // UInt16 values come boxed as short (see DxfGroupCodeTable), ushort or int; their low
            // 16 bits are written, so values above 32767 wrap into the short.
            writer.WriteBitShort(valueType == GroupValueType.UInt16
              ? unchecked((short) Convert.ToInt32(value.Value, CultureInfo.InvariantCulture))
              : Convert.ToInt16(value.Value, CultureInfo.InvariantCulture));
            break;
          case GroupValueType.Int32:
            RequireValue(value);
            writer.WriteBitLong(Convert.ToInt32(value.Value, CultureInfo.InvariantCulture));
            break;
          case GroupValueType.Int64:
            RequireValue(value);
            writer.WriteBitLongLong(Convert.ToInt64(value.Value, CultureInfo.InvariantCulture));
            break;
          case GroupValueType.Double:
            RequireValue(value);
            writer.WriteBitDouble(Convert.ToDouble(value.Value, CultureInfo.InvariantCulture));
            break;
          case GroupValueType.Point3D:
            RequireValue(value);
            // The value must already be a Point3D; the unboxing cast throws InvalidCastException
            // for any other type.
            Point3D point = (Point3D) value.Value;
            writer.WriteBitPoint3D(point);
            break;
          case GroupValueType.String:
            RequireValue(value);
            writer.WriteString((string) value.Value);
            break;
          case GroupValueType.Byte:
            RequireValue(value);
            writer.WriteByte(Convert.ToByte(value.Value, CultureInfo.InvariantCulture));
            break;
          case GroupValueType.ObjectId:
          case GroupValueType.HardPointer:
          case GroupValueType.SoftPointer:
            // Pointer handles are written as a 64-bit value. A null value gives handle 0, and a
            // non-null value that is not a DxfHandledObject makes the cast throw.
            writer.WriteBitLongLong((long) (value.Value == null ? 0UL : ((DxfHandledObject) value.Value).Handle));
            break;
          case GroupValueType.HardOwner:
          case GroupValueType.SoftOwner:
            // Owner references encode the handle the same way as pointers. In addition, an owned
            // DxfObject is passed to EnqueueObject, so it also goes onto this writer's object
            // queue.
            long handle = (long) (value.Value == null ? 0UL : ((DxfHandledObject) value.Value).Handle);
            writer.WriteBitLongLong(handle);
            DxfObject ownedObject = value.Value as DxfObject;
            if(ownedObject != null)
            {
                EnqueueObject(ownedObject);
                break;
            }
            
            break;
          case GroupValueType.HandleAsString:
            RequireValue(value);
            writer.WriteString(Convert.ToString(value.Value, CultureInfo.InvariantCulture));
            break;
          case GroupValueType.ByteArray:
            RequireValue(value);
            byte[] bytes = (byte[]) value.Value;
            // The length is stored in one byte, so 255 bytes is the largest array that fits. A
            // length of 256 or more throws after the group code is written but before the length
            // byte.
            if(bytes.Length > 255)
            {
                throw new Exception(StringLookup.GetString(74747));
            }
            
            writer.WriteByte((byte) bytes.Length);
            writer.WriteBytes(bytes, 0, bytes.Length);
            break;
          case GroupValueType.Handle:
            // Unlike the pointer cases, this writes the handle in its string form; null becomes
            // the empty string.
            QUAVIRA.Cad.Model.DxfHandledObject handledObject = (DxfHandledObject) value.Value;
            string handleText = null;
            handleText = (handledObject == null) ? String.Empty : handledObject.HandleString;
            writer.WriteString(handleText);
            break;
          default:
            // Any value type not handled above throws, with the value type and the converted code
            // in the message.
            throw new Exception(StringLookup.GetString(74666) + valueType.ToString() + StringLookup.GetString(74624) + code.ToString() + StringLookup.GetString(74612));
        }
      }
    }

    /// <summary>
    /// Writes a properties table: single-point base, node id, name and description, the column
    /// definitions, the data rows, and then a trailing int and three flags.
    /// </summary>
    private void WritePropertiesTable(DxfBlockPropertiesTable table)
    {
      WriteSinglePointParameter(table);
      writer.WriteBitLong(table.NodeId.Id);
      writer.WriteString(table.TableName);
      writer.WriteString(table.DescriptionString);
      // ColumnInformation is read directly with .Length, so it must not be null. DataNodeId, by
      // contrast, counts as zero rows when null.
      int columnCount = table.ColumnInformation.Length;
      writer.WriteBitLong(columnCount);
      for (int i = 0; i < columnCount; ++i)
        WriteColumnDefinition(table.ColumnInformation[i]);
      int rowCount = table.DataNodeId == null ? 0 : table.DataNodeId.Length;
      writer.WriteBitLong(rowCount);
      // Data is indexed [column][row], so each row writes its node id and then one value per
      // column. With 2 columns and 3 rows, that is 3 node ids and 6 values interleaved row by row.
      // Each Data[column] must hold at least rowCount entries.
      for (int row = 0; row < rowCount; ++row)
      {
        writer.WriteBitLong(table.DataNodeId[row]);
        for (int column = 0; column < columnCount; ++column)
          WriteXRecordValue(table.Data[column][row], true);
      }
      writer.WriteBitLong(table.Unknown1);
      writer.WriteBit(table.PropertiesCanBeModifiedIndividually);
      writer.WriteBit(table.UnknownFlag2);
      writer.WriteBit(table.UnknownFlag3);
    }

    /// <summary>
    /// A visibility state is its name followed by two counted lists of soft handle references,
    /// SelectionSet1 before SelectionSet2.
    /// </summary>
    private void WriteVisibilityState(DxfVisibilityState state)
    {
      writer.WriteString(state.Name);
      int count1 = DynamicBlockHelpers.CountHandledObjectList(state.SelectionSet1);
      writer.WriteBitLong(count1);
      for (int i = 0; i < count1; ++i)
        writer.WriteHandleReference(ReferenceType.SoftPointer, state.SelectionSet1[i]);
      int count2 = DynamicBlockHelpers.CountHandledObjectList(state.SelectionSet2);
      writer.WriteBitLong(count2);
      for (int i = 0; i < count2; ++i)
        writer.WriteHandleReference(ReferenceType.SoftPointer, state.SelectionSet2[i]);
    }

    private void WritePointParameter(DxfBlockPointParameter parameter)
    {
      WriteSinglePointParameter(parameter);
      writer.WriteString(parameter.LabelText);
      writer.WriteString(parameter.Description);
      writer.WriteBitPoint3D(parameter.LabelPosition);
    }

    private void WriteUserParameter(DxfBlockUserParameter parameter)
    {
      WriteSinglePointParameter(parameter);
      writer.WriteBitShort(parameter.UnknownInt16);
      // The variable goes through WriteSoftPointerReference rather than WriteHandleReference. The
      // typed value that follows accepts null.
      writer.WriteSoftPointerReference(parameter.Variable);
      writer.WriteString(parameter.UnknownString);
      WriteXRecordValue(parameter.Unknown, true);
      writer.WriteBitShort(parameter.ValueType);
    }

    /// <summary>
    /// Writes the evaluation graph: references first, then LastNodeId twice, then the node table
    /// and the edge table, and finally WriteObjectRecord.
    /// </summary>
    public void Visit(DxfEvalGraph graph)
    {
      graph.WriteReferences(this, false);
      writer.WriteBitLong(graph.LastNodeId.Id);
      writer.WriteBitLong(graph.LastNodeId.Id);
      int nodeCount = DynamicBlockHelpers.CountGraphNodes(graph.Nodes);
      writer.WriteBitLong(nodeCount);
      for (int i = 0; i < nodeCount; ++i)
      {
        // Each node record starts with its position i in the list, followed by the constant 32.
        // Both come from the loop rather than from the node itself.
        writer.WriteBitLong(i);
        writer.WriteBitLong(32);
        writer.WriteBitLong(graph.Nodes[i].Id.Id);
        WriteHandleLink(graph.Nodes[i].Expression);
        // The four edge links are the node's stored integers, written without translation, so they
        // stay consistent only with the edge table order written below.
        writer.WriteBitLong(graph.Nodes[i].FirstIncomingEdge);
        writer.WriteBitLong(graph.Nodes[i].LastIncomingEdge);
        writer.WriteBitLong(graph.Nodes[i].FirstOutgoingEdge);
        writer.WriteBitLong(graph.Nodes[i].LastOutgoingEdge);
      }
      int edgeCount = DynamicBlockHelpers.CountGraphEdges(graph.Edges);
      writer.WriteBitLong(edgeCount);
      for (int i = 0; i < edgeCount; ++i)
      {
        // Edge records likewise start with the loop position i. The remaining fields are the
        // edge's stored integers, written as they are.
        writer.WriteBitLong(i);
        writer.WriteBitLong(graph.Edges[i].Flags);
        writer.WriteBitLong(graph.Edges[i].ReferenceCount);
        writer.WriteBitLong(graph.Edges[i].StartNode);
        writer.WriteBitLong(graph.Edges[i].EndNode);
        writer.WriteBitLong(graph.Edges[i].PreviousIncoming);
        writer.WriteBitLong(graph.Edges[i].NextIncoming);
        writer.WriteBitLong(graph.Edges[i].PreviousOutgoing);
        writer.WriteBitLong(graph.Edges[i].NextOutgoing);
        writer.WriteBitLong(graph.Edges[i].ReverseEdgeIndex);
      }
      WriteObjectRecord(graph);
    }

    /// <summary>
    /// This follows the same three-step order used by every Visit below: references via
    /// WriteReferences(this, false), then the type's fields, then WriteObjectRecord.
    /// </summary>
    public void Visit(DxfBlockLookUpParameter parameter)
    {
      parameter.WriteReferences(this, false);
      WriteLookUpParameter(parameter);
      WriteObjectRecord(parameter);
    }

    public void Visit(DxfBlockVisibilityParameter parameter)
    {
      parameter.WriteReferences(this, false);
      WriteVisibilityParameter(parameter);
      WriteObjectRecord(parameter);
    }

    public void Visit(DxfBlockPropertiesTable table)
    {
      table.WriteReferences(this, false);
      WritePropertiesTable(table);
      WriteObjectRecord(table);
    }

    public void Visit(DxfBlockBasePointParameter parameter)
    {
      parameter.WriteReferences(this, false);
      WriteBasePointParameter(parameter);
      WriteObjectRecord(parameter);
    }

    public void Visit(DxfBlockPolarParameter parameter)
    {
      parameter.WriteReferences(this, false);
      WritePolarParameter(parameter);
      WriteObjectRecord(parameter);
    }

    public void Visit(DxfBlockFlipAction action)
    {
      action.WriteReferences(this, false);
      WriteFlipAction(action);
      WriteObjectRecord(action);
    }

    public void Visit(DxfBlockLookupAction action)
    {
      action.WriteReferences(this, false);
      WriteLookupAction(action);
      WriteObjectRecord(action);
    }

    public void Visit(DxfBlockMoveAction action)
    {
      action.WriteReferences(this, false);
      WriteMoveAction(action);
      WriteObjectRecord(action);
    }

    public void Visit(DxfBlockStretchAction action)
    {
      action.WriteReferences(this, false);
      WriteStretchAction(action);
      WriteObjectRecord(action);
    }

    public void Visit(DxfBlockPolarStretchAction action)
    {
      action.WriteReferences(this, false);
      WritePolarStretchAction(action);
      WriteObjectRecord(action);
    }

    public void Visit(DxfBlockArrayAction action)
    {
      action.WriteReferences(this, false);
      WriteArrayAction(action);
      WriteObjectRecord(action);
    }

    public void Visit(DxfBlockScaleAction action)
    {
      action.WriteReferences(this, false);
      WriteScaleAction(action);
      WriteObjectRecord(action);
    }

    public void Visit(DxfBlockRotateAction action)
    {
      action.WriteReferences(this, false);
      WriteRotateAction(action);
      WriteObjectRecord(action);
    }

    public void Visit(DxfBlockRotationParameter parameter)
    {
      parameter.WriteReferences(this, false);
      WriteRotationParameter(parameter);
      WriteObjectRecord(parameter);
    }

    public void Visit(DxfBlockXYParameter parameter)
    {
      parameter.WriteReferences(this, false);
      WriteXYParameter(parameter);
      WriteObjectRecord(parameter);
    }

    public void Visit(DxfBlockLinearParameter parameter)
    {
      parameter.WriteReferences(this, false);
      WriteLinearParameter(parameter);
      WriteObjectRecord(parameter);
    }

    public void Visit(DxfBlockFlipParameter parameter)
    {
      parameter.WriteReferences(this, false);
      WriteFlipParameter(parameter);
      WriteObjectRecord(parameter);
    }

    public void Visit(DxfBlockAlignmentParameter parameter)
    {
      parameter.WriteReferences(this, false);
      WriteAlignmentParameter(parameter);
      WriteObjectRecord(parameter);
    }

    public void Visit(DxfBlockPointParameter parameter)
    {
      parameter.WriteReferences(this, false);
      WritePointParameter(parameter);
      WriteObjectRecord(parameter);
    }

    public void Visit(DxfBlockUserParameter parameter)
    {
      parameter.WriteReferences(this, false);
      WriteUserParameter(parameter);
      WriteObjectRecord(parameter);
    }

    public void Visit(DxfBlockAlignmentGrip grip)
    {
      grip.WriteReferences(this, false);
      WriteAlignmentGrip(grip);
      WriteObjectRecord(grip);
    }

    public void Visit(DxfBlockFlipGrip grip)
    {
      grip.WriteReferences(this, false);
      WriteFlipGrip(grip);
      WriteObjectRecord(grip);
    }

    public void Visit(DxfBlockRepresentationData data)
    {
      data.WriteReferences(this, false);
      WriteRepresentationData(data);
      WriteObjectRecord(data);
    }

    public void Visit(DxfBlockPurgePreventer preventer)
    {
      preventer.WriteReferences(this, false);
      WritePurgePreventer(preventer);
      WriteObjectRecord(preventer);
    }

    public void Visit(DxfBlockLinearGrip grip)
    {
      grip.WriteReferences(this, false);
      WriteLinearGrip(grip);
      WriteObjectRecord(grip);
    }

    /// <summary>
    /// Lookup, polar, properties-table, rotation, visibility and XY grips have no extra fields here
    /// and write only the shared grip layout.
    /// </summary>
    public void Visit(DxfBlockLookupGrip grip)
    {
      grip.WriteReferences(this, false);
      WriteGrip(grip);
      WriteObjectRecord(grip);
    }

    public void Visit(DxfBlockPolarGrip grip)
    {
      grip.WriteReferences(this, false);
      WriteGrip(grip);
      WriteObjectRecord(grip);
    }

    public void Visit(DxfBlockPropertiesTableGrip grip)
    {
      grip.WriteReferences(this, false);
      WriteGrip(grip);
      WriteObjectRecord(grip);
    }

    public void Visit(DxfBlockRotationGrip grip)
    {
      grip.WriteReferences(this, false);
      WriteGrip(grip);
      WriteObjectRecord(grip);
    }

    public void Visit(DxfBlockVisibilityGrip grip)
    {
      grip.WriteReferences(this, false);
      WriteGrip(grip);
      WriteObjectRecord(grip);
    }

    public void Visit(DxfBlockXYGrip grip)
    {
      grip.WriteReferences(this, false);
      WriteGrip(grip);
      WriteObjectRecord(grip);
    }

    public void Visit(DxfBlockGripExpression expression)
    {
      expression.WriteReferences(this, false);
      WriteGripExpression(expression);
      WriteObjectRecord(expression);
    }

    /// <summary>
    /// The proxy node writes only its evaluation-graph expression fields between references and the
    /// object record.
    /// </summary>
    public void Visit(DxfDynamicBlockProxyNode node)
    {
      node.WriteReferences(this, false);
      WriteProxyNode(node);
      WriteObjectRecord(node);
    }

    private partial class DwgStreamWriter : IExtendedDataValueVisitor
    {
      /// <summary>
      /// This part of DwgStreamWriter holds the MemoryStream that extended-data values are written
      /// into. It also keeps the version, the text encoding and a code-page index, all set once in
      /// the constructor.
      /// </summary>
      private MemoryStream stream;
      private DxfVersion version;
      private Encoding encoding;
      private int applicationIndex;

      public MemoryStream Stream => stream;

      public DwgStreamWriter(MemoryStream stream, DxfVersion version, Encoding encoding, DrawingCodePage codePage)
      {
        this.stream = stream;
        this.version = version;
        this.encoding = encoding;
        // applicationIndex stores the index that CodePageTable returns for the drawing's code
        // page.
        applicationIndex = CodePageTable.GetCodePageIndex(codePage);
      }

      /// <summary>
      /// Empties the stream for reuse: the position goes back to 0 and the length is cut to 0, so
      /// the next content starts at offset 0 with no leftover bytes.
      /// </summary>
      public void Reset()
      {
        stream.Position = 0L;
        stream.SetLength(0L);
      }

      /// <summary>
      /// Each extended-data value is one code byte followed by its raw bytes, with numbers
      /// little-endian. This Int16 writes code 70 and the first two bytes, 3 bytes in total.
      /// </summary>
      public void Visit(QUAVIRA.Cad.Model.DxfExtendedData.Int16 value)
      {
        stream.WriteByte(70);
        byte[] bytes = LittleEndianBitConverter.GetBytes(value.Value);
        stream.Write(bytes, 0, 2);
      }

      /// <summary>
      /// Doubles, distances and scale factors each write 8 bytes after their own code byte, 9 bytes
      /// per value.
      /// </summary>
      public void Visit(QUAVIRA.Cad.Model.DxfExtendedData.Double value)
      {
        stream.WriteByte(40);
        byte[] bytes = LittleEndianBitConverter.GetBytes(value.Value);
        stream.Write(bytes, 0, 8);
      }

      public void Visit(QUAVIRA.Cad.Model.DxfExtendedData.Distance value)
      {
        stream.WriteByte(41);
        byte[] bytes = LittleEndianBitConverter.GetBytes(value.Value);
        stream.Write(bytes, 0, 8);
      }

      public void Visit(QUAVIRA.Cad.Model.DxfExtendedData.Int32 value)
      {
        stream.WriteByte(71);
        byte[] bytes = LittleEndianBitConverter.GetBytes(value.Value);
        stream.Write(bytes, 0, 4);
      }

      /// <summary>
      /// A point or vector is one code byte followed by X, Y and Z as three 8-byte little-endian
      /// doubles, 25 bytes in total.
      /// </summary>
      public void Visit(QUAVIRA.Cad.Model.DxfExtendedData.PointOrVector value)
      {
        stream.WriteByte(10);
        byte[] bytes = LittleEndianBitConverter.GetBytes(value.X);
        stream.Write(bytes, 0, 8);
        bytes = LittleEndianBitConverter.GetBytes(value.Y);
        stream.Write(bytes, 0, 8);
        bytes = LittleEndianBitConverter.GetBytes(value.Z);
        stream.Write(bytes, 0, 8);
      }

      public void Visit(QUAVIRA.Cad.Model.DxfExtendedData.ScaleFactor value)
      {
        stream.WriteByte(42);
        byte[] bytes = LittleEndianBitConverter.GetBytes(value.Value);
        stream.Write(bytes, 0, 8);
      }

      /// <summary>
      /// Binary data is the code byte, one length byte, then the bytes; 10 bytes of data produce 12
      /// bytes in the stream. A length of 256 or more cannot fit the length byte and throws after
      /// the code byte is already in the stream.
      /// </summary>
      public void Visit(QUAVIRA.Cad.Model.DxfExtendedData.BinaryData value)
      {
        stream.WriteByte(4);
        if(value.Value.Length >= 256)
        {
            throw new ArgumentOutOfRangeException(StringLookup.GetString(74568));
        }
        
        stream.WriteByte((byte) value.Value.Length);
        stream.Write(value.Value, 0, value.Value.Length);
      }

      /// <summary>
      /// Handles are written big-endian, unlike the numeric values, and a null reference writes
      /// handle 0. For example, handle 0x2A gives seven zero bytes followed by 0x2A.
      /// </summary>
      public void Visit(QUAVIRA.Cad.Model.DxfExtendedData.DatabaseHandle value)
      {
        stream.WriteByte(5);
        ulong handle = 0;
        if(value.Value != null)
        {
            handle = value.Value.Handle;
        }
        
        byte[] bytes = BigEndianBitConverter.GetBytes(handle);
        stream.Write(bytes, 0, 8);
      }

      /// <summary>
      /// A layer reference uses the same 8-byte big-endian handle encoding as a database handle,
      /// with its own code byte.
      /// </summary>
      public void Visit(QUAVIRA.Cad.Model.DxfExtendedData.LayerReference value)
      {
        stream.WriteByte(3);
        ulong handle = 0;
        if(value.Value != null)
        {
            handle = value.Value.Handle;
        }
        
        byte[] bytes = BigEndianBitConverter.GetBytes(handle);
        stream.Write(bytes, 0, 8);
      }
    }
  }
}

/*
 * Reads the dynamic-block objects of a DWG stream into model objects: actions, parameters, grips,
 * representation data, visibility parameters, properties tables and the evaluation graph. Each
 * Create method builds a new model object, wraps it in a builder, adds the builder to
 * context.EntityBuilders and then calls the matching Read method. Read methods first call a shared
 * base reader such as ReadBlockAction, ReadTwoPointsParameter, ReadSinglePointParameter, ReadGrip
 * or ReadEvalGraphExpression, then pull the type's own fields from GeometryReader. GeometryReader
 * is sequential, so every read order here must match the stream layout exactly. Object handles are
 * kept on the builders as raw ulong values instead of being resolved here.
 */
using QUAVIRA.Math;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Objects.DynamicBlock;
using QUAVIRA.Cad.Model.Objects.DynamicBlock.Builders;
using QUAVIRA.Cad.IO.Builders;

namespace QUAVIRA.Cad.IO.Dwg
{
  internal partial class DwgEntityReader
  {
    #region Action Builders

    /// <summary>
    /// Reads two doubles and then a scale type whose encoding depends on hasScaleType. With the
    /// flag, the scale type is a bit-long: X is followed by one extra long, Y by two, and any other
    /// value by none. Without the flag, the scale type is a single raw byte with nothing after it.
    /// For example, a flagged Y reads DistanceCoefficient, AngleOffset, the type, Unknown1 and
    /// Unknown2.
    /// </summary>
    private void ReadAngleOffsetAction(DxfBlockAngleOffsetAction actionBuilder, bool hasScaleType)
    {
      actionBuilder.DistanceCoefficient = GeometryReader.ReadBitDouble();
      actionBuilder.AngleOffset = GeometryReader.ReadBitDouble();
      // Both are zeroed first so that paths reading fewer extra longs leave 0 rather than an
      // earlier value.
      actionBuilder.Unknown1 = actionBuilder.Unknown2 = 0;
      
      if (hasScaleType)
      {
        // An enum cast accepts any integer, so a value other than X or Y falls through both
        // branches and reads nothing more.
        actionBuilder.ScaleType = (DxfBlockAction.ScaleTypeXY)GeometryReader.ReadBitLong();
        if (actionBuilder.ScaleType == DxfBlockAction.ScaleTypeXY.X)
        {
          actionBuilder.Unknown1 = GeometryReader.ReadBitLong();
        }
        else if (actionBuilder.ScaleType == DxfBlockAction.ScaleTypeXY.Y)
        {
          actionBuilder.Unknown1 = GeometryReader.ReadBitLong();
          actionBuilder.Unknown2 = GeometryReader.ReadBitLong();
        }
      }
      else
      {
        actionBuilder.ScaleType = (DxfBlockAction.ScaleTypeXY)GeometryReader.ReadRawByte();
      }
    }

    /// <summary>
    /// Reads the base block action, then a rows-by-columns text grid, one information record per
    /// column, and a trailing flag. With 3 rows and 2 columns it reads 6 strings and then 2
    /// information records.
    /// </summary>
    private void ReadLookupAction(AttachedEntitiesBuilder actionBuilder)
    {
      ReadBlockAction(actionBuilder);
      DxfBlockLookupAction action = (DxfBlockLookupAction)actionBuilder.AsObject;
      action.NumberOfRows = GeometryReader.ReadBitLong();
      action.NumberOfColumns = GeometryReader.ReadBitLong();
      // The length is the product of the two counts, so a zero in either gives an empty grid and
      // no strings are read. A negative product makes the allocation throw.
      string[] text = new string[action.NumberOfRows * action.NumberOfColumns];
      for (int i = 0; i < text.Length; i++)
        text[i] = GeometryReader.ReadString();
      action.Text = text;
      // Sized by the column count only, not by rows or cells.
      DxfLookupActionInformation[] cellInformation = new DxfLookupActionInformation[action.NumberOfColumns];
      for (int i = 0; i < cellInformation.Length; i++)
        cellInformation[i] = ReadLookupActionInformation();
      action.Information = cellInformation;
      action.UnknownFlag = GeometryReader.ReadBit();
    }

    /// <summary>
    /// Fields are read in initializer order, which is the stream order: node id, two longs, a bit,
    /// a string, a bit, a string.
    /// </summary>
    private DxfLookupActionInformation ReadLookupActionInformation()
    {
      return new DxfLookupActionInformation
      {
        Id = new DxfEvalGraph.GraphNodeId(GeometryReader.ReadBitLong()),
        ResourceType = GeometryReader.ReadBitLong(),
        Type = GeometryReader.ReadBitLong(),
        PropertyType = GeometryReader.ReadBit(),
        Unmatched = GeometryReader.ReadString(),
        AllowEditing = GeometryReader.ReadBit(),
        ConnectionText = GeometryReader.ReadString(),
      };
    }

    /// <summary>
    /// After the base block action, exactly four connection points follow, stored in the order they
    /// are read.
    /// </summary>
    private void ReadFlipAction(AttachedEntitiesBuilder actionBuilder)
    {
      ReadBlockAction(actionBuilder);
      DxfBlockFlipAction action = (DxfBlockFlipAction)actionBuilder.AsObject;
      DxfConnectionPoint[] actionConnections = new DxfConnectionPoint[4];
      actionConnections[0] = ReadConnectionPoint();
      actionConnections[1] = ReadConnectionPoint();
      actionConnections[2] = ReadConnectionPoint();
      actionConnections[3] = ReadConnectionPoint();
      action.ActionConnections = actionConnections;
    }

    /// <summary>
    /// Uses the base-point variant of the action header, followed by a single connection point.
    /// </summary>
    private void ReadRotateAction(AttachedEntitiesBuilder actionBuilder)
    {
      ReadBlockBasePointAction(actionBuilder);
      ((DxfBlockRotateAction)actionBuilder.AsObject).ActionConnection = ReadConnectionPoint();
    }

    #endregion
    #region Parameter Builders

    /// <summary>
    /// After the two-point header: start point, label, description, label offset, then the angle
    /// value set.
    /// </summary>
    private void ReadRotationParameter(ObjectBuilder parameterBuilder)
    {
      ReadTwoPointsParameter(parameterBuilder);
      DxfBlockRotationParameter parameter = (DxfBlockRotationParameter)parameterBuilder.AsObject;
      parameter.StartPoint = GeometryReader.ReadRawPoint2D();
      parameter.LabelText = GeometryReader.ReadString();
      parameter.Description = GeometryReader.ReadString();
      parameter.LabelOffset = GeometryReader.ReadBitDouble();
      parameter.Angle = ReadParameterValueSet();
    }

    /// <summary>
    /// The order is mixed: the Y strings come before the X strings, but the X offset and X value
    /// set come before the Y ones. Reordering these reads would swap the axes.
    /// </summary>
    private void ReadXYParameter(ObjectBuilder parameterBuilder)
    {
      ReadTwoPointsParameter(parameterBuilder);
      DxfBlockXYParameter parameter = (DxfBlockXYParameter)parameterBuilder.AsObject;
      parameter.LabelTextY = GeometryReader.ReadString();
      parameter.LabelTextX = GeometryReader.ReadString();
      parameter.DescriptionY = GeometryReader.ReadString();
      parameter.DescriptionX = GeometryReader.ReadString();
      parameter.LabelOffsetX = GeometryReader.ReadBitDouble();
      parameter.LabelOffsetY = GeometryReader.ReadBitDouble();
      parameter.ParameterValueSetX = ReadParameterValueSet();
      parameter.ParameterValueSetY = ReadParameterValueSet();
    }

    /// <summary>
    /// Two-point header, then label, description, label offset and the distance value set.
    /// </summary>
    private void ReadLinearParameter(ObjectBuilder parameterBuilder)
    {
      ReadTwoPointsParameter(parameterBuilder);
      DxfBlockLinearParameter parameter = (DxfBlockLinearParameter)parameterBuilder.AsObject;
      parameter.LabelText = GeometryReader.ReadString();
      parameter.Description = GeometryReader.ReadString();
      parameter.LabelOffset = GeometryReader.ReadBitDouble();
      parameter.Distance = ReadParameterValueSet();
    }

    /// <summary>
    /// Two-point header, then label, description, the two state names, label position and one
    /// connection point.
    /// </summary>
    private void ReadFlipParameter(ObjectBuilder parameterBuilder)
    {
      ReadTwoPointsParameter(parameterBuilder);
      DxfBlockFlipParameter parameter = (DxfBlockFlipParameter)parameterBuilder.AsObject;
      parameter.LabelText = GeometryReader.ReadString();
      parameter.Description = GeometryReader.ReadString();
      parameter.NotFlippedState = GeometryReader.ReadString();
      parameter.FlippedState = GeometryReader.ReadString();
      parameter.LabelPosition = GeometryReader.ReadRawPoint2D();
      parameter.Connection = ReadConnectionPoint();
    }

    #endregion
    #region Grip Builders

    /// <summary>
    /// Common grip layout, read after a block element header: two expression node ids, a 2D
    /// position, a cycling flag and a weight. The lookup, polar, properties-table, rotation,
    /// visibility and XY grips read only this.
    /// </summary>
    private void ReadGrip(ObjectBuilder gripBuilder)
    {
      ReadBlockElement(gripBuilder, true);
      DxfBlockGrip grip = (DxfBlockGrip)gripBuilder.AsObject;
      grip.GripExpression1 = new DxfEvalGraph.GraphNodeId(GeometryReader.ReadBitLong());
      grip.GripExpression2 = new DxfEvalGraph.GraphNodeId(GeometryReader.ReadBitLong());
      grip.Position = GeometryReader.ReadRawPoint2D();
      grip.CyclingFlag = GeometryReader.ReadBit();
      grip.CyclingWeight = GeometryReader.ReadBitLong();
    }

    /// <summary>
    /// Common grip fields, then an alignment vector read as three doubles in X, Y, Z order.
    /// </summary>
    private void ReadAlignmentGrip(ObjectBuilder gripBuilder)
    {
      ReadGrip(gripBuilder);
      DxfBlockAlignmentGrip grip = (DxfBlockAlignmentGrip)gripBuilder.AsObject;
      Vector3D alignment;
      alignment.X = GeometryReader.ReadBitDouble();
      alignment.Y = GeometryReader.ReadBitDouble();
      alignment.Z = GeometryReader.ReadBitDouble();
      grip.Alignment = alignment;
    }

    /// <summary>
    /// Eval-graph expression header, then one connection point.
    /// </summary>
    private void ReadGripExpression(ObjectBuilder gripBuilder)
    {
      ReadEvalGraphExpression(gripBuilder, true);
      ((DxfBlockGripExpression)gripBuilder.AsObject).ActionConnection = ReadConnectionPoint();
    }

    /// <summary>
    /// A proxy node carries nothing beyond the eval-graph expression header.
    /// </summary>
    private void ReadProxyNode(ObjectBuilder nodeBuilder)
    {
      ReadEvalGraphExpression(nodeBuilder, true);
    }

    /// <summary>
    /// Common grip fields, then a distance vector read as X, Y, Z.
    /// </summary>
    private void ReadLinearGrip(ObjectBuilder gripBuilder)
    {
      ReadGrip(gripBuilder);
      DxfBlockLinearGrip grip = (DxfBlockLinearGrip)gripBuilder.AsObject;
      Vector3D distance;
      distance.X = GeometryReader.ReadBitDouble();
      distance.Y = GeometryReader.ReadBitDouble();
      distance.Z = GeometryReader.ReadBitDouble();
      grip.Distance = distance;
    }

    /// <summary>
    /// Common grip fields, then one expression node id, then an orientation vector read as X, Y, Z.
    /// </summary>
    private void ReadFlipGrip(ObjectBuilder gripBuilder)
    {
      ReadGrip(gripBuilder);
      DxfBlockFlipGrip grip = (DxfBlockFlipGrip)gripBuilder.AsObject;
      grip.FlipExpression = new DxfEvalGraph.GraphNodeId(GeometryReader.ReadBitLong());
      Vector3D orientation;
      orientation.X = GeometryReader.ReadBitDouble();
      orientation.Y = GeometryReader.ReadBitDouble();
      orientation.Z = GeometryReader.ReadBitDouble();
      grip.Orientation = orientation;
    }

    #endregion

    /// <summary>
    /// Reads the non-entity header, a short version number and one handle. The handle is kept only
    /// when the builder is a DynamicBlockBuilder. The builder's object must be a
    /// DxfBlockRepresentationData or a derived type, or the cast throws.
    /// </summary>
    private void ReadRepresentationData(ObjectBuilder builder)
    {
      ReadNonEntityHeader(builder);
      ((DxfBlockRepresentationData)builder.AsObject).Version = GeometryReader.ReadBitShort();
      DynamicBlockBuilder dynamicBlockBuilder = builder as DynamicBlockBuilder;
      if (dynamicBlockBuilder != null)
      {
        dynamicBlockBuilder.BlockHandle = GeometryReader.ReadHandleReference(true);
      }
      else
      {
        // The handle is still read so the stream stays aligned for the next object even though its
        // value is dropped.
        GeometryReader.ReadHandleReference(true);
      }
    }

    /// <summary>
    /// Has the same layout as representation data. CreatePurgePreventer passes a plain
    /// ObjectBuilder, so its handle is read and discarded.
    /// </summary>
    private void ReadPurgePreventer(ObjectBuilder builder)
    {
      ReadRepresentationData(builder);
    }

    /// <summary>
    /// Two-point header followed by one bit for IsPerpendicular.
    /// </summary>
    private void ReadAlignmentParameter(ObjectBuilder builder)
    {
      ReadTwoPointsParameter(builder);
      ((DxfBlockAlignmentParameter)builder.AsObject).IsPerpendicular = GeometryReader.ReadBit();
    }

    /// <summary>
    /// Single-point header, then the action node id, label and description.
    /// </summary>
    private void ReadLookUpParameter(ObjectBuilder builder)
    {
      ReadSinglePointParameter(builder);
      DxfBlockLookUpParameter lookupParameter = (DxfBlockLookUpParameter)builder.AsObject;
      lookupParameter.ActionId = new DxfEvalGraph.GraphNodeId(GeometryReader.ReadBitLong());
      lookupParameter.LabelText = GeometryReader.ReadString();
      lookupParameter.Description = GeometryReader.ReadString();
    }

    /// <summary>
    /// Single-point header, then label, description and a 2D label position.
    /// </summary>
    private void ReadPointParameter(ObjectBuilder builder)
    {
      ReadSinglePointParameter(builder);
      DxfBlockPointParameter pointParameterCore = (DxfBlockPointParameter)builder.AsObject;
      pointParameterCore.LabelText = GeometryReader.ReadString();
      pointParameterCore.Description = GeometryReader.ReadString();
      pointParameterCore.LabelPosition = GeometryReader.ReadRawPoint2D();
    }

    /// <summary>
    /// Returns a state holding only the name. Its two handle lists are read as a count followed by
    /// that many handles and are handed back through the ref parameters as new arrays. A count of 0
    /// gives an empty array.
    /// </summary>
    private DxfVisibilityState ReadVisibilityState(ref ulong[] hardPointerIdArray, ref ulong[] softPointerIdArray)
    {
      DxfVisibilityState state = new DxfVisibilityState();
      state.Name = GeometryReader.ReadString();
    
      int arraySize = GeometryReader.ReadBitLong();
      hardPointerIdArray = new ulong[arraySize];
      for (int i = 0; i < arraySize; i++)
      {
        hardPointerIdArray[i] = GeometryReader.ReadHandleReference(true);
      }
    
      arraySize = GeometryReader.ReadBitLong();
      softPointerIdArray = new ulong[arraySize];
      for (int i = 0; i < arraySize; i++)
      {
        softPointerIdArray[i] = GeometryReader.ReadHandleReference(true);
      }
      return state;
    }

    /// <summary>
    /// Single-point header, two bits around the label and description, a counted list of handles
    /// for the parameter itself, then a counted list of states. Each state's two handle arrays sit
    /// in outer arrays at the same index as the state, so with 2 states states[1] pairs with
    /// hardPointerHandlesInStates[1] and softPointerHandlesInStates[1].
    /// </summary>
    private void ReadVisibilityParameter(VisibilityParameterBuilder builder)
    {
      ReadSinglePointParameter(builder);
      DxfBlockVisibilityParameter visibilityParameterCore = (DxfBlockVisibilityParameter)builder.AsObject;

      visibilityParameterCore.UnknownFlag = GeometryReader.ReadBit();
      visibilityParameterCore.LabelText = GeometryReader.ReadString();
      visibilityParameterCore.Description = GeometryReader.ReadString();
      visibilityParameterCore.UnknownFlag2 = GeometryReader.ReadBit();
      
      int count = GeometryReader.ReadBitLong();
      ulong[] hardPointers = new ulong[count];
      for (int i = 0; i < count; i++)
      {
        hardPointers[i] = GeometryReader.ReadHandleReference(true);
      }

      count = GeometryReader.ReadBitLong();
      // The inner arrays start as null and are filled by ReadVisibilityState through ref.
      ulong[][] hardPointerHandlesInStates = new ulong[count][];
      ulong[][] softPointerHandlesInStates = new ulong[count][];
      DxfVisibilityState[] states = new DxfVisibilityState[count];
      for (int i = 0; i < count; i++)
      {
        // Passing a jagged-array element by ref lets the callee store its newly allocated array
        // directly in the outer array slot.
        states[i] = ReadVisibilityState(ref hardPointerHandlesInStates[i], ref softPointerHandlesInStates[i]);
      }
      visibilityParameterCore.VisibilityStates = states;

      // The raw handles go on the builder and are not resolved into objects here.
      builder.HandleSetHandles = hardPointers;
      builder.VisibilitySet1Handles = hardPointerHandlesInStates;
      builder.VisibilitySet2Handles = softPointerHandlesInStates;
    }

    /// <summary>
    /// Reads one column definition and returns its two handles through ref. The column's Parameter
    /// and UnknownObject1 are set to null, and only the handles are captured.
    /// </summary>
    private DxfBlockPropertiesTableColumnDefinition ReadPropertiesTableColumn(
      ref ulong parameterId, ref ulong userInputPropertyHandler)
    {
      DxfBlockPropertiesTableColumnDefinition columnDefinition = new DxfBlockPropertiesTableColumnDefinition();

      parameterId = ReadHandleReference();
      columnDefinition.Parameter = null;
      columnDefinition.UnknownInt1 = GeometryReader.ReadBitShort();
      columnDefinition.UnknownInt2 = GeometryReader.ReadBitShort();
      columnDefinition.UnknownString1 = GeometryReader.ReadString();
     
      columnDefinition.ConnectionPoint.ConnectionString = GeometryReader.ReadString();
      columnDefinition.ConnectionPoint.ConnectionPointId = new DxfEvalGraph.GraphNodeId(GeometryReader.ReadBitLong());
    
      // Two xrecord values follow back to back, each read with the same flag passed to
      // ReadXRecordValue.
      columnDefinition.UnknownValue1 = ReadXRecordValue(true);
      columnDefinition.DefaultDoNotMatchValue = ReadXRecordValue(true);
    
      // Five single bits are read in order and nothing is derived from them here.
      columnDefinition.UnknownFlag1 = GeometryReader.ReadBit();
      columnDefinition.UnknownFlag2 = GeometryReader.ReadBit();
      columnDefinition.UnknownFlag3 = GeometryReader.ReadBit();
      columnDefinition.UnknownFlag4 = GeometryReader.ReadBit();
      columnDefinition.UnknownFlag5 = GeometryReader.ReadBit();
    
      columnDefinition.UnknownString2 = GeometryReader.ReadString();

      // The second handle comes after the trailing string and is returned through the ref
      // parameter.
      userInputPropertyHandler = ReadHandleReference();
      columnDefinition.UnknownObject1 = null;
    
      return columnDefinition;
    }

    /// <summary>
    /// Reads a single-point header, node id, name and description, then a column count with one
    /// definition per column, then a row count and the table body. The stream is row-major: each
    /// row is its node id followed by one value per column. Data is stored column-major as
    /// Data[column][row]. With 2 columns and 3 rows the reads go id0, v(0,0), v(1,0), id1, and so
    /// on.
    /// </summary>
    private void ReadPropertiesTable(ObjectBuilder builder)
    {
      ReadSinglePointParameter(builder);

      // The builder must be a PropertiesTableBuilder, as CreatePropertiesTable supplies. Any other
      // builder gives null here and the assignment below throws.
      PropertiesTableBuilder builderCore = builder as PropertiesTableBuilder;
      DxfBlockPropertiesTable propertiesTableCore = (DxfBlockPropertiesTable)builder.AsObject;

      propertiesTableCore.NodeId = new DxfEvalGraph.GraphNodeId(GeometryReader.ReadBitLong());
      propertiesTableCore.TableName = GeometryReader.ReadString();
      propertiesTableCore.DescriptionString = GeometryReader.ReadString();
    
      int dimension = GeometryReader.ReadBitLong();
      propertiesTableCore.ColumnInformation = new DxfBlockPropertiesTableColumnDefinition[dimension];
      // These arrays run parallel to ColumnInformation and are filled by index through ref.
      ulong[] parameterHandles = new ulong[dimension];
      ulong[] userInputPropertyHandles = new ulong[dimension];
      for (int i = 0; i < dimension; i++)
      {
        propertiesTableCore.ColumnInformation[i] = ReadPropertiesTableColumn(ref parameterHandles[i], ref userInputPropertyHandles[i]);
      }

      builderCore.ColumnParameterHandles = parameterHandles;
      builderCore.ColumnUnknownHandles = userInputPropertyHandles;

      int rowCount = GeometryReader.ReadBitLong();
      // All column arrays are allocated with rowCount slots before any data is read, so the row
      // loop can fill them across columns.
      propertiesTableCore.Data = new DxfXRecordValue[dimension][];
      for (int i = 0; i < dimension; i++)
      {
        propertiesTableCore.Data[i] = new DxfXRecordValue[rowCount];
      }
      propertiesTableCore.DataNodeId = new int[rowCount];
      for (int i = 0; i < rowCount; i++)
      {
        // Each row's node id is read before that row's values and is kept in its own array indexed
        // by row.
        propertiesTableCore.DataNodeId[i] = GeometryReader.ReadBitLong();
        for (int j = 0; j < dimension; j++)
        {
          propertiesTableCore.Data[j][i] = ReadXRecordValue(true);
        }
      }

      // Trailing fields come after the whole table body: one long and three bits.
      propertiesTableCore.Unknown1 = GeometryReader.ReadBitLong();
      propertiesTableCore.PropertiesCanBeModifiedIndividually = GeometryReader.ReadBit();
      propertiesTableCore.UnknownFlag2 = GeometryReader.ReadBit();
      propertiesTableCore.UnknownFlag3 = GeometryReader.ReadBit();
    }

    /// <summary>
    /// Adds the builder to context.EntityBuilders before reading, so the list follows creation
    /// order and the builder is already registered while its fields are read. The other Create
    /// methods repeat this pattern.
    /// </summary>
    private void CreatePointParameter()
    {
      ObjectBuilder builder = new ObjectBuilder(new DxfBlockPointParameter());
      context.EntityBuilders.Add(builder);
      ReadPointParameter(builder);
    }

    private void CreateLookUpParameter()
    {
      ObjectBuilder builder = new ObjectBuilder(new DxfBlockLookUpParameter());
      context.EntityBuilders.Add(builder);
      ReadLookUpParameter(builder);
    }

    private void CreateBasePointParameter()
    {
      ObjectBuilder builder = new ObjectBuilder(new DxfBlockBasePointParameter());
      context.EntityBuilders.Add(builder);
      ReadBasePointParameter(builder);
    }

    private void CreateUserParameter()
    {
      // The user parameter uses its own builder type, which ReadUserParameter receives.
      UserParameterBuilder builder = new UserParameterBuilder(new DxfBlockUserParameter());
      context.EntityBuilders.Add(builder);
      ReadUserParameter(builder);
    }

    private void CreatePolarParameter()
    {
      ObjectBuilder builder = new ObjectBuilder(new DxfBlockPolarParameter());
      context.EntityBuilders.Add(builder);
      ReadPolarParameter(builder);
    }

    private void CreateFlipAction()
    {
      AttachedEntitiesBuilder builder = new AttachedEntitiesBuilder(new DxfBlockFlipAction());
      context.EntityBuilders.Add(builder);
      ReadFlipAction(builder);
    }

    private void CreateLookupAction()
    {
      AttachedEntitiesBuilder builder = new AttachedEntitiesBuilder(new DxfBlockLookupAction());
      context.EntityBuilders.Add(builder);
      ReadLookupAction(builder);
    }

    private void CreateMoveAction()
    {
      AttachedEntitiesBuilder builder = new AttachedEntitiesBuilder(new DxfBlockMoveAction());
      context.EntityBuilders.Add(builder);
      ReadMoveAction(builder);
    }

    private void CreateStretchAction()
    {
      // Stretch actions use a dedicated builder type rather than AttachedEntitiesBuilder.
      StretchActionBuilder builder = new StretchActionBuilder(new DxfBlockStretchAction());
      context.EntityBuilders.Add(builder);
      ReadStretchAction(builder);
    }

    private void CreatePolarStretchAction()
    {
      // Polar stretch actions also use a dedicated builder type.
      PolarStretchActionBuilder builder = new PolarStretchActionBuilder(new DxfBlockPolarStretchAction());
      context.EntityBuilders.Add(builder);
      ReadPolarStretchAction(builder);
    }

    private void CreateArrayAction()
    {
      AttachedEntitiesBuilder builder = new AttachedEntitiesBuilder(new DxfBlockArrayAction());
      context.EntityBuilders.Add(builder);
      ReadArrayAction(builder);
    }

    private void CreateScaleAction()
    {
      AttachedEntitiesBuilder builder = new AttachedEntitiesBuilder(new DxfBlockScaleAction());
      context.EntityBuilders.Add(builder);
      ReadScaleAction(builder);
    }
   
    private void CreateRotateAction()
    {
      AttachedEntitiesBuilder builder = new AttachedEntitiesBuilder(new DxfBlockRotateAction());
      context.EntityBuilders.Add(builder);
      ReadRotateAction(builder);
    }

    private void CreateRotationParameter()
    {
      ObjectBuilder builder = new ObjectBuilder(new DxfBlockRotationParameter());
      context.EntityBuilders.Add(builder);
      ReadRotationParameter(builder);
    }

    private void CreateXYParameter()
    {
      ObjectBuilder builder = new ObjectBuilder(new DxfBlockXYParameter());
      context.EntityBuilders.Add(builder);
      ReadXYParameter(builder);
    }

    private void CreateLinearParameter()
    {
      ObjectBuilder builder = new ObjectBuilder(new DxfBlockLinearParameter());
      context.EntityBuilders.Add(builder);
      ReadLinearParameter(builder);
    }

    private void CreateFlipParameter()
    {
      ObjectBuilder builder = new ObjectBuilder(new DxfBlockFlipParameter());
      context.EntityBuilders.Add(builder);
      ReadFlipParameter(builder);
    }

    private void CreateAlignmentGrip()
    {
      ObjectBuilder builder = new ObjectBuilder(new DxfBlockAlignmentGrip());
      context.EntityBuilders.Add(builder);
      ReadAlignmentGrip(builder);
    }

    private void CreateFlipGrip()
    {
      ObjectBuilder builder = new ObjectBuilder(new DxfBlockFlipGrip());
      context.EntityBuilders.Add(builder);
      ReadFlipGrip(builder);
    }

    private void CreateRepresentationData()
    {
      // Declared as ObjectBuilder but created as DynamicBlockBuilder, so ReadRepresentationData
      // keeps the block handle.
      ObjectBuilder builder = new DynamicBlockBuilder(new DxfBlockRepresentationData());
      context.EntityBuilders.Add(builder);
      ReadRepresentationData(builder);
    }

    private void CreatePurgePreventer()
    {
      // A plain ObjectBuilder, so the handle read inside ReadRepresentationData is discarded.
      ObjectBuilder builder = new ObjectBuilder(new DxfBlockPurgePreventer());
      context.EntityBuilders.Add(builder);
      ReadPurgePreventer(builder);
    }

    private void CreateLinearGrip()
    {
      ObjectBuilder builder = new ObjectBuilder(new DxfBlockLinearGrip());
      context.EntityBuilders.Add(builder);
      ReadLinearGrip(builder);
    }

    /// <summary>
    /// Only the common grip fields are read for this grip, as with the polar, properties-table,
    /// rotation, visibility and XY grips below.
    /// </summary>
    private void CreateLookupGrip()
    {
      ObjectBuilder builder = new ObjectBuilder(new DxfBlockLookupGrip());
      context.EntityBuilders.Add(builder);
      ReadGrip(builder);
    }

    private void CreatePolarGrip()
    {
      ObjectBuilder builder = new ObjectBuilder(new DxfBlockPolarGrip());
      context.EntityBuilders.Add(builder);
      ReadGrip(builder);
    }

    private void CreatePropertiesTableGrip()
    {
      ObjectBuilder builder = new ObjectBuilder(new DxfBlockPropertiesTableGrip());
      context.EntityBuilders.Add(builder);
      ReadGrip(builder);
    }

    private void CreateRotationGrip()
    {
      ObjectBuilder builder = new ObjectBuilder(new DxfBlockRotationGrip());
      context.EntityBuilders.Add(builder);
      ReadGrip(builder);
    }

    private void CreateVisibilityGrip()
    {
      ObjectBuilder builder = new ObjectBuilder(new DxfBlockVisibilityGrip());
      context.EntityBuilders.Add(builder);
      ReadGrip(builder);
    }

    private void CreateXYGrip()
    {
      ObjectBuilder builder = new ObjectBuilder(new DxfBlockXYGrip());
      context.EntityBuilders.Add(builder);
      ReadGrip(builder);
    }

    private void CreateGripExpression()
    {
      ObjectBuilder builder = new ObjectBuilder(new DxfBlockGripExpression());
      context.EntityBuilders.Add(builder);
      ReadGripExpression(builder);
    }

    private void CreateProxyNode()
    {
      ObjectBuilder builder = new ObjectBuilder(new DxfDynamicBlockProxyNode());
      context.EntityBuilders.Add(builder);
      ReadProxyNode(builder);
    }

    private void CreateAlignmentParameter()
    {
      ObjectBuilder builder = new ObjectBuilder(new DxfBlockAlignmentParameter());
      context.EntityBuilders.Add(builder);
      ReadAlignmentParameter(builder);
    }

    private void CreateVisibilityParameter()
    {
      // The visibility builder type is required because ReadVisibilityParameter stores its three
      // handle sets on it.
      VisibilityParameterBuilder builder = new VisibilityParameterBuilder(new DxfBlockVisibilityParameter());
      context.EntityBuilders.Add(builder);
      ReadVisibilityParameter(builder);
    }

    private void CreatePropertiesTable()
    {
      // Must be a PropertiesTableBuilder, because ReadPropertiesTable casts with as and writes the
      // column handles to it.
      ObjectBuilder builder = new PropertiesTableBuilder(new DxfBlockPropertiesTable());
      context.EntityBuilders.Add(builder);
      ReadPropertiesTable(builder);
    }

    /// <summary>
    /// Reads the eval graph: header, last node id, then counted nodes and counted edges. Node
    /// handles go on the builder in an array parallel to Nodes. The edge and node link fields are
    /// stored as plain integers exactly as read, and no linking between nodes and edges is done
    /// here.
    /// </summary>
    private void ReadEvalGraph()
    {
      DxfEvalGraph evalGraph = new DxfEvalGraph();
      EvalGraphBuilder builder = new EvalGraphBuilder(evalGraph);
      context.EntityBuilders.Add(builder);
      ReadNonEntityHeader(builder);

      // The dummy reads are discarded but still consume stream values, so dropping any of them
      // would shift every later field.
      int dummy;
      evalGraph.LastNodeId = new DxfEvalGraph.GraphNodeId(GeometryReader.ReadBitLong());
      dummy = GeometryReader.ReadBitLong();
      int nodeCount = GeometryReader.ReadBitLong();
      ulong[] handleNodeAdjustmentIds = new ulong[nodeCount];
      DxfEvalGraph.GraphNode[] nodes = new DxfEvalGraph.GraphNode[nodeCount];
      for (int i = 0; i < nodeCount; i++)
      {
        dummy = GeometryReader.ReadBitLong();
        dummy = GeometryReader.ReadBitLong();

        nodes[i] = new DxfEvalGraph.GraphNode();
        nodes[i].Id = new DxfEvalGraph.GraphNodeId(GeometryReader.ReadBitLong());
        // The handle at index i belongs to nodes[i].
        handleNodeAdjustmentIds[i] = ReadHandleReference();
        nodes[i].FirstIncomingEdge = GeometryReader.ReadBitLong();
        nodes[i].LastIncomingEdge = GeometryReader.ReadBitLong();
        nodes[i].FirstOutgoingEdge = GeometryReader.ReadBitLong();
        nodes[i].LastOutgoingEdge = GeometryReader.ReadBitLong();
      }

      evalGraph.Nodes = nodes;

      int edgeCount = GeometryReader.ReadBitLong();
      DxfEvalGraph.GraphEdge[] edges = new DxfEvalGraph.GraphEdge[edgeCount];
      for (int j = 0; j < edgeCount; j++)
      {
        // Each edge starts with one discarded long, followed by nine fields in this fixed order.
        dummy = GeometryReader.ReadBitLong();

        edges[j] = new DxfEvalGraph.GraphEdge();
        edges[j].Flags = GeometryReader.ReadBitLong();
        edges[j].ReferenceCount = GeometryReader.ReadBitLong();
        edges[j].StartNode = GeometryReader.ReadBitLong();
        edges[j].EndNode = GeometryReader.ReadBitLong();
        edges[j].PreviousIncoming = GeometryReader.ReadBitLong();
        edges[j].NextIncoming = GeometryReader.ReadBitLong();
        edges[j].PreviousOutgoing = GeometryReader.ReadBitLong();
        edges[j].NextOutgoing = GeometryReader.ReadBitLong();
        edges[j].ReverseEdgeIndex = GeometryReader.ReadBitLong();
      }
      evalGraph.Edges = edges;

      // Set after all nodes and edges are read, so the builder receives the complete handle array.
      builder.NodeExpressionHandles = handleNodeAdjustmentIds;
    }

    /// <summary>
    /// A multileader has no dynamic-block layout here and is read through the generic
    /// handled-object path.
    /// </summary>
    private void ReadMLeader()
    {
      ReadHandledObject(new DxfMLeader());
    }
  };
}

/*
 * Parses the DXF group-code sections of dynamic block objects (parameters, actions, grips and the
 * evaluation-graph expressions beneath them) into model objects held by builder contexts. Each
 * reader takes its object from the builder's AsObject and first calls the reader for its base
 * level. It then checks the expected string for its own level and loops over tags until group 0 or
 * 100. So ReadBlockScaleAction, for example, runs down the chain ReadBasePointAction, ReadAction,
 * ReadElement, ReadEvalGraphExpression before reading its own groups. All readers share the
 * tagReader cursor, and most leave it on the first tag they did not consume, for the next level.
 * Entity handles and xrecord handle values go onto the builder (AttachedHandles,
 * RotateSelectionHandles, StretchEntityHandles, VariableHandle, Binder) rather than onto the model
 * object.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Objects.DynamicBlock;
using QUAVIRA.Cad.Model.Objects.DynamicBlock.Builders;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO {
    public partial class DxfReader : IDisposable {
        /// <summary>
        /// Reads a block scale action: the base-point action groups first, then its own connection
        /// list, then only common groups, since this level has no type-specific scalar groups.
        /// </summary>
        private void ReadBlockScaleAction(AttachedEntitiesBuilder contextBuilder)
        {
            DxfBlockScaleAction actionElement = (DxfBlockScaleAction)contextBuilder.AsObject;
            ReadBasePointAction(contextBuilder);
            // The base reader returns with the cursor on the tag that ended its loop, so this
            // check runs against that tag without advancing first.
            ExpectString(StringLookup.GetString(95530));
            // The length of the ActionConnections array the element already holds is passed with
            // group codes 94 and 303, and the returned array replaces it, so the element must
            // arrive with an array of the expected size.
            actionElement.ActionConnections = ReadConnectionPoints(actionElement.ActionConnections.Length, 94, 303);
            AdvanceToken();
            // Group 0 starts the next object and group 100 the next subclass section, so either
            // one ends this level and is left for the caller.
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                // TryReadCommonGroup returning true means it handled the tag and placed the cursor
                // itself, so only rejected tags are skipped here; without this skip an
                // unrecognized tag would stop the loop from moving.
                if (!actionElement.TryReadCommonGroup(this, contextBuilder)) {
                    AdvanceToken();
                }
            }
        }
        /// <summary>
        /// Reads a rotation parameter on top of the two-point parameter groups: label text and
        /// description strings, a start point, a label offset and the angle value set.
        /// </summary>
        private void ReadRotationParameter(EvalGraphExpressionBinder contextBuilder)
        {
            DxfBlockRotationParameter parameter = (DxfBlockRotationParameter)contextBuilder.AsObject;
            // ReadPointParameter reads the two-point parameter groups with readStatistics set, so
            // extension data is allocated at the expression level.
            ReadPointParameter(contextBuilder);
            ExpectString(StringLookup.GetString(95493));
            AdvanceToken();
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                switch (tagReader.GroupCode) {
                    case 305:
                        parameter.LabelText = (string)tagReader.Value;
                        break;
                    case 306:
                        parameter.Description = (string)tagReader.Value;
                        break;
                    case 1011:
                        parameter.StartPoint = ReadPoint3D();
                        break;
                    case 140:
                        parameter.LabelOffset = (double)tagReader.Value;
                        break;
                    case 307:
                        // Group 307 opens the angle value set; ReadParameterValueSet receives
                        // codes 96, 141 and 175 together with 307 itself, the same code set the
                        // linear parameter uses for its distance.
                        parameter.Angle = ReadParameterValueSet(96, 141, 175, 307);
                        break;
                    default:
                        // Handled cases fall through to the AdvanceToken below; an accepted common
                        // group skips it with continue, because TryReadCommonGroup has already
                        // moved the cursor.
                        if (parameter.TryReadCommonGroup(this, contextBuilder)) {
                            continue;
                        }
                        break;
                }
                AdvanceToken();
            }
        }
        /// <summary>
        /// Reads a rotate action; unlike the scale action it stores a single ActionConnection, read
        /// with codes 94 and 303, rather than an array.
        /// </summary>
        private void ReadRotateAction(AttachedEntitiesBuilder contextBuilder)
        {
            DxfBlockRotateAction actionElement = (DxfBlockRotateAction)contextBuilder.AsObject;
            ReadBasePointAction(contextBuilder);
            ExpectString(StringLookup.GetString(95994));
            actionElement.ActionConnection = ReadConnectionPoint(94, 303);
            AdvanceToken();
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                if (!actionElement.TryReadCommonGroup(this, contextBuilder)) {
                    AdvanceToken();
                }
            }
        }
        /// <summary>
        /// Reads a polar stretch action after the plain action groups. Each list group gives a
        /// count followed by that many tagged entries, read in a fixed order inside the case, so
        /// the loop's AdvanceToken after the case steps past the last entry.
        /// </summary>
        private void ReadPolarStretchAction(PolarStretchActionBuilder contextBuilder)
        {
            DxfBlockPolarStretchAction actionElement = (DxfBlockPolarStretchAction)contextBuilder.AsObject;
            ReadAction(contextBuilder);
            ExpectString(StringLookup.GetString(95954));
            actionElement.ActionConnections = ReadConnectionPoints(actionElement.ActionConnections.Length, 92, 301);
            // Clearing these first means any list whose count group is absent, or whose count is
            // zero, stays null instead of keeping an earlier value.
            actionElement.StretchNodes = null;
            actionElement.Frame = null;
            actionElement.StretchEntities = null;
            actionElement.RotateSelection = null;
            // Handles are gathered into locals and passed to the builder after the loop instead of
            // being stored on the action.
            ulong[] rotateSelection = null, selection = null;
            AdvanceToken();
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                switch (tagReader.GroupCode) {
                    case 73: {
                        // Counts arrive as Int16 values widened to int; the frame is a list of 2D
                        // points, each tagged 1011.
                        int n = (Int16)tagReader.Value;
                        if (n != 0) {
                            actionElement.Frame = new Point2D[n];
                            for (int i = 0; i < n; i++) {
                                AdvanceToken();
                                ExpectGroupCode(1011);

                                actionElement.Frame[i] = ReadPoint2D();
                            }
                        }
                        break;
                    }
                    case 72: {
                        // Group 72 counts rotate-selection handles, each tagged 331.
                        int n = (Int16)tagReader.Value;
                        if (n != 0) {
                            rotateSelection = new ulong[n];
                            for (int i = 0; i < n; i++) {
                                AdvanceToken();
                                ExpectGroupCode(331);

                                rotateSelection[i] = (UInt64)tagReader.Value;
                            }
                        }
                        break;
                    }
                    case 74: {
                        // Group 74 counts stretch entities; each entry is a 332 handle, a 75
                        // point-index count, then that many 76 indexes. For example 74=1, 332=h,
                        // 75=2, 76=0, 76=3 yields one StretchEntity with PointIndexes {0, 3} and
                        // selection {h}.
                        int n = (Int16)tagReader.Value;
                        if (n != 0) {
                            selection = new ulong[n];
                            // The handle at selection[i] pairs with StretchEntities[i], so both
                            // arrays are filled at the same index in one pass.
                            actionElement.StretchEntities = new DxfBlockPolarStretchAction.StretchEntity[n];
                            for (int i = 0; i < n; i++) {
                                AdvanceToken();
                                ExpectGroupCode(332);

                                selection[i] = (UInt64)tagReader.Value;
                                AdvanceToken();
                                ExpectGroupCode(75);

                                int n2 = (Int16)tagReader.Value;
                                actionElement.StretchEntities[i].PointIndexes = new int[n2];
                                for (int j = 0; j < n2; j++) {
                                    AdvanceToken();
                                    // ExpectShort(76) is applied to the tag just advanced to,
                                    // yielding each point index in file order.
                                    actionElement.StretchEntities[i].PointIndexes[j] = ExpectShort(76);
                                }
                            }
                        }
                        break;
                    }
                    case 78: {
                        // Group 78 counts stretch nodes; each is a 98 graph node id, a 79 count
                        // and that many 76 point indexes, the same layout as the stretch entities
                        // but keyed by node id instead of handle.
                        int n = (Int16)tagReader.Value;
                        if (n != 0) {
                            actionElement.StretchNodes = new DxfBlockPolarStretchAction.StretchNode[n];
                            for (int i = 0; i < n; i++) {
                                AdvanceToken();
                                ExpectGroupCode(98);

                                actionElement.StretchNodes[i].Node = new DxfEvalGraph.GraphNodeId((int)tagReader.Value);
                                AdvanceToken();
                                ExpectGroupCode(79);

                                int n2 = (Int16)tagReader.Value;
                                actionElement.StretchNodes[i].PointIndexes = new int[n2];
                                for (int j = 0; j < n2; j++) {
                                    AdvanceToken();
                                    actionElement.StretchNodes[i].PointIndexes[j] = ExpectShort(76);
                                }
                            }
                        }
                        break;
                    }
                    case 77: {
                        // Group 77 counts node ids tagged 91 for SelectionSet2; only a positive
                        // count allocates, so a zero count leaves the field untouched.
                        int n = (Int16)tagReader.Value;
                        if (n > 0) {
                            actionElement.SelectionSet2 = new DxfEvalGraph.GraphNodeId[n];
                            for (int i = 0; i < n; i++) {
                                AdvanceToken();
                                ExpectGroupCode(91);

                                actionElement.SelectionSet2[i] = new DxfEvalGraph.GraphNodeId((int)tagReader.Value);
                            }
                        }
                        break;
                    }
                    // Scalar groups 141 and 140 set the distance coefficient and the angle offset
                    // directly.
                    case 141:
                        actionElement.DistanceCoefficient = (double)tagReader.Value;
                        break;
                    case 140:
                        actionElement.AngleOffset = (double)tagReader.Value;
                        break;
                    default:
                        if (actionElement.TryReadCommonGroup(this, contextBuilder)) {
                            continue;
                        }
                        break;
                }
                AdvanceToken();
            }
            // Either handle array is null when its count group was missing or zero.
            contextBuilder.RotateSelectionHandles = rotateSelection;
            contextBuilder.StretchEntityHandles = selection;
        }
        /// <summary>
        /// Reads a polar parameter: two label and description pairs, one for the distance (305,
        /// 306) and one for the angle (307, 308), a label offset and two value sets.
        /// </summary>
        private void ReadPolarParameter(EvalGraphExpressionBinder contextBuilder)
        {
            DxfBlockPolarParameter parameter = (DxfBlockPolarParameter)contextBuilder.AsObject;
            ReadPointParameter(contextBuilder);
            ExpectString(StringLookup.GetString(95854));
            AdvanceToken();
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                switch (tagReader.GroupCode) {
                    case 305:
                        parameter.LabelText = (string)tagReader.Value;
                        break;
                    case 306:
                        parameter.Description = (string)tagReader.Value;
                        break;
                    case 307:
                        parameter.AngleLabelText = (string)tagReader.Value;
                        break;
                    case 308:
                        parameter.AngleDescription = (string)tagReader.Value;
                        break;
                    case 140:
                        parameter.LabelOffset = (double)tagReader.Value;
                        break;
                    case 309:
                        // The distance and angle value sets use distinct code sets, 96/141/175
                        // opened by 309 and 97/145/176 opened by 410, so both can appear in one
                        // section without their tags colliding.
                        parameter.Distance = ReadParameterValueSet(96, 141, 175, 309);
                        break;
                    case 410:
                        parameter.Angle = ReadParameterValueSet(97, 145, 176, 410);
                        break;
                    default:
                        if (parameter.TryReadCommonGroup(this, contextBuilder)) {
                            continue;
                        }
                        break;
                }
                AdvanceToken();
            }
        }
        /// <summary>
        /// Reads the groups shared by all block parameters after the element groups; readStatistics
        /// is passed unchanged to ReadElement and from there to ReadEvalGraphExpression.
        /// </summary>
        private void ReadParameterBase(EvalGraphExpressionBinder contextBuilder, bool readStatistics)
        {
            DxfBlockParameter parameter = (DxfBlockParameter)contextBuilder.AsObject;
            ReadElement(contextBuilder, readStatistics);
            ExpectString(StringLookup.GetString(95786));
            AdvanceToken();
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                switch (tagReader.GroupCode) {
                    case 280:
                        // Byte flags map any nonzero value to true and zero to false.
                        parameter.ShowProperties = (byte)tagReader.Value != 0;
                        break;
                    case 281:
                        parameter.ChainActions = (byte)tagReader.Value != 0;
                        break;
                    default:
                        if (parameter.TryReadCommonGroup(this, contextBuilder)) {
                            continue;
                        }
                        break;
                }
                AdvanceToken();
            }
        }
        /// <summary>
        /// Reads a move action: the plain action groups, connections with codes 92 and 301, then
        /// the angle-offset groups read by ReadAngleOffsetAction, then common groups.
        /// </summary>
        private void ReadMoveAction(AttachedEntitiesBuilder contextBuilder)
        {
            DxfBlockMoveAction actionElement = (DxfBlockMoveAction)contextBuilder.AsObject;
            ReadAction(contextBuilder);
            ExpectString(StringLookup.GetString(95751));
            actionElement.ActionConnections = ReadConnectionPoints(actionElement.ActionConnections.Length, 92, 301);
            // A ref argument must be a variable of exactly the parameter type, so the move action
            // is first assigned to a DxfBlockAngleOffsetAction local.
            DxfBlockAngleOffsetAction angleOffsetAction = actionElement;
            // The cursor is advanced past the last connection tag before the angle-offset groups
            // are read, and again afterwards to step past the tag where that call stops.
            AdvanceToken();
            ReadAngleOffsetAction(ref angleOffsetAction);
            AdvanceToken();
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                if (!actionElement.TryReadCommonGroup(this, contextBuilder)) {
                    AdvanceToken();
                }
            }
        }
        /// <summary>
        /// Reads a lookup parameter on top of the single-point parameter groups: the node id of its
        /// lookup action (94), plus label text and description.
        /// </summary>
        private void ReadLookUpParameter(EvalGraphExpressionBinder contextBuilder)
        {
            DxfBlockLookUpParameter parameter = (DxfBlockLookUpParameter)contextBuilder.AsObject;
            ReadSinglePointParameter(contextBuilder);
            ExpectString(StringLookup.GetString(96243));
            AdvanceToken();
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                switch (tagReader.GroupCode) {
                    case 94:
                        parameter.ActionId = new DxfEvalGraph.GraphNodeId((int)tagReader.Value);
                        break;
                    case 303:
                        parameter.LabelText = (string)tagReader.Value;
                        break;
                    case 304:
                        parameter.Description = (string)tagReader.Value;
                        break;
                    default:
                        if (parameter.TryReadCommonGroup(this, contextBuilder)) {
                            continue;
                        }
                        break;
                }
                AdvanceToken();
            }
        }
        /// <summary>
        /// Reads a lookup action's table. Groups 92 and 93 give the row and column counts, and
        /// group 301 then starts the table itself, so both counts must come before 301; otherwise
        /// whatever counts the element already holds are used.
        /// </summary>
        private void ReadLookupAction(AttachedEntitiesBuilder contextBuilder)
        {
            DxfBlockLookupAction actionElement = (DxfBlockLookupAction)contextBuilder.AsObject;
            ReadAction(contextBuilder);
            ExpectString(StringLookup.GetString(96234));
            actionElement.Text = null;
            actionElement.Information = null;
            AdvanceToken();
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                switch (tagReader.GroupCode) {
                    case 92:
                        actionElement.NumberOfRows = (int)tagReader.Value;
                        break;
                    case 93:
                        actionElement.NumberOfColumns = (int)tagReader.Value;
                        break;
                    case 301: {
                        // Example: rows 3 and columns 2 give 6 cell strings tagged 302, collected
                        // in file order into the flat Text array, then 2 column-information
                        // blocks. The checked multiplication turns an oversized product into an
                        // OverflowException instead of a wrapped count.
                        int rows = actionElement.NumberOfRows;
                        int columns = actionElement.NumberOfColumns;
                        // Negative counts are rejected before any tags are consumed, leaving Text
                        // and Information null.
                        if (rows < 0 || columns < 0) {
                            throw new Exception("Invalid lookup table dimensions.");
                        }
                        int cellCount = checked(rows * columns);
                        List<string> text = new List<string>();
                        for (int i = 0; i < cellCount; i++) {
                            AdvanceToken();
                            ExpectGroupCode(302);

                            text.Add((string)tagReader.Value);
                        }
                        actionElement.Text = text.ToArray();
                        // Each column block is a fixed run of eight tags in exactly this order:
                        // 303, 94, 95, 96, 282, 305, 281, 304. The 303 tag is only checked for
                        // position, and its value is not kept.
                        List<DxfLookupActionInformation> information = new List<DxfLookupActionInformation>();
                        for (int i = 0; i < columns; i++) {
                            DxfLookupActionInformation info = new DxfLookupActionInformation();
                            AdvanceToken();
                            ExpectGroupCode(303);

                            AdvanceToken();
                            ExpectGroupCode(94);

                            info.Id = new DxfEvalGraph.GraphNodeId((int)tagReader.Value);
                            AdvanceToken();
                            ExpectGroupCode(95);

                            info.ResourceType = (int)tagReader.Value;
                            AdvanceToken();
                            ExpectGroupCode(96);

                            info.Type = (int)tagReader.Value;
                            AdvanceToken();
                            ExpectGroupCode(282);

                            // PropertyType and AllowEditing are byte flags mapped to bool, with
                            // nonzero meaning true.
                            info.PropertyType = (byte)tagReader.Value != 0;
                            AdvanceToken();
                            ExpectGroupCode(305);

                            info.Unmatched = (string)tagReader.Value;
                            AdvanceToken();
                            ExpectGroupCode(281);

                            info.AllowEditing = (byte)tagReader.Value != 0;
                            AdvanceToken();
                            ExpectGroupCode(304);

                            info.ConnectionText = (string)tagReader.Value;
                            information.Add(info);
                        }
                        // After the table the cursor sits on the last 304 tag, or on the 301 tag
                        // when the table is empty, and the loop's AdvanceToken moves past it.
                        actionElement.Information = information.ToArray();
                        break;
                    }
                    case 280:
                        actionElement.UnknownFlag = (byte)tagReader.Value != 0;
                        break;
                    default:
                        if (actionElement.TryReadCommonGroup(this, contextBuilder)) {
                            continue;
                        }
                        break;
                }
                AdvanceToken();
            }
        }
        /// <summary>
        /// Reads a linear parameter: label text, description, label offset and a distance value set
        /// opened by group 307, with the same code set the rotation parameter uses for its angle.
        /// </summary>
        private void ReadLinearParameter(EvalGraphExpressionBinder contextBuilder)
        {
            DxfBlockLinearParameter parameter = (DxfBlockLinearParameter)contextBuilder.AsObject;
            ReadPointParameter(contextBuilder);
            ExpectString(StringLookup.GetString(96193));
            AdvanceToken();
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                switch (tagReader.GroupCode) {
                    case 305:
                        parameter.LabelText = (string)tagReader.Value;
                        break;
                    case 306:
                        parameter.Description = (string)tagReader.Value;
                        break;
                    case 140:
                        parameter.LabelOffset = (double)tagReader.Value;
                        break;
                    case 307:
                        parameter.Distance = ReadParameterValueSet(96, 141, 175, 307);
                        break;
                    default:
                        if (parameter.TryReadCommonGroup(this, contextBuilder)) {
                            continue;
                        }
                        break;
                }
                AdvanceToken();
            }
        }
        /// <summary>
        /// Reads a flip parameter's labels, its two state names, its label position and its
        /// connection.
        /// </summary>
        private void ReadFlipParameter(EvalGraphExpressionBinder contextBuilder)
        {
            DxfBlockFlipParameter parameter = (DxfBlockFlipParameter)contextBuilder.AsObject;
            ReadPointParameter(contextBuilder);
            ExpectString(StringLookup.GetString(96184));
            AdvanceToken();
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                switch (tagReader.GroupCode) {
                    case 305:
                        parameter.LabelText = (string)tagReader.Value;
                        break;
                    case 306:
                        parameter.Description = (string)tagReader.Value;
                        break;
                    case 307:
                        parameter.NotFlippedState = (string)tagReader.Value;
                        break;
                    case 308:
                        parameter.FlippedState = (string)tagReader.Value;
                        break;
                    case 309:
                        // The connection is created by whichever of its two groups, the 309 string
                        // or the 96 id, comes first, so they may appear in either order and both
                        // land in one DxfConnectionPoint; if neither appears, Connection keeps its
                        // prior value.
                        if (parameter.Connection == null) {
                            parameter.Connection = new DxfConnectionPoint();
                        }
                        parameter.Connection.ConnectionString = (string)tagReader.Value;
                        break;
                    case 1012:
                        parameter.LabelPosition = ReadPoint3D();
                        break;
                    case 96:
                        if (parameter.Connection == null) {
                            parameter.Connection = new DxfConnectionPoint();
                        }
                        parameter.Connection.ConnectionPointId = new DxfEvalGraph.GraphNodeId((int)tagReader.Value);
                        break;
                    default:
                        if (parameter.TryReadCommonGroup(this, contextBuilder)) {
                            continue;
                        }
                        break;
                }
                AdvanceToken();
            }
        }
        /// <summary>
        /// Reads a flip action: the plain action groups, connections with codes 92 and 301, then
        /// only common groups.
        /// </summary>
        private void ReadFlipAction(AttachedEntitiesBuilder contextBuilder)
        {
            DxfBlockFlipAction actionElement = (DxfBlockFlipAction)contextBuilder.AsObject;
            ReadAction(contextBuilder);
            ExpectString(StringLookup.GetString(96145));
            actionElement.ActionConnections = ReadConnectionPoints(actionElement.ActionConnections.Length, 92, 301);
            AdvanceToken();
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                if (!actionElement.TryReadCommonGroup(this, contextBuilder)) {
                    AdvanceToken();
                }
            }
        }
        /// <summary>
        /// Reads the groups shared by every block element after the eval-graph expression groups:
        /// the name, the 1071 value kept in UnknownField, and a version pair from groups 98 and 99,
        /// which the expression level also reads within its own section.
        /// </summary>
        private void ReadElement(EvalGraphExpressionBinder contextBuilder, bool readStatistics)
        {
            DxfBlockElement blockElement = (DxfBlockElement)contextBuilder.AsObject;
            ReadEvalGraphExpression(contextBuilder, readStatistics);
            ExpectString(StringLookup.GetString(96141));
            AdvanceToken();
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                switch (tagReader.GroupCode) {
                    case 300:
                        blockElement.Name = (string)tagReader.Value;
                        break;
                    case 1071:
                        blockElement.UnknownField = (int)tagReader.Value;
                        break;
                    case 98:
                        blockElement.VersionMajor = (int)tagReader.Value;
                        break;
                    case 99:
                        blockElement.VersionMinor = (int)tagReader.Value;
                        break;
                    default:
                        if (blockElement.TryReadCommonGroup(this, contextBuilder)) {
                            continue;
                        }
                        break;
                }
                AdvanceToken();
            }
        }
        /// <summary>
        /// Reads a base point parameter's two points, 1011 and 1012, after the single-point
        /// parameter groups.
        /// </summary>
        private void ReadBasePointParameter(EvalGraphExpressionBinder contextBuilder)
        {
            DxfBlockBasePointParameter parameter = (DxfBlockBasePointParameter)contextBuilder.AsObject;
            ReadSinglePointParameter(contextBuilder);
            ExpectString(StringLookup.GetString(96124));
            AdvanceToken();
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                switch (tagReader.GroupCode) {
                    case 1011:
                        parameter.BasePoint1 = ReadPoint3D();
                        break;
                    case 1012:
                        parameter.BasePoint2 = ReadPoint3D();
                        break;
                    default:
                        if (parameter.TryReadCommonGroup(this, contextBuilder)) {
                            continue;
                        }
                        break;
                }
                AdvanceToken();
            }
        }
        /// <summary>
        /// Reads a user parameter. Fields are reset to defaults before the loop, so any group the
        /// section leaves out yields 0, an empty string or null rather than a previous value.
        /// </summary>
        private void ReadUserParameter(UserParameterBuilder contextBuilder)
        {
            DxfBlockUserParameter element = (DxfBlockUserParameter)contextBuilder.AsObject;
            ReadSinglePointParameter(contextBuilder);
            element.UnknownInt16 = 0;
            // The variable handle is stored on the builder, not on the element, and stays 0 when
            // group 330 is absent.
            contextBuilder.VariableHandle = 0;
            element.UnknownString = "";
            element.ValueType = 0;
            element.Unknown = null;
            ExpectString(StringLookup.GetString(96080));
            AdvanceToken();
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                switch (tagReader.GroupCode) {
                    case 90:
                        // Group 90 arrives as an int and is narrowed to Int16; in the default
                        // unchecked context a value such as 70000 wraps to 4464.
                        element.UnknownInt16 = (Int16)(int)tagReader.Value;
                        break;
                    case 330:
                        contextBuilder.VariableHandle = (UInt64)tagReader.Value;
                        break;
                    case 301:
                        element.UnknownString = (string)tagReader.Value;
                        break;
                    case 309:
                        // Group 309 stores nothing; its value must equal one fixed string, and any
                        // other value throws and ends the read.
                        if ((string)tagReader.Value != StringLookup.GetString(96073)) {
                            throw new Exception(StringLookup.GetString(96044));
                        }
                        break;
                    case 170:
                        element.ValueType = (Int16)tagReader.Value;
                        break;
                    default:
                        if (element.TryReadCommonGroup(this, contextBuilder)) {
                            continue;
                        }
                        break;
                }
                AdvanceToken();
            }
        }
        /// <summary>
        /// Reads an array action: the plain action groups, connections with codes 92 and 301, and
        /// the row and column offsets from groups 140 and 141.
        /// </summary>
        private void ReadArrayAction(AttachedEntitiesBuilder contextBuilder)
        {
            DxfBlockArrayAction actionElement = (DxfBlockArrayAction)contextBuilder.AsObject;
            ReadAction(contextBuilder);
            ExpectString(StringLookup.GetString(96014));
            actionElement.ActionConnections = ReadConnectionPoints(actionElement.ActionConnections.Length, 92, 301);
            AdvanceToken();
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                switch (tagReader.GroupCode) {
                    case 140:
                        actionElement.RowOffset = (double)tagReader.Value;
                        break;
                    case 141:
                        actionElement.ColumnOffset = (double)tagReader.Value;
                        break;
                    default:
                        if (actionElement.TryReadCommonGroup(this, contextBuilder)) {
                            continue;
                        }
                        break;
                }
                AdvanceToken();
            }
        }
        /// <summary>
        /// Reads an alignment parameter, whose own section must start with group 280; any other
        /// first tag throws, so the perpendicular flag is both mandatory and positional.
        /// </summary>
        private void ReadAlignmentParameter(EvalGraphExpressionBinder contextBuilder)
        {
            DxfBlockAlignmentParameter parameter = (DxfBlockAlignmentParameter)contextBuilder.AsObject;
            ReadPointParameter(contextBuilder);
            ExpectString(StringLookup.GetString(92409));
            AdvanceToken();
            if (tagReader.GroupCode == 280) {
                parameter.IsPerpendicular = (byte)tagReader.Value != 0;
            }
            else {
                throw new Exception(StringLookup.GetString(92381));
            }
            // After the flag, every remaining tag goes through the common-group handling.
            AdvanceToken();
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                if (!parameter.TryReadCommonGroup(this, contextBuilder)) {
                    AdvanceToken();
                }
            }
        }
        /// <summary>
        /// Reads the base-point action groups that the scale and rotate actions build on:
        /// connections with codes 92 and 301, a base point, a flag and an offset.
        /// </summary>
        private void ReadBasePointAction(AttachedEntitiesBuilder contextBuilder)
        {
            DxfBlockBasePointAction actionElement = (DxfBlockBasePointAction)contextBuilder.AsObject;
            ReadAction(contextBuilder);
            ExpectString(StringLookup.GetString(92365));
            actionElement.Connections = ReadConnectionPoints(actionElement.Connections.Length, 92, 301);
            AdvanceToken();
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                switch (tagReader.GroupCode) {
                    case 1011:
                        actionElement.BasePoint = ReadPoint3D();
                        break;
                    case 280:
                        // This flag is inverted compared with the other byte flags here: a stored
                        // 0 sets IndependentFlag true and any nonzero value sets it false.
                        actionElement.IndependentFlag = (byte)tagReader.Value == 0;
                        break;
                    case 1012:
                        actionElement.Offset = ReadPoint3D();
                        break;
                    default:
                        if (actionElement.TryReadCommonGroup(this, contextBuilder)) {
                            continue;
                        }
                        break;
                }
                AdvanceToken();
            }
        }
        /// <summary>
        /// Reads a grip after the element groups: two expression node ids, a position and the
        /// cycling settings.
        /// </summary>
        private void ReadGrip(EvalGraphExpressionBinder contextBuilder)
        {
            DxfBlockGrip grip = (DxfBlockGrip)contextBuilder.AsObject;
            ReadElement(contextBuilder, true);
            ExpectString(StringLookup.GetString(92323));
            AdvanceToken();
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                switch (tagReader.GroupCode) {
                    case 91:
                        grip.GripExpression1 = new DxfEvalGraph.GraphNodeId((int)tagReader.Value);
                        break;
                    case 92:
                        grip.GripExpression2 = new DxfEvalGraph.GraphNodeId((int)tagReader.Value);
                        break;
                    case 1010:
                        grip.Position = ReadPoint3D();
                        break;
                    case 280:
                        grip.CyclingFlag = (byte)tagReader.Value != 0;
                        break;
                    case 93:
                        grip.CyclingWeight = (int)tagReader.Value;
                        break;
                    // Unlike the other readers, an unrecognized group ends the grip section at
                    // once, leaving the cursor on that tag, and TryReadCommonGroup is not
                    // consulted.
                    default:
                        return;
                }
                AdvanceToken();
            }
        }
        /// <summary>
        /// Reads the groups every action shares: attached element node ids, attached entity handles
        /// and a position, after the element groups with readStatistics set.
        /// </summary>
        private void ReadAction(AttachedEntitiesBuilder contextBuilder)
        {
            DxfBlockAction actionElement = (DxfBlockAction)contextBuilder.AsObject;
            ReadElement(contextBuilder, true);
            ExpectString(StringLookup.GetString(92309));
            actionElement.AttachedElements = null;
            actionElement.AttachedEntities = null;
            ulong[] selection = null;
            AdvanceToken();
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                switch (tagReader.GroupCode) {
                    case 70: {
                        // Group 70 counts node ids, each tagged 91, and group 71 counts entity
                        // handles, each tagged 330; unlike the polar stretch lists, a zero count
                        // here allocates an empty array rather than leaving null.
                        int n = (Int16)tagReader.Value;
                        actionElement.AttachedElements = new DxfEvalGraph.GraphNodeId[n];
                        for (int i = 0; i < n; i++) {
                            AdvanceToken();
                            ExpectGroupCode(91);

                            actionElement.AttachedElements[i] = new DxfEvalGraph.GraphNodeId((int)tagReader.Value);
                        }
                        break;
                    }
                    case 71: {
                        int n = (Int16)tagReader.Value;
                        selection = new ulong[n];
                        for (int i = 0; i < n; i++) {
                            AdvanceToken();
                            ExpectGroupCode(330);

                            selection[i] = (UInt64)tagReader.Value;
                        }
                        break;
                    }
                    case 1010:
                        actionElement.Position = ReadPoint3D();
                        break;
                    default:
                        if (actionElement.TryReadCommonGroup(this, contextBuilder)) {
                            continue;
                        }
                        break;
                }
                AdvanceToken();
            }
            // Handles stay on the builder as AttachedHandles; when group 71 is absent this sets it
            // to null, and AttachedEntities on the action stays null.
            contextBuilder.AttachedHandles = selection;
        }
        /// <summary>
        /// Reads one property-info record starting at the current tag, which must carry
        /// connectionCountCode, so it does not advance first. Each of the n connections is an id
        /// tag followed by a string tag, and the cursor ends on the last string, or on the count
        /// tag when n is 0, leaving the caller to advance. Example: codes 170, 91, 301 with a count
        /// of 2 read 91, 301, 91, 301.
        /// </summary>
        private DxfBlockParameterPropertyInfo ReadParameterPropertyInfo(int connectionCountCode, int connectionPointHandleCode, int connectionStringCode)
        {
            DxfBlockParameterPropertyInfo result = new DxfBlockParameterPropertyInfo();
            ExpectGroupCode(connectionCountCode);
            int n = (Int16)tagReader.Value;
            result.ConnectionPoints = new DxfConnectionPoint[n];
            for (int i = 0; i < n; i++) {
                AdvanceToken();
                ExpectGroupCode(connectionPointHandleCode);
                result.ConnectionPoints[i] = new DxfConnectionPoint();
                result.ConnectionPoints[i].ConnectionPointId = new DxfEvalGraph.GraphNodeId((int)tagReader.Value);
                AdvanceToken();
                ExpectGroupCode(connectionStringCode);
                result.ConnectionPoints[i].ConnectionString = (string)tagReader.Value;
            }
            return result;
        }
        /// <summary>
        /// Point parameters always read the two-point groups with readStatistics set.
        /// </summary>
        internal void ReadPointParameter(EvalGraphExpressionBinder contextBuilder)
        {
            ReadTwoPointsParameter(contextBuilder, true);
        }
        /// <summary>
        /// Reads the groups of two-point parameters: two points, grip ids, four property-info
        /// records and which point is the base.
        /// </summary>
        internal void ReadTwoPointsParameter(EvalGraphExpressionBinder contextBuilder, bool readStatistics)
        {
            DxfBlockTwoPointsParameter parameter = (DxfBlockTwoPointsParameter)contextBuilder.AsObject;
            ReadParameterBase(contextBuilder, readStatistics);
            ExpectString(StringLookup.GetString(92293));
            parameter.GripIds = null;
            AdvanceToken();
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                switch (tagReader.GroupCode) {
                    case 1010:
                        parameter.FirstPoint = ReadPoint3D();
                        break;
                    case 1011:
                        parameter.SecondPoint = ReadPoint3D();
                        break;
                    case 170: {
                        int n = (Int16)tagReader.Value;
                        // Group 170 counts grip node ids, each tagged 91; a zero count gives an
                        // empty array, and an absent group leaves GripIds null.
                        parameter.GripIds = new DxfEvalGraph.GraphNodeId[n];
                        for (int i = 0; i < n; i++) {
                            AdvanceToken();
                            ExpectGroupCode(91);

                            parameter.GripIds[i] = new DxfEvalGraph.GraphNodeId((int)tagReader.Value);
                        }
                        break;
                    }
                    case 171:
                        // Group 171 starts four consecutive records whose codes step together:
                        // record i uses count 171+i, id 92+i and string 301+i, so record 2 reads
                        // 173, 94 and 303. The first record starts on the 171 tag already current,
                        // and no advance follows the last one because the loop's AdvanceToken does
                        // that.
                        parameter.Properties = new DxfBlockParameterPropertyInfo[4];
                        for (int i = 0; i < 4; i++) {
                            parameter.Properties[i] = ReadParameterPropertyInfo(171 + i, 92 + i, 301 + i);
                            if (i != 3) {
                                AdvanceToken();
                            }
                        }
                        break;
                    case 177:
                        // Group 177 is cast straight to the PointType enum, so a value with no
                        // named member is kept as it is.
                        parameter.BasePoint = (DxfBlockTwoPointsParameter.PointType)(Int16)tagReader.Value;
                        break;
                    default:
                        if (parameter.TryReadCommonGroup(this, contextBuilder)) {
                            continue;
                        }
                        break;
                }
                AdvanceToken();
            }
        }
        /// <summary>
        /// Reads single-point parameter groups: a base point, a grip id and up to two property-info
        /// records, coded 170/91/301 and 171/92/302.
        /// </summary>
        private void ReadSinglePointParameter(EvalGraphExpressionBinder contextBuilder)
        {
            DxfBlockSinglePointParameter parameter = (DxfBlockSinglePointParameter)contextBuilder.AsObject;
            ReadParameterBase(contextBuilder, true);
            ExpectString(StringLookup.GetString(92287));
            AdvanceToken();
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                switch (tagReader.GroupCode) {
                    case 1010:
                        parameter.BasePoint = ReadPoint3D();
                        break;
                    case 93:
                        parameter.GripId = new DxfEvalGraph.GraphNodeId((int)tagReader.Value);
                        break;
                    case 170:
                        parameter.FirstProperty = ReadParameterPropertyInfo(170, 91, 301);
                        break;
                    case 171:
                        parameter.SecondProperty = ReadParameterPropertyInfo(171, 92, 302);
                        break;
                    default:
                        if (parameter.TryReadCommonGroup(this, contextBuilder)) {
                            continue;
                        }
                        break;
                }
                AdvanceToken();
            }
        }
        /// <summary>
        /// Returns null without advancing when the given group holds -9999, leaving binder as the
        /// caller passed it; otherwise the value is the next tag, read by ReadXRecordValue.
        /// </summary>
        private DxfXRecordValue ReadOptionalXRecordValue(int groupCode, ref XRecordHandleBinder binder)
        {
            ExpectGroupCode(groupCode);
            if ((Int16)tagReader.Value == -9999) {
                return null;
            }
            AdvanceToken();
            return ReadXRecordValue(ref binder);
        }
        /// <summary>
        /// Builds an xrecord value from the current tag, choosing the conversion from the value
        /// type that DxfGroupCodeTable gives for its group code; a group code of -9999 throws.
        /// </summary>
        private DxfXRecordValue ReadXRecordValue(ref XRecordHandleBinder binder)
        {
            Int16 groupCode = (Int16)tagReader.GroupCode;
            if (groupCode == -9999) {
                throw new Exception(StringLookup.GetString(92265));
            }
            Object value = null;
            GroupValueType valueType = DxfGroupCodeTable.GetValueType(groupCode);
            switch (valueType) {
                case GroupValueType.Bool:
                    value = (byte)tagReader.Value != 0;
                    break;
                case GroupValueType.Byte:
                    value = (byte)tagReader.Value;
                    break;
                case GroupValueType.ByteArray:
                    byte n = (byte)tagReader.Value;
                    throw new Exception(StringLookup.GetString(92213));
                case GroupValueType.Double:
                    value = (Double)tagReader.Value;
                    break;
                // Handle values are not resolved here: the returned value holds null, and a new
                // XRecordHandleBinder wrapping it carries the handle, parsed from hex text for
                // this type and taken as a ulong for the pointer and owner types. Only these paths
                // assign binder; all others leave it unchanged.
                case GroupValueType.Handle: {
                    string hexHandle = (string)tagReader.Value;
                    DxfXRecordValue result = new DxfXRecordValue(groupCode, null);
                    binder = new XRecordHandleBinder(result);
                    binder.Handle = DxfHandledObject.Parse(hexHandle);
                    return result;
                }
                case GroupValueType.HandleAsString:
                    value = (string)tagReader.Value;
                    break;
                case GroupValueType.HardOwner:
                case GroupValueType.HardPointer:
                case GroupValueType.ObjectId:
                case GroupValueType.SoftOwner:
                case GroupValueType.SoftPointer: {
                    ulong handle = (ulong)tagReader.Value;
                    DxfXRecordValue result = new DxfXRecordValue(groupCode, null);
                    binder = new XRecordHandleBinder(result);
                    binder.Handle = handle;
                    return result;
                }
                case GroupValueType.Int16:
                // Int16 and UInt16 groups are both read as Int16.
                case GroupValueType.UInt16:
                    value = (Int16)tagReader.Value;
                    break;
                case GroupValueType.Int32:
                    value = (Int32)tagReader.Value;
                    break;
                case GroupValueType.Int64:
                    value = (Int64)tagReader.Value;
                    break;
                case GroupValueType.Point3D:
                    value = ReadPoint3D();
                    break;
                case GroupValueType.String:
                    value = (string)tagReader.Value;
                    break;
                // Any value type not listed throws, with the value type and group code in the
                // message.
                default:
                    throw new Exception(StringLookup.GetString(92202) + valueType.ToString() + StringLookup.GetString(92160) + groupCode.ToString() + StringLookup.GetString(92660));
            }
            return new DxfXRecordValue(groupCode, value);
        }
        /// <summary>
        /// Reads the base expression groups that every element rests on; when readStatistics is
        /// set, extension data is allocated before any groups are read.
        /// </summary>
        private void ReadEvalGraphExpression(EvalGraphExpressionBinder contextBuilder, bool readStatistics)
        {
            DxfEvalGraphExpression node = (DxfEvalGraphExpression)contextBuilder.AsObject;
            if (readStatistics) {
                node.AllocateExtensionData(this, contextBuilder);
            }
            ExpectString(StringLookup.GetString(92658));
            AdvanceToken();
            while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100) {
                switch (tagReader.GroupCode) {
                    case 90:
                        node.NodeId = new DxfEvalGraph.GraphNodeId((int)tagReader.Value);
                        break;
                    case 98:
                        node.VersionMajor = (int)tagReader.Value;
                        break;
                    case 99:
                        node.VersionMinor = (int)tagReader.Value;
                        break;
                    // Group 1 introduces an optional data value: its own value is ignored, the
                    // next tag must be group 70, and that tag either holds -9999 for no value or
                    // is followed by the value tag. The binder is stored on the builder even when
                    // null, so a later group 1 replaces any earlier binder.
                    case 1: {
                        AdvanceToken();
                        XRecordHandleBinder binder = null;
                        node.DataValue = ReadOptionalXRecordValue(70, ref binder);
                        contextBuilder.Binder = binder;
                        break;
                    }
                    default:
                        if (node.TryReadCommonGroup(this, contextBuilder)) {
                            continue;
                        }
                        break;
                }
                AdvanceToken();
            }
        }
    }
}

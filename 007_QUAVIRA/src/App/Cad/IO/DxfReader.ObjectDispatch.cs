/*
 * Reads the objects section of a DXF file into the model by matching each object's name and
 * handing the object to its own reader. ReadNextObject narrows every name by its length and one of
 * its characters before comparing the whole string, and passes over any object it does not know.
 * Objects with their own DXF support go through ReadHandledObject. The others use a reader in this
 * file that calls ReadObjectBody with a per-group callback. Every object's builder is added to the
 * document builder's entity builders so that its handles can be linked once reading ends; XRecord
 * handle values are bound through reference resolutions.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Objects.Annotations;
using QUAVIRA.Cad.Model.Objects.DynamicBlock;

namespace QUAVIRA.Cad.IO
{
public partial class DxfReader : IDisposable
{
/// <summary>
/// Reads the dxf objects up to the end of the section.
/// </summary>
private void ReadNextObject()
{
// Moves off the group that opened the section so the loop starts on the first object's name group.
this.AdvanceToken();
// Each pass starts on a group; the loop runs until the reader reaches that end-of-section value or
// the sentinel.
while (this.tagReader != CommonGroupValues.ZeroCodeValue02 && this.tagReader != GroupValue.Sentinel)
{
// Only a group 0 begins an object; any other group reached here is stepped over in the else branch
// below.
if (this.tagReader.GroupCode == 0)
{
// The group 0 value is the object's DXF name, which selects its reader.
string dxfObjectName = (string)this.tagReader.Value;
DxfObject dxfObject = null;
if (dxfObjectName != null)
{
// The outer switch on the name's length, and the inner switches on one chosen character, rule out
// most names before any full string comparison. For example, "GROUP" has length 5 and first
// character 'G', so only that single comparison is made.
switch (dxfObjectName.Length)
{
case 3:
if (dxfObjectName == "SUN")
{
dxfObject = this.ReadHandledObject<DxfSun>();
}
break;
case 5:
// Within one length the character position is picked so that each candidate name has a different
// letter there. For length 5 that is the first letter.
switch (dxfObjectName[0])
{
case 'F':
if (dxfObjectName == "FIELD")
{
DxfField dxfField;
dxfObject = dxfField = new DxfField();
this.ReadField(dxfField);
}
break;
case 'G':
if (dxfObjectName == "GROUP")
{
DxfGroup dxfGroup;
dxfObject = dxfGroup = new DxfGroup();
this.ReadGroup(dxfGroup);
}
break;
case 'S':
if (dxfObjectName == "SCALE")
{
dxfObject = this.ReadHandledObject<DxfScale>();
}
break;
}
break;
case 6:
if (dxfObjectName == "LAYOUT")
{
DxfLayout dxfLayout;
dxfObject = dxfLayout = new DxfLayout();
this.ReadLayout(dxfLayout);
// Besides being read, a layout is recorded on the document builder's layout list.
this.documentBuilder.Layouts.Add(dxfLayout);
}
break;
case 7:
switch (dxfObjectName[0])
{
case 'D':
if (dxfObjectName == StringLookup.GetString(87395))
{
DxfColor dxfColor;
dxfObject = dxfColor = new DxfColor();
this.ReadColor(dxfColor);
// A color object is also added to the model's color collection.
this.model.Colors.Add(dxfColor);
}
break;
case 'G':
if (dxfObjectName == "GEODATA")
{
dxfObject = this.ReadHandledObject<DxfGeoData>();
}
break;
case 'X':
if (dxfObjectName == "XRECORD")
{
DxfXRecord dxfXRecord;
dxfObject = dxfXRecord = new DxfXRecord();
this.ReadXRecord(dxfXRecord);
}
break;
}
break;
case 8:
// All four length-8 names differ in their second letter, so index 1 is used here rather than index
// 0.
switch (dxfObjectName[1])
{
case 'A':
if (dxfObjectName == "MATERIAL")
{
dxfObject = this.ReadHandledObject<DxfMaterial>();
}
break;
case 'D':
if (dxfObjectName == "IDBUFFER")
{
DxfIdBuffer dxfIdBuffer;
dxfObject = dxfIdBuffer = new DxfIdBuffer();
this.ReadIdBuffer(dxfIdBuffer);
}
break;
case 'I':
if (dxfObjectName == "DIMASSOC")
{
dxfObject = this.ReadHandledObject<DxfDimensionAssociation>();
}
break;
case 'M':
if (dxfObjectName == "IMAGEDEF")
{
// An image definition is built with the model and added to the model's image list once it has been
// read.
DxfImageDef dxfImageDef = new DxfImageDef(this.model);
this.ReadImageDef(dxfImageDef);
this.model.Images.Add(dxfImageDef);
dxfObject = dxfImageDef;
}
break;
}
break;
case 9:
if (dxfObjectName == "FIELDLIST")
{
DxfFieldList dxfFieldList;
dxfObject = dxfFieldList = new DxfFieldList();
this.ReadFieldList(dxfFieldList);
}
break;
case 10:
switch (dxfObjectName[0])
{
case 'D':
if (dxfObjectName == "DICTIONARY")
{
DxfDictionary dxfDictionary = new DxfDictionary();
this.ReadDictionary(dxfDictionary);
// The root is set only while it is still null, so the first dictionary in the section becomes the
// root and later ones are ordinary objects.
if (this.model.DictionaryRoot == null)
this.model.DictionaryRoot = dxfDictionary;
dxfObject = dxfDictionary;
}
break;
case 'M':
if (dxfObjectName == "MLINESTYLE")
{
DxfMLineStyle dxfMLineStyle;
dxfObject = dxfMLineStyle = new DxfMLineStyle();
this.ReadMLineStyle(dxfMLineStyle);
}
break;
case 'T':
if (dxfObjectName == "TABLESTYLE")
{
// A table style is created with the arguments null and false and is then filled from the file.
DxfTableStyle dxfTableStyle = new DxfTableStyle(null, false);
this.ReadTableStyle(dxfTableStyle);
dxfObject = dxfTableStyle;
}
break;
}
break;
case 11:
switch (dxfObjectName[0])
{
case 'B':
if (dxfObjectName == StringLookup.GetString(89477))
{
DxfBlockXYGrip dxfBlockXYGrip;
dxfObject = dxfBlockXYGrip = new DxfBlockXYGrip();
this.ReadXYGrip(dxfBlockXYGrip);
}
break;
case 'V':
if (dxfObjectName == StringLookup.GetString(89481))
{
dxfObject = this.ReadHandledObject<DxfVisualStyle>();
}
break;
}
break;
case 12:
switch (dxfObjectName[0])
{
case 'C':
if (dxfObjectName == StringLookup.GetString(87798))
{
DxfCellStyleMap dxfCellStyleMap;
dxfObject = dxfCellStyleMap = new DxfCellStyleMap();
this.ReadCellStyleMap(dxfCellStyleMap);
}
break;
case 'M':
if (dxfObjectName == StringLookup.GetString(87360))
{
dxfObject = this.ReadHandledObject<DxfMLeaderStyle>();
}
break;
case 'P':
if (dxfObjectName == StringLookup.GetString(87299))
{
DxfPlotSettings dxfPlotSettings;
dxfObject = dxfPlotSettings = new DxfPlotSettings();
this.ReadPlotSettings(dxfPlotSettings);
}
break;
case 'T':
if (dxfObjectName == StringLookup.GetString(87801))
{
DxfTableContent dxfTableContent;
dxfObject = dxfTableContent = new DxfTableContent();
this.ReadTableContent(dxfTableContent);
}
break;
}
break;
case 13:
switch (dxfObjectName[1])
{
case 'A':
if (dxfObjectName == StringLookup.GetString(77576))
{
dxfObject = this.ReadHandledObject<DxfTableGeometry>();
}
break;
case 'D':
if (dxfObjectName == StringLookup.GetString(77476))
{
dxfObject = this.ReadHandledObject<DxfUnderlayDefinition.Pdf>();
}
break;
case 'G':
if (dxfObjectName == StringLookup.GetString(76877))
{
dxfObject = this.ReadHandledObject<DxfUnderlayDefinition.Dgn>();
}
break;
case 'I':
if (dxfObjectName == StringLookup.GetString(77261))
{
DxfDictionaryVariable dxfDictionaryVariable;
dxfObject = dxfDictionaryVariable = new DxfDictionaryVariable();
this.ReadDictionaryVariable(dxfDictionaryVariable);
}
break;
case 'L':
if (dxfObjectName == StringLookup.GetString(77210))
{
DxfBlockFlipGrip dxfBlockFlipGrip;
dxfObject = dxfBlockFlipGrip = new DxfBlockFlipGrip();
this.ReadFlipGrip(dxfBlockFlipGrip);
}
break;
case 'O':
if (dxfObjectName == StringLookup.GetString(77442))
{
DxfSortEntsTable dxfSortEntsTable;
dxfObject = dxfSortEntsTable = new DxfSortEntsTable();
this.ReadSortEntsTable(dxfSortEntsTable);
}
break;
case 'W':
if (dxfObjectName == StringLookup.GetString(77224))
{
dxfObject = this.ReadHandledObject<DxfUnderlayDefinition.Dwf>();
}
break;
}
break;
case 14:
switch (dxfObjectName[0])
{
case 'B':
if (dxfObjectName == StringLookup.GetString(89151))
{
DxfBlockPolarGrip dxfBlockPolarGrip;
dxfObject = dxfBlockPolarGrip = new DxfBlockPolarGrip();
this.ReadPolarGrip(dxfBlockPolarGrip);
}
break;
case 'S':
if (dxfObjectName == StringLookup.GetString(89129))
{
DxfSpatialFilter dxfSpatialFilter;
dxfObject = dxfSpatialFilter = new DxfSpatialFilter();
this.ReadSpatialFilter(dxfSpatialFilter);
}
break;
}
break;
case 15:
// Length-15 names are told apart by their eighth character (index 7).
switch (dxfObjectName[7])
{
case 'A':
if (dxfObjectName == StringLookup.GetString(89167))
{
dxfObject = this.ReadHandledObject<DxfRasterVariables>();
}
break;
case 'C':
if (dxfObjectName == StringLookup.GetString(89199))
{
DxfPlaceHolder dxfPlaceHolder;
dxfObject = dxfPlaceHolder = new DxfPlaceHolder();
this.ReadPlaceHolder(dxfPlaceHolder);
// As with the dictionary root, only the first such object read is stored on the model.
if (this.model.PlaceHolder == null)
this.model.PlaceHolder = dxfPlaceHolder;
}
break;
case 'I':
if (dxfObjectName == StringLookup.GetString(89231))
{
DxfBlockFlipAction dxfBlockFlipAction;
dxfObject = dxfBlockFlipAction = new DxfBlockFlipAction();
this.ReadFlipAction(dxfBlockFlipAction);
}
break;
case 'N':
if (dxfObjectName == StringLookup.GetString(89322))
{
DxfBlockLinearGrip dxfBlockLinearGrip;
dxfObject = dxfBlockLinearGrip = new DxfBlockLinearGrip();
this.ReadLinearGrip(dxfBlockLinearGrip);
}
break;
case 'O':
if (dxfObjectName == StringLookup.GetString(89247))
{
DxfBlockLookupGrip dxfBlockLookupGrip;
dxfObject = dxfBlockLookupGrip = new DxfBlockLookupGrip();
this.ReadLookupGrip(dxfBlockLookupGrip);
}
break;
case 'V':
if (dxfObjectName == StringLookup.GetString(89215))
{
DxfBlockMoveAction dxfBlockMoveAction;
dxfObject = dxfBlockMoveAction = new DxfBlockMoveAction();
this.ReadMoveAction(dxfBlockMoveAction);
}
break;
case '_':
if (dxfObjectName == StringLookup.GetString(89183))
{
dxfObject = this.ReadHandledObject<DxfSectionManager>();
}
break;
}
break;
case 16:
// The length-16 names differ at index 5, the letter after a shared five-letter prefix, as in
// "BLOCKARRAYACTION" where index 5 is 'A'.
switch (dxfObjectName[5])
{
case 'A':
if (dxfObjectName == "BLOCKARRAYACTION")
{
DxfBlockArrayAction dxfBlockArrayAction;
dxfObject = dxfBlockArrayAction = new DxfBlockArrayAction();
this.ReadArrayAction(dxfBlockArrayAction);
}
break;
case 'O':
if (dxfObjectName == StringLookup.GetString(87494))
{
dxfObject = this.ReadHandledObject<DxfSectionSettings>();
}
break;
case 'S':
if (dxfObjectName == StringLookup.GetString(87083))
{
DxfBlockScaleAction dxfBlockScaleAction;
dxfObject = dxfBlockScaleAction = new DxfBlockScaleAction();
this.ReadScaleAction(dxfBlockScaleAction);
}
break;
case 'U':
if (dxfObjectName == StringLookup.GetString(87477))
{
dxfObject = this.ReadHandledObject<DxfWipeoutVariables>();
}
break;
case 'X':
if (dxfObjectName == StringLookup.GetString(87100))
{
DxfBlockXYParameter dxfBlockXYParameter;
dxfObject = dxfBlockXYParameter = new DxfBlockXYParameter();
this.ReadXYParameter(dxfBlockXYParameter);
}
break;
}
break;
case 17:
// Index 10 separates the length-17 names. In "BLOCKROTATEACTION" that letter is 'E', and in
// "BLOCKLOOKUPACTION" it is 'P'.
switch (dxfObjectName[10])
{
case 'E':
if (dxfObjectName == "BLOCKROTATEACTION")
{
DxfBlockRotateAction dxfBlockRotateAction;
dxfObject = dxfBlockRotateAction = new DxfBlockRotateAction();
this.ReadRotateAction(dxfBlockRotateAction);
}
break;
case 'I':
if (dxfObjectName == StringLookup.GetString(89580))
{
DxfBlockRotationGrip dxfBlockRotationGrip;
dxfObject = dxfBlockRotationGrip = new DxfBlockRotationGrip();
this.ReadRotationGrip(dxfBlockRotationGrip);
}
break;
case 'P':
if (dxfObjectName == "BLOCKLOOKUPACTION")
{
DxfBlockLookupAction dxfBlockLookupAction;
dxfObject = dxfBlockLookupAction = new DxfBlockLookupAction();
this.ReadLookupAction(dxfBlockLookupAction);
}
break;
case '_':
if (dxfObjectName == StringLookup.GetString(89495))
{
dxfObject = this.ReadHandledObject<DxfProxyObject>();
}
break;
}
break;
case 18:
switch (dxfObjectName[5])
{
case 'A':
if (dxfObjectName == "BLOCKALIGNMENTGRIP")
{
DxfBlockAlignmentGrip dxfBlockAlignmentGrip;
dxfObject = dxfBlockAlignmentGrip = new DxfBlockAlignmentGrip();
this.ReadAlignmentGrip(dxfBlockAlignmentGrip);
}
break;
case 'F':
if (dxfObjectName == "BLOCKFLIPPARAMETER")
{
DxfBlockFlipParameter dxfBlockFlipParameter;
dxfObject = dxfBlockFlipParameter = new DxfBlockFlipParameter();
this.ReadFlipParameter(dxfBlockFlipParameter);
}
break;
case 'S':
if (dxfObjectName == "BLOCKSTRETCHACTION")
{
DxfBlockStretchAction dxfBlockStretchAction;
dxfObject = dxfBlockStretchAction = new DxfBlockStretchAction();
this.ReadStretchAction(dxfBlockStretchAction);
}
break;
case 'U':
if (dxfObjectName == "BLOCKUSERPARAMETER")
{
DxfBlockUserParameter dxfBlockUserParameter;
dxfObject = dxfBlockUserParameter = new DxfBlockUserParameter();
this.ReadUserParameter(dxfBlockUserParameter);
}
break;
}
break;
case 19:
switch (dxfObjectName[7])
{
case 'I':
if (dxfObjectName == "BLOCKPOINTPARAMETER")
{
DxfBlockPointParameter dxfBlockPointParameter;
dxfObject = dxfBlockPointParameter = new DxfBlockPointParameter();
this.ReadPointParameter(dxfBlockPointParameter);
}
break;
case 'L':
if (dxfObjectName == "BLOCKPOLARPARAMETER")
{
DxfBlockPolarParameter dxfBlockPolarParameter;
dxfObject = dxfBlockPolarParameter = new DxfBlockPolarParameter();
this.ReadPolarParameter(dxfBlockPolarParameter);
}
break;
case 'S':
if (dxfObjectName == "BLOCKVISIBILITYGRIP")
{
DxfBlockVisibilityGrip dxfBlockVisibilityGrip;
dxfObject = dxfBlockVisibilityGrip = new DxfBlockVisibilityGrip();
this.ReadVisibilityGrip(dxfBlockVisibilityGrip);
}
break;
case 'T':
if (dxfObjectName == StringLookup.GetString(88382))
{
DxfDictionaryWithDefault dxfDictionaryWithDefault;
dxfObject = dxfDictionaryWithDefault = new DxfDictionaryWithDefault();
this.ReadDictionaryWithDefault(dxfDictionaryWithDefault);
}
break;
}
break;
case 20:
switch (dxfObjectName[6])
{
case 'I':
if (dxfObjectName == "BLOCKLINEARPARAMETER")
{
DxfBlockLinearParameter dxfBlockLinearParameter;
dxfObject = dxfBlockLinearParameter = new DxfBlockLinearParameter();
this.ReadLinearParameter(dxfBlockLinearParameter);
}
break;
case 'O':
if (dxfObjectName == StringLookup.GetString(89060))
{
DxfBlockLookUpParameter dxfBlockLookUpParameter;
dxfObject = dxfBlockLookUpParameter = new DxfBlockLookUpParameter();
this.ReadLookUpParameter(dxfBlockLookUpParameter);
}
break;
case 'R':
if (dxfObjectName == StringLookup.GetString(89055))
{
DxfBlockPropertiesTable dxfBlockPropertiesTable;
dxfObject = dxfBlockPropertiesTable = new DxfBlockPropertiesTable();
this.ReadPropertiesTable(dxfBlockPropertiesTable);
}
break;
}
break;
case 21:
if (dxfObjectName == StringLookup.GetString(88750))
{
DxfEvalGraph dxfEvalGraph;
dxfObject = dxfEvalGraph = new DxfEvalGraph();
this.ReadEvalGraph(dxfEvalGraph);
}
break;
case 22:
if (dxfObjectName == "BLOCKROTATIONPARAMETER")
{
DxfBlockRotationParameter dxfBlockRotationParameter;
dxfObject = dxfBlockRotationParameter = new DxfBlockRotationParameter();
this.ReadRotationParameter(dxfBlockRotationParameter);
}
break;
case 23:
switch (dxfObjectName[5])
{
case 'A':
if (dxfObjectName == StringLookup.GetString(88688))
{
DxfBlockAlignmentParameter dxfBlockAlignmentParameter;
dxfObject = dxfBlockAlignmentParameter = new DxfBlockAlignmentParameter();
this.ReadAlignmentParameter(dxfBlockAlignmentParameter);
}
break;
case 'B':
if (dxfObjectName == "BLOCKBASEPOINTPARAMETER")
{
DxfBlockBasePointParameter dxfBlockBasePointParameter;
dxfObject = dxfBlockBasePointParameter = new DxfBlockBasePointParameter();
this.ReadBasePointParameter(dxfBlockBasePointParameter);
}
break;
case 'P':
if (dxfObjectName == "BLOCKPOLARSTRETCHACTION")
{
DxfBlockPolarStretchAction dxfBlockPolarStretchAction;
dxfObject = dxfBlockPolarStretchAction = new DxfBlockPolarStretchAction();
this.ReadPolarStretchAction(dxfBlockPolarStretchAction);
}
break;
}
break;
case 24:
switch (dxfObjectName[5])
{
case 'P':
if (dxfObjectName == StringLookup.GetString(88972))
{
DxfBlockPropertiesTableGrip dxfBlockPropertiesTableGrip;
dxfObject = dxfBlockPropertiesTableGrip = new DxfBlockPropertiesTableGrip();
this.ReadPropertiesTableGrip(dxfBlockPropertiesTableGrip);
}
break;
case 'V':
if (dxfObjectName == "BLOCKVISIBILITYPARAMETER")
{
DxfBlockVisibilityParameter dxfBlockVisibilityParameter;
dxfObject = dxfBlockVisibilityParameter = new DxfBlockVisibilityParameter();
this.ReadVisibilityParameter(dxfBlockVisibilityParameter);
}
break;
}
break;
case 26:
switch (dxfObjectName[0])
{
case 'A':
if (dxfObjectName == StringLookup.GetString(89382))
{
DxfDynamicBlockProxyNode dxfDynamicBlockProxyNode;
dxfObject = dxfDynamicBlockProxyNode = new DxfDynamicBlockProxyNode();
this.ReadDynamicBlockProxyNode(dxfDynamicBlockProxyNode);
}
break;
case 'B':
if (dxfObjectName == "BLOCKGRIPLOCATIONCOMPONENT")
{
DxfBlockGripExpression dxfBlockGripExpression;
dxfObject = dxfBlockGripExpression = new DxfBlockGripExpression();
this.ReadGripExpression(dxfBlockGripExpression);
}
break;
}
break;
case 29:
if (dxfObjectName == StringLookup.GetString(88931))
{
DxfBlockRepresentationData dxfBlockRepresentationData;
dxfObject = dxfBlockRepresentationData = new DxfBlockRepresentationData();
this.ReadRepresentationData(dxfBlockRepresentationData);
}
break;
case 30:
switch (dxfObjectName[5])
{
case 'L':
if (dxfObjectName == "BLOCKLINEARCONSTRAINTPARAMETER")
{
dxfObject = this.ReadHandledObject<DxfBlockLinearConstraintParameter>();
}
break;
case 'R':
if (dxfObjectName == "BLOCKRADIALCONSTRAINTPARAMETER")
{
dxfObject = this.ReadHandledObject<DxfBlockRadialConstraintParameter>();
}
break;
}
break;
case 31:
switch (dxfObjectName[6])
{
case 'A':
if (dxfObjectName == StringLookup.GetString(82817))
{
dxfObject = this.ReadHandledObject<DxfHatchViewContextData>();
}
break;
case 'C':
if (dxfObjectName == StringLookup.GetString(82907))
{
dxfObject = this.ReadHandledObject<DxfToleranceObjectContextData>();
}
break;
case 'L':
if (dxfObjectName == "BLOCKALIGNEDCONSTRAINTPARAMETER")
{
dxfObject = this.ReadHandledObject<DxfBlockAlignedConstraintParameter>();
}
break;
case 'N':
if (dxfObjectName == StringLookup.GetString(82753))
{
dxfObject = this.ReadHandledObject<DxfBlockAngularConstraintParameter>();
}
break;
}
break;
case 32:
switch (dxfObjectName[5])
{
case 'H':
if (dxfObjectName == StringLookup.GetString(82721))
{
dxfObject = this.ReadHandledObject<DxfHatchScaleContextData>();
}
break;
case 'T':
if (dxfObjectName == StringLookup.GetString(82688))
{
dxfObject = this.ReadHandledObject<DxfTextObjectContextData>();
}
break;
case 'V':
if (dxfObjectName == "BLOCKVERTICALCONSTRAINTPARAMETER")
{
dxfObject = this.ReadHandledObject<DxfBlockVerticalConstraintParameter>();
}
break;
}
break;
case 33:
switch (dxfObjectName[6])
{
case 'A':
if (dxfObjectName == StringLookup.GetString(82684))
{
dxfObject = this.ReadHandledObject<DxfDimensionObjectContextData.Radial>();
}
break;
case 'I':
if (dxfObjectName == "BLOCKDIAMETRICCONSTRAINTPARAMETER")
{
dxfObject = this.ReadHandledObject<DxfBlockDiametricConstraintParameter>();
}
break;
case 'J':
case 'K':
break;
case 'L':
if (dxfObjectName == StringLookup.GetString(82224))
{
dxfObject = this.ReadHandledObject<DxfDimensionObjectContextData.Aligned>();
}
break;
case 'M':
if (dxfObjectName == StringLookup.GetString(82206))
{
dxfObject = this.ReadHandledObject<DxfDimensionObjectContextData.Diametric>();
}
break;
case 'T':
if (dxfObjectName == StringLookup.GetString(82258))
{
dxfObject = this.ReadHandledObject<DxfMTextObjectContextData>();
}
break;
}
break;
case 34:
switch (dxfObjectName[5])
{
case 'A':
if (dxfObjectName == StringLookup.GetString(82561))
{
dxfObject = this.ReadHandledObject<DxfDimensionObjectContextData.Angular>();
}
break;
case 'B':
if (dxfObjectName == StringLookup.GetString(82596))
{
dxfObject = this.ReadHandledObject<DxfBlockReferenceObjectContextData>();
}
break;
case 'H':
if (dxfObjectName == StringLookup.GetString(82472))
{
dxfObject = this.ReadHandledObject<DxfBlockHorizontalConstraintParameter>();
}
break;
case 'L':
if (dxfObjectName == StringLookup.GetString(82507))
{
dxfObject = this.ReadHandledObject<DxfLeaderObjectContextData>();
}
break;
case 'O':
if (dxfObjectName == StringLookup.GetString(82542))
{
dxfObject = this.ReadHandledObject<DxfDimensionObjectContextData.Ordinate>();
}
break;
}
break;
case 39:
if (dxfObjectName == StringLookup.GetString(88905))
{
DxfBlockPurgePreventer dxfBlockPurgePreventer;
dxfObject = dxfBlockPurgePreventer = new DxfBlockPurgePreventer();
this.ReadPurgePreventer(dxfBlockPurgePreventer);
}
break;
case 42:
if (dxfObjectName == StringLookup.GetString(83150))
{
dxfObject = this.ReadHandledObject<DxfAttributeObjectContextData>();
}
break;
}
}
// An unknown name, or a known length whose name did not match, leaves the object null. Its name
// group and all of its groups are then skipped up to the next group 0.
if (dxfObject == null)
{
this.AdvanceToken();
// Skipping stops on the next group 0, so the following pass starts on the next object's name.
this.SkipUntilCode(0);
continue;
}
// The class entry is looked up by the same DXF name; every recognized object passes through this
// step.
dxfObject.Class = this.model.Classes.GetClassWithDxfName(dxfObjectName);
}
else
this.AdvanceToken();
}
}
	/// <summary>
	/// Reads an entity or object that reads its own groups: the builder its type makes for DXF is
	/// registered, and the object reads from the group after its name up to the next group 0.
	/// </summary>
	private T ReadHandledObject<T>() where T : DxfHandledObject, new()
	{
		// Requires a public parameterless constructor, which the new() constraint enforces.
		T handledObject = new T();
		// The builder comes from the object itself for the DXF format. It is registered before
		// reading so the document builder holds it even if the object's own reading stops early.
		HandledObjectBuilder builder = handledObject.CreateBuilder( FileFormat.Dxf );
		documentBuilder.EntityBuilders.Add( builder );
		// Steps past the name group so that ReadDxf starts on the object's first data group.
		AdvanceToken();
		handledObject.ReadDxf( this, builder );
		return handledObject;
	}

	/// <summary>
	/// Reads the body of an object read by one of the readers below: the common groups up to the
	/// first subclass marker, then each group through <paramref name="readGroup"/>, which moves
	/// past the groups it takes and returns false for the others (subclass markers included);
	/// those go to the object, and else are passed over.
	/// </summary>
	private void ReadObjectBody( DxfObject dxfObject, ObjectBuilder builder, Func<bool> readGroup )
	{
		// Registering the builder lets handles gathered during reading be linked after the whole
		// section is read.
		documentBuilder.EntityBuilders.Add( builder );
		// Extension data is allocated before the group loop, so it is in place when the loop
		// starts.
		dxfObject.AllocateExtensionData( this, builder );
		// The body ends at the next group 0, which is left in place for ReadNextObject to
		// dispatch.
		while ( tagReader.GroupCode != 0 )
		{
			// The object-specific callback is tried first, so a code it claims never reaches
			// TryReadCommonGroup. Only when both decline is the group dropped by advancing one
			// token, which keeps the loop from stalling.
			if ( !readGroup() && !dxfObject.TryReadCommonGroup( this, builder ) )
			{
				AdvanceToken();
			}
		}
	}

	/// <summary>
	/// Reads a color object. The color can come from an index (group 62) or a packed RGB value
	/// (group 420); if both appear, the later one wins.
	/// </summary>
	private void ReadColor( DxfColor color )
	{
		ObjectBuilder builder = new ObjectBuilder( color );
		ReadObjectBody( color, builder, () =>
		{
			// Each handled case advances past its own group and returns true. Unhandled codes
			// return false so ReadObjectBody can try the common groups.
			switch ( tagReader.GroupCode )
			{
				case 62:
					color.Color = Color.CreateFromColorIndex( (short)tagReader.Value );
					break;
				case 420:
					color.Color = Color.CreateFromRgb( (int)tagReader.Value );
					break;
				default:
					return false;
			}
			AdvanceToken();
			return true;
		} );
	}

	private void ReadGroup( DxfGroup group )
	{
		GroupBuilder builder = new GroupBuilder( group );
		ReadObjectBody( group, builder, () =>
		{
			switch ( tagReader.GroupCode )
			{
				case 300:
					group.Description = (string)tagReader.Value;
					break;
				case 71:
					// Any nonzero value marks the group as selectable.
					group.Selectable = (short)tagReader.Value != 0;
					break;
				case 340:
					// Member handles are collected on the builder in file order instead of being
					// resolved here, because the members may appear later in the file.
					builder.MemberHandles.Add( (ulong)tagReader.Value );
					break;
				default:
					return false;
			}
			AdvanceToken();
			return true;
		} );
	}

	/// <summary>
	/// Reads an image definition.
	/// </summary>
	private void ReadImageDef( DxfImageDef imageDef )
	{
		ObjectBuilder builder = new ObjectBuilder( imageDef );
		ReadObjectBody( imageDef, builder, () =>
		{
			switch ( tagReader.GroupCode )
			{
				case 90:
					imageDef.ClassVersion = (int)tagReader.Value;
					break;
				case 1:
					imageDef.Filename = (string)tagReader.Value;
					break;
				case 10:
					// Size and default pixel size are stored as whole values, so each X or Y group
					// rebuilds the value and keeps the other component. Groups 10 and 20 fill
					// Size; 11 and 21 fill DefaultPixelSize.
					imageDef.Size = new Size2D( (double)tagReader.Value, imageDef.Size.Y );
					break;
				case 20:
					imageDef.Size = new Size2D( imageDef.Size.X, (double)tagReader.Value );
					break;
				case 11:
					imageDef.DefaultPixelSize = new Size2D( (double)tagReader.Value, imageDef.DefaultPixelSize.Y );
					break;
				case 21:
					imageDef.DefaultPixelSize = new Size2D( imageDef.DefaultPixelSize.X, (double)tagReader.Value );
					break;
				case 280:
					// Any nonzero byte counts as loaded.
					imageDef.ImageIsLoaded = (byte)tagReader.Value != 0;
					break;
				case 281:
					imageDef.ResolutionUnits = (ResolutionUnits)(byte)tagReader.Value;
					break;
				default:
					return false;
			}
			AdvanceToken();
			return true;
		} );
	}

	/// <summary>
	/// A layout is plot settings (its first subclass) followed by the layout's own subclass.
	/// </summary>
	private void ReadLayout( DxfLayout layout )
	{
		LayoutBuilder builder = new LayoutBuilder( layout );
		// Stays false until a subclass marker names something other than the plot-settings
		// subclass. Until then, every group goes to the plot-settings reader.
		bool inLayout = false;
		ReadObjectBody( layout, builder, () =>
		{
			// Subclass markers are consumed here, so TryReadCommonGroup never sees them for a
			// layout.
			if ( tagReader.GroupCode == 100 )
			{
				// Each marker sets the flag again. A later "AcDbPlotSettings" marker would switch
				// back to plot-settings groups.
				inLayout = (string)tagReader.Value != "AcDbPlotSettings";
				AdvanceToken();
				return true;
			}
			if ( !inLayout )
			{
				// Its result is returned as is, so groups the plot-settings reader declines still
				// fall through to the common groups.
				return ReadPlotSettingsEntry( builder, layout );
			}
			switch ( tagReader.GroupCode )
			{
				case 1:
					layout.Name = (string)tagReader.Value;
					break;
				case 70:
					layout.Options = (LayoutOptions)(short)tagReader.Value;
					break;
				case 71:
					layout.TabOrder = (short)tagReader.Value;
					break;
				case 10:
				case 20:
				case 11:
				case 21:
				{
					// Each of groups 10, 20, 11 and 21 replaces one coordinate of one corner and
					// keeps the rest. For example, a 20 of 5.0 sets corner 1's Y to 5.0 and keeps
					// its X.
					Point2D corner1 = layout.Limits.Corner1, corner2 = layout.Limits.Corner2;
					double value = (double)tagReader.Value;
					switch ( tagReader.GroupCode )
					{
						case 10: corner1.X = value; break;
						case 20: corner1.Y = value; break;
						case 11: corner2.X = value; break;
						default: corner2.Y = value; break;
					}
					// The limits are rebuilt from both corners after every coordinate group.
					layout.Limits = new Rectangle2D( corner1, corner2 );
					break;
				}
				case 12:
					layout.InsertionBasePoint = ReadPoint3D();
					break;
				case 14:
					layout.MinExtents = ReadPoint3D();
					break;
				case 15:
					layout.MaxExtents = ReadPoint3D();
					break;
				case 76:
					layout.UcsOrthographicType = (OrthographicType)(short)tagReader.Value;
					break;
				case 330:
					// Handles go onto the builder rather than the layout, so they can be linked to
					// their objects after reading.
					builder.BlockHandle = (ulong)tagReader.Value;
					break;
				case 331:
					builder.LastActiveViewportHandle = (ulong)tagReader.Value;
					break;
				case 345:
					builder.UcsHandle = (ulong)tagReader.Value;
					break;
				case 346:
					builder.OrthoUcsHandle = (ulong)tagReader.Value;
					break;
				default:
					return false;
			}
			AdvanceToken();
			return true;
		} );
	}

	/// <summary>
	/// Reads a sort-ents table. It pairs each entity handle (group 331) with the sort handle (group
	/// 5) that comes after it.
	/// </summary>
	private void ReadSortEntsTable( DxfSortEntsTable sortEntsTable )
	{
		SortEntsTableLinks builder = new SortEntsTableLinks( sortEntsTable, messages );
		// Holds the most recent group 331 handle until its group 5 arrives. A group 5 read before
		// any 331 is paired with 0.
		ulong entityHandle = 0;
		ReadObjectBody( sortEntsTable, builder, () =>
		{
			switch ( tagReader.GroupCode )
			{
				case 330:
					builder.OwnerBlockHandle = (ulong)tagReader.Value;
					break;
				case 331:
					// A second 331 before any 5 overwrites the first, so only the last entity
					// handle is paired.
					entityHandle = (ulong)tagReader.Value;
					break;
				case 5:
					// The sort handle follows the entity it belongs to.
					builder.EntityHandlePairs.Add( new Pair<ulong>( entityHandle, DxfHandledObject.Parse( (string)tagReader.Value ) ) );
					break;
				default:
					return false;
			}
			AdvanceToken();
			return true;
		} );
	}

	/// <summary>
	/// The 24 values of group 40 that follow the clip distances are the first three rows of the
	/// inverse insertion transform, then of the clip boundary transform.
	/// </summary>
	private void ReadSpatialFilter( DxfSpatialFilter spatialFilter )
	{
		ObjectBuilder builder = new ObjectBuilder( spatialFilter );
		// The flags from groups 72 and 73 decide whether the group 40 and group 41 values that
		// follow are clip distances.
		bool frontClip = false, backClip = false;
		// Collects every group 40 value that is not taken as the front clip distance; these are
		// matrix entries.
		List<double> transforms = new List<double>();
		ReadObjectBody( spatialFilter, builder, () =>
		{
			switch ( tagReader.GroupCode )
			{
				case 10:
					spatialFilter.ClipBoundaryPoints.Add( ReadPoint2D() );
					break;
				case 210:
				{
					Point3D normal = ReadPoint3D();
					spatialFilter.ClipBoundaryPlaneNormal = new Vector3D( normal.X, normal.Y, normal.Z );
					break;
				}
				case 11:
					spatialFilter.ClipBoundaryPlaneOrigin = ReadPoint3D();
					break;
				case 71:
					spatialFilter.ClipBoundaryDisplayEnabled = (short)tagReader.Value != 0;
					break;
				case 72:
					frontClip = (short)tagReader.Value != 0;
					break;
				case 73:
					backClip = (short)tagReader.Value != 0;
					break;
				case 40:
					// The first 40 after the front-clip flag becomes the front distance, provided
					// the distance is still null. Every later 40 goes to the transform list.
					if ( frontClip && spatialFilter.FrontClippingPlaneDistance == null )
						spatialFilter.FrontClippingPlaneDistance = (double)tagReader.Value;
					else
						transforms.Add( (double)tagReader.Value );
					break;
				case 41:
					// A 41 read while the back-clip flag is off is consumed and discarded.
					if ( backClip )
						spatialFilter.BackClippingPlaneDistance = (double)tagReader.Value;
					break;
				default:
					return false;
			}
			AdvanceToken();
			return true;
		} );
		// Matrices are built only when at least 24 values were gathered: values 0–11 give the
		// inverse insertion transform and values 12–23 the clip boundary transform. With fewer
		// values, neither matrix is set.
		if ( transforms.Count >= 24 )
		{
			spatialFilter.InverseInsertionTransform = ToMatrix4D( transforms, 0 );
			spatialFilter.ClipBoundaryTransform = ToMatrix4D( transforms, 12 );
		}
	}

	/// <summary>
	/// Builds a 4×4 matrix from twelve values taken row by row from start, with 0, 0, 0, 1 as the
	/// fixed last row. For example, a start of 12 reads values[12] through values[23].
	/// </summary>
	private static Matrix4D ToMatrix4D( List<double> values, int start )
	{
		return new Matrix4D(
			values[start], values[start + 1], values[start + 2], values[start + 3],
			values[start + 4], values[start + 5], values[start + 6], values[start + 7],
			values[start + 8], values[start + 9], values[start + 10], values[start + 11],
			0, 0, 0, 1 );
	}

	/// <summary>
	/// Each group after the cloning flag is a value; handle values are resolved once all objects
	/// are read.
	/// </summary>
	private void ReadXRecord( DxfXRecord xrecord )
	{
		// Reads the XRecord loop inline instead of through ReadObjectBody, because every group,
		// not just chosen codes, is stored as a value.
		ObjectBuilder builder = new ObjectBuilder( xrecord );
		documentBuilder.EntityBuilders.Add( builder );
		xrecord.AllocateExtensionData( this, builder );
		// As in ReadObjectBody, the record ends at the next group 0, which is left for the
		// dispatcher.
		while ( tagReader.GroupCode != 0 )
		{
			int code = tagReader.GroupCode;
			// Subclass markers are stepped over and never stored as values.
			if ( code == 100 )
			{
				AdvanceToken();
				continue;
			}
			// A group 280 counts as the cloning flag only while no value has been stored yet. Any
			// later 280 is kept as an ordinary value.
			if ( code == 280 && xrecord.Values.Count == 0 )
			{
				xrecord.DuplicateRecordCloningFlag = (DuplicateRecordCloningFlag)(byte)tagReader.Value;
				AdvanceToken();
				continue;
			}
			DxfXRecordValue value;
			// The value type is looked up from the group code. A point is read as a single value,
			// and handle-type groups are deferred; all other types are stored as read.
			switch ( DxfGroupCodeTable.GetValueType( code ) )
			{
				case GroupValueType.Point3D:
					value = new DxfXRecordValue( (short)code, ReadPoint3D() );
					break;
				case GroupValueType.Handle:
				case GroupValueType.ObjectId:
				case GroupValueType.HardPointer:
				case GroupValueType.SoftPointer:
				case GroupValueType.HardOwner:
				case GroupValueType.SoftOwner:
				{
					// The entry starts with a null value. The callback captures this entry so that
					// the resolved object is written into it once the handle is resolved.
					DxfXRecordValue referenceValue = value = new DxfXRecordValue( (short)code, null );
					documentBuilder.AddReferenceResolution( (ulong)tagReader.Value, reference => referenceValue.Value = reference.Value );
					break;
				}
				default:
					value = new DxfXRecordValue( (short)code, tagReader.Value );
					break;
			}
			// Values are kept in file order, each tagged with its group code.
			xrecord.Values.Add( value );
			AdvanceToken();
		}
	}
}
}

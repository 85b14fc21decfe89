using System;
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
// Moves onto the first pair after the section header, so the loop starts on an object's type name
// or on the end of the section.
this.ReadToNextSectionOrCodePair();
// The loop ends on the end-of-section pair or on the sentinel. The sentinel stop means a file cut
// off before its end-of-section marker still ends the loop instead of reading on.
while (this.tagReader != CommonGroupValues.ZeroCodeValue02 && this.tagReader != GroupValue.Sentinel)
{
// Only a group code 0 starts an object. Any other pair found here belongs to no recognised object
// and is stepped over by the else branch.
if (this.tagReader.GroupCode == 0)
{
// The value of a code 0 pair is cast to a string, which is taken as the object's type name. A null
// value falls through to the skip path below.
string dxfObjectName = (string)this.tagReader.Value;
DxfObject dxfObject = null;
if (dxfObjectName != null)
{
// Names are sorted by length first and then by one character, so each name is compared in full
// against only a few candidates. The full string comparison is what decides the match; the
// character index only has to lie inside that length and tell the candidates of that group apart.
// For example, "SCALE" has length 5 and first letter 'S', so it is compared only with "SCALE".
// Indexing cannot go out of range because every case fixes the length. When adding a name, put it
// under its own length and pick an index where it differs from the other names in that group.
switch (dxfObjectName.Length)
{
case 3:
if (dxfObjectName == "SUN")
{
// ReadHandledObject is a generic path used for the types that need no extra setup or registration.
// The branches that build an object by hand are the ones that call a dedicated reader or add the
// object to a collection.
dxfObject = this.ReadHandledObject<DxfSun>();
}
break;
case 5:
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
// Layouts are registered on the document builder, not on the model, unlike colours and images,
// which are added to the model directly.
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
// Each colour object is added to the model's colour list as soon as it has been read, before its
// class is set below.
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
// The image definition takes the model in its constructor, unlike the other objects here, which
// are built without arguments. It is read first and then added to the model's image list.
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
// Only the first dictionary read becomes the model's root. Dictionaries that come later are read
// and kept as objects but never replace the root, so the order of objects in the file matters.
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
// The table style is created with a null name and false, and its contents are then filled from the
// file by ReadTableStyle.
DxfTableStyle dxfTableStyle = new DxfTableStyle((string)null, false);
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
this.ReadBlockXYGrip(dxfBlockXYGrip);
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
this.ReadBlockFlipGrip(dxfBlockFlipGrip);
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
this.ReadBlockPolarGrip(dxfBlockPolarGrip);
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
// As with the root dictionary, the first placeholder read wins, and later ones do not overwrite
// it.
if (this.model.PlaceHolder == null)
this.model.PlaceHolder = dxfPlaceHolder;
}
break;
case 'I':
if (dxfObjectName == StringLookup.GetString(89231))
{
DxfBlockFlipAction dxfBlockFlipAction;
dxfObject = dxfBlockFlipAction = new DxfBlockFlipAction();
this.ReadBlockFlipAction(dxfBlockFlipAction);
}
break;
case 'N':
if (dxfObjectName == StringLookup.GetString(89322))
{
DxfBlockLinearGrip dxfBlockLinearGrip;
dxfObject = dxfBlockLinearGrip = new DxfBlockLinearGrip();
this.ReadBlockLinearGrip(dxfBlockLinearGrip);
}
break;
case 'O':
if (dxfObjectName == StringLookup.GetString(89247))
{
DxfBlockLookupGrip dxfBlockLookupGrip;
dxfObject = dxfBlockLookupGrip = new DxfBlockLookupGrip();
this.ReadBlockLookupGrip(dxfBlockLookupGrip);
}
break;
case 'V':
if (dxfObjectName == StringLookup.GetString(89215))
{
DxfBlockMoveAction dxfBlockMoveAction;
dxfObject = dxfBlockMoveAction = new DxfBlockMoveAction();
this.ReadBlockMoveAction(dxfBlockMoveAction);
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
switch (dxfObjectName[5])
{
case 'A':
if (dxfObjectName == "BLOCKARRAYACTION")
{
DxfBlockArrayAction dxfBlockArrayAction;
dxfObject = dxfBlockArrayAction = new DxfBlockArrayAction();
this.ReadBlockArrayAction(dxfBlockArrayAction);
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
this.ReadBlockScaleAction(dxfBlockScaleAction);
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
this.ReadBlockXYParameter(dxfBlockXYParameter);
}
break;
}
break;
case 17:
switch (dxfObjectName[10])
{
case 'E':
if (dxfObjectName == "BLOCKROTATEACTION")
{
DxfBlockRotateAction dxfBlockRotateAction;
dxfObject = dxfBlockRotateAction = new DxfBlockRotateAction();
this.ReadBlockRotateAction(dxfBlockRotateAction);
}
break;
case 'I':
if (dxfObjectName == StringLookup.GetString(89580))
{
DxfBlockRotationGrip dxfBlockRotationGrip;
dxfObject = dxfBlockRotationGrip = new DxfBlockRotationGrip();
this.ReadBlockRotationGrip(dxfBlockRotationGrip);
}
break;
case 'P':
if (dxfObjectName == "BLOCKLOOKUPACTION")
{
DxfBlockLookupAction dxfBlockLookupAction;
dxfObject = dxfBlockLookupAction = new DxfBlockLookupAction();
this.ReadBlockLookupAction(dxfBlockLookupAction);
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
this.ReadBlockAlignmentGrip(dxfBlockAlignmentGrip);
}
break;
case 'F':
if (dxfObjectName == "BLOCKFLIPPARAMETER")
{
DxfBlockFlipParameter dxfBlockFlipParameter;
dxfObject = dxfBlockFlipParameter = new DxfBlockFlipParameter();
this.ReadBlockFlipParameter(dxfBlockFlipParameter);
}
break;
case 'S':
if (dxfObjectName == "BLOCKSTRETCHACTION")
{
DxfBlockStretchAction dxfBlockStretchAction;
dxfObject = dxfBlockStretchAction = new DxfBlockStretchAction();
this.ReadBlockStretchAction(dxfBlockStretchAction);
}
break;
case 'U':
if (dxfObjectName == "BLOCKUSERPARAMETER")
{
DxfBlockUserParameter dxfBlockUserParameter;
dxfObject = dxfBlockUserParameter = new DxfBlockUserParameter();
this.ReadBlockUserParameter(dxfBlockUserParameter);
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
this.ReadBlockPointParameter(dxfBlockPointParameter);
}
break;
case 'L':
if (dxfObjectName == "BLOCKPOLARPARAMETER")
{
DxfBlockPolarParameter dxfBlockPolarParameter;
dxfObject = dxfBlockPolarParameter = new DxfBlockPolarParameter();
this.ReadBlockPolarParameter(dxfBlockPolarParameter);
}
break;
case 'S':
if (dxfObjectName == "BLOCKVISIBILITYGRIP")
{
DxfBlockVisibilityGrip dxfBlockVisibilityGrip;
dxfObject = dxfBlockVisibilityGrip = new DxfBlockVisibilityGrip();
this.ReadBlockVisibilityGrip(dxfBlockVisibilityGrip);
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
this.ReadBlockLinearParameter(dxfBlockLinearParameter);
}
break;
case 'O':
if (dxfObjectName == StringLookup.GetString(89060))
{
DxfBlockLookUpParameter dxfBlockLookUpParameter;
dxfObject = dxfBlockLookUpParameter = new DxfBlockLookUpParameter();
this.ReadBlockLookUpParameter(dxfBlockLookUpParameter);
}
break;
case 'R':
if (dxfObjectName == StringLookup.GetString(89055))
{
DxfBlockPropertiesTable dxfBlockPropertiesTable;
dxfObject = dxfBlockPropertiesTable = new DxfBlockPropertiesTable();
this.ReadBlockPropertiesTable(dxfBlockPropertiesTable);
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
this.ReadBlockRotationParameter(dxfBlockRotationParameter);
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
this.ReadBlockAlignmentParameter(dxfBlockAlignmentParameter);
}
break;
case 'B':
if (dxfObjectName == "BLOCKBASEPOINTPARAMETER")
{
DxfBlockBasePointParameter dxfBlockBasePointParameter;
dxfObject = dxfBlockBasePointParameter = new DxfBlockBasePointParameter();
this.ReadBlockBasePointParameter(dxfBlockBasePointParameter);
}
break;
case 'P':
if (dxfObjectName == "BLOCKPOLARSTRETCHACTION")
{
DxfBlockPolarStretchAction dxfBlockPolarStretchAction;
dxfObject = dxfBlockPolarStretchAction = new DxfBlockPolarStretchAction();
this.ReadBlockPolarStretchAction(dxfBlockPolarStretchAction);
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
this.ReadBlockPropertiesTableGrip(dxfBlockPropertiesTableGrip);
}
break;
case 'V':
if (dxfObjectName == "BLOCKVISIBILITYPARAMETER")
{
DxfBlockVisibilityParameter dxfBlockVisibilityParameter;
dxfObject = dxfBlockVisibilityParameter = new DxfBlockVisibilityParameter();
this.ReadBlockVisibilityParameter(dxfBlockVisibilityParameter);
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
this.ReadBlockGripExpression(dxfBlockGripExpression);
}
break;
}
break;
case 29:
if (dxfObjectName == StringLookup.GetString(88931))
{
DxfBlockRepresentationData dxfBlockRepresentationData;
dxfObject = dxfBlockRepresentationData = new DxfBlockRepresentationData();
this.ReadBlockRepresentationData(dxfBlockRepresentationData);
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
this.ReadBlockPurgePreventer(dxfBlockPurgePreventer);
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
// Names that match no case, and a null name, leave the object null. The reader moves past the
// current pair and then skips to the next group code 0, so the next pass starts on the following
// object's type name. The continue also skips the class lookup below, so skipped objects never get
// a Class.
if (dxfObject == null)
{
this.ReadToNextSectionOrCodePair();
this.SkipUntilCode(0);
continue;
}
// This is reached only for recognised objects. The class entry is looked up by the same type name
// that was read from the file.
dxfObject.Class = this.model.Classes.GetClassWithDxfName(dxfObjectName);
}
else
this.ReadToNextSectionOrCodePair();
}
}
}
}

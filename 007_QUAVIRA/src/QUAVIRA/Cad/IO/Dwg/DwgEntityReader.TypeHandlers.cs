/*
 * Builds two tables that map numbers to reader delegates, one keyed by fixed object type numbers
 * and one keyed by the class numbers of the model's declared classes. The fixed table is filled
 * first from a hard-coded list, and a few of its entries depend on whether the context reports
 * version 15 or later. The model's class list is then walked, and each class's C++ class name is
 * compared against a long chain of strings fetched from StringLookup. The first matching branch
 * gives that class its reader; a class with no match can still get one from its item class id. The
 * context's version flag, the model's class list and the reader config must all be set before
 * RegisterObjectReaders runs, because it reads all three.
 */
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Objects.Annotations;
using QUAVIRA.Cad.Model.Objects.DynamicBlock;

namespace QUAVIRA.Cad.IO.Dwg
{
	internal partial class DwgEntityReader
	{
		/// <summary>
		/// Fills fixedTypeHandlers and then customTypeHandlers, and only ever adds to them, so
		/// entries already present before the call stay in place. Every value added is an
		/// ObjectReader that wraps a method of this class: a dedicated Read or Create method, or
		/// the generic ReadObject&lt;T&gt; closed over a model type. Because every delegate is
		/// built through the same ObjectReader type, all of these targets share one signature, so
		/// the tables can hold them side by side.
		/// </summary>
		private void RegisterObjectReaders()
		{
			// The fixed keys are not contiguous: 9, 43, 54, 55, 58, 59, 75, 76 and 81 get no
			// entry, and nothing lies between 82 and 498. An object whose type number falls in one
			// of those gaps finds no handler in this table.
			this.fixedTypeHandlers.Add(1, new ObjectReader(this.ReadText));
			this.fixedTypeHandlers.Add(2, new ObjectReader(this.ReadAttribute));
			this.fixedTypeHandlers.Add(3, new ObjectReader(this.ReadAttributeDefinition));
			this.fixedTypeHandlers.Add(4, new ObjectReader(this.ReadBlockBegin));
			this.fixedTypeHandlers.Add(5, new ObjectReader(this.ReadBlockEnd));
			this.fixedTypeHandlers.Add(6, new ObjectReader(this.ReadSequenceEnd));
			this.fixedTypeHandlers.Add(7, new ObjectReader(this.ReadInsert));
			this.fixedTypeHandlers.Add(8, new ObjectReader(this.ReadMInsert));
			this.fixedTypeHandlers.Add(10, new ObjectReader(this.ReadVertex2D));
			this.fixedTypeHandlers.Add(11, new ObjectReader(this.ReadVertex3D));
			// Types 11, 12 and 13 all map to ReadVertex3D, so this table does not tell them apart
			// and that one reader receives each of them.
			this.fixedTypeHandlers.Add(12, new ObjectReader(this.ReadVertex3D));
			this.fixedTypeHandlers.Add(13, new ObjectReader(this.ReadVertex3D));
			this.fixedTypeHandlers.Add(14, new ObjectReader(this.ReadMeshFace));
			this.fixedTypeHandlers.Add(15, new ObjectReader(this.ReadPolyline2D));
			this.fixedTypeHandlers.Add(16, new ObjectReader(this.ReadPolyline3D));
			this.fixedTypeHandlers.Add(17, new ObjectReader(this.ReadArc));
			this.fixedTypeHandlers.Add(18, new ObjectReader(this.ReadCircle));
			this.fixedTypeHandlers.Add(19, new ObjectReader(this.ReadLine));
			this.fixedTypeHandlers.Add(20, new ObjectReader(this.ReadOrdinateDimension));
			this.fixedTypeHandlers.Add(21, new ObjectReader(this.ReadLinearDimension));
			this.fixedTypeHandlers.Add(22, new ObjectReader(this.ReadAlignedDimension));
			this.fixedTypeHandlers.Add(23, new ObjectReader(this.ReadAngular3PointDimension));
			this.fixedTypeHandlers.Add(24, new ObjectReader(this.ReadAngular4PointDimension));
			this.fixedTypeHandlers.Add(25, new ObjectReader(this.ReadRadialDimension));
			this.fixedTypeHandlers.Add(26, new ObjectReader(this.ReadDiametricDimension));
			this.fixedTypeHandlers.Add(27, new ObjectReader(this.ReadPoint));
			this.fixedTypeHandlers.Add(28, new ObjectReader(this.Read3DFace));
			this.fixedTypeHandlers.Add(29, new ObjectReader(this.ReadPolyfaceMesh));
			this.fixedTypeHandlers.Add(30, new ObjectReader(this.ReadPolygonMesh));
			this.fixedTypeHandlers.Add(31, new ObjectReader(this.ReadSolid));
			// Types 31 and 32 likewise both map to ReadSolid.
			this.fixedTypeHandlers.Add(32, new ObjectReader(this.ReadSolid));
			this.fixedTypeHandlers.Add(33, new ObjectReader(this.ReadShape));
			// Type 34 goes to ReadViewport2 while type 65 goes to ReadViewport; these are separate
			// methods, so a change to one does not reach the other.
			this.fixedTypeHandlers.Add(34, new ObjectReader(this.ReadViewport2));
			this.fixedTypeHandlers.Add(35, new ObjectReader(this.ReadEllipse));
			// ReadObject<T> is the generic reader, closed here over DxfSpline. The same generic
			// method also serves types 77, 498 and 499 and many of the class-name branches below,
			// in each case for the model type given as T.
			this.fixedTypeHandlers.Add(36, new ObjectReader(this.ReadObject<DxfSpline>));
			this.fixedTypeHandlers.Add(37, new ObjectReader(this.ReadRegion));
			this.fixedTypeHandlers.Add(38, new ObjectReader(this.Read3DSolid));
			this.fixedTypeHandlers.Add(39, new ObjectReader(this.ReadBody));
			this.fixedTypeHandlers.Add(40, new ObjectReader(this.ReadRay));
			this.fixedTypeHandlers.Add(41, new ObjectReader(this.ReadXLine));
			// Type 42 uses ReadDictionary2 and type 48 uses ReadDictionary; these are two distinct
			// readers, not two keys for one reader.
			this.fixedTypeHandlers.Add(42, new ObjectReader(this.ReadDictionary2));
			this.fixedTypeHandlers.Add(44, new ObjectReader(this.ReadMText));
			this.fixedTypeHandlers.Add(45, new ObjectReader(this.ReadLeader));
			this.fixedTypeHandlers.Add(46, new ObjectReader(this.ReadTolerance));
			this.fixedTypeHandlers.Add(47, new ObjectReader(this.ReadMLine));
			this.fixedTypeHandlers.Add(48, new ObjectReader(this.ReadDictionary));
			this.fixedTypeHandlers.Add(49, new ObjectReader(this.ReadBlockRecord));
			this.fixedTypeHandlers.Add(50, new ObjectReader(this.ReadLayerTable));
			this.fixedTypeHandlers.Add(51, new ObjectReader(this.ReadLayer));
			this.fixedTypeHandlers.Add(52, new ObjectReader(this.ReadHandleListObject));
			this.fixedTypeHandlers.Add(53, new ObjectReader(this.ReadTextStyle));
			this.fixedTypeHandlers.Add(56, new ObjectReader(this.ReadLineTypeTable));
			this.fixedTypeHandlers.Add(57, new ObjectReader(this.ReadLineType));
			this.fixedTypeHandlers.Add(60, new ObjectReader(this.ReadViewTable));
			this.fixedTypeHandlers.Add(61, new ObjectReader(this.ReadView));
			this.fixedTypeHandlers.Add(62, new ObjectReader(this.ReadUcsTable));
			this.fixedTypeHandlers.Add(63, new ObjectReader(this.ReadUcs));
			this.fixedTypeHandlers.Add(64, new ObjectReader(this.ReadCollectionTable));
			this.fixedTypeHandlers.Add(65, new ObjectReader(this.ReadViewport));
			this.fixedTypeHandlers.Add(66, new ObjectReader(this.ReadAppIdTable));
			this.fixedTypeHandlers.Add(67, new ObjectReader(this.ReadAppId));
			this.fixedTypeHandlers.Add(68, new ObjectReader(this.ReadDimensionStyleTable));
			this.fixedTypeHandlers.Add(69, new ObjectReader(this.ReadDimensionStyle));
			this.fixedTypeHandlers.Add(70, new ObjectReader(this.ReadViewportTable));
			this.fixedTypeHandlers.Add(71, new ObjectReader(this.ReadViewportHeader));
			this.fixedTypeHandlers.Add(72, new ObjectReader(this.ReadGroup));
			this.fixedTypeHandlers.Add(73, new ObjectReader(this.ReadMLineStyle));
			this.fixedTypeHandlers.Add(74, new ObjectReader(this.ReadOleFrame));
			// Type 77 uses the generic reader for DxfLwPolyline, and one class-name branch below
			// registers that same generic reader. A lightweight polyline can therefore reach it
			// either through this fixed number or through a class number.
			this.fixedTypeHandlers.Add(77, new ObjectReader(this.ReadObject<DxfLwPolyline>));
			// ReadHatch is registered here for type 78 and again in the class-name chain, so the
			// same method serves both routes.
			this.fixedTypeHandlers.Add(78, new ObjectReader(this.ReadHatch));
			// The XRecord reader for type 79 is registered only from version 15 on. In
			// earlier versions type 79 has no fixed handler, and an XRecord is only reached through the
			// class-name match further down.
			if (this.context.IsVersion15OrLater)
			{
				this.fixedTypeHandlers.Add(79, new ObjectReader(this.ReadXRecord));
			}
			// Types 80 and 82 are fixed from version 15 on too. Before, the
			// class-name branches for ReadPlaceHolder and ReadLayout below are the only path to
			// those readers.
			if (this.context.IsVersion15OrLater)
			{
				this.fixedTypeHandlers.Add(80, new ObjectReader(this.ReadPlaceHolder));
				this.fixedTypeHandlers.Add(82, new ObjectReader(this.ReadLayout));
			}
			// Types 498 and 499 are registered with no version check, as generic reads of
			// DxfProxyEntity and DxfProxyObject. The same two numbers reappear below as
			// ItemClassId values, where they choose ReadUnknownEntity or ReadProxyObject for a
			// class with an unmatched name instead.
			this.fixedTypeHandlers.Add(498, new ObjectReader(this.ReadObject<DxfProxyEntity>));
			this.fixedTypeHandlers.Add(499, new ObjectReader(this.ReadObject<DxfProxyObject>));
			// Classes are visited in the order the model's class list yields them, and each class
			// gets at most one reader. A class either produces a single Add into
			// customTypeHandlers or produces nothing at all.
			foreach (DxfClass dxfClass in this.context.Model.Classes)
			{
				// The reader starts out null and stays null when the class has no C++ name or its
				// name matches no branch. In that case control falls through to the item-class-id
				// fallback further down.
				ObjectReader reader = null;
				string cplusPlusClassName = dxfClass.CPlusPlusClassName;
				// A null name skips the whole comparison chain at once. A non-null name that
				// matches no branch runs through every comparison before leaving reader null.
				if (cplusPlusClassName != null)
				{
					// Each branch compares the class name with == against a string fetched from
					// StringLookup.GetString; in C# this is an ordinal, case-sensitive comparison.
					// Each branch fetches its string anew, so a name that matches nothing costs
					// one lookup for every branch in the chain. As an else-if chain, only the
					// first equal string is used, and later branches are never tested once one has
					// matched. Several targets here also sit in the fixed table: ReadHatch,
					// ReadLayout, ReadPlaceHolder, ReadXRecord, and the generic reads of
					// DxfLwPolyline and DxfProxyObject.
					if (cplusPlusClassName == StringLookup.GetString(79345))
						reader = new ObjectReader(this.ReadObject<DxfDimensionObjectContextData.Aligned>);
					else if (cplusPlusClassName == StringLookup.GetString(79309))
						reader = new ObjectReader(this.ReadObject<DxfDimensionObjectContextData.Angular>);
					else if (cplusPlusClassName == StringLookup.GetString(79228))
						reader = new ObjectReader(this.ReadArcDimension);
					else if (cplusPlusClassName == StringLookup.GetString(79446))
						reader = new ObjectReader(this.ReadObject<DxfBlockLinearConstraintParameter>);
					else if (cplusPlusClassName == StringLookup.GetString(79787))
						reader = new ObjectReader(this.ReadObject<DxfBlockHorizontalConstraintParameter>);
					else if (cplusPlusClassName == StringLookup.GetString(79688))
						reader = new ObjectReader(this.ReadObject<DxfBlockVerticalConstraintParameter>);
					else if (cplusPlusClassName == StringLookup.GetString(76004))
						reader = new ObjectReader(this.ReadObject<DxfBlockAlignedConstraintParameter>);
					else if (cplusPlusClassName == StringLookup.GetString(75958))
						reader = new ObjectReader(this.ReadObject<DxfBlockAngularConstraintParameter>);
					else if (cplusPlusClassName == StringLookup.GetString(79255))
						reader = new ObjectReader(this.ReadObject<DxfBlockDiametricConstraintParameter>);
					else if (cplusPlusClassName == StringLookup.GetString(79416))
						reader = new ObjectReader(this.ReadObject<DxfBlockRadialConstraintParameter>);
					else if (cplusPlusClassName == StringLookup.GetString(75856))
						reader = new ObjectReader(this.CreateRepresentationData);
					else if (cplusPlusClassName == StringLookup.GetString(76180))
						reader = new ObjectReader(this.CreatePurgePreventer);
					else if (cplusPlusClassName == StringLookup.GetString(76149))
						reader = new ObjectReader(this.CreatePointParameter);
					else if (cplusPlusClassName == StringLookup.GetString(76093))
						reader = new ObjectReader(this.CreateLookUpParameter);
					else if (cplusPlusClassName == StringLookup.GetString(76464))
						reader = new ObjectReader(this.CreateVisibilityParameter);
					else if (cplusPlusClassName == StringLookup.GetString(76052))
						reader = new ObjectReader(this.CreatePropertiesTable);
					else if (cplusPlusClassName == StringLookup.GetString(75828))
						reader = new ObjectReader(this.CreateAlignmentParameter);
					else if (cplusPlusClassName == StringLookup.GetString(76295))
						reader = new ObjectReader(this.CreateRotationParameter);
					else if (cplusPlusClassName == StringLookup.GetString(76043))
						reader = new ObjectReader(this.CreateLinearParameter);
					else if (cplusPlusClassName == StringLookup.GetString(76749))
						reader = new ObjectReader(this.CreateXYParameter);
					else if (cplusPlusClassName == StringLookup.GetString(76141))
						reader = new ObjectReader(this.CreatePolarParameter);
					else if (cplusPlusClassName == StringLookup.GetString(77043))
						reader = new ObjectReader(this.CreateFlipParameter);
					else if (cplusPlusClassName == StringLookup.GetString(75805))
						reader = new ObjectReader(this.CreateBasePointParameter);
					else if (cplusPlusClassName == StringLookup.GetString(76930))
						reader = new ObjectReader(this.CreateUserParameter);
					else if (cplusPlusClassName == StringLookup.GetString(77196))
						reader = new ObjectReader(this.CreateRotateAction);
					else if (cplusPlusClassName == StringLookup.GetString(77144))
						reader = new ObjectReader(this.CreateLookupAction);
					else if (cplusPlusClassName == StringLookup.GetString(76728))
						reader = new ObjectReader(this.CreateArrayAction);
					else if (cplusPlusClassName == StringLookup.GetString(76923))
						reader = new ObjectReader(this.CreateStretchAction);
					else if (cplusPlusClassName == StringLookup.GetString(76273))
						reader = new ObjectReader(this.CreatePolarStretchAction);
					else if (cplusPlusClassName == StringLookup.GetString(77554))
						reader = new ObjectReader(this.CreateMoveAction);
					else if (cplusPlusClassName == StringLookup.GetString(77462))
						reader = new ObjectReader(this.CreateFlipAction);
					else if (cplusPlusClassName == StringLookup.GetString(76677))
						reader = new ObjectReader(this.CreateScaleAction);
					else if (cplusPlusClassName == StringLookup.GetString(76884))
						reader = new ObjectReader(this.CreateAlignmentGrip);
					else if (cplusPlusClassName == StringLookup.GetString(73868))
						reader = new ObjectReader(this.CreateFlipGrip);
					else if (cplusPlusClassName == StringLookup.GetString(77428))
						reader = new ObjectReader(this.CreateLinearGrip);
					else if (cplusPlusClassName == StringLookup.GetString(77354))
						reader = new ObjectReader(this.CreateLookupGrip);
					else if (cplusPlusClassName == StringLookup.GetString(74422))
						reader = new ObjectReader(this.CreatePolarGrip);
					else if (cplusPlusClassName == StringLookup.GetString(76427))
						reader = new ObjectReader(this.CreatePropertiesTableGrip);
					else if (cplusPlusClassName == StringLookup.GetString(77080))
						reader = new ObjectReader(this.CreateRotationGrip);
					else if (cplusPlusClassName == StringLookup.GetString(76101))
						reader = new ObjectReader(this.CreateVisibilityGrip);
					else if (cplusPlusClassName == StringLookup.GetString(74362))
						reader = new ObjectReader(this.CreateXYGrip);
					else if (cplusPlusClassName == StringLookup.GetString(73850))
						reader = new ObjectReader(this.CreateGripExpression);
					else if (cplusPlusClassName == StringLookup.GetString(76252))
						reader = new ObjectReader(this.ReadObject<DxfBlockReferenceObjectContextData>);
					else if (cplusPlusClassName == StringLookup.GetString(79152))
						reader = new ObjectReader(this.ReadCellStyleMap);
					else if (cplusPlusClassName == StringLookup.GetString(74282))
						reader = new ObjectReader(this.ReadColor);
					else if (cplusPlusClassName == StringLookup.GetString(74580))
						reader = new ObjectReader(this.ReadObject<DxfDataTable>);
					else if (cplusPlusClassName == StringLookup.GetString(73762))
						reader = new ObjectReader(this.ReadObject<DxfUnderlayDefinition.Dgn>);
					else if (cplusPlusClassName == StringLookup.GetString(79151))
						reader = new ObjectReader(this.ReadObject<DxfUnderlayReference.Dgn>);
					else if (cplusPlusClassName == StringLookup.GetString(74983))
						reader = new ObjectReader(this.ReadObject<DxfDimensionObjectContextData.Diametric>);
					else if (cplusPlusClassName == StringLookup.GetString(74065))
						reader = new ObjectReader(this.ReadDictionaryVariable);
					else if (cplusPlusClassName == StringLookup.GetString(74959))
						reader = new ObjectReader(this.ReadDictionaryWithDefault);
					else if (cplusPlusClassName == StringLookup.GetString(74839))
						reader = new ObjectReader(this.ReadObject<DxfDimensionAssociation>);
					else if (cplusPlusClassName == StringLookup.GetString(74115))
						reader = new ObjectReader(this.ReadObject<DxfUnderlayDefinition.Dwf>);
					else if (cplusPlusClassName == StringLookup.GetString(79134))
						reader = new ObjectReader(this.ReadObject<DxfUnderlayReference.Dwf>);
					else if (cplusPlusClassName == StringLookup.GetString(74566))
						reader = new ObjectReader(this.ReadEvalGraph);
					else if (cplusPlusClassName == StringLookup.GetString(77681))
						reader = new ObjectReader(this.ReadObject<DxfSurface.Extruded>);
					else if (cplusPlusClassName == StringLookup.GetString(74917))
						reader = new ObjectReader(this.CreateProxyNode);
					else if (cplusPlusClassName == StringLookup.GetString(76514))
						reader = new ObjectReader(this.ReadObject<DxfToleranceObjectContextData>);
					else if (cplusPlusClassName == StringLookup.GetString(74741))
						reader = new ObjectReader(this.ReadField);
					else if (cplusPlusClassName == StringLookup.GetString(74997))
						reader = new ObjectReader(this.ReadFieldList);
					else if (cplusPlusClassName == StringLookup.GetString(77247))
						reader = new ObjectReader(this.ReadFormattedTableData);
					else if (cplusPlusClassName == StringLookup.GetString(74763))
						reader = new ObjectReader(this.ReadObject<DxfGeoData>);
					else if (cplusPlusClassName == StringLookup.GetString(74686))
						reader = new ObjectReader(this.ReadHatch);
					else if (cplusPlusClassName == StringLookup.GetString(76505))
						reader = new ObjectReader(this.ReadObject<DxfHatchViewContextData>);
					else if (cplusPlusClassName == StringLookup.GetString(74907))
						reader = new ObjectReader(this.ReadObject<DxfHatchScaleContextData>);
					else if (cplusPlusClassName == StringLookup.GetString(74660))
						reader = new ObjectReader(this.ReadObject<DxfHelix>);
					else if (cplusPlusClassName == StringLookup.GetString(74842))
						reader = new ObjectReader(this.ReadIdBuffer);
					else if (cplusPlusClassName == StringLookup.GetString(76208))
						reader = new ObjectReader(this.ReadObject<DxfLeaderObjectContextData>);
					else if (cplusPlusClassName == StringLookup.GetString(74610))
						reader = new ObjectReader(this.ReadObject<DxfLight>);
					else if (cplusPlusClassName == StringLookup.GetString(75039))
						reader = new ObjectReader(this.ReadLayout);
					else if (cplusPlusClassName == StringLookup.GetString(75012))
						reader = new ObjectReader(this.ReadLinkedData);
					else if (cplusPlusClassName == StringLookup.GetString(77677))
						reader = new ObjectReader(this.ReadLinkedTableData);
					else if (cplusPlusClassName == StringLookup.GetString(74063))
						reader = new ObjectReader(this.ReadObject<DxfSurface.Lofted>);
					else if (cplusPlusClassName == StringLookup.GetString(74829))
						reader = new ObjectReader(this.ReadObject<DxfLwPolyline>);
					else if (cplusPlusClassName == StringLookup.GetString(74800))
						reader = new ObjectReader(this.ReadObject<DxfMaterial>);
					else if (cplusPlusClassName == StringLookup.GetString(74778))
						reader = new ObjectReader(this.ReadObject<DxfMesh>);
					else if (cplusPlusClassName == StringLookup.GetString(75260))
						reader = new ObjectReader(this.ReadMLeader);
					else if (cplusPlusClassName == StringLookup.GetString(79612))
						reader = new ObjectReader(this.ReadObject<DxfMLeaderStyle>);
					else if (cplusPlusClassName == StringLookup.GetString(76378))
						reader = new ObjectReader(this.ReadObject<DxfMLeaderObjectContextData>);
					else if (cplusPlusClassName == StringLookup.GetString(75917))
						reader = new ObjectReader(this.ReadObject<DxfAttributeObjectContextData>);
					else if (cplusPlusClassName == StringLookup.GetString(76771))
						reader = new ObjectReader(this.ReadObject<DxfMTextObjectContextData>);
					else if (cplusPlusClassName == StringLookup.GetString(79738))
						reader = new ObjectReader(this.ReadObject<DxfDimensionObjectContextData.Ordinate>);
					else if (cplusPlusClassName == StringLookup.GetString(74083))
						reader = new ObjectReader(this.ReadObject<DxfUnderlayDefinition.Pdf>);
					else if (cplusPlusClassName == StringLookup.GetString(79574))
						reader = new ObjectReader(this.ReadObject<DxfUnderlayReference.Pdf>);
					else if (cplusPlusClassName == StringLookup.GetString(74346))
						reader = new ObjectReader(this.ReadPlaceHolder);
					else if (cplusPlusClassName == StringLookup.GetString(79530))
						reader = new ObjectReader(this.ReadObject<DxfSurface.Plane>);
					else if (cplusPlusClassName == StringLookup.GetString(79513))
						reader = new ObjectReader(this.ReadPlotSettings);
					else if (cplusPlusClassName == StringLookup.GetString(74330))
						reader = new ObjectReader(this.ReadObject<DxfProxyObject>);
					else if (cplusPlusClassName == StringLookup.GetString(79635))
						reader = new ObjectReader(this.ReadObject<DxfDimensionObjectContextData.Radial>);
					else if (cplusPlusClassName == StringLookup.GetString(77596))
						reader = new ObjectReader(this.ReadObject<DxfRasterVariables>);
					else if (cplusPlusClassName == StringLookup.GetString(73892))
						reader = new ObjectReader(this.ReadObject<DxfSurface.Revolved>);
					else if (cplusPlusClassName == StringLookup.GetString(74616))
						reader = new ObjectReader(this.ReadObject<DxfScale>);
					else if (cplusPlusClassName == StringLookup.GetString(75243))
						reader = new ObjectReader(this.ReadObject<DxfSection>);
					else if (cplusPlusClassName == StringLookup.GetString(74403))
						reader = new ObjectReader(this.ReadObject<DxfSectionManager>);
					else if (cplusPlusClassName == StringLookup.GetString(73872))
						reader = new ObjectReader(this.ReadObject<DxfSectionSettings>);
					else if (cplusPlusClassName == StringLookup.GetString(74045))
						reader = new ObjectReader(this.ReadSortEntsTable);
					else if (cplusPlusClassName == StringLookup.GetString(74485))
						reader = new ObjectReader(this.ReadSpatialFilter);
					else if (cplusPlusClassName == StringLookup.GetString(75482))
						reader = new ObjectReader(this.ReadObject<DxfSun>);
					else if (cplusPlusClassName == StringLookup.GetString(75059))
						reader = new ObjectReader(this.ReadObject<DxfSurface>);
					else if (cplusPlusClassName == StringLookup.GetString(79117))
						reader = new ObjectReader(this.ReadObject<DxfSurface.Swept>);
					else if (cplusPlusClassName == StringLookup.GetString(74606))
						reader = new ObjectReader(this.ReadTable);
					else if (cplusPlusClassName == StringLookup.GetString(75494))
						reader = new ObjectReader(this.ReadTableStyle);
					else if (cplusPlusClassName == StringLookup.GetString(74865))
						reader = new ObjectReader(this.ReadObject<DxfTextObjectContextData>);
					else if (cplusPlusClassName == StringLookup.GetString(74314))
						reader = new ObjectReader(this.ReadImage);
					else if (cplusPlusClassName == StringLookup.GetString(74384))
						reader = new ObjectReader(this.ReadImageDef);
					else if (cplusPlusClassName == StringLookup.GetString(79463))
						reader = new ObjectReader(this.ReadTableContent);
					else if (cplusPlusClassName == StringLookup.GetString(74456))
						reader = new ObjectReader(this.ReadTableGeometry);
					else if (cplusPlusClassName == StringLookup.GetString(74381))
						reader = new ObjectReader(this.ReadBlockReference);
					else if (cplusPlusClassName == StringLookup.GetString(74298))
						reader = new ObjectReader(this.ReadObject<DxfVisualStyle>);
					else if (cplusPlusClassName == StringLookup.GetString(75047))
						reader = new ObjectReader(this.ReadWipeout);
					else if (cplusPlusClassName == StringLookup.GetString(76565))
						reader = new ObjectReader(this.ReadObject<DxfWipeoutVariables>);
					else if (cplusPlusClassName == StringLookup.GetString(75051))
						reader = new ObjectReader(this.ReadXRecord);
				}
				// This fallback runs only when the name produced no reader. A match by name always
				// takes precedence over the item class id, even for a class whose id is 498 or
				// 499.
				if (reader == null)
				{
					// An unmatched class with item class id 498 always gets ReadUnknownEntity,
					// whatever the config says.
					if (dxfClass.ItemClassId == 498)
					{
						reader = new ObjectReader(this.ReadUnknownEntity);
					}
					else if (dxfClass.ItemClassId == 499 && this.config.ReadUnknownObjectHandling == ReadUnknownObjectHandling.ConvertToProxy)
					{
						// An unmatched class with item class id 499 gets ReadProxyObject only when
						// ReadUnknownObjectHandling is ConvertToProxy. Under any other setting it
						// keeps a null reader and is not registered, unlike the 498 case above,
						// which never checks the config. Any other unmatched item class id also
						// leaves the class without a reader.
						reader = new ObjectReader(this.ReadProxyObject);
					}
				}
				// Classes still holding a null reader are skipped. customTypeHandlers therefore
				// only has entries for classes that got a reader by name or by the fallback above.
				if (reader != null)
				{
					// The entry is keyed by the class's ClassNumber. The C++ name serves only to
					// choose the reader in the chain above and is not stored.
					this.customTypeHandlers.Add(dxfClass.ClassNumber, reader);
				}
			}
		}
	}
}

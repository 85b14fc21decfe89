/*
 * Dispatches over the concrete non-graphical object types without casts. Each visited class
 * overrides Accept with visitor.Visit(this), as DxfEvalGraph and DxfDynamicBlockProxyNode do.
 * Because `this` has the concrete class as its static type, the compiler binds that call to the
 * matching overload below. An implementer supplies one method per type and handles that type's
 * data there. The visitor holds no state of its own; whatever it gathers lives in the
 * implementation.
 */
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects.Annotations;
using QUAVIRA.Cad.Model.Objects.DynamicBlock;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// Visits the non-graphical objects (visitor pattern): <see cref="DxfObject.Accept"/> calls
	/// the overload for the object's own type.
	/// </summary>
	public interface IObjectVisitor
	{
		/// <summary>
		/// The overloads are kept in ordinal order of type name, uppercase before lowercase, so
		/// that DxfMLineStyle comes before DxfMaterial.
		/// </summary>
		void Visit( DxfAttributeObjectContextData obj );
		void Visit( DxfBlockAlignedConstraintParameter obj );
		void Visit( DxfBlockAlignmentGrip obj );
		void Visit( DxfBlockAlignmentParameter obj );
		void Visit( DxfBlockAngularConstraintParameter obj );
		void Visit( DxfBlockArrayAction obj );
		void Visit( DxfBlockBasePointParameter obj );
		void Visit( DxfBlockDiametricConstraintParameter obj );
		void Visit( DxfBlockFlipAction obj );
		void Visit( DxfBlockFlipGrip obj );
		void Visit( DxfBlockFlipParameter obj );
		void Visit( DxfBlockGripExpression obj );
		void Visit( DxfBlockHorizontalConstraintParameter obj );
		void Visit( DxfBlockLinearConstraintParameter obj );
		void Visit( DxfBlockLinearGrip obj );
		void Visit( DxfBlockLinearParameter obj );
		void Visit( DxfBlockLookUpParameter obj );
		void Visit( DxfBlockLookupAction obj );
		void Visit( DxfBlockLookupGrip obj );
		void Visit( DxfBlockMoveAction obj );
		void Visit( DxfBlockPointParameter obj );
		void Visit( DxfBlockPolarGrip obj );
		void Visit( DxfBlockPolarParameter obj );
		void Visit( DxfBlockPolarStretchAction obj );
		void Visit( DxfBlockPropertiesTable obj );
		void Visit( DxfBlockPropertiesTableGrip obj );
		void Visit( DxfBlockPurgePreventer obj );
		void Visit( DxfBlockRadialConstraintParameter obj );
		void Visit( DxfBlockReferenceObjectContextData obj );
		void Visit( DxfBlockRepresentationData obj );
		void Visit( DxfBlockRotateAction obj );
		void Visit( DxfBlockRotationGrip obj );
		void Visit( DxfBlockRotationParameter obj );
		void Visit( DxfBlockScaleAction obj );
		void Visit( DxfBlockStretchAction obj );
		void Visit( DxfBlockUserParameter obj );
		void Visit( DxfBlockVerticalConstraintParameter obj );
		void Visit( DxfBlockVisibilityGrip obj );
		void Visit( DxfBlockVisibilityParameter obj );
		void Visit( DxfBlockXYGrip obj );
		void Visit( DxfBlockXYParameter obj );
		void Visit( DxfCellStyleMap obj );
		void Visit( DxfColor obj );
		void Visit( DxfDataTable obj );
		void Visit( DxfDictionary obj );
		void Visit( DxfDictionaryVariable obj );
		void Visit( DxfDictionaryWithDefault obj );
		void Visit( DxfDimensionAssociation obj );
		/// <summary>
		/// Nested classes of DxfDimensionObjectContextData each get their own overload, so a
		/// visitor tells these variants apart by which method runs rather than by testing the type.
		/// </summary>
		void Visit( DxfDimensionObjectContextData.Aligned obj );
		void Visit( DxfDimensionObjectContextData.Angular obj );
		void Visit( DxfDimensionObjectContextData.Diametric obj );
		void Visit( DxfDimensionObjectContextData.Ordinate obj );
		void Visit( DxfDimensionObjectContextData.Radial obj );
		/// <summary>
		/// The abstract base DxfEvalGraphExpression has no overload here. Each concrete expression,
		/// such as this proxy node, is reached through its own overload.
		/// </summary>
		void Visit( DxfDynamicBlockProxyNode obj );
		/// <summary>
		/// DxfEvalGraph.Accept visits only the graph itself. A visitor that needs the node
		/// expressions must walk Nodes and call Accept on each Expression.
		/// </summary>
		void Visit( DxfEvalGraph obj );
		void Visit( DxfField obj );
		void Visit( DxfFieldList obj );
		void Visit( DxfFormattedTableData obj );
		void Visit( DxfGeoData obj );
		void Visit( DxfGroup obj );
		void Visit( DxfHatchScaleContextData obj );
		void Visit( DxfHatchViewContextData obj );
		void Visit( DxfIdBuffer obj );
		void Visit( DxfImageDef obj );
		void Visit( DxfLayout obj );
		void Visit( DxfLeaderObjectContextData obj );
		void Visit( DxfLinkedData obj );
		void Visit( DxfLinkedTableData obj );
		void Visit( DxfMLeaderAnnotationContext obj );
		void Visit( DxfMLeaderObjectContextData obj );
		void Visit( DxfMLeaderStyle obj );
		void Visit( DxfMLineStyle obj );
		void Visit( DxfMTextObjectContextData obj );
		void Visit( DxfMaterial obj );
		void Visit( DxfPlaceHolder obj );
		void Visit( DxfPlotSettings obj );
		void Visit( DxfProxyObject obj );
		void Visit( DxfRasterVariables obj );
		void Visit( DxfScale obj );
		void Visit( DxfSectionManager obj );
		void Visit( DxfSectionSettings obj );
		void Visit( DxfSortEntsTable obj );
		void Visit( DxfSpatialFilter obj );
		void Visit( DxfSun obj );
		void Visit( DxfTableContent obj );
		void Visit( DxfTableGeometry obj );
		void Visit( DxfTableStyle obj );
		void Visit( DxfTextObjectContextData obj );
		void Visit( DxfToleranceObjectContextData obj );
		/// <summary>
		/// Underlay definitions follow the same nested-variant pattern as the dimension context
		/// data above.
		/// </summary>
		void Visit( DxfUnderlayDefinition.Dgn obj );
		void Visit( DxfUnderlayDefinition.Dwf obj );
		void Visit( DxfUnderlayDefinition.Pdf obj );
		void Visit( DxfVisualStyle obj );
		void Visit( DxfWipeoutVariables obj );
		/// <summary>
		/// Adding an overload here makes every implementation fail to compile until it handles the
		/// new type. That is how a new object type is kept from being silently skipped; its class
		/// also needs an Accept override that calls visitor.Visit(this).
		/// </summary>
		void Visit( DxfXRecord obj );
	}
}

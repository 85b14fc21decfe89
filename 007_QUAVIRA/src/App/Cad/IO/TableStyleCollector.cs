/*
 * Gathers table style objects into a DxfModel while an object graph is walked through the
 * IObjectVisitor interface. The constructor binds the collector to one model, and the Visit
 * overload for DxfTableStyle adds the visited style to that model's TableStyles collection. Every
 * other Visit overload has an empty body, so visiting any other object type leaves the model
 * unchanged. Because results go straight into the bound model, whatever drives the visits decides
 * which styles end up there and in what order.
 */
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Objects.Annotations;
using QUAVIRA.Cad.Model.Objects.DynamicBlock;

namespace QUAVIRA.Cad.IO
{
    /// <summary>
    /// A visitor to the DXF model object graph. Remembers the table styles it visits in the model.
    /// </summary>
    internal class TableStyleCollector : IObjectVisitor
    {
        /// <summary>
        /// Target for collected styles. It is set once in the constructor and read only by the
        /// DxfTableStyle overload, so the collector writes into the same model for its whole life.
        /// </summary>
        private readonly DxfModel model;

        /// <summary>
        /// Instantiates a TableStyleCollector
        /// </summary>
        /// <param name="model">The model to remember entries in/for.</param>
        public TableStyleCollector(DxfModel model)
        {
            // No null check is made here. A null model is stored as is and fails with a
            // NullReferenceException only when a table style is visited, while visits of other
            // types still return normally.
            this.model = model;
        }

        #region IObjectVisitor Members

        /// <summary>
        /// Implementing the interface requires a body for each object type it declares. This and
        /// the other empty overloads return at once and let dynamic block parameters, actions and
        /// grips pass without touching the model.
        /// </summary>
        public void Visit(DxfBlockPolarParameter obj)
        {
        }

        public void Visit(DxfBlockFlipAction obj)
        {
        }

        public void Visit(DxfBlockLookupAction obj)
        {
        }

        public void Visit(DxfBlockMoveAction obj)
        {
        }

        public void Visit(DxfBlockStretchAction obj)
        {
        }

        public void Visit(DxfBlockPolarStretchAction obj)
        {
        }

        public void Visit(DxfBlockArrayAction obj)
        {
        }

        public void Visit(DxfBlockScaleAction obj)
        {
        }

        public void Visit(DxfBlockRotateAction obj)
        {
        }

        public void Visit(DxfBlockRotationParameter obj)
        {
        }

        public void Visit(DxfBlockXYParameter obj)
        {
        }

        public void Visit(DxfBlockLinearParameter obj)
        {
        }

        public void Visit(DxfBlockFlipParameter obj)
        {
        }

        public void Visit(DxfBlockAlignmentGrip obj)
        {
        }

        public void Visit(DxfBlockFlipGrip obj)
        {
        }

        public void Visit(DxfBlockRepresentationData obj)
        {
        }

        public void Visit(DxfBlockPurgePreventer obj)
        {
        }

        public void Visit(DxfBlockLinearGrip obj)
        {
        }

        public void Visit(DxfBlockLookupGrip obj)
        {
        }

        public void Visit(DxfBlockPolarGrip obj)
        {
        }

        public void Visit(DxfBlockPropertiesTableGrip obj)
        {
        }

        public void Visit(DxfBlockRotationGrip obj)
        {
        }

        public void Visit(DxfBlockVisibilityGrip obj)
        {
        }

        public void Visit(DxfBlockXYGrip obj)
        {
        }

        public void Visit(DxfBlockGripExpression obj)
        {
        }

        public void Visit(DxfDynamicBlockProxyNode obj)
        {
        }

        public void Visit(DxfBlockAlignmentParameter obj)
        {
        }

        public void Visit(DxfBlockBasePointParameter obj)
        {
        }

        public void Visit(DxfBlockLookUpParameter obj)
        {
        }

        public void Visit(DxfBlockVisibilityParameter obj)
        {
        }

        public void Visit(DxfBlockPropertiesTable obj)
        {
        }

        public void Visit(DxfEvalGraph obj)
        {
        }

        public void Visit(DxfBlockPointParameter obj)
        {
        }

        public void Visit(DxfBlockUserParameter obj)
        {
        }

        /// <summary>
        /// Data tables, dictionaries and records are skipped as well. This collector does not
        /// search their contents for nested table styles.
        /// </summary>
        public void Visit(DxfDataTable obj)
        {
        }

        public void Visit(DxfDictionary obj)
        {
        }

        public void Visit(DxfDictionaryWithDefault obj)
        {
        }

        public void Visit(DxfXRecord obj)
        {
        }

        public void Visit(DxfDictionaryVariable obj)
        {
        }

        public void Visit(DxfIdBuffer obj)
        {
        }

        public void Visit(DxfPlaceHolder obj)
        {
        }

        /// <summary>
        /// Cell style maps and table geometry are ignored even though they are listed next to the
        /// table style overload. Only the DxfTableStyle type itself is gathered.
        /// </summary>
        public void Visit(DxfCellStyleMap obj)
        {
        }

        public void Visit(DxfTableGeometry obj)
        {
        }

        /// <summary>
        /// This is the only overload with an effect. The model's TableStyles receives obj through
        /// Add, in the order the styles are visited.
        /// </summary>
        public void Visit(DxfTableStyle obj)
        {
            // Add is called once per visit, so a style reached twice is passed to Add twice.
            // Whether that yields a duplicate entry depends on the TableStyles collection, not on
            // this class.
            model.TableStyles.Add(obj);
        }

        public void Visit(DxfMaterial obj)
        {
        }

        public void Visit(DxfMLeaderStyle obj)
        {
        }

        public void Visit(DxfMLineStyle obj)
        {
        }

        public void Visit(DxfColor obj)
        {
        }

        public void Visit(DxfImageDef obj)
        {
        }

        public void Visit(DxfPlotSettings obj)
        {
        }

        public void Visit(DxfLayout obj)
        {
        }

        public void Visit(DxfDimensionAssociation obj)
        {
        }

        public void Visit(DxfField obj)
        {
        }

        public void Visit(DxfFieldList obj)
        {
        }

        public void Visit(DxfGeoData obj)
        {
        }

        public void Visit(DxfGroup obj)
        {
        }

        /// <summary>
        /// Formatted table data, linked data and table content are also skipped, so table cell
        /// contents are never collected as styles here.
        /// </summary>
        public void Visit(DxfFormattedTableData obj)
        {
        }

        public void Visit(DxfLinkedData obj)
        {
        }

        public void Visit(DxfLinkedTableData obj)
        {
        }

        public void Visit(DxfProxyObject obj)
        {
        }

        public void Visit(DxfRasterVariables obj)
        {
        }

        public void Visit(DxfTableContent obj)
        {
        }

        public void Visit(DxfScale obj)
        {
        }

        public void Visit(DxfSortEntsTable obj)
        {
        }

        public void Visit(DxfSpatialFilter obj)
        {
        }

        public void Visit(DxfSun obj)
        {
        }

        /// <summary>
        /// The object context data overloads for text, dimensions, attributes, leaders and hatches
        /// do nothing, so annotation scale data is not gathered by this visitor.
        /// </summary>
        public void Visit(DxfMTextObjectContextData obj)
        {
        }

        public void Visit(DxfBlockReferenceObjectContextData obj)
        {
        }

        public void Visit(DxfToleranceObjectContextData obj)
        {
        }

        public void Visit(DxfHatchScaleContextData obj)
        {
        }

        public void Visit(DxfHatchViewContextData obj)
        {
        }

        public void Visit(DxfTextObjectContextData obj)
        {
        }

        public void Visit(DxfDimensionObjectContextData.Aligned obj)
        {
        }

        public void Visit(DxfDimensionObjectContextData.Angular obj)
        {
        }

        public void Visit(DxfDimensionObjectContextData.Diametric obj)
        {
        }

        public void Visit(DxfDimensionObjectContextData.Ordinate obj)
        {
        }

        public void Visit(DxfDimensionObjectContextData.Radial obj)
        {
        }

        public void Visit(DxfAttributeObjectContextData obj)
        {
        }

        public void Visit(DxfLeaderObjectContextData obj)
        {
        }

        public void Visit(DxfMLeaderAnnotationContext obj)
        {
        }

        public void Visit(DxfMLeaderObjectContextData obj)
        {
        }

        public void Visit(DxfSectionManager obj)
        {
        }

        public void Visit(DxfSectionSettings obj)
        {
        }

        /// <summary>
        /// Underlay definitions of each kind are skipped in the same way.
        /// </summary>
        public void Visit(DxfUnderlayDefinition.Dgn obj)
        {
        }

        public void Visit(DxfUnderlayDefinition.Dwf obj)
        {
        }

        public void Visit(DxfUnderlayDefinition.Pdf obj)
        {
        }

        public void Visit(DxfVisualStyle obj)
        {
        }

        public void Visit(DxfWipeoutVariables obj)
        {
        }

        public void Visit(DxfBlockLinearConstraintParameter obj)
        {
        }

        public void Visit(DxfBlockHorizontalConstraintParameter obj)
        {
        }

        public void Visit(DxfBlockVerticalConstraintParameter obj)
        {
        }

        public void Visit(DxfBlockAlignedConstraintParameter obj)
        {
        }

        public void Visit(DxfBlockAngularConstraintParameter obj)
        {
        }

        public void Visit(DxfBlockDiametricConstraintParameter obj)
        {
        }

        /// <summary>
        /// The last overload, like the constraint parameters before it, is empty. Adding a new
        /// object type to the interface needs a matching overload here, left empty unless that type
        /// should be collected.
        /// </summary>
        public void Visit(DxfBlockRadialConstraintParameter obj)
        {
        }

        #endregion
    }
}

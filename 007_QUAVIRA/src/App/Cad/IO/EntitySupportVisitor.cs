/*
 * Decides, for one CAD entity or object at a time, whether it can be written for a chosen DXF
 * version, and records the answer in a single flag read through IsSupported. A caller visits an
 * item, which runs the matching Visit overload, then reads IsSupported. Most overloads accept
 * their type unconditionally. Proxy entities depend only on the target version. ACIS-backed
 * solids, regions, bodies and surfaces go through CheckModelerGeometry and CheckSatVersion, which
 * compare the stored SAT version against a per-DXF-version ceiling. The flag is shared state that
 * every overload overwrites, so only the result of the most recent visit is meaningful.
 */
namespace QUAVIRA.Cad.IO;

using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Acis;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.InventorDrawing;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Objects.Annotations;
using QUAVIRA.Cad.Model.Objects.DynamicBlock;

/// <summary>
/// Implements both the entity and the object visitor interfaces, so one instance can judge drawing
/// entities and non-graphical objects with the same flag and target version.
/// </summary>
internal class EntitySupportVisitor : IEntityVisitor, IObjectVisitor
{
   /// <summary>
   /// Target DXF version that every version-dependent check compares against. It is set once by the
   /// public constructor and never changed inside this class.
   /// </summary>
   protected DxfVersion version;

   /// <summary>
   /// Result of the last Visit call. It starts as false and is never reset between visits, because
   /// each overload assigns it on every path.
   /// </summary>
   protected bool isSupported;

   /// <summary>
   /// Leaves version at its default enum value, so a derived type using this constructor must set
   /// version itself before visiting proxy entities or modeler geometry.
   /// </summary>
   protected EntitySupportVisitor() { }

   /// <summary>
   /// The version passed here fixes the rules for all later visits on this instance. Checking
   /// against another target needs a new instance.
   /// </summary>
   public EntitySupportVisitor(DxfVersion version)
   {
      this.version = version;
   }

   /// <summary>
   /// Read this after a visit. Before the first visit it returns false, and after several visits it
   /// reflects only the last item.
   /// </summary>
   public bool IsSupported => isSupported;

   /// <summary>
   /// Overloads of this shape accept their type for every target version. They are virtual so a
   /// derived visitor can restrict individual types.
   /// </summary>
   public virtual void Visit(Dxf3DFace item) => this.isSupported = true;

   public virtual void Visit(DxfArc item) => this.isSupported = true;

   public virtual void Visit(DxfDimension.Arc item) => this.isSupported = true;

   public virtual void Visit(DxfAttribute item) => this.isSupported = true;

   public virtual void Visit(DxfBlockPolarParameter item) => this.isSupported = true;

   public virtual void Visit(DxfBlockFlipAction item) => this.isSupported = true;

   public virtual void Visit(DxfBlockLookupAction item) => this.isSupported = true;

   public virtual void Visit(DxfBlockMoveAction item) => this.isSupported = true;

   public virtual void Visit(DxfBlockStretchAction item) => this.isSupported = true;

   public virtual void Visit(DxfBlockPolarStretchAction item) => this.isSupported = true;

   public virtual void Visit(DxfBlockArrayAction item) => this.isSupported = true;

   public virtual void Visit(DxfBlockScaleAction item) => this.isSupported = true;

   public virtual void Visit(DxfBlockRotateAction item) => this.isSupported = true;

   public virtual void Visit(DxfBlockRotationParameter item) => this.isSupported = true;

   public virtual void Visit(DxfBlockXYParameter item) => this.isSupported = true;

   public virtual void Visit(DxfBlockLinearParameter item) => this.isSupported = true;

   public virtual void Visit(DxfBlockAlignmentGrip item) => this.isSupported = true;

   public virtual void Visit(DxfBlockFlipGrip item) => this.isSupported = true;

   public virtual void Visit(DxfBlockRepresentationData item) => this.isSupported = true;

   public virtual void Visit(DxfBlockPurgePreventer item) => this.isSupported = true;

   public virtual void Visit(DxfBlockLinearGrip item) => this.isSupported = true;

   public virtual void Visit(DxfBlockLookupGrip item) => this.isSupported = true;

   public virtual void Visit(DxfBlockPolarGrip item) => this.isSupported = true;

   public virtual void Visit(DxfBlockPropertiesTableGrip item) => this.isSupported = true;

   public virtual void Visit(DxfBlockRotationGrip item) => this.isSupported = true;

   public virtual void Visit(DxfBlockVisibilityGrip item) => this.isSupported = true;

   public virtual void Visit(DxfBlockXYGrip item) => this.isSupported = true;

   public virtual void Visit(DxfBlockGripExpression item) => this.isSupported = true;

   public virtual void Visit(DxfDynamicBlockProxyNode item) => this.isSupported = true;

   public virtual void Visit(DxfBlockFlipParameter item) => this.isSupported = true;

   public virtual void Visit(DxfBlockAlignmentParameter item) => this.isSupported = true;

   public virtual void Visit(DxfBlockBasePointParameter item) => this.isSupported = true;

   public virtual void Visit(DxfBlockLookUpParameter item) => this.isSupported = true;

   public virtual void Visit(DxfBlockPropertiesTable item) => this.isSupported = true;

   public virtual void Visit(DxfBlockVisibilityParameter item) => this.isSupported = true;

   public virtual void Visit(DxfAttributeDefinition item) => this.isSupported = true;

   public virtual void Visit(DxfCircle item) => this.isSupported = true;

   public virtual void Visit(DxfDimension.Aligned item) => this.isSupported = true;

   public virtual void Visit(DxfDimension.Angular3Point item) => this.isSupported = true;

   public virtual void Visit(DxfDimension.Angular4Point item) => this.isSupported = true;

   public virtual void Visit(DxfDimension.Diametric item) => this.isSupported = true;

   public virtual void Visit(DxfDimension.Linear item) => this.isSupported = true;

   public virtual void Visit(DxfDimension.Ordinate item) => this.isSupported = true;

   public virtual void Visit(DxfDimension.Radial item) => this.isSupported = true;

   public virtual void Visit(DxfEllipse item) => this.isSupported = true;

   public virtual void Visit(DxfHatch item) => this.isSupported = true;

   public virtual void Visit(DxfHelix item) => this.isSupported = true;

   public virtual void Visit(DxfImage item) => this.isSupported = true;

   public virtual void Visit(DxfWipeout item) => this.isSupported = true;

   public virtual void Visit(DxfInsert item) => this.isSupported = true;

   public virtual void Visit(DxfIDBlockReference item) => this.isSupported = true;

   public virtual void Visit(DxfLeader item) => this.isSupported = true;

   public virtual void Visit(DxfLight item) => this.isSupported = true;

   public virtual void Visit(DxfLine item) => this.isSupported = true;

   public virtual void Visit(DxfMesh item) => this.isSupported = true;

   public virtual void Visit(DxfLwPolyline item) => this.isSupported = true;

   public virtual void Visit(DxfMeshFace item) => this.isSupported = true;

   public virtual void Visit(DxfMLeader item) => this.isSupported = true;

   public virtual void Visit(DxfMLine item) => this.isSupported = true;

   public virtual void Visit(DxfMText item) => this.isSupported = true;

   public virtual void Visit(DxfPoint item) => this.isSupported = true;

   public virtual void Visit(DxfPolyfaceMesh item) => this.isSupported = true;

   public virtual void Visit(DxfPolygonMesh item) => this.isSupported = true;

   public virtual void Visit(DxfPolygonSplineMesh item) => this.isSupported = true;

   public virtual void Visit(DxfPolyline2D item) => this.isSupported = true;

   public virtual void Visit(DxfPolyline2DSpline item) => this.isSupported = true;

   public virtual void Visit(DxfPolyline3D item) => this.isSupported = true;

   public virtual void Visit(DxfPolyline3DSpline item) => this.isSupported = true;

   /// <summary>
   /// Uses the enum's ordering: a target such as Dxf14 itself, or any version ordered at or below
   /// it, yields false. Only later versions accept proxy entities. The proxy object overload below
   /// has no such restriction.
   /// </summary>
   public virtual void Visit(DxfProxyEntity item) => this.isSupported = version > DxfVersion.Dxf14;

   public virtual void Visit(DxfProxyObject item) => this.isSupported = true;

   public virtual void Visit(DxfRasterVariables item) => this.isSupported = true;

   public virtual void Visit(DxfRay item) => this.isSupported = true;

   /// <summary>
   /// The nine solid, region, body and surface overloads, including each surface subtype, all
   /// delegate to CheckModelerGeometry. Their result therefore depends on the geometry content and
   /// the target version, not only on the type.
   /// </summary>
   public virtual void Visit(Dxf3DSolid item) => CheckModelerGeometry(item);

   public virtual void Visit(DxfRegion item) => CheckModelerGeometry(item);

   public virtual void Visit(DxfBody item) => CheckModelerGeometry(item);

   public virtual void Visit(DxfSurface item) => CheckModelerGeometry(item);

   public virtual void Visit(DxfSurface.Extruded item) => CheckModelerGeometry(item);

   public virtual void Visit(DxfSurface.Lofted item) => CheckModelerGeometry(item);

   public virtual void Visit(DxfSurface.Plane item) => CheckModelerGeometry(item);

   public virtual void Visit(DxfSurface.Revolved item) => CheckModelerGeometry(item);

   public virtual void Visit(DxfSurface.Swept item) => CheckModelerGeometry(item);

   /// <summary>
   /// Geometry with no content is always rejected, whatever the target version. Otherwise the
   /// decision passes to CheckSatVersion with the instance's own target version.
   /// </summary>
   private void CheckModelerGeometry(DxfModelerGeometry geometry)
   {
      // Checked first, so an empty body never reaches the version table even when its SAT version
      // number would be within range.
      if (geometry.IsEmpty)
      {
         this.isSupported = false;
      }
      else
      {
         // Passes the field explicitly, so CheckSatVersion itself reads no instance state except
         // the flag it writes.
         CheckSatVersion(geometry.SATVersion, version);
      }
   }

   /// <summary>
   /// Maps each DXF version to the highest SAT version it can carry and accepts the geometry when
   /// satVersion is at or below that limit. For example, with a Dxf18 target the value is compared
   /// with AcisVersion208_0_Gate76. A value one above that constant gives false, and a value equal
   /// to it gives true.
   /// </summary>
   private void CheckSatVersion(int satVersion, DxfVersion dxfVersion)
   {
      // Each case compares against a constant from AcisFormat. The comparison is inclusive, so
      // geometry stored at exactly the ceiling version is accepted.
      switch (dxfVersion)
      {
         // The newer DXF versions are listed first. Each has its own ceiling, and none of these
         // cases falls through to another.
         case DxfVersion.Dxf32:
            this.isSupported = satVersion <= AcisFormat.AcisVersionDxf32;
            break;
         case DxfVersion.Dxf27:
            this.isSupported = satVersion <= AcisFormat.AcisVersion218_0_Gate74;
            break;
         case DxfVersion.Dxf24:
            this.isSupported = satVersion <= AcisFormat.AcisVersion215_0_Gate71;
            break;
         case DxfVersion.Dxf21:
            this.isSupported = satVersion <= AcisFormat.AcisVersionDxf21;
            break;
         case DxfVersion.Dxf18:
            this.isSupported = satVersion <= AcisFormat.AcisVersion208_0_Gate76;
            break;
         case DxfVersion.Dxf15:
            this.isSupported = satVersion <= AcisFormat.AcisVersion4_0_Gate81;
            break;
         // All five older targets, including the unofficial Dxf10 variant, share one ceiling.
         // Adding another legacy version here gives it the same limit.
         case DxfVersion.Dxf10:
         case DxfVersion.Dxf10PlusUnofficial:
         case DxfVersion.Dxf12:
         case DxfVersion.Dxf13:
         case DxfVersion.Dxf14:
            this.isSupported = satVersion <= AcisFormat.AcisVersion1_6_Gate78;
            break;
         // Any DXF version not named above, including values added to the enum later, rejects all
         // modeler geometry. A new version needs its own case to accept any solid or surface.
         default:
            this.isSupported = false;
            break;
      }
   }

   public virtual void Visit(DxfSequenceEnd item) => this.isSupported = true;

   public virtual void Visit(DxfShape item) => this.isSupported = true;

   public virtual void Visit(DxfSolid item) => this.isSupported = true;

   public virtual void Visit(DxfSpline item) => this.isSupported = true;

   public virtual void Visit(DxfTable item) => this.isSupported = true;

   public virtual void Visit(DxfText item) => this.isSupported = true;

   /// <summary>
   /// Unlike most overloads, the three underlay reference overloads are not virtual. A derived
   /// visitor cannot change their answer by overriding, and they always report true.
   /// </summary>
   public void Visit(DxfUnderlayReference.Dgn item) => this.isSupported = true;

   public void Visit(DxfUnderlayReference.Dwf item) => this.isSupported = true;

   public void Visit(DxfUnderlayReference.Pdf item) => this.isSupported = true;

   public virtual void Visit(DxfTolerance item) => this.isSupported = true;

   public virtual void Visit(DxfVertex2D item) => this.isSupported = true;

   public virtual void Visit(DxfVertex3D item) => this.isSupported = true;

   public virtual void Visit(DxfViewport item) => this.isSupported = true;

   public virtual void Visit(DxfXLine item) => this.isSupported = true;

   public virtual void Visit(DxfOle item) => this.isSupported = true;

   /// <summary>
   /// From here on the overloads handle non-graphical objects such as tables, dictionaries, styles
   /// and layouts. Every one of them sets the flag to true regardless of the target version.
   /// </summary>
   public virtual void Visit(DxfDataTable item) => this.isSupported = true;

   public virtual void Visit(DxfDictionary item) => this.isSupported = true;

   public virtual void Visit(DxfDictionaryWithDefault item) => this.isSupported = true;

   public virtual void Visit(DxfXRecord item) => this.isSupported = true;

   public virtual void Visit(DxfDictionaryVariable item) => this.isSupported = true;

   public virtual void Visit(DxfIdBuffer item) => this.isSupported = true;

   public virtual void Visit(DxfPlaceHolder item) => this.isSupported = true;

   public virtual void Visit(DxfCellStyleMap item) => this.isSupported = true;

   public virtual void Visit(DxfTableStyle item) => this.isSupported = true;

   public virtual void Visit(DxfMaterial item) => this.isSupported = true;

   public virtual void Visit(DxfMLeaderStyle item) => this.isSupported = true;

   public virtual void Visit(DxfMLineStyle item) => this.isSupported = true;

   public virtual void Visit(DxfColor item) => this.isSupported = true;

   public virtual void Visit(DxfImageDef item) => this.isSupported = true;

   public virtual void Visit(DxfPlotSettings item) => this.isSupported = true;

   public virtual void Visit(DxfLayout item) => this.isSupported = true;

   public virtual void Visit(DxfDimensionAssociation item) => this.isSupported = true;

   public virtual void Visit(DxfField item) => this.isSupported = true;

   public virtual void Visit(DxfFieldList item) => this.isSupported = true;

   public virtual void Visit(DxfGeoData item) => this.isSupported = true;

   public virtual void Visit(DxfGroup item) => this.isSupported = true;

   public virtual void Visit(DxfEvalGraph item) => this.isSupported = true;

   public virtual void Visit(DxfBlockPointParameter item) => this.isSupported = true;

   public virtual void Visit(DxfBlockUserParameter item) => this.isSupported = true;

   public virtual void Visit(DxfScale item) => this.isSupported = true;

   public virtual void Visit(DxfSortEntsTable item) => this.isSupported = true;

   public virtual void Visit(DxfSpatialFilter item) => this.isSupported = true;

   public virtual void Visit(DxfSun item) => this.isSupported = true;

   public virtual void Visit(DxfFormattedTableData item) => this.isSupported = true;

   public virtual void Visit(DxfLinkedData item) => this.isSupported = true;

   public virtual void Visit(DxfLinkedTableData item) => this.isSupported = true;

   public virtual void Visit(DxfTableContent item) => this.isSupported = true;

   public virtual void Visit(DxfTableGeometry item) => this.isSupported = true;

   /// <summary>
   /// The annotation context data overloads, for text, block references, leaders, hatches and
   /// dimension subtypes, are accepted without any version check.
   /// </summary>
   public virtual void Visit(DxfMTextObjectContextData item) => this.isSupported = true;

   public virtual void Visit(DxfBlockReferenceObjectContextData item) => this.isSupported = true;

   public virtual void Visit(DxfMLeaderAnnotationContext item) => this.isSupported = true;

   public virtual void Visit(DxfMLeaderObjectContextData item) => this.isSupported = true;

   public virtual void Visit(DxfToleranceObjectContextData item) => this.isSupported = true;

   public virtual void Visit(DxfHatchScaleContextData item) => this.isSupported = true;

   public virtual void Visit(DxfHatchViewContextData item) => this.isSupported = true;

   public virtual void Visit(DxfTextObjectContextData item) => this.isSupported = true;

   public virtual void Visit(DxfDimensionObjectContextData.Aligned item) => this.isSupported = true;

   public virtual void Visit(DxfDimensionObjectContextData.Angular item) => this.isSupported = true;

   public virtual void Visit(DxfDimensionObjectContextData.Diametric item) => this.isSupported = true;

   public virtual void Visit(DxfDimensionObjectContextData.Ordinate item) => this.isSupported = true;

   public virtual void Visit(DxfDimensionObjectContextData.Radial item) => this.isSupported = true;

   public virtual void Visit(DxfAttributeObjectContextData item) => this.isSupported = true;

   public virtual void Visit(DxfLeaderObjectContextData item) => this.isSupported = true;

   /// <summary>
   /// The section and underlay definition overloads, up to the visual style entry, are non-virtual
   /// as well. Their true result is fixed for every subclass.
   /// </summary>
   public void Visit(DxfSection item) => this.isSupported = true;

   public void Visit(DxfSectionManager item) => this.isSupported = true;

   public void Visit(DxfSectionSettings item) => this.isSupported = true;

   public void Visit(DxfUnderlayDefinition.Dgn item) => this.isSupported = true;

   public void Visit(DxfUnderlayDefinition.Dwf item) => this.isSupported = true;

   public void Visit(DxfUnderlayDefinition.Pdf item) => this.isSupported = true;

   public virtual void Visit(DxfVisualStyle item) => this.isSupported = true;

   public virtual void Visit(DxfWipeoutVariables item) => this.isSupported = true;

   /// <summary>
   /// The block constraint parameter overloads that close the class behave like the other dynamic
   /// block members: each accepts its type for every target version and can be overridden.
   /// </summary>
   public virtual void Visit(DxfBlockLinearConstraintParameter item) => this.isSupported = true;

   public virtual void Visit(DxfBlockHorizontalConstraintParameter item) => this.isSupported = true;

   public virtual void Visit(DxfBlockVerticalConstraintParameter item) => this.isSupported = true;

   public virtual void Visit(DxfBlockAlignedConstraintParameter item) => this.isSupported = true;

   public virtual void Visit(DxfBlockAngularConstraintParameter item) => this.isSupported = true;

   public virtual void Visit(DxfBlockDiametricConstraintParameter item) => this.isSupported = true;

   public virtual void Visit(DxfBlockRadialConstraintParameter item) => this.isSupported = true;
}

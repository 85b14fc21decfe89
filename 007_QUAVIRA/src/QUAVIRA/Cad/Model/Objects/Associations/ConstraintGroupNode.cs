namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>
	/// Root of constraint graph nodes; Create maps each stored class name to the matching geometry
	/// or constraint object.
	/// </summary>
	public class ConstraintGroupNode : QUAVIRA.Cad.Model.Objects.Associations.GraphNode
	{
		internal const string ClassName = "AcConstraintGroupNode";
		public override string AcClass
		{
			get
			{
				return "AcConstraintGroupNode";
			}
		}
		
		/// <summary>
		/// Matching is by exact, case-sensitive string. Geometry names come from each subclass's
		/// ClassName constant, while constraint names are written out here and must match the file
		/// exactly.
		/// </summary>
		internal static QUAVIRA.Cad.Model.Objects.Associations.ConstraintGroupNode Create(string className)
		{
			QUAVIRA.Cad.Model.Objects.Associations.ConstraintGroupNode node = null;
			switch (className)
			{
				case QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Arc.ClassName:
					node = new QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Arc();
					break;
				case QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.BoundedEllipse.ClassName:
					node = new QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.BoundedEllipse();
					break;
				case QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.BoundedLine.ClassName:
					node = new QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.BoundedLine();
					break;
				case QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Circle.ClassName:
					node = new QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Circle();
					break;
				case QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.ConstructionLine.ClassName:
					node = new QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.ConstructionLine();
					break;
				case QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Curve.ClassName:
					node = new QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Curve();
					break;
				case QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.DatumLine.ClassName:
					node = new QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.DatumLine();
					break;
				case QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Ellipse.ClassName:
					node = new QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Ellipse();
					break;
				case QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.ImplicitPoint.ClassName:
					node = new QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.ImplicitPoint();
					break;
				case QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Line.ClassName:
					node = new QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Line();
					break;
				case QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Point.ClassName:
					node = new QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Point();
					break;
				case QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.RigidSet.ClassName:
					node = new QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.RigidSet();
					break;
				case QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Spline.ClassName:
					node = new QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Spline();
					break;
				case QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.TwoPointsConstructionLine.ClassName:
					node = new QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.TwoPointsConstructionLine();
					break;
				// Several constraint classes differ from their stored name, for example
				// "AcGeomHorizontalPointConstraint" creates Horizontal, so a name cannot be
				// derived from the class.
				case "AcGeomAngularConstraint":
					node = new GeomConstraint.Angle();
					break;
				case "AcGeomCenterPointConstraint":
					node = new GeomConstraint.CenterPoint();
					break;
				case "AcGeomColinearConstraint":
					node = new GeomConstraint.Colinear();
					break;
				case "AcGeomCompositeConstraint":
					node = new GeomConstraint.Composite();
					break;
				case "AcGeomConcentricConstraint":
					node = new GeomConstraint.Concentric();
					break;
				case "AcGeomDistanceConstraint":
					node = new GeomConstraint.Distance();
					break;
				case "AcGeomEqualCurvatureConstraint":
					node = new GeomConstraint.EqualCurvature();
					break;
				case "AcGeomEqualDistanceConstraint":
					node = new GeomConstraint.EqualDistance();
					break;
				case "AcGeomEqualHelpParameterConstraint":
					node = new GeomConstraint.EqualHelpParameter();
					break;
				case "AcGeomEqualLengthConstraint":
					node = new GeomConstraint.EqualLength();
					break;
				case "AcGeomEqualRadiusConstraint":
					node = new GeomConstraint.EqualRadius();
					break;
				case "AcGeomExplicitConstraint":
					node = new GeomConstraint.Explicit();
					break;
				case "AcGeomFixedConstraint":
					node = new GeomConstraint.Fixed();
					break;
				case "AcGeomG2SmoothConstraint":
					node = new GeomConstraint.G2Smooth();
					break;
				case "AcGeomHorizontalPointConstraint":
					node = new GeomConstraint.Horizontal();
					break;
				case "AcGeomMidPointConstraint":
					node = new GeomConstraint.MidPoint();
					break;
				case "AcGeomNormalPointConstraint":
					node = new GeomConstraint.Normal();
					break;
				case "AcGeomParallelPointConstraint":
					node = new GeomConstraint.Parallel();
					break;
				case "AcGeomPerpendicularConstraint":
					node = new GeomConstraint.Perpendicular();
					break;
				case "AcGeomPointCoincidenceConstraint":
					node = new GeomConstraint.PointCoincidence();
					break;
				case "AcGeomPointCurveConstraint":
					node = new GeomConstraint.PointCurve();
					break;
				case "AcGeomRadiusDiameterConstraint":
					node = new GeomConstraint.RadiusDiameter();
					break;
				case "AcGeomSymmetricConstraint":
					node = new GeomConstraint.Symmetric();
					break;
				case "AcGeomTangentConstraint":
					node = new GeomConstraint.Tangent();
					break;
				case "AcGeomThreePointAngleConstraint":
					node = new GeomConstraint.ThreePointAngle();
					break;
				case "AcGeomVerticalPointConstraint":
					node = new GeomConstraint.Vertical();
					break;
				// An unknown name throws instead of returning null, so callers never receive a
				// missing node.
				default:
					throw new System.Exception("ConstraintGroupNode.Create: Unknown derived class " + className + ".");
			}
			return node;
		}
		
		/// <summary>
		/// Starts as the null reference, the same way the geometry dependency does.
		/// </summary>
		QUAVIRA.Cad.Model.DxfObjectReference reference = QUAVIRA.Cad.Model.DxfObjectReference.Null;
	}
}

/*
 * Serves as the common base for constraint-group nodes and turns a class-name string into a new,
 * empty node of the matching type. Create covers the geometry subclasses, HelpParameter and the
 * geometric constraint kinds. The returned node holds only default field values until its own Read
 * fills it. An unrecognised name throws rather than returning null.
 */
namespace QUAVIRA.Cad.Model.Objects.Associations
{
	public class ConstraintGroupNode : QUAVIRA.Cad.Model.Objects.Associations.GraphNode
	{
		/// <summary>
		/// Not among Create's cases, so a plain ConstraintGroupNode cannot be built from this name.
		/// </summary>
		internal const string ClassName = "AcConstraintGroupNode";
		/// <summary>
		/// Each ConstrainedGeometry subclass overrides this with the string its ClassName holds.
		/// </summary>
		public override string AcClass
		{
			get
			{
				return "AcConstraintGroupNode";
			}
		}
		
		/// <summary>
		/// Matching is by exact, case-sensitive string. Geometry names come from each subclass's
		/// ClassName constant, constraint names from each constraint class's AcClassName constant.
		/// </summary>
		internal static QUAVIRA.Cad.Model.Objects.Associations.ConstraintGroupNode Create(string className)
		{
			// Every case assigns node before its break and default throws, so this null
			// initializer is never the returned value.
			QUAVIRA.Cad.Model.Objects.Associations.ConstraintGroupNode node = null;
			switch (className)
			{
				// Intermediate bases such as Curve, Line and ConstructionLine have cases too, so
				// naming one yields that exact class rather than a leaf.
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
				// HelpParameter is matched on AcClassName, like the constraints below, although it
				// sits among the geometry cases.
				case QUAVIRA.Cad.Model.Objects.Associations.HelpParameter.AcClassName:
					node = new QUAVIRA.Cad.Model.Objects.Associations.HelpParameter();
					break;
				// Each constraint name is its class's AcClassName constant, the name its AcClass
				// reports when the node is written.
				case GeomConstraint.Angle.AcClassName:
					node = new GeomConstraint.Angle();
					break;
				case GeomConstraint.CenterPoint.AcClassName:
					node = new GeomConstraint.CenterPoint();
					break;
				case GeomConstraint.Colinear.AcClassName:
					node = new GeomConstraint.Colinear();
					break;
				case GeomConstraint.Composite.AcClassName:
					node = new GeomConstraint.Composite();
					break;
				case GeomConstraint.Concentric.AcClassName:
					node = new GeomConstraint.Concentric();
					break;
				case GeomConstraint.Distance.AcClassName:
					node = new GeomConstraint.Distance();
					break;
				case GeomConstraint.EqualCurvature.AcClassName:
					node = new GeomConstraint.EqualCurvature();
					break;
				case GeomConstraint.EqualDistance.AcClassName:
					node = new GeomConstraint.EqualDistance();
					break;
				case GeomConstraint.EqualHelpParameter.AcClassName:
					node = new GeomConstraint.EqualHelpParameter();
					break;
				case GeomConstraint.EqualLength.AcClassName:
					node = new GeomConstraint.EqualLength();
					break;
				case GeomConstraint.EqualRadius.AcClassName:
					node = new GeomConstraint.EqualRadius();
					break;
				case GeomConstraint.Explicit.AcClassName:
					node = new GeomConstraint.Explicit();
					break;
				case GeomConstraint.Fixed.AcClassName:
					node = new GeomConstraint.Fixed();
					break;
				case GeomConstraint.G2Smooth.AcClassName:
					node = new GeomConstraint.G2Smooth();
					break;
				case GeomConstraint.Horizontal.AcClassName:
					node = new GeomConstraint.Horizontal();
					break;
				case GeomConstraint.MidPoint.AcClassName:
					node = new GeomConstraint.MidPoint();
					break;
				case GeomConstraint.Normal.AcClassName:
					node = new GeomConstraint.Normal();
					break;
				case GeomConstraint.Parallel.AcClassName:
					node = new GeomConstraint.Parallel();
					break;
				case GeomConstraint.Perpendicular.AcClassName:
					node = new GeomConstraint.Perpendicular();
					break;
				case GeomConstraint.PointCoincidence.AcClassName:
					node = new GeomConstraint.PointCoincidence();
					break;
				case GeomConstraint.PointCurve.AcClassName:
					node = new GeomConstraint.PointCurve();
					break;
				case GeomConstraint.RadiusDiameter.AcClassName:
					node = new GeomConstraint.RadiusDiameter();
					break;
				case GeomConstraint.Symmetric.AcClassName:
					node = new GeomConstraint.Symmetric();
					break;
				case GeomConstraint.Tangent.AcClassName:
					node = new GeomConstraint.Tangent();
					break;
				case GeomConstraint.ThreePointAngle.AcClassName:
					node = new GeomConstraint.ThreePointAngle();
					break;
				case GeomConstraint.Vertical.AcClassName:
					node = new GeomConstraint.Vertical();
					break;
				// A null className also lands here, because switching on a null string matches no
				// constant case, so it throws the same plain Exception.
				default:
					throw new System.Exception("ConstraintGroupNode.Create: Unknown derived class " + className + ".");
			}
			return node;
		}
		
		QUAVIRA.Cad.Model.DxfObjectReference reference = QUAVIRA.Cad.Model.DxfObjectReference.Null;
	}
}

/*
 * Models the geometry nodes of a constraint group and serializes each one as a run of DXF group
 * codes. The base class reads its parent's fields, then a code-330 handle to a geometry dependency
 * and a code-90 id for its owning rigid set, which the graph reader turns into a node. Each nested
 * subclass calls its base Read or Write first and then appends its own fields, so a leaf's codes
 * follow the whole chain down from ConstraintGroupNode. Many fields share a group code, so Read
 * and Write in each class must list the same codes in the same order: position alone decides which
 * field a value fills.
 */
namespace QUAVIRA.Cad.Model.Objects.Associations
{
	public class ConstrainedGeometry : QUAVIRA.Cad.Model.Objects.Associations.ConstraintGroupNode
	{
		internal new const string ClassName = "AcConstrainedGeometry";
		/// <summary>
		/// Returns the same string as ClassName, the key ConstraintGroupNode.Create switches on.
		/// Each subclass overrides it with its own name.
		/// </summary>
		public override string AcClass
		{
			get
			{
				return "AcConstrainedGeometry";
			}
		}
		
		/// <summary>
		/// Starts as DxfObjectReference.Null, so a node that was never read or assigned holds the
		/// null reference rather than a C# null.
		/// </summary>
		QUAVIRA.Cad.Model.DxfObjectReference geomDependency = QUAVIRA.Cad.Model.DxfObjectReference.Null;
		public QUAVIRA.Cad.Model.Objects.DxfAssocGeomDependency GeomDependency
		{
			get
			{
				// A direct cast, so a referenced object of another type throws
				// InvalidCastException instead of yielding null.
				return (QUAVIRA.Cad.Model.Objects.DxfAssocGeomDependency)geomDependency.Value;
			}
			
			set
			{
				// Stores the reference built from the object, and the getter reads back through
				// its Value.
				geomDependency = QUAVIRA.Cad.Model.DxfObjectReference.GetReference(value);
			}
			
		}
		
		/// <summary>
		/// Null when no rigid set owns this node, and Write then emits id 0 for it.
		/// </summary>
		QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.RigidSet owningRigidSet;
		public QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.RigidSet OwningRigidSet
		{
			get
			{
				return owningRigidSet;
			}
			
			set
			{
				owningRigidSet = value;
			}
			
		}
		
		internal override void Read(QUAVIRA.Cad.IO.DxfReader reader, QUAVIRA.Cad.IO.Builders.ObjectBuilder builder, Graph.NodeReader graph)
		{
			base.Read(reader, builder, graph);
			// The handle is delivered through the SetGeomDependency callback rather than returned,
			// and that callback is the only place Read stores it.
			reader.ReadHandleWithAction(330, SetGeomDependency);
			// The raw id is read as unsigned and resolved by the graph reader into a RigidSet node
			// of the same group.
			uint rigidSetId = reader.ReadUInt(90);
			owningRigidSet = graph.GetRef<QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.RigidSet>(reader, builder, rigidSetId);
		}
		
		internal override void Write(QUAVIRA.Cad.IO.DxfWriter writer)
		{
			base.Write(writer);
			writer.WriteObjectReference(330, GeomDependency);
			// A missing owner is written as 0. unchecked keeps the bits of ids above int.MaxValue:
			// 0xFFFFFFFF is written as -1 and read back as 0xFFFFFFFF by ReadUInt.
			writer.WriteValue(90, unchecked((int)(owningRigidSet == null ? 0u : owningRigidSet.Id)));
		}
		
		void SetGeomDependency(QUAVIRA.Cad.Model.DxfObjectReference reference)
		{
			geomDependency = reference;
		}
		
		/// <summary>
		/// Adds only its name. Its codes are exactly those of Line: a point and a direction.
		/// </summary>
		public class TwoPointsConstructionLine : QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.ConstructionLine
		{
			internal new const string ClassName = "AcConstrained2PointsConstructionLine";
			public override string AcClass
			{
				get
				{
					return "AcConstrained2PointsConstructionLine";
				}
			}
		}
		
		/// <summary>
		/// Extends Circle, so its start point (code 10) and end point (code 11) follow the circle's
		/// center, two vectors and four doubles.
		/// </summary>
		public class Arc : QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Circle
		{
			internal new const string ClassName = "AcConstrainedArc";
			public override string AcClass
			{
				get
				{
					return "AcConstrainedArc";
				}
			}
			
			QUAVIRA.Math.Point3D startPoint;
			public QUAVIRA.Math.Point3D StartPoint
			{
				get
				{
					return startPoint;
				}
				
				set
				{
					startPoint = value;
				}
				
			}
			
			QUAVIRA.Math.Point3D endPoint;
			public QUAVIRA.Math.Point3D EndPoint
			{
				get
				{
					return endPoint;
				}
				
				set
				{
					endPoint = value;
				}
				
			}
			
			internal override void Read(QUAVIRA.Cad.IO.DxfReader reader, QUAVIRA.Cad.IO.Builders.ObjectBuilder builder, Graph.NodeReader graph)
			{
				base.Read(reader, builder, graph);
				// Codes 10 and 11 here come after Circle's three code-10 values, so reading them
				// in any other order would misplace them.
				startPoint = reader.ReadPoint3D(10);
				endPoint = reader.ReadPoint3D(11);
			}
			
			internal override void Write(QUAVIRA.Cad.IO.DxfWriter writer)
			{
				base.Write(writer);
				writer.WritePoint3D(10, startPoint);
				writer.WritePoint3D(11, endPoint);
			}
		}
		
		/// <summary>
		/// Adds only its name and is serialized exactly as Ellipse.
		/// </summary>
		public class BoundedEllipse : QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Ellipse
		{
			internal new const string ClassName = "AcConstrainedBoundedEllipse";
			public override string AcClass
			{
				get
				{
					return "AcConstrainedBoundedEllipse";
				}
			}
		}
		
		/// <summary>
		/// A Line with a ray flag and two end points appended after the line's point and direction.
		/// </summary>
		public class BoundedLine : QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Line
		{
			internal new const string ClassName = "AcConstrainedBoundedLine";
			public override string AcClass
			{
				get
				{
					return "AcConstrainedBoundedLine";
				}
			}
			
			bool isRay;
			public bool IsRay
			{
				get
				{
					return isRay;
				}
				
				set
				{
					isRay = value;
				}
				
			}
			
			QUAVIRA.Math.Point3D startPoint;
			public QUAVIRA.Math.Point3D StartPoint
			{
				get
				{
					return startPoint;
				}
				
				set
				{
					startPoint = value;
				}
				
			}
			
			QUAVIRA.Math.Point3D endPoint;
			public QUAVIRA.Math.Point3D EndPoint
			{
				get
				{
					return endPoint;
				}
				
				set
				{
					endPoint = value;
				}
				
			}
			
			internal override void Read(QUAVIRA.Cad.IO.DxfReader reader, QUAVIRA.Cad.IO.Builders.ObjectBuilder builder, Graph.NodeReader graph)
			{
				base.Read(reader, builder, graph);
				// The flag precedes the points. Both points use code 10, the same code as Line's
				// point and direction, so four code-10 values arrive in a row and are split by
				// order alone.
				isRay = reader.ReadBool(290);
				startPoint = reader.ReadPoint3D(10);
				endPoint = reader.ReadPoint3D(10);
			}
			
			internal override void Write(QUAVIRA.Cad.IO.DxfWriter writer)
			{
				base.Write(writer);
				writer.WriteValue(290, isRay);
				writer.WritePoint3D(10, startPoint);
				writer.WritePoint3D(10, endPoint);
			}
		}
		
		/// <summary>
		/// Holds a center, two vectors and four doubles, all private and touched only by Read and
		/// Write.
		/// </summary>
		public class Circle : QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Curve
		{
			internal new const string ClassName = "AcConstrainedCircle";
			public override string AcClass
			{
				get
				{
					return "AcConstrainedCircle";
				}
			}
			
			QUAVIRA.Math.Point3D center;
			QUAVIRA.Math.Vector3D firstVector;
			QUAVIRA.Math.Vector3D secondVector;
			double firstValue;
			double secondValue;
			double thirdValue;
			double fourthValue;
			internal override void Read(QUAVIRA.Cad.IO.DxfReader reader, QUAVIRA.Cad.IO.Builders.ObjectBuilder builder, Graph.NodeReader graph)
			{
				base.Read(reader, builder, graph);
				// The center and both vectors all use code 10, read in that fixed order, followed
				// by the four code-40 doubles in order.
				center = reader.ReadPoint3D(10);
				firstVector = reader.ReadVector3D(10);
				secondVector = reader.ReadVector3D(10);
				firstValue = reader.ReadDouble(40);
				secondValue = reader.ReadDouble(40);
				thirdValue = reader.ReadDouble(40);
				fourthValue = reader.ReadDouble(40);
			}
			
			internal override void Write(QUAVIRA.Cad.IO.DxfWriter writer)
			{
				base.Write(writer);
				writer.WritePoint3D(10, center);
				writer.WriteVector3D(10, firstVector);
				writer.WriteVector3D(10, secondVector);
				writer.WriteValue(40, firstValue);
				writer.WriteValue(40, secondValue);
				writer.WriteValue(40, thirdValue);
				writer.WriteValue(40, fourthValue);
			}
		}
		
		/// <summary>
		/// Adds only its name and serializes as Line. DatumLine and TwoPointsConstructionLine
		/// derive from it and add nothing either.
		/// </summary>
		public class ConstructionLine : QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Line
		{
			internal new const string ClassName = "AcConstrainedConstructionLine";
			public override string AcClass
			{
				get
				{
					return "AcConstrainedConstructionLine";
				}
			}
		}
		
		/// <summary>
		/// Common base of Circle, Ellipse, Line and Spline. Its Read only forwards to the base, and
		/// it does not override Write, so it adds no codes of its own.
		/// </summary>
		public class Curve : QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry
		{
			internal new const string ClassName = "AcConstrainedCurve";
			public override string AcClass
			{
				get
				{
					return "AcConstrainedCurve";
				}
			}
			
			internal override void Read(QUAVIRA.Cad.IO.DxfReader reader, QUAVIRA.Cad.IO.Builders.ObjectBuilder builder, Graph.NodeReader graph)
			{
				base.Read(reader, builder, graph);
			}
		}
		
		/// <summary>
		/// Adds only its name and serializes as ConstructionLine, which is Line's point and
		/// direction.
		/// </summary>
		public class DatumLine : QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.ConstructionLine
		{
			internal new const string ClassName = "AcConstrainedDatumLine";
			public override string AcClass
			{
				get
				{
					return "AcConstrainedDatumLine";
				}
			}
		}
		
		/// <summary>
		/// Holds a center, an axis, one double and two more points.
		/// </summary>
		public class Ellipse : QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Curve
		{
			internal new const string ClassName = "AcConstrainedEllipse";
			public override string AcClass
			{
				get
				{
					return "AcConstrainedEllipse";
				}
			}
			
			QUAVIRA.Math.Point3D center;
			QUAVIRA.Math.Vector3D axis;
			double value;
			QUAVIRA.Math.Point3D firstPoint;
			QUAVIRA.Math.Point3D secondPoint;
			internal override void Read(QUAVIRA.Cad.IO.DxfReader reader, QUAVIRA.Cad.IO.Builders.ObjectBuilder builder, Graph.NodeReader graph)
			{
				base.Read(reader, builder, graph);
				// Codes 10 and 11 each appear twice, first for the center and axis and again for
				// the two points, so the order of these lines decides which field gets which
				// value.
				center = reader.ReadPoint3D(10);
				axis = reader.ReadVector3D(11);
				value = reader.ReadDouble(40);
				firstPoint = reader.ReadPoint3D(10);
				secondPoint = reader.ReadPoint3D(11);
			}
			
			internal override void Write(QUAVIRA.Cad.IO.DxfWriter writer)
			{
				base.Write(writer);
				writer.WritePoint3D(10, center);
				writer.WriteVector3D(11, axis);
				writer.WriteValue(40, value);
				writer.WritePoint3D(10, firstPoint);
				writer.WritePoint3D(11, secondPoint);
			}
		}
		
		/// <summary>
		/// A point tied to a curve: a type byte under code 280, an index under code 90, and the
		/// curve's id under code 90, resolved through the graph.
		/// </summary>
		public class ImplicitPoint : QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Point
		{
			internal new const string ClassName = "AcConstrainedImplicitPoint";
			public override string AcClass
			{
				get
				{
					return "AcConstrainedImplicitPoint";
				}
			}
			
			QUAVIRA.Cad.Model.Objects.Associations.ImplicitPointType pointType;
			public QUAVIRA.Cad.Model.Objects.Associations.ImplicitPointType PointType
			{
				get
				{
					return pointType;
				}
				
				set
				{
					pointType = value;
				}
				
			}
			
			int pointIndex;
			public int PointIndex
			{
				get
				{
					return pointIndex;
				}
				
				set
				{
					pointIndex = value;
				}
				
			}
			
			QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Curve constrainedCurve;
			public QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Curve ConstrainedCurve
			{
				get
				{
					return constrainedCurve;
				}
				
				set
				{
					constrainedCurve = value;
				}
				
			}
			
			internal override void Read(QUAVIRA.Cad.IO.DxfReader reader, QUAVIRA.Cad.IO.Builders.ObjectBuilder builder, Graph.NodeReader graph)
			{
				base.Read(reader, builder, graph);
				// The byte is cast to ImplicitPointType without a range check, so a value outside
				// the enum is kept and written back unchanged.
				pointType = (QUAVIRA.Cad.Model.Objects.Associations.ImplicitPointType)reader.ReadByte(280);
				pointIndex = reader.ReadInt(90);
				uint curveId = reader.ReadUInt(90);
				// The id is resolved as a Curve, so it may refer to any curve subclass in the
				// group.
				constrainedCurve = graph.GetRef<QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Curve>(reader, builder, curveId);
			}
			
			internal override void Write(QUAVIRA.Cad.IO.DxfWriter writer)
			{
				base.Write(writer);
				writer.WriteValue(280, (byte)pointType);
				writer.WriteValue(90, pointIndex);
				// A missing curve is written as id 0, the same way as the owning rigid set in the
				// base Write.
				writer.WriteValue(90, unchecked((int)(constrainedCurve == null ? 0u : constrainedCurve.Id)));
			}
		}
		
		/// <summary>
		/// A point and a direction, both under code 10, appended after the base fields.
		/// </summary>
		public class Line : QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Curve
		{
			internal new const string ClassName = "AcConstrainedLine";
			public override string AcClass
			{
				get
				{
					return "AcConstrainedLine";
				}
			}
			
			QUAVIRA.Math.Point3D point;
			QUAVIRA.Math.Vector3D direction;
			internal override void Read(QUAVIRA.Cad.IO.DxfReader reader, QUAVIRA.Cad.IO.Builders.ObjectBuilder builder, Graph.NodeReader graph)
			{
				base.Read(reader, builder, graph);
				point = reader.ReadPoint3D(10);
				direction = reader.ReadVector3D(10);
			}
			
			internal override void Write(QUAVIRA.Cad.IO.DxfWriter writer)
			{
				base.Write(writer);
				writer.WritePoint3D(10, point);
				writer.WriteVector3D(10, direction);
			}
		}
		
		/// <summary>
		/// One position under code 10, appended after the base geometry fields.
		/// </summary>
		public class Point : QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry
		{
			internal new const string ClassName = "AcConstrainedPoint";
			public override string AcClass
			{
				get
				{
					return "AcConstrainedPoint";
				}
			}
			
			QUAVIRA.Math.Point3D position;
			internal override void Read(QUAVIRA.Cad.IO.DxfReader reader, QUAVIRA.Cad.IO.Builders.ObjectBuilder builder, Graph.NodeReader graph)
			{
				base.Read(reader, builder, graph);
				position = reader.ReadPoint3D(10);
			}
			
			internal override void Write(QUAVIRA.Cad.IO.DxfWriter writer)
			{
				base.Write(writer);
				writer.WritePoint3D(10, position);
			}
		}
		
		/// <summary>
		/// A group of geometries with a scale flag, a 4x4 transform and a list of member ids, each
		/// resolved through the graph on read.
		/// </summary>
		public class RigidSet : QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry
		{
			internal new const string ClassName = "AcConstrainedRigidSet";
			public override string AcClass
			{
				get
				{
					return "AcConstrainedRigidSet";
				}
			}
			
			bool scaleable;
			public bool Scaleable
			{
				get
				{
					return scaleable;
				}
				
				set
				{
					scaleable = value;
				}
				
			}
			
			/// <summary>
			/// Defaults to identity, so a set that was never read holds an untransformed matrix.
			/// </summary>
			QUAVIRA.Math.Matrix4D transform = QUAVIRA.Math.Matrix4D.Identity;
			public QUAVIRA.Math.Matrix4D Transform
			{
				get
				{
					return transform;
				}
				
				set
				{
					transform = value;
				}
				
			}
			
			/// <summary>
			/// There is no setter, so callers change membership by editing this list. Read appends
			/// to it rather than replacing it.
			/// </summary>
			System.Collections.Generic.List<QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry> constrainedGeometries = new System.Collections.Generic.List<QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry>();
			public System.Collections.Generic.List<QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry> ConstrainedGeometries
			{
				get
				{
					return constrainedGeometries;
				}
			}
			
			internal override void Read(QUAVIRA.Cad.IO.DxfReader reader, QUAVIRA.Cad.IO.Builders.ObjectBuilder builder, Graph.NodeReader graph)
			{
				// The scale flag comes first, then exactly sixteen code-40 doubles for the matrix,
				// then a count and that many code-90 member ids.
				base.Read(reader, builder, graph);
				scaleable = reader.ReadBool(290);
				double[] values = new double[16];
				int count;
				for (int i = 0; i < 16; i++)
				{
					values[i] = reader.ReadDouble(40);
				}
				// The sixteen values fill the matrix in whatever order the Matrix4D array
				// constructor uses. Write emits them through ForEachElement, so the two must agree
				// for a round trip.
				transform = new QUAVIRA.Math.Matrix4D(values);
				{
					// A count of zero or less adds nothing, because the loop body never runs.
					count = reader.ReadInt(90);
					int i = 0;
					for (; i < count; i++)
					{
						// Each id is read and resolved in the same step, as a general
						// ConstrainedGeometry, so members may be of any geometry kind.
						constrainedGeometries.Add(graph.GetRef<QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry>(reader, builder, reader.ReadUInt(90)));
					}
				}
			}
			
			internal override void Write(QUAVIRA.Cad.IO.DxfWriter writer)
			{
				base.Write(writer);
				writer.WriteValue(290, scaleable);
				// Emits the matrix elements, sixteen code-40 values, in ForEachElement order.
				transform.ForEachElement(element => writer.WriteValue(40, element));
				writer.WriteValue(90, constrainedGeometries.Count);
				foreach (QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry geometry in constrainedGeometries)
				{
					// Unlike the owner and curve ids, member ids are not null-checked, so every
					// list entry must be non-null when writing.
					writer.WriteValue(90, unchecked((int)geometry.Id));
				}
			}
		}
		
		/// <summary>
		/// Holds a NURBS curve together with flags and integers read around its knots and control
		/// points.
		/// </summary>
		public class Spline : QUAVIRA.Cad.Model.Objects.Associations.ConstrainedGeometry.Curve
		{
			internal new const string ClassName = "AcConstrainedSpline";
			public override string AcClass
			{
				get
				{
					return "AcConstrainedSpline";
				}
			}
			
			short firstFlag;
			short secondFlag;
			QUAVIRA.Math.Geometry.BSplineCurve4D nurbsCurve;
			public QUAVIRA.Math.Geometry.BSplineCurve4D NurbsCurve
			{
				get
				{
					return nurbsCurve;
				}
				
				set
				{
					nurbsCurve = value;
				}
				
			}
			
			double value;
			int firstKnotValue;
			int secondKnotValue;
			int firstValue;
			int secondValue;
			QUAVIRA.Cad.Model.Entities.SplineFlags splineFlags;
			int firstControlPointValue;
			int secondControlPointValue;
			int lastValue;
			internal override void Read(QUAVIRA.Cad.IO.DxfReader reader, QUAVIRA.Cad.IO.Builders.ObjectBuilder builder, Graph.NodeReader graph)
			{
				base.Read(reader, builder, graph);
				// A fresh curve replaces any earlier one, so knots and control points never
				// accumulate across reads.
				nurbsCurve = new QUAVIRA.Math.Geometry.BSplineCurve4D();
				firstFlag = reader.ReadShort(70);
				secondFlag = reader.ReadShort(70);
				nurbsCurve.Degree = reader.ReadInt(90);
				value = reader.ReadDouble(40);
				// The knot count is followed by two further code-90 integers before the knots.
				// Only the count drives the loop.
				int knotCount = reader.ReadInt(90);
				firstKnotValue = reader.ReadInt(90);
				secondKnotValue = reader.ReadInt(90);
				int controlPointCount;
				for (int i = 0; i < knotCount; i++)
				{
					nurbsCurve.Knots.Add(reader.ReadDouble(40));
				}
				firstValue = reader.ReadInt(90);
				secondValue = reader.ReadInt(90);
				// The int is narrowed to ushort before the enum cast, so only its low 16 bits
				// remain: 0x00010005 becomes 5.
				splineFlags = (QUAVIRA.Cad.Model.Entities.SplineFlags)(ushort)reader.ReadInt(90);
				controlPointCount = reader.ReadInt(90);
				firstControlPointValue = reader.ReadInt(90);
				secondControlPointValue = reader.ReadInt(90);
				for (int i = 0; i < controlPointCount; i++)
				{
					// Each code-10 point becomes a Vector4D control point. Write casts it back to
					// Point3D.
					nurbsCurve.ControlPoints.AddLast((QUAVIRA.Math.Vector4D)reader.ReadPoint3D(10));
				}
				lastValue = reader.ReadInt(90);
			}
			
			internal override void Write(QUAVIRA.Cad.IO.DxfWriter writer)
			{
				base.Write(writer);
				writer.WriteValue(70, firstFlag);
				writer.WriteValue(70, secondFlag);
				writer.WriteValue(90, nurbsCurve.Degree);
				writer.WriteValue(40, value);
				// Counts are taken from the curve, not stored, so what is written matches the
				// current knots and control points.
				writer.WriteValue(90, nurbsCurve.Knots.Count);
				writer.WriteValue(90, firstKnotValue);
				writer.WriteValue(90, secondKnotValue);
				for (int i = 0; i < nurbsCurve.Knots.Count; i++)
				{
					writer.WriteValue(40, nurbsCurve.Knots[i]);
				}
				writer.WriteValue(90, firstValue);
				writer.WriteValue(90, secondValue);
				// The flags are widened from ushort to int, mirroring the narrowing on read, so a
				// value up to 65535 round-trips unchanged.
				writer.WriteValue(90, (int)(ushort)splineFlags);
				writer.WriteValue(90, nurbsCurve.ControlPoints.Count);
				writer.WriteValue(90, firstControlPointValue);
				writer.WriteValue(90, secondControlPointValue);
				for (int i = 0; i < nurbsCurve.ControlPoints.Count; i++)
				{
					writer.WritePoint3D(10, (QUAVIRA.Math.Point3D)System.Linq.Enumerable.ElementAt(nurbsCurve.ControlPoints, i));
				}
				writer.WriteValue(90, lastValue);
			}
		}
	}
}

/*
 * Holds a NURBS curve's degree, knot vector with tolerance, weights and control points, and
 * supports deep copying and binary round-tripping. Clone finds or creates the copy through the
 * CloneContext, and CopyFrom fills it after the base class has copied its own part.
 * WriteProperties and ReadProperties store these fields in one fixed order, after the base class
 * data. During copying and reading, the lists are appended to rather than replaced, so both expect
 * a fresh instance.
 */
using System;
using System.Collections.Generic;
using QUAVIRA;
using QUAVIRA.Math;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Geometry
{
	public class AcGeNurbCurve3d : AcGeSplineEnt3d
	{
		internal const int Version = 42;

		private bool evalMode;

		private int degree;

		private List<QUAVIRA.Math.Point3D> controlPoints = new List<QUAVIRA.Math.Point3D>();

		/// <summary>
		/// Each grow length travels with its array through CopyFrom and the stream but takes no
		/// part in the list contents.
		/// </summary>
		private int controlPointsGrowLength;

		private List<double> knots = new List<double>();

		private double knotTolerance;

		private int knotsGrowLength;

		private List<double> weights = new List<double>();

		private int weightsGrowLength;

		public bool EvalMode
		{
			get
			{
				return this.evalMode;
			}
			set
			{
				this.evalMode = value;
			}
		}

		public int Degree
		{
			get
			{
				return this.degree;
			}
			set
			{
				this.degree = value;
			}
		}

		/// <summary>
		/// The getter hands out the live list and the setter adopts the caller's list, so outside
		/// edits change this curve directly.
		/// </summary>
		public List<QUAVIRA.Math.Point3D> ControlPoints
		{
			get
			{
				return this.controlPoints;
			}
			set
			{
				this.controlPoints = value;
			}
		}

		public List<double> Knots
		{
			get
			{
				return this.knots;
			}
			set
			{
				this.knots = value;
			}
		}

		public double KnotTolerance
		{
			get
			{
				return this.knotTolerance;
			}
			set
			{
				this.knotTolerance = value;
			}
		}

		public List<double> Weights
		{
			get
			{
				return this.weights;
			}
			set
			{
				this.weights = value;
			}
		}

		public AcGeNurbCurve3d()
		{
		}

		public override IGraphCloneable Clone(CloneContext cloneContext)
		{
			// The new copy is registered before CopyFrom runs, so any path that reaches this curve
			// again during copying gets the same instance instead of starting another copy.
			AcGeNurbCurve3d acGeNurbCurve3d = (AcGeNurbCurve3d)cloneContext.GetExistingClone(this);
			if (acGeNurbCurve3d == null)
			{
				acGeNurbCurve3d = new AcGeNurbCurve3d();
				cloneContext.RegisterClone(this, acGeNurbCurve3d);
				acGeNurbCurve3d.CopyFrom(this, cloneContext);
			}
			return acGeNurbCurve3d;
		}

		public override void CopyFrom(AcGeObject from, CloneContext cloneContext)
		{
			base.CopyFrom(from, cloneContext);
			// The cast throws InvalidCastException if from is not an AcGeNurbCurve3d.
			AcGeNurbCurve3d acGeNurbCurve3d = (AcGeNurbCurve3d)from;
			this.evalMode = acGeNurbCurve3d.evalMode;
			this.degree = acGeNurbCurve3d.degree;
			// Elements are appended to this instance's own lists, so the copy never shares list
			// objects with the source but would keep any elements it already had; Clone always
			// passes a fresh instance.
			foreach (QUAVIRA.Math.Point3D current in acGeNurbCurve3d.controlPoints)
			{
				this.controlPoints.Add(current);
			}
			this.controlPointsGrowLength = acGeNurbCurve3d.controlPointsGrowLength;
			foreach (double current2 in acGeNurbCurve3d.knots)
			{
				this.knots.Add(current2);
			}
			this.knotTolerance = acGeNurbCurve3d.knotTolerance;
			this.knotsGrowLength = acGeNurbCurve3d.knotsGrowLength;
			foreach (double current3 in acGeNurbCurve3d.weights)
			{
				this.weights.Add(current3);
			}
			this.weightsGrowLength = acGeNurbCurve3d.weightsGrowLength;
		}

		internal override int ObjectTypeCode
		{
			get
			{
				return 42;
			}
		}

		/// <summary>
		/// The field order must match WriteProperties exactly. Each array is stored as count, count
		/// again, grow length, then the elements. Elements are appended, so read into an empty
		/// instance.
		/// </summary>
		internal override void ReadProperties(ReadContext reader)
		{
			base.ReadProperties(reader);
			this.evalMode = reader.ReadBool();
			// Read and discarded to keep the stream aligned. WriteProperties always writes false here.
			reader.ReadBool();
			this.degree = reader.ReadInt32();
			this.knotTolerance = reader.ReadDouble();
			// Each array header holds its count twice; only the first count (num2, num4, num6)
			// drives the loop, and the second is read just to keep the stream position.
			int num2 = reader.ReadInt32();
			int num3 = reader.ReadInt32();
			this.knotsGrowLength = reader.ReadInt32();
			for (int i = 0; i < num2; i++)
			{
				this.knots.Add(reader.ReadDouble());
			}
			int num4 = reader.ReadInt32();
			int num5 = reader.ReadInt32();
			this.weightsGrowLength = reader.ReadInt32();
			for (int j = 0; j < num4; j++)
			{
				this.weights.Add(reader.ReadDouble());
			}
			int num6 = reader.ReadInt32();
			int num7 = reader.ReadInt32();
			this.controlPointsGrowLength = reader.ReadInt32();
			for (int k = 0; k < num6; k++)
			{
				this.controlPoints.Add(reader.ReadPoint3D());
			}
		}

		internal override void WriteProperties(WriteContext writer)
		{
			base.WriteProperties(writer);
			writer.WriteBool(this.evalMode);
			writer.WriteBool(false);
			writer.WriteInt32(this.degree);
			writer.WriteDouble(this.knotTolerance);
			// Example: three knots are written as 3, 3, the grow length, then three doubles.
			// Weights and control points follow in the same shape, in that order, which differs
			// from the order the fields are declared in.
			writer.WriteInt32(this.knots.Count);
			writer.WriteInt32(this.knots.Count);
			writer.WriteInt32(this.knotsGrowLength);
			for (int i = 0; i < this.knots.Count; i++)
			{
				writer.WriteDouble(this.knots[i]);
			}
			writer.WriteInt32(this.weights.Count);
			writer.WriteInt32(this.weights.Count);
			writer.WriteInt32(this.weightsGrowLength);
			for (int j = 0; j < this.weights.Count; j++)
			{
				writer.WriteDouble(this.weights[j]);
			}
			writer.WriteInt32(this.controlPoints.Count);
			writer.WriteInt32(this.controlPoints.Count);
			writer.WriteInt32(this.controlPointsGrowLength);
			for (int k = 0; k < this.controlPoints.Count; k++)
			{
				writer.WritePoint3D(this.controlPoints[k]);
			}
		}
	}
}

/*
 * Holds the transform applied to a drawing entity as a 4x4 matrix together with a 3x3 matrix and a
 * line type scaler built from that 3x3 matrix. Points and vectors are mapped through the 4x4
 * matrix only. Compose multiplies new matrices onto both stored matrices and then rebuilds the
 * scaler, so the three stay in step. Clone returns a new instance holding the same three values.
 */
using System;

namespace QUAVIRA.Cad.Drawing
{
	internal class EntityTransform : DrawingEntity, ICloneable
	{
		/// <summary>
		/// Takes the scaler as given, so it is not rebuilt from transform3D here.
		/// </summary>
		public EntityTransform(QUAVIRA.Math.Matrix4D transform4D, QUAVIRA.Math.Matrix3D transform3D, ILineTypeScaler lineTypeScaler)
		{
			this.transform4D = transform4D;
			this.transform3D = transform3D;
			this.lineTypeScaler = lineTypeScaler;
		}

		public EntityTransform(QUAVIRA.Math.Matrix4D transform4D, QUAVIRA.Math.Matrix3D transform3D)
		{
			this.transform4D = transform4D;
			this.transform3D = transform3D;
			lineTypeScaler = LineTypeScalerFactory.CreateLineTypeScaler(transform3D);
		}

		/// <summary>
		/// The 3x3 matrix is taken from the upper-left rows and columns 0 to 2 of the 4x4 matrix,
		/// and the scaler is then built from it by the two-argument constructor.
		/// </summary>
		public EntityTransform(QUAVIRA.Math.Matrix4D transform4D) : this(transform4D, new QUAVIRA.Math.Matrix3D(transform4D.M00, transform4D.M01, transform4D.M02, transform4D.M10, transform4D.M11, transform4D.M12, transform4D.M20, transform4D.M21, transform4D.M22))
		{
		}

		public QUAVIRA.Math.Matrix4D Transform4D
		{
			get
			{
				return transform4D;
			}
			// Assigning here leaves Transform3D and LineTypeScaler unchanged.
			set
			{
				transform4D = value;
			}
		}

		public QUAVIRA.Math.Matrix3D Transform3D
		{
			get
			{
				return transform3D;
			}
			set
			{
				transform3D = value;
			}
		}

		public ILineTypeScaler LineTypeScaler
		{
			get
			{
				return lineTypeScaler;
			}
		}

		public QUAVIRA.Math.Vector4D ToVector4D(QUAVIRA.Math.Point2D point)
		{
			return transform4D.TransformTo4D(point);
		}

		public QUAVIRA.Math.Point3D ToPoint3D(QUAVIRA.Math.Point2D point)
		{
			return transform4D.TransformTo3D(point);
		}

		public QUAVIRA.Math.Vector4D ToVector4D(QUAVIRA.Math.Point3D point)
		{
			return transform4D.TransformTo4D(point);
		}

		public QUAVIRA.Math.Point3D TransformPoint3D(QUAVIRA.Math.Point3D point)
		{
			return transform4D.Transform(point);
		}

		public QUAVIRA.Math.Vector3D TransformVector3D(QUAVIRA.Math.Vector3D vector)
		{
			return transform4D.Transform(vector);
		}

		/// <summary>
		/// The scaler must be rebuilt after transform3D is updated, so it reflects the composed
		/// matrix rather than the previous one.
		/// </summary>
		public void Compose(QUAVIRA.Math.Matrix4D matrix)
		{
			transform4D *= matrix;
			// The same upper-left 3x3 block of matrix is multiplied onto transform3D, matching
			// what was multiplied onto transform4D.
			transform3D *= new QUAVIRA.Math.Matrix3D(matrix.M00, matrix.M01, matrix.M02, matrix.M10, matrix.M11, matrix.M12, matrix.M20, matrix.M21, matrix.M22);
			lineTypeScaler = LineTypeScalerFactory.CreateLineTypeScaler(transform3D);
		}

		public object Clone()
		{
			// The clone receives the same scaler reference as this instance.
			return new EntityTransform(transform4D, transform3D, lineTypeScaler);
		}

		private QUAVIRA.Math.Matrix4D transform4D;

		private QUAVIRA.Math.Matrix3D transform3D;

		private ILineTypeScaler lineTypeScaler;
	}
}

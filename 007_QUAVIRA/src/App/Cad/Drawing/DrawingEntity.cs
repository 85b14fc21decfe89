using System;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// The transform from the coordinates of an entity being drawn to the output of a surface
	/// drawing, with its line type scaler; further transforms are composed onto it.
	/// </summary>
	internal interface DrawingEntity : ICloneable
	{
		Matrix4D Transform4D { get; set; }

		Matrix3D Transform3D { get; set; }

		ILineTypeScaler LineTypeScaler { get; }

		Vector4D ToVector4D( Point2D point );

		Point3D ToPoint3D( Point2D point );

		Vector4D ToVector4D( Point3D point );

		Point3D TransformPoint3D( Point3D point );

		Vector3D TransformVector3D( Vector3D vector );

		/// <summary>
		/// Applies <paramref name="matrix"/> before the transform.
		/// </summary>
		void Compose( Matrix4D matrix );
	}
}

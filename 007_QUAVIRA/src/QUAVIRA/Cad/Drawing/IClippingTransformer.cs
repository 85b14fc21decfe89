using System;
using System.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// Clips geometry to the drawn area and transforms it to the output. Clone it before changing it.
	/// </summary>
	public interface IClippingTransformer : ICloneable
	{
		/// <summary>
		/// The transform to the output.
		/// </summary>
		Matrix4D Matrix { get; }

		/// <summary>
		/// The linear part of the transform.
		/// </summary>
		Matrix3D Matrix3D { get; }

		/// <summary>
		/// The line type scaler of the transform.
		/// </summary>
		ILineTypeScaler LineTypeScaler { get; }

		/// <summary>
		/// The transformed point, or null when it is clipped away.
		/// </summary>
		Vector4D? Transform( Point3D point );

		/// <summary>
		/// The transformed parts of <paramref name="segment"/> that are not clipped away.
		/// </summary>
		IList<Segment4D> Transform( Segment3D segment );

		/// <summary>
		/// The transformed parts of <paramref name="polyline"/> that are not clipped away.
		/// </summary>
		IList<Polyline4D> Transform( Polyline3D polyline, bool filled );

		/// <summary>
		/// The transformed part of <paramref name="shape"/> that is not clipped away.
		/// </summary>
		IShape4D Transform( IShape4D shape );

		/// <summary>
		/// Applies <paramref name="preTransform"/> before the transform.
		/// </summary>
		void SetPreTransform( Matrix4D preTransform );

		/// <summary>
		/// Tests <paramref name="bounds"/> against the clipped area.
		/// </summary>
		InsideTestResult TryIsInside( Bounds3D bounds );

		/// <summary>
		/// Tests <paramref name="shape"/> against the clipped area.
		/// </summary>
		InsideTestResult IsInside( IShape4D shape, out bool transformedShape );
	}
}

/*
 * Maps 3D model geometry into a viewport's 2D window coordinates and clips it against the
 * viewport's clip volume along the way. Each Transform overload follows the same path. First,
 * clipMatrix takes the input into homogeneous clip space. There the BlinnClipper4D tests or cuts
 * it, and windowMatrix then carries whatever survives into window coordinates. The Matrix property
 * holds the product of both stages, and SetPreTransform folds an extra matrix in ahead of the clip
 * stage. Several methods transform the shape passed to them in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// A transformer that transforms 3D model into 2D.
	/// </summary>
	internal class ViewportClipTransformer : IClippingTransformer, ICloneable
	{
		private DxfViewport viewport;
		private double linearTolerance;
		private double angularTolerance;
		private Matrix4D clipMatrix;
		private BlinnClipper4D clipper;
		private Matrix4D windowMatrix;
		private Matrix4D matrix;
		private Matrix3D normalMatrix;
		private ILineTypeScaler lineTypeScaler;

		/// <summary>
		/// Front and back clipping follow the viewport's flags. In the window stage, clip-to-paper
		/// is applied first and modelViewMatrix after it. A null viewport raises ArgumentException.
		/// </summary>
		public ViewportClipTransformer(DxfViewport viewport, Matrix4D modelViewMatrix, Matrix3D normalMatrix,
			double linearTolerance, double angularTolerance)
		{
			this.viewport = viewport;
			if (viewport == null)
				throw new ArgumentException(global::StringLookup.GetString(83029));
			this.linearTolerance = linearTolerance;
			this.angularTolerance = angularTolerance;
			this.clipMatrix = viewport.GetModelToClipTransform();
            this.windowMatrix = modelViewMatrix * viewport.GetClipToPaperTransform();
            // The product is taken in the order the point overloads apply the stages: clipMatrix
            // first, then windowMatrix.
            this.matrix = windowMatrix * clipMatrix;
            this.clipper = new BlinnClipper4D(viewport.FrontClippingActive, viewport.BackClippingActive);
			this.normalMatrix = normalMatrix;
			this.lineTypeScaler = LineTypeScalerFactory.CreateLineTypeScaler(normalMatrix);
		}

        /// <summary>
        /// Only Clone uses this constructor, and Clone fills every field itself.
        /// </summary>
        private ViewportClipTransformer()
        {

        }

		/// <summary>
		/// The clipping matrix. Transforms from model space to unit clip volume.
		/// </summary>
		public Matrix4D Matrix
		{
			get
			{
				return this.matrix;
			}
		}

		/// <summary>
		/// Transforms a normal.
		/// </summary>
		public Matrix3D Matrix3D
		{
			get
			{
				return this.normalMatrix;
			}
		}

		/// <summary>
		/// The line type scaler.
		/// </summary>
		public ILineTypeScaler LineTypeScaler
		{
			get
			{
				return this.lineTypeScaler;
			}
		}

		/// <summary>
		/// Transforms a point from model space to window coordinates.
		/// </summary>
		/// <param name="p"></param>
		/// <returns>Window coordinate.</returns>
		public Vector4D? Transform(Point3D p)
		{
			Vector4D w = this.clipMatrix.TransformTo4D(p);
			// A point outside the clip volume yields null instead of a window coordinate.
			if (!this.clipper.IsInside(w))
				return null;
            w = this.windowMatrix.Transform(w);
			return w;
		}

		/// <summary>
		/// Transforms a 3D segment into 2D window.
		/// </summary>
		/// <param name="segment">A 3D segment.</param>
		/// <returns>Resulting 2D window coordinates.</returns>
		public IList<Segment4D> Transform(Segment3D segment)
		{
			// Clipping can cut one segment into zero or more pieces, and each piece is mapped to
			// window coordinates. An empty list means nothing is visible.
			Segment4D s = new Segment4D(clipMatrix.TransformTo4D(segment.Start), clipMatrix.TransformTo4D(segment.End));
			List<Segment4D> segments = new List<Segment4D>();
			foreach (Segment4D clippedSegment in this.clipper.Clip(s))
				segments.Add(new Segment4D(this.windowMatrix.Transform(clippedSegment.Start), windowMatrix.Transform(clippedSegment.End)));
			return segments;
		}

		/// <summary>
		/// Transform polyline, clipping by window bounds.
		/// </summary>
		public IList<Polyline4D> Transform(Polyline3D polyline, bool hasArea)
		{
            Polyline4D p4D = DxfUtil.TransformPolylineTo4D(polyline, clipMatrix);
            bool complete;
            // The clipper's completeness flag is not used here. hasArea tells the clipper whether
            // to treat the polyline as a filled region.
            return ModelSpaceClippingTransformer.TransformPolylines(this.clipper.Clip(p4D, hasArea /* filled */, out complete), this.windowMatrix);
		}

		public IShape4D Transform(IShape4D shape)
		{
			// The shape is transformed in place, so the caller's instance ends up in clip space
			// or, on the paths that return it, in window space.
			shape.Transform(clipMatrix);
			InsideTestResult clipResult = shape.CheckClipping(this.clipper);
			switch (clipResult)
			{
				// When the shape is fully inside, the same instance is returned after being moved
				// to window coordinates.
				case InsideTestResult.Inside:
					shape.Transform(this.windowMatrix);
					return shape;
				case InsideTestResult.Outside:
				// When nothing is visible, a shared empty shape replaces the input.
				case InsideTestResult.None:
					return NullShape4D.Instance;
				// When the shape is partly inside, its outline is flattened with linearTolerance
				// and each polyline is clipped separately.
				default:
					// Get shape's outline.
					IList<Polyline4D> polylines = shape.ToPolylines4D(this.linearTolerance);
					List<Polyline4D> transformedPolylines = new List<Polyline4D>(polylines.Count);
					int n = polylines.Count;
					bool polylinesAreFine = true;
					for (int i = 0; i < n; i++)
					{
						Polyline4D polyline = polylines[i];
						bool polylineComplete;
						IList<Polyline4D> clippedPolylines = this.clipper.Clip(polyline, shape.IsFilled, out polylineComplete);
                        // The shape is kept as is only when every outline polyline clips to
                        // exactly one piece and polylineComplete comes back false. Otherwise the
                        // clipped pieces replace it.
                        if (clippedPolylines.Count != 1 || polylineComplete)
                            polylinesAreFine = false;
                        transformedPolylines.AddRange(ModelSpaceClippingTransformer.TransformPolylines(clippedPolylines, windowMatrix));
					}
					if (polylinesAreFine)
					{
						shape.Transform(this.windowMatrix);
						return shape;
					}
					else
					{
						// This shape is built from the window-space pieces collected above and
						// keeps the original fill flag.
						PolylineShape4D clippedShape = new PolylineShape4D(transformedPolylines, shape.IsFilled);
						return clippedShape;
					}
			}
		}

		/// <summary>
		/// Places matrix ahead of the model-to-clip stage, so it applies to input before clipping,
		/// while windowMatrix stays the same. Calls accumulate: calling with A and then B gives
		/// clipMatrix * A * B. Only the upper-left 3x3 part reaches the normal matrix, and the line
		/// type scaler is rebuilt from the result.
		/// </summary>
		public void SetPreTransform(Matrix4D matrix)
		{
			clipMatrix = clipMatrix * matrix;
			this.matrix = windowMatrix * clipMatrix;
			Matrix3D m3 = new Matrix3D(matrix.M00, matrix.M01, matrix.M02, matrix.M10, matrix.M11, matrix.M12, matrix.M20, matrix.M21, matrix.M22);
			normalMatrix = normalMatrix * m3;
			lineTypeScaler = LineTypeScalerFactory.CreateLineTypeScaler(normalMatrix);
		}

		public InsideTestResult TryIsInside(Bounds3D bounds)
		{
            // The bounds are moved into clip space before the clipper judges them.
            bounds = DxfUtil.TransformBounds(bounds, this.clipMatrix);
			return this.clipper.TryIsInside(bounds);
		}

		/// <summary>
		/// match is always set to true. The shape is transformed in place and is left in window
		/// coordinates, not in its original space.
		/// </summary>
		public InsideTestResult IsInside(IShape4D shape, out bool match)
		{
			match = true;
			shape.Transform(this.clipMatrix);
			InsideTestResult result = ClipUtil.IsInside(clipper, shape, angularTolerance);
			shape.Transform(windowMatrix);
			return result;
		}

		/// <summary>
		/// Copies each field as is. Because SetPreTransform reassigns fields instead of altering
		/// them, calling it on the clone leaves this instance's matrices unchanged.
		/// </summary>
		public object Clone()
		{
			ViewportClipTransformer clone = new ViewportClipTransformer();
			clone.viewport = this.viewport;
			clone.linearTolerance = this.linearTolerance;
			clone.angularTolerance = this.angularTolerance;
			clone.clipMatrix = this.clipMatrix;
			clone.clipper = this.clipper;
			clone.windowMatrix = this.windowMatrix;
			clone.matrix = this.matrix;
			clone.normalMatrix = this.normalMatrix;
			clone.lineTypeScaler = this.lineTypeScaler;
			return clone;
		}
	}
}

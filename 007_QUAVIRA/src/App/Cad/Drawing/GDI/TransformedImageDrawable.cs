using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.GDI
{
	/// <summary>
	/// Draw an in-place image inside the drawing canvas.
	/// </summary>
	/// <remarks>
	/// The image is drawn in a plane in the 3D drawing canvas.
	/// </remarks>
	internal class TransformedImageDrawable : StrokeStyle, ICadDrawable
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="image">The image to draw.</param>
		/// <param name="imageLock">The lock object to use for thread safe drawing.</param>
		/// <param name="clip">Optional clipping boundary clipping the visible
		/// content of the image.</param>
		/// <param name="frame">Optional boundary of the image frame, also used for the extents.</param>
		/// <param name="insertionPoint">The point to place at the image's insertion point.</param>
		/// <param name="uVector">The image's U-axis direction vector.</param>
		/// <param name="vVector">The image's V-axis direction vector.</param>
		/// <param name="frameColor">The color of the image frame.</param>
		/// <param name="frameLineWeightCodeOrPixels">The thickness of the image frame.</param>
		public TransformedImageDrawable(System.Drawing.Image image, object imageLock, Polyline4D clip,
			Polyline4D frame, Vector4D insertionPoint, Vector4D uVector, Vector4D vVector,
			System.Drawing.Color frameColor, short frameLineWeightCodeOrPixels) :
			base((ArgbColor) frameColor, frameLineWeightCodeOrPixels)
		{
			image_ = image;
			imageLock_ = imageLock;
			clipBoundary_ = clip;
			frameBoundary_ = frame;
			// A negative height flips the image vertically so its rows run upward in the Y-up
			// image plane.
			imageBounds_ = new System.Drawing.RectangleF(0, image.Height,
				image.Width, -image.Height);
			imageFrameBounds_ = new System.Drawing.RectangleF(-0.5F, -0.5F,
				image.Width, image.Height);
			insertPoint_ = insertionPoint;
			uVector_ = uVector;
			vVector_ = vVector;
		}

		/// <inheritdoc />
		public void Render(GdiRenderState drawArgs)
		{
			if (image_ != null)
			{
				System.Drawing.Graphics graphics = drawArgs.Graphics;
				Matrix4D transformation = drawArgs.Matrix;
				// The transform and clip are saved so they can be restored and this image leaves
				// the Graphics as it found it.
				System.Drawing.Drawing2D.Matrix oldTransform = graphics.Transform;
				System.Drawing.Drawing2D.GraphicsPath clipPath = null;
				System.Drawing.Region oldClip = null;
				System.Drawing.Region newClip = null;
				if (clipBoundary_ != null)
				{
					clipPath = new System.Drawing.Drawing2D.GraphicsPath();
					System.Drawing.PointF[] clipPoints =
						new System.Drawing.PointF[clipBoundary_.Count];
					for (int i = 0; i < clipBoundary_.Count; ++i)
					{
						clipPoints[i] = transformation.TransformToPointF(clipBoundary_[i]);
					}
					clipPath.AddPolygon(clipPoints);
					oldClip = graphics.Clip;
					newClip = new System.Drawing.Region(clipPath);
					graphics.Clip = newClip;
				}

				// uVector_ and vVector_ are transformed as points, so the axes are their offsets
				// from the transformed origin.
				Point3D origin = transformation.TransformToPoint3D(insertPoint_);
				Point3D u = transformation.TransformToPoint3D(uVector_);
				Point3D v = transformation.TransformToPoint3D(vVector_);
				Vector3D xAxis = u - origin;
				Vector3D yAxis = v - origin;
				// The affine matrix maps image units onto the screen with xAxis and yAxis as
				// columns and origin as translation; this drops any depth or perspective.
				System.Drawing.Drawing2D.Matrix matrix =
					new System.Drawing.Drawing2D.Matrix((float) xAxis.X,
					(float) xAxis.Y, (float) yAxis.X, (float) yAxis.Y, (float) origin.X, (float) origin.Y);

				// Draw image in the specified transform.
				graphics.Transform = matrix;
				// The same image may be shared between threads, so drawing it is serialized on
				// imageLock_.
				lock (imageLock_)
				{
					graphics.DrawImage(image_, imageBounds_, imageFrameBounds_,
						System.Drawing.GraphicsUnit.Pixel);
				}

				graphics.Transform = oldTransform;
				matrix.Dispose();

				// Draw frame.
				if (frameBoundary_ != null && frameBoundary_.Count > 0 &&
					drawArgs.Config.DrawImageFrame)
				{
					System.Drawing.PointF[] points = new System.Drawing.PointF[frameBoundary_.Count];
					for (int i = 0; i < frameBoundary_.Count; ++i)
					{
						points[i] = transformation.TransformToPointF(frameBoundary_[i]);
					}
					// The frame is drawn after the transform is restored because its points are
					// already in screen space.
					graphics.DrawPolygon(ConfigurePenWithWeight(drawArgs), points);
				}

				if (newClip != null)
				{
					// Limit effect of clip to this item only.
					graphics.Clip = oldClip;
					// Even though the clipping seems to be based on the polygon created above
					// opposed to 'path' it seems that drawing the path, which is sure to be a subset
					// of the drawn polygon, seems to remove the sharp edges of the clip, so the
					// drawing looks the same as normal.
					graphics.DrawPath(ConfigurePenWithWeight(drawArgs), clipPath);
					// Clip region and path are disposed only after the outline of the path has
					// been drawn.
					newClip.Dispose();
					clipPath.Dispose();
				}
			}
		}

		/// <inheritdoc />
		public void Render(RasterContext drawArgs)
		{
			// This cast throws unless the raster context is in fact a GdiRenderState.
			Render((GdiRenderState) drawArgs);
		}

		/// <summary>
		/// Grows the provided bounds to encompass this primitive's geometry.
		/// </summary>
		/// <param name="boundsInModel">Calculated extents of model(s) geometry are accumulated in this Bounds.</param>
		/// <param name="xform">The World->Model transformation.</param>
		public void UpdateBounds(Bounds3D boundsInModel, Matrix4D xform)
		{
			if (frameBoundary_ != null)
			{
				// Only the frame extends the bounds; without a frame the image adds nothing to the
				// extents.
				foreach (Vector4D pt in frameBoundary_)
				{
					boundsInModel.Update(xform.Transform(pt));
				}
			}
		}

		/// <summary>
		/// Transform this primitive's geometry with the supplied transformer.
		/// </summary>
		/// <param name="transformer">Any transformer of math points.</param>
		/// <param name="gfxConfig">Graphics Config</param>
		public void Transform(ITransformer4D transformer, GraphicsConfig gfxConfig)
		{
			if (clipBoundary_ != null)
			{
				// Points are updated in place, so the transformer changes the clip and frame
				// polylines this object holds.
				for (int i = clipBoundary_.Count - 1; i >= 0; --i)
				{
					clipBoundary_[i] = transformer.Transform(clipBoundary_[i]);
				}
			}
			if (frameBoundary_ != null)
			{
				for (int i = frameBoundary_.Count - 1; i >= 0; --i)
				{
					frameBoundary_[i] =
						transformer.Transform(frameBoundary_[i]);
				}
			}
			insertPoint_ = transformer.Transform(insertPoint_);
			uVector_ = transformer.Transform(uVector_);
			vVector_ = transformer.Transform(vVector_);
		}

		private System.Drawing.Image image_;
		// For shared images you use a lock when drawing with them, because
		// Image considers itself thread safe just for reading, but it is not
		// after all. See http://support.microsoft.com/kb/814675
		private object imageLock_;
		/// <summary>
		/// An optional clipping boundary, in 3D coordinates.
		/// </summary>
		private Polyline4D clipBoundary_;
		/// <summary>
		/// An optional frame boundary, in 3D coordinates.
		/// </summary>
		private Polyline4D frameBoundary_;
		private System.Drawing.RectangleF imageBounds_;
		// Just the image bounds shifted half a pixel down and to the left.
		// This is an attempt to not extend our bounds over the edge of
		// the image.
		private System.Drawing.RectangleF imageFrameBounds_;
		private Vector4D insertPoint_;
		private Vector4D uVector_;
		private Vector4D vVector_;

		private static readonly Vector2D imageFrameShift_ = new Vector2D(0.5, 0.5);
	}
}

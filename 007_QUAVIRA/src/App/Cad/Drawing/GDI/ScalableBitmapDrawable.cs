using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.GDI
{
	/// <summary>
	/// Draws a bitmap that is created at the resolution needed for the current view.
	/// </summary>
	/// <remarks>
	/// The bitmap is drawn in a plane in the 3D drawing canvas.
	/// </remarks>
	internal class ScalableBitmapDrawable : ICadDrawable
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="bitmapProvider">Creates the bitmap at a requested pixel size.</param>
		/// <param name="clip">Optional clipping boundary.</param>
		/// <param name="size">The size of the image in image units.</param>
		/// <param name="insertionPoint">The point to place at the image's insertion point.</param>
		/// <param name="uVector">The image's U-axis direction vector.</param>
		/// <param name="vVector">The image's V-axis direction vector.</param>
		public ScalableBitmapDrawable(IBitmapProvider bitmapProvider, Polyline4D clip, Size2D size,
			Vector4D insertionPoint, Vector4D uVector, Vector4D vVector)
		{
			bitmapProvider_ = bitmapProvider;
			clipBoundary_ = clip;
			size_ = size;
			insertPoint_ = insertionPoint;
			uVector_ = uVector;
			vVector_ = vVector;
		}

		/// <inheritdoc />
		public void Render(GdiRenderState drawArgs)
		{
			if (bitmapProvider_ != null)
			{
				Matrix4D transformation = drawArgs.Matrix;
				Point3D origin = transformation.TransformToPoint3D(insertPoint_);
				Point3D u = transformation.TransformToPoint3D(uVector_);
				Point3D v = transformation.TransformToPoint3D(vVector_);
				Vector3D xAxis = u - origin;
				Vector3D yAxis = v - origin;
				// If the image plane maps to a line on screen, with no X span or no Y span,
				// nothing is drawn and no clip is set.
				if ((xAxis.X != 0 || yAxis.X != 0) && (xAxis.Y != 0 || yAxis.Y != 0))
				{
					System.Drawing.Graphics graphics = drawArgs.Graphics;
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

					using (System.Drawing.Drawing2D.Matrix matrix =
						new System.Drawing.Drawing2D.Matrix((float) xAxis.X,
						(float) xAxis.Y, (float) yAxis.X, (float) yAxis.Y, (float) origin.X, (float) origin.Y))
					{
						graphics.Transform = matrix;
						// The longer transformed axis gives the screen pixels per image unit, so
						// size 100 at scale 2.5 asks for 250 pixels.
						double scale = System.Math.Max(xAxis.GetLength(), yAxis.GetLength());
						if (scale > 0)
						{
							System.Drawing.RectangleF imageBounds = new System.Drawing.RectangleF(0,
								(float) size_.Y, (float) size_.X, -(float) size_.Y);
							int pixelWidth = (int) System.Math.Round(size_.X * scale);
							int pixelHeight = (int) System.Math.Round(size_.Y * scale);
							int maxSize = drawArgs.Config.MaxScalableImageSize;
							// The longer side is capped at MaxScalableImageSize keeping the
							// aspect: 3000x1500 with a cap of 2000 gives 2000x1000.
							if (pixelWidth >= pixelHeight)
							{
								if (pixelWidth > maxSize)
								{
									pixelHeight = (int) System.Math.Round((double) pixelHeight * maxSize / pixelWidth);
									pixelWidth = maxSize;
								}
							}
							else if (pixelHeight > maxSize)
							{
								pixelWidth = (int) System.Math.Round((double) pixelWidth * maxSize / pixelHeight);
								pixelHeight = maxSize;
							}
							// The bitmap bounds shifted half a pixel.
							System.Drawing.RectangleF bitmapBounds = new System.Drawing.RectangleF(-0.5F, -0.5F,
								pixelWidth, pixelHeight);
							// A new bitmap is made and disposed on every draw; a null result just
							// draws nothing.
							using (System.Drawing.Bitmap bitmap =
								bitmapProvider_.CreateBitmap(new System.Drawing.Size(pixelWidth, pixelHeight)))
							{
								if (bitmap != null)
								{
									graphics.DrawImage(bitmap, imageBounds, bitmapBounds,
										System.Drawing.GraphicsUnit.Pixel);
								}
							}
							// The transform is restored only when scale is positive; otherwise the
							// image matrix stays on the Graphics past this call.
							graphics.Transform = oldTransform;
						}
					}

					if (newClip != null)
					{
						// Limit effect of clip to this item only.
						graphics.Clip = oldClip;
						newClip.Dispose();
						clipPath.Dispose();
					}
				}
			}
		}

		/// <inheritdoc />
		public void Render(RasterContext drawArgs)
		{
		}

		/// <summary>
		/// Grows the provided bounds to encompass the image corners.
		/// </summary>
		/// <param name="boundsInModel">Calculated extents of model(s) geometry are accumulated in this Bounds.</param>
		/// <param name="xform">The World->Model transformation.</param>
		public void UpdateBounds(Bounds3D boundsInModel, Matrix4D xform)
		{
			// The corners are the insertion point plus the U and V offsets scaled by the image
			// size, covering the whole image rectangle.
			Vector4D uSpan = (uVector_ - insertPoint_) * size_.X;
			Vector4D vSpan = (vVector_ - insertPoint_) * size_.Y;
			boundsInModel.Update(xform.TransformTo3D(insertPoint_));
			boundsInModel.Update(xform.TransformTo3D(insertPoint_ + uSpan));
			boundsInModel.Update(xform.TransformTo3D(insertPoint_ + vSpan));
			boundsInModel.Update(xform.TransformTo3D(insertPoint_ + uSpan + vSpan));
		}

		/// <summary>
		/// Transform this primitive's geometry with the supplied transformer.
		/// </summary>
		/// <param name="transformer">Any transformer of math points.</param>
		/// <param name="gfxConfig">Graphics Config</param>
		public void Transform(ITransformer4D transformer, GraphicsConfig gfxConfig)
		{
			insertPoint_ = transformer.Transform(insertPoint_);
			uVector_ = transformer.Transform(uVector_);
			vVector_ = transformer.Transform(vVector_);
		}

		private IBitmapProvider bitmapProvider_;
		/// <summary>
		/// An optional clipping boundary, in 3D coordinates.
		/// </summary>
		private Polyline4D clipBoundary_;
		private Size2D size_;
		private Vector4D insertPoint_;
		private Vector4D uVector_;
		private Vector4D vVector_;

		private static readonly Vector2D imageFrameShift_ = new Vector2D(0.5, 0.5);
	}
}

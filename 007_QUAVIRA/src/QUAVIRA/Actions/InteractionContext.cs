using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Actions
{
	/// <summary>
	/// Where interaction happens: the canvas, the projection from world coordinates to it, and
	/// how lengths are shown.
	/// </summary>
	public class InteractionContext
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public InteractionContext( Rectangle2D canvasRectangle, Matrix4D projectionTransform, bool projectionFlipsOrientation, ArgbColor backgroundColor )
		{
			canvasRectangle_ = canvasRectangle;
			projectionTransform_ = projectionTransform;
			inverseProjectionTransform_ = projectionTransform.GetInverse();
			projectionFlipsOrientation_ = projectionFlipsOrientation;
			backgroundColor_ = backgroundColor;
		}

		/// <summary>
		/// The canvas.
		/// </summary>
		public Rectangle2D CanvasRectangle => canvasRectangle_;

		/// <summary>
		/// From world coordinates to the canvas.
		/// </summary>
		public Matrix4D ProjectionTransform => projectionTransform_;

		/// <summary>
		/// From the canvas to world coordinates.
		/// </summary>
		public Matrix4D InverseProjectionTransform => inverseProjectionTransform_;

		/// <summary>
		/// Whether the projection mirrors (a canvas with Y downward).
		/// </summary>
		public bool ProjectionFlipsOrientation => projectionFlipsOrientation_;

		/// <summary>
		/// The canvas's background colour.
		/// </summary>
		public ArgbColor BackgroundColor => backgroundColor_;

		/// <summary>
		/// The format lengths are shown in.
		/// </summary>
		public string LengthFormatString
		{
			get => lengthFormatString_;
			set => lengthFormatString_ = value;
		}

		readonly Rectangle2D canvasRectangle_;
		readonly Matrix4D projectionTransform_;
		readonly Matrix4D inverseProjectionTransform_;
		readonly bool projectionFlipsOrientation_;
		readonly ArgbColor backgroundColor_;
		string lengthFormatString_ = "0.####";
	}
}

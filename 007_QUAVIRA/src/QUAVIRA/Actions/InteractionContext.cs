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
			projectionTransform_ = projectionTransform;
			inverseProjectionTransform_ = projectionTransform.GetInverse();
			backgroundColor_ = backgroundColor;
		}

		/// <summary>
		/// From world coordinates to the canvas.
		/// </summary>
		public Matrix4D ProjectionTransform => projectionTransform_;

		/// <summary>
		/// From the canvas to world coordinates.
		/// </summary>
		public Matrix4D InverseProjectionTransform => inverseProjectionTransform_;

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

		readonly Matrix4D projectionTransform_;
		readonly Matrix4D inverseProjectionTransform_;
		readonly ArgbColor backgroundColor_;
		string lengthFormatString_ = "0.####";
	}
}

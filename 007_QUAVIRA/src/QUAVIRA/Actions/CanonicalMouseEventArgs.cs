using System;
using QUAVIRA.Math;

namespace QUAVIRA.Actions
{
	/// <summary>
	/// A mouse event on the canvas; its world position can be replaced by a constrained one.
	/// </summary>
	public class CanonicalMouseEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor taking the position on the canvas.
		/// </summary>
		public CanonicalMouseEventArgs( Point2D position )
		{
			position_ = position;
		}

		/// <summary>
		/// The position on the canvas.
		/// </summary>
		public Point2D Position => position_;

		/// <summary>
		/// The world position: the one set, else the canvas position carried back by the
		/// context's projection.
		/// </summary>
		public Point3D GetWcsPosition( InteractionContext context )
		{
			return wcsPosition_ ?? context.InverseProjectionTransform.TransformTo3D( position_ );
		}

		/// <summary>
		/// Replaces the world position.
		/// </summary>
		public void SetWcsPosition( Point3D position, bool constrained )
		{
			wcsPosition_ = position;
		}

		readonly Point2D position_;
		Point3D? wcsPosition_;
	}

	/// <summary>
	/// A mouse event an interactor has processed, with its context.
	/// </summary>
	public class InteractorMouseEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public InteractorMouseEventArgs( CanonicalMouseEventArgs mouseEventArgs, InteractionContext interactionContext )
		{
			MouseEventArgs = mouseEventArgs;
			InteractionContext = interactionContext;
		}

		/// <summary>
		/// The mouse event.
		/// </summary>
		public CanonicalMouseEventArgs MouseEventArgs { get; }

		/// <summary>
		/// The context it happened in.
		/// </summary>
		public InteractionContext InteractionContext { get; }
	}
}

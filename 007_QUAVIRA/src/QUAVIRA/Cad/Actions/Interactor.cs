using System;
using System.Windows.Forms;
using QUAVIRA.Actions;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Windows.Forms;

namespace QUAVIRA.Cad.Actions
{
	/// <summary>
	/// Creates or edits an entity with the mouse, through its control points.
	/// </summary>
	public abstract class Interactor
	{
		/// <summary>
		/// Constructor taking the entity worked on.
		/// </summary>
		protected Interactor( DxfEntity entity )
		{
			entity_ = entity;
		}

		/// <summary>
		/// The entity worked on.
		/// </summary>
		public DxfEntity Entity => entity_;

		/// <summary>
		/// The entity's control points.
		/// </summary>
		public IControlPointCollection ControlPoints => entity_.InteractionControlPoints;

		/// <summary>
		/// The control point being placed or moved.
		/// </summary>
		public int ControlPointIndex
		{
			get => controlPointIndex_;
			set => controlPointIndex_ = value;
		}

		/// <summary>
		/// Whether the interactor takes mouse events.
		/// </summary>
		public bool IsActive => isActive_;

		/// <summary>
		/// The template the control points are shown with, if any.
		/// </summary>
		public virtual IControlPoint ControlPointTemplate => null;

		/// <summary>
		/// Raised when the interactor becomes active.
		/// </summary>
		public event EventHandler Activated;

		/// <summary>
		/// Raised when it stops being active.
		/// </summary>
		public event EventHandler Deactivated;

		/// <summary>
		/// Raised when it changed the entity.
		/// </summary>
		public event EventHandler<EntityEventArgs> EntityChanged;

		/// <summary>
		/// Starts taking mouse events.
		/// </summary>
		public void Activate()
		{
			if ( !isActive_ )
			{
				isActive_ = true;
				OnActivated( EventArgs.Empty );
			}
		}

		/// <summary>
		/// Stops taking mouse events.
		/// </summary>
		public void Deactivate()
		{
			if ( isActive_ )
			{
				isActive_ = false;
				OnDeactivated( EventArgs.Empty );
			}
		}

		/// <summary>
		/// Handles a mouse move; true when it was used.
		/// </summary>
		public virtual bool ProcessMouseMove( CanonicalMouseEventArgs e, InteractionContext context )
		{
			return false;
		}

		/// <summary>
		/// Handles a released mouse button; true when it was used.
		/// </summary>
		public virtual bool ProcessMouseButtonUp( CanonicalMouseEventArgs e, InteractionContext context )
		{
			return false;
		}

		/// <summary>
		/// What shows the interactor on a WinForms control, if anything.
		/// </summary>
		public virtual IInteractorWinFormsDrawable CreateWinFormsDrawable( InteractionContext context, Control hostControl )
		{
			return null;
		}

		/// <summary>
		/// Raises <see cref="Activated"/>.
		/// </summary>
		protected virtual void OnActivated( EventArgs e )
		{
			Activated?.Invoke( this, e );
		}

		/// <summary>
		/// Raises <see cref="Deactivated"/>.
		/// </summary>
		protected virtual void OnDeactivated( EventArgs e )
		{
			Deactivated?.Invoke( this, e );
		}

		/// <summary>
		/// Raises <see cref="EntityChanged"/>.
		/// </summary>
		protected virtual void OnEntityChanged( EntityEventArgs e )
		{
			EntityChanged?.Invoke( this, e );
		}

		readonly DxfEntity entity_;
		int controlPointIndex_;
		bool isActive_;
	}
}

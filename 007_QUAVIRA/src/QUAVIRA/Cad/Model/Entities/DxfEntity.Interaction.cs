using System.Drawing;
using QUAVIRA.Actions;
using QUAVIRA.Cad.Actions;
using QUAVIRA.Math;
using QUAVIRA.Windows.Forms;

namespace QUAVIRA.Cad.Model.Entities
{
	public abstract partial class DxfEntity
	{
		/// <summary>
		/// The entity's control points for the interactors; none by default.
		/// </summary>
		public virtual IControlPointCollection InteractionControlPoints => ControlPointCollection.Empty;

		/// <summary>
		/// An interactor that creates this entity by placing its control points; the
		/// transaction is committed when the last is placed.
		/// </summary>
		public virtual Interactor CreateCreateInteractor( Transaction transaction )
		{
			return new DefaultCreateInteractor( this, transaction );
		}

		/// <summary>
		/// An interactor that edits this entity by moving its control points.
		/// </summary>
		public virtual Interactor CreateEditInteractor()
		{
			return new DefaultEditInteractor( this );
		}

		/// <summary>
		/// Creates an entity: the mouse moves the current control point, a click fixes it and
		/// goes to the next (adding one where the count may grow); with a fixed count the last
		/// click commits the transaction.
		/// </summary>
		public class DefaultCreateInteractor : Interactor
		{
			/// <summary>
			/// Constructor taking the entity and the transaction that creates it.
			/// </summary>
			public DefaultCreateInteractor( DxfEntity entity, ITransaction transaction )
				: base( entity )
			{
				transaction_ = transaction;
			}

			/// <summary>
			/// The transaction that creates the entity.
			/// </summary>
			public ITransaction Transaction => transaction_;

			/// <inheritdoc />
			public override bool ProcessMouseMove( CanonicalMouseEventArgs e, InteractionContext context )
			{
				if ( !IsActive || ControlPointIndex >= ControlPoints.Count )
					return false;
				ControlPoints.Set( ControlPointIndex, e.GetWcsPosition( context ) );
				OnEntityChanged( new EntityEventArgs( Entity ) );
				return true;
			}

			/// <inheritdoc />
			public override bool ProcessMouseButtonUp( CanonicalMouseEventArgs e, InteractionContext context )
			{
				if ( !IsActive )
					return false;
				Point3D position = e.GetWcsPosition( context );
				if ( ControlPointIndex < ControlPoints.Count )
					ControlPoints.Set( ControlPointIndex, position );
				if ( ControlPointIndex + 1 < ControlPoints.Count )
					++ControlPointIndex;
				else if ( !ControlPoints.IsCountFixed )
				{
					ControlPoints.Insert( ControlPoints.Count );
					++ControlPointIndex;
					ControlPoints.Set( ControlPointIndex, position );
				}
				else
				{
					transaction_.Commit();
					Deactivate();
				}
				OnEntityChanged( new EntityEventArgs( Entity ) );
				return true;
			}

			/// <inheritdoc />
			public override IInteractorWinFormsDrawable CreateWinFormsDrawable( InteractionContext context, System.Windows.Forms.Control hostControl )
			{
				return new WinFormsDrawable( this );
			}

			readonly ITransaction transaction_;

			/// <summary>
			/// Shows the control points of the interactor's entity as small squares.
			/// </summary>
			public class WinFormsDrawable : IInteractorWinFormsDrawable
			{
				/// <summary>
				/// Constructor taking the interactor.
				/// </summary>
				public WinFormsDrawable( Interactor interactor )
				{
					interactor_ = interactor;
				}

				/// <inheritdoc />
				public virtual void Draw( Graphics graphics, InteractionContext context )
				{
					IControlPointCollection points = interactor_.ControlPoints;
					for ( int i = 0; i < points.Count; ++i )
					{
						Point2D p = context.ProjectionTransform.TransformTo2D( points.Get( i ) );
						graphics.DrawRectangle( Pens.Black, (float)p.X - 3, (float)p.Y - 3, 6, 6 );
					}
				}

				readonly Interactor interactor_;
			}
		}

		/// <summary>
		/// Edits an entity: while active, the mouse moves the current control point.
		/// </summary>
		public class DefaultEditInteractor : Interactor
		{
			/// <summary>
			/// Constructor taking the entity.
			/// </summary>
			public DefaultEditInteractor( DxfEntity entity )
				: base( entity )
			{
			}

			/// <inheritdoc />
			public override bool ProcessMouseMove( CanonicalMouseEventArgs e, InteractionContext context )
			{
				if ( !IsActive || ControlPointIndex >= ControlPoints.Count )
					return false;
				ControlPoints.Set( ControlPointIndex, e.GetWcsPosition( context ) );
				OnEntityChanged( new EntityEventArgs( Entity ) );
				return true;
			}

			/// <inheritdoc />
			public override bool ProcessMouseButtonUp( CanonicalMouseEventArgs e, InteractionContext context )
			{
				if ( !ProcessMouseMove( e, context ) )
					return false;
				Deactivate();
				return true;
			}
		}
	}
}

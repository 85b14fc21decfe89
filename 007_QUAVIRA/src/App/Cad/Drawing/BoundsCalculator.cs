using QUAVIRA.Cad.Drawing.Wireframe;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// Adds the extents of what a model draws to bounds: its model space, a layout, or model space
	/// under a transform.
	/// </summary>
	public class BoundsCalculator
	{
		/// <summary>
		/// Creates a calculator with new, empty bounds.
		/// </summary>
		public BoundsCalculator()
			: this( new Bounds3D() )
		{
		}

		/// <summary>
		/// Creates a calculator that adds to <paramref name="bounds"/>.
		/// </summary>
		public BoundsCalculator( Bounds3D bounds )
		{
			bounds_ = bounds;
		}

		/// <summary>
		/// The bounds added to.
		/// </summary>
		public Bounds3D Bounds
		{
			get { return bounds_; }
		}

		/// <summary>
		/// Adds the extents of the model space of <paramref name="model"/>.
		/// </summary>
		public void GetBounds( DxfModel model )
		{
			GetBounds( model, Matrix4D.Identity );
		}

		/// <summary>
		/// Adds the extents of the model space of <paramref name="model"/> transformed by
		/// <paramref name="transform"/>.
		/// </summary>
		public void GetBounds( DxfModel model, Matrix4D transform )
		{
			AddBounds( model, model.ModelLayout, DrawableUtil.CreateDrawables( null, config_, model, transform ) );
		}

		/// <summary>
		/// Adds the extents of what <paramref name="layout"/> of <paramref name="model"/> shows.
		/// </summary>
		public void GetBounds( DxfModel model, DxfLayout layout )
		{
			AddBounds( model, layout, DrawableUtil.CreateDrawables( null, config_, model, layout ) );
		}

		private void AddBounds( DxfModel model, DxfLayout layout, IDrawable drawable )
		{
			DrawableDrawContext drawContext = new DrawableDrawContext( model, layout, config_ );
			drawContext.SetTransforms( Matrix4D.Identity, Matrix4D.Identity, false );
			drawable.GetWorldBounds( drawContext, bounds_, false );
		}

		private readonly Bounds3D bounds_;
		private readonly GraphicsConfig config_ = GraphicsConfig.WhiteBackground;
	}
}

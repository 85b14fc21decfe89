using QUAVIRA.Cad.Drawing;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// The plot style that draws an owner as it is: its own colour and line weight, resolved in
	/// the draw context, unscreened.
	/// </summary>
	public class DefaultPlotStyle : IPlotStyle
	{
		private readonly IPlotPropertyOwner plotPropertyOwner_;
		private readonly DrawContext drawContext_;

		public DefaultPlotStyle( IPlotPropertyOwner plotPropertyOwner, DrawContext drawContext )
		{
			plotPropertyOwner_ = plotPropertyOwner;
			drawContext_ = drawContext;
		}

		public virtual Color Color
		{
			get { return Color.CreateFrom( plotPropertyOwner_.GetEntityColor( drawContext_ ) ); }
		}

		public virtual short LineWeight
		{
			get { return plotPropertyOwner_.GetLineWeight( drawContext_ ); }
		}

		public virtual float ScreeningNormalized
		{
			get { return 1f; }
		}
	}
}

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// The plot layout flags of plot settings (DXF group code 70).
	/// </summary>
	[System.Flags]
	public enum PlotLayoutFlags : short
	{
		/// <summary>No flag set.</summary>
		None = 0,
		/// <summary>Viewport borders are plotted.</summary>
		PlotViewportBorders = 1,
		/// <summary>Plot styles are shown.</summary>
		ShowPlotStyles = 2,
		/// <summary>The plot is centered.</summary>
		PlotCentered = 4,
		/// <summary>Hidden lines are removed.</summary>
		PlotHidden = 8,
		/// <summary>A standard scale is used.</summary>
		UseStandardScale = 16,
		/// <summary>Plot styles are applied.</summary>
		PlotPlotStyles = 32,
		/// <summary>Line weights are scaled.</summary>
		ScaleLineWeights = 64,
		/// <summary>Line weights are plotted.</summary>
		PrintLineWeights = 128,
		/// <summary>Paper space viewports are drawn before the paper space entities.</summary>
		DrawViewportsFirst = 512,
		/// <summary>The settings belong to model space.</summary>
		ModelType = 1024,
		/// <summary>The paper is updated.</summary>
		UpdatePaper = 2048,
		/// <summary>The view zooms to the paper on update.</summary>
		ZoomToPaperOnUpdate = 4096,
		/// <summary>The settings are being initialized.</summary>
		Initializing = 8192,
		/// <summary>The previous plot settings are used.</summary>
		PrevPlotInit = 16384,
	}
}

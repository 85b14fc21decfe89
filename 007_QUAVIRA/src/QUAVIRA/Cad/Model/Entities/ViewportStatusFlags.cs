namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Viewport status flags.
	/// </summary>
	[System.Flags]
	public enum ViewportStatusFlags
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>Perspective mode.</summary>
		PerspectiveMode = 1,
		/// <summary>Front clipping.</summary>
		FrontClipping = 2,
		/// <summary>Back clipping.</summary>
		BackClipping = 4,
		/// <summary>Ucs follow mode.</summary>
		UcsFollowMode = 8,
		/// <summary>Front clipping not at camera.</summary>
		FrontClippingNotAtCamera = 16,
		/// <summary>Ucs icon visible.</summary>
		UcsIconVisible = 32,
		/// <summary>Ucs icon at origin.</summary>
		UcsIconAtOrigin = 64,
		/// <summary>Fast zoom.</summary>
		FastZoom = 128,
		/// <summary>Snap mode.</summary>
		SnapMode = 256,
		/// <summary>Grid mode.</summary>
		GridMode = 512,
		/// <summary>Isometric snap style.</summary>
		IsometricSnapStyle = 1024,
		/// <summary>Hide plot.</summary>
		HidePlot = 2048,
		/// <summary>Iso pair top.</summary>
		IsoPairTop = 4096,
		/// <summary>Iso pair right.</summary>
		IsoPairRight = 8192,
		/// <summary>Zoom locking.</summary>
		ZoomLocking = 16384,
		/// <summary>Always enabled.</summary>
		AlwaysEnabled = 32768,
		/// <summary>Non rectangular clipping.</summary>
		NonRectangularClipping = 65536,
		/// <summary>Off.</summary>
		Off = 131072,
		/// <summary>Grid beyond limits.</summary>
		GridBeyondLimits = 262144,
		/// <summary>Adaptive grid.</summary>
		AdaptiveGrid = 524288,
		/// <summary>Subdivision below spacing.</summary>
		SubdivisionBelowSpacing = 1048576,
		/// <summary>Grid follows workplane.</summary>
		GridFollowsWorkplane = 2097152
	}
}

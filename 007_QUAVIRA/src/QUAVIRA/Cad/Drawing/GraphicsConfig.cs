using System;
using QUAVIRA.Cad.Model;
using QUAVIRA.Drawing;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// What to do with a hatch whose pattern would need more lines or dashes than the limits of
	/// <see cref="GraphicsConfig"/> allow.
	/// </summary>
	public enum HatchOverflowHandling
	{
		/// <summary>
		/// Draw nothing of the hatch.
		/// </summary>
		Discard,
		/// <summary>
		/// Fill the hatch area instead.
		/// </summary>
		SolidFill,
		/// <summary>
		/// Draw only the boundary loops.
		/// </summary>
		DrawBoundary
	}

	/// <summary>
	/// The settings with which a drawing is rendered: colours, resolution, how finely curves and
	/// text are approximated, and the limits that keep line types and hatches from producing
	/// unbounded output. The presets are shared; <see cref="Clone"/> one before changing it.
	/// </summary>
	/// <remarks>
	/// A flatten epsilon that is negative is relative: its magnitude times the size of the shape
	/// being flattened gives the largest distance between a curve and its approximation.
	/// </remarks>
	public class GraphicsConfig : ICloneable
	{
		/// <summary>
		/// Black lines on white: indexed colours are drawn as they are.
		/// </summary>
		public static readonly GraphicsConfig WhiteBackground = new GraphicsConfig( ArgbColors.White, false );

		/// <summary>
		/// White background; an indexed colour equal to the background (colour 7, white) is drawn
		/// black, so that it stays visible.
		/// </summary>
		public static readonly GraphicsConfig WhiteBackgroundCorrectForBackColor = new GraphicsConfig( ArgbColors.White, true );

		/// <summary>
		/// Black background: indexed colours are drawn as they are.
		/// </summary>
		public static readonly GraphicsConfig BlackBackground = new GraphicsConfig( ArgbColors.Black, false );

		/// <summary>
		/// Black background; an indexed colour equal to the background is drawn white.
		/// </summary>
		public static readonly GraphicsConfig BlackBackgroundCorrectForBackColor = new GraphicsConfig( ArgbColors.Black, true );

		/// <summary>
		/// Looks like a drawing in AutoCAD's model space on a white background: colours equal to the
		/// background are corrected, line weights are not shown and text is drawn as geometry.
		/// </summary>
		public static readonly GraphicsConfig AcadLikeWithWhiteBackground = CreateAcadLike( ArgbColors.White );

		private ArgbColor backColor_;
		private ArgbColor selectionColor_ = new ArgbColor( 255, 128, 0 );
		private ArgbColor? fixedForegroundColor_;
		private ArgbColor[] indexedColors_ = DxfIndexedColorSet.AcadClassicIndexedColors;
		private PlotStyleProvider plotStyleProvider_;
		private double dotsPerInch_ = 96.0;
		private int noOfArcLineSegments_ = 72;
		private int noOfArcLineSegmentsMinimum_ = 8;
		private int noOfTextBezierLineSegments_ = 8;
		private double shapeFlattenEpsilon_ = -0.001;
		private double relativeShapeFlattenEpsilon_ = -0.001;
		private double shapeFlattenEpsilonForBoundsCalculation_ = -0.0001;
		private int maxLineTypeRepeatCount_ = 10000;
		private int maxHatchPatternLineRepeatCount_ = 10000;
		private int maxHatchPatternDashPatternRepeatCount_ = 10000;
		private HatchOverflowHandling hatchOverflowHandling_ = HatchOverflowHandling.SolidFill;
		private int maxScalableImageSize_ = 4096;
		private double nodeSize_ = 5.0;
		private double clippingCoplanarityTolerance_ = 1e-6;
		private double angularTolerance_ = 1e-6;
		private bool displayLineWeight_ = true;
		private bool displayLineType_ = true;
		private bool applyLineType_ = true;
		private bool drawImageFrame_ = true;
		private bool tryDrawingTextAsText_ = true;

		/// <summary>
		/// Creates settings with a white background and no colour correction.
		/// </summary>
		public GraphicsConfig() : this( ArgbColors.White, false )
		{
		}

		/// <summary>
		/// Creates settings with the given background colour; with
		/// <paramref name="correctForBackColor"/> set, indexed colours equal to it are drawn in a
		/// contrasting colour (see <see cref="CorrectIndexedBackgroundPlotStyleProvider"/>).
		/// </summary>
		public GraphicsConfig( ArgbColor backColor, bool correctForBackColor )
		{
			backColor_ = backColor;
			if ( correctForBackColor )
				plotStyleProvider_ = new CorrectIndexedBackgroundPlotStyleProvider( backColor ).GetPlotStyle;
		}

		private static GraphicsConfig CreateAcadLike( ArgbColor backColor )
		{
			GraphicsConfig config = new GraphicsConfig( backColor, true );
			config.displayLineWeight_ = false;
			config.tryDrawingTextAsText_ = false;
			return config;
		}

		/// <summary>
		/// The background colour.
		/// </summary>
		public ArgbColor BackColor
		{
			get { return backColor_; }
			set { backColor_ = value; }
		}

		/// <summary>
		/// The colour in which selected entities are drawn.
		/// </summary>
		public ArgbColor SelectionColor
		{
			get { return selectionColor_; }
			set { selectionColor_ = value; }
		}

		/// <summary>
		/// When set, everything is drawn in this colour instead of the entities' colours.
		/// </summary>
		public ArgbColor? FixedForegroundColor
		{
			get { return fixedForegroundColor_; }
			set { fixedForegroundColor_ = value; }
		}

		/// <summary>
		/// The 256 colours that colour indices stand for.
		/// </summary>
		public ArgbColor[] IndexedColors
		{
			get { return indexedColors_; }
			set { indexedColors_ = value; }
		}

		/// <summary>
		/// Gives the plot style, and so the colour, of each entity drawn; null for the entities' own
		/// colours.
		/// </summary>
		public PlotStyleProvider PlotStyleProvider
		{
			get { return plotStyleProvider_; }
			set { plotStyleProvider_ = value; }
		}

		/// <summary>
		/// The resolution of the output, used to turn line weights (in hundredths of a millimetre)
		/// into pixels.
		/// </summary>
		public double DotsPerInch
		{
			get { return dotsPerInch_; }
			set { dotsPerInch_ = value; }
		}

		/// <summary>
		/// Pixels per hundredth of a millimetre: <see cref="DotsPerInch"/> / 2540.
		/// </summary>
		public double DotsPerHundredthMm
		{
			get { return dotsPerInch_ / 2540.0; }
		}

		/// <summary>
		/// The number of line segments a full circle is approximated by.
		/// </summary>
		public int NoOfArcLineSegments
		{
			get { return noOfArcLineSegments_; }
			set { noOfArcLineSegments_ = value; }
		}

		/// <summary>
		/// The least number of line segments any arc is approximated by.
		/// </summary>
		public int NoOfArcLineSegmentsMinimum
		{
			get { return noOfArcLineSegmentsMinimum_; }
			set { noOfArcLineSegmentsMinimum_ = value; }
		}

		/// <summary>
		/// The number of line segments each curve of a text outline is approximated by.
		/// </summary>
		public int NoOfTextBezierLineSegments
		{
			get { return noOfTextBezierLineSegments_; }
			set { noOfTextBezierLineSegments_ = value; }
		}

		/// <summary>
		/// The largest distance between a curved shape and the lines it is drawn with.
		/// </summary>
		public double ShapeFlattenEpsilon
		{
			get { return shapeFlattenEpsilon_; }
			set { shapeFlattenEpsilon_ = value; }
		}

		/// <summary>
		/// The flatten epsilon of shapes that are clipped, relative to their size.
		/// </summary>
		public double RelativeShapeFlattenEpsilon
		{
			get { return relativeShapeFlattenEpsilon_; }
			set { relativeShapeFlattenEpsilon_ = value; }
		}

		/// <summary>
		/// The flatten epsilon used when only the bounds of a shape are wanted.
		/// </summary>
		public double ShapeFlattenEpsilonForBoundsCalculation
		{
			get { return shapeFlattenEpsilonForBoundsCalculation_; }
			set { shapeFlattenEpsilonForBoundsCalculation_ = value; }
		}

		/// <summary>
		/// The most times a line type pattern is repeated along one segment; a segment that would
		/// need more is drawn continuous.
		/// </summary>
		public int MaxLineTypeRepeatCount
		{
			get { return maxLineTypeRepeatCount_; }
			set { maxLineTypeRepeatCount_ = value; }
		}

		/// <summary>
		/// The most lines one hatch pattern line may produce.
		/// </summary>
		public int MaxHatchPatternLineRepeatCount
		{
			get { return maxHatchPatternLineRepeatCount_; }
			set { maxHatchPatternLineRepeatCount_ = value; }
		}

		/// <summary>
		/// The most dashes one hatch line may produce.
		/// </summary>
		public int MaxHatchPatternDashPatternRepeatCount
		{
			get { return maxHatchPatternDashPatternRepeatCount_; }
			set { maxHatchPatternDashPatternRepeatCount_ = value; }
		}

		/// <summary>
		/// What is drawn for a hatch that exceeds the limits above.
		/// </summary>
		public HatchOverflowHandling HatchOverflowHandling
		{
			get { return hatchOverflowHandling_; }
			set { hatchOverflowHandling_ = value; }
		}

		/// <summary>
		/// The largest width in pixels to which a scalable image is rendered.
		/// </summary>
		public int MaxScalableImageSize
		{
			get { return maxScalableImageSize_; }
			set { maxScalableImageSize_ = value; }
		}

		/// <summary>
		/// The size in pixels of a node (grip), also the distance within which two points count as
		/// one when selecting.
		/// </summary>
		public double NodeSize
		{
			get { return nodeSize_; }
			set { nodeSize_ = value; }
		}

		/// <summary>
		/// How far a shape may lie off a clipping plane and still count as lying in it.
		/// </summary>
		public double ClippingCoplanarityTolerance
		{
			get { return clippingCoplanarityTolerance_; }
			set { clippingCoplanarityTolerance_ = value; }
		}

		/// <summary>
		/// The angle in radians within which two directions count as the same when clipping.
		/// </summary>
		public double AngularTolerance
		{
			get { return angularTolerance_; }
			set { angularTolerance_ = value; }
		}

		/// <summary>
		/// Whether line weights are shown; if not, every line has the fixed pen width.
		/// </summary>
		public bool DisplayLineWeight
		{
			get { return displayLineWeight_; }
			set { displayLineWeight_ = value; }
		}

		/// <summary>
		/// Whether line types are shown; if not, every line is continuous.
		/// </summary>
		public bool DisplayLineType
		{
			get { return displayLineType_; }
			set { displayLineType_ = value; }
		}

		/// <summary>
		/// Whether line types are applied when drawables are made.
		/// </summary>
		public bool ApplyLineType
		{
			get { return applyLineType_; }
			set { applyLineType_ = value; }
		}

		/// <summary>
		/// Whether the frame of raster images is drawn.
		/// </summary>
		public bool DrawImageFrame
		{
			get { return drawImageFrame_; }
			set { drawImageFrame_ = value; }
		}

		/// <summary>
		/// Whether text is handed to the output as text, where it can take it, instead of as
		/// outlines.
		/// </summary>
		public bool TryDrawingTextAsText
		{
			get { return tryDrawingTextAsText_; }
			set { tryDrawingTextAsText_ = value; }
		}

		/// <summary>
		/// Returns a copy that can be changed without changing this one.
		/// </summary>
		public object Clone()
		{
			GraphicsConfig copy = (GraphicsConfig)MemberwiseClone();
			if ( indexedColors_ != null )
				copy.indexedColors_ = (ArgbColor[])indexedColors_.Clone();
			return copy;
		}
	}
}

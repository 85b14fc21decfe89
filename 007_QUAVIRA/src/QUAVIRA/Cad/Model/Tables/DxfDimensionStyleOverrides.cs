using System.Collections;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// Dimension style values that override those of a dimension style: the dimension variables of
	/// the drawing header, or the overrides of one dimension. Each value remembers whether it was
	/// set.
	/// </summary>
	public class DxfDimensionStyleOverrides
	{
		private readonly BitArray overridden_ = new BitArray( 78 );
		private string postFix_ = string.Empty;
		private string alternateDimensioningSuffix_ = string.Empty;
		private double scaleFactor_ = 1;
		private double arrowSize_ = 0.18;
		private double extensionLineOffset_ = 0.0625;
		private double dimensionLineIncrement_ = 0.38;
		private double extensionLineExtension_ = 0.18;
		private double rounding_ = 0;
		private double dimensionLineExtension_ = 0;
		private double plusTolerance_ = 0;
		private double minusTolerance_ = 0;
		private double fixedExtensionLineLength_ = 1;
		private double joggedRadiusDimensionTransverseSegmentAngle_ = System.Math.PI / 4;
		private DimensionTextBackgroundFillMode textBackgroundFillMode_ = DimensionTextBackgroundFillMode.None;
		private Color textBackgroundColor_ = Color.ByBlock;
		private bool generateTolerances_ = false;
		private bool limitsGeneration_ = false;
		private bool textInsideHorizontal_ = true;
		private bool textOutsideHorizontal_ = true;
		private bool suppressFirstExtensionLine_ = false;
		private bool suppressSecondExtensionLine_ = false;
		private DimensionTextVerticalAlignment textVerticalAlignment_ = DimensionTextVerticalAlignment.Centered;
		private ZeroHandling zeroHandling_ = ZeroHandling.SuppressZeroFeetAndExactZeroInches;
		private ZeroHandling angularZeroHandling_ = ZeroHandling.SuppressZeroFeetAndExactZeroInches;
		private ArcLengthSymbolPosition arcLengthSymbolPosition_ = ArcLengthSymbolPosition.BeforeDimensionText;
		private double textHeight_ = 0.18;
		private double centerMarkSize_ = 0.09;
		private double tickSize_ = 0;
		private double alternateUnitScaleFactor_ = 25.4;
		private double linearScaleFactor_ = 1;
		private double textVerticalPosition_ = 0;
		private double toleranceScaleFactor_ = 1;
		private double dimensionLineGap_ = 0.09;
		private double alternateUnitRounding_ = 0;
		private bool alternateUnitDimensioning_ = false;
		private short alternateUnitDecimalPlaces_ = 2;
		private bool textOutsideExtensions_ = false;
		private bool separateArrowBlocks_ = false;
		private bool textInsideExtensions_ = false;
		private bool suppressOutsideExtensions_ = false;
		private Color dimensionLineColor_ = Color.ByBlock;
		private Color extensionLineColor_ = Color.ByBlock;
		private Color textColor_ = Color.ByBlock;
		private short angularDimensionDecimalPlaces_ = 0;
		private short decimalPlaces_ = 4;
		private short toleranceDecimalPlaces_ = 4;
		private AlternateUnitFormat alternateUnitFormat_ = AlternateUnitFormat.Decimal;
		private short alternateUnitToleranceDecimalPlaces_ = 2;
		private AngularUnit angularUnit_ = AngularUnit.DecimalDegrees;
		private FractionFormat fractionFormat_ = default( FractionFormat );
		private LinearUnitFormat linearUnitFormat_ = LinearUnitFormat.Decimal;
		private char decimalSeparator_ = '.';
		private TextMovement textMovement_ = TextMovement.MoveDimensionLineWithText;
		private DimensionTextHorizontalAlignment textHorizontalAlignment_ = DimensionTextHorizontalAlignment.Centered;
		private bool suppressFirstDimensionLine_ = false;
		private bool suppressSecondDimensionLine_ = false;
		private ToleranceAlignment toleranceAlignment_ = ToleranceAlignment.Middle;
		private ZeroHandling toleranceZeroHandling_ = ZeroHandling.SuppressZeroFeetAndExactZeroInches;
		private ZeroHandling alternateUnitZeroHandling_ = ZeroHandling.SuppressZeroFeetAndExactZeroInches;
		private ZeroHandling alternateUnitToleranceZeroHandling_ = ZeroHandling.SuppressZeroFeetAndExactZeroInches;
		private CursorUpdate cursorUpdate_ = CursorUpdate.ControlsDimensionLinePositionOnly;
		private ArrowsTextFitType arrowsTextFit_ = ArrowsTextFitType.MoveTextOrArrows;
		private bool isExtensionLineLengthFixed_ = false;
		private TextDirection textDirection_ = TextDirection.LeftToRight;
		private double mzf_ = 100;
		private string mzs_ = string.Empty;
		private double altMzf_ = 100;
		private string altMzs_ = string.Empty;
		private short dimensionLineWeight_ = LineWeight.ByBlock;
		private short extensionLineWeight_ = LineWeight.ByBlock;
		private DxfTextStyle textStyle_ = null;
		private DxfBlock leaderArrowBlock_ = null;
		private DxfBlock arrowBlock_ = null;
		private DxfBlock firstArrowBlock_ = null;
		private DxfBlock secondArrowBlock_ = null;
		private DxfLineType dimensionLineLineType_ = null;
		private DxfLineType firstExtensionLineLineType_ = null;
		private DxfLineType secondExtensionLineLineType_ = null;

		/// <summary>
		/// Initializes overrides that override nothing and hold the values of a new drawing.
		/// </summary>
		public DxfDimensionStyleOverrides()
		{
		}

		/// <summary>
		/// Gets whether any value is overridden.
		/// </summary>
		public bool HasOverrides
		{
			get
			{
				foreach ( bool overridden in overridden_ )
				{
					if ( overridden )
						return true;
				}
				return false;
			}
		}

		/// <summary>Gets or sets the text around the measurement (DIMPOST); "<>" stands for the measurement. Setting it marks it overridden.</summary>
		public string PostFix
		{
			get { return postFix_; }
			set { postFix_ = value; overridden_[0] = true; }
		}

		/// <summary>Gets or sets the text around the alternate measurement (DIMAPOST). Setting it marks it overridden.</summary>
		public string AlternateDimensioningSuffix
		{
			get { return alternateDimensioningSuffix_; }
			set { alternateDimensioningSuffix_ = value; overridden_[1] = true; }
		}

		/// <summary>Gets or sets the overall scale of sizes (DIMSCALE). Setting it marks it overridden.</summary>
		public double ScaleFactor
		{
			get { return scaleFactor_; }
			set { scaleFactor_ = value; overridden_[2] = true; }
		}

		/// <summary>Gets or sets the arrow size (DIMASZ). Setting it marks it overridden.</summary>
		public double ArrowSize
		{
			get { return arrowSize_; }
			set { arrowSize_ = value; overridden_[3] = true; }
		}

		/// <summary>Gets or sets the gap between the defining points and the extension lines (DIMEXO). Setting it marks it overridden.</summary>
		public double ExtensionLineOffset
		{
			get { return extensionLineOffset_; }
			set { extensionLineOffset_ = value; overridden_[4] = true; }
		}

		/// <summary>Gets or sets the spacing of baseline dimension lines (DIMDLI). Setting it marks it overridden.</summary>
		public double DimensionLineIncrement
		{
			get { return dimensionLineIncrement_; }
			set { dimensionLineIncrement_ = value; overridden_[5] = true; }
		}

		/// <summary>Gets or sets how far extension lines extend past the dimension line (DIMEXE). Setting it marks it overridden.</summary>
		public double ExtensionLineExtension
		{
			get { return extensionLineExtension_; }
			set { extensionLineExtension_ = value; overridden_[6] = true; }
		}

		/// <summary>Gets or sets the rounding of measurements (DIMRND). Setting it marks it overridden.</summary>
		public double Rounding
		{
			get { return rounding_; }
			set { rounding_ = value; overridden_[7] = true; }
		}

		/// <summary>Gets or sets how far the dimension line extends past ticks (DIMDLE). Setting it marks it overridden.</summary>
		public double DimensionLineExtension
		{
			get { return dimensionLineExtension_; }
			set { dimensionLineExtension_ = value; overridden_[8] = true; }
		}

		/// <summary>Gets or sets the upper tolerance (DIMTP). Setting it marks it overridden.</summary>
		public double PlusTolerance
		{
			get { return plusTolerance_; }
			set { plusTolerance_ = value; overridden_[9] = true; }
		}

		/// <summary>Gets or sets the lower tolerance (DIMTM). Setting it marks it overridden.</summary>
		public double MinusTolerance
		{
			get { return minusTolerance_; }
			set { minusTolerance_ = value; overridden_[10] = true; }
		}

		/// <summary>Gets or sets the length of fixed extension lines (DIMFXL). Setting it marks it overridden.</summary>
		public double FixedExtensionLineLength
		{
			get { return fixedExtensionLineLength_; }
			set { fixedExtensionLineLength_ = value; overridden_[11] = true; }
		}

		/// <summary>Gets or sets the angle of the jog of jogged radius dimensions in radians (DIMJOGANG). Setting it marks it overridden.</summary>
		public double JoggedRadiusDimensionTransverseSegmentAngle
		{
			get { return joggedRadiusDimensionTransverseSegmentAngle_; }
			set { joggedRadiusDimensionTransverseSegmentAngle_ = value; overridden_[12] = true; }
		}

		/// <summary>Gets or sets the background of the text (DIMTFILL). Setting it marks it overridden.</summary>
		public DimensionTextBackgroundFillMode TextBackgroundFillMode
		{
			get { return textBackgroundFillMode_; }
			set { textBackgroundFillMode_ = value; overridden_[13] = true; }
		}

		/// <summary>Gets or sets the background colour of the text (DIMTFILLCLR). Setting it marks it overridden.</summary>
		public Color TextBackgroundColor
		{
			get { return textBackgroundColor_; }
			set { textBackgroundColor_ = value; overridden_[14] = true; }
		}

		/// <summary>Gets or sets whether tolerances are appended (DIMTOL). Setting it marks it overridden.</summary>
		public bool GenerateTolerances
		{
			get { return generateTolerances_; }
			set { generateTolerances_ = value; overridden_[15] = true; }
		}

		/// <summary>Gets or sets whether limits are shown instead of the measurement (DIMLIM). Setting it marks it overridden.</summary>
		public bool LimitsGeneration
		{
			get { return limitsGeneration_; }
			set { limitsGeneration_ = value; overridden_[16] = true; }
		}

		/// <summary>Gets or sets whether text inside the extension lines is horizontal (DIMTIH). Setting it marks it overridden.</summary>
		public bool TextInsideHorizontal
		{
			get { return textInsideHorizontal_; }
			set { textInsideHorizontal_ = value; overridden_[17] = true; }
		}

		/// <summary>Gets or sets whether text outside the extension lines is horizontal (DIMTOH). Setting it marks it overridden.</summary>
		public bool TextOutsideHorizontal
		{
			get { return textOutsideHorizontal_; }
			set { textOutsideHorizontal_ = value; overridden_[18] = true; }
		}

		/// <summary>Gets or sets whether the first extension line is left out (DIMSE1). Setting it marks it overridden.</summary>
		public bool SuppressFirstExtensionLine
		{
			get { return suppressFirstExtensionLine_; }
			set { suppressFirstExtensionLine_ = value; overridden_[19] = true; }
		}

		/// <summary>Gets or sets whether the second extension line is left out (DIMSE2). Setting it marks it overridden.</summary>
		public bool SuppressSecondExtensionLine
		{
			get { return suppressSecondExtensionLine_; }
			set { suppressSecondExtensionLine_ = value; overridden_[20] = true; }
		}

		/// <summary>Gets or sets the vertical place of the text (DIMTAD). Setting it marks it overridden.</summary>
		public DimensionTextVerticalAlignment TextVerticalAlignment
		{
			get { return textVerticalAlignment_; }
			set { textVerticalAlignment_ = value; overridden_[21] = true; }
		}

		/// <summary>Gets or sets the zero suppression of measurements (DIMZIN). Setting it marks it overridden.</summary>
		public ZeroHandling ZeroHandling
		{
			get { return zeroHandling_; }
			set { zeroHandling_ = value; overridden_[22] = true; }
		}

		/// <summary>Gets or sets the zero suppression of angles (DIMAZIN). Setting it marks it overridden.</summary>
		public ZeroHandling AngularZeroHandling
		{
			get { return angularZeroHandling_; }
			set { angularZeroHandling_ = value; overridden_[23] = true; }
		}

		/// <summary>Gets or sets where the arc length symbol goes (DIMARCSYM). Setting it marks it overridden.</summary>
		public ArcLengthSymbolPosition ArcLengthSymbolPosition
		{
			get { return arcLengthSymbolPosition_; }
			set { arcLengthSymbolPosition_ = value; overridden_[24] = true; }
		}

		/// <summary>Gets or sets the text height (DIMTXT). Setting it marks it overridden.</summary>
		public double TextHeight
		{
			get { return textHeight_; }
			set { textHeight_ = value; overridden_[25] = true; }
		}

		/// <summary>Gets or sets the size of center marks (DIMCEN). Setting it marks it overridden.</summary>
		public double CenterMarkSize
		{
			get { return centerMarkSize_; }
			set { centerMarkSize_ = value; overridden_[26] = true; }
		}

		/// <summary>Gets or sets the size of ticks drawn instead of arrows; 0 draws arrows (DIMTSZ). Setting it marks it overridden.</summary>
		public double TickSize
		{
			get { return tickSize_; }
			set { tickSize_ = value; overridden_[27] = true; }
		}

		/// <summary>Gets or sets the factor of alternate units (DIMALTF). Setting it marks it overridden.</summary>
		public double AlternateUnitScaleFactor
		{
			get { return alternateUnitScaleFactor_; }
			set { alternateUnitScaleFactor_ = value; overridden_[28] = true; }
		}

		/// <summary>Gets or sets the factor of linear measurements (DIMLFAC). Setting it marks it overridden.</summary>
		public double LinearScaleFactor
		{
			get { return linearScaleFactor_; }
			set { linearScaleFactor_ = value; overridden_[29] = true; }
		}

		/// <summary>Gets or sets the vertical place of the text when DIMTAD is 0 (DIMTVP). Setting it marks it overridden.</summary>
		public double TextVerticalPosition
		{
			get { return textVerticalPosition_; }
			set { textVerticalPosition_ = value; overridden_[30] = true; }
		}

		/// <summary>Gets or sets the height of tolerance text relative to the text height (DIMTFAC). Setting it marks it overridden.</summary>
		public double ToleranceScaleFactor
		{
			get { return toleranceScaleFactor_; }
			set { toleranceScaleFactor_ = value; overridden_[31] = true; }
		}

		/// <summary>Gets or sets the gap around the text in the dimension line (DIMGAP). Setting it marks it overridden.</summary>
		public double DimensionLineGap
		{
			get { return dimensionLineGap_; }
			set { dimensionLineGap_ = value; overridden_[32] = true; }
		}

		/// <summary>Gets or sets the rounding of alternate units (DIMALTRND). Setting it marks it overridden.</summary>
		public double AlternateUnitRounding
		{
			get { return alternateUnitRounding_; }
			set { alternateUnitRounding_ = value; overridden_[33] = true; }
		}

		/// <summary>Gets or sets whether alternate units are shown (DIMALT). Setting it marks it overridden.</summary>
		public bool AlternateUnitDimensioning
		{
			get { return alternateUnitDimensioning_; }
			set { alternateUnitDimensioning_ = value; overridden_[34] = true; }
		}

		/// <summary>Gets or sets the decimal places of alternate units (DIMALTD). Setting it marks it overridden.</summary>
		public short AlternateUnitDecimalPlaces
		{
			get { return alternateUnitDecimalPlaces_; }
			set { alternateUnitDecimalPlaces_ = value; overridden_[35] = true; }
		}

		/// <summary>Gets or sets whether a dimension line is drawn between the extension lines when the text is outside (DIMTOFL). Setting it marks it overridden.</summary>
		public bool TextOutsideExtensions
		{
			get { return textOutsideExtensions_; }
			set { textOutsideExtensions_ = value; overridden_[36] = true; }
		}

		/// <summary>Gets or sets whether the two arrows use separate blocks (DIMSAH). Setting it marks it overridden.</summary>
		public bool SeparateArrowBlocks
		{
			get { return separateArrowBlocks_; }
			set { separateArrowBlocks_ = value; overridden_[37] = true; }
		}

		/// <summary>Gets or sets whether the text is forced between the extension lines (DIMTIX). Setting it marks it overridden.</summary>
		public bool TextInsideExtensions
		{
			get { return textInsideExtensions_; }
			set { textInsideExtensions_ = value; overridden_[38] = true; }
		}

		/// <summary>Gets or sets whether arrows outside the extension lines are left out (DIMSOXD). Setting it marks it overridden.</summary>
		public bool SuppressOutsideExtensions
		{
			get { return suppressOutsideExtensions_; }
			set { suppressOutsideExtensions_ = value; overridden_[39] = true; }
		}

		/// <summary>Gets or sets the colour of the dimension line (DIMCLRD). Setting it marks it overridden.</summary>
		public Color DimensionLineColor
		{
			get { return dimensionLineColor_; }
			set { dimensionLineColor_ = value; overridden_[40] = true; }
		}

		/// <summary>Gets or sets the colour of the extension lines (DIMCLRE). Setting it marks it overridden.</summary>
		public Color ExtensionLineColor
		{
			get { return extensionLineColor_; }
			set { extensionLineColor_ = value; overridden_[41] = true; }
		}

		/// <summary>Gets or sets the colour of the text (DIMCLRT). Setting it marks it overridden.</summary>
		public Color TextColor
		{
			get { return textColor_; }
			set { textColor_ = value; overridden_[42] = true; }
		}

		/// <summary>Gets or sets the decimal places of angular dimensions (DIMADEC). Setting it marks it overridden.</summary>
		public short AngularDimensionDecimalPlaces
		{
			get { return angularDimensionDecimalPlaces_; }
			set { angularDimensionDecimalPlaces_ = value; overridden_[43] = true; }
		}

		/// <summary>Gets or sets the decimal places of measurements (DIMDEC). Setting it marks it overridden.</summary>
		public short DecimalPlaces
		{
			get { return decimalPlaces_; }
			set { decimalPlaces_ = value; overridden_[44] = true; }
		}

		/// <summary>Gets or sets the decimal places of tolerances (DIMTDEC). Setting it marks it overridden.</summary>
		public short ToleranceDecimalPlaces
		{
			get { return toleranceDecimalPlaces_; }
			set { toleranceDecimalPlaces_ = value; overridden_[45] = true; }
		}

		/// <summary>Gets or sets the format of alternate units (DIMALTU). Setting it marks it overridden.</summary>
		public AlternateUnitFormat AlternateUnitFormat
		{
			get { return alternateUnitFormat_; }
			set { alternateUnitFormat_ = value; overridden_[46] = true; }
		}

		/// <summary>Gets or sets the decimal places of alternate tolerances (DIMALTTD). Setting it marks it overridden.</summary>
		public short AlternateUnitToleranceDecimalPlaces
		{
			get { return alternateUnitToleranceDecimalPlaces_; }
			set { alternateUnitToleranceDecimalPlaces_ = value; overridden_[47] = true; }
		}

		/// <summary>Gets or sets the unit of angles (DIMAUNIT). Setting it marks it overridden.</summary>
		public AngularUnit AngularUnit
		{
			get { return angularUnit_; }
			set { angularUnit_ = value; overridden_[48] = true; }
		}

		/// <summary>Gets or sets the format of fractions (DIMFRAC). Setting it marks it overridden.</summary>
		public FractionFormat FractionFormat
		{
			get { return fractionFormat_; }
			set { fractionFormat_ = value; overridden_[49] = true; }
		}

		/// <summary>Gets or sets the format of linear measurements (DIMLUNIT). Setting it marks it overridden.</summary>
		public LinearUnitFormat LinearUnitFormat
		{
			get { return linearUnitFormat_; }
			set { linearUnitFormat_ = value; overridden_[50] = true; }
		}

		/// <summary>Gets or sets the decimal separator (DIMDSEP). Setting it marks it overridden.</summary>
		public char DecimalSeparator
		{
			get { return decimalSeparator_; }
			set { decimalSeparator_ = value; overridden_[51] = true; }
		}

		/// <summary>Gets or sets what happens when the text is moved (DIMTMOVE). Setting it marks it overridden.</summary>
		public TextMovement TextMovement
		{
			get { return textMovement_; }
			set { textMovement_ = value; overridden_[52] = true; }
		}

		/// <summary>Gets or sets the horizontal place of the text (DIMJUST). Setting it marks it overridden.</summary>
		public DimensionTextHorizontalAlignment TextHorizontalAlignment
		{
			get { return textHorizontalAlignment_; }
			set { textHorizontalAlignment_ = value; overridden_[53] = true; }
		}

		/// <summary>Gets or sets whether the first half of the dimension line is left out (DIMSD1). Setting it marks it overridden.</summary>
		public bool SuppressFirstDimensionLine
		{
			get { return suppressFirstDimensionLine_; }
			set { suppressFirstDimensionLine_ = value; overridden_[54] = true; }
		}

		/// <summary>Gets or sets whether the second half of the dimension line is left out (DIMSD2). Setting it marks it overridden.</summary>
		public bool SuppressSecondDimensionLine
		{
			get { return suppressSecondDimensionLine_; }
			set { suppressSecondDimensionLine_ = value; overridden_[55] = true; }
		}

		/// <summary>Gets or sets how tolerances align (DIMTOLJ). Setting it marks it overridden.</summary>
		public ToleranceAlignment ToleranceAlignment
		{
			get { return toleranceAlignment_; }
			set { toleranceAlignment_ = value; overridden_[56] = true; }
		}

		/// <summary>Gets or sets the zero suppression of tolerances (DIMTZIN). Setting it marks it overridden.</summary>
		public ZeroHandling ToleranceZeroHandling
		{
			get { return toleranceZeroHandling_; }
			set { toleranceZeroHandling_ = value; overridden_[57] = true; }
		}

		/// <summary>Gets or sets the zero suppression of alternate units (DIMALTZ). Setting it marks it overridden.</summary>
		public ZeroHandling AlternateUnitZeroHandling
		{
			get { return alternateUnitZeroHandling_; }
			set { alternateUnitZeroHandling_ = value; overridden_[58] = true; }
		}

		/// <summary>Gets or sets the zero suppression of alternate tolerances (DIMALTTZ). Setting it marks it overridden.</summary>
		public ZeroHandling AlternateUnitToleranceZeroHandling
		{
			get { return alternateUnitToleranceZeroHandling_; }
			set { alternateUnitToleranceZeroHandling_ = value; overridden_[59] = true; }
		}

		/// <summary>Gets or sets what the cursor sets when a dimension is placed (DIMUPT). Setting it marks it overridden.</summary>
		public CursorUpdate CursorUpdate
		{
			get { return cursorUpdate_; }
			set { cursorUpdate_ = value; overridden_[60] = true; }
		}

		/// <summary>Gets or sets what moves out when text and arrows don't fit (DIMATFIT). Setting it marks it overridden.</summary>
		public ArrowsTextFitType ArrowsTextFit
		{
			get { return arrowsTextFit_; }
			set { arrowsTextFit_ = value; overridden_[61] = true; }
		}

		/// <summary>Gets or sets whether extension lines have a fixed length (DIMFXLON). Setting it marks it overridden.</summary>
		public bool IsExtensionLineLengthFixed
		{
			get { return isExtensionLineLengthFixed_; }
			set { isExtensionLineLengthFixed_ = value; overridden_[62] = true; }
		}

		/// <summary>Gets or sets the reading direction of the text (DIMTXTDIRECTION). Setting it marks it overridden.</summary>
		public TextDirection TextDirection
		{
			get { return textDirection_; }
			set { textDirection_ = value; overridden_[63] = true; }
		}

		/// <summary>Gets or sets the factor of sub-units of measurements below one unit (DIMMZF). Setting it marks it overridden.</summary>
		public double Mzf
		{
			get { return mzf_; }
			set { mzf_ = value; overridden_[64] = true; }
		}

		/// <summary>Gets or sets the suffix of sub-units of measurements (DIMMZS). Setting it marks it overridden.</summary>
		public string Mzs
		{
			get { return mzs_; }
			set { mzs_ = value; overridden_[65] = true; }
		}

		/// <summary>Gets or sets the factor of sub-units of alternate measurements (DIMALTMZF). Setting it marks it overridden.</summary>
		public double AltMzf
		{
			get { return altMzf_; }
			set { altMzf_ = value; overridden_[66] = true; }
		}

		/// <summary>Gets or sets the suffix of sub-units of alternate measurements (DIMALTMZS). Setting it marks it overridden.</summary>
		public string AltMzs
		{
			get { return altMzs_; }
			set { altMzs_ = value; overridden_[67] = true; }
		}

		/// <summary>Gets or sets the line weight of the dimension line (DIMLWD). Setting it marks it overridden.</summary>
		public short DimensionLineWeight
		{
			get { return dimensionLineWeight_; }
			set { dimensionLineWeight_ = value; overridden_[68] = true; }
		}

		/// <summary>Gets or sets the line weight of the extension lines (DIMLWE). Setting it marks it overridden.</summary>
		public short ExtensionLineWeight
		{
			get { return extensionLineWeight_; }
			set { extensionLineWeight_ = value; overridden_[69] = true; }
		}

		/// <summary>Gets or sets the text style of the text (DIMTXSTY). Setting it marks it overridden.</summary>
		public DxfTextStyle TextStyle
		{
			get { return textStyle_; }
			set { textStyle_ = value; overridden_[70] = true; }
		}

		/// <summary>Gets or sets the arrow block of leaders (DIMLDRBLK); null is the closed filled arrow. Setting it marks it overridden.</summary>
		public DxfBlock LeaderArrowBlock
		{
			get { return leaderArrowBlock_; }
			set { leaderArrowBlock_ = value; overridden_[71] = true; }
		}

		/// <summary>Gets or sets the arrow block (DIMBLK); null is the closed filled arrow. Setting it marks it overridden.</summary>
		public DxfBlock ArrowBlock
		{
			get { return arrowBlock_; }
			set { arrowBlock_ = value; overridden_[72] = true; }
		}

		/// <summary>Gets or sets the first arrow block when arrows are separate (DIMBLK1). Setting it marks it overridden.</summary>
		public DxfBlock FirstArrowBlock
		{
			get { return firstArrowBlock_; }
			set { firstArrowBlock_ = value; overridden_[73] = true; }
		}

		/// <summary>Gets or sets the second arrow block when arrows are separate (DIMBLK2). Setting it marks it overridden.</summary>
		public DxfBlock SecondArrowBlock
		{
			get { return secondArrowBlock_; }
			set { secondArrowBlock_ = value; overridden_[74] = true; }
		}

		/// <summary>Gets or sets the line type of the dimension line (DIMLTYPE); null is by block. Setting it marks it overridden.</summary>
		public DxfLineType DimensionLineLineType
		{
			get { return dimensionLineLineType_; }
			set { dimensionLineLineType_ = value; overridden_[75] = true; }
		}

		/// <summary>Gets or sets the line type of the first extension line (DIMLTEX1); null is by block. Setting it marks it overridden.</summary>
		public DxfLineType FirstExtensionLineLineType
		{
			get { return firstExtensionLineLineType_; }
			set { firstExtensionLineLineType_ = value; overridden_[76] = true; }
		}

		/// <summary>Gets or sets the line type of the second extension line (DIMLTEX2); null is by block. Setting it marks it overridden.</summary>
		public DxfLineType SecondExtensionLineLineType
		{
			get { return secondExtensionLineLineType_; }
			set { secondExtensionLineLineType_ = value; overridden_[77] = true; }
		}

		/// <summary>
		/// Marks as overridden exactly the values that differ from those of a new drawing, as after
		/// the header variables have been read.
		/// </summary>
		public void UpdateOverrideFlags()
		{
			DxfDimensionStyleOverrides defaults = new DxfDimensionStyleOverrides();
			overridden_[0] = !Equals( postFix_, defaults.postFix_ );
			overridden_[1] = !Equals( alternateDimensioningSuffix_, defaults.alternateDimensioningSuffix_ );
			overridden_[2] = !Equals( scaleFactor_, defaults.scaleFactor_ );
			overridden_[3] = !Equals( arrowSize_, defaults.arrowSize_ );
			overridden_[4] = !Equals( extensionLineOffset_, defaults.extensionLineOffset_ );
			overridden_[5] = !Equals( dimensionLineIncrement_, defaults.dimensionLineIncrement_ );
			overridden_[6] = !Equals( extensionLineExtension_, defaults.extensionLineExtension_ );
			overridden_[7] = !Equals( rounding_, defaults.rounding_ );
			overridden_[8] = !Equals( dimensionLineExtension_, defaults.dimensionLineExtension_ );
			overridden_[9] = !Equals( plusTolerance_, defaults.plusTolerance_ );
			overridden_[10] = !Equals( minusTolerance_, defaults.minusTolerance_ );
			overridden_[11] = !Equals( fixedExtensionLineLength_, defaults.fixedExtensionLineLength_ );
			overridden_[12] = !Equals( joggedRadiusDimensionTransverseSegmentAngle_, defaults.joggedRadiusDimensionTransverseSegmentAngle_ );
			overridden_[13] = !Equals( textBackgroundFillMode_, defaults.textBackgroundFillMode_ );
			overridden_[14] = !Equals( textBackgroundColor_, defaults.textBackgroundColor_ );
			overridden_[15] = !Equals( generateTolerances_, defaults.generateTolerances_ );
			overridden_[16] = !Equals( limitsGeneration_, defaults.limitsGeneration_ );
			overridden_[17] = !Equals( textInsideHorizontal_, defaults.textInsideHorizontal_ );
			overridden_[18] = !Equals( textOutsideHorizontal_, defaults.textOutsideHorizontal_ );
			overridden_[19] = !Equals( suppressFirstExtensionLine_, defaults.suppressFirstExtensionLine_ );
			overridden_[20] = !Equals( suppressSecondExtensionLine_, defaults.suppressSecondExtensionLine_ );
			overridden_[21] = !Equals( textVerticalAlignment_, defaults.textVerticalAlignment_ );
			overridden_[22] = !Equals( zeroHandling_, defaults.zeroHandling_ );
			overridden_[23] = !Equals( angularZeroHandling_, defaults.angularZeroHandling_ );
			overridden_[24] = !Equals( arcLengthSymbolPosition_, defaults.arcLengthSymbolPosition_ );
			overridden_[25] = !Equals( textHeight_, defaults.textHeight_ );
			overridden_[26] = !Equals( centerMarkSize_, defaults.centerMarkSize_ );
			overridden_[27] = !Equals( tickSize_, defaults.tickSize_ );
			overridden_[28] = !Equals( alternateUnitScaleFactor_, defaults.alternateUnitScaleFactor_ );
			overridden_[29] = !Equals( linearScaleFactor_, defaults.linearScaleFactor_ );
			overridden_[30] = !Equals( textVerticalPosition_, defaults.textVerticalPosition_ );
			overridden_[31] = !Equals( toleranceScaleFactor_, defaults.toleranceScaleFactor_ );
			overridden_[32] = !Equals( dimensionLineGap_, defaults.dimensionLineGap_ );
			overridden_[33] = !Equals( alternateUnitRounding_, defaults.alternateUnitRounding_ );
			overridden_[34] = !Equals( alternateUnitDimensioning_, defaults.alternateUnitDimensioning_ );
			overridden_[35] = !Equals( alternateUnitDecimalPlaces_, defaults.alternateUnitDecimalPlaces_ );
			overridden_[36] = !Equals( textOutsideExtensions_, defaults.textOutsideExtensions_ );
			overridden_[37] = !Equals( separateArrowBlocks_, defaults.separateArrowBlocks_ );
			overridden_[38] = !Equals( textInsideExtensions_, defaults.textInsideExtensions_ );
			overridden_[39] = !Equals( suppressOutsideExtensions_, defaults.suppressOutsideExtensions_ );
			overridden_[40] = !Equals( dimensionLineColor_, defaults.dimensionLineColor_ );
			overridden_[41] = !Equals( extensionLineColor_, defaults.extensionLineColor_ );
			overridden_[42] = !Equals( textColor_, defaults.textColor_ );
			overridden_[43] = !Equals( angularDimensionDecimalPlaces_, defaults.angularDimensionDecimalPlaces_ );
			overridden_[44] = !Equals( decimalPlaces_, defaults.decimalPlaces_ );
			overridden_[45] = !Equals( toleranceDecimalPlaces_, defaults.toleranceDecimalPlaces_ );
			overridden_[46] = !Equals( alternateUnitFormat_, defaults.alternateUnitFormat_ );
			overridden_[47] = !Equals( alternateUnitToleranceDecimalPlaces_, defaults.alternateUnitToleranceDecimalPlaces_ );
			overridden_[48] = !Equals( angularUnit_, defaults.angularUnit_ );
			overridden_[49] = !Equals( fractionFormat_, defaults.fractionFormat_ );
			overridden_[50] = !Equals( linearUnitFormat_, defaults.linearUnitFormat_ );
			overridden_[51] = !Equals( decimalSeparator_, defaults.decimalSeparator_ );
			overridden_[52] = !Equals( textMovement_, defaults.textMovement_ );
			overridden_[53] = !Equals( textHorizontalAlignment_, defaults.textHorizontalAlignment_ );
			overridden_[54] = !Equals( suppressFirstDimensionLine_, defaults.suppressFirstDimensionLine_ );
			overridden_[55] = !Equals( suppressSecondDimensionLine_, defaults.suppressSecondDimensionLine_ );
			overridden_[56] = !Equals( toleranceAlignment_, defaults.toleranceAlignment_ );
			overridden_[57] = !Equals( toleranceZeroHandling_, defaults.toleranceZeroHandling_ );
			overridden_[58] = !Equals( alternateUnitZeroHandling_, defaults.alternateUnitZeroHandling_ );
			overridden_[59] = !Equals( alternateUnitToleranceZeroHandling_, defaults.alternateUnitToleranceZeroHandling_ );
			overridden_[60] = !Equals( cursorUpdate_, defaults.cursorUpdate_ );
			overridden_[61] = !Equals( arrowsTextFit_, defaults.arrowsTextFit_ );
			overridden_[62] = !Equals( isExtensionLineLengthFixed_, defaults.isExtensionLineLengthFixed_ );
			overridden_[63] = !Equals( textDirection_, defaults.textDirection_ );
			overridden_[64] = !Equals( mzf_, defaults.mzf_ );
			overridden_[65] = !Equals( mzs_, defaults.mzs_ );
			overridden_[66] = !Equals( altMzf_, defaults.altMzf_ );
			overridden_[67] = !Equals( altMzs_, defaults.altMzs_ );
			overridden_[68] = !Equals( dimensionLineWeight_, defaults.dimensionLineWeight_ );
			overridden_[69] = !Equals( extensionLineWeight_, defaults.extensionLineWeight_ );
			overridden_[70] = !Equals( textStyle_, defaults.textStyle_ );
			overridden_[71] = !Equals( leaderArrowBlock_, defaults.leaderArrowBlock_ );
			overridden_[72] = !Equals( arrowBlock_, defaults.arrowBlock_ );
			overridden_[73] = !Equals( firstArrowBlock_, defaults.firstArrowBlock_ );
			overridden_[74] = !Equals( secondArrowBlock_, defaults.secondArrowBlock_ );
			overridden_[75] = !Equals( dimensionLineLineType_, defaults.dimensionLineLineType_ );
			overridden_[76] = !Equals( firstExtensionLineLineType_, defaults.firstExtensionLineLineType_ );
			overridden_[77] = !Equals( secondExtensionLineLineType_, defaults.secondExtensionLineLineType_ );
		}
	}
}

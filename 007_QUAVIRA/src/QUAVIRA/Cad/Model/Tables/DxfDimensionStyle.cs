using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// A dimension style: the sizes, colours, units and text settings of the dimensions that use
	/// it. A new style holds the values of the "Standard" style of a new drawing.
	/// </summary>
	public class DxfDimensionStyle : DxfTableRecord
	{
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
		private DxfObjectReference textStyle_ = DxfObjectReference.Null;
		private DxfObjectReference leaderArrowBlock_ = DxfObjectReference.Null;
		private DxfObjectReference arrowBlock_ = DxfObjectReference.Null;
		private DxfObjectReference firstArrowBlock_ = DxfObjectReference.Null;
		private DxfObjectReference secondArrowBlock_ = DxfObjectReference.Null;
		private DxfObjectReference dimensionLineLineType_ = DxfObjectReference.Null;
		private DxfObjectReference firstExtensionLineLineType_ = DxfObjectReference.Null;
		private DxfObjectReference secondExtensionLineLineType_ = DxfObjectReference.Null;

		/// <summary>
		/// Initializes a dimension style without a name.
		/// </summary>
		public DxfDimensionStyle()
		{
		}

		/// <summary>
		/// Initializes a dimension style whose text style is the default text style of
		/// <paramref name="model"/>.
		/// </summary>
		public DxfDimensionStyle( DxfModel model )
		{
			InitializeReferences( model );
		}

		/// <summary>
		/// Initializes a named dimension style whose text style is the default text style of
		/// <paramref name="model"/>.
		/// </summary>
		public DxfDimensionStyle( string name, DxfModel model )
			: base( name )
		{
			InitializeReferences( model );
		}

		/// <summary>Gets or sets the text around the measurement (DIMPOST); "<>" stands for the measurement.</summary>
		public string PostFix
		{
			get { return postFix_; }
			set { postFix_ = value; }
		}

		/// <summary>Gets or sets the text around the alternate measurement (DIMAPOST).</summary>
		public string AlternateDimensioningSuffix
		{
			get { return alternateDimensioningSuffix_; }
			set { alternateDimensioningSuffix_ = value; }
		}

		/// <summary>Gets or sets the overall scale of sizes (DIMSCALE).</summary>
		public double ScaleFactor
		{
			get { return scaleFactor_; }
			set { scaleFactor_ = value; }
		}

		/// <summary>Gets or sets the arrow size (DIMASZ).</summary>
		public double ArrowSize
		{
			get { return arrowSize_; }
			set { arrowSize_ = value; }
		}

		/// <summary>Gets or sets the gap between the defining points and the extension lines (DIMEXO).</summary>
		public double ExtensionLineOffset
		{
			get { return extensionLineOffset_; }
			set { extensionLineOffset_ = value; }
		}

		/// <summary>Gets or sets the spacing of baseline dimension lines (DIMDLI).</summary>
		public double DimensionLineIncrement
		{
			get { return dimensionLineIncrement_; }
			set { dimensionLineIncrement_ = value; }
		}

		/// <summary>Gets or sets how far extension lines extend past the dimension line (DIMEXE).</summary>
		public double ExtensionLineExtension
		{
			get { return extensionLineExtension_; }
			set { extensionLineExtension_ = value; }
		}

		/// <summary>Gets or sets the rounding of measurements (DIMRND).</summary>
		public double Rounding
		{
			get { return rounding_; }
			set { rounding_ = value; }
		}

		/// <summary>Gets or sets how far the dimension line extends past ticks (DIMDLE).</summary>
		public double DimensionLineExtension
		{
			get { return dimensionLineExtension_; }
			set { dimensionLineExtension_ = value; }
		}

		/// <summary>Gets or sets the upper tolerance (DIMTP).</summary>
		public double PlusTolerance
		{
			get { return plusTolerance_; }
			set { plusTolerance_ = value; }
		}

		/// <summary>Gets or sets the lower tolerance (DIMTM).</summary>
		public double MinusTolerance
		{
			get { return minusTolerance_; }
			set { minusTolerance_ = value; }
		}

		/// <summary>Gets or sets the length of fixed extension lines (DIMFXL).</summary>
		public double FixedExtensionLineLength
		{
			get { return fixedExtensionLineLength_; }
			set { fixedExtensionLineLength_ = value; }
		}

		/// <summary>Gets or sets the angle of the jog of jogged radius dimensions in radians (DIMJOGANG).</summary>
		public double JoggedRadiusDimensionTransverseSegmentAngle
		{
			get { return joggedRadiusDimensionTransverseSegmentAngle_; }
			set { joggedRadiusDimensionTransverseSegmentAngle_ = value; }
		}

		/// <summary>Gets or sets the background of the text (DIMTFILL).</summary>
		public DimensionTextBackgroundFillMode TextBackgroundFillMode
		{
			get { return textBackgroundFillMode_; }
			set { textBackgroundFillMode_ = value; }
		}

		/// <summary>Gets or sets the background colour of the text (DIMTFILLCLR).</summary>
		public Color TextBackgroundColor
		{
			get { return textBackgroundColor_; }
			set { textBackgroundColor_ = value; }
		}

		/// <summary>Gets or sets whether tolerances are appended (DIMTOL).</summary>
		public bool GenerateTolerances
		{
			get { return generateTolerances_; }
			set { generateTolerances_ = value; }
		}

		/// <summary>Gets or sets whether limits are shown instead of the measurement (DIMLIM).</summary>
		public bool LimitsGeneration
		{
			get { return limitsGeneration_; }
			set { limitsGeneration_ = value; }
		}

		/// <summary>Gets or sets whether text inside the extension lines is horizontal (DIMTIH).</summary>
		public bool TextInsideHorizontal
		{
			get { return textInsideHorizontal_; }
			set { textInsideHorizontal_ = value; }
		}

		/// <summary>Gets or sets whether text outside the extension lines is horizontal (DIMTOH).</summary>
		public bool TextOutsideHorizontal
		{
			get { return textOutsideHorizontal_; }
			set { textOutsideHorizontal_ = value; }
		}

		/// <summary>Gets or sets whether the first extension line is left out (DIMSE1).</summary>
		public bool SuppressFirstExtensionLine
		{
			get { return suppressFirstExtensionLine_; }
			set { suppressFirstExtensionLine_ = value; }
		}

		/// <summary>Gets or sets whether the second extension line is left out (DIMSE2).</summary>
		public bool SuppressSecondExtensionLine
		{
			get { return suppressSecondExtensionLine_; }
			set { suppressSecondExtensionLine_ = value; }
		}

		/// <summary>Gets or sets the vertical place of the text (DIMTAD).</summary>
		public DimensionTextVerticalAlignment TextVerticalAlignment
		{
			get { return textVerticalAlignment_; }
			set { textVerticalAlignment_ = value; }
		}

		/// <summary>Gets or sets the zero suppression of measurements (DIMZIN).</summary>
		public ZeroHandling ZeroHandling
		{
			get { return zeroHandling_; }
			set { zeroHandling_ = value; }
		}

		/// <summary>Gets or sets the zero suppression of angles (DIMAZIN).</summary>
		public ZeroHandling AngularZeroHandling
		{
			get { return angularZeroHandling_; }
			set { angularZeroHandling_ = value; }
		}

		/// <summary>Gets or sets where the arc length symbol goes (DIMARCSYM).</summary>
		public ArcLengthSymbolPosition ArcLengthSymbolPosition
		{
			get { return arcLengthSymbolPosition_; }
			set { arcLengthSymbolPosition_ = value; }
		}

		/// <summary>Gets or sets the text height (DIMTXT).</summary>
		public double TextHeight
		{
			get { return textHeight_; }
			set { textHeight_ = value; }
		}

		/// <summary>Gets or sets the size of center marks (DIMCEN).</summary>
		public double CenterMarkSize
		{
			get { return centerMarkSize_; }
			set { centerMarkSize_ = value; }
		}

		/// <summary>Gets or sets the size of ticks drawn instead of arrows; 0 draws arrows (DIMTSZ).</summary>
		public double TickSize
		{
			get { return tickSize_; }
			set { tickSize_ = value; }
		}

		/// <summary>Gets or sets the factor of alternate units (DIMALTF).</summary>
		public double AlternateUnitScaleFactor
		{
			get { return alternateUnitScaleFactor_; }
			set { alternateUnitScaleFactor_ = value; }
		}

		/// <summary>Gets or sets the factor of linear measurements (DIMLFAC).</summary>
		public double LinearScaleFactor
		{
			get { return linearScaleFactor_; }
			set { linearScaleFactor_ = value; }
		}

		/// <summary>Gets or sets the vertical place of the text when DIMTAD is 0 (DIMTVP).</summary>
		public double TextVerticalPosition
		{
			get { return textVerticalPosition_; }
			set { textVerticalPosition_ = value; }
		}

		/// <summary>Gets or sets the height of tolerance text relative to the text height (DIMTFAC).</summary>
		public double ToleranceScaleFactor
		{
			get { return toleranceScaleFactor_; }
			set { toleranceScaleFactor_ = value; }
		}

		/// <summary>Gets or sets the gap around the text in the dimension line (DIMGAP).</summary>
		public double DimensionLineGap
		{
			get { return dimensionLineGap_; }
			set { dimensionLineGap_ = value; }
		}

		/// <summary>Gets or sets the rounding of alternate units (DIMALTRND).</summary>
		public double AlternateUnitRounding
		{
			get { return alternateUnitRounding_; }
			set { alternateUnitRounding_ = value; }
		}

		/// <summary>Gets or sets whether alternate units are shown (DIMALT).</summary>
		public bool AlternateUnitDimensioning
		{
			get { return alternateUnitDimensioning_; }
			set { alternateUnitDimensioning_ = value; }
		}

		/// <summary>Gets or sets the decimal places of alternate units (DIMALTD).</summary>
		public short AlternateUnitDecimalPlaces
		{
			get { return alternateUnitDecimalPlaces_; }
			set { alternateUnitDecimalPlaces_ = value; }
		}

		/// <summary>Gets or sets whether a dimension line is drawn between the extension lines when the text is outside (DIMTOFL).</summary>
		public bool TextOutsideExtensions
		{
			get { return textOutsideExtensions_; }
			set { textOutsideExtensions_ = value; }
		}

		/// <summary>Gets or sets whether the two arrows use separate blocks (DIMSAH).</summary>
		public bool SeparateArrowBlocks
		{
			get { return separateArrowBlocks_; }
			set { separateArrowBlocks_ = value; }
		}

		/// <summary>Gets or sets whether the text is forced between the extension lines (DIMTIX).</summary>
		public bool TextInsideExtensions
		{
			get { return textInsideExtensions_; }
			set { textInsideExtensions_ = value; }
		}

		/// <summary>Gets or sets whether arrows outside the extension lines are left out (DIMSOXD).</summary>
		public bool SuppressOutsideExtensions
		{
			get { return suppressOutsideExtensions_; }
			set { suppressOutsideExtensions_ = value; }
		}

		/// <summary>Gets or sets the colour of the dimension line (DIMCLRD).</summary>
		public Color DimensionLineColor
		{
			get { return dimensionLineColor_; }
			set { dimensionLineColor_ = value; }
		}

		/// <summary>Gets or sets the colour of the extension lines (DIMCLRE).</summary>
		public Color ExtensionLineColor
		{
			get { return extensionLineColor_; }
			set { extensionLineColor_ = value; }
		}

		/// <summary>Gets or sets the colour of the text (DIMCLRT).</summary>
		public Color TextColor
		{
			get { return textColor_; }
			set { textColor_ = value; }
		}

		/// <summary>Gets or sets the decimal places of angular dimensions (DIMADEC).</summary>
		public short AngularDimensionDecimalPlaces
		{
			get { return angularDimensionDecimalPlaces_; }
			set { angularDimensionDecimalPlaces_ = value; }
		}

		/// <summary>Gets or sets the decimal places of measurements (DIMDEC).</summary>
		public short DecimalPlaces
		{
			get { return decimalPlaces_; }
			set { decimalPlaces_ = value; }
		}

		/// <summary>Gets or sets the decimal places of tolerances (DIMTDEC).</summary>
		public short ToleranceDecimalPlaces
		{
			get { return toleranceDecimalPlaces_; }
			set { toleranceDecimalPlaces_ = value; }
		}

		/// <summary>Gets or sets the format of alternate units (DIMALTU).</summary>
		public AlternateUnitFormat AlternateUnitFormat
		{
			get { return alternateUnitFormat_; }
			set { alternateUnitFormat_ = value; }
		}

		/// <summary>Gets or sets the decimal places of alternate tolerances (DIMALTTD).</summary>
		public short AlternateUnitToleranceDecimalPlaces
		{
			get { return alternateUnitToleranceDecimalPlaces_; }
			set { alternateUnitToleranceDecimalPlaces_ = value; }
		}

		/// <summary>Gets or sets the unit of angles (DIMAUNIT).</summary>
		public AngularUnit AngularUnit
		{
			get { return angularUnit_; }
			set { angularUnit_ = value; }
		}

		/// <summary>Gets or sets the format of fractions (DIMFRAC).</summary>
		public FractionFormat FractionFormat
		{
			get { return fractionFormat_; }
			set { fractionFormat_ = value; }
		}

		/// <summary>Gets or sets the format of linear measurements (DIMLUNIT).</summary>
		public LinearUnitFormat LinearUnitFormat
		{
			get { return linearUnitFormat_; }
			set { linearUnitFormat_ = value; }
		}

		/// <summary>Gets or sets the decimal separator (DIMDSEP).</summary>
		public char DecimalSeparator
		{
			get { return decimalSeparator_; }
			set { decimalSeparator_ = value; }
		}

		/// <summary>Gets or sets what happens when the text is moved (DIMTMOVE).</summary>
		public TextMovement TextMovement
		{
			get { return textMovement_; }
			set { textMovement_ = value; }
		}

		/// <summary>Gets or sets the horizontal place of the text (DIMJUST).</summary>
		public DimensionTextHorizontalAlignment TextHorizontalAlignment
		{
			get { return textHorizontalAlignment_; }
			set { textHorizontalAlignment_ = value; }
		}

		/// <summary>Gets or sets whether the first half of the dimension line is left out (DIMSD1).</summary>
		public bool SuppressFirstDimensionLine
		{
			get { return suppressFirstDimensionLine_; }
			set { suppressFirstDimensionLine_ = value; }
		}

		/// <summary>Gets or sets whether the second half of the dimension line is left out (DIMSD2).</summary>
		public bool SuppressSecondDimensionLine
		{
			get { return suppressSecondDimensionLine_; }
			set { suppressSecondDimensionLine_ = value; }
		}

		/// <summary>Gets or sets how tolerances align (DIMTOLJ).</summary>
		public ToleranceAlignment ToleranceAlignment
		{
			get { return toleranceAlignment_; }
			set { toleranceAlignment_ = value; }
		}

		/// <summary>Gets or sets the zero suppression of tolerances (DIMTZIN).</summary>
		public ZeroHandling ToleranceZeroHandling
		{
			get { return toleranceZeroHandling_; }
			set { toleranceZeroHandling_ = value; }
		}

		/// <summary>Gets or sets the zero suppression of alternate units (DIMALTZ).</summary>
		public ZeroHandling AlternateUnitZeroHandling
		{
			get { return alternateUnitZeroHandling_; }
			set { alternateUnitZeroHandling_ = value; }
		}

		/// <summary>Gets or sets the zero suppression of alternate tolerances (DIMALTTZ).</summary>
		public ZeroHandling AlternateUnitToleranceZeroHandling
		{
			get { return alternateUnitToleranceZeroHandling_; }
			set { alternateUnitToleranceZeroHandling_ = value; }
		}

		/// <summary>Gets or sets what the cursor sets when a dimension is placed (DIMUPT).</summary>
		public CursorUpdate CursorUpdate
		{
			get { return cursorUpdate_; }
			set { cursorUpdate_ = value; }
		}

		/// <summary>Gets or sets what moves out when text and arrows don't fit (DIMATFIT).</summary>
		public ArrowsTextFitType ArrowsTextFit
		{
			get { return arrowsTextFit_; }
			set { arrowsTextFit_ = value; }
		}

		/// <summary>Gets or sets whether extension lines have a fixed length (DIMFXLON).</summary>
		public bool IsExtensionLineLengthFixed
		{
			get { return isExtensionLineLengthFixed_; }
			set { isExtensionLineLengthFixed_ = value; }
		}

		/// <summary>Gets or sets the reading direction of the text (DIMTXTDIRECTION).</summary>
		public TextDirection TextDirection
		{
			get { return textDirection_; }
			set { textDirection_ = value; }
		}

		/// <summary>Gets or sets the factor of sub-units of measurements below one unit (DIMMZF).</summary>
		public double Mzf
		{
			get { return mzf_; }
			set { mzf_ = value; }
		}

		/// <summary>Gets or sets the suffix of sub-units of measurements (DIMMZS).</summary>
		public string Mzs
		{
			get { return mzs_; }
			set { mzs_ = value; }
		}

		/// <summary>Gets or sets the factor of sub-units of alternate measurements (DIMALTMZF).</summary>
		public double AltMzf
		{
			get { return altMzf_; }
			set { altMzf_ = value; }
		}

		/// <summary>Gets or sets the suffix of sub-units of alternate measurements (DIMALTMZS).</summary>
		public string AltMzs
		{
			get { return altMzs_; }
			set { altMzs_ = value; }
		}

		/// <summary>Gets or sets the line weight of the dimension line (DIMLWD).</summary>
		public short DimensionLineWeight
		{
			get { return dimensionLineWeight_; }
			set { dimensionLineWeight_ = value; }
		}

		/// <summary>Gets or sets the line weight of the extension lines (DIMLWE).</summary>
		public short ExtensionLineWeight
		{
			get { return extensionLineWeight_; }
			set { extensionLineWeight_ = value; }
		}

		/// <summary>Gets or sets the text style of the text (DIMTXSTY).</summary>
		public DxfTextStyle TextStyle
		{
			get { return (DxfTextStyle)textStyle_.Value; }
			set { textStyle_ = DxfObjectReference.GetReference( value ); }
		}

		/// <summary>Gets or sets the arrow block of leaders (DIMLDRBLK); null is the closed filled arrow.</summary>
		public DxfBlock LeaderArrowBlock
		{
			get { return (DxfBlock)leaderArrowBlock_.Value; }
			set { leaderArrowBlock_ = DxfObjectReference.GetReference( value ); }
		}

		/// <summary>Gets or sets the arrow block (DIMBLK); null is the closed filled arrow.</summary>
		public DxfBlock ArrowBlock
		{
			get { return (DxfBlock)arrowBlock_.Value; }
			set { arrowBlock_ = DxfObjectReference.GetReference( value ); }
		}

		/// <summary>Gets or sets the first arrow block when arrows are separate (DIMBLK1).</summary>
		public DxfBlock FirstArrowBlock
		{
			get { return (DxfBlock)firstArrowBlock_.Value; }
			set { firstArrowBlock_ = DxfObjectReference.GetReference( value ); }
		}

		/// <summary>Gets or sets the second arrow block when arrows are separate (DIMBLK2).</summary>
		public DxfBlock SecondArrowBlock
		{
			get { return (DxfBlock)secondArrowBlock_.Value; }
			set { secondArrowBlock_ = DxfObjectReference.GetReference( value ); }
		}

		/// <summary>Gets or sets the line type of the dimension line (DIMLTYPE); null is by block.</summary>
		public DxfLineType DimensionLineLineType
		{
			get { return (DxfLineType)dimensionLineLineType_.Value; }
			set { dimensionLineLineType_ = DxfObjectReference.GetReference( value ); }
		}

		/// <summary>Gets or sets the line type of the first extension line (DIMLTEX1); null is by block.</summary>
		public DxfLineType FirstExtensionLineLineType
		{
			get { return (DxfLineType)firstExtensionLineLineType_.Value; }
			set { firstExtensionLineLineType_ = DxfObjectReference.GetReference( value ); }
		}

		/// <summary>Gets or sets the line type of the second extension line (DIMLTEX2); null is by block.</summary>
		public DxfLineType SecondExtensionLineLineType
		{
			get { return (DxfLineType)secondExtensionLineLineType_.Value; }
			set { secondExtensionLineLineType_ = DxfObjectReference.GetReference( value ); }
		}

		/// <summary>
		/// Sets the text style to the default text style of <paramref name="model"/>; a reader
		/// calls this before it links the style's own references.
		/// </summary>
		internal void InitializeReferences( DxfModel model )
		{
			TextStyle = model.DefaultTextStyle;
		}

		/// <summary>
		/// Returns the clone of this dimension style in <paramref name="cloneContext"/>.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfDimensionStyle clone = (DxfDimensionStyle)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfDimensionStyle();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the values of <paramref name="from"/>; its text style, blocks and line types are
		/// resolved in the target model.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfDimensionStyle style = (DxfDimensionStyle)from;
			postFix_ = style.postFix_;
			alternateDimensioningSuffix_ = style.alternateDimensioningSuffix_;
			scaleFactor_ = style.scaleFactor_;
			arrowSize_ = style.arrowSize_;
			extensionLineOffset_ = style.extensionLineOffset_;
			dimensionLineIncrement_ = style.dimensionLineIncrement_;
			extensionLineExtension_ = style.extensionLineExtension_;
			rounding_ = style.rounding_;
			dimensionLineExtension_ = style.dimensionLineExtension_;
			plusTolerance_ = style.plusTolerance_;
			minusTolerance_ = style.minusTolerance_;
			fixedExtensionLineLength_ = style.fixedExtensionLineLength_;
			joggedRadiusDimensionTransverseSegmentAngle_ = style.joggedRadiusDimensionTransverseSegmentAngle_;
			textBackgroundFillMode_ = style.textBackgroundFillMode_;
			textBackgroundColor_ = style.textBackgroundColor_;
			generateTolerances_ = style.generateTolerances_;
			limitsGeneration_ = style.limitsGeneration_;
			textInsideHorizontal_ = style.textInsideHorizontal_;
			textOutsideHorizontal_ = style.textOutsideHorizontal_;
			suppressFirstExtensionLine_ = style.suppressFirstExtensionLine_;
			suppressSecondExtensionLine_ = style.suppressSecondExtensionLine_;
			textVerticalAlignment_ = style.textVerticalAlignment_;
			zeroHandling_ = style.zeroHandling_;
			angularZeroHandling_ = style.angularZeroHandling_;
			arcLengthSymbolPosition_ = style.arcLengthSymbolPosition_;
			textHeight_ = style.textHeight_;
			centerMarkSize_ = style.centerMarkSize_;
			tickSize_ = style.tickSize_;
			alternateUnitScaleFactor_ = style.alternateUnitScaleFactor_;
			linearScaleFactor_ = style.linearScaleFactor_;
			textVerticalPosition_ = style.textVerticalPosition_;
			toleranceScaleFactor_ = style.toleranceScaleFactor_;
			dimensionLineGap_ = style.dimensionLineGap_;
			alternateUnitRounding_ = style.alternateUnitRounding_;
			alternateUnitDimensioning_ = style.alternateUnitDimensioning_;
			alternateUnitDecimalPlaces_ = style.alternateUnitDecimalPlaces_;
			textOutsideExtensions_ = style.textOutsideExtensions_;
			separateArrowBlocks_ = style.separateArrowBlocks_;
			textInsideExtensions_ = style.textInsideExtensions_;
			suppressOutsideExtensions_ = style.suppressOutsideExtensions_;
			dimensionLineColor_ = style.dimensionLineColor_;
			extensionLineColor_ = style.extensionLineColor_;
			textColor_ = style.textColor_;
			angularDimensionDecimalPlaces_ = style.angularDimensionDecimalPlaces_;
			decimalPlaces_ = style.decimalPlaces_;
			toleranceDecimalPlaces_ = style.toleranceDecimalPlaces_;
			alternateUnitFormat_ = style.alternateUnitFormat_;
			alternateUnitToleranceDecimalPlaces_ = style.alternateUnitToleranceDecimalPlaces_;
			angularUnit_ = style.angularUnit_;
			fractionFormat_ = style.fractionFormat_;
			linearUnitFormat_ = style.linearUnitFormat_;
			decimalSeparator_ = style.decimalSeparator_;
			textMovement_ = style.textMovement_;
			textHorizontalAlignment_ = style.textHorizontalAlignment_;
			suppressFirstDimensionLine_ = style.suppressFirstDimensionLine_;
			suppressSecondDimensionLine_ = style.suppressSecondDimensionLine_;
			toleranceAlignment_ = style.toleranceAlignment_;
			toleranceZeroHandling_ = style.toleranceZeroHandling_;
			alternateUnitZeroHandling_ = style.alternateUnitZeroHandling_;
			alternateUnitToleranceZeroHandling_ = style.alternateUnitToleranceZeroHandling_;
			cursorUpdate_ = style.cursorUpdate_;
			arrowsTextFit_ = style.arrowsTextFit_;
			isExtensionLineLengthFixed_ = style.isExtensionLineLengthFixed_;
			textDirection_ = style.textDirection_;
			mzf_ = style.mzf_;
			mzs_ = style.mzs_;
			altMzf_ = style.altMzf_;
			altMzs_ = style.altMzs_;
			dimensionLineWeight_ = style.dimensionLineWeight_;
			extensionLineWeight_ = style.extensionLineWeight_;
			TextStyle = CloneResolver.ResolveTextStyle( cloneContext, style.TextStyle );
			LeaderArrowBlock = CloneResolver.ResolveBlock( cloneContext, style.LeaderArrowBlock, false );
			ArrowBlock = CloneResolver.ResolveBlock( cloneContext, style.ArrowBlock, false );
			FirstArrowBlock = CloneResolver.ResolveBlock( cloneContext, style.FirstArrowBlock, false );
			SecondArrowBlock = CloneResolver.ResolveBlock( cloneContext, style.SecondArrowBlock, false );
			DimensionLineLineType = CloneResolver.ResolveLineType( cloneContext, style.DimensionLineLineType );
			FirstExtensionLineLineType = CloneResolver.ResolveLineType( cloneContext, style.FirstExtensionLineLineType );
			SecondExtensionLineLineType = CloneResolver.ResolveLineType( cloneContext, style.SecondExtensionLineLineType );
		}
	}
}

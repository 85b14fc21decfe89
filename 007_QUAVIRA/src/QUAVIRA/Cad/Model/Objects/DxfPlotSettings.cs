using QUAVIRA.Cad.Model;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// Plot settings: paper, plot area, scale and rotation, as a named page setup or as the base of
	/// a layout.
	/// </summary>
	public class DxfPlotSettings : DxfObject
	{
		private string pageSetupName_ = string.Empty;
		private string plotConfigurationFile_ = string.Empty;
		private PlotLayoutFlags plotLayoutFlags_ = PlotLayoutFlags.UseStandardScale | PlotLayoutFlags.PrintLineWeights | PlotLayoutFlags.DrawViewportsFirst;
		private double unprintableMarginLeft_;
		private double unprintableMarginBottom_;
		private double unprintableMarginRight_;
		private double unprintableMarginTop_;
		private Size2D plotPaperSize_ = new Size2D( 297, 210 );
		private string paperSizeName_ = string.Empty;
		private Point2D plotOrigin_;
		private PlotPaperUnits plotPaperUnits_ = PlotPaperUnits.Millimeters;
		private PlotRotation plotRotation_ = PlotRotation.None;
		private PlotArea plotArea_ = PlotArea.DrawingExtents;
		private Rectangle2D plotWindowArea_;
		private string plotViewName_ = string.Empty;
		private double customPrintScaleNumerator_ = 1;
		private double customPrintScaleDenominator_ = 1;
		private string currentStyleSheet_ = string.Empty;
		private short standardScaleType_ = 16;
		private double standardScaleFactor_ = 1;
		private Point2D paperImageOrigin_;
		private ShadePlotMode shadePlotMode_;
		private ShadePlotResolution shadePlotResolution_ = ShadePlotResolution.Normal;
		private short shadePlotCustomDpi_ = 300;

		/// <summary>
		/// Initializes plot settings of an A4 landscape paper in millimeters.
		/// </summary>
		public DxfPlotSettings()
		{
		}

		/// <summary>Gets or sets the name of the page setup.</summary>
		public string PageSetupName
		{
			get { return pageSetupName_; }
			set { pageSetupName_ = value; }
		}

		/// <summary>Gets or sets the name of the printer or plot configuration file.</summary>
		public string PlotConfigurationFile
		{
			get { return plotConfigurationFile_; }
			set { plotConfigurationFile_ = value; }
		}

		/// <summary>Gets or sets the plot layout flags.</summary>
		public PlotLayoutFlags PlotLayoutFlags
		{
			get { return plotLayoutFlags_; }
			set { plotLayoutFlags_ = value; }
		}

		/// <summary>Gets or sets the unprintable margin at the left in millimeters.</summary>
		public double UnprintableMarginLeft
		{
			get { return unprintableMarginLeft_; }
			set { unprintableMarginLeft_ = value; }
		}

		/// <summary>Gets or sets the unprintable margin at the bottom in millimeters.</summary>
		public double UnprintableMarginBottom
		{
			get { return unprintableMarginBottom_; }
			set { unprintableMarginBottom_ = value; }
		}

		/// <summary>Gets or sets the unprintable margin at the right in millimeters.</summary>
		public double UnprintableMarginRight
		{
			get { return unprintableMarginRight_; }
			set { unprintableMarginRight_ = value; }
		}

		/// <summary>Gets or sets the unprintable margin at the top in millimeters.</summary>
		public double UnprintableMarginTop
		{
			get { return unprintableMarginTop_; }
			set { unprintableMarginTop_ = value; }
		}

		/// <summary>Gets or sets the paper size in millimeters (width, height).</summary>
		public Size2D PlotPaperSize
		{
			get { return plotPaperSize_; }
			set { plotPaperSize_ = value; }
		}

		/// <summary>Gets or sets the name of the paper size.</summary>
		public string PaperSizeName
		{
			get { return paperSizeName_; }
			set { paperSizeName_ = value; }
		}

		/// <summary>Gets or sets the origin of the plot on the paper in millimeters.</summary>
		public Point2D PlotOrigin
		{
			get { return plotOrigin_; }
			set { plotOrigin_ = value; }
		}

		/// <summary>Gets or sets the units of the paper.</summary>
		public PlotPaperUnits PlotPaperUnits
		{
			get { return plotPaperUnits_; }
			set { plotPaperUnits_ = value; }
		}

		/// <summary>Gets or sets the rotation of the plot on the paper.</summary>
		public PlotRotation PlotRotation
		{
			get { return plotRotation_; }
			set { plotRotation_ = value; }
		}

		/// <summary>Gets or sets the part of the drawing that is plotted.</summary>
		public PlotArea PlotArea
		{
			get { return plotArea_; }
			set { plotArea_ = value; }
		}

		/// <summary>Gets or sets the plotted window when the plot area is a window.</summary>
		public Rectangle2D PlotWindowArea
		{
			get { return plotWindowArea_; }
			set { plotWindowArea_ = value; }
		}

		/// <summary>Gets or sets the name of the plotted view when the plot area is a view.</summary>
		public string PlotViewName
		{
			get { return plotViewName_; }
			set { plotViewName_ = value; }
		}

		/// <summary>Gets or sets the paper units of the custom print scale.</summary>
		public double CustomPrintScaleNumerator
		{
			get { return customPrintScaleNumerator_; }
			set { customPrintScaleNumerator_ = value; }
		}

		/// <summary>Gets or sets the drawing units of the custom print scale.</summary>
		public double CustomPrintScaleDenominator
		{
			get { return customPrintScaleDenominator_; }
			set { customPrintScaleDenominator_ = value; }
		}

		/// <summary>Gets or sets the name of the plot style sheet.</summary>
		public string CurrentStyleSheet
		{
			get { return currentStyleSheet_; }
			set { currentStyleSheet_ = value; }
		}

		/// <summary>Gets or sets the standard scale type (16 = 1:1).</summary>
		public short StandardScaleType
		{
			get { return standardScaleType_; }
			set { standardScaleType_ = value; }
		}

		/// <summary>Gets or sets the factor of the standard scale.</summary>
		public double StandardScaleFactor
		{
			get { return standardScaleFactor_; }
			set { standardScaleFactor_ = value; }
		}

		/// <summary>Gets or sets the origin of the paper image.</summary>
		public Point2D PaperImageOrigin
		{
			get { return paperImageOrigin_; }
			set { paperImageOrigin_ = value; }
		}

		/// <summary>Gets or sets how shaded viewports are plotted.</summary>
		public ShadePlotMode ShadePlotMode
		{
			get { return shadePlotMode_; }
			set { shadePlotMode_ = value; }
		}

		/// <summary>Gets or sets the resolution of shaded plots.</summary>
		public ShadePlotResolution ShadePlotResolution
		{
			get { return shadePlotResolution_; }
			set { shadePlotResolution_ = value; }
		}

		/// <summary>Gets or sets the dots per inch of shaded plots with a custom resolution.</summary>
		public short ShadePlotCustomDpi
		{
			get { return shadePlotCustomDpi_; }
			set { shadePlotCustomDpi_ = value; }
		}

		/// <summary>Returns "PLOTSETTINGS".</summary>
		public override string ObjectType
		{
			get { return "PLOTSETTINGS"; }
		}

		/// <summary>Returns "AcDbPlotSettings".</summary>
		public override string AcClass
		{
			get { return "AcDbPlotSettings"; }
		}

		/// <summary>
		/// The plot area that is plotted for a stored plot area: the stored one.
		/// </summary>
		public static PlotArea DefaultGetEffectivePlotArea( PlotArea plotArea )
		{
			return plotArea;
		}

		/// <summary>Calls visitor.Visit(this).</summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Returns the clone of these settings in <paramref name="cloneContext"/>.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfPlotSettings clone = (DxfPlotSettings)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfPlotSettings();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the plot settings of <paramref name="from"/>.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfPlotSettings source = (DxfPlotSettings)from;
			pageSetupName_ = source.pageSetupName_;
			plotConfigurationFile_ = source.plotConfigurationFile_;
			plotLayoutFlags_ = source.plotLayoutFlags_;
			unprintableMarginLeft_ = source.unprintableMarginLeft_;
			unprintableMarginBottom_ = source.unprintableMarginBottom_;
			unprintableMarginRight_ = source.unprintableMarginRight_;
			unprintableMarginTop_ = source.unprintableMarginTop_;
			plotPaperSize_ = source.plotPaperSize_;
			paperSizeName_ = source.paperSizeName_;
			plotOrigin_ = source.plotOrigin_;
			plotPaperUnits_ = source.plotPaperUnits_;
			plotRotation_ = source.plotRotation_;
			plotArea_ = source.plotArea_;
			plotWindowArea_ = source.plotWindowArea_;
			plotViewName_ = source.plotViewName_;
			customPrintScaleNumerator_ = source.customPrintScaleNumerator_;
			customPrintScaleDenominator_ = source.customPrintScaleDenominator_;
			currentStyleSheet_ = source.currentStyleSheet_;
			standardScaleType_ = source.standardScaleType_;
			standardScaleFactor_ = source.standardScaleFactor_;
			paperImageOrigin_ = source.paperImageOrigin_;
			shadePlotMode_ = source.shadePlotMode_;
			shadePlotResolution_ = source.shadePlotResolution_;
			shadePlotCustomDpi_ = source.shadePlotCustomDpi_;
		}
	}
}

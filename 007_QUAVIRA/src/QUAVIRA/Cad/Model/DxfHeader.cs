using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Objects.Annotations;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// The header variables of a drawing, each a plain property with the value a new drawing
	/// has, and what the drawing's version allows.
	/// </summary>
	public partial class DxfHeader
	{
		private static readonly string[] versionStrings =
			{ "AC1006", "AC1009", "AC1012", "AC1014", "AC1015", "AC1018", "AC1021", "AC1024", "AC1027", "AC1032" };
		private static readonly DxfVersion[] versions =
			{ DxfVersion.Dxf10, DxfVersion.Dxf12, DxfVersion.Dxf13, DxfVersion.Dxf14, DxfVersion.Dxf15, DxfVersion.Dxf18,
			  DxfVersion.Dxf21, DxfVersion.Dxf24, DxfVersion.Dxf27, DxfVersion.Dxf32 };

		private readonly DxfModel model_;
		private readonly Dictionary<string, List<GroupValue>> customVariables_ =
			new Dictionary<string, List<GroupValue>>( StringComparer.OrdinalIgnoreCase );

		/// <summary>
		/// The header of the given model.
		/// </summary>
		public DxfHeader( DxfModel model )
		{
			model_ = model;
		}

		/// <summary>
		/// The version of the drawing's format ($ACADVER).
		/// </summary>
		public DxfVersion AcadVersion { get; set; } = DxfVersion.Dxf15;

		/// <summary>
		/// The next free handle ($HANDSEED).
		/// </summary>
		public ulong HandleSeed { get; set; } = 1;

		/// <summary>
		/// The dimension variables ($DIM...), as overrides of the current dimension style.
		/// </summary>
		public DxfDimensionStyleOverrides DimensionStyleOverrides { get; set; } = new DxfDimensionStyleOverrides();

		/// <summary>
		/// $ACADMAINTVER.
		/// </summary>
		public short AcadMaintenanceVersion { get; set; } = 0;

		/// <summary>
		/// $ANGBASE, in radians.
		/// </summary>
		public double AngleBase { get; set; } = 0;

		/// <summary>
		/// $ANGDIR.
		/// </summary>
		public AngularDirection AngularDirection { get; set; } = AngularDirection.CounterClockwise;

		/// <summary>
		/// $AUNITS.
		/// </summary>
		public AngularUnit AngularUnit { get; set; } = AngularUnit.DecimalDegrees;

		/// <summary>
		/// $AUPREC.
		/// </summary>
		public short AngularUnitPrecision { get; set; } = 0;

		/// <summary>
		/// $DIMASO.
		/// </summary>
		public bool AssociatedDimensions { get; set; } = true;

		/// <summary>
		/// $ATTMODE.
		/// </summary>
		public AttributeVisibility AttributeVisibility { get; set; } = AttributeVisibility.Normal;

		/// <summary>
		/// $CHAMFERD.
		/// </summary>
		public double ChamferAngle { get; set; } = 0;

		/// <summary>
		/// $CHAMFERA.
		/// </summary>
		public double ChamferDistance1 { get; set; } = 0;

		/// <summary>
		/// $CHAMFERB.
		/// </summary>
		public double ChamferDistance2 { get; set; } = 0;

		/// <summary>
		/// $CHAMFERC.
		/// </summary>
		public double ChamferLength { get; set; } = 0;

		/// <summary>
		/// $TDCREATE, local time.
		/// </summary>
		public DateTime CreateDateTime { get; set; } = DateTime.Now;

		/// <summary>
		/// $PELLIPSE.
		/// </summary>
		public bool CreateEllipseAsPolyline { get; set; } = false;

		/// <summary>
		/// $TDUCREATE.
		/// </summary>
		public DateTime CreateUtcDateTime { get; set; } = DateTime.UtcNow;

		/// <summary>
		/// $CANNOSCALE.
		/// </summary>
		public DxfScale CurrentAnnotationScale { get; set; } = null;

		/// <summary>
		/// $CECOLOR.
		/// </summary>
		public Color CurrentEntityColor { get; set; } = Color.ByLayer;

		/// <summary>
		/// $CELTYPE.
		/// </summary>
		public DxfLineType CurrentEntityLineType { get; set; } = null;

		/// <summary>
		/// $CELWEIGHT.
		/// </summary>
		public short CurrentEntityLineWeight { get; set; } = LineWeight.ByLayer;

		/// <summary>
		/// $CELTSCALE.
		/// </summary>
		public double CurrentEntityLinetypeScale { get; set; } = 1;

		/// <summary>
		/// $CEPSNID.
		/// </summary>
		public DxfPlaceHolder CurrentEntityPlotStyle { get; set; } = null;

		/// <summary>
		/// $CEPSNTYPE.
		/// </summary>
		public PlotStyleType CurrentEntityPlotStyleType { get; set; } = PlotStyleType.ByLayer;

		/// <summary>
		/// $CLAYER.
		/// </summary>
		public DxfLayer CurrentLayer { get; set; } = null;

		/// <summary>
		/// $CMLJUST.
		/// </summary>
		public VerticalAlignment CurrentMultilineJustification { get; set; } = VerticalAlignment.Top;

		/// <summary>
		/// $CMLSCALE.
		/// </summary>
		public double CurrentMultilineScale { get; set; } = 1;

		/// <summary>
		/// $CMLSTYLE.
		/// </summary>
		public DxfMLineStyle CurrentMultilineStyle { get; set; } = null;

		/// <summary>
		/// $TEXTSTYLE.
		/// </summary>
		public DxfTextStyle CurrentTextStyle { get; set; } = null;

		/// <summary>
		/// $DIMASSOC.
		/// </summary>
		public DimensionAssociativity DimensionAssociativity { get; set; } = DimensionAssociativity.Associative;

		/// <summary>
		/// $DIMSAV.
		/// </summary>
		public bool DimensionSave { get; set; } = false;

		/// <summary>
		/// $DIMSTYLE.
		/// </summary>
		public DxfDimensionStyle DimensionStyle { get; set; } = null;

		/// <summary>
		/// $LWDISPLAY.
		/// </summary>
		public bool DisplayLineWeight { get; set; } = false;

		/// <summary>
		/// $DISPSILH.
		/// </summary>
		public bool DisplaySilhouetteCurves { get; set; } = false;

		/// <summary>
		/// $DWGCODEPAGE.
		/// </summary>
		public DrawingCodePage DrawingCodePage { get; set; } = DrawingCodePage.Ansi1252;

		/// <summary>
		/// $ELEVATION.
		/// </summary>
		public double Elevation { get; set; } = 0;

		/// <summary>
		/// $ENDCAPS.
		/// </summary>
		public EndCaps EndCaps { get; set; } = EndCaps.None;

		/// <summary>
		/// $SORTENTS.
		/// </summary>
		public ObjectSortingFlags EntitySortingFlags { get; set; } = (ObjectSortingFlags)127;

		/// <summary>
		/// $EXTMAX; below $EXTMIN while the drawing is empty.
		/// </summary>
		public Point3D ExtMax { get; set; } = new Point3D( -1e20, -1e20, -1e20 );

		/// <summary>
		/// $EXTMIN.
		/// </summary>
		public Point3D ExtMin { get; set; } = new Point3D( 1e20, 1e20, 1e20 );

		/// <summary>
		/// $EXTNAMES: names up to 255 characters, else 31.
		/// </summary>
		public bool ExtendedNames { get; set; } = true;

		/// <summary>
		/// $XCLIPFRAME.
		/// </summary>
		public SimpleLineType ExternalReferenceClippingBoundaryType { get; set; } = SimpleLineType.Off;

		/// <summary>
		/// $FACETRES.
		/// </summary>
		public double FacetResolution { get; set; } = 0.5;

		/// <summary>
		/// $FILLMODE.
		/// </summary>
		public bool FillMode { get; set; } = true;

		/// <summary>
		/// $FILLETRAD.
		/// </summary>
		public double FilletRadius { get; set; } = 0;

		/// <summary>
		/// $FINGERPRINTGUID.
		/// </summary>
		public string FingerPrintGuid { get; set; } = Guid.NewGuid().ToString( "B" ).ToUpperInvariant();

		/// <summary>
		/// $HALOGAP.
		/// </summary>
		public byte HaloGapPercentage { get; set; } = 0;

		/// <summary>
		/// $HANDLING.
		/// </summary>
		public bool Handling { get; set; } = true;

		/// <summary>
		/// $DIMBLK, as read.
		/// </summary>
		public string HeaderText01 { get; set; } = null;

		/// <summary>
		/// $DIMBLK1, as read.
		/// </summary>
		public string HeaderText02 { get; set; } = null;

		/// <summary>
		/// $INDEXCTL.
		/// </summary>
		public IndexCreationFlags IndexCreationFlags { get; set; } = IndexCreationFlags.NoIndex;

		/// <summary>
		/// $INSUNITS.
		/// </summary>
		public DrawingUnits InsUnits { get; set; } = DrawingUnits.Unitless;

		/// <summary>
		/// $INSBASE.
		/// </summary>
		public Point3D InsertionBase { get; set; } = Point3D.Zero;

		/// <summary>
		/// $INTERFERECOLOR.
		/// </summary>
		public Color InterfereColor { get; set; } = Color.CreateFromColorIndex( 1 );

		/// <summary>
		/// $INTERFEREOBJVS.
		/// </summary>
		public DxfHandledObject InterfereObjectStyle { get; set; } = null;

		/// <summary>
		/// $INTERFEREVPVS.
		/// </summary>
		public DxfHandledObject InterfereViewportStyle { get; set; } = null;

		/// <summary>
		/// $INTERSECTIONCOLOR.
		/// </summary>
		public Color IntersectionColor { get; set; } = Color.None;

		/// <summary>
		/// $INTERSECTIONDISPLAY.
		/// </summary>
		public bool IntersectionDisplay { get; set; } = false;

		/// <summary>
		/// $JOINSTYLE.
		/// </summary>
		public JoinStyle JoinStyle { get; set; } = JoinStyle.None;

		/// <summary>
		/// $LIGHTGLYPHDISPLAY.
		/// </summary>
		public bool LightGlyphDisplay { get; set; } = true;

		/// <summary>
		/// $LIMCHECK.
		/// </summary>
		public bool LimitCheckingOn { get; set; } = false;

		/// <summary>
		/// $LIMMAX.
		/// </summary>
		public Point2D LimitsMax { get; set; } = new Point2D( 12, 9 );

		/// <summary>
		/// $LIMMIN.
		/// </summary>
		public Point2D LimitsMin { get; set; } = Point2D.Zero;

		/// <summary>
		/// $LTSCALE.
		/// </summary>
		public double LineTypeScale { get; set; } = 1;

		/// <summary>
		/// $LUNITS.
		/// </summary>
		public LinearUnitFormat LinearUnitFormat { get; set; } = LinearUnitFormat.Decimal;

		/// <summary>
		/// $LUPREC.
		/// </summary>
		public short LinearUnitPrecision { get; set; } = 4;

		/// <summary>
		/// $MAXACTVP.
		/// </summary>
		public short MaxViewportCount { get; set; } = 64;

		/// <summary>
		/// Whether viewports are shown maximized.
		/// </summary>
		public bool MaximizeViewports { get; set; } = false;

		/// <summary>
		/// $MEASUREMENT.
		/// </summary>
		public MeasurementUnits MeasurementUnits { get; set; } = MeasurementUnits.English;

		/// <summary>
		/// $MENU.
		/// </summary>
		public string MenuFileName { get; set; } = "acad";

		/// <summary>
		/// $MIRRTEXT.
		/// </summary>
		public bool MirrorText { get; set; } = false;

		/// <summary>
		/// $SPLINESEGS.
		/// </summary>
		public short NumberOfSplineSegments { get; set; } = 8;

		/// <summary>
		/// $OSMODE: end point, center and intersection.
		/// </summary>
		public ObjectSnapMode ObjectSnapMode { get; set; } = (ObjectSnapMode)37;

		/// <summary>
		/// $OBSCOLOR.
		/// </summary>
		public Color ObscuredColor { get; set; } = Color.None;

		/// <summary>
		/// $OBSLTYPE.
		/// </summary>
		public SimpleLineType ObscuredLineType { get; set; } = SimpleLineType.Off;

		/// <summary>
		/// $ORTHOMODE.
		/// </summary>
		public bool OrthoMode { get; set; } = false;

		/// <summary>
		/// $PELEVATION.
		/// </summary>
		public double PaperSpaceElevation { get; set; } = 0;

		/// <summary>
		/// $PEXTMAX.
		/// </summary>
		public Point3D PaperSpaceExtMax { get; set; } = new Point3D( -1e20, -1e20, -1e20 );

		/// <summary>
		/// $PEXTMIN.
		/// </summary>
		public Point3D PaperSpaceExtMin { get; set; } = new Point3D( 1e20, 1e20, 1e20 );

		/// <summary>
		/// $PINSBASE.
		/// </summary>
		public Point3D PaperSpaceInsertionBase { get; set; } = Point3D.Zero;

		/// <summary>
		/// $PLIMCHECK.
		/// </summary>
		public bool PaperSpaceLimitsChecking { get; set; } = false;

		/// <summary>
		/// $PLIMMAX.
		/// </summary>
		public Point2D PaperSpaceLimitsMax { get; set; } = new Point2D( 12, 9 );

		/// <summary>
		/// $PLIMMIN.
		/// </summary>
		public Point2D PaperSpaceLimitsMin { get; set; } = Point2D.Zero;

		/// <summary>
		/// $PSLTSCALE.
		/// </summary>
		public PaperSpaceLineTypeScaling PaperSpaceLineTypeScaling { get; set; } = PaperSpaceLineTypeScaling.Viewport;

		/// <summary>
		/// The paper space UCS ($PUCSORG, $PUCSXDIR, $PUCSYDIR, ...).
		/// </summary>
		public DxfUcs PaperSpaceUcs { get; set; } = new DxfUcs();

		/// <summary>
		/// $PUCSBASE.
		/// </summary>
		public DxfUcs PaperSpaceUcsBase { get; set; } = null;

		/// <summary>
		/// $PSTYLEMODE.
		/// </summary>
		public PlotStyleMode PlotStyleMode { get; set; } = PlotStyleMode.ColorDependent;

		/// <summary>
		/// $PDMODE.
		/// </summary>
		public PointDisplayMode PointDisplayMode { get; set; } = PointDisplayMode.Point;

		/// <summary>
		/// $PDSIZE.
		/// </summary>
		public double PointDisplaySize { get; set; } = 0;

		/// <summary>
		/// $PLINEGEN.
		/// </summary>
		public PolylineLineTypeGeneration PolylineLineTypeGeneration { get; set; } = PolylineLineTypeGeneration.PerSegment;

		/// <summary>
		/// $PLINEWID.
		/// </summary>
		public double PolylineWidthDefault { get; set; } = 0;

		/// <summary>
		/// $PROJECTNAME.
		/// </summary>
		public string ProjectName { get; set; } = "";

		/// <summary>
		/// $PROXYGRAPHICS.
		/// </summary>
		public bool ProxyGraphics { get; set; } = true;

		/// <summary>
		/// $QTEXTMODE.
		/// </summary>
		public bool QuickTextMode { get; set; } = false;

		/// <summary>
		/// $REGENMODE.
		/// </summary>
		public bool RegenerationMode { get; set; } = true;

		/// <summary>
		/// $REQUIREDVERSIONS.
		/// </summary>
		public long RequiredVersions { get; set; } = 0;

		/// <summary>
		/// $VISRETAIN.
		/// </summary>
		public bool RetainXRefDependentVisibilitySettings { get; set; } = true;

		/// <summary>
		/// $SHADEDIF.
		/// </summary>
		public short ShadeDiffuseToAmbientPercentage { get; set; } = 70;

		/// <summary>
		/// $SHADEDGE.
		/// </summary>
		public ShadeEdge ShadeEdge { get; set; } = ShadeEdge.FacesInEntityColorEdgesInBlack;

		/// <summary>
		/// $CSHADOW.
		/// </summary>
		public ShadowMode ShadowMode { get; set; } = ShadowMode.CastsAndReceives;

		/// <summary>
		/// $SHADOWPLANELOCATION.
		/// </summary>
		public double ShadowPlaneLocation { get; set; } = 0;

		/// <summary>
		/// $TILEMODE.
		/// </summary>
		public bool ShowModelSpace { get; set; } = true;

		/// <summary>
		/// $SPLFRAME.
		/// </summary>
		public bool ShowSplineControlPoints { get; set; } = false;

		/// <summary>
		/// $SKETCHINC.
		/// </summary>
		public double SketchIncrement { get; set; } = 0.1;

		/// <summary>
		/// $SKPOLY.
		/// </summary>
		public bool SketchPolylines { get; set; } = false;

		/// <summary>
		/// $SNAPANG, in radians.
		/// </summary>
		public double SnapAngle { get; set; } = 0;

		/// <summary>
		/// $SNAPBASE.
		/// </summary>
		public Point2D SnapBase { get; set; } = Point2D.Zero;

		/// <summary>
		/// $SNAPMODE.
		/// </summary>
		public bool SnapMode { get; set; } = false;

		/// <summary>
		/// $SNAPUNIT.
		/// </summary>
		public Vector2D SnapSpacing { get; set; } = new Vector2D( 0.5, 0.5 );

		/// <summary>
		/// $SNAPSTYLE.
		/// </summary>
		public SnapStyle SnapStyle { get; set; } = SnapStyle.Standard;

		/// <summary>
		/// $SNAPTYPE.
		/// </summary>
		public SnapType SnapType { get; set; } = SnapType.Grid;

		/// <summary>
		/// $TREEDEPTH.
		/// </summary>
		public short SpatialIndexMaxTreeDepth { get; set; } = 3020;

		/// <summary>
		/// $SPLINETYPE, cubic.
		/// </summary>
		public SplineType SplineType { get; set; } = SplineType.CubicBSpline;

		/// <summary>
		/// $TSTACKALIGN.
		/// </summary>
		public VerticalAlignment StackedTextAlignment { get; set; } = VerticalAlignment.Middle;

		/// <summary>
		/// $TSTACKSIZE.
		/// </summary>
		public short StackedTextSizePercentage { get; set; } = 70;

		/// <summary>
		/// $SURFU.
		/// </summary>
		public short SurfaceDensityU { get; set; } = 6;

		/// <summary>
		/// $SURFV.
		/// </summary>
		public short SurfaceDensityV { get; set; } = 6;

		/// <summary>
		/// $ISOLINES.
		/// </summary>
		public short SurfaceIsolineCount { get; set; } = 4;

		/// <summary>
		/// $SURFTAB1.
		/// </summary>
		public short SurfaceMeshTabulationCount1 { get; set; } = 6;

		/// <summary>
		/// $SURFTAB2.
		/// </summary>
		public short SurfaceMeshTabulationCount2 { get; set; } = 6;

		/// <summary>
		/// $SURFTYPE.
		/// </summary>
		public short SurfaceType { get; set; } = 6;

		/// <summary>
		/// $TEXTSIZE.
		/// </summary>
		public double TextHeightDefault { get; set; } = 0.2;

		/// <summary>
		/// $TEXTQLTY.
		/// </summary>
		public short TextQuality { get; set; } = 50;

		/// <summary>
		/// $THICKNESS.
		/// </summary>
		public double ThicknessDefault { get; set; } = 0;

		/// <summary>
		/// $TRACEWID.
		/// </summary>
		public double TraceWidthDefault { get; set; } = 0.05;

		/// <summary>
		/// The model space UCS ($UCSORG, $UCSXDIR, $UCSYDIR, ...).
		/// </summary>
		public DxfUcs Ucs { get; set; } = new DxfUcs();

		/// <summary>
		/// $UCSBASE.
		/// </summary>
		public DxfUcs UcsBase { get; set; } = null;

		/// <summary>
		/// $UNITMODE.
		/// </summary>
		public short UnitMode { get; set; } = 0;

		/// <summary>
		/// $TDUPDATE, local time.
		/// </summary>
		public DateTime UpdateDateTime { get; set; } = DateTime.Now;

		/// <summary>
		/// $DIMSHO.
		/// </summary>
		public bool UpdateDimensionsWhileDragging { get; set; } = true;

		/// <summary>
		/// $TDUUPDATE.
		/// </summary>
		public DateTime UpdateUtcDateTime { get; set; } = DateTime.UtcNow;

		/// <summary>
		/// $USERR1.
		/// </summary>
		public double UserDouble1 { get; set; } = 0;

		/// <summary>
		/// $USERR2.
		/// </summary>
		public double UserDouble2 { get; set; } = 0;

		/// <summary>
		/// $USERR3.
		/// </summary>
		public double UserDouble3 { get; set; } = 0;

		/// <summary>
		/// $USERR4.
		/// </summary>
		public double UserDouble4 { get; set; } = 0;

		/// <summary>
		/// $USERR5.
		/// </summary>
		public double UserDouble5 { get; set; } = 0;

		/// <summary>
		/// $TDUSRTIMER.
		/// </summary>
		public TimeSpan UserElapsedTimeSpan { get; set; } = TimeSpan.Zero;

		/// <summary>
		/// $USERI1.
		/// </summary>
		public short UserShort1 { get; set; } = 0;

		/// <summary>
		/// $USERI2.
		/// </summary>
		public short UserShort2 { get; set; } = 0;

		/// <summary>
		/// $USERI3.
		/// </summary>
		public short UserShort3 { get; set; } = 0;

		/// <summary>
		/// $USERI4.
		/// </summary>
		public short UserShort4 { get; set; } = 0;

		/// <summary>
		/// $USERI5.
		/// </summary>
		public short UserShort5 { get; set; } = 0;

		/// <summary>
		/// $USRTIMER.
		/// </summary>
		public bool UserTimer { get; set; } = true;

		/// <summary>
		/// $VERSIONGUID.
		/// </summary>
		public string VersionGuid { get; set; } = Guid.NewGuid().ToString( "B" ).ToUpperInvariant();

		/// <summary>
		/// $PSVPSCALE.
		/// </summary>
		public double ViewportDefaultViewScaleFactor { get; set; } = 1;

		/// <summary>
		/// $WORLDVIEW.
		/// </summary>
		public bool WorldView { get; set; } = true;

		/// <summary>
		/// $XEDIT.
		/// </summary>
		public bool XEdit { get; set; } = true;

		/// <summary>
		/// The $ACADVER text of the version, such as "AC1015".
		/// </summary>
		public string AcadVersionString
		{
			get
			{
				int index = Array.IndexOf( versions, AcadVersion );
				return index < 0 ? "AC1015" : versionStrings[index];
			}
		}

		/// <summary>
		/// Sets the version from its $ACADVER text; unknown text leaves it, or throws when
		/// <paramref name="throwOnUnknown"/> is set.
		/// </summary>
		public void ParseAcadVersion( string text, bool throwOnUnknown )
		{
			int index = Array.IndexOf( versionStrings, text == null ? null : text.Trim().ToUpperInvariant() );
			if ( index >= 0 )
			{
				AcadVersion = versions[index];
			}
			else if ( throwOnUnknown )
			{
				throw new DxfException( "Unknown drawing version " + text + "." );
			}
		}

		/// <summary>
		/// Sets the version.
		/// </summary>
		public void SetVersion( DxfVersion version )
		{
			AcadVersion = version;
		}

		/// <summary>
		/// Sets the version.
		/// </summary>
		public void ApplyAcadVersion( DxfVersion version )
		{
			AcadVersion = version;
		}

		/// <summary>
		/// The code page of a $DWGCODEPAGE text such as "ANSI_1252"; 0 when it names none.
		/// </summary>
		public static DrawingCodePage GetDrawingCodePage( string text )
		{
			int codePage = 0;
			if ( text != null )
			{
				int start = text.LastIndexOf( '_' ) + 1;
				int.TryParse( text.Substring( start ), NumberStyles.Integer, CultureInfo.InvariantCulture, out codePage );
			}
			return (DrawingCodePage)codePage;
		}

		/// <summary>
		/// Keeps a variable this header has no property for, with its values.
		/// </summary>
		internal void SetCustomVariable( string name, List<GroupValue> values )
		{
			customVariables_[name] = values;
		}

		/// <summary>
		/// Gives every variable the value a new drawing has and drops the kept unknown ones.
		/// </summary>
		public void Clear()
		{
			DxfHeader fresh = new DxfHeader( model_ );
			foreach ( PropertyInfo property in typeof( DxfHeader ).GetProperties( BindingFlags.Instance | BindingFlags.Public ) )
			{
				if ( property.CanRead && property.CanWrite )
				{
					property.SetValue( this, property.GetValue( fresh, null ), null );
				}
			}
			customVariables_.Clear();
		}

		/// <summary>
		/// True from the R13 format on, which has objects, handles and subclass markers.
		/// </summary>
		public bool ObjectsEnabled => AcadVersion >= DxfVersion.Dxf13;
		public bool WritingAcadVersion => AcadVersion >= DxfVersion.Dxf13;
		public bool SupportsR13Entities => AcadVersion >= DxfVersion.Dxf13;
		public bool SupportsHatch => AcadVersion >= DxfVersion.Dxf13;
		public bool SupportH => AcadVersion >= DxfVersion.Dxf13;
		public bool HasEWMode => AcadVersion >= DxfVersion.Dxf13;
		public bool LayerFiltering => AcadVersion >= DxfVersion.Dxf13;

		/// <summary>
		/// True from the AutoCAD 2000 format on.
		/// </summary>
		public bool WritingAcad2000 => AcadVersion >= DxfVersion.Dxf15;
		public bool CustomAutocad2000Variables => AcadVersion >= DxfVersion.Dxf15;
		public bool SupportsDictionaryOwnership => AcadVersion >= DxfVersion.Dxf15;
		public bool SupportsExtendedObjects => AcadVersion >= DxfVersion.Dxf15;

		/// <summary>
		/// True from the AutoCAD 2004 format on, which has true colours and colour books.
		/// </summary>
		public bool TrueColorDxfFormat => AcadVersion >= DxfVersion.Dxf18;
		public bool SupportsColorObjects => AcadVersion >= DxfVersion.Dxf18;
		public bool WritingCurrentRewrittenClassVersion => AcadVersion >= DxfVersion.Dxf18;
		public bool SupportsFieldList => AcadVersion >= DxfVersion.Dxf18;
		public bool EnforcedPre2004Format => AcadVersion < DxfVersion.Dxf18;

		/// <summary>
		/// True from the AutoCAD 2007 format on.
		/// </summary>
		public bool WritingAcad2007 => AcadVersion >= DxfVersion.Dxf21;
		public bool CustomAutocad2007Variables => AcadVersion >= DxfVersion.Dxf21;
		public bool SupportsAcad2007Entities => AcadVersion >= DxfVersion.Dxf21;
		public bool SupportsSurfaces => AcadVersion >= DxfVersion.Dxf21;
		public bool UsesSystemTimeDates => AcadVersion >= DxfVersion.Dxf21;
		public bool IsFieldFormatStringObsolete => AcadVersion >= DxfVersion.Dxf21;

		/// <summary>
		/// True from the AutoCAD 2010 format on.
		/// </summary>
		public bool CustomAutocad2010Variables => AcadVersion >= DxfVersion.Dxf24;
		public bool SupportsLockPosition => AcadVersion >= DxfVersion.Dxf24;
		public bool HasByteClippingBoundaryType => AcadVersion >= DxfVersion.Dxf24;

		/// <summary>
		/// True for the R12 format and older, whose viewports are kept in extended data.
		/// </summary>
		public bool QuickSetup => AcadVersion <= DxfVersion.Dxf12;
	}
}

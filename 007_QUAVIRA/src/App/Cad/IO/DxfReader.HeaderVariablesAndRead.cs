using System;
using System.IO;
using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.IO;
/// <summary>Used to read in DXF files.</summary>
public partial class DxfReader : IDisposable {
  /// <summary>
  /// The header variable table, in a class of its own so that it is built when the first header
  /// is read, not when DxfReader is first used: the names come through StringLookup, and
  /// DxfReader.Read must reach its licence check before any of them is looked up. (The lines of
  /// its static constructor keep the indentation they had as DxfReader's.)
  /// </summary>
  private static class HeaderVariables {
  internal static readonly Dictionary<string, GroupCodeAction> groupCodeActions;

  /// <summary>
  /// Builds the shared table that maps each header variable name to the handler that applies its
  /// value. It runs once per application domain, before the first header variable is looked up.
  /// Any exception here, such as a duplicate name, surfaces as a TypeInitializationException and
  /// leaves the table unusable for the rest of the process.
  /// </summary>
  static HeaderVariables() {
    // Every handler below is bound to this one setters instance, so all readers in the process
    // call into the same object.
    HeaderFieldSetters setters = HeaderFieldSetters.Instance;
    // This must be created before the first RegisterHeaderVariable call, which adds into it. The
    // default comparer is ordinal and case-sensitive, so a header name is found only when its
    // spelling and case match the resolved key exactly.
    groupCodeActions = new Dictionary<string, GroupCodeAction>();
    // Registration order has no effect on lookup, because each entry only pairs a resolved name
    // with its handler. Adding a variable takes one line here and a matching handler on the
    // setters instance.
    RegisterHeaderVariable(59020, setters.SetAcadMaintenanceVersion);
    RegisterHeaderVariable(59006, setters.SetAcadVersion);
    RegisterHeaderVariable(58981, setters.SetAngleBase);
    RegisterHeaderVariable(58988, setters.SetAngularDirection);
    RegisterHeaderVariable(58964, setters.SetArcLengthSymbolPosition);
    RegisterHeaderVariable(58969, setters.SetAttributeVisibility);
    RegisterHeaderVariable(58944, setters.SetAngularUnit);
    RegisterHeaderVariable(58952, setters.SetAngularUnitPrecision);
    RegisterHeaderVariable(58928, setters.SetAuthor);
    RegisterHeaderVariable(58936, setters.SetCurrentEntityColor);
    RegisterHeaderVariable(58927, setters.SetCurrentEntityLinetypeScale);
    RegisterHeaderVariable(58896, setters.SetCurrentLayerName);
    RegisterHeaderVariable(59221, setters.SetCurrentEntityLineWeight);
    RegisterHeaderVariable(59213, setters.AddOwnerReference);
    RegisterHeaderVariable(59188, setters.SetCurrentEntityPlotStyleType);
    RegisterHeaderVariable(59142, setters.SetChamferDistance1);
    RegisterHeaderVariable(71848, setters.SetChamferDistance2);
    RegisterHeaderVariable(71838, setters.SetChamferLength);
    RegisterHeaderVariable(71812, setters.SetChamferAngle);
    RegisterHeaderVariable(71818, setters.SetTextStyleName);
    RegisterHeaderVariable(71794, setters.SetCurrentMultilineJustification);
    RegisterHeaderVariable(71801, setters.SetCurrentMultilineScale);
    RegisterHeaderVariable(71791, setters.SetCurrentMultilineStyleName);
    RegisterHeaderVariable(71765, setters.SetComments);
    RegisterHeaderVariable(71771, setters.AddSummaryProperty);
    RegisterHeaderVariable(71752, setters.SetSummaryPropertyValue);
    RegisterHeaderVariable(71736, setters.SetShadowMode);
    RegisterHeaderVariable(71727, setters.SetAngularDimensionDecimalPlaces);
    RegisterHeaderVariable(71702, setters.SetAlternateUnitDimensioning);
    RegisterHeaderVariable(71687, setters.SetAlternateUnitDecimalPlaces);
    RegisterHeaderVariable(71691, setters.SetAlternateUnitScaleFactor);
    RegisterHeaderVariable(72178, setters.SetAlternateUnitRounding);
    RegisterHeaderVariable(72167, setters.SetAlternateUnitToleranceDecimalPlaces);
    RegisterHeaderVariable(72153, setters.SetAlternateUnitToleranceZeroHandling);
    RegisterHeaderVariable(72087, setters.SetAlternateUnitFormat);
    RegisterHeaderVariable(72094, setters.SetAlternateUnitZeroHandling);
    RegisterHeaderVariable(72069, setters.SetAlternateDimensioningSuffix);
    RegisterHeaderVariable(72075, setters.SetAssociatedDimensions);
    RegisterHeaderVariable(72051, setters.SetDimensionAssociativity);
    RegisterHeaderVariable(72057, setters.SetArrowSize);
    RegisterHeaderVariable(72033, setters.SetArrowsTextFit);
    RegisterHeaderVariable(72023, setters.SetDimensionAngularUnit);
    RegisterHeaderVariable(72029, setters.SetDimensionAngularZeroHandling);
    RegisterHeaderVariable(72004, setters.SetDimensionStyleName);
    RegisterHeaderVariable(72012, setters.SetPlotStyleName);
    RegisterHeaderVariable(71987, setters.SetVisualStyleName);
    RegisterHeaderVariable(71994, setters.SetCenterMarkSize);
    RegisterHeaderVariable(71970, setters.SetDimensionLineColor);
    RegisterHeaderVariable(71977, setters.SetExtensionLineColor);
    RegisterHeaderVariable(71952, setters.SetTextColor);
    RegisterHeaderVariable(71943, setters.SetDecimalPlaces);
    RegisterHeaderVariable(71951, setters.SetDimensionLineExtension);
    RegisterHeaderVariable(72439, setters.SetDimensionLineIncrement);
    RegisterHeaderVariable(72447, setters.SetDecimalSeparator);
    RegisterHeaderVariable(72422, setters.SetExtensionLineExtension);
    RegisterHeaderVariable(72430, setters.SetExtensionLineOffset);
    RegisterHeaderVariable(72406, setters.SetArrowsTextFitOption);
    RegisterHeaderVariable(72388, setters.SetFractionFormat);
    RegisterHeaderVariable(72337, setters.SetFixedExtensionLineLength);
    RegisterHeaderVariable(72345, setters.SetIsExtensionLineLengthFixed);
    RegisterHeaderVariable(72335, setters.SetDimensionLineGap);
    RegisterHeaderVariable(72311, setters.SetJoggedRadiusDimensionTransverseSegmentAngle);
    RegisterHeaderVariable(72316, setters.SetTextHorizontalAlignment);
    RegisterHeaderVariable(72291, setters.StoreAuxText01);
    RegisterHeaderVariable(72296, setters.SetDimLinearScaleFactor);
    RegisterHeaderVariable(72287, setters.SetDimLimitsGeneration);
    RegisterHeaderVariable(72263, setters.StoreAuxText02);
    RegisterHeaderVariable(72269, setters.StoreAuxText03);
    RegisterHeaderVariable(72243, setters.StoreAuxText04);
    RegisterHeaderVariable(72249, setters.SetDimLinearUnitFormat);
    RegisterHeaderVariable(72239, setters.SetDimLineWeight);
    RegisterHeaderVariable(72215, setters.SetDimExtensionLineWeight);
    RegisterHeaderVariable(72223, setters.SetDimPostFix);
    RegisterHeaderVariable(72206, setters.SetDimRounding);
    RegisterHeaderVariable(72699, setters.SetDimSeparateArrowBlocks);
    RegisterHeaderVariable(72663, setters.SetDimScaleFactor);
    RegisterHeaderVariable(72669, setters.SetDimSuppressFirstDimLine);
    RegisterHeaderVariable(72645, setters.SetDimSuppressSecondDimLine);
    RegisterHeaderVariable(72653, setters.SetDimSuppressFirstExtLine);
    RegisterHeaderVariable(72629, setters.SetDimSuppressSecondExtLine);
    RegisterHeaderVariable(72637, setters.SetUpdateDimsWhileDragging);
    RegisterHeaderVariable(72613, setters.SetDimSuppressOutsideExtensions);
    RegisterHeaderVariable(72620, setters.StoreAuxText05);
    RegisterHeaderVariable(72594, setters.SetDimTextVerticalAlignment);
    RegisterHeaderVariable(72602, setters.SetDimToleranceDecimalPlaces);
    RegisterHeaderVariable(72577, setters.SetDimToleranceScaleFactor);
    RegisterHeaderVariable(72584, setters.SetDimTextBackgroundFillMode);
    RegisterHeaderVariable(72574, setters.SetDimTextBackgroundColor);
    RegisterHeaderVariable(72545, setters.SetDimTextInsideHorizontal);
    RegisterHeaderVariable(72553, setters.SetDimTextInsideExtensions);
    RegisterHeaderVariable(72529, setters.SetDimMinusTolerance);
    RegisterHeaderVariable(72538, setters.SetDimTextMovement);
    RegisterHeaderVariable(72512, setters.SetDimTextOutsideExtensions);
    RegisterHeaderVariable(72503, setters.SetDimTextOutsideHorizontal);
    RegisterHeaderVariable(72511, setters.SetDimGenerateTolerances);
    RegisterHeaderVariable(72487, setters.SetDimToleranceAlignment);
    RegisterHeaderVariable(72494, setters.SetDimPlusTolerance);
    RegisterHeaderVariable(72471, setters.SetDimTickSize);
    RegisterHeaderVariable(72479, setters.SetDimTextVerticalPosition);
    RegisterHeaderVariable(72455, setters.StoreAuxText06);
    RegisterHeaderVariable(72461, setters.SetDimTextHeight);
    RegisterHeaderVariable(72949, setters.SetDimToleranceZeroHandling);
    RegisterHeaderVariable(72956, setters.SetDimUnitFormatFromShort);
    RegisterHeaderVariable(72931, setters.SetDimCursorUpdate);
    RegisterHeaderVariable(72939, setters.SetDimZeroHandling);
    RegisterHeaderVariable(72915, setters.SetLightGlyphDisplay);
    RegisterHeaderVariable(72896, setters.SetDisplaySilhouetteCurves);
    RegisterHeaderVariable(72886, setters.StoreHeaderText01);
    RegisterHeaderVariable(72889, setters.SetElevation);
    RegisterHeaderVariable(72878, setters.SetEndCaps);
    RegisterHeaderVariable(72853, setters.SetExtMax);
    RegisterHeaderVariable(72861, setters.SetExtMin);
    RegisterHeaderVariable(72837, setters.SetExtendedNames);
    RegisterHeaderVariable(72843, setters.SetFacetResolution);
    RegisterHeaderVariable(72800, setters.SetFilletRadius);
    RegisterHeaderVariable(72789, setters.SetFillMode);
    RegisterHeaderVariable(72792, setters.SetFingerPrintGuid);
    RegisterHeaderVariable(72759, setters.SetHaloGapPercentage);
    RegisterHeaderVariable(72766, setters.SetHandling);
    RegisterHeaderVariable(72740, setters.StoreHeaderText02);
    RegisterHeaderVariable(72746, setters.SetSummaryHyperLinkBase);
    RegisterHeaderVariable(72731, setters.SetIndexCreationFlags);
    RegisterHeaderVariable(72705, setters.SetInsertionBase);
    RegisterHeaderVariable(72712, setters.SetInsUnits);
    RegisterHeaderVariable(73214, setters.SetInterfereColor);
    RegisterHeaderVariable(73198, setters.StoreAuxFlagsOne);
    RegisterHeaderVariable(73182, setters.StoreAuxFlagsTwo);
    RegisterHeaderVariable(73167, setters.SetIntersectionColor);
    RegisterHeaderVariable(73148, setters.SetIntersectionDisplay);
    RegisterHeaderVariable(73111, setters.SetSurfaceIsolineCount);
    RegisterHeaderVariable(73117, setters.SetJoinStyle);
    RegisterHeaderVariable(73090, setters.SetSummaryKeywords);
    RegisterHeaderVariable(73096, setters.SetSummaryLastSavedBy);
    RegisterHeaderVariable(73083, setters.SetLimitCheckingOn);
    RegisterHeaderVariable(73057, setters.SetLimitsMax);
    RegisterHeaderVariable(73065, setters.SetLimitsMin);
    RegisterHeaderVariable(73041, setters.SetLineTypeScale);
    RegisterHeaderVariable(73048, setters.SetLinearUnitFormat);
    RegisterHeaderVariable(73024, setters.SetLinearUnitPrecision);
    RegisterHeaderVariable(73032, setters.SetDisplayLineWeight);
    RegisterHeaderVariable(73021, setters.SetMaxViewportCount);
    RegisterHeaderVariable(72995, setters.SetMeasurementUnits);
    RegisterHeaderVariable(72982, setters.SetMenuFileName);
    RegisterHeaderVariable(72976, setters.SetMirrorText);
    RegisterHeaderVariable(72966, setters.SetObscuredColor);
    RegisterHeaderVariable(72972, setters.SetObscuredLineType);
    RegisterHeaderVariable(73458, setters.SetOrthoMode);
    RegisterHeaderVariable(73447, setters.SetObjectSnapMode);
    RegisterHeaderVariable(73455, setters.SetPointDisplayMode);
    RegisterHeaderVariable(73431, setters.SetPointDisplaySize);
    RegisterHeaderVariable(73439, setters.SetPaperSpaceElevation);
    RegisterHeaderVariable(73411, setters.SetPaperSpaceExtMax);
    RegisterHeaderVariable(73418, setters.SetPaperSpaceExtMin);
    RegisterHeaderVariable(73393, setters.SetPaperSpaceInsertionBase);
    RegisterHeaderVariable(73383, setters.SetPaperSpaceLimitsChecking);
    RegisterHeaderVariable(73388, setters.SetPaperSpaceLimitsMax);
    RegisterHeaderVariable(73363, setters.SetPaperSpaceLimitsMin);
    RegisterHeaderVariable(73370, setters.SetPolylineLineTypeGeneration);
    RegisterHeaderVariable(73344, setters.SetPolylineWidthDefault);
    RegisterHeaderVariable(73334, setters.SetProjectName);
    RegisterHeaderVariable(73337, setters.SetProxyGraphics);
    RegisterHeaderVariable(73322, setters.SetPaperSpaceLineTypeScaling);
    RegisterHeaderVariable(73311, setters.SetPlotStyleMode);
    RegisterHeaderVariable(73283, setters.SetViewportDefaultViewScaleFactor);
    RegisterHeaderVariable(73288, setters.StoreAuxText07);
    RegisterHeaderVariable(73278, setters.StoreAuxText08);
    RegisterHeaderVariable(73252, setters.SetPaperSpaceUcsOrigin);
    RegisterHeaderVariable(73259, setters.SetPaperSpaceUcsBackDOrigin);
    RegisterHeaderVariable(73246, setters.SetPaperSpaceUcsBottomDOrigin);
    RegisterHeaderVariable(73231, setters.SetPaperSpaceUcsFrontDOrigin);
    RegisterHeaderVariable(73713, setters.SetPaperSpaceUcsLeftDOrigin);
    RegisterHeaderVariable(73700, setters.SetPaperSpaceUcsRightDOrigin);
    RegisterHeaderVariable(73686, setters.SetPaperSpaceUcsTopDOrigin);
    RegisterHeaderVariable(73690, setters.StoreAuxText09);
    RegisterHeaderVariable(73676, setters.SetPaperSpaceUcsViewType);
    RegisterHeaderVariable(73661, setters.SetPaperSpaceUcsXAxis);
    RegisterHeaderVariable(73635, setters.SetPaperSpaceUcsYAxis);
    RegisterHeaderVariable(73641, setters.SetQuickTextMode);
    RegisterHeaderVariable(73630, setters.SetRegenerationMode);
    RegisterHeaderVariable(73603, setters.SetRequiredVersions);
    RegisterHeaderVariable(73585, setters.SetSummaryRevisionNumber);
    RegisterHeaderVariable(73569, setters.SetShadeEdge);
    RegisterHeaderVariable(73559, setters.SetShadeDiffuseToAmbientPercentage);
    RegisterHeaderVariable(73565, setters.SetShadowPlaneLocation);
    RegisterHeaderVariable(73544, setters.SetSketchIncrement);
    RegisterHeaderVariable(73533, setters.SetSketchPolylines);
    RegisterHeaderVariable(73509, setters.SetEntitySortingFlags);
    RegisterHeaderVariable(73515, setters.SetShowSplineControlPoints);
    RegisterHeaderVariable(73489, setters.SetNumberOfSplineSegments);
    RegisterHeaderVariable(73477, setters.SetSplineType);
    RegisterHeaderVariable(73481, setters.SetSnapAngle);
    RegisterHeaderVariable(69872, setters.SetSnapBase);
    RegisterHeaderVariable(69862, setters.SetSnapType);
    RegisterHeaderVariable(69865, setters.SetSnapMode);
    RegisterHeaderVariable(69855, setters.SetSnapStyle);
    RegisterHeaderVariable(69828, setters.SetSnapSpacing);
    RegisterHeaderVariable(69834, setters.SetSummarySubject);
    RegisterHeaderVariable(69809, setters.SetSurfaceMeshTabulationCount1);
    RegisterHeaderVariable(69799, setters.SetSurfaceMeshTabulationCount2);
    RegisterHeaderVariable(69805, setters.SetSurfaceType);
    RegisterHeaderVariable(69779, setters.SetSurfaceDensityU);
    RegisterHeaderVariable(69788, setters.SetSurfaceDensityV);
    RegisterHeaderVariable(69765, setters.SetCreateDateTime);
    RegisterHeaderVariable(69771, setters.SetSummaryTotalEditingTime);
    RegisterHeaderVariable(69746, setters.SetCreateUtcDateTime);
    RegisterHeaderVariable(69735, setters.SetUpdateDateTime);
    RegisterHeaderVariable(69741, setters.SetUserElapsedTimeSpan);
    RegisterHeaderVariable(69713, setters.SetUpdateUtcDateTime);
    RegisterHeaderVariable(69702, setters.SetTextQuality);
    RegisterHeaderVariable(69708, setters.SetTextHeightDefault);
    RegisterHeaderVariable(69682, setters.StoreAuxText10);
    RegisterHeaderVariable(69671, setters.SetThicknessDefault);
    RegisterHeaderVariable(69676, setters.SetShowModelSpace);
    RegisterHeaderVariable(69650, setters.SetSummaryTitle);
    RegisterHeaderVariable(69659, setters.SetTraceWidthDefault);
    RegisterHeaderVariable(69633, setters.SetSpatialIndexMaxTreeDepth);
    RegisterHeaderVariable(70134, setters.StoreAuxText11);
    RegisterHeaderVariable(70141, setters.StoreAuxText12);
    RegisterHeaderVariable(70116, setters.SetUcsOrigin);
    RegisterHeaderVariable(70124, setters.SetUcsBackDOrigin);
    RegisterHeaderVariable(70096, setters.SetUcsBottomDOrigin);
    RegisterHeaderVariable(70082, setters.SetUcsFrontDOrigin);
    RegisterHeaderVariable(70069, setters.SetUcsLeftDOrigin);
    RegisterHeaderVariable(70073, setters.SetUcsRightDOrigin);
    RegisterHeaderVariable(70060, setters.SetUcsTopDOrigin);
    RegisterHeaderVariable(70033, setters.StoreAuxText13);
    RegisterHeaderVariable(70020, setters.SetUcsViewType);
    RegisterHeaderVariable(70006, setters.SetUcsXAxis);
    RegisterHeaderVariable(70013, setters.SetUcsYAxis);
    RegisterHeaderVariable(69988, setters.SetUnitMode);
    RegisterHeaderVariable(69994, setters.SetUserShort1);
    RegisterHeaderVariable(69970, setters.SetUserShort2);
    RegisterHeaderVariable(69978, setters.SetUserShort3);
    RegisterHeaderVariable(69954, setters.SetUserShort4);
    RegisterHeaderVariable(69962, setters.SetUserShort5);
    RegisterHeaderVariable(69938, setters.SetUserDouble1);
    RegisterHeaderVariable(69946, setters.SetUserDouble2);
    RegisterHeaderVariable(69922, setters.SetUserDouble3);
    RegisterHeaderVariable(69930, setters.SetUserDouble4);
    RegisterHeaderVariable(69906, setters.SetUserDouble5);
    RegisterHeaderVariable(69914, setters.SetUserTimer);
    RegisterHeaderVariable(69888, setters.SetVersionGuid);
    RegisterHeaderVariable(70387, setters.SetRetainXRefDependentVisibility);
    RegisterHeaderVariable(70392, setters.SetWorldView);
    RegisterHeaderVariable(70381, setters.SetExternalReferenceClippingBoundaryType);
    RegisterHeaderVariable(70353, setters.SetXEdit);
  }

  /// <summary>
  /// Resolves nameId to the header variable name and uses it as the key. Dictionary.Add throws on a
  /// duplicate key, so registering one id twice, or two ids that resolve to the same name, aborts
  /// the static constructor. If the lookup yields null, Add throws ArgumentNullException.
  /// </summary>
  private static void RegisterHeaderVariable(int nameId, GroupCodeAction action) {
    // global:: binds to the top-level StringLookup type, so a type of the same name in this
    // namespace or its imports cannot take its place.
    groupCodeActions.Add(global::StringLookup.GetString(nameId), action);
  }
  }

  /// <summary>
  ///   When true, an exception will be thrown when an invalid group
  ///   code is encountered.
  /// </summary>
  public bool ThrowExceptionOnInvalidGroupCode {
    // The value is kept in isLoading; the getter and setter only pass it through.
    get { return isLoading; }
    set { isLoading = value; }
  }

  /// <summary>Reads and returns a DxfModel from a filesystem file.</summary>
  /// <param name="filename">The name of the file to read.</param>
  /// <returns>The read model.</returns>
  public static DxfModel Read(string filename) => Read(filename, null);

  /// <summary>Reads and returns a DxfModel from a filesystem file.</summary>
  /// <param name="filename">The name of the file to read.</param>
  /// <param name="progressEventHandler">
  ///   The ProgressEventHandler to attach to the reader, or null
  ///   if none should be attached.
  /// </param>
  /// <returns>The read model.</returns>
  public static DxfModel Read(string filename, ProgressEventHandler? progressEventHandler) {
    // The model is taken inside the using block, before the reader is disposed, so the returned
    // model outlives the reader. If Read throws, the reader is still disposed and the exception
    // reaches the caller with no model returned.
    DxfModel? model = null;
    using (DxfReader reader = new DxfReader(filename)) {
      // The handler is attached before Read so it receives every progress event raised during the
      // read. When none is given, the event is left without this subscriber.
      if (progressEventHandler != null) {
        reader.Progress += progressEventHandler;
      }

      reader.Read();
      model = reader.Model;
    }

    return model;
  }

  /// <summary>Reads and returns a DxfModel from a filesystem file.</summary>
  /// <param name="filename">The name of the file to read.</param>
  /// <param name="defaultCodePage">The default code page to pick when no code page is specified in the DXF file.</param>
  /// <returns>The read model.</returns>
  public static DxfModel Read(
    string filename,
    int defaultCodePage
  ) => Read(
    filename,
    defaultCodePage,
    null
  );

  /// <summary>Reads and returns a DxfModel from a filesystem file.</summary>
  /// <param name="filename">The name of the file to read.</param>
  /// <param name="defaultCodePage">The default code page to pick when no code page is specified in the DXF file.</param>
  /// <param name="progressEventHandler">Called to report on the progress made during reading.</param>
  /// <returns>The read model.</returns>
  public static DxfModel Read(
    string filename,
    int defaultCodePage,
    ProgressEventHandler? progressEventHandler
  ) {
    DxfModel? model = null;
    // This follows the same flow as the filename-only overload, but passes defaultCodePage to the
    // reader. That code page applies only when the file names none.
    using (
      DxfReader reader = new DxfReader(
        filename,
        defaultCodePage
      )
    ) {
      if (progressEventHandler != null) {
        reader.Progress += progressEventHandler;
      }

      reader.Read();
      model = reader.Model;
    }

    return model;
  }

  /// <summary>Reads and returns a DxfModel from a filesystem file.</summary>
  /// <param name="filename">The name of the file to read.</param>
  /// <param name="defaultCodePage">The default code page to pick when no code page is specified in the DXF file.</param>
  /// <param name="progressEventHandler">Called to report on the progress made during reading.</param>
  /// <param name="messageReturn">The collection of messages.</param>
  /// <returns>the model.</returns>
  public static DxfModel Read(
    string filename,
    int defaultCodePage,
    ProgressEventHandler? progressEventHandler,
    out DxfMessageCollection messageReturn
  ) {
    // The messages are captured along with the model, before disposal. If reading throws, the
    // caller never receives messageReturn.
    DxfModel? model = null;
    using (
      DxfReader reader = new DxfReader(
        filename,
        defaultCodePage
      )
    ) {
      if (progressEventHandler != null) {
        reader.Progress += progressEventHandler;
      }

      reader.Read();
      model = reader.Model;
      // The collection object is handed to the caller as the reader exposes it, so the caller sees
      // everything gathered up to the end of Read.
      messageReturn = reader.Messages;
    }

    return model;
  }

  /// <summary>Reads and returns a DxfModel from a filesystem file.</summary>
  /// <param name="filename">The name of the file to read.</param>
  /// <param name="progressEventHandler">The progress event handler.</param>
  /// <param name="messageReturn">The message return.</param>
  /// <returns>the model.</returns>
  public static DxfModel Read(
    string filename,
    ProgressEventHandler? progressEventHandler,
    out DxfMessageCollection messageReturn
  ) {
    DxfModel? model = null;
    using (DxfReader reader = new DxfReader(filename)) {
      if (progressEventHandler != null) {
        reader.Progress += progressEventHandler;
      }

      reader.Read();
      model = reader.Model;
      // The messages are taken before the using block ends, while the reader is still alive.
      messageReturn = reader.Messages;
    }

    return model;
  }

  /// <summary>Reads and returns a DxfModel from a stream.</summary>
  /// <param name="stream">The stream to access.</param>
  /// <returns>A new DxfModel.</returns>
  public static DxfModel Read(Stream stream) => Read(stream, null);

  /// <summary>Reads and returns a DxfModel from a stream.</summary>
  /// <param name="stream">The stream to read from.</param>
  /// <param name="progressEventHandler">
  ///   The ProgressEventHandler to attach to the reader, or null
  ///   if none should be attached.
  /// </param>
  /// <returns>A new DxfModel.</returns>
  public static DxfModel Read(Stream stream, ProgressEventHandler? progressEventHandler) {
    // This is the same read-then-dispose pattern as the filename overloads, with the caller's
    // stream as the source.
    DxfModel? model = null;
    using (DxfReader reader = new DxfReader(stream)) {
      if (progressEventHandler != null) {
        reader.Progress += progressEventHandler;
      }

      reader.Read();
      model = reader.Model;
    }

    return model;
  }

  /// <summary>Reads and returns a DxfModel from a stream.</summary>
  /// <param name="stream">The stream to read from.</param>
  /// <param name="defaultCodePage">The default code page to pick when no code page is specified in the DXF file.</param>
  /// <returns>A new DxfModel.</returns>
  public static DxfModel Read(Stream stream, int defaultCodePage) => Read(
    stream,
    defaultCodePage,
    null
  );

  /// <summary>Reads and returns a DxfModel from a stream.</summary>
  /// <param name="stream">The stream to read from.</param>
  /// <param name="defaultCodePage">The default code page to pick when no code page is specified in the DXF file.</param>
  /// <param name="progressEventHandler">
  ///   The ProgressEventHandler to attach to the reader, or null
  ///   if none should be attached.
  /// </param>
  /// <returns>A new DxfModel.</returns>
  public static DxfModel Read(
    Stream stream,
    int defaultCodePage,
    ProgressEventHandler? progressEventHandler
  ) {
    // This is the stream variant with a default code page. As with files, that code page applies
    // only when the data names none.
    DxfModel? model = null;
    using (
      DxfReader reader = new DxfReader(
        stream,
        defaultCodePage
      )
    ) {
      if (progressEventHandler != null) {
        reader.Progress += progressEventHandler;
      }

      reader.Read();
      model = reader.Model;
    }

    return model;
  }

  /// <summary>
  ///   Instance boolean determining whether the stream should be
  ///   closed after reading.
  /// </summary>
  [Obsolete(
    "This property moved to the Config. See ReadConfig.CloseStreamAfterReading."
  )]
  public bool CloseStreamAfterReading {
    // This forwards to config, so this property and Config.CloseStreamAfterReading always read and
    // write the same setting.
    get { return config.CloseStreamAfterReading; }
    set { config.CloseStreamAfterReading = value; }
  }


  /// <summary>The configuration instance on which you can set the read options.</summary>
  public ReadConfig Config {
    get { return config; }
  }

  /// <summary>A collection of messages that are collected while reading.</summary>
  public DxfMessageCollection Messages {
    get { return messages; }
  }

  /// <summary>
  ///   The default code page used when none is specified in the DXF
  ///   file.
  /// </summary>
  public int DefaultCodePage {
    // The reader has no setter for this. The value is read from config on each access.
    get { return config.DefaultCodePage; }
  }
}

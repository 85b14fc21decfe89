/*
 * Reads a DWG header section into the model's header object and the reader context. Fields come in
 * the fixed order the format defines, and the file version decides which fields are present. Read
 * expects the context to already hold the version and the header's maintenance version. It skips a
 * 16-byte prefix, reads the section size, then reads every value in sequence: some go into the
 * header, some are stored as handles on the context for later lookup, and the rest are read and
 * dropped. For AC1021 and later it opens two extra paged readers over the same base stream, reads
 * through a composite of all three readers, and disposes those streams at the end. Finally it pads
 * to a byte boundary, jumps to the section end computed from the size, and consumes the trailing
 * bytes.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Base;

namespace QUAVIRA.Cad.IO.Dwg
{
    /// <summary>
    /// Handles the reading of the header (HEADER section in DWG files).
    /// </summary>
    internal class DwgHeaderReader
    {
        /// <summary>
        /// Initializes a new instance of the DwgHeaderReader class with the given
        /// readers.
        /// </summary>
        /// 
        /// <param name="fileReader">
        /// The DWG reader used to read the entire file.
        /// </param>
        /// <param name="streamReader">
        /// Reader for main DWG stream.
        /// </param>
        /// <param name="readerContext">
        /// The DWG document reader context.
        /// </param>
        /// 
        public DwgHeaderReader(DwgReader fileReader, DwgBitReader streamReader, DxfReaderBase readerContext)
        {
            dwgReader = fileReader;
            // All four reader fields start as the same instance. Read replaces stringReader,
            // handleReader and currentReader for AC1021 and later. mainReader keeps the
            // constructor's reader throughout and is still used directly for the handle seed.
            currentReader = mainReader = handleReader = stringReader = streamReader;
            context = readerContext;
        }

        /// <summary>
        /// Reads the DWG specific elements of the header.
        /// </summary>
        /// 
        public void Read()
        {
            // The header is edited in place on the context's model, so every assignment below
            // becomes visible to the rest of the load.
            QUAVIRA.Cad.Model.DxfHeader dxfHeader = context.Model.Header;
            QUAVIRA.Cad.Model.DxfVersion dxfVersion = context.Version;
            dxfHeader.SetVersion(dxfVersion);
            // The 16 bytes before the size field are consumed without being checked.
            currentReader.ReadBytes(16);
            currentReader.GetBitPosition();
            // The size is in bytes. At the end it is multiplied by 8 and added to the bit position
            // taken just below, which puts the reader past the section no matter how many bits the
            // fields actually used.
            int sectionSize = currentReader.ReadRawInt32();
            // One more raw int32 precedes the data for versions above AC1021 whose maintenance
            // version is above 3, and for all versions above AC1027. This reads
            // AcadMaintenanceVersion from the header, so that value must be set before Read is
            // called.
            if (((dxfVersion > QUAVIRA.Cad.Model.DxfVersion.AC1021 && context.Model.Header.AcadMaintenanceVersion > 3) || dxfVersion > QUAVIRA.Cad.Model.DxfVersion.AC1027))
            {
                currentReader.ReadRawInt32();
            }
            // This bit position is the base for both the data end of newer files and the final
            // jump to the section end, so it must be taken after the size fields.
            long startPosition = currentReader.GetBitPosition();
            // The value stays -1 for versions before AC1021, where no separate string or handle
            // areas are set up.
            long dataEndPosition = -1;
            if (dxfVersion >= QUAVIRA.Cad.Model.DxfVersion.AC1021)
            {
                // For AC1021 and later, a bit count marks where the data area ends. For example, a
                // start of 320 and a size of 1000 give an end of 1319, and handle data begins at
                // bit 1320.
                int dataBitSize = currentReader.ReadRawInt32();
                dataEndPosition = startPosition + dataBitSize - 1;
                // Each extra reader gets its own paged stream over the same base stream and
                // length, sharing the reader's page cache. This lets it move independently of the
                // data reader.
                stringReader = DwgPrimitiveReader.Create(dxfVersion, dwgReader, StreamHelpers.CreatePagedStream(currentReader.BaseStream, currentReader.BaseStream.Length, dwgReader.MemoryPageCache), false);
                // The string reader is moved relative to the last data bit rather than to the
                // start, so string values are taken from a different place than the field values.
                stringReader.AdvancePosition(dataEndPosition);
                // Both new streams are tracked so they can be disposed once the whole section has
                // been read.
                disposables.Add(stringReader.BaseStream);
                handleReader = DwgPrimitiveReader.Create(dxfVersion, dwgReader, StreamHelpers.CreatePagedStream(currentReader.BaseStream, currentReader.BaseStream.Length, dwgReader.MemoryPageCache), false);
                handleReader.SetPosition(dataEndPosition + 1L);
                disposables.Add(handleReader.BaseStream);
                // From here on, every read goes through a composite built from the data, string
                // and handle readers. The local dataEndPosition is not used again after this.
                currentReader = new CompositeSectionStream(currentReader, stringReader, handleReader);
            }
            if (dxfVersion > QUAVIRA.Cad.Model.DxfVersion.AC1024)
            {
                // RequiredVersions is present only above AC1024.
                dxfHeader.RequiredVersions = currentReader.ReadInt64();
            }
            // Values read without being stored still advance the stream. Removing or reordering
            // any read, here or below, shifts every later field.
            currentReader.ReadDouble();
            currentReader.ReadDouble();
            currentReader.ReadDouble();
            currentReader.ReadDouble();
            currentReader.ReadTextString();
            currentReader.ReadTextString();
            currentReader.ReadTextString();
            currentReader.ReadTextString();
            currentReader.ReadInt32();
            currentReader.ReadInt32();
            // IsVersion12To14 branches read fields that exist only in those older layouts. Some of
            // the same properties are read again later in a different encoding for newer files.
            if (context.IsVersion12To14)
            {
                currentReader.ReadBitShort();
            }
            if (dxfVersion < QUAVIRA.Cad.Model.DxfVersion.AC1018)
            {
                // Before AC1018 the active viewport handle sits here. It is kept on the context
                // rather than in the header, for resolving later.
                context.ActiveViewportHandle = currentReader.ReadHandleReference(false);
            }
            dxfHeader.AssociatedDimensions = currentReader.ReadBit();
            dxfHeader.UpdateDimensionsWhileDragging = currentReader.ReadBit();
            if (context.IsVersion12To14)
            {
                dxfHeader.DimensionSave = currentReader.ReadBit();
            }
            // The single bit becomes enum value 0 or 1. The same pattern is used for paper space
            // scaling, angular direction and cursor update.
            dxfHeader.PolylineLineTypeGeneration = (QUAVIRA.Cad.Model.PolylineLineTypeGeneration)(currentReader.ReadBit() ? 1 : 0);
            dxfHeader.OrthoMode = currentReader.ReadBit();
            dxfHeader.RegenerationMode = currentReader.ReadBit();
            dxfHeader.FillMode = currentReader.ReadBit();
            dxfHeader.QuickTextMode = currentReader.ReadBit();
            dxfHeader.PaperSpaceLineTypeScaling = (QUAVIRA.Cad.Model.PaperSpaceLineTypeScaling)(currentReader.ReadBit() ? 1 : 0);
            if (dxfHeader.PaperSpaceLineTypeScaling ==
                QUAVIRA.Cad.Model.PaperSpaceLineTypeScaling.Viewport)
            {
                // Linetype scaling at the viewport level is hardcoded for DXF files, while
                // it isn't for DWG files. So we should set the linetype scaling settings flags
                // of DXF export specific model. Otherwise we loose linetype scaling
                // of paper space drawings.
                context.LayoutOptions |= QUAVIRA.Cad.Model.Objects.LayoutOptions.PaperSpaceLinetypeScaling;
            }
            dxfHeader.LimitCheckingOn = currentReader.ReadBit();
            // Turning on limit checking also sets the matching LayoutOptions flag on the context,
            // the same way viewport-level linetype scaling does above.
            if (dxfHeader.LimitCheckingOn)
            {
                context.LayoutOptions |= QUAVIRA.Cad.Model.Objects.LayoutOptions.LimitsChecking;
            }
            if (context.IsVersion12To14)
            {
                currentReader.ReadBit();
            }
            // From AC1018 one extra bit sits between the limit flag and the timer flag and is
            // dropped.
            if (dxfVersion >= QUAVIRA.Cad.Model.DxfVersion.AC1018)
            {
                currentReader.ReadBit();
            }
            dxfHeader.UserTimer = currentReader.ReadBit();
            dxfHeader.SketchPolylines = currentReader.ReadBit();
            dxfHeader.AngularDirection = (QUAVIRA.Cad.Model.AngularDirection)(currentReader.ReadBit() ? 1 : 0);
            dxfHeader.ShowSplineControlPoints = currentReader.ReadBit();
            if (context.IsVersion12To14)
            {
                currentReader.ReadBit();
                currentReader.ReadBit();
            }
            dxfHeader.MirrorText = currentReader.ReadBit();
            dxfHeader.WorldView = currentReader.ReadBit();
            if (context.IsVersion12To14)
            {
                currentReader.ReadBit();
            }
            dxfHeader.ShowModelSpace = currentReader.ReadBit();
            dxfHeader.PaperSpaceLimitsChecking = currentReader.ReadBit();
            dxfHeader.RetainXRefDependentVisibilitySettings = currentReader.ReadBit();
            if (context.IsVersion12To14)
            {
                currentReader.ReadBit();
            }
            dxfHeader.DisplaySilhouetteCurves = currentReader.ReadBit();
            dxfHeader.CreateEllipseAsPolyline = currentReader.ReadBit();
            // Any nonzero short turns proxy graphics on.
            dxfHeader.ProxyGraphics = currentReader.ReadBitShort() != 0;
            if (context.IsVersion12To14)
            {
                currentReader.ReadBitShort();
            }
            dxfHeader.SpatialIndexMaxTreeDepth = currentReader.ReadBitShort();
            dxfHeader.LinearUnitFormat = (QUAVIRA.Cad.Model.LinearUnitFormat)currentReader.ReadBitShort();
            dxfHeader.LinearUnitPrecision = currentReader.ReadBitShort();
            dxfHeader.AngularUnit = (QUAVIRA.Cad.Model.AngularUnit)currentReader.ReadBitShort();
            dxfHeader.AngularUnitPrecision = currentReader.ReadBitShort();
            if (context.IsVersion12To14)
            {
                // Going through ushort keeps the bit pattern of negative shorts. For example, -1
                // becomes 65535 before the enum cast, so high flag bits survive.
                dxfHeader.ObjectSnapMode = (QUAVIRA.Cad.Model.ObjectSnapMode)(ushort)currentReader.ReadBitShort();
            }
            dxfHeader.AttributeVisibility = (QUAVIRA.Cad.Model.AttributeVisibility)currentReader.ReadBitShort();
            if (context.IsVersion12To14)
            {
                currentReader.ReadBitShort();
            }
            dxfHeader.PointDisplayMode = (QUAVIRA.Cad.Model.PointDisplayMode)currentReader.ReadBitShort();
            if (context.IsVersion12To14)
            {
                currentReader.ReadBitShort();
            }
            // AC1018 and later carry three int32 values here, which are read and dropped.
            if (dxfVersion >= QUAVIRA.Cad.Model.DxfVersion.AC1018)
            {
                currentReader.ReadInt32();
                currentReader.ReadInt32();
                currentReader.ReadInt32();
            }
            dxfHeader.UserShort1 = currentReader.ReadBitShort();
            dxfHeader.UserShort2 = currentReader.ReadBitShort();
            dxfHeader.UserShort3 = currentReader.ReadBitShort();
            dxfHeader.UserShort4 = currentReader.ReadBitShort();
            dxfHeader.UserShort5 = currentReader.ReadBitShort();
            dxfHeader.NumberOfSplineSegments = currentReader.ReadBitShort();
            dxfHeader.SurfaceDensityU = currentReader.ReadBitShort();
            dxfHeader.SurfaceDensityV = currentReader.ReadBitShort();
            dxfHeader.SurfaceType = currentReader.ReadBitShort();
            dxfHeader.SurfaceMeshTabulationCount1 = currentReader.ReadBitShort();
            dxfHeader.SurfaceMeshTabulationCount2 = currentReader.ReadBitShort();
            dxfHeader.SplineType = (QUAVIRA.Cad.Model.Entities.SplineType)currentReader.ReadBitShort();
            dxfHeader.ShadeEdge = (QUAVIRA.Cad.Model.ShadeEdge)currentReader.ReadBitShort();
            dxfHeader.ShadeDiffuseToAmbientPercentage = currentReader.ReadBitShort();
            dxfHeader.UnitMode = currentReader.ReadBitShort();
            dxfHeader.MaxViewportCount = currentReader.ReadBitShort();
            dxfHeader.SurfaceIsolineCount = currentReader.ReadBitShort();
            dxfHeader.CurrentMultilineJustification = (QUAVIRA.Cad.Model.VerticalAlignment)currentReader.ReadBitShort();
            dxfHeader.TextQuality = currentReader.ReadBitShort();
            // From here the doubles follow in a fixed order with no version checks until the menu
            // name. Each ReadDouble must stay in sequence.
            dxfHeader.LineTypeScale = currentReader.ReadDouble();
            dxfHeader.TextHeightDefault = currentReader.ReadDouble();
            dxfHeader.TraceWidthDefault = currentReader.ReadDouble();
            dxfHeader.SketchIncrement = currentReader.ReadDouble();
            dxfHeader.FilletRadius = currentReader.ReadDouble();
            dxfHeader.ThicknessDefault = currentReader.ReadDouble();
            dxfHeader.AngleBase = currentReader.ReadDouble();
            dxfHeader.PointDisplaySize = currentReader.ReadDouble();
            dxfHeader.PolylineWidthDefault = currentReader.ReadDouble();
            dxfHeader.UserDouble1 = currentReader.ReadDouble();
            dxfHeader.UserDouble2 = currentReader.ReadDouble();
            dxfHeader.UserDouble3 = currentReader.ReadDouble();
            dxfHeader.UserDouble4 = currentReader.ReadDouble();
            dxfHeader.UserDouble5 = currentReader.ReadDouble();
            dxfHeader.ChamferDistance1 = currentReader.ReadDouble();
            dxfHeader.ChamferDistance2 = currentReader.ReadDouble();
            dxfHeader.ChamferLength = currentReader.ReadDouble();
            dxfHeader.ChamferAngle = currentReader.ReadDouble();
            dxfHeader.FacetResolution = currentReader.ReadDouble();
            dxfHeader.CurrentMultilineScale = currentReader.ReadDouble();
            dxfHeader.CurrentEntityLinetypeScale = currentReader.ReadDouble();
            // Before version 21 the menu file name sits here. Newer files store it in the string
            // block near the end.
            if (!context.IsVersion21OrLater)
            {
                dxfHeader.MenuFileName = currentReader.ReadTextString();
            }
            // Creation and update times are read before the editing time spans. AC1018 and later
            // insert three dropped int32 values in between.
            dxfHeader.CreateDateTime = currentReader.ReadDateTime();
            dxfHeader.UpdateDateTime = currentReader.ReadDateTime();
            if (dxfVersion >= QUAVIRA.Cad.Model.DxfVersion.AC1018)
            {
                currentReader.ReadInt32();
                currentReader.ReadInt32();
                currentReader.ReadInt32();
            }
            // The total editing time goes to the model's summary info rather than the header.
            context.Model.SummaryInfo.TotalEditingTime = currentReader.ReadTimeSpan();
            dxfHeader.UserElapsedTimeSpan = currentReader.ReadTimeSpan();
            dxfHeader.CurrentEntityColor = currentReader.ReadColorFrom();
            // The handle seed is read through mainReader, not currentReader. Before AC1021 these
            // are the same object; from AC1021 it is the reader the composite was built from.
            dxfHeader.HandleSeed = mainReader.ReadHandleReference(false);
            // The current layer, text style, linetype, dimension style and multiline style are
            // kept as raw handles on the context. Nothing here looks them up.
            context.CurrentLayerHandle = currentReader.ReadHandleReference(false);
            context.CurrentTextStyleHandle = currentReader.ReadHandleReference(false);
            context.CurrentEntityLineTypeHandle = currentReader.ReadHandleReference(false);
            // AC1021 adds one handle between the linetype and dimension style handles, and it is
            // dropped.
            if (dxfVersion >= QUAVIRA.Cad.Model.DxfVersion.AC1021)
            {
                currentReader.ReadHandleReference(false);
            }
            context.DimensionStyleHandle = currentReader.ReadHandleReference(false);
            context.CurrentMultilineStyleHandle = currentReader.ReadHandleReference(false);
            if (context.IsVersion15OrLater)
            {
                dxfHeader.ViewportDefaultViewScaleFactor = currentReader.ReadDouble();
            }
            // The paper space block: insertion base, extents, limits as raw 2D points, elevation,
            // then the UCS origin and axes. The model space block further down repeats the same
            // layout.
            dxfHeader.PaperSpaceInsertionBase = currentReader.ReadPoint3D();
            dxfHeader.PaperSpaceExtMin = currentReader.ReadPoint3D();
            dxfHeader.PaperSpaceExtMax = currentReader.ReadPoint3D();
            dxfHeader.PaperSpaceLimitsMin = currentReader.ReadRawPoint2D();
            dxfHeader.PaperSpaceLimitsMax = currentReader.ReadRawPoint2D();
            dxfHeader.PaperSpaceElevation = currentReader.ReadDouble();
            dxfHeader.PaperSpaceUcs.Origin = currentReader.ReadPoint3D();
            dxfHeader.PaperSpaceUcs.XAxis = currentReader.ReadVector3D();
            dxfHeader.PaperSpaceUcs.YAxis = currentReader.ReadVector3D();
            // Before version 21 the paper space UCS handle is read inline here. Version 21 and
            // later read it in the handle block near the end.
            if (!context.IsVersion21OrLater)
            {
                context.PaperSpaceUcsHandle = currentReader.ReadHandleReference(false);
            }
            // Version 15 and later add the orthographic data. Older layouts of this group have two
            // handles around a dropped short; after that come six orthographic origin vectors in
            // fixed order.
            if (context.IsVersion15OrLater)
            {
                if (!context.IsVersion21OrLater)
                {
                    currentReader.ReadHandleReference(false);
                }
                currentReader.ReadBitShort();
                if (!context.IsVersion21OrLater)
                {
                    currentReader.ReadHandleReference(false);
                }
                dxfHeader.PaperSpaceUcs.OrthographicTopDOrigin = currentReader.ReadVector3D();
                dxfHeader.PaperSpaceUcs.OrthographicBottomDOrigin = currentReader.ReadVector3D();
                dxfHeader.PaperSpaceUcs.OrthographicLeftDOrigin = currentReader.ReadVector3D();
                dxfHeader.PaperSpaceUcs.OrthographicRightDOrigin = currentReader.ReadVector3D();
                dxfHeader.PaperSpaceUcs.OrthographicFrontDOrigin = currentReader.ReadVector3D();
                dxfHeader.PaperSpaceUcs.OrthographicBackDOrigin = currentReader.ReadVector3D();
            }
            // Model space fields use the same order and version rules as the paper space block
            // above.
            dxfHeader.InsertionBase = currentReader.ReadPoint3D();
            dxfHeader.ExtMin = currentReader.ReadPoint3D();
            dxfHeader.ExtMax = currentReader.ReadPoint3D();
            dxfHeader.LimitsMin = currentReader.ReadRawPoint2D();
            dxfHeader.LimitsMax = currentReader.ReadRawPoint2D();
            dxfHeader.Elevation = currentReader.ReadDouble();
            dxfHeader.Ucs.Origin = currentReader.ReadPoint3D();
            dxfHeader.Ucs.XAxis = currentReader.ReadVector3D();
            dxfHeader.Ucs.YAxis = currentReader.ReadVector3D();
            if (!context.IsVersion21OrLater)
            {
                context.UcsHandle = currentReader.ReadHandleReference(false);
            }
            if (context.IsVersion15OrLater)
            {
                if (!context.IsVersion21OrLater)
                {
                    currentReader.ReadHandleReference(false);
                }
                currentReader.ReadBitShort();
                if (!context.IsVersion21OrLater)
                {
                    currentReader.ReadHandleReference(false);
                }
                dxfHeader.Ucs.OrthographicTopDOrigin = currentReader.ReadVector3D();
                dxfHeader.Ucs.OrthographicBottomDOrigin = currentReader.ReadVector3D();
                dxfHeader.Ucs.OrthographicLeftDOrigin = currentReader.ReadVector3D();
                dxfHeader.Ucs.OrthographicRightDOrigin = currentReader.ReadVector3D();
                dxfHeader.Ucs.OrthographicFrontDOrigin = currentReader.ReadVector3D();
                dxfHeader.Ucs.OrthographicBackDOrigin = currentReader.ReadVector3D();
                // For version 15 up to but not including 21, the dimension suffixes are read here.
                // R12 to R14 read them after the dimension doubles, and version 21 and later read
                // them in the trailing string block.
                if (!context.IsVersion21OrLater)
                {
                    dxfHeader.DimensionStyleOverrides.PostFix = currentReader.ReadTextString();
                    dxfHeader.DimensionStyleOverrides.AlternateDimensioningSuffix = currentReader.ReadTextString();
                }
            }
            // R12 to R14 encode dimension flags as bits and raw bytes. Version 15 and later read
            // many of the same properties again below as bits and bit shorts.
            if (context.IsVersion12To14)
            {
                dxfHeader.DimensionStyleOverrides.GenerateTolerances = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.LimitsGeneration = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.TextInsideHorizontal = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.TextOutsideHorizontal = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.SuppressFirstExtensionLine = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.SuppressSecondExtensionLine = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.AlternateUnitDimensioning = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.TextOutsideExtensions = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.SeparateArrowBlocks = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.TextInsideExtensions = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.SuppressOutsideExtensions = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.AlternateUnitDecimalPlaces = currentReader.ReadRawByte();
                dxfHeader.DimensionStyleOverrides.ZeroHandling = (QUAVIRA.Cad.Model.ZeroHandling)currentReader.ReadRawByte();
                dxfHeader.DimensionStyleOverrides.SuppressFirstDimensionLine = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.SuppressSecondDimensionLine = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.ToleranceAlignment = (global::QUAVIRA.Cad.Model.Tables.ToleranceAlignment)currentReader.ReadRawByte();
                dxfHeader.DimensionStyleOverrides.TextHorizontalAlignment = (global::QUAVIRA.Cad.Model.Tables.DimensionTextHorizontalAlignment)currentReader.ReadRawByte();
                // This raw byte sits between two used fields and is dropped to stay aligned.
                currentReader.ReadRawByte();
                dxfHeader.DimensionStyleOverrides.CursorUpdate = (global::QUAVIRA.Cad.Model.Tables.CursorUpdate)(currentReader.ReadBit() ? 1 : 0);
                dxfHeader.DimensionStyleOverrides.ToleranceZeroHandling = (QUAVIRA.Cad.Model.ZeroHandling)currentReader.ReadRawByte();
                dxfHeader.DimensionStyleOverrides.AlternateUnitZeroHandling = (QUAVIRA.Cad.Model.ZeroHandling)currentReader.ReadRawByte();
                dxfHeader.DimensionStyleOverrides.AlternateUnitToleranceZeroHandling = (QUAVIRA.Cad.Model.ZeroHandling)currentReader.ReadRawByte();
                dxfHeader.DimensionStyleOverrides.TextVerticalAlignment = (global::QUAVIRA.Cad.Model.Tables.DimensionTextVerticalAlignment)currentReader.ReadRawByte();
                currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.AngularDimensionDecimalPlaces = currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.DecimalPlaces = currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.ToleranceDecimalPlaces = currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.AlternateUnitFormat = (global::QUAVIRA.Cad.Model.Tables.AlternateUnitFormat)currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.AlternateUnitToleranceDecimalPlaces = currentReader.ReadBitShort();
                // The dimension text style handle is read here only for R12 to R14. AC1015 to
                // AC1018 read it after the dimension values, and version 21 and later read it in
                // the handle block.
                context.TextStyleHandle = currentReader.ReadHandleReference(false);
            }
            // These nine doubles are present in every version and come before any version-specific
            // dimension fields.
            dxfHeader.DimensionStyleOverrides.ScaleFactor = currentReader.ReadDouble();
            dxfHeader.DimensionStyleOverrides.ArrowSize = currentReader.ReadDouble();
            dxfHeader.DimensionStyleOverrides.ExtensionLineOffset = currentReader.ReadDouble();
            dxfHeader.DimensionStyleOverrides.DimensionLineIncrement = currentReader.ReadDouble();
            dxfHeader.DimensionStyleOverrides.ExtensionLineExtension = currentReader.ReadDouble();
            dxfHeader.DimensionStyleOverrides.Rounding = currentReader.ReadDouble();
            dxfHeader.DimensionStyleOverrides.DimensionLineExtension = currentReader.ReadDouble();
            dxfHeader.DimensionStyleOverrides.PlusTolerance = currentReader.ReadDouble();
            dxfHeader.DimensionStyleOverrides.MinusTolerance = currentReader.ReadDouble();
            // AC1021 adds fixed extension length, jog angle, text fill mode and fill color before
            // the version 15 flag group.
            if (dxfVersion >= QUAVIRA.Cad.Model.DxfVersion.AC1021)
            {
                dxfHeader.DimensionStyleOverrides.FixedExtensionLineLength = currentReader.ReadDouble();
                dxfHeader.DimensionStyleOverrides.JoggedRadiusDimensionTransverseSegmentAngle = currentReader.ReadDouble();
                dxfHeader.DimensionStyleOverrides.TextBackgroundFillMode = (global::QUAVIRA.Cad.Model.Tables.DimensionTextBackgroundFillMode)currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.TextBackgroundColor = currentReader.ReadColorFrom();
            }
            if (context.IsVersion15OrLater)
            {
                dxfHeader.DimensionStyleOverrides.GenerateTolerances = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.LimitsGeneration = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.TextInsideHorizontal = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.TextOutsideHorizontal = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.SuppressFirstExtensionLine = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.SuppressSecondExtensionLine = currentReader.ReadBit();
                // The byte cast keeps only the low 8 bits of the short. For example, 257 becomes 1
                // before the enum cast.
                dxfHeader.DimensionStyleOverrides.TextVerticalAlignment = (global::QUAVIRA.Cad.Model.Tables.DimensionTextVerticalAlignment)(byte)currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.ZeroHandling = (QUAVIRA.Cad.Model.ZeroHandling)(byte)currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.AngularZeroHandling = (QUAVIRA.Cad.Model.ZeroHandling)(byte)currentReader.ReadBitShort();
            }
            if (dxfVersion >= QUAVIRA.Cad.Model.DxfVersion.AC1021)
            {
                dxfHeader.DimensionStyleOverrides.ArcLengthSymbolPosition = (global::QUAVIRA.Cad.Model.Tables.ArcLengthSymbolPosition)currentReader.ReadBitShort();
            }
            dxfHeader.DimensionStyleOverrides.TextHeight = currentReader.ReadDouble();
            dxfHeader.DimensionStyleOverrides.CenterMarkSize = currentReader.ReadDouble();
            dxfHeader.DimensionStyleOverrides.TickSize = currentReader.ReadDouble();
            dxfHeader.DimensionStyleOverrides.AlternateUnitScaleFactor = currentReader.ReadDouble();
            dxfHeader.DimensionStyleOverrides.LinearScaleFactor = currentReader.ReadDouble();
            dxfHeader.DimensionStyleOverrides.TextVerticalPosition = currentReader.ReadDouble();
            dxfHeader.DimensionStyleOverrides.ToleranceScaleFactor = currentReader.ReadDouble();
            dxfHeader.DimensionStyleOverrides.DimensionLineGap = currentReader.ReadDouble();
            // Only in R12 to R14, the arrow block names are stored as strings on the context.
            // Newer files carry handles instead, read further down.
            if (context.IsVersion12To14)
            {
                dxfHeader.DimensionStyleOverrides.PostFix = currentReader.ReadTextString();
                dxfHeader.DimensionStyleOverrides.AlternateDimensioningSuffix = currentReader.ReadTextString();
                context.ArrowBlockName = currentReader.ReadTextString();
                context.FirstArrowBlockName = currentReader.ReadTextString();
                context.SecondArrowBlockName = currentReader.ReadTextString();
            }
            // In version 15 and later, alternate-unit settings and several extension flags come
            // here instead of in the older bit group.
            if (context.IsVersion15OrLater)
            {
                dxfHeader.DimensionStyleOverrides.AlternateUnitRounding = currentReader.ReadDouble();
                dxfHeader.DimensionStyleOverrides.AlternateUnitDimensioning = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.AlternateUnitDecimalPlaces = currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.TextOutsideExtensions = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.SeparateArrowBlocks = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.TextInsideExtensions = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.SuppressOutsideExtensions = currentReader.ReadBit();
            }
            dxfHeader.DimensionStyleOverrides.DimensionLineColor = currentReader.ReadColorFrom();
            dxfHeader.DimensionStyleOverrides.ExtensionLineColor = currentReader.ReadColorFrom();
            dxfHeader.DimensionStyleOverrides.TextColor = currentReader.ReadColorFrom();
            // In version 15 and later, decimal places, formats and zero handling are read as bit
            // shorts. Where an earlier assignment hits the same property, the later one wins.
            if (context.IsVersion15OrLater)
            {
                dxfHeader.DimensionStyleOverrides.AngularDimensionDecimalPlaces = currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.DecimalPlaces = currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.ToleranceDecimalPlaces = currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.AlternateUnitFormat = (global::QUAVIRA.Cad.Model.Tables.AlternateUnitFormat)currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.AlternateUnitToleranceDecimalPlaces = currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.AngularDimensionDecimalPlaces = currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.FractionFormat = (QUAVIRA.Cad.Model.FractionFormat)currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.LinearUnitFormat = (QUAVIRA.Cad.Model.LinearUnitFormat)currentReader.ReadBitShort();
                // The short is taken directly as a UTF-16 code unit for the separator character.
                dxfHeader.DimensionStyleOverrides.DecimalSeparator = (char)currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.TextMovement = (global::QUAVIRA.Cad.Model.Tables.TextMovement)currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.TextHorizontalAlignment = (global::QUAVIRA.Cad.Model.Tables.DimensionTextHorizontalAlignment)(byte)currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.SuppressFirstDimensionLine = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.SuppressSecondDimensionLine = currentReader.ReadBit();
                dxfHeader.DimensionStyleOverrides.ToleranceAlignment = (global::QUAVIRA.Cad.Model.Tables.ToleranceAlignment)(byte)currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.ToleranceZeroHandling = (QUAVIRA.Cad.Model.ZeroHandling)(byte)currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.AlternateUnitZeroHandling = (QUAVIRA.Cad.Model.ZeroHandling)(byte)currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.AlternateUnitToleranceZeroHandling = (QUAVIRA.Cad.Model.ZeroHandling)(byte)currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.CursorUpdate = (global::QUAVIRA.Cad.Model.Tables.CursorUpdate)(currentReader.ReadBit() ? 1 : 0);
                currentReader.ReadBitShort();
            }
            if (dxfVersion >= QUAVIRA.Cad.Model.DxfVersion.AC1021)
            {
                dxfHeader.DimensionStyleOverrides.IsExtensionLineLengthFixed = currentReader.ReadBit();
            }
            if (dxfVersion >= QUAVIRA.Cad.Model.DxfVersion.AC1024)
            {
                dxfHeader.DimensionStyleOverrides.TextDirection = currentReader.ReadBit() ? global::QUAVIRA.Cad.Model.Tables.TextDirection.RightToLeft : global::QUAVIRA.Cad.Model.Tables.TextDirection.LeftToRight;
                dxfHeader.DimensionStyleOverrides.AltMzf = currentReader.ReadDouble();
                dxfHeader.DimensionStyleOverrides.Mzf = currentReader.ReadDouble();
            }
            // AC1015 through AC1018 inclusive read the dimension text style and arrow block
            // handles here. Version 21 and later read the same context fields in the handle block.
            if (context.Version >= QUAVIRA.Cad.Model.DxfVersion.AC1015 &&
                context.Version <= QUAVIRA.Cad.Model.DxfVersion.AC1018)
            {
                context.TextStyleHandle = currentReader.ReadHandleReference(false);
                context.LeaderArrowBlockHandle = currentReader.ReadHandleReference(false);
                context.ArrowBlockHandle = currentReader.ReadHandleReference(false);
                context.FirstArrowBlockHandle = currentReader.ReadHandleReference(false);
                context.SecondArrowBlockHandle = currentReader.ReadHandleReference(false);
            }

            // Version 15 and later store dimension and extension line weights as bit shorts.
            if (context.IsVersion15OrLater)
            {
                dxfHeader.DimensionStyleOverrides.DimensionLineWeight = currentReader.ReadBitShort();
                dxfHeader.DimensionStyleOverrides.ExtensionLineWeight = currentReader.ReadBitShort();
            }

            // Before version 21 the control object handles come in sequence. An extra one is
            // present only for AC1012 through AC1015. All of them are read only to advance the
            // stream.
            if (!context.IsVersion21OrLater)
            {
                ReadControlHandle();
                ReadControlHandle();
                ReadControlHandle();
                ReadControlHandle();
                ReadControlHandle();
                ReadControlHandle();
                ReadControlHandle();
                ReadControlHandle();
                ReadControlHandle();
                if (dxfVersion >= QUAVIRA.Cad.Model.DxfVersion.AC1012 && dxfVersion <= QUAVIRA.Cad.Model.DxfVersion.AC1015)
                {
                    ReadControlHandle();
                }
                currentReader.ReadHandleReference(false);
                currentReader.ReadHandleReference(false);
                ReadControlHandle();
            }
            if (context.IsVersion15OrLater)
            {
                // The stored value is subtracted from 2 before the cast. For example, a stored 0
                // gives 2 and a stored 2 gives 0.
                dxfHeader.StackedTextAlignment = (QUAVIRA.Cad.Model.VerticalAlignment)(short)(2 - currentReader.ReadBitShort());
                dxfHeader.StackedTextSizePercentage = currentReader.ReadBitShort();
                // Before version 21 the hyperlink base, a dropped string and three handles sit
                // here. The first handle is kept on the context as DiscardedHandleOne.
                if (!context.IsVersion21OrLater)
                {
                    context.Model.SummaryInfo.HyperLinkBase = currentReader.ReadTextString();
                    currentReader.ReadTextString();
                    context.DiscardedHandleOne = currentReader.ReadHandleReference(false);
                    currentReader.ReadHandleReference(false);
                    currentReader.ReadHandleReference(false);
                }
            }
            // Pre-21 files newer than AC1015 carry two more handles, and those newer than AC1018
            // one more. All are dropped.
            if (!context.IsVersion21OrLater)
            {
                if (dxfVersion > QUAVIRA.Cad.Model.DxfVersion.AC1015)
                {
                    currentReader.ReadHandleReference(false);
                    currentReader.ReadHandleReference(false);
                }
                if (dxfVersion > QUAVIRA.Cad.Model.DxfVersion.AC1018)
                {
                    currentReader.ReadHandleReference(false);
                }
            }
            if (context.IsVersion15OrLater)
            {
                // One int32 packs several settings. Bits 0 to 4 give line weight, 5 to 6 end caps,
                // 7 to 8 join style, and bits 9, 10, 11 and 13 are single flags. For example, 613
                // gives weight 5, end caps 3, join 0, DisplayLineWeight false (bit 9 set), XEdit
                // true, ExtendedNames false and Named plot style.
                int lineWeightFlags = currentReader.ReadInt32();
                dxfHeader.CurrentEntityLineWeight = (short)(lineWeightFlags & 31);
                dxfHeader.EndCaps = (QUAVIRA.Cad.Model.EndCaps)(byte)((lineWeightFlags & 96) >> 5);
                dxfHeader.JoinStyle = (QUAVIRA.Cad.Model.JoinStyle)(byte)((lineWeightFlags & 384) >> 7);
                dxfHeader.DisplayLineWeight = (lineWeightFlags & 512) == 0;
                dxfHeader.XEdit = (lineWeightFlags & 1024) == 0;
                dxfHeader.ExtendedNames = (lineWeightFlags & 2048) == 2048;
                dxfHeader.PlotStyleMode = (lineWeightFlags & 8192) == 8192 ? QUAVIRA.Cad.Model.PlotStyleMode.ColorDependent : QUAVIRA.Cad.Model.PlotStyleMode.Named;
                dxfHeader.InsUnits = (QUAVIRA.Cad.Model.DrawingUnits)currentReader.ReadBitShort();
                dxfHeader.CurrentEntityPlotStyleType = (QUAVIRA.Cad.Model.PlotStyleType)currentReader.ReadBitShort();
                if (!context.IsVersion21OrLater)
                {
                    // A by-object plot style has its handle read now but looked up later. The
                    // local function captures dxfHeader and plotStyleHandle and runs when the
                    // context executes its post-process actions.
                    if (dxfHeader.CurrentEntityPlotStyleType == QUAVIRA.Cad.Model.PlotStyleType.ByObjectId)
                    {
                        ulong plotStyleHandle = currentReader.ReadHandleReference(true);
                        context.PostProcessActions.Add(new QUAVIRA.Cad.IO.Builders.PostProcessAction(ResolveEntityPlotStyle));

                        void ResolveEntityPlotStyle(DxfReaderBase readerContext)
                        {
                            dxfHeader.CurrentEntityPlotStyle = readerContext.GetHandledObject<QUAVIRA.Cad.Model.Objects.DxfPlaceHolder>(plotStyleHandle);
                        }
                    }
                    // The fingerprint and version GUID strings are inline before version 21. Newer
                    // files read them from the trailing string block.
                    dxfHeader.FingerPrintGuid = currentReader.ReadTextString();
                    dxfHeader.VersionGuid = currentReader.ReadTextString();
                }
            }
            // AC1018 adds a run of raw bytes and two color indices. Both indices are turned into
            // Color values through CreateFromColorIndex.
            if (dxfVersion >= QUAVIRA.Cad.Model.DxfVersion.AC1018)
            {
                dxfHeader.EntitySortingFlags = (QUAVIRA.Cad.Model.ObjectSortingFlags)currentReader.ReadRawByte();
                dxfHeader.IndexCreationFlags = (QUAVIRA.Cad.Model.IndexCreationFlags)currentReader.ReadRawByte();
                currentReader.ReadRawByte();
                dxfHeader.ExternalReferenceClippingBoundaryType = (QUAVIRA.Cad.Model.SimpleLineType)currentReader.ReadRawByte();
                dxfHeader.DimensionAssociativity = (QUAVIRA.Cad.Model.DimensionAssociativity)currentReader.ReadRawByte();
                dxfHeader.HaloGapPercentage = currentReader.ReadRawByte();
                short obscuredColorIndex = currentReader.ReadBitShort();
                dxfHeader.ObscuredColor = QUAVIRA.Cad.Model.Color
                    .CreateFromColorIndex(obscuredColorIndex);
                short interfereColorIndex = currentReader.ReadBitShort();
                dxfHeader.InterfereColor = QUAVIRA.Cad.Model.Color
                    .CreateFromColorIndex(interfereColorIndex);
                // One raw byte before the intersection display flag is dropped. A nonzero byte
                // after it turns IntersectionDisplay on.
                currentReader.ReadRawByte();
                dxfHeader.IntersectionDisplay = currentReader.ReadRawByte() != 0;
                if (!context.IsVersion21OrLater)
                {
                    dxfHeader.ProjectName = currentReader.ReadTextString();
                }
            }
            // Before version 21 the reserved and linetype handles come here. Version 21 and later
            // read the same five context fields inside the trailing handle block.
            if (!context.IsVersion21OrLater)
            {
                context.ReservedHandleOne = currentReader.ReadHandleReference(false);
                context.ReservedHandleTwo = currentReader.ReadHandleReference(false);
                context.PrimaryLineTypeHandle = currentReader.ReadHandleReference(false);
                context.SecondaryLineTypeHandle = currentReader.ReadHandleReference(false);
                context.TertiaryLineTypeHandle = currentReader.ReadHandleReference(false);
            }
            // AC1021 adds a long block of mostly dropped values that must still be read in this
            // exact order. Within it, InterfereColor is read again as a full color and replaces
            // the value set from the color index above.
            if (dxfVersion >= QUAVIRA.Cad.Model.DxfVersion.AC1021)
            {
                currentReader.ReadBit();
                currentReader.ReadInt32();
                currentReader.ReadInt32();
                currentReader.ReadDouble();
                currentReader.ReadDouble();
                currentReader.ReadDouble();
                currentReader.ReadDouble();
                currentReader.ReadDouble();
                currentReader.ReadDouble();
                currentReader.ReadRawByte();
                currentReader.ReadRawByte();
                currentReader.ReadDouble();
                currentReader.ReadDouble();
                currentReader.ReadDouble();
                currentReader.ReadDouble();
                currentReader.ReadDouble();
                currentReader.ReadDouble();
                currentReader.ReadBitShort();
                currentReader.ReadRawByte();
                currentReader.ReadDouble();
                currentReader.ReadDouble();
                currentReader.ReadDouble();
                currentReader.ReadInt32();
                dxfHeader.LightGlyphDisplay = currentReader.ReadRawByte() != 0;
                currentReader.ReadRawByte();
                currentReader.ReadRawByte();
                currentReader.ReadRawByte();
                currentReader.ReadBit();
                dxfHeader.InterfereColor = currentReader.ReadColorFrom();
                if (!context.IsVersion21OrLater)
                {
                    currentReader.ReadHandleReference(false);
                    currentReader.ReadHandleReference(false);
                    currentReader.ReadHandleReference(false);
                }
                // The shadow mode byte and the shadow plane location end the AC1021 block.
                dxfHeader.ShadowMode = (QUAVIRA.Cad.Model.ShadowMode)currentReader.ReadRawByte();
                dxfHeader.ShadowPlaneLocation = currentReader.ReadDouble();
            }
            // Version 21 and later read the strings and handles that older versions carried
            // inline, all in one run at the end. The order here must match the stream exactly.
            if (context.IsVersion21OrLater)
            {
                dxfHeader.MenuFileName = currentReader.ReadTextString();
                dxfHeader.DimensionStyleOverrides.PostFix = currentReader.ReadTextString();
                dxfHeader.DimensionStyleOverrides.AlternateDimensioningSuffix = currentReader.ReadTextString();
                // AltMzs and Mzs strings appear only above AC1021.
                if (context.Version > QUAVIRA.Cad.Model.DxfVersion.AC1021)
                {
                    dxfHeader.DimensionStyleOverrides.AltMzs = currentReader.ReadTextString();
                    dxfHeader.DimensionStyleOverrides.Mzs = currentReader.ReadTextString();
                }
                context.Model.SummaryInfo.HyperLinkBase = currentReader.ReadTextString();
                currentReader.ReadTextString();
                dxfHeader.FingerPrintGuid = currentReader.ReadTextString();
                dxfHeader.VersionGuid = currentReader.ReadTextString();
                currentReader.ReadTextString();
                // The paper space UCS and model space UCS handles each have two dropped handles
                // after them, matching the pairs read inline in older files.
                context.PaperSpaceUcsHandle = currentReader.ReadHandleReference(false);
                currentReader.ReadHandleReference(false);
                currentReader.ReadHandleReference(false);
                context.UcsHandle = currentReader.ReadHandleReference(false);
                currentReader.ReadHandleReference(false);
                currentReader.ReadHandleReference(false);
                context.TextStyleHandle = currentReader.ReadHandleReference(false);
                context.LeaderArrowBlockHandle = currentReader.ReadHandleReference(false);
                context.ArrowBlockHandle = currentReader.ReadHandleReference(false);
                context.FirstArrowBlockHandle = currentReader.ReadHandleReference(false);
                context.SecondArrowBlockHandle = currentReader.ReadHandleReference(false);
                context.DimensionLineLineTypeHandle = currentReader.ReadHandleReference(false);
                context.FirstExtensionLineLineTypeHandle = currentReader.ReadHandleReference(false);
                context.SecondExtensionLineLineTypeHandle = currentReader.ReadHandleReference(false);
                // The control object handles follow the same pattern as the pre-21 group, without
                // the extra handle that only AC1012 to AC1015 have.
                ReadControlHandle();
                ReadControlHandle();
                ReadControlHandle();
                ReadControlHandle();
                ReadControlHandle();
                ReadControlHandle();
                ReadControlHandle();
                ReadControlHandle();
                ReadControlHandle();
                currentReader.ReadHandleReference(false);
                currentReader.ReadHandleReference(false);
                ReadControlHandle();
                context.DiscardedHandleOne = currentReader.ReadHandleReference(false);
                currentReader.ReadHandleReference(false);
                currentReader.ReadHandleReference(false);
                currentReader.ReadHandleReference(false);
                currentReader.ReadHandleReference(false);
                currentReader.ReadHandleReference(false);
                // Above AC1024 there is one more handle before the plot style handle.
                if (dxfVersion > QUAVIRA.Cad.Model.DxfVersion.AC1024)
                {
                    currentReader.ReadHandleReference(false);
                }
                // This uses the plot style type read from the packed flags section. The lookup is
                // deferred through a post-process action in the same way as for older files.
                if (dxfHeader.CurrentEntityPlotStyleType == QUAVIRA.Cad.Model.PlotStyleType.ByObjectId)
                {
                    ulong plotStyleHandle = currentReader.ReadHandleReference(true);
                    context.PostProcessActions.Add(new QUAVIRA.Cad.IO.Builders.PostProcessAction(ResolveModelPlotStyle));

                    void ResolveModelPlotStyle(DxfReaderBase readerContext)
                    {
                        dxfHeader.CurrentEntityPlotStyle = readerContext.GetHandledObject<QUAVIRA.Cad.Model.Objects.DxfPlaceHolder>(plotStyleHandle);
                    }
                }
                context.ReservedHandleOne = currentReader.ReadHandleReference(false);
                context.ReservedHandleTwo = currentReader.ReadHandleReference(false);
                context.PrimaryLineTypeHandle = currentReader.ReadHandleReference(false);
                context.SecondaryLineTypeHandle = currentReader.ReadHandleReference(false);
                context.TertiaryLineTypeHandle = currentReader.ReadHandleReference(false);
                // Three trailing handles end the version 21 block and are dropped.
                currentReader.ReadHandleReference(false);
                currentReader.ReadHandleReference(false);
                currentReader.ReadHandleReference(false);
            }
            // The remaining reads use the handle reader. Before AC1021 this is still the original
            // stream reader; from AC1021 it is the separate paged reader that started just past
            // the data area.
            currentReader = handleReader;
            if (dxfHeader
                .AcadVersion >=
                QUAVIRA.Cad.Model.DxfVersion.AC1014)
            {
                try
                {
                    // AC1014 and later carry four trailing shorts, and AC1018 adds two int32
                    // values and a bit. A DxfException here is swallowed, so the section end is
                    // still located by the jump below.
                    currentReader.ReadBitShort();
                    currentReader.ReadBitShort();
                    currentReader.ReadBitShort();
                    currentReader.ReadBitShort();
                    if (dxfHeader
                        .AcadVersion >=
                        QUAVIRA.Cad.Model.DxfVersion.AC1018)
                    {
                        currentReader.ReadInt32();
                        currentReader.ReadInt32();
                        currentReader.ReadBit();
                    }
                }
                catch (DxfException)
                {
                    // For some AutoCAD version 14 (2006) DWG files it looks
                    // as if additional data still need to be read. Since in all
                    // these cases it sholuld be filled with 8 zeros we will just
                    // catch the exception.
                }
            }
            // A partly read byte is finished by reading bits until the index reaches 8. For
            // example, a bit index of 3 reads 5 more bits.
            if (currentReader.BitIndex > 0)
            {
                for (int i = currentReader.BitIndex;
                     i < 8;
                     i++)
                {
                    currentReader.ReadBit();
                }
            }
            currentReader.GetBitPosition();
            // The position is set from the start and the byte size, not from where the reads
            // ended. For example, a start of 320 and a size of 200 give bit 1920.
            currentReader.SetPosition(startPosition + sectionSize * 8);
            // A raw short and 16 bytes follow the section data and are consumed without checks,
            // mirroring the 16 bytes skipped before the size.
            currentReader.ReadRawShort();
            currentReader.SkipBytes(16);
            // Only the streams opened for AC1021 and later are in this list, so older files
            // dispose nothing here. Disposal must stay last because currentReader uses one of
            // these streams up to the preceding reads.
            foreach (IDisposable disposable in disposables)
            {
                disposable.Dispose();
            }
        }

        /// <summary>
        /// Reads a control object handle reference.
        /// </summary>
        /// 
        private ulong ReadControlHandle()
        {
            // The handle is read with the flag set to true, unlike most other handle reads here.
            // Every caller in this file drops the returned value.
            return currentReader.ReadHandleReference(true);
        }

        /// <summary>
        /// The reader currently used to read the header values.
        /// </summary>
        /// 
        private DwgBitReader currentReader;

        /// <summary>
        /// The DWG reader used to read the entire file.
        /// </summary>
        /// 
        private DwgReader dwgReader;

        /// <summary>
        /// Reader for the string data of the header.
        /// </summary>
        /// 
        private DwgBitReader stringReader;

        /// <summary>
        /// Reader for the handle data of the header.
        /// </summary>
        /// 
        private DwgBitReader handleReader;

        /// <summary>
        /// Reader for main DWG stream.
        /// </summary>
        /// 
        private DwgBitReader mainReader;

        /// <summary>
        /// The DWG document reader context - contains things like document,
        /// object collection, current layout...
        /// </summary>
        /// 
        private DxfReaderBase context;

        /// <summary>
        /// Holds the paged streams opened by Read for AC1021 and later. It is never cleared, so
        /// each Read call adds to it and disposes everything it holds.
        /// </summary>
        private System.Collections.Generic.List<System.IDisposable> disposables = new System.Collections.Generic.List<System.IDisposable>();
    }
}

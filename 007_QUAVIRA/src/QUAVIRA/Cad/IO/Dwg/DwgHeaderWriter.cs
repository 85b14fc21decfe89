/*
 * Serializes a drawing model's header settings into the bit-packed header section of a dwg stream.
 * The constructor stores the output stream, the model and its header, and builds a
 * version-specific container bit writer over an in-memory buffer using the drawing's code page.
 * WriteHeader first runs WriteHeaderVariables, which writes every value in a fixed positional
 * order gated on the target AcadVersion and then flushes the writer, so the buffer's final length
 * is known. WriteHeader then frames that buffer on the real stream: start sentinel, a compressed
 * writer carrying the size and the data, a CRC read from that writer, and an end sentinel.
 */
using System;
using System.IO;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Math;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.IO.Dwg
{
    /// <summary>
    /// Writes the header section of a dxf model into a dwg stream.
    /// </summary>
    internal class DwgHeaderWriter
    {
        #region DwgHeaderWriter()

        /// <summary>
        /// Creates an instance of this class and initializes it with the
        /// specified parameters.
        /// </summary>
        /// <param name="stream">
        /// The output stream the header bits go to.
        /// </param>
        /// <param name="model">The model to export.</param>
        public DwgHeaderWriter(Stream stream, DxfModel model)
        {
            // Only references are stored here and nothing is written yet. The output stream
            // receives bytes only when WriteHeader runs.
            this.stream = stream;
            this.model = model;

            // The header is cached once so every variable write reads the same DxfHeader instance.
            // The version checks in WriteHeaderVariables and WriteHeader all go through this
            // field.
            header = model.Header;

            // 5000 is only the initial capacity; the MemoryStream grows past it when the variables
            // need more room. Buffering first is what lets WriteHeader write the section size
            // before the data.
            memoryStream = new MemoryStream(5000);
            // The bit writer targets memoryStream rather than the output stream. The factory picks
            // the writer from AcadVersion, and strings are encoded with the encoding for
            // DrawingCodePage. WriteHeaderVariables later uses writer.MainWriter directly, so the
            // container writer must expose one.
            writer = DwgWriterBase.CreateContainerWriter(model.Header.AcadVersion, memoryStream,
                Encodings.GetEncoding((int)model.Header.DrawingCodePage));
        }

        #endregion

        #region interface

        /// <summary>
        /// Builds the section in a fixed order: buffer the variables, write the start sentinel,
        /// write the size, an optional zero int and the data through the compressed writer, then
        /// the CRC and the end sentinel. The size is known only after buffering, so the variables
        /// must be written before anything reaches the output stream.
        /// </summary>
        public void WriteHeader()
        {
            // Fills memoryStream completely and flushes the bit writer. After this call
            // memoryStream.Length is the final payload size used below.
            WriteHeaderVariables();

            // The start sentinel goes straight to the output stream and bypasses streamWriter. It
            // therefore comes before the size field and is not part of what streamWriter receives.
            stream.Write(StartSentinel, 0, StartSentinel.Length);

            // The size, the optional extra int and the data all pass through this wrapper over the
            // same output stream. Its Crc is read only after the last of them has been written.
            CompressedWriter streamWriter = new CompressedWriter(stream, 49345);
            // The size is the buffered payload length in bytes. It covers neither itself nor the
            // optional extra int. Example: if the variables took 1200 bytes, 1200 is written here.
            StreamHelpers.WriteInt32(streamWriter, (int)memoryStream.Length);

            // R2010+ with a maintenance version above 3, or R2018+, add an empty uint.
            if ((short)header.AcadVersion > (short)DxfVersion.Dxf21
                && header.AcadMaintenanceVersion > 3
                || (short)header.AcadVersion > (short)DxfVersion.Dxf27)
                StreamHelpers.WriteInt32(streamWriter, 0);

            // GetBuffer returns the whole internal array, which can be longer than the written
            // data. With the initial 5000-byte capacity and 1200 bytes written, it is still at
            // least 5000 bytes long, so the count must come from Length and not from the buffer's
            // length.
            streamWriter.Write(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
            // The CRC is written directly to the output stream, not through streamWriter, so it is
            // not fed back into its own value. It is read after the data so that every byte passed
            // to streamWriter is reflected in it.
            StreamHelpers.WriteUInt16(stream, streamWriter.Crc);

            // The end sentinel closes the section and is written raw, the same way as the start
            // sentinel.
            stream.Write(EndSentinel, 0, EndSentinel.Length);
        }

        #endregion

        #region privates

        /// <summary>
        /// The format is purely positional: there are no tags, so a reader finds each value only by
        /// its place in the sequence. Each version condition below decides whether a value exists
        /// for that target. Adding, removing or regating a single write shifts every later field.
        /// Every comparison casts DxfVersion to short, so the checks rely on the enum's numeric
        /// order matching release order.
        /// </summary>
        private void WriteHeaderVariables()
        {
            // A long placeholder is written only for Dxf21 and later. For older targets the
            // section starts directly with the fixed doubles below.
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf21)
                writer.WriteLongPlaceholder();
            // This check is strictly greater than Dxf24, so a Dxf24 target does not get the
            // required-versions field.
            if ((short)header.AcadVersion > (short)DxfVersion.Dxf24)
                writer.WriteBitLongLong(header.RequiredVersions);
            // These first values come from constants, not from the model: a double, three doubles
            // of 1, a looked-up string, three empty strings and two zero longs. Their count and
            // order must stay as they are.
            writer.WriteBitDouble(4.1214856408e+11);
            writer.WriteBitDouble(1);
            writer.WriteBitDouble(1);
            writer.WriteBitDouble(1);
            writer.WriteString(StringLookup.GetString(78326));
            writer.WriteString(string.Empty);
            writer.WriteString(string.Empty);
            writer.WriteString(string.Empty);
            writer.WriteBitLong(0);
            writer.WriteBitLong(0);
            // An extra zero short exists only in the Dxf12 to Dxf14 range. Many later writes use
            // the same range check to insert fields that only those older layouts have.
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf12
                && (short)header.AcadVersion <= (short)DxfVersion.Dxf14)
                writer.WriteBitShort(0);

            // Targets before Dxf18 carry a viewport entity header reference. The value comes from
            // the first viewport of the active layout. If there is no active layout or the layout
            // has no viewports, a null reference is still written so that the field keeps its
            // position.
            if ((short)header.AcadVersion < (short)DxfVersion.Dxf18)
            {
                DxfLayout layout = model.GetActiveLayout();
                if (layout != null && layout.Viewports.Count > 0)
                {
                    DxfViewport viewport = layout.Viewports[0];
                    // Viewport entity header.
                    writer.WriteSoftPointerReference(viewport.ViewportEntityHeader);
                }
                else
                    writer.WriteSoftPointerReference(null);
            }

            // The run of single-bit flags starts here. Older targets (Dxf12 to Dxf14) interleave
            // extra bits at fixed points, so the relative order of every conditional write in this
            // run matters.
            writer.WriteBit(header.AssociatedDimensions);
            writer.WriteBit(header.UpdateDimensionsWhileDragging);
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf12
                && (short)header.AcadVersion <= (short)DxfVersion.Dxf14)
                writer.WriteBit(header.MaximizeViewports);
            // The bit is true only when PolylineLineTypeGeneration equals Continuous. Any other
            // enum value writes false.
            writer.WriteBit(header.PolylineLineTypeGeneration == PolylineLineTypeGeneration.Continuous);
            writer.WriteBit(header.OrthoMode);
            writer.WriteBit(header.RegenerationMode);
            writer.WriteBit(header.FillMode);
            writer.WriteBit(header.QuickTextMode);
            // Any nonzero PaperSpaceLineTypeScaling value becomes true, so only the zero member
            // maps to false.
            writer.WriteBit((short)header.PaperSpaceLineTypeScaling != 0);
            writer.WriteBit(header.LimitCheckingOn);
            // A false bit is written here for Dxf12 to Dxf14, and the next check adds one for
            // Dxf18 and later. Dxf15 targets get neither bit. For example, a Dxf15 target goes
            // straight from LimitCheckingOn to UserTimer.
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf12
                && (short)header.AcadVersion <= (short)DxfVersion.Dxf14)
                writer.WriteBit(false);
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf18)
                writer.WriteBit(false);
            writer.WriteBit(header.UserTimer);
            writer.WriteBit(header.SketchPolylines);
            // The enum is reduced to one bit: zero gives false and any other value gives true.
            writer.WriteBit((short)header.AngularDirection != 0);
            writer.WriteBit(header.ShowSplineControlPoints);
            // Two false bits exist only in the Dxf12 to Dxf14 layout, between
            // ShowSplineControlPoints and MirrorText.
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf12
                && (short)header.AcadVersion <= (short)DxfVersion.Dxf14)
            {
                writer.WriteBit(false);
                writer.WriteBit(false);
            }
            writer.WriteBit(header.MirrorText);
            writer.WriteBit(header.WorldView);
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf12
                && (short)header.AcadVersion <= (short)DxfVersion.Dxf14)
                writer.WriteBit(false);
            writer.WriteBit(header.ShowModelSpace);
            writer.WriteBit(header.PaperSpaceLimitsChecking);
            writer.WriteBit(header.RetainXRefDependentVisibilitySettings);
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf12
                && (short)header.AcadVersion <= (short)DxfVersion.Dxf14)
                writer.WriteBit(false);
            writer.WriteBit(header.DisplaySilhouetteCurves);
            writer.WriteBit(header.CreateEllipseAsPolyline);

            // The boolean ProxyGraphics is stored as a short, 1 or 0, rather than as a bit.
            writer.WriteBitShort((short)(header.ProxyGraphics ? 1 : 0));
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf12
                && (short)header.AcadVersion <= (short)DxfVersion.Dxf14)
                // Drag mode
                writer.WriteBitShort(0);
            // Spatial index tree depth?
            writer.WriteBitShort(header.SpatialIndexMaxTreeDepth);
            // Enum values are written through a short cast, so their numeric values go straight to
            // the file. Renumbering these enums would change the output.
            writer.WriteBitShort((short)header.LinearUnitFormat);
            writer.WriteBitShort(header.LinearUnitPrecision);
            writer.WriteBitShort((short)header.AngularUnit);
            writer.WriteBitShort(header.AngularUnitPrecision);
            // ObjectSnapMode is written only for Dxf12 to Dxf14. Newer targets do not carry it
            // here at all.
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf12
                && (short)header.AcadVersion <= (short)DxfVersion.Dxf14)
                writer.WriteBitShort((short)header.ObjectSnapMode);
            writer.WriteBitShort((short)header.AttributeVisibility);
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf12
                && (short)header.AcadVersion <= (short)DxfVersion.Dxf14)
                writer.WriteBitShort(0);
            // PointDisplayMode is surrounded by zero shorts that only Dxf12 to Dxf14 targets
            // receive.
            writer.WriteBitShort((short)header.PointDisplayMode);

            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf12
                && (short)header.AcadVersion <= (short)DxfVersion.Dxf14)
                writer.WriteBitShort(0);

            // Dxf18 and later targets get three zero longs at this position, before the user short
            // values.
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf18)
            {
                writer.WriteBitLong(0);
                writer.WriteBitLong(0);
                writer.WriteBitLong(0);
            }

            // These shorts, and the doubles that follow, are copied one by one from header
            // properties. The enum-typed ones are cast to short. The write order itself defines
            // the layout.
            writer.WriteBitShort(header.UserShort1);
            writer.WriteBitShort(header.UserShort2);
            writer.WriteBitShort(header.UserShort3);
            writer.WriteBitShort(header.UserShort4);
            writer.WriteBitShort(header.UserShort5);
            writer.WriteBitShort(header.NumberOfSplineSegments);
            writer.WriteBitShort(header.SurfaceDensityU);
            writer.WriteBitShort(header.SurfaceDensityV);
            writer.WriteBitShort(header.SurfaceType);
            writer.WriteBitShort(header.SurfaceMeshTabulationCount1);
            writer.WriteBitShort(header.SurfaceMeshTabulationCount2);
            writer.WriteBitShort((short)header.SplineType);
            writer.WriteBitShort((short)header.ShadeEdge);
            writer.WriteBitShort(header.ShadeDiffuseToAmbientPercentage);
            writer.WriteBitShort(header.UnitMode);
            writer.WriteBitShort(header.MaxViewportCount);
            writer.WriteBitShort(header.SurfaceIsolineCount);
            writer.WriteBitShort((short)header.CurrentMultilineJustification);
            writer.WriteBitShort(header.TextQuality);
            // The doubles follow the shorts directly with no version gaps, so this run has the
            // same layout in every version.
            writer.WriteBitDouble(header.LineTypeScale);
            writer.WriteBitDouble(header.TextHeightDefault);
            // Trace width default
            writer.WriteBitDouble(header.TraceWidthDefault);
            writer.WriteBitDouble(header.SketchIncrement);
            writer.WriteBitDouble(header.FilletRadius);
            // Thickness default
            writer.WriteBitDouble(header.ThicknessDefault);
            writer.WriteBitDouble(header.AngleBase);
            writer.WriteBitDouble(header.PointDisplaySize);
            writer.WriteBitDouble(header.PolylineWidthDefault);
            writer.WriteBitDouble(header.UserDouble1);
            writer.WriteBitDouble(header.UserDouble2);
            writer.WriteBitDouble(header.UserDouble3);
            writer.WriteBitDouble(header.UserDouble4);
            writer.WriteBitDouble(header.UserDouble5);
            writer.WriteBitDouble(header.ChamferDistance1);
            writer.WriteBitDouble(header.ChamferDistance2);
            writer.WriteBitDouble(header.ChamferLength);
            writer.WriteBitDouble(header.ChamferAngle);
            writer.WriteBitDouble(header.FacetResolution);
            writer.WriteBitDouble(header.CurrentMultilineScale);
            writer.WriteBitDouble(header.CurrentEntityLinetypeScale);

            // Before Dxf21 the menu file name sits here. Dxf21 and later write it instead in the
            // trailing string block, so each of these targets gets it exactly once.
            if ((short)header.AcadVersion < (short)DxfVersion.Dxf21)
                writer.WriteString(header.MenuFileName);

            // Both timestamps come from the header and are encoded by the writer's WriteDateTime.
            writer.WriteDateTime(header.CreateDateTime);
            writer.WriteDateTime(header.UpdateDateTime);

            // A second set of three zero longs exists only for Dxf18 and later, directly after the
            // timestamps.
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf18)
            {
                writer.WriteBitLong(0);
                writer.WriteBitLong(0);
                writer.WriteBitLong(0);
            }

            // The total editing time comes from model.SummaryInfo rather than from the header,
            // while the user elapsed time comes from the header.
            writer.WriteTimeSpan(model.SummaryInfo.TotalEditingTime);
            writer.WriteTimeSpan(header.UserElapsedTimeSpan);
            writer.WriteColor(header.CurrentEntityColor);

            // The handle seed is written as a bare handle value with no referenced object.
            writer.WriteHandle(null, header.HandleSeed);

            // Before Dxf21 the current layer, text style, linetype, dimension style and multiline
            // style references are written here. Dxf21 and later write the same five in the
            // trailing handle block, with an extra null between the linetype and the dimension
            // style.
            if ((short)header.AcadVersion < (short)DxfVersion.Dxf21)
            {
                writer.WriteSoftPointerReference(header.CurrentLayer);
                writer.WriteSoftPointerReference(header.CurrentTextStyle);
                writer.WriteSoftPointerReference(header.CurrentEntityLineType);
                writer.WriteSoftPointerReference(header.DimensionStyle);
                writer.WriteSoftPointerReference(header.CurrentMultilineStyle);
            }

            // Dxf15 and later add the viewport default view scale factor before the paper space
            // geometry.
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf15)
                writer.WriteBitDouble(header.ViewportDefaultViewScaleFactor);

            // In the paper space block, points and extents use bit-coded 3D values while the
            // limits are raw 2D points. The model space block below uses the same layout.
            writer.WriteBitPoint3D(header.PaperSpaceInsertionBase);
            writer.WriteBitPoint3D(header.PaperSpaceExtMin);
            writer.WriteBitPoint3D(header.PaperSpaceExtMax);
            writer.WriteRawPoint2D(header.PaperSpaceLimitsMin);
            writer.WriteRawPoint2D(header.PaperSpaceLimitsMax);
            writer.WriteBitDouble(header.PaperSpaceElevation);
            writer.WriteBitPoint3D(header.PaperSpaceUcs.Origin);
            writer.WriteBitVector3D(header.PaperSpaceUcs.XAxis);
            writer.WriteBitVector3D(header.PaperSpaceUcs.YAxis);
            // The paper space UCS reference is written here only before Dxf21. Dxf21 and later
            // write it in the trailing handle block.
            if ((short)header.AcadVersion < (short)DxfVersion.Dxf21)
                writer.WriteSoftPointerReference(header.PaperSpaceUcs);
            // Dxf15 and later carry orthographic UCS data. The orthographic type is written as 0,
            // and the six orthographic origins follow in the order top, bottom, left, right,
            // front, back. Before Dxf21, null base and orthographic reference handles occupy their
            // slots. Dxf21 targets write them as nulls in the trailing handle block.
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf15)
            {
                if ((short)header.AcadVersion < (short)DxfVersion.Dxf21)
                    // PaperSpaceUcsBase handle
                    writer.WriteSoftPointerReference(null);
                writer.WriteBitShort(0); // OrthographicType.None
                if ((short)header.AcadVersion < (short)DxfVersion.Dxf21)
                    // PaperSpaceUcsOrthographicRef handle
                    writer.WriteSoftPointerReference(null);
                writer.WriteBitVector3D(header.PaperSpaceUcs.OrthographicTopDOrigin);
                writer.WriteBitVector3D(header.PaperSpaceUcs.OrthographicBottomDOrigin);
                writer.WriteBitVector3D(header.PaperSpaceUcs.OrthographicLeftDOrigin);
                writer.WriteBitVector3D(header.PaperSpaceUcs.OrthographicRightDOrigin);
                writer.WriteBitVector3D(header.PaperSpaceUcs.OrthographicFrontDOrigin);
                writer.WriteBitVector3D(header.PaperSpaceUcs.OrthographicBackDOrigin);
            }
            // The model space block mirrors the paper space block field for field but reads
            // InsertionBase, ExtMin, ExtMax, LimitsMin, LimitsMax, Elevation and Ucs.
            writer.WriteBitPoint3D(header.InsertionBase);
            writer.WriteBitPoint3D(header.ExtMin);
            writer.WriteBitPoint3D(header.ExtMax);
            writer.WriteRawPoint2D(header.LimitsMin);
            writer.WriteRawPoint2D(header.LimitsMax);
            writer.WriteBitDouble(header.Elevation);
            writer.WriteBitPoint3D(header.Ucs.Origin);
            writer.WriteBitVector3D(header.Ucs.XAxis);
            writer.WriteBitVector3D(header.Ucs.YAxis);
            if ((short)header.AcadVersion < (short)DxfVersion.Dxf21)
                writer.WriteSoftPointerReference(header.Ucs);
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf15)
            {
                if ((short)header.AcadVersion < (short)DxfVersion.Dxf21)
                    // UcsBase handle
                    writer.WriteSoftPointerReference(null);
                writer.WriteBitShort(0); // OrthographicType.None
                if ((short)header.AcadVersion < (short)DxfVersion.Dxf21)
                    // UcsOrthographicRef handle
                    writer.WriteSoftPointerReference(null);
                writer.WriteBitVector3D(header.Ucs.OrthographicTopDOrigin);
                writer.WriteBitVector3D(header.Ucs.OrthographicBottomDOrigin);
                writer.WriteBitVector3D(header.Ucs.OrthographicLeftDOrigin);
                writer.WriteBitVector3D(header.Ucs.OrthographicRightDOrigin);
                writer.WriteBitVector3D(header.Ucs.OrthographicFrontDOrigin);
                writer.WriteBitVector3D(header.Ucs.OrthographicBackDOrigin);

                // From Dxf15 up to before Dxf21 the dimension postfix and alternate suffix strings
                // are written here. Dxf12 to Dxf14 write them after the dimension doubles, and
                // Dxf21 and later write them in the trailing string block. Each target from Dxf12
                // up therefore gets them exactly once, at a version-dependent position.
                if ((short)header.AcadVersion < (short)DxfVersion.Dxf21)
                {
                    writer.WriteString(header.DimensionStyleOverrides.PostFix);
                    writer.WriteString(header.DimensionStyleOverrides.AlternateDimensioningSuffix);
                }
            }

            // Dimension styles
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf12
                && (short)header.AcadVersion <= (short)DxfVersion.Dxf14)
            {
                writer.WriteBit(header.DimensionStyleOverrides.GenerateTolerances);
                writer.WriteBit(header.DimensionStyleOverrides.LimitsGeneration);
                writer.WriteBit(header.DimensionStyleOverrides.TextInsideHorizontal);
                writer.WriteBit(header.DimensionStyleOverrides.TextOutsideHorizontal);

                writer.WriteBit(header.DimensionStyleOverrides.SuppressFirstDimensionLine);
                writer.WriteBit(header.DimensionStyleOverrides.SuppressSecondDimensionLine);
                writer.WriteBit(header.DimensionStyleOverrides.AlternateUnitDimensioning);
                writer.WriteBit(header.DimensionStyleOverrides.TextOutsideExtensions);
                // Separate arrow blocks.
                writer.WriteBit(header.DimensionStyleOverrides.SeparateArrowBlocks);
                writer.WriteBit(header.DimensionStyleOverrides.TextInsideExtensions);

                writer.WriteBit(header.DimensionStyleOverrides.SuppressOutsideExtensions);
                writer.WriteByte((byte)header.DimensionStyleOverrides.AlternateUnitDecimalPlaces);
                writer.WriteByte((byte)header.DimensionStyleOverrides.ZeroHandling);
                writer.WriteBit(header.DimensionStyleOverrides.SuppressFirstDimensionLine);
                writer.WriteBit(header.DimensionStyleOverrides.SuppressSecondDimensionLine);

                writer.WriteByte((byte)header.DimensionStyleOverrides.ToleranceAlignment);
                writer.WriteByte((byte)header.DimensionStyleOverrides.TextHorizontalAlignment);
                // Dim fit
                writer.WriteByte(3);
                // CursorUpdate is reduced to a bit, so any nonzero value becomes true.
                writer.WriteBit((byte)header.DimensionStyleOverrides.CursorUpdate != 0);
                writer.WriteByte((byte)header.DimensionStyleOverrides.ToleranceZeroHandling);
                writer.WriteByte((byte)header.DimensionStyleOverrides.AlternateUnitZeroHandling);
                writer.WriteByte((byte)header.DimensionStyleOverrides.AlternateUnitToleranceZeroHandling);

                writer.WriteByte((byte)header.DimensionStyleOverrides.TextVerticalAlignment);
                // Obsolete dim units
                writer.WriteBitShort(0);
                writer.WriteBitShort(header.DimensionStyleOverrides.AngularDimensionDecimalPlaces);
                writer.WriteBitShort(header.DimensionStyleOverrides.DecimalPlaces);
                writer.WriteBitShort(header.DimensionStyleOverrides.ToleranceDecimalPlaces);
                writer.WriteBitShort((short)header.DimensionStyleOverrides.AlternateUnitFormat);
                writer.WriteBitShort(header.DimensionStyleOverrides.AlternateUnitToleranceDecimalPlaces);
                
                writer.WriteSoftPointerReference(header.DimensionStyleOverrides.TextStyle);
            }

            // These nine dimension doubles are written for every target. Their order is shared by
            // all layouts.
            writer.WriteBitDouble(header.DimensionStyleOverrides.ScaleFactor);
            writer.WriteBitDouble(header.DimensionStyleOverrides.ArrowSize);
            writer.WriteBitDouble(header.DimensionStyleOverrides.ExtensionLineOffset);
            writer.WriteBitDouble(header.DimensionStyleOverrides.DimensionLineIncrement);
            writer.WriteBitDouble(header.DimensionStyleOverrides.ExtensionLineExtension);
            writer.WriteBitDouble(header.DimensionStyleOverrides.Rounding);
            writer.WriteBitDouble(header.DimensionStyleOverrides.DimensionLineExtension);
            writer.WriteBitDouble(header.DimensionStyleOverrides.PlusTolerance);
            writer.WriteBitDouble(header.DimensionStyleOverrides.MinusTolerance);

            // Dxf21 and later add the fixed extension line length, the jogged angle, the
            // background fill mode and the background color at this point.
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf21)
            {
                writer.WriteBitDouble(header.DimensionStyleOverrides.FixedExtensionLineLength);
                writer.WriteBitDouble(header.DimensionStyleOverrides.JoggedRadiusDimensionTransverseSegmentAngle);
                writer.WriteBitShort((short)header.DimensionStyleOverrides.TextBackgroundFillMode);
                writer.WriteColor(header.DimensionStyleOverrides.TextBackgroundColor);
            }

            // In Dxf15 and later, vertical alignment and the zero-handling settings are written as
            // bit shorts of their byte-cast values instead of as bytes.
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf15)
            {
                writer.WriteBit(header.DimensionStyleOverrides.GenerateTolerances);
                writer.WriteBit(header.DimensionStyleOverrides.LimitsGeneration);
                writer.WriteBit(header.DimensionStyleOverrides.TextInsideHorizontal);
                writer.WriteBit(header.DimensionStyleOverrides.TextOutsideHorizontal);

                writer.WriteBit(header.DimensionStyleOverrides.SuppressFirstExtensionLine);
                writer.WriteBit(header.DimensionStyleOverrides.SuppressSecondExtensionLine);
                writer.WriteBitShort((byte)header.DimensionStyleOverrides.TextVerticalAlignment);
                writer.WriteBitShort((byte)header.DimensionStyleOverrides.ZeroHandling);
                writer.WriteBitShort((byte)header.DimensionStyleOverrides.AngularZeroHandling);
            }

            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf21)
                writer.WriteBitShort((short)header.DimensionStyleOverrides.ArcLengthSymbolPosition);

            // This second run of dimension doubles is also written for every target.
            writer.WriteBitDouble(header.DimensionStyleOverrides.TextHeight);
            writer.WriteBitDouble(header.DimensionStyleOverrides.CenterMarkSize);
            writer.WriteBitDouble(header.DimensionStyleOverrides.TickSize);
            writer.WriteBitDouble(header.DimensionStyleOverrides.AlternateUnitScaleFactor);
            writer.WriteBitDouble(header.DimensionStyleOverrides.LinearScaleFactor);
            writer.WriteBitDouble(header.DimensionStyleOverrides.TextVerticalPosition);
            writer.WriteBitDouble(header.DimensionStyleOverrides.ToleranceScaleFactor);
            writer.WriteBitDouble(header.DimensionStyleOverrides.DimensionLineGap);

            // Dxf12 to Dxf14 identify arrow blocks by name, and an empty string stands for a
            // missing block. Dxf15 up to before Dxf21 use soft pointers later on, and Dxf21 and
            // later put those pointers in the trailing handle block.
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf12
                && (short)header.AcadVersion <= (short)DxfVersion.Dxf14)
            {
                writer.WriteString(header.DimensionStyleOverrides.PostFix);
                writer.WriteString(header.DimensionStyleOverrides.AlternateDimensioningSuffix);

                writer.WriteString(header.DimensionStyleOverrides.ArrowBlock != null ? header.DimensionStyleOverrides.ArrowBlock.Name : string.Empty);
                writer.WriteString(header.DimensionStyleOverrides.FirstArrowBlock != null ? header.DimensionStyleOverrides.FirstArrowBlock.Name : string.Empty);
                writer.WriteString(header.DimensionStyleOverrides.SecondArrowBlock != null ? header.DimensionStyleOverrides.SecondArrowBlock.Name : string.Empty);
            }

            // Dxf15 and later place alternate-unit rounding and the text and extension flags here.
            // The Dxf12 to Dxf14 layout wrote these flags in its earlier bit block.
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf15)
            {
                writer.WriteBitDouble(header.DimensionStyleOverrides.AlternateUnitRounding);
                writer.WriteBit(header.DimensionStyleOverrides.AlternateUnitDimensioning);
                writer.WriteBitShort(header.DimensionStyleOverrides.AlternateUnitDecimalPlaces);
                writer.WriteBit(header.DimensionStyleOverrides.TextOutsideExtensions);
                writer.WriteBit(header.DimensionStyleOverrides.SeparateArrowBlocks);
                writer.WriteBit(header.DimensionStyleOverrides.TextInsideExtensions);
                writer.WriteBit(header.DimensionStyleOverrides.SuppressOutsideExtensions);
            }

            // The three dimension colors are written for every target through the writer's color
            // encoding.
            writer.WriteColor(header.DimensionStyleOverrides.DimensionLineColor);
            writer.WriteColor(header.DimensionStyleOverrides.ExtensionLineColor);
            writer.WriteColor(header.DimensionStyleOverrides.TextColor);

            // Dxf15 and later write the decimal places, formats, alignment and zero-handling
            // settings as bit shorts. These are the same settings that Dxf12 to Dxf14 wrote
            // earlier as bytes and shorts.
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf15)
            {
                writer.WriteBitShort(header.DimensionStyleOverrides.AngularDimensionDecimalPlaces);
                writer.WriteBitShort(header.DimensionStyleOverrides.DecimalPlaces);
                writer.WriteBitShort(header.DimensionStyleOverrides.ToleranceDecimalPlaces);
                writer.WriteBitShort((short)header.DimensionStyleOverrides.AlternateUnitFormat);
                writer.WriteBitShort(header.DimensionStyleOverrides.AlternateUnitToleranceDecimalPlaces);
                writer.WriteBitShort(header.DimensionStyleOverrides.AngularDimensionDecimalPlaces);
                writer.WriteBitShort((short)header.DimensionStyleOverrides.FractionFormat);
                writer.WriteBitShort((short)header.DimensionStyleOverrides.LinearUnitFormat);
                writer.WriteBitShort((short)header.DimensionStyleOverrides.DecimalSeparator);
                writer.WriteBitShort((short)header.DimensionStyleOverrides.TextMovement);
                writer.WriteBitShort((byte)header.DimensionStyleOverrides.TextHorizontalAlignment);
                writer.WriteBit(header.DimensionStyleOverrides.SuppressFirstDimensionLine);
                writer.WriteBit(header.DimensionStyleOverrides.SuppressSecondDimensionLine);
                writer.WriteBitShort((byte)header.DimensionStyleOverrides.ToleranceAlignment);
                writer.WriteBitShort((byte)header.DimensionStyleOverrides.ToleranceZeroHandling);
                writer.WriteBitShort((byte)header.DimensionStyleOverrides.AlternateUnitZeroHandling);
                writer.WriteBitShort((byte)header.DimensionStyleOverrides.AlternateUnitToleranceZeroHandling);
                writer.WriteBit((byte)header.DimensionStyleOverrides.CursorUpdate != 0);
                // Dim fit is obsolete since R2000.
                writer.WriteBitShort(3);
            }
            // The fixed-length extension line flag exists only for Dxf21 and later.
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf21)
                writer.WriteBit(header.DimensionStyleOverrides.IsExtensionLineLengthFixed);
            // Dxf24 and later add a right-to-left text direction bit followed by the AltMzf and
            // Mzf doubles.
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf24)
            {
                writer.WriteBit(header.DimensionStyleOverrides.TextDirection == TextDirection.RightToLeft);
                writer.WriteBitDouble(header.DimensionStyleOverrides.AltMzf);
                writer.WriteBitDouble(header.DimensionStyleOverrides.Mzf);
            }

            // Dimension block and text style references sit here only from Dxf15 up to before
            // Dxf21. Dxf21 and later write them in the trailing handle block together with the
            // three dimension linetype references.
            if ((short)header.AcadVersion < (short)DxfVersion.Dxf21 && (short)header.AcadVersion >= (short)DxfVersion.Dxf15)
            {
                writer.WriteSoftPointerReference(header.DimensionStyleOverrides.TextStyle);
                writer.WriteSoftPointerReference(header.DimensionStyleOverrides.LeaderArrowBlock);
                writer.WriteSoftPointerReference(header.DimensionStyleOverrides.ArrowBlock);
                writer.WriteSoftPointerReference(header.DimensionStyleOverrides.FirstArrowBlock);
                writer.WriteSoftPointerReference(header.DimensionStyleOverrides.SecondArrowBlock);
            }

            // Dimension and extension line weights are written as shorts for Dxf15 and later.
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf15)
            {
                writer.WriteBitShort(header.DimensionStyleOverrides.DimensionLineWeight);
                writer.WriteBitShort(header.DimensionStyleOverrides.ExtensionLineWeight);
            }

            // Before Dxf21 the table control objects are written as hard ownership references and
            // the group and multiline style dictionaries as soft pointers. The viewport entity
            // header control is included only from Dxf12 through Dxf15. The Dxf21 trailing block
            // repeats this list without that control.
            if ((short)header.AcadVersion < (short)DxfVersion.Dxf21)
            {
                writer.WriteHardOwnershipReference(model.BlockControl);
                writer.WriteHardOwnershipReference(model.LayerControl);
                writer.WriteHardOwnershipReference(model.TextStyleControl);
                writer.WriteHardOwnershipReference(model.LineTypeControl);
                writer.WriteHardOwnershipReference(model.ViewControl);
                writer.WriteHardOwnershipReference(model.UcsControl);
                writer.WriteHardOwnershipReference(model.VPortControl);
                writer.WriteHardOwnershipReference(model.AppIdControl);
                writer.WriteHardOwnershipReference(model.DimensionStyleControl);
                if ((short)header.AcadVersion >= (short)DxfVersion.Dxf12
                    && (short)header.AcadVersion <= (short)DxfVersion.Dxf15)
                    writer.WriteHardOwnershipReference(model.ViewportEntityHeaderControl);
                writer.WriteSoftPointerReference(model.GroupDictionary);
                writer.WriteSoftPointerReference(model.MultilineStyleDictionary);
                writer.WriteHardOwnershipReference(model.DictionaryRoot);
            }

            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf15)
            {
                // The alignment is stored as 2 minus the enum value, which reverses the order. For
                // example, 0 becomes 2, 1 stays 1, and 2 becomes 0. A value outside 0 to 2 would
                // produce a negative or larger result.
                writer.WriteBitShort((short)(2 - (short)header.StackedTextAlignment));
                writer.WriteBitShort(header.StackedTextSizePercentage);
                // Before Dxf21 the hyperlink base, an empty stylesheet string and the layout, plot
                // settings and plot style dictionaries follow here. Dxf21 and later write them in
                // the trailing blocks.
                if ((short)header.AcadVersion < (short)DxfVersion.Dxf21)
                {
                    // HyperLinkBase is v2004 and earlier.
                    writer.WriteString(model.SummaryInfo.HyperLinkBase);
                    // Stylesheet is v2004 and earlier
                    writer.WriteString(string.Empty);
                    writer.WriteSoftPointerReference(model.LayoutDictionary);
                    writer.WriteSoftPointerReference(model.PlotSettingsDictionary);
                    writer.WriteSoftPointerReference(model.PlotStyleDictionary);
                }
            }

            // Before Dxf21, the material and color dictionaries appear only for versions above
            // Dxf15, and the visual style dictionary only for versions above Dxf18. Dxf21 and
            // later write all three in the trailing handle block.
            if ((short)header.AcadVersion < (short)DxfVersion.Dxf21)
            {
                if ((short)header.AcadVersion > (short)DxfVersion.Dxf15)
                {
                    writer.WriteSoftPointerReference(model.MaterialDictionary);
                    writer.WriteSoftPointerReference(model.ColorDictionary);
                }
                if ((short)header.AcadVersion > (short)DxfVersion.Dxf18)
                    writer.WriteSoftPointerReference(model.VisualStyleDictionary);
            }

            // Several settings are packed into one long. The line weight goes in bits 0 to 4
            // (masked with 0x1f, so -1 becomes 31), end caps start at bit 5, and join style starts
            // at bit 7. Then come 512 if line weight display is off, 1024 if XEdit is off, 2048
            // for extended names and 8192 for color-dependent plot styles. Example: weight 19, end
            // caps 1, join 2, display off gives 19+32+256+512=819.
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf15)
            {
                int entityLineWeight = header.CurrentEntityLineWeight & 0x1f;
                entityLineWeight |= (byte)header.EndCaps << 5;
                entityLineWeight |= (byte)header.JoinStyle << 7;
                if (!header.DisplayLineWeight)
                    entityLineWeight |= 512;
                if (!header.XEdit)
                    entityLineWeight |= 1024;
                if (header.ExtendedNames)
                    entityLineWeight |= 2048;
                if (header.PlotStyleMode == PlotStyleMode.ColorDependent)
                    entityLineWeight |= 8192;
                writer.WriteBitLong(entityLineWeight);

                // Insertion units and the plot style type are written for Dxf15 and later
                // regardless of the other settings.
                writer.WriteBitShort((short)header.InsUnits);
                writer.WriteBitShort((short)header.CurrentEntityPlotStyleType);
                if ((short)header.AcadVersion < (short)DxfVersion.Dxf21)
                {
                    // The plot style reference is present only when the type is ByObjectId. Its
                    // presence depends on the data, so a reader must check the type written just
                    // before it. The Dxf21 trailing block applies the same rule.
                    if (header.CurrentEntityPlotStyleType == PlotStyleType.ByObjectId)
                        writer.WriteSoftPointerReference(header.CurrentEntityPlotStyle);
                    // The fingerprint and version GUID strings are written here before Dxf21 and
                    // in the trailing string block for Dxf21 and later.
                    writer.WriteString(header.FingerPrintGuid);
                    writer.WriteString(header.VersionGuid);
                }
            }

            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf18)
            {
                // Dxf18 and later add sort and index flags and a constant byte of 1.
                writer.WriteByte((byte)header.EntitySortingFlags);
                writer.WriteByte((byte)header.IndexCreationFlags);
                writer.WriteByte(1);
                // XClipping flag.
                byte hatchFlags = (byte)header.ExternalReferenceClippingBoundaryType;
                if ((short)header.AcadVersion < (short)DxfVersion.Dxf24)
                    hatchFlags &= 1;
                writer.WriteByte(hatchFlags);
                writer.WriteByte((byte)(short)header.DimensionAssociativity);
                writer.WriteByte(header.HaloGapPercentage);
                // Obscured and intersection colors are written as color indexes obtained through
                // DxfIndexedColorSet.GetColorIndex, not through WriteColor.
                writer.WriteBitShort(DxfIndexedColorSet.GetColorIndex(header.ObscuredColor));
                writer.WriteBitShort(DxfIndexedColorSet.GetColorIndex(header.IntersectionColor));

                // A constant zero byte comes between the colors and the intersection display flag.
                writer.WriteByte(0);

                // The intersection display flag is written as a byte of 1 or 0. The project name
                // that follows exists only from Dxf18 up to before Dxf21.
                writer.WriteByte((byte)(header.IntersectionDisplay ? 1 : 0));
                if ((short)header.AcadVersion < (short)DxfVersion.Dxf21)
                    writer.WriteString(header.ProjectName);
            }

            // Before Dxf21 the block references are written here. The first is an anonymous block
            // looked up by name, and a null reference holds its place when the lookup fails. The
            // Dxf21 trailing block repeats the same sequence.
            if ((short)header.AcadVersion < (short)DxfVersion.Dxf21)
            {
                DxfBlock modelSpacePaperBlock;
                if (model.AnonymousBlocks.TryGetValue(StringLookup.GetString(78324), out modelSpacePaperBlock))
                    writer.WriteSoftPointerReference(modelSpacePaperBlock);
                else
                    writer.WriteSoftPointerReference(null);
                // model.ModelLayout is dereferenced without a check, so the model must have a
                // model layout.
                writer.WriteSoftPointerReference(model.ModelLayout.OwnerBlock);
                writer.WriteSoftPointerReference(model.ByLayerLineType);
                writer.WriteSoftPointerReference(model.ByBlockLineType);
                writer.WriteSoftPointerReference(model.ContinuousLineType);
            }

            // Dxf21 and later get a fixed run of default values. Only the light glyph flag, the
            // interference color, the shadow mode and the shadow plane location come from the
            // header. The count and types of these constants define the layout, so none can be
            // dropped.
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf21)
            {
                writer.WriteBit(false);
                writer.WriteBitLong(0);
                writer.WriteBitLong(10);
                writer.WriteBitDouble(1);
                writer.WriteBitDouble(0);
                writer.WriteBitDouble(0);
                writer.WriteBitDouble(0);
                writer.WriteBitDouble(0);
                writer.WriteBitDouble(0);
                writer.WriteByte(0);
                writer.WriteByte(0);
                writer.WriteBitDouble(0);
                writer.WriteBitDouble(0);
                writer.WriteBitDouble(0);
                writer.WriteBitDouble(0);
                writer.WriteBitDouble(0);
                writer.WriteBitDouble(0);
                writer.WriteBitShort(0);
                writer.WriteByte(0);
                writer.WriteBitDouble(0);
                writer.WriteBitDouble(0);
                writer.WriteBitDouble(0);
                writer.WriteBitLong(0);
                writer.WriteByte((byte)(header.LightGlyphDisplay ? 1 : 0));
                writer.WriteByte(0);
                writer.WriteByte(0);
                writer.WriteByte(0);
                writer.WriteBit(true);

                writer.WriteColor(header.InterfereColor);
                writer.WriteByte((byte)header.ShadowMode);
                writer.WriteBitDouble(header.ShadowPlaneLocation);
            }

            // For Dxf21 and later, the strings and references that older targets write in their
            // earlier version-gated places are all collected here in one trailing block.
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf21)
            {
                writer.WriteString(header.MenuFileName);
                writer.WriteString(header.DimensionStyleOverrides.PostFix);
                writer.WriteString(header.DimensionStyleOverrides.AlternateDimensioningSuffix);
                // The AltMzs and Mzs strings exist only above Dxf21, so a Dxf21 target goes
                // straight from the alternate suffix to the hyperlink base.
                if ((short)header.AcadVersion > (short)DxfVersion.Dxf21)
                {
                    // Not in 2007, after 2007.
                    writer.WriteString(header.DimensionStyleOverrides.AltMzs);
                    writer.WriteString(header.DimensionStyleOverrides.Mzs);
                }
                writer.WriteString(model.SummaryInfo.HyperLinkBase);
                writer.WriteString(string.Empty);
                writer.WriteString(header.FingerPrintGuid);
                writer.WriteString(header.VersionGuid);
                writer.WriteString(string.Empty);
                // The soft pointers, with nulls where no object is written, follow the older
                // per-field order. Null entries still occupy their positions.
                writer.WriteSoftPointerReference(header.CurrentLayer);
                writer.WriteSoftPointerReference(header.CurrentTextStyle);
                writer.WriteSoftPointerReference(header.CurrentEntityLineType);
                writer.WriteSoftPointerReference(null);
                writer.WriteSoftPointerReference(header.DimensionStyle);
                writer.WriteSoftPointerReference(header.CurrentMultilineStyle);
                writer.WriteSoftPointerReference(header.PaperSpaceUcs);
                writer.WriteSoftPointerReference(null);
                writer.WriteSoftPointerReference(null);
                writer.WriteSoftPointerReference(header.Ucs);
                writer.WriteSoftPointerReference(null);
                writer.WriteSoftPointerReference(null);
                writer.WriteSoftPointerReference(header.DimensionStyleOverrides.TextStyle);
                writer.WriteSoftPointerReference(header.DimensionStyleOverrides.LeaderArrowBlock);
                writer.WriteSoftPointerReference(header.DimensionStyleOverrides.ArrowBlock);
                writer.WriteSoftPointerReference(header.DimensionStyleOverrides.FirstArrowBlock);
                writer.WriteSoftPointerReference(header.DimensionStyleOverrides.SecondArrowBlock);
                writer.WriteSoftPointerReference(header.DimensionStyleOverrides.DimensionLineLineType);
                writer.WriteSoftPointerReference(header.DimensionStyleOverrides.FirstExtensionLineLineType);
                writer.WriteSoftPointerReference(header.DimensionStyleOverrides.SecondExtensionLineLineType);
                // The control objects follow the same order as the pre-Dxf21 list, without the
                // viewport entity header control.
                writer.WriteHardOwnershipReference(model.BlockControl);
                writer.WriteHardOwnershipReference(model.LayerControl);
                writer.WriteHardOwnershipReference(model.TextStyleControl);
                writer.WriteHardOwnershipReference(model.LineTypeControl);
                writer.WriteHardOwnershipReference(model.ViewControl);
                writer.WriteHardOwnershipReference(model.UcsControl);
                writer.WriteHardOwnershipReference(model.VPortControl);
                writer.WriteHardOwnershipReference(model.AppIdControl);
                writer.WriteHardOwnershipReference(model.DimensionStyleControl);
                writer.WriteSoftPointerReference(model.GroupDictionary);
                writer.WriteSoftPointerReference(model.MultilineStyleDictionary);
                writer.WriteHardOwnershipReference(model.DictionaryRoot);
                writer.WriteSoftPointerReference(model.LayoutDictionary);
                writer.WriteSoftPointerReference(model.PlotSettingsDictionary);
                writer.WriteSoftPointerReference(model.PlotStyleDictionary);
                writer.WriteSoftPointerReference(model.MaterialDictionary);
                writer.WriteSoftPointerReference(model.ColorDictionary);
                writer.WriteSoftPointerReference(model.VisualStyleDictionary);
                // Only targets above Dxf24 get an extra null reference before the optional plot
                // style reference.
                if ((short)header.AcadVersion > (short)DxfVersion.Dxf24)
                    // Unknown (null) handle.
                    writer.WriteSoftPointerReference(null);
                if (header.CurrentEntityPlotStyleType == PlotStyleType.ByObjectId)
                    writer.WriteSoftPointerReference(header.CurrentEntityPlotStyle);
                // The anonymous block lookup mirrors the pre-Dxf21 branch. A missing block writes
                // a null reference instead of skipping the field.
                DxfBlock modelSpacePaperBlock;
                if (model.AnonymousBlocks.TryGetValue(StringLookup.GetString(78324), out modelSpacePaperBlock))
                    writer.WriteSoftPointerReference(modelSpacePaperBlock);
                else
                    writer.WriteSoftPointerReference(null);
                writer.WriteSoftPointerReference(model.ModelLayout.OwnerBlock);
                writer.WriteSoftPointerReference(model.ByLayerLineType);
                writer.WriteSoftPointerReference(model.ByBlockLineType);
                writer.WriteSoftPointerReference(model.ContinuousLineType);
                // Three trailing null references end the Dxf21 handle block.
                writer.WriteSoftPointerReference(null);
                writer.WriteSoftPointerReference(null);
                writer.WriteSoftPointerReference(null);
            }

            // For Dxf14 and later these values go to the container's MainWriter rather than
            // through writer itself: four shorts of -1, plus two zero longs and a false bit for
            // Dxf18 and later.
            if ((short)header.AcadVersion >= (short)DxfVersion.Dxf14)
            {
                DwgBitWriter mainWriter = writer.MainWriter;
                mainWriter.WriteBitShort(-1);
                mainWriter.WriteBitShort(-1);
                mainWriter.WriteBitShort(-1);
                mainWriter.WriteBitShort(-1);
                if ((short)header.AcadVersion >= (short)DxfVersion.Dxf18)
                {
                    mainWriter.WriteBitLong(0);
                    mainWriter.WriteBitLong(0);
                    mainWriter.WriteBit(false);
                }
            }

            // Flush must run before WriteHeader reads memoryStream.Length. Without it, pending
            // bits would be missing from both the size and the copied data.
            writer.Flush();
        }

        /// <summary>
        /// The sentinel before the header section.
        /// </summary>
        private static readonly byte[] StartSentinel = new byte[]
      {
        207,
        123,
        31,
        35,
        253,
        222,
        56,
        169,
        95,
        124,
        104,
        184,
        78,
        109,
        51,
        95
      };

        /// <summary>
        /// The sentinel after the header section.
        /// </summary>
        private static readonly byte[] EndSentinel = new byte[]
      {
        48,
        132,
        224,
        220,
        2,
        33,
        199,
        86,
        160,
        131,
        151,
        71,
        177,
        146,
        204,
        160
      };

        /// <summary>
        /// The dxf model.
        /// </summary>
        private DxfModel model;

        /// <summary>
        /// The dxf header.
        /// </summary>
        private DxfHeader header;

        /// <summary>
        /// The stream containing the dwg data to write.
        /// </summary>
        private Stream stream;

        /// <summary>
        /// A memory stream to which the code writes. It is put as a whole after the prolog after ending.
        /// </summary>
        private MemoryStream memoryStream;

        /// <summary>
        /// A bit stream writer on top of the memory stream.
        /// </summary>
        private DwgBitWriter writer;

        #endregion
    }
}

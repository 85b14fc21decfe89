/*
 * Copies header variables that have already been read from a DXF file into the in-memory drawing,
 * one small method per variable. Every setter in HeaderFieldSetters has the same (DxfHeader,
 * DxfReaderBase, object) shape, so a caller can hold any of them behind one delegate type and pick
 * one per variable. The value arrives boxed, and each setter unboxes it to one exact type, so the
 * caller must box the type that setter expects. The targets are the header's own fields, its
 * DimensionStyleOverrides, properties on the reader, and reader.Model.SummaryInfo.
 * VisualStyleContext pairs a view with two reference callbacks so a referenced visual style can be
 * attached to that view.
 */
using System;
using QUAVIRA.Cad.IO.Dwg;
using System.Collections.Generic;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.IO;

public partial class DxfReader : IDisposable
{
    private sealed partial class HeaderFieldSetters
    {
        /// <summary>
        /// Writes a name to the reader rather than to the header. Nothing in this method looks the
        /// name up in a table. The same applies to the other StoreAuxText setters, which each fill
        /// their own reader property.
        /// </summary>
        internal void StoreAuxText01(DxfHeader header, DxfReaderBase reader, object value)
        {
            reader.LeaderArrowBlockName = (string)value;
        }

        /// <summary>
        /// Goes to DimensionStyleOverrides, not to a top-level header field. Unboxing with (double)
        /// needs a boxed double exactly: a boxed float or int throws InvalidCastException instead
        /// of converting.
        /// </summary>
        internal void SetDimLinearScaleFactor(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.LinearScaleFactor = (double)value;
        }

        /// <summary>
        /// Converts a boxed short to a flag through ShortToBool. The exact mapping from short to
        /// bool is defined in ShortToBool, so every setter that calls it follows the same rule.
        /// </summary>
        internal void SetDimLimitsGeneration(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.LimitsGeneration = ShortToBool((short)value);
        }

        internal void StoreAuxText02(DxfHeader header, DxfReaderBase reader, object value)
        {
            reader.DimensionLineLineTypeName = (string)value;
        }

        internal void StoreAuxText03(DxfHeader header, DxfReaderBase reader, object value)
        {
            reader.FirstExtensionLineLineTypeName = (string)value;
        }

        internal void StoreAuxText04(DxfHeader header, DxfReaderBase reader, object value)
        {
            reader.SecondExtensionLineLineTypeName = (string)value;
        }

        /// <summary>
        /// Unboxes a short and converts it to the enum without a range check. A short that matches
        /// no declared member still becomes an enum value with that number and is stored unchanged.
        /// </summary>
        internal void SetDimLinearUnitFormat(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.LinearUnitFormat = (LinearUnitFormat)(short)value;
        }

        /// <summary>
        /// Stores the lineweight as a raw short with no conversion to a named weight.
        /// SetDimExtensionLineWeight below does the same for extension lines.
        /// </summary>
        internal void SetDimLineWeight(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.DimensionLineWeight = (short)value;
        }

        internal void SetDimExtensionLineWeight(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.ExtensionLineWeight = (short)value;
        }

        /// <summary>
        /// Stores the string as given. A null in the box is allowed by the cast and is stored as
        /// null.
        /// </summary>
        internal void SetDimPostFix(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.PostFix = (string)value;
        }

        internal void SetDimRounding(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.Rounding = (double)value;
        }

        /// <summary>
        /// Like the other flag setters, this one needs a boxed short. A boxed bool or byte would
        /// throw on the unbox.
        /// </summary>
        internal void SetDimSeparateArrowBlocks(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.SeparateArrowBlocks = ShortToBool((short)value);
        }

        internal void SetDimScaleFactor(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.ScaleFactor = (double)value;
        }

        internal void SetDimSuppressFirstDimLine(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.SuppressFirstDimensionLine = ShortToBool((short)value);
        }

        internal void SetDimSuppressSecondDimLine(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.SuppressSecondDimensionLine = ShortToBool((short)value);
        }

        internal void SetDimSuppressFirstExtLine(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.SuppressFirstExtensionLine = ShortToBool((short)value);
        }

        internal void SetDimSuppressSecondExtLine(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.SuppressSecondExtensionLine = ShortToBool((short)value);
        }

        /// <summary>
        /// Unlike its neighbours, this setter writes to the header itself and not to
        /// DimensionStyleOverrides, although it sits among the dimension setters.
        /// </summary>
        internal void SetUpdateDimsWhileDragging(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.UpdateDimensionsWhileDragging = ShortToBool((short)value);
        }

        internal void SetDimSuppressOutsideExtensions(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.SuppressOutsideExtensions = ShortToBool((short)value);
        }

        /// <summary>
        /// Keeps the dimension style's name on the reader instead of assigning a style object to
        /// the header.
        /// </summary>
        internal void StoreAuxText05(DxfHeader header, DxfReaderBase reader, object value)
        {
            reader.DimensionStyleName = (string)value;
        }

        /// <summary>
        /// Unboxes a short, narrows it to byte, and then converts to the enum. In an unchecked
        /// context the narrowing keeps only the low 8 bits. For example, 1 stays 1, 256 becomes 0,
        /// and -1 becomes 255, which may not match any declared member.
        /// </summary>
        internal void SetDimTextVerticalAlignment(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.TextVerticalAlignment = (DimensionTextVerticalAlignment)(byte)(short)value;
        }

        internal void SetDimToleranceDecimalPlaces(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.ToleranceDecimalPlaces = (short)value;
        }

        internal void SetDimToleranceScaleFactor(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.ToleranceScaleFactor = (double)value;
        }

        internal void SetDimTextBackgroundFillMode(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.TextBackgroundFillMode = (DimensionTextBackgroundFillMode)(short)value;
        }

        /// <summary>
        /// Reads the colour as a short colour index and builds the Color through
        /// Color.CreateFromColorIndex, not from RGB components.
        /// </summary>
        internal void SetDimTextBackgroundColor(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.TextBackgroundColor = Color.CreateFromColorIndex((short)value);
        }

        internal void SetDimTextInsideHorizontal(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.TextInsideHorizontal = ShortToBool((short)value);
        }

        internal void SetDimTextInsideExtensions(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.TextInsideExtensions = ShortToBool((short)value);
        }

        /// <summary>
        /// Stored as given, with no sign change. MinusTolerance and PlusTolerance are separate
        /// fields filled by separate calls.
        /// </summary>
        internal void SetDimMinusTolerance(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.MinusTolerance = (double)value;
        }

        internal void SetDimTextMovement(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.TextMovement = (TextMovement)(short)value;
        }

        internal void SetDimTextOutsideExtensions(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.TextOutsideExtensions = ShortToBool((short)value);
        }

        internal void SetDimTextOutsideHorizontal(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.TextOutsideHorizontal = ShortToBool((short)value);
        }

        internal void SetDimGenerateTolerances(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.GenerateTolerances = ShortToBool((short)value);
        }

        /// <summary>
        /// Follows the same short-to-byte-to-enum path as SetDimTextVerticalAlignment, so only the
        /// low 8 bits of the short reach the enum.
        /// </summary>
        internal void SetDimToleranceAlignment(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.ToleranceAlignment = (ToleranceAlignment)(byte)(short)value;
        }

        internal void SetDimPlusTolerance(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.PlusTolerance = (double)value;
        }

        internal void SetDimTickSize(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.TickSize = (double)value;
        }

        internal void SetDimTextVerticalPosition(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.TextVerticalPosition = (double)value;
        }

        /// <summary>
        /// Keeps a text style name on the reader. StoreAuxText10 below writes a different reader
        /// property, CurrentTextStyleName.
        /// </summary>
        internal void StoreAuxText06(DxfHeader header, DxfReaderBase reader, object value)
        {
            reader.TextStyleName = (string)value;
        }

        internal void SetDimTextHeight(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.TextHeight = (double)value;
        }

        /// <summary>
        /// Goes through byte like the other ZeroHandling setter, so a short of 257 becomes 1 in an
        /// unchecked context.
        /// </summary>
        internal void SetDimToleranceZeroHandling(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.ToleranceZeroHandling = (ZeroHandling)(byte)(short)value;
        }

        /// <summary>
        /// Writes the same LinearUnitFormat override as SetDimLinearUnitFormat. If both are called
        /// for one header, the later call wins.
        /// </summary>
        internal void SetDimUnitFormatFromShort(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.LinearUnitFormat = (LinearUnitFormat)(short)value;
        }

        /// <summary>
        /// Goes through byte before converting to the enum, like the other narrowed dimension
        /// enums.
        /// </summary>
        internal void SetDimCursorUpdate(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.CursorUpdate = (CursorUpdate)(byte)(short)value;
        }

        internal void SetDimZeroHandling(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DimensionStyleOverrides.ZeroHandling = (ZeroHandling)(byte)(short)value;
        }

        /// <summary>
        /// Expects a boxed byte rather than a short and converts it with ByteToBool. A boxed short
        /// here would throw InvalidCastException.
        /// </summary>
        internal void SetLightGlyphDisplay(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.LightGlyphDisplay = ByteToBool((byte)value);
        }

        internal void SetDisplaySilhouetteCurves(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DisplaySilhouetteCurves = ShortToBool((short)value);
        }

        /// <summary>
        /// Fills a header text slot directly. This differs from the StoreAuxText setters, which
        /// write to the reader.
        /// </summary>
        internal void StoreHeaderText01(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.HeaderText01 = (string)value;
        }

        internal void SetElevation(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.Elevation = (double)value;
        }

        /// <summary>
        /// Unboxes a byte, not a short, before converting to the enum, so the caller must box this
        /// variable as byte.
        /// </summary>
        internal void SetEndCaps(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.EndCaps = (EndCaps)(byte)value;
        }

        /// <summary>
        /// The value is a list of group values for one composite variable, which ReadPoint3D turns
        /// into a point. The list must be a List&lt;GroupValue&gt; exactly, or the cast throws.
        /// </summary>
        internal void SetExtMax(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.ExtMax = ReadPoint3D((List<GroupValue>)value);
        }

        internal void SetExtMin(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.ExtMin = ReadPoint3D((List<GroupValue>)value);
        }

        /// <summary>
        /// Expects a boxed bool. A short 0 or 1 would not be accepted by this cast.
        /// </summary>
        internal void SetExtendedNames(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.ExtendedNames = (bool)value;
        }

        internal void SetFacetResolution(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.FacetResolution = (double)value;
        }

        internal void SetFilletRadius(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.FilletRadius = (double)value;
        }

        /// <summary>
        /// Like the other flag setters, this one needs a boxed short.
        /// </summary>
        internal void SetFillMode(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.FillMode = ShortToBool((short)value);
        }

        internal void SetFingerPrintGuid(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.FingerPrintGuid = (string)value;
        }

        /// <summary>
        /// Stored as the raw byte, so the range is 0 to 255 with no further check.
        /// </summary>
        internal void SetHaloGapPercentage(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.HaloGapPercentage = (byte)value;
        }

        internal void SetHandling(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.Handling = ShortToBool((short)value);
        }

        internal void StoreHeaderText02(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.HeaderText02 = (string)value;
        }

        /// <summary>
        /// Writes into reader.Model.SummaryInfo, so Model and its SummaryInfo must already exist
        /// when this runs. The other SetSummary setters have the same precondition.
        /// </summary>
        internal void SetSummaryHyperLinkBase(DxfHeader header, DxfReaderBase reader, object value)
        {
            reader.Model.SummaryInfo.HyperLinkBase = (string)value;
        }

        /// <summary>
        /// Unboxes a byte and reads it as flags. Combined bits are kept as they are, for example 3
        /// as the union of bits 1 and 2.
        /// </summary>
        internal void SetIndexCreationFlags(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.IndexCreationFlags = (IndexCreationFlags)(byte)value;
        }

        /// <summary>
        /// Uses ReadPoint3D on the list of group values, as the extents setters do.
        /// </summary>
        internal void SetInsertionBase(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.InsertionBase = ReadPoint3D((List<GroupValue>)value);
        }

        internal void SetInsUnits(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.InsUnits = (DrawingUnits)(short)value;
        }

        /// <summary>
        /// Uses the same colour-index path as the other colour setters.
        /// </summary>
        internal void SetInterfereColor(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.InterfereColor = Color.CreateFromColorIndex((short)value);
        }

        /// <summary>
        /// Keeps a 64-bit handle on the reader as a raw number. The box must hold a ulong; a boxed
        /// long would throw.
        /// </summary>
        internal void StoreAuxFlagsOne(DxfHeader header, DxfReaderBase reader, object value)
        {
            reader.InterfereObjectStyleHandle = (ulong)value;
        }

        /// <summary>
        /// Writes a second handle to a separate reader property. Its value is independent of the
        /// one stored by StoreAuxFlagsOne.
        /// </summary>
        internal void StoreAuxFlagsTwo(DxfHeader header, DxfReaderBase reader, object value)
        {
            reader.InterfereObjectStyleHandleAlt = (ulong)value;
        }

        internal void SetIntersectionColor(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.IntersectionColor = Color.CreateFromColorIndex((short)value);
        }

        /// <summary>
        /// Expects a boxed byte, converted with ByteToBool like SetLightGlyphDisplay.
        /// </summary>
        internal void SetIntersectionDisplay(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.IntersectionDisplay = ByteToBool((byte)value);
        }

        internal void SetSurfaceIsolineCount(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.SurfaceIsolineCount = (short)value;
        }

        internal void SetJoinStyle(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.JoinStyle = (JoinStyle)(byte)value;
        }

        internal void SetSummaryKeywords(DxfHeader header, DxfReaderBase reader, object value)
        {
            reader.Model.SummaryInfo.Keywords = (string)value;
        }

        internal void SetSummaryLastSavedBy(DxfHeader header, DxfReaderBase reader, object value)
        {
            reader.Model.SummaryInfo.LastSavedBy = (string)value;
        }

        /// <summary>
        /// Sets the header flag and, when it is true, also raises LayoutOptions.LimitsChecking on
        /// the reader.
        /// </summary>
        internal void SetLimitCheckingOn(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.LimitCheckingOn = ShortToBool((short)value);
            // The result is read back from the header just set, so ShortToBool alone decides
            // whether the layout bit is raised.
            if (header.LimitCheckingOn)
            {
                // Only ORs the bit in. A false value leaves any LimitsChecking bit already set on
                // the reader, so the bit is never cleared here.
                reader.LayoutOptions |= LayoutOptions.LimitsChecking;
            }
        }

        /// <summary>
        /// Limits are two-dimensional, so this uses ParsePoint2D rather than ReadPoint3D.
        /// </summary>
        internal void SetLimitsMax(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.LimitsMax = ParsePoint2D((List<GroupValue>)value);
        }

        internal void SetLimitsMin(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.LimitsMin = ParsePoint2D((List<GroupValue>)value);
        }

        internal void SetLineTypeScale(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.LineTypeScale = (double)value;
        }

        /// <summary>
        /// Fills the header's own LinearUnitFormat. This is a separate field from the dimension
        /// override set by SetDimLinearUnitFormat.
        /// </summary>
        internal void SetLinearUnitFormat(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.LinearUnitFormat = (LinearUnitFormat)(short)value;
        }

        internal void SetLinearUnitPrecision(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.LinearUnitPrecision = (short)value;
        }

        /// <summary>
        /// Expects a boxed bool, unlike most flags in this class, which arrive as shorts.
        /// </summary>
        internal void SetDisplayLineWeight(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.DisplayLineWeight = (bool)value;
        }

        internal void SetMaxViewportCount(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.MaxViewportCount = (short)value;
        }

        internal void SetMeasurementUnits(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.MeasurementUnits = (MeasurementUnits)(short)value;
        }

        internal void SetMenuFileName(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.MenuFileName = (string)value;
        }

        internal void SetMirrorText(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.MirrorText = ShortToBool((short)value);
        }

        internal void SetObscuredColor(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.ObscuredColor = Color.CreateFromColorIndex((short)value);
        }

        /// <summary>
        /// Unboxes a byte, not a short, for this SimpleLineType.
        /// SetExternalReferenceClippingBoundaryType uses the same enum.
        /// </summary>
        internal void SetObscuredLineType(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.ObscuredLineType = (SimpleLineType)(byte)value;
        }

        internal void SetOrthoMode(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.OrthoMode = ShortToBool((short)value);
        }

        /// <summary>
        /// Goes short to ushort to keep all 16 bits of the snap flags. For example, the short
        /// -32768 becomes 0x8000, so the top flag bit is not lost to sign.
        /// </summary>
        internal void SetObjectSnapMode(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.ObjectSnapMode = (ObjectSnapMode)(ushort)(short)value;
        }

        internal void SetPointDisplayMode(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PointDisplayMode = (PointDisplayMode)(short)value;
        }

        internal void SetPointDisplaySize(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PointDisplaySize = (double)value;
        }

        internal void SetPaperSpaceElevation(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PaperSpaceElevation = (double)value;
        }

        /// <summary>
        /// Paper-space extents use the same point parsing as the model-space ExtMax and ExtMin, but
        /// are stored in separate fields.
        /// </summary>
        internal void SetPaperSpaceExtMax(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PaperSpaceExtMax = ReadPoint3D((List<GroupValue>)value);
        }

        internal void SetPaperSpaceExtMin(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PaperSpaceExtMin = ReadPoint3D((List<GroupValue>)value);
        }

        internal void SetPaperSpaceInsertionBase(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PaperSpaceInsertionBase = ReadPoint3D((List<GroupValue>)value);
        }

        internal void SetPaperSpaceLimitsChecking(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PaperSpaceLimitsChecking = ShortToBool((short)value);
        }

        /// <summary>
        /// Paper-space limits are two-dimensional, the same as the model-space limits.
        /// </summary>
        internal void SetPaperSpaceLimitsMax(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PaperSpaceLimitsMax = ParsePoint2D((List<GroupValue>)value);
        }

        internal void SetPaperSpaceLimitsMin(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PaperSpaceLimitsMin = ParsePoint2D((List<GroupValue>)value);
        }

        internal void SetPolylineLineTypeGeneration(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PolylineLineTypeGeneration = (PolylineLineTypeGeneration)(short)value;
        }

        internal void SetPolylineWidthDefault(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PolylineWidthDefault = (double)value;
        }

        internal void SetProjectName(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.ProjectName = (string)value;
        }

        internal void SetProxyGraphics(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.ProxyGraphics = ShortToBool((short)value);
        }

        /// <summary>
        /// Stores the enum and, only for the Viewport value, also raises
        /// LayoutOptions.PaperSpaceLinetypeScaling on the reader.
        /// </summary>
        internal void SetPaperSpaceLineTypeScaling(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PaperSpaceLineTypeScaling = (PaperSpaceLineTypeScaling)(short)value;
            // The comparison uses the value just stored. Any other enum value, including
            // undeclared numbers, skips the bit.
            if (header.PaperSpaceLineTypeScaling == PaperSpaceLineTypeScaling.Viewport)
            {
                // Only ORs the bit in, so a non-Viewport value leaves a bit already set on the
                // reader in place.
                reader.LayoutOptions |= LayoutOptions.PaperSpaceLinetypeScaling;
            }
        }

        /// <summary>
        /// Maps a boxed bool onto two modes: true gives ColorDependent and false gives Named. The
        /// box must hold a bool, or the cast throws.
        /// </summary>
        internal void SetPlotStyleMode(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PlotStyleMode = (bool)value ? PlotStyleMode.ColorDependent : PlotStyleMode.Named;
        }

        internal void SetViewportDefaultViewScaleFactor(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.ViewportDefaultViewScaleFactor = (double)value;
        }

        /// <summary>
        /// Keeps the paper-space UCS base name on the reader, separately from the name stored by
        /// StoreAuxText08.
        /// </summary>
        internal void StoreAuxText07(DxfHeader header, DxfReaderBase reader, object value)
        {
            reader.PaperSpaceUcsBaseName = (string)value;
        }

        internal void StoreAuxText08(DxfHeader header, DxfReaderBase reader, object value)
        {
            reader.PaperSpaceUcsName = (string)value;
        }

        /// <summary>
        /// The UCS origin is parsed as a point. The orthographic origins below are parsed as
        /// vectors with ReadVector3D, so the two kinds of field get different types.
        /// </summary>
        internal void SetPaperSpaceUcsOrigin(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PaperSpaceUcs.Origin = ReadPoint3D((List<GroupValue>)value);
        }

        /// <summary>
        /// Each of the six orthographic origins (back, bottom, front, left, right, top) has its own
        /// setter writing one field of PaperSpaceUcs.
        /// </summary>
        internal void SetPaperSpaceUcsBackDOrigin(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PaperSpaceUcs.OrthographicBackDOrigin = ReadVector3D((List<GroupValue>)value);
        }

        internal void SetPaperSpaceUcsBottomDOrigin(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PaperSpaceUcs.OrthographicBottomDOrigin = ReadVector3D((List<GroupValue>)value);
        }

        internal void SetPaperSpaceUcsFrontDOrigin(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PaperSpaceUcs.OrthographicFrontDOrigin = ReadVector3D((List<GroupValue>)value);
        }

        internal void SetPaperSpaceUcsLeftDOrigin(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PaperSpaceUcs.OrthographicLeftDOrigin = ReadVector3D((List<GroupValue>)value);
        }

        internal void SetPaperSpaceUcsRightDOrigin(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PaperSpaceUcs.OrthographicRightDOrigin = ReadVector3D((List<GroupValue>)value);
        }

        internal void SetPaperSpaceUcsTopDOrigin(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PaperSpaceUcs.OrthographicTopDOrigin = ReadVector3D((List<GroupValue>)value);
        }

        /// <summary>
        /// Keeps the orthographic paper-space UCS name on the reader, not inside PaperSpaceUcs.
        /// </summary>
        internal void StoreAuxText09(DxfHeader header, DxfReaderBase reader, object value)
        {
            reader.OrthographicPaperSpaceUcsName = (string)value;
        }

        /// <summary>
        /// Goes short to ushort before the enum, keeping all 16 bits. For example, -1 becomes
        /// 65535.
        /// </summary>
        internal void SetPaperSpaceUcsViewType(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PaperSpaceUcs.OrthographicViewType = (OrthographicType)(ushort)(short)value;
        }

        /// <summary>
        /// The UCS axes are parsed as vectors. This method does not normalize them or check that
        /// they are orthogonal.
        /// </summary>
        internal void SetPaperSpaceUcsXAxis(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PaperSpaceUcs.XAxis = ReadVector3D((List<GroupValue>)value);
        }

        internal void SetPaperSpaceUcsYAxis(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.PaperSpaceUcs.YAxis = ReadVector3D((List<GroupValue>)value);
        }

        internal void SetQuickTextMode(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.QuickTextMode = ShortToBool((short)value);
        }

        internal void SetRegenerationMode(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.RegenerationMode = ShortToBool((short)value);
        }

        /// <summary>
        /// Expects a boxed long. A boxed int or short would throw InvalidCastException instead of
        /// widening.
        /// </summary>
        internal void SetRequiredVersions(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.RequiredVersions = (long)value;
        }

        /// <summary>
        /// Stores the revision number as a string in SummaryInfo, not as a number.
        /// </summary>
        internal void SetSummaryRevisionNumber(DxfHeader header, DxfReaderBase reader, object value)
        {
            reader.Model.SummaryInfo.RevisionNumber = (string)value;
        }

        internal void SetShadeEdge(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.ShadeEdge = (ShadeEdge)(short)value;
        }

        /// <summary>
        /// Stored as a raw short, with no check that it lies between 0 and 100.
        /// </summary>
        internal void SetShadeDiffuseToAmbientPercentage(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.ShadeDiffuseToAmbientPercentage = (short)value;
        }

        internal void SetShadowPlaneLocation(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.ShadowPlaneLocation = (double)value;
        }

        internal void SetSketchIncrement(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.SketchIncrement = (double)value;
        }

        internal void SetSketchPolylines(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.SketchPolylines = ShortToBool((short)value);
        }

        /// <summary>
        /// Unboxes a byte and reads it as sort flags. The enum type here is ObjectSortingFlags even
        /// though the field is named EntitySortingFlags.
        /// </summary>
        internal void SetEntitySortingFlags(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.EntitySortingFlags = (ObjectSortingFlags)(byte)value;
        }

        internal void SetShowSplineControlPoints(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.ShowSplineControlPoints = ShortToBool((short)value);
        }

        internal void SetNumberOfSplineSegments(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.NumberOfSplineSegments = (short)value;
        }

        internal void SetSplineType(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.SplineType = (SplineType)(short)value;
        }

        /// <summary>
        /// Converts degrees to radians before storing. For example, 90 becomes 90 × π/180 ≈ 1.5708,
        /// and 45 becomes about 0.7854.
        /// </summary>
        internal void SetSnapAngle(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.SnapAngle = (System.Math.PI / 180) * (double)value;
        }

        /// <summary>
        /// Snap base is a 2D point, the same as the limits.
        /// </summary>
        internal void SetSnapBase(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.SnapBase = ParsePoint2D((List<GroupValue>)value);
        }

        internal void SetSnapType(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.SnapType = (SnapType)(short)value;
        }

        internal void SetSnapMode(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.SnapMode = ShortToBool((short)value);
        }

        internal void SetSnapStyle(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.SnapStyle = (SnapStyle)(short)value;
        }

        /// <summary>
        /// Snap spacing is parsed as a 2D vector with ParseVector2D, not as a point.
        /// </summary>
        internal void SetSnapSpacing(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.SnapSpacing = ParseVector2D((List<GroupValue>)value);
        }

        internal void SetSummarySubject(DxfHeader header, DxfReaderBase reader, object value)
        {
            reader.Model.SummaryInfo.Subject = (string)value;
        }

        internal void SetSurfaceMeshTabulationCount1(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.SurfaceMeshTabulationCount1 = (short)value;
        }

        internal void SetSurfaceMeshTabulationCount2(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.SurfaceMeshTabulationCount2 = (short)value;
        }

        /// <summary>
        /// Stored as a raw short, not converted to an enum, unlike SetSplineType above.
        /// </summary>
        internal void SetSurfaceType(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.SurfaceType = (short)value;
        }

        internal void SetSurfaceDensityU(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.SurfaceDensityU = (short)value;
        }

        internal void SetSurfaceDensityV(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.SurfaceDensityV = (short)value;
        }

        /// <summary>
        /// Converts a double to a DateTime through DateTimeConverter.ToDateTime. The DateTime Kind
        /// is whatever that converter returns.
        /// </summary>
        internal void SetCreateDateTime(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.CreateDateTime = DateTimeConverter.ToDateTime((double)value);
        }

        /// <summary>
        /// Turns the double into a TimeSpan, not a DateTime, and stores it in SummaryInfo.
        /// </summary>
        internal void SetSummaryTotalEditingTime(DxfHeader header, DxfReaderBase reader, object value)
        {
            reader.Model.SummaryInfo.TotalEditingTime = DateTimeConverter.ToTimeSpan((double)value);
        }

        /// <summary>
        /// Uses the same conversion as SetCreateDateTime and does not call SpecifyKind, so the Kind
        /// comes from the converter.
        /// </summary>
        internal void SetCreateUtcDateTime(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.CreateUtcDateTime = DateTimeConverter.ToDateTime((double)value);
        }

        internal void SetUpdateDateTime(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.UpdateDateTime = DateTimeConverter.ToDateTime((double)value);
        }

        internal void SetUserElapsedTimeSpan(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.UserElapsedTimeSpan = DateTimeConverter.ToTimeSpan((double)value);
        }

        /// <summary>
        /// DateTime.SpecifyKind only relabels the result as Utc and leaves the clock value
        /// unchanged. Only this setter and none of the other date setters does so.
        /// </summary>
        internal void SetUpdateUtcDateTime(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.UpdateUtcDateTime = DateTime.SpecifyKind(DateTimeConverter.ToDateTime((double)value), DateTimeKind.Utc);
        }

        internal void SetTextQuality(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.TextQuality = (short)value;
        }

        internal void SetTextHeightDefault(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.TextHeightDefault = (double)value;
        }

        /// <summary>
        /// CurrentTextStyleName is a different reader property from TextStyleName, which
        /// StoreAuxText06 sets.
        /// </summary>
        internal void StoreAuxText10(DxfHeader header, DxfReaderBase reader, object value)
        {
            reader.CurrentTextStyleName = (string)value;
        }

        internal void SetThicknessDefault(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.ThicknessDefault = (double)value;
        }

        internal void SetShowModelSpace(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.ShowModelSpace = ShortToBool((short)value);
        }

        internal void SetSummaryTitle(DxfHeader header, DxfReaderBase reader, object value)
        {
            reader.Model.SummaryInfo.Title = (string)value;
        }

        internal void SetTraceWidthDefault(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.TraceWidthDefault = (double)value;
        }

        /// <summary>
        /// Stored as a raw short, with no range check.
        /// </summary>
        internal void SetSpatialIndexMaxTreeDepth(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.SpatialIndexMaxTreeDepth = (short)value;
        }

        /// <summary>
        /// Model-space UCS names go to reader properties of their own, separate from the
        /// paper-space ones set by StoreAuxText07 and StoreAuxText08.
        /// </summary>
        internal void StoreAuxText11(DxfHeader header, DxfReaderBase reader, object value)
        {
            reader.UcsBaseName = (string)value;
        }

        internal void StoreAuxText12(DxfHeader header, DxfReaderBase reader, object value)
        {
            reader.UcsName = (string)value;
        }

        /// <summary>
        /// Writes into header.Ucs, the model-space counterpart of PaperSpaceUcs. Points and vectors
        /// are parsed the same way as for paper space.
        /// </summary>
        internal void SetUcsOrigin(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.Ucs.Origin = ReadPoint3D((List<GroupValue>)value);
        }

        internal void SetUcsBackDOrigin(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.Ucs.OrthographicBackDOrigin = ReadVector3D((List<GroupValue>)value);
        }

        internal void SetUcsBottomDOrigin(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.Ucs.OrthographicBottomDOrigin = ReadVector3D((List<GroupValue>)value);
        }

        internal void SetUcsFrontDOrigin(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.Ucs.OrthographicFrontDOrigin = ReadVector3D((List<GroupValue>)value);
        }

        internal void SetUcsLeftDOrigin(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.Ucs.OrthographicLeftDOrigin = ReadVector3D((List<GroupValue>)value);
        }

        internal void SetUcsRightDOrigin(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.Ucs.OrthographicRightDOrigin = ReadVector3D((List<GroupValue>)value);
        }

        internal void SetUcsTopDOrigin(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.Ucs.OrthographicTopDOrigin = ReadVector3D((List<GroupValue>)value);
        }

        /// <summary>
        /// Keeps the orthographic model-space UCS name on the reader.
        /// </summary>
        internal void StoreAuxText13(DxfHeader header, DxfReaderBase reader, object value)
        {
            reader.OrthographicUcsName = (string)value;
        }

        /// <summary>
        /// Goes short to ushort before the enum, like the paper-space version, so all 16 bits are
        /// kept.
        /// </summary>
        internal void SetUcsViewType(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.Ucs.OrthographicViewType = (OrthographicType)(ushort)(short)value;
        }

        internal void SetUcsXAxis(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.Ucs.XAxis = ReadVector3D((List<GroupValue>)value);
        }

        internal void SetUcsYAxis(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.Ucs.YAxis = ReadVector3D((List<GroupValue>)value);
        }

        internal void SetUnitMode(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.UnitMode = (short)value;
        }

        /// <summary>
        /// The five user shorts and five user doubles are plain slots. Each setter fills one
        /// numbered field and leaves the others alone.
        /// </summary>
        internal void SetUserShort1(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.UserShort1 = (short)value;
        }

        internal void SetUserShort2(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.UserShort2 = (short)value;
        }

        internal void SetUserShort3(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.UserShort3 = (short)value;
        }

        internal void SetUserShort4(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.UserShort4 = (short)value;
        }

        internal void SetUserShort5(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.UserShort5 = (short)value;
        }

        internal void SetUserDouble1(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.UserDouble1 = (double)value;
        }

        internal void SetUserDouble2(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.UserDouble2 = (double)value;
        }

        internal void SetUserDouble3(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.UserDouble3 = (double)value;
        }

        internal void SetUserDouble4(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.UserDouble4 = (double)value;
        }

        internal void SetUserDouble5(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.UserDouble5 = (double)value;
        }

        /// <summary>
        /// Despite the name, this stores only a flag through ShortToBool and does not touch
        /// UserElapsedTimeSpan.
        /// </summary>
        internal void SetUserTimer(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.UserTimer = ShortToBool((short)value);
        }

        /// <summary>
        /// Stored as the raw string. It is not parsed into a Guid, so a badly formed value is still
        /// kept.
        /// </summary>
        internal void SetVersionGuid(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.VersionGuid = (string)value;
        }

        internal void SetRetainXRefDependentVisibility(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.RetainXRefDependentVisibilitySettings = ShortToBool((short)value);
        }

        internal void SetWorldView(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.WorldView = ShortToBool((short)value);
        }

        /// <summary>
        /// The value may arrive boxed as a byte or as a bool, and the branches choose how to read
        /// it.
        /// </summary>
        internal void SetExternalReferenceClippingBoundaryType(DxfHeader header, DxfReaderBase reader, object value)
        {
            // When the header says the type is byte-sized, the value is unboxed as byte without
            // checking its boxed type, so it must hold a byte.
            if (header.HasByteClippingBoundaryType)
            {
                header.ExternalReferenceClippingBoundaryType = (SimpleLineType)(byte)value;
            }
            else if (value is byte)
            {
                header.ExternalReferenceClippingBoundaryType = (SimpleLineType)(byte)value;
            }
            else
            {
                // Otherwise the value must be a boxed bool: true maps to Solid and false maps to
                // Off.
                header.ExternalReferenceClippingBoundaryType = ((bool)value ? SimpleLineType.Solid : SimpleLineType.Off);
            }
        }

        /// <summary>
        /// Expects a boxed bool, not a short.
        /// </summary>
        internal void SetXEdit(DxfHeader header, DxfReaderBase reader, object value)
        {
            header.XEdit = (bool)value;
        }
    }

    private sealed partial class VisualStyleContext
    {
        /// <summary>
        /// The view that ApplyVisualStyle writes to. It must be set before ApplyVisualStyle runs,
        /// or that call throws NullReferenceException.
        /// </summary>
        public DxfView View;

        /// <summary>
        /// A callback for a loaded reference. This class only holds it and does not invoke it
        /// itself.
        /// </summary>
        public Action<DxfObjectReference> ReferenceLoaded;

        /// <summary>
        /// A second callback of the same type, kept apart from ReferenceLoaded so a caller can
        /// react to each stage separately.
        /// </summary>
        public Action<DxfObjectReference> ReferenceResolved;

        /// <summary>
        /// Has the Action&lt;DxfObjectReference&gt; shape, so it can be stored in either delegate
        /// field above. It casts reference.Value to DxfVisualStyle: a null Value sets VisualStyle
        /// to null, and a value of any other type throws InvalidCastException.
        /// </summary>
        internal void ApplyVisualStyle(DxfObjectReference reference)
        {
            View.VisualStyle = (DxfVisualStyle)reference.Value;
        }
    }
}

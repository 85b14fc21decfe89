/*
 * Reads DWG object records for table controls, table records (viewport, application id, dimension
 * style, viewport entity header) and several entities (text, attribute, attribute definition,
 * circle, block reference), plus the fields of an OLE frame. Most readers create a model object,
 * wrap it in a builder and register that builder on the shared context before reading fields.
 * Fields are then pulled strictly in stream order from bitReader, stringReader or GeometryReader,
 * with context version flags choosing which fields exist. Handles are either stored on builders or
 * registered through context.AddReferenceResolution with a setter callback. Reads whose result is
 * discarded still consume stream data, so none can be dropped or reordered without misaligning
 * every later field.
 */
using System;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.InventorDrawing;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO.Dwg
{
	internal partial class DwgEntityReader
	{
		/// <summary>
		/// Fills a DxfVPort in stream order; its VPortBuilder keeps the base UCS and UCS handles,
		/// while the visual style and sun handles are bound through setters on vportContext.
		/// </summary>
		private void ReadViewport()
		{
			VPortContext vportContext = new VPortContext();
			vportContext.vPort = new DxfVPort();
			VPortBuilder item = new VPortBuilder(vportContext.vPort);
			context.EntityBuilders.Add(item);
			ReadNonEntityHeader(item);
			vportContext.vPort.Name = stringReader.ReadString();
			ReadTableRecordFlags(vportContext.vPort);
			vportContext.vPort.Height = bitReader.ReadBitDouble();
			// The stream holds a width, which is turned into a ratio with the height just read,
			// e.g. width 20 and height 10 give 2.0; a zero height gives an infinite or NaN ratio
			// because this is double division.
			vportContext.vPort.AspectRatio = bitReader.ReadBitDouble() / vportContext.vPort.Height;
			vportContext.vPort.Center = bitReader.ReadRawPoint2D();
			vportContext.vPort.Target = bitReader.ReadPoint3D();
			vportContext.vPort.Direction = bitReader.ReadVector3D();
			vportContext.vPort.TwistAngle = bitReader.ReadBitDouble();
			vportContext.vPort.LensLength = bitReader.ReadBitDouble();
			vportContext.vPort.FrontClippingPlane = bitReader.ReadBitDouble();
			vportContext.vPort.BackClippingPlane = bitReader.ReadBitDouble();
			vportContext.vPort.PerspectiveMode = bitReader.ReadBit();
			vportContext.vPort.FrontClippingActive = bitReader.ReadBit();
			vportContext.vPort.BackClippingActive = bitReader.ReadBit();
			// The stored bit is inverted, so a 1 in the stream sets ClipFrontNotAtEye to false.
			vportContext.vPort.ClipFrontNotAtEye = !bitReader.ReadBit();
			// The render mode byte exists only from version 15; older streams go straight on to
			// the next fields.
			if (context.IsVersion15OrLater)
			{
				vportContext.vPort.RenderMode = (RenderMode)bitReader.ReadRawByte();
			}
			// Lighting, brightness, contrast and ambient colour exist only from version 21, and
			// they sit between the render mode and the viewport corners.
			if (context.IsVersion21OrLater)
			{
				vportContext.vPort.UseDefaultLighting = bitReader.ReadBit();
				vportContext.vPort.DefaultLightingType = (DefaultLightingType)bitReader.ReadRawByte();
				vportContext.vPort.Brightness = bitReader.ReadBitDouble();
				vportContext.vPort.Contrast = bitReader.ReadBitDouble();
				vportContext.vPort.AmbientColor = GeometryReader.ReadColor();
			}
			vportContext.vPort.BottomLeft = bitReader.ReadRawPoint2D();
			vportContext.vPort.TopRight = bitReader.ReadRawPoint2D();
			vportContext.vPort.FollowUCS = bitReader.ReadBit();
			// The zoom percent goes through SetCircleZoomPercent rather than a plain property
			// assignment.
			vportContext.vPort.SetCircleZoomPercent(bitReader.ReadBitShort());
			// Read and discarded so that DisplayUcs is taken from the correct bit.
			bitReader.ReadBit();
			vportContext.vPort.DisplayUcs = bitReader.ReadBit();
			// A second discarded bit keeps ShowGrid aligned.
			bitReader.ReadBit();
			vportContext.vPort.ShowGrid = bitReader.ReadBit();
			vportContext.vPort.GridSpacing = bitReader.ReadRawVector2D();
			vportContext.vPort.Snap = bitReader.ReadBit();
			// A set bit selects the isometric snap style; a clear bit selects the standard one.
			bool num = bitReader.ReadBit();
			vportContext.vPort.SnapStyle = (num ? SnapStyle.Isometric : SnapStyle.Standard);
			vportContext.vPort.SnapIsoPair = bitReader.ReadBitShort();
			vportContext.vPort.SnapRotationAngle = bitReader.ReadBitDouble();
			vportContext.vPort.SnapBasePoint = bitReader.ReadRawPoint2D();
			vportContext.vPort.SnapSpacing = bitReader.ReadRawVector2D();
			if (context.IsVersion15OrLater)
			{
				// Discarded bit that precedes the per-viewport UCS flag in version 15 and later
				// streams.
				bitReader.ReadBit();
				vportContext.vPort.UcsPerViewport = bitReader.ReadBit();
				vportContext.vPort.Ucs.Origin = bitReader.ReadPoint3D();
				vportContext.vPort.Ucs.XAxis = bitReader.ReadVector3D();
				vportContext.vPort.Ucs.YAxis = bitReader.ReadVector3D();
				vportContext.vPort.Ucs.Elevation = bitReader.ReadBitDouble();
				vportContext.vPort.UcsOrthographicType = (OrthographicType)bitReader.ReadBitShort();
			}
			if (context.IsVersion21OrLater)
			{
				vportContext.vPort.GridFlags = (FontDecorationFlags)bitReader.ReadBitShort();
				vportContext.vPort.MinorGridLinesPerMajorGridLine = bitReader.ReadBitShort();
			}
			// The first handle in the handle section is consumed without being stored.
			ReadHandleReference();
			if (context.IsVersion21OrLater)
			{
				// From version 21 one more handle is skipped before the visual style and sun
				// handles, which are passed to context with the vportContext setter that will
				// receive the resolved object.
				ReadHandleReference();
				context.AddReferenceResolution(ReadHandleReference(), vportContext.SetVisualStyle);
				context.AddReferenceResolution(ReadHandleReference(), vportContext.SetSun);
			}
			if (context.IsVersion15OrLater)
			{
				// UCS handles are kept as raw values on the builder instead of being resolved
				// here.
				item.BaseUcsHandle = ReadHandleReference();
				item.UcsHandle = ReadHandleReference();
			}
		}

		/// <summary>
		/// Reads the application id table control: the builder is assigned to context.AppIdTable
		/// rather than added to EntityBuilders, then a count and that many record handles follow; a
		/// count of zero or less adds no handles.
		/// </summary>
		private void ReadAppIdTable()
		{
			DxfHandledObject dxfHandledObject = new DxfHandledObject();
			model.AppIdTableObject = dxfHandledObject;
			NamedRecordBuilder<DxfAppId> dxfHandlesTableBuilder = new NamedRecordBuilder<DxfAppId>(dxfHandledObject, model.AppIds);
			context.AppIdTable = dxfHandlesTableBuilder;
			ReadNonEntityHeader(dxfHandlesTableBuilder);
			int num = bitReader.ReadBitLong();
			for (int i = 0; i < num; i++)
			{
				dxfHandlesTableBuilder.Handles.Add(ReadHandleReference());
			}
		}

		/// <summary>
		/// Reads one application id record: name and record flags are kept, while one trailing byte
		/// and one handle are consumed and dropped.
		/// </summary>
		private void ReadAppId()
		{
			DxfAppId dxfAppId = new DxfAppId();
			HandledObjectBuilder item = new HandledObjectBuilder(dxfAppId);
			context.EntityBuilders.Add(item);
			ReadNonEntityHeader(item);
			dxfAppId.Name = stringReader.ReadString();
			ReadTableRecordFlags(dxfAppId);
			bitReader.ReadRawByte();
			ReadHandleReference();
		}

		/// <summary>
		/// Same count-then-handles pattern as the application id table, but the builder goes into
		/// EntityBuilders and, from version 15, an extra byte sits between the count and the
		/// handles.
		/// </summary>
		private void ReadDimensionStyleTable()
		{
			DxfHandledObject dxfHandledObject = new DxfHandledObject();
			model.DimensionStyleTableObject = dxfHandledObject;
			NamedRecordBuilder<DxfDimensionStyle> dxfHandlesTableBuilder = new NamedRecordBuilder<DxfDimensionStyle>(dxfHandledObject, model.DimensionStyles);
			context.EntityBuilders.Add(dxfHandlesTableBuilder);
			ReadNonEntityHeader(dxfHandlesTableBuilder);
			int num = bitReader.ReadBitLong();
			if (context.IsVersion15OrLater)
			{
				bitReader.ReadRawByte();
			}
			for (int i = 0; i < num; i++)
			{
				dxfHandlesTableBuilder.Handles.Add(ReadHandleReference());
			}
		}

		/// <summary>
		/// Reads a dimension style in one of two layouts: the version 12 to 14 block stores enums
		/// as raw bytes and arrow blocks as names. The version 15 and later blocks read mostly the
		/// same properties in a different order, using bit shorts, GeometryReader colours and arrow
		/// block handles. The version 21 blocks are interleaved between the version 15 blocks and
		/// must stay exactly where they are.
		/// </summary>
		private void ReadDimensionStyle()
		{
			DxfDimensionStyle dxfDimensionStyle = new DxfDimensionStyle(model);
			DimensionStyleBuilder item = new DimensionStyleBuilder(dxfDimensionStyle);
			context.EntityBuilders.Add(item);
			ReadNonEntityHeader(item);
			dxfDimensionStyle.Name = stringReader.ReadString();
			ReadTableRecordFlags(dxfDimensionStyle);
			if (context.IsVersion12To14)
			{
				dxfDimensionStyle.GenerateTolerances = bitReader.ReadBit();
				dxfDimensionStyle.LimitsGeneration = bitReader.ReadBit();
				dxfDimensionStyle.TextInsideHorizontal = bitReader.ReadBit();
				dxfDimensionStyle.TextOutsideHorizontal = bitReader.ReadBit();
				dxfDimensionStyle.SuppressFirstExtensionLine = bitReader.ReadBit();
				dxfDimensionStyle.SuppressSecondExtensionLine = bitReader.ReadBit();
				dxfDimensionStyle.AlternateUnitDimensioning = bitReader.ReadBit();
				dxfDimensionStyle.TextOutsideExtensions = bitReader.ReadBit();
				dxfDimensionStyle.SeparateArrowBlocks = bitReader.ReadBit();
				dxfDimensionStyle.TextInsideExtensions = bitReader.ReadBit();
				dxfDimensionStyle.SuppressOutsideExtensions = bitReader.ReadBit();
				dxfDimensionStyle.AlternateUnitDecimalPlaces = bitReader.ReadRawByte();
				dxfDimensionStyle.ZeroHandling = (ZeroHandling)bitReader.ReadRawByte();
				dxfDimensionStyle.SuppressFirstDimensionLine = bitReader.ReadBit();
				dxfDimensionStyle.SuppressSecondDimensionLine = bitReader.ReadBit();
				dxfDimensionStyle.ToleranceAlignment = (ToleranceAlignment)bitReader.ReadRawByte();
				dxfDimensionStyle.TextHorizontalAlignment = (DimensionTextHorizontalAlignment)bitReader.ReadRawByte();
				// Discarded byte between horizontal text alignment and cursor update in the older
				// layout.
				bitReader.ReadRawByte();
				dxfDimensionStyle.CursorUpdate = (CursorUpdate)bitReader.ReadRawByte();
				dxfDimensionStyle.ToleranceZeroHandling = (ZeroHandling)bitReader.ReadRawByte();
				dxfDimensionStyle.AlternateUnitZeroHandling = (ZeroHandling)bitReader.ReadRawByte();
				dxfDimensionStyle.AlternateUnitToleranceZeroHandling = (ZeroHandling)bitReader.ReadRawByte();
				dxfDimensionStyle.TextVerticalAlignment = (DimensionTextVerticalAlignment)bitReader.ReadRawByte();
				// Discarded short read just before the angular unit.
				bitReader.ReadBitShort();
				dxfDimensionStyle.AngularUnit = (AngularUnit)bitReader.ReadBitShort();
				dxfDimensionStyle.DecimalPlaces = bitReader.ReadBitShort();
				dxfDimensionStyle.ToleranceDecimalPlaces = bitReader.ReadBitShort();
				dxfDimensionStyle.AlternateUnitFormat = (AlternateUnitFormat)bitReader.ReadBitShort();
				dxfDimensionStyle.AlternateUnitToleranceDecimalPlaces = bitReader.ReadBitShort();
				dxfDimensionStyle.ScaleFactor = bitReader.ReadBitDouble();
				dxfDimensionStyle.ArrowSize = bitReader.ReadBitDouble();
				dxfDimensionStyle.ExtensionLineOffset = bitReader.ReadBitDouble();
				dxfDimensionStyle.DimensionLineIncrement = bitReader.ReadBitDouble();
				dxfDimensionStyle.ExtensionLineExtension = bitReader.ReadBitDouble();
				dxfDimensionStyle.Rounding = bitReader.ReadBitDouble();
				dxfDimensionStyle.DimensionLineExtension = bitReader.ReadBitDouble();
				dxfDimensionStyle.PlusTolerance = bitReader.ReadBitDouble();
				dxfDimensionStyle.MinusTolerance = bitReader.ReadBitDouble();
				dxfDimensionStyle.TextHeight = bitReader.ReadBitDouble();
				dxfDimensionStyle.CenterMarkSize = bitReader.ReadBitDouble();
				dxfDimensionStyle.TickSize = bitReader.ReadBitDouble();
				dxfDimensionStyle.AlternateUnitScaleFactor = bitReader.ReadBitDouble();
				dxfDimensionStyle.LinearScaleFactor = bitReader.ReadBitDouble();
				dxfDimensionStyle.TextVerticalPosition = bitReader.ReadBitDouble();
				dxfDimensionStyle.ToleranceScaleFactor = bitReader.ReadBitDouble();
				dxfDimensionStyle.DimensionLineGap = bitReader.ReadBitDouble();
				dxfDimensionStyle.PostFix = stringReader.ReadString();
				dxfDimensionStyle.AlternateDimensioningSuffix = stringReader.ReadString();
				// In the older layout arrow blocks are known only by name, so the names are stored
				// on the builder; later versions supply arrow block handles at the end of the
				// record.
				item.ArrowBlockName = stringReader.ReadString();
				item.FirstArrowBlockName = stringReader.ReadString();
				item.SecondArrowBlockName = stringReader.ReadString();
				// Older streams read colours with bitReader.ReadColor, while the version 15 layout
				// reads them with GeometryReader.ReadColor.
				dxfDimensionStyle.DimensionLineColor = bitReader.ReadColor();
				dxfDimensionStyle.ExtensionLineColor = bitReader.ReadColor();
				dxfDimensionStyle.TextColor = bitReader.ReadColor();
			}
			if (context.IsVersion15OrLater)
			{
				dxfDimensionStyle.PostFix = stringReader.ReadString();
				dxfDimensionStyle.AlternateDimensioningSuffix = stringReader.ReadString();
				dxfDimensionStyle.ScaleFactor = bitReader.ReadBitDouble();
				dxfDimensionStyle.ArrowSize = bitReader.ReadBitDouble();
				dxfDimensionStyle.ExtensionLineOffset = bitReader.ReadBitDouble();
				dxfDimensionStyle.DimensionLineIncrement = bitReader.ReadBitDouble();
				dxfDimensionStyle.ExtensionLineExtension = bitReader.ReadBitDouble();
				dxfDimensionStyle.Rounding = bitReader.ReadBitDouble();
				dxfDimensionStyle.DimensionLineExtension = bitReader.ReadBitDouble();
				dxfDimensionStyle.PlusTolerance = bitReader.ReadBitDouble();
				dxfDimensionStyle.MinusTolerance = bitReader.ReadBitDouble();
			}
			// These version 21 fields lie between two version 15 groups; moving them would shift
			// every later read.
			if (context.IsVersion21OrLater)
			{
				dxfDimensionStyle.FixedExtensionLineLength = bitReader.ReadBitDouble();
				dxfDimensionStyle.JoggedRadiusDimensionTransverseSegmentAngle = bitReader.ReadBitDouble();
				dxfDimensionStyle.TextBackgroundFillMode = (DimensionTextBackgroundFillMode)bitReader.ReadBitShort();
				dxfDimensionStyle.TextBackgroundColor = GeometryReader.ReadColor();
			}
			if (context.IsVersion15OrLater)
			{
				dxfDimensionStyle.GenerateTolerances = bitReader.ReadBit();
				dxfDimensionStyle.LimitsGeneration = bitReader.ReadBit();
				dxfDimensionStyle.TextInsideHorizontal = bitReader.ReadBit();
				dxfDimensionStyle.TextOutsideHorizontal = bitReader.ReadBit();
				dxfDimensionStyle.SuppressFirstExtensionLine = bitReader.ReadBit();
				dxfDimensionStyle.SuppressSecondExtensionLine = bitReader.ReadBit();
				// In this layout vertical alignment and zero handling are bit shorts, whereas the
				// older layout reads them as raw bytes.
				dxfDimensionStyle.TextVerticalAlignment = (DimensionTextVerticalAlignment)bitReader.ReadBitShort();
				dxfDimensionStyle.ZeroHandling = (ZeroHandling)bitReader.ReadBitShort();
				dxfDimensionStyle.AngularZeroHandling = (ZeroHandling)bitReader.ReadBitShort();
			}
			if (context.IsVersion21OrLater)
			{
				dxfDimensionStyle.ArcLengthSymbolPosition = (ArcLengthSymbolPosition)bitReader.ReadBitShort();
			}
			if (context.IsVersion15OrLater)
			{
				dxfDimensionStyle.TextHeight = bitReader.ReadBitDouble();
				dxfDimensionStyle.CenterMarkSize = bitReader.ReadBitDouble();
				dxfDimensionStyle.TickSize = bitReader.ReadBitDouble();
				dxfDimensionStyle.AlternateUnitScaleFactor = bitReader.ReadBitDouble();
				dxfDimensionStyle.LinearScaleFactor = bitReader.ReadBitDouble();
				dxfDimensionStyle.TextVerticalPosition = bitReader.ReadBitDouble();
				dxfDimensionStyle.ToleranceScaleFactor = bitReader.ReadBitDouble();
				dxfDimensionStyle.DimensionLineGap = bitReader.ReadBitDouble();
				dxfDimensionStyle.AlternateUnitRounding = bitReader.ReadBitDouble();
				dxfDimensionStyle.AlternateUnitDimensioning = bitReader.ReadBit();
				dxfDimensionStyle.AlternateUnitDecimalPlaces = bitReader.ReadBitShort();
				dxfDimensionStyle.TextOutsideExtensions = bitReader.ReadBit();
				dxfDimensionStyle.SeparateArrowBlocks = bitReader.ReadBit();
				dxfDimensionStyle.TextInsideExtensions = bitReader.ReadBit();
				dxfDimensionStyle.SuppressOutsideExtensions = bitReader.ReadBit();
				dxfDimensionStyle.DimensionLineColor = GeometryReader.ReadColor();
				dxfDimensionStyle.ExtensionLineColor = GeometryReader.ReadColor();
				dxfDimensionStyle.TextColor = GeometryReader.ReadColor();
				dxfDimensionStyle.AngularDimensionDecimalPlaces = bitReader.ReadBitShort();
				dxfDimensionStyle.DecimalPlaces = bitReader.ReadBitShort();
				dxfDimensionStyle.ToleranceDecimalPlaces = bitReader.ReadBitShort();
				dxfDimensionStyle.AlternateUnitFormat = (AlternateUnitFormat)bitReader.ReadBitShort();
				dxfDimensionStyle.AlternateUnitToleranceDecimalPlaces = bitReader.ReadBitShort();
				dxfDimensionStyle.AngularUnit = (AngularUnit)bitReader.ReadBitShort();
				dxfDimensionStyle.FractionFormat = (FractionFormat)bitReader.ReadBitShort();
				dxfDimensionStyle.LinearUnitFormat = (LinearUnitFormat)bitReader.ReadBitShort();
				// The separator is stored as a character code and cast directly, so 46 becomes
				// '.'.
				dxfDimensionStyle.DecimalSeparator = (char)bitReader.ReadBitShort();
				dxfDimensionStyle.TextMovement = (TextMovement)bitReader.ReadBitShort();
				dxfDimensionStyle.TextHorizontalAlignment = (DimensionTextHorizontalAlignment)bitReader.ReadBitShort();
				dxfDimensionStyle.SuppressFirstDimensionLine = bitReader.ReadBit();
				dxfDimensionStyle.SuppressSecondDimensionLine = bitReader.ReadBit();
				dxfDimensionStyle.ToleranceAlignment = (ToleranceAlignment)bitReader.ReadBitShort();
				dxfDimensionStyle.ToleranceZeroHandling = (ZeroHandling)bitReader.ReadBitShort();
				dxfDimensionStyle.AlternateUnitZeroHandling = (ZeroHandling)bitReader.ReadBitShort();
				dxfDimensionStyle.AlternateUnitToleranceZeroHandling = (ZeroHandling)bitReader.ReadBitShort();
				// Cursor update remains a raw byte even in this layout, and a bit short follows
				// that is discarded.
				dxfDimensionStyle.CursorUpdate = (CursorUpdate)bitReader.ReadRawByte();
				bitReader.ReadBitShort();
			}
			if (context.IsVersion21OrLater)
			{
				dxfDimensionStyle.IsExtensionLineLengthFixed = bitReader.ReadBit();
			}
			// A strict comparison, unlike IsVersion21OrLater, so these fields appear only in
			// versions after Dxf21; a set bit means right-to-left text.
			if (context.Version > DxfVersion.Dxf21)
			{
				dxfDimensionStyle.TextDirection = (bitReader.ReadBit() ? TextDirection.RightToLeft : TextDirection.LeftToRight);
				dxfDimensionStyle.AltMzf = bitReader.ReadBitDouble();
				dxfDimensionStyle.AltMzs = stringReader.ReadString();
				dxfDimensionStyle.Mzf = bitReader.ReadBitDouble();
				dxfDimensionStyle.Mzs = stringReader.ReadString();
			}
			if (context.IsVersion15OrLater)
			{
				dxfDimensionStyle.DimensionLineWeight = bitReader.ReadBitShort();
				dxfDimensionStyle.ExtensionLineWeight = bitReader.ReadBitShort();
			}
			// A bit and a handle are consumed and dropped before the text style handle.
			bitReader.ReadBit();
			ReadHandleReference();
			item.TextStyleHandle = ReadHandleReference();
			if (context.IsVersion15OrLater)
			{
				// Version 15 and later replace the older arrow block names with four handles read
				// in this fixed order.
				item.LeaderArrowBlockHandle = ReadHandleReference();
				item.ArrowBlockHandle = ReadHandleReference();
				item.FirstArrowBlockHandle = ReadHandleReference();
				item.SecondArrowBlockHandle = ReadHandleReference();
			}
			if (context.IsVersion21OrLater)
			{
				item.DimensionLineLineTypeHandle = ReadHandleReference();
				item.FirstExtensionLineLineTypeHandle = ReadHandleReference();
				item.SecondExtensionLineLineTypeHandle = ReadHandleReference();
			}
		}

		/// <summary>
		/// Reads the viewport entity header table control using the same count-then-handles
		/// pattern, with a ViewportHeaderListBuilder collecting the record handles.
		/// </summary>
		private void ReadViewportTable()
		{
			DxfHandledObject dxfHandledObject = new DxfHandledObject();
			model.ViewportEntityHeaderTableObject = dxfHandledObject;
			ViewportHeaderListBuilder dxfHandlesTableBuilder = new ViewportHeaderListBuilder(dxfHandledObject);
			context.EntityBuilders.Add(dxfHandlesTableBuilder);
			ReadNonEntityHeader(dxfHandlesTableBuilder);
			int num = bitReader.ReadBitLong();
			for (int i = 0; i < num; i++)
			{
				dxfHandlesTableBuilder.Handles.Add(ReadHandleReference());
			}
		}

		/// <summary>
		/// The builder goes into context.ViewportEntries instead of EntityBuilders; of the three
		/// handles read, only the third is kept, as ViewHandle.
		/// </summary>
		private void ReadViewportHeader()
		{
			DxfViewportEntityHeader dxfViewportEntityHeader = new DxfViewportEntityHeader();
			ViewportHeaderBuilder item = new ViewportHeaderBuilder(dxfViewportEntityHeader);
			context.ViewportEntries.Add(item);
			ReadNonEntityHeader(item);
			dxfViewportEntityHeader.Name = stringReader.ReadString();
			ReadTableRecordFlags(dxfViewportEntityHeader);
			dxfViewportEntityHeader.IsEnabled = bitReader.ReadBit();
			ReadHandleReference();
			ReadHandleReference();
			item.ViewHandle = ReadHandleReference();
		}

		/// <summary>
		/// Text reading is split into fields, value and style link so that attributes can reuse the
		/// same three steps, which must run in this order.
		/// </summary>
		private void ReadText()
		{
			TextEntityBuilder builder = new TextEntityBuilder(new DxfText());
			context.EntityBuilders.Add(builder);
			ReadTextFields(builder);
			ReadTextValue(builder);
			ReadEntityLinks(builder);
		}

		/// <summary>
		/// Reads the common entity data and then the text geometry; version 12 to 14 always stores
		/// every field, while version 15 and later uses a flags byte to omit fields left at their
		/// defaults.
		/// </summary>
		private void ReadTextFields(TextEntityBuilder builder)
		{
			ReadEntity(builder);
			DxfText dxfText = (DxfText)builder.Entity;
			if (context.IsVersion12To14)
			{
				// One elevation value serves as the Z coordinate of both alignment points.
				double num = bitReader.ReadBitDouble();
				dxfText.AlignmentPoint1 = (Point3D)bitReader.ReadRawPoint2D() + new Vector3D(0.0, 0.0, num);
				dxfText.AlignmentPoint2 = new Point3D?((Point3D)bitReader.ReadRawPoint2D() + new Vector3D(0.0, 0.0, num));
				dxfText.ZAxis = bitReader.ReadVector3D();
				dxfText.Thickness = bitReader.ReadBitDouble();
				dxfText.ObliqueAngle = bitReader.ReadBitDouble();
				dxfText.Rotation = bitReader.ReadBitDouble();
				dxfText.Height = bitReader.ReadBitDouble();
				dxfText.WidthFactor = bitReader.ReadBitDouble();
				dxfText.Text = stringReader.ReadString();
				dxfText.TextGenerationFlags = (TextGenerationFlags)bitReader.ReadBitShort();
				dxfText.HorizontalAlignment = (TextHorizontalAlignment)bitReader.ReadBitShort();
				dxfText.VerticalAlignment = (TextVerticalAlignment)bitReader.ReadBitShort();
			}
			if (context.IsVersion15OrLater)
			{
				// Each set bit marks a field that is absent: 1 elevation, 2 second alignment
				// point, 4 oblique angle, 8 rotation, 0x10 width factor, 0x20 generation flags,
				// 0x40 horizontal and 0x80 vertical alignment. For example 0x03 leaves Z at 0.0
				// and does not assign AlignmentPoint2.
				byte dataFlags = bitReader.ReadRawByte();
				double num = 0.0;
				if ((dataFlags & 1) == 0)
				{
					num = bitReader.ReadRawDouble();
				}
				dxfText.AlignmentPoint1 = (Point3D)bitReader.ReadRawPoint2D() + new Vector3D(0.0, 0.0, num);
				if ((dataFlags & 2) == 0)
				{
					// Coordinates of the second point use the first point's X and Y as defaults
					// for ReadDoubleWithDefault, and the Z value copies the elevation.
					double x = bitReader.ReadDoubleWithDefault(dxfText.AlignmentPoint1.X);
					double y = bitReader.ReadDoubleWithDefault(dxfText.AlignmentPoint1.Y);
					dxfText.AlignmentPoint2 = new Point3D?(new Point3D(x, y, num));
				}
				dxfText.ZAxis = bitReader.ReadNormal();
				dxfText.Thickness = bitReader.ReadThickness();
				if ((dataFlags & 4) == 0)
				{
					dxfText.ObliqueAngle = bitReader.ReadRawDouble();
				}
				if ((dataFlags & 8) == 0)
				{
					dxfText.Rotation = bitReader.ReadRawDouble();
				}
				dxfText.Height = bitReader.ReadRawDouble();
				if ((dataFlags & 0x10) == 0)
				{
					dxfText.WidthFactor = bitReader.ReadRawDouble();
				}
				// Before version 21 the text string is read here; from version 21 it is read
				// afterwards by ReadTextValue.
				if (!context.IsVersion21OrLater)
				{
					dxfText.Text = stringReader.ReadString();
				}
				if ((dataFlags & 0x20) == 0)
				{
					dxfText.TextGenerationFlags = (TextGenerationFlags)bitReader.ReadBitShort();
				}
				if ((dataFlags & 0x40) == 0)
				{
					dxfText.HorizontalAlignment = (TextHorizontalAlignment)bitReader.ReadBitShort();
				}
				if ((dataFlags & 0x80) == 0)
				{
					dxfText.VerticalAlignment = (TextVerticalAlignment)bitReader.ReadBitShort();
				}
				// Normalises the second point: a stored point at X=0, Y=0 with Left and Baseline
				// alignment is cleared to null, and a missing point with any other alignment
				// becomes Point3D.Zero. For example, no point with Center alignment gives Zero. Z
				// is not checked, and this step runs only for version 15 and later.
				Point3D? point3D = dxfText.AlignmentPoint2;
				if (point3D.HasValue)
				{
					point3D = dxfText.AlignmentPoint2;
					if (point3D.Value.X == 0.0)
					{
						point3D = dxfText.AlignmentPoint2;
						if (point3D.Value.Y == 0.0 && dxfText.HorizontalAlignment == TextHorizontalAlignment.Left && dxfText.VerticalAlignment == TextVerticalAlignment.Baseline)
						{
							dxfText.AlignmentPoint2 = default(Point3D?);
						}
					}
				}
				else if (dxfText.HorizontalAlignment != TextHorizontalAlignment.Left || dxfText.VerticalAlignment != TextVerticalAlignment.Baseline)
				{
					dxfText.AlignmentPoint2 = new Point3D?(Point3D.Zero);
				}
			}
		}

		/// <summary>
		/// Does nothing before version 21; from version 21 it reads the text string, which follows
		/// the text fields in the string stream.
		/// </summary>
		private void ReadTextValue(TextEntityBuilder builder)
		{
			if (context.IsVersion21OrLater)
			{
				((DxfText)builder.Entity).Text = stringReader.ReadString();
			}
		}

		/// <summary>
		/// Only the text style handle is read; it is kept on the builder as a raw value.
		/// </summary>
		private void ReadEntityLinks(TextEntityBuilder builder)
		{
			builder.StyleHandle = ReadHandleReference();
		}

		private void ReadAttribute()
		{
			DxfAttribute dxfAttribute = new DxfAttribute();
			TextEntityBuilder builder = new TextEntityBuilder(dxfAttribute);
			context.EntityBuilders.Add(builder);
			ReadAttributeFields(builder, dxfAttribute);
		}

		/// <summary>
		/// Reads the text part through the shared text steps, then the attribute-specific data.
		/// From versions after Dxf27 a mode byte can switch to an embedded multiline text,
		/// registered as its own builder; binder receives any registered application handle.
		/// </summary>
		private void ReadAttributeFields(TextEntityBuilder builder, DxfAttributeBase attribute)
		{
			AttributeAppIdBinder binder = new AttributeAppIdBinder();
			binder.TargetAttribute = attribute;
			ReadTextFields(builder);
			ReadTextValue(builder);
			ReadEntityLinks(builder);
			if (context.Version > DxfVersion.Dxf21)
			{
				// Format version byte exists only in versions after Dxf21.
				binder.TargetAttribute.FormatVersion = GeometryReader.ReadRawByte();
			}
			// Defaults to Single so that older versions, which have no mode byte, always take the
			// single-line path below.
			AttributeMode mode = AttributeMode.Single;
			if (context.Version > DxfVersion.Dxf27)
			{
				mode = (AttributeMode)GeometryReader.ReadRawByte();
				if (mode != AttributeMode.Single)
				{
					binder.TargetAttribute.Mtext = new DxfMText();
					MTextBuilder item = new MTextBuilder(binder.TargetAttribute.Mtext);
					context.EntityBuilders.Add(item);
					ReadMTextContent(binder.TargetAttribute.Mtext, false, true);
					// Length of an optional block: zero skips it; otherwise that many bytes are
					// skipped, a handle is read and a further short is discarded.
					short num = GeometryReader.ReadBitShort();
					if (num != 0)
					{
						GeometryReader.ReadBytes(num);
						ulong num2 = ReadHandleReference();
						// A zero handle is not registered for resolution.
						if (num2 != 0L)
						{
							context.AddReferenceResolution(num2, binder.SetRegisteredApplication);
						}
						GeometryReader.ReadBitShort();
					}
					binder.TargetAttribute.TagString = GeometryReader.ReadString();
					GeometryReader.ReadBitShort();
					binder.TargetAttribute.AttributeFlags = (AttributeFlags)GeometryReader.ReadRawByte();
					binder.TargetAttribute.LockPosition = GeometryReader.ReadBit();
				}
			}
			// Before version 21 the tag precedes the discarded short and the flags; from version
			// 21 the flags are followed by the lock position and then the tag.
			if (mode == AttributeMode.Single)
			{
				if (!context.IsVersion21OrLater)
				{
					binder.TargetAttribute.TagString = stringReader.ReadString();
				}
				GeometryReader.ReadBitShort();
				binder.TargetAttribute.AttributeFlags = (AttributeFlags)GeometryReader.ReadRawByte();
				if (context.IsVersion21OrLater)
				{
					binder.TargetAttribute.LockPosition = GeometryReader.ReadBit();
				}
				if (context.IsVersion21OrLater)
				{
					binder.TargetAttribute.TagString = stringReader.ReadString();
				}
			}
		}

		/// <summary>
		/// Reads the same data as an attribute, then the definition version byte for versions after
		/// Dxf21 and finally the prompt string.
		/// </summary>
		private void ReadAttributeDefinition()
		{
			DxfAttributeDefinition dxfAttributeDefinition = new DxfAttributeDefinition();
			TextEntityBuilder builder = new TextEntityBuilder(dxfAttributeDefinition);
			context.EntityBuilders.Add(builder);
			ReadAttributeFields(builder, dxfAttributeDefinition);
			if (context.Version > DxfVersion.Dxf21)
			{
				dxfAttributeDefinition.DefinitionVersion = bitReader.ReadRawByte();
			}
			dxfAttributeDefinition.PromptString = stringReader.ReadString();
		}

		/// <summary>
		/// After the common entity data, reads center, radius, thickness and normal in that order.
		/// </summary>
		private void ReadCircle()
		{
			DxfCircle dxfCircle = new DxfCircle();
			EntityBuilder builder = new EntityBuilder(dxfCircle);
			context.EntityBuilders.Add(builder);
			ReadEntity(builder);
			dxfCircle.Center = bitReader.ReadPoint3D();
			dxfCircle.Radius = bitReader.ReadBitDouble();
			dxfCircle.Thickness = bitReader.ReadThickness();
			dxfCircle.ZAxis = bitReader.ReadNormal();
		}

		/// <summary>
		/// Reads OLE frame fields directly from the given reader without using instance state; any
		/// exception is caught and false is returned, leaving ole holding whatever was assigned
		/// before the failing read. True is returned only once OleData has been read.
		/// </summary>
		public static bool TryReadOle(DwgBitReader reader, DxfOle ole)
		{
			try
			{
				ole.UnknownByte1 = reader.ReadRawByte();
				ole.UnknownByte2 = reader.ReadRawByte();
				ole.UpperLeft = reader.ReadRawPoint3D();
				ole.UpperRight = reader.ReadRawPoint3D();
				ole.LowerRight = reader.ReadRawPoint3D();
				ole.LowerLeft = reader.ReadRawPoint3D();
				ole.HimetricWidth = reader.ReadRawShort();
				ole.HimetricHeight = reader.ReadRawShort();
				// A raw 32-bit value between the himetric size and the item version is consumed
				// and dropped.
				reader.ReadRawInt32();
				ole.OleItemVersion = reader.ReadRawInt32();
				ole.ItemId = reader.ReadRawInt32();
				ole.AdviseType = (DxfOle.Aspect)reader.ReadRawInt32();
				// Any nonzero short sets Moniker to true.
				ole.Moniker = reader.ReadRawShort() != 0;
				ole.DrawAspect = (DxfOle.Aspect)reader.ReadRawInt32();
				// Length prefix for the OLE payload; a read that throws here or in ReadBytes makes
				// the method return false.
				int length = reader.ReadRawInt32();
				ole.OleData = reader.ReadBytes(length);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// ReadInsertCommon reports whether attributes follow and how many, and
		/// ReadInsertAttributes consumes exactly that; a last handle is then stored as
		/// ViewportHandle2.
		/// </summary>
		private void ReadBlockReference()
		{
			DxfIDBlockReference reference = new DxfIDBlockReference();
			IdBlockReferenceBuilder item = new IdBlockReferenceBuilder(reference);
			context.EntityBuilders.Add(item);
			ReadInsertCommon(item, out var hasAttributes, out var attributeCount);
			ReadInsertAttributes(item, hasAttributes, attributeCount);
			item.ViewportHandle2 = ReadHandleReference();
		}
	}
}

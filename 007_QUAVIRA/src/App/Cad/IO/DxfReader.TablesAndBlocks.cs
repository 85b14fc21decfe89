/*
 * Parses the table records for viewports, dimension styles, application IDs and block records, the
 * BLOCKS and ENTITIES sections, and then links the parsed objects to each other. Each record
 * reader starts by advancing past the group 0 tag that opened its record and loops until the next
 * group 0, leaving tagReader on that tag for the calling loop to test. Objects are paired with
 * builders that are handed to documentBuilder, and some links are queued in reader lists such as
 * pendingVPorts, layerNames or paperSpaceEntities. ResolveReferences consumes those queues and has
 * to run after every section is read. The per-tag helpers that return a bool share one rule: true
 * means they took the group and already advanced, and false means the caller must advance.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Collections;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO
{
	/// <summary>
	/// Reader for DXF streams.
	/// </summary>
	public partial class DxfReader : IDisposable
	{
		/// <summary>
		/// Fills one viewport table record from its groups, one property per group code. Unknown
		/// codes go to TryReadCommonGroup, and codes it does not take are skipped.
		/// </summary>
		private void ReadVPort(DxfVPort vport)
		{
			// The builder is queued before any group is read, so TryReadCommonGroup can record
			// handles and owners on it while the loop runs.
			VPortBuilder builder = new VPortBuilder(vport);
			documentBuilder.EntityBuilders.Add(builder);
			// Moves off the group 0 that opened the record. Without this the loop condition would
			// fail at once.
			AdvanceToken();
			// Stops on the next group 0 without consuming it, so the caller can see which record
			// follows.
			while (tagReader.GroupCode != 0)
			{
				switch (tagReader.GroupCode)
				{
					case 2:
						vport.Name = (string) tagReader.Value;
						break;
					case 10:
					{
						// Each coordinate arrives as its own group. Only one component is changed
						// on a local copy, which is then assigned back, so X and Y can come in
						// either order and neither overwrites the other.
						Point2D position = vport.BottomLeft;
						position.X = (double) tagReader.Value;
						vport.BottomLeft = position;
						break;
					}

					case 20:
					{
						Point2D position = vport.BottomLeft;
						position.Y = (double) tagReader.Value;
						vport.BottomLeft = position;
						break;
					}

					case 11:
					{
						Point2D position = vport.TopRight;
						position.X = (double) tagReader.Value;
						vport.TopRight = position;
						break;
					}

					case 21:
					{
						Point2D position = vport.TopRight;
						position.Y = (double) tagReader.Value;
						vport.TopRight = position;
						break;
					}

					case 12:
					{
						Point2D position = vport.Center;
						position.X = (double) tagReader.Value;
						vport.Center = position;
						break;
					}

					case 22:
					{
						Point2D position = vport.Center;
						position.Y = (double) tagReader.Value;
						vport.Center = position;
						break;
					}

					case 13:
					{
						Point2D position = vport.SnapBasePoint;
						position.X = (double) tagReader.Value;
						vport.SnapBasePoint = position;
						break;
					}

					case 23:
					{
						Point2D position = vport.SnapBasePoint;
						position.Y = (double) tagReader.Value;
						vport.SnapBasePoint = position;
						break;
					}

					case 14:
					{
						Vector2D position = vport.SnapSpacing;
						position.X = (double) tagReader.Value;
						vport.SnapSpacing = position;
						break;
					}

					case 24:
					{
						Vector2D position = vport.SnapSpacing;
						position.Y = (double) tagReader.Value;
						vport.SnapSpacing = position;
						break;
					}

					case 15:
					{
						Vector2D position = vport.GridSpacing;
						position.X = (double) tagReader.Value;
						vport.GridSpacing = position;
						break;
					}

					case 25:
					{
						Vector2D position = vport.GridSpacing;
						position.Y = (double) tagReader.Value;
						vport.GridSpacing = position;
						break;
					}

					case 16:
					{
						// Direction takes X, Y and Z from codes 16, 26 and 36, the same
						// copy-and-assign pattern extended to three components.
						Vector3D position = vport.Direction;
						position.X = (double) tagReader.Value;
						vport.Direction = position;
						break;
					}

					case 26:
					{
						Vector3D position = vport.Direction;
						position.Y = (double) tagReader.Value;
						vport.Direction = position;
						break;
					}

					case 36:
					{
						Vector3D position = vport.Direction;
						position.Z = (double) tagReader.Value;
						vport.Direction = position;
						break;
					}

					case 17:
					{
						Point3D position = vport.Target;
						position.X = (double) tagReader.Value;
						vport.Target = position;
						break;
					}

					case 27:
					{
						Point3D position = vport.Target;
						position.Y = (double) tagReader.Value;
						vport.Target = position;
						break;
					}

					case 37:
					{
						Point3D position = vport.Target;
						position.Z = (double) tagReader.Value;
						vport.Target = position;
						break;
					}

					case 40:
						vport.Height = (double) tagReader.Value;
						break;
					case 41:
						vport.AspectRatio = (double) tagReader.Value;
						break;
					case 42:
						vport.LensLength = (double) tagReader.Value;
						break;
					case 43:
						vport.FrontClippingPlane = (double) tagReader.Value;
						break;
					case 44:
						vport.BackClippingPlane = (double) tagReader.Value;
						break;
					case 50:
						// Angles in the stream are multiplied by DegreesToRadians as they are
						// read, so SnapRotationAngle and TwistAngle are held in the converted unit
						// and not as the raw file value.
						vport.SnapRotationAngle = (double) tagReader.Value*DegreesToRadians;
						break;
					case 51:
						vport.TwistAngle = (double) tagReader.Value*DegreesToRadians;
						break;
					case 70:
						// The boxed value is unboxed as short first and then converted to the
						// enum. Unboxing directly to the enum type would need the boxed type to
						// match exactly.
						vport.StandardFlags = (StandardFlags) (short) tagReader.Value;
						break;
					case 71:
						vport.ViewMode = (ViewMode) (short) tagReader.Value;
						break;
					case 72:
						vport.SetCircleZoomPercent((short) tagReader.Value);
						break;
					case 73:
						vport.FastZoomPercent = (short) tagReader.Value;
						break;
					case 74:
						// Only the exact value 1 gives true. 0, 2 or a negative value all give
						// false.
						vport.DisplayUcs = (short) tagReader.Value == 1;
						break;
					case 75:
						vport.Snap = (short) tagReader.Value == 1;
						break;
					case 76:
						vport.ShowGrid = (short) tagReader.Value == 1;
						break;
					case 77:
						vport.SnapStyle = (SnapStyle) (short) tagReader.Value;
						break;
					case 78:
						vport.SnapIsoPair = (short) tagReader.Value;
						break;
					case 281:
						// Code 281 is a byte group, so it is unboxed as byte before the enum
						// conversion.
						vport.RenderMode = (RenderMode) (byte) tagReader.Value;
						break;
					case 65:
						vport.UcsPerViewport = (short) tagReader.Value == 1;
						break;
					case 110:
					{
						// The UCS origin, X axis and Y axis are built from codes 110 to 132, one
						// component per group, in the same way as the 2D points above.
						Point3D position = vport.Ucs.Origin;
						position.X = (double) tagReader.Value;
						vport.Ucs.Origin = position;
						break;
					}

					case 120:
					{
						Point3D position = vport.Ucs.Origin;
						position.Y = (double) tagReader.Value;
						vport.Ucs.Origin = position;
						break;
					}

					case 130:
					{
						Point3D position = vport.Ucs.Origin;
						position.Z = (double) tagReader.Value;
						vport.Ucs.Origin = position;
						break;
					}

					case 111:
					{
						Vector3D position = vport.Ucs.XAxis;
						position.X = (double) tagReader.Value;
						vport.Ucs.XAxis = position;
						break;
					}

					case 121:
					{
						Vector3D position = vport.Ucs.XAxis;
						position.Y = (double) tagReader.Value;
						vport.Ucs.XAxis = position;
						break;
					}

					case 131:
					{
						Vector3D position = vport.Ucs.XAxis;
						position.Z = (double) tagReader.Value;
						vport.Ucs.XAxis = position;
						break;
					}

					case 112:
					{
						Vector3D position = vport.Ucs.YAxis;
						position.X = (double) tagReader.Value;
						vport.Ucs.YAxis = position;
						break;
					}

					case 122:
					{
						Vector3D position = vport.Ucs.YAxis;
						position.Y = (double) tagReader.Value;
						vport.Ucs.YAxis = position;
						break;
					}

					case 132:
					{
						Vector3D position = vport.Ucs.YAxis;
						position.Z = (double) tagReader.Value;
						vport.Ucs.YAxis = position;
						break;
					}

					case 79:
						// The short is reinterpreted as ushort before the enum conversion, so a
						// negative stored value maps to a large unsigned one. For example, -1
						// becomes 65535.
						vport.UcsOrthographicType = (OrthographicType) (ushort) (short) tagReader.Value;
						break;
					case 146:
						vport.Ucs.Elevation = (double) tagReader.Value;
						break;
					case 345:
					case 346:
					{
						// Codes 345 and 346 are not resolved here. The viewport and the raw handle
						// are queued in pendingVPorts so the target can be looked up after all
						// objects exist.
						ulong pointer = (ulong) tagReader.Value;
						pendingVPorts.Add(new Pair<DxfVPort, ulong>(vport, pointer));
						break;
					}

					case 348:
						// The handle may point to an object that has not been read yet. The lambda
						// runs when documentBuilder resolves the handle and then sets the visual
						// style.
						documentBuilder.AddReferenceResolution((ulong) tagReader.Value, reference => vport.VisualStyle = (DxfVisualStyle)reference.Value);
						break;
					case 60:
						vport.IconFlags = (FontDecorationFlags) tagReader.ShortValue;
						break;
					case 61:
						vport.MinorGridLinesPerMajorGridLine = tagReader.ShortValue;
						break;
					case 292:
						vport.UseDefaultLighting = (bool) tagReader.Value;
						break;
					case 282:
						vport.DefaultLightingType = (DefaultLightingType) (byte) tagReader.Value;
						break;
					case 141:
						vport.Brightness = (double) tagReader.Value;
						break;
					case 142:
						vport.Contrast = (double) tagReader.Value;
						break;
					case 63:
						// The ambient colour is built up over several groups. 63 creates it from
						// an index, and 421 and 431 change the colour already held. A 63 that
						// arrives after 421 therefore replaces the RGB value.
						vport.AmbientColor = Color.CreateFromColorIndex((short) tagReader.Value);
						break;
					case 421:
						vport.AmbientColor = vport.AmbientColor.SetRgb((int) tagReader.Value);
						break;
					case 431:
						vport.AmbientColor = vport.AmbientColor.SetColorName((string) tagReader.Value);
						break;
					case 361:
						documentBuilder.AddReferenceResolution((ulong) tagReader.Value, reference => vport.SunDefinition = (DxfSun)reference.Value);
						break;
					default:
						// TryReadCommonGroup advances the reader itself when it takes a group, so the
						// loop continues without a second AdvanceToken. Otherwise that group would
						// be skipped unread.
						if (vport.TryReadCommonGroup(this, builder))
							continue;
						break;
				}
				// Reached for every handled code. Codes that TryReadCommonGroup took skip this
				// through the continue above.
				AdvanceToken();
			}
		}

		/// <summary>
		/// Reads the dimension style table header, then one record per matching group 0 tag. The
		/// loop ends on the first group 0 that is not a dimension style record.
		/// </summary>
		private void ReadDimensionStyles()
		{
			// The table's own handle and extension dictionary are read before the records, because
			// the header comes first in the stream.
			model.DimensionStyleTableObject = ReadHandledObject2();
			while (tagReader == CommonGroupValues.ZeroCodeValue12)
			{
				DxfDimensionStyle dxfDimensionStyle = new DxfDimensionStyle(model);
				ReadDimensionStyle(dxfDimensionStyle);
				// When a name repeats, the first style read stays in the table and the later one
				// is dropped. Its builder is still queued, because ReadDimensionStyle added it.
				if (!model.DimensionStyles.Contains(dxfDimensionStyle.Name))
				{
					model.DimensionStyles.Add(dxfDimensionStyle);
				}
			}
		}

		/// <summary>
		/// Reads one dimension style record. ReadDimensionStyleCode handles each group, and this
		/// loop advances only when that method reports the group was not taken.
		/// </summary>
		private void ReadDimensionStyle(DxfDimensionStyle dimensionStyle)
		{
			DimensionStyleBuilder builder = new DimensionStyleBuilder(dimensionStyle);
			documentBuilder.EntityBuilders.Add(builder);
			AdvanceToken();
			// Code 70 appears more than once in a record, and its meaning depends on its position.
			// The counter carries that position across calls.
			int flagsCount = 0;
			while (tagReader.GroupCode != 0)
			{
				if (!ReadDimensionStyleCode(dimensionStyle, builder, tagReader.GroupCode, ref flagsCount))
				{
					AdvanceToken();
				}
			}
		}

		/// <summary>
		/// Stores one group in the dimension style or its builder. Known codes are stored and then
		/// moved past with AdvanceTokenRaw, returning true. For other codes the result of
		/// TryReadCommonGroup is returned, and the caller advances only on false.
		/// </summary>
		private bool ReadDimensionStyleCode(DxfDimensionStyle dimensionStyle, DimensionStyleBuilder builder,
			int code, ref int n70Count)
		{
			switch (code)
			{
				case 105:
					// The handle comes from code 105. Registering the builder right away lets
					// later handle lookups find this style.
					dimensionStyle.SetHandle((ulong) tagReader.Value);
					RegisterBuilder(builder);
					break;
				case 2:
					dimensionStyle.Name = (string) tagReader.Value;
					break;
				case 70:
					// The first code 70 sets the standard flags and the second sets the text
					// background colour from an index. Any later 70 groups only increase the
					// counter.
					switch (n70Count)
					{
						case 0:
							dimensionStyle.StandardFlags = (StandardFlags) tagReader.ShortValue;
							break;
						case 1:
							dimensionStyle.TextBackgroundColor = Color.CreateFromColorIndex(tagReader.ShortValue);
							break;
					}
					n70Count++;
					break;
				case 3:
					dimensionStyle.PostFix = (string) tagReader.Value;
					break;
				case 4:
					dimensionStyle.AlternateDimensioningSuffix = (string) tagReader.Value;
					break;
				case 5:
					// Block names from codes 5, 6 and 7 are kept on the builder rather than the
					// style, because a block is bound by name later and may not exist yet.
					builder.ArrowBlockName = (string) tagReader.Value;
					break;
				case 6:
					builder.FirstArrowBlockName = (string) tagReader.Value;
					break;
				case 7:
					builder.SecondArrowBlockName = (string) tagReader.Value;
					break;
				case 40:
					dimensionStyle.ScaleFactor = (double) tagReader.Value;
					break;
				case 41:
					dimensionStyle.ArrowSize = (double) tagReader.Value;
					break;
				case 42:
					dimensionStyle.ExtensionLineOffset = (double) tagReader.Value;
					break;
				case 43:
					dimensionStyle.DimensionLineIncrement = (double) tagReader.Value;
					break;
				case 44:
					dimensionStyle.ExtensionLineExtension = (double) tagReader.Value;
					break;
				case 45:
					dimensionStyle.Rounding = (double) tagReader.Value;
					break;
				case 46:
					dimensionStyle.DimensionLineExtension = (double) tagReader.Value;
					break;
				case 47:
					dimensionStyle.PlusTolerance = (double) tagReader.Value;
					break;
				case 48:
					dimensionStyle.MinusTolerance = (double) tagReader.Value;
					break;
				case 49:
					dimensionStyle.FixedExtensionLineLength = (double) tagReader.Value;
					break;
				case 50:
					dimensionStyle.JoggedRadiusDimensionTransverseSegmentAngle = (double) tagReader.Value;
					break;
				case 69:
					dimensionStyle.TextBackgroundFillMode = (DimensionTextBackgroundFillMode) tagReader.ShortValue;
					break;
				case 90:
					dimensionStyle.ArcLengthSymbolPosition = (ArcLengthSymbolPosition) (short) ((int) tagReader.Value);
					break;
				case 140:
					dimensionStyle.TextHeight = (double) tagReader.Value;
					break;
				case 141:
					dimensionStyle.CenterMarkSize = (double) tagReader.Value;
					break;
				case 142:
					dimensionStyle.TickSize = (double) tagReader.Value;
					break;
				case 143:
					dimensionStyle.AlternateUnitScaleFactor = (double) tagReader.Value;
					break;
				case 144:
					dimensionStyle.LinearScaleFactor = (double) tagReader.Value;
					break;
				case 145:
					dimensionStyle.TextVerticalPosition = (double) tagReader.Value;
					break;
				case 146:
					dimensionStyle.ToleranceScaleFactor = (double) tagReader.Value;
					break;
				case 147:
					dimensionStyle.DimensionLineGap = (double) tagReader.Value;
					break;
				case 148:
					dimensionStyle.AlternateUnitRounding = (double) tagReader.Value;
					break;
				case 71:
					// For these flag groups only an unsigned value of exactly 1 means true.
					dimensionStyle.GenerateTolerances = tagReader.UShortValue == 1;
					break;
				case 72:
					dimensionStyle.LimitsGeneration = tagReader.UShortValue == 1;
					break;
				case 73:
					dimensionStyle.TextInsideHorizontal = tagReader.UShortValue == 1;
					break;
				case 74:
					dimensionStyle.TextOutsideHorizontal = tagReader.UShortValue == 1;
					break;
				case 75:
					dimensionStyle.SuppressFirstExtensionLine = tagReader.UShortValue == 1;
					break;
				case 76:
					dimensionStyle.SuppressSecondExtensionLine = tagReader.UShortValue == 1;
					break;
				case 77:
					dimensionStyle.TextVerticalAlignment = (DimensionTextVerticalAlignment) (byte) tagReader.UShortValue;
					break;
				case 78:
					dimensionStyle.ZeroHandling = (ZeroHandling) (byte) tagReader.UShortValue;
					break;
				case 79:
					dimensionStyle.AngularZeroHandling = (ZeroHandling) (byte) tagReader.UShortValue;
					break;
				case 170:
					dimensionStyle.AlternateUnitDimensioning = tagReader.ShortValue == 1;
					break;
				case 171:
					dimensionStyle.AlternateUnitDecimalPlaces = tagReader.ShortValue;
					break;
				case 172:
					dimensionStyle.TextOutsideExtensions = tagReader.ShortValue == 1;
					break;
				case 173:
					dimensionStyle.SeparateArrowBlocks = tagReader.ShortValue == 1;
					break;
				case 174:
					dimensionStyle.TextInsideExtensions = tagReader.ShortValue == 1;
					break;
				case 175:
					dimensionStyle.SuppressOutsideExtensions = tagReader.ShortValue == 1;
					break;
				case 176:
				{
					short index = tagReader.ShortValue;
					dimensionStyle.DimensionLineColor = Color.CreateFromColorIndex(index);
					break;
				}

				case 177:
				{
					short index = tagReader.ShortValue;
					dimensionStyle.ExtensionLineColor = Color.CreateFromColorIndex(index);
					break;
				}

				case 178:
				{
					short index = tagReader.ShortValue;
					dimensionStyle.TextColor = Color.CreateFromColorIndex(index);
					break;
				}

				case 179:
					dimensionStyle.AngularDimensionDecimalPlaces = tagReader.ShortValue;
					break;
				case 270:
					dimensionStyle.LinearUnitFormat = (LinearUnitFormat) tagReader.ShortValue;
					break;
				case 271:
					dimensionStyle.DecimalPlaces = tagReader.ShortValue;
					break;
				case 272:
					dimensionStyle.ToleranceDecimalPlaces = tagReader.ShortValue;
					break;
				case 273:
					dimensionStyle.AlternateUnitFormat = (AlternateUnitFormat) tagReader.ShortValue;
					break;
				case 274:
					dimensionStyle.AlternateUnitToleranceDecimalPlaces = tagReader.ShortValue;
					break;
				case 275:
					dimensionStyle.AngularUnit = (AngularUnit) tagReader.ShortValue;
					break;
				case 276:
					dimensionStyle.FractionFormat = (FractionFormat) tagReader.ShortValue;
					break;
				case 277:
					dimensionStyle.LinearUnitFormat = (LinearUnitFormat) tagReader.ShortValue;
					break;
				case 278:
					// The short value is used as a character code. For example, 46 gives '.' and
					// 44 gives ','.
					dimensionStyle.DecimalSeparator = (char) tagReader.ShortValue;
					break;
				case 279:
					dimensionStyle.TextMovement = (TextMovement) tagReader.ShortValue;
					break;
				case 280:
					dimensionStyle.TextHorizontalAlignment = (DimensionTextHorizontalAlignment) (byte) tagReader.Value;
					break;
				case 281:
					// ByteToBool converts the byte group for the two dimension line suppression
					// flags.
					dimensionStyle.SuppressFirstDimensionLine = ByteToBool((byte) tagReader.Value);
					break;
				case 282:
					dimensionStyle.SuppressSecondDimensionLine = ByteToBool((byte) tagReader.Value);
					break;
				case 283:
					dimensionStyle.ToleranceAlignment = (ToleranceAlignment) (byte) tagReader.Value;
					break;
				case 284:
					dimensionStyle.ToleranceZeroHandling = (ZeroHandling) (byte) tagReader.Value;
					break;
				case 285:
					dimensionStyle.AlternateUnitZeroHandling = (ZeroHandling) (byte) tagReader.Value;
					break;
				case 286:
					dimensionStyle.AlternateUnitToleranceZeroHandling = (ZeroHandling) (byte) tagReader.Value;
					break;
				case 287:
					dimensionStyle.ArrowsTextFit = (ArrowsTextFitType) (byte) tagReader.Value;
					break;
				case 288:
					dimensionStyle.CursorUpdate = (CursorUpdate) (byte) tagReader.Value;
					break;
				case 289:
					dimensionStyle.ArrowsTextFit = (ArrowsTextFitType) (byte) tagReader.Value;
					break;
				case 290:
					dimensionStyle.IsExtensionLineLengthFixed = (bool) tagReader.Value;
					break;
				case 340:
					// The group at 340 to 347 can carry either a handle or a name. A null Value
					// means the tag did not decode as a handle, and its text from StringValue is
					// stored as a name instead.
					if (tagReader.Value == null)
						builder.TextStyleName = tagReader.StringValue;
					else
						builder.TextStyleHandle = (ulong) tagReader.Value;
					break;
				case 341:
					if (tagReader.Value == null)
						builder.LeaderArrowBlockName = tagReader.StringValue;
					else
						builder.LeaderArrowBlockHandle = (ulong) tagReader.Value;
					break;
				case 342:
					if (tagReader.Value == null)
						builder.ArrowBlockName = tagReader.StringValue;
					else
						builder.ArrowBlockHandle = (ulong) tagReader.Value;
					break;
				case 343:
					if (tagReader.Value == null)
						builder.FirstArrowBlockName = tagReader.StringValue;
					else
						builder.FirstArrowBlockHandle = (ulong) tagReader.Value;
					break;
				case 344:
					if (tagReader.Value == null)
						builder.SecondArrowBlockName = tagReader.StringValue;
					else
						builder.SecondArrowBlockHandle = (ulong) tagReader.Value;
					break;
				case 345:
					if (tagReader.Value == null)
						builder.DimensionLineLineTypeName = tagReader.StringValue;
					else
						builder.DimensionLineLineTypeHandle = (ulong) tagReader.Value;
					break;
				case 346:
					if (tagReader.Value == null)
						builder.FirstExtensionLineLineTypeName = tagReader.StringValue;
					else
						builder.FirstExtensionLineLineTypeHandle = (ulong) tagReader.Value;
					break;
				case 347:
					if (tagReader.Value == null)
						builder.SecondExtensionLineLineTypeName = tagReader.StringValue;
					else
						builder.SecondExtensionLineLineTypeHandle = (ulong) tagReader.Value;
					break;
				case 371:
					dimensionStyle.DimensionLineWeight = tagReader.ShortValue;
					break;
				case 372:
					dimensionStyle.ExtensionLineWeight = tagReader.ShortValue;
					break;
				default:
					// The common-group result is returned directly, because AdvanceTokenRaw below
					// must not run a second time for a group that TryReadCommonGroup already
					// advanced past.
					return dimensionStyle.TryReadCommonGroup(this, builder);
			}
			AdvanceTokenRaw();
			return true;
		}

		/// <summary>
		/// Reads the block record table header, then each block record. documentBuilder gets a
		/// group builder for the table and one content builder per block.
		/// </summary>
		private void ReadBlocks()
		{
			model.BlockTableObject = ReadHandledObject2();
			documentBuilder.HeaderBuilder = new BlockHolderBase.BlockGroupBuilder(model.BlockTableObject);
			while (tagReader == CommonGroupValues.ZeroCodeValue16)
			{
				// Each record creates a new block. Its builder is added to TableBuilders before
				// reading, so it is queued even if the record is partial.
				DxfBlock dxfBlock = new DxfBlock(false);
				BlockContentBuilder blockBuilder =
					new BlockContentBuilder(dxfBlock);
				documentBuilder.TableBuilders.Add(blockBuilder);
				ReadBlock(blockBuilder, dxfBlock);
				// The block is handed to documentBuilder after its record is read, so its name and
				// flags are already set when it is added.
				documentBuilder.AddBlock(dxfBlock);
			}
		}

		/// <summary>
		/// Reads one block record. Codes other than 2, 340, 70, 280 and 281 go to
		/// TryReadCommonGroup.
		/// </summary>
		private void ReadBlock(BlockContentBuilder blockBuilder, DxfBlock block)
		{
			AdvanceToken();
			while (tagReader.GroupCode != 0)
			{
				bool flag = false;
				switch (tagReader.GroupCode)
				{
					case 2:
						block.SetName((string) tagReader.Value);
						break;
					case 340:
						// The layout is kept as a raw handle on the builder. The layout object is
						// found later through that handle.
						blockBuilder.LayoutHandle = (ulong) tagReader.Value;
						break;
					case 70:
						block.BlockUnits = (DrawingUnits) (short) tagReader.Value;
						break;
					case 280:
						// Any non-zero byte counts as true here, unlike the ==1 checks used for
						// short flags elsewhere.
						block.Explodable = (byte) tagReader.Value != 0;
						break;
					case 281:
						block.ScaleUniformly = (byte) tagReader.Value != 0;
						break;
					default:
						// A true result from TryReadCommonGroup means the reader already advanced, so
						// AdvanceToken is skipped.
						flag = block.TryReadCommonGroup(this, blockBuilder);
						break;
				}
				if (!flag)
				{
					AdvanceToken();
				}
			}
		}

		/// <summary>
		/// Reads the application ID table header and its records, keeping the first record for each
		/// name in the same way as the dimension styles.
		/// </summary>
		private void ReadAppIds()
		{
			model.AppIdTableObject = ReadHandledObject2();
			while (tagReader == CommonGroupValues.ZeroCodeValue13)
			{
				DxfAppId dxfAppId = new DxfAppId();
				ReadAppId(dxfAppId);
				if (!model.AppIds.Contains(dxfAppId.Name))
				{
					model.AppIds.Add(dxfAppId);
				}
			}
		}

		/// <summary>
		/// Reads one application ID record: code 2 gives the name, code 70 gives the flags, and the
		/// rest go to TryReadCommonGroup.
		/// </summary>
		private void ReadAppId(DxfAppId appId)
		{
			HandledObjectBuilder builder = new HandledObjectBuilder(appId);
			documentBuilder.EntityBuilders.Add(builder);
			AdvanceToken();
			while (tagReader.GroupCode != 0)
			{
				switch (tagReader.GroupCode)
				{
					case 2:
						appId.Name = (string) tagReader.Value;
						break;
					case 70:
						appId.StandardFlags = (StandardFlags) (short) tagReader.Value;
						break;
					default:
						if (appId.TryReadCommonGroup(this, builder))
							continue;
						break;
				}
				AdvanceToken();
			}
		}

		/// <summary>
		/// Reads a table's header object up to its first record. It keeps the handle and the
		/// extension dictionary and ignores all other groups.
		/// </summary>
		private DxfHandledObject ReadHandledObject2()
		{
			AdvanceToken();
			DxfHandledObject handledObject = new DxfHandledObject();
			HandledObjectBuilder builder = new HandledObjectBuilder(handledObject);
			documentBuilder.EntityBuilders.Add(builder);
			while (tagReader.GroupCode != 0)
			{
				switch (tagReader.GroupCode)
				{
					// Here the handle arrives as a string and is passed to the string overload of
					// SetHandle. The dimension style code 105 passes an unboxed ulong instead.
					case 5:
						handledObject.SetHandle((string) tagReader.Value);
						RegisterBuilder(new HandledObjectBuilder(handledObject));
						break;
					case 102:
						// Reading the extension dictionary is delegated with the builder, which
						// receives any owner links found inside it.
						DxfHandledObject.ReadExtensionDictionary(this, builder);
						break;
					// Subclass markers carry no data for the header and are only skipped.
					case 100:
						break;
				}
				AdvanceToken();
			}
			return handledObject;
		}

		/// <summary>
		/// Walks the BLOCKS section and reads each block definition it meets. The walk ends at the
		/// end-of-section tag or at the reader's sentinel value, whichever comes first.
		/// </summary>
		private void ReadBlockEntitiesSection()
		{
			AdvanceToken();
			while (tagReader != CommonGroupValues.ZeroCodeValue02 && tagReader != GroupValue.Sentinel)
			{
				// Tags outside a block definition are skipped one at a time.
				if (tagReader == CommonGroupValues.ZeroCodeValue14)
				{
					ReadBlockBegin();
				}
				else
				{
					AdvanceToken();
				}
			}
		}

		/// <summary>
		/// Reads one block definition: the begin record's groups, the entities inside, and then the
		/// end record when present.
		/// </summary>
		private void ReadBlockBegin()
		{
			DxfBlockBegin blockBegin = new DxfBlockBegin();
			BlockBuilder builder = new BlockBuilder(blockBegin);
			AdvanceToken();
			while (tagReader.GroupCode != 0)
			{
				// A subclass marker switches which tags are read. Each branch advances on its own,
				// so the continue skips the per-tag handling below.
				if (tagReader.GroupCode == 100)
				{
					string text = (string) tagReader.Value;
					if (text == "AcDbBlockBegin")
						ReadBlockHeaderTags(builder, blockBegin);
					else if (text == "AcDbBlockEnd")
						ReadSubEntity(builder);
					else
						AdvanceToken();
					continue;
				}
				// Tags before or between markers go first to ReadBlockBeginTag and then to the
				// reader's common group handling. A tag that neither takes is skipped.
				bool flag = ReadBlockBeginTag(builder, blockBegin);
				if (!flag)
				{
					flag = TryReadCommonGroup(builder);
				}
				if (!flag)
				{
					AdvanceToken();
				}
			}
			// The builder is handed over before the entities are read, so the block exists in
			// documentBuilder while its contents are parsed.
			documentBuilder.AddBuilder(builder);
			// A fresh collection is created with a null argument. ReadEntities fills it until the
			// end-of-block tag.
			builder.Entities = new DxfEntityCollection(null);
			ReadEntities(builder.Entities, CommonGroupValues.ZeroCodeValue15);
			// If the end tag was reached, its handle is read. Otherwise tags are skipped up to the
			// next group 0 and the block has no end record.
			if (tagReader == CommonGroupValues.ZeroCodeValue15)
			{
				builder.BlockEnd = new DxfBlockEnd();
				ReadBlockEnd(builder);
				return;
			}
			SkipUntilCode(0);
		}

		/// <summary>
		/// Reads the tags that follow the block begin marker. ExpectString checks the current tag,
		/// and unhandled tags are advanced here because ReadBlockBeginTag does not advance them.
		/// </summary>
		private void ReadBlockHeaderTags(BlockBuilder builder,
			DxfBlockBegin blockBegin)
		{
			ExpectString("AcDbBlockBegin");
			AdvanceToken();
			while (!TryMatchString("AcDbBlockBegin"))
			{
				if (!ReadBlockBeginTag(builder, blockBegin))
				{
					AdvanceToken();
				}
			}
		}

		/// <summary>
		/// Stores one block begin group on the builder. Known codes advance and return true. Others
		/// return the common-group result without advancing here.
		/// </summary>
		private bool ReadBlockBeginTag(BlockBuilder builder,
			DxfBlockBegin blockBegin)
		{
			switch (tagReader.GroupCode)
			{
				case 1:
				{
					// An empty or null external reference is ignored. A non-empty one is stored
					// and added to pendingNames once, even if several blocks name it.
					string text = (string) tagReader.Value;
					if (!string.IsNullOrEmpty(text))
					{
						builder.ExternalReference = text;
						if (!pendingNames.Contains(builder.ExternalReference))
							pendingNames.Add(builder.ExternalReference);
					}
				}
					break;
				case 2:
				{
					string name = (string) tagReader.Value;
					// Only DXF12 files are changed. A star name matching either space name in any
					// letter case is replaced by the mixed-case form, so "*MODEL_SPACE" and
					// "*model_space" both become "*Model_Space". Other star names keep their case.
					if (model.Header.AcadVersion == DxfVersion.Dxf12 && name.StartsWith("*"))
					{
						if (string.Compare(name, "*MODEL_SPACE", StringComparison.InvariantCultureIgnoreCase) == 0)
						{
							name = "*Model_Space";
						}
						else if (string.Compare(name, "*PAPER_SPACE", StringComparison.InvariantCultureIgnoreCase) ==
						         0)
						{
							name = "*Paper_Space";
						}
					}
                        builder.BlockName = name;
					break;
				}

				case 4:
					builder.Description = (string) tagReader.Value;
					break;
				case 10:
				{
					// The base point is built one component per group, in the same way as the
					// viewport points.
					Vector3D point = builder.BasePoint;
					point.X = (double) tagReader.Value;
					builder.BasePoint = point;
					break;
				}

				case 20:
				{
					Vector3D point = builder.BasePoint;
					point.Y = (double) tagReader.Value;
					builder.BasePoint = point;
					break;
				}

				case 30:
				{
					Vector3D point = builder.BasePoint;
					point.Z = (double) tagReader.Value;
					builder.BasePoint = point;
					break;
				}

				case 70:
					// The short is converted to a nullable flags value, so the builder can tell a
					// missing code 70 from a value of zero.
					builder.BlockFlags = (BlockFlags?) (short) tagReader.Value;
					break;
				default:
					return TryReadCommonGroup(builder);
			}
			AdvanceToken();
			return true;
		}

		/// <summary>
		/// Reads the block end record. Only the handle at code 5 is stored, and it is registered so
		/// the end object can be found by handle. All other groups are skipped.
		/// </summary>
		private void ReadBlockEnd(BlockBuilder builder)
		{
			AdvanceToken();
			while (tagReader.GroupCode != 0)
			{
				if (tagReader.GroupCode == 5)
				{
					string handle = (string) tagReader.Value;
					builder.BlockEnd.SetHandle(handle);
					RegisterBuilder(new HandledObjectBuilder(builder.BlockEnd));
				}
				AdvanceToken();
			}
		}

		/// <summary>
		/// Binds every queued name and handle to real objects. This runs after all sections are
		/// read, because a reference can point forward in the stream.
		/// </summary>
		private void ResolveReferences()
		{
			// Ownership is applied first, so block and owner links exist before layouts are filled
			// further down.
			documentBuilder.ApplyEntityOwnership();
			foreach (Pair<DxfEntity, string> pair in layerNames)
			{
				string second = pair.Second;
				DxfLayer value;
				// An unknown layer name creates a new layer and adds it to the model. Later
				// entities with the same name find that layer through TryGetValue and do not add a
				// second one.
				if (!model.Layers.TryGetValue(second, out value))
				{
					value = new DxfLayer();
					value.Name = second;
					model.Layers.Add(value);
				}
				pair.First.Layer = value;
			}
			foreach (Pair<DxfRasterImage, ulong> pair2 in rasterImageHandles)
			{
				DxfRasterImage first = pair2.First;
				DxfImageDef dxfImageDef = FindHandledObject2<DxfImageDef>(pair2.Second);
				first.SetImageDef(dxfImageDef, false);
			}
			foreach (Pair<DxfEntity, string> pair3 in lineTypeNames)
			{
				DxfEntity first2 = pair3.First;
				string second2 = pair3.Second;
				// "ByLayer" is matched without regard to letter case and maps to the model's
				// shared ByLayer line type. Every other name is looked up through
				// GetLineTypeWithName.
				if (string.Compare(second2, "ByLayer", StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					first2.LineType = model.ByLayerLineType;
				}
				else
				{
					first2.LineType = model.GetLineTypeWithName(second2);
				}
			}
			foreach (Pair<DxfMLineStyle.Element, string> pair4 in mlineElementNames)
			{
				DxfMLineStyle.Element first3 = pair4.First;
				string second3 = pair4.Second;
				first3.LineType = model.GetLineTypeWithName(second3);
			}
			foreach (Pair<DxfDimension, string> pair5 in dimensionStyleNames)
			{
				string second4 = pair5.Second;
				// Entries with a null name are skipped. Otherwise the name is looked up as a block
				// and assigned to the dimension's Block.
				if (second4 != null)
				{
					pair5.First.Block = model.GetBlockWithName(second4);
				}
			}
			foreach (Pair<DxfMLine, ulong> pair6 in mLineStyleHandles)
			{
				DxfMLine first4 = pair6.First;
				ulong pointer = pair6.Second;
				// The handles for the multiline style, the leader annotation and the viewport
				// clipping entity are each looked up by type through FindHandledObject2.
				DxfMLineStyle style = FindHandledObject2<DxfMLineStyle>(pointer);
				first4.Style = style;
			}
			foreach (Pair<DxfLeader, ulong> pair7 in leaderHandleReferences)
			{
				DxfLeader first5 = pair7.First;
				ulong pointer2 = pair7.Second;
				first5.AssociatedAnnotation = FindHandledObject2<DxfEntity>(pointer2);
			}
			foreach (Pair<DxfViewport, ulong> pair8 in pendingViewportHandles)
			{
				DxfViewport first6 = pair8.First;
				ulong pointer3 = pair8.Second;
				first6.ClippingBoundaryEntity = FindHandledObject2<DxfEntity>(pointer3);
			}
			// Layouts are filled before FinalizeDocument and ResolveAnnotativeBlocks run, so those
			// steps see entities already placed.
			AssignEntitiesToLayouts();
			documentBuilder.FinalizeDocument();
			documentBuilder.ResolveAnnotativeBlocks();
		}

		/// <summary>
		/// Paper space layouts take the entities of their owner block. Each queued entity is then
		/// placed by owner: in its owner block if it has one, otherwise in a paper space layout or
		/// in model space.
		/// </summary>
		private void AssignEntitiesToLayouts()
		{
			foreach (DxfLayout dxfLayout in model.Layouts)
			{
				if (dxfLayout.PaperSpace)
				{
					dxfLayout.SetEntities(dxfLayout.OwnerBlock.Entities, true);
				}
			}
			DxfLayout dxfLayout2 = model.ActiveLayout;
			// Without an active layout, the first paper space layout in enumeration order is used.
			// If there is none, this stays null.
			if (dxfLayout2 == null)
			{
				using (IEnumerator<DxfLayout> enumerator2 = model.Layouts.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						DxfLayout dxfLayout3 = enumerator2.Current;
						if (dxfLayout3.PaperSpace)
						{
							dxfLayout2 = dxfLayout3;
							break;
						}
					}
				}
			}
			foreach (DxfEntity dxfEntity in paperSpaceEntities)
			{
				// An entity without an owner goes to the chosen layout only if it is marked as
				// paper space and such a layout exists. Otherwise it goes to model space. An
				// entity with an owner is added to that owner through AddInternal after a cast to
				// DxfBlock.
				if (dxfEntity.OwnerObjectSoftReference == null)
				{
					if (dxfEntity.PaperSpace && dxfLayout2 != null)
					{
						dxfLayout2.Entities.Add(dxfEntity);
					}
					else
					{
						model.ModelLayout.Entities.Add(dxfEntity);
					}
				}
				else
				{
					((DxfBlock) (object) dxfEntity.OwnerObjectSoftReference).Entities.AddInternal(dxfEntity);
				}
			}
		}

		private DxfHandledObject FindHandledObject(ulong handle)
		{
			return documentBuilder.FindObjectByHandle(handle);
		}

		/// <summary>
		/// A typed lookup through documentBuilder, used for handles whose target type is known,
		/// such as image definitions and multiline styles.
		/// </summary>
		private T0 FindHandledObject2<T0>(ulong pointer) where T0 : DxfHandledObject
		{
			return documentBuilder.GetHandledObject<T0>(pointer);
		}

		/// <summary>
		/// Maps a handle to a block. A block begin object gives its Block and a block gives itself.
		/// Any other result, including a null lookup, gives null.
		/// </summary>
		private DxfBlock GetBlockByHandle(ulong pointer)
		{
			DxfHandledObject handledObject = FindHandledObject(pointer);
			DxfBlockBegin dxfBlockBegin = handledObject as DxfBlockBegin;
			if (dxfBlockBegin != null)
			{
				return dxfBlockBegin.Block;
			}
			DxfBlock dxfBlock = handledObject as DxfBlock;
			if (dxfBlock != null)
			{
				return dxfBlock;
			}
			return null;
		}

		/// <summary>
		/// Reads the ENTITIES section into the model, then reports each unsupported entity type
		/// once as a warning with its name and count.
		/// </summary>
		private void ReadEntitiesSection()
		{
			AdvanceToken();
			ReadEntities(model.Entities, CommonGroupValues.ZeroCodeValue02);
			// The dictionary values are copied and sorted, so the model list and the messages
			// follow the sort order of UnsupportedObject and not the dictionary's order.
			List<UnsupportedObject> list = new List<UnsupportedObject>(unsupportedObjects.Values);
			list.Sort();
			foreach (UnsupportedObject unsupportedObject in list)
			{
				model.UnsupportedObjects.Add(unsupportedObject);
				DxfMessage dxfMessage =
					new DxfMessage(DxfStatus.UnknownEntity, Severity.Warning);
				dxfMessage.Parameters.Add("Entity", unsupportedObject.Name);
				dxfMessage.Parameters.Add("Count", unsupportedObject.Count);
				messages.Add(dxfMessage);
			}
		}
	}
}

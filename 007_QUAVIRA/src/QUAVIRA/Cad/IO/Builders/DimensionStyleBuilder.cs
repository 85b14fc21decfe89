/*
 * Collects a dimension style's references while a DXF file is read and links them once all objects
 * exist, and separately applies dimension-style overrides carried in extended data. During
 * reading, each referenced text style, arrow block and line type is stored as a handle, a name, or
 * both. ResolveReferences later turns these into model objects, trying the handle first and the
 * name only when the handle is zero. ApplyExtendedData is static and works on any overrides
 * object: it finds a marked list of code/value pairs in the extended data and copies each
 * recognised code into the matching override property, resolving block, text style and line type
 * references through the reader.
 */
using System;
using System.Text;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.IO.Builders {
	internal class DimensionStyleBuilder : HandledObjectBuilder {
		/// <summary>
		/// Each reference is kept as a name and handle pair; a handle of zero means none was read,
		/// and a null or empty name means the same for the name.
		/// </summary>
		private string textStyleName;
		private ulong textStyleHandle;
		private string leaderArrowBlockName;
		private ulong leaderArrowBlockHandle;
		private string arrowBlockName;
		private ulong arrowBlockHandle;
		private string firstArrowBlockName;
		private ulong firstArrowBlockHandle;
		private string secondArrowBlockName;
		private ulong secondArrowBlockHandle;
		private string dimensionLineLineTypeName;
		private ulong dimensionLineLineTypeHandle;
		private string firstExtensionLineLineTypeName;
		private ulong firstExtensionLineLineTypeHandle;
		private string secondExtensionLineLineTypeName;
		private ulong secondExtensionLineLineTypeHandle;

		public string TextStyleName {
			get {
				return textStyleName;
			}
			set {
				textStyleName = value;
			}
		}

		public ulong TextStyleHandle {
			get {
				return textStyleHandle;
			}
			set {
				textStyleHandle = value;
			}
		}

		public string LeaderArrowBlockName {
			get {
				return leaderArrowBlockName;
			}
			set {
				leaderArrowBlockName = value;
			}
		}

		public ulong LeaderArrowBlockHandle {
			get {
				return leaderArrowBlockHandle;
			}
			set {
				leaderArrowBlockHandle = value;
			}
		}

		public string ArrowBlockName {
			get {
				return arrowBlockName;
			}
			set {
				arrowBlockName = value;
			}
		}

		public ulong ArrowBlockHandle {
			get {
				return arrowBlockHandle;
			}
			set {
				arrowBlockHandle = value;
			}
		}

		public string FirstArrowBlockName {
			get {
				return firstArrowBlockName;
			}
			set {
				firstArrowBlockName = value;
			}
		}

		public ulong FirstArrowBlockHandle {
			get {
				return firstArrowBlockHandle;
			}
			set {
				firstArrowBlockHandle = value;
			}
		}

		public string SecondArrowBlockName {
			get {
				return secondArrowBlockName;
			}
			set {
				secondArrowBlockName = value;
			}
		}

		public ulong SecondArrowBlockHandle {
			get {
				return secondArrowBlockHandle;
			}
			set {
				secondArrowBlockHandle = value;
			}
		}

		public string DimensionLineLineTypeName {
			get {
				return dimensionLineLineTypeName;
			}
			set {
				dimensionLineLineTypeName = value;
			}
		}

		public ulong DimensionLineLineTypeHandle {
			get {
				return dimensionLineLineTypeHandle;
			}
			set {
				dimensionLineLineTypeHandle = value;
			}
		}

		public string FirstExtensionLineLineTypeName {
			get {
				return firstExtensionLineLineTypeName;
			}
			set {
				firstExtensionLineLineTypeName = value;
			}
		}

		public ulong FirstExtensionLineLineTypeHandle {
			get {
				return firstExtensionLineLineTypeHandle;
			}
			set {
				firstExtensionLineLineTypeHandle = value;
			}
		}

		public string SecondExtensionLineLineTypeName {
			get {
				return secondExtensionLineLineTypeName;
			}
			set {
				secondExtensionLineLineTypeName = value;
			}
		}

		public ulong SecondExtensionLineLineTypeHandle {
			get {
				return secondExtensionLineLineTypeHandle;
			}
			set {
				secondExtensionLineLineTypeHandle = value;
			}
		}

		/// <summary>
		/// The style goes to the base builder, and ResolveReferences reads it back from
		/// HandledObject as a DxfDimensionStyle.
		/// </summary>
		public DimensionStyleBuilder(DxfDimensionStyle dimensionStyle)
			: base(dimensionStyle) {
		}

		/// <summary>
		/// Works in two stages: first it finds a String value equal to the marker from StringLookup
		/// and takes the value right after it as the override list, then it walks that list as
		/// pairs of an Int16 code and its value. Example: Values of [marker, {Int16 40, Double 2.5,
		/// Int16 176, Int16 1}] set ScaleFactor to 2.5 and DimensionLineColor from color index 1.
		/// </summary>
		public static void ApplyExtendedData(DxfDimensionStyleOverrides overrides, DxfExtendedData extendedData, DxfReaderBase reader) {
			DxfExtendedData.ValueCollection valueCollection = null;
			// Only the first marker counts: the loop breaks on it whether or not a collection
			// follows.
			for (int i = 0; i < extendedData.Values.Count; i++) {
				DxfExtendedData.String @string = extendedData.Values[i] as DxfExtendedData.String;
				if (@string == null || !(@string.Value == StringLookup.GetString(89120))) {
					continue;
				}
				// A marker that is the last value, or that is followed by something other than a
				// ValueCollection, leaves valueCollection null.
				int num = i + 1;
				if (num < extendedData.Values.Count) {
					valueCollection = extendedData.Values[num] as DxfExtendedData.ValueCollection;
				}
				break;
			}
			// Without an override list nothing is applied and no message is added.
			if (valueCollection == null) {
				return;
			}
			// Even indexes hold codes and odd indexes hold their values, so j steps by two.
			for (int j = 0; j < valueCollection.Count; j += 2) {
				DxfExtendedData.Int16 int2 = valueCollection[j] as DxfExtendedData.Int16;
				// A code that isn't an Int16 breaks the pairing, so a message naming the found
				// type, the expected Int16 type and the overrides goes to the reader's messages,
				// and the rest of the list is skipped.
				if (int2 == null) {
					DxfMessage dxfMessage = new DxfMessage(DxfStatus.InvalidXDataValueType, Severity.Error, StringLookup.GetString(89114), valueCollection[j].GetType());
					dxfMessage.Parameters.Add(StringLookup.GetString(89088), typeof(DxfExtendedData.Int16));
					dxfMessage.Parameters.Add(StringLookup.GetString(89598), overrides);
					reader.Messages.Add(dxfMessage);
					break;
				}
				short num2 = int2.Value;
				int num3 = j + 1;
				// A trailing code with no value is ignored; continue then ends the loop because j
				// passes Count.
				if (num3 >= valueCollection.Count) {
					continue;
				}
				IExtendedDataValue extendedDataValue = valueCollection[num3];
				// Codes not listed below are skipped silently. Each case casts the value to the
				// type its code expects; a value of another extended-data type makes the cast
				// throw InvalidCastException, so later pairs are not applied.
				switch (num2) {
				case 3:
					overrides.PostFix = ((DxfExtendedData.String)extendedDataValue).Value;
					break;
				case 4:
					overrides.AlternateDimensioningSuffix = ((DxfExtendedData.String)extendedDataValue).Value;
					break;
				// Codes 5 to 7 name arrow blocks. A null or empty name leaves the current block in
				// place; otherwise FindArrowBlock looks it up, and a null result clears the block.
				case 5: {
						string text3 = ((DxfExtendedData.String)extendedDataValue).Value;
						if (!string.IsNullOrEmpty(text3)) {
							overrides.ArrowBlock = FindArrowBlock(reader, text3);
						}
						break;
					}
				case 6: {
						string text2 = ((DxfExtendedData.String)extendedDataValue).Value;
						if (!string.IsNullOrEmpty(text2)) {
							overrides.FirstArrowBlock = FindArrowBlock(reader, text2);
						}
						break;
					}
				case 7: {
						string text = ((DxfExtendedData.String)extendedDataValue).Value;
						if (!string.IsNullOrEmpty(text)) {
							overrides.SecondArrowBlock = FindArrowBlock(reader, text);
						}
						break;
					}
				// Codes 40 to 50 carry Double values, which are copied as they are.
				case 40:
					overrides.ScaleFactor = ((DxfExtendedData.Double)extendedDataValue).Value;
					break;
				case 41:
					overrides.ArrowSize = ((DxfExtendedData.Double)extendedDataValue).Value;
					break;
				case 42:
					overrides.ExtensionLineOffset = ((DxfExtendedData.Double)extendedDataValue).Value;
					break;
				case 43:
					overrides.DimensionLineIncrement = ((DxfExtendedData.Double)extendedDataValue).Value;
					break;
				case 44:
					overrides.ExtensionLineExtension = ((DxfExtendedData.Double)extendedDataValue).Value;
					break;
				case 45:
					overrides.Rounding = ((DxfExtendedData.Double)extendedDataValue).Value;
					break;
				case 46:
					overrides.DimensionLineExtension = ((DxfExtendedData.Double)extendedDataValue).Value;
					break;
				case 47:
					overrides.PlusTolerance = ((DxfExtendedData.Double)extendedDataValue).Value;
					break;
				case 48:
					overrides.MinusTolerance = ((DxfExtendedData.Double)extendedDataValue).Value;
					break;
				case 49:
					overrides.FixedExtensionLineLength = ((DxfExtendedData.Double)extendedDataValue).Value;
					break;
				case 50:
					overrides.JoggedRadiusDimensionTransverseSegmentAngle = ((DxfExtendedData.Double)extendedDataValue).Value;
					break;
				case 69:
					overrides.TextBackgroundFillMode = (DimensionTextBackgroundFillMode)((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				// Colors arrive as an Int16 color index and are turned into a Color with
				// CreateFromColorIndex.
				case 70:
					overrides.TextBackgroundColor = Color.CreateFromColorIndex(((DxfExtendedData.Int16)extendedDataValue).Value);
					break;
				// These flags are true only for exactly 1, so a stored 2 or -1 reads as false.
				case 71:
					overrides.GenerateTolerances = ((DxfExtendedData.Int16)extendedDataValue).Value == 1;
					break;
				case 72:
					overrides.LimitsGeneration = ((DxfExtendedData.Int16)extendedDataValue).Value == 1;
					break;
				case 73:
					overrides.TextInsideHorizontal = ((DxfExtendedData.Int16)extendedDataValue).Value == 1;
					break;
				case 74:
					overrides.TextOutsideHorizontal = ((DxfExtendedData.Int16)extendedDataValue).Value == 1;
					break;
				case 75:
					overrides.SuppressFirstExtensionLine = ((DxfExtendedData.Int16)extendedDataValue).Value == 1;
					break;
				case 76:
					overrides.SuppressSecondExtensionLine = ((DxfExtendedData.Int16)extendedDataValue).Value == 1;
					break;
				case 77:
					overrides.TextVerticalAlignment = (DimensionTextVerticalAlignment)(byte)((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				case 78:
					overrides.ZeroHandling = (ZeroHandling)(byte)((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				case 79:
					overrides.AngularZeroHandling = (ZeroHandling)(byte)((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				case 90:
					overrides.ArcLengthSymbolPosition = (ArcLengthSymbolPosition)((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				case 140:
					overrides.TextHeight = ((DxfExtendedData.Double)extendedDataValue).Value;
					break;
				case 141:
					overrides.CenterMarkSize = ((DxfExtendedData.Double)extendedDataValue).Value;
					break;
				case 142:
					overrides.TickSize = ((DxfExtendedData.Double)extendedDataValue).Value;
					break;
				case 143:
					overrides.AlternateUnitScaleFactor = ((DxfExtendedData.Double)extendedDataValue).Value;
					break;
				case 144:
					overrides.LinearScaleFactor = ((DxfExtendedData.Double)extendedDataValue).Value;
					break;
				case 145:
					overrides.TextVerticalPosition = ((DxfExtendedData.Double)extendedDataValue).Value;
					break;
				case 146:
					overrides.ToleranceScaleFactor = ((DxfExtendedData.Double)extendedDataValue).Value;
					break;
				case 147:
					overrides.DimensionLineGap = ((DxfExtendedData.Double)extendedDataValue).Value;
					break;
				case 148:
					overrides.AlternateUnitRounding = ((DxfExtendedData.Double)extendedDataValue).Value;
					break;
				case 170:
					overrides.AlternateUnitDimensioning = ((DxfExtendedData.Int16)extendedDataValue).Value == 1;
					break;
				case 171:
					overrides.AlternateUnitDecimalPlaces = ((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				case 172:
					overrides.TextOutsideExtensions = ((DxfExtendedData.Int16)extendedDataValue).Value == 1;
					break;
				case 173:
					overrides.SeparateArrowBlocks = ((DxfExtendedData.Int16)extendedDataValue).Value == 1;
					break;
				case 174:
					overrides.TextInsideExtensions = ((DxfExtendedData.Int16)extendedDataValue).Value == 1;
					break;
				case 175:
					overrides.SuppressOutsideExtensions = ((DxfExtendedData.Int16)extendedDataValue).Value == 1;
					break;
				case 176: {
						overrides.DimensionLineColor = Color.CreateFromColorIndex(((DxfExtendedData.Int16)extendedDataValue).Value);
						break;
					}
				case 177: {
						overrides.ExtensionLineColor = Color.CreateFromColorIndex(((DxfExtendedData.Int16)extendedDataValue).Value);
						break;
					}
				case 178: {
						overrides.TextColor = Color.CreateFromColorIndex(((DxfExtendedData.Int16)extendedDataValue).Value);
						break;
					}
				case 179:
					overrides.AngularDimensionDecimalPlaces = ((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				// Unlike its neighbours, DecimalPlaces goes through Convert.ToInt16 on
				// ValueObject, so any convertible numeric type is accepted; for example an Int32
				// of 4 gives 4, and a value out of Int16 range throws OverflowException.
				case 271:
					overrides.DecimalPlaces = Convert.ToInt16(extendedDataValue.ValueObject);
					break;
				case 272:
					overrides.ToleranceDecimalPlaces = ((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				case 273:
					overrides.AlternateUnitFormat = (AlternateUnitFormat)((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				case 274:
					overrides.AlternateUnitToleranceDecimalPlaces = ((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				case 275:
					overrides.AngularUnit = (AngularUnit)((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				case 276:
					overrides.FractionFormat = (FractionFormat)((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				case 277:
					overrides.LinearUnitFormat = (LinearUnitFormat)((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				// The Int16 is taken as a character code, so 44 becomes ','.
				case 278:
					overrides.DecimalSeparator = (char)((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				case 279:
					overrides.TextMovement = (TextMovement)((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				case 280:
					overrides.TextHorizontalAlignment = (DimensionTextHorizontalAlignment)(byte)((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				case 281:
					overrides.SuppressFirstDimensionLine = ((DxfExtendedData.Int16)extendedDataValue).Value == 1;
					break;
				case 282:
					overrides.SuppressSecondDimensionLine = ((DxfExtendedData.Int16)extendedDataValue).Value == 1;
					break;
				case 283:
					overrides.ToleranceAlignment = (ToleranceAlignment)(byte)((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				case 284:
					overrides.ToleranceZeroHandling = (ZeroHandling)(byte)((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				case 285:
					overrides.AlternateUnitZeroHandling = (ZeroHandling)(byte)((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				case 286:
					overrides.AlternateUnitToleranceZeroHandling = (ZeroHandling)(byte)((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				case 288:
					overrides.CursorUpdate = (CursorUpdate)(byte)((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				case 289:
					overrides.ArrowsTextFit = (ArrowsTextFitType)(byte)((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				// Any non-zero value counts as true here, so 2 gives true, unlike the flags above
				// that need exactly 1.
				case 290:
					overrides.IsExtensionLineLengthFixed = ((DxfExtendedData.Int16)extendedDataValue).Value != 0;
					break;
				// Codes 340 to 347 hold references resolved by GetReferencedObject. For the text
				// style, an unresolved or wrongly typed object leaves the current style in place.
				case 340: {
						DxfTextStyle dxfTextStyle = GetReferencedObject(reader, extendedDataValue) as DxfTextStyle;
						if (dxfTextStyle != null) {
							overrides.TextStyle = dxfTextStyle;
						}
						break;
					}
				// The four arrow-block codes assign the result even when it is null, so an
				// unresolved handle clears any block set earlier, including one set by codes 5 to
				// 7 in the same list.
				case 341: {
						DxfBlock leaderArrowBlock = GetReferencedObject(reader, extendedDataValue) as DxfBlock;
						overrides.LeaderArrowBlock = leaderArrowBlock;
						break;
					}
				case 342: {
						DxfBlock arrowBlock = GetReferencedObject(reader, extendedDataValue) as DxfBlock;
						overrides.ArrowBlock = arrowBlock;
						break;
					}
				case 343: {
						DxfBlock firstArrowBlock = GetReferencedObject(reader, extendedDataValue) as DxfBlock;
						overrides.FirstArrowBlock = firstArrowBlock;
						break;
					}
				case 344: {
						DxfBlock secondArrowBlock = GetReferencedObject(reader, extendedDataValue) as DxfBlock;
						overrides.SecondArrowBlock = secondArrowBlock;
						break;
					}
				// Like the text style, line types change only when the reference resolves to a
				// DxfLineType.
				case 345: {
						DxfLineType dxfLineType2 = GetReferencedObject(reader, extendedDataValue) as DxfLineType;
						if (dxfLineType2 != null) {
							overrides.DimensionLineLineType = dxfLineType2;
						}
						break;
					}
				case 346: {
						DxfLineType dxfLineType = GetReferencedObject(reader, extendedDataValue) as DxfLineType;
						if (dxfLineType != null) {
							overrides.FirstExtensionLineLineType = dxfLineType;
						}
						break;
					}
				case 347: {
						DxfLineType dxfLineType3 = GetReferencedObject(reader, extendedDataValue) as DxfLineType;
						if (dxfLineType3 != null) {
							overrides.SecondExtensionLineLineType = dxfLineType3;
						}
						break;
					}
				// Line weights are copied straight from the Int16 value.
				case 371:
					overrides.DimensionLineWeight = ((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				case 372:
					overrides.ExtensionLineWeight = ((DxfExtendedData.Int16)extendedDataValue).Value;
					break;
				}
			}
		}

		/// <summary>
		/// Looks the name up as given. When that finds nothing, it tries once more with a fixed
		/// prefix from StringLookup in front, unless the name already starts with that prefix.
		/// Returns null when both lookups fail.
		/// </summary>
		private static DxfBlock FindArrowBlock(DxfReaderBase reader, string name) {
			DxfBlock dxfBlock = reader.Model.GetBlockWithName(name);
			if (dxfBlock == null && !name.StartsWith(StringLookup.GetString(89575))) {
				dxfBlock = reader.Model.GetBlockWithName(StringLookup.GetString(89575) + name);
			}
			return dxfBlock;
		}

		/// <summary>
		/// Accepts a reference in either form extended data may hold. A DatabaseHandle yields the
		/// object already stored in its Value, while a String is parsed as a handle and looked up
		/// through the reader; any other value type, or a string that parses to zero, gives null.
		/// </summary>
		private static DxfHandledObject GetReferencedObject(DxfReaderBase reader, IExtendedDataValue value) {
			DxfExtendedData.DatabaseHandle databaseHandle = value as DxfExtendedData.DatabaseHandle;
			DxfHandledObject dxfHandledObject = null;
			if (databaseHandle != null) {
				dxfHandledObject = databaseHandle.Value;
			} else {
				DxfExtendedData.String @string = value as DxfExtendedData.String;
				ulong num = ((@string == null) ? 0u : DxfHandledObject.Parse(@string.Value));
				if (num != 0) {
					dxfHandledObject = reader.FindObjectByHandle(num);
				}
			}
			return dxfHandledObject;
		}

		/// <summary>
		/// Needs every referenced object to be loaded, so handles and names can be found. The base
		/// step runs first, then InitializeReferences on the model, and only after those are the
		/// references read for this style assigned.
		/// </summary>
		public override void ResolveReferences(DxfReaderBase reader) {
			base.ResolveReferences(reader);
			DxfDimensionStyle dxfDimensionStyle = (DxfDimensionStyle)base.HandledObject;
			dxfDimensionStyle.InitializeReferences(reader.Model);
			// For each reference a non-zero handle wins and the name is tried only when the handle
			// is zero; the name is not used as a fallback when a handle finds nothing. The text
			// style is replaced only on a successful lookup.
			if (TextStyleHandle != 0) {
				DxfTextStyle dxfTextStyle = reader.GetHandledObject<DxfTextStyle>(TextStyleHandle);
				if (dxfTextStyle != null) {
					dxfDimensionStyle.TextStyle = dxfTextStyle;
				}
			} else if (!string.IsNullOrEmpty(TextStyleName)) {
				DxfTextStyle textStyleWithName = reader.Model.GetTextStyleWithName(TextStyleName);
				if (textStyleWithName != null) {
					dxfDimensionStyle.TextStyle = textStyleWithName;
				}
			}
			// Unlike the text style, blocks and line types take the lookup result even when it is
			// null.
			if (LeaderArrowBlockHandle != 0) {
				DxfBlock dxfBlock = reader.GetHandledObject<DxfBlock>(LeaderArrowBlockHandle);
				dxfDimensionStyle.LeaderArrowBlock = dxfBlock;
			} else if (!string.IsNullOrEmpty(LeaderArrowBlockName)) {
				dxfDimensionStyle.LeaderArrowBlock = reader.Model.GetBlockWithName(LeaderArrowBlockName);
			}
			if (ArrowBlockHandle != 0) {
				dxfDimensionStyle.ArrowBlock = reader.GetHandledObject<DxfBlock>(ArrowBlockHandle);
			} else if (!string.IsNullOrEmpty(ArrowBlockName)) {
				dxfDimensionStyle.ArrowBlock = reader.Model.GetBlockWithName(ArrowBlockName);
			}
			if (FirstArrowBlockHandle != 0) {
				dxfDimensionStyle.FirstArrowBlock = reader.GetHandledObject<DxfBlock>(FirstArrowBlockHandle);
			} else if (!string.IsNullOrEmpty(FirstArrowBlockName)) {
				dxfDimensionStyle.FirstArrowBlock = reader.Model.GetBlockWithName(FirstArrowBlockName);
			}
			if (SecondArrowBlockHandle != 0) {
				dxfDimensionStyle.SecondArrowBlock = reader.GetHandledObject<DxfBlock>(SecondArrowBlockHandle);
			} else if (!string.IsNullOrEmpty(SecondArrowBlockName)) {
				dxfDimensionStyle.SecondArrowBlock = reader.Model.GetBlockWithName(SecondArrowBlockName);
			}
			if (DimensionLineLineTypeHandle != 0) {
				dxfDimensionStyle.DimensionLineLineType = reader.GetHandledObject<DxfLineType>(DimensionLineLineTypeHandle);
			} else if (!string.IsNullOrEmpty(DimensionLineLineTypeName)) {
				dxfDimensionStyle.DimensionLineLineType = reader.Model.GetLineTypeWithName(DimensionLineLineTypeName);
			}
			if (FirstExtensionLineLineTypeHandle != 0) {
				dxfDimensionStyle.FirstExtensionLineLineType = reader.GetHandledObject<DxfLineType>(FirstExtensionLineLineTypeHandle);
			} else if (!string.IsNullOrEmpty(FirstExtensionLineLineTypeName)) {
				dxfDimensionStyle.FirstExtensionLineLineType = reader.Model.GetLineTypeWithName(FirstExtensionLineLineTypeName);
			}
			if (SecondExtensionLineLineTypeHandle != 0) {
				dxfDimensionStyle.SecondExtensionLineLineType = reader.GetHandledObject<DxfLineType>(SecondExtensionLineLineTypeHandle);
			} else if (!string.IsNullOrEmpty(SecondExtensionLineLineTypeName)) {
				dxfDimensionStyle.SecondExtensionLineLineType = reader.Model.GetLineTypeWithName(SecondExtensionLineLineTypeName);
			}
		}
	}
}

using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Objects {
	internal class EmptyObject {
	}

	/// <summary>
	/// Represents the settings for a section type.
	/// </summary>
	public class SectionGeometrySettings {

		// ____________________________________________________________  members

		SectionTypeFlags sectionTypeFlags;

		SectionGeometryFlags sectionGeometryFlags;

		bool visibility;
		bool hiddenLine;
		bool hatchVisibility;
		bool divisionLines;
		Color color;
		string layerName = StringLookup.GetString(24274);
		string lineTypeName = string.Empty;
		double lineTypeScale = 1.0;
		string plotStyleName;
		short lineWeight = -1;
		short faceTransparency;
		short edgeTransparency;
		HatchPatternType hatchPatternType;
		string hatchPatternName;
		double hatchAngleDegrees;
		double hatchScale = 1.0;
		double hatchSpacing = 1.0;

		// ____________________________________________________________  API

		internal const string SectionGeometryMarker = "SectionGeometrySettings";

		internal const string SectionGeometryEndMarker = "SectionTypeSettingsEnd";

		/// <summary>
		/// Gets or sets the section type flags.
		/// </summary>
		public SectionTypeFlags SectionTypeFlags {
			get {
				return sectionTypeFlags;
			}
			set {
				sectionTypeFlags = value;
			}
		}

		/// <summary>
		/// Gets or sets section geometry type flags.
		/// </summary>
		public SectionGeometryFlags SectionGeometryFlags {
			get {
				return sectionGeometryFlags;
			}
			set {
				sectionGeometryFlags = value;
			}
		}

		/// <summary>
		/// Get or sets the value that controls whether the section geometry in this section type is visible.
		/// </summary>
		public bool Visibility {
			get {
				return visibility;
			}
			set {
				visibility = value;
			}
		}

		/// <summary>
		/// Get or sets the value that controls whether the section geometry in this section type is displayed as hidden.
		/// </summary>
		public bool HiddenLine {
			get {
				return hiddenLine;
			}
			set {
				hiddenLine = value;
			}
		}

		/// <summary>
		/// Get or sets the value that controls whether the hatch of the section geometry in this section type is visible.
		/// </summary>
		public bool HatchVisibility {
			get {
				return hatchVisibility;
			}
			set {
				hatchVisibility = value;
			}
		}

		/// <summary>
		/// Get or sets the value that controls whether division lines are displayed in the section geometry in this section type .
		/// </summary>
		public bool DivisionLines {
			get {
				return divisionLines;
			}
			set {
				divisionLines = value;
			}
		}

		/// <summary>
		/// Gets or sets the color of the section geometry in this section type.
		/// </summary>
		public Color Color {
			get {
				return color;
			}
			set {
				color = value;
			}
		}

		/// <summary>
		/// Gets or sets the layer name of the section geometry in this section type.
		/// </summary>
		public string LayerName {
			get {
				return layerName;
			}
			set {
				layerName = value;
			}
		}

		/// <summary>
		/// Gets or sets the line type name of the section geometry in this section type.
		/// </summary>
		public string LineTypeName {
			get {
				return lineTypeName;
			}
			set {
				lineTypeName = value;
			}
		}

		/// <summary>
		/// Gets or sets the line type scale of the section geometry in this section type.
		/// </summary>
		public double LineTypeScale {
			get {
				return lineTypeScale;
			}
			set {
				lineTypeScale = value;
			}
		}

		/// <summary>
		/// Gets or sets the plot style name of the section geometry in this section type.
		/// </summary>
		public string PlotStyleName {
			get {
				return plotStyleName;
			}
			set {
				plotStyleName = value;
			}
		}

		/// <summary>
		/// Gets or sets the line weight of the section geometry in this section type.
		/// </summary>
		public short LineWeight {
			get {
				return lineWeight;
			}
			set {
				lineWeight = value;
			}
		}

		/// <summary>
		/// Gets or sets the face transparency of the section geometry in this section type.
		/// </summary>
		public short FaceTransparency {
			get {
				return faceTransparency;
			}
			set {
				faceTransparency = value;
			}
		}

		/// <summary>
		/// Gets or sets the edge transparency of the section geometry in this section type.
		/// </summary>
		public short EdgeTransparency {
			get {
				return edgeTransparency;
			}
			set {
				edgeTransparency = value;
			}
		}

		/// <summary>
		/// Gets or sets the hatch pattern of the section geometry in this section type.
		/// </summary>
		public HatchPatternType HatchPatternType {
			get {
				return hatchPatternType;
			}
			set {
				hatchPatternType = value;
			}
		}

		/// <summary>
		/// Gets or sets the hatch pattern name of the section geometry in this section type.
		/// </summary>
		public string HatchPatterName {
			get {
				return hatchPatternName;
			}
			set {
				hatchPatternName = value;
			}
		}

		/// <summary>
		/// Gets or sets the hatch angle of the section geometry in this section type.
		/// </summary>
		public double HatchAngleDegrees {
			get {
				return hatchAngleDegrees;
			}
			set {
				hatchAngleDegrees = value;
			}
		}

		/// <summary>
		/// Gets or sets the hatch scale of the section geometry in this section type.
		/// </summary>
		public double HatchScale {
			get {
				return hatchScale;
			}
			set {
				hatchScale = value;
			}
		}

		/// <summary>
		/// Gets or sets the hatch spacing of the section geometry in this section type.
		/// </summary>
		public double HatchSpacing {
			get {
				return hatchSpacing;
			}
			set {
				hatchSpacing = value;
			}
		}

		/// <summary>
		/// Clones this object.
		/// </summary>
		/// <returns>A clone of this object.</returns>
		public SectionGeometrySettings Clone(
			CloneContext cloneContext	// The clone context.
		) {
			SectionGeometrySettings clone = new SectionGeometrySettings();
			clone.CopyFrom(this, cloneContext);
			return clone;
		}

		/// <summary>
		/// Copies this object from some other object
		/// </summary>
		/// <param name="from">The other object.</param>
		/// <param name="cloneContext">The clone context.</param>
		public void CopyFrom(
			SectionGeometrySettings from,	// The other object.
			CloneContext cloneContext	// The clone context.
		) {
			sectionTypeFlags = from.sectionTypeFlags;
			sectionGeometryFlags = from.sectionGeometryFlags;
			visibility = from.visibility;
			hiddenLine = from.hiddenLine;
			hatchVisibility = from.hatchVisibility;
			divisionLines = from.divisionLines;
			color = from.color;
			layerName = from.layerName;
			lineTypeName = from.lineTypeName;
			lineTypeScale = from.lineTypeScale;
			plotStyleName = from.plotStyleName;
			lineWeight = from.lineWeight;
			faceTransparency = from.faceTransparency;
			edgeTransparency = from.edgeTransparency;
			hatchPatternType = from.hatchPatternType;
			hatchPatternName = from.hatchPatternName;
			hatchAngleDegrees = from.hatchAngleDegrees;
			hatchScale = from.hatchScale;
			hatchSpacing = from.hatchSpacing;
		}

		// ____________________________________________________________  internals

		internal void ReadFrom(
			DxfReader reader	// The DXF reader.
		) {
			// The first group is the block marker, written with group code 2, on which the enclosing
			// block hands over. Skipping it keeps case 2 in ReadGroup from storing the marker text
			// as the hatch pattern name.
			reader.AdvanceToken();
			while (!IsEndOfSection(reader)) {
				// ReadGroup always consumes the current group and returns true, so this fallback
				// skip is not reached.
				if (!ReadGroup(reader)) {
					reader.AdvanceToken();
				}
			}
		}

		internal bool IsEndOfSection(
			DxfReader reader	// The DXF reader.
		) {
			GroupValue group = reader.CurrentToken;
			return reader.AtValueOrEnd() ||
				group.GroupCode == 3 && (string)group.Value == StringLookup.GetString(23847);
		}

		bool ReadGroup(
			DxfReader reader	// The DXF reader.
		) {
			bool reset;
			int groupCode;
			reset = false;
			switch (reader.CurrentToken.GroupCode) {
				// Groups 90 and 91 are cast straight to the enums, so bits with no named member
				// are kept and written back unchanged.
				case 90: {
						sectionTypeFlags = (SectionTypeFlags)(int)reader.CurrentToken.Value;
						break;
					}
				case 91: {
						sectionGeometryFlags = (SectionGeometryFlags)(int)reader.CurrentToken.Value;
						break;
					}
				case 92: {
						groupCode = (int)reader.CurrentToken.Value;
						// Group 92 packs the four display booleans into bits. See SetDisplayFlags.
						SetDisplayFlags(groupCode);
						break;
					}

				case 63: {
						color = Color.CreateFromColorIndex((short)reader.CurrentToken.Value);
						break;
					}
				case 421: {	// Direct color.
						int dcolor = (int)reader.CurrentToken.Value;
						// This value, which is 0xFF000000 as a signed int, is ignored, so the
						// color from group 63 remains. Any other value replaces that color with an
						// RGB one.
						if (dcolor != -16777216) {
							color = Color.CreateFromRgb(dcolor);
						}
						break;
					}
				case 8: {	// Layer name.
						layerName = (string)reader.CurrentToken.Value;
						break;
					}
				case 6: {	// Linetype name.
						lineTypeName = (string)reader.CurrentToken.Value;
						break;
					}
				case 40: {	// Line type scale.
						lineTypeScale = (double)reader.CurrentToken.Value;
						break;
					}
				case 1: {	// Plot style name.
						plotStyleName = (string)reader.CurrentToken.Value;
						break;
					}
				case 370: {	// Line weight.
						lineWeight = (short)reader.CurrentToken.Value;
						break;
					}
				case 70: {	// Face transparency.
						faceTransparency = (short)reader.CurrentToken.Value;
						break;
					}
				case 71: {	// Edge transparency.
						edgeTransparency = (short)reader.CurrentToken.Value;
						break;
					}
				case 72: {	// Hatch pattern type.
						// The same short to ushort cast as in ReadDwg, so a stored -25536 becomes
						// pattern type 40000.
						hatchPatternType = (HatchPatternType)(ushort)(short)reader.CurrentToken.Value;
						break;
					}
				case 2: {	// Hatch pattern name.
						hatchPatternName = (string)reader.CurrentToken.Value;
						break;
					}
				case 41: {	// Hatch pattern angle.
						hatchAngleDegrees = (double)reader.CurrentToken.Value;
						break;
					}
				case 42: {	// Hatch pattern scale.
						hatchScale = (double)reader.CurrentToken.Value;
						break;
					}
				case 43: {	// Hatch pattern spacing.
						hatchSpacing = (double)reader.CurrentToken.Value;
						break;
					}
			}
			// reset is never set in this method, so every group, handled or not, is consumed
			// exactly once here.
			if (!reset) {
				reader.AdvanceToken();
			}
			// This always returns true, because unknown group codes are consumed by the skip above
			// rather than by the caller.
			return true;
		} // ReadGroup(…)

		/// <summary>
		/// Every field written here must also be handled in ReadGroup, in both DWG methods and in
		/// CopyFrom. DXF tags each value by group code, while DWG depends on position alone.
		/// </summary>
		internal void WriteDxf(
			DxfWriter writer	// The DXF writer.
		) {
			// The marker uses group code 2, the code on which the enclosing block's ReadGroup hands
			// over, and the same code as the hatch pattern name below. ReadFrom relies on the
			// marker coming first so it can skip it.
			writer.WriteValue(2, StringLookup.GetString(23811));
			writer.WriteValue(90, (int)sectionTypeFlags);
			writer.WriteValue(91, (int)sectionGeometryFlags);
			writer.WriteValue(92, GetDisplayFlags());
			writer.WriteColor(63, color);
			writer.WriteValue(8, layerName);
			writer.WriteValue(6, lineTypeName);
			writer.WriteValue(40, lineTypeScale);
			writer.WriteValue(1, plotStyleName);
			writer.WriteValue(370, lineWeight);
			writer.WriteValue(70, faceTransparency);
			writer.WriteValue(71, edgeTransparency);
			// The ushort to short cast mirrors ReadGroup case 72, so values above 32767 come back
			// unchanged.
			writer.WriteValue(72, (short)(ushort)hatchPatternType);
			writer.WriteValue(2, hatchPatternName);
			writer.WriteValue(41, hatchAngleDegrees);
			writer.WriteValue(42, hatchScale);
			writer.WriteValue(43, hatchSpacing);
			writer.WriteValue(3, StringLookup.GetString(24313));
		} // WriteDxf(…)

		/// <summary>
		/// ReadDwg overwrites every field. The four display booleans come from the packed int that
		/// is read third.
		/// </summary>
		internal void ReadDwg(
			DwgEntityReader reader	// The DWG reader.
		) {
			DwgBitReader bitReader = reader.CurrentStream;
			// Fields carry no tags in the bit stream, so this order must match WriteDwg field for
			// field.
			sectionTypeFlags = (SectionTypeFlags)bitReader.ReadBitLong();
			sectionGeometryFlags = (SectionGeometryFlags)bitReader.ReadBitLong();
			int value = bitReader.ReadBitLong();
			SetDisplayFlags(value);
			color = bitReader.ReadColor();
			layerName = bitReader.ReadTextString();
			lineTypeName = bitReader.ReadTextString();
			lineTypeScale = bitReader.ReadBitDouble();
			plotStyleName = bitReader.ReadTextString();
			// Line weight is stored as a bit long and narrowed back to short here. WriteDwg widens
			// it the same way.
			lineWeight = (short)bitReader.ReadBitLong();
			faceTransparency = bitReader.ReadBitShort();
			edgeTransparency = bitReader.ReadBitShort();
			// Going through ushort lets enum values above 32767 travel as negative shorts. For
			// example, 40000 is stored as -25536 and read back as 40000.
			hatchPatternType = (HatchPatternType)(ushort)bitReader.ReadBitShort();
			hatchPatternName = bitReader.ReadTextString();
			hatchAngleDegrees = bitReader.ReadBitDouble();
			hatchScale = bitReader.ReadBitDouble();
			hatchSpacing = bitReader.ReadBitDouble();
		} // ReadDwg(…)

		internal void WriteDwg(
			DwgEntityWriter writer	// The DWG writer.
		) {
			DwgBitWriter bitWriter = writer.RecordWriter;
			bitWriter.WriteBitLong((int)sectionTypeFlags);
			bitWriter.WriteBitLong((int)sectionGeometryFlags);
			bitWriter.WriteBitLong(GetDisplayFlags());
			bitWriter.WriteCmColor(color);
			bitWriter.WriteString(layerName);
			bitWriter.WriteString(lineTypeName);
			bitWriter.WriteBitDouble(lineTypeScale);
			bitWriter.WriteString(plotStyleName);
			bitWriter.WriteBitLong(lineWeight);
			bitWriter.WriteBitShort(faceTransparency);
			bitWriter.WriteBitShort(edgeTransparency);
			bitWriter.WriteBitShort((short)(ushort)hatchPatternType);
			bitWriter.WriteString(hatchPatternName);
			bitWriter.WriteBitDouble(hatchAngleDegrees);
			bitWriter.WriteBitDouble(hatchScale);
			bitWriter.WriteBitDouble(hatchSpacing);
		} // WriteDwg(…)

		/// <summary>
		/// Bit 1 is visibility, 2 is hidden line, 4 is hatch visibility and 8 is division lines.
		/// For example, 5 sets visibility and hatch visibility and clears the other two.
		/// </summary>
		void SetDisplayFlags(int value) {
			visibility = (value & 1) != 0;
			hiddenLine = (value & 2) != 0;
			hatchVisibility = (value & 4) != 0;
			divisionLines = (value & 8) != 0;
		}

		/// <summary>
		/// This is the inverse of SetDisplayFlags. Bits above 8 are dropped, so a read value of 19
		/// is written back as 3.
		/// </summary>
		int GetDisplayFlags() {
			int value = 0;
			if (visibility) {
				value |= 1;
			}
			if (hiddenLine) {
				value |= 2;
			}
			if (hatchVisibility) {
				value |= 4;
			}
			if (divisionLines) {
				value |= 8;
			}
			return value;
		}
	}

	/// <summary>
	/// Represents a section type definition.
	/// </summary>
	public class SectionTypeSettings {

		// ____________________________________________________________  members

		SectionTypeFlags sectionTypeFlags;
		SectionGenerationFlags sectionGenerationFlags;
		DxfHandledObjectCollection<DxfHandledObject> sourceObjects = new DxfHandledObjectCollection<DxfHandledObject>(null);
		DxfObjectReference destinationBlock = DxfObjectReference.Null;
		string destinationFileName = string.Empty;
		List<SectionGeometrySettings> sectionGeometrySettingsList = new List<SectionGeometrySettings>();

		// ____________________________________________________________  API

		internal const string SectionTypeMarker = "SectionTypeSettings";

		internal const string SectionTypeEndMarker = "SectionTypeSettingsEnd";

		/// <summary>
		/// Gets or sets the section type flags.
		/// </summary>
		public SectionTypeFlags SectionTypeFlags {
			get {
				return sectionTypeFlags;
			}
			set {
				sectionTypeFlags = value;
			}
		}

		/// <summary>
		/// Gets or sets the flags that influence how the sections are generated.
		/// </summary>
		public SectionGenerationFlags SectionGenerationFlags {
			get {
				return sectionGenerationFlags;
			}
			set {
				sectionGenerationFlags = value;
			}
		}

		/// <summary>
		/// The 3D solids and blocks that define the section.
		/// </summary>
		public DxfHandledObjectCollection<DxfHandledObject> SourceObjects {
			get {
				return sourceObjects;
			}
		}

		/// <summary>
		/// Gets or sets the destination block object.
		/// </summary>
		/// <value>The destination block object.</value>
		public DxfHandledObject DestinationBlockObject {
			get {
				return (DxfHandledObject)destinationBlock.Value;
			}
			set {
				destinationBlock = DxfObjectReference.GetReference(value);
			}
		}

		/// <summary>
		/// Gets or sets the name of the DWG of DXF file the section is saved in. Only valid when
		/// SectionTypeFlags contains SingleFileSectionData or MultipleFileSectionData.
		/// </summary>
		public string DestinationFileName {
			get {
				return destinationFileName;
			}
			set {
				destinationFileName = value;
			}
		}

		/// <summary>
		/// The settings for the 3D geometry lines contained in the section.
		/// </summary>
		public IList<SectionGeometrySettings> SectionGeometrySettingsList {
			get {
				return sectionGeometrySettingsList;
			}
		}

		/// <summary>
		/// Clones this object.
		/// </summary>
		/// <returns>A clone of this object.</returns>
		public SectionTypeSettings Clone(
			CloneContext cloneContext	// The clone context.
		) {
			SectionTypeSettings clone = new SectionTypeSettings();
			clone.CopyFrom(this, cloneContext);
			return clone;
		}

		/// <summary>
		/// Copies this object from some other object.
		/// </summary>
		/// <param name="from">The other object.</param>
		/// <param name="cloneContext">The clone context.</param>
		public void CopyFrom(
			SectionTypeSettings from,	// The other object.
			CloneContext cloneContext	// The clone context.
		) {
			sectionTypeFlags = from.sectionTypeFlags;
			sectionGenerationFlags = from.sectionGenerationFlags;
			// Clearing first makes CopyFrom replace the existing source objects instead of
			// appending to them. The same holds for the settings list below.
			sourceObjects.Clear();
			foreach (DxfHandledObject obj in from.sourceObjects) {
				// Each source object is cloned through cloneContext rather than shared with the
				// other instance.
				sourceObjects.Add((DxfHandledObject)obj.Clone(cloneContext));
			}
			// A null destination block stays null instead of being cloned.
			if (from.DestinationBlockObject == null) {
				DestinationBlockObject = null;
			} else {
				DestinationBlockObject = (DxfHandledObject)from.DestinationBlockObject.Clone(cloneContext);
			}
			destinationFileName = from.destinationFileName;
			sectionGeometrySettingsList.Clear();
			foreach (SectionGeometrySettings sectionGSettings in from.sectionGeometrySettingsList) {
				// Each settings entry is copied into a new instance, so later changes to the other
				// object's entries do not reach this list.
				sectionGeometrySettingsList.Add(sectionGSettings.Clone(cloneContext));
			}
		}

		// ____________________________________________________________  internals

		internal void ReadFrom(
			DxfReader reader	// The DXF reader.
		) {
			// The first group is the group 1 marker written by WriteDxf. Skipping it keeps case 1
			// below from taking the marker text as the destination file name.
			reader.AdvanceToken();
			// The loop stops on the closing group 3 without consuming it, so that group is still
			// current when this method returns.
			while (!IsEndOfSection(reader)) {
				if (!ReadGroup(reader)) {
					reader.AdvanceToken();
				}
			}
		}

		/// <summary>
		/// A block ends at the end of input or at a group 3 carrying the closing text. WriteDxf
		/// also writes a group 3 as its last group.
		/// </summary>
		internal bool IsEndOfSection(
			DxfReader reader	// The DXF reader.
		) {
			GroupValue group = reader.CurrentToken;
			return reader.AtValueOrEnd() ||
				group.GroupCode == 3 && (string)group.Value == StringLookup.GetString(24272);
		}

		bool ReadGroup(
			DxfReader reader	// The DXF reader.
		) {
			bool reset;
			reset = false;
			switch (reader.CurrentToken.GroupCode) {
				case 1: {
						destinationFileName = (string)reader.CurrentToken.Value;
						break;
					}

				case 2: {
					string key = (string)reader.CurrentToken.Value;
					if (key == StringLookup.GetString(24265)) {
						SectionGeometrySettings destGeomSettings;
						destGeomSettings = new SectionGeometrySettings();
						sectionGeometrySettingsList.Add(destGeomSettings);
						destGeomSettings.ReadFrom(reader);
						// The nested ReadFrom has already moved the reader past its own groups, so
						// skipping here would drop the first group that follows them.
						reset = true;
					} else {
						// Any other key under group 2 aborts the whole read rather than being
						// skipped.
						throw new DxfException(StringLookup.GetString(24212) + key + StringLookup.GetString(24207));
					}
					break;
				}
				case 90: {
						sectionTypeFlags = (SectionTypeFlags)(int)reader.CurrentToken.Value;
						break;
					}
				case 91: {
						sectionGenerationFlags = (SectionGenerationFlags)(int)reader.CurrentToken.Value;
						break;
					}
				// Counts are not needed on read, because the collection and list grow one entry
				// per 330 reference or nested settings block.
				case 92:
					// Count of source objects.
					break;
				case 93: {
					// Count of section geometry settings.
					break;
				}

				case 330: {	// Reference.
						// The handle is handed to the context together with a callback.
						// sourceObjects receives the reference only when that callback runs, not
						// during this call.
						reader.Builder.AddReferenceResolution((ulong)reader.CurrentToken.Value, AddSourceObject);
						break;
					}
				case 331: {	// Reference.
						reader.Builder.AddReferenceResolution((ulong)reader.CurrentToken.Value, SetDestinationBlock);
						break;
					}
			}
			if (!reset) {
				reader.AdvanceToken();
			}
			return true;
		} // ReadGroup(…)

		/// <summary>
		/// The counts in groups 92 and 93 are written ahead of their entries, but ReadGroup ignores
		/// them.
		/// </summary>
		internal void WriteDxf(
			DxfWriter writer	// The DXF writer.
		) {
			writer.WriteValue(1, StringLookup.GetString(24205));
			writer.WriteValue(90, (int)sectionTypeFlags);
			writer.WriteValue(91, (int)sectionGenerationFlags);
			writer.WriteValue(92, sourceObjects.Count);
			foreach (DxfHandledObject obj in sourceObjects) {
				writer.WriteValue(330, obj.Handle);
			}
			// Group 331 is written only when a destination block is set. On read, a missing 331
			// leaves destinationBlock at DxfObjectReference.Null.
			if (destinationBlock.Value != null) {
				writer.WriteValue(331, destinationBlock.Value.Handle);
			}
			writer.WriteValue(1, destinationFileName);
			writer.WriteValue(93, sectionGeometrySettingsList.Count);
			foreach (SectionGeometrySettings sgs in sectionGeometrySettingsList) {
				sgs.WriteDxf(writer);
			}
			writer.WriteValue(3, StringLookup.GetString(24185));
		}

		internal void ReadDwg(
			DwgEntityReader reader	// The DWG reader.
		) {
			DwgBitReader bitReader = reader.CurrentStream;
			// DWG fields carry no group codes. This order must match WriteDwg exactly, or every
			// later field is read from the wrong bits.
			sectionTypeFlags = (SectionTypeFlags)bitReader.ReadBitLong();
			sectionGenerationFlags = (SectionGenerationFlags)bitReader.ReadBitLong();
			{
				// A zero or negative count reads no handles.
				int count = bitReader.ReadBitLong();
				for (int i = 0; i < count; i++) {
					reader.Context.AddReferenceResolution(bitReader.ReadHandleReference(true), AddDwgSourceObject);
				}
			}
			// The DWG record always holds a destination block handle at this point, so the field
			// order stays fixed whether or not a block is set.
			reader.Context.AddReferenceResolution(bitReader.ReadHandleReference(true), SetDwgDestinationBlock);
			destinationFileName = bitReader.ReadTextString();
			{
				// Each nested settings block is read from the same stream straight after the file
				// name, in the order WriteDwg wrote them.
				int count = bitReader.ReadBitLong();
				for (int i = 0; i < count; i++) {
					SectionGeometrySettings sectionGeometrySettings = new SectionGeometrySettings();
					sectionGeometrySettings.ReadDwg(reader);
					sectionGeometrySettingsList.Add(sectionGeometrySettings);
				}
			}
		} // ReadDwg(…)

		internal void WriteDwg(
			DwgEntityWriter writer	// The DWG writer.
		) {
			DwgBitWriter bitWriter = writer.RecordWriter;
			bitWriter.WriteBitLong((int)sectionTypeFlags);
			bitWriter.WriteBitLong((int)sectionGenerationFlags);
			bitWriter.WriteBitLong(sourceObjects.Count);
			foreach (DxfHandledObject sourceObject in sourceObjects) {
				bitWriter.WriteHardPointerReference(sourceObject);
			}
			// Written even when Value is null, because ReadDwg always reads a handle here.
			bitWriter.WriteHardPointerReference((DxfHandledObject)destinationBlock.Value);
			bitWriter.WriteString(destinationFileName);
			bitWriter.WriteBitLong(sectionGeometrySettingsList.Count);
			foreach (SectionGeometrySettings sectionGeometrySettings in sectionGeometrySettingsList) {
				sectionGeometrySettings.WriteDwg(writer);
			}
		} // WriteDwg(…)

		void AddSourceObject(DxfObjectReference reference) {
			sourceObjects.AddReference(reference);
		}

		void SetDestinationBlock(DxfObjectReference reference) {
			destinationBlock = reference;
		}

		void AddDwgSourceObject(DxfObjectReference reference) {
			sourceObjects.AddReference(reference);
		}

		void SetDwgDestinationBlock(DxfObjectReference reference) {
			destinationBlock = reference;
		}
	}

	/// <summary>
	/// Represents Sun and Sky background parameters.
	/// </summary>
	public class SkyParameters {

		// ____________________________________________________________  members

		bool isEnabled;
		double intensityFactor = 1.0;
		double haze;
		double horizontalHeight;
		double horizontalBlur;
		Color groundColor = Color.CreateFromColorIndex(8);
		Color nightColor = Color.CreateFromColorIndex(178);
		bool aerialPerspective;
		double visibilityDistance = 10000.0;
		double diskScale = 4.0;
		double glowIntensity = 1.0;
		double diskIntensity = 1.0;
		ushort solarDiskSamples = 8;
		QUAVIRA.Math.Vector3D reservedVector;
		double reservedValue1;
		double reservedValue2;

		// ____________________________________________________________  API

		/// <summary>
		/// Gets or sets the value that indicates whether the sky is enabled.
		/// </summary>
		/// <value>The value that indicates whether the sky is enabled or not.</value>
		public bool IsEnabled {
			get {
				return isEnabled;
			}
			set {
				isEnabled = value;
			}
		}

		/// <summary>
		/// Gets or sets the intensity factor. 
		/// </summary>
		/// <value>The value that indicates the intensity of the sun/sky background image.</value>
		public double IntensityFactor {
			get {
				return intensityFactor;
			}
			set {
				intensityFactor = value;
			}
		}

		/// <summary>
		/// Gets or sets the value that sets the thickness of the sky where it meets the horizon.
		/// </summary>
		public double Haze {
			get {
				return haze;
			}
			set {
				haze = value;
			}
		}

		/// <summary>
		/// Gets or sets the value that indicates the height of the horizon. 
		/// </summary>
		public double HorizontalHeight {
			get {
				return horizontalHeight;
			}
			set {
				horizontalHeight = value;
			}
		}

		/// <summary>
		/// Gets or sets the value that indicates how much blur is applied around the horizon.
		/// </summary>
		public double HorizontalBlur {
			get {
				return horizontalBlur;
			}
			set {
				horizontalBlur = value;
			}
		}

		/// <summary>
		/// Gets or sets the color of the ground. Color index 8 by default.
		/// </summary>
		public Color GroundColor {
			get {
				return groundColor;
			}
			set {
				groundColor = value;
			}
		}

		/// <summary>
		/// Gets or sets the color of the night sky where appropriate. Color index 178 by default.
		/// </summary>
		public Color NightColor {
			get {
				return nightColor;
			}
			set {
				nightColor = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether aerial perspective is on or not.
		/// </summary>
		/// <value>The value indicating whether aerial perspective is on or not.</value>
		public bool AerialPerspective {
			get {
				return aerialPerspective;
			}
			set {
				aerialPerspective = value;
			}
		}

		/// <summary>
		/// Gets or sets the value indicating the visibility distance. This effects the aerial perspective amount 
		/// when zooming into or out of the image. 
		/// </summary>
		/// <value>The visibility distance.</value>
		public double VisibilityDistance {
			get {
				return visibilityDistance;
			}
			set {
				visibilityDistance = value;
			}
		}

		/// <summary>
		/// Gets or sets the disk scale. This adjusts the size of the solar disk. 
		/// </summary>
		/// <value>The disk scale.</value>
		public double DiskScale {
			get {
				return diskScale;
			}
			set {
				diskScale = value;
			}
		}

		/// <summary>
		/// Gets or sets the glow intensity.
		/// </summary>
		/// <value>The glow intensity.</value>
		public double GlowIntensity {
			get {
				return glowIntensity;
			}
			set {
				glowIntensity = value;
			}
		}

		/// <summary>
		/// Gets or sets the disk intensity.
		/// </summary>
		/// <value>The disk intensity.</value>
		public double DiskIntensity {
			get {
				return diskIntensity;
			}
			set {
				diskIntensity = value;
			}
		}

		/// <summary>
		/// Gets or sets the solar disk samples. 
		/// </summary>
		/// <value>The solar disk samples.</value>
		public ushort SolarDiskSamples {
			get {
				return solarDiskSamples;
			}
			set {
				solarDiskSamples = value;
			}
		}

		/// <summary>
		/// Copies this object from some other object
		/// </summary>
		/// <param name="o">The other object.</param>
		public void CopyFrom(SkyParameters o) {
			isEnabled = o.isEnabled;
			intensityFactor = o.intensityFactor;
			haze = o.haze;
			horizontalHeight = o.horizontalHeight;
			horizontalBlur = o.horizontalBlur;
			groundColor = o.groundColor;
			nightColor = o.nightColor;
			aerialPerspective = o.aerialPerspective;
			visibilityDistance = o.visibilityDistance;
			diskScale = o.diskScale;
			glowIntensity = o.glowIntensity;
			diskIntensity = o.diskIntensity;
			solarDiskSamples = o.solarDiskSamples;
			// The reserved fields have no public property but are still copied, so a copy keeps
			// them intact.
			reservedVector = o.reservedVector;
			reservedValue1 = o.reservedValue1;
			reservedValue2 = o.reservedValue2;
		}
	} // class SkyParameters
} // namespace

namespace QUAVIRA.Cad.Model.Objects.Internal {
	/// <summary>
	/// Holds one set of position, direction, bounds, softness, opacity and mode values, which can
	/// be read from DWG or from DXF.
	/// </summary>
	internal class CellExtensionData {
		QUAVIRA.Math.Vector3D position;
		QUAVIRA.Math.Vector3D direction;
		double lowerBound;
		double upperBound;
		double softness;
		double opacity;
		int mode;

		public QUAVIRA.Math.Vector3D Position {
			get {
				return position;
			}
			set {
				position = value;
			}
		}

		public QUAVIRA.Math.Vector3D Direction {
			get {
				return direction;
			}
			set {
				direction = value;
			}
		}

		public double LowerBound {
			get {
				return lowerBound;
			}
			set {
				lowerBound = value;
			}
		}

		public double UpperBound {
			get {
				return upperBound;
			}
			set {
				upperBound = value;
			}
		}

		public double Softness {
			get {
				return softness;
			}
			set {
				softness = value;
			}
		}

		public double Opacity {
			get {
				return opacity;
			}
			set {
				opacity = value;
			}
		}

		public int Mode {
			get {
				return mode;
			}
			set {
				mode = value;
			}
		}

		public CellExtensionData Clone() {
			CellExtensionData clone = new CellExtensionData();
			clone.CopyFrom(this);
			return clone;
		}

		public void CopyFrom(
			CellExtensionData from	// The other object.
		) {
			position = from.position;
			direction = from.direction;
			lowerBound = from.lowerBound;
			upperBound = from.upperBound;
			softness = from.softness;
			opacity = from.opacity;
			mode = from.mode;
		}

		internal void ReadDwg(
			DwgEntityReader reader	// The DWG reader.
		) {
			DwgBitReader bitReader = reader.CurrentStream;
			// The bit stream holds these fields without tags, so they must be read in this fixed
			// order.
			position = bitReader.ReadVector3D();
			direction = bitReader.ReadVector3D();
			lowerBound = bitReader.ReadBitDouble();
			upperBound = bitReader.ReadBitDouble();
			softness = bitReader.ReadBitDouble();
			opacity = bitReader.ReadBitDouble();
			mode = bitReader.ReadBitLong();
		}

		internal void ReadDxf(
			DxfReader reader	// The DXF reader.
		) {
			// Reading stops at the group the reader reports as done, or after a group 95 with
			// value 0.
			while (
				!reader.TryMatchString(StringLookup.GetString(24146))
			) {
				bool resetCodeAndValue;
				if (!ReadGroup(reader, out resetCodeAndValue)) {
					reader.AdvanceToken();
				}
				// ReadGroup has already skipped the 95 group, so after this break the reader sits
				// on the group that follows it.
				if (resetCodeAndValue) {
					break;
				}
			}
		}

		bool ReadGroup(
			DxfReader reader,	// The DXF reader.
			out bool done
		) {
			done = false;
			switch (reader.CurrentToken.GroupCode) {
				case 10: {
						position.X = (double)reader.CurrentToken.Value;
						break;
					}
				case 20: {
						position.Y = (double)reader.CurrentToken.Value;
						break;
					}
				case 30: {
						position.Z = (double)reader.CurrentToken.Value;
						break;
					}
				case 11: {
						direction.X = (double)reader.CurrentToken.Value;
						break;
					}
				case 21: {
						direction.Y = (double)reader.CurrentToken.Value;
						break;
					}
				case 31: {
						direction.Z = (double)reader.CurrentToken.Value;
						break;
					}
				case 43: {
						lowerBound = (double)reader.CurrentToken.Value;
						break;
					}
				case 44: {
						upperBound = (double)reader.CurrentToken.Value;
						break;
					}
				case 45: {
						softness = (double)reader.CurrentToken.Value;
						break;
					}
				case 46: {
						opacity = (double)reader.CurrentToken.Value;
						break;
					}
				case 95: {
						int boolValue = (int)reader.CurrentToken.Value;
						// Only a zero value ends the read. A nonzero 95 is consumed and reading
						// goes on.
						done = boolValue == 0;
						break;
					}
			}
			// Every group is consumed here whether or not a case handled it, so the caller's
			// fallback skip is never used.
			reader.AdvanceToken();
			return true;
		} // ReadGroup(…)
	}
}

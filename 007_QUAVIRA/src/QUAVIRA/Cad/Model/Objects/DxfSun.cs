/*
 * Holds a sun light's settings (on/off, color, intensity, shadow casting, date and time, daylight
 * saving, shadow parameters and optional sky parameters) and moves them between the object model,
 * DXF group codes and DWG bit streams. ReadDxfData hands a matching subclass marker to
 * ReadSunData, which passes each group to ReadSunGroup, and WriteDxfData emits the same codes.
 * ReadDwgData and WriteReferences read and write the same fields in one fixed order. Sky
 * parameters are kept apart from the main record, in an xrecord of the extension dictionary that
 * ReadExtensionData loads and WriteExtensionData rebuilds.
 */
using System;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
namespace QUAVIRA.Cad.Model.Objects;

public class DxfSun : DxfObject
{
	private int version = 1;

	private bool isOn;

	private Color color = Color.Default;

	private double intensity = 1.0;

	private bool castShadows = true;

	/// <summary>
	/// Defaults to the current local time, so ReadSunData resets it before DXF groups 91 and 92 are
	/// applied.
	/// </summary>
	private DateTime dateTime = DateTime.Now;

	private bool daylightSavingTime;

	/// <summary>
	/// Never null: the field starts with an instance, the setter rejects null, and CopyFrom copies
	/// into this instance instead of replacing it.
	/// </summary>
	private ShadowParameters shadowParameters = new ShadowParameters();

	/// <summary>
	/// Null means there is no sky xrecord; WriteExtensionData then removes any existing one.
	/// </summary>
	private SkyParameters skyParameters;

	internal const string SkyInfoKey = "ADSK_XREC_SKYINFO";

	public int Version
	{
		get
		{
			return version;
		}
		set
		{
			version = value;
		}
	}

	public bool IsOn
	{
		get
		{
			return isOn;
		}
		set
		{
			isOn = value;
		}
	}

	public Color Color
	{
		get
		{
			return color;
		}
		set
		{
			color = value;
		}
	}

	public double Intensity
	{
		get
		{
			return intensity;
		}
		set
		{
			intensity = value;
		}
	}

	public bool CastShadows
	{
		get
		{
			return castShadows;
		}
		set
		{
			castShadows = value;
		}
	}

	public DateTime DateTime
	{
		get
		{
			return dateTime;
		}
		set
		{
			dateTime = value;
		}
	}

	public bool DaylightSavingTime
	{
		get
		{
			return daylightSavingTime;
		}
		set
		{
			daylightSavingTime = value;
		}
	}

	public ShadowParameters ShadowParameters
	{
		get
		{
			return shadowParameters;
		}
		set
		{
			if (value == null)
			{
				throw new ArgumentNullException();
			}
			shadowParameters = value;
		}
	}

	public SkyParameters SkyParameters
	{
		get
		{
			return skyParameters;
		}
		set
		{
			skyParameters = value;
		}
	}

	public override string ObjectType => StringLookup.GetString(10215);

	public override string AcClass => StringLookup.GetString(10211);

	public override void Accept(IObjectVisitor visitor)
	{
		visitor.Visit(this);
	}

	public override IGraphCloneable Clone(CloneContext cloneContext)
	{
		// Registering the new clone before CopyFrom means a reference cycle back to this object
		// resolves to the same clone rather than starting another copy.
		DxfSun dxfSun = (DxfSun)cloneContext.GetExistingClone(this);
		if (dxfSun == null)
		{
			dxfSun = new DxfSun();
			cloneContext.RegisterClone(this, dxfSun);
			dxfSun.CopyFrom(this, cloneContext);
		}
		return dxfSun;
	}

	public override void CopyFrom(DxfHandledObject from, CloneContext cloneContext)
	{
		base.CopyFrom(from, cloneContext);
		DxfSun dxfSun = (DxfSun)from;
		version = dxfSun.version;
		isOn = dxfSun.isOn;
		color = dxfSun.color;
		intensity = dxfSun.intensity;
		castShadows = dxfSun.castShadows;
		dateTime = dxfSun.dateTime;
		daylightSavingTime = dxfSun.daylightSavingTime;
		// Copies into the existing shadow instance, so the clone never shares its shadow settings
		// with the source.
		shadowParameters.CopyFrom(dxfSun.shadowParameters);
		// A null source clears the target's sky settings; otherwise an existing target instance is
		// reused, or a new one is created, and then filled.
		if (dxfSun.skyParameters == null)
		{
			skyParameters = dxfSun.skyParameters;
		}
		else
		{
			if (skyParameters == null)
			{
				skyParameters = new SkyParameters();
			}
			skyParameters.CopyFrom(dxfSun.skyParameters);
		}
	}

	internal override bool IsEnabledInHeader(DxfModel model)
	{
		// The object is only enabled for headers at Dxf21 or later.
		return model.Header.AcadVersion >= DxfVersion.Dxf21;
	}

	internal override DxfClass EnsureDxfClass(DxfModel model)
	{
		// Reuses a class already registered under this DXF name, so repeated calls do not add
		// duplicate class entries.
		return model.Classes.GetClassWithDxfName(StringLookup.GetString(10219)) ?? model.Classes.AddClass(StringLookup.GetString(10199), StringLookup.GetString(10219), StringLookup.GetString(10207), DwgVersion.Dwg1032, 4, ProxyFlags.EraseAllowed | ProxyFlags.CloningAllowed | ProxyFlags.DisablesProxyWarningDialog);
	}

	internal override void ReadDxfData(DxfReader reader, HandledObjectBuilder builder)
	{
		// Every token before group code 0 must be a subclass marker (code 100); any other code
		// throws. Markers that do not match are skipped, and the matching one hands over to
		// ReadSunData.
		while (reader.CurrentToken.GroupCode != 0)
		{
			if (reader.CurrentToken.GroupCode == 100)
			{
				if ((string)reader.CurrentToken.Value == StringLookup.GetString(10183))
				{
					ReadSunData(reader, builder);
				}
				else
				{
					reader.AdvanceToken();
				}
				continue;
			}
			throw new DxfException(StringLookup.GetString(10168));
		}
	}

	private void ReadSunData(DxfReader reader, HandledObjectBuilder builder)
	{
		reader.ExpectString(AcClass);
		reader.AdvanceToken();
		// Resets the time to midnight on day one so groups 91 and 92 can arrive in either order.
		// If 91 comes first, its date starts at 00:00 and 92 = 3,600,000 ms adds one hour. If 92
		// comes first, 91 replaces the date but keeps that 01:00 time of day.
		dateTime = new DateTime(1, 1, 1);
		// Reads groups until TryMatchString matches AcClass. A group that neither ReadSunGroup nor
		// the common reader takes is skipped here, so the loop always moves forward.
		while (!reader.TryMatchString(AcClass))
		{
			if (!ReadSunGroup(reader, builder))
			{
				reader.AdvanceToken();
			}
		}
	}

	private bool ReadSunGroup(DxfReader reader, HandledObjectBuilder builder)
	{
		// Stays false, so every group handled in the switch advances the reader exactly once
		// before returning true.
		bool flag = false;
		switch (reader.CurrentToken.GroupCode)
		{
		case 90:
			version = (int)reader.CurrentToken.Value;
			break;
		case 290:
			isOn = (bool)reader.CurrentToken.Value;
			break;
		case 63:
			// Code 63 gives an indexed color and code 421 a packed RGB value; whichever comes
			// later in the stream decides the color.
			color = Color.CreateFromColorIndex((short)reader.CurrentToken.Value);
			break;
		case 421:
		{
			color = Color.CreateFromRgb((int)reader.CurrentToken.Value);
			break;
		}
		case 40:
			intensity = (double)reader.CurrentToken.Value;
			break;
		case 291:
			castShadows = (bool)reader.CurrentToken.Value;
			break;
		case 91:
			dateTime = DateTimeConverter.GetDateFromJulianDayNumber((int)reader.CurrentToken.Value).AddSeconds(dateTime.TimeOfDay.TotalSeconds);
			break;
		case 92:
			dateTime = dateTime.AddMilliseconds((int)reader.CurrentToken.Value);
			break;
		case 292:
			daylightSavingTime = (bool)reader.CurrentToken.Value;
			break;
		case 70:
			// The token holds a short, narrowed to a byte before the enum conversion; WriteDxfData
			// widens it back the same way.
			shadowParameters.ShadowType = (LightShadowType)(byte)(short)reader.CurrentToken.Value;
			break;
		case 71:
			shadowParameters.ShadowMapSize = (ushort)(short)reader.CurrentToken.Value;
			break;
		case 280:
			shadowParameters.ShadowMapSoftness = (byte)reader.CurrentToken.Value;
			break;
		default:
			// Unknown codes go to the shared reader, whose result tells ReadSunData whether it
			// still has to advance.
			return TryReadCommonGroup(reader, builder);
		}
		if (!flag)
		{
			reader.AdvanceToken();
		}
		return true;
	}

	internal override void WriteDxfData(DxfWriter writer)
	{
		base.WriteDxfData(writer);
		writer.WriteValue(100, AcClass);
		writer.WriteValue(90, version);
		writer.WriteValue(290, isOn);
		writer.WriteColor(63, color);
		writer.WriteValue(40, intensity);
		writer.WriteValue(291, castShadows);
		// Splits dateTime into a Julian day number (group 91) and milliseconds (group 92), the
		// pair ReadSunGroup recombines.
		DateTimeConverter.GetDateComponents(dateTime, out var julianDay, out var milliseconds);
		writer.WriteValue(91, julianDay);
		writer.WriteValue(92, milliseconds);
		writer.WriteValue(292, daylightSavingTime);
		writer.WriteValue(70, (short)(byte)shadowParameters.ShadowType);
		writer.WriteValue(71, (short)shadowParameters.ShadowMapSize);
		writer.WriteValue(280, shadowParameters.ShadowMapSoftness);
	}

	internal override void ReadDwgData(DwgEntityReader reader, HandledObjectBuilder builder)
	{
		base.ReadDwgData(reader, builder);
		DwgBitReader stream = reader.CurrentStream;
		// The field order must match WriteReferences exactly, because the bit stream has no tags
		// to resync on.
		version = stream.ReadBitLong();
		isOn = stream.ReadBit();
		color = stream.ReadColor();
		intensity = stream.ReadBitDouble();
		castShadows = stream.ReadBit();
		dateTime = stream.ReadDateTime();
		daylightSavingTime = stream.ReadBit();
		shadowParameters.ShadowType = (LightShadowType)(byte)stream.ReadBitShort();
		shadowParameters.ShadowMapSize = (ushort)stream.ReadBitShort();
		shadowParameters.ShadowMapSoftness = stream.ReadRawByte();
	}

	internal override void WriteReferences(DwgEntityWriter writer, bool flag)
	{
		base.WriteReferences(writer, flag);
		DwgBitWriter recordWriter = writer.RecordWriter;
		recordWriter.WriteBitLong(version);
		recordWriter.WriteBit(isOn);
		recordWriter.WriteCmColor(color);
		recordWriter.WriteBitDouble(intensity);
		recordWriter.WriteBit(castShadows);
		recordWriter.WriteDateTime(dateTime);
		recordWriter.WriteBit(daylightSavingTime);
		recordWriter.WriteBitShort((byte)shadowParameters.ShadowType);
		recordWriter.WriteBitShort((short)shadowParameters.ShadowMapSize);
		recordWriter.WriteByte(shadowParameters.ShadowMapSoftness);
	}

	internal override void ReadExtensionData(DxfModel model, DxfReaderBase reader)
	{
		base.ReadExtensionData(model, reader);
		// Without an extension dictionary, or without an xrecord under the looked-up name,
		// skyParameters keeps whatever value it already had.
		if (ExtensionDictionary == null)
		{
			return;
		}
		if (ExtensionDictionary.GetValueByName(StringLookup.GetString(10103)) is DxfXRecord dxfXRecord)
		{
			// A fresh instance means properties whose codes are absent from the record keep
			// SkyParameters' defaults.
			skyParameters = new SkyParameters();
			foreach (DxfXRecordValue value in dxfXRecord.Values)
			{
				switch (value.Code)
				{
				case 70:
					skyParameters.IsEnabled = (short)value.Value != 0;
					break;
				case 40:
					skyParameters.IntensityFactor = (double)value.Value;
					break;
				case 41:
					skyParameters.Haze = (double)value.Value;
					break;
				case 42:
					skyParameters.HorizontalHeight = (double)value.Value;
					break;
				case 43:
					skyParameters.HorizontalBlur = (double)value.Value;
					break;
				case 62:
					skyParameters.GroundColor = Color.CreateFromColorIndex((short)value.Value);
					break;
				case 420:
				{
					int num2 = (int)value.Value;
					// An RGB value of -16777216 leaves the ground color as it was, which may be
					// the one set by code 62.
					if (num2 != -16777216)
					{
						skyParameters.GroundColor = Color.CreateFromRgb(num2);
					}
					break;
				}
				case 63:
					skyParameters.NightColor = Color.CreateFromColorIndex((short)value.Value);
					break;
				case 421:
					if ((int)value.Value != -16777216)
					{
						skyParameters.NightColor = Color.CreateFromRgb((int)value.Value);
					}
					break;
				case 71:
					skyParameters.AerialPerspective = (short)value.Value != 0;
					break;
				case 44:
					skyParameters.VisibilityDistance = (double)value.Value;
					break;
				case 45:
					skyParameters.DiskScale = (double)value.Value;
					break;
				case 46:
					skyParameters.GlowIntensity = (double)value.Value;
					break;
				case 47:
					skyParameters.DiskIntensity = (double)value.Value;
					break;
				case 72:
					skyParameters.SolarDiskSamples = (ushort)(short)value.Value;
					break;
				// Codes 293 and 291 are read but ignored, and so is any code not listed.
				case 293:
					break;
				case 291:
					break;
				}
			}
		}
	}

	internal override void WriteExtensionData(DxfWriter2 writer)
	{
		base.WriteExtensionData(writer);
		if (skyParameters == null)
		{
			if (ExtensionDictionary != null)
			{
				// With no sky settings, the xrecord entry is removed, and a dictionary left empty
				// is dropped so none is written.
				ExtensionDictionary.Entries.RemoveAll(StringLookup.GetString(22711));
				if (ExtensionDictionary.Entries.Count == 0)
				{
					ExtensionDictionary = null;
				}
			}
			return;
		}
		if (ExtensionDictionary == null)
		{
			ExtensionDictionary = new DxfDictionary();
		}
		if (!(ExtensionDictionary.GetValueByName(StringLookup.GetString(22711)) is DxfXRecord dxfXRecord))
		{
			dxfXRecord = new DxfXRecord();
			ExtensionDictionary.Entries.Add(StringLookup.GetString(22711), dxfXRecord);
		}
		else
		{
			// An existing xrecord is cleared before values are added, so a repeated write does not
			// append a second set.
			dxfXRecord.Values.Clear();
		}
		dxfXRecord.Values.Add(70, (short)(skyParameters.IsEnabled ? 1 : 0));
		dxfXRecord.Values.Add(40, skyParameters.IntensityFactor);
		dxfXRecord.Values.Add(41, skyParameters.Haze);
		dxfXRecord.Values.Add(42, skyParameters.HorizontalHeight);
		dxfXRecord.Values.Add(43, skyParameters.HorizontalBlur);
		// The record is rebuilt in this fixed code order; codes 291 and 293 are always written as
		// false, and ReadExtensionData ignores them.
		dxfXRecord.Values.Add(62, skyParameters.GroundColor, asRgb: true);
		dxfXRecord.Values.Add(291, value: false);
		dxfXRecord.Values.Add(63, skyParameters.NightColor, asRgb: false);
		dxfXRecord.Values.Add(293, value: false);
		dxfXRecord.Values.Add(71, (short)(skyParameters.AerialPerspective ? 1 : 0));
		dxfXRecord.Values.Add(44, skyParameters.VisibilityDistance);
		dxfXRecord.Values.Add(45, skyParameters.DiskScale);
		dxfXRecord.Values.Add(46, skyParameters.GlowIntensity);
		dxfXRecord.Values.Add(47, skyParameters.DiskIntensity);
		dxfXRecord.Values.Add(72, (short)skyParameters.SolarDiskSamples);
	}
}

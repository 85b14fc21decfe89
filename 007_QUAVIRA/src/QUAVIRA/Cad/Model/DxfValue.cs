using System;
using System.ComponentModel;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model {
	/// <summary>
	/// Represents the value of a property, dimension, constraint, attribute/attdef,
	/// XDATA group, or header variable or user value stored in an <see cref="DxfXRecord"/>.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class DxfValue {
		private const int Flag_IsEmpty = 1;

		/// <summary>
		/// The format in which the value is stored. Determines the data type of the
		/// value, unit type, and precision for floating point numbers.
		/// </summary>
		/// <value>The format.</value>
		public DxfValueFormat Format {
			get { return _format; }
			set {
				if (value == null) {
					throw new ArgumentNullException();
				}
				_format = value;
				_valueString = null;
			}
		}

		private DxfValueFormat _format = DxfValueFormat.GeneralInstance;

		/// <summary>
		/// Returns the stored value.
		/// When an object reference is set, then the object is returned.
		/// </summary>
		public object Value {
			get {
				// References are unwrapped, so callers see the object and not its reference.
				DxfObjectReference objectReference = _value as DxfObjectReference;
				if (objectReference != null) {
					return objectReference.Value;
				} else {
					return _value;
				}
			}
		}

		private object _value;

		/// <summary>
		/// Returns the value formatted by the <see cref="DxfValue.Format"/>
		/// of the value or the given default format if the value format
		/// has unit type and precision unspecified.
		/// </summary>
		/// <param name="defaultValueFormat">The default format to use if
		/// the value format has unit type and precision unspecified.</param>
		/// <returns>A string representation of the value.</returns>
		public string GetValueString(DxfValueFormat defaultValueFormat) {
			// Null marks the cache as stale. The string is computed once and reused until it is
			// cleared again.
			if (_valueString == null) {
				if (Value == null) {
					_valueString = string.Empty;
				} else {
					DxfValueFormat format;
					// The Format setter rejects null, but SetFormat and Clone can still leave the
					// format null.
					if (_format == null || _format is DxfValueFormat.None) {
						format = defaultValueFormat;
					} else {
						format = _format;
					}
					if (format == null) {
						format = DxfValueFormat.NoneInstance;
					}
					_valueString = format.GetValueString(Value);
				}
			}
			return _valueString;
		}
		/// <summary>
		/// This starts as the empty string, not null, so a new instance returns empty without
		/// formatting. The SetValue overloads and the Format setter set it to null to force
		/// reformatting.
		/// </summary>
		private string _valueString = string.Empty;

		/// <summary>
		/// Get or set whether the value is the empty string.
		/// </summary>
		/// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
		public bool IsEmpty {
			get { return (_flags & Flag_IsEmpty) != 0; }
			set {
				if (value) {
					_flags |= Flag_IsEmpty;
				} else {
					_flags &= ~Flag_IsEmpty;
				}
			}
		}

		private int _flags;

		/// <summary>
		/// Set an integer value.
		/// </summary>
		/// <param name="value">The integer value.</param>
		public void SetValue(int value) {
			_value = value;
			_valueString = null;
		}

		/// <summary>
		/// Set a double value.
		/// </summary>
		/// <param name="value">The double value.</param>
		public void SetValue(double value) {
			_value = value;
			_valueString = null;
		}

		/// <summary>
		/// Set a 2D point value.
		/// </summary>
		/// <param name="value">The point value.</param>
		public void SetValue(Point2D value) {
			_value = value;
			_valueString = null;
		}

		/// <summary>
		/// Set a 3D point value.
		/// </summary>
		/// <param name="value">The point value.</param>
		public void SetValue(Point3D value) {
			_value = value;
			_valueString = null;
		}

		/// <summary>
		/// Set a string value.
		/// </summary>
		/// <param name="value">The string value.</param>
		public void SetValue(string value) {
			_value = value;
			_valueString = null;
		}

		/// <summary>
		/// Set a date value.
		/// </summary>
		/// <param name="value">The date/time value.</param>
		public void SetValue(DateTime value) {
			_value = value;
			_valueString = null;
		}

		/// <summary>
		/// Set a reference to an <see cref="DxfHandledObject"/>.
		/// </summary>
		/// <param name="value">The object to reference.</param>
		public void SetValue(DxfHandledObject value) {
			_value = DxfObjectReference.GetReference(value);
			_valueString = null;
		}

		/// <summary>
		/// Clone this value given an object clone context.
		/// </summary>
		/// <param name="cloneContext">The clone context to use.</param>
		/// <returns>A clone of this value.</returns>
		public DxfValue Clone(CloneContext cloneContext) {
			DxfValue result = new DxfValue();
			DxfObjectReference objectReference = _value as DxfObjectReference;
			if (objectReference != null) {
				DxfHandledObject obj = (DxfHandledObject)objectReference.Value;
				// The referenced object is cloned through the context. The result refers to that
				// clone, not to the original.
				result._value = ((DxfHandledObject)obj.Clone(cloneContext)).Reference;
			} else {
				result._value = _value;
			}
			result._valueString = _valueString;
			if (_format != null) {
				result._format = _format.Clone();
			} else {
				result._format = null;
			}
			result._flags = _flags;
			return result;
		}

		/// <summary>
		/// Copy stored values from the given object into this instance.
		/// </summary>
		/// <param name="from">The value that contains the attributes to copy.</param>
		public void CopyFromShallow(DxfValue from) {
			// Unlike Clone, this shares the format instance and the object reference with the
			// source.
			_format = from._format;
			_value = from._value;
			_valueString = from._valueString;
			_flags = from._flags;
		}

		/// <summary>
		/// Get a string representation of the value.
		/// </summary>
		public override string ToString() {
			// This uses the raw stored value, so a reference prints as the reference and the
			// format is ignored.
			return (_value ?? string.Empty).ToString();
		}

		internal int Flags {
			get { return _flags; }
			set { _flags = value; }
		}

		internal void SetFormat(DxfValueFormat format) {
			_format = format;
		}

		internal void SetValueObject(object value) {
			DxfHandledObject handledObject = value as DxfHandledObject;
			if (handledObject != null) {
				_value = handledObject.Reference;
			} else {
				_value = value;
			}
		}

		internal void SetCachedString(string value) {
			_valueString = value;
		}

		internal void WriteDxfValue(DxfWriter dxfWriter) {
			DxfModel model = dxfWriter.Model;
			// Flags and the trailing unit, alt-text and display-string groups are written only in
			// this format. Without it, a None value writes 91 as 0 instead.
			if (model.Header.TrueColorDxfFormat) {
				dxfWriter.WriteValue(93, _flags);
			}
			dxfWriter.WriteValue(90, (int)Format.DataType);
			switch (Format.DataType) {
				case ValueDataType.None: {
					if (!model.Header.TrueColorDxfFormat) {
						dxfWriter.WriteValue(91, 0);
					}
					break;
				}
				case ValueDataType.Double: {
					dxfWriter.WriteValue(140, Convert.ToDouble(_value));
					break;
				}
				case ValueDataType.Date: {
					dxfWriter.WriteValue(92, model.Header.UsesSystemTimeDates ? 16 : 8);
					DateTime dateTime = (DateTime)_value;
					byte[] bytes = EncodeDate(dxfWriter.Model.Header.AcadVersion, dateTime);
					dxfWriter.WriteValue(310, bytes);
					break;
				}
				case ValueDataType.General: {
					dxfWriter.WriteUnsplitGroupText(1, 2, (string)_value, true);
					break;
				}
				case ValueDataType.Point2D:
				case ValueDataType.Point3D: {
					Point3D point = _value is Point2D ? new Point3D(((Point2D)_value).X, ((Point2D)_value).Y, 0d) : (Point3D)_value;
					dxfWriter.WritePoint3D(11, point);
					break;
				}
				case ValueDataType.String: {
					dxfWriter.WriteUnsplitGroupText(1, 2, (string)_value, true);
					break;
				}
				case ValueDataType.Int: {
					dxfWriter.WriteValue(91, Convert.ToInt32(_value));
					break;
				}
				case ValueDataType.Buffer: {
					throw new NotImplementedException(StringLookup.GetString(2658));
				}
				case ValueDataType.ResultBuffer: {
					throw new NotImplementedException(StringLookup.GetString(2617));
				}
				case ValueDataType.ObjectHandle: {
					// Value unwraps the reference. A missing object writes no 330 group.
					DxfHandledObject obj = (DxfHandledObject)Value;
					if (obj != null) {
						dxfWriter.WriteObjectReference(330, obj);
					}
					break;
				}
			}
			if (model.Header.TrueColorDxfFormat) {
				dxfWriter.WriteValue(94, (int)Format.UnitType);
				dxfWriter.WriteValue(300, Format.FormatString ?? string.Empty);
				// The value's own format is passed as the default, so a None format falls back to
				// itself.
				dxfWriter.WriteUnsplitGroupText(302, 303, GetValueString(Format), true);
				dxfWriter.WriteValue(304, StringLookup.GetString(3066));
			}
		}

		internal void ReadXRecord(DxfXRecord xrecord) {
			ValueDataType? valueDataType = null;
			ValueUnitType? unitType = null;
			string altText = null;

			// Each code overwrites what an earlier one set. The format is rebuilt only when both
			// 90 and 94 were present; otherwise the current format is kept.
			foreach (DxfXRecordValue value in xrecord.Values) {
				switch (value.Code) {
					case 93: {
						_flags = (int)value.Value;
						break;
					}
					case 90: {
						valueDataType = (ValueDataType)(int)value.Value;
						break;
					}
					case 94: {
						unitType = (ValueUnitType)(int)value.Value;
						break;
					}
					case 1:
					case 11:
					case 91:
					case 140:
					case 330: {
						SetValueObject(value.Value);
						break;
					}
					case 310: {
						byte[] bytes = (byte[])value.Value;
						// XRecord dates are always read as the 8-byte seconds form, matching
						// WriteXRecord, which never uses the version-dependent layout.
						_value = DecodeUnixTime(bytes);
						break;
					}
					case 300: {
						altText = (string)value.Value;
						break;
					}
					// The stored display string is not read back; it is formatted again on demand.
					case 302: {
						break;
					}
				}
			}
			if (valueDataType != null && unitType != null) {
				_format = DxfValueFormat.Create(valueDataType.Value, unitType.Value, altText);
			}
			_valueString = null;
		}

		internal void WriteXRecord(DxfXRecord xrecord) {
			xrecord.Values.Add(93, _flags);
			xrecord.Values.Add(90, (int)Format.DataType);
			switch (Format.DataType) {
				case ValueDataType.None: {
					xrecord.Values.Add(91, 0);
					break;
				}
				case ValueDataType.Double: {
					xrecord.Values.Add(140, Convert.ToDouble(Value));
					break;
				}
				case ValueDataType.Date: {
					xrecord.Values.Add(92, 8);
					byte[] bytes = EncodeUnixTime((DateTime)Value);
					xrecord.Values.Add(310, bytes);
					break;
				}
				case ValueDataType.General: {
					// A null General value is written as empty, while a null String value is
					// passed on as null.
					xrecord.Values.Add(1, Value == null ? string.Empty : (string)Value);
					break;
				}
				case ValueDataType.Point2D:
				case ValueDataType.Point3D: {
					Point3D point = Value is Point2D ? new Point3D(((Point2D)Value).X, ((Point2D)Value).Y, 0d) : (Point3D)Value;
					xrecord.Values.Add(11, point);
					break;
				}
				case ValueDataType.String: {
					xrecord.Values.Add(1, (string)Value);
					break;
				}
				case ValueDataType.Int: {
					xrecord.Values.Add(91, Convert.ToInt32(Value));
					break;
				}
				case ValueDataType.Buffer: {
					throw new NotImplementedException(StringLookup.GetString(3054));
				}
				case ValueDataType.ResultBuffer: {
					throw new NotImplementedException(StringLookup.GetString(2981));
				}
				case ValueDataType.ObjectHandle: {
					DxfHandledObject obj = (DxfHandledObject)Value;
					if (obj != null) {
						xrecord.Values.Add(330, obj);
					}
					break;
				}
			}
			xrecord.Values.Add(94, (int)Format.UnitType);
			xrecord.Values.Add(300, Format.FormatString ?? string.Empty);
			xrecord.Values.Add(302, GetValueString(Format));
		}

		internal static byte[] EncodeDate(DxfVersion version, DateTime dateTime) {
			byte[] bytes;
			// From AC1021 on, each field is two bytes little-endian: year at 0, month 2, day of
			// week 4, day 6, hour 8, minute 10, second 12, millisecond 14. Older versions get the
			// 8-byte seconds form.
			if (version >= DxfVersion.AC1021) {
				bytes = new byte[16];
				WriteInt16LittleEndian(bytes, 0, dateTime.Year);
				WriteInt16LittleEndian(bytes, 2, dateTime.Month);
				WriteInt16LittleEndian(bytes, 4, (int)dateTime.DayOfWeek);
				WriteInt16LittleEndian(bytes, 6, dateTime.Day);
				WriteInt16LittleEndian(bytes, 8, dateTime.Hour);
				WriteInt16LittleEndian(bytes, 10, dateTime.Minute);
				WriteInt16LittleEndian(bytes, 12, dateTime.Second);
				WriteInt16LittleEndian(bytes, 14, dateTime.Millisecond);
			} else {
				bytes = EncodeUnixTime(dateTime);
			}
			return bytes;
		}

		internal static DateTime? DecodeDate(DxfVersion version, byte[] bytes) {
			DateTime? dateTime = null;
			try {
				// A 16-byte buffer is read as the field layout EncodeDate writes, skipping offset
				// 4 because DateTime derives the day of week itself. An 8-byte buffer is read as
				// seconds since 1970 UTC. Any other length, or a field DateTime rejects, yields
				// null because the exception is swallowed.
				if (bytes.Length == 16) {
					dateTime = new DateTime(
						bytes[0] + (bytes[1] << 8),
						bytes[2] + (bytes[3] << 8),
						bytes[6] + (bytes[7] << 8),
						bytes[8] + (bytes[9] << 8),
						bytes[10] + (bytes[11] << 8),
						bytes[12] + (bytes[13] << 8),
						bytes[14] + (bytes[15] << 8)
					);
				} else if (bytes.Length == 8) {
					long seconds = (bytes[0] << 24) + (bytes[1] << 16) + (bytes[2] << 8) + bytes[3] + (bytes[4] << 24) + (bytes[5] << 16) + (bytes[6] << 8) + bytes[7];
					dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
				}
			} catch (Exception) {
			}
			return dateTime;
		}

		internal static byte[] EncodeUnixTime(DateTime dateTime) {
			// A DateTime of Unspecified kind is treated as local time here. Convert.ToUInt64
			// rounds fractional seconds to the nearest whole second, and it throws
			// OverflowException for instants before 1970.
			ulong seconds = Convert.ToUInt64((dateTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
			byte[] bytes = new byte[8];
			// Bytes are filled from the end, so the most significant byte comes first. For
			// example, 258 seconds gives zeros in bytes 0 to 5, then 1 and 2.
			for (int i = bytes.Length - 1; i >= 0; i--) {
				bytes[i] = (byte)(seconds & 0xff);
				seconds >>= 8;
			}
			return bytes;
		}

		internal static DateTime DecodeUnixTime(byte[] bytes) {
			long seconds = (bytes[0] << 24) + (bytes[1] << 16) + (bytes[2] << 8) + bytes[3] + (bytes[4] << 24) + (bytes[5] << 16) + (bytes[6] << 8) + bytes[7];
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
		}

		internal static void WriteInt16LittleEndian(byte[] bytes, int index, int value) {
			// Only the low 16 bits are kept. For example, 1000 is stored as 232 then 3.
			bytes[index++] = (byte)(value & 0xff);
			bytes[index] = (byte)((value & 0xff00) >> 8);
		}
	}
}

using System;
using System.Globalization;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// How a table or field value is shown: its data type, unit type and format string. The
	/// <see cref="None"/> format shows a value as it stands.
	/// </summary>
	public abstract class DxfValueFormat
	{
		/// <summary>
		/// The format that shows a value as it stands.
		/// </summary>
		public static readonly DxfValueFormat NoneInstance = new None();

		/// <summary>
		/// The general format: any data type, no unit, no format string.
		/// </summary>
		public static readonly DxfValueFormat GeneralInstance = new General( ValueDataType.General, ValueUnitType.None, null );

		/// <summary>
		/// A format for the given data and unit types.
		/// </summary>
		public static DxfValueFormat Create( ValueDataType dataType, ValueUnitType unitType )
		{
			return new General( dataType, unitType, null );
		}

		/// <summary>
		/// A format for the given data and unit types with a format string (a type not given
		/// stands for the general data type and no unit).
		/// </summary>
		public static DxfValueFormat Create( ValueDataType? dataType, ValueUnitType? unitType, string formatString )
		{
			return new General( dataType ?? ValueDataType.General, unitType ?? ValueUnitType.None, formatString );
		}

		/// <summary>
		/// The data type.
		/// </summary>
		public ValueDataType DataType { get; set; }

		/// <summary>
		/// The unit type.
		/// </summary>
		public ValueUnitType UnitType { get; set; }

		/// <summary>
		/// The format string (a composite format of .NET with the value as argument 0), or null.
		/// </summary>
		public string FormatString { get; set; }

		/// <summary>
		/// A copy of this format (a format is mutable, so holders that must not share one copy it).
		/// </summary>
		public DxfValueFormat Clone()
		{
			DxfValueFormat clone = (DxfValueFormat)MemberwiseClone();
			return clone;
		}

		/// <summary>
		/// <paramref name="value"/> as text in this format.
		/// </summary>
		public virtual string GetValueString( object value )
		{
			if ( value == null )
				return string.Empty;
			if ( !string.IsNullOrEmpty( FormatString ) && FormatString.Contains( "{0" ) )
				return string.Format( CultureInfo.InvariantCulture, FormatString, value );
			return Convert.ToString( value, CultureInfo.InvariantCulture );
		}

		/// <summary>
		/// Shows a value as it stands.
		/// </summary>
		public class None : DxfValueFormat
		{
			/// <summary>
			/// Constructor.
			/// </summary>
			public None()
			{
				DataType = ValueDataType.None;
			}
		}

		/// <summary>
		/// A format of a data type and unit type, with an optional format string.
		/// </summary>
		public class General : DxfValueFormat
		{
			/// <summary>
			/// Constructor.
			/// </summary>
			public General( ValueDataType dataType, ValueUnitType unitType, string formatString )
			{
				DataType = dataType;
				UnitType = unitType;
				FormatString = formatString;
			}
		}
	}
}

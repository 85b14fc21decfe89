using System;

namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// Converts dates to and from the Julian day numbers and milliseconds of the day that DWG
	/// files store.
	/// </summary>
	internal static class DateTimeConverter
	{
		/// <summary>
		/// The Julian day number of 1 January of the year 1.
		/// </summary>
		private const int FirstDay = 1721426;

		/// <summary>
		/// The start of the given day; days before the year 1 give the smallest date and days after
		/// the year 9999 the largest.
		/// </summary>
		public static DateTime GetDateFromJulianDayNumber( int julianDayNumber )
		{
			long days = (long)julianDayNumber - FirstDay;
			if ( days < 0 )
			{
				return DateTime.MinValue;
			}
			if ( days > ( DateTime.MaxValue - DateTime.MinValue ).Days )
			{
				return DateTime.MaxValue;
			}
			return DateTime.MinValue.AddDays( days );
		}

		/// <summary>
		/// The date of a Julian date as DXF header variables store it: the day number, and the
		/// part of the day as the fraction.
		/// </summary>
		public static DateTime ToDateTime( double julianDate )
		{
			int day = (int)System.Math.Floor( julianDate );
			return GetDateFromJulianDayNumber( day ).AddMilliseconds( System.Math.Round( ( julianDate - day ) * 86400000.0 ) );
		}

		/// <summary>
		/// A duration stored in days (with the fraction of a day).
		/// </summary>
		public static TimeSpan ToTimeSpan( double days )
		{
			return TimeSpan.FromDays( days );
		}

		public static void GetDateComponents( DateTime date, out int julianDayNumber, out int millisecondsIntoDay )
		{
			julianDayNumber = FirstDay + ( date.Date - DateTime.MinValue ).Days;
			millisecondsIntoDay = (int)date.TimeOfDay.TotalMilliseconds;
		}
	}
}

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

		public static void GetDateComponents( DateTime date, out int julianDayNumber, out int millisecondsIntoDay )
		{
			julianDayNumber = FirstDay + ( date.Date - DateTime.MinValue ).Days;
			millisecondsIntoDay = (int)date.TimeOfDay.TotalMilliseconds;
		}
	}
}

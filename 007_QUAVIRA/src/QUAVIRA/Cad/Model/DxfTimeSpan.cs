using System;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// A duration as the drawing files store it: whole days and the milliseconds of the last day.
	/// </summary>
	public struct DxfTimeSpan
	{
		private int days_;
		private int milliseconds_;

		public DxfTimeSpan( int days, int milliseconds )
		{
			days_ = days;
			milliseconds_ = milliseconds;
		}

		public int Days => days_;

		public int Milliseconds => milliseconds_;

		public static implicit operator TimeSpan( DxfTimeSpan value )
		{
			return TimeSpan.FromDays( value.days_ ) + TimeSpan.FromMilliseconds( value.milliseconds_ );
		}

		public static implicit operator DxfTimeSpan( TimeSpan value )
		{
			return new DxfTimeSpan( value.Days, (int)( value - TimeSpan.FromDays( value.Days ) ).TotalMilliseconds );
		}
	}
}

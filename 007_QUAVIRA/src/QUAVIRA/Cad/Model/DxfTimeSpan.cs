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
	}
}

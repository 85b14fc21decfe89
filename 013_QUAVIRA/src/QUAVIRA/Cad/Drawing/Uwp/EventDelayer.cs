using System;
using Windows.UI.Xaml;

namespace QUAVIRA.Cad.Drawing.Uwp
{
	/// <summary>
	/// Debounce timer: each StopStart call pushes DelayedEvent back by a full Interval, so it fires
	/// once after calls stop.
	/// </summary>
	public class EventDelayer : DispatcherTimer
	{
		public event RoutedEventHandler DelayedEvent;

		/// <summary>
		/// Constructor for EventDelayer object
		/// </summary>
		/// <param name="eventDelay">Delay for the delayed event</param>
		public EventDelayer(TimeSpan eventDelay)
		{
			Interval =eventDelay; 
			Tick += (sender, o) =>
			{
				// Stopping first makes the event fire once per quiet period instead of repeating
				// every Interval.
				Stop();
				DelayedEvent?.Invoke(this, new RoutedEventArgs());
			};
		}

		/// <summary>
		/// Stops the delayer and starts it again
		/// </summary>
		public void StopStart()
		{
			Stop();
			Start();
		}
	}
}

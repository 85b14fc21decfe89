/*
 * Carries a progress value to event handlers and lets any handler request cancellation through
 * Cancel, which the raiser reads back from Cancelled.
 */
using System;

namespace QUAVIRA.Cad.Base
{
	/// <summary>
	/// ProgressEventArgs.
	/// </summary>
	public class ProgressEventArgs : EventArgs
	{
		private float _progress;
		/// <summary>
		/// Starts false; only Cancel sets it, and nothing clears it again.
		/// </summary>
		private bool _cancelled;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ProgressEventArgs(float progress)
		{
			_progress = progress;
		}

		public float Progress
		{
			get { return _progress; }
		}

		public bool Cancelled
		{
			get { return _cancelled; }
		}

		public void Cancel()
		{
			_cancelled = true;
		}
	}
}

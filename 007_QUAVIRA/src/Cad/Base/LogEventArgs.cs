using System;

namespace QUAVIRA.Cad.Base
{
	/// <summary>
	/// LogEventArgs.
	/// </summary>
	public class LogEventArgs : EventArgs
	{
		/// <summary>
		/// Set once in the constructor; nothing changes it afterwards.
		/// </summary>
		private LogMessage _message;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">A message.</param>
		public LogEventArgs(LogMessage message)
		{
			_message = message;
		}

		/// <summary>
		/// A message.
		/// </summary>
		public LogMessage Message
		{
			get { return _message; }
		}
	}
}

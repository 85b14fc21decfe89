using System;

namespace QUAVIRA.Cad.Base
{
	/// <summary>
	/// LogMessage is a message that is logged to some logging provider.
	/// </summary>
	/// <seealso cref="ILogger"/>
	public class LogMessage
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">A message.</param>
		/// <param name="severity">A severity for the LogMessage.</param>
		public LogMessage(string message, Severity severity)
		{
			_message = message;
			_severity = severity;
			// Local time, taken when this object is created.
			_dateTime = DateTime.Now;
		}

		/// <summary>
		/// The date and time, the message was logged.
		/// </summary>
		public DateTime DateTime
		{
			get { return _dateTime; }
		}

		/// <summary>
		/// The message.
		/// </summary>
		public string Message
		{
			get { return _message; }
		}

		/// <summary>
		/// The severity of the message.
		/// </summary>
		public Severity Severity
		{
			get { return _severity; }
		}

		/// <summary>
		/// A string representation of the message.
		/// </summary>
		/// <returns>A string containing DateTime, Severity and Message.</returns>
		public override string ToString()
		{
			// Date and severity use their default string forms, and a null message becomes empty
			// text.
			return _dateTime + " : " + _severity + " : " + _message;
		}

		private string _message;
		private DateTime _dateTime;
		private Severity _severity;
	}
}

/*
 * Writes messages to the Windows event log through one shared EventLog that the static constructor
 * prepares once, before the first WriteLog call; each entry starts with the calling thread's
 * managed ID.
 */
using System.Diagnostics;

namespace KYgpWdcYp3Kof5hnkD
{
	/// <summary>
	/// Log output to Windows event log.
	/// </summary>
	internal static class Logger
	{
		/// <summary>
		/// Event log source.
		/// </summary>
		private const string EventSource = "QUAVIRA.OpenGL";
		/// <summary>
		/// Event log.
		/// </summary>
		private static EventLog eventLog;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static Logger()
		{
			// Registers the source only when it is missing, because creating a source that already
			// exists throws.
			if (!EventLog.SourceExists(uL0pE2XqnL09yI7bsV.ML27lr8A4yHwCSwL48.eLTYDWBBQO(2078)))
			{
				EventLog.CreateEventSource(uL0pE2XqnL09yI7bsV.ML27lr8A4yHwCSwL48.eLTYDWBBQO(2100), uL0pE2XqnL09yI7bsV.ML27lr8A4yHwCSwL48.eLTYDWBBQO(2122));
			}
			Logger.eventLog = new EventLog();
			Logger.eventLog.Source = uL0pE2XqnL09yI7bsV.ML27lr8A4yHwCSwL48.eLTYDWBBQO(2144);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void WriteLog(string message)
		{
			// On thread 5 the entry is "5", then the text from eLTYDWBBQO(2166), then the message.
			string entry = System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + uL0pE2XqnL09yI7bsV.ML27lr8A4yHwCSwL48.eLTYDWBBQO(2166) + message;
			Logger.eventLog.WriteEntry(entry);
		}
	}
}

using System;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Base
{
	/// <summary>
	/// Thrown when a drawing can't be read, written or changed as asked.
	/// </summary>
	public class DxfException : Exception
	{
		private readonly DxfStatus status_;

		/// <summary>
		/// An exception with a message.
		/// </summary>
		public DxfException( string message )
			: base( message )
		{
		}

		/// <summary>
		/// An exception for a status.
		/// </summary>
		public DxfException( DxfStatus status )
			: base( status.ToString() )
		{
			status_ = status;
		}

		/// <summary>
		/// An exception carrying a message of the drawing's message list.
		/// </summary>
		public DxfException( DxfMessage message )
			: base( message.ToString() )
		{
			status_ = message.Status;
		}

		/// <summary>
		/// An exception with a message and the drawing messages that explain it.
		/// </summary>
		public DxfException( string message, DxfMessage[] messages )
			: base( message )
		{
			Messages = messages;
		}

		/// <summary>
		/// The drawing messages that explain the exception, or null.
		/// </summary>
		public DxfMessage[] Messages { get; }

		/// <summary>
		/// The status, <see cref="DxfStatus.Unknown"/> when none was given.
		/// </summary>
		public DxfStatus Status
		{
			get { return status_; }
		}
	}
}

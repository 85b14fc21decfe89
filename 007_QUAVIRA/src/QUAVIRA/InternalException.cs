using System;

namespace QUAVIRA
{
	/// <summary>
	/// Thrown when the library reaches a state that its own code should never produce.
	/// </summary>
	public class InternalException : Exception
	{
		public InternalException( string message ) : base( message )
		{
		}
	}
}

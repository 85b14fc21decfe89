using System.Collections.Generic;

namespace QUAVIRA.Actions
{
	/// <summary>
	/// Does commands and keeps them for undo and redo.
	/// </summary>
	public class CommandInvoker
	{
		/// <summary>
		/// Does <paramref name="command"/> and keeps it for undo.
		/// </summary>
		public void Execute( ICommand command )
		{
			command.Do( this );
			undoStack_.Push( command );
		}

		/// <summary>
		/// Undoes the last command done.
		/// </summary>
		public void Undo()
		{
			ICommand command = undoStack_.Pop();
			command.Undo( this );
		}

		readonly Stack<ICommand> undoStack_ = new Stack<ICommand>();
	}
}

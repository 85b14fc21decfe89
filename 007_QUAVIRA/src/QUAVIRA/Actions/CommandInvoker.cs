using System.Collections.Generic;

namespace QUAVIRA.Actions
{
	/// <summary>
	/// Does commands and keeps them for undo and redo.
	/// </summary>
	public class CommandInvoker
	{
		/// <summary>
		/// Does <paramref name="command"/> and keeps it for undo; what was undone can no longer
		/// be redone.
		/// </summary>
		public void Execute( ICommand command )
		{
			command.Do( this );
			undoStack_.Push( command );
			redoStack_.Clear();
		}

		/// <summary>
		/// Whether there is a command to undo.
		/// </summary>
		public bool CanUndo => undoStack_.Count > 0;

		/// <summary>
		/// Whether there is a command to redo.
		/// </summary>
		public bool CanRedo => redoStack_.Count > 0;

		/// <summary>
		/// Undoes the last command done.
		/// </summary>
		public void Undo()
		{
			ICommand command = undoStack_.Pop();
			command.Undo( this );
			redoStack_.Push( command );
		}

		/// <summary>
		/// Redoes the last command undone.
		/// </summary>
		public void Redo()
		{
			ICommand command = redoStack_.Pop();
			command.Do( this );
			undoStack_.Push( command );
		}

		readonly Stack<ICommand> undoStack_ = new Stack<ICommand>();
		readonly Stack<ICommand> redoStack_ = new Stack<ICommand>();
	}
}

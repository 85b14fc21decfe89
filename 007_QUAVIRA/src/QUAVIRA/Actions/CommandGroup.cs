using System.Collections.Generic;

namespace QUAVIRA.Actions
{
	/// <summary>
	/// Commands done together: the changes pushed on <see cref="UndoStack"/> are undone from the
	/// top and redone from the bottom.
	/// </summary>
	public class CommandGroup : ICommand
	{
		/// <summary>
		/// Constructor taking the object the group changes.
		/// </summary>
		public CommandGroup( object target )
		{
			target_ = target;
		}

		/// <summary>
		/// The commands of the group, the last done on top.
		/// </summary>
		public Stack<ICommand> UndoStack => undoStack_;

		/// <inheritdoc />
		public object Target => target_;

		/// <summary>
		/// Redoes the commands in the order they were done.
		/// </summary>
		public void Do( CommandInvoker commandInvoker )
		{
			ICommand[] commands = undoStack_.ToArray();
			for ( int i = commands.Length - 1; i >= 0; --i )
				commands[i].Do( commandInvoker );
		}

		/// <summary>
		/// Undoes the commands, the last done first.
		/// </summary>
		public void Undo( CommandInvoker commandInvoker )
		{
			foreach ( ICommand command in undoStack_ )
				command.Undo( commandInvoker );
		}

		readonly object target_;
		readonly Stack<ICommand> undoStack_ = new Stack<ICommand>();
	}
}

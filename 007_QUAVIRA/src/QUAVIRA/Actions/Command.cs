using System;

namespace QUAVIRA.Actions
{
	/// <summary>
	/// A command given by two actions: one that does the change and one that undoes it.
	/// </summary>
	public class Command : ICommand
	{
		/// <summary>
		/// Constructor taking the changed object and the two actions.
		/// </summary>
		public Command( object target, Action doAction, Action undoAction )
		{
			target_ = target;
			doAction_ = doAction;
			undoAction_ = undoAction;
		}

		/// <inheritdoc />
		public object Target => target_;

		/// <inheritdoc />
		public void Do( CommandInvoker commandInvoker )
		{
			doAction_();
		}

		/// <inheritdoc />
		public void Undo( CommandInvoker commandInvoker )
		{
			undoAction_();
		}

		readonly object target_;
		readonly Action doAction_;
		readonly Action undoAction_;
	}
}

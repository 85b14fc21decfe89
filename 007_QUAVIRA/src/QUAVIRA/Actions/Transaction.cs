using System;

namespace QUAVIRA.Actions
{
	/// <summary>
	/// A change in progress (such as an entity being created) that is either kept or undone.
	/// </summary>
	public interface ITransaction
	{
		/// <summary>
		/// Keeps the change.
		/// </summary>
		void Commit();

		/// <summary>
		/// Undoes the change.
		/// </summary>
		void Rollback();
	}

	/// <summary>
	/// A transaction that collects its commands in a group: a rollback undoes them.
	/// </summary>
	public class Transaction : ITransaction
	{
		/// <summary>
		/// Constructor taking the object the transaction changes.
		/// </summary>
		public Transaction( object target )
		{
			undoGroup_ = new CommandGroup( target );
		}

		/// <summary>
		/// Raised when the change is kept.
		/// </summary>
		public event EventHandler Committed;

		/// <summary>
		/// Raised when the change is undone.
		/// </summary>
		public event EventHandler RolledBack;

		/// <inheritdoc />
		public void Commit()
		{
			Committed?.Invoke( this, EventArgs.Empty );
		}

		/// <inheritdoc />
		public void Rollback()
		{
			undoGroup_.Undo( null );
			undoGroup_.UndoStack.Clear();
			RolledBack?.Invoke( this, EventArgs.Empty );
		}

		readonly CommandGroup undoGroup_;
	}
}

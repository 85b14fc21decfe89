namespace QUAVIRA.Actions
{
	/// <summary>
	/// A change that can be done and undone.
	/// </summary>
	public interface ICommand
	{
		/// <summary>
		/// The object the command changes.
		/// </summary>
		object Target { get; }

		/// <summary>
		/// Does (or redoes) the change.
		/// </summary>
		void Do( CommandInvoker commandInvoker );

		/// <summary>
		/// Undoes the change.
		/// </summary>
		void Undo( CommandInvoker commandInvoker );
	}
}

using System;
using System.ComponentModel;

namespace QUAVIRA.ComponentModel
{
	/// <summary>
	/// Container to wrap an IDisposable and make it a IComponent as well.
	/// </summary>
	public class DisposableComponentContainer : IComponent
	{
		IDisposable disposable;
		ISite site;

		/// <summary>
		/// Constructs and initializes a DisposableComponentContainer instance
		/// that is not wrapping any IDisposable at the moment.
		/// </summary>
		public DisposableComponentContainer()
		{
		}

		/// <summary>
		/// Constructs and initializes a DisposableComponentContainer wrapping
		/// the specified disposable.
		/// </summary>
		/// <param name="disposable">
		/// Member to wrap.
		/// </param>
		public DisposableComponentContainer(IDisposable disposable)
		{
			this.disposable = disposable;
		}

		/// <summary>
		/// Member wrapped and made to appear as an IComponent.
		/// </summary>
		public IDisposable Disposable
		{
			get { return disposable; }
			set { disposable = value; }
		}

		#region IComponent Members

		event EventHandler disposed;

		/// <summary>
		/// Raised when the object is disposed.
		/// </summary>
		public event EventHandler Disposed
		{
			add
			{
				EventHandler oldEventHandler, currEventHandler, newEventHandler;
				do
				{
					oldEventHandler = disposed;
					newEventHandler = (EventHandler)Delegate.Combine(oldEventHandler, value);
					// CompareExchange only stores the combined list if no other thread changed the
					// field since it was read; otherwise the loop reads again and retries.
					currEventHandler = System.Threading.Interlocked.CompareExchange(ref disposed, newEventHandler, oldEventHandler);
					// repeat until swap was succesful.
				} while (oldEventHandler != currEventHandler);
			}
			remove
			{
				EventHandler oldEventHandler, currEventHandler, newEventHandler;
				do
				{
					oldEventHandler = disposed;
					newEventHandler = (EventHandler)Delegate.Remove(oldEventHandler, value);
					// Uses the same retry loop as add, so a concurrent add or remove is not lost.
					currEventHandler = System.Threading.Interlocked.CompareExchange(ref disposed, newEventHandler, oldEventHandler);
					// repeat until swap was succesful.
				} while (oldEventHandler != currEventHandler);
			}
		}

		protected virtual void OnDisposed(EventArgs e)
		{
			// The null check and the call read the field twice, so a handler removed between them
			// can still be called or hit a null.
			if (disposed != null)
				disposed(this, e);
		}

		public ISite Site
		{
			get { return site; }
			set { site = value; }
		}

		#endregion

		/// <summary>
		/// A second call does nothing, because the wrapped object is set to null after the first
		/// call.
		/// </summary>
		public void Dispose()
		{
			if (disposable != null)
			{
				disposable.Dispose();
				disposable = null;
				// Raised only when something was wrapped, so disposing an empty container never
				// raises Disposed.
				OnDisposed(EventArgs.Empty);
			}
		}
	}
}

/*
 * Blocks on async delegates and runs actions on a form's UI thread. The blocking helpers clear the
 * synchronization context only while the delegate creates its task, and restore it before waiting.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RenveFen.Utilities.Extensions
{
	public static class AsyncExtensions
	{
		#region Synchronously
		public static T RunSynchronously<T>(Func<Task<T>> func)
		{
			SynchronizationContext oldContext = SynchronizationContext.Current;
			// Awaits inside func then resume on pool threads instead of the blocked caller's
			// thread.
			SynchronizationContext.SetSynchronizationContext(null);

			Task<T> task = func();
			SynchronizationContext.SetSynchronizationContext(oldContext);

			return task.Result;
		}

		public static void RunSynchronously(Func<Task> func)
		{
			SynchronizationContext oldContext = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(null);

			Task task = func();
			SynchronizationContext.SetSynchronizationContext(oldContext);

			task.GetAwaiter().GetResult();
		}
		#endregion

		#region Form Delegates
		public static void InvokeIfNeeded(this System.Windows.Forms.Form form, Action action)
		{
			if (form.InvokeRequired)
			{
				// Invoke waits until the UI thread has run action.
				form.Invoke(action);
			}
			else
			{
				action();
			}
		}
		#endregion
	}
}

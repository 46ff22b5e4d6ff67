using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities
{
	public static class WinFormExtensions
	{
		static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(WinFormExtensions));

		/// <summary>
		/// Runs an action on the control's owning thread: called from another thread, it is queued
		/// with BeginInvoke and returns immediately, otherwise it runs synchronously.
		/// </summary>
		public static void UIThread(this System.Windows.Forms.Control @this, Action code)
		{
			if (@this.InvokeRequired)
			{
				@this.BeginInvoke(code);
			}
			else
			{
				code.Invoke();
			}
		}
	}
}

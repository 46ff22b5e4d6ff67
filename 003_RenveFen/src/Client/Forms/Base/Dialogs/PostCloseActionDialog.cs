/*
 * Runs an optional callback after a modal dialog closes, as a DevExpress form base that subclasses
 * set up through PostCloseAction. The ShowDialog overloads show the dialog modally, invoke the
 * stored action once the modal loop returns, and then hand back the dialog result. Every member
 * reports entry and exit to a shared static logger, passing the start timestamp from TraceEnter to
 * TraceLeave; exceptions are logged as "$exception" and rethrown.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Base.Dialogs
{
	public class PostCloseActionDialog : DevExpress.XtraEditors.XtraForm
	{
		private Action postCloseAction;

		protected Action PostCloseAction
		{
			get
			{
				const string method = "get_PostCloseAction()";
				var start = TraceEnter(method, "3", null, null);
				Action retVal;
				try
				{
					retVal = postCloseAction;
				}
				catch (Exception ex)
				{
					TraceLeave(method, "3", start, new[] { "$exception" }, new object[] { ex });
					throw;
				}
				TraceLeave(method, "3", start, new string[] { null }, new object[] { retVal });
				return retVal;
			}
			set
			{
				const string method = "set_PostCloseAction(Action)";
				var start = TraceEnter(method, "3", new[] { "value" }, new object[] { value });
				try
				{
					postCloseAction = value;
				}
				catch (Exception ex)
				{
					TraceLeave(method, "3", start, new[] { "$exception" }, new object[] { ex });
					throw;
				}
				TraceLeave(method, "3", start, null, null);
			}
		}

		/// <summary>
		/// Hides rather than overrides the base method, so a call through a Form-typed reference
		/// skips the post-close action.
		/// </summary>
		public new DialogResult ShowDialog()
		{
			const string method = "ShowDialog()";
			var start = TraceEnter(method, "1", null, null);
			DialogResult retVal;
			try
			{
				retVal = base.ShowDialog();
				// Runs only after the modal loop has ended; if the action throws, the dialog
				// result is not returned and the exception is logged and rethrown.
				PostCloseAction?.Invoke();
			}
			catch (Exception ex)
			{
				TraceLeave(method, "1", start, new[] { "$exception" }, new object[] { ex });
				throw;
			}
			TraceLeave(method, "1", start, new string[] { null }, new object[] { retVal });
			return retVal;
		}

		public new DialogResult ShowDialog(IWin32Window owner)
		{
			const string method = "ShowDialog(IWin32Window)";
			var start = TraceEnter(method, "1", new[] { "owner" }, new object[] { owner });
			DialogResult retVal;
			try
			{
				retVal = base.ShowDialog(owner);
				PostCloseAction?.Invoke();
			}
			catch (Exception ex)
			{
				TraceLeave(method, "1", start, new[] { "$exception" }, new object[] { ex });
				throw;
			}
			TraceLeave(method, "1", start, new string[] { null }, new object[] { retVal });
			return retVal;
		}

		private static Tuple<string, string>[] TraceConfig(string traceLevel)
		{
			return new[] { Tuple.Create("traceLevel", traceLevel) };
		}

		private static long TraceEnter(string methodInfo, string traceLevel, string[] paramNames, object[] paramValues)
		{
			var config = TraceConfig(traceLevel);
			// Returns 0 as the start time when this call is not traced.
			if (!logger.ShouldTrace(methodInfo, config, paramNames, paramValues))
				return 0;
			logger.TraceEnter(methodInfo, config, paramNames, paramValues);
			return Stopwatch.GetTimestamp();
		}

		private static void TraceLeave(string methodInfo, string traceLevel, long startTicks, string[] paramNames, object[] paramValues)
		{
			var config = TraceConfig(traceLevel);
			// ShouldTrace is asked again here, now with the leave-time names and values.
			if (logger.ShouldTrace(methodInfo, config, paramNames, paramValues))
				logger.TraceLeave(methodInfo, config, startTicks, Stopwatch.GetTimestamp(), paramNames, paramValues);
		}

		/// <summary>
		/// One logger shared by all instances of this class.
		/// </summary>
		private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(PostCloseActionDialog));
	}
}

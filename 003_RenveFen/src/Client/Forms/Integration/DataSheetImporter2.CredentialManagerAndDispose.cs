/*
 * Runs the credential manager button handler and the form's Dispose override inside one shared
 * tracing pattern. Each method asks DataSheetImporter2Tracer.ShouldTrace before tracing entry and
 * records a Stopwatch timestamp, then runs its body. If the body throws, the exception is traced
 * and rethrown; otherwise a leave trace with null arrays follows.
 */
using System.Diagnostics;

using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraSpreadsheet;


using RenveFen.Client.Forms.Base;
using RenveFen.Tracer.Serilog;

namespace RenveFen.Client.Forms.Integration
{
	public partial class DataSheetImporter2 : AutoCloseBaseForm, IIntegrationDataObjectProvider
	{
		#region Private Methods

		/// <summary>
		/// Shows the credential manager dialog for managing stored credentials.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">The event arguments.</param>
		private void sbCredentialManager_Click(object sender, System.EventArgs e)
		{
			const string methodName = "sbCredentialManager_Click(Object, EventArgs)";
			var traceLevel = new[] { System.Tuple.Create("traceLevel", "2") };
			var parameterNames = new[] { "sender", "e" };
			var parameterValues = new object[] { sender, e };
			// When the entry check returns false, startTimestamp stays 0. The leave checks below
			// are made on their own and may still pass that 0 to TraceLeave.
			long startTimestamp = 0;
			if (DataSheetImporter2Tracer.ShouldTrace(methodName, traceLevel, parameterNames, parameterValues))
			{
				DataSheetImporter2Tracer.TraceEnter(methodName, traceLevel, parameterNames, parameterValues);
				startTimestamp = Stopwatch.GetTimestamp();
			}

			try
			{
				// The form itself is passed to the dialog call, and any exception from it goes to
				// the catch below.
				Program.CredentialCache.ShowCredentialManagerDialog(this);
			}
			catch (System.Exception exception)
			{
				var exceptionNames = new[] { "$exception" };
				var exceptionValues = new object[] { exception };
				if (DataSheetImporter2Tracer.ShouldTrace(methodName, traceLevel, exceptionNames, exceptionValues))
				{
					// The exception is traced under the name "$exception", then rethrown with a
					// bare throw so the caller sees the original stack trace.
					DataSheetImporter2Tracer.TraceLeave(methodName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}

			// Reached only when the body did not throw; null name and value arrays mark a normal
			// exit with no values.
			if (DataSheetImporter2Tracer.ShouldTrace(methodName, traceLevel, (string[])null, (object[])null))
			{
				DataSheetImporter2Tracer.TraceLeave(methodName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
			}
		}

		#endregion Private Methods

		#region Protected Methods

		/// <summary>
		/// Disposes resources used by the form.
		/// </summary>
		/// <param name="disposing">True to dispose managed resources.</param>
		protected override void Dispose(bool disposing)
		{
			const string methodName = "Dispose(Boolean)";
			var traceLevel = new[] { System.Tuple.Create("traceLevel", "2") };
			var parameterNames = new[] { "disposing" };
			var parameterValues = new object[] { disposing };
			long startTimestamp = 0;
			if (DataSheetImporter2Tracer.ShouldTrace(methodName, traceLevel, parameterNames, parameterValues))
			{
				DataSheetImporter2Tracer.TraceEnter(methodName, traceLevel, parameterNames, parameterValues);
				startTimestamp = Stopwatch.GetTimestamp();
			}

			try
			{
				// The container is disposed only when disposing is true; with false, only the base
				// call runs.
				if (disposing && (this.components != null))
				{
					this.components.Dispose();
				}
				// The base call runs on both paths, after any component disposal.
				base.Dispose(disposing);
			}
			catch (System.Exception exception)
			{
				var exceptionNames = new[] { "$exception" };
				var exceptionValues = new object[] { exception };
				if (DataSheetImporter2Tracer.ShouldTrace(methodName, traceLevel, exceptionNames, exceptionValues))
				{
					DataSheetImporter2Tracer.TraceLeave(methodName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}

			if (DataSheetImporter2Tracer.ShouldTrace(methodName, traceLevel, (string[])null, (object[])null))
			{
				DataSheetImporter2Tracer.TraceLeave(methodName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
			}
		}

		#endregion Protected Methods
	}
}

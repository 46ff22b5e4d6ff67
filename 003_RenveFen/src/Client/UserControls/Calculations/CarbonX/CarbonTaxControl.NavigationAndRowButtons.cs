/*
 * Handles the control's message-bar menu clicks and its row buttons for add, delete, move up, move
 * down, comment and attach file. Every handler has the same shape: it packs sender and event args
 * into an anonymous object, opens a tracer scope at trace level "2" around a try block, and in the
 * catch traces the exception before rethrowing it. The attach-file handler also launches the
 * attachment dialog and sends that dialog's failures to the program-wide error handler.
 */
#region using
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.WinExplorer;
using MoreLinq;
using System;
using System.Transactions;
using System.Windows.Forms;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.Forms;
using RenveFen.Tracer.Serilog.Adapters;
#endregion

namespace RenveFen.Client.UserControls.Calculations.CarbonX
{
    public partial class CarbonTaxControl : MappableControl
    {
		#region Message Bars 

		

		private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The anonymous object passes both handler arguments to the scope, next to the
			// separate trace-level object.
			var traceParameters = new { sender, e };
			// The using block disposes the scope on the normal path and on the rethrow path alike.
			using (Tracer.Scope(new { traceLevel = "2" }, traceParameters))
			{
				try
				{
				}
				catch (Exception exception)
				{
					Tracer.TraceError(new { exception });
					// A bare throw rethrows the same exception object with its stack trace intact,
					// after the error has been traced.
					throw;
				}
			}
		}
		/// <summary>
		/// Same scope, trace and rethrow shape as the trial-balance handler.
		/// </summary>
		private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var traceParameters = new { sender, e };
			using (Tracer.Scope(new { traceLevel = "2" }, traceParameters))
			{
				try
				{
				}
				catch (Exception exception)
				{
					Tracer.TraceError(new { exception });
					throw;
				}
			}
		}
		/// <summary>
		/// Same scope, trace and rethrow shape as the trial-balance handler.
		/// </summary>
		private void cbcToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var traceParameters = new { sender, e };
			using (Tracer.Scope(new { traceLevel = "2" }, traceParameters))
			{
				try
				{
				}
				catch (Exception exception)
				{
					Tracer.TraceError(new { exception });
					throw;
				}
			}
		}
		/// <summary>
		/// Same scope, trace and rethrow shape as the trial-balance handler.
		/// </summary>
		private void deferredTaxToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var traceParameters = new { sender, e };
			using (Tracer.Scope(new { traceLevel = "2" }, traceParameters))
			{
				try
				{
				}
				catch (Exception exception)
				{
					Tracer.TraceError(new { exception });
					throw;
				}
			}
		}
		
		/// <summary>
		/// Follows the shared handler shape; the name is used as it stands by whatever wires up the
		/// click event.
		/// </summary>
		private void incomeStatementToolStripMenuItem_Click_1(object sender, EventArgs e)
		{
			var traceParameters = new { sender, e };
			using (Tracer.Scope(new { traceLevel = "2" }, traceParameters))
			{
				try
				{
				}
				catch (Exception exception)
				{
					Tracer.TraceError(new { exception });
					throw;
				}
			}
		}
		/// <summary>
		/// Same scope, trace and rethrow shape as the other menu handlers.
		/// </summary>
		private void groupDTToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var traceParameters = new { sender, e };
			using (Tracer.Scope(new { traceLevel = "2" }, traceParameters))
			{
				try
				{
				}
				catch (Exception exception)
				{
					Tracer.TraceError(new { exception });
					throw;
				}
			}
		}
		private void groupISToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var traceParameters = new { sender, e };
			using (Tracer.Scope(new { traceLevel = "2" }, traceParameters))
			{
				try
				{
				}
				catch (Exception exception)
				{
					Tracer.TraceError(new { exception });
					throw;
				}
			}
		}
		private void groupCTLToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var traceParameters = new { sender, e };
			using (Tracer.Scope(new { traceLevel = "2" }, traceParameters))
			{
				try
				{
				}
				catch (Exception exception)
				{
					Tracer.TraceError(new { exception });
					throw;
				}
			}
		}
		/// <summary>
		/// Same scope, trace and rethrow shape as the other menu handlers.
		/// </summary>
		private void combinedCTCToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var traceParameters = new { sender, e };
			using (Tracer.Scope(new { traceLevel = "2" }, traceParameters))
			{
				try
				{
				}
				catch (Exception exception)
				{
					Tracer.TraceError(new { exception });
					throw;
				}
			}
		}
		private void combinedRTCToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var traceParameters = new { sender, e };
			using (Tracer.Scope(new { traceLevel = "2" }, traceParameters))
			{
				try
				{
				}
				catch (Exception exception)
				{
					Tracer.TraceError(new { exception });
					throw;
				}
			}
		}
		/// <summary>
		/// Same scope, trace and rethrow shape as the other menu handlers.
		/// </summary>
		private void groupCBCToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var traceParameters = new { sender, e };
			using (Tracer.Scope(new { traceLevel = "2" }, traceParameters))
			{
				try
				{
				}
				catch (Exception exception)
				{
					Tracer.TraceError(new { exception });
					throw;
				}
			}
		}

		#endregion

		#region Format Buttons

		/// <summary>
		/// The row-button handlers below use the same tracing pattern as the menu handlers above.
		/// </summary>
		private void btnAddNew_Click(object sender, EventArgs e)
        {
			var traceParameters = new { sender, e };
			using (Tracer.Scope(new { traceLevel = "2" }, traceParameters))
			{
				try
				{
				}
				catch (Exception exception)
				{
					Tracer.TraceError(new { exception });
					throw;
				}
			}
        }

		/// <summary>
		/// Same tracing pattern as the add-new handler.
		/// </summary>
		private void btnDelete_Click(object sender, EventArgs e)
		{
			var traceParameters = new { sender, e };
			using (Tracer.Scope(new { traceLevel = "2" }, traceParameters))
			{
				try
				{
				}
				catch (Exception exception)
				{
					Tracer.TraceError(new { exception });
					throw;
				}
			}
		}

		/// <summary>
		/// Same tracing pattern as the add-new handler.
		/// </summary>
		private void btnUp_Click(object sender, EventArgs e)
		{
			var traceParameters = new { sender, e };
			using (Tracer.Scope(new { traceLevel = "2" }, traceParameters))
			{
				try
				{
				}
				catch (Exception exception)
				{
					Tracer.TraceError(new { exception });
					throw;
				}
			}
		}

		/// <summary>
		/// Same tracing pattern as the add-new handler.
		/// </summary>
		private void btnDown_Click(object sender, EventArgs e)
		{
			var traceParameters = new { sender, e };
			using (Tracer.Scope(new { traceLevel = "2" }, traceParameters))
			{
				try
				{
				}
				catch (Exception exception)
				{
					Tracer.TraceError(new { exception });
					throw;
				}
			}
		}

		/// <summary>
		/// Same tracing pattern as the add-new handler.
		/// </summary>
		private void btnAddComment_Click(object sender, EventArgs e)
		{
			var traceParameters = new { sender, e };
			using (Tracer.Scope(new { traceLevel = "2" }, traceParameters))
			{
				try
				{
				}
				catch (Exception exception)
				{
					Tracer.TraceError(new { exception });
					throw;
				}
			}
		}

		private void btnAttachFile_Click(object sender, EventArgs e)
		{
			var traceParameters = new { sender, e };
			using (Tracer.Scope(new { traceLevel = "2" }, traceParameters))
			{
				try
				{
					// The inner try catches every exception from the dialog, so those never reach
					// the outer catch and are not rethrown to the event caller.
					try
					{
						LaunchAttachmentDialog();
					}
					catch (Exception exception)
					{
						// The error is reported at medium severity with null as the third argument
						// and then dropped, so a failed attachment leaves the control running.
						Program.HandleError(exception, Program.Severity.Medium, null);
					}
				}
				catch (Exception exception)
				{
					// Only an exception raised while handling the dialog error reaches this point,
					// and it is traced and rethrown like in the other handlers.
					Tracer.TraceError(new { exception });
					throw;
				}
			}
		}

		#endregion
	}
}

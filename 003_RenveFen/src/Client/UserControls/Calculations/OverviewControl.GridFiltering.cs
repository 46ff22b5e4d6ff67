/*
 * Handles the overview grid's right-click tax-period actions, the company-name text filter over
 * grid rows, the date, group and refresh toolbar events, and the building of cached bitmaps that
 * combine a text label with an optional icon. Every method wraps its body in the same tracing
 * pattern: a ShouldTrace check decides whether to log entry and take a Stopwatch timestamp, an
 * exception is traced as a leave carrying "$exception" and then rethrown unchanged, and a normal
 * exit is traced as a leave. Row filtering works through CompanyRowHeaderCells, which maps each
 * company header cell to the grid row indexes listed under it. A row is hidden by setting its
 * height to zero and shown again by setting it to the configured row height. The date and group
 * handlers do nothing while _loading is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Serilog;
using RenveFen.Client.Forms;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.WaitOperations;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Views;
using Cell = SourceGrid.Cells.Cell;
using View = SourceGrid.Cells.Views.View;
using RenveFen.Utilities.Configuration;
using MoreLinq;
using System.Diagnostics;
using RenveFen.Tracer.Serilog;
using DevExpress.XtraBars.ToolbarForm;

namespace RenveFen.Client.UserControls.Calculations
{
	public partial class OverviewControl : RefreshControl, IMessageFilter
	{
		/// <summary>
		/// One static tracer is shared by every instance of the control. Each method passes its own
		/// signature string and a traceLevel setting of "2". If the entry check fails,
		/// loggerTimestamp__ keeps its default of zero, and the leave call receives that zero.
		/// </summary>
		private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter OverviewControlTracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(OverviewControl));
		#region UI

		/// <summary>
		/// Menu handler that delegates all its work to CreateNewTaxPeriodCalculation. Any exception
		/// from that call is traced and rethrown, so it reaches the caller exactly as thrown.
		/// </summary>
		private void createNewTaxYearAndPeriodToolStripMenuItem_ItemClick(object sender, ItemClickEventArgs e)
		{
			const string traceMethod__ = "createNewTaxYearAndPeriodToolStripMenuItem_ItemClick(Object, ItemClickEventArgs)";
			var traceConfig__ = new[] { new System.Tuple<string, string>("traceLevel", "2") };
			long loggerTimestamp__ = default;
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                OverviewControlTracer.TraceEnter(traceMethod__, traceConfig__, new[] { "sender", "e" }, new object[] { sender, e });
                loggerTimestamp__ = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                CreateNewTaxPeriodCalculation();
            }
            catch (System.Exception __exception__)
            {
                if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "$exception" }, new object[] { __exception__ }))
				{
					OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __exception__ });
				}
				throw;
            }
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, null, null))
			{
				OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
			}
		}

		/// <summary>
		/// Deletes the tax period attached to the last right-clicked grid tag, after confirmation,
		/// by calling the server. It then refreshes the grid on success or shows an error message
		/// on failure.
		/// </summary>
		private void deleteCalculationToolStripMenuItem_ItemClick(object sender, ItemClickEventArgs e)
		{
			const string traceMethod__ = "deleteCalculationToolStripMenuItem_ItemClick(Object, ItemClickEventArgs)";
			var traceConfig__ = new[] { new System.Tuple<string, string>("traceLevel", "2") };
			long loggerTimestamp__ = default;
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                OverviewControlTracer.TraceEnter(traceMethod__, traceConfig__, new[] { "sender", "e" }, new object[] { sender, e });
                loggerTimestamp__ = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Nothing happens unless the right-click tag exists and carries a tax period. Rows
                // whose tag has no tax period are ignored silently.
                if (_rightClickTag?.TaxPeriod != null)
                {
                    // The ID is copied into a local. The window-closing call and the server
                    // closure below then use this value rather than reading _rightClickTag again.
                    long taxPeriodID = _rightClickTag.TaxPeriod.ID;

                    // The dialog is set up as a Delete of an Accrual period and shows the company
                    // name and the period description taken from the tag.
                    ConfirmTaxPeriodOperation frm = new ConfirmTaxPeriodOperation
                    {
                        SelectedOperationType = ConfirmTaxPeriodOperation.OperationType.Delete,
                        SelectedTaxPeriodType = ConfirmTaxPeriodOperation.TaxPeriodType.Accrual,
                        SelectedCompanyName = _rightClickTag.Company.Name,
                        SelectedCalculationName = _rightClickTag.TaxPeriod.Description
                    };
                    // Only Cancel aborts. Any other dialog result, such as OK or Yes, counts as
                    // confirmation.
                    if (frm.ShowDialog(this) != DialogResult.Cancel)
                    {
                        // Calculation windows that match the "TP" key and this period's ID are
                        // closed before the delete request is sent. The long ID is cast to int for
                        // this call.
                        Program.MainTCForm.CloseMatchingCalcWindows("TP", (int)taxPeriodID);

                        // Starts false and is set true only inside the action. It therefore ends
                        // up true only when ServerPostCall returns without throwing.
                        bool success = false;
                        // A local function, so it captures taxPeriodID and success from the
                        // enclosing scope. It posts the ID to the "Manager/DeleteTaxYear" endpoint
                        // under the key "TaxYearID".
                        void action(WaitOperationManager.BlockingWaitOperationController controller)
                        {
                            Helpers.Utils.ServerPostCall<string>("Manager/DeleteTaxYear", new Dictionary<string, object> { { "TaxYearID", taxPeriodID } });
                            success = true;
                        }

                        // Runs the action under an indeterminate "Deleting Tax Period..." wait
                        // indicator owned by the main form. The success flag is read as soon as
                        // this call returns.
                        WaitOperationManager.Instance.StartBlockingWaitOperation(Program.MainTCForm, new IndeterminateWaitOperationTask("Deleting Tax Period...", string.Empty), action);
                        // On success the grid is refreshed while keeping focus. On failure a
                        // generic error box is shown instead.
                        if (success)
                            DoRefreshAndKeepFocus();
                        else
                            XtraMessageBox.Show("An error was encountered removing the Tax Period.");
                    }
                }
            }
            catch (System.Exception __exception__)
            {
                if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "$exception" }, new object[] { __exception__ }))
				{
					OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __exception__ });
				}
				throw;
            }
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, null, null))
			{
				OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
			}
		}


		/// <summary>
		/// Applies the company-name filter to the grid. An empty string shows every mapped row and
		/// hides the clear button. Any other value first hides all mapped rows, then shows the rows
		/// of each company whose header text contains the value, ignoring case. A null value is not
		/// equal to "" and so takes the filtering branch.
		/// </summary>
		private void UpdateFilterResult(string searchValueString)
		{
			const string traceMethod__ = "UpdateFilterResult(String)";
			var traceConfig__ = new[] { new System.Tuple<string, string>("traceLevel", "2") };
			long loggerTimestamp__ = default;
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "searchValueString" }, new object[] { searchValueString }))
            {
                OverviewControlTracer.TraceEnter(traceMethod__, traceConfig__, new[] { "searchValueString" }, new object[] { searchValueString });
                loggerTimestamp__ = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Layout is suspended while many row heights change and resumed once the loop is
                // done, so the grid lays out once instead of once per row.
                gOverview.SuspendLayout();
                if (searchValueString == "")
                {
                    // The clear-filter button stays visible only while a non-empty filter is
                    // active.
                    ClearCompanyFilterButton.Visibility = BarItemVisibility.Never;
                    ShowAllRows();
                }
                else
                {
                    ClearCompanyFilterButton.Visibility = BarItemVisibility.Always;
                    // All rows are hidden first so that only matches remain visible. A row listed
                    // under several header cells becomes visible if any one of them matches.
                    HideAllRows();
                    foreach (Cell cell in CompanyRowHeaderCells.Keys)
                    {
                        // Null keys are skipped here. ShowAllRows and HideAllRows have no such
                        // check.
                        if (cell == null)
                            continue;
                        // The match is a case-insensitive substring test, done by upper-casing
                        // both strings. For example, "ab" matches a header reading "Fabrikam",
                        // because "FABRIKAM" contains "AB".
                        if (cell.DisplayText.ToUpper().Contains(searchValueString.ToUpper()))
                        {
                            foreach (int rowId in CompanyRowHeaderCells[cell])
                            {
                                ShowGridRow(rowId);
                            }
                        }
                    }
                }
                gOverview.ResumeLayout();
            }
            catch (System.Exception __exception__)
            {
                if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "$exception" }, new object[] { __exception__ }))
				{
					OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __exception__ });
				}
				throw;
            }
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, null, null))
			{
				OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
			}
		}

		/// <summary>
		/// Restores every row listed in CompanyRowHeaderCells to the configured row height. Rows
		/// not listed in the map, such as header rows that aren't included, keep whatever height
		/// they already have.
		/// </summary>
		private void ShowAllRows()
		{
			const string traceMethod__ = "ShowAllRows()";
			var traceConfig__ = new[] { new System.Tuple<string, string>("traceLevel", "2") };
			long loggerTimestamp__ = default;
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, null, null))
            {
                OverviewControlTracer.TraceEnter(traceMethod__, traceConfig__, null, null);
                loggerTimestamp__ = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                foreach (Cell cell in CompanyRowHeaderCells.Keys)
                {
                    foreach (int rowId in CompanyRowHeaderCells[cell])
                    {
                        ShowGridRow(rowId);
                    }
                }
            }
            catch (System.Exception __exception__)
            {
                if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "$exception" }, new object[] { __exception__ }))
				{
					OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __exception__ });
				}
				throw;
            }
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, null, null))
			{
				OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
			}
		}

		/// <summary>
		/// Collapses every row listed in CompanyRowHeaderCells to zero height. Rows outside the map
		/// stay as they are.
		/// </summary>
		private void HideAllRows()
		{
			const string traceMethod__ = "HideAllRows()";
			var traceConfig__ = new[] { new System.Tuple<string, string>("traceLevel", "2") };
			long loggerTimestamp__ = default;
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, null, null))
            {
                OverviewControlTracer.TraceEnter(traceMethod__, traceConfig__, null, null);
                loggerTimestamp__ = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                foreach (Cell cell in CompanyRowHeaderCells.Keys)
                {
                    foreach (int rowId in CompanyRowHeaderCells[cell])
                    {
                        HideGridRow(rowId);
                    }
                }
            }
            catch (System.Exception __exception__)
            {
                if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "$exception" }, new object[] { __exception__ }))
				{
					OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __exception__ });
				}
				throw;
            }
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, null, null))
			{
				OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
			}
		}
		/// <summary>
		/// Hides a row by giving it zero height rather than removing it. Row indexes therefore stay
		/// the same, and the indexes stored in CompanyRowHeaderCells remain usable.
		/// </summary>
		private void HideGridRow(int rowID)
		{
			const string traceMethod__ = "HideGridRow(Int32)";
			var traceConfig__ = new[] { new System.Tuple<string, string>("traceLevel", "2") };
			long loggerTimestamp__ = default;
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "rowID" }, new object[] { rowID }))
            {
                OverviewControlTracer.TraceEnter(traceMethod__, traceConfig__, new[] { "rowID" }, new object[] { rowID });
                loggerTimestamp__ = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                gOverview.Rows[rowID].Height = 0;
            }
            catch (System.Exception __exception__)
            {
                if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "$exception" }, new object[] { __exception__ }))
				{
					OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __exception__ });
				}
				throw;
            }
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, null, null))
			{
				OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
			}
		}

		/// <summary>
		/// Shows a row by setting it to _overviewSettings.RowHeight. Every shown row gets this
		/// single height, whatever height it had before it was hidden.
		/// </summary>
		private void ShowGridRow(int rowID)
		{
			const string traceMethod__ = "ShowGridRow(Int32)";
			var traceConfig__ = new[] { new System.Tuple<string, string>("traceLevel", "2") };
			long loggerTimestamp__ = default;
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "rowID" }, new object[] { rowID }))
            {
                OverviewControlTracer.TraceEnter(traceMethod__, traceConfig__, new[] { "rowID" }, new object[] { rowID });
                loggerTimestamp__ = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                gOverview.Rows[rowID].Height = _overviewSettings.RowHeight;
            }
            catch (System.Exception __exception__)
            {
                if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "$exception" }, new object[] { __exception__ }))
				{
					OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __exception__ });
				}
				throw;
            }
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, null, null))
			{
				OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
			}
		}


		#endregion

		/// <summary>
		/// Validation is skipped while _loading is set, so values set in code during loading don't
		/// trigger it. The end-date handler below follows the same rule.
		/// </summary>
		private void DateFilterStart_EditValueChanged(object sender, EventArgs e)
		{
			const string traceMethod__ = "DateFilterStart_EditValueChanged(Object, EventArgs)";
			var traceConfig__ = new[] { new System.Tuple<string, string>("traceLevel", "2") };
			long loggerTimestamp__ = default;
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                OverviewControlTracer.TraceEnter(traceMethod__, traceConfig__, new[] { "sender", "e" }, new object[] { sender, e });
                loggerTimestamp__ = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                if (!_loading)
                    ValidateDatesSelection();
            }
            catch (System.Exception __exception__)
            {
                if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "$exception" }, new object[] { __exception__ }))
				{
					OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __exception__ });
				}
				throw;
            }
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, null, null))
			{
				OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
			}
		}

		/// <summary>
		/// Mirrors the start-date handler: both dates are checked together by
		/// ValidateDatesSelection.
		/// </summary>
		private void DateFilterEnd_EditValueChanged(object sender, EventArgs e)
		{
			const string traceMethod__ = "DateFilterEnd_EditValueChanged(Object, EventArgs)";
			var traceConfig__ = new[] { new System.Tuple<string, string>("traceLevel", "2") };
			long loggerTimestamp__ = default;
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                OverviewControlTracer.TraceEnter(traceMethod__, traceConfig__, new[] { "sender", "e" }, new object[] { sender, e });
                loggerTimestamp__ = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                if (!_loading)
                    ValidateDatesSelection();
            }
            catch (System.Exception __exception__)
            {
                if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "$exception" }, new object[] { __exception__ }))
				{
					OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __exception__ });
				}
				throw;
            }
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, null, null))
			{
				OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
			}
		}

		/// <summary>
		/// Refreshes the grid with the current date filter while keeping focus.
		/// </summary>
		private void ButtonRefreshWithDateFilter_ItemClick(object sender, ItemClickEventArgs e)
		{
			const string traceMethod__ = "ButtonRefreshWithDateFilter_ItemClick(Object, ItemClickEventArgs)";
			var traceConfig__ = new[] { new System.Tuple<string, string>("traceLevel", "2") };
			long loggerTimestamp__ = default;
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                OverviewControlTracer.TraceEnter(traceMethod__, traceConfig__, new[] { "sender", "e" }, new object[] { sender, e });
                loggerTimestamp__ = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Refresh errors go to Program.HandleError at Medium severity and are not
                // rethrown. The outer trace-and-rethrow block therefore sees only exceptions
                // raised by HandleError itself.
                try
                {
                    DoRefreshAndKeepFocus();
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception, Program.Severity.Medium);
                }
            }
            catch (System.Exception __exception__)
            {
                if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "$exception" }, new object[] { __exception__ }))
				{
					OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __exception__ });
				}
				throw;
            }
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, null, null))
			{
				OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
			}
		}

		/// <summary>
		/// A change of group rebuilds the entire grid through RebuildAll, not just a filter pass.
		/// The rebuild is skipped while _loading is set.
		/// </summary>
		private void FilterGroupDropDown_EditValueChanged(object sender, EventArgs e)
		{
			const string traceMethod__ = "FilterGroupDropDown_EditValueChanged(Object, EventArgs)";
			var traceConfig__ = new[] { new System.Tuple<string, string>("traceLevel", "2") };
			long loggerTimestamp__ = default;
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                OverviewControlTracer.TraceEnter(traceMethod__, traceConfig__, new[] { "sender", "e" }, new object[] { sender, e });
                loggerTimestamp__ = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                if (!_loading)
                    RebuildAll();
            }
            catch (System.Exception __exception__)
            {
                if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "$exception" }, new object[] { __exception__ }))
				{
					OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __exception__ });
				}
				throw;
            }
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, null, null))
			{
				OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
			}
		}

		private void FilterCalculationTypeCombo_EditValueChanged(object sender, EventArgs e)
		{
			const string traceMethod__ = "FilterCalculationTypeCombo_EditValueChanged(Object, EventArgs)";
			var traceConfig__ = new[] { new System.Tuple<string, string>("traceLevel", "2") };
			long loggerTimestamp__ = default;
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                OverviewControlTracer.TraceEnter(traceMethod__, traceConfig__, new[] { "sender", "e" }, new object[] { sender, e });
                loggerTimestamp__ = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
            }
            catch (System.Exception __exception__)
            {
                if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "$exception" }, new object[] { __exception__ }))
				{
					OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __exception__ });
				}
				throw;
            }
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, null, null))
			{
				OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
			}
		}

		/// <summary>
		/// Returns a bitmap that draws the text and then, if given, the icon to its right. The
		/// image is drawn at _scaleFactor resolution and then downsampled to the final size.
		/// Results are cached per icon (using _nullBitmap when the icon is null) and then per text.
		/// The brush is not part of the cache key, so a later call with the same text and icon
		/// returns the first cached image whatever brush it passes.
		/// </summary>
		private Bitmap CreateTextAndImageV2(string text, Bitmap icon, Brush brush)
		{
			const string traceMethod__ = "CreateTextAndImageV2(String, Bitmap, Brush)";
			var traceConfig__ = new[] { new System.Tuple<string, string>("traceLevel", "2") };
			long loggerTimestamp__ = default;
            if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "text", "icon", "brush" }, new object[] { text, icon, brush }))
            {
                OverviewControlTracer.TraceEnter(traceMethod__, traceConfig__, new[] { "text", "icon", "brush" }, new object[] { text, icon, brush });
                loggerTimestamp__ = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // b is false when this icon has no inner dictionary yet. In that case the text
                // lookup is skipped and the image is built.
                var b = _iconCache.TryGetValue(icon ?? _nullBitmap, out var dict);
                if (b && dict.TryGetValue(text, out var ret))
                {
                    if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new string[] { null }, new object[] { ret }))
					{
						OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { ret });
					}
					return ret;
                }

                // A 2-pixel gap is put between the text and the icon only when the text has more
                // than one character. For example, "A" gets no gap and "AB" gets a gap of 2.
                var width = text.Length > 1 ? 2 : 0;
                Bitmap returnImage = null;

                // A wide scratch canvas 5000 pixels across and IconSize × _scaleFactor high. Text
                // and icon are drawn onto it at the higher resolution, and anything past 5000
                // pixels is cut off.
                using (Bitmap tempBitmap = new Bitmap(5000, _overviewSettings.IconSize * _scaleFactor))
                using (Graphics g = Graphics.FromImage(tempBitmap))
                using (Font font = new Font(_imageFont.FontFamily, _imageFont.Size * _scaleFactor, _imageFont.Style, GraphicsUnit.Pixel))
                {
                    // The string is measured with the same scaled font used to draw it, so the
                    // icon is placed right where the text ends.
                    var stringSize = g.MeasureString(text, font);
                    g.DrawString(text, font, brush, 0, 0, StringFormat.GenericDefault);
                    if (icon != null)
                        g.DrawImage(icon, stringSize.Width + width, 0, icon.Width * _scaleFactor, icon.Height * _scaleFactor);

                    // Content width in scaled pixels: text width plus gap plus scaled icon width.
                    // When there is no icon, the ?? turns the icon term into 0.
                    var newWidth = stringSize.Width + width + (icon?.Width * _scaleFactor ?? 0);
                    // The final height depends only on the settings. For example, IconSize 16 with
                    // ImageScaling 1.5 gives 24.
                    var newHeight = (int)Math.Round(_overviewSettings.IconSize * _overviewSettings.ImageScaling);
                    // The final width converts the content width back to unscaled pixels and then
                    // applies ImageScaling. For example, newWidth 120 with _scaleFactor 2 and
                    // ImageScaling 1.5 gives 120 / 2 × 1.5 = 90.
                    returnImage = new Bitmap((int)Math.Round(newWidth / _scaleFactor * _overviewSettings.ImageScaling), newHeight);
                    using (Graphics g2 = Graphics.FromImage(returnImage))
                    {
                        // High-quality bicubic interpolation, anti-aliasing and pixel offset
                        // settings keep the downsampled text smooth.
                        g2.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g2.SmoothingMode = SmoothingMode.AntiAlias;
                        g2.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        // Copies only the used part of the scratch canvas into the final bitmap.
                        // The source width is newWidth rounded to two decimals and then truncated
                        // by the int cast, so 120.7 becomes 120. The source height is the full
                        // scratch height.
                        g2.DrawImage(tempBitmap, new Rectangle(0, 0, returnImage.Width, returnImage.Height), new Rectangle(0, 0, (int)Math.Round(newWidth, 2), tempBitmap.Height), GraphicsUnit.Pixel);
                    }
                }
                // The cache is checked again before storing. The first image built for an icon
                // creates that icon's inner dictionary.
                if (!_iconCache.TryGetValue(icon ?? _nullBitmap, out var retVal))
                {
                    retVal = new Dictionary<string, Bitmap>();
                    _iconCache[icon ?? _nullBitmap] = retVal;
                }
                // Stores the new image under its text. This overwrites any entry already held for
                // the same icon and text.
                retVal[text] = returnImage;
                if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new string[] { null }, new object[] { returnImage }))
				{
					OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { returnImage });
				}
				return returnImage;
            }
            catch (System.Exception __exception__)
            {
                if (OverviewControlTracer.ShouldTrace(traceMethod__, traceConfig__, new[] { "$exception" }, new object[] { __exception__ }))
				{
					OverviewControlTracer.TraceLeave(traceMethod__, traceConfig__, loggerTimestamp__, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { __exception__ });
				}
				throw;
            }
        }
    }
}

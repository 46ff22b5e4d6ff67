/*
 * Turns the calculation-type check list into a display-mode string, sends it to the server when it
 * differs from the previous mode, then refreshes the overview. It also feeds the company search
 * box to the filter routine and rebuilds the grid. FilterCalculationTypeOptions_EditValueChanged
 * is the entry point for mode changes and calls UpdateUsersViewOptions, which builds the string
 * through AppendStringWithDelimiter. Two shared flags gate the handlers: _loading suppresses them
 * during load, and _updatingViewOptions stops a nested mode update while one is running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraLayout;
using RenveFen.Client.Helpers;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using Enum = System.Enum;

namespace RenveFen.Client.UserControls.Calculations
{
    public partial class OverviewControl : RefreshControl, IMessageFilter
    {
        private void UpdateUsersViewOptions()
        {
            using (RenveFen.Tracer.Serilog.Adapters.ScopedLock _tmp = OverviewControlTracer.TraceMethodTrace())
            {
                try
                {
                    // A calculation type counts only when the user holds the role that permits it
                    // and its item is checked.
                    bool isRenveFenUser = Program.Roles.Contains("RenveFen User");
                    bool isCarbonXUser = Program.Roles.Contains("CarbonX User");

                    // Items 0 to 2 map to C, P and T and need the RenveFen role; item 3 maps to G
                    // and needs the CarbonX role.
                    bool isCCalculation = isRenveFenUser && UserViewOptionsCheckList.Items[0].CheckState == CheckState.Checked;
                    bool isPCalculation = isRenveFenUser && UserViewOptionsCheckList.Items[1].CheckState == CheckState.Checked;
                    bool isTCalculation = isRenveFenUser && UserViewOptionsCheckList.Items[2].CheckState == CheckState.Checked;
                    bool isGCalculation = isCarbonXUser && UserViewOptionsCheckList.Items[3].CheckState == CheckState.Checked;

                    // "A" stands for all four types and is kept only when every flag is true. A
                    // user without the CarbonX role can never reach "A"; with C, P and T checked
                    // they get "C;P;T".
                    string displayMode = "A";

                    // Example: with C and T checked and both roles held, the appends below produce
                    // "C", then "C;T".
                    if (!(isCCalculation && isPCalculation && isTCalculation && isGCalculation))
                    {
                        displayMode = "";

                        if (isCCalculation == true)
                            displayMode = AppendStringWithDelimiter(displayMode, "C", ";");

                        if (isPCalculation == true)
                            displayMode = AppendStringWithDelimiter(displayMode, "P", ";");

                        if (isTCalculation == true)
                            displayMode = AppendStringWithDelimiter(displayMode, "T", ";");

                        if (isGCalculation == true)
                            displayMode = AppendStringWithDelimiter(displayMode, "G", ";");

                        // Nothing selected, or no role that permits any type, falls back to "C"
                        // and re-checks the first item so the list and the saved mode stay in
                        // step. That item is set even when the user lacks the RenveFen role.
                        if (displayMode == "")
                        {
                            displayMode = "C";
                            UserViewOptionsCheckList.Items[0].CheckState = System.Windows.Forms.CheckState.Checked;
                            UpdateViewOptionsBox(UserViewOptionsCheckList, FilterCalculationTypeOptions);
                        }
                    }

                    // The server call and refresh happen only on a real change. _prevDisplayMode
                    // is compared here but not assigned in this method.
                    if (displayMode != _prevDisplayMode)
                    {
                        // The lock info carries the current user's ID and is posted together with
                        // the new mode.
                        LockInfo li = Utils.CreateLockInfo(Guid.Empty, "User", Program.CurrentUser.ID, "Ovr", true);
                        Utils.ServerPostCall<string>("Manager/SetOverviewDisplayMode", 
                            new Dictionary<string, object>() { { "DisplayMode", displayMode },{ "LockInfo", li } });
                        // The refresh runs after the post, so the overview reloads using the mode
                        // just saved.
                        DoRefresh();
                    }
                }
                catch (Exception ex)
                {
                    // Errors are reported and swallowed, so the event handler that called this
                    // method still completes.
                    Program.HandleError(ex);
                }
            }
        }

        /// <summary>
        /// Joins addString onto sourceString without a leading delimiter. ("", "C", ";") gives "C",
        /// and ("C", "P", ";") gives "C;P". sourceString must not be null, because its Length is
        /// read.
        /// </summary>
        private string AppendStringWithDelimiter(string sourceString, string addString, string delimiter)
        {
            using (RenveFen.Tracer.Serilog.Adapters.ScopedLock _tmp = OverviewControlTracer.TraceMethodTrace("sourceString", sourceString, "addString", addString, "delimiter", delimiter))
            {
                try
                {
                    string resultString;

                    if (sourceString.Length == 0)
                        resultString = addString;
                    else
                        resultString = sourceString + delimiter + addString;

                    // The caller receives whatever the tracer returns for the built string.
                    return OverviewControlTracer.TraceMethodReturn("AppendStringWithDelimiter(String, String, String)", resultString);
                }
                catch (Exception exception)
                {
                    RenveFen.Tracer.Serilog.Adapters.LoggerAdapterExtensions.TraceMethodException(OverviewControlTracer, exception);
                    // Failures are logged and rethrown unchanged, so callers still see them.
                    throw;
                }
            }
        }

        /// <summary>
        /// Recomputes bounds before filling the grid, then refreshes the main form's group filters
        /// from this control's drop-down.
        /// </summary>
        private void RebuildAll()
        {
            using (RenveFen.Tracer.Serilog.Adapters.ScopedLock _tmp = OverviewControlTracer.TraceMethodTrace())
            {
                try
                {
                    // The inner catch handles bounds or grid failures locally, so the group-filter
                    // update below still runs after them.
                    try
                    {
                        CalculateBounds();
                        PopulateGrid();
                    }
                    catch (Exception ex)
                    {
                        Program.HandleError(ex);
                    }

                    Program.MainTCForm.UpdateGroupFilters(FilterGroupDropDown);

                }
                catch (Exception exception)
                {
                    RenveFen.Tracer.Serilog.Adapters.LoggerAdapterExtensions.TraceMethodException(OverviewControlTracer, exception);
                    throw;
                }
            }
        }

        #region Search/Filtering:  Company Search

        private void CompanySearchText_EditValueChanging(object sender, ChangingEventArgs e)
        {
            using (RenveFen.Tracer.Serilog.Adapters.ScopedLock _tmp = OverviewControlTracer.TraceMethodTrace("sender", sender, "e", e))
            {
                try
                {
                    // Typing during load is ignored, so initial values don't trigger filtering.
                    if (_loading)
                        return;

                    // EditValueChanging fires before the editor commits the value, so the pending
                    // e.NewValue is used. A null value becomes an empty string, which applies no
                    // company filter.
                    string chosenValue = "";
                    if (e.NewValue != null) chosenValue = e.NewValue.ToString();
                    UpdateFilterResult(chosenValue);

                }
                catch (Exception exception)
                {
                    RenveFen.Tracer.Serilog.Adapters.LoggerAdapterExtensions.TraceMethodException(OverviewControlTracer, exception);
                    throw;
                }
            }
        }
        private void ClearCompanyFilterButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            using (RenveFen.Tracer.Serilog.Adapters.ScopedLock _tmp = OverviewControlTracer.TraceMethodTrace("sender", sender, "e", e))
            {
                try
                {
                    // Empties the search box and applies an empty filter directly, so the grid
                    // shows all companies again.
                    SearchCompanyTextEdit.EditValue = "";
                    UpdateFilterResult("");
                }
                catch (Exception exception)
                {
                    RenveFen.Tracer.Serilog.Adapters.LoggerAdapterExtensions.TraceMethodException(OverviewControlTracer, exception);
                    throw;
                }
            }
        }

        #endregion

        #region Button Event Handlers

        private void FilterCalculationTypeOptions_EditValueChanged(object sender, EventArgs e)
        {
            using (RenveFen.Tracer.Serilog.Adapters.ScopedLock _tmp = OverviewControlTracer.TraceMethodTrace("sender", sender, "e", e))
            {
                try
                {
                    // Changes made while the control is loading are not sent to the server.
                    if (_loading)
                        return;

                    // Skips the update when one is already running, because UpdateUsersViewOptions
                    // can change the check list and options box itself.
                    if (_updatingViewOptions)
                        return;

                    _updatingViewOptions = true;

                    UpdateUsersViewOptions();

                    // The flag is cleared only after a normal return, which lets the next user
                    // change through.
                    _updatingViewOptions = false;
                }
                catch (Exception exception)
                {
                    RenveFen.Tracer.Serilog.Adapters.LoggerAdapterExtensions.TraceMethodException(OverviewControlTracer, exception);
                    throw;
                }
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            using (RenveFen.Tracer.Serilog.Adapters.ScopedLock _tmp = OverviewControlTracer.TraceMethodTrace("disposing", disposing))
            {
                try
                {
                    // components stays null when the designer created no components, so it is
                    // checked before disposal.
                    if (disposing && components != null)
                        components.Dispose();

                    base.Dispose(disposing);
                }
                catch (Exception exception)
                {
                    RenveFen.Tracer.Serilog.Adapters.LoggerAdapterExtensions.TraceMethodException(OverviewControlTracer, exception);
                    throw;
                }
            }
        }

    }
}

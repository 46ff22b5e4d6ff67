/*
 * Opens tax-return RTC documents, either for one tax-return year or combined for a group and
 * period, following the same show-or-create pattern as the other calculation windows. The short
 * ShowTRRTC overload forwards with item 0 and an empty qualifier, so it only opens or surfaces the
 * window. The full overload sends a TRRTC-NAVIGATE refresh for a non-zero item. ShowTRCombinedRTC
 * takes its group ID from a one-element list or a selector dialog, and builds a CombRTCControl
 * only when a group was chosen and CanShow allows.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Client.Forms.Dialogs.Calculations.Group;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.UserControls.Calculations.TaxReturn;

using RenveFen.Data;
using DevExpress.Office.Utils;

using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms
{
    public partial class MainForm
    {
        #region Public Functions
        public void ShowTRRTC(int companyID, int trYearID, Guid lockID, Boolean newGroup = false)
        { 
            var loggerCtx = new LogContextTraceEnter(_logger, [("companyID", companyID), ("trYearID", trYearID), ("lockID", lockID), ("newGroup", newGroup) ], ("traceLevel", "1"));
            try
            {
                // Item 0 skips the navigation block below, so the empty qualifier is never sent.
                ShowTRRTC(companyID, trYearID, lockID, 0, string.Empty, newGroup);
            }
            catch (Exception exError)
            {
                loggerCtx.Exception(exError);

                throw;
            }
        }
        public void ShowTRRTC(int companyID, int trYearID, Guid lockID, Int64 itemID, string qualifier, Boolean newGroup = false)
        { 
            var loggerCtx = new LogContextTraceEnter(_logger, [("companyID", companyID), ("trYearID", trYearID), ("lockID", lockID), ("itemID", itemID), ("qualifier", qualifier), ("newGroup", newGroup) ], ("traceLevel", "1"));
            try
            {
                // Only the year is matched; the lock ID and company are not among the request
                // values, so they do not affect which open window is reused.
                var requestValues = new Dictionary<String, string>()
                {
                    { "RequestedWindowType", "TRRTC" },
                    { "TRYearID", trYearID.ToString() },
                };
                if (BringWindowToFront(requestValues, newGroup) == false)
                {
                    var control = new RTCControl()
                    {
                        CurrentLockID = lockID,
                        CurrentCompanyID = companyID,
                        CurrentTRYearID= trYearID
                    };
                    control.Initialise();
                    // There is no CanShow check on this path, so an initialised control is added
                    // whenever no window was brought forward.
                    AddDocument(control, newGroup);
                }

                //Go to item
                if (itemID != 0)
                {
                    // The refresh is sent after the window step, whether the window was reused or
                    // new. For year 7 and item 1001 it carries TRRTC-NAVIGATE, CalculationType TR,
                    // CalculationID 7, ItemID 1001 and the qualifier as given.
                    var data = new RefreshData("MainForm-ShowTRRTC");

                    data.Add("TRRTC-NAVIGATE");
                    data.Add("CalculationType", "TR");
                    data.Add("CalculationID", trYearID.ToString());
                    data.Add("ItemID", itemID.ToString());
                    data.Add("Qualifier", qualifier);

                    Program.DoRefresh(data);

                }
            }
            catch (Exception exError)
            {
                loggerCtx.Exception(exError);

                throw;
            }
        }
        public void ShowTRCombinedRTC(int companyID, int trYearID, List<Group> groups, DateTime startDate, DateTime endDate, Guid lockID, Boolean newGroup = false)
        {
            var loggerCtx = new LogContextTraceEnter(_logger, [("companyID", companyID), ("trYearID", trYearID), ("groups", groups), ("startDate", startDate), ("endDate", endDate), ("lockID", lockID), ("newGroup", newGroup) ], ("traceLevel", "1"));
            try
            {
                int? selGroupID = null;
                //Get a group ID

                if (groups.Count == 1)
                {
                    // A single group is taken as is. Zero or several groups open the selector, and
                    // a null list throws at Count, which is logged and rethrown.
                    selGroupID = groups[0].ID;
                }
                else
                {
                    var ctrl2 = new GroupSelector(true) { CurrentCompanyID = companyID, SelectionType = GroupSelector.GroupSelectionType.TaxPayersOnly, PeriodDate = endDate };
                    if (ctrl2.ShowDialog(this) == DialogResult.OK)
                    {
                        // Cancelling the dialog leaves selGroupID null, so the method returns
                        // without opening a window.
                        selGroupID = ctrl2.SelectedGroup.ID;
                    }
                }

                if (selGroupID != null)
                {
                    // Requests are keyed by group and the round-trip end date string, so the same
                    // group with a different end date is a separate request. Start date, year and
                    // lock ID play no part in the match.
                    var requestValues = new Dictionary<String, string>()
                    {
                        { "RequestedWindowType", "CombinedTRRTC" },
                        { "GroupID", selGroupID.ToString() },
                        { "TaxPeriodEndDate", endDate.ToString("O") },
                    };
                    if (BringWindowToFront(requestValues, newGroup) == false)
                    {
                        var control = new CombRTCControl()
                        {
                            CurrentLockID = lockID,
                            CurrentGroupID = selGroupID.Value,
                            CurrentTRYearID = trYearID,
                            CurrentStartDate = startDate,
                            CurrentEndDate = endDate
                        };
                        control.Initialise();
                        // If CanShow declines, the method returns before AddDocument and the
                        // control is left unadded.
                        if (!control.CanShow(this)) return;
                        AddDocument(control, newGroup);
                    }
                }
            }
            catch (Exception exError)
            {
                loggerCtx.Exception(exError);

                // A bare throw keeps the original stack trace after logging, so the caller
                // receives the same exception.
                throw;
            }
        }
        #endregion
    }
}

/*
 * Opens tax-return CTC documents, either for a single tax-return year or combined for a group and
 * period. ShowTRCTC forwards to its item overload with item 0. That overload checks for an
 * existing TRCTC window by year, and otherwise builds a CTCControl, initialises it and adds it
 * only if CanShow allows, before optionally sending a TRCTC-NAVIGATE refresh. ShowTRCombinedCTC
 * first resolves one group ID, from the list or from a selector dialog, and opens nothing when
 * none is chosen. Each method logs a failure through its trace context and rethrows it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.UserControls.Calculations.TaxReturn;

using RenveFen.Client.Forms.Dialogs.Calculations.Group;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms
{
    public partial class MainForm
    {
        // The tracer of the MainForm.Calculations.* parts; declared in none of the MainForm parts.
        private static readonly LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(MainForm));

        #region Public Functions
        public void ShowTRCTC(int companyID, int trYearID, Boolean newGroup = false)
        {
            var loggerCtx = new LogContextTraceEnter(_logger, [("companyID", companyID), ("trYearID", trYearID), ("newGroup", newGroup) ], ("traceLevel", "1"));
            try
            {
                // Item 0 makes the overload below skip its navigation step.
                ShowTRCTC(companyID, trYearID, 0, newGroup);
            }
            catch (Exception exError)
            {
                loggerCtx.Exception(exError);

                throw;
            }
        }
        public void ShowTRCTC(int companyID, int trYearID, Int64 itemID, Boolean newGroup = false)
        {
            var loggerCtx = new LogContextTraceEnter(_logger, [("companyID", companyID), ("trYearID", trYearID), ("itemID", itemID), ("newGroup", newGroup) ], ("traceLevel", "1"));
            try
            {
                var requestValues = new Dictionary<String, string>()
                {
                    { "RequestedWindowType", "TRCTC" },
                    { "TRYearID", trYearID.ToString() },
                };
                if (BringWindowToFront(requestValues, newGroup) == false)
                {
                    var control = new CTCControl()
                    {
                        CurrentCompanyID = companyID,
                        CalculationID = trYearID
                    };
                    control.Initialise();
                    // CanShow is asked after Initialise. When it returns false the method returns
                    // at once, so the control is never added and no navigation refresh is sent,
                    // even for a non-zero item.
                    if (!control.CanShow(this)) return;
                    AddDocument(control, newGroup);
                }

                //Go to item
                if (itemID != 0)
                {
                    // This is reached after an existing window was brought forward or a new one
                    // was added; the target is identified by calculation type TR and the year, not
                    // by company.
                    var data = new RefreshData("MainForm-ShowTRCTC");

                    data.Add("TRCTC-NAVIGATE");
                    data.Add("CalculationType", "TR");
                    data.Add("CalculationID", trYearID.ToString());
                    data.Add("ItemID", itemID.ToString());
                    
                    Program.DoRefresh(data);
                }
            }
            catch (Exception exError)
            {
                loggerCtx.Exception(exError);

                throw;
            }
        }
        public void ShowTRCombinedCTC(int companyID, int trYearID, List<Group> groups, DateTime startDate, DateTime endDate, Guid lockID, Boolean newGroup = false)
        {
            var loggerCtx = new LogContextTraceEnter(_logger, [("companyID", companyID), ("trYearID", trYearID), ("groups", groups), ("startDate", startDate), ("endDate", endDate), ("lockID", lockID), ("newGroup", newGroup) ], ("traceLevel", "1"));
            try
            {
                int? selGroupID = null; 
                //Get a group ID
                
                if (groups.Count == 1)
                {
                    // Exactly one group is used without asking. A list of zero or several groups
                    // falls through to the selector dialog, and a null list fails on Count, which
                    // is logged and rethrown.
                    selGroupID = groups[0].ID;
                }
                else
                {
                    // The selector is configured with the TaxPayersOnly selection type, the
                    // company, and the end date as its period date.
                    var ctrl2 = new GroupSelector(true) { CurrentCompanyID = companyID, SelectionType = GroupSelector.GroupSelectionType.TaxPayersOnly, PeriodDate = endDate };
                    if (ctrl2.ShowDialog(this) == DialogResult.OK)
                    {
                        // Only an OK result sets the ID; cancelling leaves it null, so the method
                        // ends without opening anything.
                        selGroupID = ctrl2.SelectedGroup.ID;
                    }
                }

                if (selGroupID != null)
                {
                    // Windows are matched by group and end date. ToString("O") gives the
                    // round-trip ISO 8601 form, so equal DateTime values, kind included, yield
                    // equal strings. The start date, year and lock ID take no part in the match.
                    var requestValues = new Dictionary<String, string>()
                    {
                        { "RequestedWindowType", "CombinedTRCTC" },
                        { "GroupID", selGroupID.ToString() },
                        { "TaxPeriodEndDate", endDate.ToString("O") },
                    };
                    if (BringWindowToFront(requestValues, newGroup) == false)
                    {
                        var control = new CombCTCControl()
                        {
                            CurrentLockID = lockID,
                            CurrentGroupID = selGroupID.Value,
                            CurrentTRYearID = trYearID,
                            CurrentStartDate = startDate,
                            CurrentEndDate = endDate
                        };
                        control.Initialise();
                        // As in ShowTRCTC, a false CanShow leaves the initialised control unadded.
                        if (!control.CanShow(this)) return;
                        AddDocument(control, newGroup);
                    }
                }
            }
            catch (Exception exError)
            {
                loggerCtx.Exception(exError);

                throw;
            }
        }
        #endregion
    }
}

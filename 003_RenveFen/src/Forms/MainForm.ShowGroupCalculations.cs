/*
 * Opens calculation windows (workbook, CBC, group DDT/DISBS/ITL/CBC and provisional summary) as
 * documents of the main form. Each method builds a string dictionary whose "RequestedWindowType"
 * entry and identifier entries describe the wanted window, and passes it to BringWindowToFront.
 * Only when that returns false is a new control created, given its ids, initialised and passed to
 * AddDocument. The workbook, CBC and provisional methods can then send a navigate RefreshData
 * through Program.DoRefresh. The group methods first settle on one group and a date range through
 * dialogs, and can stop without opening anything.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;

using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Views.Layout;

using RenveFen.Helpers;
using RenveFen.Helpers.Definitions;
using RenveFen.Helpers.Objects;
using RenveFen.Helpers.BusObj;
using RenveFen.Forms.Search;
using RenveFen.Data;
using RenveFen.UserControls.Calculations.Standard;
using RenveFen.UserControls.Base;
using RenveFen.Logic;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Tracer.Serilog.Attributes;
using RenveFen.Utilities;

namespace RenveFen.Forms
{
    public partial class MainForm : XtraForm
    {
        /// <summary>
        /// Opens or focuses the workbook of a tax period, matched as CalculationType "TP" plus the
        /// period id as text (taxPeriodID 42 gives "42"), then navigates to sheetLocation when it
        /// is not blank.
        /// </summary>
        [TraceAttribute(TraceLevel.Level1)]
        public void ShowWorkbook(int companyID, int taxPeriodID, Guid lockID, string sheetLocation /*clause for navigation*/)
        {
            Dictionary<string, string> what2focusParameters = new Dictionary<string, string>();
            what2focusParameters["RequestedWindowType"] = "Workbook";
            what2focusParameters["CalculationType"] = "TP";
            what2focusParameters["CalculationID"] = taxPeriodID.ToString();

            if (!BringWindowToFront(what2focusParameters))
            {
                //create and add the new control as child
                WorkbookControl inst = new WorkbookControl();
                // The ids are assigned before Initialise, so Initialise runs with them already
                // set.
                inst.CurrentLockId = lockID;
                inst.CurrentCompanyId = companyID;
                inst.CalculationID = taxPeriodID;

                inst.Initialise();
                this.AddDocument(inst);
            }

            //navigate to sheetLocation defined
            if (!string.IsNullOrWhiteSpace(sheetLocation))
            {
                //navigate
                RefreshData r = new RefreshData("MainForm-ShowWorkbook")
                {
                    "WORKBOOK-NAVIGATE",
                    { "CalculationType", "TP" },
                    { "CalculationID", taxPeriodID.ToString() },
                    { "Cell", sheetLocation }
                };
                // Navigation is sent whether the window was just created or already open, and
                // after AddDocument, so a new control already exists when the refresh goes out; a
                // null, empty or whitespace location sends nothing.
                Program.DoRefresh(r);
            }
        }


        [TraceAttribute(TraceLevel.Level1)]
        public void ShowCBC(int companyID, int taxPeriodID, Guid lockID)
        {
            // Passes item id 0 and an empty qualifier, which the full overload treats as no
            // navigation.
            ShowCBC(companyID, taxPeriodID, lockID, 0L, string.Empty);
        }

        /// <summary>
        /// The window is matched on tax period id alone, so companyID and lockID only matter when a
        /// new control is made. Navigation runs only for a non-zero itemID; a qualifier with item
        /// id 0 is ignored here, unlike ShowProvHeader.
        /// </summary>
        [TraceAttribute(TraceLevel.Level1)]
        public void ShowCBC(int companyID, int taxPeriodID, Guid lockID, long itemID, string qualifier)
        {
            Dictionary<string, string> what2focusParameters = new Dictionary<string, string>();
            what2focusParameters["RequestedWindowType"] = "CBC";
            what2focusParameters["TaxPeriodID"] = taxPeriodID.ToString();

            if (!BringWindowToFront(what2focusParameters))
            {
                //create and add the new control as child
                CBCControl inst = new CBCControl();
                inst.CurrentLockID = lockID;
                inst.CurrentCompanyID = companyID;
                inst.CurrentTaxPeriodID = taxPeriodID;

                inst.Initialise();
                this.AddDocument(inst);
            }

            //navigate to the item defined
            if (itemID != 0)
            {
                //navigate
                RefreshData r = new RefreshData("MainForm-ShowCBC")
                {
                    "CBC-NAVIGATE",
                    { "TaxPeriodID", taxPeriodID.ToString() },
                    { "ItemID", itemID.ToString() },
                    { "Qualifier", qualifier }
                };
                Program.DoRefresh(r);
            }
        }

        /// <summary>
        /// Opens a group DDT window after choosing a group and a date range. With exactly one group
        /// in the list it is used directly; an empty list or two or more groups show the
        /// GroupSelector for the company instead, and the list's contents are then not used. A null
        /// list throws at the Count check.
        /// </summary>
        [TraceAttribute(TraceLevel.Level1)]
        public void ShowGroupDDT(int companyID, List<Group> groups, DateTime startDate, DateTime endDate, Guid lockID)
        {
            int? selectedGroupID = null;

            if (groups.Count == 1)
            {  //if only 1 group is given discard the searcher
                selectedGroupID = groups[0].ID;
            }
            else
            {
                //retrieve the group
                RenveFen.Forms.Dialogs.GroupSelector f = new Dialogs.GroupSelector(true);
                f.CurrentCompanyID = companyID;

                // Cancelling the selector leaves selectedGroupID null, so the method ends without
                // a dates dialog or window.
                if (f.ShowDialog(this) == DialogResult.OK)
                {
                    selectedGroupID = f.SelectedGroup.ID;
                }
            }

            //if a group has been selected check dates
            if (selectedGroupID != null)
            {
                // The dates dialog opens with the passed dates, and the values read back after OK
                // are used from here on, so the user's edits replace startDate and endDate.
                RenveFen.Forms.Dialogs.GroupDatesSelector dates = new Dialogs.GroupDatesSelector();
                dates.StartDate = startDate;
                dates.EndDate = endDate;

                if (dates.ShowDialog(this) == DialogResult.OK)
                {
                    //check if the group is mixed owned with these dates
                    if (!CalculationHelper.IsGroupMismatch(selectedGroupID.Value, dates.StartDate, dates.EndDate))
                    {
                        // The window key includes both dates, so the same group over a different
                        // period opens its own window; 5 April 2023 becomes "2023/04/05", where
                        // each "/" is the current culture's date separator in .NET custom formats.
                        Dictionary<string, string> what2focusParameters = new Dictionary<string, string>();
                        what2focusParameters["RequestedWindowType"] = "GroupDDT";
                        what2focusParameters["GroupID"] = selectedGroupID.Value.ToString();
                        what2focusParameters["StartDate"] = dates.StartDate.ToString("yyyy/MM/dd");
                        what2focusParameters["EndDate"] = dates.EndDate.ToString("yyyy/MM/dd");

                        if (!BringWindowToFront(what2focusParameters))
                        {
                            //create and add the new control as child
                            GroupDDTControl inst = new GroupDDTControl();
                            inst.CurrentLockID = lockID;
                            inst.CurrentGroupID = selectedGroupID.Value;
                            inst.StartDate = dates.StartDate;
                            inst.EndDate = dates.EndDate;

                            // Initialise runs before CanShow, and when CanShow returns false the
                            // control is dropped without AddDocument, so no window appears.
                            inst.Initialise();
                            if (inst.CanShow(this))
                            {
                                this.AddDocument(inst);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as ShowGroupDDT (single group used directly, otherwise the selector, then
        /// dates, then the IsGroupMismatch check) but for a "GroupDISBS" window and a
        /// GroupDISBSControl.
        /// </summary>
        [TraceAttribute(TraceLevel.Level1)]
        public void ShowGroupDISBS(int companyID, List<Group> groups, DateTime startDate, DateTime endDate, Guid lockID)
        {
            int? selectedGroupID = null;

            if (groups.Count == 1)
            {  //if only 1 group is given discard the searcher
                selectedGroupID = groups[0].ID;
            }
            else
            {
                //retrieve the group
                RenveFen.Forms.Dialogs.GroupSelector f = new Dialogs.GroupSelector(true);
                f.CurrentCompanyID = companyID;

                if (f.ShowDialog(this) == DialogResult.OK)
                {
                    selectedGroupID = f.SelectedGroup.ID;
                }
            }

            //if a group has been selected check dates
            if (selectedGroupID != null)
            {
                // Dates chosen in this dialog, not the passed ones, go into the key and the
                // control.
                RenveFen.Forms.Dialogs.GroupDatesSelector dates = new Dialogs.GroupDatesSelector();
                dates.StartDate = startDate;
                dates.EndDate = endDate;

                if (dates.ShowDialog(this) == DialogResult.OK)
                {
                    //check if the group is mixed owned with these dates
                    if (!CalculationHelper.IsGroupMismatch(selectedGroupID.Value, dates.StartDate, dates.EndDate))
                    {
                        // A DISBS window for the same group and dates is reused, while a DDT or
                        // ITL window with the same values is not, because RequestedWindowType
                        // differs.
                        Dictionary<string, string> what2focusParameters = new Dictionary<string, string>();
                        what2focusParameters["RequestedWindowType"] = "GroupDISBS";
                        what2focusParameters["GroupID"] = selectedGroupID.Value.ToString();
                        what2focusParameters["StartDate"] = dates.StartDate.ToString("yyyy/MM/dd");
                        what2focusParameters["EndDate"] = dates.EndDate.ToString("yyyy/MM/dd");

                        if (!BringWindowToFront(what2focusParameters))
                        {
                            //create and add the new control as child
                            GroupDISBSControl inst = new GroupDISBSControl();
                            inst.CurrentLockID = lockID;
                            inst.CurrentGroupID = selectedGroupID.Value;
                            inst.StartDate = dates.StartDate;
                            inst.EndDate = dates.EndDate;

                            // As for DDT, a control whose CanShow returns false is never added.
                            inst.Initialise();
                            if (inst.CanShow(this))
                            {
                                this.AddDocument(inst);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as ShowGroupDDT for a "GroupITL" window and a GroupITLControl; cancelling
        /// either dialog or an IsGroupMismatch result of true leaves no window open.
        /// </summary>
        [TraceAttribute(TraceLevel.Level1)]
        public void ShowGroupITL(int companyID, List<Group> groups, DateTime startDate, DateTime endDate, Guid lockID)
        {
            int? selectedGroupID = null;

            if (groups.Count == 1)
            {  //if only 1 group is given discard the searcher
                selectedGroupID = groups[0].ID;
            }
            else
            {
                //retrieve the group
                RenveFen.Forms.Dialogs.GroupSelector f = new Dialogs.GroupSelector(true);
                f.CurrentCompanyID = companyID;

                if (f.ShowDialog(this) == DialogResult.OK)
                {
                    selectedGroupID = f.SelectedGroup.ID;
                }
            }

            //if a group has been selected check dates
            if (selectedGroupID != null)
            {
                // The passed dates only seed the dialog.
                RenveFen.Forms.Dialogs.GroupDatesSelector dates = new Dialogs.GroupDatesSelector();
                dates.StartDate = startDate;
                dates.EndDate = endDate;

                if (dates.ShowDialog(this) == DialogResult.OK)
                {
                    //check if the group is mixed owned with these dates
                    if (!CalculationHelper.IsGroupMismatch(selectedGroupID.Value, dates.StartDate, dates.EndDate))
                    {
                        // Key entries match the other group windows apart from
                        // RequestedWindowType.
                        Dictionary<string, string> what2focusParameters = new Dictionary<string, string>();
                        what2focusParameters["RequestedWindowType"] = "GroupITL";
                        what2focusParameters["GroupID"] = selectedGroupID.Value.ToString();
                        what2focusParameters["StartDate"] = dates.StartDate.ToString("yyyy/MM/dd");
                        what2focusParameters["EndDate"] = dates.EndDate.ToString("yyyy/MM/dd");

                        if (!BringWindowToFront(what2focusParameters))
                        {
                            //create and add the new control as child
                            GroupITLControl inst = new GroupITLControl();
                            inst.CurrentLockID = lockID;
                            inst.CurrentGroupID = selectedGroupID.Value;
                            inst.StartDate = dates.StartDate;
                            inst.EndDate = dates.EndDate;

                            // Initialise is called before CanShow, so CanShow sees an initialised
                            // control.
                            inst.Initialise();
                            if (inst.CanShow(this))
                            {
                                this.AddDocument(inst);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens a group CBC window for a group id given directly, so no selector is shown and no
        /// IsGroupMismatch check is made. No company id is taken, and the dates go into
        /// CurrentStartDate and CurrentEndDate rather than StartDate and EndDate.
        /// </summary>
        [TraceAttribute(TraceLevel.Level1)]
        public void ShowGroupCBC(int groupID, DateTime startDate, DateTime endDate, Guid lockID)
        {
            //provide dates for the cbc
            RenveFen.Forms.Dialogs.GroupDatesSelector dates = new Dialogs.GroupDatesSelector();
            dates.StartDate = startDate;
            dates.EndDate = endDate;

            // Cancelling the dates dialog ends the method with nothing opened.
            if (dates.ShowDialog(this) == DialogResult.OK)
            {
                Dictionary<string, string> what2focusParameters = new Dictionary<string, string>();
                what2focusParameters["RequestedWindowType"] = "GroupCBC";
                what2focusParameters["GroupID"] = groupID.ToString();
                what2focusParameters["StartDate"] = dates.StartDate.ToString("yyyy/MM/dd");
                what2focusParameters["EndDate"] = dates.EndDate.ToString("yyyy/MM/dd");

                // The key is built from the dialog's dates, so changing the range opens a separate
                // window for the same group.
                if (!BringWindowToFront(what2focusParameters))
                {
                    //create and add the new control as child
                    GroupCBCControl inst = new GroupCBCControl();
                    inst.CurrentLockID = lockID;
                    inst.CurrentGroupID = groupID;
                    inst.CurrentStartDate = dates.StartDate;
                    inst.CurrentEndDate = dates.EndDate;

                    inst.Initialise();
                    // Only a control that passes CanShow is added as a document.
                    if (inst.CanShow(this))
                    {
                        this.AddDocument(inst);
                    }
                }
            }
        }

        /// <summary>
        /// Passes item id 0 and an empty qualifier, so no navigation is sent.
        /// </summary>
        [TraceAttribute(TraceLevel.Level1)]
        public void ShowProvHeader(int companyID, int provHeaderID)
        {
            ShowProvHeader(companyID, provHeaderID, 0L, string.Empty);
        }

        /// <summary>
        /// Opens or focuses the provisional summary of a header, matched on "ProvSummary" and the
        /// header id only. This control has no CanShow check and is always added once created.
        /// Navigation is sent when itemID is non-zero or the qualifier is not null or empty, so a
        /// qualifier alone (item id 0) still navigates, with "0" as ItemID.
        /// </summary>
        [TraceAttribute(TraceLevel.Level1)]
        public void ShowProvHeader(int companyID, int provHeaderID, long itemID, string qualifier)
        {
            Dictionary<string, string> what2focusParameters = new Dictionary<string, string>();
            what2focusParameters["RequestedWindowType"] = "ProvSummary";
            what2focusParameters["ProvHeaderID"] = provHeaderID.ToString();

            if (!BringWindowToFront(what2focusParameters))
            {
                //create and add the new control as child
                RenveFen.UserControls.Calculations.Provisional.SummaryControl inst = new RenveFen.UserControls.Calculations.Provisional.SummaryControl();
                inst.CurrentCompanyID = companyID;
                inst.CurrentProvHeaderID = provHeaderID;
                // Company and header ids are set before Initialise runs.
                inst.Initialise();
                this.AddDocument(inst);
            }

            //navigate to provheader defined
            if (itemID != 0 || !string.IsNullOrEmpty(qualifier))
            {
                //navigate
                RefreshData r = new RefreshData("MainForm-ShowProvHeader")
                {
                    "PH-NAVIGATE",
                    { "ProvHeaderID", provHeaderID.ToString() },
                    { "ItemID", itemID.ToString() },
                    { "Qualifier", qualifier }
                };
                // The refresh names the header id, so it goes out for both a reused and a newly
                // added summary window.
                Program.DoRefresh(r);
            }
        }

        /// <summary>
        /// Forwards to the overload that takes an item id, passing 0L.
        /// </summary>
        [TraceAttribute(TraceLevel.Level1)]
        public void ShowProvCTC(int companyID, int provHeaderID)
        {
            ShowProvCTC(companyID, provHeaderID, 0L);
        }

        /// <summary>
        /// Static, so one logger for the MainForm type is created at type initialisation and shared
        /// by all instances.
        /// </summary>
        private static LoggerAdapter _logger = LoggerAdapter.For<MainForm>();

    }
}

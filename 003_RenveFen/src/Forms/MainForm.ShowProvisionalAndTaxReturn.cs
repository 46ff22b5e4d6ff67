using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using FluentDateTime;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Helpers;
using RenveFen.Helpers.Export;
using RenveFen.Helpers.Objects;
using RenveFen.Helpers.Security;
using RenveFen.Logic;
using RenveFen.UserControls.Base;
using RenveFen.UserControls.Calculations.Provisional;
using RenveFen.UserControls.Calculations.TaxReturn;

namespace RenveFen.Forms
{
    public partial class MainForm : XtraForm
    {
        #region Methods
        /// <summary>
        /// Show the provisional calculation CTC control window
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="provHeaderID"></param>
        /// <param name="itemID"></param>
        public void ShowProvCTC(int companyID, int provHeaderID, long itemID)
        {
            // These pairs identify the window, one ProvCTC per provisional header. A new control
            // is built only when BringWindowToFront returns false.
            var args = new Dictionary<string, string>
            {
                { "RequestedWindowType", "ProvCTC" },
                { "ProvHeaderID", provHeaderID.ToString() }
            };

            if (BringWindowToFront(args) == false)
            {
                // Fully qualified because the Provisional and TaxReturn namespaces are both
                // imported and each has a CTCControl.
                var ctc = new RenveFen.UserControls.Calculations.Provisional.CTCControl
                {
                    CurrentCompanyID = companyID,
                    CurrentProvHeaderID = provHeaderID
                };

                ctc.Initialise();
                this.AddDocument(ctc);
            }

            // 0 means no navigation. This runs whether the window was found or just added.
            if (itemID != 0)
            {
                // Navigation goes through Program.DoRefresh, not through ctc. ctc only exists when
                // a new window is built, and this must also reach a window that was already open.
                Program.DoRefresh(new RefreshData("MainForm-ShowProvCTC")
                {
                    "PCTC-NAVIGATE",
                    { "ProvHeaderID", provHeaderID.ToString() },
                    { "ItemID", itemID.ToString() }
                });
            }
        }
        /// <summary>
        /// Show the provisional calculation RTC control window
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="provHeaderID"></param>
        public void ShowProvRTC(int companyID, int provHeaderID)
        {
            // itemID 0 suppresses navigation, so the qualifier is not used on this path.
            this.ShowProvRTC(companyID, provHeaderID, 0, string.Empty);
        }
        /// <summary>
        /// Show the provisional calculation RTC control window
        /// & then navigate to the specified item
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="provHeaderID"></param>
        /// <param name="itemID"></param>
        /// <param name="qualifier"></param>
        public void ShowProvRTC(int companyID, int provHeaderID, long itemID, string qualifier)
        {
            var args = new Dictionary<string, string>
            {
                { "RequestedWindowType", "ProvRTC" },
                { "ProvHeaderID", provHeaderID.ToString() }
            };

            if (BringWindowToFront(args) == false)
            {
                // Fully qualified because both imported calculation namespaces have an RTCControl.
                var provRTC = new RenveFen.UserControls.Calculations.Provisional.RTCControl
                {
                    CurrentCompanyID = companyID,
                    CurrentProvHeaderID = provHeaderID
                };

                provRTC.Initialise();
                this.AddDocument(provRTC);
            }

            if (itemID != 0)
            {
                Program.DoRefresh(new RefreshData("MainForm-ShowProvRTC")
                {
                    "PRTC-NAVIGATE",
                    { "ProvHeaderID", provHeaderID.ToString() },
                    { "ItemID", itemID.ToString() },
                    { "Qualifier", qualifier }
                });
            }
        }
        /// <summary>
        /// Show the provisional tax calc's trial balance control
        /// </summary>
        /// <param name="companyID">The selected provisional calc's company ID.</param>
        /// <param name="provHeaderID">The selected provisional calc's header ID.</param>
        /// <param name="lockID">The selected provisional calc's lock ID.</param>
        public void ShowProvTrialBalance(int companyID, int provHeaderID, Guid lockID)
        {
            // The trial balance and the workbook for one header share CalculationType and
            // CalculationID but differ in RequestedWindowType, so both can be open at once.
            var args = new Dictionary<string, string>
            {
                { "RequestedWindowType", "TrialBalance" }, // Makes it unique in docking manager
                { "CalculationType", "PH" }, // Needed for context sensitive Document Manager refreshing
                { "CalculationID", provHeaderID.ToString() } // Needed for context sensitive Document Manager refreshing
            };

            if (BringWindowToFront(args) == false)
            {
                var trialBalance = new TrialBalanceControl
                {
                    CurrentLockID = lockID,
                    CurrentCompanyID = companyID,
                    CalculationID = provHeaderID
                };

                trialBalance.Initialise();
                // The trial balance has no navigation step, so a repeat call only brings the
                // existing window forward.
                this.AddDocument(trialBalance);
            }
        }
        /// <summary>
        /// Show the provisional tax calc's workbook control
        /// </summary>
        /// <param name="companyID">The selected provisional calc's company ID.</param>
        /// <param name="provHeaderID">The selected provisional calc's header ID.</param>
        /// <param name="lockID">The selected provisional calc's lock ID.</param>
        public void ShowProvWorkbook(int companyID, int provHeaderID, Guid lockID)
        {
            this.ShowProvWorkbook(companyID, provHeaderID, lockID, string.Empty);
        }
        /// <summary>
        /// Shows the provisional workbook with the specified sheet location selected.
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="provHeaderID"></param>
        /// <param name="lockID"></param>
        /// <param name="sheetLocation"></param>
        public void ShowProvWorkbook(int companyID, int provHeaderID, Guid lockID, string sheetLocation)
        {
            var args = new Dictionary<string, string>
            {
                { "RequestedWindowType", "Workbook" }, // Makes it unique in docking manager
                { "CalculationType", "PH" }, // Needed for context sensitive Document Manager refreshing
                { "CalculationID", provHeaderID.ToString() } // Needed for context sensitive Document Manager refreshing
            };

            if (BringWindowToFront(args) == false)
            {
                var wb = new WorkbookControl
                {
                    CurrentLockId = lockID,
                    CurrentCompanyId = companyID,
                    CalculationID = provHeaderID
                };

                wb.Initialise();
                this.AddDocument(wb);
            }

            // A null, empty or whitespace sheetLocation means no navigation. The short overload
            // passes string.Empty.
            if (!string.IsNullOrWhiteSpace(sheetLocation))
            {
                // CalculationType and CalculationID carry the same values as the window key above.
                Program.DoRefresh(new RefreshData("MainForm-ShowProvWorkbook")
                {
                    "WORKBOOK-NAVIGATE",
                    { "CalculationType", "PH" },
                    { "CalculationID", provHeaderID.ToString() },
                    { "Cell", sheetLocation }
                });
            }
        }
        /// <summary>
        /// Show the tax return calculation CTC control window
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="trYearID"></param>
        public void ShowTRCTC(int companyID, int trYearID)
        {
            // itemID 0 opens or brings forward the window without navigating.
            this.ShowTRCTC(companyID, trYearID, 0);
        }
        /// <summary>
        /// Show the tax return calculation CTC control window
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="trYearID"></param>
        /// <param name="itemID"></param>
        public void ShowTRCTC(int companyID, int trYearID, long itemID)
        {
            // Keyed on TRYearID alone; companyID is not part of the key.
            var args = new Dictionary<string, string>
            {
                { "RequestedWindowType", "TRCTC" },
                { "TRYearID",  trYearID.ToString() }
            };

            if (BringWindowToFront(args) == false)
            {
                var ctc = new RenveFen.UserControls.Calculations.TaxReturn.CTCControl
                {
                    CurrentCompanyID = companyID,
                    CalculationID = trYearID
                };

                ctc.Initialise();

                // CanShow is only asked of a newly built control, after Initialise has run. A
                // window that is already open is brought forward without this check.
                if (!ctc.CanShow(this))
                {
                    // Returning here also skips the navigation refresh below, so an itemID is
                    // dropped when CanShow refuses. The control is then never added to the
                    // document manager.
                    return;
                }

                this.AddDocument(ctc);
            }

            if (itemID != 0)
            {
                // Unlike the provisional messages, this one identifies the calc by CalculationType
                // "TR" and CalculationID rather than a header ID.
                Program.DoRefresh(new RefreshData("MainForm-ShowTRCTC")
                {
                    "TRCTC-NAVIGATE",
                    { "CalculationType", "TR" },
                    { "CalculationID", trYearID.ToString() },
                    { "ItemID", itemID.ToString() }
                });
            }
        }
        /// <summary>
        /// Prompt user for group selection & once this is made 
        /// continue processing to show the selected combined 
        /// group tax return's CTC control window.
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="trYearID"></param>
        /// <param name="groups"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="lockID"></param>
        public void ShowTRCombinedCTC(
            int companyID,
            int trYearID,
            List<Group> groups,
            DateTime startDate,
            DateTime endDate,
            Guid lockID)
        {
            int? groupID = null;

            // Exactly one group skips the dialog. An empty list also goes to the selector, and a
            // null list throws here.
            if (groups.Count == 1)
            {
                groupID = groups[0].ID;
            }
            else
            {
                var grpSelector = new RenveFen.Forms.Dialogs.GroupSelector(true)
                {
                    CurrentCompanyID = companyID,
                    SelectionType = Dialogs.GroupSelector.GroupSelectionType.TaxPayersOnly
                };

                // Any result other than OK leaves groupID null, so nothing is opened.
                if (grpSelector.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    groupID = grpSelector.SelectedGroup.ID;
                }
            }

            if (groupID != null)
            {
                // The window key is the group plus the period end date. trYearID, startDate and
                // lockID are not part of it, so a later call with the same group and end date
                // brings the existing window forward with its original values. The "O" round-trip
                // format gives a culture-independent string that keeps the full time and Kind.
                var args = new Dictionary<string, string>
                {
                    { "RequestedWindowType", "CombinedTRCTC" },
                    { "GroupID",  groupID.Value.ToString() },
                    { "TaxPeriodEndDate",  endDate.ToString("O") }
                };

                if (BringWindowToFront(args) == false)
                {
                    var combCTC = new CombCTCControl()
                    {
                        CurrentLockID = lockID,
                        CurrentGroupID = groupID.Value,
                        CurrentTRYearID = trYearID,
                        CurrentStartDate = startDate,
                        CurrentEndDate = endDate
                    };

                    combCTC.Initialise();

                    // When CanShow refuses, the control is just not added. Unlike ShowTRCTC, there
                    // is no navigation step to skip.
                    if (combCTC.CanShow(this))
                    {
                        this.AddDocument(combCTC);
                    }
                }
            }
        }
        /// <summary>
        /// Show the tax return calculation RTC control window
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="trYearID"></param>
        /// <param name="lockID"></param>
        public void ShowTRRTC(int companyID, int trYearID, Guid lockID)
        {
            // itemID 0 opens or brings forward the window without navigating; the qualifier is not
            // used.
            this.ShowTRRTC(companyID, trYearID, lockID, 0, string.Empty);
        }
        /// <summary>
        /// Show the tax return calculation RTC control window
        /// & then navigate to the specified item
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="trYearID"></param>
        /// <param name="lockID"></param>
        /// <param name="itemID"></param>
        /// <param name="qualifier"></param>
        public void ShowTRRTC(int companyID, int trYearID, Guid lockID, long itemID, string qualifier)
        {
            var args = new Dictionary<string, string>
            {
                { "RequestedWindowType", "TRRTC" },
                { "TRYearID", trYearID.ToString() }
            };

            if (BringWindowToFront(args) == false)
            {
                var trRTC = new RenveFen.UserControls.Calculations.TaxReturn.RTCControl
                {
                    CurrentLockID = lockID,
                    CurrentCompanyID = companyID,
                    CurrentTRYearID = trYearID
                };

                trRTC.Initialise();
                this.AddDocument(trRTC);
            }

            if (itemID != 0)
            {
                // Also sent when the window was already open, so it can be repositioned to a new
                // item.
                Program.DoRefresh(new RefreshData("MainForm-ShowTRRTC")
                {
                    "TRRTC-NAVIGATE",
                    { "CalculationType", "TR" },
                    { "CalculationID", trYearID.ToString() },
                    { "ItemID", itemID.ToString() },
                    { "Qualifier", qualifier }
                });
            }
        }
        #endregion
    }
}

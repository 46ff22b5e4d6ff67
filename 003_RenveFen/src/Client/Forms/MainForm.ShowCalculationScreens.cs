/*
 * Opens the calculation screens as documents inside the main form. Each method builds a parameter
 * dictionary whose "RequestedWindowType" entry and ID entries describe the wanted window, then
 * calls BringWindowToFront. Only when that returns false does it create the control, set the lock,
 * company or group, and tax period, call Initialise and, for most screens, check CanShow before
 * AddDocument. Overloads taking an item ID then send a navigate message through Program.DoRefresh,
 * whether the window was just added or already open. ShowCombinedCTL first settles on a group,
 * directly or through a selector dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Office.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraRichEdit.API.Native;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Calculations.Group;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.Properties;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls.Calculations.Standard;
using RenveFen.Data;
using RenveFen.Logic;
using RenveFen.Utilities;
using Document = RenveFen.Data.Document;

namespace RenveFen.Client.Forms
{
    public partial class MainForm : XtraForm
    {
        #region DTC/DTCOB/CTL/RTL

        public void ShowDTC(int companyID, int taxPeriodID, bool openingBalancesEntered, Guid lockID, bool newGroup = false)
        {
            // An item ID of zero and an empty qualifier mean the overload below sends no navigate
            // refresh, since that step runs only for a non-zero item ID.
            ShowDTC(companyID, taxPeriodID, openingBalancesEntered, lockID, 0, string.Empty, newGroup);

        }

        public void ShowDTC(int companyID, int taxPeriodID, bool openingBalancesEntered, Guid lockID, long itemID, string qualifier, bool newGroup = false)
        {
            var requestedParams = new Dictionary<string, string>
            {
                { "RequestedWindowType", "DTC" },
                { "TaxPeriodID", taxPeriodID.ToString() }
            };

            // The lookup key holds only the window type and tax period, not the company or lock
            // ID.
            if (!BringWindowToFront(requestedParams, newGroup))
            {
                // Opening balances pick the screen: when entered, the DTC control opens; otherwise
                // the opening-balance screen opens, checked under its own "DTCOB" key.
                if (openingBalancesEntered)
                {
                    var control = new DTCControl
                    {
                        CurrentLockID = lockID,
                        CurrentCompanyID = companyID,
                        CurrentTaxPeriodID = taxPeriodID
                    };

                    // Initialise runs before CanShow, and a false CanShow returns at once, which
                    // also skips the navigate refresh at the end of the method.
                    control.Initialise();

                    if (!control.CanShow(this))
                    {
                        return;
                    }

                    AddDocument(control, newGroup);

                    // CheckMapping is called only after the control has been added as a document.
                    control.CheckMapping();
                }
                else
                {
                    requestedParams = new Dictionary<string, string>
                    {
                        { "RequestedWindowType", "DTCOB" },
                        { "TaxPeriodID", taxPeriodID.ToString() }
                    };

                    if (!BringWindowToFront(requestedParams, newGroup))
                    {
                        // This branch has no CanShow check; the control is added straight after
                        // Initialise.
                        var control = new DTCOBControl
                        {
                            CurrentLockID = lockID,
                            CurrentCompanyID = companyID,
                            CurrentTaxPeriodID = taxPeriodID
                        };

                        control.Initialise();

                        AddDocument(control, newGroup);
                    }
                }
            }

            // Reached both for a newly added control and for one brought to the front; the
            // qualifier travels with the item ID in the refresh data.
            if (itemID != 0)
            {
                Program.DoRefresh(new RefreshData("MainForm-ShowDTC")
                {
                    "DTC-NAVIGATE",
                    { "TaxPeriodID", taxPeriodID.ToString() }, { "ItemID", itemID.ToString() },
                    { "Qualifier", qualifier }
                });
            }
        }



        /// <summary>
        /// Method to deal with showing a dtc viewer.
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="taxPeriodID"></param>
        /// <param name="lockID"></param>
        /// <param name="newGroup"></param>
        public void ShowDTCOB(int companyID, int taxPeriodID, Guid lockID, bool newGroup = false)
        {
            // The "DTCVOB" key differs from the "DTCOB" key used in ShowDTC's opening-balance
            // branch.
            var requestedParams = new Dictionary<string, string>
            {
                { "RequestedWindowType", "DTCVOB" },
                { "TaxPeriodID", taxPeriodID.ToString() }
            };

            // Keyed by tax period only, as in ShowDTC.
            if (!BringWindowToFront(requestedParams, newGroup))
            {
                var control = new DTCViewOB
                {
                    CurrentLockID = lockID,
                    CurrentCompanyID = companyID,
                    CurrentTaxPeriodID = taxPeriodID
                };

                control.Initialise();

                if (control.CanShow(this))
                {
                    AddDocument(control, newGroup);
                }
            }
        }

        /// <summary>
        /// Show the CTL control.
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="taxPeriodID"></param>
        /// <param name="lockID"></param>
        public void ShowCTL(int companyID, int taxPeriodID, Guid lockID, bool newGroup = false)
        {
            // A zero item ID means no navigate refresh is sent.
            ShowCTL(companyID, taxPeriodID, lockID, 0, newGroup);
        }

        public void ShowCTL(int companyID, int taxPeriodID, Guid lockID, long itemID, bool newGroup = false)
        {
             // Unlike DTC, the CTL key also carries the company ID.
             var requestedParams = new Dictionary<string, string>
            {
                { "RequestedWindowType", "CTL" },
                { "CompanyID", companyID.ToString() },
                { "TaxPeriodID", taxPeriodID.ToString() }
            };

             if (!BringWindowToFront(requestedParams, newGroup))
             {
                 var control = new CTLControl
                 {
                     CurrentLockID = lockID,
                     CurrentCompanyID = companyID,
                     CurrentTaxPeriodID = taxPeriodID
                 };

                 control.Initialise();

                // Returning here skips the navigate refresh below as well as AddDocument.
                if (!control.CanShow(this))
                {
                    return;
                }

                AddDocument(control, newGroup);
             }

             if (itemID != 0)
             {
                 Program.DoRefresh(new RefreshData("MainForm-ShowCTL")
                 {
                     "CTL-NAVIGATE",
                     { "TaxPeriodID", taxPeriodID.ToString() },
                     { "ItemID", itemID.ToString() }
                 });
             }
        }

        /// <summary>
        /// Method to deal with showing a rtl control.
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="taxPeriodID"></param>
        /// <param name="lockID"></param>
        public void ShowRTL(int companyID, int taxPeriodID, Guid lockID, bool newGroup = false)
        {
            ShowRTL(companyID, taxPeriodID, lockID, 0, newGroup);
        }

        public void ShowRTL(int companyID, int taxPeriodID, Guid lockID, long itemID, bool newGroup = false)
        {
            // RTL windows are keyed by a calculation type and ID rather than by tax period. For
            // tax period 42 the key is type "TP" with calculation ID "42", and the navigate
            // refresh below sends the same pair.
            const string windowKey = "RTL";

            var calculationType = "TP";
            var calculationID = taxPeriodID;

            var requestedParams = new Dictionary<string, string>
            {
                { "RequestedWindowType", windowKey },
                { "CalculationType", calculationType },
                { "CalculationID", calculationID.ToString() }
            };

            // The company and lock ID are not part of the lookup key.
            if (!BringWindowToFront(requestedParams, newGroup))
            {
                var control = new RTLControl
                {
                    CurrentLockID = lockID,
                    CurrentCompanyID = companyID,
                    CurrentTaxPeriodID = taxPeriodID
                };

                control.Initialise();

                // No CanShow check is made for RTL; the control is added right after Initialise.
                AddDocument(control, newGroup);
            }
            
            if (itemID != 0)
            {
                // CalculationID is taken from taxPeriodID, which holds the same value as
                // calculationID above.
                Program.DoRefresh(new RefreshData("MainForm-ShowRTL")
                {
                    "RTL-NAVIGATE",
                    { "CalculationType", calculationType },
                    { "CalculationID", taxPeriodID.ToString() },
                    { "ItemID", itemID.ToString() }
                });
            }
        }

        public void ShowCombinedCTL(int companyID, int taxPeriodID, List<Group> groups, DateTime endDate, Guid lockID, bool newGroup = false)
        {
            // Stays null when the selector dialog is cancelled, and then nothing is opened.
            int? groupID = null;

            // groups must not be null, since Count is read. A list of exactly one group is used
            // without asking; an empty list or several groups fall through to the selector.
            if (groups.Count == 1)
            {
                // we already know this one so just use it
                groupID = groups[0].ID;
            }
            else
            {
                // The selector offers only divisions and is set to the period end date.
                var selector = new GroupSelector(true)
                {
                    CurrentCompanyID = companyID,
                    SelectionType = GroupSelector.GroupSelectionType.DivisionsOnly,
                    PeriodDate = endDate
                };

                // Any result other than OK leaves groupID null.
                if (selector.ShowDialog(this) == DialogResult.OK)
                {
                    groupID = selector.SelectedGroup.ID;
                }
            }

            if (groupID != null)
            {
                // The division mismatch check runs before any window lookup, so a mismatch neither
                // brings an existing window forward nor opens a new one.
                if (CalculationHelper.IsDivisionMismatch(groupID.Value, taxPeriodID))
                {
                    return;
                }

                // Combined CTL is keyed by group and by period end date, not by tax period ID. The
                // "O" round-trip format gives a fixed, culture-independent string, so the same
                // date always yields the same key.
                var requestedParams = new Dictionary<string, string>
                {
                    { "RequestedWindowType", "CombinedCTL" },
                    { "GroupID", groupID.Value.ToString() },
                    { "TaxPeriodEndDate", endDate.ToString("O") },
                };

                if (!BringWindowToFront(requestedParams, newGroup))
                {
                    // This control gets a group ID instead of a company ID.
                    var control = new CombCTLControl
                    {
                        CurrentLockID = lockID,
                        CurrentGroupID = groupID.Value,
                        CurrentTaxPeriodID = taxPeriodID
                    };

                    control.Initialise();

                    // When CanShow returns false, the initialised control is not added.
                    if (control.CanShow(this))
                    {
                        AddDocument(control, newGroup);
                    }
                }
            }
        }

        /// <summary>
        /// Method to deal with showing a windows style recon control (passing in taxperiodid also).
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="taxPeriodID"></param>
        /// <param name="lockID"></param>
        public void ShowRecon(int companyID, int taxPeriodID, Guid lockID, bool newGroup = false)
        {
            // The reconciliation key uses both the tax period and the company.
            var requestedParams = new Dictionary<string, string>
            {
                { "RequestedWindowType", "DTCTLRecon" },
                { "TaxPeriodID", taxPeriodID.ToString() },
                { "CompanyID", companyID.ToString() }
            };

            if (!BringWindowToFront(requestedParams, newGroup))
            {
                var control = new DTCTLReconControl
                {
                    CurrentLockID = lockID,
                    CurrentCompanyID = companyID,
                    CurrentTaxPeriodID = taxPeriodID
                };

                control.Initialise();

                // The control is added only when CanShow returns true.
                if (control.CanShow(this))
                {
                    AddDocument(control, newGroup);
                }
            }
        }

        /// <summary>
        /// Method to deal with showing a gl reconcilation control.
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="taxPeriodID"></param>
        /// <param name="lockID"></param>
        public void ShowGLR(int companyID, int taxPeriodID, Guid lockID, bool newGroup = false)
        {
            // Forwards with a zero item ID and an empty qualifier, the same defaults ShowDTC
            // passes when no navigation is wanted.
            ShowGLR(companyID, taxPeriodID, lockID, 0, string.Empty, newGroup);
        }

        #endregion DTC/DTCOB/CTL/RTL
    }
}

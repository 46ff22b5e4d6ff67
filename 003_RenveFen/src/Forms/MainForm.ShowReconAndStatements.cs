/*
 * Opens the calculation windows for a company and tax period, and reuses an open window when one
 * matches. Each method builds a key/value description of the wanted window and passes it to
 * BringWindowToFront. Only when that returns false does it create the control, set its lock,
 * company and period, call Initialise, usually check CanShow, and hand it to AddDocument. The RTL,
 * GLR and DISBS methods then post a navigation refresh through Program.DoRefresh, so the window
 * moves to a given item whether it was just created or reused. The short overloads pass item zero,
 * which skips navigation.
 */
#region --- Using Statements ---
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraBars;

using RenveFen.Data;
using RenveFen.DataEntities;
using RenveFen.Framework;
using RenveFen.Helpers;
using RenveFen.Helpers.Objects;
using RenveFen.Helpers.XPO;
using RenveFen.Tracer;
#endregion
namespace RenveFen.Forms
{
    public partial class MainForm
    {
        #region --- Show Window Methods ---
        /// <summary>
        /// Opens the rtl window.
        /// </summary>
        public void ShowRTL( int companyID, int taxPeriodID, Guid lockID, long itemID )
        {
            // The RTL key is the calculation type "TP" plus the period ID and leaves out the
            // company, so the company passed in plays no part in finding an existing window.
            Dictionary<string, string> additionalInfo = new()
            {
                {"RequestedWindowType", "RTL"},
                {"CalculationType", "TP"},
                {"CalculationID", taxPeriodID.ToString()}
            };
            // A true result means a matching window was brought forward, and no new control is
            // built.
            if (!BringWindowToFront(additionalInfo))
            {
                UserControls.Calculations.Standard.RTLControl control = new()
                {
                    CurrentLockID = lockID,
                    CurrentCompanyID = companyID,
                    CurrentTaxPeriodID = taxPeriodID
                };
                // Initialise runs after the initializer has set lock, company and period. No
                // CanShow check follows here, so the control is always added.
                control.Initialise();
                AddDocument(control);
            }

            // Navigation runs after either branch, so an existing window also jumps to the item;
            // zero means no item. For example, period 12 and item 345 send CalculationID "12" and
            // ItemID "345" with the "RTL-NAVIGATE" message.
            if (itemID != 0)
                Program.DoRefresh(new RefreshData("MainForm-ShowRTL")
                {
                    "RTL-NAVIGATE",
                    {"CalculationType", "TP"},
                    {"CalculationID", taxPeriodID.ToString()},
                    {"ItemID", itemID.ToString()}
                });
        }


        /// <summary>
        /// Opens the combined itl window.
        /// </summary>
        public void ShowCombinedITL( int companyID, int taxPeriodID, List<Group> groups, DateTime endDate, Guid lockID )
        {
            // The ID stays null if the selector is cancelled, and then nothing is opened.
            int? groupID = null;
            // A single group is used without asking. Zero groups or several groups both go to the
            // selector.
            if( groups.Count == 1 )
            {
                groupID = groups[0].ID;
            }
            else
            {
                // The selector is scoped to this company and offers divisions only.
                var dialog = new Forms.Dialogs.GroupSelector(true)
                {
                    CurrentCompanyID = companyID,
                    SelectionType = Dialogs.GroupSelector.GroupSelectionType.DivisionsOnly
                };
                if( dialog.ShowDialog(this) == DialogResult.OK )
                {
                    groupID = dialog.SelectedGroup.ID;
                }
            }

            if( groupID.HasValue )
            {
                // When IsDivisionMismatch reports true the method returns before any window lookup
                // or creation.
                if( CalculationHelper.IsDivisionMismatch(groupID.Value, taxPeriodID) )
                    return;

                // This window is keyed by group and period end date, not by period ID. The "O"
                // round-trip format gives one fixed string per DateTime, so repeated calls produce
                // the same key.
                Dictionary<string, string> additionalInfo = new()
                {
                    {"RequestedWindowType", "CombinedITL"},
                    {"GroupID", groupID.Value.ToString()},
                    {"TaxPeriodEndDate", endDate.ToString("O")}
                };
                if( BringWindowToFront(additionalInfo) ) 
                    return;

                UserControls.Calculations.Standard.CombITLControl control = new()
                {
                    CurrentLockID = lockID,
                    CurrentGroupID = groupID.Value,
                    CurrentTaxPeriodID = taxPeriodID
                };
                control.Initialise();
                // When CanShow returns false, the initialised control is dropped without being
                // added.
                if( !control.CanShow(this) )
                    return;

                AddDocument(control);
            }
        }


        /// <summary>
        /// Opens the dttitl recon window.
        /// </summary>
        public void ShowRecon( int companyID, int taxPeriodID, Guid lockID )
        {
            // The key holds both period and company, so the same period under another company
            // opens a separate window.
            Dictionary<string, string> additionalInfo = new()
            {
                {"RequestedWindowType", "DTITLRecon"},
                {"TaxPeriodID", taxPeriodID.ToString()},
                {"CompanyID", companyID.ToString()}
            };
            if( BringWindowToFront(additionalInfo) )
                return;

            UserControls.Calculations.Standard.DTITLReconControl control = new()
            {
                CurrentLockID = lockID,
                CurrentCompanyID = companyID,
                CurrentTaxPeriodID = taxPeriodID
            };
            control.Initialise();
            if( !control.CanShow(this) )
                return;

            AddDocument(control);
        }


        /// <summary>
        /// Opens the gl resconcilliation window
        /// </summary>
        public void ShowGLR( int companyID, int taxPeriodID, Guid lockID )
        {
            // Item zero and an empty qualifier make the full overload open or focus the window
            // without navigating.
            ShowGLR(companyID, taxPeriodID, lockID, 0, string.Empty);
        }


        /// <summary>
        /// Opens the gl resconcilliation window
        /// </summary>
        public void ShowGLR( int companyID, int taxPeriodID, Guid lockID, long itemID, string qualifier )
        {
            Dictionary<string, string> additionalInfo = new()
            {
                {"RequestedWindowType", "GLR"},
                {"TaxPeriodID", taxPeriodID.ToString()},
                {"CompanyID", companyID.ToString()}
            };
            // A reused window skips creation, so CanShow and CheckMapping run only for a newly
            // built control.
            if( !BringWindowToFront(additionalInfo) )
            {
                UserControls.Calculations.Standard.GLRControl control = new()
                {
                    CurrentLockID = lockID,
                    CurrentCompanyID = companyID,
                    CurrentTaxPeriodID = taxPeriodID
                };
                control.Initialise();
                if( !control.CanShow(this) )
                    return;

                AddDocument(control);
                // CheckMapping is called only after the control has been added as a document.
                control.CheckMapping();
            }

            // The qualifier travels with the item ID in the "GLR-NAVIGATE" message. This
            // navigation is also reached when the window was only brought to front.
            if( itemID != 0 )
                Program.DoRefresh( new RefreshData("MainForm-ShowGLR")
                {
                    "GLR-NAVIGATE",
                    {"TaxPeriodID", taxPeriodID.ToString()},
                    {"ItemID", itemID.ToString()},
                    {"Qualifier", qualifier}
                });
        }


        /// <summary>
        /// Opens the journal window
        /// </summary>
        public void ShowJournal( int companyID, int taxPeriodID, Guid lockID )
        {
            // The journal key holds only the period, so a journal already open for that period is
            // reused regardless of company.
            Dictionary<string, string> additionalInfo = new()
            {
                {"RequestedWindowType", "Journal"},
                {"TaxPeriodID", taxPeriodID.ToString()}
            };
            if( BringWindowToFront(additionalInfo) )
                return;

            UserControls.Calculations.Standard.JournalControl control = new()
            {
                CurrentLockID = lockID,
                CurrentCompanyID = companyID,
                CurrentTaxPeriodID = taxPeriodID
            };
            control.Initialise();
            if( !control.CanShow(this) )
                return;

            AddDocument(control);
        }


        /// <summary>
        /// Opens the trial balance window
        /// </summary>
        public void ShowTrialBalance(int companyID, int taxPeriodID, Guid lockID)
        {
            Dictionary<string, string> additionalInfo = new()
            {
                {"RequestedWindowType", "TrialBalance"},
                {"CalculationType", "TP"},
                {"CalculationID", taxPeriodID.ToString()}
            };
            if( BringWindowToFront(additionalInfo) )
                return;

            // This control takes the period through CalculationID rather than CurrentTaxPeriodID,
            // matching the "TP" calculation key above.
            UserControls.Calculations.Standard.TrialBalanceControl control = new()
            {
                CurrentLockID = lockID,
                CurrentCompanyID = companyID,
                CalculationID = taxPeriodID
            };
            // As with RTL, no CanShow check follows, so an initialised trial balance is always
            // added.
            control.Initialise();

            AddDocument(control);
        }


        /// <summary>
        /// Opens the ddt window.
        /// </summary>
        public void ShowDDT( int companyID, int taxPeriodID, Guid lockID )
        {
            // DDT windows are keyed by company and period.
            Dictionary<string, string> additionalInfo = new()
            {
                {"RequestedWindowType", "DDT"},
                {"CompanyID", companyID.ToString()},
                {"TaxPeriodID", taxPeriodID.ToString()}
            };
            if( BringWindowToFront(additionalInfo) )
                return;

            UserControls.Calculations.Standard.DDTControl control = new()
            {
                CurrentLockID = lockID,
                CurrentCompanyID = companyID,
                CurrentTaxPeriodID = taxPeriodID
            };
            control.Initialise();
            if( !control.CanShow(this) )
                return;

            AddDocument(control);
            // As in GLR, the mapping check follows AddDocument and applies only to a new window.
            control.CheckMapping();
        }


        /// <summary>
        /// Opens the Disallowed Expenses window
        /// </summary>
        public void ShowDISBS( int companyID, int taxPeriodID, Guid lockID )
        {
            // Item zero means the full overload opens or focuses the window without navigating.
            ShowDISBS(companyID, taxPeriodID, lockID, 0);
        }
        /// <summary>
        /// Opens the Disallowed Expenses window
        /// </summary>
        public void ShowDISBS( int companyID, int taxPeriodID, Guid lockID, long itemID )
        {
            // Keyed by company and period, like DDT, so each company's period gets its own window.
            Dictionary<string, string> additionalInfo = new()
            {
                {"RequestedWindowType", "DISBS"},
                {"CompanyID", companyID.ToString()},
                {"TaxPeriodID", taxPeriodID.ToString()}
            };
            if( !BringWindowToFront(additionalInfo) )
            {
                UserControls.Calculations.Standard.DISBSControl control = new()
                {
                    CurrentLockID = lockID,
                    CurrentCompanyID = companyID,
                    CurrentTaxPeriodID = taxPeriodID
                };
                control.Initialise();
                if( !control.CanShow(this) )
                    return;

                AddDocument(control);
                // CheckMapping runs only on the creation path. A window that was only brought
                // forward is not checked again.
                control.CheckMapping();
            }

            // Unlike GLR, the navigation message carries no qualifier, only the period and item
            // ID.
            if( itemID != 0 )
                Program.DoRefresh(new RefreshData("MainForm-ShowDISBS")
                {
                    "DISBS-NAVIGATE",
                    {"TaxPeriodID", taxPeriodID.ToString()},
                    {"ItemID", itemID.ToString()}
                });
        }


        /// <summary>
        /// Opens the workbook window
        /// </summary>
        public void ShowWorkbook(int companyID, int taxPeriodID, Guid lockID)
        {
            // An empty string is passed as the fourth argument to the four-parameter overload.
            ShowWorkbook(companyID, taxPeriodID, lockID, string.Empty);
        }
        #endregion
    }
}

/*
 * Menu handlers open related views (journal, trial balance, workbook, deferred tax, income
 * statement and their group versions) through Program.MainTCForm, passing the current company, tax
 * period and ThisLock.ID. The row buttons add, delete or move GLR items and journals by posting
 * named actions to the server with ThisGLR.ID and LockInfo. After a successful post they refresh
 * this control, and after adds and deletes they also call Program.DoRefresh with Identity. Every
 * handler catches exceptions and routes them to Program.HandleError, so a failure never escapes
 * the click event.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using FluentDateTime;
using MoreLinq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Helpers;
using RenveFen.Helpers.GridView;
using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class GLRControl : MappableControl
    {
        /// <summary>
        /// Load and show journal
        /// </summary>
        private void journalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The lock ID goes to the journal view along with company and period; if ThisLock
                // is null, the resulting exception is caught below like any other failure.
                Program.MainTCForm.ShowJournal(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                // Each view-opening handler uses this same pattern, so an error while loading a
                // view is reported instead of ending the click event.
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Load and show Trial Balance
        /// </summary>
        private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTrialBalance(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Load and show workbook
        /// </summary>
        private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Load and show deferred tax
        /// </summary>
        private void deferredTaxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowDDT(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Load and show income statement
        /// </summary>
        private void incomeStatementToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowDISBS(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }
        
        /// <summary>
        /// Load and show group deferred tax for the company groups
        /// </summary>
        private void groupDTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Group views take ThisCompanyGroups and a date range instead of the period ID.
                // The range runs from the tax year's start to the current period's end, with time
                // parts removed by .Date. For example, a year starting on the first of a month
                // with a period ending mid-year gives a range covering the whole year so far.
                Program.MainTCForm.ShowGroupDDT(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Load and show group income statement for the company groups
        /// </summary>
        private void groupISToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupDISBS(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Load and show group ITL for the company groups
        /// </summary>
        private void groupITLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupITL(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Add new account to GLR
        /// </summary>
        private void addAccountToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The typed title becomes the new item's Description.
                string text = XtraInputBox.Show(this, "Please enter a title for the new item:", "Add item", string.Empty);
                // An empty entry, or a null result, posts nothing and skips the refresh.
                if (!string.IsNullOrEmpty(text))
                {
                    // The returned string is not used; a server error is thrown and handled by the
                    // catch below, which also skips the refresh.
                    Utils.ServerPostCall<string>("GLR/AddGLRItem", new Dictionary<string, object>
                {
                    { "GLRHeaderID", ThisGLR.ID },
                    { "Description", text },
                    { "LockInfo", LockInfo }
                });

                    #region Refresh UI

                    // These refreshes run only after the post returned without throwing, so a
                    // failed add leaves the grid unchanged.
                    DoRefresh();
                    Program.DoRefresh(Identity);

                    #endregion
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Add new journal to GLR
        /// </summary>
        private void addJournalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The dialog is built from GetAccounts(), and the using block disposes it only
                // after the chosen credit and debit accounts have been read.
                using (var f = new Forms.Dialogs.Calculations.Accrual.GLR.AddJournal(GetAccounts()))
                {
                    // Only Cancel stops here; any other dialog result goes on to post the journal.
                    if (f.ShowDialog() == DialogResult.Cancel)
                        return;

                    // The inner try covers the server call while the dialog is still open in
                    // scope; the outer try covers building the dialog and GetAccounts().
                    try
                    {
                        // The journal is defined only by the GLRItemId of the two selected
                        // accounts.
                        Utils.ServerPostCall<string>("GLR/AddGLRJournal2", new Dictionary<string, object>
                    {
                        { "GLRHeaderID", ThisGLR.ID },
                        { "CreditGLRItemID", f.CreditAccount.GLRItemId },
                        { "DebitGLRItemID", f.DebitAccount.GLRItemId },
                        { "LockInfo", LockInfo }
                    });

                        #region Refresh UI

                        DoRefresh();
                        Program.DoRefresh(this.Identity);

                        #endregion
                    }
                    catch (Exception exception)
                    {
                        Program.HandleError(exception);
                    }
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Delete selected GLR item or journal
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // A null CurrentRow throws and is caught by the outer handler; a Tag that is not a
                // Row does nothing.
                if (dgvGLR.CurrentRow.Tag is Row row)
                {
                    // Get associated container for deleted account
                    GLRInfo info = null;
                    // A row can carry GLRInfo, GLRJournalInfo or neither; "as" yields null when
                    // the stored object has another type.
                    if (row.LocalData.ContainsKey("GLRInfo"))
                        info = row.LocalData["GLRInfo"] as GLRInfo;

                    // Get associated container for deleted journal
                    GLRJournalInfo journalInfo = null;
                    if (row.LocalData.ContainsKey("GLRJournalInfo"))
                        journalInfo = row.LocalData["GLRJournalInfo"] as GLRJournalInfo;

                    // Account rows are checked first, so a row holding both populated containers
                    // deletes only the account; a row with neither populated does nothing.
                    if (info != null && info.IsPopulated)
                    {
                        if (XtraMessageBox.Show("Delete selected account?", "Delete account", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        {
                            return;
                        }

                        // Only the account delete has its own try, so that a database
                        // reference-constraint error can become a friendlier message.
                        try
                        {
                            Utils.ServerPostCall<string>("GLR/DeleteGLRItem", new Dictionary<string, object>
                        {
                            { "GLRHeaderID", ThisGLR.ID },
                            { "GLRItemID", info.ID },
                            { "LockInfo", LockInfo }
                        });
                        }
                        catch (Exception exception)
                        {
                            // The message prefix is matched ordinally and case-sensitively; it
                            // signals that journals still reference the item. Any other error goes
                            // to the general handler.
                            if (exception.Message.StartsWith("The DELETE statement conflicted with the REFERENCE constraint ", StringComparison.Ordinal))
                                XtraMessageBox.Show(this, "Please delete the associated journals before attempting to delete the item.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            else
                                Program.HandleError(exception);
                            // Returning here skips the refresh, since nothing was deleted.
                            return;
                        }
                        #region Refresh UI
                        DoRefresh();
                        Program.DoRefresh(Identity);

                        #endregion
                    }
                    else if (journalInfo != null && journalInfo.IsPopulated)
                    {
                        if (XtraMessageBox.Show("Delete selected journal?", "Delete journal", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        {
                            return;
                        }

                        // The journal delete sends only the journal ID and LockInfo; a failure
                        // here goes to the outer catch, which also skips the refresh.
                        Utils.ServerPostCall<string>("GLR/DeleteGLRJournal", new Dictionary<string, object>
                    {
                        { "GLRJournalID", journalInfo.ID },
                        { "LockInfo", LockInfo }
                    });

                        #region Refresh UI

                        DoRefresh();
                        Program.DoRefresh(Identity);

                        #endregion
                    }
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Move up selected GLR item
        /// </summary>
        private void btnUp_Click(object sender, EventArgs e)
        {
            try
            {
                // The row lookup matches the delete handler; a null CurrentRow is caught below.
                if (dgvGLR.CurrentRow.Tag is Row row)
                {
                    // Get associated container for moved account
                    GLRInfo info = null;
                    if (row.LocalData.ContainsKey("GLRInfo"))
                        info = row.LocalData["GLRInfo"] as GLRInfo;

                    // Only rows with GLRInfo can move; journal rows and rows without containers
                    // return. The IsPopulated check used by delete is not applied here.
                    if (info == null)
                        return;

                    // The server decides the new position; the client sends only the header and
                    // item IDs.
                    Utils.ServerPostCall<string>("GLR/MoveItemUp", new Dictionary<string, object>
                {
                    { "GLRHeaderID", ThisGLR.ID },
                    { "GLRItemID", info.ID },
                    { "LockInfo", LockInfo }
                });

                    // Only this control is refreshed after a move; Program.DoRefresh is not called
                    // here as it is after adds and deletes.
                    DoRefresh();
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }
    }
}

/*
 * Handles the context-menu items and row buttons of the GLR grid. The navigation items ask
 * Program.MainTCForm to open a related view for the current company, tax period and ThisLock.ID;
 * the group variants also pass ThisCompanyGroups and a date range. The add, delete and move
 * actions post to GLR server endpoints with the header or item IDs plus LockInfo, then reload the
 * grid through DoRefresh. Most handlers send exceptions to Program.HandleError, so failures appear
 * as error dialogs rather than ending the event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using RenveFen.Client.Forms.Dialogs.Calculations.Accrual.GLR;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;
using Utils = RenveFen.Client.Helpers.Utils;
using Program = RenveFen.Client.Program;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class GLRControl: MappableControl
    {
        private void journalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowJournal(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTrialBalance(CurrentCompanyID, CurrentTaxPeriodID,
                    ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void deferredTaxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowDDT(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void incomeStatementToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowDISBS(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void groupDTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The group views take a range rather than a single period: from the start of the
                // tax year to the end of the current tax period, with time parts dropped by .Date.
                // The same range is built in the group income statement and group CTL handlers
                // below.
                Program.MainTCForm.ShowGroupDDT(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, 
                    ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void groupISToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupDISBS(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date,
                    ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void groupCTLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupCTL(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date,
                    ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void addAccountToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The input box returns the typed text, so an empty entry or a cancelled box posts
                // nothing and triggers no refresh.
                string title = DevExpress.XtraEditors.XtraInputBox.Show(this, "Please enter a title for the new item:",
                    "Add item", string.Empty);
                if (!string.IsNullOrEmpty(title))
                {
                    // The new item is attached to the current GLR header by ThisGLR.ID. LockInfo
                    // goes with this write, as it does with each of the other server calls in this
                    // file.
                    Utils.ServerPostCall<string>("GLR/AddGLRItem", new Dictionary<string, object> { { "GLRHeaderID", ThisGLR.ID },
                    { "Description", title }, {"LockInfo", LockInfo } });
                    // Both refreshes run only after the post returns. If the post throws, neither
                    // runs and control passes to HandleError.
                    DoRefresh();
                    Program.DoRefresh(Identity);
                }
            }
            catch(Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        private void addJournalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog is filled from GetAccounts() and disposed by the using block. Its
            // construction and ShowDialog sit outside the try, so exceptions there do not reach
            // HandleError.
            using (AddJournal addJournalPage = new AddJournal(GetAccounts()))
            {
                if (addJournalPage.ShowDialog() == DialogResult.Cancel)
                    return;
                else
                {
                    try
                    {
                        // Only the GLRItemId of the chosen credit and debit accounts is sent,
                        // along with the header ID; the server builds the journal from these.
                        Utils.ServerPostCall<string>("GLR/AddGLRJournal2", new Dictionary<string, object> { { "GLRHeaderID", ThisGLR.ID },
                        { "CreditGLRItemID", addJournalPage.CreditAccount.GLRItemId }, { "DebitGLRItemID", addJournalPage.DebitAccount.GLRItemId},
                        {"LockInfo", LockInfo } });
                        DoRefresh();
                        Program.DoRefresh(Identity);
                    }
                    catch (Exception exc)
                    {
                        Program.HandleError(exc);
                    }
                }
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // Each grid row carries its Row object in Tag. A Tag of any other type gives null,
                // and the click then does nothing.
                Row row = (dgvGLR.CurrentRow.Tag as Row);
                if (row != null)
                {
                    GLRInfo glrInfo = null;
                    // A row can carry GLRInfo, GLRJournalInfo or both in LocalData. A missing key,
                    // or a value of the wrong type, leaves the variable null.
                    if (row.LocalData.ContainsKey("GLRInfo"))
                        glrInfo = row.LocalData["GLRInfo"] as GLRInfo;

                    GLRJournalInfo journalInfo = null;
                    if (row.LocalData.ContainsKey("GLRJournalInfo"))
                        journalInfo = row.LocalData["GLRJournalInfo"] as GLRJournalInfo;

                    // The item case is tested first. A row with populated GLRInfo is deleted as an
                    // account even if it also holds journal data, and a row where neither is
                    // populated is ignored.
                    if (glrInfo != null && glrInfo.IsPopulated)
                    {
                        if (DevExpress.XtraEditors.XtraMessageBox.Show("Delete selected account?", "Delete account",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                            return;
                        // This inner try exists so that a foreign-key failure can be turned into a
                        // user message instead of the generic error handler.
                        try
                        {
                            Utils.ServerPostCall<string>("GLR/DeleteGLRItem", new Dictionary<string, object> { { "GLRHeaderID", ThisGLR.ID },
                            { "GLRItemID", glrInfo.ID }, {"LockInfo", LockInfo } });
                        }
                        catch (Exception exc)
                        {
                            // The check is an ordinal prefix match on the exception message text.
                            // When it matches, the user is told to delete the linked journals
                            // first; otherwise the error is reported normally.
                            if (exc.Message.StartsWith("The DELETE statement conflicted with the REFERENCE constraint ",
                                StringComparison.Ordinal))
                                DevExpress.XtraEditors.XtraMessageBox.Show(this, "Please delete the associated journals before attempting to delete the item.",
                                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            else
                                Program.HandleError(exc);
                            // Both outcomes return before the refresh, so the grid stays as it was
                            // when the delete fails.
                            return;

                        }
                        DoRefresh();
                        Program.DoRefresh(Identity);
                    }
                    else if (journalInfo != null && journalInfo.IsPopulated)
                    {
                        if (DevExpress.XtraEditors.XtraMessageBox.Show("Delete selected journal?", "Delete journal",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                            return;
                        // Journal deletion sends only the journal ID and LockInfo, with no header
                        // ID. Any failure here falls through to the outer catch, with no special
                        // message.
                        Utils.ServerPostCall<string>("GLR/DeleteGLRJournal", new Dictionary<string, object> { { "GLRJournalID", journalInfo.ID },
                            { "LockInfo", LockInfo } });
                        DoRefresh();
                        Program.DoRefresh(Identity);
                    }
                }
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        private void btnUp_Click(object sender, EventArgs e)
        {
            try
            {
                Row row = (dgvGLR.CurrentRow.Tag as Row);
                if (row != null)
                {
                    GLRInfo glrInfo = null;
                    if (row.LocalData.ContainsKey("GLRInfo"))
                        glrInfo = row.LocalData["GLRInfo"] as GLRInfo;

                    // The move is requested by item ID within the current header; the server
                    // decides the new order, and the grid shows it after refresh.
                    Utils.ServerPostCall<string>("GLR/MoveItemUp", new Dictionary<string, object> { { "GLRHeaderID", ThisGLR.ID },
                    { "GLRItemID", glrInfo.ID }, {"LockInfo", LockInfo } });
                    // Only this control is reloaded here; unlike the add and delete actions,
                    // Program.DoRefresh is not called.
                    DoRefresh();
                }
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }


    }
}

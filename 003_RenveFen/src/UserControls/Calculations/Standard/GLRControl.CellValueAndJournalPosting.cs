/*
 * Saves edits made in the GLR grid and runs its journal-posting menu actions. When a cell changes
 * outside a redraw, the cell's tag picks the server endpoint, and the new value is posted with the
 * item id and the current LockInfo. The lists and grid are then rebuilt from the server. For
 * posting, the grid rows are read into account details and into journals built from pairs of
 * adjacent rows. The journals go to a push destination control chosen from the saved pushing
 * definition's template type. The remaining handlers open the template, credential and history
 * dialogs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Helpers.Grid;
using RenveFen.Data;
using RenveFen.Helpers;
using MoreLinq;
using RenveFen.Data.DataIntegration;
using RenveFen.Forms.Integration;
using RenveFen.Forms.Integration.JournalPosting;
using RenveFen.Data.Grid;
using Newtonsoft.Json;
using RenveFen.Helpers.Grid.Columns;
using RenveFen.Helpers.Grid.Filtering;
using RenveFen.Helpers.Grid.Filtering.Editors;
using System.Drawing.Drawing2D;
using System.Data.SqlClient;
using RenveFen.Helpers.Grid.TreeGrid;
using RenveFen.WebApp.Models;
using Newtonsoft.Json.Linq;
using Exceptionless.DateTimeExtensions;
using DevExpress.XtraEditors;
using RenveFen.Forms.Calculators;
using RenveFen.Tracer.Serilog;
using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class GLRControl : MappableControl
    {
        [Trace(TraceLevel = Tracer.Serilog.Attributes.TraceLevel.Off)]
        private void dgvGLR_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // While the grid reports Redrawing, changes are ignored, so values written during
                // a redraw are not posted back to the server.
                if (!dgvGLR.Redrawing)
                {
                    DataGridViewCell lGLRCell = (DataGridViewCell)dgvGLR.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    // The tag must be a CellTag. Any other type makes the cast throw, and a null
                    // tag fails at the CellType check. Both cases land in the catch below, which
                    // reloads the grid.
                    CellTag cellData = (CellTag)lGLRCell.Tag;
                    RenveFen.Data.Grid.Row glrRow = dgvGLR.Rows[e.RowIndex].Tag as Data.Grid.Row;
                    if (cellData.CellType == RenveFen.Data.CellType.Value)
                    {
                        //save to DB
                        decimal decValue = decimal.Parse(lGLRCell.Value.ToString());
                        // Only these two column names post anything. A Value cell in any other
                        // column saves nothing, but the grid is still reloaded below.
                        switch (dgvGLR.Columns[e.ColumnIndex].Name)
                        {
                            case "OriginalAmount":
                                // The current _showFC flag is sent as IsFC with the amount, so the
                                // same column posts to the server with whichever flag is set at
                                // the time of the edit.
                                Utils.ServerPostCall<string>("GLR/UpdateGLROriginalValue", new Dictionary<string, object>
                                {
                                    { "GLRItemID", cellData.ItemID.Value },
                                    { "IsFC", _showFC },
                                    { "Value", decValue },
                                    { "LockInfo", LockInfo }
                                });
                                break;
                            case "RenveFenAmount":
                                Utils.ServerPostCall<string>("GLR/UpdateGLRCapturedValue", new Dictionary<string, object>
                                {
                                    { "GLRItemID", cellData.ItemID.Value },
                                    { "IsFC", _showFC },
                                    { "Value", decValue },
                                    { "LockInfo", LockInfo }
                                });
                                break;
                        }
                    }
                    else if (cellData.CellType == RenveFen.Data.CellType.Account)
                    {
                        // A null or empty value is not posted. Because the grid is rebuilt from
                        // the server afterwards, clearing the cell shows the server's value again.
                        if (lGLRCell.Value != null && !string.IsNullOrEmpty(lGLRCell.Value.ToString()))
                        {
                            Utils.ServerPostCall<string>("GLR/UpdateGLRAccountNumber", new Dictionary<string, object>
                            {
                                { "GLRItemID", cellData.ItemID.Value },
                                { "Value", lGLRCell.Value.ToString() },
                                { "LockInfo", LockInfo }
                            });
                        }
                    }
                    else if (cellData.CellType == RenveFen.Data.CellType.AccountDescription)
                    {
                        if (lGLRCell.Value != null && !string.IsNullOrEmpty(lGLRCell.Value.ToString()))
                        {
                            Utils.ServerPostCall<string>("GLR/UpdateGLRDescription", new Dictionary<string, object>
                            {
                                { "GLRItemID", cellData.ItemID.Value },
                                { "Value", lGLRCell.Value.ToString() },
                                { "LockInfo", LockInfo }
                            });
                        }
                    }
                    else if (cellData.CellType == RenveFen.Data.CellType.Journal)
                    {
                        // This is an unboxing cast, so the cell value must be a boxed decimal. A
                        // string, double or null here throws and is handled by the catch.
                        var value = (decimal)lGLRCell.Value;
                        Utils.ServerPostCall<string>("GLR/UpdateGLRJournalValue", new Dictionary<string, object>
                        {
                            { "GLRItemID", cellData.ItemID.Value },
                            { "IsFC", _showFC },
                            { "Value", value },
                            { "LockInfo", LockInfo }
                        });
                    }
                    else if (cellData.CellType == RenveFen.Data.CellType.JournalCR)
                    {
                        //save to DB
                        var lVal = long.Parse(lGLRCell.Value.ToString());
                        // The cell holds the selected item's id as text, which long.Parse turns
                        // into the CRItemID. Text that is not a whole number throws before
                        // anything is posted.
                        Utils.ServerPostCall<string>("GLR/UpdateGLRJournalCR", new Dictionary<string, object>
                        {
                            { "GLRItemID", cellData.ItemID.Value },
                            { "CRItemID", lVal },
                            { "LockInfo", LockInfo }
                        });
                    }
                    else if (cellData.CellType == RenveFen.Data.CellType.AccountLookup)
                    {
                        // The row's LocalData must hold a GLRJournalInfo under this key. Its Debit
                        // flag is inverted and sent as Credit.
                        var glrLookupInfo = (glrRow.LocalData as Dictionary<string, object>)["GLRJournalInfo"] as GLRJournalInfo;
                        // The property name comes from the first cell in the row of type
                        // JsonAccountLookupField. If the row has no such cell, this throws, and
                        // the edit goes to the catch.
                        var lookupFieldInfo = ((glrRow.Cells.FirstOrDefault(x => x.CellType == RenveFen.Data.Grid.CellType.JsonAccountLookupField)).LocalData as Dictionary<string, object>)["jsonQuickAccessInfo"] as JsonQuickAccessFieldInfo;
                        var value = lGLRCell.Value.ToString();
                        Utils.ServerPostCall<string>("GLR/UpdateJsonQuickAccessField", new Dictionary<string, object>
                        {
                            { "GLRItemID", cellData.ItemID.Value },
                            { "Property", lookupFieldInfo.PropertyName },
                            { "Credit", !glrLookupInfo.Debit },
                            { "Value", value },
                            { "LockInfo", LockInfo }
                        });
                    }

                    // These run after every handled cell type, and also when no branch matched, so
                    // the displayed values always come back from the server after an edit.
                    LoadLists();
                    PopulateGrid(true);
                    Program.DoRefresh(this.Identity);
                }
            }
            catch (Exception lEx)
            {
                // On any failure, the error is reported at Medium severity and the grid is
                // rebuilt, so the rejected edit is replaced by server data. DoRefresh is not
                // called on this path.
                Program.HandleError(lEx, Program.Severity.Medium);
                LoadLists();
                PopulateGrid(true);
            }
        }

        [Trace(TraceLevel = Tracer.Serilog.Attributes.TraceLevel.Off)]
        private void dgvGLR_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                // This passes the grid to SetNumOp on every selection change. The catch rethrows
                // unchanged.
                this.SetNumOp(dgvGLR);
            }
            catch (Exception lEx)
            {
                throw;
            }
        }

        [Trace(TraceLevel = Tracer.Serilog.Attributes.TraceLevel.Off)]
        private void setupTemplateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The journal and accounts handed to the template form are built from literal
                // values, not from the grid rows.
                using (var journalPushingTemplateForm = new JournalPushingTemplate(CurrentTaxPeriodID, ThisTaxPeriod, new Helpers.Integration.TaxYearAndPeriodObject(ThisTaxYear, ThisTaxPeriod), ThisTaxYear,
                    new Helpers.Integration.Journal(12345.6789m,
                        new Helpers.Integration.AccountDetails(1L, "Credit Account Name", "Dummy Credit Account Number", string.Empty),
                        new Helpers.Integration.AccountDetails(1L, "Debit Account Name", "Dummy Debit Account Number", string.Empty),
                        string.Empty, string.Empty),
                    new Helpers.Integration.AccountDetails(0L, "Dummy Account", "Dummy Account", string.Empty)))
                {
                    try
                    {
                        journalPushingTemplateForm.ShowDialog(this);
                    }
                    catch (Exception lEx)
                    {
                        Program.HandleError(lEx, Program.Severity.Medium);
                    }
                    finally
                    {
                        // This runs after the dialog closes, even when the dialog threw, so the
                        // pushing definition is reloaded each time the template setup is used.
                        LoadJournalPushingDefinitionCheckIfExists(false);
                    }
                }
            }
            catch (Exception lEx)
            {
                throw;
            }
        }

        /// <summary>
        /// Walks every grid row in order and keeps only rows whose LocalData has a populated
        /// GLRInfo. Each kept row becomes an AccountDetails of ID, Description, AccountNumber and
        /// AdditionalData. Rows without the key are skipped, but every row's Tag must be a Row with
        /// dictionary LocalData.
        /// </summary>
        [Trace]
        private List<Helpers.Integration.AccountDetails> GetAccounts()
        {
            try
            {
                var accounts = new List<Helpers.Integration.AccountDetails>();
                for (int i = 0; i < dgvGLR.Rows.Count; i++)
                {
                    var lRow = (dgvGLR.Rows[i].Tag as RenveFen.Data.Grid.Row);
                    GLRInfo lGLRInfo = null;
                    if ((lRow.LocalData as Dictionary<string, object>).ContainsKey("GLRInfo"))
                    {
                        lGLRInfo = (lRow.LocalData as Dictionary<string, object>)["GLRInfo"] as GLRInfo;
                        if (lGLRInfo != null && lGLRInfo.IsPopulated)
                        {
                            accounts.Add(new Helpers.Integration.AccountDetails(lGLRInfo.ID, lGLRInfo.Description, lGLRInfo.AccountNumber, lGLRInfo.AdditionalData));
                        }
                    }
                }
                return accounts;
            }
            catch (Exception lEx)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds journals from pairs of adjacent rows. A populated GLRJournalInfo row is joined
        /// with the row below it, and both are consumed. Each journal's account ids are resolved
        /// against the list from GetAccounts.
        /// </summary>
        [Trace]
        private List<Helpers.Integration.Journal> GetJournals()
        {
            try
            {
                var accounts = GetAccounts();
                List<Helpers.Integration.Journal> journals = new List<Helpers.Integration.Journal>();
                for (int i = 0; i < dgvGLR.Rows.Count; i++)
                {
                    var lRow = (dgvGLR.Rows[i].Tag as RenveFen.Data.Grid.Row);
                    GLRJournalInfo lGLRJournalInfo = null;
                    if ((lRow.LocalData as Dictionary<string, object>).ContainsKey("GLRJournalInfo"))
                    {
                        lGLRJournalInfo = (lRow.LocalData as Dictionary<string, object>)["GLRJournalInfo"] as GLRJournalInfo;
                    }

                    // Rows without journal info, or with unpopulated journal info, are passed over
                    // one at a time until the first row of a pair is found.
                    if (lGLRJournalInfo != null && lGLRJournalInfo.IsPopulated)
                    {
                        var nextJournalInfo = (((dgvGLR.Rows[i + 1].Tag as RenveFen.Data.Grid.Row).LocalData as Dictionary<string, object>)["GLRJournalInfo"]) as GLRJournalInfo;
                        // Only the second row's Debit flag decides the sides. For example, if row
                        // 4 is populated and row 5 has Debit true, row 5 is the debit side and row
                        // 4 the credit side. If row 5 has Debit false, row 4 is treated as the
                        // debit side whatever its own flag says.
                        var debitJournalInfo = nextJournalInfo.Debit ? nextJournalInfo : lGLRJournalInfo;
                        var creditJournalInfo = nextJournalInfo.Debit ? lGLRJournalInfo : nextJournalInfo;
                        // Single requires exactly one account row with that id. No match or a
                        // duplicate id throws, and the whole posting stops in the caller's outer
                        // catch.
                        var filterForCreditAccount = accounts.Single(a => a.ID == creditJournalInfo.AccountID.Value);
                        var filterForDebitAccount = accounts.Single(a => a.ID == debitJournalInfo.AccountID.Value);
                        // The amount is taken from the debit side's Value. The credit side
                        // supplies AdditionalDataCredit and the debit side supplies
                        // AdditionalDataDebit.
                        journals.Add(new Helpers.Integration.Journal(debitJournalInfo.Value, filterForCreditAccount, filterForDebitAccount, creditJournalInfo.AdditionalDataCredit, debitJournalInfo.AdditionalDataDebit));
                        // This skips the partner row just consumed, so with the loop's own
                        // increment, a pair at rows 4 and 5 resumes the scan at row 6.
                        i++;
                    }
                }
                return journals;
            }
            catch (Exception lEx)
            {
                throw;
            }
        }

        [Trace(TraceLevel = Tracer.Serilog.Attributes.TraceLevel.Off)]
        private void postJournalsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Nothing is built or pushed unless a pushing definition is found, so a template
                // must be saved first.
                if (LoadJournalPushingDefinitionCheckIfExists(true))
                {
                    var journals = this.GetJournals();
                    // Journals with a zero amount are dropped before pushing. For example, a pair
                    // whose debit Value is 0 is never sent.
                    journals = journals.Where(x => x.Amount != decimal.Zero).ToList();
                    // The destination control comes from the definition's TemplateType. Its
                    // JournalProcessingMode decides whether it is called once per journal or once
                    // for the whole list.
                    var journalPushDestinationsControl = JournalPushDestinationsUserControlBase.GetImplementingControlWithName(_journalPushingDefinition.TemplateType);
                    try
                    {
                        if (journalPushDestinationsControl.JournalProcessingMode == JournalProcessingMode.ExceuteOnceWithEachJournal)
                        {
                            // Each journal is pushed in its own one-item list. If one push throws,
                            // the loop stops, and journals earlier in the list have already been
                            // pushed.
                            foreach (var journal in journals)
                            {
                                journalPushDestinationsControl.PushJournals(ParentForm, _journalPushingDefinition, new List<Helpers.Integration.Journal>() { journal },
                                    ThisCompany,
                                    Program.CurrentUser,
                                    new Helpers.Integration.TaxYearAndPeriodObject(ThisTaxYear, ThisTaxPeriod));
                            }
                        }
                        else if (journalPushDestinationsControl.JournalProcessingMode == JournalProcessingMode.ExceuteOnceWithAllJournals)
                        {
                            // Any mode other than the two checked here pushes nothing, and no
                            // message is shown.
                            journalPushDestinationsControl.PushJournals(ParentForm, _journalPushingDefinition, journals,
                                ThisCompany,
                                Program.CurrentUser,
                                new Helpers.Integration.TaxYearAndPeriodObject(ThisTaxYear, ThisTaxPeriod));
                        }
                    }
                    catch (Exception lEx)
                    {
                        // A failure during the push is shown as a warning dialog rather than
                        // through HandleError. Failures before the push, such as building the
                        // journals or finding the control, reach the outer catch with High
                        // severity.
                        XtraMessageBox.Show("An error occured during the posting of the journals. The message was [" + lEx.Message + "]. It is suggested you update the trial balance before pushing journals again, in case some of the journal postings did complete.", "Pushing journals..", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
            catch (Exception lEx)
            {
                Program.HandleError(lEx, Program.Severity.High);
            }
        }

        [Trace(TraceLevel = Tracer.Serilog.Attributes.TraceLevel.Off)]
        private void CredentialManagerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The credential manager dialog opens with this control as its owner. Any failure
                // is rethrown unchanged.
                Program.CredentialCache.ShowCredentialManagerDialog(this);
            }
            catch (Exception lEx)
            {
                throw;
            }
        }

        [Trace(TraceLevel = Tracer.Serilog.Attributes.TraceLevel.Off)]
        private void viewHistoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (LoadJournalPushingDefinitionCheckIfExists(true))
                {
                    // The history form is opened for the loaded definition's ID. Show makes it
                    // modeless, so this control stays usable while it is open.
                    JournalPushingViewHistoryForm lPushingViewHistoryForm = new JournalPushingViewHistoryForm(_journalPushingDefinition.ID);
                    lPushingViewHistoryForm.Show(this);
                }
            }
            catch (Exception lEx)
            {
                throw;
            }
        }

        [Trace(TraceLevel = Tracer.Serilog.Attributes.TraceLevel.Off)]
        private void btnAddNew_Click(object sender, EventArgs e)
        {
            try
            {
                // Clicking the button itself only opens its drop-down. The items in that list do
                // the actual adding.
                btnAddNew.ShowDropDown();
            }
            catch (Exception lEx)
            {
                throw;
            }
        }
    }
}

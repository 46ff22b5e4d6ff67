/*
 * Turns edits in the GLR grid into saved cell updates, and builds and posts journals from the
 * grid's rows. When a cell changes, its cell tag's type decides which fields of an
 * XmlDataGridMultiplePaste record are filled in. For a single edit the record is sent through the
 * paste API and the lists, grid and other views are reloaded. For posting, GetAccounts collects
 * accounts from rows that carry GLRInfo, and GetJournals pairs each populated journal row with the
 * row after it into one debit/credit journal. The menu handlers need a journal pushing definition
 * to be loaded first, and they push the journals through the destination control named by that
 * definition's template type.
 */
using RenveFen.Client.Helpers;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Data;
using RenveFen.Data.Grid;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Utilities;
using RenveFen.Tracer;
using RenveFen.Client.Helpers.Integration;
using RenveFen.Client.Forms.Integration;
using RenveFen.Client.Forms.Integration.JournalPosting;

using RenveFen.Utilities.Extensions;
using DevExpress.XtraEditors;

#pragma warning disable CS0660, CS0661, CS0108

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class GLRControl : MappableControl
    {
        #region Private methods

        private void dgvGLR_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                // Values written while the grid is redrawing, such as by PopulateGrid, are skipped
                // so they are not sent back as user edits.
                if (!dgvGLR.Redrawing)
                {
                    List<XmlDataGridMultiplePaste> _valuesToUpdate = new List<XmlDataGridMultiplePaste>();
                    OneClickDataGridMultiplePasteApi _multiplePasteApi = new OneClickDataGridMultiplePasteApi();
                    DataGridViewCell _cell = dgvGLR.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    CellTag _cellTag = (CellTag)_cell.Tag;
                    RenveFen.Data.Grid.Row _mainRow = dgvGLR.Rows[e.RowIndex].Tag as RenveFen.Data.Grid.Row;
                    // Each branch fills in only the fields its cell type uses, plus
                    // CalculationItemID, CellType and ControlType "GLR". A cell type with no
                    // branch leaves the list empty.
                    if (_cellTag.CellType == CellType.Currency)
                    {
                        // A currency cell's value must be a boxed decimal, or the cast throws and
                        // the catch below reloads the grid.
                        decimal _decimal = (decimal)_cell.Value;
                        switch (dgvGLR.Columns[e.ColumnIndex].Name)
                        {
                            // The column name is copied into ORIGINALAMOUNT or RENVEFENAMOUNT,
                            // which tells the record which of the two amounts CellValue holds. Any
                            // other currency column adds nothing.
                            case "OriginalAmount":
                                e.ValueToUpdate = new XmlDataGridMultiplePaste() { CalculationItemID = _cellTag.ItemID.Value, IsFC = _showFC, CellValue = _decimal, ORIGINALAMOUNT = "OriginalAmount", CellType = RenveFen.Data.CellType.Currency, ControlType = "GLR" };
                                _valuesToUpdate.Add(e.ValueToUpdate);
                                break;
                            case "RenveFenAmount":
                                e.ValueToUpdate = new XmlDataGridMultiplePaste() { CalculationItemID = _cellTag.ItemID.Value, IsFC = _showFC, CellValue = _decimal, RENVEFENAMOUNT = "RenveFenAmount", CellType = RenveFen.Data.CellType.Currency, ControlType = "GLR" };
                                _valuesToUpdate.Add(e.ValueToUpdate);
                                break;
                        }

                    }
                    else if (_cellTag.CellType == CellType.DiamondControl)
                    {
                        // A cleared account cell is sent as an empty account number, not skipped,
                        // so the stored account is cleared too.
                        if (_cell.Value == null)
                        {
                            e.ValueToUpdate = new XmlDataGridMultiplePaste() { CalculationItemID = _cellTag.ItemID.Value, accountNumber = "", CellType = RenveFen.Data.CellType.DiamondControl, ControlType = "GLR" };
                            _valuesToUpdate.Add(e.ValueToUpdate);
                        }
                        else
                        {
                            e.ValueToUpdate = new XmlDataGridMultiplePaste() { CalculationItemID = _cellTag.ItemID.Value, accountNumber = _cell.Value.ToString(), CellType = RenveFen.Data.CellType.DiamondControl, ControlType = "GLR" };
                            _valuesToUpdate.Add(e.ValueToUpdate);
                        }
                    }
                    else if (_cellTag.CellType == RenveFen.Data.CellType.Textbox)
                    {
                        // An empty or null text cell adds no record, so clearing a text cell saves
                        // nothing.
                        if (_cell.Value != null && !string.IsNullOrEmpty(_cell.Value.ToString()))
                        {
                            e.ValueToUpdate = new XmlDataGridMultiplePaste() { CalculationItemID = _cellTag.ItemID.Value, IsFC = _showFC, CellDisplaytext = _cell.Value.ToString(), CellType = RenveFen.Data.CellType.Textbox, ControlType = "GLR" };
                            _valuesToUpdate.Add(e.ValueToUpdate);
                        }
                    }
                    else if (_cellTag.CellType == CellType.PlainNumber)
                    {
                        decimal _dec = (decimal)_cell.Value;
                        
                        // Negative plain numbers are stored as their absolute value. For example,
                        // -250 is saved as 250.
                        if (_dec < decimal.Zero)
                        {
                            _dec = _dec * -1;
                        }
                        
                        e.ValueToUpdate = new XmlDataGridMultiplePaste() { CalculationItemID = _cellTag.ItemID.Value, IsFC = _showFC, CellValue = _dec, CellType = RenveFen.Data.CellType.PlainNumber, ControlType = "GLR" };
                        _valuesToUpdate.Add(e.ValueToUpdate);
                    }
                    else if (_cellTag.CellType == CellType.TaxPeriodBasedCombobox)
                    {
                        // The combobox value is parsed as a long template calculation ID. A
                        // non-numeric value throws and is handled by the catch below.
                        long _val = long.Parse(_cell.Value.ToString());
                        e.ValueToUpdate = new XmlDataGridMultiplePaste() { CalculationItemID = _cellTag.ItemID.Value, TemplateCalculationID = _val, CellType = RenveFen.Data.CellType.TaxPeriodBasedCombobox, ControlType = "GLR" };
                        _valuesToUpdate.Add(e.ValueToUpdate);
                    }
                    else if (_cellTag.CellType == CellType.JSONQuickAccessButton)
                    {
                        // The row's journal info and the quick-access field with DisplayOrder 5
                        // supply the property name and flag sent with the chosen account.
                        var journalInfo = _mainRow.LocalData["GLRJournalInfo"] as GLRJournalInfo;
                        var quickAccessFieldInfo = _mainRow.Cells.FirstOrDefault(c => (c.LocalData["jsonQuickAccessInfo"] as JsonQuickAccessFieldInfo).DisplayOrder == 5).LocalData["jsonQuickAccessInfo"] as JsonQuickAccessFieldInfo;

                        var _val = _cell.Value.ToString();
                        e.ValueToUpdate = new XmlDataGridMultiplePaste() { CalculationItemID = _cellTag.ItemID.Value, GlrpropertyName = quickAccessFieldInfo.PropertyName, CellType = RenveFen.Data.CellType.JSONQuickAccessButton, GLRCredit = journalInfo.Debit, accountNumber = _val, ControlType = "GLR" };
                        _valuesToUpdate.Add(e.ValueToUpdate);
                    }

                    // During a multi-cell paste only e.ValueToUpdate is filled in, and nothing is
                    // saved or reloaded here. A single edit is saved at once, and then the lists,
                    // the grid and other views for this identity are refreshed in that order.
                    if (!e.MultiplePasteCells)
                    {
                        _multiplePasteApi.UpDateCellValuesChanges(_valuesToUpdate, LockInfo);
                        LoadLists();
                        PopulateGrid(true);
                        Program.DoRefresh(Identity);
                    }
                }
            }
            catch (Exception ex)
            {
                // After a failure the grid is rebuilt from the stored data, so it does not keep
                // showing a value that was never saved.
                Program.HandleError(ex, Program.Severity.Medium);
                LoadLists();
                PopulateGrid(true);
            }
        }

        private void dgvGLR_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                // SetNumOp is called with the grid on every selection change.
                SetNumOp(dgvGLR);
            }
            catch
            {
                throw;
            }
            finally
            {
                
            }
        }

        private void setupTemplateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The template window receives the current tax period ID, plus an argument array
                // with the period, a combined year-and-period object, the year, a fixed journal of
                // 12345.6789 between two fixed accounts, and a fixed account.
                var viewTemplateWindow = new JournalPushingTemplate(CurrentTaxPeriodID, new object[] { ThisTaxPeriod, new TaxYearAndPeriodObject(ThisTaxYear, ThisTaxPeriod), ThisTaxYear, new RenveFen.Client.Helpers.Integration.Journal(12345.6789m, new AccountDetails(1, "Credit Account Name", "Dummy Credit Account Number", null), new AccountDetails(1, "Debit Account Name", "Dummy Debit Account Number", null), null, null), new AccountDetails(0, "Dummy Account", "Dummy Account", null) });
                try
                {
                    viewTemplateWindow.ShowDialog(this);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
                finally
                {
                    // The window is disposed whether or not it failed. The pushing definition is
                    // then reloaded, so changes saved in the window are used by later posts.
                    viewTemplateWindow.Dispose();

                    LoadJournalPushingDefinitionCheckIfExists();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                
            }
        }
        /// <summary>
        /// Builds one AccountDetails per grid row whose GLRInfo is present and populated, keyed by
        /// the GLR item ID. Rows without the key, or with an unpopulated entry, are skipped.
        /// </summary>
        private List<AccountDetails> GetAccounts()
        {
            try
            {
                var accounts = new List<AccountDetails>();

                for (int i = 0; i < dgvGLR.Rows.Count; i++)
                {
                    var rowTag = dgvGLR.Rows[i].Tag as RenveFen.Data.Grid.Row;
                    GLRInfo currentGLRInfo = null;
                    
                    if (rowTag.LocalData.ContainsKey("GLRInfo"))
                    {
                        currentGLRInfo = rowTag.LocalData["GLRInfo"] as GLRInfo;

                        if (currentGLRInfo != null && currentGLRInfo.IsPopulated)
                        {
                            accounts.Add(new AccountDetails(currentGLRInfo.ID, currentGLRInfo.Description, currentGLRInfo.AccountNumber, currentGLRInfo.AdditionalData));
                        }
                    }
                }

                return accounts;
            }
            catch
            {
                throw;
            }
            finally
            {
                
            }
        }

        /// <summary>
        /// Pairs rows into journals. A row with populated journal info starts a pair, and the next
        /// row is its partner. If rows 4 and 5 pair and row 5 is a debit, row 5 is the debit and
        /// row 4 the credit; if row 5 is not a debit, the two are swapped.
        /// </summary>
        private List<RenveFen.Client.Helpers.Integration.Journal> GetJournals()
        {
            try
            {
                var accounts = GetAccounts();
                var journals = new List<RenveFen.Client.Helpers.Integration.Journal>();
                
                for (int i = 0; i < dgvGLR.Rows.Count; i++)
                {
                    var rowTag = dgvGLR.Rows[i].Tag as RenveFen.Data.Grid.Row;
                    GLRJournalInfo currentJournalInfo = null;
                    
                    if (rowTag.LocalData.ContainsKey("GLRJournalInfo"))
                    {
                        currentJournalInfo = rowTag.LocalData["GLRJournalInfo"] as GLRJournalInfo;
                    }

                    // Rows without journal info, or with an unpopulated entry, are passed over one
                    // at a time until a populated one starts a pair.
                    if (currentJournalInfo != null && currentJournalInfo.IsPopulated)
                    {
                        var debitJournalInfo = (dgvGLR.Rows[i + 1].Tag as RenveFen.Data.Grid.Row).LocalData["GLRJournalInfo"] as GLRJournalInfo;
                        var creditJournalInfo = currentJournalInfo;
                        
                        if (!debitJournalInfo.Debit)
                        {
                            var temp = debitJournalInfo;
                            debitJournalInfo = creditJournalInfo;
                            creditJournalInfo = temp;
                        }

                        // Single needs exactly one account for each side's ID. No match or a
                        // duplicate match throws, and the exception is rethrown to the caller.
                        var debitAccount = accounts.Single((x) => { return x.GLRItemId == debitJournalInfo.ID; });
                        var creditAccount = accounts.Single((x) => { return x.GLRItemId == creditJournalInfo.ID; });

                        // The amount comes from the debit side's value. The Journal constructor
                        // takes the credit account before the debit account, followed by the
                        // credit and then the debit additional data.
                        journals.Add(new RenveFen.Client.Helpers.Integration.Journal(debitJournalInfo.Value, creditAccount, debitAccount, creditJournalInfo.AdditionalDataCredit, debitJournalInfo.AdditionalDataDebit));

                        // The partner row is consumed, so with the loop's own increment the next
                        // check starts two rows on.
                        i += 1;
                    }
                }

                return journals;
            }
            catch
            {
                throw;
            }
            finally
            {
                
            }
        }

        private void postJournalsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Nothing is posted unless a journal pushing definition exists for this control.
                if (LoadJournalPushingDefinitionCheckIfExists(checkIfExists: true))
                {
                    var journals = GetJournals();
                    // Zero-amount journals are dropped before pushing.
                    journals = journals.Where(x => x.Amount != 0).ToList();

                    var journalPushingDestinationsUserControlBase =
                        JournalPushDestinationsUserControlBase.GetImplementingControlWithName(
                            this._journalPushingDefinition.TemplateType);

                    try
                    {
                        // In per-journal mode each journal is pushed in its own call, so a failure
                        // can leave earlier journals already posted, as the warning text says. Any
                        // mode other than the two checked here pushes nothing.
                        if (journalPushingDestinationsUserControlBase.JournalProcessingMode ==
                            JournalProcessingMode.ExecuteOncePerJournal)
                        {
                            foreach (var journal in journals)
                            {
                                journalPushingDestinationsUserControlBase.PushJournals(this.ParentForm,
                                    this._journalPushingDefinition,
                                    new List<RenveFen.Client.Helpers.Integration.Journal>() { journal },
                                    new object[]
                                    {
                                        ThisCompany, Program.CurrentUser,
                                        new RenveFen.Client.Helpers.Integration.TaxYearAndPeriodObject(
                                            ThisTaxYear, ThisTaxPeriod)
                                    });
                            }
                        }
                        else if (journalPushingDestinationsUserControlBase.JournalProcessingMode ==
                                 JournalProcessingMode.ExceuteOnceWithAllJournals)
                        {
                            journalPushingDestinationsUserControlBase.PushJournals(this.ParentForm,
                                this._journalPushingDefinition, journals,
                                new object[]
                                {
                                    ThisCompany, Program.CurrentUser,
                                    new RenveFen.Client.Helpers.Integration.TaxYearAndPeriodObject(ThisTaxYear,
                                        ThisTaxPeriod)
                                });
                        }
                    }
                    catch (Exception ex)
                    {
                        // Push failures are shown as a warning that includes the exception
                        // message. Failures outside the push go to HandleError with high severity.
                        DevExpress.XtraEditors.XtraMessageBox.Show(
                            "An error occured during the posting of the journals. The message was [" + ex.Message +
                            "]. It is suggested you update the trial balance before pushing journals again, in case some of the journal postings did complete.",
                            "Pushing journals..", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.High);
            }
        }
        
        #endregion

        #region Credential Manager Methods
        private void CredentialManagerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the shared credential cache's manager dialog, owned by this control.
                Program.CredentialCache.ShowCredentialManagerDialog(this);
            }
            catch
            {
                throw;
            }
            finally
            {

            }
        }
        #endregion

        private void viewHistoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The history form opens only when a definition exists, and it lists history for
                // that definition's ID.
                if (LoadJournalPushingDefinitionCheckIfExists(checkIfExists: true))
                {
                    var form = new JournalPushingViewHistoryForm(this._journalPushingDefinition.ID);

                    // Show, not ShowDialog, so the history form stays open alongside the grid.
                    form.Show(this);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                
            }
        }
    }
}

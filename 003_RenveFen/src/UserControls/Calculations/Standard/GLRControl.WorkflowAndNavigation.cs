/*
 * Drives the GLR control's loading, toolbar state, cell selection and navigation to related views.
 * LoadLists fetches the GLR XML and the journal pushing definition, copies the lock ID,
 * calculation options and currencies from LocalData, and then calls Workflow. Workflow sets button
 * visibility from those options and the user's roles. PopulateGrid redraws dgvGLR and resets the
 * row buttons, and SelectCell moves the cursor to an item's amount cell. The menu click handlers
 * pass the current company, tax period, calculation and lock IDs to Program.MainTCForm.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraLayout;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Helpers;
using RenveFen.Helpers.Components;
using RenveFen.Helpers.GridView;
using RenveFen.Models.Enumerators;
using RenveFen.UserControls.Base;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using AutoMapper;
using RenveFen.Data.DataIntegration;
using RenveFen.Models.DataIntegration;
using RenveFen.Repository.DataIntegration;
using RenveFen.Forms.Dialogs;
using static DevExpress.Spreadsheet.Functions.DefinedNames.ImportedNames;
using Enums.NET;
using Newtonsoft.Json.Linq;
using static RenveFen.Program;
using Syroot.KnownFolders;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class GLRControl : MappableControl
    {
        #region Functions and Procedures
            /// <summary>
            /// Opens the GLRMapping dialog only when the current options say mapping is required;
            /// otherwise it does nothing. ThisCalcOptions, ThisGLR and ThisCalculation must be
            /// non-null here, or the property reads throw.
            /// </summary>
            internal void CheckMapping()
            {
                if (ThisCalcOptions.MappingRequired)
                {
                    GLRMapping mappingForm = new GLRMapping
                    {
                        CurrentCompanyID = CurrentCompanyID,
                        CurrentGLRID = ThisGLR.ID,
                        CurrentCalculationID = ThisCalculation.ID
                    };

                    // ShowDialog blocks until the mapping form closes, with this control as owner;
                    // its result is not read.
                    mappingForm.ShowDialog(this);
                }
            }

            /// <summary>
            /// The request sends the current _showFC flag, LockInfo and roles along with the
            /// company and tax period; Print is always false here.
            /// </summary>
            private void LoadLists()
            {
                // Perform the API call to retrieve the GLR XML to load here
                ParseReceivedXML(Utils.ServerPostCall<string>("GLR/GetGLRXML", new Dictionary<string, object>
                {
                    {"CompanyID", CurrentCompanyID},
                    {"TaxPeriodID", CurrentTaxPeriodID},
                    {"Print", false },
                    {"ShowFC", _showFC },
                    {"LockInfo", LockInfo },
                    {"Roles", Program.Roles }
                }));

                // Passing false means a missing definition shows no message and only leaves
                // setupTemplateToolStripMenuItem unchecked.
                LoadJournalPushingDefinitionCheckIfExists(false);

                // LockInfo was already sent in the request above, so that request carries whatever
                // LockID it held before this copy from ThisLock.
                LockInfo.LockID = ThisLock.ID;
                CalculationID = CurrentTaxPeriodID;
                // A LocalData value of another type makes these casts throw. They must come before
                // Workflow, which reads ThisCalcOptions.
                ThisCalcOptions = (MappingCalcOptions)LocalData["CalcOptions"];
                ThisLC = (Currency)LocalData["LocalCurrency"];
                ThisFC = (Currency)LocalData["FunctionalCurrency"];

                Workflow();
            }

            /// <summary>
            /// Replaces _journalPushingDefinition with the one stored for CurrentTaxPeriodID and
            /// ticks setupTemplateToolStripMenuItem when one exists. It returns false, after a
            /// message box, only when checkIfExists is true and nothing was found, and in that case
            /// the menu check is left unchanged. Otherwise it returns true, even when the
            /// definition is null.
            /// </summary>
            private bool LoadJournalPushingDefinitionCheckIfExists(bool checkIfExists = false)
            {
                _journalPushingDefinition = Utils.ServerPostCall<JournalPushingDefinition>("JournalPushing/RetrieveJournalPushDefinition", CurrentTaxPeriodID);

                if (checkIfExists && _journalPushingDefinition == null)
                {
                    DevExpress.XtraEditors.XtraMessageBox.Show("No Journal pushing definition could be found, kindly ensure that you first setup the template", "");
                    return false;
                }

                setupTemplateToolStripMenuItem.Checked = _journalPushingDefinition != null;
                return true;
            }

            /// <summary>
            /// Rebuilds toolbar state in a fixed order: options first, then all row buttons hidden,
            /// then role rules that may show them, and RolledBack last. For example, a user with
            /// only "Preparer (Capture Only)" on an editable calculation sees only btnSwap. A
            /// Reviewer on a rolled-back calculation sees none of the row buttons.
            /// </summary>
            private void Workflow()
            {
                // Layout is suspended while many items change and resumed in finally, so an
                // exception from a property read cannot leave the toolbar suspended.
                tsMain.SuspendLayout();
                try
                {
                    ctbSplitDeferredTaxMappings.Checked = ThisGLR.SplitDeferredTaxMappings;
                    ctbSplitDeferredTaxMappings.Enabled = ThisCalcOptions.Editable;
                    groupToolStripMenuItem.Enabled = ThisCalcOptions.GroupsAvailable;
                    trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;
                    if (ThisCalcOptions.MappingRequired)
                    {
                        btnMapping.BackColor = Color.Orange;
                    }
                    else
                    {
                        btnMapping.BackColor = _savedButtonBgColour;
                    }
                    // Starting with everything hidden means that a non-editable calculation, or
                    // roles that match no rule below, end with none of these buttons or the post
                    // journals drop-down.
                    btnAddNew.Visible = false;
                    btnAddNew.Enabled = false;
                    btnDelete.Visible = false;
                    btnDelete.Enabled = false;
                    btnUp.Visible = false;
                    btnUp.Enabled = false;
                    btnDown.Visible = false;
                    btnDown.Enabled = false;
                    btnSwap.Visible = false;
                    btnSwap.Enabled = false;
                    tsddbtnPostJournals.Visible = false;
                    tsddbtnPostJournals.Enabled = false;
                    btnFC.Enabled = ThisCalcOptions.AllowFC;
                    royaltiesToolStripMenuItem.Visible = ThisCalcOptions.RoyaltyAvailable;
                    // Editable is set here because the role checks below read it.
                    Editable = ThisCalcOptions.Editable;

                    if (Program.Roles.Contains("Preparer (Capture Only)") && Editable)
                    {
                        btnSwap.Visible = true;
                        btnSwap.Enabled = true;
                    }

                    if (Program.Roles.Contains("Reviewer") && Editable)
                    {
                        btnAddNew.Visible = true;
                        btnAddNew.Enabled = true;
                        btnDelete.Visible = true;
                        btnDelete.Enabled = true;
                        btnUp.Visible = true;
                        btnUp.Enabled = true;
                        btnDown.Visible = true;
                        btnDown.Enabled = true;
                        btnSwap.Visible = true;
                        btnSwap.Enabled = true;
                        tsddbtnPostJournals.Visible = true;
                        tsddbtnPostJournals.Enabled = true;
                    }

                    // Preparer and Approver get the same set as Reviewer. The nested check shows
                    // nothing when Editable is false.
                    if (Program.Roles.Contains("Preparer") || Program.Roles.Contains("Approver"))
                    {
                        if (Editable)
                        {
                            btnAddNew.Visible = true;
                            btnAddNew.Enabled = true;
                            btnDelete.Visible = true;
                            btnDelete.Enabled = true;
                            btnUp.Visible = true;
                            btnUp.Enabled = true;
                            btnDown.Visible = true;
                            btnDown.Enabled = true;
                            btnSwap.Visible = true;
                            btnSwap.Enabled = true;
                            tsddbtnPostJournals.Visible = true;
                            tsddbtnPostJournals.Enabled = true;
                        }
                    }

                    // Runs after all role rules, so a rolled-back calculation hides the row
                    // buttons for every role. btnFC and the menu items set above are not affected.
                    if (ThisCalcOptions.RolledBack)
                    {
                        btnAddNew.Visible = false;
                        btnAddNew.Enabled = false;
                        btnDelete.Visible = false;
                        btnDelete.Enabled = false;
                        btnSwap.Visible = false;
                        btnSwap.Enabled = false;
                        btnUp.Visible = false;
                        btnUp.Enabled = false;
                        btnDown.Visible = false;
                        btnDown.Enabled = false;
                        tsddbtnPostJournals.Visible = false;
                        tsddbtnPostJournals.Enabled = false;
                    }
                }
                finally
                {
                    tsMain.ResumeLayout();
                }
            }

            /// <summary>
            /// After a full redraw the buttons that act on a chosen row are disabled, while
            /// btnAddNew keeps the state Workflow gave it. With doRedraw false the buttons are left
            /// as they are.
            /// </summary>
            private void PopulateGrid(bool doRedraw)
            {
                DrawGrid(dgvGLR, doRedraw, false);
                if (doRedraw)
                {
                    btnDelete.Enabled = false;
                    btnUp.Enabled = false;
                    btnDown.Enabled = false;
                    btnSwap.Enabled = false;
                }
            }
        #endregion

        #region PUBLIC
            /// <summary>
            /// Selects the first amount cell for itemID in the column chosen by qualifier: "T" or
            /// "FT" selects RenveFenAmount, and "O" or "FO" selects OriginalAmount. Any other
            /// qualifier, or no match, leaves nothing selected, because the old selection is
            /// cleared first.
            /// </summary>
            private void SelectCell(long itemID, string qualifier)
            {
                // While the grid is already redrawing, the call does nothing at all, not even
                // clearing the old selection.
                if (!dgvGLR.Redrawing)
                {
                    dgvGLR.BeginRedraw();
                    try
                    {
                        foreach (DataGridViewCell cell in dgvGLR.SelectedCells)
                        {
                            cell.Selected = false;
                        }

                        // Find the first cell with an specified ItemID
                        for (int i = 0; i < dgvGLR.Rows.Count; i++)
                        {
                            // Cells are scanned row by row, left to right, so the first match in
                            // that order wins.
                            for (int j = 0; j < dgvGLR.Columns.Count; j++)
                            {
                                DataGridViewCell cell = dgvGLR.Rows[i].Cells[j];
                                if (cell != null && cell.Tag != null)
                                {
                                    // Each tagged cell is read as a CellTag. Only amount cells for
                                    // itemID go on to the column test.
                                    CellTag ct = cell.Tag as CellTag;

                                    if (ct.CellType == CellType.GLRItemAmount && ct.ItemID == itemID)
                                    {
                                        DataGridViewColumn column = dgvGLR.Columns[j];

                                        bool cursorHere = false;
                                        // A matching item cell in the other column is passed over
                                        // and the scan continues. For example, itemID 7 with "O"
                                        // skips 7's RenveFenAmount cell and goes on to its
                                        // OriginalAmount cell.
                                        switch (qualifier)
                                        {
                                            case "T":
                                            case "FT":
                                                if (column.Name == "RenveFenAmount")
                                                {
                                                    cursorHere = true;
                                                }
                                                break;
                                            case "O":
                                            case "FO":
                                                if (column.Name == "OriginalAmount")
                                                {
                                                    cursorHere = true;
                                                }
                                                break;
                                        }
                                        if (cursorHere)
                                        {
                                            cell.Selected = true;
                                            dgvGLR.CurrentCell = cell;
                                            // Setting FirstDisplayedCell scrolls the grid so the
                                            // selected cell is in view.
                                            dgvGLR.FirstDisplayedCell = cell;
                                            // Returning inside try still runs the finally, so
                                            // EndRedraw is called on every path once BeginRedraw
                                            // has run.
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        dgvGLR.EndRedraw();
                    }
                }
            }
        #endregion

        #region Events

            /// <summary>
            /// Each menu handler opens a related view through Program.MainTCForm and sends any
            /// exception to Program.HandleError, so a failure is reported instead of escaping the
            /// click event.
            /// </summary>
            private void ctcToolStripMenuItem_Click(object sender, EventArgs e)
            {
                try
                {
                    // Unlike the handlers below, this view is keyed by the calculation ID and
                    // receives no tax period or lock ID.
                    Program.MainTCForm.ShowCTC(CurrentCompanyID, ThisCalculation.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }

            private void rtcToolStripMenuItem_Click(object sender, EventArgs e)
            {
                try
                {
                    // This handler and the ones below read ThisLock.ID, so ThisLock must be set
                    // before these menu items are used.
                    Program.MainTCForm.ShowRTC(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }

            private void dtcToolStripMenuItem_Click(object sender, EventArgs e)
            {
                try
                {
                    // Besides the lock ID, this view also receives
                    // ThisCalculation.OpeningBalancesEntered, so ThisCalculation must be set too.
                    Program.MainTCForm.ShowDTC(CurrentCompanyID, CurrentTaxPeriodID, ThisCalculation.OpeningBalancesEntered, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }

            private void itlToolStripMenuItem_Click(object sender, EventArgs e)
            {
                try
                {
                    Program.MainTCForm.ShowITL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }

            private void rtlToolStripMenuItem_Click(object sender, EventArgs e)
            {
                try
                {
                    Program.MainTCForm.ShowRTL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }

            private void reconToolStripMenuItem_Click(object sender, EventArgs e)
            {
                try
                {
                    Program.MainTCForm.ShowRecon(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        #endregion
    }
}

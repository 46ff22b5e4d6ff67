/*
 * Handles the CTC grid's menu actions and cell events for a tax return calculation. Most actions
 * follow one path: read the CellTag of dgvCTC's current cell, find the matching mapping in
 * ThisWorksheetMappings (or use the ThisFixedRebate field), post the change to the server together
 * with LockInfo, then call LoadLists and PopulateGrid(true) to rebuild the grid from reloaded
 * data. The current-cell handler turns toolbar buttons on from flags stored in each row's
 * LocalData. The click handlers open comment, attachment, review or workbook views. The
 * value-changed handler packs edits into XmlDataGridMultiplePaste records and sends them unless
 * the edit is part of a multi-cell paste.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Utilities;

namespace RenveFen.Client.UserControls.Calculations.TaxReturn
{
    public partial class CTCControl : MappableControl
    {
        /// <summary>
        /// Flips the sign of the mapping behind the current cell. A cell without a CellTag is
        /// ignored silently, and any exception, including one from having no current cell, is
        /// reported through Program.HandleError.
        /// </summary>
        private void SwapSign_Click(object sender, EventArgs e)
        {
            try
            {
                var ThisDataGridViewCell = this.dgvCTC.CurrentCell;
                var tag = (CellTag)ThisDataGridViewCell.Tag;

                if (tag == null)
                {
                    return;
                }

                // A missing ItemID becomes 0, so the lookup below still runs with item 0 rather
                // than stopping here.
                var ItemID = tag.ItemID ?? 0;

                // The mapping is found by the "TRCTC" key, an empty second key and the cell's item
                // ID.
                var Mapping = ThisWorksheetMappings.SelectDetail("TRCTC", string.Empty, ItemID);

                Utils.ServerPostCall<string>("Workbook/SwapMappingSign", new Dictionary<string, object>() { { "MappingID", Mapping.ID }, { "LockInfo", this.LockInfo } });

                // The lists are reloaded before PopulateGrid so the grid is drawn from data that
                // already contains the server-side change.
                LoadLists();
                PopulateGrid(true);

                // The mapping's WorksheetRow, read before the reload, is passed along with the
                // freshly loaded ThisWorksheetMappings.
                CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, Mapping.WorksheetRow);

                Program.DoRefresh(Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Edits the percentage of the current cell's mapping. The dialog opens with the mapping's
        /// present percentage, and cancelling returns before any server call is made.
        /// </summary>
        private void SetPercentage_Click(object sender, EventArgs e)
        {
            try
            {
                var ThisDataGridViewCell = this.dgvCTC.CurrentCell;
                var tag = (CellTag)ThisDataGridViewCell.Tag;

                if (tag == null)
                {
                    return;
                }

                var ItemID = tag.ItemID ?? 0;

                var Mapping = ThisWorksheetMappings.SelectDetail("TRCTC", string.Empty, ItemID);

                MappingPercentage f = new MappingPercentage
                {
                    Percentage = Mapping.Percentage
                };
                if (f.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", new Dictionary<string, object>() { { "MappingID", Mapping.ID }, { "Percentage", f.Percentage }, { "LockInfo", this.LockInfo } });

                LoadLists();
                PopulateGrid(true);

                CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, Mapping.WorksheetRow);

                Program.DoRefresh(Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Sets a fixed rebate on the current row's calculation item. The dialog starts at 100, and
        /// unlike the mapping actions, this one posts with CalculationID as TRYearID and does not
        /// refresh map bank mappings.
        /// </summary>
        private void SetFixedRebate_Click(object sender, EventArgs e)
        {
            try
            {
                var HitDataGridViewCell = this.dgvCTC.CurrentCell;
                var tag = (CellTag)HitDataGridViewCell.Tag;

                if (tag == null)
                {
                    return;
                }

                var f = new MappingPercentage() { Percentage = 100 };

                if (f.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                // The item comes from the row's Row tag, not the CellTag, which is only checked
                // for null. A row without a CalculationItem sends 0.
                var CalculationItemID = ((Row)this.dgvCTC.Rows[HitDataGridViewCell.RowIndex].Tag).CalculationItem ?? 0;

                Utils.ServerPostCall<string>("TRCTC/SetFixedRebate", new Dictionary<string, object>() { { "TRYearID", CalculationID }, { "CalculationItemID", CalculationItemID }, { "Percentage", f.Percentage }, { "LockInfo", this.LockInfo } });

                LoadLists();
                PopulateGrid(true);

                Program.DoRefresh(Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Changes the percentage of the rebate held in ThisFixedRebate. The current cell only
        /// gates the action through its CellTag; the dialog is seeded from
        /// ThisFixedRebate.Percentage.
        /// </summary>
        private void ChangeRebatePercentage_Click(object sender, EventArgs e)
        {
            try
            {
                var HitDataGridViewCell = this.dgvCTC.CurrentCell;
                var tag = (CellTag)HitDataGridViewCell.Tag;

                if (tag == null)
                {
                    return;
                }

                var f = new MappingPercentage() { Percentage = ThisFixedRebate.Percentage };

                if (f.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                Utils.ServerPostCall<string>("TRCTC/UpdateFixedRebatePercentage", new Dictionary<string, object>() { { "FixedRebateID", ThisFixedRebate.ID }, { "Percentage", f.Percentage }, { "LockInfo", this.LockInfo } });

                LoadLists();
                PopulateGrid(true);

                Program.DoRefresh(Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Removes the fixed rebate in ThisFixedRebate without a confirmation dialog. It reloads
        /// the grid afterwards but, unlike the other actions, does not call Program.DoRefresh.
        /// </summary>
        private void ClearFixedRebate_Click(object sender, EventArgs e)
        {
            try
            {
                var HitDataGridViewCell = this.dgvCTC.CurrentCell;
                var tag = (CellTag)HitDataGridViewCell.Tag;

                if (tag == null)
                {
                    return;
                }

                Utils.ServerPostCall<string>("TRCTC/ClearFixedRebate", new Dictionary<string, object>() { { "FixedRebateID", ThisFixedRebate.ID }, { "LockInfo", this.LockInfo } });

                LoadLists();
                PopulateGrid(true);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }


        private void dgvCTC_CurrentCellChanged(object sender, EventArgs e)
        {
            // Nothing is evaluated while the grid reports Redrawing, so button states are set only
            // from a settled current cell.
            if (dgvCTC.Redrawing)
            {
                return;
            }

            try
            {
                // All eight buttons start disabled, so each flag below only has to switch one on.
                // A row lacking a LocalData entry keeps that group of buttons off.
                btnAddComment.Enabled = false;
                btnAttachFile.Enabled = false;
                btnCalculationDocuments.Enabled = false;
                btnReviewComments.Enabled = false;

                btnAddNew.Enabled = false;
                btnDelete.Enabled = false;
                btnUp.Enabled = false;
                btnDown.Enabled = false;

                // The current row's Tag must be a Row; any other value throws and is reported by
                // the catch.
                var ThisRow = (Row)this.dgvCTC.Rows[this.dgvCTC.CurrentCell.RowIndex].Tag;

                Annotation ThisAnnotation = null;

                // ContainsKey followed by an "as" cast gives null for both a missing key and an
                // object of another type, and either case leaves the buttons disabled.
                if (ThisRow.LocalData.ContainsKey("Annotation"))
                {
                    ThisAnnotation = ThisRow.LocalData["Annotation"] as Annotation;
                }

                // The settings are used only when IsPopulated is exactly true; each permission
                // flag must also be exactly true to enable its button.
                if (ThisAnnotation != null && ThisAnnotation.IsPopulated == true)
                {
                    if (ThisAnnotation.AddComments == true)
                    {
                        btnAddComment.Enabled = true;
                    }

                    // One document permission enables both the attach button and the documents
                    // list button.
                    if (ThisAnnotation.AddDocuments == true)
                    {
                        btnAttachFile.Enabled = true;
                        btnCalculationDocuments.Enabled = true;
                    }

                    if (ThisAnnotation.AddReviewComments == true)
                    {
                        btnReviewComments.Enabled = true;
                    }
                }

                AddDelete ThisAddDelete = null;

                if (ThisRow.LocalData.ContainsKey("AddDelete"))
                {
                    ThisAddDelete = ThisRow.LocalData["AddDelete"] as AddDelete;
                }

                // The add and delete permissions are read from the row's AddDelete entry in the
                // same way as the annotation permissions.
                if (ThisAddDelete != null && ThisAddDelete.IsPopulated == true)
                {
                    if (ThisAddDelete.Add == true)
                    {
                        btnAddNew.Enabled = true;
                    }

                    if (ThisAddDelete.Delete == true)
                    {
                        btnDelete.Enabled = true;
                    }
                }

                Move ThisMove = null;

                if (ThisRow.LocalData.ContainsKey("Move"))
                {
                    ThisMove = ThisRow.LocalData["Move"] as Move;
                }

                // The up and down buttons are enabled separately, so a row may allow a move in
                // only one direction.
                if (ThisMove != null && ThisMove.IsPopulated == true)
                {
                    if (ThisMove.Up == true)
                    {
                        btnUp.Enabled = true;
                    }

                    if (ThisMove.Down == true)
                    {
                        btnDown.Enabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Chooses an action from the CellTag type of the current cell rather than from the indices
        /// in e. Cell types other than the three checked here do nothing.
        /// </summary>
        private void dgvCTC_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                var tag = (CellTag)this.dgvCTC.CurrentCell.Tag;

                if (tag == null)
                {
                    return;
                }

                if (tag.CellType == CellType.Comments)
                {
                    LaunchCommentDialog();
                }
                else if (tag.CellType == CellType.Attachment)
                {
                    LaunchAttachmentDialog();
                }
                else if (tag.CellType == CellType.ReviewStatus)
                {
                    var ThisRow = (Row)this.dgvCTC.CurrentRow.Tag;

                    // Review comments need a calculation group; the calculation item is passed on
                    // even when it has no value.
                    if (!ThisRow.CalculationGroup.HasValue)
                    {
                        return;
                    }

                    Program.MainTCForm.ShowTRReviewComments(this, CurrentCompanyID, CalculationID, "CTC", ThisRow.CalculationGroup.Value, ThisRow.CalculationItem);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Opens the workbook at the sheet location of the worksheet cell behind an EditableOnline
        /// cell. It stops quietly if the mapping or the worksheet cell is not populated.
        /// </summary>
        private void dgvCTC_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                var ThisDataGridViewCell = this.dgvCTC.CurrentCell;
                var tag = (CellTag)ThisDataGridViewCell.Tag;

                if (tag == null || tag.CellType != CellType.EditableOnline)
                {
                    return;
                }

                var ItemID = tag.ItemID ?? 0;

                var Mapping = ThisWorksheetMappings.SelectDetail("TRCTC", string.Empty, ItemID);

                if (Mapping.IsPopulated == false)
                {
                    return;
                }

                // The worksheet cell is the one whose ID equals the mapping's WorksheetRow.
                var WorksheetCell = ThisWorksheetCells.Where(a => a.ID == Mapping.WorksheetRow).FirstOrDefault();

                if (WorksheetCell.IsPopulated == false)
                {
                    return;
                }

                Program.MainTCForm.ShowTRWorkbook(CurrentCompanyID, CalculationID, ThisLock.ID, WorksheetCell.SheetLocation);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Turns one edited cell into an XmlDataGridMultiplePaste record. The record is also stored
        /// on e.ValueToUpdate, so during a multi-cell paste the caller can gather it instead of
        /// this handler sending it.
        /// </summary>
        private void dgvCTC_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                var ValuesToPaste = new List<XmlDataGridMultiplePaste>();

                try
                {
                    if (dgvCTC.Redrawing)
                    {
                        return;
                    }

                    // Unlike the click handlers, this one uses the row and column in e, not the
                    // grid's current cell.
                    DataGridViewCell ThisDataGridViewCell = dgvCTC.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    CellTag ThisCellTag = (CellTag)ThisDataGridViewCell.Tag;

                    if (ThisCellTag.CellType == CellType.EditableOnline)
                    {
                        // The cell value must be a boxed decimal; any other value throws, and the
                        // inner catch reloads the grid.
                        var cellValue = (decimal)ThisDataGridViewCell.Value;

                        e.ValueToUpdate = new XmlDataGridMultiplePaste
                        {
                            TaxYearID = this.CalculationID,
                            CalculationItemID = ThisCellTag.ItemID.Value,
                            CellValue = cellValue,
                            CellType = CellType.EditableOnline,
                            ControlType = "TR_CTC"
                        };
                        ValuesToPaste.Add(e.ValueToUpdate);
                    }
                    else if (ThisCellTag.CellType == CellType.Description)
                    {
                        // An empty description adds no record, so when this is a single-cell edit
                        // the update below is called with an empty list.
                        if (ThisDataGridViewCell.Value != null && !string.IsNullOrEmpty(ThisDataGridViewCell.Value.ToString()))
                        {
                            var ThisRow = (Row)dgvCTC.Rows[e.RowIndex].Tag;

                            // Descriptions are keyed by the row's calculation group, with 0 when
                            // the row has none, and are sent with CellType EditableOnline and no
                            // TaxYearID.
                            e.ValueToUpdate = new XmlDataGridMultiplePaste
                            {
                                GroupCalculationID = (long)ThisRow.CalculationGroup.GetValueOrDefault(),
                                CellDisplaytext = ThisDataGridViewCell.Value.ToString(),
                                CellType = CellType.EditableOnline,
                                ControlType = "TR_CTC"
                            };
                            ValuesToPaste.Add(e.ValueToUpdate);
                        }
                    }
                    else if (ThisCellTag.CellType == CellType.DescriptionArea)
                    {
                        if (ThisDataGridViewCell.Value != null && !string.IsNullOrEmpty(ThisDataGridViewCell.Value.ToString()))
                        {
                            var ThisRow = (Row)dgvCTC.Rows[e.RowIndex].Tag;
                            // Description areas are keyed by tax year and calculation item
                            // instead, and keep their own CellType.
                            e.ValueToUpdate = new XmlDataGridMultiplePaste
                            {
                                TaxYearID = this.CalculationID,
                                CalculationItemID = ThisRow.CalculationItem.GetValueOrDefault(),
                                CellDisplaytext = ThisDataGridViewCell.Value.ToString(),
                                CellType = CellType.DescriptionArea,
                                ControlType = "TR_CTC"
                            };
                            ValuesToPaste.Add(e.ValueToUpdate);
                        }
                    }

                    // Only a single-cell edit is sent and reloaded here. For a multi-cell paste,
                    // the record is left on e.ValueToUpdate and nothing is posted.
                    if (e.MultiplePasteCells==false)
                    {
                        var multipaste = new OneClickDataGridMultiplePasteApi();
                        multipaste.UpDateCellValuesChanges(ValuesToPaste, LockInfo);

                        LoadLists();
                        PopulateGrid(true);

                        Program.DoRefresh(Identity);
                    }
                }
                catch (Exception ex)
                {
                    // After a failed edit, the grid is reloaded so the typed value is replaced by
                    // the data loaded from the server.
                    Program.HandleError(ex, Program.Severity.Medium);
                  
                    LoadLists();
                    PopulateGrid(true);
                }
            }
            catch (Exception ex)
            {
                // The outer catch reports errors thrown by the reload inside the inner catch.
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
    }
}

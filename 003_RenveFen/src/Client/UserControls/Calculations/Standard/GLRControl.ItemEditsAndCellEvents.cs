/*
 * Handles the context-menu actions and grid events for the GLR grid in this part of the control.
 * Each handler reads the current cell's CellTag and the LocalData of the current Data.Grid.Row,
 * whose entries are keyed by type name, to decide whether it applies. Sign swap and percentage
 * change look up the worksheet mapping behind the clicked amount cell and post the change to the
 * server. They then reload lists, repopulate the grid and refresh the mappings and other views, in
 * that order. Selection changes set the toolbar buttons from the row data, double-click opens the
 * mapped worksheet cell, and dirty menu cells are committed at once.
 */
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Properties;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.JsonSchemas;
using RenveFen.Utilities;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class GLRControl : MappableControl
    {
        /// <summary>
        /// Flips the sign of the mapping behind the current amount cell. It stops silently when the
        /// cell has no tag, and stops after disabling _MapItem when the row has no populated
        /// GLRInfo.
        /// </summary>
        private void SwapSign_Click(object sender, EventArgs e)
        {
            try
            {
                DataGridViewCell dgvc = dgvGLR.CurrentCell;
                // A direct cast, so a Tag of any other type throws, and the catch passes that to
                // Program.HandleError.
                CellTag tag = (CellTag)dgvc.Tag;
                if (tag == null) return;

                RenveFen.Data.Grid.Row grdrow = dgvGLR.CurrentRow.Tag as RenveFen.Data.Grid.Row;
                GLRInfo info = null;

                if (grdrow.LocalData.ContainsKey(nameof(GLRInfo)))
                    info = grdrow.LocalData[nameof(GLRInfo)] as GLRInfo;

                if (info == null || !info.IsPopulated)
                {
                    // Only a row with a populated GLRInfo has a mapping to act on, so no server
                    // call is made and _MapItem is disabled.
                    _MapItem.Enabled = false;
                    return;
                }

                // A null ItemID becomes 0, and that 0 is then used as the item in the mapping
                // lookup.
                long itemid = tag.ItemID ?? default;

                // The detail code picks which mapping SelectDetail returns: "O"/"T" for original
                // or RenveFen amount, with an "F" prefix when foreign-currency amounts are shown.
                // Any other column leaves it empty.
                string ABC = string.Empty;
                if (_showFC)
                {
                    switch (dgvGLR.Columns[dgvc.ColumnIndex].Name)
                    {
                        case "OriginalAmount":
                            ABC = "FO";
                            break;
                        case "RenveFenAmount":
                            ABC = "FT";
                            break;
                    }
                }
                else
                {
                    switch (dgvGLR.Columns[dgvc.ColumnIndex].Name)
                    {
                        case "OriginalAmount":
                            ABC = "O";
                            break;
                        case "RenveFenAmount":
                            ABC = "T";
                            break;
                    }
                }

                // If the current column is neither amount column, ABC stays empty and the lookup
                // runs with an empty detail code.
                WorksheetMapping mapping = ThisWorksheetMappings.SelectDetail("GLR", ABC, itemid);

                // The mapping ID travels together with LockInfo, and the returned string is not
                // used.
                Utils.ServerPostCall<string>("Workbook/SwapMappingSign", new Dictionary<string, object>() { { "MappingID", mapping.ID }, { "LockInfo", LockInfo } });
                // Lists are reloaded before PopulateGrid(true) so the grid is rebuilt after the
                // server change, not before it.
                LoadLists();
                PopulateGrid(true);

                // WorksheetRow comes from the mapping fetched before the reload; map bank mappings
                // for that row are refreshed before the views tied to this control's Identity.
                CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, mapping.WorksheetRow);
                Program.DoRefresh(this.Identity);
            }
            catch (Exception x) { Program.HandleError(x); }
        }

        /// <summary>
        /// Resolves the mapping the same way as SwapSign_Click, then lets the user edit its
        /// percentage in a dialog that opens with the current value.
        /// </summary>
        private void SetPercentage_Click(object sender, EventArgs e)
        {
            try
            {
                DataGridViewCell dgvc = dgvGLR.CurrentCell;
                CellTag tag = (CellTag)dgvc.Tag;
                if (tag == null) return;

                RenveFen.Data.Grid.Row grdrow = dgvGLR.CurrentRow.Tag as RenveFen.Data.Grid.Row;
                GLRInfo info = null;

                if (grdrow.LocalData.ContainsKey(nameof(GLRInfo)))
                    info = grdrow.LocalData[nameof(GLRInfo)] as GLRInfo;

                if (info == null || !info.IsPopulated)
                {
                    _MapItem.Enabled = false;
                    return;
                }

                long itemid = tag.ItemID ?? default;

                // Same column-to-code choice as in SwapSign_Click: for example, with _showFC true
                // and the RenveFenAmount column, ABC becomes "FT"; with _showFC false it becomes
                // "T".
                string ABC = string.Empty;
                if (_showFC)
                {
                    switch (dgvGLR.Columns[dgvc.ColumnIndex].Name)
                    {
                        case "OriginalAmount":
                            ABC = "FO";
                            break;
                        case "RenveFenAmount":
                            ABC = "FT";
                            break;
                    }
                }
                else
                {
                    switch (dgvGLR.Columns[dgvc.ColumnIndex].Name)
                    {
                        case "OriginalAmount":
                            ABC = "O";
                            break;
                        case "RenveFenAmount":
                            ABC = "T";
                            break;
                    }
                }

                WorksheetMapping mapping = ThisWorksheetMappings.SelectDetail("GLR", ABC, itemid);

                Forms.Dialogs.Calculations.MappingPercentage MP = new Forms.Dialogs.Calculations.MappingPercentage
                {
                    Percentage = mapping.Percentage
                };
                // Any result other than OK ends the handler before the server is called, so the
                // mapping is left unchanged.
                if (MP.ShowDialog(this) != DialogResult.OK)
                    return;

                // Sends the percentage as the dialog left it, followed by the same reload and
                // refresh sequence as the sign swap.
                Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", new Dictionary<string, object>() { { "MappingID", mapping.ID }, { "Percentage", MP.Percentage }, { "LockInfo", LockInfo } });
                LoadLists();
                PopulateGrid(true);

                CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, mapping.WorksheetRow);
                Program.DoRefresh(this.Identity);
            }
            catch (Exception x) { Program.HandleError(x); }
        }

        /// <summary>
        /// Returns true only when _schemas has a non-null entry for key whose schema defines at
        /// least one property. A missing key, a null entry or an empty property list all give
        /// false.
        /// </summary>
        private bool HasAdditionalDataSchema(string key)
        {
            if (_schemas.ContainsKey(key))
            {
                if (_schemas[key] != null)
                {
                    return _schemas[key].GetSchema().Properties.Any();
                }
            }
            return false;
        }

        #region DataGrid method calls
        /// <summary>
        /// Rebuilds toolbar state for the newly selected row; nothing here runs while the grid is
        /// redrawing.
        /// </summary>
        private void dgvGLR_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                if (!dgvGLR.Redrawing)
                {
                    // All four buttons start disabled on every change, so no state carries over
                    // from the previous row; only this row's AddDelete and Move entries turn them
                    // back on.
                    btnDelete.Enabled = false;
                    btnUp.Enabled = false;
                    btnDown.Enabled = false;
                    btnSwap.Enabled = false;

                    // In read-only mode the add and delete buttons are hidden, and nothing in this
                    // handler shows them again.
                    if (!Editable)
                    {
                        btnAddNew.Visible = false;
                        btnDelete.Visible = false;
                    }
                    tsbAdditionalData.Visible = false;

                    RenveFen.Data.Grid.Row grdrow = dgvGLR.CurrentRow.Tag as RenveFen.Data.Grid.Row;

                    // Journal data takes precedence: for example, a row with a populated
                    // GLRJournalInfo and a non-empty "journalsCredit" schema shows "Additional
                    // Journal data...", and its GLRInfo is never looked at.
                    if (grdrow.LocalData.ContainsKey(nameof(GLRJournalInfo)))
                    {
                        GLRJournalInfo info = grdrow.LocalData[nameof(GLRJournalInfo)] as GLRJournalInfo;
                        if (info != null && info.IsPopulated && HasAdditionalDataSchema("journalsCredit"))
                        {
                            tsbAdditionalData.Visible = true;
                            tsbAdditionalData.Text = "Additional Journal data...";
                        }
                        else
                        {
                            tsbAdditionalData.Visible = false;
                        }
                    }

                    if (grdrow.LocalData.ContainsKey(nameof(GLRInfo)))
                    {
                        // The account check runs only when the journal check left the button
                        // hidden.
                        if (!tsbAdditionalData.Visible)
                        {
                            GLRInfo info = grdrow.LocalData[nameof(GLRInfo)] as GLRInfo;
                            if (info != null && info.IsPopulated && HasAdditionalDataSchema("accounts"))
                            {
                                tsbAdditionalData.Visible = true;
                                tsbAdditionalData.Text = "Additional Account data...";
                            }
                            else
                            {
                                tsbAdditionalData.Visible = false;
                            }
                        }
                    }

                    AddDelete addDelete = null;
                    if (grdrow.LocalData.ContainsKey(nameof(AddDelete)))
                        addDelete = grdrow.LocalData[nameof(AddDelete)] as AddDelete;

                    // Delete is enabled only when the row carries a populated AddDelete whose
                    // Delete flag is set.
                    if (addDelete != null && addDelete.IsPopulated && addDelete.Delete)
                    {
                        btnDelete.Enabled = true;
                    }

                    Move moveInfo = null;
                    if (grdrow.LocalData.ContainsKey(nameof(Move)))
                        moveInfo = grdrow.LocalData[nameof(Move)] as Move;
                    // Each Move flag enables its own button on its own terms, so a row may allow
                    // Up but not Down.
                    if (moveInfo != null && moveInfo.IsPopulated)
                    {
                        if (moveInfo.Up) btnUp.Enabled = true;
                        if (moveInfo.Down) btnDown.Enabled = true;
                        if (moveInfo.Swap) btnSwap.Enabled = true;
                    }
                }
            }
            catch (Exception x) { Program.HandleError(x); } // move error up enough to be shown as a message
        }

        /// <summary>
        /// Opens the workbook at the worksheet cell mapped to a currency amount cell; other cell
        /// types and rows without a populated GLRInfo are ignored.
        /// </summary>
        private void dgvGLR_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                DataGridViewCell dgvc = dgvGLR.CurrentCell;
                CellTag tag = (CellTag)dgvc.Tag;
                if (tag == null || tag.CellType != CellType.Currency) return;

                RenveFen.Data.Grid.Row grdrow = dgvGLR.CurrentRow.Tag as RenveFen.Data.Grid.Row;
                GLRInfo info = null;

                if (grdrow.LocalData.ContainsKey(nameof(GLRInfo)))
                    info = grdrow.LocalData[nameof(GLRInfo)] as GLRInfo;

                if (info == null || !info.IsPopulated)
                    return;

                long itemid = tag.ItemID ?? default;

                string ABC = string.Empty;
                if (_showFC)
                {
                    switch (dgvGLR.Columns[dgvc.ColumnIndex].Name)
                    {
                        case "OriginalAmount":
                            ABC = "FO";
                            break;
                        case "RenveFenAmount":
                            ABC = "FT";
                            break;
                    }
                }
                else
                {
                    switch (dgvGLR.Columns[dgvc.ColumnIndex].Name)
                    {
                        case "OriginalAmount":
                            ABC = "O";
                            break;
                        case "RenveFenAmount":
                            ABC = "T";
                            break;
                    }
                }

                WorksheetMapping mapping = ThisWorksheetMappings.SelectDetail("GLR", ABC, itemid);
                // Without a populated mapping there is no worksheet cell to open.
                if (!mapping.IsPopulated) return;

                // The mapping's WorksheetRow is matched against worksheet cell IDs, and the first
                // match is taken.
                WorksheetCell cell = ThisWorksheetCells.Where(dno => dno.ID == mapping.WorksheetRow).FirstOrDefault();
                if (!cell.IsPopulated)
                    return;

                // Navigates by the cell's SheetLocation within the current company, tax period and
                // lock.
                Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, cell.SheetLocation, false);
            }
            catch (Exception x) { Program.HandleError(x); } // move error up enough to be shown as a message
        }

        /// <summary>
        /// Commits edits in AddDelChangeMoveSwapMenu cells as soon as they turn dirty, so the grid
        /// takes the new value without the user leaving the cell; edits in other cells follow the
        /// normal DataGridView flow.
        /// </summary>
        private void dgvGLR_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            try
            {
                // Skipped during a redraw, so cells changed while the grid is being rebuilt are
                // not committed here.
                if (!dgvGLR.Redrawing)
                {
                    CellTag tag = (CellTag)dgvGLR.CurrentCell.Tag;
                    if (tag == null || tag.CellType != CellType.AddDelChangeMoveSwapMenu) return;

                    if (dgvGLR.IsCurrentCellDirty)
                        dgvGLR.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
            catch (Exception x) { Program.HandleError(x); } // move error up enough to be shown as a message
        }
        #endregion
    }
}

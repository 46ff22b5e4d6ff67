/*
 * Handles the toolbar actions and cell events of the provisional summary grid. Sign swap,
 * percentage edits and double-clicks find the worksheet mapping behind the current cell by the
 * "PH" area, the cell type name and the tag's item ID. Edits post a change to the server with the
 * current LockInfo, then reload the data, rebuild the grid and refresh the mapping views and the
 * wider program through Program.DoRefresh. Checkbox toggles are committed at once so that
 * CellValueChanged handles them in the same place as decimal value edits. The cell-change handlers
 * do nothing while the grid's Redrawing flag is set, which stops a programmatic repopulation from
 * posting edits back. Each handler sends exceptions to Program.HandleError.
 */
namespace RenveFen.Client.UserControls.Calculations.Provisional
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Client.Forms.Dialogs.Calculations;
    using Client.Forms.Dialogs.Calculations.Group;
    using Client.Helpers;
    using RenveFen.Client.UserControls.Base;
    using RenveFen.Data;
    using RenveFen.Data.CalcOptions;
    using RenveFen.Data.Grid;
    using RenveFen.Utilities.WaitOperations;

    public partial class SummaryControl : MappableControl
    {
        #region Private Events

        #region ToolStrip
        private void SwapSign_Click(object sender, EventArgs e)
        {
            try
            {
                // Only cells whose Tag is a CellTag can be acted on; other cells fall through and
                // nothing happens.
                if (dgvProvHeader.CurrentCell.Tag is CellTag currentTag)
                {
                    WorksheetMapping mapping = null;

                    // Estimated Tax Payable
                    if (currentTag.CellType == CellType.EstimatedTaxPayable)
                    {
                        var celltype = currentTag.CellType;
                        // A null ItemID becomes 0, so the lookup then searches for item 0 instead
                        // of throwing.
                        long mapid = currentTag.ItemID.GetValueOrDefault();

                        mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PH", celltype.ToString(), mapid);
                    }
                    else
                    {
                        var celltype = currentTag.CellType;
                        long mapid = currentTag.ItemID.GetValueOrDefault();

                        // Get column info
                        var col = Grid.Columns[dgvProvHeader.CurrentCell.ColumnIndex];
                        ProvHeaderCol provHeaderCol = null;
                        // The key check prevents a missing-key exception, and the `as` cast yields
                        // null for an object of the wrong type, which the null-conditional test
                        // below handles.
                        if (col.LocalData.ContainsKey("ProvHeaderCol"))
                        {
                            provHeaderCol = col.LocalData["ProvHeaderCol"] as ProvHeaderCol;
                        }

                        // Comparing with `!= true` treats a missing column entry and an
                        // unpopulated column the same way: no mapping is touched.
                        if (provHeaderCol?.IsPopulated != true)
                        {
                            return;
                        }

                        mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PH", celltype.ToString(), mapid);
                    }

                    // No matching mapping means nothing is posted and the grid is left as it is.
                    if (mapping == null)
                    {
                        return;
                    }

                    // The server flips the mapping's sign. The typed string result is not used
                    // here.
                    Utils.ServerPostCall<string>("Workbook/SwapMappingSign", new Dictionary<string, object>
                    {
                        { "MappingID", mapping.ID },
                        { "LockInfo", LockInfo },
                    });

                    // Reload before repopulating so that the rebuilt grid shows the value with its
                    // sign already swapped on the server.
                    LoadData();
                    PopulateGrid();

                    // Only the map bank entries for this mapping's worksheet row are refreshed,
                    // then the rest of the program is told to refresh for this control's Identity.
                    CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, mapping.WorksheetRow);
                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void SetPercentage_Click(object sender, EventArgs e)
        {
            try
            {
                // Uses the same mapping lookup as the sign swap, then asks the user for a new
                // percentage for that mapping.
                if (dgvProvHeader.CurrentCell.Tag is CellTag currentTag)
                {
                    WorksheetMapping mapping = null;

                    // Estimated Tax Payable
                    if (currentTag.CellType == CellType.EstimatedTaxPayable)
                    {
                        var celltype = currentTag.CellType;
                        long mapid = currentTag.ItemID.GetValueOrDefault();

                        mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PH", celltype.ToString(), mapid);
                    }
                    else
                    {
                        var celltype = currentTag.CellType;
                        long mapid = currentTag.ItemID.GetValueOrDefault();

                        // Get column info
                        var col = Grid.Columns[dgvProvHeader.CurrentCell.ColumnIndex];
                        ProvHeaderCol provHeaderCol = null;
                        if (col.LocalData.ContainsKey("ProvHeaderCol"))
                        {
                            provHeaderCol = col.LocalData["ProvHeaderCol"] as ProvHeaderCol;
                        }

                        if (provHeaderCol?.IsPopulated != true)
                        {
                            return;
                        }

                        mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PH", celltype.ToString(), mapid);
                    }

                    if (mapping == null)
                    {
                        return;
                    }

                    // The dialog opens with the mapping's current percentage already filled in.
                    var mp = new MappingPercentage
                    {
                        Percentage = mapping.Percentage,
                    };

                    // Cancelling the dialog ends the action without posting anything or reloading.
                    if (mp.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }

                    // Sends the percentage as the dialog returned it, together with the mapping ID
                    // and lock information.
                    Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", new Dictionary<string, object>
                    {
                        { "MappingID", mapping.ID },
                        { "Percentage", mp.Percentage },
                        { "LockInfo", LockInfo },
                    });

                    LoadData();
                    PopulateGrid();

                    CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, mapping.WorksheetRow);
                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        #endregion

        #region DataGridView
        // CurrentCellChanged
        private void dgvProvHeader_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                // The delete button is disabled first and re-enabled only when every check below
                // passes. Any early return therefore leaves deletion unavailable.
                if (!dgvProvHeader.Redrawing)
                {
                    btnDelete.Enabled = false;

                    var cell = dgvProvHeader.CurrentCell;
                    // Column indexes 0 and 1 never enable deletion. Only cells from index 2 onward
                    // whose column holds populated ProvHeaderCol data do.
                    if (cell.ColumnIndex > 1)
                    {
                        var col = Grid.Columns[cell.ColumnIndex];
                        ProvHeaderCol provHeaderCol = null;
                        if (col.LocalData.ContainsKey("ProvHeaderCol"))
                        {
                            provHeaderCol = col.LocalData["ProvHeaderCol"] as ProvHeaderCol;
                        }

                        if (provHeaderCol?.IsPopulated != true)
                        {
                            return;
                        }

                        btnDelete.Enabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        // CellDoubleClick
        private void dgvProvHeader_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Opens the provisional workbook at the worksheet cell that the clicked summary
                // cell is mapped to.
                if (dgvProvHeader.CurrentCell.Tag is CellTag currentTag)
                {
                    WorksheetMapping mapping = null;

                    // Estimated Tax Payable
                    if (currentTag.CellType == CellType.EstimatedTaxPayable)
                    {
                        var celltype = currentTag.CellType;
                        long mapid = currentTag.ItemID.GetValueOrDefault();

                        mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PH", celltype.ToString(), mapid);
                    }
                    else
                    {
                        var celltype = currentTag.CellType;
                        long mapid = currentTag.ItemID.GetValueOrDefault();

                        // Get column info
                        var col = Grid.Columns[dgvProvHeader.CurrentCell.ColumnIndex];
                        ProvHeaderCol provHeaderCol = null;
                        if (col.LocalData.ContainsKey("ProvHeaderCol"))
                        {
                            provHeaderCol = col.LocalData["ProvHeaderCol"] as ProvHeaderCol;
                        }

                        // The populated-column check applies only when the tax year uses the
                        // current year. Otherwise the mapping lookup goes ahead even for an
                        // unpopulated column.
                        if (ThisProvTaxYear.UseCurrentYear)
                        {
                            if (provHeaderCol?.IsPopulated != true)
                            {
                                return;
                            }
                        }

                        mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PH", celltype.ToString(), mapid);
                    }

                    // An unpopulated mapping has no workbook location to open, so the double-click
                    // is ignored.
                    if (!mapping.IsPopulated)
                    {
                        return;
                    }

                    // Matches the worksheet cell by ID against the mapping's WorksheetRow.
                    var cell = ThisWorksheetCells.Find(x => x.ID == mapping.WorksheetRow);

                    if (!cell.IsPopulated)
                    {
                        return;
                    }

                    // Navigates with the company, the provisional header and the lock ID, using
                    // the cell's SheetLocation as the target inside the workbook.
                    Program.MainTCForm.ShowProvWorkbook(CurrentCompanyID, CurrentProvHeaderID, ThisLock.ID, cell.SheetLocation, false);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        // Current Cell Dirty State Changed
        private void dgvProvHeader_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            try
            {
                // A DataGridView checkbox cell normally raises CellValueChanged only after its
                // edit is committed, usually when the cell loses focus.
                if (!dgvProvHeader.Redrawing)
                {
                    var cell = dgvProvHeader.CurrentCell;
                    string cname = dgvProvHeader.Columns[cell.ColumnIndex].Name;

                    // Committing as soon as either chooser column becomes dirty makes a checkbox
                    // click take effect at once through CellValueChanged. Other columns keep the
                    // normal commit-on-leave behaviour.
                    if (cname == "Chooser" || cname == "InEstimateChooser")
                    {
                        if (dgvProvHeader.IsCurrentCellDirty)
                        {
                            dgvProvHeader.CommitEdit(DataGridViewDataErrorContexts.Commit);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        // CellValueChanged
        private void dgvProvHeader_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (!dgvProvHeader.Redrawing)
                {
                    var cell = dgvProvHeader.Rows[e.RowIndex].Cells[e.ColumnIndex];

                    // Read-only cells are never sent to the server.
                    if (cell.ReadOnly)
                    {
                        return;
                    }

                    var tag = (CellTag)cell.Tag;
                    // Each grid row's Tag carries a Row whose LocalData may hold the
                    // ProvEstimationType that the chooser columns post against.
                    var row = dgvProvHeader.Rows[e.RowIndex].Tag as Row;

                    ProvEstimationType pet = null;
                    if (row.LocalData.ContainsKey("ProvEstimationType"))
                    {
                        pet = row.LocalData["ProvEstimationType"] as ProvEstimationType;
                    }

                    string cname = dgvProvHeader.Columns[e.ColumnIndex].Name;

                    if (cname == "Chooser" || cname == "InEstimateChooser")
                    {
                        bool value = (bool)cell.Value;

                        // Only unticking the main Chooser asks for confirmation, because
                        // deselecting drops CTC / RTC estimate changes. Answering No ticks the box
                        // again and posts nothing.
                        if (!value && cname == "Chooser" && MessageBox.Show("By deselecting this item, any changes related to the estimate type in the CTC / RTC calculations will be lost.\n\nDo you want to continue?", "Please Confirm:", MessageBoxButtons.YesNo) == DialogResult.No)
                        {
                            cell.Value = true;
                            return;
                        }

                        int? groupID = null;

                        // Get Group ID
                        if (value && !ThisProvHeader.GroupID.HasValue && ThisCompany.IsDivision)
                        {
                            // With exactly one company group, that group is used without asking
                            // the user.
                            if (ThisCompanyGroups.Count == 1)
                            {
                                groupID = ThisCompanyGroups[0].ID;
                            }
                            else
                            {
                                var gs = new GroupSelector(false)
                                {
                                    CurrentCompanyID = CurrentCompanyID,
                                    PeriodDate = DateTime.Now,
                                    SelectionType = ThisCompany.IsDivision ? GroupSelector.GroupSelectionType.DivisionsOnly : GroupSelector.GroupSelectionType.TaxPayersOnly,
                                };

                                if (gs.ShowDialog(this) == DialogResult.OK)
                                {
                                    groupID = gs.SelectedGroup.ID;
                                }
                            }

                            // Closing the selector without choosing a group ends the handler
                            // without posting or reloading.
                            if (!groupID.HasValue)
                            {
                                return;
                            }
                        }
                        else
                        {
                            groupID = ThisProvHeader.GroupID;
                        }

                        // Only the Chooser update sends the group ID, and only it runs behind a
                        // blocking wait dialog while the estimations are updated. The in-estimate
                        // toggle is posted directly.
                        switch (cname)
                        {
                            case "Chooser":
                                {
                                    WaitOperationManager.Instance.StartBlockingWaitOperation(FindForm(), new IndeterminateWaitOperationTask("Updating provisional estimations...", string.Empty), controller =>
                                    {
                                        Utils.ServerPostCall<string>("ProvHeader/UpdateProvHeader", new Dictionary<string, object>
                                        {
                                            { "ProvHeaderID", tag.ItemID.Value },
                                            { "ProvEstimationTypeID", pet.ID },
                                            { "Selected", value },
                                            { "GroupID", groupID },
                                            { "LockInfo", LockInfo },
                                        });
                                    });
                                }

                                break;
                            case "InEstimateChooser":
                                {
                                    Utils.ServerPostCall<string>("ProvHeader/UpdateUseInEstimate", new Dictionary<string, object>
                                    {
                                        { "ProvHeaderID", tag.ItemID.Value },
                                        { "ProvEstimationTypeID", pet.ID },
                                        { "Selected", value },
                                        { "LockInfo", LockInfo },
                                    });
                                }
                                break;
                        }
                    }
                    else
                    {
                        // Every non-chooser editable cell is read as a decimal value.
                        decimal value = (decimal)cell.Value;

                        // Estimated Tax Payable cells update the header's own figure. Any other
                        // cell updates a ProvHeaderCol value by its item ID.
                        if (tag.CellType == CellType.EstimatedTaxPayable)
                        {
                            Utils.ServerPostCall<string>("ProvHeader/UpdateEstimatedTaxPayable", new Dictionary<string, object>
                            {
                                { "ProvHeaderID", tag.ItemID.Value },
                                { "EstimatedTaxPayable", value },
                                { "LockInfo", LockInfo },
                            });
                        }
                        else
                        {
                            string section = string.Empty;

                            // The section comes from the row position alone: row index 16 is
                            // posted as "Royalty Tax", while row index 15 and earlier rows post an
                            // empty section.
                            if (e.RowIndex > 15)
                            {
                                section = "Royalty Tax";
                            }

                            Utils.ServerPostCall<string>("ProvHeader/UpdateProvHeaderColValue", new Dictionary<string, object>
                            {
                                { "ProvHeaderColID", tag.ItemID.Value },
                                { "Value", value },
                                { "Section", section },
                                { "LockInfo", LockInfo },
                            });
                        }
                    }

                    // Any successful post is followed by the full refresh: reload, rebuild the
                    // grid, refresh mappings from the server workbook, rebind the map selector
                    // window and refresh the rest of the program.
                    LoadData();
                    PopulateGrid();
                    RefreshMappingsFromServerWorkbook(-1);

                    CalculationMappingManager.GetMapSelectorWindow().ReBindData();
                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
                // After a failure the grid is reloaded from the server, so it shows the stored
                // values instead of the rejected edit.
                LoadData();
                PopulateGrid();
            }
        }

        // Selection Changed
        private void dgvProvHeader_SelectionChanged(object sender, EventArgs e)
        {
            // Runs on every selection change, including while the grid is redrawing, because this
            // handler has no Redrawing check.
            SetNumOp(dgvProvHeader);
        }
        #endregion
        #endregion

        #region Overridable Events

        // GetCalcOptions
        public override GeneralCalcOptions GetCalcOptions()
        {
            // Returns the control's stored options object itself, not a copy.
            return ThisCalcOptions;
        }
        #endregion
    }
}

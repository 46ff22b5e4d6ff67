/*
 * Handles the RTL worksheet's menu and button actions: exporting selected calculations, accepting
 * the balance, listing, adding and removing mappings, swapping a mapping's sign and setting its
 * percentage, and enabling toolbar buttons as the current grid cell moves. Each handler runs
 * inside a LoggerTracerStopwatch scope, and any exception that reaches its catch goes to
 * Program.HandleError. The mapping handlers find the current cell's mapping through
 * ThisWorksheetMappings.SelectDetail, keyed by "RTL", an empty string and the cell tag's ItemID.
 * They post the change to the server with LockInfo, then call LoadLists, PopulateGrid(true) and
 * Program.DoRefresh(this.Identity). ContextMenuStrip_Opening decides which of those mapping items
 * are enabled or visible before a click can reach them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;

using RenveFen.Data;
using RenveFen.Data.Generated;
using RenveFen.Data.Grid;
using RenveFen.Framework;
using RenveFen.Forms.Customised;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.GridView;
using RenveFen.Helpers.Objects;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls.Adjustments;
using RenveFen.UserControls.Adjustments.Standard;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;
using static RenveFen.Forms.Customised.DisplayForm<RenveFen.Data.Generated.RTL_NZ>;
using static RenveFen.Helpers.Enums;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class RTLControl : MappableControl
    {
        /// <summary>
        /// Delegates to ExportSelectedCalculations, so any failure there is reported through the
        /// shared error handler instead of escaping the click event.
        /// </summary>
        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (LoggerTracerStopwatch logger = new LoggerTracerStopwatch(log, "selectCalculationsToolStripMenuItem_Click(Object, EventArgs)", new object[] { sender, e }, traceLevel: 2))
            {
                try
                {
                    ExportSelectedCalculations();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }


        private void btnAccept_Click(object sender, EventArgs e)
        {
            using (LoggerTracerStopwatch logger = new LoggerTracerStopwatch(log, "btnAccept_Click(Object, EventArgs)", new object[] { sender, e }, traceLevel: 2))
            {
                try
                {
                    // The figure shown for confirmation is ThisRTL.ClosingBalance, formatted with
                    // NumberFormat under the invariant culture so separators do not change with
                    // the user's locale.
                    Decimal ThisBalance = ThisRTL.ClosingBalance;
                    StringBuilder SB = new StringBuilder()
                    .AppendFormattedLine("You opening balance total is:  {0}", ThisBalance.ToString(NumberFormat, CultureInfo.InvariantCulture))
                    .Append("Are you sure that this balance is correct?");
                    // The default button is the third one (Cancel), so pressing Enter does not
                    // accept. Only an explicit Yes posts the acceptance; No and Cancel both leave
                    // everything unchanged.
                    if (XtraMessageBox.Show(this, SB.ToString(), "Confirm RTL Opening Balance Total", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3) == DialogResult.Yes)
                    {
                        // If this server call throws, the refresh below is skipped and control
                        // goes straight to the catch.
                        Utils.ServerPostCall<String>("RTL/AcceptRTL", new Dictionary<string, object> { { "TaxPeriodID", CurrentTaxPeriodID }, { "LockInfo", LockInfo } });
                        this.DoRefresh();  //Must refresh to ensure the local object member ThisRTL is resynced with server side accepted flag and lock info
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void btnShowMappings_Click(object sender, EventArgs e)
        {
            using (LoggerTracerStopwatch logger = new LoggerTracerStopwatch(log, "btnShowMappings_Click(Object, EventArgs)", new object[] { sender, e }, traceLevel: 2))
            {
                try
                {
                    // Only mappings whose ItemType starts with "RTL" are listed. The lister also
                    // gets the grid, the worksheet cells, the calculation type "TP" and the tax
                    // period as its calculation ID.
                    MappingLister Mappings = new MappingLister() { CurrentCompanyID = CurrentCompanyID, CurrentCalulationType = "TP", CurrentCalculationID = this.CurrentTaxPeriodID, ThisWorksheetCells = this.ThisWorksheetCells, DGV = dgvRTL, CurrentMappings = this.ThisWorksheetMappings.Where(m => m.ItemType.StartsWith("RTL")).ToList() };

                    if (Mappings.ShowDialog(this) == DialogResult.OK)
                    {
                        // The chosen mapping's ItemID is passed to SelectCell, so the grid moves
                        // to the cell that mapping belongs to.
                        long TargetCellID = Mappings.SelectedMapping.ItemID;
                        this.SelectCell(TargetCellID);
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            using (LoggerTracerStopwatch logger = new LoggerTracerStopwatch(log, "ContextMenuStrip_Opening(Object, CancelEventArgs)", new object[] { sender, e }, traceLevel: 2))
            {
                // Every mapping item is switched off first and stays off unless all the checks
                // below pass: editable, accepted, a data cell, and a row outside RTL_K.
                _MapItem.Enabled = false;
                _UnmapItem.Enabled = false;
                _SwapSign.Visible = false;
                _SetPercentage.Visible = false;
                // The audit log is offered for any tagged cell, whatever the editable or accepted
                // state.
                _viewAuditLog.Enabled = dgvRTL.CurrentCell?.Tag != null;

                if (Editable && ThisRTL.Accepted)
                {
                    DataGridViewCell ThisCell = dgvRTL.CurrentCell;
                    if (ThisCell.Tag is CellTag ThisTag && ThisTag.CellType == CellType.Data)
                    {
                        Row ThisRow = (Row)dgvRTL.Rows[ThisCell.RowIndex].Tag;
                        // Rows in the RTL_K calculation group never get mapping options.
                        if (ThisRow.CalculationGroupCode != "RTL_K")
                        {
                            // A tag without an ItemID falls back to 0 for the mapping lookup.
                            long TargetCellID = ThisTag.ItemID ?? 0;
                            WorksheetMapping ThisMapping = ThisWorksheetMappings.SelectDetail("RTL", string.Empty, TargetCellID);

                            // Map and Unmap are exclusive. For example, when IsPopulated is true,
                            // Map is disabled, while Unmap is enabled and Swap Sign and Set
                            // Percentage are visible. When it is false, only Map is enabled.
                            _MapItem.Enabled = !ThisMapping.IsPopulated;
                            _UnmapItem.Enabled = ThisMapping.IsPopulated;
                            _SwapSign.Visible = _UnmapItem.Enabled;
                            _SetPercentage.Visible = _UnmapItem.Enabled;

                            // A read-only cell cannot take a new mapping, but an existing mapping
                            // on it can still be removed, sign-swapped or given a percentage.
                            if (ThisCell.ReadOnly)
                            {
                                _MapItem.Enabled = false;
                            }
                        }
                    }
                }
            }
        }

        private void MapItem_Click(object sender, EventArgs e)
        {
            using (LoggerTracerStopwatch logger = new LoggerTracerStopwatch(log, "MapItem_Click(Object, EventArgs)", new object[] { sender, e }, traceLevel: 2))
            {
                try
                {
                    DataGridViewCell ThisCell = dgvRTL.CurrentCell;
                    if (ThisCell.Tag is CellTag ThisTag)
                    {
                        // The variable named Row holds the cell's ItemID (0 when absent) and is
                        // sent as "ItemID". The "Row" field carries the ID of the cell chosen in
                        // the selector.
                        long Row = ThisTag.ItemID ?? 0;
                        // The tag is built from the same "RTL" and empty-string pair that
                        // SelectDetail uses, so the new mapping can be found again by the other
                        // handlers.
                        string TypeTag = SelectHelper.CreateTag("RTL", string.Empty);

                        // Unlike the lister, the selector receives every worksheet mapping,
                        // unfiltered, together with the workbook calculation ID from
                        // ThisCalculation.
                        MappingSelector Mapper = new MappingSelector() { CurrentCompanyID = CurrentCompanyID, CurrentCalculationType = "TP", CurrentCalculationID = CurrentTaxPeriodID, CurrentMappings = ThisWorksheetMappings, WorkbookCalcID = ThisCalculation.ID };
                        if (Mapper.ShowDialog(this) == DialogResult.OK)
                        {
                            Utils.ServerPostCall<String>("RTL/AddMapping", new Dictionary<string, object> { { "TaxPeriodID", CurrentTaxPeriodID }, { "ItemType", TypeTag }, { "ItemID", Row }, { "Row", Mapper.SelectedCell.ID }, { "LockInfo", LockInfo } });
                            // The tagged refresh carries the UPDATE-MAPPINGS key plus the
                            // calculation type and the tax period ID as text.
                            RefreshData TaggedRefresh = new RefreshData("RTLEditor-MapItem") { "UPDATE-MAPPINGS", { "CalculationType", this.CalculationType }, { "CalculationID", this.CurrentTaxPeriodID.ToString() } };
                            Program.DoRefresh(TaggedRefresh);

                            // LoadLists is called before PopulateGrid(true), so the rebuilt grid
                            // reflects the mapping change just posted.
                            LoadLists();
                            PopulateGrid(true);
                            Program.DoRefresh(this.Identity);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void UnmapItem_Click(object sender, EventArgs e)
        {
            using (LoggerTracerStopwatch logger = new LoggerTracerStopwatch(log, "UnmapItem_Click(Object, EventArgs)", new object[] { sender, e }, traceLevel: 2))
            {
                try
                {
                    DataGridViewCell ThisCell = dgvRTL.CurrentCell;
                    if (ThisCell.Tag is CellTag ThisTag)
                    {
                        long Row = ThisTag.ItemID ?? 0;
                        // The mapping is found with the same key the menu used when it opened. Its
                        // ID is the only identifier sent for deletion, and no confirmation is
                        // asked.
                        WorksheetMapping ThisMapping = ThisWorksheetMappings.SelectDetail("RTL", string.Empty, Row);

                        Utils.ServerPostCall<String>("Workbook/DeleteMapping", new Dictionary<string, object> { { "MappingID", ThisMapping.ID }, { "LockInfo", LockInfo } });
                        RefreshData TaggedRefresh = new RefreshData("RTLEditor-UnmapItem") { "UPDATE-MAPPINGS", { "CalculationType", this.CalculationType }, { "CalculationID", this.CurrentTaxPeriodID.ToString() } };
                        Program.DoRefresh(TaggedRefresh);

                        // The reload follows the same order as after mapping: lists first, then
                        // the grid, then this view's own refresh.
                        LoadLists();
                        PopulateGrid(true);
                        Program.DoRefresh(this.Identity);
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void SwapSign_Click(object sender, EventArgs e)
        {
            using (LoggerTracerStopwatch logger = new LoggerTracerStopwatch(log, "SwapSign_Click(Object, EventArgs)", new object[] { sender, e }, traceLevel: 2))
            {
                try
                {
                    DataGridViewCell ThisCell = dgvRTL.CurrentCell;
                    if (ThisCell.Tag is CellTag ThisTag)
                    {
                        long Row = ThisTag.ItemID ?? 0;
                        WorksheetMapping ThisMapping = ThisWorksheetMappings.SelectDetail("RTL", string.Empty, Row);

                        // Unlike add and delete, a sign swap sends no tagged UPDATE-MAPPINGS
                        // refresh; it only reloads this control and refreshes its own Identity.
                        Utils.ServerPostCall<String>("Workbook/SwapMappingSign", new Dictionary<string, object> { { "MappingID", ThisMapping.ID }, { "LockInfo", LockInfo } });
                        LoadLists();
                        PopulateGrid(true);
                        Program.DoRefresh(this.Identity);
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void SetPercentage_Click(object sender, EventArgs e)
        {
            using (LoggerTracerStopwatch logger = new LoggerTracerStopwatch(log, "SetPercentage_Click(Object, EventArgs)", new object[] { sender, e }, traceLevel: 2))
            {
                try
                {
                    // A direct cast is used here, so a tag of any type other than CellTag throws,
                    // and the exception is handled by the catch below.
                    CellTag ThisTag = (CellTag)dgvRTL.CurrentCell.Tag;
                    if (ThisTag != null)
                    {
                        long Row = ThisTag.ItemID ?? 0;
                        WorksheetMapping ThisMapping = ThisWorksheetMappings.SelectDetail("RTL", string.Empty, Row);

                        // The dialog opens pre-filled with the mapping's current percentage. The
                        // new value is posted only when the dialog returns OK.
                        MappingPercentage PctDialog = new MappingPercentage() { Percentage = ThisMapping.Percentage };
                        if (PctDialog.ShowDialog(this) == DialogResult.OK)
                        {
                            Utils.ServerPostCall<String>("Workbook/UpdateMappingPercentage", new Dictionary<string, object> { { "MappingID", ThisMapping.ID }, { "Percentage", PctDialog.Percentage }, { "LockInfo", LockInfo } });
                            LoadLists();
                            PopulateGrid(true);
                            Program.DoRefresh(this.Identity);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void dgvRTL_CurrentCellChanged(object sender, EventArgs e)
        {
            using (LoggerTracerStopwatch logger = new LoggerTracerStopwatch(log, "dgvRTL_CurrentCellChanged(Object, EventArgs)", new object[] { sender, e }, traceLevel: 2))
            {
                try
                {
                    // While the grid is redrawing, the handler does nothing and the buttons keep
                    // their previous state.
                    if (!dgvRTL.Redrawing)
                    {
                        // All row and column buttons are disabled first. Each is re-enabled only
                        // by a flag found in the current row's or column's LocalData.
                        btnAddTaxYear.Enabled = false;
                        btnDeleteTaxYear.Enabled = false;
                        btnDeleteItem.Enabled = false;
                        btnReviewComment.Enabled = false;

                        btnAddItem.Enabled = false;
                        btnDeleteItem.Enabled = false;

                        DataGridViewCell ThisCell = dgvRTL.CurrentCell;
                        AddDelete AD = null;
                        // A row's LocalData may hold Annotation and AddDelete entries keyed by
                        // type name. A missing entry, or one of another type (the as-cast yields
                        // null), leaves the related buttons disabled.
                        if (dgvRTL.Rows[ThisCell.RowIndex].Tag is Row row)
                        {
                            Annotation A = null;
                            if(row.LocalData.ContainsKey(nameof(Annotation)))
                                A = row.LocalData[nameof(Annotation)] as Annotation;

                            // Review comments are enabled only for a populated annotation that has
                            // AddReviewComments set.
                            if (A != null && A.IsPopulated && A.AddReviewComments)
                                btnReviewComment.Enabled = true;

                            if (row.LocalData.ContainsKey(nameof(AddDelete)))
                            {
                                AD = row.LocalData[nameof(AddDelete)] as AddDelete;                                
                            }
                           
                            if (AD != null && AD.IsPopulated)
                            {
                                // Add and Delete are independent flags, so a row can allow either
                                // one, both, or neither.
                                if (AD.Add)
                                    btnAddItem.Enabled = true;
                                if (AD.Delete)
                                    btnDeleteItem.Enabled = true;
                            }
                        }

                        // Columns 0 and 1 never enable the tax-year buttons. From index 2 on, the
                        // column's AddDeleteColumn flags decide. For example, column 3 with Add
                        // true and Delete false enables only Add Tax Year.
                        if (ThisCell.ColumnIndex > 1)
                        {
                            // Column metadata is read from Grid.Columns at the same index as the
                            // current grid column.
                            Dictionary<string, object> LocalData = Grid.Columns[ThisCell.ColumnIndex].LocalData;
                            AddDeleteColumn ADC = null;
                            if (LocalData.ContainsKey(nameof(AddDeleteColumn)))
                                ADC = LocalData[nameof(AddDeleteColumn)] as AddDeleteColumn;

                            if (ADC != null && ADC.IsPopulated)
                            {
                                if (ADC.Add)
                                    btnAddTaxYear.Enabled = true;
                                if (ADC.Delete)
                                    btnDeleteTaxYear.Enabled = true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }
    }
}

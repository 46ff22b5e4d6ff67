/*
 * Handles the ITL control's toolbar buttons and grid context menu. Print and export clicks hand
 * off to print and export helpers. Accept confirms the closing balance and posts it to the server,
 * and the FC button switches foreign-currency display. Map, unmap and swap-sign act on the mapping
 * of the grid's current item cell. Each click handler runs between Tracer.TraceEnter and
 * TraceLeave and passes exceptions to Program.HandleError, so TraceLeave still runs after a
 * failure. Mapping changes follow one order: server call, then LoadLists, PopulateGrid(true) and a
 * refresh by Identity; map and unmap also send a RefreshData notice first.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraPrinting;
using DevExpress.XtraSplashScreen;
using SourceGrid;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.ITL;
using RenveFen.Data.Standard;
using RenveFen.Forms;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.Comparers;
using RenveFen.Helpers.GridView;
using RenveFen.Helpers.Menus;
using RenveFen.Helpers.Objects;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls.Base;
using S = RenveFen.Data.Standard;
using RenveFen.Data.Grid;
using RenveFen.Model;
using RenveFen.Data.Extensions;
using static RenveFen.PagingForm;
using RenveFen.Logic.Data;
using TPLD = RenveFen.Logic.Data;
using BraceSettings = RenveFen.Helpers.Objects.BraceSettings;
using Programs = RenveFen.Helpers.Programs;
using Utils = RenveFen.Helpers.Utils;
using static RenveFen.Data.CurrencyExtensions;
using static RenveFen.Data.CompanyExtensions;
using static RenveFen.Data.TaxPeriodExtensions;
using static RenveFen.Data.ITLExtensions;
using static RenveFen.Data.SelectHelper;
using static RenveFen.Utilities.StringBuilderMethods;
using static RenveFen.Utilities.ComparerMethods;
using static RenveFen.Helpers.Invokers;
using XH = RenveFen.Helpers.ExceptionHandlers.LogAndSwallowExceptionHandler;
using ThreadingTask = System.Threading.Tasks.Task;
using RenveFen.Helpers.Analyzers;

#pragma warning disable CA1416
#nullable enable

namespace RenveFen.UserControls.Calculations.Standard;


public partial class ITLControl : MappableControl
{
    /// <summary>
    /// Prints only the calculation now shown; the menu item below prints a chosen set instead.
    /// </summary>
    private void btnPrint_ButtonClick(object sender, EventArgs e)
    {
        Tracer.TraceEnter();
        try
        {
            PrintCurrentCalculation();
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
        Tracer.TraceLeave();
    }

    private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
    {
        Tracer.TraceEnter();
        try
        {
            PrintSelectedCalculations();
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
        Tracer.TraceLeave();
    }

    /// <summary>
    /// Exports only the current calculation; selectCalculationsToolStripMenuItem_Click exports a
    /// chosen set.
    /// </summary>
    private void btnExport_ButtonClick(object sender, EventArgs e)
    {
        Tracer.TraceEnter();
        try
        {
            ExportCurrentCalculation();
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
        Tracer.TraceLeave();
    }

    private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
    {
        Tracer.TraceEnter();
        try
        {
            ExportSelectedCalculations();
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
        Tracer.TraceLeave();
    }

    private void btnAccept_Click(object sender, EventArgs e)
    {
        Tracer.TraceEnter();
        try
        {
            // The closing balances are what the prompt shows as the ITL opening balance to
            // confirm.
            var finalBalance = ThisITL.ClosingBalance;
            var finalFCBalance = ThisITL.FCClosingBalance;

            // When local and foreign currency share an ID, the prompt shows one unlabelled amount.
            // Otherwise it shows two lines, each with its currency code, such as one line for the
            // local code with finalBalance and one for the foreign code with finalFCBalance.
            var sb = new StringBuilder().AppendIfElse(() => ThisLC.ID == ThisFC.ID, sb => sb.Append("ITL Opening Balance: {0:N}", finalBalance), sb => sb.Append("ITL Opening Balance: {0} {1:N}\r\nITL Opening Balance: {2} {3:N}",
                                                     ThisLC.Code, finalBalance,
                                                     ThisFC.Code, finalFCBalance))
                        .AppendLine()
                        .Append("Are you sure that this balance is correct?");
            
            // The default button is the third one (Cancel), so pressing Enter does not accept.
            // Only an explicit Yes posts the acceptance; No and Cancel both leave things
            // unchanged.
            if (DevExpress.XtraEditors.XtraMessageBox.Show(this, sb.ToString(), "Confirm ITL Opening Balance Total", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3) == DialogResult.Yes)
            {
                // The server reply is ignored; LockInfo goes with the request. If the call throws,
                // DoRefresh is skipped and the error is handled below.
                Utils.ServerPostCall<string>("ITL/AcceptITL", new Dictionary<string, object>()
                {
                    ["TaxPeriodID"] = CurrentTaxPeriodID,
                    ["LockInfo"] = LockInfo
                });

                // Reloads the control so the accepted state, and with it the context-menu rules,
                // take effect.
                DoRefresh();
            }
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
        Tracer.TraceLeave();
    }

    private void btnFC_Click(object sender, EventArgs e)
    {
        Tracer.TraceEnter();
        try
        {
            // The button's checked state is flipped by hand, and _showFC mirrors it before
            // DoRefresh redraws in the chosen currency.
            btnFC.Checked = !btnFC.Checked;
            _showFC = btnFC.Checked;
            DoRefresh();
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
        Tracer.TraceLeave();
    }

    private void btnShowMappings_Click(object sender, EventArgs e)
    {
        Tracer.TraceEnter();
        try
        {
            // The lister receives only mappings whose ItemType starts with "ITL", compared
            // ordinally, so mappings of other item types stay hidden.
            var f = new MappingLister()
            {
                CurrentCompanyID = CurrentCompanyID,
                CurrentCalulationType = "TP",
                CurrentCalculationID = CurrentTaxPeriodID,
                ThisWorksheetCells = ThisWorksheetCells,
                DGV = dgvITL,
                CurrentMappings = ThisWorksheetMappings
                                    .Where(m => m.ItemType.StartsWith("ITL", StringComparison.InvariantCulture))
                                    .ToList()
            };

            if (f.ShowDialog(this) == DialogResult.OK)
            {
                var ItemID = f.SelectedMapping.ItemID;

                // On OK the grid jumps to the cell of the item the chosen mapping belongs to.
                SelectCell(ItemID);
            }
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
        Tracer.TraceLeave();
    }

    private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
    {
        Tracer.TraceEnter();
        // Every item is reset each time the menu opens, so a state left over from a previous cell
        // does not carry over.
        _MapItem.Enabled = false;
        _UnmapItem.Enabled = false;
        _SwapSign.Enabled = false;
        _SetPercentage.Visible = false;
        // The audit log depends only on the cell having a tag, not on whether the ITL is editable
        // or accepted.
        _viewAuditLog.Enabled = dgvITL.CurrentCell?.Tag != null;

        // Map, unmap, swap-sign and percentage options are offered only when the control is
        // editable and the ITL has been accepted.
        if (Editable && ThisITL.IsAccepted)
        {
            var dgvCell = dgvITL.CurrentCell;
            var mTag = (CellTag?)dgvCell?.Tag;
            if (mTag is not null && mTag.CellType == CellType.Item)
            {
                // Rows whose calculation group code is "ITL_K" never get mapping options.
                if ((dgvITL.Rows[dgvCell!.RowIndex].Tag as Row).CalculationGroupCode != "ITL_K")
                {
                    // A null ItemID becomes 0. The lookup then searches the worksheet mappings for
                    // that item.
                    long ITLID = mTag.ItemID ?? 0;
                    var map = SelectDetail(ThisWorksheetMappings, "ITL", string.Empty, ITLID);

                    // Map and Unmap are mutually exclusive. For example, an unmapped item with ID
                    // 42 gets Map enabled, Unmap disabled and SwapSign hidden. A mapped item gets
                    // the reverse, with SwapSign and Set Percentage shown.
                    _MapItem.Enabled = !map.IsPopulated;
                    _UnmapItem.Enabled = map.IsPopulated;
                    _SwapSign.Visible = _UnmapItem.Enabled;

                    // SwapSign is clickable only for a real item ID. For ID 0 it can be visible
                    // but stays disabled.
                    if (ITLID != 0)
                    {
                        _SwapSign.Enabled = true;
                    }

                    _SetPercentage.Visible = _UnmapItem.Enabled;

                    // A read-only cell cannot be newly mapped, though an existing mapping can
                    // still be removed.
                    if (dgvCell.ReadOnly)
                    {
                        _MapItem.Enabled = false;
                    }
                }
            }
        }
        Tracer.TraceLeave();
    }

    private void MapItem_Click(object sender, EventArgs e)
    {
        Tracer.TraceEnter();
        try
        {
            var dgvCell = dgvITL.CurrentCell;
            // The cell is used without a null check. The menu only enables this item for a tagged
            // item cell.
            var tag = (CellTag?)dgvCell.Tag;

            if (tag is not null)
            {
                var row = dgvITL.Rows[dgvCell.RowIndex].Tag;

                // Falls back to 0 when the tag carries no item ID, matching the check in
                // ContextMenuStrip_Opening.
                var itemID = tag.ItemID ?? 0;

                // Builds the item type sent to the server for this ITL mapping.
                var itemType = CreateTag("ITL", string.Empty);

                // The selector is given the current mappings, and WorkbookCalcID ties it to the
                // workbook of ThisCalculation.
                var f = new MappingSelector()
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentCalculationType = "TP",
                    CurrentCalculationID = CurrentTaxPeriodID,
                    CurrentMappings = ThisWorksheetMappings,
                    WorkbookCalcID = ThisCalculation.ID
                };

                if (f.ShowDialog(this) == DialogResult.OK)
                {
                    var mapping = f.SelectedCell;

                    // The selected cell's ID is sent as "Row", together with the item type and ID,
                    // to create the mapping.
                    Utils.ServerPostCall<string>("ITL/AddMapping", new Dictionary<string, object>()
                    {
                        ["TaxPeriodID"] = CurrentTaxPeriodID,
                        ["ItemType"] = itemType,
                        ["ItemID"] = itemID,
                        ["Row"] = mapping.ID,
                        ["LockInfo"] = LockInfo
                    });

                    // The refresh notice carries the "UPDATE-MAPPINGS" flag plus calculation type
                    // and ID, and goes out through Program.DoRefresh.
                    var RD = new RefreshData("ITLEditor-MapItem")
                    {
                        "UPDATE-MAPPINGS",
                        {"CalculationType", CalculationType },
                        {"CalculationID", CalculationID.ToString() }
                    };

                    Program.DoRefresh(RD);

                    // Lists must be reloaded before PopulateGrid rebuilds the grid, so the grid
                    // reflects the new mapping.
                    LoadLists();
                    PopulateGrid(true);
                    Program.DoRefresh(Identity);
                }
            }
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
        Tracer.TraceLeave();
    }

    private void UnmapItem_Click(object sender, EventArgs e)
    {
        Tracer.TraceEnter();
        try
        {
            var dgvCell = dgvITL.CurrentCell;
            var tag = (CellTag?)dgvCell.Tag;

            if (tag is not null)
            {
                var row = dgvITL.Rows[dgvCell.RowIndex].Tag;

                long ITLID = tag.ItemID ?? 0;

                // Looks the mapping up again from the current worksheet mappings instead of
                // relying on the state seen when the menu opened.
                var map = SelectDetail(ThisWorksheetMappings, "ITL", string.Empty, ITLID);

                // Deletion goes through the Workbook endpoint by mapping ID, unlike mapping
                // creation, which uses the ITL endpoint.
                Utils.ServerPostCall<string>("Workbook/DeleteMapping", new Dictionary<string, object>()
                {
                    ["MappingID"] = map.ID,
                    ["LockInfo"] = LockInfo
                });

                var RD = new RefreshData("ITLEditor-UnmapItem")
                {
                    "UPDATE-MAPPINGS",
                    {"CalculationType", CalculationType },
                    {"CalculationID", CalculationID.ToString() }
                };

                Program.DoRefresh(RD);

                LoadLists();
                PopulateGrid(true);
                Program.DoRefresh(Identity);
            }
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
        Tracer.TraceLeave();
    }

    private void SwapSign_Click(object sender, EventArgs e)
    {
        Tracer.TraceEnter();
        try
        {
            var dgvCell = dgvITL.CurrentCell;
            var tag = (CellTag?)dgvCell.Tag;

            if (tag is not null)
            {
                var row = dgvITL.Rows[dgvCell.RowIndex].Tag;

                long ITLID = tag.ItemID ?? 0;

                var map = SelectDetail(ThisWorksheetMappings, "ITL", string.Empty, ITLID);

                // Swapping the sign sends no RefreshData notice, unlike map and unmap. It only
                // reloads lists, rebuilds the grid and refreshes by Identity.
                Utils.ServerPostCall<string>("Workbook/SwapMappingSign", new Dictionary<string, object>()
                {
                    ["MappingID"] = map.ID,
                    ["LockInfo"] = LockInfo
                });

                LoadLists();
                PopulateGrid(true);
                Program.DoRefresh(Identity);
            }
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
        Tracer.TraceLeave();
    }
}

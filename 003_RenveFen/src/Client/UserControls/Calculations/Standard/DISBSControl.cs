/*
 * A WinForms control that shows the DISBS calculation for one company and tax period in an
 * editable grid, under a lock at company level. OnLoad copies the lock, company and period values
 * into LockInfo, reloads data through DoRefresh, and builds an identity dictionary of group,
 * company, period and window. It then adds mapping and audit-log items to the grid's context menu
 * and registers the grid for comments. DoRefresh sets _loading while it reloads lists, repopulates
 * the grid and runs the base refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.DTO;
using RenveFen.Data.Extensions;
using RenveFen.Framework;
using RenveFen.Logic.Reporting;
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Client.UserControls.Calculations.Standard;

public partial class DISBSControl : MappableControl
{
    /// <summary>
    /// True only while DoRefresh reloads the lists and the grid.
    /// </summary>
    private bool _loading;
    private Guid _currentLockID;

    /// <summary>
    /// Copied into LockInfo.LockID in OnLoad, so callers must set it before the control loads.
    /// </summary>
    public Guid CurrentLockID {
        [Trace("traceLevel", "3")]
        get { return _currentLockID; }
        [Trace("traceLevel", "3")]
        set { _currentLockID = value; }
    }

    private int _currentCompanyID;

    /// <summary>
    /// Used in OnLoad as LockInfo.ItemID and as the "CompanyID" identity entry, so it must be set
    /// before loading.
    /// </summary>
    public int CurrentCompanyID {
        [Trace("traceLevel", "3")]
        get { return _currentCompanyID; }
        [Trace("traceLevel", "3")]
        set { _currentCompanyID = value; }
    }

    private int _currentTaxPeriodID;

    /// <summary>
    /// In this code it is read only to fill the "TaxPeriodID" identity entry in OnLoad.
    /// </summary>
    public int CurrentTaxPeriodID {
        [Trace("traceLevel", "3")]
        get { return _currentTaxPeriodID; }
        [Trace("traceLevel", "3")]
        set { _currentTaxPeriodID = value; }
    }

    /// <summary>
    /// Fixed to DISBS; its string form is passed to CommentsController.RegisterGrid as the
    /// calculation name.
    /// </summary>
    protected override CalculationSelection CurrentCalculationType {
        [Trace("traceLevel", "3")]
        get { return CalculationSelection.DISBS; }
    }

    private DISBSCalcOptions ThisCalcOptions;
    private Currency ThisLC;
    private Currency ThisFC;
    private List<MultiViewItem> Views;
    private List<ViewGroupMapping> ViewGroupMappings;
    private bool Editable;
    private bool _split = false;
    private CurrencyType _curType;
    private DISBSType _disbsType;
    private int? _reportingCurrencyID = null;
    private ToolStripMenuItem _MapItem;
    private ToolStripMenuItem _UnmapItem;
    private ToolStripMenuItem _SwapSign;
    private ToolStripMenuItem _SetPercentage;
    private ToolStripMenuItem _viewAuditLog;
    private Color _SavedButtonBGColour;

    private IContainer components;
    private ToolStrip tsMain;
    private ToolStripDropDownButton btnGo;
    private ToolStripMenuItem ctcToolStripMenuItem;
    private ToolStripMenuItem dtcToolStripMenuItem;
    private ToolStripMenuItem itlToolStripMenuItem;
    private ToolStripMenuItem reconToolStripMenuItem;
    private ToolStripMenuItem glReconToolStripMenuItem;
    private ToolStripMenuItem disclosureToolStripMenuItem;
    private ToolStripMenuItem deferredTaxToolStripMenuItem;
    private ToolStripMenuItem groupToolStripMenuItem;
    private ToolStripMenuItem groupISToolStripMenuItem;
    private ToolStripMenuItem groupDTToolStripMenuItem;
    private ToolStripMenuItem groupCTLToolStripMenuItem;
    private ToolStripMenuItem journalToolStripMenuItem;
    private ToolStripMenuItem workbookToolStripMenuItem;
    private ToolStripSeparator tssGo;
    private ToolStripButton btnAddNew;
    private ToolStripButton btnDelete;
    private ToolStripButton btnUp;
    private ToolStripButton btnDown;
    private ToolStripSplitButton btnPrint;
    private ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
    private ToolStripSplitButton btnExport;
    private ToolStripMenuItem selectCalculationsToolStripMenuItem;
    private ToolStripSeparator tssReview;
    private ToolStripButton btnReviewComment;
    private ToolStripSeparator tssMapping;
    private ToolStripSeparator tssSplit;
    private ToolStripDropDownButton btnSplit;
    private ToolStripMenuItem showSplitToolStripMenuItem;
    private ToolStripMenuItem editSplitItemsToolStripMenuItem;
    private ToolStripSeparator tssFC;
    private ToolStripDropDownButton btnCurrency;
    private ToolStripMenuItem functionalCurrencyToolStripMenuItem;
    private ToolStripMenuItem reportingCurrencyToolStripMenuItem;
    private ToolStripSeparator toolStripMenuItem1;
    private ToolStripMenuItem changeReportingCurrencyToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripMenuItem asPercentageToolStripMenuItem;
    private OneClickEditSpanningDataGridView dgvDISBS;
    private ToolStripMenuItem royaltiesToolStripMenuItem;
    private ToolStripMenuItem rtcToolStripMenuItem;
    private ToolStripMenuItem rtlToolStripMenuItem;
    private ToolStripMenuItem trialBalanceToolStripMenuItem;
    private ToolStripComboBox tscbViews;
    private ToolStripButton tsbManageViews;
    private ToolStripDropDownButton btnMapping;
    private ToolStripMenuItem currentYearMappingsToolStripMenuItem;
    private ToolStripMenuItem previousYearMappingsToolStripMenuItem;

    /// <summary>
    /// Reads btnMapping's colour after InitializeComponent, so _SavedButtonBGColour holds the
    /// designer's colour.
    /// </summary>
    public DISBSControl()
    {
        InitializeComponent();
        CalculationType = "TP";
        _SavedButtonBGColour = btnMapping.BackColor;

        BindToDataGridView(dgvDISBS);
    }

    [Trace("traceLevel", "2")]
    private void CreateMappingMenu()
    {
        _MapItem = new ToolStripMenuItem();
        _MapItem.Text = "Map Workbook Cell...";
        _MapItem.Click += MapItem_Click;
        _UnmapItem = new ToolStripMenuItem();
        _UnmapItem.Text = "Un-map Workbook Cell...";
        _UnmapItem.Click += UnmapItem_Click;
        _SwapSign = new ToolStripMenuItem();
        _SwapSign.Text = "Swap Sign";
        _SwapSign.Click += SwapSign_Click;
        _SetPercentage = new ToolStripMenuItem();
        _SetPercentage.Text = "Set Mapping Percentage...";
        _SetPercentage.Click += SetPercentage_Click;
        _viewAuditLog = new ToolStripMenuItem();
        _viewAuditLog.Text = "View item audit log...";
        _viewAuditLog.Click += _viewAuditLog_Click;

        dgvDISBS.ContextMenuStrip.Items.Insert(0, _SetPercentage);
        dgvDISBS.ContextMenuStrip.Items.Insert(0, _SwapSign);
        dgvDISBS.ContextMenuStrip.Items.Insert(0, _UnmapItem);
        dgvDISBS.ContextMenuStrip.Items.Insert(0, _MapItem);

        dgvDISBS.ContextMenuStrip.Items.Add(_viewAuditLog);

        dgvDISBS.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
    }

    [Trace("traceLevel", "2")]
    private void _viewAuditLog_Click(object sender, EventArgs e)
    {
        // Limits the audit search to the "DISBSCItem" entity, filtered by the item ID from the
        // CellTag on the grid's current cell.
        var params1 = new AuditLogSearchParameters(null, null, new List<string>() { "DISBSCItem" }, null, new Dictionary<string, object>() { { "DISBSCItemId", (dgvDISBS.CurrentCell.Tag as CellTag).ItemID } });

        var dlg = new AuditViewer(params1);
        // Shown modally with this control as owner.
        dlg.ShowDialog(this);
    }

    /// <summary>
    /// Taken from ThisCalcOptions, so it reflects whatever options were loaded last.
    /// </summary>
    public override string Title
    {
        [Trace("traceLevel", "3")]
        get { return ThisCalcOptions.Title; }
    }

    [Trace("traceLevel", "2")]
    protected override void OnLoad(EventArgs e)
    {
        // Any exception during loading goes to Program.HandleError at medium severity instead of
        // leaving OnLoad.
        try
        {
            base.OnLoad(e);

            // The lock covers the whole company: the calculation type is "Company" and the item is
            // the company ID, not the tax period.
            LockInfo.LockID = CurrentLockID;
            LockInfo.CalculationType = "Company";
            LockInfo.ItemID = CurrentCompanyID;
            LockInfo.Screen = "DISBS";
            DoRefresh();

            string group = string.Empty;
            // Builds a comma-joined list of the company's group IDs. For groups 4 and 9 the result
            // is "4,9".
            var gList = ThisCompanyGroups.Select(g => g.ID.ToString());
            // Aggregate without a seed throws on an empty sequence. With no groups, this check
            // skips it and the entry stays an empty string.
            if (gList.Any())
            {
                group = gList.Aggregate((a, b) => a + "," + b);
            }
            _identity = new Dictionary<string, string>
            {
                { "GroupID", @group},
                { "CompanyID", CurrentCompanyID.ToString() },
                { "TaxPeriodID", CurrentTaxPeriodID.ToString() },
                { "Window", "DISBS" }
            };
            // Runs after DoRefresh, so the menu is built on the grid as it stands once data has
            // loaded.
            CreateMappingMenu();
            // Registered after the refresh, so it receives the ThisCalcOptions that DoRefresh just
            // loaded.
            CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvDISBS, CurrentCalculationType.ToString(), "Template", Grid, this);
        }
        catch (Exception exception)
        {
            Program.HandleError(exception, Program.Severity.Medium, null);
        }
    }

    [Trace("traceLevel", "1")]
    public override void DoRefresh()
    {
        _loading = true;
        LoadLists();
        PopulateGrid(true);

        base.DoRefresh();

        _loading = false;
    }
}

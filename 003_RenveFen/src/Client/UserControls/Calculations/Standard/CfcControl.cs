/*
 * Hosts a calculation screen with two editable grids, dgvCTC and dgcHTE, that are wired up
 * identically. The constructor binds both grids once the designer has built them. OnLoad then runs
 * in a fixed order: it sets the lock scope, calls DoRefresh, adds mapping and audit-log context
 * menus, registers both grids for comments, and builds the _identity dictionary. The comment
 * registration, the identity and the audit log all key on the state DoRefresh leaves behind. That
 * state is _thisTrYear, choosing between the tax-year and tax-period variants, plus the options
 * and the current cell tags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using System.Timers;
using RenveFen.Client.Forms;
using RenveFen.Client.Forms.Dialogs;
using System.Web;
using RenveFen.Data.CalcOptions;
using DevExpress.XtraPrinting;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPrintingLinks;
using DevExpress.Office.Utils;
using RenveFen.Data.CalcOptions;
using RenveFen.Utilities.Extensions;
using RenveFen.Client.Helpers.Comments;
using DevExpress.XtraGrid.Views.Layout;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
public partial class CfcControl : RenveFen.Client.UserControls.Base.CalculationWindowMappableControl
{
#region Constructor

  /// <summary>
  /// InitializeComponent has to run first, because splitterItem4, dgvCTC and dgcHTE are
  /// designer-created fields and are null until it runs.
  /// </summary>
  public CfcControl()
  {
    InitializeComponent();

    _splitterItem = splitterItem4;

    CalculationType = "TP";

    BindToDataGridView(dgvCTC);

    BindToDataGridView(dgcHTE);

  }

#endregion Constructor

/// <summary>
/// OnLoad reads this for LockInfo.ItemID and the CompanyID identity entry, so assign it before the
/// control loads; if it is never set it stays 0.
/// </summary>
public int CurrentCompanyId { get; set; }
public int CurrentCalcHeaderId { get; set; }
/// <summary>
/// The base-class header ID is forwarded to CurrentCalcHeaderId, so it tracks whatever the host
/// assigns there.
/// </summary>
public override int CurrentCalculationHeaderId { get { return CurrentCalcHeaderId; } }
/// <summary>
/// This is paired with dgcHTE when registering comments, just as Grid is paired with dgvCTC.
/// </summary>
protected RenveFen.Data.Grid.Grid GridRight { get; set; }

/// <summary>
/// The options are cast to BaseCalcOptions, so reading Title before _thisCtcCalcOptions is set
/// throws a NullReferenceException.
/// </summary>
public override string Title { get { return ((BaseCalcOptions)_thisCtcCalcOptions).Title; } }

/// <summary>
/// Its ToString() supplies the calculation type name that OnLoad passes to
/// CommentsController.RegisterGrid.
/// </summary>
protected override CalculationSelection CurrentCalculationType { get { return CalculationSelection.Cfc; } }

private bool _editable;
private ControlledForeignCompanyCalculation _thisCfcCalc;
private ControlledForeignCompany _thisCfc;
private CfcCalcOptions _thisCtcCalcOptions;
private TRYear _thisTrYear;
private Currency _thisFc;
private List<CompanyIncomeCategory> _thisICs;
private Currency _thisLc;
private DevExpress.XtraLayout.SplitterItem _splitterItem;
private System.Windows.Forms.ToolStripMenuItem _viewAuditLog;
private bool _loading;

private System.ComponentModel.IContainer components;
private System.Windows.Forms.ToolStrip tsMain;
private System.Windows.Forms.ToolStripButton btnAddNew;
private System.Windows.Forms.ToolStripButton btnDelete;
private System.Windows.Forms.ToolStripButton btnUp;
private System.Windows.Forms.ToolStripButton btnDown;
private System.Windows.Forms.ToolStripButton btnAddComment;
private System.Windows.Forms.ToolStripButton btnAttachFile;
private System.Windows.Forms.ToolStripButton btnCalculationDocuments;
private System.Windows.Forms.ToolStripSplitButton btnPrint;
private System.Windows.Forms.ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
private System.Windows.Forms.ToolStripSplitButton btnExport;
private System.Windows.Forms.ToolStripMenuItem selectCalculationsToolStripMenuItem;
private System.Windows.Forms.ToolStripSeparator tssReview;
private System.Windows.Forms.ToolStripSplitButton btnReviewComments;
private System.Windows.Forms.ToolStripMenuItem reviewCommentShowAllToolStripMenuItem;
private System.Windows.Forms.ToolStripSeparator tssState;
private System.Windows.Forms.ToolStripLabel tslState;
private System.Windows.Forms.ToolStripTextBox txtState;
private RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView dgvCTC;
private System.Windows.Forms.SaveFileDialog sfdExport;
private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
private RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView dgcHTE;
private DevExpress.XtraEditors.CheckEdit ceFBEExemption1;
private DevExpress.XtraLayout.LayoutControl layoutControl2;
private DevExpress.XtraLayout.LayoutControlGroup lcgRoot;
private DevExpress.XtraLayout.SplitterItem splitterItem3;
private DevExpress.XtraLayout.SplitterItem splitterItem4;
private DevExpress.XtraLayout.LayoutControlGroup lcgHTECalc;
private DevExpress.XtraLayout.LayoutControlItem lciHTECalc;
private DevExpress.XtraLayout.LayoutControlGroup lcgCFCCalc;
private DevExpress.XtraLayout.LayoutControlGroup lcgLeftSide;
private DevExpress.XtraLayout.LayoutControlGroup lcgFBEExemptions;
private DevExpress.XtraLayout.LayoutControlItem lciFBEExemption1;
private DevExpress.XtraEditors.SimpleButton sbResetLayout;
private DevExpress.XtraLayout.LayoutControlItem lciResetLayout;
private System.Windows.Forms.Label lblExplanation;
private System.Windows.Forms.Label lblHTEResult;
private System.Windows.Forms.Label lblCFCResult;
private System.Windows.Forms.Label label1;
private DevExpress.XtraLayout.LayoutControlItem lciInstructions;
private DevExpress.XtraEditors.CheckEdit ceFBEExemption3;
private DevExpress.XtraEditors.CheckEdit ceFBEExemption2;
private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
private DevExpress.XtraLayout.LayoutControlItem lciFBEExemption3;
private DevExpress.XtraLayout.LayoutControlItem lciCFCCalc;
private DevExpress.XtraLayout.LayoutControlGroup lcgResults;
private DevExpress.XtraLayout.LayoutControlItem lciCFCResults;
private DevExpress.XtraLayout.LayoutControlItem lciHTEResult;
private DevExpress.XtraLayout.LayoutControlItem lciResultExplanation;
private System.Windows.Forms.Label lblFBEExemption3;
private System.Windows.Forms.Label lblFBEExemption2;
private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
private DevExpress.XtraEditors.CheckButton cbHteCalc;
private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
private System.Windows.Forms.ToolStripButton tsiUseForeignCompanyValues;
private System.Windows.Forms.ToolStripButton tsbBackToCtc;

/// <summary>
/// These are the names given to the inserted menu items, so the items can be found by key in the
/// strip's Items collection.
/// </summary>
private string _mapItemKey = "Map";
private string _unmapItemKey = "Unmap";
private string _swapItemKey = "Swap";
private string _percentageItemKey = "Percentage";
private string _separatorItemKey = "Separator";

/// <summary>
/// This assumes grid.ContextMenuStrip is already non-null. _viewAuditLog is replaced on every call,
/// so after OnLoad's two calls it holds the dgcHTE item. Calling this twice on the same grid would
/// insert the items and attach the Opening handler twice.
/// </summary>
private void CreateMappingMenu(DataGridView grid)
{
  var mapMenu = new System.Windows.Forms.ToolStripMenuItem("Map Workbook Cell...", null, new EventHandler(MapItem_Click))
  {
    Name = _mapItemKey
  };

  var unmapMenu = new System.Windows.Forms.ToolStripMenuItem("Un-map Workbook Cell...", null, new EventHandler(UnmapItem_Click))
  {
    Name = _unmapItemKey
  };

  var swapSignMenu = new System.Windows.Forms.ToolStripMenuItem("Swap Sign", null, new EventHandler(SwapSign_Click))
  {
    Name = _swapItemKey
  };

  var percentageMenu = new System.Windows.Forms.ToolStripMenuItem("Set Mapping Percentage...", null, new EventHandler(SetPercentage_Click))
  {
    Name = _percentageItemKey
  };

  _viewAuditLog = new System.Windows.Forms.ToolStripMenuItem("View item audit log...");
  _viewAuditLog.Click += new EventHandler(_viewAuditLog_Click);

  var separator = new System.Windows.Forms.ToolStripSeparator()
  {
    Name = _separatorItemKey
  };

  // Each Insert(0) pushes earlier items down, so inserting in reverse produces Map, Un-map, Swap
  // Sign, Set Mapping Percentage, then the separator above the grid's existing items.
  grid.ContextMenuStrip.Items.Insert(0, separator);
  grid.ContextMenuStrip.Items.Insert(0, percentageMenu);
  grid.ContextMenuStrip.Items.Insert(0, swapSignMenu);
  grid.ContextMenuStrip.Items.Insert(0, unmapMenu);
  grid.ContextMenuStrip.Items.Insert(0, mapMenu);
  // The audit log item is appended, so it comes after all of the grid's existing items.
  grid.ContextMenuStrip.Items.Add(_viewAuditLog);

  grid.ContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(ContextMenuStrip_Opening);
}

/// <summary>
/// If the sender's owner chain does not lead back to a DataGridView, the lookup falls back to
/// dgvCTC.
/// </summary>
private void _viewAuditLog_Click(object sender, EventArgs e)
{
  // The item ID comes from the current cell of the grid the menu was opened on. Nothing is shown
  // if there is no current cell or its Tag is not a CellTag.
  var grid = ((sender as ToolStripItem)?.Owner as ContextMenuStrip)?.SourceControl as DataGridView ?? dgvCTC;
  if (!(grid.CurrentCell?.Tag is CellTag tag))
    return;
  // The search is limited to the "CfcItem" entity and filtered on CfcItemId equal to the cell's
  // ItemID. The viewer opens modally, owned by this control.
  new AuditViewer(new RenveFen.Data.DTO.AuditLogSearchParameters(null, null, new List<string>() { "CfcItem" }, null,
      new Dictionary<string, object>() { { "CfcItemId" , tag.ItemID }}))
    .ShowDialog(this);
}

/// <summary>
/// Everything runs inside one try block, so an exception at any step skips the remaining steps and
/// goes to HandleError with Medium severity.
/// </summary>
protected override void OnLoad(EventArgs e)
{
  try
  {
    // The base class's load handling runs before any of this control's own setup.
    base.OnLoad(e);

    // The lock is scoped to the company, keyed by CurrentCompanyId, on the "CFC" screen.
    LockInfo.CalculationType = "Company";
    LockInfo.ItemID = CurrentCompanyId;
    LockInfo.Screen = "CFC";

    // This runs before the menus, the registration and the identity, because those steps read
    // _thisTrYear and _thisCtcCalcOptions.
    DoRefresh();

    CreateMappingMenu(dgvCTC);
    CreateMappingMenu(dgcHTE);

    // The comment scope ID is CalculationID when there is no tax-return year, otherwise the year's
    // ID. The same ID and options are used for both grids.
    CommentsController.RegisterGrid(_thisTrYear == null ? CalculationID : _thisTrYear.ID,
      _thisCtcCalcOptions, dgvCTC, CurrentCalculationType.ToString(), "Template", Grid, this);
    CommentsController.RegisterGrid(_thisTrYear == null ? CalculationID : _thisTrYear.ID,
      _thisCtcCalcOptions, dgcHTE, CurrentCalculationType.ToString(), "Template", GridRight, this);

    var groups = string.Empty;
    // For example, groups with IDs 3 and 7 produce "3,7". The count check matters because
    // Aggregate with no seed throws on an empty sequence, which leaves groups as an empty string.
    var result = ThisCompanyGroups.Select(g => g.ID.ToString()).ToList();

    if (result.Count > 0)
    {
      groups = result.Aggregate((a, b) => a + "," + b);
    }

    // Window is "CFC" for the tax-period variant and "TRCFC" when a tax-return year is loaded.
    _identity = new Dictionary<string, string>()
    {
      { "GroupID", groups },
      { "CompanyID", CurrentCompanyId.ToString() },
      { "Window", _thisTrYear == null ? "CFC" : "TRCFC" }
    };

    // Exactly one of TaxPeriodID or TRYearID is added, and in the first case ThisTaxPeriod must be
    // non-null.
    if (_thisTrYear == null)
    {
      _identity.Add("TaxPeriodID", ThisTaxPeriod.ID.ToString());
    }
    else
    {
      _identity.Add("TRYearID", _thisTrYear.ID.ToString());
    }

    // Best-fitting runs last, after the refresh has filled the layout's contents.
    layoutControl2.BestFit();
  }
  catch (Exception exc)
  {
    Program.HandleError(exc, Program.Severity.Medium, null);
  }
}

/// <summary>
/// A single logger is shared across all instances and tagged with this control's type.
/// </summary>
private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = new RenveFen.Tracer.Serilog.Adapters.LoggerAdapter(typeof(RenveFen.Client.UserControls.Calculations.Standard.CfcControl));
}
}

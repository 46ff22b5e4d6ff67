/*
 * Shows a combined grid of companies and tax-return years for one group and lets the user change
 * how that group is sorted, ordered and presented. The host sets CurrentGroupID, CurrentTRYearID
 * and the start and end dates before the control loads, because OnLoad uses them straight away.
 * Loading posts the group and year to the server and parses the XML reply into LocalData. The
 * parse overrides store their results under fixed keys, and LoadLists copies those entries into
 * private fields before the toolbar is set up and the grid is drawn. Each sort, order or currency
 * action posts its change to the server and then reloads everything through DoRefresh, so the
 * screen always shows the server's stored state rather than the click.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Utilities.Xml;
using RenveFen.Client.Forms.Dialogs.Managers;
using RenveFen.Client.Forms.Dialogs.Calculations.Group;
using static RenveFen.Client.Helpers.Utils;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Extensions;
using System.Linq;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;

namespace RenveFen.Client.UserControls.Calculations.TaxReturn
{
  public partial class CombCTCControl : ExportableControl
  {
    /// <summary>
    /// One logger shared by every instance; each member wraps its body in a trace scope, using
    /// level modifier 3 for property accessors and 1 or 2 for methods.
    /// </summary>
    private static LoggerAdapter CombCTCControlTracer = LogManagerAdapter.GetLogger(typeof(CombCTCControl));

    private Guid _currentLockID;
    public Guid CurrentLockID
    {
      get
      {
        using (CombCTCControlTracer.Trace(levelModifier: 3))
        {
          return _currentLockID;
        }
      }
      set
      {
        using (CombCTCControlTracer.Trace(levelModifier: 3, args: value))
        {
          _currentLockID = value;
        }
      }
    }

    /// <summary>
    /// Group whose companies are shown; it must be set before OnLoad, since LoadLists posts it and
    /// the identity and CanBringToFront both compare against its string form.
    /// </summary>
    private int _currentGroupID;
    public int CurrentGroupID
    {
      get
      {
        using (CombCTCControlTracer.Trace(levelModifier: 3))
        {
          return _currentGroupID;
        }
      }
      set
      {
        using (CombCTCControlTracer.Trace(levelModifier: 3, args: value))
        {
          _currentGroupID = value;
        }
      }
    }

    /// <summary>
    /// Tax-return year sent with the load request, stored in the window identity and used as the
    /// print/export option value.
    /// </summary>
    private int _currentTRYearID;
    public int CurrentTRYearID
    {
      get
      {
        using (CombCTCControlTracer.Trace(levelModifier: 3))
        {
          return _currentTRYearID;
        }
      }
      set
      {
        using (CombCTCControlTracer.Trace(levelModifier: 3, args: value))
        {
          _currentTRYearID = value;
        }
      }
    }
    
    /// <summary>
    /// Period start, passed to print, export and the missing-exchange-rates check.
    /// </summary>
    private DateTime _currentStartDate;
    public DateTime CurrentStartDate
    {
      get
      {
        using (CombCTCControlTracer.Trace(levelModifier: 3))
        {
          return _currentStartDate;
        }
      }
      set
      {
        using (CombCTCControlTracer.Trace(levelModifier: 3, args: value))
        {
          _currentStartDate = value;
        }
      }
    }
    
    /// <summary>
    /// Period end, used like the start date; CanBringToFront also compares it in round-trip "O"
    /// format, so a caller's date must match to the tick.
    /// </summary>
    private DateTime _currentEndDate;
    public DateTime CurrentEndDate
    {
      get
      {
        using (CombCTCControlTracer.Trace(levelModifier: 3))
        {
          return _currentEndDate;
        }
      }
      set
      {
        using (CombCTCControlTracer.Trace(levelModifier: 3, args: value))
        {
          _currentEndDate = value;
        }
      }
    }
    
    /// <summary>
    /// Fixed value that does not depend on any loaded data.
    /// </summary>
    protected override CalculationSelection CurrentCalculationType
    {
      get
      {
        using (CombCTCControlTracer.Trace(levelModifier: 3))
        {
          return CalculationSelection.ERCTCCalc;
        }
      }
    }

    /// <summary>
    /// The grid exists only after InitializeComponent has run, so binding it must come second.
    /// </summary>
    public CombCTCControl()
    {
      InitializeComponent();
      BindToDataGridView(dgvGTRCTC);
    }

    /// <summary>
    /// Comes from the loaded calc options, so it is null-dereferenced if read before LoadLists has
    /// run.
    /// </summary>
    public override string Title
    {
      get
      {
        using (CombCTCControlTracer.Trace(levelModifier: 3))
        {
          return ThisCalcOptions.Title;
        }
      }
    }

    protected override void OnLoad(EventArgs e)
    {
      using (CombCTCControlTracer.Trace(levelModifier: 2, args: e))
      {
        try
        {
          base.OnLoad(e);

          // Runs before the identity is assigned, so if loading throws, HandleError is called and
          // _identity is never set.
          DoRefresh();

          // Identity values are all strings: group id, year id and a fixed window name.
          _identity = new Dictionary<string, string>
          {
            { "GroupID", CurrentGroupID.ToString() },
            { "TRYearID", CurrentTRYearID.ToString() },
            { "Window", "CombinedTRCTC" }
          };
        }
        catch (Exception ex)
        {
          Program.HandleError(ex);
        }
      }
    }
    
    /// <summary>
    /// LoadLists must run first, because the grid and toolbar rely on the fields it fills; the base
    /// refresh comes last.
    /// </summary>
    public override void DoRefresh()
    {
      using (CombCTCControlTracer.Trace(levelModifier: 1))
      {
        LoadLists();
        PopulateGrid(true);

        base.DoRefresh();
      }
    }

    public override bool CanBringToFront(Dictionary<string, string> matchList)
    {
      using (CombCTCControlTracer.Trace(levelModifier: 1, args: matchList))
      {
        // A base match wins outright; the rule below is tried only when the base declines. For
        // example, with CurrentGroupID 12, {RequestedWindowType: "CombinedTRCTC", GroupID: "12"}
        // matches, but adding a TaxPeriodEndDate that differs from CurrentEndDate.ToString("O")
        // rejects it.
        bool rc = base.CanBringToFront(matchList);

        try
        {
          // Matching another window's request is done on window type and group, and on the tax
          // period end date when the request names one (the opener sends it in round-trip format).
          if (!rc &&
              matchList != null &&
              matchList.ContainsKey("RequestedWindowType") &&
              matchList["RequestedWindowType"] == "CombinedTRCTC" &&
              matchList.ContainsKey("GroupID") &&
              matchList["GroupID"] == CurrentGroupID.ToString() &&
              (!matchList.ContainsKey("TaxPeriodEndDate") || matchList["TaxPeriodEndDate"] == CurrentEndDate.ToString("O")))
          {
            rc = true;
          }
        }
        catch (Exception ex)
        {
          Program.HandleError(ex);
        }

        return rc;
      }
    }

    /// <summary>
    /// A null Objects dictionary leaves the window untouched. A Window entry other than "TCTC"
    /// makes the method return early. Otherwise it refreshes unless a SELECTED-CALCID-CHANGED key
    /// is present.
    /// </summary>
    protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
    {
      using (CombCTCControlTracer.Trace(levelModifier: 2, args: new { sender, e }))
      {
        try
        {
          base.RefreshForm(sender, e);

          bool requestDoRefresh = false;

          if (e.Objects != null)
          {
            if (e.Objects.ContainsKey("Window"))
            {
              if (e.Objects["Window"] != "TCTC")
              {
                return;
              }
            }

            if (!e.Objects.ContainsKey("SELECTED-CALCID-CHANGED"))
            {
              requestDoRefresh = true;
            }
          }

          if (requestDoRefresh)
          {
            // The exchange-rate dialog may appear here; if the user cancels it, this window is
            // closed by ScreenId and no reload happens.
            if (!CanShow(this))
            {
              Program.MainTCForm.CloseWindowByID(ScreenId);
              return;
            }

            DoRefresh();
          }
        }
        catch (Exception ex)
        {
          Program.HandleError(ex);
        }
      }
    }

    /// <summary>
    /// The keys added here must match the ones LoadLists reads and casts, so renaming one breaks
    /// loading. When data is null, only the base entries are returned.
    /// </summary>
    protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
    {
      using (CombCTCControlTracer.Trace(levelModifier: 2, args: data))
      {
        Dictionary<string, object> rc = base.ProcessUpdateLocalData(data);

        if (data != null)
        {
          rc["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<GeneralCalcOptions>(data);
          rc["StartDate"] = XmlHelpers.ParseAndCreateFromXML<StartDate>(data, "dl");
          rc["EndDate"] = XmlHelpers.ParseAndCreateFromXML<EndDate>(data, "dl");
          rc["Group"] = XmlHelpers.ParseAndCreateFromXML<Group>(data);
          rc["ReportingCurrency"] = XmlHelpers.ParseAndCreateFromXML<ReportingCurrency>(data);
          rc["TRYear"] = XmlHelpers.ParseAndCreateFromXML<TRYear>(data);
          rc["Companies"] = XmlHelpers.ParseAndCreateListFromXML<Company>(data, "col");
          rc["TRYears"] = XmlHelpers.ParseAndCreateListFromXML<TRYear>(data, "tryl");
        }

        return rc;
      }
    }

    /// <summary>
    /// Each grid column carries its own company and year, which the double-click handler reads back
    /// to open that company's view.
    /// </summary>
    protected override Dictionary<string, object> ProcessColumnLocalData(int colIndex, XPathNavigator data)
    {
      using (CombCTCControlTracer.Trace(levelModifier: 2, args: new { colIndex, data }))
      {
        Dictionary<string, object> rc = base.ProcessColumnLocalData(colIndex, data);

        if (data != null)
        {
          rc["Company"] = XmlHelpers.ParseAndCreateFromXML<Company>(data);
          rc["TRYear"] = XmlHelpers.ParseAndCreateFromXML<TRYear>(data);
        }

        return rc;
      }
    }

    /// <summary>
    /// A single entry keyed by this control's calculation type, with the year id as a string.
    /// </summary>
    protected override object GetGroupPrintExportOptions()
    {
      using (CombCTCControlTracer.Trace(levelModifier: 2))
      {
        return new Dictionary<CalculationSelection, string>()
        {
          { CalculationSelection.ERCTCCalc, CurrentTRYearID.ToString() }
        };
      }
    }

    /// <summary>
    /// Underscores in the type value become spaces; for example, group "Alpha", value "Calc_Type"
    /// and year description "Year A" give "Alpha - Calc Type - Year A.xlsx".
    /// </summary>
    protected override string GetIndividualExportFileName()
    {
      using (CombCTCControlTracer.Trace(levelModifier: 2))
      {
        return ThisGroup.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " + ThisCurrentCompanyTRYear.Description + ".xlsx";
      }
    }

    private void btnPrint_ButtonClick(object sender, EventArgs e)
    {
      try
      {
        PrintCurrentGroupCalculation(CurrentGroupID, CurrentStartDate, CurrentEndDate);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex);
      }
    }

    private void btnExport_ButtonClick(object sender, EventArgs e)
    {
      try
      {
        ExportCurrentGroupCalculation(CurrentGroupID, CurrentStartDate, CurrentEndDate);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex);
      }
    }

    /// <summary>
    /// Returns false only when MaybeShow returns Cancel; any other dialog result counts as allowed.
    /// The check always uses TRCalc, whatever this control's own calculation type is.
    /// </summary>
    public bool CanShow(IWin32Window parent)
    {
      using (CombCTCControlTracer.Trace(levelModifier: 1, args: parent))
      {
        return (new MissingExchangeRates()
        {
          CurrentCalculationType = ERCalculationSelection.TRCalc,
          CurrentGroupID = CurrentGroupID,
          CurrentStartDate = CurrentStartDate,
          CurrentEndDate = CurrentEndDate
        }.MaybeShow(parent) != DialogResult.Cancel);
      }
    }

    /// <summary>
    /// One server post returns the XML for both lists and columns; after parsing, the typed entries
    /// are copied into fields and the toolbar is set to match.
    /// </summary>
    private void LoadLists()
    {
      using (CombCTCControlTracer.Trace(levelModifier: 2))
      {
        ParseReceivedXML(ServerPostCall<string>(@"Group/GetCombinedTRCTCXML", new Dictionary<string, object>
        {
          { "GroupID", CurrentGroupID },
          { "TRYearID", CurrentTRYearID }
        }));

        ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
        ThisStartDate = (StartDate)LocalData["StartDate"];
        ThisEndDate = (EndDate)LocalData["EndDate"];
        ThisGroup = (Group)LocalData["Group"];
        ThisCurrentCompanyTRYear = (TRYear)LocalData["TRYear"];

        Workflow();
      }
    }

    /// <summary>
    /// All three sort items are cleared first, so at most one ends up checked, and a sort mode
    /// outside the three leaves none checked. The company order item is enabled when the user holds
    /// any of the Reviewer, Preparer or Approver roles. ResumeLayout sits in finally, so the strip
    /// resumes layout even if ThisGroup is null and the checks throw.
    /// </summary>
    private void Workflow()
    {
      using (CombCTCControlTracer.Trace(levelModifier: 2))
      {
        try
        {
          tsMain.SuspendLayout();

          alphaSortToolStripMenuItem.Checked = false;
          coNumSortToolStripMenuItem.Checked = false;
          userSortToolStripMenuItem.Checked = false;

          if (ThisGroup.SortMode == GroupSortMode.Alphabetical)
          {
            alphaSortToolStripMenuItem.Checked = true;
          }
          else if (ThisGroup.SortMode == GroupSortMode.CompanyNum)
          {
            coNumSortToolStripMenuItem.Checked = true;
          }
          else if (ThisGroup.SortMode == GroupSortMode.UserDefined)
          {
            userSortToolStripMenuItem.Checked = true;
          }

          setCompanyOrderToolStripMenuItem.Enabled = false;

          if (Program.Roles.Contains("Reviewer"))
          {
            setCompanyOrderToolStripMenuItem.Enabled = true;
          }

          if (Program.Roles.Contains("Preparer") || Program.Roles.Contains("Approver"))
          {
            setCompanyOrderToolStripMenuItem.Enabled = true;
          }
        }
        finally
        {
          tsMain.ResumeLayout();
        }
      }
    }

    /// <summary>
    /// doRedraw is passed straight through to the base DrawGrid.
    /// </summary>
    private void PopulateGrid(bool doRedraw)
    {
      using (CombCTCControlTracer.Trace(levelModifier: 2, args: doRedraw))
      {
        DrawGrid(dgvGTRCTC, doRedraw, false);
      }
    }

    /// <summary>
    /// The lock info is built from Guid.Empty rather than CurrentLockID. After the server call, a
    /// full refresh reloads the group, so the check mark comes from the server's stored sort mode.
    /// </summary>
    private void alphaSortToolStripMenuItem_Click(object sender, EventArgs e)
    {
      using (CombCTCControlTracer.Trace(levelModifier: 2, args: new { sender, e }))
      {
        try
        {
          LockInfo _lockInfo = CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "CTRCTC");

          ServerPostCall<string>(@"Group/ChangeSortMode", new Dictionary<string, object>
          {
            { "GroupID", CurrentGroupID },
            { "SortMode", GroupSortMode.Alphabetical },
            { "LockInfo", _lockInfo }
          });

          DoRefresh();
        }
        catch (Exception ex)
        {
          Program.HandleError(ex);
        }
      }
    }

    /// <summary>
    /// Same flow as the alphabetical handler, but sends the company-number sort mode.
    /// </summary>
    private void coNumSortToolStripMenuItem_Click(object sender, EventArgs e)
    {
      using (CombCTCControlTracer.Trace(levelModifier: 2, args: new { sender, e }))
      {
        try
        {
          LockInfo _lockInfo = CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "CTRCTC");

          ServerPostCall<string>(@"Group/ChangeSortMode", new Dictionary<string, object>
          {
            { "GroupID", CurrentGroupID },
            { "SortMode", GroupSortMode.CompanyNum },
            { "LockInfo", _lockInfo }
          });

          DoRefresh();
        }
        catch (Exception ex)
        {
          Program.HandleError(ex);
        }
      }
    }

    /// <summary>
    /// Same flow again, but sends the user-defined sort mode.
    /// </summary>
    private void userSortToolStripMenuItem_Click(object sender, EventArgs e)
    {
      using (CombCTCControlTracer.Trace(levelModifier: 2, args: new { sender, e }))
      {
        try
        {
          LockInfo _lockInfo = CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "CTRCTC");

          ServerPostCall<string>(@"Group/ChangeSortMode", new Dictionary<string, object>
          {
            { "GroupID", CurrentGroupID },
            { "SortMode", GroupSortMode.UserDefined },
            { "LockInfo", _lockInfo }
          });

          DoRefresh();
        }
        catch (Exception ex)
        {
          Program.HandleError(ex);
        }
      }
    }

    /// <summary>
    /// The new order is sent only when the dialog returns OK; cancelling leaves the server and the
    /// grid untouched.
    /// </summary>
    private void setCompanyOrderToolStripMenuItem_Click(object sender, EventArgs e)
    {
      using (CombCTCControlTracer.Trace(levelModifier: 2, args: new { sender, e }))
      {
        try
        {
          GroupCompanyOrder _frmGroupCompanyOrder = new GroupCompanyOrder()
          {
            CurrentGroupID = CurrentGroupID
          };

          if (_frmGroupCompanyOrder.ShowDialog(this) == DialogResult.OK)
          {
            LockInfo _lockInfo = CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "CTRCTC");

            ServerPostCall<string>(@"Group/SetSortOrder", new Dictionary<string, object>
          {
            { "GroupID", CurrentGroupID },
            { "CompanyOrder", _frmGroupCompanyOrder.CompanyOrder },
            { "LockInfo", _lockInfo }
          });

            DoRefresh();
          }
        }
        catch (Exception ex)
        {
          Program.HandleError(ex);
        }
      }
    }

    /// <summary>
    /// After the currency change, the missing-rates check runs against the new currency. If it is
    /// cancelled, the window closes without a reload; otherwise the grid is redrawn in the new
    /// currency.
    /// </summary>
    private void btnChangeRC_Click(object sender, EventArgs e)
    {
      using (CombCTCControlTracer.Trace(levelModifier: 2, args: new { sender, e }))
      {
        try
        {
          CurrencySelector _frmCurrencySelector = new CurrencySelector();

          if (_frmCurrencySelector.ShowDialog(this) == DialogResult.OK)
          {
            LockInfo _lockInfo = CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "CTRCTC");

            ServerPostCall<string>(@"Group/ChangeReportingCurrency", new Dictionary<string, object>
            {
              { "GroupID", CurrentGroupID },
              { "CurrencyID", _frmCurrencySelector.SelectedCurrency.ID },
              { "LockInfo", _lockInfo }
            });

            if (new MissingExchangeRates()
            {
              CurrentCalculationType = ERCalculationSelection.TRCalc,
              CurrentGroupID = CurrentGroupID,
              CurrentStartDate = CurrentStartDate,
              CurrentEndDate = CurrentEndDate
            }.MaybeShow(this) == DialogResult.Cancel)
            {
              Program.MainTCForm.CloseWindowByID(ScreenId);
              return;
            }

            DoRefresh();
          }
        }
        catch (Exception ex)
        {
          Program.HandleError(ex);
        }
      }
    }

    private void dgvGCTC_SelectionChanged(object sender, EventArgs e)
    {
      using (CombCTCControlTracer.Trace(levelModifier: 2, args: new { sender, e }))
      {
        SetNumOp(dgvGTRCTC);
      }
    }

    /// <summary>
    /// Reads the grid's current cell rather than the event arguments. Columns 0 and 1 are ignored,
    /// and other columns must carry both a populated company and a populated year. The grid's
    /// column index is used to look up Grid.Columns, so the two collections have to stay aligned.
    /// </summary>
    private void dgvGCTC_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
      using (CombCTCControlTracer.Trace(levelModifier: 2, args: new { sender, e }))
      {
        try
        {
          DataGridViewCell _currentCell = dgvGTRCTC.CurrentCell;

          if (_currentCell.ColumnIndex > 1)
          {
            Column _dimCell = Grid.Columns[_currentCell.ColumnIndex];
            Company _company = null;

            if (_dimCell.LocalData.ContainsKey("Company"))
            {
              _company = _dimCell.LocalData["Company"] as Company;
            }

            if (_company == null || !_company.IsPopulated)
            {
              return;
            }

            TRYear _trYear = null;

            if (_dimCell.LocalData.ContainsKey("TRYear"))
            {
              _trYear = _dimCell.LocalData["TRYear"] as TRYear;
            }

            if (_trYear == null || !_trYear.IsPopulated)
            {
              return;
            }

            Program.MainTCForm.ShowTRCTC(_company.ID, _trYear.ID, false);
          }
        }
        catch (Exception ex)
        {
          Program.HandleError(ex);
        }
      }
    }

    /// <summary>
    /// These fields stay null until LoadLists first runs, and each refresh replaces them from
    /// LocalData.
    /// </summary>
    private Group ThisGroup;
    private TRYear ThisCurrentCompanyTRYear;
    private StartDate ThisStartDate;
    private EndDate ThisEndDate;

    private GeneralCalcOptions ThisCalcOptions;

    /// <summary>
    /// The designer container is disposed only on an explicit dispose, before the base class
    /// releases its own resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      using (CombCTCControlTracer.Trace(levelModifier: 2, args: disposing))
      {
        if (disposing && (components != null))
        {
          components.Dispose();
        }
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// Builds the toolbar and the grid and wires each Click, CellDoubleClick and SelectionChanged
    /// handler; the grid docks to fill the area beneath the 25-pixel strip.
    /// </summary>
    private void InitializeComponent()
    {
      using (CombCTCControlTracer.Trace(levelModifier: 2))
      {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CombCTCControl));
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
        this.tsMain = new System.Windows.Forms.ToolStrip();
        this.btnPrint = new System.Windows.Forms.ToolStripButton();
        this.btnExport = new System.Windows.Forms.ToolStripButton();
        this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
        this.btnSort = new System.Windows.Forms.ToolStripDropDownButton();
        alphaSortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        coNumSortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        userSortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
        setCompanyOrderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        this.btnChangeRC = new System.Windows.Forms.ToolStripButton();
        this.dgvGTRCTC = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
        this.tsMain.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.dgvGTRCTC)).BeginInit();
        this.SuspendLayout();
        // 
        // tsMain
        // 
        this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnPrint,
            this.btnExport,
            this.toolStripSeparator2,
            this.btnSort,
            this.toolStripSeparator1,
            this.btnChangeRC});
        this.tsMain.Location = new System.Drawing.Point(0, 0);
        this.tsMain.Name = "tsMain";
        this.tsMain.Size = new System.Drawing.Size(1155, 25);
        this.tsMain.TabIndex = 0;
        this.tsMain.Text = "Main Menu";
        // 
        // btnPrint
        // 
        this.btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
        this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
        this.btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.btnPrint.Name = "btnPrint";
        this.btnPrint.Size = new System.Drawing.Size(45, 22);
        this.btnPrint.Text = "&Print...";
        this.btnPrint.Click += new System.EventHandler(this.btnPrint_ButtonClick);
        // 
        // btnExport
        // 
        this.btnExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
        this.btnExport.Image = ((System.Drawing.Image)(resources.GetObject("btnExport.Image")));
        this.btnExport.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.btnExport.Name = "btnExport";
        this.btnExport.Size = new System.Drawing.Size(53, 22);
        this.btnExport.Text = "Export...";
        this.btnExport.ToolTipText = "Export...";
        this.btnExport.Click += new System.EventHandler(this.btnExport_ButtonClick);
        // 
        // toolStripSeparator2
        // 
        this.toolStripSeparator2.Name = "toolStripSeparator2";
        this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
        // 
        // btnSort
        // 
        this.btnSort.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
        this.btnSort.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            alphaSortToolStripMenuItem,
            coNumSortToolStripMenuItem,
            userSortToolStripMenuItem,
            toolStripMenuItem2,
            setCompanyOrderToolStripMenuItem});
        this.btnSort.Image = ((System.Drawing.Image)(resources.GetObject("btnSort.Image")));
        this.btnSort.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.btnSort.Name = "btnSort";
        this.btnSort.Size = new System.Drawing.Size(50, 22);
        this.btnSort.Text = "So&rt...";
        // 
        // alphaSortToolStripMenuItem
        // 
        alphaSortToolStripMenuItem.Name = "alphaSortToolStripMenuItem";
        alphaSortToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
        alphaSortToolStripMenuItem.Text = "&Alphabetically";
        alphaSortToolStripMenuItem.Click += new System.EventHandler(alphaSortToolStripMenuItem_Click);
        // 
        // coNumSortToolStripMenuItem
        // 
        coNumSortToolStripMenuItem.Name = "coNumSortToolStripMenuItem";
        coNumSortToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
        coNumSortToolStripMenuItem.Text = "&Company Reference";
        coNumSortToolStripMenuItem.Click += new System.EventHandler(coNumSortToolStripMenuItem_Click);
        // 
        // userSortToolStripMenuItem
        // 
        userSortToolStripMenuItem.Name = "userSortToolStripMenuItem";
        userSortToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
        userSortToolStripMenuItem.Text = "&User-Defined";
        userSortToolStripMenuItem.Click += new System.EventHandler(userSortToolStripMenuItem_Click);
        // 
        // toolStripMenuItem2
        // 
        toolStripMenuItem2.Name = "toolStripMenuItem2";
        toolStripMenuItem2.Size = new System.Drawing.Size(184, 6);
        // 
        // setCompanyOrderToolStripMenuItem
        // 
        setCompanyOrderToolStripMenuItem.Name = "setCompanyOrderToolStripMenuItem";
        setCompanyOrderToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
        setCompanyOrderToolStripMenuItem.Text = "Set Company Order...";
        setCompanyOrderToolStripMenuItem.Click += new System.EventHandler(setCompanyOrderToolStripMenuItem_Click);
        // 
        // toolStripSeparator1
        // 
        this.toolStripSeparator1.Name = "toolStripSeparator1";
        this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
        // 
        // btnChangeRC
        // 
        this.btnChangeRC.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
        this.btnChangeRC.Image = ((System.Drawing.Image)(resources.GetObject("btnChangeRC.Image")));
        this.btnChangeRC.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.btnChangeRC.Name = "btnChangeRC";
        this.btnChangeRC.Size = new System.Drawing.Size(167, 22);
        this.btnChangeRC.Text = "&Change Presentation Currency...";
        this.btnChangeRC.Click += new System.EventHandler(this.btnChangeRC_Click);
        // 
        // dgvGTRCTC
        // 
        this.dgvGTRCTC.AllowUserToAddRows = false;
        this.dgvGTRCTC.AllowUserToDeleteRows = false;
        this.dgvGTRCTC.ColumnHeadersHeight = 15;
        this.dgvGTRCTC.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
        dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
        dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 8.25F);
        dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(31)))), ((int)(((byte)(53)))));
        dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
        dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
        dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
        this.dgvGTRCTC.DefaultCellStyle = dataGridViewCellStyle1;
        this.dgvGTRCTC.Dock = System.Windows.Forms.DockStyle.Fill;
        this.dgvGTRCTC.Location = new System.Drawing.Point(0, 25);
        this.dgvGTRCTC.Name = "dgvGTRCTC";
        this.dgvGTRCTC.RowHeadersWidth = 21;
        this.dgvGTRCTC.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
        this.dgvGTRCTC.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
        this.dgvGTRCTC.Size = new System.Drawing.Size(1155, 614);
        this.dgvGTRCTC.TabIndex = 1;
        this.dgvGTRCTC.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvGCTC_CellDoubleClick);
        this.dgvGTRCTC.SelectionChanged += new System.EventHandler(this.dgvGCTC_SelectionChanged);
        // 
        // CombCTCControl
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.dgvGTRCTC);
        this.Controls.Add(this.tsMain);
        this.Name = "CombCTCControl";
        this.Size = new System.Drawing.Size(1155, 639);
        this.Controls.SetChildIndex(this.tsMain, 0);
        this.Controls.SetChildIndex(this.dgvGTRCTC, 0);
        this.tsMain.ResumeLayout(false);
        this.tsMain.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.dgvGTRCTC)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
      }
    }

    #region Declarations

    /// <summary>
    /// Holds the designer components that Dispose releases.
    /// </summary>
    private IContainer components;
    private ToolStrip tsMain;
    private ToolStripButton btnPrint;
    private ToolStripButton btnExport;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripDropDownButton btnSort;
    private ToolStripMenuItem alphaSortToolStripMenuItem;
    private ToolStripMenuItem coNumSortToolStripMenuItem;
    private ToolStripMenuItem userSortToolStripMenuItem;
    private ToolStripSeparator toolStripMenuItem2;
    private ToolStripMenuItem setCompanyOrderToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripButton btnChangeRC;
    private Helpers.GridView.OneClickEditSpanningDataGridView dgvGTRCTC;

    #endregion
  }
}

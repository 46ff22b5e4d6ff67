/*
 * Shows a trial balance fetched from the server as two read-only grids. The first grid holds every
 * row of the uploaded CSV, cut down to the selected columns. The second holds only the selected
 * rows. DoRefresh drives each cycle in a fixed order: LoadTrialBalance posts the wanted base and
 * comparison versions, reads back calc options, version info and the trial balance, and rebuilds
 * the Versions menu; Workflow sets bar visibility; PopulateSheets decodes the stored file into
 * both grids. The fields _currentVersion and _compareVersion are the shared state between these
 * steps: menu clicks change them and call DoRefresh again, and a calc refresh resets both to -1.
 * Import and Re-Filter open wizard dialogs and then ask the program for a calculation refresh,
 * which reloads this view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.Spreadsheet;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTab;
using RenveFen.Client.Forms.Dialogs.General;
using RenveFen.Client.Forms.Wizards;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.NewWorkbookUtils;
using RenveFen.Client.Properties;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;
using static RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter;
using GeneralCalcOptions = RenveFen.Data.CalcOptions.GeneralCalcOptions;

namespace RenveFen.Client.UserControls.Base;

public class TrialBalanceControl : StatusControl {
  private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Logger =
      RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(TrialBalanceControl));

  private Guid _currentLockID;
  /// <summary>
  /// Each get and set is traced at trace level 3; the value itself is stored unchanged.
  /// </summary>
  public Guid CurrentLockID {
    get {
      Logger.Trace("get_CurrentLockID()", new [] { ("traceLevel", "3") }, () => new object[] {});
      return this._currentLockID;
    }
    set {
      Logger.Trace("set_CurrentLockID(Guid)", new [] { ("traceLevel", "3") }, () => new object[] {value});
      this._currentLockID = value;
    }
  }
  private int _currentCompanyID;
  /// <summary>
  /// Must be set before the control loads, because OnLoad copies it into LockInfo.ItemID and the
  /// import handler passes it to the duplicates dialog.
  /// </summary>
  public int CurrentCompanyID {
    get {
      Logger.Trace("get_CurrentCompanyID()", new [] { ("traceLevel", "3") }, () => new object[] {});
      return this._currentCompanyID;
    }
    set {
      Logger.Trace("set_CurrentCompanyID(Int32)", new [] { ("traceLevel", "3") }, () => new object[] {value});
      this._currentCompanyID = value;
    }
  }
  /// <summary>
  /// Filled by LoadTrialBalance from the parsed server XML; Workflow reads Editable from it.
  /// </summary>
  protected GeneralCalcOptions ThisCalcOptions;
  /// <summary>
  /// Holds the list of available versions and the previous-period flags that GenerateVersionMenu
  /// and Workflow read.
  /// </summary>
  private TBVersionInfo        ThisTBVersionInfo;
  /// <summary>
  /// The loaded trial balance; PopulateSheets decodes its OriginalFile and index strings, and
  /// RowStyle uses its KeyColumn.
  /// </summary>
  private TrialBalance         ThisTrialBalance;
  private bool                 Editable;
  /// <summary>
  /// -1 is the reset value, set on a calc refresh; after a successful load it holds the version the
  /// server actually returned.
  /// </summary>
  private int                  _currentVersion = -1;
  /// <summary>
  /// -1 is also what the previous-period menu item requests; otherwise it is the version being
  /// compared against.
  /// </summary>
  private int                  _compareVersion = -1;
  /// <summary>
  /// Original CSV column indexes in display order; an original column's position in this list plus
  /// one is its grid column, because grid column 0 is Index.
  /// </summary>
  private List<int>            SelectedColumns;
  /// <summary>
  /// Original CSV row numbers, matched against each grid row's Index value in RowStyle.
  /// </summary>
  private List<int>            InsertedRows;  // changes inserted by user in the TB
  public TrialBalanceControl() {
    InitializeComponent();
  }
  /// <summary>
  /// Add menu items.
  /// </summary>
  protected virtual void AddGoMenuItems() {
    // Hook for subclasses to add items to the Go submenu; the base version only traces. FormSetup
    // calls it after naming the tabs.
    Logger.Trace("AddGoMenuItems()", new [] { ("traceLevel", "2") }, () => new object[] { });
  }
  protected virtual void FormSetup() {
    // The tab captions are the same strings passed to TrialBalanceWizard as sheet names.
    Logger.Trace("FormSetup()", new [] { ("traceLevel", "2") }, () => new object[] { });
    xtpColumnFilter.Text = "RenveFen_TB_ColumnFilter";
    xtpRowFilter.Text = "RenveFen_TB";
    // Add go (short-cuts) menu items
    AddGoMenuItems();
  }
  protected override void OnLoad(EventArgs e) {
    Logger.Trace("OnLoad(EventArgs)", new [] { ("traceLevel", "2") }, () => new object[] { e });
    // Skipped in the designer, where no server call can be made.
    if (!DesignMode) {
      try {
        // Setup base things like look and feel, buttons, header, etc.
        base.OnLoad(e);
        ToggleRefreshVisibility(true);
        // Default to Company control for locking
        LockInfo.CalculationType = "Company";
        LockInfo.ItemID = CurrentCompanyID;
        FormSetup();
        DoRefresh();
      } catch (Exception exception) {
        // Any failure during load is reported through Program.HandleError instead of being thrown
        // out of OnLoad.
        Program.HandleError(exception);
      }
    }
  }
  public override void DoRefresh() {
    Logger.Trace("DoRefresh()", new [] { ("traceLevel", "1") }, () => new object[] { });
    // LoadTrialBalance must come first: Workflow and PopulateSheets read the objects it stores. If
    // the server returns an empty string, those objects keep their previous values and are redrawn
    // as they were.
    LoadTrialBalance();
    Workflow();
    PopulateSheets();
    base.DoRefresh();
  }
  public override bool CanBringToFront(Dictionary<string, string> matchList) {
    Logger.Trace("CanBringToFront(Dictionary`2)", new [] { ("traceLevel", "1") }, () => new object[] { matchList });
    // The base decision wins. Otherwise the window is accepted only when RequestedWindowType is
    // exactly "TrialBalance" and IsMatch agrees, e.g. a request of type "Report" never matches
    // here.
    var canBring = base.CanBringToFront(matchList);
    try {
      if (!canBring && matchList != null) {
        if (matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "TrialBalance") {
          if (IsMatch(matchList)) {
            canBring = true;
          }
        }
      }
    } catch (Exception ex) {
      Program.HandleError(ex);
    }
    return canBring;
  }
  /// <summary>
  ///   Parse local data natively
  /// </summary>
  /// <param name="data">Data to parse</param>
  protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data) {
    Logger.Trace("ProcessUpdateLocalData(XPathNavigator)", new [] { ("traceLevel", "2") }, () => new object[] { data });
    // Adds three typed objects parsed from the same navigator to the base dictionary.
    // LoadTrialBalance casts them back by these exact keys, so the key names must stay in step.
    // With null data only the base result is returned.
    var localData = base.ProcessUpdateLocalData(data);
    if (data != null) {
      localData["CalcOptions"]  = data.ParseAndCreateFromXML<GeneralCalcOptions>();
      localData["TBVInfo"]      = data.ParseAndCreateFromXML<TBVersionInfo>();
      localData["TrialBalance"] = data.ParseAndCreateFromXML<TrialBalance>();
    }
    return localData;
  }
  /// <summary>
  /// Refresh controls when you receive a command to do so
  /// </summary>
  /// <param name="sender">Object sending the comman</param>
  /// <param name="e">Arguments of the command</param>
  protected override void RefreshForm(object sender, RefreshWindowEventArgs e) {
    Logger.Trace("RefreshForm(Object, RefreshWindowEventArgs)", new [] { ("traceLevel", "2") }, () => new object[] { sender, e });
    // Only a refresh carrying the CALC-REFRESH key resets the versions; other refreshes keep the
    // user's chosen base and comparison.
    if (e.Objects.ContainsKey("CALC-REFRESH")) {
      // A calc refresh should reset our version filters
      _currentVersion = -1;
      _compareVersion = -1;
    }
    base.RefreshForm(sender, e);
  }
  /// <summary>
  ///   Retrieves trial balance XML from server
  /// </summary>
  /// <param name="currentVersion">Version to retrieve</param>
  /// <param name="compareVersion">Comparison version</param>
  /// <returns></returns>
  private string GetXMLData(int currentVersion, int compareVersion) {
    Logger.Trace("GetXMLData(Int32, Int32)", new [] { ("traceLevel", "2") }, () => new object[] { currentVersion, compareVersion });
    // Posts the calculation identity, both version numbers and the current lock, and returns the
    // server's string body, which LoadTrialBalance treats as XML.
    return Utils.ServerPostCall<string>("Workbook/GetTrialBalanceXML", new Dictionary<string, object> {
                                                                                                          {
                                                                                                              "CalculationType", CalculationType
                                                                                                          },
                                                                                                          { "CalculationID", CalculationID },
                                                                                                          { "Version", currentVersion },
                                                                                                          {
                                                                                                              "ComparativeVersion", compareVersion
                                                                                                          },
                                                                                                          { "LockInfo", LockInfo }
                                                                                                        });
  }
  /// <summary>
  ///   Reload trial balance and set base version to specified version
  /// </summary>
  /// <param name="version">Base version to set</param>
  private void ReloadWithVersion(int version) {
    Logger.Trace("ReloadWithVersion(Int32)", new [] { ("traceLevel", "2") }, () => new object[] { version });
    // Comparison defaults to the version just before. Clicking version 5 requests 5 against 4; the
    // server's reply then overwrites both fields in LoadTrialBalance.
    _currentVersion = version;
    _compareVersion = version - 1;
    DoRefresh();
  }
  /// <summary>
  ///   Reload trial balance, same base version but change comparison version
  /// </summary>
  /// <param name="compareVersion">Comparison version to set</param>
  private void ReloadAndCompareTo(int compareVersion) {
    Logger.Trace("ReloadAndCompareTo(Int32)", new [] { ("traceLevel", "2") }, () => new object[] { compareVersion });
    // The base version stays as it is. The previous-period item passes -1 here.
    _compareVersion = compareVersion;
    DoRefresh();
  }
  /// <summary>
  ///   Populate a menu of choices to switch base version or comparison version of the TB
  /// </summary>
  private void GenerateVersionMenu() {
    Logger.Trace("GenerateVersionMenu()", new [] { ("traceLevel", "2") }, () => new object[] { });
    // Local handler for the previous-period item, which carries no version number of its own.
    void EventHandler(object sender, ItemClickEventArgs e) {
      ReloadAndCompareTo(-1);
    }

    BarCheckItem version;
    BarCheckItem compareVersion;
    try {
      // Batches all menu changes; EndUpdate sits in finally so the bar manager is resumed even if
      // building the menu throws.
      bmMergedReport.BeginUpdate();
      // Remove existing
      foreach (var item in btnVersions.ItemLinks.ToList()) {
        if (item.Item == btnCompareTo) {
          foreach (var item2 in btnCompareTo.ItemLinks.ToList()) {
            btnCompareTo.RemoveLink(item2);
          }
        } else {
          btnVersions.RemoveLink(item);
        }
      }
      // Items tagged -1 were built by an earlier call. Designer items have no int tag, so
      // GetValueOrDefault gives 0 and they stay. Disposal is allowed only while these removals
      // run.
      bmMergedReport.AllowDisposeItems = true;
      foreach (var item in bmMergedReport.Items.ToList()) {
        if ((item.Tag as int?).GetValueOrDefault() == -1) {
          bmMergedReport.Items.Remove(item);
        }
      }
      bmMergedReport.AllowDisposeItems = false;
      // VersionList must be non-empty: LINQ Max and Min throw InvalidOperationException on an
      // empty sequence.
      var maxVersion = ThisTBVersionInfo.VersionList.Max();
      var minVersion = ThisTBVersionInfo.VersionList.Min();
      // One check item per version, ticked when it equals the loaded base. For versions {1,2,3}
      // with base 2 the captions are "1", "2" (ticked) and "3 (Latest)".
      foreach (var item in ThisTBVersionInfo.VersionList) {
        var caption = item.ToString();
        if (item == maxVersion) {
          caption = $"{item} (Latest)";
        }
        version = new BarCheckItem(bmMergedReport, item == _currentVersion) { Caption = caption };
        // Each click handler captures its own loop value, so every item reloads the version shown
        // in its caption.
        version.ItemClick += (sender, e) => ReloadWithVersion(item);
        version.Tag = -1;
        btnVersions.AddItem(version);
      }
      // Only versions older than the base are offered for comparison. With base 3 from {1,2,3},
      // the items are 1 and 2.
      foreach (var item in ThisTBVersionInfo.VersionList) {
        if (item < _currentVersion) {
          var s = item.ToString();
          // The oldest version takes the previous-period description when comparing to the
          // previous period is allowed and that period's trial balance is not a separate one.
          if (item == minVersion && ThisTBVersionInfo.CanCompareToPreviousPeriod
                                 && !ThisTBVersionInfo.IsPreviousPeriodTBDifferent) {
            s = $"{item} ({ThisTBVersionInfo.PreviousPeriodDescription})";
          }
          var b = item == _compareVersion;
          compareVersion = new BarCheckItem(bmMergedReport, b) { Caption = s };
          compareVersion.ItemClick += (sender, e) => ReloadAndCompareTo(item);
          compareVersion.Tag = -1;
          btnCompareTo.AddItem(compareVersion);
        }
      }
      // When the previous-period trial balance is separate, it gets its own item. It is ticked
      // when the comparison is -1 and reloads with -1 when clicked.
      if (ThisTBVersionInfo.CanCompareToPreviousPeriod && ThisTBVersionInfo.IsPreviousPeriodTBDifferent) {
        var description = ThisTBVersionInfo.PreviousPeriodDescription;
        var b           = _compareVersion == -1;
        version = new BarCheckItem(bmMergedReport, b) { Caption = description };
        version.ItemClick += EventHandler;
        version.Tag = -1;
        btnCompareTo.AddItem(version);
      }
    } finally {
      bmMergedReport.EndUpdate();
    }
  }
  /// <summary>
  ///   Get and load trial balance from server
  /// </summary>
  protected virtual void LoadTrialBalance() {
    Logger.Trace("LoadTrialBalance()", new [] { ("traceLevel", "2") }, () => new object[] { });
    // Sends the current field values, which may be -1 after a reset.
    var xmlData = GetXMLData(_currentVersion, _compareVersion);
    if (!string.IsNullOrEmpty(xmlData)) {
      // The three objects are read back from LocalData under the keys set in
      // ProcessUpdateLocalData.
      ParseReceivedXML(xmlData);
      // Later server calls carry the lock ID returned with this load.
      LockInfo.LockID =  ThisLock.ID;
      ThisCalcOptions      = (GeneralCalcOptions)LocalData["CalcOptions"];
      ThisTBVersionInfo    = (TBVersionInfo)LocalData["TBVInfo"];
      ThisTrialBalance     = (TrialBalance)LocalData["TrialBalance"];
      // The versions are replaced by what the server returned, so a requested -1 becomes a
      // concrete number before the menu is built and ticked.
      _currentVersion      = ThisTrialBalance.Version;
      _compareVersion      = ThisTrialBalance.ComparedVersion;
      // Populate version choices menu
      GenerateVersionMenu();
    }
  }
  /// <summary>
  ///   Set custom bindings based on received data
  /// </summary>
  protected virtual void Workflow() {
    Logger.Trace("Workflow()", new [] { ("traceLevel", "2") }, () => new object[] { });
    Editable                   = ThisCalcOptions.Editable;
    // The "Current Version" badge shows only when the loaded version equals the first entry of
    // VersionList, so this depends on the order the server sends the list in.
    bstCurrent.Visibility      = ThisTrialBalance.Version == ThisTBVersionInfo.VersionList.First()
                                   ? BarItemVisibility.Always
                                   : BarItemVisibility.Never;
    // Sheets is hidden unless the calc options mark the trial balance as editable.
    btnSheets.Visibility       = Editable ? BarItemVisibility.Always : BarItemVisibility.Never;
  }
  private void PopulateSheets() {
    Logger.Trace("PopulateSheets()", new [] { ("traceLevel", "2") }, () => new object[] { });
    // OriginalFile is base64 text of the uploaded CSV; each parsed row is one string array.
    List<String[]> rows = FileUtils.ParseCsv(Convert.FromBase64String(ThisTrialBalance.OriginalFile), false, false, null);
    int            numberOfRows = rows.Count;
    SelectedColumns = ThisTrialBalance.SelectedColumns.ParseIntSequenceString();
    int numberOfColumns = SelectedColumns.Count;
    List<int> selectedRows = ThisTrialBalance.SelectedRows.ParseIntSequenceString(); // can be empty of null
    List<String> designators = new List<string>();  // can be empty or null
    // Designators are comma-separated captions that match the selected columns by position.
    if (!string.IsNullOrEmpty(ThisTrialBalance.Designators)) {
      designators = ThisTrialBalance.Designators.Split(',').ToList();
    }

    InsertedRows = ThisTrialBalance.InsertedRows.ParseIntSequenceString();

    // populate the column filter sheet
    DataTable dt = new DataTable("ColumnFilter");
    // Layout shared by both grids: column 0 is Index, then one column per selected column. With
    // SelectedColumns [0,3,5], original column 3 lands in grid column 2.
    dt.Columns.Add("Index"); // far left has the row index
    for (int i = 0; i < numberOfColumns; i++) {
      dt.Columns.Add();   // each column is filled below
    }

    dt.BeginLoadData();
    // Every original row is added here, including rows left out of the row filter.
    for (int rowIndex = 0; rowIndex < numberOfRows; rowIndex++) {
      String[] originalRow = rows[rowIndex];
      DataRow  dataRow     = dt.NewRow();
      dataRow["Index"] = rowIndex;
      // Cells are copied only for selected columns the row actually has; a short row leaves the
      // remaining cells empty.
      for (int originalColumn = 0; originalColumn < originalRow.Length; originalColumn++) {
        if (SelectedColumns.Contains(originalColumn)) {  // do we want this column
          int newColumn = SelectedColumns.IndexOf(originalColumn);
          // Sheet column starts from 1 so offset by one
          dataRow[newColumn + 1] = originalRow[originalColumn];
        }
      }
      dt.Rows.Add(dataRow);
    }

    dt.EndLoadData();
    // With a DataTable source the grid builds one column per table column, which the loop below
    // then styles.
    grdColumnFilter.DataSource = dt;

    // ask the data grid view how many columns it has
    foreach (GridColumn column in gridColumnFilterView.Columns) {
      if (column.FieldName == "Index") {
        column.Visible = false;
      } else {
        column.Visible = true;
        // Font Name, size, style
        column.AppearanceHeader.Font = new Font("Arial", 9, FontStyle.Bold);
        column.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
        column.AppearanceHeader.TextOptions.VAlignment = VertAlignment.Center;
        if (column.AbsoluteIndex >= 1) {
          // the designator info goes into the column caption, it starts at index (0), so we take 1 away
          string caption = string.Empty;
          // A designator is used only if one exists at this position. With 2 designators, column 3
          // falls through to the fallback captions.
          if (designators.Count >= column.AbsoluteIndex) {
            caption = designators[column.AbsoluteIndex - 1];
          }
          if (!string.IsNullOrEmpty(caption)) {
            column.Caption = caption;
          } else {
            // Without a designator, the column whose absolute index equals KeyColumn + 1 is
            // captioned "Account Number"; any other gets a single space.
            if (column.AbsoluteIndex == ThisTrialBalance.KeyColumn + 1) {
              column.Caption = "Account Number";
            } else {
              column.Caption = " ";
            }
          }
          column.BestFit();
        }
      }
    }

    // populate the row filter sheet, this only contains rows that were selected, e.g. we don't want the title rows here
    DataTable dt2 = new DataTable("RowFilter");
    // Same column layout as the first table. Index keeps the original row number, so RowStyle can
    // match InsertedRows after rows are skipped.
    dt2.Columns.Add("Index"); // far left has the row index in the original TB
    for (int i = 0; i < numberOfColumns; i++) {
      dt2.Columns.Add();   // each column is filled below
    }

    dt2.BeginLoadData();
    for (int rowIndex = 0; rowIndex < numberOfRows; rowIndex++) {
      // Rows not listed in SelectedRows are left out, so grid positions here differ from original
      // row numbers.
      if (selectedRows.Contains(rowIndex)) {  // only use rows that are selected
        String[] originalRow = rows[rowIndex];
        DataRow  dataRow     = dt2.NewRow();
        dataRow["Index"] = rowIndex;  // we need to record where this row came from
        for (var originalColumn = 0; originalColumn < originalRow.Length; originalColumn++) {
          if (SelectedColumns.Contains(originalColumn)) {  // do we want this column
            var newColumn = SelectedColumns.IndexOf(originalColumn);
            // Sheet column starts from 1 so offset by one
            dataRow[newColumn + 1] = originalRow[originalColumn];
          }
        }
        dt2.Rows.Add(dataRow);
      }
    }

    dt2.EndLoadData();
    grdRowFilter.DataSource = dt2;

    // ask the data grid view how many columns it has
    foreach (GridColumn column in gridRowFilterView.Columns) {
      if (column.FieldName == "Index") {
        column.Visible = false;
      } else {
        column.Visible = true;
        // Font Name, size, style
        column.AppearanceHeader.Font = new Font("Arial", 9, FontStyle.Bold);
        column.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
        column.AppearanceHeader.TextOptions.VAlignment = VertAlignment.Center;
        if (column.AbsoluteIndex >= 1) {
          // the designator info goes into the column caption, it starts at index (0), so we take 1 away
          var caption = string.Empty;
          if (designators.Count >= column.AbsoluteIndex) {
            caption = designators[column.AbsoluteIndex - 1];
          }
          if (!string.IsNullOrEmpty(caption)) {
            column.Caption = caption;
          } else {
            if (column.AbsoluteIndex == ThisTrialBalance.KeyColumn + 1) {
              column.Caption = "Account Number";
            } else {
              column.Caption = " ";
            }
          }
          column.BestFit();
        }
      }
    }
  }
  private void btnCopy_ItemClick(object sender, ItemClickEventArgs e) {
    Logger.Trace("btnCopy_ItemClick(Object, ItemClickEventArgs)", new [] { ("traceLevel", "2") }, () => new object[] { sender, e });
    try {
      // Copies from whichever tab is selected, relying on each tab page's first control being its
      // GridControl. Column headers are not copied because the views turn that off.
      var grid = ((xtMergedReport.SelectedTabPage.Controls[0] as GridControl).MainView as GridView);
      grid.CopyToClipboard();
    } catch (Exception ex) {
      Program.HandleError(ex);
    }
  }
  private void btnImport_ItemClick(object sender, ItemClickEventArgs e) {
    Logger.Trace("btnImport_ItemClick(Object, ItemClickEventArgs)", new [] { ("traceLevel", "2") }, () => new object[] { sender, e });
    try {
      // Uses ofdTB, whose filter accepts workbook, CSV and text files.
      var result = ofdTB.ShowDialog(this);
      if (result != DialogResult.OK) { return; }
      var (wb, b) = ImportWorkbookHelper.TryImportWorkbook(ofdTB.FileName);
      if (!b || wb.Sheets.Count == 0) { return; }
      List<string> names = wb.Sheets.Cast<Sheet>()
                             .Select(s => s.Name)
                             .ToList();
      // When the workbook has several sheets, the user picks one and every other sheet is removed,
      // so the CSV export holds just that sheet.
      if (names.Count > 1) {
        ListSelector tts = new ListSelector { Text = "Select Worksheet", Items = names };
        if (tts.ShowDialog(this) != DialogResult.OK) { return; }
        names.Remove(tts.SelectedItems[0]);
        foreach (var sheetName in names) {
          wb.Worksheets.Remove(wb.Worksheets[sheetName]);
        }
      }
      // Turning off the number-format option exports cell values rather than their formatted text.
      wb.Options.Export.Csv.UseCellNumberFormat = false;
      var data = wb.SaveDocument(DevExpress.Spreadsheet.DocumentFormat.Csv);
      TrialBalanceDuplicates tbd = new TrialBalanceDuplicates(CurrentCompanyID, CalculationType, CalculationID, data);
      var tbdShown = false;
      // The duplicates dialog runs only when MaybeShow says it is needed. Cancelling it stops the
      // import; accepting it reloads this view at once.
      if (tbd.MaybeShow()) {
        if (tbd.ShowDialog(this) != DialogResult.OK) return;
        tbdShown = true;
        DoRefresh();
      }
      TrialBalanceWizard tbw = new TrialBalanceWizard(ThisCompany, CalculationType, CalculationID,
                                                      "RenveFen_TB_ColumnFilter", "RenveFen_TB", data);
      // The calculation refresh is skipped only when the wizard is cancelled and the duplicates
      // dialog was not accepted.
      if (tbw.ShowDialog(this) != DialogResult.OK && !tbdShown) return;
      Program.DoCalculationRefresh(CalculationType, CalculationID);
    } catch (Exception ex) {
      Program.HandleError(ex);
    }
  }
  private void btnReFilter_ItemClick(object sender, ItemClickEventArgs e) {
    Logger.Trace("btnReFilter_ItemClick(Object, ItemClickEventArgs)", new [] { ("traceLevel", "2") }, () => new object[] { sender, e });
    try {
      // Passing null instead of file data reopens the wizard on the already stored trial balance.
      TrialBalanceWizard tbw = new TrialBalanceWizard(ThisCompany, CalculationType, CalculationID,
                                                      "RenveFen_TB_ColumnFilter", "RenveFen_TB", null);
      if (tbw.ShowDialog(this) != DialogResult.OK) return;
      Program.DoCalculationRefresh(CalculationType, CalculationID);
    } catch (Exception ex) {
      Program.HandleError(ex);
    }
  }
  private void gridView_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e) {
    Logger.Trace("gridView_CustomDrawRowIndicator(Object, RowIndicatorCustomDrawEventArgs)", new [] { ("traceLevel", "2") }, () => new object[] { sender, e });
    if (!DesignMode) {
      try {
        GridView view  = (sender as GridView);
        // The indicator shows the row's visible position plus one, not its original row number.
        // The third visible row shows 3 even if its Index is 7. Negative indexes belong to
        // non-data rows and are left alone.
        int      index = view.GetVisibleIndex(e.RowHandle);
        // loop index starts from (0), but we want to display index starting from (1)
        if (index >= 0) {
          e.Info.Appearance.FontStyleDelta                   = FontStyle.Bold;
          e.Info.Appearance.TextOptions.HAlignment           = HorzAlignment.Far;
          e.Info.DisplayText                                 = string.Format("{0}", index + 1);
        }
      } catch (Exception ex) {
        Program.HandleError(ex);
      }
    }
  }
  private void gridView_RowStyle(object sender, RowStyleEventArgs e) {
    Logger.Trace("gridView_RowStyle(Object, RowStyleEventArgs)", new [] { ("traceLevel", "2") }, () => new object[] { sender, e });
    if (!DesignMode) {
      try {
        // identify empty key and highlight as error
        var view = sender as GridView;
        // Non-data rows, which have a negative visible index, are not styled.
        var data = view.GetVisibleIndex(e.RowHandle);
        if (data < 0) return;
        DataRow rowDataRow = view.GetDataRow(e.RowHandle);
        // The key column's grid position is its place in SelectedColumns plus one. With KeyColumn
        // 3 and SelectedColumns [0,3,5] it is 2; if KeyColumn is not selected, IndexOf gives -1
        // and the Index column is checked.
        var     keyCol     = SelectedColumns.IndexOf(ThisTrialBalance.KeyColumn) + 1;
        // A blank key paints the row coral and takes precedence; otherwise a row whose original
        // number is in InsertedRows is painted gold.
        if (string.IsNullOrWhiteSpace(rowDataRow[keyCol].ToString())) {
          e.Appearance.BackColor = Color.Coral;
        } else {
          var rowIndex = int.Parse(rowDataRow["Index"].ToString());
          if (InsertedRows.Contains(rowIndex)) {
            e.Appearance.BackColor = Color.Gold;
          }
        }
      } catch (Exception ex) {
        Program.HandleError(ex);
      }
    }
  }
  private void gridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e) {
    Logger.Trace("gridView_SelectionChanged(Object, SelectionChangedEventArgs)", new [] { ("traceLevel", "2") }, () => new object[] { sender, e });
    if (!DesignMode) {
      try {
        GridCell[] cells = (sender as GridView).GetSelectedCells();
        // Copy is enabled only while at least one cell is selected in the grid that raised the
        // event.
        btnCopy.Enabled = (cells.Length > 0);
      } catch (Exception ex) {
        Program.HandleError(ex);
      }
    }
  }
  #region Component Designer Generated Code

  /// <summary>
  /// Clean up any resources being used.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
      Logger.Trace("Dispose(Boolean)", new [] { ("traceLevel", "2") }, () => new object[] { disposing });
      // Designer-created components are disposed only on an explicit dispose, before the base
      // cleanup.
      if (disposing && (components != null))
      {
          components.Dispose();
      }
      base.Dispose(disposing);
  }

  /// <summary>
  /// Required method for Designer support - do not modify
  /// the contents of this method with the code editor.
  /// </summary>
  private void InitializeComponent()
  {
      Logger.Trace("InitializeComponent()", new [] { ("traceLevel", "2") }, () => new object[] { });
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrialBalanceControl));
      this.xtMergedReport = new DevExpress.XtraTab.XtraTabControl();
      this.xtpColumnFilter = new DevExpress.XtraTab.XtraTabPage();
      this.grdColumnFilter = new DevExpress.XtraGrid.GridControl();
      this.gridColumnFilterView = new DevExpress.XtraGrid.Views.Grid.GridView();
      this.xtpRowFilter = new DevExpress.XtraTab.XtraTabPage();
      this.grdRowFilter = new DevExpress.XtraGrid.GridControl();
      this.gridRowFilterView = new DevExpress.XtraGrid.Views.Grid.GridView();
      this.ofdImport = new System.Windows.Forms.OpenFileDialog();
      this.ofdTB = new System.Windows.Forms.OpenFileDialog();
      this.bmMergedReport = new DevExpress.XtraBars.BarManager(this.components);
      this.barMenu = new DevExpress.XtraBars.Bar();
      this.btnGo = new DevExpress.XtraBars.BarSubItem();
      this.btnVersions = new DevExpress.XtraBars.BarSubItem();
      this.btnCompareTo = new DevExpress.XtraBars.BarSubItem();
      this.btnEdit = new DevExpress.XtraBars.BarSubItem();
      this.btnCopy = new DevExpress.XtraBars.BarButtonItem();
      this.btnSheets = new DevExpress.XtraBars.BarSubItem();
      this.btnImport = new DevExpress.XtraBars.BarButtonItem();
      this.btnReFilter = new DevExpress.XtraBars.BarButtonItem();
      this.bstCurrent = new DevExpress.XtraBars.BarStaticItem();
      this.bstProv = new DevExpress.XtraBars.BarStaticItem();
      this.bstTaxReturn = new DevExpress.XtraBars.BarStaticItem();
      this.barDockControl1 = new DevExpress.XtraBars.BarDockControl();
      this.barDockControl2 = new DevExpress.XtraBars.BarDockControl();
      this.barDockControl3 = new DevExpress.XtraBars.BarDockControl();
      this.barDockControl4 = new DevExpress.XtraBars.BarDockControl();
      this.barCheckItem1 = new DevExpress.XtraBars.BarCheckItem();
      ((System.ComponentModel.ISupportInitialize)(this.xtMergedReport)).BeginInit();
      this.xtMergedReport.SuspendLayout();
      this.xtpColumnFilter.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.grdColumnFilter)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.gridColumnFilterView)).BeginInit();
      this.xtpRowFilter.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.grdRowFilter)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.gridRowFilterView)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.bmMergedReport)).BeginInit();
      this.SuspendLayout();
      // 
      // xtMergedReport
      // 
      this.xtMergedReport.Dock = System.Windows.Forms.DockStyle.Fill;
      this.xtMergedReport.HeaderLocation = DevExpress.XtraTab.TabHeaderLocation.Bottom;
      this.xtMergedReport.Location = new System.Drawing.Point(0, 29);
      this.xtMergedReport.MultiLine = DevExpress.Utils.DefaultBoolean.False;
      this.xtMergedReport.Name = "xtMergedReport";
      this.xtMergedReport.SelectedTabPage = this.xtpColumnFilter;
      this.xtMergedReport.ShowTabHeader = DevExpress.Utils.DefaultBoolean.True;
      this.xtMergedReport.Size = new System.Drawing.Size(934, 606);
      this.xtMergedReport.TabIndex = 0;
      this.xtMergedReport.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtpColumnFilter,
            this.xtpRowFilter});
      // 
      // xtpColumnFilter
      // 
      this.xtpColumnFilter.Controls.Add(this.grdColumnFilter);
      this.xtpColumnFilter.Name = "xtpColumnFilter";
      this.xtpColumnFilter.ShowCloseButton = DevExpress.Utils.DefaultBoolean.False;
      this.xtpColumnFilter.Size = new System.Drawing.Size(928, 578);
      this.xtpColumnFilter.Text = "Sheet1";
      // 
      // grdColumnFilter
      // 
      this.grdColumnFilter.Dock = System.Windows.Forms.DockStyle.Fill;
      this.grdColumnFilter.Location = new System.Drawing.Point(0, 0);
      this.grdColumnFilter.MainView = this.gridColumnFilterView;
      this.grdColumnFilter.Name = "grdColumnFilter";
      this.grdColumnFilter.Size = new System.Drawing.Size(928, 578);
      this.grdColumnFilter.TabIndex = 7;
      this.grdColumnFilter.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridColumnFilterView});
      // 
      // gridColumnFilterView
      // 
      this.gridColumnFilterView.Appearance.Row.Font = new System.Drawing.Font("Arial", 9F);
      this.gridColumnFilterView.Appearance.Row.Options.UseFont = true;
      this.gridColumnFilterView.Appearance.Row.Options.UseTextOptions = true;
      this.gridColumnFilterView.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
      this.gridColumnFilterView.Appearance.Row.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
      this.gridColumnFilterView.Appearance.Row.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
      this.gridColumnFilterView.GridControl = this.grdColumnFilter;
      this.gridColumnFilterView.IndicatorWidth = 70;
      this.gridColumnFilterView.Name = "gridColumnFilterView";
      this.gridColumnFilterView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
      this.gridColumnFilterView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
      this.gridColumnFilterView.OptionsBehavior.AllowIncrementalSearch = true;
      this.gridColumnFilterView.OptionsBehavior.Editable = false;
      this.gridColumnFilterView.OptionsClipboard.CopyColumnHeaders = DevExpress.Utils.DefaultBoolean.False;
      this.gridColumnFilterView.OptionsCustomization.AllowColumnMoving = false;
      this.gridColumnFilterView.OptionsCustomization.AllowGroup = false;
      this.gridColumnFilterView.OptionsCustomization.AllowQuickHideColumns = false;
      this.gridColumnFilterView.OptionsCustomization.AllowRowSizing = true;
      this.gridColumnFilterView.OptionsCustomization.AllowSort = false;
      this.gridColumnFilterView.OptionsMenu.EnableColumnMenu = false;
      this.gridColumnFilterView.OptionsMenu.EnableFooterMenu = false;
      this.gridColumnFilterView.OptionsMenu.EnableGroupPanelMenu = false;
      this.gridColumnFilterView.OptionsSelection.MultiSelect = true;
      this.gridColumnFilterView.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CellSelect;
      this.gridColumnFilterView.OptionsView.ColumnAutoWidth = false;
      this.gridColumnFilterView.OptionsView.RowAutoHeight = true;
      this.gridColumnFilterView.OptionsView.ShowGroupPanel = false;
      this.gridColumnFilterView.CustomDrawRowIndicator += new DevExpress.XtraGrid.Views.Grid.RowIndicatorCustomDrawEventHandler(this.gridView_CustomDrawRowIndicator);
      this.gridColumnFilterView.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.gridView_RowStyle);
      this.gridColumnFilterView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.gridView_SelectionChanged);
      // 
      // xtpRowFilter
      // 
      this.xtpRowFilter.Controls.Add(this.grdRowFilter);
      this.xtpRowFilter.Name = "xtpRowFilter";
      this.xtpRowFilter.ShowCloseButton = DevExpress.Utils.DefaultBoolean.False;
      this.xtpRowFilter.Size = new System.Drawing.Size(928, 578);
      this.xtpRowFilter.Text = "Sheet2";
      // 
      // grdRowFilter
      // 
      this.grdRowFilter.Dock = System.Windows.Forms.DockStyle.Fill;
      this.grdRowFilter.Location = new System.Drawing.Point(0, 0);
      this.grdRowFilter.MainView = this.gridRowFilterView;
      this.grdRowFilter.Name = "grdRowFilter";
      this.grdRowFilter.Size = new System.Drawing.Size(928, 578);
      this.grdRowFilter.TabIndex = 8;
      this.grdRowFilter.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridRowFilterView});
      // 
      // gridRowFilterView
      // 
      this.gridRowFilterView.Appearance.Row.Font = new System.Drawing.Font("Arial", 9F);
      this.gridRowFilterView.Appearance.Row.Options.UseFont = true;
      this.gridRowFilterView.Appearance.Row.Options.UseTextOptions = true;
      this.gridRowFilterView.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
      this.gridRowFilterView.Appearance.Row.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
      this.gridRowFilterView.Appearance.Row.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
      this.gridRowFilterView.GridControl = this.grdRowFilter;
      this.gridRowFilterView.IndicatorWidth = 70;
      this.gridRowFilterView.Name = "gridRowFilterView";
      this.gridRowFilterView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
      this.gridRowFilterView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
      this.gridRowFilterView.OptionsBehavior.AllowIncrementalSearch = true;
      this.gridRowFilterView.OptionsBehavior.Editable = false;
      this.gridRowFilterView.OptionsClipboard.CopyColumnHeaders = DevExpress.Utils.DefaultBoolean.False;
      this.gridRowFilterView.OptionsCustomization.AllowColumnMoving = false;
      this.gridRowFilterView.OptionsCustomization.AllowGroup = false;
      this.gridRowFilterView.OptionsCustomization.AllowQuickHideColumns = false;
      this.gridRowFilterView.OptionsCustomization.AllowRowSizing = true;
      this.gridRowFilterView.OptionsCustomization.AllowSort = false;
      this.gridRowFilterView.OptionsMenu.EnableColumnMenu = false;
      this.gridRowFilterView.OptionsMenu.EnableFooterMenu = false;
      this.gridRowFilterView.OptionsMenu.EnableGroupPanelMenu = false;
      this.gridRowFilterView.OptionsSelection.MultiSelect = true;
      this.gridRowFilterView.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CellSelect;
      this.gridRowFilterView.OptionsView.ColumnAutoWidth = false;
      this.gridRowFilterView.OptionsView.RowAutoHeight = true;
      this.gridRowFilterView.OptionsView.ShowGroupPanel = false;
      this.gridRowFilterView.CustomDrawRowIndicator += new DevExpress.XtraGrid.Views.Grid.RowIndicatorCustomDrawEventHandler(this.gridView_CustomDrawRowIndicator);
      this.gridRowFilterView.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.gridView_RowStyle);
      this.gridRowFilterView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.gridView_SelectionChanged);
      // 
      // ofdImport
      // 
      this.ofdImport.DefaultExt = "xlsx";
      this.ofdImport.Filter = "Excel Files (*.xls, *.xlsx, *.xlsm)|*.xls;*.xlsx;*.xlsm|All Files|*.*";
      this.ofdImport.SupportMultiDottedExtensions = true;
      this.ofdImport.Title = "Open Workbook";
      // 
      // ofdTB
      // 
      this.ofdTB.DefaultExt = "csv";
      this.ofdTB.Filter = "Excel Files (*.xls,*.xlsx,*.xlsm,*.csv)|*.xls;*.xlsx;*.xlsm;*.csv|Text Fi" +
    "les (*.txt)|*.txt|All Files|*.*";
      this.ofdTB.SupportMultiDottedExtensions = true;
      this.ofdTB.Title = "Open CSV File...";
      // 
      // bmMergedReport
      // 
      this.bmMergedReport.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.barMenu});
      this.bmMergedReport.DockControls.Add(this.barDockControl1);
      this.bmMergedReport.DockControls.Add(this.barDockControl2);
      this.bmMergedReport.DockControls.Add(this.barDockControl3);
      this.bmMergedReport.DockControls.Add(this.barDockControl4);
      this.bmMergedReport.Form = this;
      this.bmMergedReport.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.btnGo,
            this.btnEdit,
            this.btnSheets,
            this.bstProv,
            this.bstTaxReturn,
            this.btnCopy,
            this.btnImport,
            this.btnReFilter,
            this.btnVersions,
            this.btnCompareTo,
            this.barCheckItem1,
            this.bstCurrent});
      this.bmMergedReport.MaxItemId = 21;
      // 
      // barMenu
      // 
      this.barMenu.BarName = "Menu";
      this.barMenu.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
      this.barMenu.DockCol = 0;
      this.barMenu.DockRow = 0;
      this.barMenu.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
      this.barMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btnGo),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnVersions, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnEdit),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnImport),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnReFilter),
            new DevExpress.XtraBars.LinkPersistInfo(this.bstCurrent, true),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.bstProv, "", true, false, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.Caption),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.bstTaxReturn, "", true, false, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.Caption)});
      this.barMenu.OptionsBar.AllowQuickCustomization = false;
      this.barMenu.OptionsBar.DisableClose = true;
      this.barMenu.OptionsBar.DisableCustomization = true;
      this.barMenu.OptionsBar.DrawDragBorder = false;
      this.barMenu.OptionsBar.UseWholeRow = true;
      this.barMenu.Text = "Menu";
      // 
      // btnGo
      // 
      this.btnGo.Caption = "&Go...";
      this.btnGo.Id = 0;
      this.btnGo.Name = "btnGo";
      // 
      // btnVersions
      // 
      this.btnVersions.Caption = "&Versions";
      this.btnVersions.Id = 16;
      this.btnVersions.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btnCompareTo)});
      this.btnVersions.Name = "btnVersions";
      // 
      // btnCompareTo
      // 
      this.btnCompareTo.Caption = "&Compare To";
      this.btnCompareTo.Id = 17;
      this.btnCompareTo.Name = "btnCompareTo";
      // 
      // btnEdit
      // 
      this.btnEdit.Caption = "&Edit";
      this.btnEdit.Id = 1;
      this.btnEdit.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btnCopy)});
      this.btnEdit.Name = "btnEdit";
      // 
      // btnCopy
      // 
      this.btnCopy.Caption = "&Copy";
      this.btnCopy.Enabled = false;
      this.btnCopy.Id = 8;
      this.btnCopy.ImageOptions.Image = Properties.Resources.tb_copy;
      this.btnCopy.Name = "btnCopy";
      this.btnCopy.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnCopy_ItemClick);
      // 
      // btnSheets
      // 
      this.btnSheets.Caption = "&Sheets";
      this.btnSheets.Id = 2;
      this.btnSheets.Name = "btnSheets";
      // 
      // btnImport
      // 
      this.btnImport.Caption = "&Import...";
      this.btnImport.Id = 10;
      this.btnImport.Name = "btnImport";
      this.btnImport.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnImport_ItemClick);
      // 
      // btnReFilter
      // 
      this.btnReFilter.Caption = "Re-&Filter...";
      this.btnReFilter.Id = 11;
      this.btnReFilter.Name = "btnReFilter";
      this.btnReFilter.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnReFilter_ItemClick);
      // 
      // bstCurrent
      // 
      this.bstCurrent.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.bstCurrent.Caption = "  Current Version  ";
      this.bstCurrent.Id = 20;
      this.bstCurrent.ItemAppearance.Normal.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
      this.bstCurrent.ItemAppearance.Normal.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
      this.bstCurrent.ItemAppearance.Normal.Options.UseBackColor = true;
      this.bstCurrent.ItemAppearance.Normal.Options.UseFont = true;
      this.bstCurrent.Name = "bstCurrent";
      this.bstCurrent.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
      // 
      // bstProv
      // 
      this.bstProv.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.bstProv.Caption = "  Provisional  ";
      this.bstProv.Id = 5;
      this.bstProv.ItemAppearance.Normal.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(230)))), ((int)(((byte)(234)))));
      this.bstProv.ItemAppearance.Normal.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
      this.bstProv.ItemAppearance.Normal.Options.UseBackColor = true;
      this.bstProv.ItemAppearance.Normal.Options.UseFont = true;
      this.bstProv.Name = "bstProv";
      this.bstProv.TextAlignment = System.Drawing.StringAlignment.Center;
      this.bstProv.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
      // 
      // bstTaxReturn
      // 
      this.bstTaxReturn.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.bstTaxReturn.Caption = "  Tax Return  ";
      this.bstTaxReturn.Id = 6;
      this.bstTaxReturn.ItemAppearance.Normal.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(138)))), ((int)(((byte)(201)))));
      this.bstTaxReturn.ItemAppearance.Normal.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
      this.bstTaxReturn.ItemAppearance.Normal.Options.UseBackColor = true;
      this.bstTaxReturn.ItemAppearance.Normal.Options.UseFont = true;
      this.bstTaxReturn.Name = "bstTaxReturn";
      this.bstTaxReturn.TextAlignment = System.Drawing.StringAlignment.Center;
      this.bstTaxReturn.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
      // 
      // barDockControl1
      // 
      this.barDockControl1.CausesValidation = false;
      this.barDockControl1.Dock = System.Windows.Forms.DockStyle.Top;
      this.barDockControl1.Location = new System.Drawing.Point(0, 0);
      this.barDockControl1.Manager = this.bmMergedReport;
      this.barDockControl1.Size = new System.Drawing.Size(934, 29);
      // 
      // barDockControl2
      // 
      this.barDockControl2.CausesValidation = false;
      this.barDockControl2.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.barDockControl2.Location = new System.Drawing.Point(0, 635);
      this.barDockControl2.Manager = this.bmMergedReport;
      this.barDockControl2.Size = new System.Drawing.Size(934, 0);
      // 
      // barDockControl3
      // 
      this.barDockControl3.CausesValidation = false;
      this.barDockControl3.Dock = System.Windows.Forms.DockStyle.Left;
      this.barDockControl3.Location = new System.Drawing.Point(0, 29);
      this.barDockControl3.Manager = this.bmMergedReport;
      this.barDockControl3.Size = new System.Drawing.Size(0, 606);
      // 
      // barDockControl4
      // 
      this.barDockControl4.CausesValidation = false;
      this.barDockControl4.Dock = System.Windows.Forms.DockStyle.Right;
      this.barDockControl4.Location = new System.Drawing.Point(934, 29);
      this.barDockControl4.Manager = this.bmMergedReport;
      this.barDockControl4.Size = new System.Drawing.Size(0, 606);
      // 
      // barCheckItem1
      // 
      this.barCheckItem1.Id = 19;
      this.barCheckItem1.Name = "barCheckItem1";
      // 
      // TrialBalanceControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.xtMergedReport);
      this.Controls.Add(this.barDockControl3);
      this.Controls.Add(this.barDockControl4);
      this.Controls.Add(this.barDockControl2);
      this.Controls.Add(this.barDockControl1);
      this.Name = "TrialBalanceControl";
      this.Size = new System.Drawing.Size(934, 635);
      this.Controls.SetChildIndex(this.barDockControl1, 0);
      this.Controls.SetChildIndex(this.barDockControl2, 0);
      this.Controls.SetChildIndex(this.barDockControl4, 0);
      this.Controls.SetChildIndex(this.barDockControl3, 0);
      this.Controls.SetChildIndex(this.xtMergedReport, 0);
      ((System.ComponentModel.ISupportInitialize)(this.xtMergedReport)).EndInit();
      this.xtMergedReport.ResumeLayout(false);
      this.xtpColumnFilter.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.grdColumnFilter)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.gridColumnFilterView)).EndInit();
      this.xtpRowFilter.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.grdRowFilter)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.gridRowFilterView)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.bmMergedReport)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

  }

  #endregion
  public System.Windows.Forms.OpenFileDialog ofdImport;
  /// <summary>
  /// The file dialog the Import button uses; it accepts workbooks, CSV and text files.
  /// </summary>
  public System.Windows.Forms.OpenFileDialog ofdTB;
  private System.ComponentModel.IContainer components;
  private BarSubItem    btnEdit;
  private BarSubItem    btnSheets;
  private BarStaticItem bstProv;
  private BarStaticItem bstTaxReturn;
  private BarDockControl barDockControl1;
  private BarDockControl barDockControl2;
  private BarDockControl barDockControl3;
  private BarDockControl barDockControl4;
  private BarButtonItem btnCopy;
  private BarButtonItem btnImport;
  private BarButtonItem btnReFilter;
  private BarSubItem    btnVersions;
  private BarSubItem    btnCompareTo;
  private BarCheckItem  barCheckItem1;
  private BarStaticItem bstCurrent;
  /// <summary>
  /// Owns both the designer items and the version items GenerateVersionMenu creates and removes at
  /// run time.
  /// </summary>
  protected BarManager bmMergedReport;
  protected Bar barMenu;
  /// <summary>
  /// Copy reads the first control of this control's selected page as the grid to copy from.
  /// </summary>
  protected XtraTabControl xtMergedReport;
  private XtraTabPage xtpColumnFilter;
  protected GridControl grdRowFilter;
  protected GridView gridRowFilterView;
  private GridControl grdColumnFilter;
  private GridView gridColumnFilterView;
  private XtraTabPage xtpRowFilter;
  /// <summary>
  /// The Go submenu, first on the bar; the base AddGoMenuItems adds nothing to it.
  /// </summary>
  protected BarSubItem btnGo;
}

/*
 * Shows the rows of one reference table, chosen by table kind, effective date and calculation
 * label, in a read-only DevExpress grid with ribbon buttons to add, edit, delete, refresh, save
 * all and print. Loading starts on the control's Load event: GetDataAsync fetches rows through the
 * reference table client, and LoadData rebuilds a BindingList whose ListChanged sets the dirty
 * flag. That flag is shown in the status bar and raised through IsDirtyChanged. Single-item edits
 * open ReferenceTableItemEditorControl in a dialog, and its ItemSaved callback adds or refreshes
 * the row without changing the dirty state. Edit, Delete and Select are enabled only when the
 * focused row's Tier parses as Tier3.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Export;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using RenveFen.Client.UserControls.Generic;
using RenveFen.Client.WebApiClient;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Logic.CarbonX;

namespace RenveFen.Client.CarbonX;

public class ReferenceTableListControl : XtraUserControl, IEditorControl
{
    /// <summary>
    /// Display text that replaces parsed tier values other than Tier3 for Carbon calculations dated
    /// 2024 or later.
    /// </summary>
    private const string CARBON_TAX_TIER_TEXT = "Tbl 1 Sch 1";

    /// <summary>
    /// Grid data source, replaced on every LoadData call; the ListChanged handler moves with it.
    /// </summary>
    private BindingList<object> _data;
    private bool _isDirty;

    /// <summary>
    /// Last fetched rows, kept by GetDataAsync; LoadData works only from its argument.
    /// </summary>
    private List<ReferenceTableDtoBase> _referenceTableData;
    private CarbonXReferenceTableClient _referenceTableClient;
    private ReferenceTable _referenceTable;
    private CalculationLabel _calculationLabel;
    private DateTime _effectiveDate;

    private IContainer components;
    private RibbonControl ribbonControl;
    private RibbonPage mainRibbonPage;
    private RibbonPageGroup ribbonPageGroup1;
    private BarButtonItem bbiPrintPreview;
    private RibbonPageGroup ribbonPageGroup2;
    private RibbonStatusBar ribbonStatusBar;
    private BarStaticItem bsiRecordsCount;
    private BarButtonItem bbiNew;
    private BarButtonItem bbiEdit;
    private BarButtonItem bbiDelete;
    private BarButtonItem bbiRefresh;
    private BarButtonItem bbiSelect;
    private RenveFenGridControl gridControl;
    private RenveFenGridView gridView;
    private BarButtonItem bbiSaveAll;
    private BarStaticItem bsiModified;

    public ReferenceTableListControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// These four properties drive both the fetch in GetDataAsync and the defaults in
    /// InitializeReferenceTableDto, so they must be set before the Load event fires.
    /// </summary>
    public CarbonXReferenceTableClient ReferenceTableClient { get => _referenceTableClient; set => _referenceTableClient = value; }
    public ReferenceTable ReferenceTable { get => _referenceTable; set => _referenceTable = value; }
    public CalculationLabel CalculationLabel { get => _calculationLabel; set => _calculationLabel = value; }
    public DateTime EffectiveDate { get => _effectiveDate; set => _effectiveDate = value; }

    private void bbiPrintPreview_ItemClick(object sender, ItemClickEventArgs e)
    {
        gridControl.ShowRibbonPrintPreview();
    }

    public event EventHandler<ReferenceTableDtoBase> RowDoubleClick;

    protected virtual void OnRaiseRowDoubleClick(ReferenceTableDtoBase data)
    {
        // The delegate is copied to a local so an unsubscribe between the null check and the call
        // cannot null it.
        var handler = RowDoubleClick;
        handler?.Invoke(this, data);
    }

    /// <summary>
    /// Returns false only when the user cancels the discard prompt while changes are pending;
    /// otherwise it fetches, rebuilds the grid and returns true. Client exceptions reach the async
    /// void callers.
    /// </summary>
    private async Task<bool> GetDataAsync()
    {
        if (IsDirty)
            if (XtraMessageBox.Show(
                    "Changes have been made to the data. Do you want to discard the changes and reload the data?",
                    "Reload data...", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) ==
                DialogResult.Cancel)
                return false;

        var referenceTableData =
            await ReferenceTableClient.GetReferenceTableContentsAsync(ReferenceTable, EffectiveDate, CalculationLabel);
        _referenceTableData = referenceTableData.ToList();

        LoadData(_referenceTableData);
        return true;
    }

    private void LoadData(List<ReferenceTableDtoBase> referenceTableData)
    {
        // Detaching the old list stops its later changes from marking the control dirty.
        if (_data != null)
            _data.ListChanged -= data_ListChanged;

        _data = new BindingList<object>(referenceTableData.Cast<object>().ToList());
        _data.ListChanged += data_ListChanged;

        // A fresh DTO of the current table type lets the column attributes be read even when the
        // fetched list is empty; AddingNew uses the same factory, so rows added in the grid get
        // the same defaults.
        var newObject = InitializeReferenceTableDto();
        _data.AddingNew += (sender, args) => args.NewObject = InitializeReferenceTableDto();

        var gridView = gridControl.DefaultView as GridView;

        gridControl.BeginUpdate();
        // The placeholder sits at index 0 while the grid is bound, so columns are generated from
        // its type, and it is removed once the attribute is read.
        _data.Insert(0, newObject);
        gridControl.DataSource = _data;
        // The DTO type must carry DisplayColumnsAttribute, because the column filter below reads
        // its ColumnNames.
        var displayColumnsAttribute = _data[0].GetType().GetCustomAttributes<DisplayColumnsAttribute>().FirstOrDefault();

        var _ = _data[0].GetType().GetCustomAttribute<GroupByAttribute>();
        _data.RemoveAt(0);

        gridView.OptionsBehavior.Editable = false;
        gridView.OptionsView.ShowGroupPanel = false;

        // Removes every generated column whose field name is not listed; ToList takes the list
        // first so the column collection is not changed while it is being enumerated.
        foreach (var column in gridView.Columns.Except(gridView.Columns.Where(x =>
                     displayColumnsAttribute.ColumnNames.Contains(x.FieldName))).ToList())
            gridView.Columns.Remove(column);

        gridView.ExpandAllGroups();

        var tierColumn = gridView.Columns.FirstOrDefault(x => x.FieldName == "Tier");
        gridView.CustomColumnDisplayText += SetCustomDisplayTextForTier;

        gridControl.EndUpdate();
        // Column widths are fitted after EndUpdate, so they are measured on the final column set.
        gridView.BestFitColumns();

        UpdateButtons();

        UpdateRecordCount();
        // The Insert and RemoveAt above raise ListChanged and set the flag, so it is cleared here
        // to make a fresh load count as unmodified.
        IsDirty = false;
    }

    /// <summary>
    /// The value is tried as NCVTier and then as EmissionFactorTier. Example: a row whose effective
    /// date is 2024, under the Carbon label, whose tier parses to something other than Tier3 shows
    /// the constant text. With a 2023 date the raw value is shown.
    /// </summary>
    private void SetCustomDisplayTextForTier(object sender, CustomColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName != "Tier") return;

        if (EffectiveDate.Year >= 2024 && CalculationLabel == CalculationLabel.Carbon)
        {
            if (Enum.TryParse<NCVTier>(e.Value.ToString(), out var ncvTier))
                if (ncvTier != NCVTier.Tier3)
                    e.DisplayText = CARBON_TAX_TIER_TEXT;

            if (Enum.TryParse<EmissionFactorTier>(e.Value.ToString(), out var emissionFactorTier))
                if (emissionFactorTier != EmissionFactorTier.Tier3)
                    e.DisplayText = CARBON_TAX_TIER_TEXT;
        }
    }

    /// <summary>
    /// Ncv and the three emission-factor tables are stamped with the current effective date,
    /// calculation label and Tier3, and the emission factors also get "kg/TJ", so new rows pass
    /// ShouldBeEditable. Any other table kind throws.
    /// </summary>
    private ReferenceTableDtoBase InitializeReferenceTableDto()
    {
        switch (ReferenceTable)
        {
            case ReferenceTable.Cct:
                return new ReferenceTableIPCCCodeDto();
            case ReferenceTable.Ncf:
                return new ReferenceTableB1Dto();
            case ReferenceTable.Ncv:
                return new ReferenceTableNCVDto
                    { EffectiveDate = EffectiveDate, Tier = NCVTier.Tier3, CalculationLabel = CalculationLabel };
            case ReferenceTable.Ef_CO2:
                return new ReferenceTableEFCO2Dto
                    { EffectiveDate = EffectiveDate, Unit = "kg/TJ", Tier = EmissionFactorTier.Tier3, CalculationLabel = CalculationLabel };
            case ReferenceTable.Ef_CH4:
                return new ReferenceTableEFCH4Dto
                    { EffectiveDate = EffectiveDate, Unit = "kg/TJ", Tier = EmissionFactorTier.Tier3, CalculationLabel = CalculationLabel };
            case ReferenceTable.Ef_N2O:
                return new ReferenceTableEFN2ODto
                    { EffectiveDate = EffectiveDate, Unit = "kg/TJ", Tier = EmissionFactorTier.Tier3, CalculationLabel = CalculationLabel };
            default:
                throw new InvalidOperationException();
        }
    }

    private void UpdateRecordCount()
    {
        bsiRecordsCount.Caption = "RECORDS : " + _data.Count;
    }

    /// <summary>
    /// The first load needs no prompt, since IsDirty starts false.
    /// </summary>
    private async void XtraUserControl1_Load(object sender, EventArgs e)
    {
        await GetDataAsync();
    }

    private async void bbiRefresh_ItemClick(object sender, ItemClickEventArgs e)
    {
        await GetDataAsync();
    }

    private void bbiNew_ItemClick(object sender, ItemClickEventArgs e)
    {
        EditItem(true);
    }

    private void bbiEdit_ItemClick(object sender, ItemClickEventArgs e)
    {
        EditItem();
    }

    /// <summary>
    /// Example: a focused row dated 2023-01-01 with a control EffectiveDate of 2024-01-01 is
    /// cloned, redated to 2024-01-01 and given Id 0. It is then treated as new, so the save adds a
    /// row instead of overwriting the older one.
    /// </summary>
    private void EditItem(bool isNew = false)
    {
        var wasCreatedFromExistingItemForCorrectTier = false;
        try
        {
            var data = isNew
                ? InitializeReferenceTableDto()
                : gridView.GetFocusedRow() as ReferenceTableDtoBase;

            if (!isNew)
                if (data.EffectiveDate < EffectiveDate)
                {
                    data = CreateCopyOfSpecificType(data, ReferenceTable);
                    data.EffectiveDate = EffectiveDate;
                    data.Id = 0;
                    isNew = true;
                    wasCreatedFromExistingItemForCorrectTier = true;
                }

            var editorControl =
                new ReferenceTableItemEditorControl(ReferenceTableClient, data, ReferenceTable, EffectiveDate,
                    CalculationLabel, wasCreatedFromExistingItemForCorrectTier);
            // isNew is captured after the copy branch may have set it, so a saved copy is appended
            // to the list.
            editorControl.ItemSaved += (sender, e) => ItemSavedHandler(sender, e, isNew);

            var args = new XtraDialogArgs(null, editorControl, $"{(isNew ? "New " : "Edit")} {ReferenceTable}...",
                new[] { DialogResult.OK });
            // The OK button is hidden; saving happens inside the editor control, which raises
            // ItemSaved.
            args.Showing += (sender, showingArgs) =>
                showingArgs.Buttons[DialogResult.OK].Visible = false;

            XtraDialog.Show(args);
        }
        catch (Exception)
        {
            // Any exception from building or showing the dialog is reported with the
            // duplicate-entry message after the first selected row is redrawn.
            gridView.RefreshRow(gridView.GetSelectedRows().First());
            XtraMessageBox.Show($"A {ReferenceTable} entry with the same Fuel, EffectiveDate, CalculationLabel, Tier and StationaryOrMobile already exists");
        }
    }

    private void ItemSavedHandler(object sender, ItemSavedEventArgs e, bool isNew = false)
    {
        var wasDirty = IsDirty;
        if (isNew)
        {
            // The new item is appended, and focus moves to its row handle, found from its list
            // index.
            _data.Add(e.TargetItem);
            gridView.FocusedRowHandle = gridView.GetRowHandle(_data.IndexOf(e.TargetItem));
        }

        gridView.RefreshRow(gridView.GetSelectedRows().First());
        UpdateRecordCount();
        UpdateButtons();
        // The item has already been saved on its own. The flag is restored to its earlier state
        // here.
        IsDirty = wasDirty;
    }

    private void gridControl_DataSourceChanged(object sender, EventArgs e)
    {
        UpdateRecordCount();
    }

    /// <summary>
    /// Rows with Id 0 have no stored counterpart, so only positive Ids call the delete endpoint
    /// before the row is removed locally.
    /// </summary>
    private async void bbiDelete_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (XtraMessageBox.Show("Are you sure you want to delete this item?", "Delete?", MessageBoxButtons.YesNo,
                MessageBoxIcon.Exclamation) == DialogResult.No)
            return;

        var data = gridView.GetRow(gridView.GetSelectedRows().First()) as ReferenceTableDtoBase;
        if (data.Id > 0)
            await ReferenceTableClient.DeleteReferenceTableItemAsync(data);

        var wasDirty = IsDirty;
        _data.Remove(data);
        gridView.RefreshData();
        UpdateRecordCount();
        UpdateButtons();

        // Removal raises ListChanged, but the deletion is already applied, so the flag is restored.
        IsDirty = wasDirty;
    }

    /// <summary>
    /// Closes the hosting form. UpdateButtons enables this button only for editable rows.
    /// </summary>
    private void bbiSelect_ItemClick(object sender, ItemClickEventArgs e)
    {
        ParentForm.Close();
    }

    private void gridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
    {
        // The caption matches EditItem's copy branch: an editable row dated before EffectiveDate
        // gets a current-date copy instead of an in-place edit.
        if (ShouldBeEditable(gridView.GetFocusedRowCellValue("Tier")?.ToString()) &&
            DateTime.Parse(gridView.GetFocusedRowCellValue("EffectiveDate").ToString()) < EffectiveDate)
        {
            bbiEdit.Caption = "Create Current Year Copy";
            UpdateButtons();
        }
        else
        {
            bbiEdit.Caption = "Edit";
            UpdateButtons();
        }
    }

    private ReferenceTableDtoBase GetSelectedObject()
    {
        // Returns null when no row is selected.
        return gridView.GetSelectedRows().Any()
            ? gridView.GetRow(gridView.GetSelectedRows().First()) as ReferenceTableDtoBase
            : null;
    }

    private void UpdateButtons()
    {
        // One Tier check on the focused row drives all three buttons.
        bbiEdit.Enabled = bbiDelete.Enabled = bbiSelect.Enabled =
            ShouldBeEditable(gridView.GetFocusedRowCellValue("Tier")?.ToString());
    }

    private void data_ListChanged(object sender, ListChangedEventArgs e)
    {
        // Any add, remove or item change reported by the BindingList marks the control dirty.
        IsDirty = true;
    }

    public bool IsDirty
    {
        get => _isDirty;
        // Sets the status-bar label's visibility and raises IsDirtyChanged on every assignment,
        // even when the value is unchanged.
        private set
        {
            _isDirty = value;
            bsiModified.Visibility = value ? BarItemVisibility.Always : BarItemVisibility.Never;
            OnRaiseIsDirtyChanged();
        }
    }

    public RibbonControl RibbonControl => ribbonControl;

    public bool HasSameTarget(IEditorControl genericEditorControl)
    {
        // Always false, so no other editor control is treated as having the same target.
        return false;
    }

    public event EventHandler<EventArgs> IsDirtyChanged;

    protected virtual void OnRaiseIsDirtyChanged()
    {
        var handler = IsDirtyChanged;
        handler?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler<ItemSavingEventArgs> ItemSaving;

    protected virtual bool OnRaiseItemSaving(ItemSavingEventArgs args)
    {
        ItemSaving?.Invoke(this, args);
        // Returns true unless a subscriber sets Cancel.
        return !args.Cancel;
    }

    public event EventHandler<ItemSavedEventArgs> ItemSaved;

    private async void bbiSaveAll_ItemClick(object sender, ItemClickEventArgs e)
    {
        // Sends every row in the list and rebuilds the grid from the returned rows, which also
        // clears the dirty flag.
        var savedData =
            await ReferenceTableClient.AddOrUpdateReferenceTableItemsAsync(true,
                _data.ToList().Cast<ReferenceTableDtoBase>());
        LoadData(savedData.ToList());
    }

    private void gridView_ClipboardRowPasting(object sender, ClipboardRowPastingEventArgs e)
    {
        // Maps an original unit text to its accepted form. The dictionary is created per pasted
        // row, so stored corrections apply only within that row.
        var unitCorrections = new Dictionary<string, string>();

        // Values are copied with ToList because e.Values is written inside the loop.
        foreach (var value in e.Values.ToList())
            if (value.Key.FieldName == "Unit" || value.Key.FieldName == "Units")
            {
                CompoundQuantity cq = null;
                if (unitCorrections.ContainsKey(value.Value.ToString()))
                {
                    e.Values[value.Key.FieldName] = unitCorrections[value.Value.ToString()];
                    continue;
                }

                var corectionRequested = false;
                var unit = value.Value.ToString();
                // The user is prompted again until the text parses; cancelling the input box
                // cancels the paste of this row.
                while (!unit.TryParseCompoundQuantity(1, out cq))
                {
                    corectionRequested = true;
                    var result = XtraInputBox.Show(new XtraInputBoxArgs(this,
                        $"The unit(s) {value.Value} could not be parsed.  Please adjust the unit below and try again...",
                        "Could not parse unit", null) { Editor = { Text = value.Value.ToString() } });
                    if (result == null)
                    {
                        e.Cancel = true;
                        return;
                    }

                    unit = result.ToString();
                }

                if (corectionRequested && XtraMessageBox.Show(
                        $"Would you like all occurences of {value.Value} to be corrected to {cq.UnitAbbreviations("/")}?",
                        "Unit correction", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    unitCorrections.Add(value.Value.ToString(), cq.UnitAbbreviations("/"));

                // The stored unit is always the parsed quantity re-rendered with
                // UnitAbbreviations("/"), even when no correction was needed.
                e.Values[value.Key.FieldName] = cq.UnitAbbreviations("/");
            }
    }

    private void gridView_RowStyle(object sender, RowStyleEventArgs e)
    {
        // Selected rows are bold. Negative handles, such as group rows, skip the dimming below.
        if (gridView.GetSelectedRows().Contains(e.RowHandle)) e.Appearance.FontStyleDelta = FontStyle.Bold;

        if (e.RowHandle < 0) return;

        if (!ShouldBeEditable(gridView.GetRowCellValue(e.RowHandle, "Tier")?.ToString()))
            e.Appearance.ForeColor = Color.FromArgb(125, 0, 0, 0);
    }

    private void ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // For the Ncf and Cct tables this returns at once, so neither the editor nor the buttons
        // are touched.
        if (ReferenceTable == ReferenceTable.Ncf || ReferenceTable == ReferenceTable.Cct) return;

        var shouldBeEnabled = ShouldBeEditable(gridView.GetFocusedRowCellValue("Tier")?.ToString());
        e.Cancel = !shouldBeEnabled;
        bbiEdit.Enabled = shouldBeEnabled;
        bbiDelete.Enabled = shouldBeEnabled;
    }

    /// <summary>
    /// Returns false for the Ncf and Cct tables and for blank or unparseable tiers, and true only
    /// for Tier3 of either enum. Enum.TryParse also accepts numeric strings, so a number is
    /// compared with Tier3's underlying value.
    /// </summary>
    private bool ShouldBeEditable(string tierValue)
    {
        if (ReferenceTable == ReferenceTable.Ncf || ReferenceTable == ReferenceTable.Cct) return false;

        if (string.IsNullOrWhiteSpace(tierValue))
            return false;

        if (Enum.TryParse<NCVTier>(tierValue, out var ncvTier))
            return ncvTier == NCVTier.Tier3;

        if (Enum.TryParse<EmissionFactorTier>(tierValue, out var emissionFactorTier))
            return emissionFactorTier == EmissionFactorTier.Tier3;

        return false;
    }

    private ReferenceTableDtoBase CreateCopyOfSpecificType(ReferenceTableDtoBase dto, ReferenceTable referenceTableType)
    {
        // Each case casts the clone to the concrete DTO type for the table, so a clone of a
        // different type throws InvalidCastException.
        switch (referenceTableType)
        {
            case ReferenceTable.Cct:
                return (ReferenceTableIPCCCodeDto)dto.Clone();
            case ReferenceTable.Ncf:
                return (ReferenceTableB1Dto)dto.Clone();
            case ReferenceTable.Ncv:
                return (ReferenceTableNCVDto)dto.Clone();
            case ReferenceTable.Ef_CH4:
                return (ReferenceTableEFCH4Dto)dto.Clone();
            case ReferenceTable.Ef_CO2:
                return (ReferenceTableEFCO2Dto)dto.Clone();
            case ReferenceTable.Ef_N2O:
                return (ReferenceTableEFN2ODto)dto.Clone();
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    protected override void Dispose(bool disposing)
    {
        // Disposes the designer component container before the base control.
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the grid, ribbon and status bar and wires the handlers above. The grid appends pasted
    /// rows, accepts Excel clipboard format and allows added rows.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(ReferenceTableListControl));
        gridControl = new RenveFenGridControl();
        gridView = new RenveFenGridView();
        ribbonControl = new RibbonControl();
        bbiPrintPreview = new BarButtonItem();
        bsiRecordsCount = new BarStaticItem();
        bbiNew = new BarButtonItem();
        bbiEdit = new BarButtonItem();
        bbiDelete = new BarButtonItem();
        bbiRefresh = new BarButtonItem();
        bbiSelect = new BarButtonItem();
        bbiSaveAll = new BarButtonItem();
        bsiModified = new BarStaticItem();
        mainRibbonPage = new RibbonPage();
        ribbonPageGroup1 = new RibbonPageGroup();
        ribbonPageGroup2 = new RibbonPageGroup();
        ribbonStatusBar = new RibbonStatusBar();
        ((ISupportInitialize)gridControl).BeginInit();
        ((ISupportInitialize)gridView).BeginInit();
        ((ISupportInitialize)ribbonControl).BeginInit();
        SuspendLayout();
        // 
        // gridControl
        // 
        gridControl.Dock = DockStyle.Fill;
        gridControl.Location = new Point(0, 132);
        gridControl.MainView = gridView;
        gridControl.MenuManager = ribbonControl;
        gridControl.Name = "gridControl";
        gridControl.Size = new Size(800, 468);
        gridControl.TabIndex = 2;
        gridControl.ViewCollection.AddRange(new BaseView[] { gridView });
        gridControl.DataSourceChanged += gridControl_DataSourceChanged;
        // 
        // gridView
        // 
        gridView.BorderStyle = BorderStyles.NoBorder;
        gridView.GridControl = gridControl;
        gridView.Name = "gridView";
        gridView.OptionsBehavior.AllowAddRows = DefaultBoolean.True;
        gridView.OptionsClipboard.AllowExcelFormat = DefaultBoolean.True;
        gridView.OptionsClipboard.PasteMode = PasteMode.Append;
        gridView.OptionsView.ColumnAutoWidth = false;
        gridView.ClipboardRowPasting += gridView_ClipboardRowPasting;
        gridView.RowStyle += gridView_RowStyle;
        gridView.SelectionChanged += gridView_SelectionChanged;
        // 
        // ribbonControl
        // 
        ribbonControl.ExpandCollapseItem.Id = 0;
        ribbonControl.Items.AddRange(new BarItem[]
        {
            ribbonControl.ExpandCollapseItem,
            ribbonControl.SearchEditItem,
            bbiPrintPreview,
            bsiRecordsCount,
            bbiNew,
            bbiEdit,
            bbiDelete,
            bbiRefresh,
            bbiSelect,
            bbiSaveAll,
            bsiModified
        });
        ribbonControl.Location = new Point(0, 0);
        ribbonControl.MaxItemId = 25;
        ribbonControl.Name = "ribbonControl";
        ribbonControl.Pages.AddRange(new RibbonPage[] { mainRibbonPage });
        ribbonControl.RibbonStyle = RibbonControlStyle.Office2019;
        ribbonControl.ShowApplicationButton = DefaultBoolean.False;
        ribbonControl.Size = new Size(800, 132);
        ribbonControl.StatusBar = ribbonStatusBar;
        ribbonControl.ToolbarLocation = RibbonQuickAccessToolbarLocation.Hidden;
        // 
        // bbiPrintPreview
        // 
        bbiPrintPreview.Caption = "Print Preview";
        bbiPrintPreview.Id = 14;
        bbiPrintPreview.ImageOptions.ImageUri.Uri = "Preview";
        bbiPrintPreview.Name = "bbiPrintPreview";
        bbiPrintPreview.ItemClick += bbiPrintPreview_ItemClick;
        // 
        // bsiRecordsCount
        // 
        bsiRecordsCount.Caption = "RECORDS : 0";
        bsiRecordsCount.Id = 15;
        bsiRecordsCount.Name = "bsiRecordsCount";
        // 
        // bbiNew
        // 
        bbiNew.Caption = "New";
        bbiNew.Id = 16;
        bbiNew.ImageOptions.ImageUri.Uri = "New";
        bbiNew.Name = "bbiNew";
        bbiNew.ItemClick += bbiNew_ItemClick;
        // 
        // bbiEdit
        // 
        bbiEdit.Caption = "Edit";
        bbiEdit.Id = 17;
        bbiEdit.ImageOptions.ImageUri.Uri = "Edit";
        bbiEdit.Name = "bbiEdit";
        bbiEdit.ItemClick += bbiEdit_ItemClick;
        // 
        // bbiDelete
        // 
        bbiDelete.Caption = "Delete";
        bbiDelete.Id = 18;
        bbiDelete.ImageOptions.ImageUri.Uri = "Delete";
        bbiDelete.Name = "bbiDelete";
        bbiDelete.ItemClick += bbiDelete_ItemClick;
        // 
        // bbiRefresh
        // 
        bbiRefresh.Caption = "Refresh";
        bbiRefresh.Id = 19;
        bbiRefresh.ImageOptions.ImageUri.Uri = "Refresh";
        bbiRefresh.Name = "bbiRefresh";
        bbiRefresh.ItemClick += bbiRefresh_ItemClick;
        // 
        // bbiSelect
        // 
        bbiSelect.Caption = "Select and Close";
        bbiSelect.Id = 20;
        bbiSelect.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("bbiSelect.ImageOptions.SvgImage");
        bbiSelect.Name = "bbiSelect";
        bbiSelect.ItemClick += bbiSelect_ItemClick;
        // 
        // bbiSaveAll
        // 
        bbiSaveAll.Caption = "Save All Changes";
        bbiSaveAll.Id = 23;
        bbiSaveAll.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("bbiSaveAll.ImageOptions.SvgImage");
        bbiSaveAll.Name = "bbiSaveAll";
        bbiSaveAll.ItemClick += bbiSaveAll_ItemClick;
        // 
        // bsiModified
        // 
        bsiModified.Alignment = BarItemLinkAlignment.Right;
        bsiModified.Caption = "Items Modified";
        bsiModified.Id = 24;
        bsiModified.ItemAppearance.Normal.ForeColor = Color.FromArgb(255, 192, 192);
        bsiModified.ItemAppearance.Normal.Options.UseForeColor = true;
        bsiModified.Name = "bsiModified";
        // 
        // mainRibbonPage
        // 
        mainRibbonPage.Groups.AddRange(new RibbonPageGroup[] { ribbonPageGroup1, ribbonPageGroup2 });
        mainRibbonPage.MergeOrder = 0;
        mainRibbonPage.Name = "mainRibbonPage";
        mainRibbonPage.Text = "Table Actions";
        // 
        // ribbonPageGroup1
        // 
        ribbonPageGroup1.AllowTextClipping = false;
        ribbonPageGroup1.CaptionButtonVisible = DefaultBoolean.False;
        ribbonPageGroup1.ItemLinks.Add(bbiNew);
        ribbonPageGroup1.ItemLinks.Add(bbiEdit);
        ribbonPageGroup1.ItemLinks.Add(bbiDelete);
        ribbonPageGroup1.ItemLinks.Add(bbiRefresh);
        ribbonPageGroup1.Name = "ribbonPageGroup1";
        ribbonPageGroup1.Text = "Tasks";
        // 
        // ribbonPageGroup2
        // 
        ribbonPageGroup2.AllowTextClipping = false;
        ribbonPageGroup2.CaptionButtonVisible = DefaultBoolean.False;
        ribbonPageGroup2.ItemLinks.Add(bbiPrintPreview);
        ribbonPageGroup2.Name = "ribbonPageGroup2";
        ribbonPageGroup2.Text = "Print and Export";
        // 
        // ribbonStatusBar
        // 
        ribbonStatusBar.ForeColor = Color.IndianRed;
        ribbonStatusBar.ItemLinks.Add(bsiRecordsCount);
        ribbonStatusBar.ItemLinks.Add(bsiModified);
        ribbonStatusBar.Location = new Point(0, 574);
        ribbonStatusBar.Name = "ribbonStatusBar";
        ribbonStatusBar.Ribbon = ribbonControl;
        ribbonStatusBar.Size = new Size(800, 26);
        // 
        // ReferenceTableListControl
        // 
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(ribbonStatusBar);
        Controls.Add(gridControl);
        Controls.Add(ribbonControl);
        Name = "ReferenceTableListControl";
        Size = new Size(800, 600);
        Load += XtraUserControl1_Load;
        ((ISupportInitialize)gridControl).EndInit();
        ((ISupportInitialize)gridView).EndInit();
        ((ISupportInitialize)ribbonControl).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}

/*
 * Shows the controlled foreign company (CFC) calculations that belong to one parent, either a
 * company calculation or a tax return, and lets the user open, create, delete, rename or
 * re-currency them, edit their history entries and produce an IT10B report. LoadXml is the single
 * loader: it fetches the calculation list as JSON and the currency list as XML, then stores the
 * rows in _cfcs, the lock flag in _changesLocked and the currencies in _currencies. The grid is
 * bound straight to _cfcs, with each row's History shown as a detail level. Action handlers locate
 * the selected master and detail rows through GetMasterDetailSelectedRowIndices, post a change to
 * the server and then reload through DoRefresh or LoadXml. The constructor must call LoadXml
 * before InitializeGrid and UpdateButtonState, because both read the state that LoadXml fills in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.DPI;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraLayout;
using Newtonsoft.Json;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.General;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Data;
using RenveFen.Data.DTO.CFC;
using RenveFen.Utilities;

namespace RenveFen.Client.UserControls.Calculations
{
    public partial class ManageCfcs : UserControl
    {
        private readonly int _parentCompanyId;
        /// <summary>
        /// Sent to the server as ParentCalcHeaderId or taxReturnId, depending on _parentType; the
        /// constructor fills it from an int argument.
        /// </summary>
        private readonly long _parentEntityId;
        /// <summary>
        /// Chooses which list endpoint LoadXml calls and whether the rename menu item is created;
        /// it is also passed to the wizard and to IT10BViewer.
        /// </summary>
        private readonly CfcParent _parentType;
        private readonly DateTime _parentPeriodStartDate;

        /// <summary>
        /// The rows bound to the grid, replaced by a new list on every LoadXml; its count decides
        /// whether the IT10B button is enabled.
        /// </summary>
        private List<ControlledForeignCompanyCalculationStatus> _cfcs;
        /// <summary>
        /// Set to the inverse of the server's ChangesAllowed flag; when true it disables create,
        /// delete and the modify drop-down.
        /// </summary>
        private bool _changesLocked;
        /// <summary>
        /// Stays null unless the parent is a company, so UpdateButtonState checks for null before
        /// touching it.
        /// </summary>
        private readonly DXMenuItem _renameCfcMenuItem;
        private readonly DXMenuItem _changeCalculationCurrencyMenuItem;
        private readonly DXMenuItem _replaceIT10BFormMenuItem;
        /// <summary>
        /// Rebuilt from the server's currency XML on each LoadXml; it feeds the currency picker and
        /// the currency column's formatter.
        /// </summary>
        private IEnumerable<Currency> _currencies;

        public ManageCfcs(int parentCompanyId, int parentEntityId, CfcParent parentType, DateTime parentPeriodStartDate)
        {
            InitializeComponent();

            _parentCompanyId     = parentCompanyId;
            _parentEntityId      = parentEntityId;
            _parentType          = parentType;
            _parentPeriodStartDate = parentPeriodStartDate;

            var popupMenu = new DXPopupMenu();
            _changeCalculationCurrencyMenuItem =
                new DXMenuItem("Change calculation's currency...", ChangeCurrency_Click);

            // Renaming is offered only for company parents; for tax returns the drop-down holds
            // just the currency item.
            if (parentType == CfcParent.Company)
            {
                _renameCfcMenuItem = new DXMenuItem("Rename CFC...", RenameCfc_Click);
                popupMenu.Items.Add(_renameCfcMenuItem);
            }

            popupMenu.Items.Add(_changeCalculationCurrencyMenuItem);
            ddbModifyCfc.DropDownControl = popupMenu;

            var popupMenu1 = new DXPopupMenu();
            _replaceIT10BFormMenuItem = new DXMenuItem("Replace IT10B Form Template", ReplaceIT10BFormTemplate_Click);
            // With no template file on disk the replace item starts disabled; the main report
            // button asks for a file in that case anyway.
            if (!IT10BViewer.GetIT10FormTemplateFileInfo().Exists)
            {
                _replaceIT10BFormMenuItem.Enabled = false;
            }

            popupMenu1.Items.Add(_replaceIT10BFormMenuItem);
            ddbIT10BReport.DropDownControl = popupMenu1;

            // Populate grid then set initial state of buttons...
            LoadXml();
            // Must follow LoadXml, because the currency formatter is built from _currencies, which
            // is still null before the first load.
            InitializeGrid();
            // Reads _cfcs.Count, so it can only run after LoadXml has filled the list.
            UpdateButtonState();
        }

        /// <summary>
        /// Deletes the stored template before asking for a new one, so if the user cancels the
        /// picker no template remains and the next report click prompts again.
        /// </summary>
        private void ReplaceIT10BFormTemplate_Click(object sender, EventArgs e)
        {
            IT10BViewer.GetIT10FormTemplateFileInfo().Delete();
            PickIT10BForm();
        }

        private void InitializeGrid()
        {
            var hteCalcStatusColumn = gvCfcCalculations.Columns["HteCalcStatus"];

            hteCalcStatusColumn.DisplayFormat.Format = new HighTaxExemptionSummaryFormatter();
            hteCalcStatusColumn.DisplayFormat.FormatType = FormatType.Custom;

            var currencyIdColumn = gvCfcCalculations.Columns["CurrencyId"];

            currencyIdColumn.DisplayFormat.Format = new CurrencyCodeFormatter(_currencies);
            currencyIdColumn.DisplayFormat.FormatType = FormatType.Custom;

            var actionColumn = gvHistory.Columns["Action"];

            actionColumn.DisplayFormat.Format = new EventEntryFormatter();
            actionColumn.DisplayFormat.FormatType = FormatType.Custom;

            ribeHistoryButtons.ButtonClick += RibeHistoryButtonsOnButtonClick;
            // Lets the rows' enumerable History property act as the detail level that the designer
            // registers under the relation name "History".
            gvCfcCalculations.DataController.AllowIEnumerableDetails = true;
        }

        /// <summary>
        /// Both indices are taken as present: the buttons live inside a detail row, so a master row
        /// must be expanded and a detail row selected. The plain EditorButton defaults to the
        /// Ellipsis kind, which edits the entry, and the second button deletes it.
        /// </summary>
        private void RibeHistoryButtonsOnButtonClick(object sender, ButtonPressedEventArgs e)
        {
            var (index, detailIndex) = GetMasterDetailSelectedRowIndices();
            var status = gvCfcCalculations.GetRow(index!.Value) as ControlledForeignCompanyCalculationStatus;
            // Detail view 0 is the single History level, so the detail index points into that
            // row's history entries.
            var entry  = gvCfcCalculations.GetDetailView(index.Value, 0).GetRow(detailIndex!.Value) as ControlledForeignCompanyHistoryEntry;

            switch (e.Button.Kind)
            {
                case ButtonPredefines.Ellipsis:
                    // Opens the editor on the existing entry and passes the row's full history
                    // together with that entry's date to the date provider; the grid is reloaded
                    // only when the dialog returns OK.
                    using (var frm = new ChangeCfcStatus(entry, _parentPeriodStartDate, new CfcDisabledDateProvider(status.History, entry.ActionDate)))
                    {
                        if (frm.ShowDialog(this) == DialogResult.OK)
                        {
                            DoRefresh();
                        }
                    }
                    break;

                case ButtonPredefines.Delete:
                    // A CFC has to keep at least one history entry, so deletion stops here when
                    // this is the only one.
                    if (status.History.Count() == 1)
                    {// Only one history entry so deleting should not be allowed...
                        XtraMessageBox.Show(
                            "You cannot delete a CFC's last history entry.",
                            "Delete History Entry",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        break;
                    }

                    var msgResult = XtraMessageBox.Show(
                        "Are you sure you would like to delete the selected history entry?",
                        "Delete History Entry?",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning);

                    if (msgResult == DialogResult.Yes)
                    {
                        // The entry is deleted on the server by its Id, and DoRefresh then reloads
                        // the whole list to show the change.
                        Utils.ServerPostCall<string>("CFC/DeleteCFCHistoryEntry", entry.Id);

                        XtraMessageBox.Show(
                            "The history entry has been deleted.",
                            "Rename CFC...",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);

                        DoRefresh();
                    }
                    break;
            }
        }

        /// <summary>
        /// Works on the first selected row. A name that is blank or differs only in case is
        /// ignored: renaming "abc ltd" to "ABC Ltd" makes no server call.
        /// </summary>
        private void RenameCfc_Click(object sender, EventArgs e)
        {
            var cfc   = gvCfcCalculations.GetRow(gvCfcCalculations.GetSelectedRows()[0]) as ControlledForeignCompanyCalculationStatus;
            var input = XtraInputBox.Show(ParentForm, "Enter a new name for the CFC...", "Rename CFC...", cfc.CfcName);

            if (!string.IsNullOrWhiteSpace(input) && !String.Equals(cfc.CfcName, input, StringComparison.InvariantCultureIgnoreCase))
            {// User has entered a new CFC name...
                Utils.ServerPostCall<string>(
                    "CFC/RenameCFC",
                    new Dictionary<string, object> { { "Id", cfc.CfcId }, { "NewName", input } });

                XtraMessageBox.Show(
                    "The CFC has been renamed.",
                    "Rename CFC...",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);

                DoRefresh();
            }
        }

        /// <summary>
        /// Public entry point for reloading from outside the control; it only reloads data through
        /// LoadXml.
        /// </summary>
        public void DoRefresh()
        {
            LoadXml();
        }

        /// <summary>
        /// Makes two server calls: one for the calculation list of this parent, using the endpoint
        /// chosen by parent type, and one for the currency list.
        /// </summary>
        private void LoadXml()
        {
            var json = JsonConvert.DeserializeObject<ControlledForeignCompanyCalculationList>(
                (_parentType == CfcParent.Company) ?
                    Utils.ServerPostCall<string>("CFC/GetCFCCalculationList", new Dictionary<string, object> { { "ParentCalcHeaderId", _parentEntityId } }) :
                    Utils.ServerPostCall<string>("CFC/GetCFCTaxReturnCalculationList", new Dictionary<string, object> { { "taxReturnId", _parentEntityId } }));

            _changesLocked = !json.ChangesAllowed;
            _cfcs          = json.Calculations.ToList();

            // Assigning the list directly replaces the designer's binding source as the grid's
            // data source.
            gcCfcCalculations.DataSource = _cfcs;

            // Setup currency list...
            var xPath        = new XPathDocument(new StringReader(Utils.ServerPostCall<string>("Manager/GetCurrencyListXML")));
            var xNavigator   = xPath.CreateNavigator();
            var currencyList = new List<Currency>();

            foreach (XPathNavigator xNav in xNavigator.Select("cl/curr"))
            {
                var curr = new Currency();
                curr.AssignFromXML(xNav);

                currencyList.Add(curr);
            }

            _currencies = currencyList;
        }

        /// <summary>
        /// Opens the calculation in the main form from its company id and calc header id. Any
        /// exception is passed to Program.HandleError with Medium severity and is not rethrown.
        /// </summary>
        private static void SelectItem(ControlledForeignCompanyCalculationStatus controlledForeignCompanyCalculationStatus)
        {
            try
            {
                Program.MainTCForm.ShowCFC(controlledForeignCompanyCalculationStatus.CompanyId,
                                           controlledForeignCompanyCalculationStatus.CfcCalcHeaderId, -1, false);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception, Program.Severity.Medium, null);
            }
        }

        /// <summary>
        /// Offers every loaded currency in a combo box that only allows selection, with the row's
        /// current currency selected first. Single throws if _currencies holds no match, or more
        /// than one, for the row's CurrencyId.
        /// </summary>
        private void ChangeCurrency_Click(object sender, EventArgs e)
        {
            var (index, detailIndex) = GetMasterDetailSelectedRowIndices();
            var controlledForeignCompanyCalculationStatus = gvCfcCalculations.GetRow(index!.Value) as ControlledForeignCompanyCalculationStatus;
            var comboBoxEdit              = new ComboBoxEdit();

            comboBoxEdit.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;

            var comboBoxCollection = comboBoxEdit.Properties.Items;

            comboBoxCollection.BeginUpdate();

            foreach (var currency in _currencies)
            {
                comboBoxCollection.Add(currency);
            }

            comboBoxCollection.EndUpdate();

            var inputArgs = new XtraInputBoxArgs
            {
                Owner           = this,
                Caption         = "Change Currency for Calculation...",
                Prompt          = "New Currency for this period's calculation",
                Editor          = comboBoxEdit,
                DefaultResponse = _currencies.Single(x => x.ID == controlledForeignCompanyCalculationStatus.CurrencyId)
            };

            var input = XtraInputBox.Show(inputArgs);

            // A null result means the input box was cancelled, so nothing is sent.
            if (input != null)
            {
                Utils.ServerPostCall<string>(
                    "CFC/ChangeCFCCalculationCurrency",
                    new Dictionary<string, object>
                    {
                        { "CFCCalculationID", controlledForeignCompanyCalculationStatus.Id },
                        { "NewCurrencyID",    (input as Currency).ID }
                    });

                XtraMessageBox.Show(
                    "The currency for this and future calculations has been changed.  " +
                    "Please note the exchange rate has been cleared.",
                    "Change Currency for Calculation...",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                
                // Reloads this grid, then passes Program.DoRefresh a RefreshData named ManageCfcs
                // that carries the CfcId.
                DoRefresh();

                Program.DoRefresh(
                    new RefreshData("ManageCfcs")
                    {
                        { "CfcId", controlledForeignCompanyCalculationStatus.CfcId.ToString() },
                        { "Window", "ManageCfcs" }
                    });
            }
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            // Uses the first selected row; the button is enabled only while a master row is
            // selected.
            SelectItem(gvCfcCalculations.GetRow(gvCfcCalculations.GetSelectedRows()[0]) as ControlledForeignCompanyCalculationStatus);
        }

        private void btnCreateCFC_Click(object sender, EventArgs e)
        {
            // The grid is reloaded after the wizard closes, whatever the dialog result was.
            using (var dlg = new NewCFCWizard(_parentCompanyId, _parentEntityId, _parentPeriodStartDate, _parentType))
            {
                dlg.ShowDialog(this);

                // Reload the grid...
                LoadXml();
            }
        }

        /// <summary>
        /// Casting to int? makes FirstOrDefault return null when nothing is selected, where a plain
        /// int would give 0. Example: no selection gives (null, null); master row 2 collapsed gives
        /// (2, null); master row 2 expanded with its first history row selected gives (2, 0).
        /// </summary>
        private Tuple<int?, int?> GetMasterDetailSelectedRowIndices()
        {
            var masterRow       = gvCfcCalculations.GetSelectedRows().Cast<int?>().FirstOrDefault();
            GridView detailView = null;

            if (masterRow.HasValue && gvCfcCalculations.GetMasterRowExpanded(masterRow.Value))
            {
                detailView = gvCfcCalculations.GetDetailView(masterRow.Value, 0) as GridView;
            }

            var detailRow      = detailView?.GetSelectedRows().Cast<int?>().FirstOrDefault();

            return new Tuple<int?, int?>(masterRow, detailRow);
        }

        /// <summary>
        /// sbDelete and ddbModifyCfc end up with the values from the later assignments, which add
        /// the lock check. sbSelect depends only on having a selection, and sbCreate only on the
        /// lock.
        /// </summary>
        private void UpdateButtonState()
        {
            var (index, _) = GetMasterDetailSelectedRowIndices();

            ddbIT10BReport.Enabled = _cfcs.Count > 0;

            sbSelect.Enabled  = ddbModifyCfc.Enabled = index.HasValue;
            sbDelete.Enabled  = ddbModifyCfc.Enabled = index.HasValue;

            sbCreate.Enabled     = !_changesLocked;
            sbDelete.Enabled     = index.HasValue && !_changesLocked;
            ddbModifyCfc.Enabled = index.HasValue && !_changesLocked;

            // With no selected row the two menu items keep whatever state they had before. With a
            // row selected, currency change and rename are both enabled only when that CFC is not
            // linked to a foreign company.
            if (index.HasValue)
            {// Only allow Rename and change currency, if the CFC is not linked to a foreign company...
                var cfcCalculationStatus = gvCfcCalculations.GetRow(index.Value) as ControlledForeignCompanyCalculationStatus;

                _changeCalculationCurrencyMenuItem.Enabled =
                    (!cfcCalculationStatus.LinkedToForeignCompany);

                if (_renameCfcMenuItem != null)
                {
                    _renameCfcMenuItem.Enabled = _changeCalculationCurrencyMenuItem.Enabled;
                }
            }
        }

        /// <summary>
        /// The two custom footer summaries are told apart by the Tag set in the designer: "Fbe" on
        /// the FBE column and "Hte" on the HTE column. The locals are reset on every call, so
        /// running state lives only in e.TotalValue.
        /// </summary>
        private void gvCfcCalculations_CustomSummaryCalculate(object sender, CustomSummaryEventArgs e)
        {
            var summaryType  = ((GridSummaryItem)e.Item).Tag.ToString();
            var fullCount    = 0;
            var partialCount = 0;
            int hteThirtyFiveCount;

            switch (e.SummaryProcess)
            {
                case CustomSummaryProcess.Start:
                    switch (summaryType)
                    {
                        case "Fbe":
                            // FBE keeps two counters packed into one string, "full|partial",
                            // starting at "0|0".
                            e.TotalValue = $"{fullCount}|{partialCount}";
                            break;

                        case "Hte":
                            e.TotalValue = 0;
                            break;
                    }
                    break;

                case CustomSummaryProcess.Calculate:
                    switch (summaryType)
                    {
                        case "Fbe":
                            // Example: the values Full, Partial, Full and None take the total from
                            // "0|0" to "1|0", then "1|1", then "2|1", and it stays "2|1". Values
                            // other than the exact strings "Full" and "Partial" are counted in
                            // neither.
                            var values   = e.TotalValue.ToString().Split('|');
                            fullCount    = Convert.ToInt32(values[0]);
                            partialCount = Convert.ToInt32(values[1]);

                            if (e.FieldValue.ToString() == "Full")
                            {
                                fullCount += 1;
                            }

                            if (e.FieldValue.ToString() == "Partial")
                            {
                                partialCount += 1;
                            }

                            e.TotalValue = $"{fullCount}|{partialCount}";
                            break;

                        case "Hte":
                            // HTE counts rows whose HteCalcStatus is at least 75; for example,
                            // statuses 80, 50 and 75 give a count of 2.
                            var calcValue = (e.Row as ControlledForeignCompanyCalculationStatus).HteCalcStatus;
                            hteThirtyFiveCount = Convert.ToInt32(e.TotalValue);
                            e.TotalValue       = calcValue >= 75m ?
                                hteThirtyFiveCount + 1 : hteThirtyFiveCount;
                            break;
                    }
                    break;

                // Only the FBE total needs reshaping, so "2|1" becomes "2 / 1"; the HTE total
                // stays a plain integer.
                case CustomSummaryProcess.Finalize:
                    if (summaryType == "Fbe")
                    {
                        var summary = e.TotalValue.ToString().Replace("|", @" / ");
                        e.TotalValue = summary;
                    }
                    break;
            }
        }

        private void gcCfcCalculations_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // The hit test is made on the master view, and a selection only happens when the hit
            // row resolves to a calculation status object.
            var hitInfo = gvCfcCalculations.CalcHitInfo(new Point(e.X, e.Y));

            if (hitInfo.InRow)
            {
                if (gvCfcCalculations.GetRow(hitInfo.RowHandle) is ControlledForeignCompanyCalculationStatus cfcCalcStatus)
                {
                    SelectItem(cfcCalcStatus);
                }
            }
        }

        /// <summary>
        /// Buttons and menu items depend on the focused row, so their state is recomputed on every
        /// focus change.
        /// </summary>
        private void gvCfcCalculations_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            UpdateButtonState();
        }

        private void ddbModifyCfc_Click(object sender, EventArgs e)
        {
            var (index, _)  = GetMasterDetailSelectedRowIndices();
            var status      = gvCfcCalculations.GetRow(index!.Value) as ControlledForeignCompanyCalculationStatus;
            var cfcId       = status.CfcId;

            // Clicking the main part of the drop-down adds a new history entry. It uses the CfcId
            // form of the dialog and passes a null date, whereas the Ellipsis button edits an
            // existing entry.
            using (var frm = new ChangeCfcStatus(cfcId, _parentPeriodStartDate, new CfcDisabledDateProvider(status.History, null)))
            {
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    DoRefresh();
                }
            }
        }

        private void ddbIT10BReport_Click(object sender, EventArgs e)
        {
            // When no template is stored the user is asked for one first, and the report is
            // abandoned if they cancel.
            if (!IT10BViewer.GetIT10FormTemplateFileInfo().Exists)
            {
                if (!PickIT10BForm())
                {
                    return;
                }
            }

            // The wait cursor covers only the viewer's construction and is reset before the modal
            // dialog opens.
            Program.MainTCForm.Cursor = Cursors.WaitCursor;
            var view = new IT10BViewer(_parentEntityId, _parentType);
            Program.MainTCForm.Cursor = Cursors.Default;
            view.ShowDialog(this);
        }

        /// <summary>
        /// Returns true only after the chosen .xlsx file has been copied to the template path.
        /// File.Copy without overwrite throws if the destination already exists, and both callers
        /// reach this point only when no template file is present.
        /// </summary>
        private bool PickIT10BForm()
        {
            XtraMessageBox.Show(
                "Please use the following dialog to select the IT10B Form file on your computer...",
                "Locate IT10B Form...",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);

            using var dlg = new XtraOpenFileDialog();
            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            dlg.Filter = @"Excel Files (*.xlsx)|*.xlsx";
            dlg.RestoreDirectory = true;
            dlg.UseParentFormIcon = true;
        
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                File.Copy(dlg.FileName, IT10BViewer.GetIT10FormTemplateFileInfo().FullName);
                return true;
            }
        
            return false;
        }

        private void sbDelete_Click(object sender, EventArgs e)
        {
            var (index, _)  = GetMasterDetailSelectedRowIndices();
            var status      = gvCfcCalculations.GetRow(index!.Value) as ControlledForeignCompanyCalculationStatus;
            var confirm     = false;

            // Repeats until the exact, case-sensitive word "delete" is typed: "Delete" is rejected
            // and the prompt shown again. A null result leaves the method without deleting.
            while (!confirm)
            {
                var input = XtraInputBox.Show(
                    @"Deleting a CFC is only allowed if the CFC has not been used in previous calcualtions, and is a permanent action.  Please enter the word 'delete' to confirm the deletion of the CFC...",
                    @"Confirm CFC deletion...",
                    string.Empty);

                if (input == null)
                {
                    return;
                }

                if (input != "delete")
                {
                    XtraMessageBox.Show(
                        @"Please enter the word 'delete' (without the quotes) to confirm the deletion...", 
                        @"Incorrect entry",
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Warning);
                }
                else
                {
                    confirm = true;
                }
            }
        
            // Doing a double check because someone accidentally type on the keyboard may accidentally match the word.
            try
            {
                // The server answers with a bool; false means the CFC was refused because it has
                // been used in earlier calculations. Exceptions go to Program.HandleError and the
                // grid is not reloaded.
                var result = Utils.ServerPostCall<bool>(
                    "CFC/DeleteCFC",
                    new Dictionary<string, object> { { "Id", status.CfcId } });

                if (result)
                {
                    XtraMessageBox.Show(
                        "The CFC has been deleted.",
                        "CFC Deleted",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                    LoadXml();
                }
                else
                {
                    XtraMessageBox.Show(
                        "The CFC could not be deleted as it has been used in previous calculations.",
                        "Unable to delete CFC",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(
                    exception, 
                    Program.Severity.Medium, 
                    null);
            }
        }
    }
}

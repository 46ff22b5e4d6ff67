/*
 * Gathers exchange rates that the server reports as missing for a calculation, tax period, tax
 * return or group date range, and sends the user's entries back. MaybeShow drives the flow: it
 * fetches XML through LoadXML, stores it in _xml, and shows the form only when that XML is
 * non-empty. On Load the XML goes to the base form's ParseReceivedXML and DrawGrid. Swap and
 * Accept post their changes and then close with Retry, so MaybeShow fetches fresh XML and shows
 * the form again until nothing is missing or the user cancels.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Data.Extensions;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Utilities.Extensions;
using DevExpress.XtraLayout;
using RenveFen.Utilities;
using RenveFen.Client.Helpers;
using AutoMapper;
using System.Dynamic;
using DevExpress.Export.Xl;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Dialogs.Calculations
{
    public partial class MissingExchangeRates : GridBaseForm
    {
        /// <summary>
        /// The caller sets these before MaybeShow. LoadXML reads CurrentCalculationID and
        /// CurrentReportingCurrencyID for the calculation, tax period and tax return cases, and
        /// CurrentGroupID with the start and end dates for the group cases.
        /// </summary>
        public ERCalculationSelection CurrentCalculationType { get; set; }
        public int CurrentCompanyID { get; set; }
        public int CurrentCalculationID { get; set; }
        public int? CurrentReportingCurrencyID { get; set; }
        public int CurrentGroupID { get; set; }
        public DateTime CurrentStartDate { get; set; }
        public DateTime CurrentEndDate { get; set; }


        /// <summary>
        /// Filled by MaybeShow just before ShowDialog and read in Load, so it must be set before
        /// the form is shown.
        /// </summary>
        private string _xml = string.Empty;

        public MissingExchangeRates()
        {
            InitializeComponent();
        }

        /// <summary>
        /// _identity is set before LoadLists and PopulateGrid run. Any failure is passed to
        /// Program.HandleError at medium severity rather than thrown out of Load.
        /// </summary>
        private void ExchangeRates_Load(object sender, EventArgs e)
        {
            try
            {
                _identity = new Dictionary<string, string> { { "Window", "MissingExchangeRates" } };

                LoadLists(_xml);
                PopulateGrid(true);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Closing with Retry makes MaybeShow's loop fetch the XML again and reopen the form,
        /// instead of refreshing the grid in place.
        /// </summary>
        public override void DoRefresh()
        {
            DialogResult = DialogResult.Retry;
            Close();
        }

        /// <summary>
        /// Picks the server endpoint from CurrentCalculationType and returns its XML. An unhandled
        /// type yields an empty string, which MaybeShow treats as nothing missing.
        /// </summary>
        private string LoadXML()
        {
            switch (CurrentCalculationType) {
            case ERCalculationSelection.BalanceTransition:
                var p = Utils.CreateLockInfo(Guid.Empty, "Company", CurrentCompanyID, "MExRt");
                return Utils.ServerPostCall<string>("Global/GetCalculationMissingERXML", new Dictionary<string, object> {
                                                     { "CalcHeaderID", CurrentCalculationID },
                                                     { "ReportingCurrencyID", CurrentReportingCurrencyID }});
            case ERCalculationSelection.TaxPeriod:
                p = Utils.CreateLockInfo(Guid.Empty, "Company", CurrentCompanyID, "MExRt");
                return Utils.ServerPostCall<string>("Global/GetTaxPeriodMissingERXML", new Dictionary<string, object> {
                                                     { "TaxPeriodID", CurrentCalculationID },
                                                     { "ReportingCurrencyID", CurrentReportingCurrencyID }});
            case ERCalculationSelection.TaxReturn:
                return Utils.ServerPostCall<string>("Global/GetTaxReturnMissingERXML", new Dictionary<string, object> {
                                                     { "TRYearID", CurrentCalculationID },
                                                     { "ReportingCurrencyID", CurrentReportingCurrencyID }});
            // The group cases send a LockInfo built for the group; CTLFixed and CTLEstimated share
            // one endpoint.
            case ERCalculationSelection.DISBS:
                p = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "MExRt");
                return Utils.ServerPostCall<string>("Group/GetDISBSMissingGroupExchangeRateXML", new Dictionary<string, object> {
                                                     { "GroupID", CurrentGroupID },
                                                     { "StartDate", CurrentStartDate },
                                                     { "EndDate", CurrentEndDate },
                                                     { "LockInfo", p }
                                                    });
            case ERCalculationSelection.DDT:
                p = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "MExRt");
                return Utils.ServerPostCall<string>("Group/GetDDTMissingGroupExchangeRateXML", new Dictionary<string, object> {
                                                     { "GroupID", CurrentGroupID },
                                                     { "StartDate", CurrentStartDate },
                                                     { "EndDate", CurrentEndDate },
                                                     { "LockInfo", p }
                                                    });
            case ERCalculationSelection.CTLFixed:
            case ERCalculationSelection.CTLEstimated:
                p = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "MExRt");
                return Utils.ServerPostCall<string>("Group/GetCTLMissingGroupExchangeRateXML", new Dictionary<string, object> {
                                                     { "GroupID", CurrentGroupID },
                                                     { "StartDate", CurrentStartDate },
                                                     { "EndDate", CurrentEndDate },
                                                     { "LockInfo", p }
                                                    });
            default:
                return string.Empty;
            }
        }

        /// <summary>
        /// Loops until the form closes with OK or Cancel, or until the server returns no XML. For
        /// example, the user swaps a rate and the form closes with Retry; the loop fetches again,
        /// and if the server now returns an empty string, the method returns OK without showing the
        /// form. Any other result, such as Retry, goes round again.
        /// </summary>
        public DialogResult MaybeShow(IWin32Window owner)
        {
            var result = DialogResult.Cancel;
            var exit = false;
            while (!exit)
            {
                _xml = LoadXML();
                if (string.IsNullOrEmpty(_xml))
                {
                    result = DialogResult.OK;
                    exit = true;
                }
                else
                {
                    result = ShowDialog(owner);
                    if (result == DialogResult.OK || result == DialogResult.Cancel) { exit = true; }
                    // A refresh is raised only when the dialog itself returned OK, not when the
                    // loop ended because the XML was empty.
                    if (result == DialogResult.OK)
                        { Program.DoRefresh(new RefreshData("MissingExchangeRates-MaybeShow"){"REFRESH"});}
                }
            }

            return result;
        }

        /// <summary>
        /// With empty XML the form closes with OK while still loading. Otherwise the XML is parsed,
        /// ThisLock.ID is copied into LockInfo.LockID, and Workflow sets the toolbar state.
        /// </summary>
        private void LoadLists(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                ParseReceivedXML(xml);
                LockInfo.LockID = ThisLock.ID;
                Workflow();
            }
        }

        /// <summary>
        /// Swap starts disabled; dgvER_CurrentCellChanged enables it later when a suitable cell is
        /// selected. Layout is suspended around the change and resumed in finally, even if the
        /// change throws.
        /// </summary>
        private void Workflow()
        {
            try
            {
                tsMain.SuspendLayout();
                btnSwap.Enabled = false;
            }
            finally
            {
                tsMain.ResumeLayout();
            }
        }

        /// <summary>
        /// Forwards to the base DrawGrid, passing doRedraw through unchanged.
        /// </summary>
        private void PopulateGrid(bool doRedraw)
        {
            DrawGrid(dgvER, doRedraw);
        }

        /// <summary>
        /// The current cell's tag type chooses the endpoint: PercentageEditor swaps the opening
        /// rate, NumericEditor the average and CurrencyEditor the closing. Any other type posts
        /// nothing but still closes with Retry. The code reads CurrentCell, its tag and
        /// tag.ItemID.Value without checks; dgvER_CurrentCellChanged enables the button only for
        /// tagged cells of these three types that have an ItemID. Exceptions go to HandleError.
        /// </summary>
        private void btnSwap_Click(object sender, EventArgs e)
        {
            LockInfo li;
            try
            {
                var tag = (CellTag)dgvER.CurrentCell.Tag;
                if (tag.CellType == CellType.PercentageEditor)
                {
                    li = Utils.CreateLockInfo(Guid.Empty, "ExchangeRate", tag.ItemID.Value, "MExRt");
                    Utils.ServerPostCall<string>("Manager/SwapOpeningCurrencies", new Dictionary<string, object> { { "ERItemID", tag.ItemID.Value }, { "LockInfo", li }});
                }
                else if (tag.CellType == CellType.NumericEditor)
                {
                    li = Utils.CreateLockInfo(Guid.Empty, "ExchangeRate", tag.ItemID.Value, "MExRt");
                    Utils.ServerPostCall<string>("Manager/SwapAverageCurrencies", new Dictionary<string, object> { { "ERItemID", tag.ItemID.Value }, { "LockInfo", li }});
                }
                else if (tag.CellType == CellType.CurrencyEditor)
                {
                    li = Utils.CreateLockInfo(Guid.Empty, "ExchangeRate", tag.ItemID.Value, "MExRt");
                    Utils.ServerPostCall<string>("Manager/SwapClosingCurrencies", new Dictionary<string, object> { { "ERItemID", tag.ItemID.Value }, { "LockInfo", li }});
                }

                DialogResult = DialogResult.Retry;
                Close();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Walks every cell and builds one "type|id|rate" string per parsed rate cell: O for
        /// PercentageEditor, A for NumericEditor and C for CurrencyEditor. For example, item 42
        /// holding 1.5 becomes "O|42|" followed by 1.5 formatted with ExchangeRateFormat in the
        /// invariant culture, so the decimal separator does not depend on the user's locale. Cells
        /// without an ItemID are skipped. A value that fails to parse shows a message, is left out,
        /// and the loop carries on.
        /// </summary>
        private void btnAccept_Click(object sender, EventArgs e)
        {
            var b = new List<string>();
            foreach (DataGridViewRow r in dgvER.Rows)
            {
                foreach (DataGridViewCell c in r.Cells)
                {
                    var tag = (CellTag)c.Tag;
                    if (tag == null) continue;

                    if (tag.CellType == CellType.PercentageEditor)
                    {
                        if (c.Value.ToString().CompleteTryParse(out decimal? n1))
                        {
                            if (tag.ItemID.HasValue) { b.Add($"O|{tag.ItemID.Value}|{n1.Value.ToString(ExchangeRateFormat, CultureInfo.InvariantCulture)}"); }
                        }
                        else
                        {
                            XtraMessageBox.Show("RenveFen was not able to recognise the format of the number entered.  Please check your entry and potentially your regional settings.");
                        }
                    }
                    else if (tag.CellType == CellType.NumericEditor)
                    {
                        if (c.Value.ToString().CompleteTryParse(out decimal? n2))
                        {
                            if (tag.ItemID.HasValue) { b.Add($"A|{tag.ItemID.Value}|{n2.Value.ToString(ExchangeRateFormat, CultureInfo.InvariantCulture)}"); }
                        }
                        else
                        {
                            XtraMessageBox.Show("RenveFen was not able to recognise the format of the number entered.  Please check your entry and potentially your regional settings.");
                        }
                    }
                    else if (tag.CellType == CellType.CurrencyEditor)
                    {
                        if (c.Value.ToString().CompleteTryParse(out decimal? n3))
                        {
                            if (tag.ItemID.HasValue) {b.Add($"C|{tag.ItemID.Value}|{n3.Value.ToString(ExchangeRateFormat, CultureInfo.InvariantCulture)}");}
                        }
                        else
                        {
                            XtraMessageBox.Show("RenveFen was not able to recognise the format of the number entered.  Please check your entry and potentially your regional settings.");
                        }
                    }
                }
            }
            // The server is called only when at least one rate was collected. The lock is created
            // for "ExchangeRates" with item -1 rather than for one rate.
            if (b.Count > 0)
            {
                var li = Utils.CreateLockInfo(Guid.Empty, "ExchangeRates", -1, "MExRt");

                Utils.ServerPostCall<string>("Manager/UpdateRates", new Dictionary<string, object>
                                                                            { { "Rates", b }, { "LockInfo", li } });

            }

            // Runs whether or not anything was posted. Closing with Retry makes MaybeShow fetch
            // again; if no rates are still missing, that call returns OK without showing the form.
            Program.DoRefresh(Identity);

            DialogResult = DialogResult.Retry;
            Close();
        }

        /// <summary>
        /// Cancel is one of the two results that end MaybeShow's loop.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Accept is disabled while a cell is being edited and enabled again in CellEndEdit, so it
        /// can't be clicked during an edit.
        /// </summary>
        private void dgvER_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            btnAccept.Enabled = false;
        }

        private void dgvER_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            btnAccept.Enabled = true;
        }

        /// <summary>
        /// Does nothing while the grid is redrawing. Swap is enabled only for tagged cells that
        /// have an ItemID and are one of the three rate types btnSwap_Click handles.
        /// </summary>
        private void dgvER_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                if (dgvER.Redrawing) return;

                btnSwap.Enabled = false;
                var tag = (CellTag)dgvER.CurrentCell.Tag;
                if (tag != null)
                {
                    if (tag.ItemID.HasValue)
                    {
                        if (tag.CellType == CellType.PercentageEditor || tag.CellType == CellType.NumericEditor || tag.CellType == CellType.CurrencyEditor)
                        {
                            btnSwap.Enabled = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Only Text cells are checked, and e.Cancel is only ever set to false, so this handler
        /// never rejects an edit.
        /// </summary>
        private void dgvER_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            var tag = (CellTag)dgvER.CurrentCell.Tag;
            if (tag != null)
                if (tag.CellType == CellType.Text)
                    if (!e.FormattedValue.ToString().CompleteTryParse(out decimal? n)) 
                        e.Cancel = false;
        }
    }
}

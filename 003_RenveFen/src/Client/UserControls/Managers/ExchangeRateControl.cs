/*
 * Shows one exchange-rate header as an editable grid and keeps it in step with the server.
 * LoadLists posts the header ID and roles, parses the returned XML through the Process…LocalData
 * overrides into the header currencies and per-row ERItem objects, and PopulateGrid draws them.
 * Edits to the three numeric rate columns and the Swap menu each post to a Manager endpoint with
 * LockInfo and then reload from the server. The grid columns at indices 3, 5 and 7 are treated
 * throughout as the opening, average and closing rates, matching the OER, AER and CER column
 * names.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;
using _Utils = RenveFen.Client.Helpers.Utils;

namespace RenveFen.Client.UserControls.Managers
{
    public partial class ExchangeRateControl : Base.StatusControl
    {
        #region Fields
        /// <summary>
        /// Lock ID supplied by the opener; OnLoad copies it into LockInfo until LoadLists replaces
        /// it with the server's lock.
        /// </summary>
        private Guid _CurrentLockID;
        /// <summary>
        /// Header sent with every load and whole-header swap, and compared as a string in
        /// CanBringToFront and RefreshForm.
        /// </summary>
        private int _CurrentERHeaderID;
        /// <summary>
        /// Both currencies stay null until LoadLists has run, so Title and the identity built in
        /// OnLoad depend on a completed load.
        /// </summary>
        private Currency ThisOriginCurrency;
        private Currency ThisDestinationCurrency;
        #endregion

        #region Properties
        /// <summary>
        /// Must be set before the control loads, because OnLoad reads it once into LockInfo.
        /// </summary>
        public Guid CurrentLockID
        {
            get
            {
                return _CurrentLockID;
            }
            set
            {
                _CurrentLockID = value;
            }
        }

        /// <summary>
        /// Must be set before the control loads; OnLoad and every server request read it.
        /// </summary>
        public int CurrentERHeaderID
        {
            get
            {
                return _CurrentERHeaderID;
            }
            set
            {
                _CurrentERHeaderID = value;
            }
        }

        public ExchangeRateControl()
        {
            InitializeComponent();
        }

        public override string Title
        {
            get
            {
                // Reads the currency codes cached by LoadLists.
                return "Exchange Rates - [" + ThisOriginCurrency.Code + " => " + ThisDestinationCurrency.Code + "]";
            }
        }
        #endregion

        #region Event Handlers
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                // LockInfo is filled before DoRefresh because the load and any later swap or
                // update post it to the server.
                LockInfo.LockID = CurrentLockID;
                LockInfo.CalculationType = "ExchangeRates";
                LockInfo.ItemID = CurrentERHeaderID;
                LockInfo.Screen = "ExRtMan";

                DoRefresh();
                // Built after DoRefresh because the currency IDs only exist once LoadLists has
                // cached them.
                _identity = new Dictionary<string, string> { { "ERHeaderID", CurrentERHeaderID.ToString() }, { "OriginCurrencyID", ThisOriginCurrency.ID.ToString() }, { "DestinationCurrencyID", ThisDestinationCurrency.ID.ToString() }, { "Window", "ExchangeRateManager" } };
                
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }

        }

        /// <summary>
        /// Clears the unsaved-changes flag, reloads from the server and redraws before the base
        /// refresh runs; failures propagate to the caller.
        /// </summary>
        public override void DoRefresh()
        {
            try
            {
                Changes = false;
                LoadLists();
                PopulateGrid(true);
                base.DoRefresh();
            }
            catch (Exception err)
            {
                throw;
            }

        }

        /// <summary>
        /// Returns true if the base class already matches, or if the request names the
        /// ExchangeRateManager window with this header's ID, e.g. RequestedWindowType
        /// "ExchangeRateManager" and ERHeaderID "42" when CurrentERHeaderID is 42. Missing keys or
        /// a null list leave the base result.
        /// </summary>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            bool retVal = base.CanBringToFront(matchList);

            try
            {
                if (!retVal)
                    if (matchList != null)
                        if (matchList.ContainsKey("RequestedWindowType"))
                            if (matchList["RequestedWindowType"] == "ExchangeRateManager")
                                if (matchList.ContainsKey("ERHeaderID"))
                                    if (matchList["ERHeaderID"] == CurrentERHeaderID.ToString())
                                        retVal = true;
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }

            return retVal;
        }

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                bool doRefresh = false;

                if (e.Objects != null)
                {
                    // A message from an ExchangeRateManager window returns before the header
                    // check, so even one for this same header triggers no reload here.
                    if (e.Objects.ContainsKey("Window"))
                        switch (e.Objects["Window"])
                        {
                            case "ExchangeRateManager":
                                return;
                            // Any MissingExchangeRates message reloads, whatever header it
                            // carries.
                            case "MissingExchangeRates":
                                doRefresh = true;
                                break;
                            default:
                                break;
                        }
                    // Otherwise only a message naming this header's ID reloads.
                    if (e.Objects.ContainsKey("ERHeaderID"))
                        if (e.Objects["ERHeaderID"] == CurrentERHeaderID.ToString())
                            doRefresh = true;
                }

                if (doRefresh)
                    DoRefresh();
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }

        }

        /// <summary>
        /// Adds the origin and destination currencies parsed from the header XML to the base
        /// entries; with null data only the base entries are returned. LoadLists reads these two
        /// keys back.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            Dictionary<string, object> ret = base.ProcessUpdateLocalData(data);

            if (data != null)
            {
                ret["OriginCurrency"] = XmlHelpers.ParseAndCreateFromXML<OriginCurrency>(data);
                ret["DestinationCurrency"] = XmlHelpers.ParseAndCreateFromXML<DestinationCurrency>(data);
            }

            return ret;
        }

        /// <summary>
        /// Attaches each row's ERItem under the key that the edit, swap and cell-change handlers
        /// look for; a row without it gets none of those actions.
        /// </summary>
        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            Dictionary<string, object> ret = base.ProcessRowLocalData(rowIndex, data);

            if (data != null)
            {
                ret["ERItem"] = XmlHelpers.ParseAndCreateFromXML<ERItem>(data);
            }

            return ret;
        }

        /// <summary>
        /// Exceptions are rethrown so each caller decides whether to report them.
        /// </summary>
        private void LoadLists()
        {
            try
            {
                Dictionary<string, object> postData = new Dictionary<string, object>();
                postData.Add("ERHeaderID", CurrentERHeaderID);
                postData.Add("Roles", Program.Roles);
                string response = _Utils.ServerPostCall<string>("Manager/GetExchangeRateXML", postData);

                ParseReceivedXML(response);
                // Adopts the lock returned with the data so later posts carry the server's lock
                // rather than the one set in OnLoad.
                LockInfo.LockID = ThisLock.ID;

                ThisOriginCurrency = (Currency)LocalData["OriginCurrency"];
                ThisDestinationCurrency = (Currency)LocalData["DestinationCurrency"];

                Workflow();
            }
            catch (Exception err)
            {
                throw;
            }
        }

        /// <summary>
        /// The Swap button is visible only for the Approver or Reviewer roles and hidden for
        /// everyone else; layout resumes in finally even if the role check throws.
        /// </summary>
        private void Workflow()
        {
            try
            {
                this.tsMain.SuspendLayout();

                btnSwap.Visible = false;
                if (Program.Roles.Contains("Approver") || Program.Roles.Contains("Reviewer"))
                    btnSwap.Visible = true;
            }
            catch (Exception err)
            {
                throw;
            }
            finally
            {
                this.tsMain.ResumeLayout();
            }
        }

        private void PopulateGrid(bool doRedraw)
        {
            try
            {
                DrawGrid(dgvER, doRedraw);
                // After a full redraw the individual swap item stays disabled until a later cell
                // change outside redrawing enables it again.
                if (doRedraw)
                    this.individualCurrenciesToolStripMenuItem.Enabled = false;
            }
            catch (Exception err)
            {
                throw;
            }
        }

        /// <summary>
        /// Swaps one rate of the current row: the current column's name chooses the opening,
        /// average or closing endpoint. Rows without a populated ERItem do nothing; a column with
        /// another name posts nothing but still refreshes.
        /// </summary>
        private void individualCurrenciesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Row currentRow = dgvER.CurrentRow.Tag as Row;
                ERItem ERI = null;
                if (currentRow.LocalData.ContainsKey("ERItem"))
                    ERI = currentRow.LocalData["ERItem"] as ERItem;
                if (ERI != null && ERI.IsPopulated)
                {
                    string columnName = dgvER.Columns[dgvER.CurrentCell.ColumnIndex].Name;
                    switch (columnName)
                    {
                        case "OER":
                            {
                                Dictionary<string, object> postData = new Dictionary<string, object>();
                                postData.Add("ERItemID", ERI.ID);
                                postData.Add("LockInfo", LockInfo);
                                string response = _Utils.ServerPostCall<string>("Manager/SwapOpeningCurrencies", postData);
                                break;
                            }
                        case "AER":
                            {
                                Dictionary<string, object> postData = new Dictionary<string, object>();
                                postData.Add("ERItemID", ERI.ID);
                                postData.Add("LockInfo", LockInfo);
                                string response = _Utils.ServerPostCall<string>("Manager/SwapAverageCurrencies", postData);
                                break;
                            }
                        case "CER":
                            {
                                Dictionary<string, object> postData = new Dictionary<string, object>();
                                postData.Add("ERItemID", ERI.ID);
                                postData.Add("LockInfo", LockInfo);
                                string response = _Utils.ServerPostCall<string>("Manager/SwapClosingCurrencies", postData);
                                break;
                            }
                    }

                    // Reloads so the grid shows the server's result of the swap.
                    DoRefresh();
                }
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Swaps the base currencies of the whole header, so the current row is not part of the
        /// request.
        /// </summary>
        private void baseCurrenciesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Row currentRow = dgvER.CurrentRow.Tag as Row;

                Dictionary<string, object> postData = new Dictionary<string, object>();
                postData.Add("ERHeaderID", CurrentERHeaderID);
                postData.Add("LockInfo", LockInfo);
                string response = _Utils.ServerPostCall<string>("Manager/SwapBaseCurrencies", postData);

                DoRefresh();
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        private void dgvER_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {

                // Ignores cell changes caused by DrawGrid so a redraw does not re-enable the menu
                // item.
                if (!dgvER.Redrawing)
                {
                    this.individualCurrenciesToolStripMenuItem.Enabled = false;
                    Row currentRow = dgvER.CurrentRow.Tag as Row;
                    // Enabled only on rate columns of rows carrying an ERItem; the click handler
                    // still checks that the item is populated.
                    if (currentRow.LocalData.ContainsKey("ERItem"))
                        switch (dgvER.CurrentCell.ColumnIndex)
                        {
                            case 3:
                            case 5:
                            case 7:
                                this.individualCurrenciesToolStripMenuItem.Enabled = true;
                                break;
                            default:
                                break;
                        }
                }
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Sends all three rates of the row together: the current cell supplies the edited one and
        /// the other two are read from the row. Example: editing column 5 to 1.25 with 1.10 in
        /// column 3 and 1.30 in column 7 posts O 1.10, A 1.25, C 1.30.
        /// </summary>
        private void dgvER_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (!dgvER.Redrawing)
                {
                    DataGridViewCell currentCell = dgvER.CurrentCell;
                    CellTag currentCellTag = (CellTag)currentCell.Tag;
                    Row currentRow = dgvER.Rows[e.RowIndex].Tag as Row;

                    // The casts to decimal expect numeric cells in the rate columns; a null value
                    // would throw and fall through to the reload in catch.
                    if (currentCellTag.CellType == CellType.NumberType)
                    {
                        ERItem ERI = null;
                        if (currentRow.LocalData.ContainsKey("ERItem"))
                            ERI = currentRow.LocalData["ERItem"] as ERItem;
                        if (ERI != null && ERI.IsPopulated)
                        {
                            decimal currVal = (decimal)currentCell.Value;
                            decimal OValue = 0;
                            decimal AValue = 0;
                            decimal CValue = 0;
                            if (currentCell.ColumnIndex == 3)
                            {
                                OValue = currVal;
                                AValue = (decimal)dgvER.CurrentRow.Cells[5].Value;
                                CValue = (decimal)dgvER.CurrentRow.Cells[7].Value;
                            }
                            else if (currentCell.ColumnIndex == 5)
                            {
                                OValue = (decimal)dgvER.CurrentRow.Cells[3].Value;
                                AValue = currVal;
                                CValue = (decimal)dgvER.CurrentRow.Cells[7].Value;
                            }
                            else if (currentCell.ColumnIndex == 7)
                            {
                                OValue = (decimal)dgvER.CurrentRow.Cells[3].Value;
                                AValue = (decimal)dgvER.CurrentRow.Cells[5].Value;
                                CValue = currVal;
                            }

                            Dictionary<string, object> postData = new Dictionary<string, object>();
                            postData.Add("ERItemID", ERI.ID);
                            postData.Add("OValue", OValue);
                            postData.Add("AValue", AValue);
                            postData.Add("CValue", CValue);
                            postData.Add("LockInfo", LockInfo);
                            string response = _Utils.ServerPostCall<string>("Manager/UpdateERItem", postData);
                        }
                    }

                    // Reloads and redraws after any non-redraw change, numeric or not, then tells
                    // other windows to refresh using this control's identity.
                    LoadLists();
                    PopulateGrid(true);
                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
                // After reporting the failure, reloads so the grid shows the server's values
                // instead of the rejected edit; a second failure is reported on its own.
                try
                {
                    LoadLists();
                    PopulateGrid(true);
                }
                catch (Exception reloadErr)
                {
                    Program.HandleError(reloadErr, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Passes the grid to SetNumOp on every selection change; exceptions are rethrown instead
        /// of reported.
        /// </summary>
        private void dgvER_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                SetNumOp(dgvER);
            }
            catch (Exception err)
            {
                throw;
            }

        }

        /// <summary>
        /// Keeps the user in a numeric cell until its text parses as a decimal in the invariant
        /// culture, e.g. "1234.56" passes while "abc" or an empty cell is cancelled. Cells with no
        /// tag are not checked.
        /// </summary>
        private void dgvER_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            try
            {
                CellTag cellTag = (CellTag)dgvER.CurrentCell.Tag;
                if (cellTag != null)
                    if (cellTag.CellType == CellType.NumberType)
                        if (!decimal.TryParse(e.FormattedValue.ToString(), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out _))
                            e.Cancel = true;
            }
            catch (Exception err)
            {
                throw;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Disposes the container created by InitializeComponent before the base control releases
        /// its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

    }
}

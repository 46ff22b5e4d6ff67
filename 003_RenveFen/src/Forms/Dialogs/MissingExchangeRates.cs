/*
 * Shows a modal dialog where the user enters exchange rates that a calculation still lacks.
 * MaybeShow asks the server for an XML list of missing rates, using an endpoint chosen by the
 * calculation type. If the list is empty it returns OK without showing anything; otherwise it
 * shows the form, whose Load handler parses the XML and draws the grid. Accept posts every
 * opening, average and closing rate cell that carries an item id, and Swap asks the server to swap
 * one rate's currencies. Both close with Retry, so MaybeShow fetches the list again and shows the
 * form again until the list comes back empty or the user cancels.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;
using System.ComponentModel;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Helpers.Objects;
using RenveFen.Helpers;

using DevExpress.XtraEditors;
using DevExpress.XtraVerticalGrid.Rows;


namespace RenveFen.Forms.Dialogs {
    public class MissingExchangeRates: GridBaseForm {
        /// <summary>
        /// Selects which server call LoadXML makes and which of the Current* values it sends. Every
        /// Current* value must be set before MaybeShow runs.
        /// </summary>
        private ERCalculationSelection _calculationType;
        private int _companyID;
        private int _calculationID;
        private int? _reportingCurrencyID;
        private int _groupID;
        private DateTime _startDate;
        private DateTime _endDate;
        /// <summary>
        /// Starts empty and is filled by MaybeShow just before each ShowDialog, so the Load handler
        /// builds the grid from freshly fetched data.
        /// </summary>
        private string _xml = string.Empty;

        /// <summary>
        /// CFInputs, TaxPeriod and TaxReturn send CurrentCalculationID and
        /// CurrentReportingCurrencyID. DISB, DDT and the two ITL types send CurrentGroupID and the
        /// date range instead.
        /// </summary>
        public ERCalculationSelection CurrentCalculationType {
            get {
                return _calculationType;
            }
            set {
                _calculationType = value;
            }
        }

        /// <summary>
        /// Read only in the CFInputs and TaxPeriod branches of LoadXML, where it keys the lock.
        /// </summary>
        public int CurrentCompanyID {
            get {
                return _companyID;
            }
            set {
                _companyID = value;
            }
        }

        public int CurrentCalculationID {
            get {
                return _calculationID;
            }
            set {
                _calculationID = value;
            }
        }

        /// <summary>
        /// Nullable and passed through as-is to the server for the three calculation-based types.
        /// </summary>
        public int? CurrentReportingCurrencyID {
            get {
                return _reportingCurrencyID;
            }
            set {
                _reportingCurrencyID = value;
            }
        }

        public int CurrentGroupID {
            get {
                return _groupID;
            }
            set {
                _groupID = value;
            }
        }

        public DateTime CurrentStartDate {
            get {
                return _startDate;
            }
            set {
                _startDate = value;
            }
        }

        public DateTime CurrentEndDate {
            get {
                return _endDate;
            }
            set {
                _endDate = value;
            }
        }

        public MissingExchangeRates() {
            InitializeComponent();
        }

        /// <summary>
        /// Runs each time the form loads. If _xml is empty, LoadLists closes the form with OK
        /// before the grid is drawn.
        /// </summary>
        private void ExchangeRates_Load(Object sender, EventArgs e) {
            try {
                // Define window before performing workflow steps. Mandatory
                _identity = new Dictionary<string, string>() { { "Window", "MissingExchangeRates" } };

                // btnAccept_Click later passes the _identity set above to Program.DoRefresh, so it
                // has to be assigned before any button can be used.
                LoadLists(_xml);

                PopulateGrid(true);
            } catch (Exception ex) {
                // enter error handling
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Perform refresh of the window and dependencies
        /// </summary>
        public override void DoRefresh() {
            // Refreshing closes the dialog with Retry instead of redrawing in place, so the loop
            // in MaybeShow reloads the XML and reopens the form.
            try {
                this.DialogResult = DialogResult.Retry;
                this.Close();
            } catch {
                throw;
            }
        }

        #region XML Load

        /// <summary>
        /// Returns the server's XML describing missing rates, or an empty string for any type not
        /// listed. MaybeShow treats an empty string as nothing missing and returns OK without
        /// showing the form.
        /// </summary>
        private string LoadXML() {
            LockInfo lockInfo;
            switch (CurrentCalculationType) {
                case ERCalculationSelection.CFInputs:
                    lockInfo = Utils.CreateLockInfo(Guid.Empty, "Company", CurrentCompanyID, "MExRt");
                    return Utils.ServerPostCall<string>("Global/GetCalculationMissingERXML", new Dictionary<string, object> { { "CalcHeaderID", CurrentCalculationID }, { "ReportingCurrencyID", CurrentReportingCurrencyID } });
                case ERCalculationSelection.TaxPeriod:
                    lockInfo = Utils.CreateLockInfo(Guid.Empty, "Company", CurrentCompanyID, "MExRt");
                    return Utils.ServerPostCall<string>("Global/GetTaxPeriodMissingERXML", new Dictionary<string, object> { { "TaxPeriodID", CurrentCalculationID }, { "ReportingCurrencyID", CurrentReportingCurrencyID } });
                case ERCalculationSelection.TaxReturn:
                    // This branch builds no lock and sends only the tax return year and the
                    // reporting currency.
                    return Utils.ServerPostCall<string>("Global/GetTaxReturnMissingERXML", new Dictionary<string, object> { { "TRYearID", CurrentCalculationID }, { "ReportingCurrencyID", CurrentReportingCurrencyID } });
                case ERCalculationSelection.DISB: //DISB Calc
                    lockInfo = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "MExRt");
                    // The group-based branches send a date range plus a group-keyed lock. For
                    // example, GroupID 7 with StartDate and EndDate produces one post to the DISB
                    // endpoint carrying all four values.
                    return Utils.ServerPostCall<string>("Group/GetDISBSMissingGroupExchangeRateXML", new Dictionary<string, object> { { "GroupID", CurrentGroupID }, { "StartDate", CurrentStartDate }, { "EndDate", CurrentEndDate }, { "LockInfo", lockInfo } });
                case ERCalculationSelection.DDT: //DDT Calc    
                    lockInfo = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "MExRt");
                    return Utils.ServerPostCall<string>("Group/GetDDTMissingGroupExchangeRateXML", new Dictionary<string, object> { { "GroupID", CurrentGroupID }, { "StartDate", CurrentStartDate }, { "EndDate", CurrentEndDate }, { "LockInfo", lockInfo } });
                case ERCalculationSelection.ITLInterest:
                // ITLInterest falls through, so both ITL selections use the same endpoint.
                case ERCalculationSelection.ITLAllocation: //ITL Calc
                    lockInfo = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "MExRt");
                    return Utils.ServerPostCall<string>("Group/GetITLMissingGroupExchangeRateXML", new Dictionary<string, object> { { "GroupID", CurrentGroupID }, { "StartDate", CurrentStartDate }, { "EndDate", CurrentEndDate }, { "LockInfo", lockInfo } });
            }

            return string.Empty;
        }

        #endregion

        /// <summary>
        /// Fetches, shows and re-fetches in a loop. A Retry result from Swap, Accept or DoRefresh
        /// keeps the loop going, so after rates are saved the server is asked again what is still
        /// missing. The call returns OK once nothing is missing, or Cancel if the user cancels.
        /// </summary>
        public DialogResult MaybeShow(IWin32Window owner) {
            try {
                DialogResult ret = DialogResult.Cancel;
                bool done = false;

                while (!done) {
                    _xml = LoadXML();

                    // An empty reply ends the loop with OK and the form is never shown, so the
                    // caller sees the same result as a successful capture.
                    if (string.IsNullOrEmpty(_xml)) {
                        ret = DialogResult.OK;
                        done = true;
                    }else {
                        ret = this.ShowDialog(owner);

                        // Any result other than OK or Cancel, such as Retry, leaves done false and
                        // runs the fetch again.
                        if (ret == DialogResult.OK || ret == DialogResult.Cancel) {
                            done = true;
                        }

                        if(ret == DialogResult.OK) {
                            // The application-wide refresh is raised only when the dialog itself
                            // returned OK, not when the loop ends on an empty reply.
                            Program.DoRefresh(new RefreshData("MissingExchangeRates-MaybeShow") { "REFRESH" });
                        }
                    }
                }

                return ret;
            } catch {
                throw;
            }
        }

        #region Populate

        /// <summary>
        /// An empty xml closes the form with OK straight from the Load handler, which stops the
        /// grid from being drawn over no data.
        /// </summary>
        private void LoadLists(string xml) {
            try {
                if (string.IsNullOrEmpty(xml)) {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                    return;
                }

                // Now that there is valid data we can parse it up
                ParseReceivedXML(xml);
                // The lock id is copied only after the XML has been parsed.
                LockInfo.LockID = ThisLock.ID;

                Workflow();
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Swap starts disabled. dgvER_CurrentCellChanged enables it only when a rate cell with an
        /// item id is selected.
        /// </summary>
        private void Workflow() {
            try {
                tsMain.SuspendLayout();

                // Toolstrip
                btnSwap.Enabled = false;
            } finally {
                tsMain.ResumeLayout();
            }
        }

        private void PopulateGrid(bool doRedraw) {
            try {
                DrawGrid(dgvER, doRedraw);
            } catch {
                throw;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Relies on the CurrentCellChanged rule, so Tag and Tag.ItemID are not null when the
        /// button is enabled. Each rate kind uses its own endpoint, and each call is locked on that
        /// single exchange rate item.
        /// </summary>
        private void btnSwap_Click(Object sender, EventArgs e) {
            try {
                CellTag Tag = (CellTag)dgvER.CurrentCell.Tag;
                if (Tag.CellType == CellType.OpeningRate) {
                    LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "ExchangeRate", Tag.ItemID.Value, "MExRt");
                    Utils.ServerPostCall<string>("Manager/SwapOpeningCurrencies", new Dictionary<string, object> { { "ERItemID", Tag.ItemID.Value }, { "LockInfo", lockInfo } });
                } else if (Tag.CellType == CellType.AverageRate) {
                    LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "ExchangeRate", Tag.ItemID.Value, "MExRt");
                    Utils.ServerPostCall<string>("Manager/SwapAverageCurrencies", new Dictionary<string, object> { { "ERItemID", Tag.ItemID.Value }, { "LockInfo", lockInfo } });
                } else if (Tag.CellType == CellType.ClosingRate) {
                    LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "ExchangeRate", Tag.ItemID.Value, "MExRt");
                    Utils.ServerPostCall<string>("Manager/SwapClosingCurrencies", new Dictionary<string, object> { { "ERItemID", Tag.ItemID.Value }, { "LockInfo", lockInfo } });
                }
                // Closes with Retry even when the cell is not a rate cell, so MaybeShow reloads
                // the list with the swapped currencies.
                this.DialogResult = DialogResult.Retry;
                this.Close();
            } catch (Exception ex) {
                // enter error handling
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Collects one entry per rate cell and sends them all in a single UpdateRates call.
        /// </summary>
        private void btnAccept_Click(Object sender, EventArgs e) {
            try {
                List<string> sList = new List<string>();

                foreach (DataGridViewRow row in dgvER.Rows) {
                    foreach (DataGridViewCell cell in row.Cells) {
                        CellTag Tag = (CellTag)cell.Tag;

                        if (Tag != null) {
                            if (Tag.CellType == CellType.OpeningRate || Tag.CellType == CellType.AverageRate || Tag.CellType == CellType.ClosingRate) {
                                if (Tag.ItemID != null) {
                                    decimal? d;
                                    // A value that fails to parse shows a message and is left out,
                                    // while the remaining rates are still sent.
                                    if (cell.Value.ToString().CompleteTryParse(out d)) {
                                        // Each entry is the first letter of the cell type, then
                                        // the item id, then the rate, joined by pipes. For
                                        // example, an opening rate on item 42 becomes O|42|
                                        // followed by the value formatted with ExchangeRateFormat
                                        // in the invariant culture, so the decimal separator does
                                        // not depend on regional settings.
                                        sList.Add(string.Format("{0}|{1}|{2}", Tag.CellType.ToString()[0], Tag.ItemID.Value, d.Value.ToString(ExchangeRateFormat, CultureInfo.InvariantCulture)));
                                    } else
                                    {
                                        DevExpress.XtraEditors.XtraMessageBox.Show("RenveFen was not able to recognise the format of the number entered.  Please check your entry and potentially your regional settings.");
                                    }
                                }
                            }
                        }
                    }
                }

                // With no valid rates the server is not called, but the refresh and the Retry
                // close still happen.
                if (sList.Count > 0) {
                    LockInfo = Utils.CreateLockInfo(Guid.Empty, "ExchangeRates", -1, "MExRt");
                    Utils.ServerPostCall<string>("Manager/UpdateRates", new Dictionary<string, object> { { "Rates", sList }, { "LockInfo", LockInfo } });
                }

                Program.DoRefresh(_identity);

                // Retry rather than OK makes MaybeShow check again whether rates are still
                // missing.
                this.DialogResult = DialogResult.Retry;
                this.Close();
            } catch (Exception ex) {
                // enter error handling
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Cancel ends MaybeShow's loop without the OK refresh.
        /// </summary>
        private void btnCancel_Click(Object sender, EventArgs e) {
            try {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            } catch (Exception ex) {
                // enter error handling
                Program.HandleError(ex);
            }
        }
        #endregion

        #region DataGridView

        /// <summary>
        /// Accept is disabled while a cell is in edit mode and re-enabled when editing ends, so
        /// Accept reads committed cell values.
        /// </summary>
        private void dgvER_CellBeginEdit(Object sender, DataGridViewCellCancelEventArgs e) {
            btnAccept.Enabled = false;
        }

        private void dgvER_CellEndEdit(Object sender, DataGridViewCellEventArgs e) {
            btnAccept.Enabled = true;
        }

        private void dgvER_CurrentCellChanged(Object sender, EventArgs e) {
            try {
                // Skipped while the grid is redrawing, because cells are replaced during a redraw.
                if (!dgvER.Redrawing) {
                    btnSwap.Enabled = false;

                    CellTag Tag = (CellTag)dgvER.CurrentCell.Tag;

                    if (Tag != null) {
                        if (Tag.ItemID != null) {
                            switch (Tag.CellType) {
                                case CellType.OpeningRate:
                                case CellType.AverageRate:
                                case CellType.ClosingRate:
                                    btnSwap.Enabled = true;
                                    break;
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                // enter error handling
                Program.HandleError(ex);
            }
        }
        #endregion

        /// <summary>
        /// Only cells tagged as Date go through the invariant-culture number parse.
        /// </summary>
        private void dgvER_CellValidating(object sender, DataGridViewCellValidatingEventArgs e) {
            try {
                CellTag Tag = (CellTag)dgvER.CurrentCell.Tag;

                if (Tag != null) {
                    if (Tag.CellType == CellType.Date) {
                        decimal q;

                        if (!decimal.TryParse(e.FormattedValue.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture, out q)) {
                            e.Cancel = false;
                        }
                    }
                }
            } catch {
            // enter error handling
            throw;
            }
        }

        #region Dispose
        /// <summary>
        /// Disposes the designer container before the base form.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                if (disposing && (components != null)) {
                    components.Dispose();
                }
                base.Dispose(disposing);
            } catch {
                throw;
            }
        }
        #endregion

        #region Designer Generated Code
        private IContainer components = null;

        private Helpers.GridView.OneClickEditSpanningDataGridView dgvER;
        private ToolStrip tsMain;
        private ToolStripButton btnCancel;
        private ToolStripButton btnSwap;
        private ToolStripSeparator tssCancel;
        private ToolStripButton btnAccept;
        private ToolStripSeparator toolStripSeparator1;
        #region Windows Form Designer generated code
        /// <summary>
        /// Builds the grid and toolbar and wires the grid events that control whether Accept and
        /// Swap are enabled. btnSwap starts disabled here as well as in Workflow.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dgvER = new RenveFen.Helpers.GridView.OneClickEditSpanningDataGridView();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnSwap = new System.Windows.Forms.ToolStripButton();
            this.tssCancel = new System.Windows.Forms.ToolStripSeparator();
            this.btnAccept = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnCancel = new System.Windows.Forms.ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)(this.dgvER)).BeginInit();
            this.tsMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvER
            // 
            this.dgvER.AddEditContextMenu = false;
            this.dgvER.AllowUserToAddRows = false;
            this.dgvER.AllowUserToDeleteRows = false;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvER.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvER.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvER.DefaultCellStyle = dataGridViewCellStyle2;
            this.dgvER.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvER.Location = new System.Drawing.Point(0, 25);
            this.dgvER.Margin = new System.Windows.Forms.Padding(4);
            this.dgvER.Name = "dgvER";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvER.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dgvER.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvER.Size = new System.Drawing.Size(739, 468);
            this.dgvER.TabIndex = 3;
            this.dgvER.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dgvER_CellBeginEdit);
            this.dgvER.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvER_CellEndEdit);
            this.dgvER.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dgvER_CellValidating);
            this.dgvER.CurrentCellChanged += new System.EventHandler(this.dgvER_CurrentCellChanged);
            // 
            // tsMain
            // 
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnSwap,
            this.tssCancel,
            this.btnAccept,
            this.toolStripSeparator1,
            this.btnCancel});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(739, 25);
            this.tsMain.TabIndex = 2;
            this.tsMain.Text = "Main Menu";
            // 
            // btnSwap
            // 
            this.btnSwap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSwap.Enabled = false;
            this.btnSwap.Image = global::RenveFen.Properties.Resources.arrow_up_down;
            this.btnSwap.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSwap.Name = "btnSwap";
            this.btnSwap.Size = new System.Drawing.Size(23, 22);
            this.btnSwap.Text = "Swap Currencies";
            this.btnSwap.Click += new System.EventHandler(this.btnSwap_Click);
            // 
            // tssCancel
            // 
            this.tssCancel.Name = "tssCancel";
            this.tssCancel.Size = new System.Drawing.Size(6, 25);
            // 
            // btnAccept
            // 
            this.btnAccept.Image = global::RenveFen.Properties.Resources.tick;
            this.btnAccept.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnAccept.Name = "btnAccept";
            this.btnAccept.Size = new System.Drawing.Size(60, 22);
            this.btnAccept.Text = "Accept";
            this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnCancel
            // 
            this.btnCancel.Image = global::RenveFen.Properties.Resources.cross;
            this.btnCancel.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(59, 22);
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // MissingExchangeRates
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(739, 493);
            this.Controls.Add(this.dgvER);
            this.Controls.Add(this.tsMain);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MissingExchangeRates";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Capture Missing Exchange Rates";
            this.Load += new System.EventHandler(this.ExchangeRates_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvER)).EndInit();
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
        #endregion
    }
}

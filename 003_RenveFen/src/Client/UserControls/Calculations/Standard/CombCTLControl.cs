/*
 * Shows a group's combined CTL as a grid built from the server's reply. LoadLists posts the group
 * and tax-period IDs to "Group/GetCombinedCTLXML" and passes the XML to ParseReceivedXML. It then
 * reads the options, dates and group back from LocalData under the keys that
 * ProcessUpdateLocalData adds. OnLoad and RefreshForm both go through DoRefresh, which reloads and
 * redraws. Each column keeps its own company and tax period, from ProcessColumnLocalData, for the
 * double-click handler to read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    /// <summary>
    /// The group's combined current tax liability (window type "CombinedCTL", opened by MainForm.ShowCombinedCTL):
    /// one column per group company for the tax period, laid out by the server like the combined CTC and RTC
    /// screens (CombCTCControl, CombRTCControl), which this one follows. A double-click on a company column opens
    /// that company's CTL.
    /// </summary>
    public class CombCTLControl : ExportableControl
    {
        private IContainer components = null;
        private ToolStrip tsMain;
        private ToolStripButton btnPrint;
        private ToolStripButton btnExport;
        private OneClickEditSpanningDataGridView dgvGCTL;

        /// <summary>
        /// Set only by LoadLists. Until the first load, ThisCalcOptions is null and Title falls
        /// back to "Combined CTL".
        /// </summary>
        private GeneralCalcOptions ThisCalcOptions;
        private StartDate ThisStartDate;
        private EndDate ThisEndDate;
        private Group ThisGroup;

        public Guid CurrentLockID { get; set; }

        /// <summary>
        /// With CurrentTaxPeriodID, this is the request key for LoadLists, part of the window
        /// identity and the print/export scope, so set both before calling Initialise.
        /// </summary>
        public int CurrentGroupID { get; set; }

        public int CurrentTaxPeriodID { get; set; }

        /// <summary>
        /// Each LoadLists overwrites these dates with the server's dates, so any value a caller
        /// assigns lasts only until the next load.
        /// </summary>
        public DateTime CurrentStartDate { get; set; }

        public DateTime CurrentEndDate { get; set; }

        protected override CalculationSelection CurrentCalculationType => CalculationSelection.CombinedCTL;

        public override string Title => ThisCalcOptions?.Title ?? "Combined CTL";

        public CombCTLControl()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because dgvGCTL does not exist before it.
            BindToDataGridView(dgvGCTL);
        }

        /// <summary>
        /// Loads the screen's data before it is shown, so that the group's period dates (which CanShow checks
        /// exchange rates for, and CanBringToFront matches the window on) are known.
        /// </summary>
        public void Initialise()
        {
            LoadLists();
        }

        /// <summary>
        /// As for the other combined screens: the window is not shown when exchange rates are missing and the user
        /// cancels the missing-rates dialog.
        /// </summary>
        public bool CanShow(IWin32Window parent)
        {
            MissingExchangeRates missingEr = new MissingExchangeRates
            {
                CurrentCalculationType = ERCalculationSelection.GroupCTL,
                CurrentGroupID = CurrentGroupID,
                CurrentStartDate = CurrentStartDate,
                CurrentEndDate = CurrentEndDate
            };

            // Only an explicit Cancel blocks the window; every other DialogResult counts as
            // showable.
            return missingEr.MaybeShow(parent) != DialogResult.Cancel;
        }

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);
                // Identity values are plain integer strings. For example, group 12 and period 7
                // give GroupID "12", TaxPeriodID "7", Window "CombinedCTL".
                DoRefresh();
                _identity = new Dictionary<string, string> { { "GroupID", CurrentGroupID.ToString() }, { "TaxPeriodID", CurrentTaxPeriodID.ToString() }, { "Window", "CombinedCTL" } };
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        public override void DoRefresh()
        {
            LoadLists();
            DrawGrid(dgvGCTL, true, false);
            base.DoRefresh();
        }

        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            // The base match is tried first; the checks below only add a fallback match.
            bool retValue = base.CanBringToFront(matchList);

            // All three keys must be present and equal, and a null list leaves the base result.
            // The end date is compared as its round-trip "O" string, so Kind matters: a Utc date
            // ends in "Z", a Local one carries an offset and an Unspecified one has neither, and
            // these never match each other.
            if (!retValue && matchList != null
                && matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "CombinedCTL"
                && matchList.ContainsKey("GroupID") && matchList["GroupID"] == CurrentGroupID.ToString()
                && matchList.ContainsKey("TaxPeriodEndDate") && matchList["TaxPeriodEndDate"] == CurrentEndDate.ToString("O"))
            {
                retValue = true;
            }

            return retValue;
        }

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                // A null object map or a selected-calculation change never triggers a reload.
                if (e.Objects == null || e.Objects.ContainsKey("SELECTED-CALCID-CHANGED"))
                    return;

                // Only changes made in the CTL screens (or the CTC screens they are built from) concern this window.
                if (e.Objects.ContainsKey("Window") && e.Objects["Window"] != "CTC" && e.Objects["Window"] != "CTL")
                    return;

                // Events without a "Window" key pass the filter above. Rates are rechecked on each
                // refresh that gets here, and a cancel closes this window by ScreenId instead of
                // redrawing.
                if (!CanShow(this))
                {
                    Program.MainTCForm.CloseWindowByID(ScreenId);
                    return;
                }

                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            // Base entries are kept. The four keys added here must match the names LoadLists
            // reads.
            Dictionary<string, object> retValue = base.ProcessUpdateLocalData(data);

            if (data != null)
            {
                retValue["CalcOptions"] = data.ParseAndCreateFromXML<GeneralCalcOptions>();
                retValue["StartDate"] = data.ParseAndCreateFromXML<StartDate>("dl");
                retValue["EndDate"] = data.ParseAndCreateFromXML<EndDate>("dl");
                retValue["Group"] = data.ParseAndCreateFromXML<Group>();
            }

            return retValue;
        }

        protected override Dictionary<string, object> ProcessColumnLocalData(int colIndex, XPathNavigator data)
        {
            // These two keys are read per column by the double-click handler, which tolerates
            // either one being absent.
            Dictionary<string, object> retValue = base.ProcessColumnLocalData(colIndex, data);

            if (data != null)
            {
                retValue["Company"] = data.ParseAndCreateFromXML<Company>();
                retValue["TaxPeriod"] = data.ParseAndCreateFromXML<TaxPeriod>();
            }

            return retValue;
        }

        protected override object GetGroupPrintExportOptions()
        {
            // Scopes group print/export to this calculation type only, keyed by the tax-period ID
            // as a string.
            return new Dictionary<CalculationSelection, string> { { CalculationSelection.CombinedCTL, CurrentTaxPeriodID.ToString() } };
        }

        private void LoadLists()
        {
            var groupOptions = new Dictionary<string, object> { { "GroupID", CurrentGroupID }, { "TaxPeriodID", CurrentTaxPeriodID } };
            // ParseReceivedXML has to finish before LocalData is read below. The casts assume the
            // reply supplied all four entries.
            ParseReceivedXML(Utils.ServerPostCall<string>("Group/GetCombinedCTLXML", groupOptions));

            ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
            ThisStartDate = (StartDate)LocalData["StartDate"];
            ThisEndDate = (EndDate)LocalData["EndDate"];
            ThisGroup = (Group)LocalData["Group"];

            // Reads .Value directly, so the reply must carry both dates.
            CurrentStartDate = ThisStartDate.Value;
            CurrentEndDate = ThisEndDate.Value;
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            try
            {
                // Print and export select the group by ID and period dates, not by tax-period ID.
                PrintCurrentGroupCalculation(CurrentGroupID, CurrentStartDate, CurrentEndDate);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            try
            {
                ExportCurrentGroupCalculation(CurrentGroupID, CurrentStartDate, CurrentEndDate);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void dgvGCTL_SelectionChanged(object sender, EventArgs e)
        {
            SetNumOp(dgvGCTL);
        }

        private void dgvGCTL_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                var cell = dgvGCTL.CurrentCell;

                // Columns 0 and 1 are never treated as company columns. A double-click in column 2
                // reads Grid.Columns[2].LocalData.
                if (cell != null && cell.ColumnIndex > 1)
                {
                    var col = Grid.Columns[cell.ColumnIndex];
                    var comp = col.LocalData.ContainsKey("Company") ? col.LocalData["Company"] as Company : null;
                    var taxPeriod = col.LocalData.ContainsKey("TaxPeriod") ? col.LocalData["TaxPeriod"] as TaxPeriod : null;

                    // If either object is missing or not populated, the double-click does nothing.
                    if (comp != null && comp.IsPopulated && taxPeriod != null && taxPeriod.IsPopulated)
                        Program.MainTCForm.ShowCTL(comp.ID, taxPeriod.ID, Guid.Empty, false);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// The grid is read-only, with no user-added or user-deleted rows. The grid is added before
        /// the toolbar, so the toolbar is docked first and the Fill grid takes only the space left
        /// under it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tsMain = new ToolStrip();
            this.btnPrint = new ToolStripButton();
            this.btnExport = new ToolStripButton();
            this.dgvGCTL = new OneClickEditSpanningDataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dgvGCTL)).BeginInit();
            this.tsMain.SuspendLayout();
            this.SuspendLayout();
            //
            // tsMain
            //
            this.tsMain.Items.AddRange(new ToolStripItem[] { this.btnPrint, this.btnExport });
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(1155, 25);
            //
            // btnPrint
            //
            this.btnPrint.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Text = "&Print";
            this.btnPrint.Click += new EventHandler(this.btnPrint_Click);
            //
            // btnExport
            //
            this.btnExport.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.btnExport.Name = "btnExport";
            this.btnExport.Text = "&Export";
            this.btnExport.Click += new EventHandler(this.btnExport_Click);
            //
            // dgvGCTL
            //
            this.dgvGCTL.AllowUserToAddRows = false;
            this.dgvGCTL.AllowUserToDeleteRows = false;
            this.dgvGCTL.Dock = DockStyle.Fill;
            this.dgvGCTL.Name = "dgvGCTL";
            this.dgvGCTL.ReadOnly = true;
            this.dgvGCTL.RowHeadersVisible = false;
            this.dgvGCTL.SelectionChanged += new EventHandler(this.dgvGCTL_SelectionChanged);
            this.dgvGCTL.CellDoubleClick += new DataGridViewCellEventHandler(this.dgvGCTL_CellDoubleClick);
            //
            // CombCTLControl
            //
            this.Controls.Add(this.dgvGCTL);
            this.Controls.Add(this.tsMain);
            this.Name = "CombCTLControl";
            this.Size = new System.Drawing.Size(1155, 600);
            ((System.ComponentModel.ISupportInitialize)(this.dgvGCTL)).EndInit();
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit dispose (disposing true),
            // never from a finalizer. Base disposal runs in both cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}

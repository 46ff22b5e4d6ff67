/*
 * Shows a provisional calculation as a workbook, built on the base workbook control. FormSetup
 * sets the calculation type "PH" and the lock details. GetXmlData then sends those values to the
 * server to fetch the workbook XML. ProcessUpdateLocalData parses the provisional header, its
 * values, the tax period and the tax year. LoadLists takes the header values from local data, and
 * Workflow uses their count to hide menus. The Go menu items and a tag-based mapping open the
 * related Summary, CTC and RTC screens for the same company and calculation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.XPath;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Helpers;
using RenveFen.Helpers.Events;
using RenveFen.Utilities.Xml;

namespace RenveFen.UserControls.Calculations.Provisional
{
    public class WorkbookControl : Base.WorkbookControl
    {
        #region Constructor
        public WorkbookControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Creates the menu fields used later by Workflow: Summary and CTC go straight under Go,
        /// while RTC and Trial Balance sit under a Royalties submenu. Workflow sets visibility on
        /// btnCTC and royaltiesMenu, so it needs this method to have run first.
        /// </summary>
        protected override void AddGoMenuItems()
        {
            base.AddGoMenuItems();
            // Menu Summary
            btnSummary = new ToolStripMenuItem("&Summary");
            btnSummary.Click += btnSummary_Click;
            btnGo.DropDownItems.Add(btnSummary);
            // Menu CTC
            btnCTC = new ToolStripMenuItem("&CTC");
            btnCTC.Click += btnCTC_Click;
            btnGo.DropDownItems.Add(btnCTC);
            // Menu Royalties
            royaltiesMenu = new ToolStripMenuItem("&Royalties");
            btnGo.DropDownItems.Add(royaltiesMenu);
            // Menu Royalties -> RTC
            btnRTC = new ToolStripMenuItem("&RTC");
            btnRTC.Click += btnRTC_Click;
            royaltiesMenu.DropDownItems.Add(btnRTC);
            // Menu Royalties -> Trial Balance
            btnTrialBalance = new ToolStripMenuItem("&Trial Balance");
            btnTrialBalance.Click += btnTrialBalance_Click;
            royaltiesMenu.DropDownItems.Add(btnTrialBalance);
        }
        #endregion

        #region Public Properties
        public override string Title
        {
            get
            {
                // Returns an empty string until calculation options are loaded, so reading the
                // title never dereferences a null options object.
                return ThisCalcOptions is null ? "" : ThisCalcOptions.Title;
            }
        }
        #endregion

        #region Protected methods
        protected override void FormSetup()
        {
            base.FormSetup();
            CalculationType = "PH";
            // The lock is taken at company level, keyed by the current lock ID and company ID,
            // with a screen tag for this workbook.
            LockInfo.LockID = CurrentLockId;
            LockInfo.CalculationType = "Company";
            LockInfo.ItemID = CurrentCompanyId;
            LockInfo.Screen = "PWbk";

            // ProvHeaderID is captured from CalculationID at setup time, together with the company
            // and window name.
            _identity = new Dictionary<string, string>
            {
                {"CompanyID", CurrentCompanyId.ToString()}, { "ProvHeaderID", CalculationID.ToString() },
                {"Window", "ProvWorkbook"}
            };
        }

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);
                var refreshData = false;
                // Reloads only when the event carries the state-change key and a ProvHeaderID
                // string equal to this calculation's ID. For example, "42" matches CalculationID
                // 42, while changes to other headers or events with null Objects are ignored.
                if (e.Objects != null && e.Objects.ContainsKey("PROVISIONAL-STATE-CHANGED") &&
                    e.Objects.ContainsKey("ProvHeaderID") && e.Objects["ProvHeaderID"] == CalculationID.ToString())
                {
                    refreshData = true;
                }
                if (refreshData) DoRefresh();
            }
            catch (Exception ex)
            {
                // Errors are passed to the program-wide handler rather than escaping the refresh
                // event.
                Program.HandleError(ex);
            }
        }

        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            var result = base.ProcessUpdateLocalData(data);
            if (data is null) return result;
            // The header node is found by the element name of a new ProvHeader, and its values are
            // read from the "phvl" children of that node. Tax period and tax year are parsed from
            // the whole document, not from the header node.
            var localData = data.SelectSingleNode(new ProvHeader().XmlElementName);
            result["ProvHeader"] = localData.CreateFromXML<ProvHeader>();
            result["ProvHeaderValues"] = localData.ParseAndCreateListFromXML<ProvHeaderValue>("phvl");
            result["ProvTaxPeriod"] = data.ParseAndCreateFromXML<ProvTaxPeriod>();
            result["ProvTaxYear"] = data.ParseAndCreateFromXML<ProvTaxYear>();
            return result;
        }

        protected override string GetXmlData()
        {
            // Sends the type, ID and lock details set in FormSetup, along with the user's roles.
            return Utils.ServerPostCall<string>("Workbook/GetWorkbookXML", new Dictionary<string, object>
                      {
                          { "CalculationType", CalculationType },
                          { "CalculationID", CalculationID },
                          { "LockInfo", LockInfo },
                          { "Roles", Program.Roles }
                      }
                                               );
        }

        protected override void LoadLists()
        {
            base.LoadLists();
            // The cast requires the ProvHeaderValues entry to hold a List<ProvHeaderValue>; any
            // other type throws.
            ThisProvHeaderValues = (List<ProvHeaderValue>) LocalData["ProvHeaderValues"];
        }

        protected override void Workflow()
        {
            base.Workflow();
            // Order matters: royalties visibility first follows the options, then the empty-values
            // check below overrides it. With zero header values, CTC and Royalties stay hidden
            // even when RoyaltyAvailable is true, while Summary remains visible.
            royaltiesMenu.Visible = ThisCalcOptions.RoyaltyAvailable;
            if (ThisProvHeaderValues.Count == 0)
            {
                btnCTC.Visible = false;
                royaltiesMenu.Visible = false;
            }
            tssProv.Visible = true;
            tsslProv.Visible = true;
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// The first tag part chooses the screen. The second part is passed to the header and RTC
        /// screens but not to CTC. PRTC and PRTCGV open the same RTC screen, and unknown tags do
        /// nothing.
        /// </summary>
        protected override void SwitchToMapping(Tuple<string, string> tagParts, long itemID)
        {
            var tagArg = tagParts.Item2;
            var tag = tagParts.Item1;
            switch (tag)
            {
                case "PH":
                    Program.MainTCForm.ShowProvHeader(CurrentCompanyId, CalculationID, itemID, tagArg);
                    break;

                case "PCTC":
                    Program.MainTCForm.ShowProvCTC(CurrentCompanyId, CalculationID, itemID);
                    break;

                case "PRTC":
                case "PRTCGV":
                    Program.MainTCForm.ShowProvRTC(CurrentCompanyId, CalculationID, itemID, tagArg);
                    break;
            }
        }

        #endregion
        #region Private methods
        private void wbMain_Calculate(object sender, CalculateEventArgs e)
        {
            // Skips calculation handling while the control is hosted in the designer.
            if (DesignMode) return;
            try
            {
                HandleCalculate(sender, e);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnSummary_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowProvHeader(CurrentCompanyId, CalculationID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnCTC_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowProvCTC(CurrentCompanyId, CalculationID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnRTC_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowProvRTC(CurrentCompanyId, CalculationID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnTrialBalance_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowProvRTC(CurrentCompanyId, CalculationID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer component container, if one exists, before the base class
            // releases its own resources.
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Suspends layout while the tool strip container's panels are shown and sized, then
        /// resumes so that layout runs once with the final sizes.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkbookControl));
            tscMain.ContentPanel.SuspendLayout();
            tscMain.SuspendLayout();
            SuspendLayout();
            // 
            // tscMain.BottomToolStripPanel
            // 
            tscMain.BottomToolStripPanelVisible = true;
            // 
            // tscMain.ContentPanel
            // 
            tscMain.ContentPanel.Size = new System.Drawing.Size(1143, 658);
            // 
            // tscMain.LeftToolStripPanel
            // 
            tscMain.LeftToolStripPanelVisible = true;
            // 
            // tscMain.RightToolStripPanel
            // 
            tscMain.RightToolStripPanelVisible = true;
            tscMain.Size = new System.Drawing.Size(1143, 708);
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Name = "WorkbookControl";
            Size = new System.Drawing.Size(1143, 733);
            tscMain.ContentPanel.ResumeLayout(false);
            tscMain.ResumeLayout(false);
            tscMain.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Local storage of local data for element PROVHEADERVALUEss
        /// </summary>
        private List<ProvHeaderValue> ThisProvHeaderValues;

        #endregion
        #region Fields
        private ToolStripMenuItem btnSummary;
        private ToolStripMenuItem btnCTC;

        /// <summary>
        /// A submenu without its own click handler; it only groups RTC and Trial Balance, and
        /// Workflow controls its visibility.
        /// </summary>
        private ToolStripMenuItem royaltiesMenu;
        private ToolStripMenuItem btnRTC;
        private ToolStripMenuItem btnTrialBalance;
        private IContainer components;
        #endregion
    }
}

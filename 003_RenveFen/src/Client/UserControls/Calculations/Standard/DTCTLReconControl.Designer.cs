using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Components;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Utilities.Xml;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Tracer.Serilog.Extensions;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public class DTCTLReconControl : ExportableControl
    {
        #region Properties
        public Guid CurrentLockID { get; set; }
        public int CurrentCompanyID { get; set; }
        public int CurrentTaxPeriodID { get; set; }
        protected override CalculationSelection CurrentCalculationType => CalculationSelection.Recon;

        private GeneralCalcOptions ThisCalcOptions;
        private Currency ThisLC;
        private Currency ThisFC;
        private bool _showFC;

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(DTCTLReconControl));
       
        #endregion
        #region Methods
        public DTCTLReconControl()
        {
            InitializeComponent();
            CalculationType = "TP";
            BindToDataGridView(dgvDTCTL);
        }

        public override string Title { get { using (logger.TraceScope()) return ThisCalcOptions.Title; } }

        protected override void OnLoad(EventArgs e)
        {
            using (logger.TraceScope())
            {
                try
                {
                base.OnLoad(e);
                CalculationID = CurrentTaxPeriodID;

                LockInfo.LockID = CurrentLockID;
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "Recon";

                DoRefresh();
                _identity = new Dictionary<string, string>()
                {
                    {"CompanyID",CurrentCompanyID.ToString() },
                    {"TaxPeriodID",CurrentTaxPeriodID.ToString() },
                    {"Window","DTCTLRecon" }
                };
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                    return;
                }
            }
        }

        public override void DoRefresh()
        {
            using (logger.TraceScope())
            {
                LoadLists();
                PopulateGrid(true);
                base.DoRefresh();
            }
        }

        public override bool CanBringToFront(Dictionary<string, string> matchList)
            {
            using (logger.TraceScope())
            {
                var rtn = base.CanBringToFront(matchList);
                try
                {
                    if (!rtn && matchList != null)
                    {
                        if (matchList.ContainsKey("RequestedWindowType") &&
                            matchList["RequestedWindowType"] == "DTCTLRecon")
                        {
                            if (matchList.ContainsKey("TaxPeriodID") && matchList.ContainsKey("CompanyID"))
                            {
                                if (matchList["TaxPeriodID"] == CurrentTaxPeriodID.ToString() &&
                                    matchList["CompanyID"] == CurrentCompanyID.ToString())
                                    rtn = true;
                            }
                            else if (matchList.ContainsKey("CompanyID"))
                            {
                                if (matchList["CompanyID"] == CurrentCompanyID.ToString())
                                    rtn = true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
                return rtn;
            }
        }
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            using (logger.TraceScope())
            {
            try
            {
                base.RefreshForm(sender, e);
                var doRefresh = false;
                if (e.Objects != null)
                {
                    if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES") && IsMatch(e.Objects)) doRefresh = true;

                    var window = string.Empty;
                    if (e.Objects.ContainsKey("Window"))
                    {
                        window = e.Objects["Window"];
                        if (!(window == "CTC" || window == "RTC" || window == "DTCOB" || window == "DTC" || window == "DTCJournalEditor" || window == "CTL" || window == "RTL" || window == "ExchangeRateManager"))
                            return;
                    }
                    if(window== "ExchangeRateManager")
                    {
                        var ocID = int.Parse(e.Objects["OriginCurrencyID"]);
                        var dcID = int.Parse(e.Objects["DestinationCurrencyID"]);
                        if ((ocID == ThisLC.ID && dcID == ThisFC.ID) || (ocID == ThisFC.ID && dcID == ThisLC.ID))
                            doRefresh = true;
                    }

                    if (e.Objects.ContainsKey("TaxPeriodID"))
                    {
                        window = e.Objects["TaxPeriodID"];
                        if (window == CurrentTaxPeriodID.ToString())
                            doRefresh = true;
                    }

                }
                if (doRefresh)
                {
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
                 return;
            }
            }
        }

        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            using (logger.TraceScope())
            {
                var rtn = base.ProcessUpdateLocalData(data);
                if (data == null)
                    return rtn;

                rtn["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<GeneralCalcOptions>(data);
                rtn["LocalCurrency"] = XmlHelpers.ParseAndCreateFromXML<LocalCurrency>(data);
                rtn["FunctionalCurrency"] = XmlHelpers.ParseAndCreateFromXML<FunctionalCurrency>(data);
                return rtn;
            }
        }

        protected override object GetPrintExportOptions()
        {
            using (logger.TraceScope())
            {
                return new Dictionary<CalculationSelection, string> { { CalculationSelection.Recon, _showFC.ToString() } };
            }
        }
        protected override CalculationSelection GetSelectPrintCalculations()
        {
            using (logger.TraceScope())
            {
                var dlg = new AccCalculationSelector();
                dlg.AllowCBC = ThisCalcOptions.CBCAvailable; 
                dlg.AllowRoyalty = ThisCalcOptions.RoyaltyAvailable;
                if (dlg.ShowDialog(this) != DialogResult.OK) return CalculationSelection.None;

                return dlg.SelectedCalculations;
            }
        }

        protected override CalculationSelection GetSelectExportCalculations()
        {
            using (logger.TraceScope())
            {
                var dlg = new AccCalculationSelector();
                dlg.AllowCBC = ThisCalcOptions.CBCAvailable; 
                dlg.AllowRoyalty = ThisCalcOptions.RoyaltyAvailable;
                dlg.AllowWorkbook = true;
                if (dlg.ShowDialog(this) != DialogResult.OK) return CalculationSelection.None;

                return dlg.SelectedCalculations;
            }
        }

        protected override string GetIndividualExportFileName()
        {
            using (logger.TraceScope())
            {
                return ThisCompany.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " + ThisTaxPeriod.Description + ".xlsx";
            }
        }
        protected override string GetWorkbookExportFileName()
        {
            using (logger.TraceScope())
            {
                return ThisCompany.Name + " - Workbook - " + ThisTaxPeriod.Description + ".xlsx";
            }
        }
        protected override string GetCombinedExportFileName()
        {
            using (logger.TraceScope())
            {
                return ThisCompany.Name + " - " + ThisTaxPeriod.Description + ".xlsx";
            }
        }

        public bool CanShow(IWin32Window parent)
        {
            using (logger.TraceScope())
            {
                var dlg = new MissingExchangeRates();
                dlg.CurrentCalculationType = ERCalculationSelection.TaxEngine;
                dlg.CurrentCalculationID = CurrentTaxPeriodID;
                dlg.CurrentCompanyID = CurrentCompanyID;
                var rslt = dlg.MaybeShow(parent);
                if (rslt == DialogResult.Cancel) return false;

                return true;
            }
        }
        #region LoadLists
        private void LoadLists()
        {
            using (logger.TraceScope())
            {
                ParseReceivedXML(Helpers.Utils.ServerPostCall<string>("Recon/GetReconXML",
                    new Dictionary<string, object>
                    {
                        {"CompanyID", CurrentCompanyID},
                        {"TaxPeriodID", CurrentTaxPeriodID},
                        {"ShowFC", _showFC},
                        {"LockInfo", LockInfo},
                        {"Roles", Program.Roles},
                    }));
                LockInfo.LockID = ThisLock.ID;

                ThisCalcOptions = (GeneralCalcOptions) LocalData["CalcOptions"];
                ThisLC = (Currency) LocalData["LocalCurrency"];
                ThisFC = (Currency)LocalData["FunctionalCurrency"];

                Workflow();
            }
        }

        private void Workflow()
        {
            using (logger.TraceScope())
            {
                try
                {
                    tsMain.SuspendLayout();

                    groupToolStripMenuItem.Enabled = ThisCalcOptions.GroupsAvailable;
                    glReconToolStripMenuItem.Enabled = ThisCalcOptions.GLRAvailable;
                    btnFC.Enabled = ThisCalcOptions.AllowFC;

                    royaltiesToolStripMenuItem.Visible = ThisCalcOptions.RoyaltyAvailable;

                    trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;
                }
                finally
                {
                    tsMain.ResumeLayout();
                }
            }
        }
        #endregion
        #region PopulateGrid
        void PopulateGrid(bool doRedraw)
        {
            using (logger.TraceScope())
            {
                DrawGrid(dgvDTCTL, doRedraw);
            }
        }
        #endregion
        #endregion
        #region Events
        private void ctcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (logger.TraceScope())
            {
                try
                {
                    Program.MainTCForm.ShowCTC(CurrentCompanyID, ThisCalculation.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void rtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (logger.TraceScope())
            {
                try
                {
                    Program.MainTCForm.ShowRTC(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void dtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (logger.TraceScope())
            {
                try
                {
                    Program.MainTCForm.ShowDTC(CurrentCompanyID, CurrentTaxPeriodID, ThisCalculation.OpeningBalancesEntered, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }
        private void itlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (logger.TraceScope())
            {
                try
                {
                    Program.MainTCForm.ShowCTL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }
        private void rtlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (logger.TraceScope())
            {
                try
                {
                    Program.MainTCForm.ShowRTL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }
        private void glReconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (logger.TraceScope())
            {
                try
                {
                    Program.MainTCForm.ShowGLR(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }
        private void journalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (logger.TraceScope())
            {
                try
                {
                    Program.MainTCForm.ShowJournal(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (logger.TraceScope())
            {
                try
                {
                    Program.MainTCForm.ShowTrialBalance(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (logger.TraceScope())
            {
                try
                {
                    Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void deferredTaxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (logger.TraceScope())
            {
                try
                {
                    Program.MainTCForm.ShowDDT(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void incomeStatementToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (logger.TraceScope())
            {
                try
                {
                    Program.MainTCForm.ShowDISBS(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void groupDTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (logger.TraceScope())
            {
                try
                {
                    Program.MainTCForm.ShowGroupDDT(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void groupISToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (logger.TraceScope())
            {
                try
                {
                    Program.MainTCForm.ShowGroupDISBS(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void groupCTLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (logger.TraceScope())
            {
                try
                {
                    Program.MainTCForm.ShowGroupCTL(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            using (logger.TraceScope())
            {
                try
                {
                    PrintCurrentCalculation();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }
        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (logger.TraceScope())
            {
                try
                {
                    PrintSelectedCalculations();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            using (logger.TraceScope())
            {
                try
                {
                    ExportCurrentCalculation();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }
        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (logger.TraceScope())
            {
                try
                {
                    ExportSelectedCalculations();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void btnFC_Click(object sender, EventArgs e)
        {
            using (logger.TraceScope())
            {
                try
                {
                    btnFC.Checked = !btnFC.Checked;
                    _showFC = btnFC.Checked;
                    DoRefresh();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void dgvDTCTL_SelectionChanged(object sender, EventArgs e)
        {
            using (logger.TraceScope())
            {
                SetNumOp(dgvDTCTL);
            }
        }
        #endregion




        #region ManualCode
        public override GeneralCalcOptions GetCalcOptions()
        {
            using (logger.TraceScope())
            {
                return ThisCalcOptions;
            }
        }

        public override CalculationSelection GetCalculationTypeSelection()
        {
            using (logger.TraceScope())
            {
                return CurrentCalculationType;
            }
        }

        public override bool HasTrialBalance()
        {
            using (logger.TraceScope())
            {
                return ThisCalcOptions.TBAvailable;
            }
        }
        #endregion

        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            using (logger.TraceScope())
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }


        }
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            using (logger.TraceScope())
            {
                this.components = new System.ComponentModel.Container();
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DTCTLReconControl));
                System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
                this.tsMain = new System.Windows.Forms.ToolStrip();
                this.btnGo = new System.Windows.Forms.ToolStripDropDownButton();
                this.ctcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.dtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.itlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.royaltiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.rtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.rtlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.glReconToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.disclosureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.incomeStatementToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.deferredTaxToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.groupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.groupISToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.groupDTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.groupCTLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.journalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.trialBalanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.workbookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.tssGo = new System.Windows.Forms.ToolStripSeparator();
                this.btnPrint = new System.Windows.Forms.ToolStripSplitButton();
                this.selectPrintCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.btnExport = new System.Windows.Forms.ToolStripSplitButton();
                this.selectCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
                this.btnFC = new RenveFen.Client.Helpers.Components.CheckedToolstripButton();
                this.dgvDTCTL = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
                this.tsMain.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.dgvDTCTL)).BeginInit();
                this.SuspendLayout();
                // 
                // tsMain
                // 
                this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnGo,
            this.tssGo,
            this.btnPrint,
            this.btnExport,
            this.toolStripSeparator1,
            this.btnFC});
                this.tsMain.Location = new System.Drawing.Point(0, 0);
                this.tsMain.Name = "tsMain";
                this.tsMain.Size = new System.Drawing.Size(1059, 25);
                this.tsMain.TabIndex = 0;
                this.tsMain.Text = "Main Menu";
                // 
                // btnGo
                // 
                this.btnGo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                this.btnGo.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctcToolStripMenuItem,
            this.dtcToolStripMenuItem,
            this.itlToolStripMenuItem,
            this.royaltiesToolStripMenuItem,
            this.glReconToolStripMenuItem,
            this.disclosureToolStripMenuItem,
            this.groupToolStripMenuItem,
            this.journalToolStripMenuItem,
            this.trialBalanceToolStripMenuItem,
            this.workbookToolStripMenuItem});
                this.btnGo.Image = ((System.Drawing.Image)(resources.GetObject("btnGo.Image")));
                this.btnGo.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnGo.Name = "btnGo";
                this.btnGo.Size = new System.Drawing.Size(44, 22);
                this.btnGo.Text = "&Go...";
                this.btnGo.ToolTipText = "Navigate to related calculations";
                // 
                // ctcToolStripMenuItem
                // 
                this.ctcToolStripMenuItem.Name = "ctcToolStripMenuItem";
                this.ctcToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
                this.ctcToolStripMenuItem.Text = "&CTC";
                this.ctcToolStripMenuItem.Click += new System.EventHandler(this.ctcToolStripMenuItem_Click);
                // 
                // dtcToolStripMenuItem
                // 
                this.dtcToolStripMenuItem.Name = "dtcToolStripMenuItem";
                this.dtcToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
                this.dtcToolStripMenuItem.Text = "&DTC";
                this.dtcToolStripMenuItem.Click += new System.EventHandler(this.dtcToolStripMenuItem_Click);
                // 
                // itlToolStripMenuItem
                // 
                this.itlToolStripMenuItem.Name = "itlToolStripMenuItem";
                this.itlToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
                this.itlToolStripMenuItem.Text = "&CTL";
                this.itlToolStripMenuItem.Click += new System.EventHandler(this.itlToolStripMenuItem_Click);
                // 
                // royaltiesToolStripMenuItem
                // 
                this.royaltiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.rtcToolStripMenuItem,
            this.rtlToolStripMenuItem});
                this.royaltiesToolStripMenuItem.Name = "royaltiesToolStripMenuItem";
                this.royaltiesToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
                this.royaltiesToolStripMenuItem.Text = "Royalties";
                // 
                // rtcToolStripMenuItem
                // 
                this.rtcToolStripMenuItem.Name = "rtcToolStripMenuItem";
                this.rtcToolStripMenuItem.Size = new System.Drawing.Size(94, 22);
                this.rtcToolStripMenuItem.Text = "RT&C";
                this.rtcToolStripMenuItem.Click += new System.EventHandler(this.rtcToolStripMenuItem_Click);
                // 
                // rtlToolStripMenuItem
                // 
                this.rtlToolStripMenuItem.Name = "rtlToolStripMenuItem";
                this.rtlToolStripMenuItem.Size = new System.Drawing.Size(94, 22);
                this.rtlToolStripMenuItem.Text = "RT&L";
                this.rtlToolStripMenuItem.Click += new System.EventHandler(this.rtlToolStripMenuItem_Click);
                // 
                // glReconToolStripMenuItem
                // 
                this.glReconToolStripMenuItem.Name = "glReconToolStripMenuItem";
                this.glReconToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
                this.glReconToolStripMenuItem.Text = "&GL Recon";
                this.glReconToolStripMenuItem.Click += new System.EventHandler(this.glReconToolStripMenuItem_Click);
                // 
                // disclosureToolStripMenuItem
                // 
                this.disclosureToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.incomeStatementToolStripMenuItem,
            this.deferredTaxToolStripMenuItem});
                this.disclosureToolStripMenuItem.Name = "disclosureToolStripMenuItem";
                this.disclosureToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
                this.disclosureToolStripMenuItem.Text = "Disc&losure";
                // 
                // incomeStatementToolStripMenuItem
                // 
                this.incomeStatementToolStripMenuItem.Name = "incomeStatementToolStripMenuItem";
                this.incomeStatementToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
                this.incomeStatementToolStripMenuItem.Text = "&Income Statement";
                this.incomeStatementToolStripMenuItem.Click += new System.EventHandler(this.incomeStatementToolStripMenuItem_Click);
                // 
                // deferredTaxToolStripMenuItem
                // 
                this.deferredTaxToolStripMenuItem.Name = "deferredTaxToolStripMenuItem";
                this.deferredTaxToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
                this.deferredTaxToolStripMenuItem.Text = "&Deferred Tax";
                this.deferredTaxToolStripMenuItem.Click += new System.EventHandler(this.deferredTaxToolStripMenuItem_Click);
                // 
                // groupToolStripMenuItem
                // 
                this.groupToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.groupISToolStripMenuItem,
            this.groupDTToolStripMenuItem,
            this.groupCTLToolStripMenuItem});
                this.groupToolStripMenuItem.Name = "groupToolStripMenuItem";
                this.groupToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
                this.groupToolStripMenuItem.Text = "&Group";
                // 
                // groupISToolStripMenuItem
                // 
                this.groupISToolStripMenuItem.Name = "groupISToolStripMenuItem";
                this.groupISToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
                this.groupISToolStripMenuItem.Text = "&Income Statement";
                this.groupISToolStripMenuItem.Click += new System.EventHandler(this.groupISToolStripMenuItem_Click);
                // 
                // groupDTToolStripMenuItem
                // 
                this.groupDTToolStripMenuItem.Name = "groupDTToolStripMenuItem";
                this.groupDTToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
                this.groupDTToolStripMenuItem.Text = "&Deferred Tax";
                this.groupDTToolStripMenuItem.Click += new System.EventHandler(this.groupDTToolStripMenuItem_Click);
                // 
                // groupCTLToolStripMenuItem
                // 
                this.groupCTLToolStripMenuItem.Name = "groupCTLToolStripMenuItem";
                this.groupCTLToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
                this.groupCTLToolStripMenuItem.Text = "Income Tax &Liability";
                this.groupCTLToolStripMenuItem.Click += new System.EventHandler(this.groupCTLToolStripMenuItem_Click);
                // 
                // journalToolStripMenuItem
                // 
                this.journalToolStripMenuItem.Name = "journalToolStripMenuItem";
                this.journalToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
                this.journalToolStripMenuItem.Text = "&Journal";
                this.journalToolStripMenuItem.Click += new System.EventHandler(this.journalToolStripMenuItem_Click);
                // 
                // trialBalanceToolStripMenuItem
                // 
                this.trialBalanceToolStripMenuItem.Name = "trialBalanceToolStripMenuItem";
                this.trialBalanceToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
                this.trialBalanceToolStripMenuItem.Text = "&Trial Balance";
                this.trialBalanceToolStripMenuItem.Click += new System.EventHandler(this.trialBalanceToolStripMenuItem_Click);
                // 
                // workbookToolStripMenuItem
                // 
                this.workbookToolStripMenuItem.Name = "workbookToolStripMenuItem";
                this.workbookToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
                this.workbookToolStripMenuItem.Text = "&Workbook";
                this.workbookToolStripMenuItem.Click += new System.EventHandler(this.workbookToolStripMenuItem_Click);
                // 
                // tssGo
                // 
                this.tssGo.Name = "tssGo";
                this.tssGo.Size = new System.Drawing.Size(6, 25);
                // 
                // btnPrint
                // 
                this.btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                this.btnPrint.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectPrintCalculationsToolStripMenuItem});
                this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
                this.btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnPrint.Name = "btnPrint";
                this.btnPrint.Size = new System.Drawing.Size(57, 22);
                this.btnPrint.Text = "&Print...";
                this.btnPrint.ButtonClick += new System.EventHandler(this.btnPrint_ButtonClick);
                // 
                // selectPrintCalculationsToolStripMenuItem
                // 
                this.selectPrintCalculationsToolStripMenuItem.Name = "selectPrintCalculationsToolStripMenuItem";
                this.selectPrintCalculationsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
                this.selectPrintCalculationsToolStripMenuItem.Text = "&Select Calculations...";
                this.selectPrintCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectPrintCalculationsToolStripMenuItem_Click);
                // 
                // btnExport
                // 
                this.btnExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                this.btnExport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectCalculationsToolStripMenuItem});
                this.btnExport.Image = ((System.Drawing.Image)(resources.GetObject("btnExport.Image")));
                this.btnExport.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnExport.Name = "btnExport";
                this.btnExport.Size = new System.Drawing.Size(65, 22);
                this.btnExport.Text = "Export...";
                this.btnExport.ToolTipText = "Export...";
                this.btnExport.ButtonClick += new System.EventHandler(this.btnExport_ButtonClick);
                // 
                // selectCalculationsToolStripMenuItem
                // 
                this.selectCalculationsToolStripMenuItem.Name = "selectCalculationsToolStripMenuItem";
                this.selectCalculationsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
                this.selectCalculationsToolStripMenuItem.Text = "Select Calculations...";
                this.selectCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectCalculationsToolStripMenuItem_Click);
                // 
                // toolStripSeparator1
                // 
                this.toolStripSeparator1.Name = "toolStripSeparator1";
                this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
                // 
                // btnFC
                // 
                this.btnFC.Image = ((System.Drawing.Image)(resources.GetObject("btnFC.Image")));
                this.btnFC.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnFC.Name = "btnFC";
                this.btnFC.Size = new System.Drawing.Size(134, 22);
                this.btnFC.Text = "Functional Currency";
                this.btnFC.Click += new System.EventHandler(this.btnFC_Click);
                // 
                // dgvDTCTL
                // 
                this.dgvDTCTL.AllowUserToAddRows = false;
                this.dgvDTCTL.AllowUserToDeleteRows = false;
                this.dgvDTCTL.ColumnHeadersHeight = 15;
                this.dgvDTCTL.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
                dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
                dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
                dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 8.25F);
                dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(31)))), ((int)(((byte)(53)))));
                dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
                dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
                dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
                this.dgvDTCTL.DefaultCellStyle = dataGridViewCellStyle1;
                this.dgvDTCTL.Dock = System.Windows.Forms.DockStyle.Fill;
                this.dgvDTCTL.Location = new System.Drawing.Point(0, 25);
                this.dgvDTCTL.Name = "dgvDTCTL";
                this.dgvDTCTL.RowHeadersWidth = 21;
                this.dgvDTCTL.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
                this.dgvDTCTL.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
                this.dgvDTCTL.Size = new System.Drawing.Size(1059, 670);
                this.dgvDTCTL.TabIndex = 1;
                this.dgvDTCTL.SelectionChanged += new System.EventHandler(this.dgvDTCTL_SelectionChanged);
                // 
                // DTCTLReconControl
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.Controls.Add(this.dgvDTCTL);
                this.Controls.Add(this.tsMain);
                this.Name = "DTCTLReconControl";
                this.Size = new System.Drawing.Size(1059, 695);
                this.Controls.SetChildIndex(this.tsMain, 0);
                this.Controls.SetChildIndex(this.dgvDTCTL, 0);
                this.tsMain.ResumeLayout(false);
                this.tsMain.PerformLayout();
                ((System.ComponentModel.ISupportInitialize)(this.dgvDTCTL)).EndInit();
                this.ResumeLayout(false);
                this.PerformLayout();
            }
        }

        #endregion
        
        private ToolStrip tsMain;
        private ToolStripDropDownButton btnGo;
        private ToolStripMenuItem ctcToolStripMenuItem;
        private ToolStripMenuItem dtcToolStripMenuItem;
        private ToolStripMenuItem itlToolStripMenuItem;
        private ToolStripMenuItem glReconToolStripMenuItem;
        private ToolStripMenuItem disclosureToolStripMenuItem;
        private ToolStripMenuItem incomeStatementToolStripMenuItem;
        private ToolStripMenuItem deferredTaxToolStripMenuItem;
        private ToolStripMenuItem groupToolStripMenuItem;
        private ToolStripMenuItem groupISToolStripMenuItem;
        private ToolStripMenuItem groupDTToolStripMenuItem;
        private ToolStripMenuItem groupCTLToolStripMenuItem;
        private ToolStripMenuItem journalToolStripMenuItem;
        private ToolStripMenuItem workbookToolStripMenuItem;
        private ToolStripSeparator tssGo;
        private ToolStripSplitButton btnPrint;
        private ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private ToolStripSplitButton btnExport;
        private ToolStripMenuItem selectCalculationsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private CheckedToolstripButton btnFC;
        private OneClickEditSpanningDataGridView dgvDTCTL;
        private ToolStripMenuItem royaltiesToolStripMenuItem;
        private ToolStripMenuItem rtcToolStripMenuItem;
        private ToolStripMenuItem rtlToolStripMenuItem;
        private ToolStripMenuItem trialBalanceToolStripMenuItem;

    }
}

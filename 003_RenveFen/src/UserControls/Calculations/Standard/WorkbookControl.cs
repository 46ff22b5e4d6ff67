/*
 * A workbook screen for one company calculation, built on a shared base workbook control, with its
 * calculation type fixed to "TP". It adds items to the base Go menu that open related screens
 * through the main form, passing the current company, calculation and lock identifiers, and sends
 * any exception to Program.HandleError. FormSetup fills the lock info and an identity dictionary.
 * GetXmlData posts the calculation type, ID, lock info and roles to the server to fetch workbook
 * XML. RefreshForm reloads only for a state-change notice naming this calculation's tax period,
 * and SwitchToMapping routes a cell tag prefix to the matching screen with an item ID.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using RenveFen.Data.Entities;
using RenveFen.Logic;
using RenveFen.Helpers;

namespace RenveFen.UserControls.Calculations.Standard
{
    public class WorkbookControl : RenveFen.UserControls.Base.WorkbookControl
    {
        /// <summary>
        /// The Go-menu items are assigned only in AddGoMenuItems, not in InitializeComponent, so
        /// they stay null until that override has run.
        /// </summary>
        private ToolStripMenuItem btnCTC;
        /// <summary>
        /// Has no Click handler and only holds the RTC and RTL items; Workflow shows or hides it,
        /// which hides both children with it.
        /// </summary>
        private ToolStripMenuItem royaltiesMenu;
        private ToolStripMenuItem btnRTC;
        private ToolStripMenuItem btnDTC;
        private ToolStripMenuItem btnITL;
        private ToolStripMenuItem btnRTL;
        private ToolStripMenuItem btnRecon;

        private ToolStripMenuItem btnGLR;
        private ToolStripMenuItem btnDISBS;
        private ToolStripMenuItem btnDDT;
        /// <summary>
        /// Disclosure and Group are parent items built from their children, so they have no Click
        /// handler of their own.
        /// </summary>
        private ToolStripMenuItem btnDisclosure;
        private ToolStripMenuItem btnGDISBS;
        private ToolStripMenuItem btnGDDT;
        private ToolStripMenuItem btnGITL;
        private ToolStripMenuItem btnGroup;
        private ToolStripMenuItem btnJournal;

        /// <summary>
        /// Designer container, disposed in Dispose before the base class is disposed.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private SpreadsheetGear.Windows.Forms.WorkbookView wbMain;
        private SpreadsheetGear.Windows.Forms.FormulaBar fbMain;

        public WorkbookControl()
        {
            InitializeComponent();
            // Set after InitializeComponent; GetXmlData sends this value as the CalculationType
            // field.
            CalculationType = "TP";
        }

        /// <summary>
        /// Items are appended after whatever the base adds, so the order of the Add calls here is
        /// the order users see below the base items.
        /// </summary>
        protected override void AddGoMenuItems()
        {
            base.AddGoMenuItems();
            // The ampersand marks the keyboard access letter; RTL and Recon are created without
            // one.
            btnCTC = new("&CTC");
            btnCTC.Click += btnCTC_Click;
            this.btnGo.DropDownItems.Add(btnCTC);
            btnDTC = new("&DTC");
            btnDTC.Click += btnDTC_Click;
            this.btnGo.DropDownItems.Add(btnDTC);
            btnITL = new("&ITL");
            btnITL.Click += btnITL_Click;
            this.btnGo.DropDownItems.Add(btnITL);
            royaltiesMenu = new("&Royalties");
            this.btnGo.DropDownItems.Add(royaltiesMenu);
            btnRTC = new("&RTC");
            btnRTC.Click += btnRTC_Click;
            this.royaltiesMenu.DropDownItems.Add(btnRTC);
            btnRTL = new("RTL");
            btnRTL.Click += btnRTL_Click;
            this.royaltiesMenu.DropDownItems.Add(btnRTL);
            btnRecon = new("Recon");
            btnRecon.Click += btnRecon_Click;
            this.btnGo.DropDownItems.Add(btnRecon);

            btnGLR = new("&GL Recon");
            btnGLR.Click += btnGLR_Click;
            this.btnGo.DropDownItems.Add(btnGLR);

            btnDISBS = new("&Income Statement");
            btnDISBS.Click += btnDISBS_Click;
            btnDDT = new("&Deferred Tax");
            btnDDT.Click += btnDDT_Click;
            // The (text, image, items) constructor with a null image makes Income Statement and
            // Deferred Tax submenu items of Disclosure.
            btnDisclosure = new("Disc&losure", null, btnDISBS, btnDDT);
            this.btnGo.DropDownItems.Add(btnDisclosure);

            btnGDISBS = new("&Income Statement");
            btnGDISBS.Click += btnGDISBS_Click;
            btnGDDT = new("&Deferred Tax");
            btnGDDT.Click += btnGDDT_Click;
            btnGITL = new("Income Tax &Liability");
            btnGITL.Click += btnGITL_Click;
            // The Group items open group-level views of the same three reports; their handlers
            // pass a date range, not a calculation ID.
            btnGroup = new("Grou&p", null, btnGDISBS, btnGDDT, btnGITL);
            this.btnGo.DropDownItems.Add(btnGroup);

            btnJournal = new("&Journal");
            btnJournal.Click += btnJournal_Click;
            this.btnGo.DropDownItems.Add(btnJournal);
        }

        /// <summary>
        /// Unlike the other handlers, CTC passes ThisCalculation.ID and no lock ID.
        /// </summary>
        private void btnCTC_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowCTC(CurrentCompanyId, ThisCalculation.ID);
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
                Program.MainTCForm.ShowRTC(CurrentCompanyId, CalculationID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// DTC also passes the OpeningBalancesEntered flag from the current calculation.
        /// </summary>
        private void btnDTC_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowDTC(CurrentCompanyId, CalculationID, ThisCalculation.OpeningBalancesEntered,
                    ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnITL_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowITL(CurrentCompanyId, CalculationID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnRTL_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowRTL(CurrentCompanyId, CalculationID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnRecon_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowRecon(CurrentCompanyId, CalculationID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnGLR_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGLR(CurrentCompanyId, CalculationID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnDISBS_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowDISBS(CurrentCompanyId, CalculationID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnDDT_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowDDT(CurrentCompanyId, CalculationID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Group handlers pass the company groups and a range from tax year start to tax period
        /// end; .Date drops the time of day from both ends.
        /// </summary>
        private void btnGDISBS_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupDISBS(CurrentCompanyId, ThisCompanyGroups, ThisTaxYear.StartDate.Date,
                        ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnGDDT_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupDDT(CurrentCompanyId, ThisCompanyGroups, ThisTaxYear.StartDate.Date,
                        ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnGITL_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupITL(CurrentCompanyId, ThisCompanyGroups, ThisTaxYear.StartDate.Date,
                        ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnJournal_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowJournal(CurrentCompanyId, CalculationID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        public override string Title
        {
            get
            {
                // The title comes from the calculation options, so it changes with them rather
                // than being fixed per control.
                return ThisCalcOptions.Title;
            }
        } // Title


        protected override void FormSetup()
        {
            // The base setup runs first, so the values below overwrite anything it puts into
            // LockInfo.
            base.FormSetup();

            LockInfo.LockID = CurrentLockId;
            // The lock is recorded as a "Company" lock on the company ID, even though
            // CalculationType is "TP".
            LockInfo.CalculationType = "Company";
            LockInfo.ItemID = CurrentCompanyId;
            LockInfo.Screen = "Wbk";
            // All identity values are strings, so the IDs are converted with ToString.
            _identity = new()
    {
        {"CompanyID", CurrentCompanyId.ToString()},
        {"TaxPeriodID", CalculationID.ToString()},
        {"Window", "Workbook"}
    };
        }

        /// <summary>
        /// Only a notice whose Objects has both the "CALCULATION-STATE-CHANGED" key and a matching
        /// "TaxPeriodID" triggers DoRefresh; a null Objects is skipped. The match is a string
        /// comparison, so with CalculationID 42 only the text "42" counts.
        /// </summary>
        protected override void RefreshForm(object sender, RenveFen.Helpers.Events.RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);
                var r = false;
                if (e.Objects != null && e.Objects.ContainsKey("CALCULATION-STATE-CHANGED") &&
                e.Objects.ContainsKey("TaxPeriodID") && e.Objects["TaxPeriodID"] == CalculationID.ToString())
                    r = true;
                if (r)
                    DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        protected override string GetXmlData()
        {
            // The server call returns the workbook XML as a string, and it is returned unchanged;
            // the user's roles go with the request alongside the lock info.
            var result = Utils.ServerPostCall<string>("Workbook/GetWorkbookXML", new Dictionary<string, object>
            {
                { "CalculationType", CalculationType },
                { "CalculationID", CalculationID },
                { "LockInfo", LockInfo },
                { "Roles", Program.Roles }
            });
            return result;
        }

        protected override void LoadLists()
        {
            base.LoadLists();
        }

        protected override void Workflow()
        {
            base.Workflow();
            // Runs after the base workflow; when royalties are not available, RTC and RTL cannot
            // be reached from the menu, though SwitchToMapping still opens them from tags.
            royaltiesMenu.Visible = ThisCalcOptions.RoyaltyAvailable;
        }

        /// <summary>
        /// Item1 of the tag picks the screen; Item2 is passed on as an external ID only for RTC,
        /// DTC, GLR and CBC. "RTC" and "RTCH" open the same screen, CBC has no Go-menu item, and
        /// any other prefix does nothing.
        /// </summary>
        protected override void SwitchToMapping(Tuple<string, string> tagParts, long itemID)
        {
            var extID = tagParts.Item2;
            switch (tagParts.Item1)
            {
                case "CTC":
                    {
                        // CTC gets neither a lock ID nor the external ID, matching its menu
                        // handler.
                        Program.MainTCForm.ShowCTC(CurrentCompanyId, ThisCalculation.ID, itemID);
                        break;
                    }

                case "RTC":
                case "RTCH":
                    {
                        Program.MainTCForm.ShowRTC(CurrentCompanyId, CalculationID, ThisLock.ID, itemID, extID);
                        break;
                    }

                case "DTC":
                    {
                        Program.MainTCForm.ShowDTC(CurrentCompanyId, CalculationID,
                            ThisCalculation.OpeningBalancesEntered, ThisLock.ID, itemID, extID);
                        break;
                    }

                case "ITL":
                    {
                        Program.MainTCForm.ShowITL(CurrentCompanyId, CalculationID, ThisLock.ID, itemID);
                        break;
                    }

                case "RTL":
                    {
                        Program.MainTCForm.ShowRTL(CurrentCompanyId, CalculationID, ThisLock.ID, itemID);
                        break;
                    }

                case "DISBS":
                    {
                        Program.MainTCForm.ShowDISBS(CurrentCompanyId, CalculationID, ThisLock.ID, itemID);
                        break;
                    }

                case "GLR":
                    {
                        Program.MainTCForm.ShowGLR(CurrentCompanyId, CalculationID, ThisLock.ID, itemID, extID);
                        break;
                    }

                case "CBC":
                    {
                        Program.MainTCForm.ShowCBC(CurrentCompanyId, CalculationID, ThisLock.ID, itemID, extID);
                        break;
                    }
            }
        }

        protected override void HandleCalculate(object sender, SpreadsheetGear.Windows.Forms.CalculateEventArgs e)
        {
            // Calculation events are ignored in the designer, and errors at run time are reported
            // rather than thrown out of the event handler.
            if (!DesignMode)
            {
                try
                {
                    base.HandleCalculate(sender, e);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only managed components are released when disposing; the base class handles its own
            // resources.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the formula bar is docked at the top and linked to the workbook view,
        /// which fills the rest of the content. tscMain comes from the base control, and the
        /// initial workbook set state is read from the resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
            new System.ComponentModel.ComponentResourceManager(typeof(WorkbookControl));
            this.wbMain = new SpreadsheetGear.Windows.Forms.WorkbookView();
            this.fbMain = new SpreadsheetGear.Windows.Forms.FormulaBar();
            this.tscMain.ContentPanel.SuspendLayout();
            this.tscMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // tscMain
            // 
            // 
            // tscMain.ContentPanel
            // 
            this.tscMain.ContentPanel.Margin = new Padding(3, 5, 3, 5);
            this.tscMain.ContentPanel.Size = new System.Drawing.Size(1333, 871);
            this.tscMain.BottomToolStripPanelVisible = true;
            this.tscMain.LeftToolStripPanelVisible = true;
            this.tscMain.Location = new System.Drawing.Point(0, 31);
            this.tscMain.Margin = new Padding(3, 5, 3, 5);
            this.tscMain.RightToolStripPanelVisible = true;
            this.tscMain.Size = new System.Drawing.Size(1333, 927);
            // 
            // wbMain
            // 
            this.wbMain.AllowShapeExplorer = false;
            this.wbMain.AllowWorkbookDesigner = false;
            this.wbMain.AllowWorkbookExplorer = false;
            this.wbMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wbMain.FormulaBar = this.fbMain;
            this.wbMain.Location = new System.Drawing.Point(0, 31);
            this.wbMain.Margin = new Padding(3, 7, 3, 7);
            this.wbMain.Name = "wbMain";
            this.wbMain.Size = new System.Drawing.Size(1333, 840);
            this.wbMain.TabIndex = 1;
            this.wbMain.WorkbookSetState = resources.GetString("wbMain.WorkbookSetState");
            // 
            // fbMain
            // 
            this.fbMain.Dock = System.Windows.Forms.DockStyle.Top;
            this.fbMain.Location = new System.Drawing.Point(0, 0);
            this.fbMain.Margin = new Padding(3, 7, 3, 7);
            this.fbMain.Name = "fbMain";
            this.fbMain.Size = new System.Drawing.Size(1333, 31);
            this.fbMain.TabIndex = 0;
            this.fbMain.TabStop = false;
            // 
            // WorkbookControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Margin = new Padding(3, 18, 3, 18);
            this.Name = "WorkbookControl";
            this.Size = new System.Drawing.Size(1333, 958);
            this.tscMain.ContentPanel.ResumeLayout(false);
            this.tscMain.ResumeLayout(false);
            this.tscMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

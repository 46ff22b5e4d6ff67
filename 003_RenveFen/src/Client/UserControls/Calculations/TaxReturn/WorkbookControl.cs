/*
 * Tax-return version of the shared workbook control. The constructor sets the calculation type to
 * "TR". Form setup fills the lock info and an identity map. GetXmlData posts these to the server
 * to get the workbook XML, and ProcessUpdateLocalData parses a TRYear from the returned data.
 * Workflow builds the tax-return Go menu once, and SwitchToMapping sends a mapping tag to the
 * matching main-form screen. Most overrides run in a trace block, log any exception and rethrow
 * it; RefreshForm instead passes errors to Program.HandleError.
 */
using DevExpress.Spreadsheet;
using DevExpress.XtraRichEdit;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client;
using RenveFen.Client.Helpers;
using DevExpress.XtraBars;
using System.Xml.Serialization;
using RenveFen.Utilities.Xml;
using RenveFen.Utilities.Extensions;
using DevExpress.XtraEditors;
using DevExpress.XtraSpreadsheet;
using RenveFen;
using RenveFen.Data;
using Logic = RenveFen.Logic;
using Data = RenveFen.Data;
using RenveFen.Client.Helpers.GoMenuHelper;
using RenveFen.Client.Forms;
using RenveFen.Client.Helpers.Events;
using System.Net.Http;
using System.Web;
using RenveFen.Tracer.Serilog.Adapters;
using Utils = RenveFen.Client.Helpers.Utils;

namespace RenveFen.Client.UserControls.Calculations.TaxReturn
{
    public class WorkbookControl : RenveFen.Client.UserControls.Base.WorkbookControl
    {
        /// <summary>
        /// One static logger serves every instance. Each method opens a TraceBlock with `using
        /// var`, so the block is disposed when the method returns or throws.
        /// </summary>
        private static readonly LoggerAdapter WorkbookControlTracer = LogManagerAdapter.GetLogger(typeof(WorkbookControl));

        private ToolStripMenuItem btnCTC;
        private ToolStripMenuItem btnDTC;
        private ToolStripMenuItem royaltiesMenu;
        private ToolStripMenuItem btnRTC;
        private ToolStripMenuItem btnJournal;
        private ToolStripMenuItem btnTrialBalance;
        private System.ComponentModel.IContainer components;

        public WorkbookControl()
        {
            InitializeComponent();
            // This value is sent as "CalculationType" in the GetXmlData post.
            CalculationType = "TR";
        }

        protected override void AddGoMenuItems()
        {
            using var traceFn = WorkbookControlTracer.TraceBlock();

            try
            {
                base.AddGoMenuItems();
            }
            catch (Exception ex)
            {
                WorkbookControlTracer.TraceException(ex);
                throw;
            }
        }

        /// <summary>
        /// Reads the title from ThisCalcOptions. If that read throws, for example because the
        /// options object is null, the exception is logged and rethrown.
        /// </summary>
        public override string Title
        {
            get
            {
                using var traceFn = WorkbookControlTracer.TraceBlock();

                string ret;
                try
                {
                    ret = ThisCalcOptions.Title;
                }
                catch (Exception ex)
                {
                    WorkbookControlTracer.TraceException(ex);
                    throw;
                }
                
                return ret;
            }
        }

        protected override void FormSetup()
        {
            using var traceFn = WorkbookControlTracer.TraceBlock();

            try
            {
                base.FormSetup();
                // The lock is keyed to the company, not the tax-return year: CalculationType is
                // "Company" and ItemID is the company id. These values are set after
                // base.FormSetup, and GetXmlData later posts the whole LockInfo object.
                LockInfo.LockID = CurrentLockId;
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyId;
                LockInfo.Screen = "TWbk";
                // The ids are stored as strings. For example, company 42 with calculation 7 gives
                // CompanyID "42", TRYearID "7" and Window "TRWorkbook".
                _identity = new Dictionary<string, string>() { { "CompanyID", CurrentCompanyId.ToString() }, { "TRYearID", CalculationID.ToString() }, { "Window", "TRWorkbook" } };
            }
            catch (Exception ex)
            {
                WorkbookControlTracer.TraceException(ex);
                throw;
            }
        }

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            using var traceFn = WorkbookControlTracer.TraceBlock(("sender", sender), ("e", e));

            try
            {
                base.RefreshForm(sender, e);
                bool reloadJournal = false;

                // A reload happens only when the event objects exist, contain both keys, and
                // TRYearID matches this CalculationID's text exactly. For CalculationID 7, "7"
                // matches but "07" does not. Events for other years are ignored.
                if (e.Objects != null && e.Objects.ContainsKey("TAX-RETURN-STATE-CHANGED") && e.Objects.ContainsKey("TRYearID") && e.Objects["TRYearID"] == CalculationID.ToString())
                    reloadJournal = true;

                if (reloadJournal == true)
                    DoRefresh();
            }
            catch (Exception ex)
            {
                // The error is handled here and not rethrown, so a failed refresh does not reach
                // whoever raised the event.
                Program.HandleError(ex);
            }
        }

        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            using var traceFn = WorkbookControlTracer.TraceBlock(("data", data));

            try
            {
                var ret = base.ProcessUpdateLocalData(data);

                // When data is null, the base dictionary is returned without a "TRYear" entry.
                // Otherwise the parsed TRYear is written to that key, replacing any value already
                // there.
                if (data != null)
                {
                    ret["TRYear"] = XmlHelpers.ParseAndCreateFromXML<TRYear>(data);
                }

                return ret;
            }
            catch (Exception ex)
            {
                WorkbookControlTracer.TraceException(ex);
                throw;
            }
        }

        protected override string GetXmlData()
        {
            using var traceFn = WorkbookControlTracer.TraceBlock();

            string ret;
            try
            {
                // The post carries the calculation type, the calculation id, the lock info filled
                // in FormSetup and the program's roles. The reply is read as a string of workbook
                // XML.
                ret = Utils.ServerPostCall<string>("Workbook/GetWorkbookXML", new Dictionary<string, object>() { { "CalculationType", CalculationType }, { "CalculationID", CalculationID }, { "LockInfo", LockInfo }, { "Roles", RenveFen.Client.Program.Roles } });
            }
            catch (Exception ex)
            {
                WorkbookControlTracer.TraceException(ex);
                throw;
            }
            return ret;
        }


        protected override void LoadLists()
        {
            using var traceFn = WorkbookControlTracer.TraceBlock();

            try
            {
                base.LoadLists();
            }
            catch (Exception ex)
            {
                WorkbookControlTracer.TraceException(ex);
                throw;
            }
        }

        protected override void Workflow()
        {
            using var traceFn = WorkbookControlTracer.TraceBlock();
            
            try
            {
                // The Go menu is created only on the first Workflow call and then reused. Company,
                // lock id, options and CBC group are therefore taken from that first call. When
                // there is no CBC group, its id is passed as null.
                if (myGoMenu == null)
                    myGoMenu = new GoMenuWinForms(GetBaseGoMenuAnchor(), GoMenuWinForms.GoMenuTypes.TaxReturn, ThisCompany, CalculationID, ThisLock.ID, ThisCalculation,
                        ThisCompanyGroups, ThisTaxYear, ThisTaxPeriod, ThisCalcOptions.RoyaltyAvailable, ThisCalcOptions.TBAvailable, CalculationSelection.Workbook, ThisCalcOptions.CBCAvailable, CBCGroup?.ID);
                

                // The workbook button is hidden on every Workflow call, before the base workflow
                // runs.
                myGoMenu.HideWorkbookButton();

                base.Workflow();
            }
            catch (Exception ex)
            {
                WorkbookControlTracer.TraceException(ex);
                throw;
            }
        }

        protected override void SwitchToMapping(Tuple<string, string> tagParts, long itemID)
        {
            using var traceFn = WorkbookControlTracer.TraceBlock(("tagParts", tagParts), ("itemID", itemID));

            try
            {
                // Item1 of the tag chooses the screen and Item2 gives the component id. TRRTC and
                // TRRTCH open the same screen, and TRCTC receives neither the lock id nor the
                // component id. Any other tag does nothing.
                string ComponentID = tagParts.Item2;

                switch (tagParts.Item1)
                {
                    case "TRCTC":
                        Program.MainTCForm.ShowTRCTC(CurrentCompanyId, CalculationID, itemID);
                        break;
                    case "TRRTC":
                        Program.MainTCForm.ShowTRRTC(CurrentCompanyId, CalculationID, ThisLock.ID, itemID, ComponentID);
                        break;
                    case "TRRTCH":
                        Program.MainTCForm.ShowTRRTC(CurrentCompanyId, CalculationID, ThisLock.ID, itemID, ComponentID);
                        break;
                    case "TRDTC":
                        Program.MainTCForm.ShowTRDTC(CurrentCompanyId, CalculationID, ThisLock.ID, itemID, ComponentID);
                        break;
                }
            }
            catch (Exception ex)
            {
                WorkbookControlTracer.TraceException(ex);
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            using var traceFn = WorkbookControlTracer.TraceBlock(("disposing", disposing));

            try
            {
                // When disposing is false, only base.Dispose runs and the designer container is
                // not disposed.
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                WorkbookControlTracer.TraceException(ex);
                throw;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using var traceFn = WorkbookControlTracer.TraceBlock(("e", e));

            try
            {
                base.OnPaint(e);

                // Highlights are drawn after the base paint, so anything they paint appears on top
                // of the control's normal painting.
                RepaintHighlights();
            }
            catch (Exception ex)
            {
                WorkbookControlTracer.TraceException(ex);
                throw;
            }
        }

        /// <summary>
        /// Virtual hook called from OnPaint. Its body is empty here, so painting does nothing extra
        /// unless a subclass overrides it.
        /// </summary>
        public virtual void RepaintHighlights()
        {
            using var traceFn = WorkbookControlTracer.TraceBlock();

            try
            {
            }
            catch (Exception ex)
            {
                WorkbookControlTracer.TraceException(ex);
                throw;
            }
        }

        /// <summary>
        /// Designer-style setup that gives the control font-based autoscaling (6×13 base) and a
        /// default size of 1143×733. Layout is suspended while these properties are set and then
        /// resumed.
        /// </summary>
        private void InitializeComponent()
        {
            using var traceFn = WorkbookControlTracer.TraceBlock();

            try
            {
                var resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkbookControl));
                SuspendLayout();
                // 
                // WorkbookControl
                // 
                AutoScaleDimensions = new SizeF(6F, 13F);
                AutoScaleMode = AutoScaleMode.Font;
                Name = "WorkbookControl";
                Size = new System.Drawing.Size(1143, 733);
                ResumeLayout(false);
                PerformLayout();
            }
            catch (Exception ex)
            {
                WorkbookControlTracer.TraceException(ex);
                throw;
            }
        }
    }
}

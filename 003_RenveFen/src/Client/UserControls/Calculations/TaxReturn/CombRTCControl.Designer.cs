using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.Group;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Utilities.Xml;
using RenveFen.Utilities;
using RenveFen.Data.Grid;

namespace RenveFen.Client.UserControls.Calculations.TaxReturn
{
    public class CombRTCControl : ExportableControl
    {
        private Guid _currentLockID;
        public Guid CurrentLockID
        {
            get
            {
                return _currentLockID;
            }
            set
            {
                _currentLockID = value;
            }
        }
        private int _currentGroupID;
        public int CurrentGroupID
        {
            get
            {
                return _currentGroupID;
            }
            set
            {
                _currentGroupID = value;
            }
        }
        private int _currentTRYearID;
        public int CurrentTRYearID
        {
            get
            {
                return _currentTRYearID;
            }
            set
            {
                _currentTRYearID = value;
            }
        }
        private DateTime _currentStartDate;
        public DateTime CurrentStartDate
        {
            get
            {
                return _currentStartDate;
            }
            set
            {
                _currentStartDate = value;
            }
        }
        private DateTime _currentEndDate;
        public DateTime CurrentEndDate
        {
            get
            {
                return _currentEndDate;
            }
            set
            {
                _currentEndDate = value;
            }
        }
        private GeneralCalcOptions ThisCalcOptions;
        private StartDate ThisStartDate;
        private EndDate ThisEndDate;
        private Group ThisGroup;
        private TRYear ThisCurrentCompanyTRYear;
        protected override CalculationSelection CurrentCalculationType
        {
            get
            {
                return CalculationSelection.CombinedTaxReturns;
            }
        }
        /// <summary>
        /// Constructor of the Class. Generates the Control Grid.
        /// </summary>
        public CombRTCControl()
        {
            InitializeComponent();
            BindToDataGridView(dgvGTRRTC);
        }
        public override string Title
        {
            get
            {
                return ThisCalcOptions.Title;
            }
        }
        /// <summary>
        /// Event Handler for when the Form is Loaded.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                //Load the contents of the form from the database
                DoRefresh();

                _identity = new Dictionary<string, string> { { "GroupID", CurrentGroupID.ToString() }, { "TRYearID", CurrentTRYearID.ToString() }, { "Window", "CombinedTRRTC" } };
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        /// <summary>
        /// Reloads the from the server.
        /// </summary>
        public override void DoRefresh()
        {
            LoadLists();
            PopulateGrid(true);
            base.DoRefresh();
        }

        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            bool canRefresh = base.CanBringToFront(matchList);
            try
            {
                if (!(canRefresh))
                {
                    if (((matchList != null)
                                && (matchList.ContainsKey("RequestedWindowType")
                                && (matchList["RequestedWindowType"] == "CombinedTRRTC"))))
                    {
                        if (((matchList.ContainsKey("GroupID")
                                    && (matchList["GroupID"] == CurrentGroupID.ToString()))))
                        {
                            canRefresh = true;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
            return canRefresh;
        }

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                bool DoChange = false;
                if ((e.Objects != null))
                {
                    string Item = string.Empty;

                    if ((e.Objects.ContainsKey("Window")))
                    {
                        Item = e.Objects["Window"];
                        if (((Item != "TCTC")
                                    && (Item != "TRTC")))
                        {
                            return;
                        }
                    }

                    if ((!(e.Objects.ContainsKey("SELECTED-CALCID-CHANGED"))))
                    {
                        DoChange = true;
                    }
                }

                if ((DoChange))
                {
                    if (!CanShow(this))
                    {
                        Program.MainTCForm.CloseWindowByID(ScreenId);
                        return;
                    }

                    DoRefresh();
                }
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            Dictionary<string, object> tempLocalData = base.ProcessUpdateLocalData(data);

            if (data != null)
            {
                tempLocalData["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<GeneralCalcOptions>(data);
                tempLocalData["StartDate"] = XmlHelpers.ParseAndCreateFromXML<StartDate>(data, "dl");
                tempLocalData["EndDate"] = XmlHelpers.ParseAndCreateFromXML<EndDate>(data, "dl");
                tempLocalData["Group"] = XmlHelpers.ParseAndCreateFromXML<Group>(data);
                tempLocalData["TRYear"] = XmlHelpers.ParseAndCreateFromXML<TRYear>(data);
                tempLocalData["Companies"] = XmlHelpers.ParseAndCreateListFromXML<Company>(data, "col");
                tempLocalData["TRRTCs"] = XmlHelpers.ParseAndCreateListFromXML<TRRTCHeader>(data, "trrtcl");
            }

            return tempLocalData;
        }

        protected override Dictionary<string, object> ProcessColumnLocalData(int colIndex, XPathNavigator data)
        {
            Dictionary<string, object> tempColData = base.ProcessColumnLocalData(colIndex, data);

            if (data != null)
            {
                tempColData["Company"] = XmlHelpers.ParseAndCreateFromXML<Company>(data);
                tempColData["TRYear"] = XmlHelpers.ParseAndCreateFromXML<TRYear>(data);
            }

            return tempColData;
        }

        protected override object GetGroupPrintExportOptions()
        {
            Dictionary<CalculationSelection, string> selChecks = new Dictionary<CalculationSelection, string>();
            selChecks.Add(CalculationSelection.CombinedTaxReturns, CurrentTRYearID.ToString());

            return selChecks;
        }

        protected override string GetIndividualExportFileName()
        {
            string strFileName = ThisGroup.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " + ThisCurrentCompanyTRYear.Description + ".xlsx";

            return strFileName;
        }

        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                PrintCurrentGroupCalculation(CurrentGroupID, CurrentStartDate, CurrentEndDate);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                ExportCurrentGroupCalculation(CurrentGroupID, CurrentStartDate, CurrentEndDate);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        public bool CanShow(IWin32Window parent)
        {
            MissingExchangeRates frmMissingER;
            bool result = true;

            frmMissingER = new MissingExchangeRates();
            frmMissingER.CurrentCalculationType = ERCalculationSelection.GroupSummary;
            frmMissingER.CurrentGroupID = CurrentGroupID;
            frmMissingER.CurrentStartDate = CurrentStartDate;
            frmMissingER.CurrentEndDate = CurrentEndDate;

            if ((frmMissingER.MaybeShow(parent) == DialogResult.Cancel))
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Loads the combined data from the server and updates the toolbar.
        /// </summary>
        private void LoadLists()
        {
            ParseReceivedXML(Utils.ServerPostCall<string>("Group/GetCombinedTRRTCXML", new Dictionary<string, object> { { "GroupID", CurrentGroupID }, { "TRYearID", CurrentTRYearID } }));
            ThisCalcOptions = (GeneralCalcOptions) LocalData["CalcOptions"];
            ThisStartDate = (StartDate) LocalData["StartDate"];
            ThisEndDate = (EndDate) LocalData["EndDate"];
            ThisGroup = (Group) LocalData["Group"];
            ThisCurrentCompanyTRYear = (TRYear) LocalData["TRYear"];
            Workflow();
        }

        private void Workflow()
        {
            try
            {
                tsMain.SuspendLayout();
                alphaSortToolStripMenuItem.Checked = false;
                coNumSortToolStripMenuItem.Checked = false;
                userSortToolStripMenuItem.Checked = false;
                if (ThisGroup.SortMode == GroupSortMode.Alphanumeric)
                {
                    alphaSortToolStripMenuItem.Checked = true;
                }
                else if (ThisGroup.SortMode == GroupSortMode.CompanyReference)
                {
                    coNumSortToolStripMenuItem.Checked = true;
                }
                else if (ThisGroup.SortMode == GroupSortMode.UserDefined)
                {
                    userSortToolStripMenuItem.Checked = true;
                }

                setCompanyOrderToolStripMenuItem.Enabled = false;
                if ((Program.Roles.Contains("Reviewer")))
                {
                    setCompanyOrderToolStripMenuItem.Enabled = true;
                }

                if (((Program.Roles.Contains("Preparer") || Program.Roles.Contains("Approver"))))
                {
                    setCompanyOrderToolStripMenuItem.Enabled = true;
                }
            }
            finally
            {
                tsMain.ResumeLayout();
            }
        }
        private void PopulateGrid(bool doRedraw)
        {
            DrawGrid(dgvGTRRTC, doRedraw, false);
        }

        private void alphaSortToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                LockInfo li = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "CTRRTC", true);

                Utils.ServerPostCall<string>("Group/ChangeSortMode", new Dictionary<string, object> { { "GroupID", CurrentGroupID }, { "SortMode", GroupSortMode.Alphanumeric }, { "LockInfo", li } });

                DoRefresh();
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        private void coNumSortToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                LockInfo li = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "CTRRTC", true);

                Utils.ServerPostCall<string>("Group/ChangeSortMode", new Dictionary<string, object> { { "GroupID", CurrentGroupID }, { "SortMode", GroupSortMode.CompanyReference }, { "LockInfo", li } });

                DoRefresh();
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        private void userSortToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                LockInfo li = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "CTRRTC", true);

                Utils.ServerPostCall<string>("Group/ChangeSortMode", new Dictionary<string, object> { { "GroupID", CurrentGroupID }, { "SortMode", GroupSortMode.UserDefined }, { "LockInfo", li } });

                DoRefresh();
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        private void setCompanyOrderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                GroupCompanyOrder frmGCO = new GroupCompanyOrder();

                frmGCO.CurrentGroupID = CurrentGroupID;
                if ((frmGCO.ShowDialog(this) != DialogResult.OK))
                {
                    return;
                }

                LockInfo li = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "CTRRTC", true);

                Utils.ServerPostCall<string>("Group/SetSortOrder", new Dictionary<string, object> { { "GroupID", CurrentGroupID }, { "CompanyOrder", frmGCO.CompanyOrder }, { "LockInfo", li } });

                DoRefresh();
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        private void dgvGRTC_SelectionChanged(object sender, EventArgs e)
        {
            SetNumOp(dgvGTRRTC);
        }

        private void dgvGRTC_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {

            try
            {
                DataGridViewCell CurrCell = dgvGTRRTC.CurrentCell;

                if ((CurrCell.ColumnIndex > 1))
                {
                    Column Col = Grid.Columns[CurrCell.ColumnIndex];


                    Company CurrCo = null;
                    if ((Col.LocalData.ContainsKey("Company")))
                    {
                        CurrCo = (Col.LocalData["Company"] as Company);
                    }

                    if (((CurrCo == null)
                                || (!(CurrCo.IsPopulated))))
                    {
                        return;
                    }

                    TRYear CurrTRYear = null;
                    if ((Col.LocalData.ContainsKey("TRYear")))
                    {
                        CurrTRYear = (Col.LocalData["TRYear"] as TRYear);
                    }

                    if (((CurrTRYear == null)
                                || (!(CurrTRYear.IsPopulated))))
                    {
                        return;
                    }

                    Program.MainTCForm.ShowTRRTC(CurrCo.ID, CurrTRYear.ID, Guid.Empty, false);
                }
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }
        protected override void Dispose(bool disposing)
        {
            if ((disposing && (components != null)))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CombRTCControl));
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            components = new Container();

            tsMain = new ToolStrip();
            btnPrint = new ToolStripButton();
            btnExport = new ToolStripButton();
            toolStripSeparator2 = new ToolStripSeparator();
            btnSort = new ToolStripDropDownButton();
            alphaSortToolStripMenuItem = new ToolStripMenuItem();
            coNumSortToolStripMenuItem = new ToolStripMenuItem();
            userSortToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem2 = new ToolStripSeparator();
            setCompanyOrderToolStripMenuItem = new ToolStripMenuItem();
            dgvGTRRTC = new OneClickEditSpanningDataGridView();
            tsMain.SuspendLayout();
            ((ISupportInitialize) dgvGTRRTC).BeginInit();
            SuspendLayout();
            tsMain.Items.AddRange(new ToolStripItem[] { btnPrint, btnExport, toolStripSeparator2, btnSort });
            tsMain.Location = new Point(0, 0);
            tsMain.Name = "tsMain";
            tsMain.Size = new Size(1155, 25);
            tsMain.TabIndex = 0;
            tsMain.Text = "Main Menu";
            btnPrint.DisplayStyle = ToolStripItemDisplayStyle.Text;
            btnPrint.Image = (Image) resources.GetObject("btnPrint.Image");
            btnPrint.ImageTransparentColor = Color.Magenta;
            btnPrint.Name = "btnPrint";
            btnPrint.Size = new Size(45, 22);
            btnPrint.Text = "&Print...";
            btnPrint.Click += new EventHandler(btnPrint_ButtonClick);
            btnExport.DisplayStyle = ToolStripItemDisplayStyle.Text;
            btnExport.Image = (Image) resources.GetObject("btnExport.Image");
            btnExport.ImageTransparentColor = Color.Magenta;
            btnExport.Name = "btnExport";
            btnExport.Size = new Size(53, 22);
            btnExport.Text = "Export...";
            btnExport.ToolTipText = "Export...";
            btnExport.Click += new EventHandler(btnExport_ButtonClick);
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(6, 25);
            btnSort.DisplayStyle = ToolStripItemDisplayStyle.Text;
            btnSort.DropDownItems.AddRange(new ToolStripItem[] { alphaSortToolStripMenuItem, coNumSortToolStripMenuItem, userSortToolStripMenuItem, toolStripMenuItem2, setCompanyOrderToolStripMenuItem });
            btnSort.Image = (Image) resources.GetObject("btnSort.Image");
            btnSort.ImageTransparentColor = Color.Magenta;
            btnSort.Name = "btnSort";
            btnSort.Size = new Size(50, 22);
            btnSort.Text = "So&rt...";
            alphaSortToolStripMenuItem.Name = "alphaSortToolStripMenuItem";
            alphaSortToolStripMenuItem.Size = new Size(187, 22);
            alphaSortToolStripMenuItem.Text = "&Alphabetically";
            alphaSortToolStripMenuItem.Click += new EventHandler(alphaSortToolStripMenuItem_Click);
            coNumSortToolStripMenuItem.Name = "coNumSortToolStripMenuItem";
            coNumSortToolStripMenuItem.Size = new Size(187, 22);
            coNumSortToolStripMenuItem.Text = "&Company Reference";
            coNumSortToolStripMenuItem.Click += new EventHandler(coNumSortToolStripMenuItem_Click);
            userSortToolStripMenuItem.Name = "userSortToolStripMenuItem";
            userSortToolStripMenuItem.Size = new Size(187, 22);
            userSortToolStripMenuItem.Text = "&User-Defined";
            userSortToolStripMenuItem.Click += new EventHandler(userSortToolStripMenuItem_Click);
            toolStripMenuItem2.Name = "toolStripMenuItem2";
            toolStripMenuItem2.Size = new Size(184, 6);
            setCompanyOrderToolStripMenuItem.Name = "setCompanyOrderToolStripMenuItem";
            setCompanyOrderToolStripMenuItem.Size = new Size(187, 22);
            setCompanyOrderToolStripMenuItem.Text = "Set Company Order...";
            setCompanyOrderToolStripMenuItem.Click += new EventHandler(setCompanyOrderToolStripMenuItem_Click);
            dgvGTRRTC.AllowUserToAddRows = false;
            dgvGTRRTC.AllowUserToDeleteRows = false;
            dgvGTRRTC.ColumnHeadersHeight = 15;
            dgvGTRRTC.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = SystemColors.Window;
            dataGridViewCellStyle1.Font = new Font("Tahoma", 8.25F);
            dataGridViewCellStyle1.ForeColor = Color.FromArgb(32, 31, 53);
            dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            dgvGTRRTC.DefaultCellStyle = dataGridViewCellStyle1;
            dgvGTRRTC.Dock = DockStyle.Fill;
            dgvGTRRTC.Location = new Point(0, 25);
            dgvGTRRTC.Name = "dgvGTRRTC";
            dgvGTRRTC.RowHeadersWidth = 21;
            dgvGTRRTC.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dgvGTRRTC.SelectionMode = DataGridViewSelectionMode.CellSelect;
            dgvGTRRTC.Size = new Size(1155, 614);
            dgvGTRRTC.TabIndex = 1;
            dgvGTRRTC.CellDoubleClick += new DataGridViewCellEventHandler(dgvGRTC_CellDoubleClick);
            dgvGTRRTC.SelectionChanged += new EventHandler(dgvGRTC_SelectionChanged);
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(dgvGTRRTC);
            Controls.Add(tsMain);
            Name = "CombRTCControl";
            Size = new Size(1155, 639);
            Controls.SetChildIndex(tsMain, 0);
            Controls.SetChildIndex(dgvGTRRTC, 0);
            tsMain.ResumeLayout(false);
            tsMain.PerformLayout();
            ((ISupportInitialize) dgvGTRRTC).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private IContainer components;
        private ToolStrip tsMain;
        private ToolStripButton btnPrint;
        private ToolStripButton btnExport;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripDropDownButton btnSort;
        private ToolStripMenuItem alphaSortToolStripMenuItem;
        private ToolStripMenuItem coNumSortToolStripMenuItem;
        private ToolStripMenuItem userSortToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem setCompanyOrderToolStripMenuItem;
        private OneClickEditSpanningDataGridView dgvGTRRTC;
    }
}

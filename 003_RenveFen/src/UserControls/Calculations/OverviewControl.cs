/*
 * Embeds a grid-based overview in a refreshable control, pulls the selectable year range from the
 * server and keeps grid selection in step with the calculation chosen elsewhere. The constructor
 * registers the control as an application-wide message filter, so that PreFilterMessage sees every
 * queued message. The filter turns mouse-wheel turns over a grid into horizontal line scrolling of
 * gOverview. On load, SetUpDateRanges runs inside a blocking wait operation. It fetches the min
 * and max bookend dates, derives a default start year once, and fills the start and end year
 * combos. OnClose undoes the group-filter and message-filter registrations made in the
 * constructor.
 */
#region using
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using SourceGrid;
using SourceGrid.Cells.Views;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;
using DevExpress.Utils;
using SourceGrid.Cells;
using System.Runtime.InteropServices;
using RenveFen.Data;
using CC = RenveFen.Data.CalculationConstants;
using MessageBox = RenveFen.Utilities.MessageBoxEx;
using RenveFen.WebApiClient;
using RenveFen.Data.DTO.CarbonX;
using AutoMapper;
using RenveFen.Helpers;
using RenveFen.Constants;
#endregion

namespace RenveFen.UserControls.Calculations
{
    public partial class OverviewControl : RefreshControl, IMessageFilter
    {
        #region Message filtering
        [DllImport("user32.dll")]
        private static extern IntPtr WindowFromPoint(System.Drawing.Point pt);
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, Int32 msg, IntPtr wp, IntPtr lp);
        /// <summary>
        /// Returning true swallows the message so no control receives it. Returning false lets
        /// normal dispatch continue, which is what happens for every message except a wheel turn
        /// that was turned into a horizontal scroll.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == 0x20a)
            {
                // WM_MOUSEWHEEL, find the control under the cursor
                // the wheel delta is the signed high word of WParam
                long maxPositive = int.MaxValue;
                int val;
                // On 64-bit, IntPtr.ToInt32 throws OverflowException for values outside the int
                // range. A WParam carrying a negative delta sets bit 31, so it takes this path.
                // Example: delta -120 gives low 32 bits 0xFF880000 (4287102976). Shifting left
                // then arithmetically right by 32 makes that -7864320, and >> 16 yields -120.
                if ((long)m.WParam >= maxPositive)
                {
                    IntPtr ptr = new((long)m.WParam << 32 >> 32);
                    val = ptr.ToInt32() >> 16;
                }
                else
                {
                    // Positive deltas fit in an int. Example: +120 is 0x00780000 (7864320), and
                    // shifting right by 16 gives 120.
                    val = m.WParam.ToInt32() >> 16;
                }

                // The sign is flipped, so a wheel turn toward the user (negative delta, e.g. -120
                // becomes 120) scrolls right and a turn away scrolls left.
                val = -val;
                bool horizontalRight = (val > 0) ? true : false;
                // The target is the window under the cursor, not the focused one.
                // Control.FromHandle returns null for windows that are not WinForms controls, and
                // those fall through to return false.
                IntPtr hWnd = WindowFromPoint(Cursor.Position);
                Control c = Control.FromHandle(hWnd);
                if (hWnd != IntPtr.Zero && c != null)
                {
                    var grd = c as Grid;
                    if (grd != null)
                    {
                        // && binds tighter than ||, so this reads as: only a horizontal bar is
                        // shown, or a horizontal bar is shown and Shift is held. With both bars
                        // visible and no Shift, the wheel keeps its normal vertical behaviour.
                        if (!grd.VScrollBarVisible && grd.HScrollBarVisible || grd.HScrollBarVisible && (Control.ModifierKeys & Keys.Shift) != 0)
                        {
                            // Each wheel message scrolls exactly one line, whatever the magnitude
                            // of the delta.
                            if (horizontalRight)
                                gOverview.CustomScrollLineRight();
                            else
                                gOverview.CustomScrollLineLeft();
                            return true;
                        }
                    }
                }

                return false;
            }

            return false;
        }
        #endregion

        #region Members
        private int _unreadMessageCount = 0;
        private int _displayYearStart = 0;
        private int _displayYearEnd = 0;
        /// <summary>
        /// Set to the max tax year in SetUpDateRanges, and used as the end-year selection while
        /// _displayYearEnd is still 0.
        /// </summary>
        public int _displayDefaultYearEnd = 0;
        public int _displayDefaultYearStart = 0;

        private DateTime _minTaxYear = new DateTime();
        private DateTime _maxTaxYear = new DateTime();

        private InvalidateHeaderController _invalidateHeaderController;
        private DoubleClickOpenCalcController _doubleClickController;

        string _prevDisplayMode = string.Empty;
        string _displayMode = "A";    // A= Annual, M = Monthly, Q = Quarterly

        List<Group> _groups = new List<Group>();
        Dictionary<int, List<Company>> _companiesPerGroup = new Dictionary<int, List<Company>>();
        Dictionary<int, List<TaxYear>> _taxYears = new Dictionary<int, List<TaxYear>>();
        Dictionary<int, List<TaxPeriod>> _taxPeriods = new Dictionary<int, List<TaxPeriod>>();
        readonly Dictionary<int, CurrentCalculation> _calculations = new Dictionary<int, CurrentCalculation>();
        Dictionary<int, List<ProvTaxYear>> _provTaxYears = new Dictionary<int, List<ProvTaxYear>>();
        Dictionary<int, List<ProvTaxPeriod>> _provTaxPeriods = new Dictionary<int, List<ProvTaxPeriod>>();
        readonly Dictionary<int, ProvHeader> _provHeaders = new Dictionary<int, ProvHeader>();
        Dictionary<int, List<TRYear>> _trYears = new Dictionary<int, List<TRYear>>();


        /// <summary>
        /// The start and end begin inverted, with start at DateTime.MaxValue and end at
        /// Company.MIN_DATE.
        /// </summary>
        DateTime _startDate = DateTime.MaxValue;
        DateTime _endDate = Company.MIN_DATE;
        int _numberOfMonths = 0; // only show what we need
        Dictionary<int, TaxPeriod> _lastTaxPeriods = new Dictionary<int, TaxPeriod>(); // cache for quick look up
        DateTime? _newestPeriodDate = null;
        bool _firstScrollToCell = false;
        readonly CarbonXDataProviderClient _dataProviderClient;
        private IEnumerable<DataProviderDto> _dataProviderData = null;

        /// <summary>
        /// True only from construction until the first GetStartDateOnFirstLoad call. This makes the
        /// default start year get computed once.
        /// </summary>
        private bool _initialLoad = false;

        private float _overviewFontSize = 8f;
        private SuperToolTip _mySuperTip;
        private DateTime _nextToolTime;
        private ToolTipControllerShowEventArgs _nextToolTip;
        private bool _toolTipDisplayed;
        private CalcTag _rightClickTag;
        private bool _checkingDates;
        private int _lastRowSelected = -1;
        private string _lastSelectedEntity = "";
        #endregion

        #region Controls
        private System.ComponentModel.IContainer components;
        private SourceGrid.Grid gOverview;
        private System.Windows.Forms.StatusStrip ssMain;
        private System.Windows.Forms.ToolStripDropDownButton tsddbRefresh;
        private System.Windows.Forms.ToolStripStatusLabel tsslSpacer;
        private System.Windows.Forms.ToolStripDropDownButton tsddbMessages;
        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.ToolStripLabel tslGroup;
        private System.Windows.Forms.ToolStripComboBox tscGroup;
        private System.Windows.Forms.ToolStripSeparator tssPrint;
        private System.Windows.Forms.ToolStripDropDownButton btnLegend;
        private System.Windows.Forms.ToolStripMenuItem btnLegendNew;
        private System.Windows.Forms.ToolStripMenuItem btnPendingReview;
        private System.Windows.Forms.ToolStripMenuItem btnReviewed;
        private System.Windows.Forms.ToolStripMenuItem btnPendingApproval;
        private System.Windows.Forms.ToolStripMenuItem btnApproved;
        private System.Windows.Forms.ToolStripMenuItem btnNeedsAdjustments;
        private System.Windows.Forms.ToolStripMenuItem btnLocked;
        private System.Windows.Forms.ToolStripMenuItem btnAcquiredDisposed;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripComboBox tscShow;
        private System.Windows.Forms.ToolStripLabel tslShow;
        private DevExpress.Utils.ToolTipController tTipController;
        private System.Windows.Forms.ImageList imageListToolTips;
        private System.Windows.Forms.Timer ToolTipTimer;
        private System.Windows.Forms.ContextMenuStrip ShortcutMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cTCToolStripMenuItem_View_CTC;
        private System.Windows.Forms.ToolStripMenuItem workbookToolStripMenuItem_View;
        private System.Windows.Forms.ToolStripMenuItem dTCToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem iTLToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reconToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem gLReconToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem disclosureToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem journalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem trialBalanceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newCalcToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem statementToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deferredTaxToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem incomeStatementToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deferredTaxToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem incomeTaxLiabilityToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem combinedCTCToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cbCRToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cbCRToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem combinedRTCToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem royaltiesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rTLToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rTCToolStripMenuItem;
        private System.Windows.Forms.ToolStripLabel lblStartYear;
        private System.Windows.Forms.ToolStripComboBox cmbStartYear;
        private System.Windows.Forms.ToolStripLabel lblToYear;
        private System.Windows.Forms.ToolStripComboBox cmbToYear;
        private System.Windows.Forms.ToolStripButton bntRefreshOverview;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem deleteCalculationToolStripMenuItem;
        #endregion

        public OverviewControl()
        {
            InitializeComponent();
            // Paired with RemoveLinkedGroupFilter in OnClose, so the main form stops tracking
            // tscGroup once this control closes.
            Program.MainTCForm.AddLinkedGroupFilter(tscGroup);
            this.SizeChanged += new EventHandler(OverviewControl_SizeChanged);

            // Set before any load, so the first SetUpDateRanges call derives a default start year.
            _initialLoad = true;
            // The client is built against the current server URL with the program's instance
            // token.
            _dataProviderClient = new CarbonXDataProviderClient(ConnectionUtils.CurrentServerUrl, ConnectionUtils.BuildHttpClient(Program.InstanceToken, ConnectionUtils.CurrentServerUrl));
            // Registers this control for every message in the application; OnClose removes the
            // filter.
            Application.AddMessageFilter(this);
        }

        /// <summary>
        /// Picks a start year three years before next year, clamped into the server's bookend
        /// range. Example: with current year N and max tax year N, lastField is N, so the start is
        /// N-3. If the min tax year is N-2, the start becomes N-2. After the first call,
        /// _displayYearStart is left unchanged, so a later refresh keeps whatever start year is
        /// stored.
        /// </summary>
        private void GetStartDateOnFirstLoad()
        {
            if (_initialLoad)
            {
                DateTime dtNow = DateTime.Now;
                int lastField = dtNow.Year + 1;

                // Clamps to the newest year the server reported, so the range never starts beyond
                // the data.
                if (lastField > _maxTaxYear.Year)
                    lastField = _maxTaxYear.Year;

                _displayYearStart = lastField - 3;
                if (_displayYearStart < _minTaxYear.Year)
                    _displayYearStart = _minTaxYear.Year;
            }
            _initialLoad = false;
        }

        /// <summary>
        /// Must run after the bookends are stored, because GetStartDateOnFirstLoad clamps against
        /// _minTaxYear and _maxTaxYear.
        /// </summary>
        private void SetUpDateRanges()
        {
            Dictionary<string, object> parmList = new Dictionary<string, object>
            {
                { "UserID", Program.CurrentUser.ID }
            };

            List<DateTime> bookends = new List<DateTime>();
            // The server list is read by index. Element 0 is taken as the min date and element 1
            // as the max, so a reply with fewer than two entries throws at the indexing below.
            bookends = Helpers.Utils.ServerPostCall<List<DateTime>>("Global/GetOverviewBookendDates", parmList);

            // Both combos are cleared first, so repeated calls rebuild the lists instead of
            // appending duplicates.
            cmbStartYear.Items.Clear();
            cmbToYear.Items.Clear();

            _minTaxYear = bookends[0];
            _maxTaxYear = bookends[1];
            _displayDefaultYearEnd = _maxTaxYear.Year;

            GetStartDateOnFirstLoad();

            // The loop is inclusive at both ends. Example: bookend years A and A+4 give five
            // entries in each combo.
            for (int i = _minTaxYear.Year; i <= _maxTaxYear.Year; i++)
            {
                cmbStartYear.Items.Add(i.ToString());

                cmbToYear.Items.Add(i.ToString());
            }

            // _checkingDates is true only while the two selections are assigned in code here.
            _checkingDates = true;
            cmbStartYear.SelectedItem = _displayYearStart.ToString();
            // _displayYearEnd of 0 means no end year has been stored yet, so the server's max year
            // is used.
            cmbToYear.SelectedItem = _displayYearEnd == 0 ? _displayDefaultYearEnd.ToString() : _displayYearEnd.ToString();
            _checkingDates = false;
        }

        /// <summary>
        /// After a resize, scrolls the last clicked cell back into view. This only happens when
        /// something is selected and a click position was recorded; column -1 means none.
        /// </summary>
        private void OverviewControl_SizeChanged(object sender, EventArgs e)
        {
            if (_doubleClickController != null)
            {
                if (!gOverview.Selection.IsEmpty() && _doubleClickController.LastPosClick.Column != -1)
                {
                    gOverview.ShowCell(_doubleClickController.LastPosClick, true);
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // The wait operation shows a "Preparing Group Overview..." message with a 3-second
            // timeout. It blocks the parent form until SetUpDateRanges completes.
            MeasuredWaitOperationTask operationTask = new("Preparing Group Overview...", statusPrefix: string.Empty, timeoutSeconds: 3, maxValue: 0);
            Forms.WaitOperationManager.Instance.StartBlockingWaitOperation(ParentForm, operationTask, WaitOperationController =>
            {
                // this will happen asynchronously when the load is processed.
                SetUpDateRanges();
            });
        }

        /// <summary>
        /// Failures while the control is created are reported through Program.HandleError at medium
        /// severity instead of propagating.
        /// </summary>
        protected override void OnCreateControl()
        {
            try
            {
                base.OnCreateControl();

                if (_firstScrollToCell)
                {
                    _firstScrollToCell = false;
                }
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// calcId goes through int.Parse, so a non-numeric id throws FormatException before the
        /// base handler runs. The grid selection is moved before the base class is notified.
        /// </summary>
        public override void SelectedCalcChanged(string calcId, string calcType)
        {
            SelectCellByCalcId(int.Parse(calcId));

            base.SelectedCalcChanged(calcId, calcType);
        }

        /// <summary>
        /// Scans column by column and selects the first cell whose tag matches id. The match is
        /// tried against the calculation ID, then the header ID of a provisional entry, then the
        /// tax-return year ID. Columns 0 to 2 are skipped by the i &gt; 2 checks. Each cell with a
        /// tag is cast to CalcTag, so any other tag type throws InvalidCastException. When nothing
        /// matches, the current selection is left untouched.
        /// </summary>
        public void SelectCellByCalcId(int id)
        {
            for (int i = 0; i < gOverview.Columns.Count; i++)
            {
                for (int j = 0; j < gOverview.Rows.Count; j++)
                {
                    var cell = gOverview[j, i];
                    if (cell.Tag != null)
                    {
                        CalcTag t = (CalcTag)cell.Tag;
                        if (t.Calculation != null && t.Calculation.ID == id && i > 2)
                        {
                            // The selection is reset first so only the matched cell stays
                            // selected. LastPosClick is updated as well, so the SizeChanged
                            // handler re-shows this cell after a resize.
                            gOverview.Selection.ResetSelection(false);
                            _doubleClickController.LastPosClick = new SourceGrid.Position(j, i);
                            gOverview.Selection.SelectCell(_doubleClickController.LastPosClick, true);
                            gOverview.ShowCell(_doubleClickController.LastPosClick, true);
                            return;
                        }
                        else if (t.ProvTaxYear != null && t.ProvHeader.ID == id && i > 2)
                        {
                            gOverview.Selection.ResetSelection(false);
                            _doubleClickController.LastPosClick = new SourceGrid.Position(j, i);
                            gOverview.Selection.SelectCell(_doubleClickController.LastPosClick, true);
                            gOverview.ShowCell(_doubleClickController.LastPosClick, true);
                            return;
                        }
                        else if (t.TaxReturnYear != null && t.TaxReturnYear.ID == id && i > 2)
                        {
                            gOverview.Selection.ResetSelection(false);
                            _doubleClickController.LastPosClick = new SourceGrid.Position(j, i);
                            gOverview.Selection.SelectCell(_doubleClickController.LastPosClick, true);
                            gOverview.ShowCell(_doubleClickController.LastPosClick, true);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Override method called when control closed
        /// </summary>
        public override void OnClose()
        {
            // Undoes the constructor's registrations. Without removing the message filter, the
            // application would keep routing every message to this closed control.
            Program.MainTCForm.RemoveLinkedGroupFilter(tscGroup);
            Application.RemoveMessageFilter(this);

            base.OnClose();
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Views;
using Cell = SourceGrid.Cells.Cell;
using DevAge.Drawing;
using DevAge.ComponentModel;
using DevExpress.Utils;
using RenveFen.Utilities;
using RenveFen.Utilities.Configuration;
using RenveFen.Client.WebApiClient;
using RenveFen.Client.UserControls.Base;
using RenveFen.Tracer.Serilog;
using RenveFen.Data.DTO.CarbonX;
using DevExpress.XtraPrinting;
using SelectionMode = DevAge.ComponentModel.SelectionMode;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using System.Windows.Forms.VisualStyles;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using RenveFen.Data;
using Newtonsoft.Json;
using static RenveFen.Client.UserControls.Calculations.OverviewControl;

namespace RenveFen.Client.UserControls.Calculations
{
    public partial class OverviewControl : RefreshControl, IMessageFilter
    {
        /// <summary>
        /// Black text is kept only if it reaches at least this ratio against the cell colour.
        /// Ratios run from 1 to 21.
        /// </summary>
        private const double MINIMUM_CONTRAST_RATIO = 6.0;

        private string _defaultFontFamilyName;
        string _prevDisplayMode = string.Empty;
        string _displayMode = "A";
        private readonly CarbonXDataProviderClient _dataProviderClient;

        private int _unreadMessageCount = 0;

        int _displayYearStart;
        int _displayYearEnd;
        int _scaleFactor = 10;
        public int _displayDefaultYearEnd;
        public int _displayDefaultYearStart;
        /// <summary>
        /// Inverted sentinels, with start at the maximum and end at the minimum. The first real
        /// date compared against them replaces both.
        /// </summary>
        DateTime _startDate = DateTime.MaxValue;
        DateTime _endDate = Company.MIN_DATE;
        int _numberOfMonths;
        List<Group> _loadedGroups = new List<Group>();
        bool _firstScrollToCell = false;
        private bool _declutter;
        private bool _initialLoad;
        private bool _formConstructing;
        OverviewSettings _overviewSettings = RenveFenUserSettingsManager.Instance.CurrentSettings.OverviewSettings;

        /// <summary>
        /// Fixed entries that are always offered ahead of loaded groups. ID -1 stands for all
        /// companies and ID 0 for companies without a group, so real group IDs must not reuse these
        /// values.
        /// </summary>
        List<Group> _renveFenFixedGroups = new List<Group>()
        {
            new Group { ID = -1, Name = "All" },
            new Group { ID = 0, Name = "Ungrouped" }
        };

        Dictionary<int, List<Company>> _companiesPerGroup = new Dictionary<int, List<Company>>();
        Dictionary<int, List<Group>> _companyGroups = new Dictionary<int, List<Group>>();
        Dictionary<int, List<TaxYear>> _taxYears = new Dictionary<int, List<TaxYear>>();
        Dictionary<int, List<TaxPeriod>> _taxPeriods = new Dictionary<int, List<TaxPeriod>>();
        Dictionary<int, List<ProvTaxYear>> _provTaxYears = new Dictionary<int, List<ProvTaxYear>>();
        Dictionary<int, List<ProvTaxPeriod>> _provTaxPeriods = new Dictionary<int, List<ProvTaxPeriod>>();
        Dictionary<int, List<TRYear>> _trYears = new Dictionary<int, List<TRYear>>();

        Dictionary<int, TaxPeriod> _lastTaxPeriods = new Dictionary<int, TaxPeriod>();

        private readonly Dictionary<int, CurrentCalculation> _calculations = new Dictionary<int, CurrentCalculation>();
        private readonly Dictionary<int, ProvHeader> _provHeaders = new Dictionary<int, ProvHeader>();
        /// <summary>
        /// Holds each highlighted cell's previous view, keyed by its position, so the view can be
        /// put back when the highlight moves.
        /// </summary>
        private readonly Dictionary<Position, IView> _lastHighlightedCells = new Dictionary<Position, IView>();
        DateTime? _newestPeriodDate;

        // DevX Controls.
        private InvalidateHeaderController _invalidateHeaderController;
        private DoubleClickOpenCalcController _doubleClickController;


        private DateTime _minTaxYear;
        private DateTime _maxTaxYear;
        DateTime _displayYearStartAsDate;

        /// <summary>
        /// -1 means no row has been selected yet.
        /// </summary>
        int _lastRowSelected = -1;
        string _lastSelectedEntity = "";

        Color _newAccrualColor;
        Color _newProvisionalColor;
        Color _newTaxReturnColor;
        Color _newCarbonTaxColor;
        Color _needsAdjustmentColor;
        Color _approvedAccrualColor;
        Color _approvedProvisionalColor;
        Color _approvedTaxReturnColor;
        Color _placeholderColor;
        Color _gridBackrgoundColor;
        Color _gridHeaderColor;
        Color _gridHeaderRowColor;
        Color _yearEndBorderColor;
        Color _overviewGridBorderColor;

        RectangleBorder _financialYearEndBorder;
        RectangleBorder _defaultBorder;
        RectangleBorder _noBorder;
        Font _imageFont;

        public static Bitmap _newBitmap;
        public static Bitmap _reviewRequestedBitmap;
        public static Bitmap _approvalRequestedBitmap;
        public static Bitmap NeedsAdjustmentsBitmap;
        public static Bitmap _reviewedBitmap;
        public static Bitmap _approvedBitmap;
        public static Bitmap _lockedBitmap;
        public static Bitmap _acquiredDisposedBitmap;

        private List<DataProviderDto> _dataProviderData;

        public List<TaxYearBlockDefinition> TaxYearInformation = new List<TaxYearBlockDefinition>();

        private Dictionary<string, int> dateToColumn = new Dictionary<string, int>();
        private Dictionary<int, DateTime> ColumnTodate = new Dictionary<int, DateTime>();

        /// <summary>
        /// Icons are cached per source bitmap and then per string key, so each variant is drawn
        /// only once per settings load.
        /// </summary>
        private readonly Dictionary<Bitmap, Dictionary<string, Bitmap>> _iconCache = new Dictionary<Bitmap, Dictionary<string, Bitmap>>();

        private Position? _lastSelectedCellPosition = null;
        private SuperToolTip _mySuperTip;

        DateTime _nextToolTime = DateTime.MinValue;
        ToolTipControllerShowEventArgs _nextToolTip;

        bool _toolTipDisplayed = false;
        private Dictionary<Cell, List<int>> CompanyRowHeaderCells = new Dictionary<Cell, List<int>>();

        OverviewControl.CalcTag _rightClickTag = null;

        private bool _checkingDates;
        private bool _loading;
        private bool _cleared;

        private System.ComponentModel.IContainer components;
#if RENVEFEN_OTHER_VERSION // second declaration of designer fields; the built copy is in OverviewControl.Designer.cs
        private SourceGrid.Grid gOverview;
        private DevExpress.Utils.ToolTipController tTipController;
        private System.Windows.Forms.ImageList imageListToolTips;
        private System.Windows.Forms.Timer ToolTipTimer;
#endif
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
#if RENVEFEN_OTHER_VERSION // second declaration of designer fields; the built copy is in OverviewControl.Designer.cs
        private DevExpress.XtraBars.PopupMenu ShortcutMenuStripDevX;
        private DevExpress.XtraBars.BarButtonItem createNewTaxYearAndPeriodToolStripMenuItem;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem createNewPeriodToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem updatePeriodDateToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem deleteCalculationToolStripMenuItem;
        private DevExpress.XtraBars.BarSubItem viewToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem cTCToolStripMenuItem_View_CTC;
        private DevExpress.XtraBars.BarButtonItem dTCToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem iTLToolStripMenuItem;
        private DevExpress.XtraBars.BarSubItem royaltiesToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem rTCToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem rTLToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem reconToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem gLReconToolStripMenuItem;
        private DevExpress.XtraBars.BarSubItem disclosureToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem statementToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem deferredTaxToolStripMenuItem;
        private DevExpress.XtraBars.BarSubItem groupToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem incomeStatementToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem deferredTaxToolStripMenuItem1;
        private DevExpress.XtraBars.BarButtonItem incomeTaxLiabilityToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem combinedCTCToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem combinedRTCToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem cbCRToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem journalToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem trialBalanceToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem workbookToolStripMenuItem_View;
        private DevExpress.XtraBars.BarButtonItem cbCRToolStripMenuItem1;
        private DevExpress.XtraBars.BarHeaderItem popupHeader;
        private DevExpress.XtraBars.BarButtonItem barButtonItem1;
        private DevExpress.XtraBars.BarStaticItem barStaticItem1;
        private DevExpress.XtraBars.BarStaticItem barStaticItem2;
        private DevExpress.XtraBars.BarEditItem FilterGroupDropDown;
        private DevExpress.XtraBars.BarSubItem LegendPopupList;
        private DevExpress.XtraBars.BarButtonItem barButtonItem3;
        private DevExpress.XtraBars.BarButtonItem Legend_Accrual;
        private DevExpress.XtraBars.BarButtonItem Legend_Provisional;
        private DevExpress.XtraBars.BarButtonItem Legend_TaxReturn;
        private DevExpress.XtraBars.BarButtonItem Legend_CarbonTax;
        private DevExpress.XtraBars.BarButtonItem Legend_Icons;
        private DevExpress.XtraBars.BarButtonItem Legend_New;
        private DevExpress.XtraBars.BarButtonItem Legend_PendingReview;
        private DevExpress.XtraBars.BarButtonItem Legend_Reviewed;
        private DevExpress.XtraBars.BarButtonItem Legend_PendingApproval;
        private DevExpress.XtraBars.BarButtonItem Legend_Approved;
        private DevExpress.XtraBars.BarButtonItem Legend_NeedsAdjustment;
        private DevExpress.XtraBars.BarButtonItem Legend_Locked;
        private DevExpress.XtraBars.BarButtonItem Legend_AquiredDisposed;
        private DevExpress.XtraBars.BarEditItem LegendDropDown;
        private DevExpress.XtraBars.BarStaticItem barStaticItem3;
        private DevExpress.XtraBars.BarStaticItem barStaticItem4;
        private DevExpress.XtraBars.BarEditItem DateFilterStart;
        private DevExpress.XtraBars.BarEditItem DateFilterEnd;
        private DevExpress.XtraBars.BarButtonItem ButtonRefreshWithDateFilter;
        private DevExpress.XtraBars.BarStaticItem barStaticItem6;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox CompanyListDropDown;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox dateYearMin;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox dateYearMax;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox calcTypeDropDownList;
        private DevExpress.XtraBars.BarEditItem SearchCompanyTextEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit CompanySearchText;
        private DevExpress.XtraBars.BarButtonItem ClearCompanyFilterButton;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit repositoryItemCheckedComboBoxEdit1;
        private DevExpress.XtraBars.BarEditItem FilterCalculationTypeOptions;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit UserViewOptionsCheckList;
        private DevExpress.XtraBars.Bar bar2;
        private DevExpress.XtraBars.BarButtonItem taskMessagesBtn;
#endif

        /// <summary>
        /// Returns the handle of the window under a screen point, including windows that do not
        /// belong to this form.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "WindowFromPoint")]
        private static extern IntPtr WindowFromPoint(Point pt);

        public OverviewControl()
        {
            // The flag stays true for the whole setup, until images and settings are loaded.
            // Anything that checks it can then skip work while the control is still half built.
            _formConstructing = true;

            InitializeComponent();

            Program.MainTCForm.AddLinkedGroupFilter(FilterGroupDropDown);

            SizeChanged += OverviewControl_SizeChanged;

            gOverview.Selection.SelectionChanged += Grid_SelectionChanged;

            _initialLoad = true;

            // The data provider client is bound to the current server URL and instance token. It
            // is fixed for the life of the control.
            _dataProviderClient =
                new CarbonXDataProviderClient(ConnectionUtils.CurrentServerUrl, ConnectionUtils.BuildHttpClient(Program.InstanceToken, ConnectionUtils.CurrentServerUrl));

            // Registers this control as an application-wide message filter. It then sees every
            // message on this thread before the target control does.
            System.Windows.Forms.Application.AddMessageFilter(this);

            InitializeImages();
            LoadOverviewSettings();

            _formConstructing = false;

            // DevExpress Setup.
            gOverview.AllowOverlappingCells = true;

            // The company list can only be picked from a popup, never typed into.
            CompanyListDropDown.TextEditStyle = TextEditStyles.HideTextEditor;
            CompanyListDropDown.ImmediatePopup = true;
            CompanyListDropDown.DropDownRows = 30;
        }

        /// <summary>
        /// Black text is preferred, and white is used only when black falls below
        /// MINIMUM_CONTRAST_RATIO. White is taken without checking its own ratio. For mid grey,
        /// black scores (0.216 + 0.05) / 0.05 = 5.3, which is below 6.0, so the text turns white.
        /// Results are cached per background colour, so each colour is worked out only once.
        /// </summary>
        public Color GetMaxContrastTextColor(Color backgroundColor)
        {
            if (!_textColorCache.TryGetValue(backgroundColor, out var cachedColor))
            {
                var textColor = Color.Black;
                if (GetContrastRatio(Color.Black, backgroundColor) < MINIMUM_CONTRAST_RATIO)
                {
                    textColor = Color.White;
                }
                _textColorCache.Add(backgroundColor, textColor);
                return textColor;
            }

            return cachedColor;
        }

        /// <summary>
        /// Ratio of the lighter luminance to the darker, each offset by 0.05 so black never divides
        /// by zero. The result always lies between 1 (same colour) and 21: white on black gives (1
        /// + 0.05) / (0 + 0.05) = 21.
        /// </summary>
        private static double GetContrastRatio(Color c1, Color c2)
        {
            double l1 = GetLuminance(c1);
            double l2 = GetLuminance(c2);

            double lMax = Math.Max(l1, l2);
            double lMin = Math.Min(l1, l2);

            return (lMax + 0.05) / (lMin + 0.05);
        }

        /// <summary>
        /// Relative luminance of an sRGB colour, from 0 for black to 1 for white. Each channel is
        /// scaled to 0..1, turned into linear light, then weighted, with green counting most. Alpha
        /// is ignored, so a transparent colour scores the same as an opaque one.
        /// </summary>
        private static double GetLuminance(Color color)
        {
            double r = color.R / 255.0;
            double g = color.G / 255.0;
            double b = color.B / 255.0;

            // Channels at or below 0.03928 sit on the linear part of the sRGB curve; the rest use
            // the power curve. For mid grey (128): 128 / 255 = 0.502, and ((0.502 + 0.055) /
            // 1.055)^2.4 gives about 0.216.
            r = (r <= 0.03928) ? (r / 12.92) : Math.Pow((r + 0.055) / 1.055, 2.4);
            g = (g <= 0.03928) ? (g / 12.92) : Math.Pow((g + 0.055) / 1.055, 2.4);
            b = (b <= 0.03928) ? (b / 12.92) : Math.Pow((b + 0.055) / 1.055, 2.4);

            return 0.2126 * r + 0.7152 * g + 0.0722 * b;
        }

        public static Color ParseColor(string colorValue)
        {
            return ColorTranslator.FromHtml(colorValue);
        }

        /// <summary>
        /// tintWeight is added to 1 and used as a multiplier for each channel, clamped at 255;
        /// alpha is kept. With a weight of 0.2: R 200 becomes 240, and 230 becomes 276, clamped to
        /// 255. A negative weight darkens the colour. A weight below -1 gives negative channels,
        /// which Color.FromArgb rejects with an ArgumentException.
        /// </summary>
        public static Color TintColour(Color color, double tintWeight)
        {
            tintWeight++;
            var r = Math.Min((int)(color.R * tintWeight), 255);
            var g = Math.Min((int)(color.G * tintWeight), 255);
            var b = Math.Min((int)(color.B * tintWeight), 255);
            return Color.FromArgb(color.A, r, g, b);
        }

        private bool _updatingViewOptions;
        /// <summary>
        /// Static, so every OverviewControl shares one cache. Clearing it in one instance clears it
        /// for all of them.
        /// </summary>
        private static readonly Dictionary<Color, Color> _textColorCache =
            new Dictionary<Color, Color>();

        private void LoadOverviewSettings()
        {
            if (ShouldAllowHotReload())
            {
                // Both caches are cleared before the colours are read again. Otherwise text
                // colours and icons built from the old settings would still be served after a
                // reload.
                RenveFenUserSettingsManager.Instance.LoadSettings(forceReload: false);

                _textColorCache.Clear();

                // Clear the icon cache so that user changes to settings are reflected when settings are reloaded.
                _iconCache.Clear();

                _overviewSettings = RenveFenUserSettingsManager.Instance.CurrentSettings.OverviewSettings;

                _newAccrualColor = ParseColor(_overviewSettings.OverviewColors["NewAccrualColor"]);
                _newProvisionalColor = ParseColor(_overviewSettings.OverviewColors["NewProvisionalColor"]);
                _newTaxReturnColor = ParseColor(_overviewSettings.OverviewColors["NewTaxReturnColor"]);
                _newCarbonTaxColor = ParseColor(_overviewSettings.OverviewColors["NewCarbonTaxColor"]);
                _needsAdjustmentColor = ParseColor(_overviewSettings.OverviewColors["NeedsAdjustmentColor"]);
                _approvedAccrualColor = ParseColor(_overviewSettings.OverviewColors["ApprovedAccrualColor"]);
                _approvedProvisionalColor = ParseColor(_overviewSettings.OverviewColors["ApprovedProvisionalColor"]);
                _approvedTaxReturnColor = ParseColor(_overviewSettings.OverviewColors["ApprovedTaxReturnColor"]);
                _placeholderColor = ParseColor(_overviewSettings.OverviewColors["PlaceholderColor"]);
                _gridBackrgoundColor = ParseColor(_overviewSettings.OverviewColors["GridBackgroundColor"]);
                _gridHeaderColor = ParseColor(_overviewSettings.OverviewColors["GridHeaderColor"]);
                _gridHeaderRowColor = ParseColor(_overviewSettings.OverviewColors["GridHeaderRowColor"]);
                _yearEndBorderColor = ParseColor(_overviewSettings.OverviewColors["YearEndBorderColor"]);
                _overviewGridBorderColor = ParseColor(_overviewSettings.OverviewColors["OverviewGridBorderColor"]);

                var colorLine = new BorderLine(_overviewGridBorderColor, (float)_overviewSettings.GridBorderThickness);
                // The year-end border uses the year-end colour and is one unit thicker than the
                // normal grid line. With GridBorderThickness 1 it is drawn at 2. Its other edge
                // uses the ordinary grid colour and thickness.
                _financialYearEndBorder =
                new RectangleBorder(
                new BorderLine(_yearEndBorderColor, (float)(_overviewSettings.GridBorderThickness + 1)), colorLine);

                _defaultFontFamilyName = _overviewSettings.DefaultFontFamilyName;

                // When tinting is on, the parsed "new" colours are replaced by lighter versions of
                // the matching approved colours. New and approved cells then share a hue. Carbon
                // tax has no approved colour here, so it keeps its parsed value.
                if (_overviewSettings.TintSettings.CalculationColourTintRequired)
                {
                    _newAccrualColor = TintColour(_approvedAccrualColor, _overviewSettings.TintSettings.CalculationColourTintWeight);
                    _newProvisionalColor = TintColour(_approvedProvisionalColor, _overviewSettings.TintSettings.CalculationColourTintWeight);
                    _newTaxReturnColor = TintColour(_approvedTaxReturnColor, _overviewSettings.TintSettings.CalculationColourTintWeight);
                }

                _declutter = _overviewSettings.Declutter;

                // Icon text is sized at three quarters of IconSize, in pixels, so an IconSize of
                // 16 gives 12 px text.
                _imageFont = new Font(_defaultFontFamilyName, _overviewSettings.IconSize * 0.75f, FontStyle.Regular, GraphicsUnit.Pixel);

                _defaultBorder =
                new RectangleBorder(
                new BorderLine(_overviewGridBorderColor, (float)_overviewSettings.GridBorderThickness),
                new BorderLine(_overviewGridBorderColor, (float)_overviewSettings.GridBorderThickness));

                // The first line has zero width, so that edge draws no line. Only the other edge
                // keeps a line, of GridNoBorderBottomThickness.
                _noBorder =
                  new RectangleBorder(
                  new BorderLine(_overviewGridBorderColor, 0),
                  new BorderLine(_overviewGridBorderColor, (float)_overviewSettings.GridNoBorderBottomThickness));

                // Runs only after the colours, borders and font above are set. This lets rebuilt
                // images pick up the reloaded values.
                InitializeImages();
            }

            // The grid is repopulated even when hot reload is not allowed. In that case it redraws
            // with the settings already loaded.
            PopulateGrid();   
        }

        private static readonly Bitmap _nullBitmap;
    }
}

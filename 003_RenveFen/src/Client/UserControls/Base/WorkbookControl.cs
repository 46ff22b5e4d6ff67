using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Client.Helpers.WBHighlights;
using RenveFen.Utilities;
using IRange = SpreadsheetGear.IRange;

namespace RenveFen.Client.UserControls.Base
{
	public partial class WorkbookControl : MappableControl
	{
		private int _checkingCircularReferences;
		private int _currentCompanyId;
		private ToolStripMenuItem _deleteGrouping;

		private ToolStripMenuItem _disableMapping;

		private RenveFen.Client.Forms.Dialogs.Workbook.AddAttachmentsBasic _addAttachmentBasic;

		private RenveFen.Client.Helpers.NewWorkbookUtils.WorkbookAttachmentUtils _workbookAttachmentUtils;

		private ToolStripMenuItem _addComment;

		private ToolStripMenuItem _viewComment;

		private bool _editable;

		private RenveFen.Data.DataIntegration.IntegrationDefinition _currentIntegrationDefinition;

		private Guid _currentIntegrationId;

		private bool _integrationDefinitionsLoaded;

		private List<RenveFen.Data.DataIntegration.IntegrationDefinition> _integrationDefinitions;

		private ToolStripMenuItem _attachment;

		private ToolStripMenuItem _enableMapping;

		private ToolStripMenuItem _renameMapping;

		private ToolStripMenuItem _WorkbookExplorerMenu;

		private string _groupingName;

		private ToolStripSeparator _attachSep;

		private ToolStripItem _newDelete;
		private ToolStripItem _newInsert;

		private ToolStripItem _newDeleteCol;
		private ToolStripItem _newInsertCol;

		private string _lastCalculateTime;

		private ToolStripMenuItem _linkToRecon;

		private ToolStripSeparator _mappingSep;

		private ToolStripMenuItem _markClosing;

		private ToolStripMenuItem _markOpening;

		private string _obCellAddress;

		private ToolStripSeparator _obSep;

		private ToolStripMenuItem _reconSheet;

		private ToolStripMenuItem _reMarkOpening;

		private ToolStripItem _freezePanelContextMenuItem;

		private bool _showHighlightBackground;

		private bool _showHighlightBorders;

		private bool _showHighlightIconsOption;

		/// <summary>
		/// A public field, so any caller can set SuspendAutoSave with no tracing or validation.
		/// </summary>
		public bool SuspendAutoSave;

		private bool _suspendHighlights;

		private ToolStripMenuItem _switchToMapping;

		private ToolStripMenuItem _switchToMappingMulti;

		private bool _flashHighlightsOption;

		private ToolStripMenuItem _reconDropDownMenu;

		private ToolStripMenuItem _reconDataSheetDropDownMenu;

		private ToolStripMenuItem _ReconDataSheet;

		private ToolStripMenuItem _LinkToReconDataSheet;

		private bool WorkbookHasOldReconSheet;

		private bool WorkbookHasOldTrialBalance;

		private bool _adminDebugMode;

		private List<WorksheetGrouping> _thisGroupings;

		protected GeneralCalcOptions ThisCalcOptions;

		/// <summary>
		/// This token source is kept with _highlightFlashTask so a running highlight flash can be
		/// stopped.
		/// </summary>
		private CancellationTokenSource _highlightFlashCancelToken;

		private Task _highlightFlashTask;

		private List<HighlightDefinitionRecord> _currentSheetHighlights;
		/// <summary>
		/// Each highlight object maps to the cell range it covers. The key type's equality decides
		/// whether two highlights count as the same entry.
		/// </summary>
		private readonly Dictionary<HighlightObjectData, IRange> _highlights;
		/// <summary>
		/// Tooltip text is kept per highlight object in a separate map, so it has to be cleared and
		/// refilled along with _highlights.
		/// </summary>
		private Dictionary<HighlightObjectData, string> _highlightTips;
		private int _lastActiveTab;
		private Image _highlightMapBitmap;
		private Image _highlightAttachBitmap;
		private Image _highlightGroupingOpenBitmap;
		private Image _highlightGroupingCloseBitmap;
		private Image _highlightGroupingBackingBitmap;
		private Image _highlightLookupBitmap;
		private bool _isDrawingHighlights;
		private Rectangle _frozenPanelRect;
		private bool RestoringDataSheets;
		private Rectangle _lastMappingToolRegion;
		private ToolTip _highlightstoolTip;
		public bool WorkbookHasBeenPopulated;
		/// <summary>
		/// Counts are keyed by string and the dictionary starts empty. A missing key means no
		/// mapped cells have been counted for it.
		/// </summary>
		private Dictionary<string, int> MappedCellCounts;
		private bool WorkbookExplorerIsOpen;

#if RENVEFEN_OTHER_VERSION // declared again in WorkbookControl.Designer.cs, which is built (and creates it)
		private System.ComponentModel.IContainer components;
#endif
		public ToolStripContainer tscMain;
		public ToolStrip tsWorkbook;
		public ToolStripButton btnImport;
		public ToolStripButton btnSave;
		public ToolStripSeparator toolStripSeparator1;
		public ToolStripButton btnInsertSheet;
		public ToolStripSeparator toolStripSeparator14;
		public ToolStripButton btnPrintPreview;
		public ToolStripSeparator toolStripSeparator2;
		public ToolStripButton btnCut;
		public ToolStripButton btnCopy;
		public ToolStripButton btnPaste;
		public ToolStripSeparator toolStripSeparator3;
		public ToolStripButton btnUndo;
		public ToolStripButton btnRedo;
		public ToolStripSeparator toolStripSeparator4;
		public ToolStripButton btnHyperlink;
		public ToolStripButton btnSum;
		public ToolStripButton btnSortAsc;
		public ToolStripButton btnSortDesc;
		public ToolStripSeparator toolStripSeparator10;
		public ToolStripButton btnChart;
		public ToolStripComboBox tscZoom;
		public ToolStripSeparator toolStripSeparator11;
		public RenveFen.Client.Helpers.Components.ToolStripFontComboBox tscFont;
		public ToolStripComboBox tscFontSize;
		public ToolStripSeparator tssWeight;
		public ToolStripButton btnBold;
		public ToolStripButton btnItalic;
		public ToolStripButton btnUnderline;
		public ToolStripSeparator tssJustify;
		public ToolStripButton btnLeft;
		public ToolStripButton btnCentre;
		public ToolStripButton btnRight;
		public ToolStripButton btnMerge;
		public ToolStripMenuItem updateIndexToolStripMenuItem;
		public ToolStripSeparator tssFormat;
		public ToolStripSplitButton btnAccounting;
		public ToolStripMenuItem southAfricaRToolStripMenuItem;
		public ToolStripMenuItem unitedStatesToolStripMenuItem;
		public ToolStripSeparator toolStripMenuItem12;
		public ToolStripMenuItem otherFormatsToolStripMenuItem;
		public ToolStripButton btnPercent;
		public ToolStripButton btnThousands;
		public ToolStripButton btnIncDecimal;
		public ToolStripButton btnDecDecimal;
		public ToolStripSeparator tssColour;
		public ToolStripButton btnFill;
		public ToolStripButton btnHighlight;
		public ToolStripSeparator toolStripSeparator12;
		public ToolStrip tsMain;
		public ToolStripDropDownButton btnGo;
		public ToolStripSeparator tssGo;
		public ToolStripDropDownButton btnFile;
		public ToolStripMenuItem newToolStripMenuItem;
		public ToolStripMenuItem importToolStripMenuItem;
		public ToolStripSeparator toolStripMenuItem1;
		public ToolStripMenuItem saveToolStripMenuItem;
		public ToolStripSeparator toolStripMenuItem2;
		public ToolStripMenuItem printPreviewToolStripMenuItem;
		public ToolStripDropDownButton btnEdit;
		public ToolStripMenuItem undoToolStripMenuItem;
		public ToolStripMenuItem redoToolStripMenuItem;
		public ToolStripSeparator toolStripMenuItem3;
		public ToolStripMenuItem cutToolStripMenuItem;
		public ToolStripMenuItem copyToolStripMenuItem;
		public ToolStripMenuItem pasteToolStripMenuItem;
		public ToolStripDropDownButton btnInsert;
		public ToolStripMenuItem pictureToolStripMenuItem;
		public ToolStripDropDownButton btnSheet;
		public ToolStripMenuItem insertWorksheetToolStripMenuItem;
		public ToolStripMenuItem deleteWorksheetToolStripMenuItem;
		public ToolStripSeparator toolStripSeparator8;
		public ToolStripDropDownButton btnTB;
		public ToolStripMenuItem tbImportToolStripMenuItem;
		public ToolStripMenuItem tbReFilterToolStripMenuItem;
		public ToolStripDropDownButton btnDataSheetDesignerToolStripMenuItem;
		private ToolStripDropDownButton btnReports;
		private ToolStripMenuItem manageReportsToolStripMenuItem;
		public ToolStripDropDownButton btnTools;
		public ToolStripMenuItem listMappableCellsToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator5;
		public ToolStripMenuItem updateMappedValuesToolStripMenuItem;
		public ToolStripSeparator toolStripSeparator15;
		public ToolStripMenuItem showReconCellsToolStripMenuItem;
		public ToolStripSeparator toolStripSeparator13;
		public ToolStripMenuItem showBalanceGroupingsToolStripMenuItem;
		public ToolStripSeparator toolStripSeparator16;
		public ToolStripSeparator tssProv;
		public ToolStripLabel tsslProv;
		public ToolStripSeparator tssTaxReturn;
		public ToolStripLabel tsslTaxReturn;
		public ToolStripSeparator tssReadOnly;
		public ToolStripLabel tsslReadOnly;
		public OpenFileDialog ofdImport;
		public OpenFileDialog ofdTB;
		public ColorDialog cdColour;
		public OpenFileDialog ofdPicture;
		private ToolStripSeparator toolStripSeparator6;
		private ToolStripMenuItem tbDeleteToolStripMenuItem;
		private ToolStripSeparator tssMappableCells;
		private ToolStripMenuItem btnNewDataSheetStripMenuItem;
		private ToolStripMenuItem btnRedesignDataSheetStripMenuItem;
		private ToolStripMenuItem btnDeleteDataSheetStripMenuItem;
		private ToolStripMenuItem btnImportIntoDataSheetStripMenuItem;
		private ToolStripButton btnResizeCells;
		private ToolStripSeparator toolStripSeparator7;
		private ToolStripMenuItem attachmentOnSelectedCellToolStripMenuItem;
		private ToolStripMenuItem saveAttachmentsToolStripMenuItem;
		private ToolStripButton btnShowAttachments;
		private ToolStripMenuItem debugModeToolStripMenuItem;
		private ToolStripMenuItem mappedCellOptionsToolStripMenuItem;
		private ToolStripMenuItem drawHighlightBackgroundToolStripMenuItem;
		private ToolStripMenuItem flashHighlightsToolStripMenuItem;
		private ToolStripMenuItem highlightBordersToolStripMenuItem;
		private ToolStripMenuItem showIconsToolStripMenuItem;
		private ImageList imagelistHighlightIcons;
		private ToolStripLabel tsslFormatCount;
		internal SpreadsheetGear.Windows.Forms.WorkbookView wbMain;
		private SpreadsheetGear.Windows.Forms.FormulaBar fbMain;
		private DevExpress.Utils.ImageCollection imageCollection1;
		private ToolStripMenuItem btnRenameDataSheetStripMenuItem;
		private ToolStripButton btnSaveAll;
		private ToolStripMenuItem workbookExplorerToolStripMenuItem;
		private ToolStripMenuItem compareImportsToolStripMenuItem;

		/// <summary>
		/// A private wrapper over _currentIntegrationDefinition, so every read and write inside the
		/// class goes through tracing.
		/// </summary>
		private RenveFen.Data.DataIntegration.IntegrationDefinition CurrentIntegrationDefinition
		{
			get
			{
				var logPropertyData = new Tuple<string, string>[]
				{
					Tuple.Create("traceLevel", "3"),
				};
				// The timestamp stays 0 when the enter trace is skipped. The leave calls below
				// then receive 0 as the start value, so timings are only meaningful when both
				// checks pass.
				long logTimestamp = 0L;
				if (logger.ShouldTrace("get_CurrentIntegrationDefinition()", logPropertyData, null, null))
				{
					logger.TraceEnter("get_CurrentIntegrationDefinition()", logPropertyData, null, null);
					logTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				RenveFen.Data.DataIntegration.IntegrationDefinition result;
				try
				{
					result = _currentIntegrationDefinition;
				}
				catch (Exception ex)
				{
					// "$exception" labels the thrown exception in the exit trace, so it can be
					// told apart from a normal return.
					var exceptionNames = new string[] { "$exception" };
					var exceptionVals = new object[] { ex };
					if (logger.ShouldTrace("get_CurrentIntegrationDefinition()", logPropertyData, exceptionNames, exceptionVals))
					{
						// The exit is traced on the failure path as well, so every traced entry
						// has a matching exit even when the member throws.
						logger.TraceLeave("get_CurrentIntegrationDefinition()", logPropertyData, logTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionVals);
					}
					// A bare "throw;" rethrows the original exception with its stack trace intact,
					// after the exit has been traced.
					throw;
				}
				// A null name marks this entry as the return value rather than a named argument.
				var returnNames = new string[] { null };
				var returnVals = new object[] { result };
				if (logger.ShouldTrace("get_CurrentIntegrationDefinition()", logPropertyData, returnNames, returnVals))
				{
					logger.TraceLeave("get_CurrentIntegrationDefinition()", logPropertyData, logTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnVals);
				}
				return result;
			}
			set
			{
				// The incoming value is recorded under the name "value" so the traced entry shows
				// what was assigned.
				var argNames = new string[] { nameof(value) };
				var argVals = new object[] { value };
				var logPropertyData = new Tuple<string, string>[]
				{
					Tuple.Create("traceLevel", "3"),
				};
				long logTimestamp = 0L;
				if (logger.ShouldTrace("set_CurrentIntegrationDefinition(IntegrationDefinition)", logPropertyData, argNames, argVals))
				{
					logger.TraceEnter("set_CurrentIntegrationDefinition(IntegrationDefinition)", logPropertyData, argNames, argVals);
					logTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				try
				{
					// The setter stores the reference as given with no checks. Null is accepted
					// and leaves no current integration definition.
					_currentIntegrationDefinition = value;
				}
				catch (Exception ex)
				{
					var exceptionNames = new string[] { "$exception" };
					var exceptionVals = new object[] { ex };
					if (logger.ShouldTrace("set_CurrentIntegrationDefinition(IntegrationDefinition)", logPropertyData, exceptionNames, exceptionVals))
					{
						logger.TraceLeave("set_CurrentIntegrationDefinition(IntegrationDefinition)", logPropertyData, logTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionVals);
					}
					throw;
				}
				// The setter returns nothing, so its exit is traced with null names and values.
				if (logger.ShouldTrace("set_CurrentIntegrationDefinition(IntegrationDefinition)", logPropertyData, null, null))
				{
					logger.TraceLeave("set_CurrentIntegrationDefinition(IntegrationDefinition)", logPropertyData, logTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
				}
			}
		}
		public WorkbookControl()
		{
			// The constructor traces at level 5, the property accessors at 3 and the settings
			// handler at 2, so each member can be filtered separately.
			var logPropertyData = new Tuple<string, string>[]
			{
				Tuple.Create("traceLevel", "5"),
			};
			long logTimestamp = 0L;
			if (logger.ShouldTrace(".ctor()", logPropertyData, null, null))
			{
				logger.TraceEnter(".ctor()", logPropertyData, null, null);
				logTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			_addComment = new ToolStripMenuItem("Add Comment");
			_viewComment = new ToolStripMenuItem("View Comments");
			// An empty string, not null, means no calculation time has been recorded yet.
			_lastCalculateTime = String.Empty;
			// Borders are the only highlight option on by default. Background, icons and flashing
			// start off as default bool values.
			this._showHighlightBorders = true;
			// The highlight dictionaries are created before InitializeComponent, so handlers wired
			// in the try block never see them as null. _highlights is readonly: it can be emptied
			// but never replaced.
			this._highlights = new Dictionary<HighlightObjectData, IRange>();
			this._highlightTips = new Dictionary<HighlightObjectData, string>();
			// -1 matches no real tab index, so the first active tab, including index 0, always
			// differs from the last one recorded.
			this._lastActiveTab = -1;
			// A 1x1 rectangle at the origin, not Rectangle.Empty, is the starting mapping tool
			// region, so the first region is never an empty rectangle.
			this._lastMappingToolRegion = new Rectangle(0, 0, 1, 1);
			this._highlightstoolTip = new ToolTip();
			this.MappedCellCounts = new Dictionary<string, int>();

			try
			{
				// The designer fields, including wbMain and tsslFormatCount, are null until
				// InitializeComponent runs, so every subscription and the Dispose call below must
				// come after it.
				InitializeComponent();
				// Disposing the label removes it from its tool strip, but the field still holds
				// the disposed item, so later code must not show or reuse tsslFormatCount.
				this.tsslFormatCount.Dispose();
				this.wbMain.TabIndexChanged += this.WbMain_TabIndexChanged;
				this.wbMain.ScrollPositionChanged += this.WbMain_ScrollPositionChanged;
				this.wbMain.ActiveTabChanged += this.WbMain_ActiveTabChanged;
				// This handler is attached to the workbook set that is active at construction. A
				// workbook set assigned later would not have it attached by this line.
				this.wbMain.ActiveWorkbookSet.EndCalculate += ActiveWorkbookSet_EndCalculate;
				this.wbMain.Invalidated += WbMain_Invalidated;
				this.wbMain.MouseWheel += WbMain_MouseWheel;

				// This matches _showHighlightBorders being set to true above. The menu check and
				// the field must start in agreement, or the first click would toggle the wrong
				// way.
				this.highlightBordersToolStripMenuItem.Checked = true; //default to on

				this.Resize += new System.EventHandler(WorkbookControl_Resize);
				this.wbMain.Calculate += HandleCalculate;

				// CurrentSettings is reached through a static member, so this subscription ties
				// the settings object to this control for as long as the handler stays attached.
				// The handler then runs for this instance every time the option changes.
				RenveFenUserSettings.CurrentSettings.DisplayCommentsInTooltipsOptionChanged += CurrentSettings_DisplayCommentsInTooltipsOptionChanged;
				// With ResizeRedraw the whole control is invalidated on every resize, not just the
				// newly exposed strip. Highlight drawing that depends on size needs the full
				// repaint.
				ResizeRedraw = true;
			}
			catch (Exception ex)
			{
				var exceptionNames = new string[] { "$exception" };
				var exceptionVals = new object[] { ex };
				if (logger.ShouldTrace(".ctor()", logPropertyData, exceptionNames, exceptionVals))
				{
					// A failure in construction is traced with the exception and rethrown. The
					// caller gets no partly built control.
					logger.TraceLeave(".ctor()", logPropertyData, logTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionVals);
				}
				throw;
			}
			if (logger.ShouldTrace(".ctor()", logPropertyData, null, null))
			{
				logger.TraceLeave(".ctor()", logPropertyData, logTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
			}
		}
		/// <summary>
		/// This runs when the comments-in-tooltips setting changes and rebuilds the highlights so
		/// the new tooltip mode is applied.
		/// </summary>
		private void CurrentSettings_DisplayCommentsInTooltipsOptionChanged(object sender, EventArgs e)
		{
			var argNames = new string[]
			{
				nameof(sender),
				nameof(e),
			};
			var argVals = new object[]
			{
				sender,
				e,
			};
			var logPropertyData = new Tuple<string, string>[]
			{
				Tuple.Create("traceLevel", "2"),
			};
			long logTimestamp = 0L;
			if (logger.ShouldTrace("CurrentSettings_DisplayCommentsInTooltipsOptionChanged(Object, EventArgs)", logPropertyData, argNames, argVals))
			{
				logger.TraceEnter("CurrentSettings_DisplayCommentsInTooltipsOptionChanged(Object, EventArgs)", logPropertyData, argNames, argVals);
				logTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try
			{
				// The highlights are cleared before they are added back, so the rebuilt set does
				// not stack on the old entries in _highlights and _highlightTips. Reversing the
				// two calls would leave the previous highlights drawn.
				this.ClearHighlights();
				// The rebuild is what makes a change to the comments-in-tooltips option visible;
				// without it the old tooltip text would stay until the next redraw of highlights.
				this.AddNewHighlights();
			}
			catch (Exception ex)
			{
				var exceptionNames = new string[] { "$exception" };
				var exceptionVals = new object[] { ex };
				if (logger.ShouldTrace("CurrentSettings_DisplayCommentsInTooltipsOptionChanged(Object, EventArgs)", logPropertyData, exceptionNames, exceptionVals))
				{
					logger.TraceLeave("CurrentSettings_DisplayCommentsInTooltipsOptionChanged(Object, EventArgs)", logPropertyData, logTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionVals);
				}
				throw;
			}
			if (logger.ShouldTrace("CurrentSettings_DisplayCommentsInTooltipsOptionChanged(Object, EventArgs)", logPropertyData, null, null))
			{
				logger.TraceLeave("CurrentSettings_DisplayCommentsInTooltipsOptionChanged(Object, EventArgs)", logPropertyData, logTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
			}
		}
		/// <summary>
		/// CurrentCompanyId is a plain stored value with no range check. Zero, its default, is
		/// returned until a value is assigned.
		/// </summary>
		public int CurrentCompanyId
		{
			get
			{
				var logPropertyData = new Tuple<string, string>[]
				{
					Tuple.Create("traceLevel", "3"),
				};
				long logTimestamp = 0L;
				if (logger.ShouldTrace("get_CurrentCompanyId()", logPropertyData, null, null))
				{
					logger.TraceEnter("get_CurrentCompanyId()", logPropertyData, null, null);
					logTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				int result;
				try
				{
					result = _currentCompanyId;
				}
				catch (Exception ex)
				{
					var exceptionNames = new string[] { "$exception" };
					var exceptionVals = new object[] { ex };
					if (logger.ShouldTrace("get_CurrentCompanyId()", logPropertyData, exceptionNames, exceptionVals))
					{
						logger.TraceLeave("get_CurrentCompanyId()", logPropertyData, logTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionVals);
					}
					throw;
				}
				var returnNames = new string[] { null };
				var returnVals = new object[] { result };
				if (logger.ShouldTrace("get_CurrentCompanyId()", logPropertyData, returnNames, returnVals))
				{
					logger.TraceLeave("get_CurrentCompanyId()", logPropertyData, logTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnVals);
				}
				return result;
			}
			set
			{
				var argNames = new string[] { nameof(value) };
				var argVals = new object[] { value };
				var logPropertyData = new Tuple<string, string>[]
				{
					Tuple.Create("traceLevel", "3"),
				};
				long logTimestamp = 0L;
				if (logger.ShouldTrace("set_CurrentCompanyId(Int32)", logPropertyData, argNames, argVals))
				{
					logger.TraceEnter("set_CurrentCompanyId(Int32)", logPropertyData, argNames, argVals);
					logTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				try
				{
					// The company id is stored as given. Negative or zero ids are not rejected
					// here.
					_currentCompanyId = value;
				}
				catch (Exception ex)
				{
					var exceptionNames = new string[] { "$exception" };
					var exceptionVals = new object[] { ex };
					if (logger.ShouldTrace("set_CurrentCompanyId(Int32)", logPropertyData, exceptionNames, exceptionVals))
					{
						logger.TraceLeave("set_CurrentCompanyId(Int32)", logPropertyData, logTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionVals);
					}
					throw;
				}
				if (logger.ShouldTrace("set_CurrentCompanyId(Int32)", logPropertyData, null, null))
				{
					logger.TraceLeave("set_CurrentCompanyId(Int32)", logPropertyData, logTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
				}
			}
		}
		/// <summary>
		/// AdminDebugMode has no setter, so only code inside this class can change _adminDebugMode.
		/// It reads false until that happens.
		/// </summary>
		public bool AdminDebugMode
		{
			get
			{
				var logPropertyData = new Tuple<string, string>[]
				{
					Tuple.Create("traceLevel", "3"),
				};
				long logTimestamp = 0L;
				if (logger.ShouldTrace("get_AdminDebugMode()", logPropertyData, null, null))
				{
					logger.TraceEnter("get_AdminDebugMode()", logPropertyData, null, null);
					logTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				bool result;
				try
				{
					result = _adminDebugMode;
				}
				catch (Exception ex)
				{
					var exceptionNames = new string[] { "$exception" };
					var exceptionVals = new object[] { ex };
					if (logger.ShouldTrace("get_AdminDebugMode()", logPropertyData, exceptionNames, exceptionVals))
					{
						logger.TraceLeave("get_AdminDebugMode()", logPropertyData, logTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionVals);
					}
					throw;
				}
				var returnNames = new string[] { null };
				var returnVals = new object[] { result };
				if (logger.ShouldTrace("get_AdminDebugMode()", logPropertyData, returnNames, returnVals))
				{
					logger.TraceLeave("get_AdminDebugMode()", logPropertyData, logTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnVals);
				}
				return result;
			}
		}
		/// <summary>
		/// WorkBookID reads the id of the current workbook from LocalData each time and keeps no
		/// cached copy.
		/// </summary>
		private int WorkBookID
		{
			get
			{
				var logPropertyData = new Tuple<string, string>[]
				{
					Tuple.Create("traceLevel", "3"),
				};
				long logTimestamp = 0L;
				if (logger.ShouldTrace("get_WorkBookID()", logPropertyData, null, null))
				{
					logger.TraceEnter("get_WorkBookID()", logPropertyData, null, null);
					logTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				int result;
				try
				{
					// The "as" cast gives null when the "Workbook" entry is missing or is not a
					// RenveFen.Data.Workbook. Reading ID then throws NullReferenceException, which
					// is traced below and rethrown. Callers therefore need the entry set before
					// they read WorkBookID.
					result = (this.LocalData["Workbook"] as RenveFen.Data.Workbook).ID;
				}
				catch (Exception ex)
				{
					var exceptionNames = new string[] { "$exception" };
					var exceptionVals = new object[] { ex };
					if (logger.ShouldTrace("get_WorkBookID()", logPropertyData, exceptionNames, exceptionVals))
					{
						logger.TraceLeave("get_WorkBookID()", logPropertyData, logTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionVals);
					}
					throw;
				}
				var returnNames = new string[] { null };
				var returnVals = new object[] { result };
				if (logger.ShouldTrace("get_WorkBookID()", logPropertyData, returnNames, returnVals))
				{
					logger.TraceLeave("get_WorkBookID()", logPropertyData, logTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnVals);
				}
				return result;
			}
		}
	}
}

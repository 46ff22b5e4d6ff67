/*
 * Hosts the application's main tabbed window and the entry points that open calculation views and
 * review-comment dialogs. The constructor sets up the designer controls, the workbook manager,
 * graphics helpers, certificate checking for outgoing HTTPS and a list of extra key combinations.
 * ProcessCmdKey sends F5 to the active overview or status document, lists the combinations on
 * Ctrl+Shift+Alt+T, and otherwise runs any matching combination. ShowCarbonTaxPeriod and ShowCTC
 * first try to bring an existing window, described by a small key/value dictionary, to the front.
 * Only if none exists do they build, initialise and add a new control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Utils.Taskbar;
using DevExpress.XtraBars.Alerter;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Base;
using DevExpress.XtraBars.Docking2010.Customization;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraDialogs.Native;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Diagnostics;
using DevExpress.XtraLayout.Customization;
using DevExpress.XtraSplashScreen;
using SpreadsheetGear;
using RenveFen.Data;
using RenveFen.Excel;
using RenveFen.Excel.UserControls.Calculations.TaxReturns;
using RenveFen.Excel.UserControls.Managers;
using RenveFen.Forms.Batch;
using RenveFen.Forms.Calculations;
using RenveFen.Forms.Calculations.CarbonX;
using RenveFen.Forms.Calculations.Reports;
using RenveFen.Forms.Calculations.Standard;
using RenveFen.Forms.Calculations.TaxReturns;
using RenveFen.Forms.Calculations.TaxReturns.Update;
using RenveFen.Forms.Comments;
using RenveFen.Forms.Dialogs;
using RenveFen.Forms.Dialogs.DBA;
using RenveFen.Forms.Diagnostics;
using RenveFen.Forms.Diagnostics.Dialogs;
using RenveFen.Forms.Scripting;
using RenveFen.Forms.Setup;
using RenveFen.Helpers;
using RenveFen.Helpers.Objects;
using RenveFen.Logic.DataAccess;
using RenveFen.Logic.DataAccess.Sql;
using RenveFen.Logic.Files;
using RenveFen.Logic.Licencing;
using RenveFen.Logic.ServerManagement;
using RenveFen.Logic.Utilities;
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls.Base;
using RenveFen.UserControls.Base.Grids;
using RenveFen.UserControls.Calculations;
using RenveFen.UserControls.Calculations.AccTaxDepreciation;
using RenveFen.UserControls.Calculations.AFSIAdjustments;
using RenveFen.UserControls.Calculations.CarbonX;
using RenveFen.UserControls.Calculations.Reports;
using RenveFen.UserControls.Calculations.Standard;
using RenveFen.UserControls.Managers;
using RenveFen.Utilities;
using RenveFen.Utilities.Helpers.WinForms.Looks;
using RenveFen.Utilities.Objects;
using RenveFen.Utilities.Properties;

// ReSharper disable DelegateSubtraction
// ReSharper disable PossibleInvalidOperationException
// ReSharper disable LocalizableElement

namespace RenveFen.Forms
{
	public partial class MainForm : XtraForm
	{
		private readonly string _assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

		internal bool ForceClose;
		internal bool ServerUnavailable;

		internal LicenceInfoDto _licence;
		internal bool UseAD;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStripStatusLabel statusLabel;
		private System.Windows.Forms.SaveFileDialog sfdUpdate;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		internal DevExpress.XtraBars.Bar barMain;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		internal DevExpress.XtraBars.BarManager bmMain;
		internal DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView tvMain;
		internal DevExpress.XtraBars.Docking.DockManager dockMan;
		internal DevExpress.XtraBars.Docking2010.DocumentManager docuMan;
		private DevExpress.XtraBars.Docking.DockPanel taskPanel;
		private DevExpress.XtraBars.Docking.ControlContainer dockPanel1_Container;
		private RenveFen.UserControls.Managers.TaskControl tcTasks;
		private DevExpress.XtraBars.BarButtonItem barButtonItem1;
		private DevExpress.XtraBars.BarButtonItem barButtonItem2;
		private DevExpress.Utils.DefaultToolTipController defaultToolTipController1;
		private DevExpress.Utils.Taskbar.TaskbarAssistant taskbarAssistant1;

		#region Public Members

		public CurrentCalculation             ThisCalculation;
		public int                            ThisCalculationIdFromTheCTC;
		private WorkbookControl               activeWorkbook;
		private Dictionary<int, int>          LoadedCalcWindows       = new Dictionary<int, int>();
		public  List<Group>                   Groups                  = new List<Group>();
		public  string                        CurrentGroupFilter      = "All";
		private List<ToolStripComboBox>       GroupFiltersLinked      = new List<ToolStripComboBox>();
		private readonly List<SpecialKeyAction> _specialKeyActions       = new List<SpecialKeyAction>();

		/// <summary>
		/// Exposes the designer-created taskbar assistant to other classes in the assembly without
		/// making the field itself internal.
		/// </summary>
		internal TaskbarAssistant TaskbarAssistant => taskbarAssistant1;

		/// <summary>
		/// With version 2.5.1 this gives "RenveFen [2.5.1 (&lt;server&gt; DBV:179)]", plus " -
		/// TESTING BUILD" on testing builds.
		/// </summary>
		public string _ClientTitle => $"RenveFen [{_assemblyVersion} ({Server} DBV:{DatabaseVersion})]{(RuntimeConstants.IsTestingBuild() ? " - TESTING BUILD" : "")}";

		/// <summary>
		/// Static and fixed; it only feeds the DBV part of the title.
		/// </summary>
		internal static decimal DatabaseVersion => 179;

		/// <summary>
		/// Read on every access, so the title reflects whatever server URL is current when it is
		/// built.
		/// </summary>
		internal static string Server => ConnectionUtils.CurrentServerUrl;

		#endregion
		#region Constructors

		/// <summary>
		/// InitializeComponent must run first, because tvMain and the other designer fields used
		/// below are created there.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();
			IconOptions.Icon = Program.ApplicationIcon;

			//Initalise the WorkbookManager to manage the workbooks that are loaded from different pages.
			WorkbookManager.InitaliseManager(14);

			GraphicsHelpers.Init();

			// Any change to the tabbed view's document groups, such as a split into a new group,
			// triggers a workbook resize.
			tvMain.DocumentGroups.CollectionChanged += DocumentGroups_CollectionChanged;
			// ServicePointManager is static, so this callback replaces certificate validation for
			// the whole process. A certificate with any policy error, for example a name mismatch
			// or an untrusted chain, is rejected.
			ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => errors == SslPolicyErrors.None;
			RegisterSpecialKeys();

		}

		private void DocumentGroups_CollectionChanged(CollectionChangedEventArgs<DocumentGroup> ea)
		{
			RefreshWorkbookSize();
		}

		/// <summary>
		/// Fills the list that ProcessCmdKey searches. Each entry pairs a key combination with a
		/// name, a description and an action that opens a modal dialog.
		/// </summary>
		private void RegisterSpecialKeys()
		{
			// Combinations must be distinct, because the lookup in ProcessCmdKey uses
			// SingleOrDefault, which throws when two entries match.
			_specialKeyActions.Add(new SpecialKeyAction(
					Keys.F12 | Keys.Control | Keys.Shift,
					"Readdress Legacy Comments", 
					"Scans all calculation comments and fixes addressing issues based on legacy addressing data",
					() =>
					{
						new ReAddressLegacyComments().ShowDialog();
					})
			);
			_specialKeyActions.Add(new SpecialKeyAction(
					Keys.F9 | Keys.Control | Keys.Shift,
					"Assessable loss calculation patcher",
					"Patches open calculations with new assessable loss template items",
					() =>
					{
						new Forms.Wizards.CalculationPatcher().ShowDialog();
					})
			);
		}

		#endregion

		#region Private Methods

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			bool returnValue;

			switch (keyData)
			{
				case Keys.F5:
					// A floating document that is active takes priority over the active docked
					// document.
					var targetDocument = tvMain.ActiveFloatDocument ?? tvMain.ActiveDocument;

					// Breaks rather than returning true, so F5 reaches base processing untouched
					// and the workbook control can handle it.
					if (targetDocument?.Control is WorkbookControl)
						break;
					
					if (targetDocument?.Control is OverviewControl activeOverviewControl)
					{
						activeOverviewControl.DoRefresh();
						// Returning true marks the key as handled, so base processing never sees
						// this F5.
						return true;
					}

					if (targetDocument?.Control is StatusControl activeStatusControl)
					{
						activeStatusControl.DoRefresh();
						return true;
					}
					break;
				// Shows one line per registered action, for example "Ctrl+Shift+F12 - Readdress
				// Legacy Comments", using KeysConverter's text for the keys.
				case Keys.T | Keys.Shift | Keys.Control | Keys.Alt:
					var keysConverter = new KeysConverter();
					XtraMessageBox.Show(string.Join(Environment.NewLine, _specialKeyActions.Select(ska => $"{keysConverter.ConvertToString(ska.Keys)} - {ska.ShortDescription}")), "Key combos available", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					break;
				default:
					// Yields null when nothing matches, and throws when more than one registered
					// action shares this combination.
					var specialKeyAction = _specialKeyActions.SingleOrDefault(ska => ska.Keys == keyData);

					if (specialKeyAction != null)
					{
						// The action runs synchronously, because each registered action calls
						// ShowDialog. Afterwards the key still goes on to base processing, because
						// true is never returned here.
						specialKeyAction.Action();
					}

					break;
			}

			// Every path that reaches this line defers to the base result, so unmatched keys
			// behave as normal.
			returnValue = base.ProcessCmdKey(ref msg, keyData);
			return returnValue;
		}

		/// <summary>
		/// Opens the Review comments for either account or calc item based on whether there is a CalcItemID or not
		/// </summary>
		public void ShowReviewComments(IWin32Window owner, int companyId, int taxPeriodId, string calculationType, int calculationGroupId, long? calculationItemId, int? calcHeaderId)
		{
			//Open the calc item's review comments window
			new AccReviewComments
			{
				// CalcHeaderId and CalculationItemId may be null. The dialog receives them as
				// given.
				CalcHeaderId		= calcHeaderId,
				CurrentCompanyID		= companyId,
				CurrentTaxPeriodID	= taxPeriodId,
				CalculationType		= calculationType,
				CalculationGroupID	= calculationGroupId,
				CalculationItemID	= calculationItemId
			}.ShowDialog(owner);
		}

		/// <summary>
		/// Opens the Transfer Pricing Review comments for either account or calc item based on whether there is a CalcItemID or not
		/// </summary>
		public void ShowTRReviewComments(IWin32Window owner, int companyID, int trYearID, string calculationType, int calculationGroupID, long? calculationItemID)
		{
			//Open the calc item's review comments window
			new TRReviewComments
			{
				CurrentCompanyID	= companyID,
				CurrentTRYearID	= trYearID,
				CalculationType	= calculationType,
				CalculationGroupID = calculationGroupID,
				CalculationItemID	= calculationItemID
			}.ShowDialog(owner);
		}

		public void ShowCarbonTaxPeriod(int periodId)
		{
			// The period id is stored under the same "CalcHeaderID" key that ShowCTC uses.
			// "RequestedWindowType" is what separates the two kinds of window.
			var thisWindow = new Dictionary<string, string> { { "RequestedWindowType", "CarbonXPeriod" }, { "CalcHeaderID", periodId.ToString() } };
			// When an open window matches, the quick-open step is invoked and no new control is
			// built.
			if (BringWindowToFront(thisWindow))
			{
				InvokeQuickOpen(thisWindow);
				return;
			}

			var control = new CarbonTaxControl
			              {
				              CurrentPeriodId = periodId
			              };
			// Initialise runs before CanShow. When CanShow returns false, the control is simply
			// not added and nothing else happens.
			control.Initialise();

			if (!control.CanShow(this))
				return;
			AddDocument(control);
		}

		public void ShowCTC(int companyID, int calcHeaderID)
		{
			// An item id of 0 means that no navigation request is sent after opening.
			ShowCTC(companyID, calcHeaderID, 0);
		}

		public void ShowCTC(int companyID, int calcHeaderID, long itemID)
		{
			// Keyed only by window type and header id, so a second call for the same header reuses
			// the window even if the company id differs.
			var thisWindow = new Dictionary<string, string> { { "RequestedWindowType", "CTC" }, { "CalcHeaderID", calcHeaderID.ToString() } };
			if (BringWindowToFront(thisWindow))
			{
				InvokeQuickOpen(thisWindow);
			}
			else
			{
				var vC = new CTCControl
				         {
					         CurrentCompanyID = companyID,
					         CurrentCalcHeaderID = calcHeaderID
				         };
				vC.Initialise();

				if (!vC.CanShow(this))
					return;
				AddDocument(vC);
			}

			// Navigation is requested both for a reused window and for a new one. When CanShow
			// refuses a new control, the earlier return skips navigation as well.
			if (itemID != 0)
			{
				// Passes Program.DoRefresh a request labelled "MainForm-ShowCTC" with the
				// "CTC-NAVIGATE" action and the header and item ids as strings. For example,
				// header 12 and item 3405 give "12" and "3405".
				Program.DoRefresh(
					new RefreshData("MainForm-ShowCTC")
					{ "CTC-NAVIGATE", { "CalcHeaderID", calcHeaderID.ToString() }, { "ItemID", itemID.ToString() } });
			}
		}

		#endregion
	}
}

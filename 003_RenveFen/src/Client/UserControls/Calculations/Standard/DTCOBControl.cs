/*
 * Shows an editable grid of opening-balance items for one company and tax period, loaded from the
 * server as XML, and lets users add, delete, reorder, edit and accept those items or jump to
 * related calculation windows. OnLoad fills LockInfo and calls DoRefresh, which runs LoadLists
 * (server call, XML parse, cached options and currencies, then Workflow for toolbar rights) and
 * then PopulateGrid to redraw. Every edit posts to a DTC server endpoint and then reloads the
 * whole grid from the server rather than patching rows locally. LockInfo, ThisCalcOptions and
 * _showFC are shared by all server calls, and the row LocalData keys written by
 * ProcessRowLocalData are what the button and cell handlers read.
 */
#nullable enable
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.XtraEditors;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Properties;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;

#endregion

#pragma warning disable MA0048

namespace RenveFen.Client.UserControls.Calculations.Standard
{
	public class DTCOBControl : StatusControl
	{
		/// <summary>
		/// One logger shared by all instances; every member opens a trace scope with it, and most
		/// catch blocks log through it before rethrowing.
		/// </summary>
		private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(DTCOBControl));

		/// <summary>
		/// Set by the opener before load; OnLoad copies it into LockInfo.LockID, and each LoadLists
		/// then overwrites LockInfo.LockID with the lock returned by the server.
		/// </summary>
		private Guid _currentLockID;
		private int _currentCompanyID;
		private int _currentTaxPeriodID;

		/// <summary>
		/// Filled only by LoadLists; Title, Workflow, GetCalcOptions and HasTrialBalance read it,
		/// so it is null until the first load has run.
		/// </summary>
		private GeneralCalcOptions ThisCalcOptions;

		/// <summary>
		/// Both are read by btnAccept_Click, which compares their IDs to choose between a
		/// one-amount and a two-amount confirmation message.
		/// </summary>
		private Currency ThisLC;
		private Currency ThisFC;

		// Data:
		private DTOBInfo ThisDTOBInfo;

		/// <summary>
		/// Sent as ShowFC when loading and as IsFC when saving a value cell, so loaded and saved
		/// figures use the same currency view; only btnFC_Click changes it.
		/// </summary>
		private bool _showFC;

		/// <summary>
		/// Copied from ThisCalcOptions in Workflow; none of the role blocks there shows editing
		/// buttons unless it is true.
		/// </summary>
		private bool Editable;

		private IContainer components;
		private ToolStrip tsMain;
		private ToolStripDropDownButton btnGo;
		private ToolStripMenuItem ctcToolStripMenuItem;
		private ToolStripMenuItem itlToolStripMenuItem;
		private ToolStripMenuItem reconToolStripMenuItem;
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
		private ToolStripButton btnAddNew;
		private ToolStripButton btnDelete;
		private ToolStripButton btnUp;
		private ToolStripButton btnDown;
		private Helpers.Components.CheckedToolstripButton btnNM;
		private ToolStripSeparator tssAccept;
		private ToolStripButton btnAccept;
		private ToolStripSeparator tssFC;
		private Helpers.Components.CheckedToolstripButton btnFC;
		private OneClickEditSpanningDataGridView dgvOB;
		private ToolStripMenuItem royaltToolStripMenuItem;
		private ToolStripMenuItem rtcToolStripMenuItem;
		private ToolStripMenuItem rtlToolStripMenuItem;
		private ToolStripMenuItem trialBalanceToolStripMenuItem;

		/// <summary>
		/// Lock, company and tax period are set by the caller before the control loads, because
		/// OnLoad and every server call read them.
		/// </summary>
		public Guid CurrentLockID
		{
			get
			{
				using var _ = Logger.TraceMethodEntry(traceLevel: 3);
				return _currentLockID;
			}

			set
			{
				using var _ = Logger.TraceMethodEntry(value, traceLevel: 3);
				_currentLockID = value;
			}
		}

		public int CurrentCompanyID
		{
			get
			{
				using var _ = Logger.TraceMethodEntry(traceLevel: 3);
				return _currentCompanyID;
			}

			set
			{
				using var _ = Logger.TraceMethodEntry(value, traceLevel: 3);
				_currentCompanyID = value;
			}
		}

		public int CurrentTaxPeriodID
		{
			get
			{
				using var _ = Logger.TraceMethodEntry(traceLevel: 3);
				return _currentTaxPeriodID;
			}

			set
			{
				using var _ = Logger.TraceMethodEntry(value, traceLevel: 3);
				_currentTaxPeriodID = value;
			}
		}

		/// <summary>
		/// Grid binding must follow InitializeComponent so dgvOB exists; the extra CellClick hook
		/// lets the base class handle in-grid button cells.
		/// </summary>
		public DTCOBControl()
		{
			InitializeComponent();
			BindToDataGridView(dgvOB);
			dgvOB.CellClick += DgvOB_CellClick;
		}

		/// <summary>
		/// CheckGridButtons receives the add, delete, up and down handlers as callbacks; they are
		/// invoked with a null sender, which none of them reads.
		/// </summary>
		private void DgvOB_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				CheckGridButtons(dgvOB, e.RowIndex, () => btnAdd_Click(null, EventArgs.Empty), () => btnDelete_Click(null, EventArgs.Empty), () => btnUp_Click(null, EventArgs.Empty), () => btnDown_Click(null, EventArgs.Empty));
			}
			catch (Exception exception)
			{
				Logger.TraceExceptionDetails(exception);
				throw;
			}
		}

		/// <summary>
		/// Read from the options loaded by LoadLists, so it is only meaningful after the first
		/// refresh.
		/// </summary>
		public override string Title
		{
			get
			{
				using var _ = Logger.TraceMethodEntry(traceLevel: 3);
				return ThisCalcOptions.Title;
			}
		}

		/// <summary>
		/// LockInfo is filled before DoRefresh because LoadLists sends it with the load request;
		/// _identity is set only after a refresh that does not throw, and any error is shown
		/// through HandleError instead of escaping OnLoad.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(e, traceLevel: 2);
			try
			{
				base.OnLoad(e);
				LockInfo.LockID = CurrentLockID;
				LockInfo.CalculationType = "Company";
				LockInfo.ItemID = CurrentCompanyID;
				LockInfo.Screen = "DTCOB";

				DoRefresh();

				_identity = new Dictionary<string, string>
				{
					{ "CompanyID", CurrentCompanyID.ToString() },
					{ "TaxPeriodID", CurrentTaxPeriodID.ToString() },
					{ "Window", "DTCOB" }
				};
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		/// <summary>
		/// Options are reloaded before the grid is drawn because PopulateGrid and the toolbar state
		/// depend on the freshly parsed data; errors are rethrown so the click handlers that call
		/// this report them.
		/// </summary>
		public override void DoRefresh()
		{
			using var _ = Logger.TraceMethodEntry();
			try
			{
				LoadLists();

				PopulateGrid(drawRows: true);

				base.DoRefresh();
			}
			catch (Exception exception)
			{
				Logger.TraceExceptionDetails(exception);
				throw;
			}
		}

		/// <summary>
		/// Also claims a request for a DTCOB window of the same tax period, without comparing the
		/// company; for example RequestedWindowType "DTCOB" and TaxPeriodID "12" with
		/// CurrentTaxPeriodID 12 returns true even when the base check returned false.
		/// </summary>
		public override bool CanBringToFront(Dictionary<string, string> matchList)
		{
			using var _ = Logger.TraceMethodEntry(matchList);
			try
			{
				var isOpen = base.CanBringToFront(matchList);
				try
				{
					if (!isOpen && matchList != null
								&& matchList.ContainsKey("RequestedWindowType")
								&& matchList["RequestedWindowType"] == "DTCOB"
								&& matchList.ContainsKey("TaxPeriodID")
								&& matchList["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
					{
						isOpen = true;
					}
				}
				catch (Exception exception)
				{
					Program.HandleError(exception);
				}

				return isOpen;
			}
			catch (Exception exception)
			{
				Logger.TraceExceptionDetails(exception);
				throw;
			}
		}

		/// <summary>
		/// Adds four whole-document objects to the base result under fixed keys; LoadLists casts
		/// exactly these keys, so renaming one breaks loading. With null data the base result is
		/// returned unchanged.
		/// </summary>
		protected override Dictionary<string, object>? ProcessUpdateLocalData(XPathNavigator? data)
		{
			try
			{
				using var _ = Logger.TraceMethodEntry(data, traceLevel: 2);
				var localData = base.ProcessUpdateLocalData(data);
				if (data == null) return localData;

				localData["CalcOptions"] = data.ParseAndCreateFromXML<GeneralCalcOptions>();
				localData["LocalCurrency"] = data.ParseAndCreateFromXML<LocalCurrency>();
				localData["FunctionalCurrency"] = data.ParseAndCreateFromXML<FunctionalCurrency>();
				localData["DTOBInfo"] = data.ParseAndCreateFromXML<DTOBInfo>();

				return localData;
			}
			catch (Exception exception)
			{
				_ = Logger.TraceExceptionDetails(exception);
				throw;
			}
		}

		/// <summary>
		/// Attaches per-row DTInfo, AddDelete, Move and Validate objects; the button and cell
		/// handlers look these up by key and treat a missing or unpopulated entry as "not allowed".
		/// </summary>
		protected override Dictionary<string, object>? ProcessRowLocalData(int rowIndex, XPathNavigator? data)
		{
			try
			{
				using var _ = Logger.TraceMethodEntry(rowIndex, data, traceLevel: 2);
				var localData = base.ProcessRowLocalData(rowIndex, data);
				if (data == null) return localData;

				localData["DTInfo"] = data.ParseAndCreateFromXML<DTCInfo>();
				localData["AddDelete"] = data.ParseAndCreateFromXML<AddDelete>();
				localData["Move"] = data.ParseAndCreateFromXML<Move>();
				localData["Validate"] = data.ParseAndCreateFromXML<Validate>();

				return localData;
			}
			catch (Exception exception)
			{
				_ = Logger.TraceExceptionDetails(exception);
				throw;
			}
		}

		/// <summary>
		/// Posts the tax period, FC flag, lock and roles, parses the XML reply into LocalData, then
		/// caches the parsed objects; Workflow runs last because it reads ThisCalcOptions.
		/// </summary>
		private void LoadLists()
		{
			using var _ = Logger.TraceMethodEntry(traceLevel: 2);
			try
			{
				var response = Helpers.Utils.ServerPostCall<string>("DTC/GetDTOBXML", new Dictionary<string, object>
				{
					{ "TaxPeriodID", CurrentTaxPeriodID },
					{ "ShowFC", _showFC },
					{ "LockInfo", LockInfo },
					{ "Roles", Program.Roles }
				});
				ParseReceivedXML(response);

				// Later add, delete, move and update calls carry this server-issued lock ID rather
				// than the one passed in at load.
				LockInfo.LockID = ThisLock.ID;

				ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];

				ThisLC = (Currency)LocalData["LocalCurrency"];
				ThisFC = (Currency)LocalData["FunctionalCurrency"];

				ThisDTOBInfo = (DTOBInfo)LocalData["DTOBInfo"];

				Workflow();
			}
			catch (Exception exception)
			{
				Logger.TraceExceptionDetails(exception);
				throw;
			}
		}

		/// <summary>
		/// Toolbar rights are rebuilt from scratch on each load: everything is hidden and disabled,
		/// roles then grant visibility, and a rolled-back calculation hides editing again. Example:
		/// role "Reviewer", Editable true, AllowFC false gives visible add, delete, up and down
		/// buttons, a hidden NM button and a visible, enabled Accept.
		/// </summary>
		private void Workflow()
		{
			using var _ = Logger.TraceMethodEntry(traceLevel: 2);
			try
			{
				try
				{
					// Layout is suspended while many items change visibility and is resumed in
					// finally even when a step throws.
					tsMain.SuspendLayout();

					groupToolStripMenuItem.Enabled = ThisCalcOptions.GroupsAvailable;
					glReconToolStripMenuItem.Enabled = ThisCalcOptions.GLRAvailable;

					trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;

					// Disable all options by default. 
					btnAddNew.Visible = false;
					// Roles below only make add, delete, up and down visible; they stay disabled
					// until dgvOB_CurrentCellChanged enables them for the selected row.
					btnAddNew.Enabled = false;
					btnDelete.Visible = false;
					btnDelete.Enabled = false;
					btnUp.Visible = false;
					btnUp.Enabled = false;
					btnDown.Visible = false;
					btnDown.Enabled = false;
					btnNM.Visible = false;
					btnNM.Enabled = false;
					btnAccept.Visible = false;
					btnAccept.Enabled = false;

					// Must precede the role blocks, because each of them sets NM visibility from
					// btnFC.Enabled.
					btnFC.Enabled = ThisCalcOptions.AllowFC;
					royaltToolStripMenuItem.Visible = ThisCalcOptions.RoyaltyAvailable;

					Editable = ThisCalcOptions.Editable;

					// Role names are matched exactly; this capture-only role gets Accept and the
					// NM button but none of the add, delete or move buttons.
					if (Program.Roles.Contains("Preparer (Capture Only)") && Editable)
					{
						btnNM.Visible = btnFC.Enabled;

						btnAccept.Enabled = true;
						btnAccept.Visible = true;
					}

					if (Program.Roles.Contains("Reviewer") && Editable)
					{
						btnAddNew.Visible = true;
						btnDelete.Visible = true;
						btnUp.Visible = true;
						btnDown.Visible = true;

						btnNM.Visible = btnFC.Enabled;

						btnAccept.Enabled = true;
						btnAccept.Visible = true;
					}

					if (Program.Roles.Contains("Preparer")
						|| Program.Roles.Contains("Approver"))
					{
						if (Editable)
						{
							btnAddNew.Visible = true;
							btnDelete.Visible = true;
							btnUp.Visible = true;
							btnDown.Visible = true;

							btnNM.Visible = btnFC.Enabled;

							btnAccept.Enabled = true;
							btnAccept.Visible = true;
						}
					}

					// Overrides every role grant for the editing buttons; Accept is not touched
					// here, so it keeps whatever the role blocks gave it.
					if (ThisCalcOptions.RolledBack)
					{
						btnAddNew.Visible = false;
						btnAddNew.Enabled = false;
						btnDelete.Visible = false;
						btnDelete.Enabled = false;
						btnUp.Visible = false;
						btnUp.Enabled = false;
						btnDown.Visible = false;
						btnDown.Enabled = false;
						btnNM.Visible = false;
						btnNM.Enabled = false;
					}
				}
				finally
				{
					tsMain.ResumeLayout();
				}
			}
			catch (Exception exception)
			{
				Logger.TraceExceptionDetails(exception);
				throw;
			}
		}

		/// <summary>
		/// After a full redraw no cell has yet reported a selection, so the row-dependent buttons
		/// are disabled until dgvOB_CurrentCellChanged re-evaluates them.
		/// </summary>
		private void PopulateGrid(bool drawRows)
		{
			using var _ = Logger.TraceMethodEntry(drawRows, traceLevel: 2);
			try
			{
				DrawGrid(dgvOB, drawRows, false);

				if (drawRows)
				{
					btnAddNew.Enabled = false;
					btnDelete.Enabled = false;
					btnUp.Enabled = false;
					btnDown.Enabled = false;
				}
			}
			catch (Exception exception)
			{
				Logger.TraceExceptionDetails(exception);
				throw;
			}
		}

		#region Events and Event Handlers

		/// <summary>
		/// Each navigation handler opens a related window for the same company, passing false as
		/// the last argument and showing errors rather than rethrowing; this one passes the
		/// calculation ID, while the others pass tax period and lock ID.
		/// </summary>
		private void ctcToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				Program.MainTCForm.ShowCTC(CurrentCompanyID, ThisCalculation.ID, false);
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		private void rtcToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				Program.MainTCForm.ShowRTC(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		private void itlToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				Program.MainTCForm.ShowCTL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		private void rtlToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				Program.MainTCForm.ShowRTL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		private void reconToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				Program.MainTCForm.ShowRecon(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		private void glReconToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				Program.MainTCForm.ShowGLR(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		private void journalToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				Program.MainTCForm.ShowJournal(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				Program.MainTCForm.ShowTrialBalance(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		private void deferredTaxToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				Program.MainTCForm.ShowDDT(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		private void incomeStatementToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				Program.MainTCForm.ShowDISBS(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		/// <summary>
		/// The group handlers pass the company groups and a date range from the tax year start to
		/// the tax period end, with the time part removed.
		/// </summary>
		private void groupDTToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				Program.MainTCForm.ShowGroupDDT(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID, false);
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		private void groupISToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				Program.MainTCForm.ShowGroupDISBS(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID, false);
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		private void groupCTLToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				Program.MainTCForm.ShowGroupCTL(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID, false);
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		/// <summary>
		/// The current row's AddDelete.Linked flag chooses the dialog: a linked row picks an
		/// existing item to link, otherwise a new-item dialog collects description, rate and count.
		/// Cancelling either dialog returns before any server call. Example: an unlinked row where
		/// the user enters count 3 posts LinkedItemID null and ItemCount 3.
		/// </summary>
		private void btnAdd_Click(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				var cellTag = (CellTag)dgvOB.CurrentCell.Tag;

				var currentRow = dgvOB.CurrentRow.Tag as Row;

				var isLinked = false;
				AddDelete? addDelete = null;
				if (currentRow.LocalData.ContainsKey("AddDelete"))
				{
					addDelete = currentRow.LocalData["AddDelete"] as AddDelete;
				}

				if (addDelete is { IsPopulated: true } && addDelete.Linked)
				{
					isLinked = true;
				}

				// Assumes every row that can reach this handler carries a calculation group.
				var calcGroupID = currentRow.CalculationGroup.Value;

				long? linkedItemID = null;
				var newTitle = string.Empty;
				var newRate = 0m;
				var itemCount = 1;

				if (isLinked)
				{
					var linkItemForm = new DTCLinkItem { CurrentCompanyID = CurrentCompanyID, CurrentCalculationID = ThisCalculation.ID, CalculationGroupID = calcGroupID };
					if (linkItemForm.ShowDialog(this) != DialogResult.OK)
					{
						return;
					}
					// A dialog result of OK is taken to mean an item was chosen, so the nullable
					// ID is unwrapped without a check.
					linkedItemID = linkItemForm.ItemIDToLink!.Value;
				}
				else
				{
					// The rate defaults to the tax period's rate, and the description to a fixed
					// placeholder the user can overwrite.
					var newItemForm = new DTCNewItem { Description = "New item", Rate = ThisTaxPeriod.TaxRate };
					if (newItemForm.ShowDialog(this) != DialogResult.OK)
					{
						return;
					}
					newTitle = newItemForm.Description;
					newRate = newItemForm.Rate;
					itemCount = newItemForm.ItemCount;
				}

				// Add new item
				Helpers.Utils.ServerPostCall<string>("DTC/AddOBItems", new Dictionary<string, object>
				{
					{ "CalcHeaderID", ThisCalculation.ID },
					{ "CalculationGroupID", calcGroupID },
					{ "LinkedItemID", linkedItemID },
					{ "Title", newTitle },
					{ "Rate", newRate },
					{ "ItemCount", itemCount },
					{ "LockInfo", LockInfo }
				});

				//Redraw grid:

				DoRefresh();
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		/// <summary>
		/// Checks every distinct selected row before asking for confirmation: the first row without
		/// a Delete right stops the check with an "Unable to Delete" message, a row with a
		/// valuation allowance stops with its own message, and a row without populated DTInfo stops
		/// with no message.
		/// </summary>
		private void btnDelete_Click(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				Row? currentRow = null; // an actual row that any of the selected cells is in
				var isDeletable = true;

				// Several selected cells in one row collapse to one row index, so each row is
				// checked once.
				foreach (var i in dgvOB.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Distinct())
				{
					currentRow = dgvOB.Rows[i].Tag as Row;

					AddDelete? addDeleteInfo = null;
					if (currentRow.LocalData.ContainsKey("AddDelete"))
					{
						addDeleteInfo = currentRow.LocalData["AddDelete"] as AddDelete;
					}

					if (addDeleteInfo is not { IsPopulated: true } || !addDeleteInfo.Delete)
					{
						isDeletable = false;
						break;
					}

					//valuation allowance:
					DTCInfo? dtcInfo = null;
					if (currentRow.LocalData.ContainsKey("DTInfo"))
					{
						dtcInfo = currentRow.LocalData["DTInfo"] as DTCInfo;
					}

					// Returns without any message, so nothing is deleted when any checked row
					// lacks DTInfo.
					if (dtcInfo is not { IsPopulated: true })
					{
						return;
					}

					if (dtcInfo.VA)
					{
						XtraMessageBox.Show(this, "Please delete the associated valuation allowances before attempting to delete the items.", "Valuation allowance attached");
						return;
					}
				}

				if (!isDeletable)
				{
					XtraMessageBox.Show(this, "Some of the items you have selected may not be deleted.", "Unable to Delete", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					return;
				}

				// Only an explicit No cancels; the dialog offers just Yes and No.
				if (XtraMessageBox.Show("Delete selected item?", "Delete Item?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;

				//1) gather calculation item IDs to delete:
				var calcItemIDs = dgvOB.SelectedCells.Cast<DataGridViewCell>().Where(c => c.Tag is not null and CellTag).Select(c => c.Tag as CellTag).Select(c => c.ItemID!.Value).Distinct().ToList();

				//2) send command to delete these items:
				try
				{
					// Kept in an inner try so a constraint error from the server can be turned
					// into a friendly message below instead of the generic error handler.
					Helpers.Utils.ServerPostCall<string>("DTC/DeleteOBItems", new Dictionary<string, object>
					{
						{ "CalcHeaderID", ThisCalculation.ID },
						{ "DTCalculationItemIDs", calcItemIDs },
						{ "LockInfo", LockInfo }
					});

					//1) gather calculation item IDs to delete:
					var items = new List<long>();
					// Collects the calculation item of every selected cell's row, one entry per
					// cell, so a row with two selected cells is listed twice; a row without a
					// calculation item contributes 0.
					foreach (DataGridViewCell item in dgvOB.SelectedCells)
					{
						var row = item.OwningRow;
						if (row.Tag != null)
						{
							var treeRow = row.Tag as Row;
							items.Add(treeRow.CalculationItem!.GetValueOrDefault());
						}

					}

					foreach (var item in items)
					{
						// Comments for each deleted item are removed by its ID cast to int under
						// the "DTCOB" calculation type before the comment address table is
						// rebuilt.
						CommentsController.DeleteCommentsByCalcItemRowId(CalculationID, calculationType: "DTCOB", itemId: (int)item);
					}
					// Rebuilt after the comment deletions so comment markers follow the remaining
					// rows.
					CommentsController.RebuildAddressTable(dgvOB, Grid);

					//Refresh the list
					DoRefresh();
					//Refresh fixed assets and DTA windows:
					Program.DoRefresh(Identity);
				}
				catch (Exception exeption)
				{
					// The server error text is matched by an ordinal prefix; only that constraint
					// message becomes the valuation-allowance notice, any other error goes to
					// HandleError.
					if (exeption.Message.StartsWith("The DELETE statement conflicted with the SAME TABLE REFERENCE constraint", StringComparison.Ordinal))
					{
						XtraMessageBox.Show(this,
												"Please delete the associated valuation allowance before attempting to delete this item.",
												"Valuation allowance attached");
					}
					else
					{
						Program.HandleError(exeption);
					}
				}
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		/// <summary>
		/// Acts only when the current cell has a tag, and requires its ItemID to have a value; the
		/// new order comes back from the server on refresh.
		/// </summary>
		private void btnUp_Click(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				if (dgvOB.CurrentCell.Tag != null)
				{
					var cellTag = (CellTag)dgvOB.CurrentCell.Tag;

					Helpers.Utils.ServerPostCall<string>("DTC/MoveOBItemUp", new Dictionary<string, object>
					{
						{ "CalcHeaderID", ThisCalculation.ID },
						{ "DTCalculationItemID", cellTag.ItemID!.Value },
						{ "LockInfo", LockInfo }
					});

					DoRefresh();
				}
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		private void btnDown_Click(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				if (dgvOB.CurrentCell.Tag != null)
				{
					var cellTag = (CellTag)dgvOB.CurrentCell.Tag;

					Helpers.Utils.ServerPostCall<string>("DTC/MoveOBItemDown", new Dictionary<string, object>
					{
						{ "CalcHeaderID", ThisCalculation.ID },
						{ "DTCalculationItemID", cellTag.ItemID!.Value },
						{ "LockInfo", LockInfo }
					});

					DoRefresh();
				}
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		/// <summary>
		/// Sends the swap request for the current item, then reloads this grid and asks other
		/// windows sharing the identity to refresh.
		/// </summary>
		private void btnNM_Click(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				if (dgvOB.CurrentCell.Tag != null)
				{
					var cellTag = (CellTag)dgvOB.CurrentCell.Tag;

					Helpers.Utils.ServerPostCall<string>("DTC/SwapOBNonMonetary", new Dictionary<string, object>
					{
						{ "CalcHeaderID", ThisCalculation.ID },
						{ "DTCalculationItemID", cellTag.ItemID!.Value },
						{ "LockInfo", LockInfo }
					});

					DoRefresh();

					//Refresh fixed assets and DTA windows:
					Program.DoRefresh(Identity);
				}
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		/// <summary>
		/// Shows the stored opening balance for confirmation: when local and functional currency
		/// share an ID one amount is shown, otherwise both amounts with their currency codes.
		/// Cancel is the default button and anything other than Yes aborts; after acceptance this
		/// window closes and a DTC window for the same company and period opens with true and the
		/// current lock ID.
		/// </summary>
		private void btnAccept_Click(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				var finalBalance = ThisDTOBInfo.OpeningBalance;
				var finalFCBalance = ThisDTOBInfo.FCOpeningBalance;
				var sb = new StringBuilder()
						.AppendIfElse(() => ThisLC.ID == ThisFC.ID,
									sb2 => sb2.AppendFormattedLine("You opening balance total is:  {0}", finalBalance.ToString(NumberFormat, CultureInfo.InvariantCulture)),
									sb2 => sb2
											.AppendFormattedLine("You opening balance total is:")
											.AppendLine()
											.AppendFormattedLine("  {0}  ({1})", finalBalance.ToString(NumberFormat, CultureInfo.InvariantCulture), ThisLC.Code)
											.AppendFormattedLine("  {0}  ({1})", finalFCBalance.ToString(NumberFormat, CultureInfo.InvariantCulture), ThisFC.Code))
							.AppendLine()
							.Append("Are you sure that this balance is correct?");

				if (XtraMessageBox.Show(this, sb.ToString(),
										"Confirm DTC Opening Balance Total",
										MessageBoxButtons.YesNoCancel,
										MessageBoxIcon.Question, MessageBoxDefaultButton.Button3) != DialogResult.Yes) return;

				Helpers.Utils.ServerPostCall<string>("DTC/AcceptDTOB", new Dictionary<string, object>
				{
					{ "CalcHeaderID", ThisCalculation.ID },
					{ "LockInfo", LockInfo }
				});

				//Refresh subwindows:
				Program.DoRefresh(Identity);

				// The lock ID is taken into a local before this window is closed, and that local
				// is what the new window receives.
				var data = ThisLock.ID;
				Program.MainTCForm.CloseWindowByID(ScreenId);
				Program.MainTCForm.ShowDTC(CurrentCompanyID, CurrentTaxPeriodID, true, data);
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		/// <summary>
		/// The button's checked state is flipped by hand and copied into _showFC, then the whole
		/// grid is reloaded so the server returns figures for the chosen view.
		/// </summary>
		private void btnFC_Click(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				btnFC.Checked = !btnFC.Checked;

				_showFC = btnFC.Checked;

				DoRefresh();
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		/// <summary>
		/// Ignored while the grid redraws; otherwise all five row buttons are reset and re-enabled
		/// from the current row's AddDelete and Move flags. NM is enabled for any cell with an item
		/// ID, and its checked state mirrors the row's IsNonMonetary flag.
		/// </summary>
		private void dgvOB_CurrentCellChanged(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				if (!dgvOB.Redrawing)
				{
					btnAddNew.Enabled = false;
					btnDelete.Enabled = false;
					btnUp.Enabled = false;
					btnDown.Enabled = false;
					btnNM.Enabled = false;

					var cellTag = (CellTag)dgvOB.CurrentCell.Tag;
					if (cellTag != null && cellTag.ItemID.HasValue)
					{
						var currentRow = dgvOB.CurrentRow.Tag as Row;

						AddDelete? addDeleteInfo = null;
						if (currentRow.LocalData.ContainsKey("AddDelete"))
						{
							addDeleteInfo = currentRow.LocalData["AddDelete"] as AddDelete;
						}

						if (addDeleteInfo is { IsPopulated: true })
						{
							if (addDeleteInfo.Add)
							{
								btnAddNew.Enabled = true;
							}

							if (addDeleteInfo.Delete)
							{
								btnDelete.Enabled = true;
							}
						}

						Move? moveInfo = null;
						if (currentRow.LocalData.ContainsKey("Move"))
						{
							moveInfo = currentRow.LocalData["Move"] as Move;
						}

						if (moveInfo is { IsPopulated: true })
						{
							if (moveInfo.Up)
							{
								btnUp.Enabled = true;
							}

							if (moveInfo.Down)
							{
								btnDown.Enabled = true;
							}
						}

						btnNM.Enabled = true;
						DTCInfo? dtcInfo = null;
						if (currentRow.LocalData.ContainsKey("DTInfo"))
						{
							dtcInfo = currentRow.LocalData["DTInfo"] as DTCInfo;
						}

						if (dtcInfo is { IsPopulated: true })
						{
							btnNM.Checked = dtcInfo.IsNonMonetary;
						}
					}
				}
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		/// <summary>
		/// A Value cell sends all three opening figures, replacing only the edited one; for example
		/// editing OpeningRate to 0.28 where OpeningCA is 1000 and OpeningTB is 800 posts 1000, 800
		/// and 0.28. An Item cell with non-empty text posts its display text. Either way the grid
		/// reloads and other windows are refreshed.
		/// </summary>
		private void dgvOB_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				if (!dgvOB.Redrawing)
				{
					var cell = dgvOB.Rows[e.RowIndex].Cells[e.ColumnIndex];
					var cellTag = (CellTag)cell.Tag;

					var currentRow = dgvOB.Rows[e.RowIndex].Tag as Row;

					DTCInfo? dtcInfo = null;
					if (currentRow.LocalData.ContainsKey("DTInfo"))
					{
						dtcInfo = currentRow.LocalData["DTInfo"] as DTCInfo;
					}

					if (dtcInfo is { IsPopulated: true })
					{
						if (cellTag.CellType == CellType.Value)
						{
							// UPDATE THE VALUE
							var openingCA = dtcInfo.OpeningCA;
							var openingTB = dtcInfo.OpeningTB;
							var openingRate = dtcInfo.OpeningRate;

							// Column names must match these three literals exactly, or the edit is
							// sent with all values unchanged.
							switch (dgvOB.Columns[cell.ColumnIndex].Name)
							{
								case "OpeningCA": openingCA = (decimal)cell.Value!; break;
								case "OpeningTB": openingTB = (decimal)cell.Value!; break;
								case "OpeningRate": openingRate = (decimal)cell.Value!; break;
							}

							Helpers.Utils.ServerPostCall<string>("DTC/UpdateOBItem", new Dictionary<string, object>
							{
								{ "CalcHeaderID", ThisCalculation.ID },
								{ "IsFC", _showFC },

								{ "DTCalculationItemID", cellTag.ItemID!.Value },
								{ "OpeningCA", openingCA },
								{ "OpeningTB", openingTB },
								{ "OpeningRate", openingRate },
								{ "LockInfo", LockInfo }
							});
						}
						else if (cellTag.CellType == CellType.Item && cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
						{
							Helpers.Utils.ServerPostCall<string>("DTC/UpdateOBCalculationItem", new Dictionary<string, object>
							{
								{ "CalcHeaderID", ThisCalculation.ID },
								{ "DTCalculationItemID", cellTag.ItemID!.Value },
								{ "CalculationItemID", currentRow.CalculationItem!.Value },
								{ "DisplayText", cell.Value.ToString()! },
								{ "LockInfo", LockInfo }
							});
						}

						//Redraw grid:
						LoadLists();
						PopulateGrid(true);

						//Refresh fixed assets and DTA windows:
						Program.DoRefresh(Identity);
					}
				}
			}
			catch (Exception exception)
			{
				// After an error the grid is reloaded from the server, replacing the edited value
				// with the stored one.
				Program.HandleError(exception);
				LoadLists();
				PopulateGrid(true);
			}
		}

		/// <summary>
		/// Recomputes the base class's numeric summary for the current cell selection.
		/// </summary>
		private void dgvOB_SelectionChanged(object sender, EventArgs e)
		{
			using var _ = Logger.TraceMethodEntry(sender, e, traceLevel: 2);
			try
			{
				SetNumOp(dgvOB);
			}
			catch (Exception exception)
			{
				Logger.TraceExceptionDetails(exception);
				throw;
			}
		}
		#endregion
		/// <summary>
		/// Returns the options cached by the last LoadLists, so it is null before the first load.
		/// </summary>
		public override GeneralCalcOptions GetCalcOptions()
		{
			using var _ = Logger.TraceMethodEntry();
			try
			{
				return ThisCalcOptions;
			}
			catch (Exception exception)
			{
				Logger.TraceExceptionDetails(exception);
				throw;
			}
		}

		/// <summary>
		/// Identifies this control to the base class as the OB calculation type.
		/// </summary>
		public override CalculationSelection GetCalculationTypeSelection()
		{
			using var _ = Logger.TraceMethodEntry();
			try
			{
				return CalculationSelection.OB;
			}
			catch (Exception exception)
			{
				Logger.TraceExceptionDetails(exception);
				throw;
			}
		}

		/// <summary>
		/// Follows the TBAvailable flag from the last load, the same flag that shows or hides the
		/// Trial Balance menu item.
		/// </summary>
		public override bool HasTrialBalance()
		{
			using var _ = Logger.TraceMethodEntry();
			try
			{
				return ThisCalcOptions.TBAvailable;
			}
			catch (Exception exception)
			{
				Logger.TraceExceptionDetails(exception);
				throw;
			}
		}

		/// <summary>
		/// Releases the designer's component container before the base class disposes the control
		/// and its child controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			using var _ = Logger.TraceMethodEntry(disposing, traceLevel: 2);
			try
			{
				if (disposing && components != null) components.Dispose();
				base.Dispose(disposing);
			}
			catch (Exception exception)
			{
				Logger.TraceExceptionDetails(exception);
				throw;
			}
		}

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			using var _ = Logger.TraceMethodEntry(traceLevel: 2);
			try
			{
				components = new System.ComponentModel.Container();
				var resources = new System.ComponentModel.ComponentResourceManager(typeof(DTCOBControl));
				var dataGridViewCellStyle = new DataGridViewCellStyle();
				tsMain = new ToolStrip();
				btnGo = new ToolStripDropDownButton();
				ctcToolStripMenuItem = new ToolStripMenuItem();
				itlToolStripMenuItem = new ToolStripMenuItem();
				royaltToolStripMenuItem = new ToolStripMenuItem();
				rtcToolStripMenuItem = new ToolStripMenuItem();
				rtlToolStripMenuItem = new ToolStripMenuItem();
				reconToolStripMenuItem = new ToolStripMenuItem();
				glReconToolStripMenuItem = new ToolStripMenuItem();
				disclosureToolStripMenuItem = new ToolStripMenuItem();
				incomeStatementToolStripMenuItem = new ToolStripMenuItem();
				deferredTaxToolStripMenuItem = new ToolStripMenuItem();
				groupToolStripMenuItem = new ToolStripMenuItem();
				groupISToolStripMenuItem = new ToolStripMenuItem();
				groupDTToolStripMenuItem = new ToolStripMenuItem();
				groupCTLToolStripMenuItem = new ToolStripMenuItem();
				journalToolStripMenuItem = new ToolStripMenuItem();
				trialBalanceToolStripMenuItem = new ToolStripMenuItem();
				workbookToolStripMenuItem = new ToolStripMenuItem();
				tssGo = new ToolStripSeparator();
				btnAddNew = new ToolStripButton();
				btnDelete = new ToolStripButton();
				btnUp = new ToolStripButton();
				btnDown = new ToolStripButton();
				btnNM = new Helpers.Components.CheckedToolstripButton();
				tssAccept = new ToolStripSeparator();
				btnAccept = new ToolStripButton();
				tssFC = new ToolStripSeparator();
				btnFC = new Helpers.Components.CheckedToolstripButton();
				dgvOB = new OneClickEditSpanningDataGridView();
				tsMain.SuspendLayout();
				((System.ComponentModel.ISupportInitialize)dgvOB).BeginInit();
				SuspendLayout();
				// 
				// tsMain
				// 
				tsMain.Items.AddRange(new ToolStripItem[]
							{
								btnGo, tssGo, btnAddNew,
								btnDelete, btnUp, btnDown,
								btnNM, tssAccept, btnAccept,
								tssFC, btnFC
							});
				tsMain.Location = new Point(0, 0);
				tsMain.Name = "tsMain";
				tsMain.Size = new Size(1029, 25);
				tsMain.TabIndex = 0;
				tsMain.Text = "Main Menu";
				// 
				// btnGo
				// 
				btnGo.DisplayStyle = ToolStripItemDisplayStyle.Text;
				btnGo.DropDownItems.AddRange(new ToolStripItem[]
								{
									ctcToolStripMenuItem, itlToolStripMenuItem, royaltToolStripMenuItem, reconToolStripMenuItem,
									glReconToolStripMenuItem, disclosureToolStripMenuItem, groupToolStripMenuItem, journalToolStripMenuItem, trialBalanceToolStripMenuItem, workbookToolStripMenuItem
								});
				btnGo.Image = (Image)resources.GetObject("btnGo.Image");
				btnGo.ImageTransparentColor = Color.Magenta;
				btnGo.Name = "btnGo";
				btnGo.Size = new Size(44, 22);
				btnGo.Text = "&Go...";
				btnGo.ToolTipText = "Navigate to related calculations";
				// 
				// ctcToolStripMenuItem
				// 
				ctcToolStripMenuItem.Name = "ctcToolStripMenuItem";
				ctcToolStripMenuItem.Size = new Size(140, 22);
				ctcToolStripMenuItem.Text = "&CTC";
				ctcToolStripMenuItem.Click += ctcToolStripMenuItem_Click;
				// 
				// itlToolStripMenuItem
				// 
				itlToolStripMenuItem.Name = "itlToolStripMenuItem";
				itlToolStripMenuItem.Size = new Size(140, 22);
				itlToolStripMenuItem.Text = "&CTL";
				itlToolStripMenuItem.Click += itlToolStripMenuItem_Click;
				// 
				// royaltToolStripMenuItem
				// 
				royaltToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { rtcToolStripMenuItem, rtlToolStripMenuItem });
				royaltToolStripMenuItem.Name = "royaltToolStripMenuItem";
				royaltToolStripMenuItem.Size = new Size(140, 22);
				royaltToolStripMenuItem.Text = "Royalties";
				// 
				// rtcToolStripMenuItem
				// 
				rtcToolStripMenuItem.Name = "rtcToolStripMenuItem";
				rtcToolStripMenuItem.Size = new Size(94, 22);
				rtcToolStripMenuItem.Text = "RT&C";
				rtcToolStripMenuItem.Click += rtcToolStripMenuItem_Click;
				// 
				// rtlToolStripMenuItem
				// 
				rtlToolStripMenuItem.Name = "rtlToolStripMenuItem";
				rtlToolStripMenuItem.Size = new Size(94, 22);
				rtlToolStripMenuItem.Text = "RT&L";
				rtlToolStripMenuItem.Click += rtlToolStripMenuItem_Click;
				// 
				// reconToolStripMenuItem
				// 
				reconToolStripMenuItem.Name = "reconToolStripMenuItem";
				reconToolStripMenuItem.Size = new Size(140, 22);
				reconToolStripMenuItem.Text = "&Recon";
				reconToolStripMenuItem.Click += reconToolStripMenuItem_Click;
				// 
				// glReconToolStripMenuItem
				// 
				glReconToolStripMenuItem.Name = "glReconToolStripMenuItem";
				glReconToolStripMenuItem.Size = new Size(140, 22);
				glReconToolStripMenuItem.Text = "&GL Recon";
				glReconToolStripMenuItem.Click += glReconToolStripMenuItem_Click;
				// 
				// disclosureToolStripMenuItem
				// 
				disclosureToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
										{
											incomeStatementToolStripMenuItem, deferredTaxToolStripMenuItem
										});
				disclosureToolStripMenuItem.Name = "disclosureToolStripMenuItem";
				disclosureToolStripMenuItem.Size = new Size(140, 22);
				disclosureToolStripMenuItem.Text = "Disc&losure";
				// 
				// incomeStatementToolStripMenuItem
				// 
				incomeStatementToolStripMenuItem.Name = "incomeStatementToolStripMenuItem";
				incomeStatementToolStripMenuItem.Size = new Size(171, 22);
				incomeStatementToolStripMenuItem.Text = "&Income Statement";
				incomeStatementToolStripMenuItem.Click += incomeStatementToolStripMenuItem_Click;
				// 
				// deferredTaxToolStripMenuItem
				// 
				deferredTaxToolStripMenuItem.Name = "deferredTaxToolStripMenuItem";
				deferredTaxToolStripMenuItem.Size = new Size(171, 22);
				deferredTaxToolStripMenuItem.Text = "&Deferred Tax";
				deferredTaxToolStripMenuItem.Click += deferredTaxToolStripMenuItem_Click;
				// 
				// groupToolStripMenuItem
				// 
				groupToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { groupISToolStripMenuItem, groupDTToolStripMenuItem, groupCTLToolStripMenuItem });
				groupToolStripMenuItem.Name = "groupToolStripMenuItem";
				groupToolStripMenuItem.Size = new Size(140, 22);
				groupToolStripMenuItem.Text = "G&roup";
				// 
				// groupISToolStripMenuItem
				// 
				groupISToolStripMenuItem.Name = "groupISToolStripMenuItem";
				groupISToolStripMenuItem.Size = new Size(178, 22);
				groupISToolStripMenuItem.Text = "&Income Statement";
				groupISToolStripMenuItem.Click += groupISToolStripMenuItem_Click;
				// 
				// groupDTToolStripMenuItem
				// 
				groupDTToolStripMenuItem.Name = "groupDTToolStripMenuItem";
				groupDTToolStripMenuItem.Size = new Size(178, 22);
				groupDTToolStripMenuItem.Text = "&Deferred Tax";
				groupDTToolStripMenuItem.Click += groupDTToolStripMenuItem_Click;
				// 
				// groupCTLToolStripMenuItem
				// 
				groupCTLToolStripMenuItem.Name = "groupCTLToolStripMenuItem";
				groupCTLToolStripMenuItem.Size = new Size(178, 22);
				groupCTLToolStripMenuItem.Text = "Income Tax &Liability";
				groupCTLToolStripMenuItem.Click += groupCTLToolStripMenuItem_Click;
				// 
				// journalToolStripMenuItem
				// 
				journalToolStripMenuItem.Name = "journalToolStripMenuItem";
				journalToolStripMenuItem.Size = new Size(140, 22);
				journalToolStripMenuItem.Text = "&Journal";
				journalToolStripMenuItem.Click += journalToolStripMenuItem_Click;
				// 
				// trialBalanceToolStripMenuItem
				// 
				trialBalanceToolStripMenuItem.Name = "trialBalanceToolStripMenuItem";
				trialBalanceToolStripMenuItem.Size = new Size(140, 22);
				trialBalanceToolStripMenuItem.Text = "&Trial Balance";
				trialBalanceToolStripMenuItem.Click += trialBalanceToolStripMenuItem_Click;
				// 
				// workbookToolStripMenuItem
				// 
				workbookToolStripMenuItem.Name = "workbookToolStripMenuItem";
				workbookToolStripMenuItem.Size = new Size(140, 22);
				workbookToolStripMenuItem.Text = "&Workbook";
				workbookToolStripMenuItem.Click += workbookToolStripMenuItem_Click;
				// 
				// tssGo
				// 
				tssGo.Name = "tssGo";
				tssGo.Size = new Size(6, 25);
				// 
				// btnAddNew
				// 
				btnAddNew.DisplayStyle = ToolStripItemDisplayStyle.Image;
				btnAddNew.Image = Resources.add;
				btnAddNew.ImageTransparentColor = Color.Magenta;
				btnAddNew.Name = "btnAddNew";
				btnAddNew.Size = new Size(23, 22);
				btnAddNew.Text = "Add New";
				btnAddNew.Click += btnAdd_Click;
				// 
				// btnDelete
				// 
				btnDelete.DisplayStyle = ToolStripItemDisplayStyle.Image;
				btnDelete.Image = Resources.delete;
				btnDelete.ImageTransparentColor = Color.Magenta;
				btnDelete.Name = "btnDelete";
				btnDelete.Size = new Size(23, 22);
				btnDelete.Text = "Delete";
				btnDelete.Click += btnDelete_Click;
				// 
				// btnUp
				// 
				btnUp.DisplayStyle = ToolStripItemDisplayStyle.Image;
				btnUp.Image = Resources.triangle_up;
				btnUp.ImageTransparentColor = Color.Transparent;
				btnUp.Name = "btnUp";
				btnUp.Size = new Size(23, 22);
				btnUp.Text = "Move up";
				btnUp.Click += btnUp_Click;
				// 
				// btnDown
				// 
				btnDown.DisplayStyle = ToolStripItemDisplayStyle.Image;
				btnDown.Image = Resources.triangle_down;
				btnDown.ImageTransparentColor = Color.Transparent;
				btnDown.Name = "btnDown";
				btnDown.Size = new Size(23, 22);
				btnDown.Text = "Move down";
				btnDown.Click += btnDown_Click;
				// 
				// btnNM
				// 
				btnNM.AutoToolTip = false;
				btnNM.Enabled = false;
				btnNM.Image = (Image)resources.GetObject("btnNM.Image");
				btnNM.ImageTransparentColor = Color.Magenta;
				btnNM.Name = "btnNM";
				btnNM.Size = new Size(50, 22);
				btnNM.Text = "NMi";
				btnNM.ToolTipText = "Non-Monetary Item";
				btnNM.Click += btnNM_Click;
				// 
				// tssAccept
				// 
				tssAccept.Name = "tssAccept";
				tssAccept.Size = new Size(6, 25);
				// 
				// btnAccept
				// 
				btnAccept.Image = Resources.tick;
				btnAccept.ImageTransparentColor = Color.Transparent;
				btnAccept.Name = "btnAccept";
				btnAccept.Size = new Size(64, 22);
				btnAccept.Text = "Accept";
				btnAccept.Click += btnAccept_Click;
				// 
				// tssFC
				// 
				tssFC.Name = "tssFC";
				tssFC.Size = new Size(6, 25);
				// 
				// btnFC
				// 
				btnFC.Image = (Image)resources.GetObject("btnFC.Image");
				btnFC.ImageTransparentColor = Color.Magenta;
				btnFC.Name = "btnFC";
				btnFC.Size = new Size(134, 22);
				btnFC.Text = "Functional Currency";
				btnFC.Click += btnFC_Click;
				// 
				// dgvOB
				// 
				dgvOB.AllowUserToAddRows = false;
				dgvOB.AllowUserToDeleteRows = false;
				dgvOB.ColumnHeadersHeight = 15;
				dgvOB.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
				dataGridViewCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
				dataGridViewCellStyle.BackColor = SystemColors.Window;
				dataGridViewCellStyle.Font = new Font("Tahoma", 8.25F);
				dataGridViewCellStyle.ForeColor = Color.FromArgb(32, 31, 53);
				dataGridViewCellStyle.SelectionBackColor = SystemColors.Highlight;
				dataGridViewCellStyle.SelectionForeColor = SystemColors.HighlightText;
				dataGridViewCellStyle.WrapMode = DataGridViewTriState.True;
				dgvOB.DefaultCellStyle = dataGridViewCellStyle;
				dgvOB.Dock = DockStyle.Fill;
				dgvOB.Location = new Point(0, 25);
				dgvOB.Name = "dgvOB";
				dgvOB.RowHeadersWidth = 21;
				dgvOB.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
				dgvOB.SelectionMode = DataGridViewSelectionMode.CellSelect;
				dgvOB.Size = new Size(1029, 652);
				dgvOB.TabIndex = 1;
				dgvOB.CellValueChanged += dgvOB_CellValueChanged;
				dgvOB.CurrentCellChanged += dgvOB_CurrentCellChanged;
				dgvOB.SelectionChanged += dgvOB_SelectionChanged;
				// 
				// DTCOBControl
				// 
				AutoScaleDimensions = new SizeF(6F, 13F);
				AutoScaleMode = AutoScaleMode.Font;
				Controls.Add(dgvOB);
				Controls.Add(tsMain);
				Name = "DTCOBControl";
				Size = new Size(1029, 677);
				Controls.SetChildIndex(tsMain, 0);
				Controls.SetChildIndex(dgvOB, 0);
				tsMain.ResumeLayout(false);
				tsMain.PerformLayout();
				((System.ComponentModel.ISupportInitialize)dgvOB).EndInit();
				ResumeLayout(false);
				PerformLayout();
			}
			catch (Exception exception)
			{
				Logger.TraceExceptionDetails(exception);
				throw;
			}
		}
		#endregion
	}
}
#pragma warning restore MA0048

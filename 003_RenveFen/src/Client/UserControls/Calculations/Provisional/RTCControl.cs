/*
 * Shows one provisional header's grid for one company and lets the user edit its values, switch
 * line modes and link grid cells to workbook cells. On load, CalculationID and LockInfo are set,
 * then DoRefresh runs LoadLists and PopulateGrid. LoadLists posts a request to ProvRTC/GetRTCXML,
 * and the base parse calls ProcessUpdateLocalData and ProcessColumnLocalData to fill LocalData,
 * from which the options, tax period and tax year are read. Each edit posts to the server,
 * reloads, and broadcasts a refresh. RefreshForm reacts to other windows' broadcasts that carry
 * the same ProvHeaderID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.UserControls.Base;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;
using static RenveFen.Client.Helpers.Utils;

namespace RenveFen.Client.UserControls.Calculations.Provisional
{
    public class RTCControl : MappableControl
    {
		/// <summary>
		/// Backing value for CurrentCompanyID. It must be set before the control loads, because
		/// OnLoad copies it into LockInfo.ItemID and the navigation handlers pass it on.
		/// </summary>
		int _currentCompanyID;
		public int CurrentCompanyID { get { return _currentCompanyID; } set { _currentCompanyID = value; } }

		/// <summary>
		/// Must be set before load. OnLoad copies it into CalculationID, and every server call and
		/// broadcast identifies this grid by it.
		/// </summary>
		int _currentProvHeaderID;
		public int CurrentProvHeaderID { get { return _currentProvHeaderID; } set { _currentProvHeaderID = value; } }

		/// <summary>
		/// These three are null until LoadLists has run once. They are replaced on every reload
		/// from the objects that ProcessUpdateLocalData stored.
		/// </summary>
		GeneralCalcOptions ThisCalcOptions;
		ProvTaxPeriod ThisProvTaxPeriod;
		ProvTaxYear ThisProvTaxYear;
		/// <summary>
		/// Flag set sent as DisplayType on every load. It starts as All and is rebuilt from the
		/// Show menu checks whenever one of them is toggled.
		/// </summary>
		PCTCDisplay _pctcDisplay = PCTCDisplay.All;
		/// <summary>
		/// Copied from the options in Workflow. While false, the context menu offers only the audit
		/// log.
		/// </summary>
		bool Editable = false;

		protected override CalculationSelection CurrentCalculationType => CalculationSelection.ProvRTC;


		// *************************************
		// Constructor and Methods
		// *************************************
		#region ** Constructor/Form/Controls **
		public RTCControl()
        {
            // Must run before BindToDataGridView, because dgvRTC is created by the designer code.
            InitializeComponent();

			// Specifi to calculation
			CalculationType = "PH";
			BindToDataGridView(dgvRTC);
        }

		/// <summary>
		/// Created once in CreateMappingMenu. ContextMenuStrip_Opening shows, hides, enables or
		/// disables them each time the menu opens.
		/// </summary>
		ToolStripMenuItem _Calculate;
		ToolStripMenuItem _Manual;
		ToolStripSeparator _LineTypeSep;
		ToolStripMenuItem _MapItem;
		ToolStripMenuItem _UnmapItem;
		ToolStripMenuItem _SwapSign;
		ToolStripMenuItem _SetPercentage;
		ToolStripMenuItem _viewAuditLog;
		/// <summary>
		/// Needs dgvRTC.ContextMenuStrip to exist already. The items are added to whatever menu the
		/// grid already carries.
		/// </summary>
		void CreateMappingMenu()
		{
			_Calculate = new ToolStripMenuItem("Calculate");
			_Calculate.Click += Calculate_Click;
			_Manual = new ToolStripMenuItem("User-Defined");
			_Manual.Click += Manual_Click;
			_MapItem = new ToolStripMenuItem("Map Workbook Cell...");
			_MapItem.Click += MapItem_Click;
			_UnmapItem = new ToolStripMenuItem("Un-map Workbook Cell...");
			_UnmapItem.Click += UnmapItem_Click;
			_SwapSign = new ToolStripMenuItem("Swap Sign");
			_SwapSign.Click += SwapSign_Click;
			_SetPercentage = new ToolStripMenuItem("Set Mapping Percentage...");
			_SetPercentage.Click += SetPercentage_Click;

			// Audit
			_viewAuditLog = new ToolStripMenuItem("View item audit log...");
			_viewAuditLog.Click += _viewAuditLog_Click;

			// Each Insert at index 0 pushes earlier items down, so the menu ends up ordered from
			// the top as Calculate, User-Defined, Map, Un-map, Swap Sign, Set Percentage, then the
			// grid's existing items.
			dgvRTC.ContextMenuStrip.Items.Insert(0, _SetPercentage);
			dgvRTC.ContextMenuStrip.Items.Insert(0, _SwapSign);
			dgvRTC.ContextMenuStrip.Items.Insert(0, _UnmapItem);
			dgvRTC.ContextMenuStrip.Items.Insert(0, _MapItem);
			_LineTypeSep = new ToolStripSeparator();
			dgvRTC.ContextMenuStrip.Items.Insert(0, _Manual);
			dgvRTC.ContextMenuStrip.Items.Insert(0, _Calculate);
			// Add appends to the bottom, so the audit entry comes after all pre-existing items.
			dgvRTC.ContextMenuStrip.Items.Add(_viewAuditLog);

			dgvRTC.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
		}

		/// <summary>
		/// Filters the audit search to entity "RTCItem" with the current cell's item id. The
		/// Opening handler only enables this item when the current cell has a tag.
		/// </summary>
		private void _viewAuditLog_Click(object sender, EventArgs e)
		{
			new AuditViewer(new Data.DTO.AuditLogSearchParameters(
				null,
				null,
				new List<string> { "RTCItem" },
				null,
				new Dictionary<string, object>
				{
					{ "RTCItemId", (dgvRTC.CurrentCell.Tag as Data.CellTag).ItemID }
				})).ShowDialog(this);
		}

		/// <summary>
		/// Reads ThisCalcOptions, so it has a value only after the first LoadLists.
		/// </summary>
		public override string Title => ThisCalcOptions.Title;

		/// <summary>
		/// The order matters: the IDs and lock are set before DoRefresh because LoadLists sends
		/// LockInfo, and the menu is built before RegisterGrid, as noted below.
		/// </summary>
		protected override void OnLoad(EventArgs e)
        {
			try
			{
				base.OnLoad(e);

				// DoRefresh, RegisterGrid and the UPDATE-MAPPINGS broadcasts all rely on
				// CalculationID holding the header id.
				CalculationID = CurrentProvHeaderID;
				LockInfo.CalculationType = "Company";
				LockInfo.ItemID = CurrentCompanyID;
				LockInfo.Screen = "PRTC";

				// Load all required data for display
				DoRefresh();

				// After load, we can draw context type ...
				CreateMappingMenu();

				// ... and with menu items created, we can register this grid for comment display and adding
				CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvRTC, "ProvRTC", "Template", Grid, this);

				// Set the identity information
				string groupID = string.Empty;
				// Joins the group ids into one comma list. For example, groups 4 and 9 give "4,9".
				var groups = ThisCompanyGroups.Select(g => g.ID.ToString()).ToList();
				// Aggregate with no seed throws on an empty sequence, so with no groups the value
				// stays an empty string.
				if (groups.Count > 0)
				{
					groupID = groups.Aggregate((a, b) => a + "," + b);
				}

				// Describes this window with its group list, header id and the window name
				// "ProvRTC".
				_identity = new Dictionary<string, string>()
				{
					{ "GroupID", groupID },
					{ "ProvHeaderID", CurrentProvHeaderID.ToString() },
					{ "Window", "ProvRTC" }
				};
			}
			catch (Exception ex)
			{
				// Load failures are reported here rather than rethrown, so the control is still
				// created even if it is partly empty.
				Program.HandleError(ex);
			}
        }
        #endregion

        #region ** Data Knowledge **
		/// <summary>
		/// LoadLists must come first, because PopulateGrid draws from the LocalData and options
		/// that it parses.
		/// </summary>
		public override void DoRefresh()
		{
			// Load all the data needed to draw this calculation
			LoadLists();

			PopulateGrid();

			base.DoRefresh();
		}
        #endregion

        #region ** Attempting to bring this form to the foreground **
        /// <summary>
        /// The base rule is tried first. Otherwise the window matches only when both the window
        /// type and the header id agree; for example, RequestedWindowType "ProvRTC" with
        /// ProvHeaderID "42" matches header 42.
        /// </summary>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            if (base.CanBringToFront(matchList)) { return true; }
            // Without a match list only the base rule can match.
            if (matchList == null) { return false; }

            try
            {
                if (matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "ProvRTC" &&
                    matchList.ContainsKey("ProvHeaderID") && matchList["ProvHeaderID"] == CurrentProvHeaderID.ToString()) 
				{ 
					return true; 
				}
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }

            return false;
        }
        #endregion

        #region ** Response **
		/// <summary>
		/// Collects refresh and navigate flags from the broadcast's keys, then reloads before
		/// navigating, so the cell search runs over the freshly drawn grid.
		/// </summary>
		protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
		{
			base.RefreshForm(sender, e);

			if (e.Objects != null)
			{
				try
				{
					bool refresh = false;
					bool navigate = false;

					// Detect Mapping updates
					if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES") && IsMatch(e.Objects))
					{
						refresh = true;
					}

					// Detect a line mode update
					if (e.Objects.ContainsKey("UPDATE-LINE-MODE") &&
						e.Objects.ContainsKey("ProvHeaderID") &&
						e.Objects["ProvHeaderID"] == CurrentProvHeaderID.ToString())
					{
						refresh = true;
					}

					// Detect provisional lock/unlock
					if ((e.Objects.ContainsKey("PROVISIONAL-STATE-CHANGED") &&
						e.Objects.ContainsKey("ProvHeaderID") &&
						e.Objects["ProvHeaderID"] == CurrentProvHeaderID.ToString()))
					{
						refresh = true;
					}

					// A navigate request also needs ItemID and Qualifier keys, which are read
					// below.
					if (e.Objects.ContainsKey("PRTC-NAVIGATE") && e.Objects.ContainsKey("ProvHeaderID") && e.Objects["ProvHeaderID"] == CurrentProvHeaderID.ToString())
					{
						navigate = true;
					}

					string win = string.Empty;
					// When a Window key is present, any sender other than ProvSummary or ProvCTC
					// makes the method return at once. That drops every flag set above, navigate
					// included.
					if (e.Objects.ContainsKey("Window"))
					{
						win = e.Objects["Window"];
						if (win != "ProvSummary" && win != "ProvCTC")
						{
							return;
						}

						// This indexer assumes a ProvHeaderID key is present whenever Window is. A
						// missing key throws, and the catch below reports it.
						if (e.Objects["ProvHeaderID"] == CurrentProvHeaderID.ToString())
						{
							refresh = true;
						}
					}

					if (refresh)
					{
						DoRefresh();
					}

					if (navigate)
					{
						// Qualifier is compared with a CellType name inside SelectCell.
						long itemID = Convert.ToInt64(e.Objects["ItemID"]);
						string qualifier = e.Objects["Qualifier"];

						SelectCell(itemID, qualifier);
					}
				}
				catch (Exception ex)
				{
					Program.HandleError(ex);
				}
			}
		}
		#endregion

		#region ** Process Data **
		/// <summary>
		/// Called by the base parse of the server XML. The key names here must match the casts in
		/// LoadLists, and "CompanyIncomeCategories" is parsed from the "cicl" element list.
		/// </summary>
		protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
		{
			Dictionary<string, object> localData = base.ProcessUpdateLocalData(data);

			if (data != null)
			{
				localData["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<GeneralCalcOptions>(data, null);

				localData["CompanyIncomeCategories"] = XmlHelpers.ParseAndCreateListFromXML<CompanyIncomeCategory>(data, "cicl");

				localData["ProvHeader"] = XmlHelpers.ParseAndCreateFromXML<ProvHeader>(data, null);

				localData["ProvTaxPeriod"] = XmlHelpers.ParseAndCreateFromXML<ProvTaxPeriod>(data, null);

				localData["ProvTaxYear"] = XmlHelpers.ParseAndCreateFromXML<ProvTaxYear>(data, null);
			}

			return localData;
		}

		/// <summary>
		/// Stores each column's estimation type under "ProvEstimationType". The context menu, the
		/// line-mode handlers and the value-change handler read it back by that key.
		/// </summary>
		protected override Dictionary<string, object> ProcessColumnLocalData(int colIndex, XPathNavigator data)
		{
			Dictionary<string, object> localColData = base.ProcessColumnLocalData(colIndex, data);

			if (data != null)
			{
				localColData["ProvEstimationType"] = XmlHelpers.ParseAndCreateFromXML<ProvEstimationType>(data, null);
			}

			return localColData;
		}
        #endregion

        #region ** Export / Print **
        protected override object GetPrintExportOptions()
        {
            // An empty options dictionary, so no extra print or export options are offered.
            return new Dictionary<CalculationSelection, string>();
        }

        protected override CalculationSelection GetSelectPrintCalculations()
        {
            ProvCalculationSelector NewCalcSelector = new ProvCalculationSelector() { AllowRTC = true };
            // Returns 0, meaning nothing selected, when the dialog is cancelled.
            if (NewCalcSelector.ShowDialog(this) != DialogResult.OK) { return 0; }

            return NewCalcSelector.SelectedCalculations;
        }

        protected override CalculationSelection GetSelectExportCalculations()
        {
            // Export differs from print only in also allowing the workbook to be chosen.
            ProvCalculationSelector NewCalcSelector = new ProvCalculationSelector() { AllowRTC = true, AllowWorkbook = true };
            if (NewCalcSelector.ShowDialog(this) != DialogResult.OK) { return 0; }

            return NewCalcSelector.SelectedCalculations;
        }

        protected override string GetIndividualExportFileName()
        {
            // Underscores in the calculation type become spaces. For example, company "Co", type
            // "PROV_RTC", year "Y1" and period "Q1" give "Co - PROV RTC - Y1 - Q1.xlsx".
            return ThisCompany.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " + ThisProvTaxYear.Description + " - " + ThisProvTaxPeriod.Description + ".xlsx";
        }

        protected override string GetWorkbookExportFileName()
        {
            return ThisCompany.Name + " - Workbook - " + ThisProvTaxYear.Description + " - " + ThisProvTaxPeriod.Description + ".xlsx";
        }

        protected override string GetCombinedExportFileName()
        {
            return ThisCompany.Name + " - Prov - " + ThisProvTaxYear.Description + " - " + ThisProvTaxPeriod.Description + ".xlsx";
        }
        #endregion

        #region ** Private Methods **
        private void LoadLists()
        {
            try
            {
                // Sends the current display filter and the lock. ParseReceivedXML fills LocalData,
                // the worksheet cells, the mappings and the lock that the rest of this class
                // reads.
                ParseReceivedXML(ServerPostCall<string>("ProvRTC/GetRTCXML", new Dictionary<string, object>()
                {
					{"ProvHeaderID", CurrentProvHeaderID },
					{"DisplayType", _pctcDisplay },
					{"LockInfo", LockInfo },
					{"Roles", Program.Roles }
                }));
                // Copies the lock id returned by the server into LockInfo, so later edits and
                // navigation carry the current lock.
                LockInfo.LockID = ThisLock.ID;

				// Localize main data objects
				ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
				ThisProvTaxPeriod = (ProvTaxPeriod)LocalData["ProvTaxPeriod"];
				ThisProvTaxYear = (ProvTaxYear)LocalData["ProvTaxYear"];

				// Setup workflow from options
				Workflow();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Applies the loaded options to the toolbar. Suspending layout avoids a relayout for each
        /// change, and the finally block resumes layout even if an option read throws.
        /// </summary>
        private void Workflow()
        {
            try
            {
                tsMain.SuspendLayout();

				// Top-level
				trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;

				// State
				txtState.Text = ThisCalcOptions.State;
				// Refreshed on every load, so a lock or unlock broadcast that triggers DoRefresh
				// can switch editing on or off.
				Editable = ThisCalcOptions.Editable;

            }
            finally
            {
                tsMain.ResumeLayout();
            }
        }
        #endregion

        #region ** Grid **
        /// <summary>
        /// The comment UI is rebound after each draw so that comment markers attach to the newly
        /// created cells.
        /// </summary>
        private void PopulateGrid()
        {
            try
            {
                DrawGrid(dgvRTC, true, false);

				// Update the comment UI
				CommentsController.RebindUIsForPeriod(CalculationID);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

		/// <summary>
		/// Selects the first cell, scanning rows top to bottom and columns left to right, whose
		/// CellType name equals qualifier and whose ItemID equals itemID, then makes it current and
		/// scrolls to it.
		/// </summary>
		void SelectCell(long itemID, string qualifier)
		{
			// We must make sure the grid does not reposition after we perform the selection operation
			if (dgvRTC.Redrawing) { return; }
			// Redraw mode stays on during the search. The return inside the loop still reaches the
			// finally block, so EndRedraw always runs after BeginRedraw.
			dgvRTC.BeginRedraw();
			try
			{
				// With a null or empty qualifier, only cells whose CellType name is "Input" can
				// match.
				if (string.IsNullOrEmpty(qualifier))
				{
					qualifier = "Input";		// Default for fixed name inserts
				}

				// Clears the old selection first. If no cell matches, the grid is left with
				// nothing selected.
				foreach (DataGridViewCell cell in dgvRTC.SelectedCells)
				{
					cell.Selected = false;
				}
				for (int r = 0; r < dgvRTC.Rows.Count; r++)
				{
					for (int c = 0; c < dgvRTC.Columns.Count; c++)
					{
						DataGridViewCell cell = dgvRTC.Rows[r].Cells[c];
						if (cell?.Tag != null)
						{
							CellTag tag = cell.Tag as CellTag;
							CellType type = tag.CellType;

							if (type.ToString() == qualifier && tag.ItemID == itemID)
							{
								cell.Selected = true;
								dgvRTC.CurrentCell = cell;
								dgvRTC.FirstDisplayedCell = cell;
								return;
							}
						}
					}
				}
			}
			finally
			{
				dgvRTC.EndRedraw();
			}
		}
		#endregion

		#region ** Navigation **
		/// <summary>
		/// The navigation handlers open related windows for the same company and header. Trial
		/// balance and workbook also pass the current lock id.
		/// </summary>
		private void summaryToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				Program.MainTCForm.ShowProvHeader(CurrentCompanyID, CurrentProvHeaderID);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		private void ctcToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				Program.MainTCForm.ShowProvCTC(CurrentCompanyID, CurrentProvHeaderID);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				Program.MainTCForm.ShowProvTrialBalance(CurrentCompanyID, CurrentProvHeaderID, ThisLock.ID);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				Program.MainTCForm.ShowProvWorkbook(CurrentCompanyID, CurrentProvHeaderID, ThisLock.ID);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}
		#endregion

		#region ** Print and Export Methods **
		/// <summary>
		/// The print and export handlers delegate to the base, which uses the Get* overrides above
		/// for dialogs and file names.
		/// </summary>
		private void btnPrint_ButtonClick(object sender, EventArgs e)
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

		private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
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

		private void btnExport_ButtonClick(object sender, EventArgs e)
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

		private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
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
		#endregion

		#region ** Mappings **
		private void btnShowMappings_Click(object sender, EventArgs e)
		{
			try
			{
				// The mapping filter is a plain prefix test, so item types beginning "PRTCGV" also
				// pass.
				MappingLister mappingLister = new MappingLister()
				{
					CurrentCompanyID = CurrentCompanyID,
					CurrentCalulationType = "PH",
					CurrentCalculationID = CurrentProvHeaderID,
					ThisWorksheetCells = ThisWorksheetCells,
					DGV = dgvRTC,
					CurrentMappings = ThisWorksheetMappings.Where(m => m.ItemType.StartsWith("PRTC", StringComparison.InvariantCulture)).ToList()
				};
				if (mappingLister.ShowDialog(this) != DialogResult.OK) { return; }

				// The second part of the decoded item type is used as the cell-type qualifier for
				// SelectCell.
				Tuple<string, string> decodedTag = SelectHelper.DecodeTag(mappingLister.SelectedMapping.ItemType);
				SelectCell(mappingLister.SelectedMapping.ItemID, decodedTag.Item2);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}
		#endregion


		// *************************************
		// Events
		// *************************************
		#region ** Display Types **
		PCTCDisplay _GetTypesToDisplay()
		{
			try
			{
				// Starts from no flags and ORs in each checked view. For example, Actual Adjusted
				// plus Budget/Forecast gives ActualAdjusted | BudgetPlusForecast, and all
				// unchecked gives 0.
				PCTCDisplay show = (PCTCDisplay)(0);
				if (actualAdjustedToolStripMenuItem.Checked) { show |= PCTCDisplay.ActualAdjusted; }
				if (actualPlusBudgetToolStripMenuItem.Checked) { show |= PCTCDisplay.ActualPlusBudget; }
				if (budgetForecastToolStripMenuItem.Checked) { show |= PCTCDisplay.BudgetPlusForecast; }

				return show;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		private void actualAdjustedToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				// The check state is flipped by hand here, then the filter is rebuilt and the grid
				// reloaded so the server returns the chosen views.
				actualAdjustedToolStripMenuItem.Checked = !actualAdjustedToolStripMenuItem.Checked;

				_pctcDisplay = _GetTypesToDisplay();

				DoRefresh();
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		private void actualPlusBudgetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				actualPlusBudgetToolStripMenuItem.Checked = !actualPlusBudgetToolStripMenuItem.Checked;

				_pctcDisplay = _GetTypesToDisplay();

				DoRefresh();
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		private void budgetOtherToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				budgetForecastToolStripMenuItem.Checked = !budgetForecastToolStripMenuItem.Checked;

				_pctcDisplay = _GetTypesToDisplay();

				DoRefresh();
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}
		#endregion

		#region ** Navigation **
		/// <summary>
		/// Lists the nine cell types that accept context actions, mapping and double-click
		/// navigation. Every other type is rejected by the handlers below.
		/// </summary>
		bool _validTag(CellType tag)
		{
			switch (tag)
			{
				case CellType.ProvRTCTargetCurrent:
				case CellType.ProvRTCTargetPrior:
				case CellType.ProvRTCTargetDelta:
				case CellType.ProvRTCBenchmarkCurrent:
				case CellType.ProvRTCBenchmarkPrior:
				case CellType.ProvRTCBenchmarkDelta:
				case CellType.ProvRTCDelta:
				case CellType.ProvRTCROAE:
				case CellType.ProvRTCCurrent: return true;
				default: return false;
			}
		}
		private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			// Every item is reset on each opening, so nothing carries over from the previously
			// selected cell.
			_Calculate.Visible = false;
			_Manual.Visible = false;
			_LineTypeSep.Visible = false;
			_MapItem.Enabled = false;
			_UnmapItem.Enabled = false;
			_SwapSign.Visible = false;
			_SetPercentage.Visible = false;

			// Audit is always available, if anything is selected
			_viewAuditLog.Enabled = dgvRTC.CurrentCell?.Tag != null;

			if (Editable)
			{
				// Cannot do anything if cell is not appropriate
				var cell = dgvRTC.CurrentCell;
				CellTag tag = (CellTag)cell?.Tag;
				if (tag == null || !_validTag(tag.CellType)) { return; }

				// Or the value type does not have a mapping
				Dictionary<string, object> localColData = Grid.Columns[cell.ColumnIndex].LocalData;
				ProvEstimationType est = null;
				if (localColData.ContainsKey("ProvEstimationType"))
				{
					est = localColData["ProvEstimationType"] as ProvEstimationType;
				}

				// Delta and ROAE cells get only the line-mode choices. Calculate is hidden when
				// the column's estimation type does not use projection, and the early return keeps
				// the mapping items disabled.
				if (tag.CellType == CellType.ProvRTCDelta || tag.CellType == CellType.ProvRTCROAE)
				{
					_Calculate.Visible = true;
					_Manual.Visible = true;
					_LineTypeSep.Visible = true;

					// Is it completely flat?
					if (!est.UseProjection)
					{
						_Calculate.Visible = false;
					}

					return;
				}

				// We can only provide a mapping menu for non-general item category types, no matter the value type!
				WorksheetMapping mapping = null;
				// The same lookup appears in every mapping handler. Current cells use tag "PRTC"
				// with an empty category, the other valid types use "PRTCGV" with the CellType
				// name as category, and a null item id becomes 0.
				if (tag.CellType == CellType.ProvRTCCurrent)
				{
					long itemID = tag.ItemID ?? 0;
					mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PRTC", string.Empty, itemID);
				}
				else
				{
					long itemID = tag.ItemID ?? 0;
					string category = tag.CellType.ToString();
					mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PRTCGV", category, itemID);
				}

				// If an existing mapping is available, they should not be making a new, just un-mapping or editing
				_UnmapItem.Enabled = (mapping != null && mapping.IsPopulated);
				_MapItem.Enabled = !_UnmapItem.Enabled;

				_SwapSign.Visible = _UnmapItem.Enabled;
				_SetPercentage.Visible = _UnmapItem.Enabled;

				// Refinements
				if (cell.ReadOnly) { _MapItem.Enabled = false; }
			}
		}

		/// <summary>
		/// Posts line mode "C" for the item, using the column's estimation type and the row's
		/// calculation group and item. This grid then reloads through its own RefreshForm when the
		/// UPDATE-LINE-MODE broadcast arrives, not directly.
		/// </summary>
		private void Calculate_Click(object sender, EventArgs e)
		{
			try
			{
				var cell = dgvRTC.CurrentCell;
				CellTag tag = (CellTag)cell.Tag;
				if (tag == null || (tag.CellType != CellType.ProvRTCDelta && tag.CellType != CellType.ProvRTCROAE)) { return; }

				long itemID = tag.ItemID ?? 0;
				var row = dgvRTC.Rows[cell.RowIndex].Tag as RenveFen.Data.Grid.Row;
				// The row's calculation group must be set, because Value throws on a null
				// nullable.
				int groupSelection = row.CalculationGroup.Value;
				long? calculationUnitGrid = row.CalculationItem;

				Dictionary<string, object> localColData = Grid.Columns[cell.ColumnIndex].LocalData;
				ProvEstimationType est = null;
				if (localColData.ContainsKey("ProvEstimationType"))
				{
					est = localColData["ProvEstimationType"] as ProvEstimationType;
				}

				RenveFen.Data.ProvRTCLineMode lineMode = new Data.ProvRTCLineMode
				{
					ID = itemID,
					EstimationTypeID = est.ID,
					CalculationGroupID = groupSelection,
					CalculationItemID = calculationUnitGrid,
					LineMode = "C"
				};
				ServerPostCall<string>("ProvRTC/UpdateLineMode", new Dictionary<string, object>()
				{
					{ "ProvHeaderID", CurrentProvHeaderID },
					{ "LineMode", lineMode },
					{ "LockInfo", LockInfo },
				});

				Program.DoRefresh(new RefreshData("ProvRTCEditor-Calculate")
				{
					"UPDATE-LINE-MODE",
					{ "ProvHeaderID", CurrentProvHeaderID.ToString() }
				});
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		/// <summary>
		/// Identical to Calculate_Click except that it sends line mode "M" and uses a different
		/// broadcast source name.
		/// </summary>
		private void Manual_Click(object sender, EventArgs e)
		{
			try
			{
				var cell = dgvRTC.CurrentCell;
				CellTag tag = (CellTag)cell.Tag;
				if (tag == null || (tag.CellType != CellType.ProvRTCDelta && tag.CellType != CellType.ProvRTCROAE)) { return; }

				long itemID = tag.ItemID ?? 0;
				var row = dgvRTC.Rows[cell.RowIndex].Tag as RenveFen.Data.Grid.Row;
				int groupSelection = row.CalculationGroup.Value;
				long? calculationUnitGrid = row.CalculationItem;

				Dictionary<string, object> localColData = Grid.Columns[cell.ColumnIndex].LocalData;
				ProvEstimationType est = null;
				if (localColData.ContainsKey("ProvEstimationType"))
				{
					est = localColData["ProvEstimationType"] as ProvEstimationType;
				}

				RenveFen.Data.ProvRTCLineMode lineMode = new Data.ProvRTCLineMode
				{
					ID = itemID,
					EstimationTypeID = est.ID,
					CalculationGroupID = groupSelection,
					CalculationItemID = calculationUnitGrid,
					LineMode = "M"
				};
				ServerPostCall<string>("ProvRTC/UpdateLineMode", new Dictionary<string, object>()
				{
					{ "ProvHeaderID", CurrentProvHeaderID },
					{ "LineMode", lineMode },
					{ "LockInfo", LockInfo },
				});

				Program.DoRefresh(new RefreshData("ProvRTCEditor-Manual")
				{
					"UPDATE-LINE-MODE",
					{ "ProvHeaderID", CurrentProvHeaderID.ToString() }
				});
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		/// <summary>
		/// The item type tag is built with the same "PRTC" or "PRTCGV" split as the lookups. The
		/// chosen workbook cell's ID is sent as Row.
		/// </summary>
		private void MapItem_Click(object sender, EventArgs e)
		{
			try
			{
				// Cannot do anything if cell is not appropriate
				var cell = (CellTag)dgvRTC.CurrentCell.Tag;
				if (cell == null || !_validTag(cell.CellType)) { return; }

				// Display mapping list...
				long itemID = cell.ItemID ?? 0;
				string itemType = string.Empty;
				if (cell.CellType == CellType.ProvRTCCurrent)
				{
					itemID = cell.ItemID ?? 0;
					itemType = SelectHelper.CreateTag("PRTC", string.Empty);
				}
				else
				{
					itemType = SelectHelper.CreateTag("PRTCGV", cell.CellType.ToString());
				}

				MappingSelector mappingSelector = new MappingSelector()
				{
					CurrentCompanyID = CurrentCompanyID,
					CurrentCalculationType = "PH",
					CurrentCalculationID = CurrentProvHeaderID,
					CurrentMappings = ThisWorksheetMappings,
					WorkbookCalcID = ThisCalculation.ID
				};
				if (mappingSelector.ShowDialog(this) != DialogResult.OK) { return; }

				ServerPostCall<string>("ProvRTC/AddMapping", new Dictionary<string, object>()
				{
					{ "ProvHeaderID", CurrentProvHeaderID },
					{ "ItemType", itemType },
					{ "ItemID", itemID },
					{ "Row", mappingSelector.SelectedCell.ID },
					{ "LockInfo", LockInfo }
				});

				// Other windows learn of the new mapping through the broadcast. This grid then
				// reloads itself directly and announces its own identity.
				Program.DoRefresh(new RefreshData("ProvRTCEditor-MapItem")
				{
					"UPDATE-MAPPINGS",
					{ "CalculationType", CalculationType },
					{ "CalculationID", CalculationID.ToString() }
				});

				LoadLists();
				PopulateGrid();
				Program.DoRefresh(Identity);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		/// <summary>
		/// Deletes the existing mapping by its id and does nothing when the cell has no populated
		/// mapping.
		/// </summary>
		private void UnmapItem_Click(object sender, EventArgs e)
		{
			try
			{
				// Cannot do anything if cell is not appropriate
				var cell = (CellTag)dgvRTC.CurrentCell.Tag;
				if (cell == null || !_validTag(cell.CellType)) { return; }

				// This is a simple delete, get it, and remove it, nothing else !
				WorksheetMapping mapping = null;
				if (cell.CellType == CellType.ProvRTCCurrent)
				{
					long itemID = cell.ItemID ?? 0;
					mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PRTC", string.Empty, itemID);
				}
				else
				{
					long itemID = cell.ItemID ?? 0;
					string category = cell.CellType.ToString();
					mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PRTCGV", category, itemID);
				}
				if (mapping == null || !mapping.IsPopulated) { return; }

				ServerPostCall<string>("Workbook/DeleteMapping", new Dictionary<string, object>
				{
					{ "MappingID", mapping.ID },
					{ "LockInfo", LockInfo }
				});

				Program.DoRefresh(new RefreshData("ProvRTCEditor-UnmapItem")
				{
					"UPDATE-MAPPINGS",
					{ "CalculationType", CalculationType },
					{ "CalculationID", CalculationID.ToString() }
				});

				LoadLists();
				PopulateGrid();
				Program.DoRefresh(Identity);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		/// <summary>
		/// The sign flip is done on the server, with no dialog. Unlike map and unmap, there is no
		/// UPDATE-MAPPINGS broadcast, only the identity refresh.
		/// </summary>
		private void SwapSign_Click(object sender, EventArgs e)
		{
			try
			{
				// Cannot do anything if cell is not appropriate
				var cell = (CellTag)dgvRTC.CurrentCell.Tag;
				if (cell == null || !_validTag(cell.CellType)) { return; }

				WorksheetMapping mapping = null;
				if (cell.CellType == CellType.ProvRTCCurrent)
				{
					long itemID = cell.ItemID ?? 0;
					mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PRTC", string.Empty, itemID);
				}
				else
				{
					long itemID = cell.ItemID ?? 0;
					string category = cell.CellType.ToString();
					mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PRTCGV", category, itemID);
				}
				if (mapping == null || !mapping.IsPopulated) { return; }

				ServerPostCall<string>("Workbook/SwapMappingSign", new Dictionary<string, object>
				{
					{ "MappingID", mapping.ID },
					{ "LockInfo", LockInfo }
				});

				LoadLists();
				PopulateGrid();
				Program.DoRefresh(Identity);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		private void SetPercentage_Click(object sender, EventArgs e)
		{
			try
			{
				// Cannot do anything if cell is not appropriate
				var cell = (CellTag)dgvRTC.CurrentCell.Tag;
				if (cell == null || !_validTag(cell.CellType)) { return; }

				WorksheetMapping mapping = null;
				if (cell.CellType == CellType.ProvRTCCurrent)
				{
					long itemID = cell.ItemID ?? 0;
					mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PRTC", string.Empty, itemID);
				}
				else
				{
					long itemID = cell.ItemID ?? 0;
					string category = cell.CellType.ToString();
					mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PRTCGV", category, itemID);
				}
				if (mapping == null || !mapping.IsPopulated) { return; }

				// The dialog opens with the mapping's current percentage. Cancelling leaves the
				// mapping unchanged.
				MappingPercentage mPercentage = new MappingPercentage()
				{
					Percentage = mapping.Percentage
				};
				if (mPercentage.ShowDialog(this) != DialogResult.OK) { return; }
				ServerPostCall<string>("Workbook/UpdateMappingPercentage", new Dictionary<string, object>
				{
					{ "MappingID", mapping.ID },
					{ "Percentage", mPercentage.Percentage },
					{ "LockInfo", LockInfo }
				});

				LoadLists();
				PopulateGrid();
				Program.DoRefresh(Identity);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}
		#endregion

		#region ** Controls/Editing **
		/// <summary>
		/// Acts on the current cell rather than the event's row and column. It finds the workbook
		/// cell whose ID equals the mapping's WorksheetRow and opens the workbook at its sheet
		/// location.
		/// </summary>
		private void dgvRTC_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			try
			{
				// Cannot do anything if cell is not appropriate
				CellTag cell = (CellTag)dgvRTC.CurrentCell.Tag;
				if (cell == null || !_validTag(cell.CellType)) { return; }

				WorksheetMapping mapping = null;
				if (cell.CellType == CellType.ProvRTCCurrent)
				{
					long itemID = cell.ItemID ?? 0;
					mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PRTC", string.Empty, itemID);
				}
				else
				{
					long itemID = cell.ItemID ?? 0;
					string category = cell.CellType.ToString();
					mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PRTCGV", category, itemID);
				}
				if (mapping == null || !mapping.IsPopulated) { return; }

				// i.e. Get the correct calculation...
				WorksheetCell workbookCell = ThisWorksheetCells.Find(c => c.ID == mapping.WorksheetRow);
				if (workbookCell == null || !workbookCell.IsPopulated) { return; }

				Program.MainTCForm.ShowProvWorkbook(CurrentCompanyID, CurrentProvHeaderID, ThisLock.ID, workbookCell.SheetLocation);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

        /// <summary>
        /// Changes made while the grid is redrawing are ignored, so values filled in by DrawGrid
        /// are not posted back.
        /// </summary>
        private void dgvRTC_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			try
			{
				if (dgvRTC.Redrawing) { return; }

				var cell = dgvRTC.Rows[e.RowIndex].Cells[e.ColumnIndex];
				CellTag tag = (CellTag)cell.Tag;
				Dictionary<string, object> localColData = Grid.Columns[e.ColumnIndex].LocalData;
				ProvEstimationType est = null;
				if (localColData.ContainsKey("ProvEstimationType"))
				{
					est = localColData["ProvEstimationType"] as ProvEstimationType;
				}

				// Current cells post the value against the item id. The Target and Benchmark
				// branches post to the refined and unrefined endpoints, sending the tag's ItemID
				// as the header id together with the column's estimation type.
				if (tag.CellType == CellType.ProvRTCCurrent)
				{
					// The cell value must be a boxed decimal, otherwise the cast throws and the
					// catch below runs.
					decimal value = (decimal)cell.Value;
					ServerPostCall<string>("ProvRTC/UpdateCellValue", new Dictionary<string, object>
					{
						{ "ProvRTCItemID", tag.ItemID.Value },
						{ "Value", value },
						{ "LockInfo", LockInfo },
					});
				}
				else if (tag.CellType == CellType.ProvRTCTargetCurrent ||
						 tag.CellType == CellType.ProvRTCTargetPrior ||
						 tag.CellType == CellType.ProvRTCTargetDelta)
				{
					decimal value = (decimal)cell.Value;
					string type = tag.CellType.ToString().Substring(10);
					ServerPostCall<string>("ProvRTC/UpdateTransitionalCreditRefined", new Dictionary<string, object>
					{
                        { "ProvHeaderID", (int)tag.ItemID.Value },
						{ "ProvEstimationTypeID", est.ID },
						{ "Value", value },
						{ "LockInfo", LockInfo },
					});
                }
				else if (tag.CellType == CellType.ProvRTCBenchmarkCurrent ||
						 tag.CellType == CellType.ProvRTCBenchmarkPrior ||
						 tag.CellType == CellType.ProvRTCBenchmarkDelta)
                {
					decimal value = (decimal)cell.Value;
					string type = tag.CellType.ToString().Substring(10);
					ServerPostCall<string>("ProvRTC/UpdateTransitionalCreditUnrefined", new Dictionary<string, object>
					{
						{ "ProvHeaderID", (int)tag.ItemID.Value },
						{ "ProvEstimationTypeID", est.ID },
						{ "Value", value },
						{ "LockInfo", LockInfo },
					});
                }

                // Any other tagged type posts nothing, but the grid still reloads.
                LoadLists();
                PopulateGrid();
                Program.DoRefresh(Identity);
            }
			catch (Exception ex)
			{
				Program.HandleError(ex);

				// After a failed post the grid is reloaded without a broadcast, so it shows the
				// server's values again instead of the rejected entry.
				LoadLists();
				PopulateGrid();
			}
		}

		private void dgvRTC_SelectionChanged(object sender, EventArgs e)
		{
			// Recomputed on every selection change for the selected cells.
			SetNumOp(dgvRTC);
		}
        #endregion



        /// // Designer Logic
        /// 
        private System.ComponentModel.IContainer components = null;
        private ToolStrip tsMain;
        private ToolStripDropDownButton btnGo;
        private ToolStripMenuItem summaryToolStripMenuItem;
        private ToolStripMenuItem workbookToolStripMenuItem;
        private ToolStripSeparator tssGo;
        private ToolStripSplitButton btnPrint;
        private ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private ToolStripSplitButton btnExport;
        private ToolStripMenuItem selectCalculationsToolStripMenuItem;
        private ToolStripSeparator tssState;
        private ToolStripLabel tslState;
        private ToolStripTextBox txtState;
        private ToolStripSeparator tssShow;
        private ToolStripDropDownButton btnShow;
        /// <summary>
        /// The three view items start checked in the designer. The first toggle replaces the
        /// initial All with a set rebuilt from these three check states.
        /// </summary>
        private ToolStripMenuItem actualAdjustedToolStripMenuItem;
        private ToolStripMenuItem actualPlusBudgetToolStripMenuItem;
        private ToolStripMenuItem budgetForecastToolStripMenuItem;
        private ToolStripSeparator tssMappings;
        private ToolStripButton btnShowMappings;
        private OneClickEditSpanningDataGridView dgvRTC;
		private ToolStripMenuItem ctcToolStripMenuItem;
		/// <summary>
		/// Hidden or shown by Workflow according to the options' TBAvailable flag.
		/// </summary>
		private ToolStripMenuItem trialBalanceToolStripMenuItem;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here, and the rest is left to the base.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RTCControl));
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnGo = new System.Windows.Forms.ToolStripDropDownButton();
            this.summaryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ctcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.trialBalanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.workbookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssGo = new System.Windows.Forms.ToolStripSeparator();
            this.btnPrint = new System.Windows.Forms.ToolStripSplitButton();
            this.selectPrintCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnExport = new System.Windows.Forms.ToolStripSplitButton();
            this.selectCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssState = new System.Windows.Forms.ToolStripSeparator();
            this.tslState = new System.Windows.Forms.ToolStripLabel();
            this.txtState = new System.Windows.Forms.ToolStripTextBox();
            this.tssShow = new System.Windows.Forms.ToolStripSeparator();
            this.btnShow = new System.Windows.Forms.ToolStripDropDownButton();
            this.actualAdjustedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.actualPlusBudgetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.budgetForecastToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssMappings = new System.Windows.Forms.ToolStripSeparator();
            this.btnShowMappings = new System.Windows.Forms.ToolStripButton();
            this.dgvRTC = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
            this.tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvRTC)).BeginInit();
            this.SuspendLayout();
            // 
            // tsMain
            // 
            this.tsMain.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnGo,
            this.tssGo,
            this.btnPrint,
            this.btnExport,
            this.tssState,
            this.tslState,
            this.txtState,
            this.tssShow,
            this.btnShow,
            this.tssMappings,
            this.btnShowMappings});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(1391, 31);
            this.tsMain.TabIndex = 0;
            this.tsMain.Text = "Main Menu";
            // 
            // btnGo
            // 
            this.btnGo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnGo.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.summaryToolStripMenuItem,
            this.ctcToolStripMenuItem,
            this.trialBalanceToolStripMenuItem,
            this.workbookToolStripMenuItem});
            this.btnGo.Image = ((System.Drawing.Image)(resources.GetObject("btnGo.Image")));
            this.btnGo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnGo.Name = "btnGo";
            this.btnGo.Size = new System.Drawing.Size(51, 28);
            this.btnGo.Text = "&Go...";
            this.btnGo.ToolTipText = "Navigate to related calculations";
            // 
            // summaryToolStripMenuItem
            // 
            this.summaryToolStripMenuItem.Name = "summaryToolStripMenuItem";
            this.summaryToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
            this.summaryToolStripMenuItem.Text = "&Summary";
            this.summaryToolStripMenuItem.Click += new System.EventHandler(this.summaryToolStripMenuItem_Click);
            // 
            // ctcToolStripMenuItem
            // 
            this.ctcToolStripMenuItem.Name = "ctcToolStripMenuItem";
            this.ctcToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
            this.ctcToolStripMenuItem.Text = "&CTC";
            this.ctcToolStripMenuItem.Click += new System.EventHandler(this.ctcToolStripMenuItem_Click);
            // 
            // trialBalanceToolStripMenuItem
            // 
            this.trialBalanceToolStripMenuItem.Name = "trialBalanceToolStripMenuItem";
            this.trialBalanceToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
            this.trialBalanceToolStripMenuItem.Text = "&Trial Balance";
            this.trialBalanceToolStripMenuItem.Click += new System.EventHandler(this.trialBalanceToolStripMenuItem_Click);
            // 
            // workbookToolStripMenuItem
            // 
            this.workbookToolStripMenuItem.Name = "workbookToolStripMenuItem";
            this.workbookToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
            this.workbookToolStripMenuItem.Text = "&Workbook";
            this.workbookToolStripMenuItem.Click += new System.EventHandler(this.workbookToolStripMenuItem_Click);
            // 
            // tssGo
            // 
            this.tssGo.Name = "tssGo";
            this.tssGo.Size = new System.Drawing.Size(6, 31);
            // 
            // btnPrint
            // 
            this.btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnPrint.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectPrintCalculationsToolStripMenuItem});
            this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
            this.btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(67, 28);
            this.btnPrint.Text = "&Print...";
            this.btnPrint.ButtonClick += new System.EventHandler(this.btnPrint_ButtonClick);
            // 
            // selectPrintCalculationsToolStripMenuItem
            // 
            this.selectPrintCalculationsToolStripMenuItem.Name = "selectPrintCalculationsToolStripMenuItem";
            this.selectPrintCalculationsToolStripMenuItem.Size = new System.Drawing.Size(225, 26);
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
            this.btnExport.Size = new System.Drawing.Size(80, 28);
            this.btnExport.Text = "Export...";
            this.btnExport.ToolTipText = "Export...";
            this.btnExport.ButtonClick += new System.EventHandler(this.btnExport_ButtonClick);
            // 
            // selectCalculationsToolStripMenuItem
            // 
            this.selectCalculationsToolStripMenuItem.Name = "selectCalculationsToolStripMenuItem";
            this.selectCalculationsToolStripMenuItem.Size = new System.Drawing.Size(225, 26);
            this.selectCalculationsToolStripMenuItem.Text = "&Select Calculations...";
            this.selectCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectCalculationsToolStripMenuItem_Click);
            // 
            // tssState
            // 
            this.tssState.Name = "tssState";
            this.tssState.Size = new System.Drawing.Size(6, 31);
            // 
            // tslState
            // 
            this.tslState.Name = "tslState";
            this.tslState.Size = new System.Drawing.Size(50, 28);
            this.tslState.Text = "State :";
            // 
            // txtState
            // 
            this.txtState.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtState.Name = "txtState";
            this.txtState.ReadOnly = true;
            this.txtState.Size = new System.Drawing.Size(116, 31);
            this.txtState.ToolTipText = "Calculation State";
            // 
            // tssShow
            // 
            this.tssShow.Name = "tssShow";
            this.tssShow.Size = new System.Drawing.Size(6, 31);
            // 
            // btnShow
            // 
            this.btnShow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnShow.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.actualAdjustedToolStripMenuItem,
            this.actualPlusBudgetToolStripMenuItem,
            this.budgetForecastToolStripMenuItem});
            this.btnShow.Image = ((System.Drawing.Image)(resources.GetObject("btnShow.Image")));
            this.btnShow.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnShow.Name = "btnShow";
            this.btnShow.Size = new System.Drawing.Size(59, 28);
            this.btnShow.Text = "&Show";
            // 
            // actualAdjustedToolStripMenuItem
            // 
            this.actualAdjustedToolStripMenuItem.Checked = true;
            this.actualAdjustedToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.actualAdjustedToolStripMenuItem.Name = "actualAdjustedToolStripMenuItem";
            this.actualAdjustedToolStripMenuItem.Size = new System.Drawing.Size(216, 26);
            this.actualAdjustedToolStripMenuItem.Text = "&Actual Adjusted";
            this.actualAdjustedToolStripMenuItem.Click += new System.EventHandler(this.actualAdjustedToolStripMenuItem_Click);
            // 
            // actualPlusBudgetToolStripMenuItem
            // 
            this.actualPlusBudgetToolStripMenuItem.Checked = true;
            this.actualPlusBudgetToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.actualPlusBudgetToolStripMenuItem.Name = "actualPlusBudgetToolStripMenuItem";
            this.actualPlusBudgetToolStripMenuItem.Size = new System.Drawing.Size(216, 26);
            this.actualPlusBudgetToolStripMenuItem.Text = "Actual Plus &Budget";
            this.actualPlusBudgetToolStripMenuItem.Click += new System.EventHandler(this.actualPlusBudgetToolStripMenuItem_Click);
            // 
            // budgetForecastToolStripMenuItem
            // 
            this.budgetForecastToolStripMenuItem.Checked = true;
            this.budgetForecastToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.budgetForecastToolStripMenuItem.Name = "budgetForecastToolStripMenuItem";
            this.budgetForecastToolStripMenuItem.Size = new System.Drawing.Size(216, 26);
            this.budgetForecastToolStripMenuItem.Text = "Budget / &Forecast";
            this.budgetForecastToolStripMenuItem.Click += new System.EventHandler(this.budgetOtherToolStripMenuItem_Click);
            // 
            // tssMappings
            // 
            this.tssMappings.Name = "tssMappings";
            this.tssMappings.Size = new System.Drawing.Size(6, 31);
            // 
            // btnShowMappings
            // 
            this.btnShowMappings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnShowMappings.Image = ((System.Drawing.Image)(resources.GetObject("btnShowMappings.Image")));
            this.btnShowMappings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnShowMappings.Name = "btnShowMappings";
            this.btnShowMappings.Size = new System.Drawing.Size(160, 28);
            this.btnShowMappings.Text = "Workbook Mappings...";
            this.btnShowMappings.Click += new System.EventHandler(this.btnShowMappings_Click);
            // 
            // dgvRTC
            // 
            this.dgvRTC.AddEditContextMenu = false;
            this.dgvRTC.AllowUserToAddRows = false;
            this.dgvRTC.AllowUserToDeleteRows = false;
            this.dgvRTC.ColumnHeadersHeight = 15;
            this.dgvRTC.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 7.8F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80)))));
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvRTC.DefaultCellStyle = dataGridViewCellStyle1;
            this.dgvRTC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvRTC.Location = new System.Drawing.Point(0, 31);
            this.dgvRTC.Margin = new System.Windows.Forms.Padding(5);
            this.dgvRTC.Name = "dgvRTC";
            this.dgvRTC.RowHeadersWidth = 21;
            this.dgvRTC.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvRTC.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvRTC.Size = new System.Drawing.Size(1391, 989);
            this.dgvRTC.TabIndex = 1;
            this.dgvRTC.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvRTC_CellDoubleClick);
            this.dgvRTC.CellValueChanged += new System.EventHandler<RenveFen.Client.Helpers.GridView.CellValueChangedEventArgs>(this.dgvRTC_CellValueChanged);
            this.dgvRTC.SelectionChanged += new System.EventHandler(this.dgvRTC_SelectionChanged);
            // 
            // RTCControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgvRTC);
            this.Controls.Add(this.tsMain);
            this.Margin = new System.Windows.Forms.Padding(3, 21, 3, 21);
            this.Name = "RTCControl";
            this.Size = new System.Drawing.Size(1391, 1020);
            this.Controls.SetChildIndex(this.tsMain, 0);
            this.Controls.SetChildIndex(this.dgvRTC, 0);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvRTC)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}

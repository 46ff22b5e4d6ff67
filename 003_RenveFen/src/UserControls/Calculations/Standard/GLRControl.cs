/*
 * A WinForms control that shows GLR calculation rows in a spanning grid and binds that grid
 * through the MappableControl base. The constructor binds the grid and routes cell clicks on its
 * row buttons to the add, delete, up and down handlers. On load, it copies the caller-set lock,
 * company and tax period values into LockInfo and an identity map, refreshes the data, adds
 * workbook-mapping items to the grid's context menu and registers the grid for comments. OnLoad
 * reads the three Current properties, so they need setting before the control loads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Framework;
using RenveFen.Helpers.Comments;
using RenveFen.Helpers.Components;
using RenveFen.Helpers.GridView;
using RenveFen.Logic;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations.Standard
{
	public partial class GLRControl : MappableControl
	{
		/// <summary>
		/// OnLoad copies this into LockInfo.LockID, so a change made after load does not reach the
		/// lock.
		/// </summary>
		private Guid _currentLockID;
		private int _companyID;
		private int _taxPeriodID;

		#region Properties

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
		public int CurrentCompanyID
		{
			get
			{
				return _companyID;
			}
			set
			{
				_companyID = value;
			}
		}
		public int CurrentTaxPeriodID
		{
			get
			{
				return _taxPeriodID;
			}
			set
			{
				_taxPeriodID = value;
			}
		}

		/// <summary>
		/// Title reads its Title, and it is passed to the comments registration in OnLoad.
		/// </summary>
		private MappingCalcOptions ThisCalcOptions;
		private Currency ThisLC, ThisFC;
		private Dictionary<string, JsonSchemas.JsonSchemaStoreData> _schemas;
		private DataIntegration.JournalPushingDefinition _journalPushingDefinition;
		/// <summary>
		/// Its string form, "GLR", is the calculation name given to
		/// CommentsController.RegisterGrid.
		/// </summary>
		protected override CalculationSelection CurrentCalculationType => CalculationSelection.GLR;
		private bool _showFC;
		private bool Editable;

		private ToolStripMenuItem _MapItem;
		private ToolStripMenuItem _CommentItem;
		private ToolStripMenuItem _UnmapItem;
		private ToolStripMenuItem _SwapSign;
		private ToolStripMenuItem _SetPercentage;
		private ToolStripMenuItem _viewAuditLog;
		/// <summary>
		/// Taken in the constructor from btnMapping's background colour as set by
		/// InitializeComponent.
		/// </summary>
		private readonly System.Drawing.Color _savedButtonBgColour;

		#endregion

		private System.ComponentModel.IContainer components;
		private ToolStrip tsMain;
		private ToolStripDropDownButton btnGo;
		private ToolStripMenuItem ctcToolStripMenuItem;
		private ToolStripMenuItem dtcToolStripMenuItem;
		private ToolStripMenuItem itlToolStripMenuItem;
		private ToolStripMenuItem reconToolStripMenuItem;
		private ToolStripMenuItem disclosureToolStripMenuItem;
		private ToolStripMenuItem incomeStatementToolStripMenuItem;
		private ToolStripMenuItem deferredTaxToolStripMenuItem;
		private ToolStripMenuItem groupToolStripMenuItem;
		private ToolStripMenuItem groupISToolStripMenuItem;
		private ToolStripMenuItem groupDTToolStripMenuItem;
		private ToolStripMenuItem groupITLToolStripMenuItem;
		private ToolStripMenuItem journalToolStripMenuItem;
		private ToolStripMenuItem workbookToolStripMenuItem;
		private ToolStripSeparator tssGo;
		private ToolStripDropDownButton btnAddNew;
		private ToolStripMenuItem addAccountToolStripMenuItem;
		private ToolStripMenuItem addJournalToolStripMenuItem;
		private ToolStripButton btnDelete;
		private ToolStripButton btnUp;
		private ToolStripButton btnDown;
		private ToolStripButton btnSwap;
		private ToolStripSplitButton btnPrint;
		private ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
		private ToolStripSplitButton btnExport;
		private ToolStripMenuItem selectCalculationsToolStripMenuItem;
		private ToolStripSeparator tssMapping;
		private ToolStripButton btnMapping;
		private ToolStripSeparator toolStripSeparator1;
		private CheckedToolstripButton btnFC;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripButton btnShowMappings;
		private OneClickEditSpanningDataGridView dgvGLR;
		private ToolStripMenuItem royaltiesToolStripMenuItem;
		private ToolStripMenuItem rtcToolStripMenuItem;
		private ToolStripMenuItem rtlToolStripMenuItem;
		private ToolStripMenuItem trialBalanceToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripDropDownButton tsddbtnPostJournals;
		private ToolStripMenuItem setupTemplateToolStripMenuItem;
		private ToolStripMenuItem postJournalsToolStripMenuItem;
		private ToolStripMenuItem CredentialManagerToolStripMenuItem;
		private ToolStripMenuItem viewHistoryToolStripMenuItem;
		private CheckedToolstripButton ctbSplitDeferredTaxMappings;
		private ToolStripButton tsbAdditionalData;

		public GLRControl()
		{
			InitializeComponent();
			this.CalculationType = "TP";
			this._savedButtonBgColour = btnMapping.BackColor;
			// Binding happens after InitializeComponent, because the grid must exist before the
			// base class can take it over.
			this.BindToDataGridView(dgvGLR);
			this.dgvGLR.CellClick += this.DgvGLR_CellClick;
		}
		private void DgvGLR_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			// The handlers run with a null sender and EventArgs.Empty, so they must not depend on
			// either argument.
			this.CheckGridButtons(dgvGLR, e.RowIndex, () => this.btnAddNew_Click(null, EventArgs.Empty), () => this.btnDelete_Click(null, EventArgs.Empty), () => this.btnUp_Click(null, EventArgs.Empty), () => this.btnDown_Click(null, EventArgs.Empty));

		}
		#region Workbook Mapping Methods

		/// <summary>
		/// Each item is inserted at index 0 in reverse order, so the menu ends up as Map, Un-map,
		/// Swap Sign and Set Percentage above the existing items, with the audit log item appended
		/// last.
		/// </summary>
		private void CreateMappingMenu()
		{
			this._MapItem = new ToolStripMenuItem("Map Workbook Cell...");
			this._MapItem.Click += this.MapItem_Click;
			this._UnmapItem = new ToolStripMenuItem("Un-map Workbook Cell...");
			this._UnmapItem.Click += this.UnmapItem_Click;
			this._SwapSign = new ToolStripMenuItem("Swap Sign");
			this._SwapSign.Click += SwapSign_Click;
			this._SetPercentage = new ToolStripMenuItem("Set Mapping Percentage...");
			this._SetPercentage.Click += this.SetPercentage_Click;
			this._viewAuditLog = new ToolStripMenuItem("View item audit log...");
			this._viewAuditLog.Click += this._viewAuditLog_Click;

			// The grid's ContextMenuStrip is dereferenced directly, so it must already exist when
			// this runs from OnLoad.
			this.dgvGLR.ContextMenuStrip.Items.Insert(0, this._SetPercentage);
			this.dgvGLR.ContextMenuStrip.Items.Insert(0, this._SwapSign);
			this.dgvGLR.ContextMenuStrip.Items.Insert(0, this._UnmapItem);
			this.dgvGLR.ContextMenuStrip.Items.Insert(0, this._MapItem);
			this.dgvGLR.ContextMenuStrip.Items.Add(this._viewAuditLog);
			this.dgvGLR.ContextMenuStrip.Opening += this.ContextMenuStrip_Opening;
		}

		/// <summary>
		/// Opens a modal audit viewer owned by this control and filtered to GLRItem records whose
		/// GLRItemId equals the ItemID in the current cell's CellTag.
		/// </summary>
		private void _viewAuditLog_Click(object sender, EventArgs e)
		{
			new Forms.Dialogs.AuditViewer(
				new Data.DTO.AuditLogSearchParameters(
					entities: new List<string> { nameof(GLRItem) },
					keyValues: new Dictionary<string, object>
					{ { nameof(GLRItem.GLRItemId), (this.dgvGLR.CurrentCell.Tag as CellTag).ItemID } }
					)
				)
			.ShowDialog(this);
		}

		#endregion

		#region Overrides

		public override string Title
		{
			get
			{
				return this.ThisCalcOptions.Title;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			try
			{
				base.OnLoad(e);

				// The lock is keyed by company: the type is "Company", the item is the company ID
				// and the screen is "GLR".
				LockInfo.LockID = CurrentLockID;
				LockInfo.CalculationType = "Company";
				LockInfo.ItemID = CurrentCompanyID;
				LockInfo.Screen = "GLR";

				this.DoRefresh();

				string groups = string.Empty;
				// The group IDs are joined with commas, so groups 4 and 9 give "4,9".
				IEnumerable<string> grpIDs = this.ThisCompanyGroups.Select(g => g.ID.ToString());
				// Aggregate throws on an empty sequence, so this check keeps a company with no
				// groups at an empty string.
				if (grpIDs.Any())
				{
					groups = grpIDs.Aggregate((a, b) => a + "," + b);
				}

				// The identity holds only strings, and the group list is the comma-joined text
				// built above.
				this._identity = new Dictionary<string, string>{
					{ "GroupID", groups },
					{ "CompanyID", CurrentCompanyID.ToString() },
					{ "TaxPeriodID", CurrentTaxPeriodID.ToString() },
					{ "Window", "GLR" }
				};

				// The mapping items are added after DoRefresh and before comment registration.
				this.CreateMappingMenu();
				CommentsController.RegisterGrid(this.CalculationID, this.ThisCalcOptions, this.dgvGLR, this.CurrentCalculationType.ToString(), "Template", this.Grid, this);
			}
			catch (Exception exp)
			{
				// Any failure during load is reported at Medium severity and is not rethrown, so
				// the control still appears, but the later steps are skipped; for example, if
				// DoRefresh throws, the identity and mapping menu are never set up.
				Program.HandleError(exp, Program.Severity.Medium, null);
			}
		}
		#endregion

	}
}

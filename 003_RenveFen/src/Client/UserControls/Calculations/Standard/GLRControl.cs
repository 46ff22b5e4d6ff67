/*
 * Hosts the GLR calculation grid as a mappable control and wires its toolbar, context menu and
 * comments into it. The constructor binds the grid and routes in-grid button clicks to the same
 * handlers as the toolbar buttons. OnLoad copies the company, tax period and lock values into
 * LockInfo, refreshes the data, builds an identity dictionary from the company's groups, adds the
 * mapping items to the grid's context menu and registers the grid for comments. DoRefresh reloads
 * the lists and repopulates the grid before handing off to the base refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Components;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Data;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.JsonSchemas;
using RenveFen.Data.DataIntegration;
using RenveFen.Data.DTO;
using RenveFen.Client.Helpers.Comments;

#pragma warning disable IDE1006 // Naming Styles

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class GLRControl : MappableControl
    {
        /// <summary>
        /// These back the public properties below. The caller must set them before the control
        /// loads, because OnLoad copies them into LockInfo and the identity dictionary.
        /// </summary>
        private Guid _currentLockID;
        private int _currentCompanyID;
        private int _currentTaxPeriodID;

        public Guid CurrentLockID
        {
            get { return _currentLockID; }
            set { _currentLockID = value; }
        }
        public int CurrentCompanyID
        {
            get { return _currentCompanyID; }
            set { _currentCompanyID = value; }
        }
        public int CurrentTaxPeriodID
        {
            get { return _currentTaxPeriodID; }
            set { _currentTaxPeriodID = value; }
        }

        /// <summary>
        /// Title reads this directly, so it must be assigned before Title is read or a
        /// NullReferenceException follows.
        /// </summary>
        private MappingCalcOptions ThisCalcOptions;

        private Currency ThisLC, ThisFC;
        private Dictionary<string, JsonSchemaStoreData> _schemas;
        private JournalPushingDefinition _journalPushingDefinition;
        protected override CalculationSelection CurrentCalculationType
        {
            get { return CalculationSelection.GLR; }
        }
        private bool _showFC;
        private bool Editable;
        private ToolStripMenuItem _MapItem;
        private ToolStripMenuItem _CommentItem;
        private ToolStripMenuItem _UnmapItem;
        private ToolStripMenuItem _SwapSign;
        private ToolStripMenuItem _SetPercentage;
        private ToolStripMenuItem _viewAuditLog;
        private readonly Color _savedButtonBgColour;

        private IContainer components;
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
        private ToolStripMenuItem groupCTLToolStripMenuItem;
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

        /// <summary>
        /// InitializeComponent must run first, because btnMapping and dgvGLR are created there.
        /// </summary>
        public GLRControl()
        {
            InitializeComponent();

            CalculationType = "TP";
            // The mapping button's starting background colour is kept here, before anything else
            // can change it.
            _savedButtonBgColour = btnMapping.BackColor;
            BindToDataGridView(dgvGLR);
            dgvGLR.CellClick += DgvGLR_CellClick;
        }

        /// <summary>
        /// Passes the clicked row index and four callbacks to CheckGridButtons. The callbacks call
        /// the toolbar click handlers with a null sender, so those handlers must not rely on
        /// sender.
        /// </summary>
        private void DgvGLR_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            CheckGridButtons(dgvGLR, e.RowIndex,
                () => { btnAddNew_Click(null, EventArgs.Empty); },
                () => { btnDelete_Click(null, EventArgs.Empty); },
                () => { btnUp_Click(null, EventArgs.Empty); },
                () => { btnDown_Click(null, EventArgs.Empty); });
        }

        /// <summary>
        /// Each item is inserted at index 0, so the final top-down order is Map, Un-map, Swap Sign,
        /// Set Percentage; the audit log item is appended after the grid's existing items. This
        /// needs dgvGLR.ContextMenuStrip to be non-null, and a second call would add a second set
        /// of items.
        /// </summary>
        private void CreateMappingMenu()
        {
            _MapItem = new ToolStripMenuItem("Map Workbook Cell...");
            _MapItem.Click += MapItem_Click;

            _UnmapItem = new ToolStripMenuItem("Un-map Workbook Cell...");
            _UnmapItem.Click += UnmapItem_Click;

            _SwapSign = new ToolStripMenuItem("Swap Sign");
            _SwapSign.Click += SwapSign_Click;

            _SetPercentage = new ToolStripMenuItem("Set Mapping Percentage...");
            _SetPercentage.Click += SetPercentage_Click;

            _viewAuditLog = new ToolStripMenuItem("View item audit log...");
            _viewAuditLog.Click += _viewAuditLog_Click;

            dgvGLR.ContextMenuStrip.Items.Insert(0, _SetPercentage);
            dgvGLR.ContextMenuStrip.Items.Insert(0, _SwapSign);
            dgvGLR.ContextMenuStrip.Items.Insert(0, _UnmapItem);
            dgvGLR.ContextMenuStrip.Items.Insert(0, _MapItem);
            dgvGLR.ContextMenuStrip.Items.Add(_viewAuditLog);
            dgvGLR.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
        }

        /// <summary>
        /// Filters the audit log to "GLRItem" entries for the current cell's item. If the current
        /// cell's Tag is not a CellTag, the `as` cast yields null and reading ItemID throws.
        /// </summary>
        private void _viewAuditLog_Click(object sender, EventArgs e)
        {
            var par = new AuditLogSearchParameters(null, null, new List<string> { "GLRItem" }, null,
            new Dictionary<string, object>
            {
                ["GLRItemId"] = (dgvGLR.CurrentCell.Tag as CellTag).ItemID
            });
            // Shown modally with this control as owner, so the grid stays blocked until the viewer
            // closes.
            new AuditViewer(par).ShowDialog(this);
        }

        public override string Title
        {
            get { return ThisCalcOptions.Title; }
        }

        /// <summary>
        /// The steps run in a fixed order: base load, lock details, data refresh, identity, menu,
        /// comments registration. Any exception is reported at Medium severity, and every step
        /// after the failing one is skipped.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                // The lock is keyed by company, not by tax period, with "GLR" as the screen name.
                LockInfo.LockID = CurrentLockID;
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "GLR";

                DoRefresh();

                // Group IDs are joined with commas, so groups 4 and 9 give "4,9". Aggregate throws
                // on an empty sequence, which is why Any is checked first; a company with no
                // groups leaves the list empty.
                var groupIdList = string.Empty;
                var allGroupIds = ThisCompanyGroups.Select(g => g.ID.ToString());
                if (allGroupIds.Any())
                {
                    groupIdList = allGroupIds.Aggregate((a, b) => a + "," + b);
                }
                _identity = new Dictionary<string, string>
                {
                    {"GroupID", groupIdList},
                    {"CompanyID", CurrentCompanyID.ToString()},
                    {"TaxPeriodID", CurrentTaxPeriodID.ToString()},
                    {"Window", "GLR"}
                };

                // Runs after DoRefresh. Because OnLoad normally fires once per control, the menu
                // items are added only once.
                CreateMappingMenu();
                // CurrentCalculationType.ToString() gives the enum name "GLR", which serves as the
                // comments context, together with the "Template" label.
                CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvGLR, CurrentCalculationType.ToString(), "Template", Grid, this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }
        
        /// <summary>
        /// The lists are loaded first so that PopulateGrid works from current data. The base
        /// refresh runs last, after the grid has been rebuilt.
        /// </summary>
        public override void DoRefresh()
        {
            LoadLists();
            PopulateGrid(true);
            base.DoRefresh();
        }
    }
}

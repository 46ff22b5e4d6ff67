/*
 * Searches audit logs on the server by date range, audited entity type and user, then shows the
 * hits in a master-detail grid. On load, inside a blocking wait operation, it asks the server once
 * for the date audit logs start from and for the user and entity lists that fill the two pickers.
 * A search posts AuditLogSearchParameters, stops on a single "Count" or "Error" row, drops
 * repeated entries and binds the rest as _auditLogEntries, which every grid event handler indexes
 * by data source row. The "Show technical details" check box switches the detail levels between
 * one raw AuditData row and a Changes / Item State pair, and toggles the technical columns. Built
 * with preloaded parameters, the form fills and locks its filters when shown and searches at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Client.Forms.Dialogs
{
    /// <summary>
    /// Designer setup and behaviour share this class; the handlers read controls that
    /// InitializeComponent creates, so both constructors run it first.
    /// </summary>
    public class AuditViewer : XtraForm
    {
        /// <summary>
        /// Replaced on each successful search and set as the grid's data source; the unbound-column
        /// and child-list handlers index it by data source row, so it must stay the same list the
        /// grid is bound to.
        /// </summary>
        private BindingList<AuditLogEntry> _auditLogEntries;
        /// <summary>
        /// Null when opened through the parameterless constructor. When set, Shown uses it to fill
        /// and lock the filters, and sbSearch_Click copies its PrimaryKeyValues into every later
        /// search.
        /// </summary>
        private AuditLogSearchParameters _preloadedSearchParameters;
        /// <summary>
        /// Static, so the server is asked only while this is null; after the first dialog it is
        /// shared by all instances, and DateTime.MinValue is cached for "no version found" so that
        /// answer is not requested again either.
        /// </summary>
        private static DateTime? _auditLogsValidFrom;

        /// <summary>
        /// Opens an unrestricted search; nothing is searched until the user presses Search.
        /// </summary>
        public AuditViewer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the controls exist before the parameters are
        /// stored.
        /// </summary>
        public AuditViewer(AuditLogSearchParameters searchParameters)
            : this()
        {
            this._preloadedSearchParameters = searchParameters;
        }

        /// <summary>
        /// Load runs before Shown, so the picker data sources that AuditViewer_Shown reads are set
        /// here.
        /// </summary>
        private void AuditViewer_Load(object sender, EventArgs e)
        {
            WaitOperationManager.Instance.StartBlockingWaitOperation(
                this,
                new IndeterminateWaitOperationTask("Loading audit details", string.Empty),
                (controller) =>
                {
                    this.CheckDbVersion();
                    this.LoadPickerSources();
                });
        }

        /// <summary>
        /// ??= runs the server call only when nothing is cached. If the reply is a Version its
        /// DateCreated is cached; any other reply, null included, caches DateTime.MinValue. The
        /// number 159 is passed through as given.
        /// </summary>
        private void CheckDbVersion()
        {
            _auditLogsValidFrom ??= Utils.ServerPostCall<RenveFen.Framework.Model.Entities.Version>(
                                              "Manager/GetSpecificDatabaseVersionIfExists",
                                              159) is RenveFen.Framework.Model.Entities.Version validFromVersion
                                        ? validFromVersion.DateCreated
                                        : DateTime.MinValue;
            // DateTime.MinValue means no start date was found, so the date pickers get no lower
            // bound.
            if ( _auditLogsValidFrom.Value != DateTime.MinValue )
            {
                // The chained assignment gives both pickers the same minimum;
                // deStartDate_DateTimeChanged later replaces the end picker's minimum with the
                // chosen start date.
                this.deStartDate.Properties.MinValue =
                    this.deEndDate.Properties.MinValue = _auditLogsValidFrom.Value;
                // The F specifier prints the full date and long time in the current culture.
                this.sliAuditsValidFrom.Text =
                    string.Format("Audit logs are available from {0:F}.",
                                  _auditLogsValidFrom.Value);
            }
            else
            {
                this.sliAuditsValidFrom.Text = "Audit logs are not available.";
            }
        }

        /// <summary>
        /// Users are sorted by their ToString text and entity names by the default string order
        /// before they are bound to the checked combos.
        /// </summary>
        private void LoadPickerSources()
        {
            // Request the user and audit entity lists.
            var users = Utils.ServerGetCall<IEnumerable<User>>("Manager/GetUserList")
                             .OrderBy(x => x.ToString());
            var auditables = Utils.ServerGetCall<IEnumerable<string>>("Manager/GetAuditEntityList")
                                  .OrderBy(x => x);

            // Set the data sources to show all possible values for users and audit entities.
            this.ccbeUsers.Properties.DataSource = users;
            this.ccbeEntities.Properties.DataSource = auditables;

            // Rebuilds the combo items from the new data sources; Shown checks preloaded entity
            // names against ccbeEntities.Properties.Items, which this fills.
            this.ccbeUsers.Properties.RefreshDataSource();
            this.ccbeEntities.Properties.RefreshDataSource();
        }

        /// <summary>
        /// Keeps the end date from falling before the start date: choosing 5 March as start makes 5
        /// March the earliest end date.
        /// </summary>
        private void deStartDate_DateTimeChanged(object sender, EventArgs e)
        {
            this.deEndDate.Properties.MinValue = this.deStartDate.DateTime;
        }

        /// <summary>
        /// The mirror rule: the chosen end date becomes the latest start date the picker accepts.
        /// </summary>
        private void deEndDate_DateTimeChanged(object sender, EventArgs e)
        {
            this.deStartDate.Properties.MaxValue = this.deEndDate.DateTime;
        }

        private void sbSearch_Click(object sender, EventArgs e)
        {
            // An empty DateEdit passes null, meaning no bound on that side. The as-casts assume
            // both combos hold a List, which EditValueType.List sets; with nothing checked, the
            // cast gives null, which is read as an empty selection.
            var auditLogSearchParameters = new AuditLogSearchParameters(
                this.deStartDate.EditValue is not null ? this.deStartDate.DateTime : null,
                this.deEndDate.EditValue is not null ? this.deEndDate.DateTime : null,
                ((this.ccbeEntities.EditValue) as List<object> ?? new List<object>()).Cast<string>(),
                ((this.ccbeUsers.EditValue) as List<object> ?? new List<object>()).Cast<User>()
                                                            .Select(x => x.ID),
                this._preloadedSearchParameters is not null
                    ? this._preloadedSearchParameters.PrimaryKeyValues
                    : new Dictionary<string, object>());
            // Primary keys cannot be set from the controls, so only a preloaded search narrows
            // results to particular records, and that narrowing stays for every search from this
            // dialog.
            this.SearchAuditLog(auditLogSearchParameters);
        }

        /// <summary>
        /// Runs the post inside a blocking wait operation, and shows messages through the
        /// controller so they come from within that operation.
        /// </summary>
        private void SearchAuditLog(AuditLogSearchParameters auditLogSearchParameters)
        {
            WaitOperationManager.Instance.StartBlockingWaitOperation(
                this,
                new IndeterminateWaitOperationTask("Searching audit logs...", string.Empty),
                (controller) =>
                {
                    var resultsList = Utils.ServerPostCall<IEnumerable<AuditLogEntry>>(
                                                "Manager/SearchAuditEntries",
                                                auditLogSearchParameters)
                                           .ToList();
                    // A one-row reply may be a status row rather than an audit entry. EntityType
                    // "Count" carries the result count in RawAuditData, "Error" carries the error
                    // text. Both return before rebinding, so the grid keeps the previous results.
                    // A single ordinary entry passes on to the loop below.
                    if ( resultsList is { Count: 1 } )
                    {
                        if ( resultsList.First()
                                        .EntityType == "Count" )
                        {
                            controller.ShowDialog(
                                new WaitOperationManager.WaitOperationMessageBox(
                                    "Your search produced too many results [at least " +
                                    resultsList.First()
                                               .RawAuditData + "].  Please refine your search parameters.",
                                    "Search audit log...",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning));
                            return;
                        }

                        if ( resultsList.First()
                                        .EntityType == "Error" )
                        {
                            controller.ShowDialog(
                                new WaitOperationManager.WaitOperationMessageBox(
                                    "Your search resulted in an error [" + resultsList.First()
                                                                                     .RawAuditData + "].",
                                    "Search audit log...",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning));
                            return;
                        }
                    }

                    // Search results can contain duplicates (multiple valid rows returned for the
                    // same audit event). We exploit the structure of the results wrt this property,
                    // to summarily exclude duplicates through a linear pass algorithm.
                    var resultsEnumerable = new List<AuditLogEntry>();
                    // Key is AuditEntryId followed by RawAuditData as one string; the first entry
                    // with a key is kept and the order is unchanged. Entries (7,"x"), (7,"x"),
                    // (7,"y") leave two rows.
                    var uniqueValidEntrySentinelList = new List<string>();
                    foreach ( var rebasedResult in resultsList )
                    {
                        if ( !uniqueValidEntrySentinelList.Contains( rebasedResult.AuditEntryId +
                                                                     rebasedResult.RawAuditData) )
                        {
                            uniqueValidEntrySentinelList.Add( rebasedResult.AuditEntryId +
                                                              rebasedResult.RawAuditData );
                            resultsEnumerable.Add( rebasedResult );
                        }
                    }
                    // A new BindingList replaces the old one, so the row indices the grid handlers
                    // use refer to this result set.
                    this._auditLogEntries = new BindingList<AuditLogEntry>( resultsEnumerable );
                    this.gridControl1.DataSource = this._auditLogEntries;
                });
        }

        /// <summary>
        /// Fills unbound columns from the entry at e.ListSourceRowIndex, which is the position in
        /// _auditLogEntries regardless of how the grid sorts or groups. Columns with no case here
        /// get no value from this handler.
        /// </summary>
        private void gvAuditLogEntries_CustomUnboundColumnData(object sender, CustomColumnDataEventArgs e)
        {
            switch (e.Column.Name)
            {
                case "gcResolvedUserData":
                    e.Value = this._auditLogEntries[ e.ListSourceRowIndex ]
                        .ResolvedData["UserName"];
                    break;
                case "gcAuditDataAction":  // A convenience that shadows the one in the AuditData view.
                    e.Value = this._auditLogEntries[ e.ListSourceRowIndex ]
                                  .AuditData.Action;
                    break;
            }
        }

        /// <summary>
        /// Technical mode exposes one detail level (the AuditData row); otherwise two, Changes at
        /// index 0 and Item State at index 1. The grid asks for names, captions and child lists by
        /// index within this count.
        /// </summary>
        private void gvAuditLogEntries_MasterRowGetRelationCount(object sender, MasterRowGetRelationCountEventArgs e)
        {
            e.RelationCount = this.ceShowTechnical.Checked
                                  ? 1
                                  : 2;
        }

        /// <summary>
        /// Captions are only the tab text shown to the user; the relation names from the next
        /// handler must match gridControl1's level tree.
        /// </summary>
        private void gvAuditLogEntries_MasterRowGetRelationDisplayCaption(object sender, MasterRowGetRelationNameEventArgs e)
        {
            e.RelationName = this.ceShowTechnical.Checked
                                 ? "Audit Data"
                                 : e.RelationIndex == 0
                                     ? "Changes"
                                     : "Item State";
        }

        /// <summary>
        /// The grid matches these names against the LevelTree relation names to choose a detail
        /// view: "AuditData" uses gvAuditData and "Changes" uses gvChanges.
        /// </summary>
        private void gvAuditLogEntries_MasterRowGetRelationName(object sender, MasterRowGetRelationNameEventArgs e)
        {
            e.RelationName = this.ceShowTechnical.Checked
                                 ? "AuditData"
                                 : e.RelationIndex == 0
                                     ? "Changes"
                                     : "ItemState";
        }

        /// <summary>
        /// e.RowHandle is a visual handle, so it is converted to a data source row before indexing
        /// _auditLogEntries. In technical mode the child list is a one-item list so gvAuditData
        /// shows that single AuditData row.
        /// </summary>
        private void gvAuditLogEntries_MasterRowGetChildList(object sender, MasterRowGetChildListEventArgs e)
        {
            var auditData = this._auditLogEntries[ this.gvAuditLogEntries.GetDataSourceRowIndex(e.RowHandle) ].AuditData;
            if ( this.ceShowTechnical.Checked )
            {
                e.ChildList = new List<AuditData>
                                  {
                                      auditData,
                                  };
            }
            else
            {
                // When Changes is null, ChildList is left unset and the detail opens with no rows.
                if ( e.RelationIndex == 0 )
                {
                    if ( auditData.Changes is not null )
                    {
                          e.ChildList = new List<AuditDataChange>( auditData.Changes );
                    }
                }
                else if ( e.RelationIndex == 1 )
                {
                      e.ChildList = new List<KeyValuePair<string, object>>( auditData.ColumnValues );
                }
            }
        }

        /// <summary>
        /// Reports every master row as having details, so rows can be expanded even when the child
        /// list stays empty.
        /// </summary>
        private void gvAuditLogEntries_MasterRowEmpty(object sender, MasterRowEmptyEventArgs e)
        {
            e.IsEmpty = false;
        }

        /// <summary>
        /// Open details were built with the old relation count and names, so all levels are
        /// collapsed before the mode changes and reopen with the new layout.
        /// </summary>
        private void ceShowTechnical_CheckedChanged(object sender, EventArgs e)
        {
            this.gvAuditLogEntries.CollapseAllDetails();
            this.gvAuditData.CollapseAllDetails();
            this.gvChanges.CollapseAllDetails();

            // One chained assignment shows all technical columns when checked and hides them when
            // cleared.
            this.gcValid.Visible =
                this.gcTablePrimaryKey.Visible =
                    this.gcTable.Visible =
                        this.gcSchema.Visible =
                            this.gcAction.Visible =
                                this.gcRawAuditData.Visible =
                                    this.gcAuditDataTransactionId.Visible =
                                        this.gcEntityType.Visible =
                                            this.gcAuditEntryId.Visible =
                                                this.ceShowTechnical.Checked;

            this.gcAuditDataAction.Visible = !this.ceShowTechnical.Checked;
        }

        /// <summary>
        /// Same rule for rows of the nested AuditData view; gvAuditData also has
        /// AllowExpandEmptyDetails set in the designer.
        /// </summary>
        private void gvAuditData_MasterRowEmpty(object sender, MasterRowEmptyEventArgs e)
        {
            e.IsEmpty = false;
        }

        /// <summary>
        /// Relation names for the level below gvAuditData: index 0 is "Changes", any other index
        /// "ItemState".
        /// </summary>
        private void gvAuditData_MasterRowGetRelationName(object sender, MasterRowGetRelationNameEventArgs e)
        {
            e.RelationName = e.RelationIndex == 0
                                 ? "Changes"
                                 : "ItemState";
        }

        /// <summary>
        /// Tab captions for the same two relations; only the second differs from its name by a
        /// space.
        /// </summary>
        private void gvAuditData_MasterRowGetRelationDisplayCaption(object sender, MasterRowGetRelationNameEventArgs e)
        {
            e.RelationName = e.RelationIndex == 0
                                 ? "Changes"
                                 : "Item State";
        }

        /// <summary>
        /// gvAuditData rows only exist in technical mode, where they open to the same Changes and
        /// Item State pair; zero relations otherwise.
        /// </summary>
        private void gvAuditData_MasterRowGetRelationCount(object sender, MasterRowGetRelationCountEventArgs e)
        {
            e.RelationCount = this.ceShowTechnical.Checked
                                  ? 2
                                  : 0;
        }

        private void gvAuditData_MasterRowGetChildList(object sender, MasterRowGetChildListEventArgs e)
        {
            // Here e.RowHandle belongs to the detail view, which always holds one row, so the
            // AuditData is read from that view (the sender) rather than from _auditLogEntries.
            var auditData = (AuditData)((GridView)sender).GetRow(e.RowHandle);
            if ( e.RelationIndex == 0 )
            {
                if ( auditData.Changes is not null )
                {
                    e.ChildList = new List<AuditDataChange>( auditData.Changes );
                }
            }
            else if ( e.RelationIndex == 1 )
            {
                e.ChildList = new List<KeyValuePair<string, object>>( auditData.ColumnValues );
            }
        }

        /// <summary>
        /// Runs after Load only for a preloaded search. Entity names missing from the picker are
        /// found with Except: preloaded {"A"} against items {"A","B"} leaves nothing, so the form
        /// goes on; preloaded {"C"} leaves "C", so the warning shows and the form closes.
        /// </summary>
        private void AuditViewer_Shown(object sender, EventArgs e)
        {
            if ( this._preloadedSearchParameters is not null )
            {
                // Verify that the preloaded audit entity type indeed exists in the options provided.
                if ( this._preloadedSearchParameters.IncludeEntities.Any() )
                {
                    if ( this._preloadedSearchParameters.IncludeEntities
                                                        .Except(this.ccbeEntities.Properties.Items
                                                                    .Select(x => x.Value))
                                                        .Any() )
                    {
                        DevExpress.XtraEditors.XtraMessageBox.Show(
                            "There are no audit entries available related to the entity type you selected. This means that no items on the template you selected, currently have audit records.",
                            "No audit records available",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        this.Close();

                        return;
                    }
                    else
                    {
                        // SetEditValue gets a List because both combos use EditValueType.List,
                        // matching the cast in sbSearch_Click.
                        this.ccbeEntities.SetEditValue(this._preloadedSearchParameters.IncludeEntities
                                                           .ToList());
                    }
                }

                // Each preloaded user ID is mapped to the User in the picker's data source; Single
                // throws if an ID is absent or appears more than once.
                if (this._preloadedSearchParameters.IncludeUsers.Any())
                {
                    this.ccbeUsers.SetEditValue(this._preloadedSearchParameters.IncludeUsers
                                                    .Select(     x => (this.ccbeUsers.Properties.DataSource as IEnumerable<User>)
                                                                            .Single(y => y.ID == x)).ToList());
                }

                if ( this._preloadedSearchParameters.StartDate is not null )
                {
                    this.deStartDate.DateTime = this._preloadedSearchParameters.StartDate.Value;
                }

                if ( this._preloadedSearchParameters.EndDate is not null )
                {
                    this.deEndDate.DateTime = this._preloadedSearchParameters.EndDate.Value;
                }

                // Only the entity picker is locked; users and dates stay editable for later
                // searches.
                this.ccbeEntities.Enabled = false;
                this.ccbeEntities.Properties.ReadOnly = true;

                // Shows the AuditLogMap display name whose TypeName equals the first preloaded
                // entity, or the raw name when no map matches. First throws on an empty
                // IncludeEntities.
                var entity = Enumeration.GetAll<AuditLogMap>()
                                        .SingleOrDefault(x => x.TypeName == this._preloadedSearchParameters.IncludeEntities.First())
                  ?.DisplayName ?? this._preloadedSearchParameters.IncludeEntities.First();

                this.Text += $" - {entity} Audit History";
                this.sliEntityLock.Visibility = LayoutVisibility.Always;
                // Key values are joined with ", ": values 12 and 15 give "[id(s): 12, 15]".
                this.sliEntityLock.Text = $"Audit logs for {entity} [id(s): {string.Join(", ", this._preloadedSearchParameters.PrimaryKeyValues.Values)}]";

                // Searches with the preloaded object itself, not with values read back from the
                // controls.
                this.SearchAuditLog(this._preloadedSearchParameters);
            }
        }

        /// <summary>
        /// Container for designer components; Dispose releases it with the form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer setup. It binds relation "AuditData" to gvAuditData and "Changes" to gvChanges,
        /// sets a type as the initial data source so columns exist before any search, and wires
        /// every handler above.
        /// </summary>
        private void InitializeComponent()
        {
            DevExpress.XtraGrid.GridLevelNode gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
            DevExpress.XtraGrid.GridLevelNode gridLevelNode2 = new DevExpress.XtraGrid.GridLevelNode();
            this.gvAuditData = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gcSchema = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcTable = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcAction = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcValid = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridControl1 = new DevExpress.XtraGrid.GridControl();
            this.gvChanges = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gvAuditLogEntries = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gcAuditEntryId = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcEntityType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcRawAuditData = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcAuditDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcTablePrimaryKey = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcUserData = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcResolvedUserData = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcAuditItemDescription = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcAuditDataAction = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcAuditDataTransactionId = new DevExpress.XtraGrid.Columns.GridColumn();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.ceShowTechnical = new DevExpress.XtraEditors.CheckEdit();
            this.sbSearch = new DevExpress.XtraEditors.SimpleButton();
            this.ccbeEntities = new DevExpress.XtraEditors.CheckedComboBoxEdit();
            this.ccbeUsers = new DevExpress.XtraEditors.CheckedComboBoxEdit();
            this.deEndDate = new DevExpress.XtraEditors.DateEdit();
            this.deStartDate = new DevExpress.XtraEditors.DateEdit();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.lciStartDate = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.lciUsers = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciEndDate = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciEntities = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.sliEntityLock = new DevExpress.XtraLayout.SimpleLabelItem();
            this.sliAuditsValidFrom = new DevExpress.XtraLayout.SimpleLabelItem();
            ((System.ComponentModel.ISupportInitialize)(this.gvAuditData)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvChanges)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvAuditLogEntries)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ceShowTechnical.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ccbeEntities.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ccbeUsers.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deEndDate.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deEndDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deStartDate.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deStartDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciStartDate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciUsers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciEndDate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciEntities)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sliEntityLock)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sliAuditsValidFrom)).BeginInit();
            this.SuspendLayout();
            // 
            // gvAuditData
            // 
            this.gvAuditData.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gcSchema,
            this.gcTable,
            this.gcAction,
            this.gcValid});
            this.gvAuditData.GridControl = this.gridControl1;
            this.gvAuditData.Name = "gvAuditData";
            this.gvAuditData.OptionsDetail.AllowExpandEmptyDetails = true;
            this.gvAuditData.MasterRowEmpty += new DevExpress.XtraGrid.Views.Grid.MasterRowEmptyEventHandler(this.gvAuditData_MasterRowEmpty);
            this.gvAuditData.MasterRowGetChildList += new DevExpress.XtraGrid.Views.Grid.MasterRowGetChildListEventHandler(this.gvAuditData_MasterRowGetChildList);
            this.gvAuditData.MasterRowGetRelationName += new DevExpress.XtraGrid.Views.Grid.MasterRowGetRelationNameEventHandler(this.gvAuditData_MasterRowGetRelationName);
            this.gvAuditData.MasterRowGetRelationDisplayCaption += new DevExpress.XtraGrid.Views.Grid.MasterRowGetRelationNameEventHandler(this.gvAuditData_MasterRowGetRelationDisplayCaption);
            this.gvAuditData.MasterRowGetRelationCount += new DevExpress.XtraGrid.Views.Grid.MasterRowGetRelationCountEventHandler(this.gvAuditData_MasterRowGetRelationCount);
            // 
            // gcSchema
            // 
            this.gcSchema.Caption = "Schema";
            this.gcSchema.FieldName = "Schema";
            this.gcSchema.Name = "gcSchema";
            // 
            // gcTable
            // 
            this.gcTable.Caption = "Table";
            this.gcTable.FieldName = "Table";
            this.gcTable.Name = "gcTable";
            this.gcTable.Visible = true;
            this.gcTable.VisibleIndex = 0;
            // 
            // gcAction
            // 
            this.gcAction.Caption = "Action";
            this.gcAction.FieldName = "Action";
            this.gcAction.Name = "gcAction";
            this.gcAction.Visible = true;
            this.gcAction.VisibleIndex = 1;
            // 
            // gcValid
            // 
            this.gcValid.Caption = "Valid";
            this.gcValid.FieldName = "Valid";
            this.gcValid.Name = "gcValid";
            this.gcValid.Visible = true;
            this.gcValid.VisibleIndex = 2;
            // 
            // gridControl1
            // 
            this.gridControl1.DataSource = typeof(RenveFen.Data.DTO.AuditLogEntry);
            gridLevelNode1.LevelTemplate = this.gvAuditData;
            gridLevelNode1.RelationName = "AuditData";
            gridLevelNode2.LevelTemplate = this.gvChanges;
            gridLevelNode2.RelationName = "Changes";
            this.gridControl1.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
            gridLevelNode1,
            gridLevelNode2});
            this.gridControl1.Location = new System.Drawing.Point(12, 133);
            this.gridControl1.MainView = this.gvAuditLogEntries;
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.Size = new System.Drawing.Size(730, 232);
            this.gridControl1.TabIndex = 1;
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvChanges,
            this.gvAuditLogEntries,
            this.gvAuditData});
            // 
            // gvChanges
            // 
            this.gvChanges.GridControl = this.gridControl1;
            this.gvChanges.Name = "gvChanges";
            // 
            // gvAuditLogEntries
            // 
            this.gvAuditLogEntries.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gcAuditEntryId,
            this.gcEntityType,
            this.gcRawAuditData,
            this.gcAuditDate,
            this.gcTablePrimaryKey,
            this.gcUserData,
            this.gcResolvedUserData,
            this.gcAuditItemDescription,
            this.gcAuditDataAction,
            this.gcAuditDataTransactionId});
            this.gvAuditLogEntries.GridControl = this.gridControl1;
            this.gvAuditLogEntries.Name = "gvAuditLogEntries";
            this.gvAuditLogEntries.OptionsBehavior.Editable = false;
            this.gvAuditLogEntries.OptionsBehavior.ReadOnly = true;
            this.gvAuditLogEntries.MasterRowEmpty += new DevExpress.XtraGrid.Views.Grid.MasterRowEmptyEventHandler(this.gvAuditLogEntries_MasterRowEmpty);
            this.gvAuditLogEntries.MasterRowGetChildList += new DevExpress.XtraGrid.Views.Grid.MasterRowGetChildListEventHandler(this.gvAuditLogEntries_MasterRowGetChildList);
            this.gvAuditLogEntries.MasterRowGetRelationName += new DevExpress.XtraGrid.Views.Grid.MasterRowGetRelationNameEventHandler(this.gvAuditLogEntries_MasterRowGetRelationName);
            this.gvAuditLogEntries.MasterRowGetRelationDisplayCaption += new DevExpress.XtraGrid.Views.Grid.MasterRowGetRelationNameEventHandler(this.gvAuditLogEntries_MasterRowGetRelationDisplayCaption);
            this.gvAuditLogEntries.MasterRowGetRelationCount += new DevExpress.XtraGrid.Views.Grid.MasterRowGetRelationCountEventHandler(this.gvAuditLogEntries_MasterRowGetRelationCount);
            this.gvAuditLogEntries.CustomUnboundColumnData += new DevExpress.XtraGrid.Views.Base.CustomColumnDataEventHandler(this.gvAuditLogEntries_CustomUnboundColumnData);
            // 
            // gcAuditEntryId
            // 
            this.gcAuditEntryId.Caption = "Audit Entry Id";
            this.gcAuditEntryId.FieldName = "AuditEntryId";
            this.gcAuditEntryId.Name = "gcAuditEntryId";
            // 
            // gcEntityType
            // 
            this.gcEntityType.Caption = "Entity Type";
            this.gcEntityType.FieldName = "EntityType";
            this.gcEntityType.Name = "gcEntityType";
            // 
            // gcRawAuditData
            // 
            this.gcRawAuditData.Caption = "Raw Audit Data";
            this.gcRawAuditData.FieldName = "RawAuditData";
            this.gcRawAuditData.Name = "gcRawAuditData";
            // 
            // gcAuditDate
            // 
            this.gcAuditDate.Caption = "Date";
            this.gcAuditDate.FieldName = "EventDate";
            this.gcAuditDate.Name = "gcAuditDate";
            this.gcAuditDate.Visible = true;
            this.gcAuditDate.VisibleIndex = 0;
            // 
            // gcTablePrimaryKey
            // 
            this.gcTablePrimaryKey.Caption = "Entity Primary Key";
            this.gcTablePrimaryKey.FieldName = "TablePrimaryKey";
            this.gcTablePrimaryKey.Name = "gcTablePrimaryKey";
            // 
            // gcUserData
            // 
            this.gcUserData.Caption = "User Data";
            this.gcUserData.FieldName = "UserData";
            this.gcUserData.Name = "gcUserData";
            // 
            // gcResolvedUserData
            // 
            this.gcResolvedUserData.Caption = "User";
            this.gcResolvedUserData.FieldName = "ResolvedData[\"UserName\"]";
            this.gcResolvedUserData.Name = "gcResolvedUserData";
            this.gcResolvedUserData.UnboundType = DevExpress.Data.UnboundColumnType.String;
            this.gcResolvedUserData.Visible = true;
            this.gcResolvedUserData.VisibleIndex = 1;
            // 
            // gcAuditItemDescription
            // 
            this.gcAuditItemDescription.Caption = "Description";
            this.gcAuditItemDescription.FieldName = "Description";
            this.gcAuditItemDescription.Name = "gcAuditItemDescription";
            this.gcAuditItemDescription.UnboundType = DevExpress.Data.UnboundColumnType.String;
            this.gcAuditItemDescription.Visible = true;
            this.gcAuditItemDescription.VisibleIndex = 2;
            // 
            // gcAuditDataAction
            // 
            this.gcAuditDataAction.Caption = "Action";
            this.gcAuditDataAction.FieldName = "Action";
            this.gcAuditDataAction.Name = "gcAuditDataAction";
            this.gcAuditDataAction.UnboundType = DevExpress.Data.UnboundColumnType.String;
            this.gcAuditDataAction.Visible = true;
            this.gcAuditDataAction.VisibleIndex = 3;
            // 
            // gcAuditDataTransactionId
            // 
            this.gcAuditDataTransactionId.Caption = "Transaction Id";
            this.gcAuditDataTransactionId.FieldName = "TransactionId";
            this.gcAuditDataTransactionId.Name = "gcAuditDataTransactionId";
            this.gcAuditDataTransactionId.Visible = true;
            this.gcAuditDataTransactionId.VisibleIndex = 4;
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.ceShowTechnical);
            this.layoutControl1.Controls.Add(this.gridControl1);
            this.layoutControl1.Controls.Add(this.sbSearch);
            this.layoutControl1.Controls.Add(this.ccbeEntities);
            this.layoutControl1.Controls.Add(this.ccbeUsers);
            this.layoutControl1.Controls.Add(this.deEndDate);
            this.layoutControl1.Controls.Add(this.deStartDate);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.Root;
            this.layoutControl1.Size = new System.Drawing.Size(754, 394);
            this.layoutControl1.TabIndex = 0;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // ceShowTechnical
            // 
            this.ceShowTechnical.Location = new System.Drawing.Point(12, 107);
            this.ceShowTechnical.Name = "ceShowTechnical";
            this.ceShowTechnical.Properties.Caption = "Show technical details";
            this.ceShowTechnical.Size = new System.Drawing.Size(271, 20);
            this.ceShowTechnical.StyleController = this.layoutControl1;
            this.ceShowTechnical.TabIndex = 11;
            this.ceShowTechnical.CheckedChanged += new System.EventHandler(this.ceShowTechnical_CheckedChanged);
            // 
            // sbSearch
            // 
            this.sbSearch.Location = new System.Drawing.Point(633, 107);
            this.sbSearch.Name = "sbSearch";
            this.sbSearch.Size = new System.Drawing.Size(109, 22);
            this.sbSearch.StyleController = this.layoutControl1;
            this.sbSearch.TabIndex = 10;
            this.sbSearch.Text = "Search...";
            this.sbSearch.Click += new System.EventHandler(this.sbSearch_Click);
            // 
            // ccbeEntities
            // 
            this.ccbeEntities.Location = new System.Drawing.Point(304, 83);
            this.ccbeEntities.Name = "ccbeEntities";
            this.ccbeEntities.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.ccbeEntities.Properties.EditValueType = DevExpress.XtraEditors.Repository.EditValueTypeCollection.List;
            this.ccbeEntities.Size = new System.Drawing.Size(438, 20);
            this.ccbeEntities.StyleController = this.layoutControl1;
            this.ccbeEntities.TabIndex = 8;
            // 
            // ccbeUsers
            // 
            this.ccbeUsers.Location = new System.Drawing.Point(304, 59);
            this.ccbeUsers.Name = "ccbeUsers";
            this.ccbeUsers.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.ccbeUsers.Properties.EditValueType = DevExpress.XtraEditors.Repository.EditValueTypeCollection.List;
            this.ccbeUsers.Size = new System.Drawing.Size(438, 20);
            this.ccbeUsers.StyleController = this.layoutControl1;
            this.ccbeUsers.TabIndex = 7;
            // 
            // deEndDate
            // 
            this.deEndDate.EditValue = null;
            this.deEndDate.Location = new System.Drawing.Point(508, 35);
            this.deEndDate.Name = "deEndDate";
            this.deEndDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.deEndDate.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.deEndDate.Size = new System.Drawing.Size(234, 20);
            this.deEndDate.StyleController = this.layoutControl1;
            this.deEndDate.TabIndex = 5;
            this.deEndDate.DateTimeChanged += new System.EventHandler(this.deEndDate_DateTimeChanged);
            // 
            // deStartDate
            // 
            this.deStartDate.EditValue = null;
            this.deStartDate.Location = new System.Drawing.Point(304, 35);
            this.deStartDate.Name = "deStartDate";
            this.deStartDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.deStartDate.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.deStartDate.Size = new System.Drawing.Size(179, 20);
            this.deStartDate.StyleController = this.layoutControl1;
            this.deStartDate.TabIndex = 4;
            this.deStartDate.DateTimeChanged += new System.EventHandler(this.deStartDate_DateTimeChanged);
            // 
            // Root
            // 
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciStartDate,
            this.emptySpaceItem1,
            this.lciUsers,
            this.lciEndDate,
            this.lciEntities,
            this.layoutControlItem2,
            this.layoutControlItem3,
            this.layoutControlItem1,
            this.sliEntityLock,
            this.sliAuditsValidFrom});
            this.Root.Name = "Root";
            this.Root.Size = new System.Drawing.Size(754, 394);
            this.Root.TextVisible = false;
            // 
            // lciStartDate
            // 
            this.lciStartDate.Control = this.deStartDate;
            this.lciStartDate.Location = new System.Drawing.Point(0, 23);
            this.lciStartDate.Name = "lciStartDate";
            this.lciStartDate.Size = new System.Drawing.Size(475, 24);
            this.lciStartDate.Text = "Search audits from:";
            this.lciStartDate.TextSize = new System.Drawing.Size(289, 13);
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(275, 95);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(346, 26);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // lciUsers
            // 
            this.lciUsers.Control = this.ccbeUsers;
            this.lciUsers.Location = new System.Drawing.Point(0, 47);
            this.lciUsers.Name = "lciUsers";
            this.lciUsers.Size = new System.Drawing.Size(734, 24);
            this.lciUsers.Text = "Include events by the following users:";
            this.lciUsers.TextSize = new System.Drawing.Size(289, 13);
            // 
            // lciEndDate
            // 
            this.lciEndDate.Control = this.deEndDate;
            this.lciEndDate.Location = new System.Drawing.Point(475, 23);
            this.lciEndDate.Name = "lciEndDate";
            this.lciEndDate.Size = new System.Drawing.Size(259, 24);
            this.lciEndDate.Text = "To:";
            this.lciEndDate.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
            this.lciEndDate.TextSize = new System.Drawing.Size(16, 13);
            this.lciEndDate.TextToControlDistance = 5;
            // 
            // lciEntities
            // 
            this.lciEntities.Control = this.ccbeEntities;
            this.lciEntities.Location = new System.Drawing.Point(0, 71);
            this.lciEntities.Name = "lciEntities";
            this.lciEntities.OptionsToolTip.ToolTip = "Only entities that already have audit log entries, will be shown in this selection.  Entities that have not been altered since the activation of the audit log feature, will not show.";
            this.lciEntities.Size = new System.Drawing.Size(734, 24);
            this.lciEntities.Text = "Include events affecting the following database objects:";
            this.lciEntities.TextSize = new System.Drawing.Size(289, 13);
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.sbSearch;
            this.layoutControlItem2.Location = new System.Drawing.Point(621, 95);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(113, 26);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.gridControl1;
            this.layoutControlItem3.Location = new System.Drawing.Point(0, 121);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(734, 236);
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.ceShowTechnical;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 95);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(275, 26);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // sliEntityLock
            // 
            this.sliEntityLock.AllowHotTrack = false;
            this.sliEntityLock.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 12F);
            this.sliEntityLock.AppearanceItemCaption.Options.UseFont = true;
            this.sliEntityLock.Location = new System.Drawing.Point(0, 0);
            this.sliEntityLock.Name = "sliEntityLock";
            this.sliEntityLock.Size = new System.Drawing.Size(734, 23);
            this.sliEntityLock.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
            this.sliEntityLock.TextSize = new System.Drawing.Size(223, 19);
            this.sliEntityLock.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // sliAuditsValidFrom
            // 
            this.sliAuditsValidFrom.AllowHotTrack = false;
            this.sliAuditsValidFrom.Location = new System.Drawing.Point(0, 357);
            this.sliAuditsValidFrom.Name = "sliAuditsValidFrom";
            this.sliAuditsValidFrom.Size = new System.Drawing.Size(734, 17);
            this.sliAuditsValidFrom.Text = " ";
            this.sliAuditsValidFrom.TextSize = new System.Drawing.Size(289, 13);
            // 
            // AuditViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(754, 394);
            this.Controls.Add(this.layoutControl1);
            this.IconOptions.ShowIcon = false;
            this.MinimizeBox = false;
            this.Name = "AuditViewer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Audit Log Viewer";
            this.Load += new System.EventHandler(this.AuditViewer_Load);
            this.Shown += new System.EventHandler(this.AuditViewer_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.gvAuditData)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvChanges)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvAuditLogEntries)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ceShowTechnical.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ccbeEntities.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ccbeUsers.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deEndDate.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deEndDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deStartDate.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deStartDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciStartDate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciUsers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciEndDate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciEntities)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sliEntityLock)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sliAuditsValidFrom)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Control fields created in InitializeComponent and used by the handlers above.
        /// </summary>
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraEditors.CheckedComboBoxEdit ccbeUsers;
        private DevExpress.XtraEditors.DateEdit deEndDate;
        private DevExpress.XtraEditors.DateEdit deStartDate;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraLayout.LayoutControlItem lciStartDate;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.LayoutControlItem lciUsers;
        private DevExpress.XtraLayout.LayoutControlItem lciEndDate;
        private DevExpress.XtraEditors.CheckedComboBoxEdit ccbeEntities;
        private DevExpress.XtraLayout.LayoutControlItem lciEntities;
        private DevExpress.XtraEditors.SimpleButton sbSearch;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraGrid.GridControl gridControl1;
        private DevExpress.XtraGrid.Views.Grid.GridView gvAuditLogEntries;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraGrid.Columns.GridColumn gcAuditEntryId;
        private DevExpress.XtraGrid.Columns.GridColumn gcEntityType;
        private DevExpress.XtraGrid.Columns.GridColumn gcRawAuditData;
        private DevExpress.XtraGrid.Columns.GridColumn gcAuditDate;
        private DevExpress.XtraGrid.Columns.GridColumn gcTablePrimaryKey;
        private DevExpress.XtraGrid.Columns.GridColumn gcUserData;
        private DevExpress.XtraGrid.Columns.GridColumn gcResolvedUserData;
        private DevExpress.XtraGrid.Columns.GridColumn gcAuditItemDescription;
        private DevExpress.XtraGrid.Views.Grid.GridView gvAuditData;
        private DevExpress.XtraGrid.Columns.GridColumn gcSchema;
        private DevExpress.XtraGrid.Columns.GridColumn gcTable;
        private DevExpress.XtraGrid.Columns.GridColumn gcAction;
        private DevExpress.XtraGrid.Columns.GridColumn gcValid;
        private DevExpress.XtraGrid.Views.Grid.GridView gvChanges;
        private DevExpress.XtraEditors.CheckEdit ceShowTechnical;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraGrid.Columns.GridColumn gcAuditDataAction;
        private DevExpress.XtraGrid.Columns.GridColumn gcAuditDataTransactionId;
        private DevExpress.XtraLayout.SimpleLabelItem sliEntityLock;
        private DevExpress.XtraLayout.SimpleLabelItem sliAuditsValidFrom;
    }
}

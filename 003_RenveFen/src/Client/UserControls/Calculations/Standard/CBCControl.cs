/*
 * Shows one company's CBC figures for one tax period in a grid, lets the user edit them, and links
 * grid cells to workbook cells through mappings. CurrentCompanyID and CurrentTaxPeriodID must be
 * set before the control loads, because OnLoad turns them into CalculationID, LockInfo and the
 * window identity before the first refresh. Each refresh posts to CBC/GetCBCXML, and the reply is
 * parsed into LocalData under the keys ProcessUpdateLocalData writes. LoadLists then copies those
 * objects into fields, Workflow sets the toolbar from the options, and DrawGrid fills the grid.
 * Cell edits and mapping changes post to the server with LockInfo, broadcast this screen's
 * identity and reload the grid, while refresh events from other windows either reload the grid or
 * select a cell by item ID and qualifier.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Data.Grid;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Utilities;
using RenveFen.Client.UserControls.Base;
using SpreadsheetGear;
using RenveFen.Data.CalcOptions;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using System.Drawing;
using Color = System.Drawing.Color;
using RenveFen.Utilities.Xml;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.Helpers.Components;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    /// <summary>
    /// The class is not partial, so members used here but not declared, such as LocalData,
    /// LockInfo, ThisLock, ThisWorksheetMappings, ThisWorksheetCells and DrawGrid, come from
    /// MappableControl or its bases.
    /// </summary>
    public class CBCControl : MappableControl
    {
        // Class level variables

        private Guid _CurrentLockID;

        public Guid CurrentLockID
        {
            get
            {
                return _CurrentLockID;
            }

            set
            {
                _CurrentLockID = value;
            }
        }

        private int _CurrentCompanyID;

        /// <summary>
        /// Must be set before the control loads. OnLoad copies it into LockInfo.ItemID and the
        /// identity, and every server call and navigation in this control reads it.
        /// </summary>
        public int CurrentCompanyID
        {
            get
            {
                return _CurrentCompanyID;
            }

            set
            {
                _CurrentCompanyID = value;
            }
        }

        private int _CurrentTaxPeriodID;

        /// <summary>
        /// Also becomes CalculationID in OnLoad. The reuse and refresh checks compare incoming
        /// TaxPeriodID strings with its ToString form, so the match is on exact text; for example,
        /// "42" matches only the value 42.
        /// </summary>
        public int CurrentTaxPeriodID
        {
            get
            {
                return _CurrentTaxPeriodID;
            }

            set
            {
                _CurrentTaxPeriodID = value;
            }
        }

        /// <summary>
        /// Replaced on every LoadLists. Title, Workflow and both calculation selectors read it, so
        /// none of them can be used before the first refresh has filled it.
        /// </summary>
        private GeneralCalcOptions ThisCalcOptions;
        /// <summary>
        /// Both currency fields are cast to the Currency type from the LocalCurrency and
        /// FunctionalCurrency objects parsed from the root node.
        /// </summary>
        private Currency ThisLC;
        private Currency ThisFC;
        /// <summary>
        /// AllowEdit on this record sets the checked state of the Use RenveFen Values button, and
        /// the toggle handler posts its inverse.
        /// </summary>
        private CBC ThisCBC;
        private CBCNote ThisCBCNote;
        /// <summary>
        /// Parsed from inside the CBC element and read only by the group CBC navigation handler.
        /// </summary>
        private Group ThisCBCGroup;

        /// <summary>
        /// Fixed to CBC. The comments registration in OnLoad passes its string form as the
        /// calculation type.
        /// </summary>
        protected override CalculationSelection CurrentCalculationType
        {
            get
            {
                return CalculationSelection.CBC;
            }
        }

        // Flags

        private bool Editable;

        // Class level controls

        private ToolStripMenuItem _MapItem;
        /// <summary>
        /// The mapping menu items are kept in fields so that the Opening handler can change their
        /// Enabled and Visible states, and so that each click handler can reach them after
        /// CreateMappingMenu has built them.
        /// </summary>
        private ToolStripMenuItem _UnmapItem;
        private ToolStripMenuItem _SwapSign;
        private ToolStripMenuItem _SetPercentage;
        private ToolStripMenuItem _viewAuditLog;

        // Constructor

        public CBCControl()
        {
            // Designer setup runs first, because dgvCBC must exist before its click event is wired
            // and the grid is bound.
            InitializeComponent();

            ////////////////////////////////////////////
            // Set up event listener for cell clicks
            ////////////////////////////////////////////

            dgvCBC.CellClick += DgvCBC_CellClick;

            // Set up the calculation type

            CalculationType = "TP";

            // The grid is bound once here. Rows and values arrive later, when OnLoad calls
            // DoRefresh.
            BindToDataGridView(dgvCBC);
        }

        private void DgvCBC_CellClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Each Insert at index 0 pushes the earlier items down, so the final menu order is Map,
        /// Un-map, Swap Sign, Set Percentage, followed by the existing items, with the audit log
        /// last.
        /// </summary>
        private void CreateMappingMenu()
        {
            // Each item gets its handler as it is created. The Opening handler later decides which
            // of them are usable for the clicked cell.
            _MapItem = new ToolStripMenuItem("Map Workbook Cell...");
            _MapItem.Click += MapItem_Click;

            _UnmapItem = new ToolStripMenuItem("Un-map Workbook Cell...");
            _UnmapItem.Click += UnmapItem_Click;

            _SwapSign = new ToolStripMenuItem("Swap Sign");
            _SwapSign.Click += SwapSign_Click;

            _SetPercentage = new ToolStripMenuItem("Set Mapping Percentage...");
            _SetPercentage.Click += SetPercentage_Click;

            // The audit log item is not limited to editable screens. Its Enabled state is set on
            // each opening from whether the current cell has a tag.
            _viewAuditLog = new ToolStripMenuItem("View item audit log...");
            _viewAuditLog.Click += _viewAuditLog_Click;

            new ToolStripSeparator();

            // This must run after the grid exists with its ContextMenuStrip. OnLoad calls it only
            // once, after the first refresh.
            dgvCBC.ContextMenuStrip.Items.Insert(0, _SetPercentage);
            dgvCBC.ContextMenuStrip.Items.Insert(0, _SwapSign);
            dgvCBC.ContextMenuStrip.Items.Insert(0, _UnmapItem);
            dgvCBC.ContextMenuStrip.Items.Insert(0, _MapItem);

            // Appended rather than inserted at 0, so it does not move ahead of the mapping items.
            dgvCBC.ContextMenuStrip.Items.Add(_viewAuditLog);

            // Opening is hooked here rather than in the constructor, because the items it changes
            // exist only after this method has created them.
            dgvCBC.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
        }

        private void _viewAuditLog_Click(object sender, EventArgs e)
        {
            // This relies on the current cell carrying a CellTag. The Opening handler enables this
            // item only for tagged cells.
            CellTag tag = dgvCBC.CurrentCell.Tag as CellTag;
            // The search is limited to the CBCItem entity type and keyed by CBCItemId from the
            // cell tag. The other constructor arguments are passed as null.
            AuditViewer viewer = new AuditViewer(
                new AuditLogSearchParameters(null,
                                             null,
                                             new List<string> { "CBCItem" },
                                             null,
                                             new Dictionary<string, Object> { { "CBCItemId", tag.ItemID } }));
            // The viewer is shown modally with this control as its owner, so the grid cannot be
            // used until it closes.
            viewer.ShowDialog(this);
        }

        public override string Title
        {
            get
            {
                // Reads the options loaded by LoadLists. Before the first refresh ThisCalcOptions
                // is null, so this getter throws.
                return ThisCalcOptions.Title;
            }
        }

        // Load the control

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                // The base load runs first, so anything it prepares is in place before this
                // control's lock and refresh steps.
                base.OnLoad(e);

                // CalculationID and LockInfo are set before DoRefresh because LoadLists sends
                // LockInfo to the server and the grid uses CalculationID.
                CalculationID = CurrentTaxPeriodID;

                // The lock is keyed to the company rather than to the tax period: calculation type
                // Company, item CurrentCompanyID, screen CBC.
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "CBC";

                // If this refresh throws, control jumps to the catch below. The identity is then
                // not built, the mapping menu is not created and comments are not registered.
                DoRefresh();

                // Convert CompanyGroups to an array of strings

                string CompanyGroupIDs = string.Empty;

                // Group IDs are joined with commas; for example, groups 3 and 7 give "3,7". With
                // no groups the value stays empty, because Aggregate on an empty list throws.
                List<string> CompanyGroupIDsToSend = this.ThisCompanyGroups.Select(g => g.ID.ToString()).ToList();

                if (CompanyGroupIDsToSend.Count > 0)
                {
                    CompanyGroupIDs = CompanyGroupIDsToSend.Aggregate((a, b) => a + "," + b);
                }

                // Setup Identity

                _identity = new Dictionary<string, string>
                {
                    ["GroupID"] = CompanyGroupIDs,
                    ["CompanyID"] = CurrentCompanyID.ToString(),
                    ["TaxPeriodID"] = CurrentTaxPeriodID.ToString(),
                    ["Window"] = "CBC"
                };

                // Runs only after DoRefresh, so the grid's ContextMenuStrip is in place when items
                // are inserted into it.
                CreateMappingMenu();

                // Register Comments

                CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvCBC, CurrentCalculationType.ToString(), "Template", Grid, this);
            }
            catch (Exception ex)
            {
                // Any failure during loading is reported and swallowed, and the control stays open
                // in whatever state it had reached.
                Program.HandleError(ex);
            }
        }

        // Refresh the control

        public override void DoRefresh()
        {
            // Lists must load before the grid is drawn, since the grid and menu states read the
            // options parsed here.
            LoadLists();

            // The true argument asks DrawGrid for a full redraw. During that redraw the
            // value-changed handler ignores the values being written.
            PopulateGrid(true);

            // The base refresh runs last, after this control's data and grid are current.
            base.DoRefresh();
        }

        // Can this control be re-used

        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            // The base match is tried first. Otherwise an explicit CBC request for the same tax
            // period reuses this control, whatever company ID was passed.
            bool result = base.CanBringToFront(matchList);
            // The nested checks all have to pass. A missing matchList, a RequestedWindowType other
            // than CBC or a missing TaxPeriodID leaves the base result unchanged.
            try
            {
                if (!result)
                {
                    if (matchList != null)
                    {
                        if (matchList.ContainsKey("RequestedWindowType"))
                        {
                            // Specific CBC edit

                            if (matchList["RequestedWindowType"] == "CBC")
                            {
                                if (matchList.ContainsKey("TaxPeriodID"))
                                {
                                    // The string comparison is ordinal and case-sensitive, so
                                    // "042" does not match a tax period of 42.
                                    if (matchList["TaxPeriodID"] == this.CurrentTaxPeriodID.ToString())
                                    {
                                        result = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }

            // The result is returned even after an exception, so a failed check counts as no match
            // unless the base call had already matched.
            return result;
        }

        // Handle refresh events

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                // The base handler always runs first. The checks below only decide whether this
                // control also reloads or selects a cell.
                base.RefreshForm(sender, e);

                // The two flags are independent. One event can set both, and then the grid reloads
                // before the cell is selected.
                bool DoFullRefresh = false;
                bool DoRefreshItem = false;

                // Is it a mapping change

                if (e.Objects != null)
                {
                    if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES"))
                    {
                        // A mapping-value update reloads the grid only when IsMatch accepts the
                        // event's keys for this screen.
                        if (this.IsMatch(e.Objects))
                        {
                            DoFullRefresh = true;
                        }
                    }

                    // Navigation targets this screen only when the event's TaxPeriodID matches the
                    // current one. Other tax periods are ignored here.
                    if (e.Objects.ContainsKey("CBC-NAVIGATE"))
                    {
                        if (e.Objects.ContainsKey("TaxPeriodID"))
                        {
                            if (e.Objects["TaxPeriodID"] == this.CurrentTaxPeriodID.ToString())
                            {
                                DoRefreshItem = true;
                            }
                        }
                    }

                    // Check for specific item changes

                    string objectToCheck = string.Empty;

                    // When a Window key is present, any value other than CTC or ITL returns from
                    // the handler before either flag is acted on. For example, an event with
                    // UPDATE-MAPPING-VALUES and Window set to CBC reloads nothing. Without a
                    // Window key, the flags stand as set above.
                    if (e.Objects.ContainsKey("Window"))
                    {
                        objectToCheck = e.Objects["Window"];

                        switch (objectToCheck)
                        {
                            // CTC and ITL changes for this same tax period reload the whole grid.
                            // Changes for other tax periods fall through to the flags already set.
                            case "CTC":
                            case "ITL":

                                if (e.Objects.ContainsKey("TaxPeriodID"))
                                {
                                    objectToCheck = e.Objects["TaxPeriodID"];

                                    if (objectToCheck == this.CurrentTaxPeriodID.ToString())
                                    {
                                        DoFullRefresh = true;
                                    }
                                }

                                break;

                            default:

                                // Just ignore the rest as we don't need to do anything if the note and the item value changed at the same time.
                                // If we refresh the note, it will refresh both without problem. If we refresh the item value, it will cause the note
                                // to not refresh as it has set it's value to the table value. This will then cause the back end to update the damn
                                // note, only to set the value to the displayed value rather than overwriting it with the actual value.

                                return;
                        }
                    }
                }

                // A full reload reruns LoadLists, so options, flags and the lock are refreshed
                // along with the grid.
                if (DoFullRefresh)
                {
                    DoRefresh();
                }

                if (DoRefreshItem)
                {
                    // A CBC-NAVIGATE for this tax period must also carry ItemID and Qualifier. A
                    // missing key throws and is reported through HandleError, and no cell is
                    // selected.
                    long itemID = Convert.ToInt64(e.Objects["ItemID"]);
                    string qualifier = e.Objects["Qualifier"];
                    // This runs after any full reload, so the selection is made on the freshly
                    // drawn grid.
                    SelectCell(itemID, qualifier);
                }
            }
            catch (Exception ex)
            {
                // Errors, including a missing ItemID or Qualifier key, are reported without
                // rethrowing, so the event source is not interrupted.
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Currencies and the note are read from the root node, while the group is read from inside
        /// the CBC element.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            // Call base method self

            Dictionary<string, object> localData = base.ProcessUpdateLocalData(data);

            // With no data, only the base entries are returned and none of the keys read by
            // LoadLists are added.
            if (data == null)

            {
                // Returning early skips every key below. LoadLists would then find none of the
                // keys it expects.
                return localData;
            }

            // These key names must match the ones LoadLists reads back, including the space in
            // "CBC Group", or the lookups there fail.
            localData["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<GeneralCalcOptions>(data);
            localData["LocalCurrency"] = XmlHelpers.ParseAndCreateFromXML<LocalCurrency>(data);
            localData["FunctionalCurrency"] = XmlHelpers.ParseAndCreateFromXML<FunctionalCurrency>(data);

            // The new CBC instance is created only to read its XmlElementName. When no such
            // element exists, SelectSingleNode returns null and that null is passed on to the two
            // calls below.
            XPathNavigator CBCData = data.SelectSingleNode(new CBC().XmlElementName);

            // The CBC record itself is created from the selected element, while the group is
            // parsed from within it. The note is read from the root node instead.
            localData["CBC"] = XmlHelpers.CreateFromXML<CBC>(CBCData);
            localData["CBC Group"] = XmlHelpers.ParseAndCreateFromXML<Group>(CBCData);
            localData["CBCNote"] = XmlHelpers.ParseAndCreateFromXML<CBCNote>(data);

            return localData;
        }

        /// <summary>
        /// Adds each row's Annotation, parsed from that row's XML, on top of the base row data. The
        /// row index is only passed through to the base.
        /// </summary>
        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            // Call base method self

            Dictionary<string, object> rowData = base.ProcessRowLocalData(rowIndex, data);

            if (data == null)

            {
                return rowData;
            }

            // A row with XML always gets an Annotation entry. A row without XML has only the base
            // entries.
            rowData["Annotation"] = XmlHelpers.ParseAndCreateFromXML<Annotation>(data);

            return rowData;
        }

        // Exporting

        protected override object GetPrintExportOptions()
        {
            // An empty dictionary is returned, so no calculation has extra print or export options
            // here.
            var exportDictionary = new Dictionary<CalculationSelection, string>();

            return exportDictionary;
        }

        /// <summary>
        /// The royalty option is offered only when the calculation options allow royalties,
        /// matching the visibility of the royalties menu.
        /// </summary>
        protected override CalculationSelection GetSelectPrintCalculations()
        {
            var selector = new AccCalculationSelector()
            {
                AllowCBC = true,
                AllowRoyalty = ThisCalcOptions.RoyaltyAvailable
            };

            // Closing the dialog any way other than OK returns None, which the caller treats as
            // nothing selected.
            if (selector.ShowDialog(this) != DialogResult.OK)
            {
                return CalculationSelection.None;
            }

            return selector.SelectedCalculations;
        }

        protected override CalculationSelection GetSelectExportCalculations()
        {
            // Export offers the same choices as print, plus the workbook.
            var selector = new AccCalculationSelector()
            {
                AllowCBC = true,
                AllowRoyalty = ThisCalcOptions.RoyaltyAvailable,
                AllowWorkbook = true
            };

            if (selector.ShowDialog(this) != DialogResult.OK)
            {
                return CalculationSelection.None;
            }

            return selector.SelectedCalculations;
        }

        protected override string GetIndividualExportFileName()
        {
            // Underscores in the calculation type become spaces; for example, a type value of
            // "A_B" yields "<company> - A B - <period>.xlsx".
            return ThisCompany.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " + ThisTaxPeriod.Description + ".xlsx";
        }

        protected override string GetWorkbookExportFileName()
        {
            // The workbook file name is fixed text between the company name and the period, for
            // example "<company> - Workbook - <period>.xlsx".
            return ThisCompany.Name + " - Workbook - " + ThisTaxPeriod.Description + ".xlsx";
        }

        protected override string GetCombinedExportFileName()
        {
            // The combined file omits the calculation type, giving "<company> - <period>.xlsx".
            return ThisCompany.Name + " - " + ThisTaxPeriod.Description + ".xlsx";
        }

        // Specific Functions

        private void LoadLists()
        {
            // The server response fills LocalData, and LockInfo.LockID takes the lock returned
            // with it. The later calls therefore send the lock granted by this load.
            ParseReceivedXML(Helpers.Utils.ServerPostCall<string>("CBC/GetCBCXML",
                new Dictionary<string, object>
                {
                    ["CompanyID"] = CurrentCompanyID,
                    ["TaxPeriodID"] = CurrentTaxPeriodID,
                    ["LockInfo"] = LockInfo,
                    ["Roles"] = Program.Roles
                }));

            LockInfo.LockID = ThisLock.ID;

            // Calcuation Options

            ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
            // If the reply carried no data, ProcessUpdateLocalData added none of these keys, so
            // these lookups cannot find them and the refresh fails here.
            ThisLC = (Currency)LocalData["LocalCurrency"];
            ThisFC = (Currency)LocalData["FunctionalCurrency"];
            ThisCBC = (CBC)LocalData["CBC"];
            ThisCBCNote = (CBCNote)LocalData["CBCNote"];
            // All six fields are replaced together, so after a successful load they describe the
            // same server reply.
            ThisCBCGroup = (Group)LocalData["CBC Group"];

            // Setup

            Workflow();
        }

        private void Workflow()
        {
            // Layout is resumed in finally so the toolbar is not left suspended if the options are
            // incomplete.
            try
            {
                // The toolbar layout is suspended while several items change Enabled, Visible or
                // text, so it is laid out once at the end.
                tsMain.SuspendLayout();

                // Enable/Disable Menus

                groupToolStripMenuItem.Enabled = ThisCalcOptions.GroupsAvailable;
                // GL Recon is disabled rather than hidden, whereas the royalty and trial balance
                // menus below are hidden entirely when unavailable.
                glReconToolStripMenuItem.Enabled = ThisCalcOptions.GLRAvailable;
                royaltiesToolStripMenuItem.Visible = ThisCalcOptions.RoyaltyAvailable;
                trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;

                // Populate State

                txtState.Text = ThisCalcOptions.State;

                // Set editable flag

                Editable = ThisCalcOptions.Editable;

                // Check use RenveFen Values

                renveFenValuesToolstripButton.Checked = !ThisCBC.AllowEdit;
            }
            finally
            {
                // ResumeLayout without arguments also performs the pending layout.
                tsMain.ResumeLayout();
            }
        }

        // Grid Stuff

        private void PopulateGrid(bool doRedraw)
        {
            // Kept as one call so that every refresh path draws the same grid through DrawGrid.
            DrawGrid(dgvCBC, doRedraw);
        }

        /// <summary>
        /// Decides whether a cell takes part in mapping and navigation. Cells without a tag are
        /// never input cells.
        /// </summary>
        private bool IsInputTag(CellTag tag)
        {
            if (tag == null)
            {
                return false;
            }

            // CellType.CBCNoteMultiline fails the check even though its name starts with "CBC".
            // For example, CBCRelatedParty passes, while a type whose name starts "Cbc" does not.
            CellType tp = tag.CellType;
            // The test relies on the enum member name. Any CellType whose name starts with "CBC"
            // counts as an input cell, except CBCNoteMultiline, which is edited but never mapped. The
            // prefix check is ordinal, so it is case-sensitive.
            if (!tp.ToString().StartsWith("CBC", StringComparison.Ordinal) || tag.CellType == CellType.CBCNoteMultiline)
            {
                return false;
            }
            // Passing this check does not make a cell editable. MapItem can still be disabled for
            // read-only cells.
            return true;
        }

        /// <summary>
        /// Nothing happens if the grid is already mid-redraw. Otherwise all current selections are
        /// cleared, and the first input cell whose ItemID matches and whose column fits the
        /// qualifier becomes the current cell and is scrolled into view.
        /// </summary>
        private void SelectCell(long itemID, string qualifier)
        {
            if (!dgvCBC.Redrawing)
            {
                // Redraw mode here keeps the cell-value handler from acting on the selection
                // changes.
                dgvCBC.BeginRedraw();
                try
                {
                    // Selections are cleared before any match is looked for, so a navigation that
                    // finds nothing leaves no cell selected.
                    foreach (DataGridViewCell cell in dgvCBC.SelectedCells)
                    {
                        cell.Selected = false;
                    }

                    // The scan runs row by row and then column by column, so the first match in
                    // that order wins.
                    for (int r = 0; r < dgvCBC.Rows.Count; r++)
                    {
                        for (int c = 0; c < dgvCBC.Columns.Count; c++)
                        {
                            var cell = dgvCBC.Rows[r].Cells[c];

                            // Null cells and untagged cells are skipped before the tag is
                            // inspected.
                            if (cell == null)
                            {
                                continue;
                            }

                            var tag = cell.Tag as CellTag;

                            if (tag == null)
                            {
                                continue;
                            }

                            if (!IsInputTag(tag))
                            {
                                continue;
                            }

                            // ItemID is nullable, and a null ItemID never equals the requested ID,
                            // so untagged items cannot be selected.
                            if (tag.ItemID == itemID)
                            {
                                var column = dgvCBC.Columns[c];

                                bool doSelect = false;

                                // These qualifier-to-column pairs are the inverse of _GetQualifier
                                // and must be kept in step with it. An unknown qualifier selects
                                // nothing.
                                switch (qualifier)
                                {
                                    // For example, qualifier "URP" with item 12 selects the
                                    // UnrelatedParty cell in the first row whose tag carries
                                    // ItemID 12.
                                    case "URP":

                                        if (column.Name == "UnrelatedParty")
                                        {
                                            doSelect = true;
                                        }

                                        break;

                                    case "RP":

                                        if (column.Name == "RelatedParty")
                                        {
                                            doSelect = true;
                                        }

                                        break;

                                    case "PBT":

                                        if (column.Name == "ProfitBeforeTax")
                                        {
                                            doSelect = true;
                                        }

                                        break;

                                    case "ITP":

                                        if (column.Name == "IncomeTaxPaid")
                                        {
                                            doSelect = true;
                                        }

                                        break;

                                    case "ITA":

                                        if (column.Name == "IncomeTaxAccrued")
                                        {
                                            doSelect = true;
                                        }

                                        break;

                                    case "SC":

                                        if (column.Name == "StatedCapital")
                                        {
                                            doSelect = true;
                                        }

                                        break;

                                    case "AE":

                                        if (column.Name == "AccumulatedEarnings")
                                        {
                                            doSelect = true;
                                        }

                                        break;

                                    case "NOE":

                                        if (column.Name == "NumberOfEmployees")
                                        {
                                            doSelect = true;
                                        }

                                        break;

                                    case "TA":

                                        if (column.Name == "TangibleAssets")
                                        {
                                            doSelect = true;
                                        }

                                        break;
                                }

                                if (doSelect)
                                {
                                    // Setting CurrentCell makes the grid's active cell the match,
                                    // and FirstDisplayedCell scrolls it into view.
                                    cell.Selected = true;
                                    dgvCBC.CurrentCell = cell;
                                    dgvCBC.FirstDisplayedCell = cell;
                                    // Returning here stops the scan at the first match. The
                                    // finally block still ends the redraw.
                                    return;
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // EndRedraw runs even on the early return after a match, so the grid always
                    // leaves redraw mode.
                    dgvCBC.EndRedraw();
                }
            }
        }

        // Menu Events

        private void ctcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each navigation handler wraps its call, so a failure is reported through HandleError
            // rather than escaping the click event.
            try
            {
                // CTC is opened by the calculation's ID rather than by tax period, and no lock ID
                // is passed to it.
                Program.MainTCForm.ShowCTC(CurrentCompanyID, ThisCalculation.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void rtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The royalty windows get the company, the tax period and the lock ID held by this
                // screen.
                Program.MainTCForm.ShowRTC(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void dtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // DTC also receives whether opening balances have been entered for this
                // calculation.
                Program.MainTCForm.ShowDTC(CurrentCompanyID, CurrentTaxPeriodID, ThisCalculation.OpeningBalancesEntered, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void itlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The ITL menu item opens the window through ShowCTL.
                Program.MainTCForm.ShowCTL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void rtlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowRTL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void reconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Recon, GL Recon, Journal, Trial Balance and Workbook all take the same company,
                // tax period and lock arguments.
                Program.MainTCForm.ShowRecon(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void glReconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGLR(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void journalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowJournal(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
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
                Program.MainTCForm.ShowTrialBalance(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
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
                // Opens the workbook without a sheet location. Double-clicking a mapped cell opens
                // it at the mapped cell instead.
                Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        // Disclosure Menu

        private void deferredTaxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The Deferred Tax item opens ShowDDT, and the Income Statement item below opens
                // ShowDISBS.
                Program.MainTCForm.ShowDDT(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void incomeStatementToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowDISBS(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void groupDTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Group views cover the span from the tax year's start to this tax period's end,
                // with times removed.
                Program.MainTCForm.ShowGroupDDT(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void groupISToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Passes the same company groups and date span as the group deferred tax view.
                Program.MainTCForm.ShowGroupDISBS(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void groupITLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Uses the same arguments as the other group views, so all of them share one date
                // range.
                Program.MainTCForm.ShowGroupCTL(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void groupCBCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The group CBC view uses the whole tax year and the group parsed from the CBC
                // data, not the company's groups.
                Program.MainTCForm.ShowGroupCBC(ThisCBCGroup.ID, ThisTaxYear.StartDate, ThisTaxYear.EndDate, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        // Print button

        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                // Prints this calculation directly with no selection dialog. The split button's
                // drop-down offers the selection path.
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
                // The selection path can include other calculations, chosen in the dialog that
                // GetSelectPrintCalculations opens.
                PrintSelectedCalculations();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        // Export Button

        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                // Exports this calculation only. Naming comes from GetIndividualExportFileName.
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
                // The selection path can include the workbook, which GetSelectExportCalculations
                // allows.
                ExportSelectedCalculations();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        // Review Comments

        private void btnReviewComment_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                // Rows without a calculation group have nowhere to attach a review comment, so
                // nothing is opened.
                Row row = dgvCBC.CurrentRow.Tag as Row;

                if (!row.CalculationGroup.HasValue)
                {
                    return;
                }

                // The comment is attached to the row's calculation group and item under the CBC
                // screen name.
                Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, CurrentTaxPeriodID, "CBC", row.CalculationGroup.Value, row.CalculationItem);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void reviewCommentShowAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Lists review comments for the whole company and tax period, not just the current
                // row.
                var blank = new AccAllReviewComments() { CurrentCompanyID = CurrentCompanyID, CurrentTaxPeriodID = CurrentTaxPeriodID };
                blank.ShowDialog(this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        // renveFenValuesToolstripButton Button

        private void renveFenValuesToolstripButton_Click(object sender, EventArgs e)
        {
            // The server receives the opposite of the current AllowEdit, so each click toggles it.
            // The refresh then re-reads the flag and the button state.
            try
            {
                // The update carries the tax period, the inverted flag and the current lock. The
                // reply is not read.
                var x = Helpers.Utils.ServerPostCall<string>("CBC/UpdateAllowEdit",
                    new Dictionary<string, object>
                    {
                        ["TaxPeriodID"] = CurrentTaxPeriodID,
                        ["AllowEdit"] = !ThisCBC.AllowEdit,
                        ["LockInfo"] = LockInfo
                    });

                // The reload brings back the new AllowEdit, which Workflow applies to the button's
                // checked state.
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnShowMappings_Click(object sender, EventArgs e)
        {
            try
            {
                // Only mappings whose ItemType starts with "CBC", compared ordinally, are listed,
                // so mappings from other screens are left out.
                MappingLister ml = new MappingLister()
                {
                    CurrentCompanyID = CurrentCompanyID,

                    CurrentCalulationType = "TP",
                    CurrentCalculationID = CurrentTaxPeriodID,

                    ThisWorksheetCells = ThisWorksheetCells,

                    DGV = dgvCBC,
                    CurrentMappings = ThisWorksheetMappings.Where(m => m.ItemType.StartsWith("CBC", StringComparison.Ordinal)).ToList()
                };

                // Cancelling the lister leaves the current selection untouched.
                if (ml.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                long itemID = ml.SelectedMapping.ItemID;

                // Item2 of the decoded tag is the qualifier that SelectCell expects.
                var tag = SelectHelper.DecodeTag(ml.SelectedMapping.ItemType);
                // Navigation reuses SelectCell, so a qualifier it does not know selects nothing
                // but still clears the current selection.
                SelectCell(itemID, tag.Item2);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Maps a grid column to the short qualifier used in mapping tags, for example
        /// TangibleAssets to "TA". Columns outside this list throw, so every input column must
        /// appear here and in SelectCell.
        /// </summary>
        private string _GetQualifier(string colName)
        {
            // The comparison is exact and case-sensitive on the grid column name. The same names
            // also build the update endpoints in the value-changed handler.
            switch (colName)
            {
                case "UnrelatedParty":
                    {
                        return "URP";
                    }

                case "RelatedParty":
                    {
                        return "RP";
                    }

                case "ProfitBeforeTax":
                    {
                        return "PBT";
                    }

                case "IncomeTaxPaid":
                    {
                        return "ITP";
                    }

                case "IncomeTaxAccrued":
                    {
                        return "ITA";
                    }

                case "StatedCapital":
                    {
                        return "SC";
                    }

                case "AccumulatedEarnings":
                    {
                        return "AE";
                    }

                case "NumberOfEmployees":
                    {
                        return "NOE";
                    }

                case "TangibleAssets":
                    {
                        return "TA";
                    }
            }

            // MapItem, UnmapItem, SwapSign, SetPercentage and the double-click handler catch this
            // and report it through HandleError.
            throw new Exception("Unknown column name: " + colName);
        }

        /// <summary>
        /// Every item is reset on each opening, so a state left from a previously clicked cell
        /// never carries over.
        /// </summary>
        private void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _MapItem.Enabled = false;
            _UnmapItem.Enabled = false;

            _SwapSign.Visible = false;
            _SetPercentage.Visible = false;

            // The audit log needs only a tagged cell, even when the screen is not editable.
            _viewAuditLog.Enabled = dgvCBC.CurrentCell?.Tag != null;

            // When the screen is not editable, the mapping items stay in the reset state, with Map
            // and Un-map disabled and the other two hidden.
            if (Editable && dgvCBC.CurrentCell != null)
            {
                var cell = dgvCBC.CurrentCell;
                // This is a hard cast. A null Tag gives null, which IsInputTag rejects, while a
                // Tag of another type would throw here.
                var tag = (CellTag)cell.Tag;

                if (IsInputTag(tag))
                {
                    // A cell with no ItemID is looked up as item 0.
                    long itemID = tag.ItemID ?? 0L;
                    string qualifier = _GetQualifier(dgvCBC.Columns[cell.ColumnIndex].Name);
                    // The lookup key is the "CBC" prefix, the column qualifier and the item ID.
                    // For example, item 12 in column TangibleAssets looks up "CBC" / "TA" / 12.
                    var mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "CBC", qualifier, itemID);

                    // IsPopulated on the lookup result is what separates an existing mapping from
                    // none.
                    _UnmapItem.Enabled = mapping.IsPopulated;
                    // Map and Un-map are mutually exclusive. Swap Sign and percentage are shown
                    // only when a mapping exists to act on.
                    _MapItem.Enabled = !_UnmapItem.Enabled;

                    _SwapSign.Visible = _UnmapItem.Enabled;
                    _SetPercentage.Visible = _UnmapItem.Enabled;

                    // A read-only cell can still be un-mapped, but a new mapping cannot be added
                    // to it.
                    if (cell.ReadOnly)
                    {
                        _MapItem.Enabled = false;
                    }
                }
            }
        }

        private void MapItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The handlers act on the grid's current cell, which is the cell the context menu
                // was opened over only if the click also made it current.
                var cell = dgvCBC.CurrentCell;
                var tag = (CellTag)cell.Tag;
                if (IsInputTag(tag))
                {
                    // A new mapping is tagged "CBC" plus the column qualifier, and is looked up
                    // the same way when opening the menu, un-mapping, swapping sign and setting a
                    // percentage.
                    long itemID = tag.ItemID ?? 0L;
                    string qualifier = _GetQualifier(dgvCBC.Columns[cell.ColumnIndex].Name);
                    // The tag built here has to match the one SelectDetail and
                    // SelectHelper.DecodeTag work with, so the other handlers and the mappings
                    // list can find this mapping.
                    string itemType = SelectHelper.CreateTag("CBC", qualifier);

                    // The selector receives every loaded mapping, not only the CBC ones, and
                    // WorkbookCalcID ties it to this calculation's workbook.
                    var ml = new MappingSelector()
                    {
                        CurrentCompanyID = CurrentCompanyID,
                        CurrentCalculationType = "TP",
                        CurrentCalculationID = CurrentTaxPeriodID,
                        CurrentMappings = ThisWorksheetMappings,
                        WorkbookCalcID = ThisCalculation.ID
                    };

                    // Cancelling returns before any server call, so nothing changes and nothing is
                    // broadcast.
                    if (ml.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }

                    // The chosen worksheet cell's ID is sent as Row, together with the item type
                    // and item ID of the grid cell.
                    Helpers.Utils.ServerPostCall<string>("CBC/AddMapping",
                        new Dictionary<string, object>
                        {
                            ["TaxPeriodID"] = CurrentTaxPeriodID,
                            ["ItemType"] = itemType,
                            ["ItemID"] = itemID,
                            ["Row"] = ml.SelectedCell.ID,
                            ["LockInfo"] = LockInfo
                        });

                    // Other windows are told the mappings changed for this calculation type and
                    // ID. Then this screen's identity is broadcast and the grid reloads.
                    var data = new RefreshData("CBCEditor-MapItem")
                    {
                        "UPDATE-MAPPINGS",
                        { "CalculationType", CalculationType },
                        { "CalculationID", CalculationID.ToString() }
                    };
                    // The mapping broadcast goes out before the identity broadcast, and this
                    // screen reloads last, so it reads the mapping the server has just stored.
                    Program.DoRefresh(data);
                    Program.DoRefresh(this.Identity);
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void UnmapItem_Click(object sender, EventArgs e)
        {
            try
            {
                var cell = dgvCBC.CurrentCell;
                var tag = (CellTag)cell.Tag;
                if (IsInputTag(tag))
                {
                    long itemID = tag.ItemID ?? 0L;
                    string qualifier = _GetQualifier(dgvCBC.Columns[cell.ColumnIndex].Name);
                    // The menu offers Un-map only when this lookup found a populated mapping.
                    var mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "CBC", qualifier, itemID);

                    // The mapping is removed by its ID through the Workbook endpoint, while adding
                    // goes through the CBC endpoint.
                    Helpers.Utils.ServerPostCall<string>("Workbook/DeleteMapping",
                        new Dictionary<string, object>
                        {
                            ["MappingID"] = mapping.ID,
                            ["LockInfo"] = LockInfo
                        });

                    // This uses the same UPDATE-MAPPINGS message as mapping, under its own source
                    // name.
                    var data = new RefreshData("CBCEditor-UnmapItem")
                    {
                        "UPDATE-MAPPINGS",
                        { "CalculationType", CalculationType },
                        { "CalculationID", CalculationID.ToString() }
                    };
                    Program.DoRefresh(data);
                    Program.DoRefresh(this.Identity);
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void SwapSign_Click(object sender, EventArgs e)
        {
            try
            {
                var cell = dgvCBC.CurrentCell;
                var tag = (CellTag)cell.Tag;
                if (IsInputTag(tag))
                {
                    // The int literal 0 converts to long, so this matches the 0L used by the other
                    // handlers.
                    long itemID = tag.ItemID ?? 0;
                    string qualifier = _GetQualifier(dgvCBC.Columns[cell.ColumnIndex].Name);
                    var mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "CBC", qualifier, itemID);

                    // Only the mapping ID and lock are sent, and the server flips the sign.
                    Helpers.Utils.ServerPostCall<string>("Workbook/SwapMappingSign",
                        new Dictionary<string, object>
                        {
                            ["MappingID"] = mapping.ID,
                            ["LockInfo"] = LockInfo
                        });

                    // Unlike mapping and un-mapping, no UPDATE-MAPPINGS message is sent here. Only
                    // this screen's identity is broadcast before the reload.
                    Program.DoRefresh(this.Identity);
                    DoRefresh();
                }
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
                var cell = dgvCBC.CurrentCell;
                var tag = (CellTag)cell.Tag;
                if (IsInputTag(tag))
                {
                    long itemID = tag.ItemID ?? 0L;
                    string qualifier = _GetQualifier(dgvCBC.Columns[cell.ColumnIndex].Name);
                    var mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "CBC", qualifier, itemID);

                    // The dialog starts from the current percentage. Cancelling leaves the mapping
                    // untouched and sends nothing.
                    var form = new MappingPercentage() { Percentage = mapping.Percentage };
                    if (form.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }

                    // The percentage from the dialog is sent as entered. Its range is whatever
                    // MappingPercentage allows.
                    Helpers.Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage",
                        new Dictionary<string, object>
                        {
                            ["MappingID"] = mapping.ID,
                            ["Percentage"] = form.Percentage,
                            ["LockInfo"] = LockInfo
                        });

                    // As with swapping the sign, only this screen's identity is broadcast, and
                    // then the grid reloads.
                    Program.DoRefresh(this.Identity);
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void dgvCBC_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // The event's row and column indexes are not used. The handler works on the grid's
                // current cell, which the double-click has made current.
                var cell = dgvCBC.CurrentCell;
                var tag = (CellTag)cell.Tag;
                if (IsInputTag(tag))
                {
                    long itemID = tag.ItemID ?? 0L;
                    string qualifier = _GetQualifier(dgvCBC.Columns[cell.ColumnIndex].Name);
                    var mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "CBC", qualifier, itemID);

                    // Double-clicking jumps to the workbook only when the cell is mapped and its
                    // worksheet row is found among the loaded cells.
                    if (mapping.IsPopulated)
                    {
                        var wc = ThisWorksheetCells.Where(c => c.ID == mapping.WorksheetRow).FirstOrDefault();
                        if (wc.IsPopulated)
                        {
                            // Passing SheetLocation makes the workbook open at the mapped cell,
                            // unlike the plain Workbook menu item.
                            Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, wc.SheetLocation);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void dgvCBC_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // DrawGrid sets cell values while the grid is redrawing. Skipping those changes
                // stops a redraw from posting every value back to the server.
                if (!dgvCBC.Redrawing)
                {
                    // The event's own indexes pick the cell, so the changed cell is used even if
                    // the current cell has moved.
                    var cell = dgvCBC.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    var tag = (CellTag)cell.Tag;
                    var itemID = tag.ItemID;
                    // A cell whose tag has no ItemID posts nothing and triggers no refresh.
                    if (itemID != null)
                    {
                        var column = dgvCBC.Columns[e.ColumnIndex];

                        switch (tag.CellType)
                        {
                            case CellType.CBCUnrelatedParty:
                            case CellType.CBCRelatedParty:
                            case CellType.CBCProfitBeforeTax:
                            case CellType.CBCIncomeTaxPaid:
                            case CellType.CBCIncomeTaxAccrued:
                            case CellType.CBCStatedCapital:
                            case CellType.CBCAccumulatedEarnings:
                            case CellType.CBCTangibleAssets:
                                {
                                    // The line-mode selector cells above PBT, tax paid and tax
                                    // accrued carry the same tags but hold the mode's character;
                                    // only the value cells (boxed decimals) are posted.
                                    if (!(cell.Value is decimal val2)) break;
                                    // The server action name comes from the grid column name. For
                                    // example, column ProfitBeforeTax posts to
                                    // CBC/UpdateProfitBeforeTax, so renaming a column changes the
                                    // endpoint it calls.
                                    string fname = "Update" + column.Name;

                                    Helpers.Utils.ServerPostCall<string>("CBC/" + fname,
                                                                         new Dictionary<string, object>
                                                                         {
                                                                               ["TaxPeriodID"] = CurrentTaxPeriodID,
                                                                               ["Value"] = val2,
                                                                               ["LockInfo"] = LockInfo
                                                                         });

                                    break;
                                }

                            // Whole-number cells must hold a boxed int, so a decimal value here
                            // would fail the cast.
                            case CellType.CBCNumberOfEmployees:
                                {
                                    // A cleared employee count leaves Value null, and unboxing
                                    // null to int throws. The catch below then reports the error
                                    // and reloads the grid.
                                    int val2 = (int)cell.Value;
                                    string fname = "Update" + column.Name;

                                    Helpers.Utils.ServerPostCall<string>("CBC/" + fname,
                                                                         new Dictionary<string, object>
                                                                         {
                                                                               ["TaxPeriodID"] = CurrentTaxPeriodID,
                                                                               ["Value"] = val2,
                                                                               ["LockInfo"] = LockInfo
                                                                         });

                                    break;
                                }

                            // Notes are saved against the note's own ID, not the tax period. A
                            // null ItemID is sent as 0.
                            case CellType.CBCNoteMultiline:
                                {
                                    // A cleared note gives a null Value, which the string cast
                                    // passes through, so null is sent as the note.
                                    string val2 = (string)cell.Value;

                                    Helpers.Utils.ServerPostCall<string>("CBC/UpdateCBCNote",
                                                                         new Dictionary<string, object>
                                                                         {
                                                                             ["CBCNoteID"] = tag.ItemID ?? 0L,
                                                                             ["Note"] = val2,
                                                                             ["LockInfo"] = LockInfo
                                                                         });
                                    break;
                                }

                            // Cell types not listed are display-only. Return before the refresh so
                            // nothing is posted or reloaded.
                            default:
                                {
                                    return;
                                }
                        }

                        // Other open windows for this identity are told first, then this grid
                        // reloads from the server so derived figures pick up the new value.
                        Program.DoRefresh(this.Identity);
                        // The reload redraws the grid, and the Redrawing check above stops the
                        // values written by the redraw from being posted again.
                        DoRefresh();
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
                // Refresh only after the error has been reported, so the grid shows whatever the
                // server now holds instead of the rejected edit.
                DoRefresh(); // Refresh in case the error caused db calc to change and not update screen
            }
        }

        private void dgvCBC_SelectionChanged(object sender, EventArgs e)
        {
            // Runs on every selection change, including the changes SelectCell makes while it
            // clears and picks cells.
            SetNumOp(dgvCBC);
        }

        #region "Disposed"

        protected override void Dispose(bool disposing)
        {
            // Only the designer's components container is disposed here. The base Dispose handles
            // the child controls, including the grid and toolbar.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region "Component Designer generated code"

        // Required by the Component Designer

        private IContainer components;
        private ToolStrip tsMain;
        private ToolStripDropDownButton btnGo;
        private ToolStripMenuItem ctcToolStripMenuItem;
        private ToolStripMenuItem dtcToolStripMenuItem;
        private ToolStripMenuItem itlToolStripMenuItem;
        private ToolStripMenuItem reconToolStripMenuItem;
        /// <summary>
        /// Enabled from GLRAvailable on each load rather than hidden.
        /// </summary>
        private ToolStripMenuItem glReconToolStripMenuItem;
        private ToolStripMenuItem disclosureToolStripMenuItem;
        private ToolStripMenuItem incomeStatementToolStripMenuItem;
        private ToolStripMenuItem deferredTaxToolStripMenuItem;
        /// <summary>
        /// The whole Group submenu, including group CBC, is enabled only when GroupsAvailable is
        /// set.
        /// </summary>
        private ToolStripMenuItem groupToolStripMenuItem;
        private ToolStripMenuItem groupISToolStripMenuItem;
        private ToolStripMenuItem groupDTToolStripMenuItem;
        private ToolStripMenuItem groupITLToolStripMenuItem;
        private ToolStripMenuItem groupCBCToolStripMenuItem;
        private ToolStripMenuItem journalToolStripMenuItem;
        private ToolStripMenuItem workbookToolStripMenuItem;
        private ToolStripSeparator tssGo;
        private ToolStripSplitButton btnPrint;
        private ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private ToolStripSplitButton btnExport;
        private ToolStripMenuItem selectCalculationsToolStripMenuItem;
        private ToolStripSeparator tssState;
        private ToolStripLabel tslState;
        /// <summary>
        /// Read-only in the designer and refilled from ThisCalcOptions.State on every load.
        /// </summary>
        private ToolStripTextBox txtState;
        private ToolStripSeparator toolStripSeparator2;
        /// <summary>
        /// Its checked state is set from the inverse of ThisCBC.AllowEdit on each load, and each
        /// click posts the opposite flag.
        /// </summary>
        private CheckedToolstripButton renveFenValuesToolstripButton;
        /// <summary>
        /// Supplies Redrawing, BeginRedraw and EndRedraw, which SelectCell and the value-changed
        /// handler depend on.
        /// </summary>
        private OneClickEditSpanningDataGridView dgvCBC;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton btnShowMappings;
        /// <summary>
        /// Shown only when RoyaltyAvailable is set, which matches the royalty choice offered by the
        /// print and export selectors.
        /// </summary>
        private ToolStripMenuItem royaltiesToolStripMenuItem;
        private ToolStripMenuItem rtcToolStripMenuItem;
        private ToolStripMenuItem rtlToolStripMenuItem;
        /// <summary>
        /// Shown or hidden from TBAvailable on each load.
        /// </summary>
        private ToolStripMenuItem trialBalanceToolStripMenuItem;

        // Required method for Designer support - do not modify
        // the contents of this method with the code editor.

        private void InitializeComponent()
        {
            this.components = new Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CBCControl));
            DataGridViewCellStyle dataGridViewCellStyle23 = new DataGridViewCellStyle();
            this.tsMain = new ToolStrip();
            this.btnGo = new ToolStripDropDownButton();
            this.ctcToolStripMenuItem = new ToolStripMenuItem();
            this.dtcToolStripMenuItem = new ToolStripMenuItem();
            this.itlToolStripMenuItem = new ToolStripMenuItem();
            this.royaltiesToolStripMenuItem = new ToolStripMenuItem();
            this.rtcToolStripMenuItem = new ToolStripMenuItem();
            this.rtlToolStripMenuItem = new ToolStripMenuItem();
            this.reconToolStripMenuItem = new ToolStripMenuItem();
            this.glReconToolStripMenuItem = new ToolStripMenuItem();
            this.disclosureToolStripMenuItem = new ToolStripMenuItem();
            this.incomeStatementToolStripMenuItem = new ToolStripMenuItem();
            this.deferredTaxToolStripMenuItem = new ToolStripMenuItem();
            this.groupToolStripMenuItem = new ToolStripMenuItem();
            this.groupISToolStripMenuItem = new ToolStripMenuItem();
            this.groupDTToolStripMenuItem = new ToolStripMenuItem();
            this.groupITLToolStripMenuItem = new ToolStripMenuItem();
            this.groupCBCToolStripMenuItem = new ToolStripMenuItem();
            this.journalToolStripMenuItem = new ToolStripMenuItem();
            this.trialBalanceToolStripMenuItem = new ToolStripMenuItem();
            this.workbookToolStripMenuItem = new ToolStripMenuItem();
            this.tssGo = new ToolStripSeparator();
            this.btnPrint = new ToolStripSplitButton();
            this.selectPrintCalculationsToolStripMenuItem = new ToolStripMenuItem();
            this.btnExport = new ToolStripSplitButton();
            this.selectCalculationsToolStripMenuItem = new ToolStripMenuItem();
            this.tssState = new ToolStripSeparator();
            this.tslState = new ToolStripLabel();
            this.txtState = new ToolStripTextBox();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.renveFenValuesToolstripButton = new CheckedToolstripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.btnShowMappings = new ToolStripButton();
            this.dgvCBC = new OneClickEditSpanningDataGridView();
            this.tsMain.SuspendLayout();
            ((ISupportInitialize)this.dgvCBC).BeginInit();
            this.SuspendLayout();
            // 
            // tsMain
            // 
            this.tsMain.Items.AddRange(new ToolStripItem[] { this.btnGo, this.tssGo, this.btnPrint, this.btnExport, this.tssState, this.tslState, this.txtState, this.toolStripSeparator2, this.renveFenValuesToolstripButton, this.toolStripSeparator1, this.btnShowMappings });
            this.tsMain.Location = new Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new Size(973, 25);
            this.tsMain.TabIndex = 0;
            this.tsMain.Text = "Main Menu";
            // 
            // btnGo
            // 
            this.btnGo.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.btnGo.DropDownItems.AddRange(new ToolStripItem[] {
                this.ctcToolStripMenuItem,
                this.dtcToolStripMenuItem,
                this.itlToolStripMenuItem,
                this.royaltiesToolStripMenuItem,
                this.reconToolStripMenuItem,
                this.glReconToolStripMenuItem,
                this.disclosureToolStripMenuItem,
                this.groupToolStripMenuItem,
                this.journalToolStripMenuItem,
                this.trialBalanceToolStripMenuItem,
                this.workbookToolStripMenuItem
            });
            this.btnGo.Image = ((System.Drawing.Image)(resources.GetObject("btnGo.Image")));
            this.btnGo.ImageTransparentColor = Color.Magenta;
            this.btnGo.Name = "btnGo";
            this.btnGo.Size = new Size(44, 22);
            this.btnGo.Text = "&Go...";
            this.btnGo.ToolTipText = "Navigate to related calculations";
            // 
            // ctcToolStripMenuItem
            // 
            this.ctcToolStripMenuItem.Name = "ctcToolStripMenuItem";
            this.ctcToolStripMenuItem.Size = new Size(180, 22);
            this.ctcToolStripMenuItem.Text = "&CTC";
            this.ctcToolStripMenuItem.Click += this.ctcToolStripMenuItem_Click;
            // 
            // dtcToolStripMenuItem
            // 
            this.dtcToolStripMenuItem.Name = "dtcToolStripMenuItem";
            this.dtcToolStripMenuItem.Size = new Size(180, 22);
            this.dtcToolStripMenuItem.Text = "&DTC";
            this.dtcToolStripMenuItem.Click += this.dtcToolStripMenuItem_Click;
            // 
            // itlToolStripMenuItem
            // 
            this.itlToolStripMenuItem.Name = "itlToolStripMenuItem";
            this.itlToolStripMenuItem.Size = new Size(180, 22);
            this.itlToolStripMenuItem.Text = "&ITL";
            this.itlToolStripMenuItem.Click += this.itlToolStripMenuItem_Click;
            // 
            // royaltiesToolStripMenuItem
            // 
            this.royaltiesToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.rtcToolStripMenuItem, this.rtlToolStripMenuItem });
            this.royaltiesToolStripMenuItem.Name = "royaltiesToolStripMenuItem";
            this.royaltiesToolStripMenuItem.Size = new Size(180, 22);
            this.royaltiesToolStripMenuItem.Text = "Royalties";
            // 
            // rtcToolStripMenuItem
            // 
            this.rtcToolStripMenuItem.Name = "rtcToolStripMenuItem";
            this.rtcToolStripMenuItem.Size = new Size(94, 22);
            this.rtcToolStripMenuItem.Text = "RT&C";
            this.rtcToolStripMenuItem.Click += this.rtcToolStripMenuItem_Click;
            // 
            // rtlToolStripMenuItem
            // 
            this.rtlToolStripMenuItem.Name = "rtlToolStripMenuItem";
            this.rtlToolStripMenuItem.Size = new Size(94, 22);
            this.rtlToolStripMenuItem.Text = "RT&L";
            this.rtlToolStripMenuItem.Click += this.rtlToolStripMenuItem_Click;
            // 
            // reconToolStripMenuItem
            // 
            this.reconToolStripMenuItem.Name = "reconToolStripMenuItem";
            this.reconToolStripMenuItem.Size = new Size(180, 22);
            this.reconToolStripMenuItem.Text = "&Recon";
            this.reconToolStripMenuItem.Click += this.reconToolStripMenuItem_Click;
            // 
            // glReconToolStripMenuItem
            // 
            this.glReconToolStripMenuItem.Name = "glReconToolStripMenuItem";
            this.glReconToolStripMenuItem.Size = new Size(180, 22);
            this.glReconToolStripMenuItem.Text = "&GL Recon";
            this.glReconToolStripMenuItem.Click += this.glReconToolStripMenuItem_Click;
            // 
            // disclosureToolStripMenuItem
            // 
            this.disclosureToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.incomeStatementToolStripMenuItem, this.deferredTaxToolStripMenuItem });
            this.disclosureToolStripMenuItem.Name = "disclosureToolStripMenuItem";
            this.disclosureToolStripMenuItem.Size = new Size(180, 22);
            this.disclosureToolStripMenuItem.Text = "Disc&losure";
            // 
            // incomeStatementToolStripMenuItem
            // 
            this.incomeStatementToolStripMenuItem.Name = "incomeStatementToolStripMenuItem";
            this.incomeStatementToolStripMenuItem.Size = new Size(171, 22);
            this.incomeStatementToolStripMenuItem.Text = "&Income Statement";
            this.incomeStatementToolStripMenuItem.Click += this.incomeStatementToolStripMenuItem_Click;
            // 
            // deferredTaxToolStripMenuItem
            // 
            this.deferredTaxToolStripMenuItem.Name = "deferredTaxToolStripMenuItem";
            this.deferredTaxToolStripMenuItem.Size = new Size(171, 22);
            this.deferredTaxToolStripMenuItem.Text = "&Deferred Tax";
            this.deferredTaxToolStripMenuItem.Click += this.deferredTaxToolStripMenuItem_Click;
            // 
            // groupToolStripMenuItem
            // 
            this.groupToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.groupISToolStripMenuItem,
                this.groupDTToolStripMenuItem,
                this.groupITLToolStripMenuItem,
                this.groupCBCToolStripMenuItem
            });
            this.groupToolStripMenuItem.Name = "groupToolStripMenuItem";
            this.groupToolStripMenuItem.Size = new Size(180, 22);
            this.groupToolStripMenuItem.Text = "G&roup";
            // 
            // groupISToolStripMenuItem
            // 
            this.groupISToolStripMenuItem.Name = "groupISToolStripMenuItem";
            this.groupISToolStripMenuItem.Size = new Size(180, 22);
            this.groupISToolStripMenuItem.Text = "&Income Statement";
            this.groupISToolStripMenuItem.Click += this.groupISToolStripMenuItem_Click;
            // 
            // groupDTToolStripMenuItem
            // 
            this.groupDTToolStripMenuItem.Name = "groupDTToolStripMenuItem";
            this.groupDTToolStripMenuItem.Size = new Size(180, 22);
            this.groupDTToolStripMenuItem.Text = "&Deferred Tax";
            this.groupDTToolStripMenuItem.Click += this.groupDTToolStripMenuItem_Click;
            // 
            // groupITLToolStripMenuItem
            // 
            this.groupITLToolStripMenuItem.Name = "groupITLToolStripMenuItem";
            this.groupITLToolStripMenuItem.Size = new Size(180, 22);
            this.groupITLToolStripMenuItem.Text = "Income Tax &Liability";
            this.groupITLToolStripMenuItem.Click += this.groupITLToolStripMenuItem_Click;
            // 
            // groupCBCToolStripMenuItem
            // 
            this.groupCBCToolStripMenuItem.Name = "groupCBCToolStripMenuItem";
            this.groupCBCToolStripMenuItem.Size = new Size(180, 22);
            this.groupCBCToolStripMenuItem.Text = "C&bCR";
            this.groupCBCToolStripMenuItem.Click += this.groupCBCToolStripMenuItem_Click;
            // 
            // journalToolStripMenuItem
            // 
            this.journalToolStripMenuItem.Name = "journalToolStripMenuItem";
            this.journalToolStripMenuItem.Size = new Size(180, 22);
            this.journalToolStripMenuItem.Text = "&Journal";
            this.journalToolStripMenuItem.Click += this.journalToolStripMenuItem_Click;
            // 
            // trialBalanceToolStripMenuItem
            // 
            this.trialBalanceToolStripMenuItem.Name = "trialBalanceToolStripMenuItem";
            this.trialBalanceToolStripMenuItem.Size = new Size(180, 22);
            this.trialBalanceToolStripMenuItem.Text = "&Trial Balance";
            this.trialBalanceToolStripMenuItem.Click += this.trialBalanceToolStripMenuItem_Click;
            // 
            // workbookToolStripMenuItem
            // 
            this.workbookToolStripMenuItem.Name = "workbookToolStripMenuItem";
            this.workbookToolStripMenuItem.Size = new Size(180, 22);
            this.workbookToolStripMenuItem.Text = "&Workbook";
            this.workbookToolStripMenuItem.Click += this.workbookToolStripMenuItem_Click;
            // 
            // tssGo
            // 
            this.tssGo.Name = "tssGo";
            this.tssGo.Size = new Size(6, 25);
            // 
            // btnPrint
            // 
            this.btnPrint.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.btnPrint.DropDownItems.AddRange(new ToolStripItem[] { this.selectPrintCalculationsToolStripMenuItem });
            this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
            this.btnPrint.ImageTransparentColor = Color.Magenta;
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new Size(57, 22);
            this.btnPrint.Text = "&Print...";
            this.btnPrint.ButtonClick += this.btnPrint_ButtonClick;
            // 
            // selectPrintCalculationsToolStripMenuItem
            // 
            this.selectPrintCalculationsToolStripMenuItem.Name = "selectPrintCalculationsToolStripMenuItem";
            this.selectPrintCalculationsToolStripMenuItem.Size = new Size(182, 22);
            this.selectPrintCalculationsToolStripMenuItem.Text = "&Select Calculations...";
            this.selectPrintCalculationsToolStripMenuItem.Click += this.selectPrintCalculationsToolStripMenuItem_Click;
            // 
            // btnExport
            // 
            this.btnExport.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.btnExport.DropDownItems.AddRange(new ToolStripItem[] { this.selectCalculationsToolStripMenuItem });
            this.btnExport.Image = ((System.Drawing.Image)(resources.GetObject("btnExport.Image")));
            this.btnExport.ImageTransparentColor = Color.Magenta;
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new Size(65, 22);
            this.btnExport.Text = "Export...";
            this.btnExport.ToolTipText = "Export...";
            this.btnExport.ButtonClick += this.btnExport_ButtonClick;
            // 
            // selectCalculationsToolStripMenuItem
            // 
            this.selectCalculationsToolStripMenuItem.Name = "selectCalculationsToolStripMenuItem";
            this.selectCalculationsToolStripMenuItem.Size = new Size(182, 22);
            this.selectCalculationsToolStripMenuItem.Text = "&Select Calculations...";
            this.selectCalculationsToolStripMenuItem.Click += this.selectCalculationsToolStripMenuItem_Click;
            // 
            // tssState
            // 
            this.tssState.Name = "tssState";
            this.tssState.Size = new Size(6, 25);
            // 
            // tslState
            // 
            this.tslState.Name = "tslState";
            this.tslState.Size = new Size(39, 22);
            this.tslState.Text = "State :";
            // 
            // txtState
            // 
            this.txtState.Name = "txtState";
            this.txtState.ReadOnly = true;
            this.txtState.Size = new Size(100, 25);
            this.txtState.ToolTipText = "Calculation State";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new Size(6, 25);
            // 
            // renveFenValuesToolstripButton
            // 
            this.renveFenValuesToolstripButton.Image = ((System.Drawing.Image)(resources.GetObject("renveFenValuesToolstripButton.Image")));
            this.renveFenValuesToolstripButton.ImageTransparentColor = Color.Magenta;
            this.renveFenValuesToolstripButton.Name = "renveFenValuesToolstripButton";
            this.renveFenValuesToolstripButton.Size = new Size(127, 22);
            this.renveFenValuesToolstripButton.Text = "Use RenveFen Values";
            this.renveFenValuesToolstripButton.Click += this.renveFenValuesToolstripButton_Click;
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(6, 25);
            // 
            // btnShowMappings
            // 
            this.btnShowMappings.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.btnShowMappings.Image = ((System.Drawing.Image)(resources.GetObject("btnShowMappings.Image")));
            this.btnShowMappings.ImageTransparentColor = Color.Magenta;
            this.btnShowMappings.Name = "btnShowMappings";
            this.btnShowMappings.Size = new Size(131, 22);
            this.btnShowMappings.Text = "Workbook Mappings...";
            this.btnShowMappings.Click += this.btnShowMappings_Click;
            // 
            // dgvCBC
            // 
            this.dgvCBC.AddEditContextMenu = false;
            this.dgvCBC.AllowUserToAddRows = false;
            this.dgvCBC.AllowUserToDeleteRows = false;
            this.dgvCBC.ColumnHeadersHeight = 15;
            this.dgvCBC.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle23.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle23.BackColor = SystemColors.Window;
            dataGridViewCellStyle23.Font = new Font("Tahoma", 8.25F);
            dataGridViewCellStyle23.ForeColor = Color.FromArgb(32, 31, 53);
            dataGridViewCellStyle23.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle23.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle23.WrapMode = DataGridViewTriState.True;
            this.dgvCBC.DefaultCellStyle = dataGridViewCellStyle23;
            this.dgvCBC.Dock = DockStyle.Fill;
            this.dgvCBC.Location = new Point(0, 25);
            this.dgvCBC.Margin = new Padding(4);
            this.dgvCBC.Name = "dgvCBC";
            this.dgvCBC.RowHeadersWidth = 21;
            this.dgvCBC.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvCBC.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.dgvCBC.Size = new Size(973, 638);
            this.dgvCBC.TabIndex = 1;
            this.dgvCBC.CellDoubleClick += this.dgvCBC_CellDoubleClick;
            this.dgvCBC.CellValueChanged += this.dgvCBC_CellValueChanged;
            this.dgvCBC.SelectionChanged += this.dgvCBC_SelectionChanged;
            // 
            // CBCControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.dgvCBC);
            this.Controls.Add(this.tsMain);
            this.Name = "CBCControl";
            this.Size = new Size(973, 663);
            this.Controls.SetChildIndex(this.tsMain, 0);
            this.Controls.SetChildIndex(this.dgvCBC, 0);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            ((ISupportInitialize)this.dgvCBC).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}

/*
 * Shows and edits one company's tax return item grid for one TR year, with its data held on the
 * server and a list of workbook mappings. OnLoad copies CurrentTRYearID into CalculationID and
 * CurrentCompanyID into LockInfo. DoRefresh then runs LoadLists, which posts to the server, parses
 * the returned XML, reads the calc options and year back from LocalData and applies Workflow to
 * the toolbar, before PopulateGrid redraws dgvRTC. Toolbar, context menu and grid handlers each
 * post one change with LockInfo, then reload and redraw, and several also call Program.DoRefresh
 * with Identity. Per-row LocalData objects (Annotation, AddDelete, Move) decide which buttons are
 * enabled, while Editable, the user's roles and the calc options decide which are visible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn;
using RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn.CTC;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.DTO;
using RenveFen.Data.Grid;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;


namespace RenveFen.Client.UserControls.Calculations.TaxReturn
{
    /// <summary>
    /// Grid screen for a single company and TR year. OnLoad reads CurrentCompanyID and
    /// CurrentTRYearID, so set both before the control is shown. Every later server call depends on
    /// the CalculationID and LockInfo built from them.
    /// </summary>
    public class RTCControl : MappableControl
    {
        private Guid _CurrentLockID;
        private int _CurrentCompanyID;
        private int _CurrentTRYearID;
        /// <summary>
        /// Calc options parsed from the server XML in LoadLists. Title, Workflow, GetCalcOptions
        /// and HasTrialBalance read this field, so it holds null until the first LoadLists has run.
        /// </summary>
        private GeneralCalcOptions ThisCalcOptions;
        /// <summary>
        /// Year record parsed from the same XML. It supplies the description used in the three
        /// export file names and the start and end dates passed to the combined view.
        /// </summary>
        private TRYear ThisTRYear;
        /// <summary>
        /// Set from ThisCalcOptions.Editable inside Workflow. When it is false,
        /// ContextMenuStrip_Opening leaves Map and Un-map disabled and Swap Sign and Set Percentage
        /// hidden, and the role checks in Workflow grant no edit buttons except the Approver and
        /// External Reviewer state cases.
        /// </summary>
        private bool Editable;

        public Guid CurrentLockID
        {
            get
            {
                return this._CurrentLockID;
            }

            set
            {
                this._CurrentLockID = value;
            }
        }

        /// <summary>
        /// Company this window shows. OnLoad copies it into LockInfo.ItemID and the identity, and
        /// the dialogs and navigation calls pass it on unchanged.
        /// </summary>
        public int CurrentCompanyID
        {
            get
            {
                return this._CurrentCompanyID;
            }

            set
            {
                this._CurrentCompanyID = value;
            }
        }

        /// <summary>
        /// TR year this window shows. OnLoad copies it into CalculationID, and the load, add,
        /// delete and move server calls send that value as TRYearID.
        /// </summary>
        public int CurrentTRYearID
        {
            get
            {
                return this._CurrentTRYearID;
            }

            set
            {
                this._CurrentTRYearID = value;
            }
        }

        /// <summary>
        /// Fixed calculation kind for this screen, also returned by GetCalculationTypeSelection.
        /// </summary>
        protected override CalculationSelection CurrentCalculationType => CalculationSelection.TaxReturn;

        #region Mappings menu

        /// <summary>
        /// Context menu items created in CreateMappingMenu. ContextMenuStrip_Opening resets and
        /// recomputes their Enabled and Visible state each time the menu opens, so any values set
        /// elsewhere are overwritten.
        /// </summary>
        private ToolStripMenuItem _MapItem;
        private ToolStripMenuItem _UnmapItem;
        private ToolStripMenuItem _SwapSign;
        private ToolStripMenuItem _SetPercentage;
        private ToolStripMenuItem _viewAuditLog;

        /// <summary>
        /// InitializeComponent runs first so that dgvRTC exists before it is handed to
        /// BindToDataGridView. The "TR" CalculationType is later sent in the unmap refresh
        /// broadcast.
        /// </summary>
        public RTCControl()
        {
            InitializeComponent();

            CalculationType = "TR";
            BindToDataGridView(dgvRTC);
        }

        /// <summary>
        /// Adds the mapping items to the grid's existing context menu. Inserting each item at index
        /// 0 in reverse order leaves Map, Un-map, Swap Sign and Set Percentage on top in that
        /// order, and the audit log item is appended at the bottom. dgvRTC.ContextMenuStrip must
        /// already be set. OnLoad calls this once, and a second call would add the items and the
        /// Opening handler again.
        /// </summary>
        private void CreateMappingMenu()
        {
            // create menu items for context menu
            _MapItem = new ToolStripMenuItem("Map Workbook Cell...");
            _MapItem.Click += new EventHandler(MapItem_Click);

            _UnmapItem = new ToolStripMenuItem("Un-map Workbook Cell...");
            _UnmapItem.Click += new EventHandler(UnmapItem_Click);

            _SwapSign = new ToolStripMenuItem("Swap Sign");
            _SwapSign.Click += new EventHandler(SwapSign_Click);

            _SetPercentage = new ToolStripMenuItem("Set Mapping Percentage...");
            _SetPercentage.Click += new EventHandler(SetPercentage_Click);

            _viewAuditLog = new ToolStripMenuItem("View item audit log...");
            _viewAuditLog.Click += _viewAuditLog_Click;

            // insert them in context menu
            dgvRTC.ContextMenuStrip.Items.Insert(0, _SetPercentage);
            dgvRTC.ContextMenuStrip.Items.Insert(0, _SwapSign);
            dgvRTC.ContextMenuStrip.Items.Insert(0, _UnmapItem);
            dgvRTC.ContextMenuStrip.Items.Insert(0, _MapItem);
            dgvRTC.ContextMenuStrip.Items.Add(_viewAuditLog);
            // The Opening handler recomputes, before each display, which items apply to the
            // current cell.
            dgvRTC.ContextMenuStrip.Opening += new CancelEventHandler(ContextMenuStrip_Opening);
        }

        /// <summary>
        /// Opens the audit viewer filtered to RTCItem entries whose RTCItemId is the ItemID of the
        /// current cell's CellTag. ContextMenuStrip_Opening enables this item only when the current
        /// cell has a Tag.
        /// </summary>
        private void _viewAuditLog_Click(object sender, EventArgs e)
        {
            var searchParams = new AuditLogSearchParameters(null, null, new List<string> { "RTCItem" }, null,
                                                            new Dictionary<string, object>
                                                            {
                                                                { "RTCItemId", (dgvRTC.CurrentCell.Tag as CellTag).ItemID }
                                                            });

            new AuditViewer(searchParams).ShowDialog(this);
        }

        #endregion

        /// <summary>
        /// Comes from the loaded calc options, so it only has a value after LoadLists has run.
        /// </summary>
        public override string Title
        {
            get
            {
                return ThisCalcOptions.Title;
            }
        }

        /// <summary>
        /// Order matters here. CalculationID and LockInfo are set before DoRefresh because
        /// LoadLists sends both to the server, and the mapping menu is built after the first load.
        /// Any exception is passed to Program.HandleError rather than propagated to the caller.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                // Set core properties
                CalculationID = CurrentTRYearID;

                // The lock is keyed on the company rather than the year and is tagged with the
                // screen name TRRTC.
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "TRRTC";

                DoRefresh();

                // setup mapping context menu
                CreateMappingMenu();

                // Set identity
                string GroupID = string.Empty;
                // Joins the company's group IDs with commas. For example, groups 4 and 9 give
                // "4,9" and a single group 7 gives "7". With no groups, Aggregate is skipped (it
                // would throw on an empty list) and GroupID stays empty.
                List<string> groups = ThisCompanyGroups.Select(g => g.ID.ToString()).ToList();

                if (groups.Count > 0)
                {
                    GroupID = groups.Aggregate((a, b) => a + "," + b);
                }

                // Describes this window by group, company, year and window name. The Window value
                // "TRRTC" is the same value CanBringToFront accepts as RequestedWindowType.
                _identity = new Dictionary<string, string>()
                {
                    { "GroupID", GroupID },
                    { "CompanyID", CurrentCompanyID.ToString() },
                    { "TRYearID", CalculationID.ToString() },
                    { "Window", "TRRTC" }
                };
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Reloads server data and rebuilds the grid before the base class refresh runs. LoadLists
        /// comes first so the redraw follows the freshly parsed data.
        /// </summary>
        public override void DoRefresh()
        {
            // populate grid
            LoadLists();
            PopulateGrid(true);

            base.DoRefresh();
        }

        /// <param name="matchList"></param>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            // A match found by the base class wins before any of the checks below.
            if (base.CanBringToFront(matchList))
            {
                return true;
            }

            // If we have the same company ID as this form then the form can be brought to front
            try
            {
                // Check if the requested form type matches
                if (matchList == null)
                {
                    return false;
                }

                // A null list, a missing RequestedWindowType or any value other than "TRRTC" gives
                // false. The final decision rests on IsMatch with the caller's keys.
                if (!matchList.ContainsKey("RequestedWindowType"))
                {
                    return false;
                }

                if (matchList["RequestedWindowType"] != "TRRTC")
                {
                    return false;
                }

                if (IsMatch(matchList))
                {
                    return true;
                }
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }

            // We can't find a requested form, so we have to create a new one
            return false;
        }

        /// <summary>
        /// Handles refresh broadcasts from other windows using two flags. refresh reloads
        /// everything and select moves to one item's cell. A broadcast can set both, and the reload
        /// runs before the selection so that the selection lands on the redrawn grid.
        /// </summary>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                if (e.Objects != null)
                {
                    bool refresh = false;
                    bool select = false;

                    // A mapping value update reloads only when the broadcast's keys match this
                    // window according to IsMatch.
                    if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES") && IsMatch(e.Objects))
                    {
                        refresh = true;
                    }

                    // A state change reloads when its TRYearID equals this window's year. The
                    // comparison is done as strings, so "57" matches CalculationID 57.
                    if (e.Objects.ContainsKey("TAX-RETURN-STATE-CHANGED") &&
                        e.Objects.ContainsKey("TRYearID") &&
                        e.Objects["TRYearID"] == CalculationID.ToString())
                    {
                        refresh = true;
                    }

                    // A navigate request marks a cell for selection. It must also carry ItemID and
                    // Qualifier, which are read further down.
                    if (e.Objects.ContainsKey("TRRTC-NAVIGATE") && IsMatch(e.Objects))
                    {
                        select = true;
                    }

                    string window = string.Empty;

                    // A Window key acts as a filter. Only the four listed windows can add a
                    // refresh, and any other window name returns at once, which also drops a
                    // refresh or select already set above.
                    if (e.Objects.ContainsKey("Window"))
                    {
                        window = e.Objects["Window"];

                        if (window == "TRCTC" || window == "TRGeneralComments" || window == "TRAttachments" || window == "TRReviewComment")
                        {
                            if (window == "TRReviewComment")
                            {
                                // Review comment broadcasts must carry CalculationType and
                                // TRYearID. The dictionary indexer throws when either key is
                                // missing, and the catch passes that to HandleError.
                                string calculationType = e.Objects["CalculationType"];
                                string TRYear = e.Objects["TRYearID"];

                                if (calculationType == "RTC" && TRYear == CalculationID.ToString())
                                {
                                    refresh = true;
                                }
                            }
                            else
                            {
                                // Comment, attachment and CTC broadcasts reload only when they
                                // name this year.
                                if (e.Objects.ContainsKey("TRYearID"))
                                {
                                    // The window variable is reused here to hold the year ID for
                                    // the comparison.
                                    window = e.Objects["TRYearID"];

                                    if (window == CalculationID.ToString())
                                    {
                                        refresh = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            return;
                        }
                    }

                    if (refresh)
                    {
                        DoRefresh();
                    }

                    if (select)
                    {
                        // ItemID arrives as text and is converted to long, so a non-numeric value
                        // throws into the catch.
                        long itemID = Convert.ToInt64(e.Objects["ItemID"]);
                        string qualifier = e.Objects["Qualifier"];

                        SelectCell(itemID, qualifier);
                    }
                }
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Adds the document-level objects to the base result. The "CalcOptions" and "TRYear" keys
        /// are the ones LoadLists reads from LocalData and casts, so renaming a key here breaks
        /// that read. A null document returns the base result alone.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            Dictionary<string, object> result = base.ProcessUpdateLocalData(data);

            if (data == null)
            {
                return result;
            }

            result["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<GeneralCalcOptions>(data);
            // Income categories are parsed from the list element "cicl" in the same document.
            result["CompanyIncomeCategories"] = XmlHelpers.ParseAndCreateListFromXML<CompanyIncomeCategory>(data, "cicl");
            result["TRYear"] = XmlHelpers.ParseAndCreateFromXML<TRYear>(data);

            return result;
        }

        /// <summary>
        /// Attaches per-row permission objects under fixed keys. dgvRTC_CurrentCellChanged and
        /// btnDelete_Click look up "Annotation", "AddDelete" and "Move" in Row.LocalData, and a
        /// missing key leaves the matching buttons disabled.
        /// </summary>
        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            Dictionary<string, object> result = base.ProcessRowLocalData(rowIndex, data);

            if (data == null)
            {
                return result;
            }

            result["Annotation"] = XmlHelpers.ParseAndCreateFromXML<Annotation>(data);
            result["Move"] = XmlHelpers.ParseAndCreateFromXML<Move>(data);
            result["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data);
            result["Validate"] = XmlHelpers.ParseAndCreateFromXML<Validate>(data);

            return result;
        }

        /// <summary>
        /// This screen has no per-calculation print or export options, so an empty map is returned.
        /// </summary>
        protected override object GetPrintExportOptions()
        {
            return new Dictionary<CalculationSelection, string>();
        }

        /// <summary>
        /// Lets the user pick calculations to print, with RTC allowed. Cancelling returns None.
        /// </summary>
        protected override CalculationSelection GetSelectPrintCalculations()
        {
            var dialog = new TRCalculationSelector { AllowRTC = true };

            if (dialog.ShowDialog(this) != DialogResult.OK)
            {
                return CalculationSelection.None;
            }

            return dialog.SelectedCalculations;
        }

        /// <summary>
        /// Same as the print picker, except the workbook can also be chosen for export. Cancelling
        /// returns None.
        /// </summary>
        protected override CalculationSelection GetSelectExportCalculations()
        {
            var dialog = new TRCalculationSelector { AllowRTC = true, AllowWorkbook = true };

            if (dialog.ShowDialog(this) != DialogResult.OK)
            {
                return CalculationSelection.None;
            }

            return dialog.SelectedCalculations;
        }

        protected override string GetIndividualExportFileName()
        {
            // Builds the name from the company name, the calculation type value with underscores
            // turned into spaces, and the year description. For example, a type value "X_Y"
            // becomes "X Y" in the middle part.
            return $"{ThisCompany.Name} - {ThisCalculationType.Value.Replace("_", " ")} - {ThisTRYear.Description}.xlsx";
        }

        protected override string GetWorkbookExportFileName()
        {
            return $"{ThisCompany.Name} - Workbook - {ThisTRYear.Description}.xlsx";
        }

        protected override string GetCombinedExportFileName()
        {
            return $"{ThisCompany.Name} - TR - {ThisTRYear.Description}.xlsx";
        }

        /// <summary>
        /// Fetches the whole screen as one XML string and parses it. It then takes the lock ID,
        /// calc options and year out of the parsed data before Workflow runs, because Workflow
        /// reads ThisCalcOptions. The request carries the year, the lock and the user's roles.
        /// </summary>
        private void LoadLists()
        {
            var arguments = new Dictionary<string, object>
            {
                { "TRYearID", CalculationID },
                { "LockInfo", LockInfo },
                { "Roles", RenveFen.Client.Program.Roles }
            };

            string xml = Utils.ServerPostCall<string>("TRRTC/GetRTCXML", arguments);

            ParseReceivedXML(xml);

            // Copies the server's lock ID into LockInfo so that later edit calls send the same
            // lock.
            LockInfo.LockID = ThisLock.ID;
            ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
            ThisTRYear = (TRYear)LocalData["TRYear"];

            Workflow();
        }

        /// <summary>
        /// Apply workflow for controls
        /// </summary>
        private void Workflow()
        {
            // Every add, delete, move, comment and review item starts hidden. Each role check
            // below can only turn items visible, so the result is the union over all the user's
            // roles. RolledBack is checked last, so it hides the add, delete and move buttons
            // whatever the roles granted. Layout is suspended for the whole pass, and the finally
            // block resumes it even if a property read throws.
            try
            {
                tsMain.SuspendLayout();

                // Process workflow for form now
                trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;

                // Shows the state read-only in the toolbar. The Approver and External Reviewer
                // checks below compare this same value.
                txtState.Text = ThisCalcOptions.State;

                // Enabled is cleared here as well. dgvRTC_CurrentCellChanged later enables buttons
                // per row, and PopulateGrid clears the edit buttons again after each redraw.
                btnAddNew.Visible = false;
                btnAddNew.Enabled = false;

                btnDelete.Visible = false;
                btnDelete.Enabled = false;

                btnUp.Visible = false;
                btnUp.Enabled = false;

                btnDown.Visible = false;
                btnDown.Enabled = false;

                btnAddComment.Visible = false;
                btnAttachFile.Visible = false;
                btnCalculationDocuments.Visible = false;

                tssReview.Visible = false;
                btnReviewComments.Visible = false;

                Editable = ThisCalcOptions.Editable;

                // The capture-only preparer gets comments, files and, when AllowReviewComments is
                // set, review comments, but not add, delete or move.
                if (Program.Roles.Contains("Preparer (Capture Only)") && Editable)
                {
                    btnAddComment.Visible = true;
                    btnAttachFile.Visible = true;
                    btnCalculationDocuments.Visible = true;

                    if (ThisCalcOptions.AllowReviewComments)
                    {
                        tssReview.Visible = true;
                        btnReviewComments.Visible = true;
                    }
                }

                // Preparer adds the add, delete and move buttons. Review comments still depend on
                // AllowReviewComments.
                if (Program.Roles.Contains("Preparer") && Editable)
                {
                    btnAddNew.Visible = true;
                    btnDelete.Visible = true;
                    btnUp.Visible = true;
                    btnDown.Visible = true;

                    btnAddComment.Visible = true;
                    btnAttachFile.Visible = true;
                    btnCalculationDocuments.Visible = true;

                    if (ThisCalcOptions.AllowReviewComments)
                    {
                        tssReview.Visible = true;
                        btnReviewComments.Visible = true;
                    }
                }

                // Reviewer, on an editable calculation, gets every button, with review comments
                // shown without checking AllowReviewComments.
                if (Program.Roles.Contains("Reviewer") && Editable)
                {
                    btnAddNew.Visible = true;
                    btnDelete.Visible = true;
                    btnUp.Visible = true;
                    btnDown.Visible = true;

                    btnAddComment.Visible = true;
                    btnAttachFile.Visible = true;
                    btnCalculationDocuments.Visible = true;

                    tssReview.Visible = true;
                    btnReviewComments.Visible = true;
                }

                // An Approver sees review comments on a Reviewed calculation even when it is not
                // editable.
                if (Program.Roles.Contains("Approver") && ThisCalcOptions.State == "Reviewed")
                {
                    tssReview.Visible = true;
                    btnReviewComments.Visible = true;
                }

                // Approver on an editable calculation gets the same full set as Reviewer.
                if (Program.Roles.Contains("Approver") && Editable)
                {
                    btnAddNew.Visible = true;
                    btnDelete.Visible = true;
                    btnUp.Visible = true;
                    btnDown.Visible = true;

                    btnAddComment.Visible = true;
                    btnAttachFile.Visible = true;
                    btnCalculationDocuments.Visible = true;

                    tssReview.Visible = true;
                    btnReviewComments.Visible = true;
                }

                // An External Reviewer gets comments, files and review comments only in the
                // Approved state, whatever Editable is. This block grants no add, delete or move
                // buttons.
                if (Program.Roles.Contains("External Reviewer") && ThisCalcOptions.State == "Approved")
                {
                    btnAddComment.Visible = true;
                    btnAttachFile.Visible = true;
                    btnCalculationDocuments.Visible = true;

                    tssReview.Visible = true;
                    btnReviewComments.Visible = true;
                }

                // A rolled-back calculation keeps its comment and file buttons but loses add,
                // delete and move.
                if (ThisCalcOptions.RolledBack)
                {
                    btnAddNew.Visible = false;
                    btnDelete.Visible = false;
                    btnUp.Visible = false;
                    btnDown.Visible = false;
                }
            }
            finally
            {
                tsMain.ResumeLayout();
            }
        }

        private void PopulateGrid(bool doRedraw)
        {
            // DrawGrid is inherited, and doRedraw is passed through to it.
            DrawGrid(dgvRTC, doRedraw);

            // After a full redraw, add, delete and move stay disabled until
            // dgvRTC_CurrentCellChanged re-enables them for the row the user lands on.
            if (doRedraw)
            {
                // Disable all editing
                btnAddNew.Enabled = false;
                btnDelete.Enabled = false;
                btnUp.Enabled = false;
                btnDown.Enabled = false;
            }
        }

        /// <summary>
        /// Opens the comment dialog for the current row's calculation group and item. The current
        /// row must carry a Row tag with a calculation group, and the item ID may be null.
        /// </summary>
        void LaunchCommentDialog()
        {
            Row row = dgvRTC.CurrentRow.Tag as Row;

            var commentDialog = new TRComments
            {
                CurrentCompanyID = CurrentCompanyID,
                CurrentCalculationID = CalculationID,
                CurrentCalculationType = "RTC",
                CurrentCalculationGroupID = row.CalculationGroup.Value,
                CurrentCalculationItemID = row.CalculationItem
            };

            commentDialog.ShowDialog(this);
        }

        /// <summary>
        /// Opens the attachment dialog with the same row, group and item rules as
        /// LaunchCommentDialog.
        /// </summary>
        void LaunchAttachmentDialog()
        {
            Row row = dgvRTC.CurrentRow.Tag as Row;

            var attachmentDialog = new TRAttachments
            {
                CurrentCompanyID = CurrentCompanyID,
                CurrentCalculationID = CalculationID,
                CurrentCalculationType = "RTC",
                CurrentCalculationGroupID = row.CalculationGroup.Value,
                CurrentCalculationItemID = row.CalculationItem
            };

            attachmentDialog.ShowDialog(this);
        }

        /// <param name="itemID"></param>
        /// <param name="qualifier"></param>
        private void SelectCell(long itemID, string qualifier)
        {
            // Does nothing while a redraw is in progress. Otherwise it clears the selection and
            // scans rows, then columns, for the first cell whose CellTag type name equals the
            // qualifier and whose ItemID equals itemID. That cell becomes selected, becomes
            // current and is scrolled to the top. If no cell matches, the selection stays cleared.
            if (dgvRTC.Redrawing)
            {
                return;
            }

            // The scan runs between BeginRedraw and EndRedraw. The finally block makes sure
            // EndRedraw also runs on the early return after a match.
            dgvRTC.BeginRedraw();

            try
            {
                // A null or empty qualifier means "Input". For example, itemID 12 with a null
                // qualifier selects the first Input cell of item 12.
                if (string.IsNullOrEmpty(qualifier))
                {
                    qualifier = "Input";
                }

                // The existing selection is cleared first so that only the matched cell ends up
                // selected.
                foreach (DataGridViewCell selectedCell in dgvRTC.SelectedCells)
                {
                    selectedCell.Selected = false;
                }

                for (var rowIndex = 0; rowIndex < dgvRTC.Rows.Count; rowIndex++)
                {
                    for (var columnIndex = 0; columnIndex < dgvRTC.Columns.Count; columnIndex++)
                    {
                        var cell = dgvRTC.Rows[rowIndex].Cells[columnIndex];

                        if (cell == null || cell.Tag == null)
                        {
                            continue;
                        }

                        // Tags are assumed to be CellTag. The check compares the enum member's
                        // name, so qualifier strings must spell a CellType name exactly.
                        var tag = cell.Tag as CellTag;

                        if (tag.CellType.ToString() != qualifier)
                        {
                            continue;
                        }

                        if (tag.ItemID != itemID)
                        {
                            continue;
                        }

                        cell.Selected = true;
                        dgvRTC.CurrentCell = cell;
                        dgvRTC.FirstDisplayedCell = cell;

                        return;
                    }
                }
            }
            finally
            {
                dgvRTC.EndRedraw();
            }
        }

        /// <summary>
        /// Navigation items hand off to the main form, which opens the related screen for the same
        /// company and year. Errors go to HandleError.
        /// </summary>
        void ctcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                RenveFen.Client.Program.MainTCForm.ShowTRCTC(CurrentCompanyID, CalculationID);
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        void dtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The DTC, journal, trial balance and workbook screens also receive this window's
                // lock ID.
                RenveFen.Client.Program.MainTCForm.ShowTRDTC(CurrentCompanyID, CalculationID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        void combinedRTCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The combined view also needs the company's groups and the year's start and end
                // dates.
                RenveFen.Client.Program.MainTCForm.ShowTRCombinedRTC(
                    CurrentCompanyID, CalculationID, ThisCompanyGroups, ThisTRYear.StartDate, ThisTRYear.EndDate, ThisLock.ID);
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        void journalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                RenveFen.Client.Program.MainTCForm.ShowTRJournal(CurrentCompanyID, CalculationID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                RenveFen.Client.Program.MainTCForm.ShowTRTrialBalance(CurrentCompanyID, CalculationID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        void workbookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                RenveFen.Client.Program.MainTCForm.ShowTRWorkbook(CurrentCompanyID, CalculationID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Asks for a title and a count, then adds that many items to the current row's calculation
        /// group on the server and reloads. Cancel leaves everything unchanged.
        /// </summary>
        private void btnAddNew_Click(object sender, EventArgs e)
        {
            try
            {
                var dialog = new NewItem { Description = "New item" };

                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                // The new items go into the group of the current row, so that row must have a
                // calculation group.
                var row = dgvRTC.CurrentRow.Tag as Row;

                var arguments = new Dictionary<string, object>
                {
                    { "TRYearID", CalculationID },
                    { "CalculationGroupID", row.CalculationGroup.Value },
                    { "ItemTitle", dialog.Description },
                    { "ItemCount", dialog.ItemCount },
                    { "LockInfo", LockInfo }
                };

                Utils.ServerPostCall<string>("TRRTC/AddItems", arguments);

                DoRefresh();
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // Collects the distinct rows that the selected cells touch. For example, cells on
                // rows 2, 2 and 5 give rows 2 and 5.
                var rows = dgvRTC.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex);

                var calculationItemIDs = new List<long>();

                bool match = true;

                foreach (int rowIndex in rows.Distinct())
                {
                    var row = dgvRTC.Rows[rowIndex].Tag as Row;

                    AddDelete addDelete = null;

                    if (row.LocalData.ContainsKey("AddDelete"))
                    {
                        addDelete = row.LocalData["AddDelete"] as AddDelete;
                    }

                    // Every touched row must carry a populated AddDelete that allows delete. One
                    // failing row cancels the whole delete and shows a message.
                    if (addDelete == null || !addDelete.IsPopulated || !addDelete.Delete)
                    {
                        match = false;
                        break;
                    }

                    // A row without a calculation item passes the check but adds no ID to the
                    // request.
                    if (!row.CalculationItem.HasValue)
                    {
                        continue;
                    }

                    calculationItemIDs.Add(row.CalculationItem.Value);
                }

                if (!match)
                {
                    DevExpress.XtraEditors.XtraMessageBox.Show(this, "Some of the items you have selected may not be deleted.", "Unable to Delete", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                // The server call happens only after the user confirms. Answering No aborts.
                if (DevExpress.XtraEditors.XtraMessageBox.Show("Delete selected items?", "Delete Items?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }

                var arguments = new Dictionary<string, object>
                {
                    { "TRYearID", CalculationID },
                    { "CalculationItemIDs", calculationItemIDs },
                    { "LockInfo", LockInfo }
                };

                Utils.ServerPostCall<string>("TRRTC/DeleteItems", arguments);

                // After the delete, this window reloads and a refresh goes out with Identity.
                DoRefresh();
                RenveFen.Client.Program.DoRefresh(Identity);
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Moves the current row's item one place up on the server and reloads. A row without a Row
        /// tag is ignored. The row must also have a calculation item, which
        /// dgvRTC_CurrentCellChanged only makes clickable when the row's Move allows it.
        /// </summary>
        private void btnUp_Click(object sender, EventArgs e)
        {
            try
            {
                var row = dgvRTC.CurrentRow.Tag as Row;

                if (row == null)
                {
                    return;
                }

                var arguments = new Dictionary<string, object>
                {
                    { "TRYearID", CalculationID },
                    { "CalculationItemID", row.CalculationItem.Value },
                    { "LockInfo", LockInfo }
                };

                Utils.ServerPostCall<string>("TRRTC/MoveItemUp", arguments);

                DoRefresh();
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Mirror of btnUp_Click, calling MoveItemDown instead.
        /// </summary>
        private void btnDown_Click(object sender, EventArgs e)
        {
            try
            {
                var row = dgvRTC.CurrentRow.Tag as Row;

                if (row == null)
                {
                    return;
                }

                var arguments = new Dictionary<string, object>
                {
                    { "TRYearID", CalculationID },
                    { "CalculationItemID", row.CalculationItem.Value },
                    { "LockInfo", LockInfo }
                };

                Utils.ServerPostCall<string>("TRRTC/MoveItemDown", arguments);

                DoRefresh();
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Wraps the dialog launch so that its errors reach HandleError.
        /// </summary>
        private void btnAddComment_Click(object sender, EventArgs e)
        {
            try
            {
                LaunchCommentDialog();
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        private void btnAttachFile_Click(object sender, EventArgs e)
        {
            try
            {
                LaunchAttachmentDialog();
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Shows every attachment of this calculation, then reloads and redraws whatever the dialog
        /// returned.
        /// </summary>
        private void btnCalculationDocuments_Click(object sender, EventArgs e)
        {
            try
            {
                var dialog = new TRAllAttachments
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentCalculationID = CalculationID,
                    CurrentCalculationType = "RTC"
                };

                dialog.ShowDialog(this);

                LoadLists();
                PopulateGrid(true);
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        /// <summary>
        /// The print and export handlers delegate to the base class helpers and report any error.
        /// </summary>
        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                PrintCurrentCalculation();
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                PrintSelectedCalculations();
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                ExportCurrentCalculation();
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExportSelectedCalculations();
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Opens review comments for the current row's group and item, with this control as the
        /// owner. Rows without a calculation group are ignored.
        /// </summary>
        private void btnReviewComments_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                var row = dgvRTC.CurrentRow.Tag as Row;

                if (row.CalculationGroup.HasValue == false)
                {
                    return;
                }

                RenveFen.Client.Program.MainTCForm.ShowTRReviewComments(this, CurrentCompanyID, CalculationID, "RTC", row.CalculationGroup.Value, row.CalculationItem);
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Lists every review comment for this company and year, not only those of the current row.
        /// </summary>
        private void reviewCommentShowAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var dialog = new TRAllReviewComments { CurrentCompanyID = CurrentCompanyID, CurrentTRYearID = CalculationID };

                dialog.ShowDialog(this);
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Resets the mapping items to disabled or hidden on every opening. It then enables them
        /// only for an editable screen with a tagged current cell. The audit log item depends only
        /// on the cell having a Tag, so it works on read-only screens as well.
        /// </summary>
        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            _MapItem.Enabled = false;
            _UnmapItem.Enabled = false;
            _SwapSign.Visible = false;
            _SetPercentage.Visible = false;

            _viewAuditLog.Enabled = !(dgvRTC.CurrentCell?.Tag is null);

            if (!Editable)
            {
                return;
            }

            DataGridViewCell cell = dgvRTC.CurrentCell;
            // The cast throws if the Tag is not a CellTag. No current cell or a null Tag passes the
            // cast and is caught by the check below.
            CellTag tag = (CellTag)cell?.Tag;

            if (tag == null)
            {
                return;
            }

            WorksheetMapping mapping;

            // Two cell types look up their mapping under "TRRTCH", with the cell type name as the
            // qualifier. Every other tagged cell uses "TRRTC" with an empty qualifier.
            // UnmapItem_Click, SwapSign_Click, SetPercentage_Click and dgvRTC_CellDoubleClick
            // repeat this same lookup, so a change here must be made in those handlers as well.
            if (tag.CellType == CellType._TB_RTC_TAX ||
                tag.CellType == CellType._TB_RTC_ADCYTD)
            {
                // A tag without an ItemID is looked up as 0.
                long itemID = tag.ItemID ?? 0;
                string qualifier = tag.CellType.ToString();

                mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "TRRTCH", qualifier, itemID);
            }
            else
            {
                var itemID = tag.ItemID ?? 0;

                mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "TRRTC", string.Empty, itemID);
            }

            // Un-map, Swap Sign and Set Percentage need a populated mapping, and Map is offered
            // only when there is none. For example, an unmapped cell shows Map enabled and hides
            // Swap Sign and Set Percentage.
            _UnmapItem.Enabled = mapping != null && mapping.IsPopulated;
            _MapItem.Enabled = !_UnmapItem.Enabled;
            _SwapSign.Visible = _UnmapItem.Enabled;
            _SetPercentage.Visible = _UnmapItem.Enabled;

            // A read-only cell can still be unmapped, but Map stays disabled for it.
            if (cell.ReadOnly)
            {
                _MapItem.Enabled = false;
            }
        }

        private void MapItem_Click(object sender, System.EventArgs e)
        {
            // Mapping is not carried out here. The handler hands off to DisplayMapCellHelp from
            // the base class.
            DisplayMapCellHelp();
        }

        /// <summary>
        /// Finds the current cell's mapping with the same lookup as the context menu and deletes it
        /// on the server. It then broadcasts UPDATE-MAPPINGS with this CalculationType and
        /// CalculationID, reloads the grid and sends a refresh with Identity. If no mapping is
        /// found, nothing happens.
        /// </summary>
        private void UnmapItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                CellTag tag = (CellTag)dgvRTC.CurrentCell.Tag;

                if (tag == null)
                {
                    return;
                }

                WorksheetMapping mapping = null;

                if (tag.CellType == CellType._TB_RTC_TAX ||
                    tag.CellType == CellType._TB_RTC_ADCYTD)
                {
                    long itemID = tag.ItemID ?? 0;
                    string qualifier = tag.CellType.ToString();

                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings,
                                                              "TRRTCH",
                                                              qualifier,
                                                              itemID);
                }
                else
                {
                    var itemID = tag.ItemID ?? 0;

                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "TRRTC", string.Empty, itemID);
                }

                if (mapping == null)
                {
                    return;
                }

                var arguments = new Dictionary<string, object>
                {
                    { "MappingID", mapping.ID },
                    { "LockInfo", LockInfo }
                };

                Utils.ServerPostCall<string>("Workbook/DeleteMapping", arguments);

                // The initializer adds the UPDATE-MAPPINGS entry and the CalculationType pair, and
                // the CalculationID is added afterwards as text.
                var refreshData = new RefreshData("TRRTCEditor-UnmapItem")
                {
                    "UPDATE-MAPPINGS",
                    { "CalculationType", CalculationType }
                };

                refreshData.Add("CalculationID", CalculationID.ToString());

                RenveFen.Client.Program.DoRefresh(refreshData);

                // refresh the grid to show changes
                LoadLists();
                PopulateGrid(true);
                RenveFen.Client.Program.DoRefresh(Identity);
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Flips the sign of the current cell's mapping on the server and reloads the grid. It then
        /// has CalculationMappingManager refresh the mappings for the mapped worksheet row before
        /// the Identity broadcast. WorksheetRow is taken from the mapping found before the reload.
        /// </summary>
        private void SwapSign_Click(object sender, EventArgs e)
        {
            try
            {
                CellTag tag = (CellTag)dgvRTC.CurrentCell.Tag;

                if (tag == null)
                {
                    return;
                }

                WorksheetMapping mapping = null;

                if (tag.CellType == CellType._TB_RTC_TAX ||
                    tag.CellType == CellType._TB_RTC_ADCYTD)
                {
                    long itemID = tag.ItemID ?? 0;
                    string qualifier = tag.CellType.ToString();

                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings,
                                                              "TRRTCH",
                                                              qualifier,
                                                              itemID);
                }
                else
                {
                    var itemID = tag.ItemID ?? 0;

                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings,
                                                              "TRRTC",
                                                              string.Empty,
                                                              itemID);
                }

                if (mapping == null)
                {
                    return;
                }

                var arguments = new Dictionary<string, object>
                {
                    { "MappingID", mapping.ID },
                    { "LockInfo", LockInfo }
                };

                Utils.ServerPostCall<string>("Workbook/SwapMappingSign", arguments);

                // refresh the grid to show changes
                LoadLists();
                PopulateGrid(true);

                CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, mapping.WorksheetRow);
                RenveFen.Client.Program.DoRefresh(Identity);
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Edits a mapping's percentage, starting the dialog at the current value. Cancel ends the
        /// handler without any server call. After the update it follows the same reload, mapping
        /// refresh and Identity sequence as SwapSign_Click.
        /// </summary>
        private void SetPercentage_Click(object sender, EventArgs e)
        {
            try
            {
                CellTag tag = (CellTag)dgvRTC.CurrentCell.Tag;

                if (tag == null)
                {
                    return;
                }

                WorksheetMapping mapping = null;

                if (tag.CellType == CellType._TB_RTC_TAX ||
                    tag.CellType == CellType._TB_RTC_ADCYTD)
                {
                    long itemID = tag.ItemID ?? 0;
                    string qualifier = tag.CellType.ToString();

                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings,
                                                              "TRRTCH",
                                                              qualifier,
                                                              itemID);
                }
                else
                {
                    var itemID = tag.ItemID ?? 0;

                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "TRRTC", string.Empty, itemID);
                }

                if (mapping == null)
                {
                    return;
                }

                var dialog = new MappingPercentage { Percentage = mapping.Percentage };

                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                var arguments = new Dictionary<string, object>
                {
                    { "MappingID", mapping.ID },
                    { "Percentage", dialog.Percentage },
                    { "LockInfo", LockInfo }
                };

                Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", arguments);

                // refresh the grid to show changes
                LoadLists();
                PopulateGrid(true);

                CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, mapping.WorksheetRow);
                RenveFen.Client.Program.DoRefresh(Identity);
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Recomputes the row-level buttons each time the current cell moves, and is skipped while
        /// the grid redraws. All eight buttons start disabled. Each is then enabled only when its
        /// row object is populated and its flag is set. Visibility stays as Workflow left it.
        /// </summary>
        private void dgvRTC_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                if (dgvRTC.Redrawing)
                {
                    return;
                }

                btnAddComment.Enabled = false;
                btnAttachFile.Enabled = false;
                btnCalculationDocuments.Enabled = false;
                btnReviewComments.Enabled = false;

                btnAddNew.Enabled = false;
                btnDelete.Enabled = false;
                btnUp.Enabled = false;
                btnDown.Enabled = false;

                // The Row tag of the current row carries the LocalData attached per row from the
                // XML.
                var row = dgvRTC.Rows[dgvRTC.CurrentCell.RowIndex].Tag as Row;

                Annotation annotation = null;

                if (row.LocalData.ContainsKey("Annotation"))
                {
                    annotation = row.LocalData["Annotation"] as Annotation;
                }

                if (annotation != null && annotation.IsPopulated)
                {
                    if (annotation.AddComments)
                    {
                        btnAddComment.Enabled = true;
                    }

                    // Document permission enables both the single-file button and the
                    // all-documents button.
                    if (annotation.AddDocuments)
                    {
                        btnAttachFile.Enabled = true;
                        btnCalculationDocuments.Enabled = true;
                    }

                    if (annotation.AddReviewComments)
                    {
                        btnReviewComments.Enabled = true;
                    }
                }

                AddDelete addDelete = null;

                if (row.LocalData.ContainsKey("AddDelete"))
                {
                    addDelete = row.LocalData["AddDelete"] as AddDelete;
                }

                if (addDelete != null && addDelete.IsPopulated)
                {
                    if (addDelete.Add)
                    {
                        btnAddNew.Enabled = true;
                    }

                    if (addDelete.Delete)
                    {
                        btnDelete.Enabled = true;
                    }
                }

                Move move = null;

                if (row.LocalData.ContainsKey("Move"))
                {
                    move = row.LocalData["Move"] as Move;
                }

                if (move != null && move.IsPopulated)
                {
                    if (move.Up)
                    {
                        btnUp.Enabled = true;
                    }

                    if (move.Down)
                    {
                        btnDown.Enabled = true;
                    }
                }
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Clicking a comment, attachment or review comment cell opens the matching dialog at once.
        /// Other cell types do nothing here. Review comments also need the row's calculation group.
        /// </summary>
        private void dgvRTC_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                var tag = (CellTag)dgvRTC.CurrentCell.Tag;

                if (tag != null)
                {
                    if (tag.CellType == CellType.Comment)
                    {
                        LaunchCommentDialog();
                    }
                    else if (tag.CellType == CellType.Attachment)
                    {
                        LaunchAttachmentDialog();
                    }
                    else if (tag.CellType == CellType.ReviewComment)
                    {
                        // show review comments for selected TR
                        var row = dgvRTC.CurrentRow.Tag as Row;

                        if (row.CalculationGroup.HasValue == false)
                        {
                            return;
                        }

                        RenveFen.Client.Program.MainTCForm.ShowTRReviewComments(this, CurrentCompanyID, CalculationID, "RTC",
                                                      row.CalculationGroup.Value, row.CalculationItem);
                    }
                }
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Follows the current cell's mapping to its worksheet cell and opens the workbook at that
        /// sheet location. It uses the same "TRRTCH"/"TRRTC" lookup as the context menu. An
        /// unpopulated mapping or worksheet cell ends the handler.
        /// </summary>
        private void dgvRTC_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                var tag = (CellTag)dgvRTC.CurrentCell.Tag;

                if (tag == null)
                {
                    return;
                }

                WorksheetMapping mapping = null;

                if (tag.CellType == CellType._TB_RTC_TAX ||
                    tag.CellType == CellType._TB_RTC_ADCYTD)
                {
                    var itemID = tag.ItemID ?? 0;
                    string qualifier = tag.CellType.ToString();

                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings,
                                                              "TRRTCH",
                                                              qualifier,
                                                              itemID);
                }
                else
                {
                    var itemID = tag.ItemID ?? 0;

                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "TRRTC", string.Empty, itemID);
                }

                if (!mapping.IsPopulated)
                {
                    return;
                }

                // The worksheet cell is the one whose ID equals the mapping's WorksheetRow.
                var cell = ThisWorksheetCells.Where(c => c.ID == mapping.WorksheetRow).FirstOrDefault();

                if (!cell.IsPopulated)
                {
                    return;
                }

                RenveFen.Client.Program.MainTCForm.ShowTRWorkbook(CurrentCompanyID, CalculationID, ThisLock.ID, cell.SheetLocation);
            }
            catch (Exception exception)
            {
                RenveFen.Client.Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Sends one edited value to the server through the paste API as a one-entry list, choosing
        /// the fields by cell type. It then reloads, redraws and broadcasts. Changes raised while
        /// the grid is redrawing are ignored.
        /// </summary>
        private void dgvRTC_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            var xmlDatagridMultiplePastes = new List<XmlDataGridMultiplePaste>();

            try
            {
                if (dgvRTC.Redrawing)
                {
                    return;
                }

                var cell = dgvRTC.Rows[e.RowIndex].Cells[e.ColumnIndex];
                var tag = (CellTag)cell.Tag;

                // _Manual cells send the item ID along with the decimal value. The cast requires
                // the cell to hold a decimal, so any other value throws into the catch, which
                // still reloads the grid.
                if (tag.CellType == CellType._Manual)
                {
                    var cellValue = (decimal)cell.Value;

                    var xmlDatagridMultiplePaste = new XmlDataGridMultiplePaste
                    {
                        TaxYearID = CalculationID,
                        GroupCalculationID = tag.ItemID.Value,
                        CellValue = cellValue,
                        CellType = CellType._Manual,
                        ControlType = "TR_RTC"
                    };


                    xmlDatagridMultiplePastes.Add(xmlDatagridMultiplePaste);


                    var oneClickDataGridMultiplePasteApi = new OneClickDataGridMultiplePasteApi();


                    oneClickDataGridMultiplePasteApi.UpDateCellValuesChanges(xmlDatagridMultiplePastes, LockInfo);
                }
                else if (tag.CellType == CellType._TB_RTC_ADCYTD)
                {
                    var cellValue = (decimal)cell.Value;

                    var xmlDatagridMultiplePaste = new XmlDataGridMultiplePaste
                    {
                        TaxYearID = CalculationID,
                        CellValue = cellValue,
                        CellType = CellType._TB_RTC_ADCYTD,
                        ControlType = "TR_RTC"
                    };

                    xmlDatagridMultiplePastes.Add(xmlDatagridMultiplePaste);
                    var oneClickDataGridMultiplePasteApi = new OneClickDataGridMultiplePasteApi();

                    oneClickDataGridMultiplePasteApi.UpDateCellValuesChanges(xmlDatagridMultiplePastes, LockInfo);
                }
                else if (tag.CellType == CellType._TB_RTC_TAX)
                {
                    var cellValue = (decimal)cell.Value;
                    var xmlDatagridMultiplePaste = new XmlDataGridMultiplePaste
                    {
                        TaxYearID = CalculationID,
                        CellValue = cellValue,
                        CellType = CellType._TB_RTC_TAX,
                        ControlType = "TR_RTC"
                    };

                    xmlDatagridMultiplePastes.Add(xmlDatagridMultiplePaste);
                    var oneClickDataGridMultiplePasteApi = new OneClickDataGridMultiplePasteApi();

                    oneClickDataGridMultiplePasteApi.UpDateCellValuesChanges(xmlDatagridMultiplePastes, LockInfo);
                }
                else if (tag.CellType == CellType.Comment)
                {
                    // Comment text is sent against the row's calculation group, or 0 when there is
                    // none. Empty text sends nothing, but the grid still reloads.
                    if (cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
                    {
                        var row = dgvRTC.Rows[e.RowIndex].Tag as Row;
                        var xmlDatagridMultiplePaste = new XmlDataGridMultiplePaste
                        {
                            GroupCalculationID = row.CalculationGroup ?? 0,
                            CellDisplaytext = cell.Value.ToString(),
                            CellType = CellType.Comment,
                            ControlType = "TR_RTC"
                        };

                        xmlDatagridMultiplePastes.Add(xmlDatagridMultiplePaste);
                        var oneClickDataGridMultiplePasteApi = new OneClickDataGridMultiplePasteApi();

                        oneClickDataGridMultiplePasteApi.UpDateCellValuesChanges(xmlDatagridMultiplePastes, LockInfo);
                    }
                }
                else if (tag.CellType == CellType.Description)
                {
                    // Description text is sent with the year against the row's calculation item,
                    // or 0 when there is none.
                    if (cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
                    {
                        Row row = dgvRTC.Rows[e.RowIndex].Tag as Row;
                        var xmlDatagridMultiplePaste = new XmlDataGridMultiplePaste
                        {
                            TaxYearID = CalculationID,
                            GroupCalculationID = row.CalculationItem ?? 0,
                            CellDisplaytext = cell.Value.ToString(),
                            CellType = CellType.Description,
                            ControlType = "TR_RTC"
                        };

                        xmlDatagridMultiplePastes.Add(xmlDatagridMultiplePaste);

                        var oneClickDataGridMultiplePasteApi = new OneClickDataGridMultiplePasteApi();

                        oneClickDataGridMultiplePasteApi.UpDateCellValuesChanges(xmlDatagridMultiplePastes, LockInfo);
                    }
                }

                // The reload runs for every cell type, including the ones that sent nothing.
                LoadLists();
                PopulateGrid(true);
                RenveFen.Client.Program.DoRefresh(Identity);
            }
            catch (Exception exception)
            {
                // After reporting the error, the grid is reloaded without the Identity broadcast.
                RenveFen.Client.Program.HandleError(exception);
                LoadLists();
                PopulateGrid(true);
            }
        }

        private void dgvCTC_SelectionChanged(object sender, EventArgs e)
        {
            // Passes the grid to SetNumOp on every selection change.
            SetNumOp(dgvRTC);
        }

        public override GeneralCalcOptions GetCalcOptions()
        {
            // Returns the loaded calc options, which are null before the first LoadLists.
            return ThisCalcOptions;
        }

        public override CalculationSelection GetCalculationTypeSelection()
        {
            return this.CurrentCalculationType;
        }

        public override bool HasTrialBalance()
        {
            // Mirrors TBAvailable, the same flag that shows the Trial Balance menu item in
            // Workflow.
            return ThisCalcOptions.TBAvailable;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(RTCControl));
            var dataGridViewCellStyle1 = new DataGridViewCellStyle();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.tsMain = new ToolStrip();
            this.btnGo = new ToolStripDropDownButton();
            this.ctcToolStripMenuItem = new ToolStripMenuItem();
            this.dtcToolStripMenuItem = new ToolStripMenuItem();
            this.groupToolStripMenuItem = new ToolStripMenuItem();
            this.combinedRTCToolStripMenuItem = new ToolStripMenuItem();
            this.journalToolStripMenuItem = new ToolStripMenuItem();
            this.trialBalanceToolStripMenuItem = new ToolStripMenuItem();
            this.workbookToolStripMenuItem = new ToolStripMenuItem();
            this.tssGo = new ToolStripSeparator();
            this.btnAddNew = new ToolStripButton();
            this.btnDelete = new ToolStripButton();
            this.btnUp = new ToolStripButton();
            this.btnDown = new ToolStripButton();
            this.btnAddComment = new ToolStripButton();
            this.btnAttachFile = new ToolStripButton();
            this.btnCalculationDocuments = new ToolStripButton();
            this.btnPrint = new ToolStripSplitButton();
            this.selectPrintCalculationsToolStripMenuItem = new ToolStripMenuItem();
            this.btnExport = new ToolStripSplitButton();
            this.selectCalculationsToolStripMenuItem = new ToolStripMenuItem();
            this.tssReview = new ToolStripSeparator();
            this.btnReviewComments = new ToolStripSplitButton();
            this.reviewCommentShowAllToolStripMenuItem = new ToolStripMenuItem();
            this.tssState = new ToolStripSeparator();
            this.tslState = new ToolStripLabel();
            this.txtState = new ToolStripTextBox();
            this.dgvRTC = new OneClickEditSpanningDataGridView();
            this.tsMain.SuspendLayout();
            ((ISupportInitialize)(this.dgvRTC)).BeginInit();
            this.SuspendLayout();
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = null;
            this.barDockControlTop.Size = new System.Drawing.Size(1192, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 780);
            this.barDockControlBottom.Manager = null;
            this.barDockControlBottom.Size = new System.Drawing.Size(1192, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Manager = null;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 780);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(1192, 0);
            this.barDockControlRight.Manager = null;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 780);
            // 
            // tsMain
            // 
            this.tsMain.Items.AddRange(new ToolStripItem[] {
        this.btnGo,
        this.tssGo,
        this.btnAddNew,
        this.btnDelete,
        this.btnUp,
        this.btnDown,
        this.btnAddComment,
        this.btnAttachFile,
        this.btnCalculationDocuments,
        this.btnPrint,
        this.btnExport,
        this.tssReview,
        this.btnReviewComments,
        this.tssState,
        this.tslState,
        this.txtState});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(1192, 25);
            this.tsMain.TabIndex = 0;
            this.tsMain.Text = "Main Menu";
            // 
            // btnGo
            // 
            this.btnGo.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.btnGo.DropDownItems.AddRange(new ToolStripItem[] {
        this.ctcToolStripMenuItem,
        this.dtcToolStripMenuItem,
        this.groupToolStripMenuItem,
        this.journalToolStripMenuItem,
        this.trialBalanceToolStripMenuItem,
        this.workbookToolStripMenuItem});
            this.btnGo.Image = (System.Drawing.Image)(resources.GetObject("btnGo.Image"));
            this.btnGo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnGo.Name = "btnGo";
            this.btnGo.Size = new System.Drawing.Size(44, 22);
            this.btnGo.Text = "&Go...";
            this.btnGo.ToolTipText = "Navigate to related calculations";
            // 
            // ctcToolStripMenuItem
            // 
            this.ctcToolStripMenuItem.Name = "ctcToolStripMenuItem";
            this.ctcToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.ctcToolStripMenuItem.Text = "&CTC";
            this.ctcToolStripMenuItem.Click += new EventHandler(this.ctcToolStripMenuItem_Click);
            // 
            // dtcToolStripMenuItem
            // 
            this.dtcToolStripMenuItem.Name = "dtcToolStripMenuItem";
            this.dtcToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.dtcToolStripMenuItem.Text = "&DTC";
            this.dtcToolStripMenuItem.Click += new EventHandler(this.dtcToolStripMenuItem_Click);
            // 
            // groupToolStripMenuItem
            // 
            this.groupToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
        this.combinedRTCToolStripMenuItem});
            this.groupToolStripMenuItem.Name = "groupToolStripMenuItem";
            this.groupToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.groupToolStripMenuItem.Text = "Group";
            // 
            // combinedRTCToolStripMenuItem
            // 
            this.combinedRTCToolStripMenuItem.Name = "combinedRTCToolStripMenuItem";
            this.combinedRTCToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.combinedRTCToolStripMenuItem.Text = "Combined &RTC";
            this.combinedRTCToolStripMenuItem.Click += new EventHandler(this.combinedRTCToolStripMenuItem_Click);
            // 
            // journalToolStripMenuItem
            // 
            this.journalToolStripMenuItem.Name = "journalToolStripMenuItem";
            this.journalToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.journalToolStripMenuItem.Text = "&Journal";
            this.journalToolStripMenuItem.Click += new EventHandler(this.journalToolStripMenuItem_Click);
            // 
            // trialBalanceToolStripMenuItem
            // 
            this.trialBalanceToolStripMenuItem.Name = "trialBalanceToolStripMenuItem";
            this.trialBalanceToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.trialBalanceToolStripMenuItem.Text = "&Trial Balance";
            this.trialBalanceToolStripMenuItem.Click += new EventHandler(this.trialBalanceToolStripMenuItem_Click);
            // 
            // workbookToolStripMenuItem
            // 
            this.workbookToolStripMenuItem.Name = "workbookToolStripMenuItem";
            this.workbookToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.workbookToolStripMenuItem.Text = "&Workbook";
            this.workbookToolStripMenuItem.Click += new EventHandler(this.workbookToolStripMenuItem_Click);
            // 
            // tssGo
            // 
            this.tssGo.Name = "tssGo";
            this.tssGo.Size = new System.Drawing.Size(6, 25);
            // 
            // btnAddNew
            // 
            this.btnAddNew.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnAddNew.Image = global::RenveFen.Client.Properties.Resources.add;
            this.btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddNew.Name = "btnAddNew";
            this.btnAddNew.Size = new System.Drawing.Size(23, 22);
            this.btnAddNew.Text = "Add New";
            this.btnAddNew.Visible = false;
            this.btnAddNew.Click += new EventHandler(this.btnAddNew_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnDelete.Image = global::RenveFen.Client.Properties.Resources.delete;
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(23, 22);
            this.btnDelete.Text = "Delete";
            this.btnDelete.Visible = false;
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            // 
            // btnUp
            // 
            this.btnUp.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnUp.Enabled = false;
            this.btnUp.Image = global::RenveFen.Client.Properties.Resources.triangle_up;
            this.btnUp.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size(23, 22);
            this.btnUp.Text = "Move up";
            this.btnUp.Click += new EventHandler(this.btnUp_Click);
            // 
            // btnDown
            // 
            this.btnDown.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnDown.Enabled = false;
            this.btnDown.Image = global::RenveFen.Client.Properties.Resources.triangle_down;
            this.btnDown.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(23, 22);
            this.btnDown.Text = "Move down";
            this.btnDown.Click += new EventHandler(this.btnDown_Click);
            // 
            // btnAddComment
            // 
            this.btnAddComment.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnAddComment.Enabled = false;
            this.btnAddComment.Image = global::RenveFen.Client.Properties.Resources.comment;
            this.btnAddComment.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddComment.Name = "btnAddComment";
            this.btnAddComment.Size = new System.Drawing.Size(23, 22);
            this.btnAddComment.Text = "Add Comment";
            this.btnAddComment.Visible = false;
            this.btnAddComment.Click += new EventHandler(this.btnAddComment_Click);
            // 
            // btnAttachFile
            // 
            this.btnAttachFile.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnAttachFile.Enabled = false;
            this.btnAttachFile.Image = global::RenveFen.Client.Properties.Resources.attachment;
            this.btnAttachFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAttachFile.Name = "btnAttachFile";
            this.btnAttachFile.Size = new System.Drawing.Size(23, 22);
            this.btnAttachFile.Text = "Attach File";
            this.btnAttachFile.Click += new EventHandler(this.btnAttachFile_Click);
            // 
            // btnCalculationDocuments
            // 
            this.btnCalculationDocuments.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnCalculationDocuments.Enabled = false;
            this.btnCalculationDocuments.Image = global::RenveFen.Client.Properties.Resources.documents;
            this.btnCalculationDocuments.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCalculationDocuments.Name = "btnCalculationDocuments";
            this.btnCalculationDocuments.Size = new System.Drawing.Size(23, 22);
            this.btnCalculationDocuments.Text = "View Calculation Documents";
            this.btnCalculationDocuments.Visible = false;
            this.btnCalculationDocuments.Click += new EventHandler(this.btnCalculationDocuments_Click);
            // 
            // btnPrint
            // 
            this.btnPrint.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.btnPrint.DropDownItems.AddRange(new ToolStripItem[] {
        this.selectPrintCalculationsToolStripMenuItem});
            this.btnPrint.Image = (System.Drawing.Image)(resources.GetObject("btnPrint.Image"));
            this.btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(57, 22);
            this.btnPrint.Text = "&Print...";
            this.btnPrint.ButtonClick += new EventHandler(this.btnPrint_ButtonClick);
            // 
            // selectPrintCalculationsToolStripMenuItem
            // 
            this.selectPrintCalculationsToolStripMenuItem.Name = "selectPrintCalculationsToolStripMenuItem";
            this.selectPrintCalculationsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.selectPrintCalculationsToolStripMenuItem.Text = "&Select Calculations...";
            this.selectPrintCalculationsToolStripMenuItem.Click += new EventHandler(this.selectPrintCalculationsToolStripMenuItem_Click);
            // 
            // btnExport
            // 
            this.btnExport.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.btnExport.DropDownItems.AddRange(new ToolStripItem[] {
        this.selectCalculationsToolStripMenuItem});
            this.btnExport.Image = (System.Drawing.Image)(resources.GetObject("btnExport.Image"));
            this.btnExport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(65, 22);
            this.btnExport.Text = "Export...";
            this.btnExport.ToolTipText = "Export...";
            this.btnExport.ButtonClick += new EventHandler(this.btnExport_ButtonClick);
            // 
            // selectCalculationsToolStripMenuItem
            // 
            this.selectCalculationsToolStripMenuItem.Name = "selectCalculationsToolStripMenuItem";
            this.selectCalculationsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.selectCalculationsToolStripMenuItem.Text = "&Select Calculations...";
            this.selectCalculationsToolStripMenuItem.Click += new EventHandler(this.selectCalculationsToolStripMenuItem_Click);
            // 
            // tssReview
            // 
            this.tssReview.Name = "tssReview";
            this.tssReview.Size = new System.Drawing.Size(6, 25);
            this.tssReview.Visible = false;
            // 
            // btnReviewComments
            // 
            this.btnReviewComments.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnReviewComments.DropDownItems.AddRange(new ToolStripItem[] {
        this.reviewCommentShowAllToolStripMenuItem});
            this.btnReviewComments.Enabled = false;
            this.btnReviewComments.Image = global::RenveFen.Client.Properties.Resources.comments;
            this.btnReviewComments.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnReviewComments.Name = "btnReviewComments";
            this.btnReviewComments.Size = new System.Drawing.Size(32, 22);
            this.btnReviewComments.Text = "Add Review Comment";
            this.btnReviewComments.Visible = false;
            this.btnReviewComments.ButtonClick += new EventHandler(this.btnReviewComments_ButtonClick);
            // 
            // reviewCommentShowAllToolStripMenuItem
            // 
            this.reviewCommentShowAllToolStripMenuItem.Name = "reviewCommentShowAllToolStripMenuItem";
            this.reviewCommentShowAllToolStripMenuItem.Size = new System.Drawing.Size(120, 22);
            this.reviewCommentShowAllToolStripMenuItem.Text = "Show All";
            this.reviewCommentShowAllToolStripMenuItem.Click += new EventHandler(this.reviewCommentShowAllToolStripMenuItem_Click);
            // 
            // tssState
            // 
            this.tssState.Name = "tssState";
            this.tssState.Size = new System.Drawing.Size(6, 25);
            // 
            // tslState
            // 
            this.tslState.Name = "tslState";
            this.tslState.Size = new System.Drawing.Size(39, 22);
            this.tslState.Text = "State :";
            // 
            // txtState
            // 
            this.txtState.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtState.Name = "txtState";
            this.txtState.ReadOnly = true;
            this.txtState.Size = new System.Drawing.Size(100, 25);
            this.txtState.ToolTipText = "Calculation State";
            // 
            // dgvRTC
            // 
            this.dgvRTC.AllowDrop = true;
            this.dgvRTC.AllowUserToAddRows = false;
            this.dgvRTC.AllowUserToDeleteRows = false;
            this.dgvRTC.ColumnHeadersHeight = 15;
            this.dgvRTC.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(80, 80, 80);
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            this.dgvRTC.DefaultCellStyle = dataGridViewCellStyle1;
            this.dgvRTC.Dock = DockStyle.Fill;
            this.dgvRTC.Location = new System.Drawing.Point(0, 25);
            this.dgvRTC.Margin = new Padding(4, 4, 4, 4);
            this.dgvRTC.Name = "dgvRTC";
            this.dgvRTC.RowHeadersWidth = 21;
            this.dgvRTC.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvRTC.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.dgvRTC.Size = new System.Drawing.Size(1192, 755);
            this.dgvRTC.TabIndex = 1;
            this.dgvRTC.CellValueChanged += new EventHandler<CellValueChangedEventArgs>(this.dgvRTC_CellValueChanged);
            this.dgvRTC.CellClick += new DataGridViewCellEventHandler(this.dgvRTC_CellClick);
            this.dgvRTC.CellDoubleClick += new DataGridViewCellEventHandler(this.dgvRTC_CellDoubleClick);
            this.dgvRTC.CurrentCellChanged += new EventHandler(this.dgvRTC_CurrentCellChanged);
            this.dgvRTC.SelectionChanged += new EventHandler(this.dgvCTC_SelectionChanged);
            // 
            // RTCControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgvRTC);
            this.Controls.Add(this.tsMain);
            this.Name = "RTCControl";
            this.Size = new System.Drawing.Size(1192, 780);
            this.Controls.SetChildIndex(this.tsMain, 0);
            this.Controls.SetChildIndex(this.dgvRTC, 0);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            ((ISupportInitialize)(this.dgvRTC)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private IContainer components;
        private ToolStrip tsMain;
        private ToolStripDropDownButton btnGo;
        private ToolStripMenuItem dtcToolStripMenuItem;
        private ToolStripMenuItem journalToolStripMenuItem;
        private ToolStripMenuItem workbookToolStripMenuItem;
        private ToolStripSeparator tssGo;
        private ToolStripButton btnAddNew;
        private ToolStripButton btnDelete;
        private ToolStripButton btnUp;
        private ToolStripButton btnDown;
        private ToolStripButton btnAddComment;
        private ToolStripButton btnAttachFile;
        private ToolStripButton btnCalculationDocuments;
        private ToolStripSplitButton btnPrint;
        private ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private ToolStripSplitButton btnExport;
        private ToolStripMenuItem selectCalculationsToolStripMenuItem;
        private ToolStripSeparator tssReview;
        private ToolStripSplitButton btnReviewComments;
        private ToolStripMenuItem reviewCommentShowAllToolStripMenuItem;
        private ToolStripSeparator tssState;
        private ToolStripLabel tslState;
        private ToolStripTextBox txtState;
        /// <summary>
        /// This is the grid every handler reads. InitializeComponent wires its value change, click,
        /// double-click, current cell and selection events.
        /// </summary>
        private OneClickEditSpanningDataGridView dgvRTC;
        private ToolStripMenuItem ctcToolStripMenuItem;
        /// <summary>
        /// Workflow shows or hides this item from the calc options' TBAvailable flag.
        /// </summary>
        private ToolStripMenuItem trialBalanceToolStripMenuItem;
        /// <summary>
        /// Submenu under Go that holds the Combined RTC item.
        /// </summary>
        private ToolStripMenuItem groupToolStripMenuItem;
        private ToolStripMenuItem combinedRTCToolStripMenuItem;

        #endregion
    }
}

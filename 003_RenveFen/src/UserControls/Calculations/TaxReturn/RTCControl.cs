/*
 * Shows one company's RTC calculation for a single tax-return year in a grid and sends each edit
 * back to the server. LoadLists fetches the calculation XML and picks the options, the year and
 * the lock ID out of LocalData. Workflow then sets which toolbar buttons are visible from the
 * user's roles and the calculation state, and PopulateGrid redraws the grid. As the current cell
 * moves, the row's Annotation, AddDelete and Move data decide which of those buttons are enabled.
 * Changes post to TRRTC or Workbook endpoints and then reload and redraw. RefreshForm reacts to
 * refresh broadcasts raised by other windows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.DTO;
using RenveFen.Data.Grid;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.Events;
using RenveFen.Helpers.GridView;
using RenveFen.Helpers.Objects;
using RenveFen.UserControls.Base;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.Xml;

namespace RenveFen.UserControls.Calculations.TaxReturn
{
    /// <summary>
    /// Members such as LocalData, LockInfo, ThisLock, ThisCompany, ThisWorksheetMappings and
    /// ThisWorksheetCells are not declared in this class, so they come from MappableControl or its
    /// bases.
    /// </summary>
    public class RTCControl : MappableControl
    {
        public Guid CurrentLockID { get; set; }
        /// <summary>
        /// The opener sets this before the control loads. It becomes LockInfo.ItemID and is passed
        /// to every dialog and navigation call.
        /// </summary>
        public int CurrentCompanyID { get; set; }
        /// <summary>
        /// Only OnLoad reads this, copying it into CalculationID. All later server calls use
        /// CalculationID, so changing this property after load does not affect them.
        /// </summary>
        public int CurrentTRYearID { get; set; }

        protected override CalculationSelection CurrentCalculationType { get; } = CalculationSelection.RTC;

        /// <summary>
        /// Replaced from LocalData["CalcOptions"] on every LoadLists. Title, Workflow and the
        /// trial-balance menu item all read it, so it has no value until the first load has run.
        /// </summary>
        private GeneralCalcOptions ThisCalcOptions;
        /// <summary>
        /// Loaded with the options. Its Description goes into export file names, and its StartDate
        /// and EndDate go to the combined RTC view.
        /// </summary>
        private TRYear ThisTRYear;
        /// <summary>
        /// A copy of ThisCalcOptions.Editable taken in Workflow. When it is false, the context menu
        /// never enables the mapping commands; the toolbar buttons are gated separately.
        /// </summary>
        private bool Editable;

        /// <summary>
        /// These context-menu entries are built once by CreateMappingMenu. ContextMenuStrip_Opening
        /// decides their Enabled and Visible state again each time the menu opens.
        /// </summary>
        private ToolStripMenuItem _MapItem;
        private ToolStripMenuItem _UnmapItem;
        private ToolStripMenuItem _SwapSign;
        private ToolStripMenuItem _SetPercentage;
        private ToolStripMenuItem _viewAuditLog;

        public RTCControl()
        {
            // InitializeComponent must run first because it creates dgvRTC, which
            // BindToDataGridView needs.
            InitializeComponent();

            // This value is sent as CalculationType in the UPDATE-MAPPINGS broadcasts raised after
            // a cell is mapped or unmapped.
            CalculationType = "TR";

            BindToDataGridView(dgvRTC);
        }

        /// <summary>
        /// Adds the workbook-mapping commands and the audit-log entry to the grid's context menu
        /// and hooks its Opening event. Each call adds a fresh set of items, which is why only
        /// OnLoad calls it.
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
            
            // Each insert goes to index 0, so the item inserted last ends up first. The menu
            // therefore reads Map, Un-map, Swap Sign, Set Percentage, then the menu's existing
            // items, with the audit-log entry appended at the end.
            dgvRTC.ContextMenuStrip.Items.Insert(0, _SetPercentage);
            dgvRTC.ContextMenuStrip.Items.Insert(0, _SwapSign);
            dgvRTC.ContextMenuStrip.Items.Insert(0, _UnmapItem);
            dgvRTC.ContextMenuStrip.Items.Insert(0, _MapItem);

            dgvRTC.ContextMenuStrip.Items.Add(_viewAuditLog);
            dgvRTC.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
        }

        /// <summary>
        /// Opens the audit viewer filtered to RTCItem records whose RTCItemId equals the current
        /// cell's ItemID. ContextMenuStrip_Opening enables this entry only when the current cell
        /// has a tag.
        /// </summary>
        private void _viewAuditLog_Click(object sender, EventArgs e)
        {
            new AuditViewer(
                new AuditLogSearchParameters(null, null, new List<string> { "RTCItem" }, null, new Dictionary<string, object> { { "RTCItemId", (dgvRTC.CurrentCell.Tag as CellTag).ItemID } })
            ).ShowDialog(this);
        }

        /// <summary>
        /// Reads the loaded options, so it only gives a title after LoadLists has run.
        /// </summary>
        public override string Title => ThisCalcOptions.Title;

        /// <summary>
        /// Sets up the lock details and the calculation ID, loads and draws the data, builds the
        /// context menu, and records the keys that identify this window. Any exception is passed to
        /// Program.HandleError, so a failed load leaves the control open rather than crashing.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);
                // CalculationID must hold the year before DoRefresh, because LoadLists posts it as
                // TRYearID.
                CalculationID = CurrentTRYearID;
                // The lock is keyed on the company rather than the calculation, with TRRTC as the
                // screen name.
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "TRRTC";

                this.DoRefresh();

                this.CreateMappingMenu();

                // The company's group IDs are joined with commas; for example, groups 3 and 7 give
                // "3,7". Aggregate throws on an empty sequence, hence the count check, which
                // leaves an empty string when the company has no groups.
                var ids = ((IEnumerable<Group>)ThisCompanyGroups).Select(g => g.ID.ToString()).ToList();
                var idsAsString = string.Empty;
                if (ids.Count > 0)
                {
                    idsAsString = ids.Aggregate((a, b) => a + "," + b);
                }

                // These are the company, the year, the comma-joined groups and the window name
                // TRRTC, describing this window for later matching.
                _identity = new Dictionary<string, string>
                {
                    { "GroupID", idsAsString },
                    { "CompanyID", CurrentCompanyID.ToString() },
                    { "TRYearID", CalculationID.ToString() },
                    { "Window", "TRRTC" }
                };
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Reloads from the server, redraws the grid, then lets the base class do its own refresh.
        /// LoadLists comes first so the grid is drawn after the options, year and lock have been
        /// updated.
        /// </summary>
        public override void DoRefresh()
        {
            LoadLists();
            PopulateGrid(true);
            base.DoRefresh();
        }

        /// <summary>
        /// Lets the base class match first. Otherwise the request must name TRRTC as
        /// RequestedWindowType and also pass IsMatch. A null map or a missing key returns false.
        /// </summary>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            if (base.CanBringToFront(matchList))
            {
                return true;
            }

            try
            {
                if (matchList == null) return false;
                if (!matchList.ContainsKey("RequestedWindowType")) return false;
                if (matchList["RequestedWindowType"] != "TRRTC") return false;

                if (this.IsMatch(matchList))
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

        /// <summary>
        /// Handles refresh broadcasts from other windows. It sets a refresh flag for a
        /// mapping-value update, a tax-return state change for this year, or a change in a related
        /// window for this year. It sets a navigate flag for a TRRTC-NAVIGATE request, then acts on
        /// both flags in that order.
        /// </summary>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                if (e.Objects == null) return;

                var refresh = false;
                var navigate = false;

                // UPDATE-MAPPING-VALUES only counts when the rest of the keys match this window
                // through IsMatch.
                if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES") && IsMatch(e.Objects))
                {
                    refresh = true;
                }

                // A state change counts only when its TRYearID string equals this year, e.g. "42"
                // when CalculationID is 42.
                if (e.Objects.ContainsKey("TAX-RETURN-STATE-CHANGED")
                    && e.Objects.ContainsKey("TRYearID")
                    && e.Objects["TRYearID"] == CalculationID.ToString())
                {
                    refresh = true;
                }

                if (e.Objects.ContainsKey("TRRTC-NAVIGATE") && IsMatch(e.Objects))
                {
                    navigate = true;
                }

                // If a Window key is present and is not one of the four listed windows, the method
                // returns at once. This skips any refresh or navigation already flagged by the
                // earlier checks.
                var window = string.Empty;
                if (e.Objects.ContainsKey("Window"))
                {
                    window = e.Objects["Window"];
                    if (window != "TRCTC" && window != "TRGeneralComments" && window != "TRAttachments"
                        && window != "TRReviewComment") return;

                    if (window == "TRReviewComment")
                    {
                        // These keys are read without checking that they exist. If either is
                        // missing, the KeyNotFoundException is reported through HandleError.
                        var calculationType = e.Objects["CalculationType"];
                        var calculationTRYear = e.Objects["TRYearID"];

                        if (calculationType == "RTC" && calculationTRYear == CalculationID.ToString())
                        {
                            refresh = true;
                        }
                    }
                    else
                    {
                        // The window variable is reused to hold the year. For example, Window
                        // "TRCTC" with TRYearID "42" refreshes a control whose CalculationID is
                        // 42.
                        if (e.Objects.ContainsKey("TRYearID"))
                        {
                            window = e.Objects["TRYearID"];
                            if (window == CalculationID.ToString())
                            {
                                refresh = true;
                            }
                        }
                    }
                }

                // The refresh runs before navigation so that SelectCell searches the newly drawn
                // grid.
                if (refresh)
                {
                    DoRefresh();
                }

                if (navigate)
                {
                    // ItemID must convert to a long. A missing ItemID or Qualifier key throws, and
                    // the exception is reported by HandleError.
                    var itemID = Convert.ToInt64(e.Objects["ItemID"]);
                    var qualifier = e.Objects["Qualifier"];

                    SelectCell(itemID, qualifier);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Adds the calculation-level objects to the base result: options, the list found under the
        /// cicl element, and the year. LoadLists reads the CalcOptions and TRYear keys back from
        /// LocalData. A null navigator returns the base result without them.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            var parent = base.ProcessUpdateLocalData(data);

            if (data == null) return parent;

            parent["CalcOptions"] = data.ParseAndCreateFromXML<GeneralCalcOptions>();
            parent["CompanyIncomeCategories"] = data.ParseAndCreateListFromXML<CompanyIncomeCategory>("cicl");
            parent["TRYear"] = data.ParseAndCreateFromXML<TRYear>();

            return parent;
        }

        /// <summary>
        /// Adds each row's permission objects under the keys Annotation, Move, AddDelete and
        /// Validate. The delete button and the current-cell handler look them up on Row.LocalData,
        /// and they treat a missing key as no permission.
        /// </summary>
        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            var parent = base.ProcessRowLocalData(rowIndex, data);

            if (data == null) return parent;

            parent["Annotation"] = data.ParseAndCreateFromXML<Annotation>();
            parent["Move"] = data.ParseAndCreateFromXML<Move>();
            parent["AddDelete"] = data.ParseAndCreateFromXML<AddDelete>();
            parent["Validate"] = data.ParseAndCreateFromXML<Validate>();

            return parent;
        }

        /// <summary>
        /// Returns an empty map, so no extra print or export options are offered here.
        /// </summary>
        protected override object GetPrintExportOptions()
        {
            return new Dictionary<CalculationSelection, string>();
        }

        /// <summary>
        /// Lets the user pick the calculations to print, with RTC allowed. Cancelling returns the
        /// enum's zero value.
        /// </summary>
        protected override CalculationSelection GetSelectPrintCalculations()
        {
            var selector = new TRCalculationSelector
            {
                AllowRTC = true
            };

            if (selector.ShowDialog(this) != DialogResult.OK) return 0;

            return selector.SelectedCalculations;
        }

        /// <summary>
        /// The same picker as for printing, but the workbook can also be chosen for export.
        /// Cancelling returns zero.
        /// </summary>
        protected override CalculationSelection GetSelectExportCalculations()
        {
            var selector = new TRCalculationSelector
            {
                AllowRTC = true,
                AllowWorkbook = true
            };

            if (selector.ShowDialog(this) != DialogResult.OK) return 0;

            return selector.SelectedCalculations;
        }

        /// <summary>
        /// Builds the name from the company name, the calculation type with underscores turned into
        /// spaces, and the year description. For example, a type value of A_B gives
        /// "&lt;company&gt; - A B - &lt;year&gt;.xlsx".
        /// </summary>
        protected override string GetIndividualExportFileName()
        {
            return ThisCompany.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " + ThisTRYear.Description + ".xlsx";
        }

        protected override string GetWorkbookExportFileName()
        {
            return ThisCompany.Name + " - Workbook - " + ThisTRYear.Description + ".xlsx";
        }

        protected override string GetCombinedExportFileName()
        {
            return ThisCompany.Name + " - TR - " + ThisTRYear.Description + ".xlsx";
        }

        /// <summary>
        /// Fetches the whole calculation as XML for this year, sending the lock details and the
        /// user's roles. It then refreshes the lock ID, options and year and reapplies the toolbar
        /// rules.
        /// </summary>
        private void LoadLists()
        {
            ParseReceivedXML(Utils.ServerPostCall<string>("TRRTC/GetRTCXML", new Dictionary<string, object>
            {
                { "TRYearID", CalculationID },
                { "LockInfo", LockInfo },
                { "Roles", Program.Roles }
            }));

            // Copies the lock ID into LockInfo, so every later server call from this control sends
            // it.
            LockInfo.LockID = ThisLock.ID;
            ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
            ThisTRYear = (TRYear) LocalData["TRYear"];
            // Workflow runs last because it reads the options that were just loaded.
            Workflow();
        }

        /// <summary>
        /// Sets which toolbar items are visible from the user's roles and the calculation's state
        /// and flags. The role blocks only ever turn items on, so a user with several roles gets
        /// the union of their items; only the rolled-back check at the end hides anything. Layout
        /// is suspended during the changes and resumed in finally even if a step throws.
        /// </summary>
        private void Workflow()
        {
            try
            {
                tsMain.SuspendLayout();

                // start with reset
                trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;
                // Starts from a reset: every role-dependent item is hidden, and the four edit
                // buttons are also disabled until the current-cell handler enables them.
                txtState.Text = ThisCalcOptions.State;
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

                // Visibility here needs both the role and an editable calculation. A Preparer with
                // Editable true and AllowReviewComments false sees add, delete, move, comment,
                // attach and documents, but no review items.
                Editable = ThisCalcOptions.Editable;

                // Capture-only preparers get the annotation buttons but none of the add, delete or
                // move buttons.
                if (Program.Roles.Contains("Preparer (Capture Only)") && this.Editable)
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

                if (Program.Roles.Contains("Preparer") && this.Editable)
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

                // Reviewers get review comments without needing AllowReviewComments.
                if (Program.Roles.Contains("Reviewer") && this.Editable)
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

                // An Approver sees the review items on a Reviewed calculation even when it is not
                // editable.
                if (Program.Roles.Contains("Approver") && ThisCalcOptions.State == "Reviewed")
                {
                    tssReview.Visible = true;
                    btnReviewComments.Visible = true;
                }

                if (Program.Roles.Contains("Approver") && this.Editable)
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

                // An External Reviewer can annotate and review once the calculation is Approved,
                // whatever Editable says.
                if (Program.Roles.Contains("External Reviewer") && ThisCalcOptions.State == "Approved")
                {
                    btnAddComment.Visible = true;
                    btnAttachFile.Visible = true;
                    btnCalculationDocuments.Visible = true;
                    tssReview.Visible = true;
                    btnReviewComments.Visible = true;
                }

                // A rolled-back calculation hides add, delete and move for every role, after all
                // role blocks have run.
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

        /// <summary>
        /// Asks the base grid code to draw dgvRTC. A full redraw disables the four edit buttons;
        /// dgvRTC_CurrentCellChanged enables them again from the newly current row.
        /// </summary>
        private void PopulateGrid(bool doRedraw)
        {
            DrawGrid(dgvRTC, doRedraw, false);

            if (doRedraw)
            {
                btnAddNew.Enabled = false;
                btnDelete.Enabled = false;
                btnUp.Enabled = false;
                btnDown.Enabled = false;
            }
        }

        /// <summary>
        /// Opens the RTC comments dialog for the current row's group and item. A row without a
        /// group makes .Value throw; each caller catches that and reports it through HandleError.
        /// </summary>
        private void LaunchCommentDialog()
        {
            var row = dgvRTC.CurrentRow.Tag as Row;
            var f = new TRComments
            {
                CurrentCompanyID = CurrentCompanyID,
                CurrentCalculationID = CalculationID,
                CurrentCalculationType = "RTC",
                CurrentCalculationGroupID = row.CalculationGroup.Value,
                CurrentCalculationItemID = row.CalculationItem
            };

            f.ShowDialog(this);
        }

        /// <summary>
        /// The same as the comment dialog, but it opens attachments for the current row's group and
        /// item.
        /// </summary>
        private void LaunchAttachmentDialog()
        {
            var row = dgvRTC.CurrentRow.Tag as Row;

            var f = new TRAttachments
            {
                CurrentCompanyID = CurrentCompanyID,
                CurrentCalculationID = CalculationID,
                CurrentCalculationType = "RTC",
                CurrentCalculationGroupID = row.CalculationGroup.Value,
                CurrentCalculationItemID = row.CalculationItem
            };

            f.ShowDialog(this);
        }

        /// <summary>
        /// Selects, makes current and scrolls to the first cell, scanning row by row, whose CellTag
        /// type name equals the qualifier and whose ItemID equals itemID. If no cell matches, the
        /// grid is left with nothing selected.
        /// </summary>
        private void SelectCell(long itemID, string qualifier)
        {
            // A redraw already in progress makes this return without doing anything.
            if (dgvRTC.Redrawing) return;

            dgvRTC.BeginRedraw();
            try
            {
                // An empty or null qualifier means the cell type named Input.
                if (string.IsNullOrEmpty(qualifier))
                    qualifier = "Input";

                // Existing selections are cleared first so that only the found cell stays
                // selected.
                foreach (var c in dgvRTC.SelectedCells)
                {
                    ((DataGridViewCell) c).Selected = false;
                }

                for (var r = 0; r < dgvRTC.Rows.Count; r++)
                {
                    for (var c = 0; c < dgvRTC.Columns.Count; c++)
                    {
                        var cell = dgvRTC.Rows[r].Cells[c];
                        if (cell == null || cell.Tag == null) continue;

                        var tag = cell.Tag as CellTag;
                        var type = tag.CellType;
                        if (type.ToString() != qualifier) continue;

                        var id = tag.ItemID;
                        if (id != itemID) continue;

                        cell.Selected = true;
                        dgvRTC.CurrentCell = cell;
                        // Setting FirstDisplayedCell scrolls the grid so the found cell is in
                        // view.
                        dgvRTC.FirstDisplayedCell = cell;

                        // Returning inside the try still runs EndRedraw in finally.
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
        /// The Go menu handlers below open a related view for this company and year. All except CTC
        /// also pass the current lock ID.
        /// </summary>
        private void ctcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTRCTC(CurrentCompanyID, CalculationID);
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
                Program.MainTCForm.ShowTRDTC(CurrentCompanyID, CalculationID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void combinedRTCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The combined view receives the company's groups and the year's start and end
                // dates as well as the lock.
                Program.MainTCForm.ShowTRCombinedRTC(CurrentCompanyID, CalculationID, ThisCompanyGroups, ThisTRYear.StartDate, ThisTRYear.EndDate, ThisLock.ID);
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
                Program.MainTCForm.ShowTRJournal(CurrentCompanyID, CalculationID, ThisLock.ID);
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
                Program.MainTCForm.ShowTRTrialBalance(CurrentCompanyID, CalculationID, ThisLock.ID);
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
                Program.MainTCForm.ShowTRWorkbook(CurrentCompanyID, CalculationID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Asks for a title and a count, then adds that many items to the current row's calculation
        /// group on the server and reloads. The current row only supplies the group.
        /// </summary>
        private void btnAddNew_Click(object sender, EventArgs e)
        {
            try
            {
                var f = new NewItem {Description = "New item"};
                if (f.ShowDialog(this) != DialogResult.OK) return;

                // CurrentRow is read after the dialog closes, so the group comes from the row
                // current at that moment.
                var row = dgvRTC.CurrentRow.Tag as Row;

                Utils.ServerPostCall<string>("TRRTC/AddItems", new Dictionary<string, object>
                {
                    { "TRYearID", CalculationID },
                    { "CalculationGroupID", row.CalculationGroup.Value },
                    { "ItemTitle", f.Description },
                    { "ItemCount", f.ItemCount },
                    { "LockInfo", LockInfo }
                });

                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Deletes the items behind every row that has a selected cell, after checking permissions
        /// and asking for confirmation. It refreshes this control and then asks other windows with
        /// this identity to refresh too.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // Selected cells are reduced to distinct row indices; for example, cells in rows
                // 4, 4 and 6 give rows 4 and 6.
                var rows = dgvRTC.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Distinct();
                var ids = new List<long>();
                var deleteAllowed = true;

                foreach (var index in rows)
                {
                    var row = dgvRTC.Rows[index].Tag as Row;

                    AddDelete data = null;
                    if (row.LocalData.ContainsKey("AddDelete"))
                    {
                        data = row.LocalData["AddDelete"] as AddDelete;
                    }

                    // One row without a populated AddDelete that allows Delete stops the whole
                    // deletion, and the user is told; nothing is sent in that case.
                    if (data == null || !data.IsPopulated || !data.Delete)
                    {
                        deleteAllowed = false;
                        break;
                    }

                    // Rows with no CalculationItem pass the permission check but add no ID.
                    if (row.CalculationItem != null) ids.Add(row.CalculationItem.Value);
                }

                if (!deleteAllowed)
                {
                    XtraMessageBox.Show(this, "Some of the items you have selected may not be deleted.", "Unable to Delete", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Answering No sends nothing.
                if (XtraMessageBox.Show("Delete selected items?", "Delete Items?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;

                Utils.ServerPostCall<string>("TRRTC/DeleteItems", new Dictionary<string, object>
                {
                    { "TRYearID", CalculationID },
                    { "CalculationItemIDs", ids },
                    { "LockInfo", this.LockInfo }
                });

                this.DoRefresh();
                Program.DoRefresh(this.Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Moves the current row's item up on the server and reloads. A row without a
        /// CalculationItem makes .Value throw, and the exception goes to HandleError.
        /// </summary>
        private void btnUp_Click(object sender, EventArgs e)
        {
            try
            {
                var row = dgvRTC.CurrentRow.Tag as Row;
                if (row == null) return;

                Utils.ServerPostCall<string>("TRRTC/MoveItemUp", new Dictionary<string, object>
                {
                    { "TRYearID", CalculationID },
                    { "CalculationItemID", row.CalculationItem.Value },
                    { "LockInfo", LockInfo }
                });

                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Mirror of btnUp_Click, calling MoveItemDown.
        /// </summary>
        private void btnDown_Click(object sender, EventArgs e)
        {
            try
            {
                var row = dgvRTC.CurrentRow.Tag as Row;
                if (row == null) return;

                Utils.ServerPostCall<string>("TRRTC/MoveItemDown", new Dictionary<string, object>
                {
                    { "TRYearID", CalculationID },
                    { "CalculationItemID", row.CalculationItem.Value },
                    { "LockInfo", LockInfo }
                });

                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnAddComment_Click(object sender, EventArgs e)
        {
            try
            {
                LaunchCommentDialog();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnAttachFile_Click(object sender, EventArgs e)
        {
            try
            {
                LaunchAttachmentDialog();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Shows every RTC attachment for this year. It then reloads and redraws so the grid
        /// reflects any change made in the dialog.
        /// </summary>
        private void btnCalculationDocuments_Click(object sender, EventArgs e)
        {
            try
            {
                var form = new TRAllAttachments
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentCalculationID = CalculationID,
                    CurrentCalculationType = "RTC"
                };

                form.ShowDialog(this);

                LoadLists();
                PopulateGrid(true);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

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

        /// <summary>
        /// Opens review comments for the current row's group and item. Rows with no group are
        /// ignored.
        /// </summary>
        private void btnReviewComments_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                var row = dgvRTC.CurrentRow.Tag as Row;
                if (!row.CalculationGroup.HasValue) return;
                Program.MainTCForm.ShowTRReviewComments(this, CurrentCompanyID, CalculationID, "RTC", row.CalculationGroup.Value, row.CalculationItem);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Lists all review comments for this company and year in a modal dialog.
        /// </summary>
        private void reviewCommentShowAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var form = new TRAllReviewComments
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentTRYearID = CalculationID
                };

                form.ShowDialog(this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Lists this calculation's workbook mappings. Choosing one selects its grid cell, using
        /// the qualifier decoded from the mapping's ItemType.
        /// </summary>
        private void btnShowMappings_Click(object sender, EventArgs e)
        {
            try
            {
                // Only mappings whose ItemType starts with TRRTC are listed, and that prefix also
                // covers the TRRTCH mappings used for the two transitional-credit cells.
                var f = new MappingLister
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentCalulationType = "TR",
                    CurrentCalculationID = CalculationID,
                    ThisWorksheetCells = ThisWorksheetCells,
                    DGV = dgvRTC,
                    CurrentMappings = ThisWorksheetMappings.Where(m => m.ItemType.StartsWith("TRRTC")).ToList()
                };

                if (f.ShowDialog(this) != DialogResult.OK) return;

                // Item2 of the decoded tag becomes the cell-type name that SelectCell matches
                // against.
                var cell = SelectHelper.DecodeTag(f.SelectedMapping.ItemType);
                SelectCell(f.SelectedMapping.ItemID, cell.Item2);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #region Context Menu

        /// <summary>
        /// Recomputes the mapping commands each time the menu opens. A cell with a populated
        /// mapping offers Un-map, Swap Sign and Set Percentage. A cell without one offers only Map,
        /// and only if the cell is not read-only.
        /// </summary>
        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Everything is reset first, so a tagless cell or a read-only calculation leaves the
            // mapping commands off.
            _MapItem.Enabled = false;
            _UnmapItem.Enabled = false;
            _SwapSign.Visible = false;
            _SetPercentage.Visible = false;

            // The audit-log entry depends only on the cell having a tag, so it works even when the
            // calculation is not editable.
            _viewAuditLog.Enabled = (dgvRTC.CurrentCell?.Tag != null);

            if (!Editable) return;

            var cell = dgvRTC.CurrentCell;
            var tag = (CellTag) cell?.Tag;

            if (tag == null) return;

            WorksheetMapping mapping;
            // The two transitional-credit cells are looked up under TRRTCH with their cell-type
            // name as the detail. All other cells use TRRTC with an empty detail. A null ItemID is
            // looked up as 0.
            if (tag.CellType == CellType.TC_RFNI || tag.CellType == CellType.TC_URNI)
            {
                var id = tag.ItemID ?? 0;
                var type = tag.CellType;

                mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "TRRTCH", type.ToString(), id);
            }
            else
            {
                var id = tag.ItemID ?? 0;

                mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "TRRTC", string.Empty, id);
            }

            // Map and Un-map are always opposites before the read-only check.
            _UnmapItem.Enabled = (mapping != null && mapping.IsPopulated);
            _MapItem.Enabled = !_UnmapItem.Enabled;

            _SwapSign.Visible = _UnmapItem.Enabled;
            _SetPercentage.Visible = _UnmapItem.Enabled;

            // A read-only cell cannot gain a new mapping, but an existing one can still be removed
            // or adjusted.
            if (cell.ReadOnly)
            {
                _MapItem.Enabled = false;
            }
        }

        /// <summary>
        /// Maps the current cell to a workbook cell chosen in MappingSelector. It broadcasts
        /// UPDATE-MAPPINGS for this TR calculation, reloads, and then refreshes windows sharing
        /// this identity.
        /// </summary>
        private void MapItem_Click(object sender, EventArgs e)
        {
            try
            {
                var tag = (CellTag) dgvRTC.CurrentCell.Tag;
                if (tag == null) return;
                
                // The item type is built with the same TRRTCH or TRRTC split that the menu and the
                // other handlers use for lookup. A null ItemID is stored as 0.
                var id = tag.ItemID ?? 0;
                var type = "TRRTC";
                if (tag.CellType == CellType.TC_RFNI || tag.CellType == CellType.TC_URNI)
                {
                    type = "TRRTCH";
                    type = SelectHelper.CreateTag(type, tag.CellType.ToString());
                }
                else
                {
                    type = SelectHelper.CreateTag(type, string.Empty);
                }

                var f = new MappingSelector
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentCalculationType = "TR",
                    CurrentCalculationID = CalculationID,
                    CurrentMappings = ThisWorksheetMappings,
                    WorkbookCalcID = ThisCalculation.ID
                };

                if (f.ShowDialog(this) != DialogResult.OK) return;

                Utils.ServerPostCall<string>("TRRTC/AddMapping", new Dictionary<string, object>
                {
                    { "TRYearID", CalculationID },
                    { "ItemType", type },
                    { "ItemID", id },
                    { "Row", f.SelectedCell.ID },
                    { "LockInfo", LockInfo }
                });

                // The broadcast carries an UPDATE-MAPPINGS key with no value, plus the calculation
                // type and ID, so other windows can tell which calculation's mappings changed.
                var refresh = new RefreshData("TRRTCEditor-MapItem")
                {
                    { "UPDATE-MAPPINGS" },
                    { "CalculationType", CalculationType },
                    { "CalculationID", CalculationID.ToString() }
                };

                Program.DoRefresh(refresh);

                // The reload follows the broadcast, so this grid picks up the new mapping from the
                // server.
                LoadLists();
                PopulateGrid(true);
                Program.DoRefresh(this.Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Deletes the mapping found for the current cell, using the same lookup as the menu. It
        /// then broadcasts UPDATE-MAPPINGS, reloads, and refreshes matching windows.
        /// </summary>
        private void UnmapItem_Click(object sender, EventArgs e)
        {
            try
            {
                var tag = (CellTag) dgvRTC.CurrentCell.Tag;
                if (tag == null) return;
                
                WorksheetMapping mapping = null;
                if (tag.CellType == CellType.TC_RFNI || tag.CellType == CellType.TC_URNI)
                {
                    var id = tag.ItemID ?? 0;
                    var type = tag.CellType;
                    
                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "TRRTCH", type.ToString(), id);
                }
                else
                {
                    var id = tag.ItemID ?? 0;

                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "TRRTC", string.Empty, id);
                }

                // Returns only when no mapping is found.
                if (mapping == null) return;

                Utils.ServerPostCall<string>("Workbook/DeleteMapping", new Dictionary<string, object>
                {
                    { "MappingID", mapping.ID },
                    { "LockInfo", LockInfo }
                });

                var refresh = new RefreshData("TRRTCEditor-UnmapItem")
                {
                    { "UPDATE-MAPPINGS" },
                    { "CalculationType", CalculationType },
                    { "CalculationID", CalculationID.ToString() }
                };

                Program.DoRefresh(refresh);

                LoadLists();
                PopulateGrid(true);
                Program.DoRefresh(this.Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Asks the server to flip the sign of the current cell's mapping. It then reloads and
        /// refreshes windows with this identity; unlike map and unmap, it raises no UPDATE-MAPPINGS
        /// broadcast.
        /// </summary>
        private void SwapSign_Click(object sender, EventArgs e)
        {
            try
            {
                var tag = (CellTag) dgvRTC.CurrentCell.Tag;
                if (tag == null) return;

                WorksheetMapping mapping = null;
                if (tag.CellType == CellType.TC_RFNI || tag.CellType == CellType.TC_URNI)
                {
                    var id = tag.ItemID ?? 0;
                    var type = tag.CellType;

                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "TRRTCH", type.ToString(), id);
                }
                else
                {
                    var id = tag.ItemID ?? 0;

                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "TRRTC", string.Empty, id);
                }

                if (mapping == null) return;
                
                Utils.ServerPostCall<string>("Workbook/SwapMappingSign", new Dictionary<string, object>
                {
                    { "MappingID", mapping.ID },
                    { "LockInfo", LockInfo }
                });

                LoadLists();
                
                PopulateGrid(true);

                Program.DoRefresh(this.Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Lets the user change the share of the workbook value applied through the current cell's
        /// mapping, then reloads and refreshes matching windows.
        /// </summary>
        private void SetPercentage_Click(object sender, EventArgs e)
        {
            try
            {
                var tag = (CellTag) dgvRTC.CurrentCell.Tag;
                if (tag == null) return;
                
                WorksheetMapping mapping = null;
                if (tag.CellType == CellType.TC_RFNI || tag.CellType == CellType.TC_URNI)
                {
                    var id = tag.ItemID ?? 0;
                    var type = tag.CellType;

                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "TRRTCH", type.ToString(), id);
                }
                else
                {
                    var id = tag.ItemID ?? 0;

                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "TRRTC", string.Empty, id);
                }

                if (mapping == null) return;

                // The dialog starts with the mapping's current percentage. Cancelling sends
                // nothing.
                var f = new MappingPercentage { Percentage = mapping.Percentage };
                if (f.ShowDialog(this) != DialogResult.OK) return;

                Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", new Dictionary<string, object>
                {
                    { "MappingID", mapping.ID },
                    { "Percentage", f.Percentage },
                    { "LockInfo", LockInfo }
                });

                LoadLists();
                PopulateGrid(true);
                Program.DoRefresh(this.Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        #endregion

        #region Grid Events

        /// <summary>
        /// Sets which toolbar buttons are enabled from the permission objects on the newly current
        /// row. Visibility still comes from Workflow, so a button hidden there stays hidden even
        /// when it is enabled here.
        /// </summary>
        private void dgvRTC_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                // This is skipped during a redraw, when the current cell changes as rows are
                // rebuilt.
                if (dgvRTC.Redrawing) return;

                // All eight buttons start disabled. For example, a row whose AddDelete has Add
                // true and Delete false ends with only Add New enabled among the edit buttons.
                btnAddComment.Enabled = false;
                btnAttachFile.Enabled = false;
                btnCalculationDocuments.Enabled = false;
                btnReviewComments.Enabled = false;
                btnAddNew.Enabled = false;
                btnDelete.Enabled = false;
                btnUp.Enabled = false;
                btnDown.Enabled = false;

                // The row comes from the current cell's index, so this handler needs a current
                // cell; with none, the exception goes to HandleError.
                var row = dgvRTC.Rows[dgvRTC.CurrentCell.RowIndex].Tag as Row;

                Annotation annotation = null;
                if (row.LocalData.ContainsKey("Annotation"))
                {
                    annotation = row.LocalData["Annotation"] as Annotation;
                }

                // AddDocuments enables both the single-attachment and all-documents buttons.
                if (annotation != null && annotation.IsPopulated)
                {
                    if(annotation.AddComments) btnAddComment.Enabled = true;
                    if(annotation.AddDocuments)
                    {
                        btnAttachFile.Enabled = true;
                        btnCalculationDocuments.Enabled = true;
                    }
                    if(annotation.AddReviewComments) btnReviewComments.Enabled = true;
                }

                AddDelete addDeleteData = null;
                if (row.LocalData.ContainsKey("AddDelete"))
                {
                    addDeleteData = row.LocalData["AddDelete"] as AddDelete;
                }
                if (addDeleteData != null && addDeleteData.IsPopulated)
                {
                    if (addDeleteData.Add) btnAddNew.Enabled = true;
                    if (addDeleteData.Delete) btnDelete.Enabled = true;
                }

                Move moveData = null;
                if (row.LocalData.ContainsKey("Move"))
                {
                    moveData = row.LocalData["Move"] as Move;
                }

                if (moveData != null && moveData.IsPopulated)
                {
                    if(moveData.Up) btnUp.Enabled = true;
                    if(moveData.Down) btnDown.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// A single click on an icon cell acts like the matching toolbar button: comment,
        /// attachment or review comments. Other cells do nothing.
        /// </summary>
        private void dgvRTC_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                var tag = (CellTag) dgvRTC.CurrentCell.Tag;

                if (tag == null) return;

                if (tag.CellType == CellType.CommentIcon)
                {
                    LaunchCommentDialog();
                }

                if (tag.CellType == CellType.AttachmentIcon)
                {
                    LaunchAttachmentDialog();
                }

                if (tag.CellType == CellType.ViewReviewCommentsIcon)
                {
                    var row = dgvRTC.CurrentRow.Tag as Row;
                    if (!row.CalculationGroup.HasValue) return;
                    Program.MainTCForm.ShowTRReviewComments(this, CurrentCompanyID, CalculationID, "RTC", row.CalculationGroup.Value, row.CalculationItem);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// A double click opens the workbook at the worksheet cell the current cell is mapped to.
        /// Unmapped cells, and mappings whose worksheet row is not among ThisWorksheetCells, do
        /// nothing.
        /// </summary>
        private void dgvRTC_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                WorksheetMapping mapping;
                
                var tag = (CellTag) dgvRTC.CurrentCell.Tag;
                if (tag == null) return;

                mapping = null;
                if (tag.CellType == CellType.TC_RFNI || tag.CellType == CellType.TC_URNI)
                {
                    var id = tag.ItemID ?? 0;
                    var type = tag.CellType;

                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "TRRTCH", type.ToString(), id);
                }
                else
                {
                    var id = tag.ItemID ?? 0;

                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "TRRTC", string.Empty, id);
                }

                if (mapping == null || !mapping.IsPopulated) return;

                // The mapping's WorksheetRow is matched against the worksheet cell IDs.
                var cell = ThisWorksheetCells.Where(c => c.ID == mapping.WorksheetRow).FirstOrDefault();
                if (cell == null || !cell.IsPopulated) return;
                
                Program.MainTCForm.ShowTRWorkbook(CurrentCompanyID, CalculationID, ThisLock.ID, cell.SheetLocation);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Sends a finished cell edit to the server according to the cell's type, then reloads,
        /// redraws and refreshes windows with this identity. If any step fails, it still reloads
        /// and redraws.
        /// </summary>
        private void dgvRTC_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Changes made while the grid is being redrawn are skipped, so filling the grid
                // does not post values back.
                if (dgvRTC.Redrawing) return;

                var cell = dgvRTC.Rows[e.RowIndex].Cells[e.ColumnIndex];
                var tag = (CellTag) cell.Tag;

                switch (tag.CellType)
                {
                    case CellType.EditableText:
                        // Unboxing needs the cell to hold a decimal. Any other value type, or
                        // null, throws, and the catch then reloads the server values.
                        var value = (decimal) cell.Value;

                        Utils.ServerPostCall<string>("TRRTC/UpdateCellValue", new Dictionary<string, object>
                        {
                            { "TRYearID", CalculationID },
                            { "TRRTCItemID", tag.ItemID.Value },
                            { "Value", value },
                            { "LockInfo", LockInfo }
                        });
                        break;
                    // The two transitional-credit values belong to the year, so no item ID is
                    // sent.
                    case CellType.TC_RFNI:
                        var r = (decimal) cell.Value;

                        Utils.ServerPostCall<string>("TRRTC/UpdateTransitionalCreditRefined", new Dictionary<string, object>
                        {
                            { "TRYearID", CalculationID },
                            { "Value", r },
                            { "LockInfo", LockInfo }
                        });
                        break;
                    case CellType.TC_URNI:
                        var u = (decimal) cell.Value;

                        Utils.ServerPostCall<string>("TRRTC/UpdateTransitionalCreditUnrefined", new Dictionary<string, object>
                        {
                            { "TRYearID", CalculationID },
                            { "Value", u },
                            { "LockInfo", LockInfo }
                        });
                        break;
                    case CellType.CalculationHeader:
                        // Header and description edits are sent only when the text is non-empty.
                        // Clearing one sends nothing, and the reload below restores the stored
                        // text.
                        if (cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
                        {
                            var row = dgvRTC.Rows[e.RowIndex].Tag as Row;
                            Utils.ServerPostCall<string>("TRRTC/UpdateCalculationGroup", new Dictionary<string, object>
                            {
                                { "CalculationGroupID", row.CalculationGroup.GetValueOrDefault() },
                                { "DisplayText", cell.Value.ToString() },
                                { "LockInfo", LockInfo }
                            });
                        }
                        break;
                    case CellType.CalculationDescription:
                        if (cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
                        {
                            var itemRow = dgvRTC.Rows[e.RowIndex].Tag as Row;
                            Utils.ServerPostCall<string>("TRRTC/UpdateCalculationItem", new Dictionary<string, object>
                            {
                                { "TRYearID", CalculationID },
                                { "CalculationItemID", itemRow.CalculationItem.GetValueOrDefault() },
                                { "DisplayText", cell.Value.ToString() },
                                { "LockInfo", LockInfo }
                            });
                        }
                        break;
                }

                // This runs for every cell type, including types the switch ignores.
                LoadLists();
                PopulateGrid(true);
                Program.DoRefresh(this.Identity);
            }
            catch (Exception ex)
            {
                // Reloading after a failure replaces the rejected edit with the server's values.
                Program.HandleError(ex);
                LoadLists();
                PopulateGrid(true);
            }
        }

        /// <summary>
        /// Passes the grid to SetNumOp on each selection change.
        /// </summary>
        private void dgvCTC_SelectionChanged(object sender, EventArgs e)
        {
            SetNumOp(dgvRTC);
        }

        #endregion

        #region Form Designer

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is created at the start of InitializeComponent, which the constructor
            // calls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RTCControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnGo = new System.Windows.Forms.ToolStripDropDownButton();
            this.ctcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.combinedRTCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.journalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.trialBalanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.workbookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssGo = new System.Windows.Forms.ToolStripSeparator();
            this.btnAddNew = new System.Windows.Forms.ToolStripButton();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.btnUp = new System.Windows.Forms.ToolStripButton();
            this.btnDown = new System.Windows.Forms.ToolStripButton();
            this.btnAddComment = new System.Windows.Forms.ToolStripButton();
            this.btnAttachFile = new System.Windows.Forms.ToolStripButton();
            this.btnCalculationDocuments = new System.Windows.Forms.ToolStripButton();
            this.btnPrint = new System.Windows.Forms.ToolStripSplitButton();
            this.selectPrintCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnExport = new System.Windows.Forms.ToolStripSplitButton();
            this.selectCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssReview = new System.Windows.Forms.ToolStripSeparator();
            this.btnReviewComments = new System.Windows.Forms.ToolStripSplitButton();
            this.reviewCommentShowAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssState = new System.Windows.Forms.ToolStripSeparator();
            this.tslState = new System.Windows.Forms.ToolStripLabel();
            this.txtState = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnShowMappings = new System.Windows.Forms.ToolStripButton();
            this.dgvRTC = new RenveFen.Helpers.GridView.OneClickEditSpanningDataGridView();
            this.tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvRTC)).BeginInit();
            this.SuspendLayout();
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = null;
            this.barDockControlTop.Size = new System.Drawing.Size(1192, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 780);
            this.barDockControlBottom.Manager = null;
            this.barDockControlBottom.Size = new System.Drawing.Size(1192, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Manager = null;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 780);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(1192, 0);
            this.barDockControlRight.Manager = null;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 780);
            // 
            // tsMain
            // 
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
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
            this.txtState,
            this.toolStripSeparator1,
            this.btnShowMappings});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(1192, 25);
            this.tsMain.TabIndex = 0;
            this.tsMain.Text = "Main Menu";
            // 
            // btnGo
            // 
            this.btnGo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnGo.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctcToolStripMenuItem,
            this.dtcToolStripMenuItem,
            this.groupToolStripMenuItem,
            this.journalToolStripMenuItem,
            this.trialBalanceToolStripMenuItem,
            this.workbookToolStripMenuItem});
            this.btnGo.Image = ((System.Drawing.Image)(resources.GetObject("btnGo.Image")));
            this.btnGo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnGo.Name = "btnGo";
            this.btnGo.Size = new System.Drawing.Size(44, 22);
            this.btnGo.Text = "&Go...";
            this.btnGo.ToolTipText = "Navigate to related calculations";
            // 
            // ctcToolStripMenuItem
            // 
            this.ctcToolStripMenuItem.Name = "ctcToolStripMenuItem";
            this.ctcToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.ctcToolStripMenuItem.Text = "&CTC";
            this.ctcToolStripMenuItem.Click += new System.EventHandler(this.ctcToolStripMenuItem_Click);
            // 
            // dtcToolStripMenuItem
            // 
            this.dtcToolStripMenuItem.Name = "dtcToolStripMenuItem";
            this.dtcToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.dtcToolStripMenuItem.Text = "&DTC";
            this.dtcToolStripMenuItem.Click += new System.EventHandler(this.dtcToolStripMenuItem_Click);
            // 
            // groupToolStripMenuItem
            // 
            this.groupToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.combinedRTCToolStripMenuItem});
            this.groupToolStripMenuItem.Name = "groupToolStripMenuItem";
            this.groupToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.groupToolStripMenuItem.Text = "Group";
            // 
            // combinedRTCToolStripMenuItem
            // 
            this.combinedRTCToolStripMenuItem.Name = "combinedRTCToolStripMenuItem";
            this.combinedRTCToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.combinedRTCToolStripMenuItem.Text = "Combined &RTC";
            this.combinedRTCToolStripMenuItem.Click += new System.EventHandler(this.combinedRTCToolStripMenuItem_Click);
            // 
            // journalToolStripMenuItem
            // 
            this.journalToolStripMenuItem.Name = "journalToolStripMenuItem";
            this.journalToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.journalToolStripMenuItem.Text = "&Journal";
            this.journalToolStripMenuItem.Click += new System.EventHandler(this.journalToolStripMenuItem_Click);
            // 
            // trialBalanceToolStripMenuItem
            // 
            this.trialBalanceToolStripMenuItem.Name = "trialBalanceToolStripMenuItem";
            this.trialBalanceToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.trialBalanceToolStripMenuItem.Text = "&Trial Balance";
            this.trialBalanceToolStripMenuItem.Click += new System.EventHandler(this.trialBalanceToolStripMenuItem_Click);
            // 
            // workbookToolStripMenuItem
            // 
            this.workbookToolStripMenuItem.Name = "workbookToolStripMenuItem";
            this.workbookToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.workbookToolStripMenuItem.Text = "&Workbook";
            this.workbookToolStripMenuItem.Click += new System.EventHandler(this.workbookToolStripMenuItem_Click);
            // 
            // tssGo
            // 
            this.tssGo.Name = "tssGo";
            this.tssGo.Size = new System.Drawing.Size(6, 25);
            // 
            // btnAddNew
            // 
            this.btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddNew.Image = global::RenveFen.Properties.Resources.add;
            this.btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddNew.Name = "btnAddNew";
            this.btnAddNew.Size = new System.Drawing.Size(23, 22);
            this.btnAddNew.Text = "Add New";
            this.btnAddNew.Visible = false;
            this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDelete.Image = global::RenveFen.Properties.Resources.delete;
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(23, 22);
            this.btnDelete.Text = "Delete";
            this.btnDelete.Visible = false;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnUp
            // 
            this.btnUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnUp.Enabled = false;
            this.btnUp.Image = global::RenveFen.Properties.Resources.triangle_up;
            this.btnUp.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size(23, 22);
            this.btnUp.Text = "Move up";
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // btnDown
            // 
            this.btnDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDown.Enabled = false;
            this.btnDown.Image = global::RenveFen.Properties.Resources.triangle_down;
            this.btnDown.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(23, 22);
            this.btnDown.Text = "Move down";
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // btnAddComment
            // 
            this.btnAddComment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddComment.Enabled = false;
            this.btnAddComment.Image = global::RenveFen.Properties.Resources.comment;
            this.btnAddComment.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddComment.Name = "btnAddComment";
            this.btnAddComment.Size = new System.Drawing.Size(23, 22);
            this.btnAddComment.Text = "Add Comment";
            this.btnAddComment.Visible = false;
            this.btnAddComment.Click += new System.EventHandler(this.btnAddComment_Click);
            // 
            // btnAttachFile
            // 
            this.btnAttachFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAttachFile.Enabled = false;
            this.btnAttachFile.Image = global::RenveFen.Properties.Resources.attachment;
            this.btnAttachFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAttachFile.Name = "btnAttachFile";
            this.btnAttachFile.Size = new System.Drawing.Size(23, 22);
            this.btnAttachFile.Text = "Attach File";
            this.btnAttachFile.Click += new System.EventHandler(this.btnAttachFile_Click);
            // 
            // btnCalculationDocuments
            // 
            this.btnCalculationDocuments.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnCalculationDocuments.Enabled = false;
            this.btnCalculationDocuments.Image = global::RenveFen.Properties.Resources.documents;
            this.btnCalculationDocuments.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCalculationDocuments.Name = "btnCalculationDocuments";
            this.btnCalculationDocuments.Size = new System.Drawing.Size(23, 22);
            this.btnCalculationDocuments.Text = "View Calculation Documents";
            this.btnCalculationDocuments.Visible = false;
            this.btnCalculationDocuments.Click += new System.EventHandler(this.btnCalculationDocuments_Click);
            // 
            // btnPrint
            // 
            this.btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnPrint.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectPrintCalculationsToolStripMenuItem});
            this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
            this.btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(57, 22);
            this.btnPrint.Text = "&Print...";
            this.btnPrint.ButtonClick += new System.EventHandler(this.btnPrint_ButtonClick);
            // 
            // selectPrintCalculationsToolStripMenuItem
            // 
            this.selectPrintCalculationsToolStripMenuItem.Name = "selectPrintCalculationsToolStripMenuItem";
            this.selectPrintCalculationsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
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
            this.btnExport.Size = new System.Drawing.Size(66, 22);
            this.btnExport.Text = "Export...";
            this.btnExport.ToolTipText = "Export...";
            this.btnExport.ButtonClick += new System.EventHandler(this.btnExport_ButtonClick);
            // 
            // selectCalculationsToolStripMenuItem
            // 
            this.selectCalculationsToolStripMenuItem.Name = "selectCalculationsToolStripMenuItem";
            this.selectCalculationsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.selectCalculationsToolStripMenuItem.Text = "&Select Calculations...";
            this.selectCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectCalculationsToolStripMenuItem_Click);
            // 
            // tssReview
            // 
            this.tssReview.Name = "tssReview";
            this.tssReview.Size = new System.Drawing.Size(6, 25);
            this.tssReview.Visible = false;
            // 
            // btnReviewComments
            // 
            this.btnReviewComments.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnReviewComments.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.reviewCommentShowAllToolStripMenuItem});
            this.btnReviewComments.Enabled = false;
            this.btnReviewComments.Image = global::RenveFen.Properties.Resources.comments;
            this.btnReviewComments.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnReviewComments.Name = "btnReviewComments";
            this.btnReviewComments.Size = new System.Drawing.Size(32, 22);
            this.btnReviewComments.Text = "Add Review Comment";
            this.btnReviewComments.Visible = false;
            this.btnReviewComments.ButtonClick += new System.EventHandler(this.btnReviewComments_ButtonClick);
            // 
            // reviewCommentShowAllToolStripMenuItem
            // 
            this.reviewCommentShowAllToolStripMenuItem.Name = "reviewCommentShowAllToolStripMenuItem";
            this.reviewCommentShowAllToolStripMenuItem.Size = new System.Drawing.Size(120, 22);
            this.reviewCommentShowAllToolStripMenuItem.Text = "Show All";
            this.reviewCommentShowAllToolStripMenuItem.Click += new System.EventHandler(this.reviewCommentShowAllToolStripMenuItem_Click);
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
            this.txtState.Name = "txtState";
            this.txtState.ReadOnly = true;
            this.txtState.Size = new System.Drawing.Size(100, 25);
            this.txtState.ToolTipText = "Calculation State";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnShowMappings
            // 
            this.btnShowMappings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnShowMappings.Image = ((System.Drawing.Image)(resources.GetObject("btnShowMappings.Image")));
            this.btnShowMappings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnShowMappings.Name = "btnShowMappings";
            this.btnShowMappings.Size = new System.Drawing.Size(131, 22);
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
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 8.25F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80)))));
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvRTC.DefaultCellStyle = dataGridViewCellStyle1;
            this.dgvRTC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvRTC.Location = new System.Drawing.Point(0, 25);
            this.dgvRTC.Margin = new System.Windows.Forms.Padding(4);
            this.dgvRTC.Name = "dgvRTC";
            this.dgvRTC.RowHeadersWidth = 21;
            this.dgvRTC.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvRTC.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvRTC.Size = new System.Drawing.Size(1192, 755);
            this.dgvRTC.TabIndex = 1;
            this.dgvRTC.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvRTC_CellClick);
            this.dgvRTC.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvRTC_CellDoubleClick);
            this.dgvRTC.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvRTC_CellValueChanged);
            this.dgvRTC.CurrentCellChanged += new System.EventHandler(this.dgvRTC_CurrentCellChanged);
            this.dgvRTC.SelectionChanged += new System.EventHandler(this.dgvCTC_SelectionChanged);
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
            ((System.ComponentModel.ISupportInitialize)(this.dgvRTC)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// The dock controls are built with no Manager and zero thickness in InitializeComponent,
        /// so they take no space.
        /// </summary>
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;

        private IContainer components;

        /// <summary>
        /// Workflow suspends this strip's layout while it changes item visibility.
        /// </summary>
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
        /// <summary>
        /// A split button: its main part opens the current row's review comments, and its drop-down
        /// holds Show All.
        /// </summary>
        private ToolStripSplitButton btnReviewComments;
        private ToolStripMenuItem reviewCommentShowAllToolStripMenuItem;
        private ToolStripSeparator tssState;
        private ToolStripLabel tslState;
        /// <summary>
        /// Read-only; Workflow fills it with the calculation's State.
        /// </summary>
        private ToolStripTextBox txtState;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton btnShowMappings;

        /// <summary>
        /// Set up for single-cell selection with no user-added or user-deleted rows. The handlers
        /// read CellTag objects from its cells and Row objects from its rows.
        /// </summary>
        private OneClickEditSpanningDataGridView dgvRTC;
        private ToolStripMenuItem ctcToolStripMenuItem;
        /// <summary>
        /// Shown only when the options report TBAvailable.
        /// </summary>
        private ToolStripMenuItem trialBalanceToolStripMenuItem;
        /// <summary>
        /// Has no click handler of its own; it only holds the Combined RTC item.
        /// </summary>
        private ToolStripMenuItem groupToolStripMenuItem;
        private ToolStripMenuItem combinedRTCToolStripMenuItem;
        #endregion
    }
}

/*
 * A confirmation dialog that lists the worksheet mapping rows, balance grouping rows and comments
 * that a deletion on the current worksheet will remove, and removes them when the user continues.
 * The constructor only stores the sheets, comment list, calculation links, selection range and
 * cell-type flags. The Load handler then fills the first list view from the mapping and grouping
 * sheets and the second from the comments, as the flags select. Items whose cell lies in the
 * selection are checked, highlighted in yellow and tagged with a prefix letter and a row index,
 * and after loading any change to a check mark is reverted. Continue clears each checked row on
 * its sheet while holding the workbook set lock with the sheets unprotected, deletes every listed
 * comment, and closes with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;
using System.Drawing;
using RenveFen.Utilities;
using RenveFen.Data;
using RenveFen.Utilities.Comments;
using SpreadsheetGear;
using RenveFen.Helpers.Comments;
using RenveFen.Tracer.Serilog.Adapters;
using DevExpress.XtraEditors;
using static RenveFen.Utilities.WorkbookUtils;

namespace RenveFen.Forms.Base.Dialogs
{
    /// <summary>  
    ///  Provides the display and editing functions of the worksheet mappings to/from calculations, groupings  and comments.
    /// </summary>  
    public class WorkBookMappingsEditor : DevExpress.XtraEditors.XtraForm
    {
        #region Fields (6) 

        /// <summary>
        /// Calculation links. An entry whose WorksheetRow equals a mapping row's index in the
        /// used-row list adds "Linked" and its ItemType to that row's list item.
        /// </summary>
        private List<WorksheetMapping> MappingList_CalculationLinkInfo;
        private IWorksheet MappingSheet;
        private IWorksheet GroupingSheet;
        private List<CommentItemDto> CommentsList;
        /// <summary>
        /// The selection being deleted. When it is null, every mapping on the current worksheet is
        /// checked for removal.
        /// </summary>
        private IRange range;
        /// <summary>
        /// Mappings and groupings are listed only when they point at a sheet with this name, and
        /// comments only when their GroupName equals it.
        /// </summary>
        private string WorksheetName = "";
        /// <summary>
        /// True while Load builds the lists. The item-check handler lets a check state change only
        /// while this is true.
        /// </summary>
        private bool opening = true;
        /// <summary>
        /// Flags that choose which lists Load builds. The constructor always overwrites this
        /// default.
        /// </summary>
        private WorkbookUtils.RenveFenWorksheetCellTypes AffectCellTypes = WorkbookUtils.RenveFenWorksheetCellTypes.Map;
        #endregion   
        private static LoggerAdapter WorkBookMappingsEditorTracer = LogManagerAdapter.GetLogger(typeof(WorkBookMappingsEditor));
        #region Constructors (1)

        /// <summary>  
        /// Constructor for the mappings editor.
        /// </summary>  
        /// <param name="worksheetName" type="string">
        /// <para>
        /// Name of the current worksheet
        /// </para>
        /// </param>
        /// <param name="mappingsheet" type="SpreadsheetGear.IWorksheet">
        /// <para>
        /// The worksheet containing the mapping
        /// </para>
        /// </param>
        /// <param name="groupingsheet" type="SpreadsheetGear.IWorksheet">
        /// <para>
        /// The worksheet containing the calculation groupings
        /// </para>
        /// </param>
        /// <param name="comments" type="List&lt;CommentItemDto&gt;">
        /// <para>
        /// The comments for the currentworksheet
        /// </para>
        /// </param>
        /// <param name="mappingList_CalculationLinks" type="List&lt;WorksheetMapping&gt;">
        /// <para>
        /// The list of calculation mappings - used to determine if a mapping cell is linked to a calc
        /// </para>
        /// </param>
        /// <param name="selectionRange" type="SpreadsheetGear.IRange">
        /// <para>
        /// The range being deleted that might include cells that we want to auto-select for deletion.
        /// </para>
        /// </param>
        /// <param name="affectCellTypes" type="WorkbookUtils.RenveFenWorksheetCellTypes">
        /// <para>
        /// Enumerate values defining what cell types might be deleted as a result of the range deletion
        /// </para>
        /// </param>
        public WorkBookMappingsEditor(string worksheetName, IWorksheet mappingsheet, IWorksheet groupingsheet, List<CommentItemDto> comments, List<WorksheetMapping> mappingList_CalculationLinks, IRange selectionRange, WorkbookUtils.RenveFenWorksheetCellTypes affectCellTypes)
        {
            this.InitializeComponent();
            this.MappingSheet = mappingsheet;
            this.MappingList_CalculationLinkInfo = mappingList_CalculationLinks;
            this.GroupingSheet = groupingsheet;
            this.WorksheetName = worksheetName;
            this.CommentsList = comments;
            // Nothing is read from the sheets here. The lists are filled in the Load handler,
            // after InitializeComponent has created the list views.
            this.range = selectionRange;
            AffectCellTypes = affectCellTypes;

        }

        #endregion

        #region Methods (11) 

        // Public Methods (5) 
        #region Trace

        /// <summary>
        /// Remove a list of Comment objects from the Comment library
        /// </summary>
        public void RemoveComments()
        {
            CommentItemDto comment;

            // Every item in the comment list is removed, whatever its check state, and the
            // item-check handler keeps all of them checked. Each Tag holds the CommentItemDto
            // stored by BuildCommentCellList.
            foreach (var item in this.listView2.Items)
            {
                comment = ((ListViewItem)item).Tag as CommentItemDto;
                // The comment is deleted by ID and then dropped from the in-memory library loaded
                // for its tax period, so it no longer shows there either.
                CommentsController.DeleteComment(comment.ID);
                CommentsController.LoadedLibraries[comment.TaxPeriodID].commentItems.Remove(comment);
            }
        }

        /// <summary>
        /// Destroy the mapping and groupings in a given worksheet. This function does this by clearing the
        /// mapping and grouping rows of the items that are checked for removal.
        /// </summary>
        public void DestroySheetMappingsAndGroupings()
        {
            // Records whether this call took the workbook set lock, so that only a lock taken here
            // is released and a lock the caller already holds stays held.
            bool TempRowHasLock = false;
            if ((this.MappingSheet as IWorksheet).WorkbookSet.HasLock == false)
            {
                (this.MappingSheet as IWorksheet).WorkbookSet.GetLock();
                TempRowHasLock = true;
            }

            try
            {
            // Build a list of the used mapping lines.
            List<IRange> map_used = WorkbookUtils.GetUsedRows(this.MappingSheet);

            // Get group labels
            List<IRange> grp_used = WorkbookUtils.GetUsedRows(this.GroupingSheet);

            // The sheets are unprotected so the cells can be written, then protected again
            // afterwards, and the lock is released, even if an exception occurs in between.
            WorkbookUtils.UnprotectSheet(MappingSheet);
            WorkbookUtils.UnprotectSheet(GroupingSheet);

            // Iterate through the removed items list and clear the cells of each checked row,
            // leaving the row in place.
            foreach (var item in this.listView1.Items)
            {
                // Only checked items carry a Tag. The build methods set Tag and Checked together,
                // and the item-check handler blocks later changes, so every checked item here has
                // one.
                if (((ListViewItem)item).Checked == true)
                {
                    string id = ((ListViewItem)item).Tag.ToString();
                    // The Tag is one prefix letter followed by the row index from the build pass.
                    // For example, "m3" gives x = 3 and map_used[3], and "g7" gives grp_used[7].
                    int x = int.Parse(id.Substring(1));
                    // For a mapping row, the formula in the first column is cleared and the first
                    // two cells are set to "EMPTY". The row itself is kept.
                    if (id[0] == 'm')
                    {
                        map_used[x].Cells[0, 0].Formula = "";
                        map_used[x].Cells[0, 0].Value = "EMPTY";
                        map_used[x].Cells[0, 1].Value = "EMPTY";
                    }
                    // For a grouping row, the start and end reference formulas are cleared before
                    // "EMPTY" is written. The opening and closing items share one tag, so the same
                    // row can be written twice with the same values.
                    if (id[0] == 'g')
                    {
                        grp_used[x].Cells[0, 0].Value = "EMPTY";
                        grp_used[x].Cells[0, 1].Formula = "";
                        grp_used[x].Cells[0, 2].Formula = "";
                        grp_used[x].Cells[0, 1].Value = "EMPTY";
                        grp_used[x].Cells[0, 2].Value = "EMPTY";
                    }
                }
            }
            }
            finally
            {
            // This runs even if clearing throws, so both sheets are protected again and a lock
            // taken above is released.
            WorkbookUtils.ProtectSheet(MappingSheet);
            WorkbookUtils.ProtectSheet(GroupingSheet);

            if (TempRowHasLock)
            {
                (this.MappingSheet as IWorksheet).WorkbookSet.ReleaseLock();
            }
            }
        }
        #endregion

        // Private Methods (6) 

        /// <summary>
        /// Scans the grouping sheet to determine which will be deleted and builds a listview to represent them (one sheet at a time)
        /// </summary>
        /// 
        private void BuildGroupCellList()
        {
            // Takes the lock only when the workbook set does not already hold it, and releases it
            // at the end only in that case.
            bool TempRowHasLock = false;
            if ((GroupingSheet as IWorksheet).WorkbookSet.HasLock == false)
            {
                (GroupingSheet as IWorksheet).WorkbookSet.GetLock();
                TempRowHasLock = true;
            }
            // Rows come from the grouping sheet's UsedRange. Column 0 holds the label, and columns
            // 1 and 2 hold formulas pointing at the opening and closing balance cells.
            IRange usedRange = GroupingSheet.UsedRange;
            for (int r = 0; r < usedRange.RowCount; r++)
            {
                if (!WorkbookUtils.IsSpecialRowEmpty(usedRange.Rows[r, 0]))
                {
                    string item1 = usedRange.Rows[r, 0].Text.Replace("'", "");
                    string groupStartFormula = usedRange.Rows[r, 1].Formula;
                    string groupEndFormula = usedRange.Rows[r, 2].Formula;

                    var s1 = WorkbookUtils.GetSheetAndCell(groupStartFormula);
                    var s2 = WorkbookUtils.GetSheetAndCell(groupEndFormula);
                    // Removing '=' and apostrophes from the sheet part lets a quoted sheet name
                    // compare equal to WorksheetName and to the group names.
                    string s1sheet = s1.Item1.Replace("=", "").Replace("'", "");
                    string s2sheet = s2.Item1.Replace("=", "").Replace("'", "");

                    ListViewGroup grp1 = new ListViewGroup(s1sheet),
                              grp2 = new ListViewGroup(s2sheet);
                    grp1.Name = s1sheet;
                    grp2.Name = s2sheet;
                    bool brp1exists = false;
                    bool brp2exists = false;

                    // List view groups are keyed by sheet name. These scans stop a second group
                    // from being added for a sheet that is already present.
                    foreach (var grp in this.listView1.Groups)
                    {
                        if (((ListViewGroup)grp).Name == s1sheet)
                        {
                            brp1exists = true;
                            break;
                        }
                    }

                    foreach (var grp in this.listView1.Groups)
                    {
                        if (((ListViewGroup)grp).Name == s2sheet)
                        {
                            brp2exists = true;
                            break;
                        }
                    }

                    Font BoldFont = new System.Drawing.Font(SystemFonts.MenuFont, FontStyle.Bold);

                    // A grouping is listed when either end lies on the current sheet. Groups are
                    // then added for both ends, so one of its items can appear under another
                    // sheet's group.
                    if (s1sheet == this.WorksheetName || s2sheet == this.WorksheetName)
                    {
                        if (!brp1exists)
                        {
                            this.listView1.Groups.Add(grp1);
                        }

                        if (!brp2exists)
                        {
                            this.listView1.Groups.Add(grp2);
                        }
                        ListViewItem item;
                        ListViewItem item2;
                            // Each grouping row gives two items, one for the opening cell and one
                            // for the closing cell, using icons 1 and 2.
                            item = new ListViewItem(s1.Item2 + ": " + item1 + " [Opening Balance]");
                            item2 = new ListViewItem(s2.Item2 + ": " + item1 + " [Closing Balance]");


                        // The name indexer finds the group just added, or the one that already
                        // existed for that sheet.
                        item.Group = this.listView1.Groups[s1sheet];
                        item2.Group = this.listView1.Groups[s2sheet];
                        this.listView1.Items.Add(item);
                        this.listView1.Items.Add(item2);

                        item.ImageIndex = 1;
                        item2.ImageIndex = 2;

                        // Both items are marked when either cell lies in the selection, because
                        // clearing the row removes the whole grouping. Only marked items get the
                        // "g" tag that DestroySheetMappingsAndGroupings reads.
                        if (WorkbookUtils.RangeContains(range, s1.Item2) ||
                                WorkbookUtils.RangeContains(range, s2.Item2))
                        {
                            item.Selected = false;
                            item.Checked = true;
                            item.Tag = "g" + r.ToString();
                            item.Font = BoldFont;
                            item.BackColor = System.Drawing.Color.Yellow;

                            item2.Selected = false;
                            item2.Checked = true;
                            item2.Tag = "g" + r.ToString();
                            item2.Font = BoldFont;
                            item2.BackColor = System.Drawing.Color.Yellow;
                        }
                    }
                }
            }
            // Releases the lock only if this method took it.
            if (TempRowHasLock)
            {
                (GroupingSheet as IWorksheet).WorkbookSet.ReleaseLock();
            }
        }



        /// <summary>
        /// Scans the mapping sheet to determine which will be deleted and builds a listview to represent them (one sheet at a time)
        /// </summary>
        public void BuildMapCellList()
        {
            bool TempRowHasLock = false;
            if ((this.MappingSheet as IWorksheet).WorkbookSet.HasLock == false)
            {
                (this.MappingSheet as IWorksheet).WorkbookSet.GetLock();
                TempRowHasLock = true;
            }

            // Build a list of the used mapping lines.
            List<IRange> map_used = WorkbookUtils.GetUsedRows(this.MappingSheet);

            // First pass: adds one list view group for the current worksheet when a non-empty
            // mapping targets it. Rows whose target is "REF" are skipped in this pass.
            foreach (var item in map_used)
            {
                if (!WorkbookUtils.IsSpecialRowEmpty(item))
                {
                    var mappingInfo = WorkbookUtils.GetMappingInfo(item);
                    if (mappingInfo.Item5 != "REF")
                    {
                        var s = WorkbookUtils.GetSheetAndCell(mappingInfo.Item5);

                        ListViewGroup grp = new ListViewGroup(s.Item1)
                        {
                            Name = s.Item1
                        };

                        bool brpexists = false;
                        foreach (var gg in this.listView1.Groups)
                        {
                            if (((ListViewGroup)gg).Name == s.Item1)
                            {
                                brpexists = true;
                                break;
                            }
                        }


                        if (!brpexists && s.Item1 == this.WorksheetName)
                        {
                            this.listView1.Groups.Add(grp);
                        }

                    }
                }
            }

            Font BoldFont = new System.Drawing.Font(SystemFonts.MenuFont, FontStyle.Bold);

            // The second pass indexes map_used directly, so r matches the index
            // DestroySheetMappingsAndGroupings reads back from GetUsedRows. Empty rows still
            // advance r.
            for (int r = 0; r < map_used.Count; r++)
            {
                IRange item = map_used[r];
                if (!WorkbookUtils.IsSpecialRowEmpty(item))
                {
                    var mappingInfo = WorkbookUtils.GetMappingInfo(item);
                    var s = WorkbookUtils.GetSheetAndCell(mappingInfo.Item5);
                    // The item text is the target cell followed by Item4, and the amount column
                    // shows Item3 with two decimals, e.g. 1234.5 shows as "1234.50".
                    ListViewItem aa = new ListViewItem(s.Item2 + ": " + mappingInfo.Item4);
                    aa.ImageIndex = 0;
                    aa.SubItems.Add(mappingInfo.Item3.ToString("0.00"));

                    // Each link whose WorksheetRow equals r adds two more subitems, "Linked" and
                    // its ItemType.
                    foreach (var c in this.MappingList_CalculationLinkInfo)
                    {
                        if (c.WorksheetRow == r)
                        {
                            aa.SubItems.Add("Linked");
                            aa.SubItems.Add(c.ItemType);
                        }
                    }


                    // Items that target other sheets are built but never added to the list.
                    if (s.Item1 == this.WorksheetName)
                    {
                        aa.Group = this.listView1.Groups[s.Item1];
                        this.listView1.Items.Add(aa);
                    }

                    if (s.Item1 == this.WorksheetName)
                    {
                        bool cell_selected = false;
                        // With no selection range, every listed mapping is marked. Otherwise a
                        // mapping is marked only when its target cell lies inside the range.
                        if (this.range == null)
                        {
                            cell_selected = true;
                        }
                        else if (WorkbookUtils.RangeContains(this.range, s.Item2))
                        {
                            cell_selected = true;
                        }

                        if (cell_selected)
                        {
                            aa.Tag = "m" + r.ToString();
                            aa.Checked = true;
                            aa.Selected = false;
                            aa.Font = BoldFont;
                            aa.BackColor = System.Drawing.Color.Yellow;
                            // Scrolls the list so that each marked item is visible.
                            aa.EnsureVisible();
                        }

                    }
                }
            }
            // Releases the lock only if this method took it.
            if (TempRowHasLock)
            {
                (this.MappingSheet as IWorksheet).WorkbookSet.ReleaseLock();
            }
        }
        #region Comments

        /// <summary>
        /// Scans the comment library to determine which comments will be deleted and builds a listview of them
        /// </summary>
        private void BuildCommentCellList()
        {
            // All comments go into one group named "Comments" in the second list view.
            string groupName = "Comments";
            ListViewGroup grp = new ListViewGroup(groupName)
            {
                Name = groupName,
                Header = groupName
            };
            this.listView2.Groups.Add(grp);

            // Each comment whose GroupName matches the worksheet is listed already checked. Its
            // DTO is kept in Tag for RemoveComments.
            foreach (var item in CommentsList)
            {
                if (item.GroupName == this.WorksheetName)
                {
                    ListViewItem a = new ListViewItem(item.ItemName + " / " + item.MetaAddress);
                    a.ImageIndex = 3;
                    a.SubItems.Add(item.ValueWhenSet.ToString());
                    a.SubItems.Add(item.Comment);
                    a.Checked = true;
                    a.Selected = false;
                    a.Group = listView2.Groups[groupName];
                    a.Tag = item;
                    this.listView2.Items.Add(a);
                }
            }
        }
        #endregion
        /// <summary>
        /// Sheet cells are cleared before comments are deleted. If clearing throws, the comments
        /// are left in place and the dialog stays open without a result.
        /// </summary>
        private void btnContinue_Click(object sender, EventArgs e)
        {
            this.DestroySheetMappingsAndGroupings();
            this.RemoveComments();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }


        /// <summary>
        /// Shared by both list views. After Load, every check change is undone by setting NewValue
        /// back to CurrentValue, so the user cannot change what will be removed.
        /// </summary>
        private void listView1_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (!this.opening)
            {
                e.NewValue = e.CurrentValue;
            }
        }

        private void WorkBookMappingsEditor_Load(object sender, EventArgs e)
        {
            // The flags are tested one by one, so several lists can be built. The opening flag is
            // cleared only after all of them, so their Checked assignments get past the item-check
            // handler.
            if (AffectCellTypes.HasFlag(WorkbookUtils.RenveFenWorksheetCellTypes.Map))
            {
                this.BuildMapCellList();
            }
            if (AffectCellTypes.HasFlag(WorkbookUtils.RenveFenWorksheetCellTypes.BG))
            {
                this.BuildGroupCellList();
            }
            if (AffectCellTypes.HasFlag(WorkbookUtils.RenveFenWorksheetCellTypes.Note))
            {
                this.BuildCommentCellList();
            }
            opening = false;
        }
        #endregion

        #region Private Methods (1) 

        /// <summary>
        /// Release the base form-resources, if any.
        /// </summary>
        /// <param name="disposing">If true, managed resources should be disposed; otherwise, only unmanaged resources should be released.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container owns the image list, so disposing it also releases the list
            // icons.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion 
#pragma warning disable 1591

        /// <summary>
        /// Lays out the form: listView1 holds mappings and groupings, and listView2 holds comments.
        /// The image list order sets the indexes the build methods use: 0 mapped cell, 1 opening
        /// balance, 2 closing balance, 3 comment. Cancel closes with DialogResult.Cancel and is
        /// also the form's CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkBookMappingsEditor));
            this.listView1 = new System.Windows.Forms.ListView();
            this.MapsFromCell = new System.Windows.Forms.ColumnHeader();
            this.colValue = new System.Windows.Forms.ColumnHeader();
            this.LinkCol = new System.Windows.Forms.ColumnHeader();
            this.DestCol = new System.Windows.Forms.ColumnHeader();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.btnContinue = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.listView2 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.CheckBoxes = true;
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.MapsFromCell,
            this.colValue,
            this.LinkCol,
            this.DestCol});
            this.listView1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new System.Drawing.Point(12, 52);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(786, 224);
            this.listView1.SmallImageList = this.imageList;
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listView1_ItemCheck);
            // 
            // MapsFromCell
            // 
            this.MapsFromCell.Text = "Workbook Cell";
            this.MapsFromCell.Width = 250;
            // 
            // colValue
            // 
            this.colValue.Text = "Amount";
            this.colValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // LinkCol
            // 
            this.LinkCol.Text = ">>";
            // 
            // DestCol
            // 
            this.DestCol.Text = "Maps To Calculation";
            this.DestCol.Width = 250;
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "MappedCell_ListIcon.png");
            this.imageList.Images.SetKeyName(1, "BalanceGroupingOpen_ListIcon.png");
            this.imageList.Images.SetKeyName(2, "BalanceGroupingClose_ListIcon.png");
            this.imageList.Images.SetKeyName(3, "commentIcon21_21.png");
            // 
            // btnContinue
            // 
            this.btnContinue.Location = new System.Drawing.Point(13, 560);
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.Size = new System.Drawing.Size(132, 22);
            this.btnContinue.TabIndex = 1;
            this.btnContinue.Text = "Remove and continue";
            this.btnContinue.UseVisualStyleBackColor = true;
            this.btnContinue.Click += new System.EventHandler(this.btnContinue_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(666, 560);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(132, 22);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(498, 40);
            this.label1.TabIndex = 2;
            this.label1.Text = "In order to perform the requested operation, the following highlighted calculatio" +
    "n mappings and/or groupings will be removed:";
            // 
            // listView2
            // 
            this.listView2.CheckBoxes = true;
            this.listView2.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader4});
            this.listView2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listView2.FullRowSelect = true;
            this.listView2.GridLines = true;
            this.listView2.HideSelection = false;
            this.listView2.Location = new System.Drawing.Point(12, 326);
            this.listView2.Name = "listView2";
            this.listView2.Size = new System.Drawing.Size(786, 219);
            this.listView2.TabIndex = 0;
            this.listView2.UseCompatibleStateImageBehavior = false;
            this.listView2.View = System.Windows.Forms.View.Details;
            this.listView2.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listView1_ItemCheck);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Workbook Cell";
            this.columnHeader1.Width = 250;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Amount";
            this.columnHeader2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Comment";
            this.columnHeader4.Width = 250;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(12, 298);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(498, 25);
            this.label2.TabIndex = 2;
            this.label2.Text = "The following highlighted comments will be removed:";
            // 
            // WorkBookMappingsEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(810, 593);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnContinue);
            this.Controls.Add(this.listView2);
            this.Controls.Add(this.listView1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "WorkBookMappingsEditor";
            this.Text = "Confirm your delete action:";
            this.Load += new System.EventHandler(this.WorkBookMappingsEditor_Load);
            this.ResumeLayout(false);

        }
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader MapsFromCell;
        private System.Windows.Forms.ColumnHeader LinkCol;
        private System.Windows.Forms.ColumnHeader DestCol;
        private System.Windows.Forms.Button btnContinue;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ColumnHeader colValue;
        private System.Windows.Forms.ListView listView2;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// Container that owns the image list; Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
#pragma warning restore 1591
    }
}

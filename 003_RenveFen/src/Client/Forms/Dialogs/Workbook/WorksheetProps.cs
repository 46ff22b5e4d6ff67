/*
 * Lists the workbook's visible worksheets with each sheet's type and counts of tagged cells, and
 * lets the user rename, describe, recolour, protect, zoom, add, delete and reorder them. Init
 * stores the spreadsheet control, the description dictionary and the owning workbook control, then
 * RefreshForm rebuilds the list. Selecting a row runs SetProps, which loads that sheet's fields,
 * fills the four cell-address lists and makes the sheet the workbook's active worksheet. Name,
 * description and colour edits are staged: each control's Tag holds the committed value, and
 * accept and cancel buttons show while the control differs from it. Each structural change ends by
 * rewriting the index page, refreshing the sheet bar and rebuilding the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevAge.Drawing;
using DevExpress.Spreadsheet;
using DevExpress.XtraEditors;
using DevExpress.XtraSpreadsheet;
using RenveFen.Client.UserControls.Base;
using RenveFen.Utilities;
using RenveFen.Utilities.RenveFenCells;

namespace RenveFen.Client.Forms.Dialogs.Workbook
{
    public class WorksheetProps : XtraForm
    {
        /// <summary>
        /// Owner of the calculation state; it supplies the editable flag, the tax period end date,
        /// the sheet bar refresh and the two delete operations.
        /// </summary>
        public WorkbookControl workbookControl;
        /// <summary>
        /// Spreadsheet whose document is edited in place; every rename, move, colour, protection
        /// and zoom change goes straight to it.
        /// </summary>
        public SpreadsheetControl workbook;
        /// <summary>
        /// Descriptions keyed by sheet name, shared with the caller; accepted edits change the
        /// caller's dictionary and are written into the document by UpdateWorkbookIndexPage.
        /// </summary>
        public Dictionary<string, string> tabDescriptions;
        /// <summary>
        /// Set once in Init when the calculation is not editable and never cleared; while true, the
        /// name, description, colour, protection and list buttons stay disabled.
        /// </summary>
        private bool CalcIsReadOnly = false;

        /// <summary>
        /// Holds designer components so Dispose can release them; InitializeComponent adds none, so
        /// it stays null here.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public WorksheetProps()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starts true, so control events raised before the first sheet is loaded are ignored.
        /// SetProps sets it true while it writes to the text boxes and zoom controls, and false at
        /// the end, so only user edits reach the TextChanged and zoom handlers. The colour picker's
        /// handler does not check it.
        /// </summary>
        bool ignoreGlobalEvents = true;
        /// <summary>
        /// Must be called once before the form is shown, because every other method reads the
        /// fields it sets. A second call would add the six columns again.
        /// </summary>
        public void Init(SpreadsheetControl bookView, Dictionary<string, string> tabDesc, WorkbookControl wbControl)
        {
            workbook = bookView;
            tabDescriptions = tabDesc;

            workbookControl = wbControl;

            if (!wbControl.ThisCalculation.Editable)
            {
                CalcIsReadOnly = true;
            }

            // The column order must match the order in which RefreshForm adds sub-items, and the
            // delete handler reads the type label from sub-item 1.
            sheetList.Columns.Add("Sheet", 200);
            sheetList.Columns.Add("Type", 100);
            sheetList.Columns.Add("Mappings", 100);
            sheetList.Columns.Add("Recon Sources", 100);
            sheetList.Columns.Add("Comments", 100);
            sheetList.Columns.Add("Balance Groupings", 100);

            RefreshForm();
        }

        // Refresh contents of Form
        private void RefreshForm()
        {
            ListViewItem returnItem = null;

            // Rebuilding from scratch means row indexes are positions among visible sheets only. A
            // hidden sheet gets no row, so row numbers can differ from workbook positions.
            sheetList.Items.Clear();
            foreach (Worksheet sheet in workbook.Document.Worksheets)
            {
                if (sheet.Visible)
                {
                    ListViewItem item = new ListViewItem();
                    item.Text = sheet.Name;
                    // Later handlers cast this Tag back to Worksheet to load properties and to
                    // find move targets.
                    item.Tag = sheet;

                    sheetList.Items.Add(item);

                    int mappings = 0;
                    int reconSources = 0;
                    int balanceGroupings = 0;
                    int comments = 0;
                    // Stays empty for a sheet that passes none of the three checks. Datasheet is
                    // tested first, so a sheet that passes several checks gets the first matching
                    // label.
                    string type = "";

                    if (sheet.IsDataSheet())
                    {
                        type = "Datasheet";
                    }
                    else
                    {
                        if (sheet.IsReconDataSheet())
                        {
                            type = "Recon Datasheet";
                        }
                        else
                        {
                            if (sheet.IsReconSheet())
                            {
                                type = "Legacy Recon Sheet";
                            }
                        }
                    }

                    item.SubItems.Add(type);

                    // A tagged cell can count toward several columns at once. For example, an
                    // anchor with a mapping and comments adds 1 to Mappings and 1 to Comments.
                    // Cells whose Tag is not an anchor are skipped. A cell with both an opening
                    // and a closing balance adds only 1 to Balance Groupings.
                    foreach (Cell sheetCell in sheet.GetExistingCells().Where(cl => cl.Tag != null).ToList())
                    {
                        if (sheetCell.Tag != null)
                        {
                            if (sheetCell.Tag is RenveFenCellAnchor tag)
                            {
                                if (tag.HasMappable())
                                {
                                    mappings++;
                                }

                                if (tag.HasReconSourceCell())
                                {
                                    reconSources++;
                                }

                                if (tag.HasOpeningBalance() || tag.HasClosingBalance())
                                {
                                    balanceGroupings++;
                                }

                                if (tag.HasComments())
                                {
                                    comments++;
                                }
                            }
                        }
                    }

                    // Added in the header order set up in Init: Mappings, Recon Sources, Comments,
                    // Balance Groupings.
                    item.SubItems.Add(mappings.ToString());
                    item.SubItems.Add(reconSources.ToString());
                    item.SubItems.Add(comments.ToString());
                    item.SubItems.Add(balanceGroupings.ToString());

                    if (workbook.ActiveWorksheet == sheet)
                    {
                        returnItem = item;
                    }
                }
            }
            // Selecting the active worksheet's row raises SelectedIndexChanged, which loads that
            // sheet's properties. If the active sheet is hidden, no row is selected and the
            // right-hand fields keep their previous contents.
            if (returnItem != null)
            {
                returnItem.Selected = true;
            }

            // In a read-only calculation the editable fields are disabled on every refresh, and
            // SetProps keeps them disabled.
            if (CalcIsReadOnly)
            {
                txtName.Enabled = false;
                txtDescription.Enabled = false;
                colorTab.Enabled = false;
            }
        }

        // Set properties for a sheet
        public void SetProps(ListViewItem item)
        {
            ignoreGlobalEvents = true;

            Worksheet workSheet = item.Tag as Worksheet;

            string sheetName = workSheet.Name;
            txtName.Text = sheetName;
            // Tag keeps the committed name. The rename, colour and protection calls look the sheet
            // up by this value, not by the box text, so an unaccepted edit does not change which
            // sheet they act on.
            txtName.Tag = sheetName;

            // A sheet without an entry shows its own name as its description. That value reaches
            // the dictionary only if the user accepts a description.
            if (tabDescriptions.ContainsKey(txtName.Text))
            {
                txtDescription.Text = tabDescriptions[sheetName];
                txtDescription.Tag = tabDescriptions[sheetName];
            }
            else
            {
                txtDescription.Text = sheetName;
                txtDescription.Tag = sheetName;
            }

            // Copies the tab colour through its ARGB value into a plain Color for the picker; the
            // Tag keeps it so cancelColor can restore it. Setting SelectedColor raises the
            // picker's change event, which shows the colour buttons, so callers that follow with
            // HideButtons hide them again.
            colorTab.SelectedColor = Color.FromArgb(workSheet.ActiveView.TabColor.ToArgb());
            colorTab.Tag = colorTab.SelectedColor;

            // In an editable calculation exactly one of Lock and Unlock is enabled, chosen from
            // the sheet's current protection.
            if (!CalcIsReadOnly)
            {
                if (workSheet.IsProtected)
                {
                    UnlockButton.Enabled = true;
                    LockButton.Enabled = false;
                }
                else
                {
                    UnlockButton.Enabled = false;
                    LockButton.Enabled = true;
                }
            }
            else
            {
                UnlockButton.Enabled = false;
                LockButton.Enabled = false;
            }

            sheetMappings.Clear();
            ReconSources.Clear();
            BalanceGroupings.Clear();
            CommentsList.Clear();

            // Runs the same tag scan as RefreshForm, but lists each matching cell's relative
            // address instead of counting it. Each tab's list length therefore equals the count
            // shown in the sheet list.
            foreach (Cell sheetCell in workSheet.GetExistingCells().Where(cl => cl.Tag != null).ToList())
            {
                if (sheetCell.Tag != null)
                {
                    if (sheetCell.Tag is RenveFenCellAnchor tag)
                    {
                        if (tag.HasMappable())
                        {
                            AddRenveFenContentCellToList(sheetMappings, RenveFen.Utilities.WorkbookUtils.RelativeAddressDevX(sheetCell));
                        }

                        if (tag.HasReconSourceCell())
                        {
                            AddRenveFenContentCellToList(ReconSources, RenveFen.Utilities.WorkbookUtils.RelativeAddressDevX(sheetCell));
                        }

                        if (tag.HasOpeningBalance() || tag.HasClosingBalance())
                        {
                            AddRenveFenContentCellToList(BalanceGroupings, RenveFen.Utilities.WorkbookUtils.RelativeAddressDevX(sheetCell));
                        }

                        if (tag.HasComments())
                        {
                            AddRenveFenContentCellToList(CommentsList, RenveFen.Utilities.WorkbookUtils.RelativeAddressDevX(sheetCell));
                        }
                    }
                }
            }

            // Both controls accept 20 to 400. Because ignoreGlobalEvents is still true here, the
            // zoom handlers do not write the value back to the sheet.
            zoomUpDown.Value = workSheet.ActiveView.Zoom;
            trackZoom.Value = workSheet.ActiveView.Zoom;

            // Making the selected sheet active lets the zoom slider, which writes to the active
            // worksheet, act on this sheet.
            workbook.Document.Worksheets.ActiveWorksheet = workSheet;

            // The first visible row has a fixed place. Its name, description and colour cannot be
            // edited here, and the move buttons also keep it at position 0. A read-only
            // calculation keeps these fields locked for every sheet.
            if (item.Index == 0 || CalcIsReadOnly)
            {
                txtName.Enabled = false;
                txtDescription.Enabled = false;
                colorTab.Enabled = false;
            }
            else
            {
                txtName.Enabled = true;
                txtDescription.Enabled = true;
                colorTab.Enabled = true;
            }

            ignoreGlobalEvents = false;
        }

        private void AddRenveFenContentCellToList(ListView list, string ItemName)
        {
            list.Items.Add(ItemName);
        }

        /// <summary>
        /// The Tag must already be set, as SetProps does. It holds the last committed value, so the
        /// result is true only while the box text differs from it.
        /// </summary>
        private bool hasTextchanged(TextBox textBox)
        {
            if (textBox.Text != textBox.Tag.ToString())
            {
                return true;
            }
            return false;
        }

        private void updateSheetName()
        {
            // checks text isn't blank
            if (txtName.Text.Length == 0)  //sheet name cannot be blank
            {
                MessageBox.Show("Sheet name can not be blank.");

                return;
            }

            try
            {
                // Tag holds the old name, so the sheet is found under it. Tag is updated only
                // after the rename succeeds, so after a failure it still names the existing sheet.
                workbook.Document.Worksheets[txtName.Tag.ToString()].Name = txtName.Text;  
                txtName.Tag = txtName.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                MessageBox.Show(ex.Message);
            }

            // Runs even when the rename failed, and rereads every row's name from its Worksheet so
            // the list matches the workbook in both cases.
            UpdateListNames();
        }

        private void UpdateListNames()
        {
            foreach (ListViewItem item in sheetList.Items)  //adjust name in worksheetlist
            {
                item.Text = (item.Tag as Worksheet).Name;
            }
        }

        private void UpdateSheetDescription()
        {
            // Keyed by the text in the name box, which equals the committed name unless a name
            // edit is pending. An existing entry is overwritten.
            tabDescriptions[txtName.Text] = txtDescription.Text;  
            txtDescription.Tag = txtDescription.Text;
        }

        private void UpdateSheetColor()
        {
            try
            {
                // Looks the sheet up by the committed name in the Tag; the Tag is updated only
                // after the assignment succeeds, so cancel restores the last colour that was
                // applied.
                workbook.Document.Worksheets[txtName.Tag.ToString()].ActiveView.TabColor = colorTab.SelectedColor;
                colorTab.Tag = colorTab.SelectedColor;

                workbookControl.PrepSheetBar();   //update sheetbar with worksheetlist
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Shows a modal password dialog and returns whatever its password field holds when the
        /// dialog closes.
        /// </summary>
        private string GetSheetPassword()
        {
            EnterPassword enterPassword = new EnterPassword();
            enterPassword.ShowDialog();

            return enterPassword.password;
        }

        private void UnlockSheet()
        {
            string sheetPassword = GetSheetPassword();

            try
            {
                // Any exception is written to the console and shown in a message box, and the
                // handler then reloads the row as usual.
                workbook.Document.Worksheets[txtName.Tag.ToString()].Unprotect(sheetPassword);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                MessageBox.Show(ex.Message);
            }
        }

        private void LockSheet()
        {
            string sheetPassword = GetSheetPassword();

            try
            {
                // Protects the sheet with the library's default permission set and the entered
                // password.
                workbook.Document.Worksheets[txtName.Tag.ToString()].Protect(sheetPassword, WorksheetProtectionPermissions.Default);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Shows the accept and cancel buttons only while the name differs from its committed
        /// value. Typing the original text back hides them again.
        /// </summary>
        private void txtName_TextChanged(object sender, EventArgs e)
        {
            if (ignoreGlobalEvents)
                return;

            if (hasTextchanged(txtName))
            {
                acceptName.Visible = true;
                cancelName.Visible = true;
            }
            else
            {
                acceptName.Visible = false;
                cancelName.Visible = false;
            }
        }

        private void txtDescription_TextChanged(object sender, EventArgs e)
        {
            if (ignoreGlobalEvents)
                return;

            if (hasTextchanged(txtDescription))
            {
                acceptDesc.Visible = true;
                cancelDesc.Visible = true;
            }
            else
            {
                acceptDesc.Visible = false;
                cancelDesc.Visible = false;
            }
        }

        /// <summary>
        /// Reloading the selected row after locking switches which of Lock and Unlock is enabled,
        /// based on the sheet's new protection state.
        /// </summary>
        private void LockButton_Click(object sender, EventArgs e)
        {
            LockSheet();

            if (sheetList.SelectedItems.Count > 0)
            {
                SetProps(sheetList.SelectedItems[0]);
            }
        }

        private void UnlockButton_Click(object sender, EventArgs e)
        {
            UnlockSheet();

            if (sheetList.SelectedItems.Count > 0)
            {
                SetProps(sheetList.SelectedItems[0]);
            }
        }

        /// <summary>
        /// The index page is rewritten whether or not the rename succeeded. HideButtons leaves the
        /// name buttons visible if the box still differs from the committed name.
        /// </summary>
        private void acceptName_Click(object sender, EventArgs e)
        {
            updateSheetName();

            UpdateWorkbookIndexPage();

            HideButtons();
        }

        private void acceptDesc_Click(object sender, EventArgs e)
        {
            UpdateSheetDescription();

            UpdateWorkbookIndexPage();

            HideButtons();
        }

        /// <summary>
        /// Restoring the text raises TextChanged, which finds no difference and hides the name
        /// buttons. HideButtons then also clears the colour buttons.
        /// </summary>
        private void cancelName_Click(object sender, EventArgs e)
        {
            txtName.Text = txtName.Tag.ToString();
            HideButtons();
        }

        private void cancelDesc_Click(object sender, EventArgs e)
        {
            txtDescription.Text = txtDescription.Tag.ToString();
            HideButtons();
        }

        /// <summary>
        /// SetProps must run before HideButtons. It reloads the committed values into the boxes and
        /// Tags and sets the colour, whose change event shows the colour buttons that HideButtons
        /// then hides.
        /// </summary>
        private void sheetList_SelectedIndexChanged_1(object sender, EventArgs e)
        {
            if (sheetList.SelectedItems.Count > 0)
            {
                SetProps(sheetList.SelectedItems[0]);
            }

            HideButtons();

            if (sheetList.SelectedItems.Count > 0)
            {
                string selection = sheetList.SelectedItems[0].Text;
                // The flags are up, down, add, delete, top and bottom. Row 0 keeps its place, so
                // only Add is enabled for it. Row 1 cannot move above row 0, so Up and Top are
                // off. The last row cannot move down, so Down and Bottom are off. In a two-row
                // list, row 1 matches the second branch first, so Down and Bottom stay enabled,
                // and their handlers return without moving anything.
                if (sheetList.SelectedItems[0].Index == 0)
                {
                    ToggleSheetListButtons(false, false, true, false, false, false);
                }
                else if (selection == sheetList.Items[1].Text)
                {
                    ToggleSheetListButtons(false, true, true, true, false, true);
                }
                else if (sheetList.SelectedItems[0].Index == sheetList.Items.Count - 1) // Item index = Count -1 to make it base 0 indexed
                {
                    ToggleSheetListButtons(true, false, true, true, true, false);
                }
                else
                {
                    ToggleSheetListButtons(true, true, true, true, true, true);
                }
            }
        }

        /// <summary>
        /// Hides the name and description buttons only when their box matches the committed value,
        /// but always hides the colour buttons, even when a colour change is pending.
        /// </summary>
        private void HideButtons()
        {
            if (!hasTextchanged(txtName))
            {
                acceptName.Visible = false;
                cancelName.Visible = false;
            }

            if (!hasTextchanged(txtDescription))
            {
                acceptDesc.Visible = false;
                cancelDesc.Visible = false;
            }

            acceptColor.Visible = false;
            cancelColor.Visible = false;
        }

        private void UpdateWorkbookIndexPage()
        {
            try
            {
                workbook.Document.WriteTabDescriptions(tabDescriptions);

                workbook.Document.CreateIndexSheet(workbookControl.ThisTaxPeriod.EndDate, false, null);

                workbookControl.PrepSheetBar();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Does not check ignoreGlobalEvents, so the colour set by SetProps also shows these
        /// buttons until HideButtons runs.
        /// </summary>
        private void colorTab_SelectedColorChanged(object sender, EventArgs e)
        {
            acceptColor.Visible = true;
            cancelColor.Visible = true;
        }

        private void acceptColor_Click(object sender, EventArgs e)
        {
            UpdateSheetColor();

            HideButtons();
        }

        private void cancelColor_Click(object sender, EventArgs e)
        {
            // The Tag holds the colour loaded by SetProps or the last accepted colour.
            colorTab.SelectedColor = (Color)colorTab.Tag;

            HideButtons();
        }

        /// <summary>
        /// In a read-only calculation every list button is disabled, whatever flags are passed.
        /// </summary>
        public void ToggleSheetListButtons(bool moveUp, bool moveDown, bool addNew, bool delSheet, bool moveTop, bool moveBottom)
        {
            if (!CalcIsReadOnly)
            {
                buttonAddSheet.Enabled = addNew;
                buttonDeleteSheet.Enabled = delSheet;
                buttonMoveUp.Enabled = moveUp;
                buttonMoveDown.Enabled = moveDown;
                buttonMoveTop.Enabled = moveTop;
                buttonMoveBottom.Enabled = moveBottom;
            }
            else
            {
                buttonAddSheet.Enabled = false;
                buttonDeleteSheet.Enabled = false;
                buttonMoveUp.Enabled = false;
                buttonMoveDown.Enabled = false;
                buttonMoveTop.Enabled = false;
                buttonMoveBottom.Enabled = false;
            }
        }

        /// <summary>
        /// Up is disabled for rows 0 and 1, so a row above always exists and is never row 0. For
        /// example, row 3 is moved before the sheet in row 2. The move uses the neighbour's name,
        /// so a hidden sheet between the two ends up after the moved sheet.
        /// </summary>
        private void buttonMoveUp_Click(object sender, EventArgs e)
        {
            if (sheetList.SelectedItems.Count > 0)
            {
                try
                {
                    Worksheet sheet = (Worksheet)sheetList.SelectedItems[0].Tag;

                    Worksheet upSheet = (Worksheet)sheetList.Items[sheetList.SelectedItems[0].Index - 1].Tag;

                    sheet.MoveBefore(upSheet.Name);

                    workbookControl.PrepSheetBar();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    MessageBox.Show(ex.Message);
                }

                // Runs even after a failed move. RefreshForm then reselects the moved sheet,
                // because SetProps had made it the active worksheet.
                UpdateWorkbookIndexPage();

                RefreshForm();
            }
        }

        private void buttonMoveDown_Click(object sender, EventArgs e)
        {
            if (sheetList.SelectedItems.Count > 0)
            {
                try
                {
                    Worksheet sheet = (Worksheet)sheetList.SelectedItems[0].Tag;

                    // A return inside the try leaves the method at once, so the index page and the
                    // list are not rebuilt on this path.
                    if (sheetList.SelectedItems[0].Index + 1 >= sheetList.Items.Count)
                    {
                        return;
                    }

                    Worksheet lowerSheet = (Worksheet)sheetList.Items[sheetList.SelectedItems[0].Index + 1].Tag;

                    sheet.MoveAfter(lowerSheet.Name);

                    workbookControl.PrepSheetBar();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    MessageBox.Show(ex.Message);
                }

                UpdateWorkbookIndexPage();

                RefreshForm();
            }
        }

        private void buttonAddSheet_Click(object sender, EventArgs e)
        {
            try
            {
                // The library chooses the new sheet's name. The sheet is made active so that
                // RefreshForm selects its row.
                Worksheet sheetName = workbook.Document.Worksheets.Add();

                // Set Default number format to use accounting
                sheetName.Cells.NumberFormat = "#,##0.00_);(#,##0.00)";
                workbook.Document.Worksheets.ActiveWorksheet = sheetName;

                UpdateWorkbookIndexPage();

                workbookControl.PrepSheetBar();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                MessageBox.Show(ex.Message);
            }

            RefreshForm();
        }

        private void buttonMoveBottom_Click(object sender, EventArgs e)
        {
            if (sheetList.SelectedItems.Count > 0)
            {
                try
                {
                    Worksheet sheet = (Worksheet)sheetList.SelectedItems[0].Tag;

                    if (sheetList.SelectedItems[0].Index == sheetList.Items.Count - 1)
                    {
                        return;
                    }

                    // Moving after the last listed row places the sheet after that row's sheet.
                    // Hidden sheets that followed that sheet now come after the moved one.
                    Worksheet lastSheet = (Worksheet)sheetList.Items[sheetList.Items.Count - 1].Tag;

                    sheet.MoveAfter(lastSheet.Name);

                    workbookControl.PrepSheetBar();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    MessageBox.Show(ex.Message);
                }

                UpdateWorkbookIndexPage();

                RefreshForm();
            }
        }

        private void buttonMoveTop_Click(object sender, EventArgs e)
        {
            if (sheetList.SelectedItems.Count > 0)
            {
                try
                {
                    Worksheet sheet = (Worksheet)sheetList.SelectedItems[0].Tag;

                    // Rows 0 and 1 stay where they are; from row 2 or below, the sheet is moved
                    // before row 1, so row 0 keeps its fixed first place. For example, row 4
                    // becomes row 1, and the old rows 1 to 3 shift down by one.
                    if (sheetList.SelectedItems[0].Index <= 1)
                    {
                        return;
                    }

                    Worksheet firstSheet = (Worksheet)sheetList.Items[1].Tag;

                    sheet.MoveBefore(firstSheet.Name);

                    workbookControl.PrepSheetBar();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    MessageBox.Show(ex.Message);
                }

                UpdateWorkbookIndexPage();

                RefreshForm();
            }
        }

        /// <summary>
        /// True only while the slider handler runs. When the slider writes to the number box, the
        /// box's handler sees the flag and does not push the value back to the slider.
        /// </summary>
        private bool zoomSliderChanging = false;

        /// <summary>
        /// Controls the Zoom Change when manually typing the zoom in a numbox
        /// </summary>
        private void zoomUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (ignoreGlobalEvents)
                return;
            if (!zoomSliderChanging)
            {
                // The cast drops any fraction. Setting the slider raises its own handler, which
                // applies the zoom to the active worksheet, so typed values take effect through
                // the slider.
                trackZoom.Value = (int)zoomUpDown.Value;
            }
        }

        /// <summary>
        /// Controls the Zoom Change when moving the zoom slider
        /// </summary>
        private void trackZoom_ValueChanged(object sender, EventArgs e)
        {
            if (ignoreGlobalEvents)
                return;
            zoomSliderChanging = true;
            {
                zoomUpDown.Value = trackZoom.Value;

                // Writes to the workbook's active worksheet, which SetProps set to the selected
                // sheet.
                workbook.Document.Worksheets.ActiveWorksheet.ActiveView.Zoom = trackZoom.Value;
            }
            zoomSliderChanging = false;
        }

        /// <summary>
        /// Button Control that fires the Delete Methods for Worksheets
        /// </summary>
        private void buttonDeleteSheet_Click(object sender, EventArgs e)
        {
            bool isDataSheet = false;

            if (sheetList.SelectedItems.Count > 0)
            {
                // Reads the type label that RefreshForm put in sub-item 1, so only rows labelled
                // Datasheet take the data-sheet path. Neither call is given a sheet; SetProps has
                // already made the selected sheet the workbook's active worksheet.
                if (sheetList.SelectedItems[0].SubItems[1].Text == "Datasheet")
                {
                    isDataSheet = true;
                }

                if (isDataSheet)
                {
                    workbookControl.DoDeleteDataSheet();
                }
                else
                {
                    workbookControl.DeleteWorksheetWithRenveFenCellConfirmation();
                }

                UpdateWorkbookIndexPage();

                RefreshForm();
            }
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.buttonDeleteSheet = new System.Windows.Forms.Button();
            this.buttonAddSheet = new System.Windows.Forms.Button();
            this.buttonMoveBottom = new System.Windows.Forms.Button();
            this.buttonMoveDown = new System.Windows.Forms.Button();
            this.buttonMoveTop = new System.Windows.Forms.Button();
            this.buttonMoveUp = new System.Windows.Forms.Button();
            this.sheetList = new System.Windows.Forms.ListView();
            this.label6 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.zoomUpDown = new System.Windows.Forms.NumericUpDown();
            this.trackZoom = new System.Windows.Forms.TrackBar();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.UnlockButton = new System.Windows.Forms.Button();
            this.cancelColor = new System.Windows.Forms.Button();
            this.cancelDesc = new System.Windows.Forms.Button();
            this.LockButton = new System.Windows.Forms.Button();
            this.acceptColor = new System.Windows.Forms.Button();
            this.cancelName = new System.Windows.Forms.Button();
            this.acceptDesc = new System.Windows.Forms.Button();
            this.acceptName = new System.Windows.Forms.Button();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.txtName = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.colorTab = new DevAge.Windows.Forms.ColorPicker();
            this.sheetMappings = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.ReconSources = new System.Windows.Forms.ListView();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.BalanceGroupings = new System.Windows.Forms.ListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.CommentsList = new System.Windows.Forms.ListView();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.zoomUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackZoom)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.buttonDeleteSheet);
            this.splitContainer1.Panel1.Controls.Add(this.buttonAddSheet);
            this.splitContainer1.Panel1.Controls.Add(this.buttonMoveBottom);
            this.splitContainer1.Panel1.Controls.Add(this.buttonMoveDown);
            this.splitContainer1.Panel1.Controls.Add(this.buttonMoveTop);
            this.splitContainer1.Panel1.Controls.Add(this.buttonMoveUp);
            this.splitContainer1.Panel1.Controls.Add(this.sheetList);
            this.splitContainer1.Panel1.Controls.Add(this.label6);
            this.splitContainer1.Panel1.Controls.Add(this.pictureBox1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.zoomUpDown);
            this.splitContainer1.Panel2.Controls.Add(this.trackZoom);
            this.splitContainer1.Panel2.Controls.Add(this.tabControl1);
            this.splitContainer1.Panel2.Controls.Add(this.UnlockButton);
            this.splitContainer1.Panel2.Controls.Add(this.cancelColor);
            this.splitContainer1.Panel2.Controls.Add(this.cancelDesc);
            this.splitContainer1.Panel2.Controls.Add(this.LockButton);
            this.splitContainer1.Panel2.Controls.Add(this.acceptColor);
            this.splitContainer1.Panel2.Controls.Add(this.cancelName);
            this.splitContainer1.Panel2.Controls.Add(this.acceptDesc);
            this.splitContainer1.Panel2.Controls.Add(this.acceptName);
            this.splitContainer1.Panel2.Controls.Add(this.txtDescription);
            this.splitContainer1.Panel2.Controls.Add(this.txtName);
            this.splitContainer1.Panel2.Controls.Add(this.label7);
            this.splitContainer1.Panel2.Controls.Add(this.label4);
            this.splitContainer1.Panel2.Controls.Add(this.label8);
            this.splitContainer1.Panel2.Controls.Add(this.label3);
            this.splitContainer1.Panel2.Controls.Add(this.label2);
            this.splitContainer1.Panel2.Controls.Add(this.label5);
            this.splitContainer1.Panel2.Controls.Add(this.label1);
            this.splitContainer1.Panel2.Controls.Add(this.colorTab);
            this.splitContainer1.Size = new System.Drawing.Size(827, 727);
            this.splitContainer1.SplitterDistance = 383;
            this.splitContainer1.TabIndex = 0;
            // 
            // buttonDeleteSheet
            // 
            this.buttonDeleteSheet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDeleteSheet.Image = global::RenveFen.Client.Properties.Resources.delete;
            this.buttonDeleteSheet.Location = new System.Drawing.Point(353, 5);
            this.buttonDeleteSheet.Name = "buttonDeleteSheet";
            this.buttonDeleteSheet.Size = new System.Drawing.Size(25, 23);
            this.buttonDeleteSheet.TabIndex = 4;
            this.buttonDeleteSheet.UseVisualStyleBackColor = true;
            this.buttonDeleteSheet.Click += new System.EventHandler(this.buttonDeleteSheet_Click);
            // 
            // buttonAddSheet
            // 
            this.buttonAddSheet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAddSheet.Image = global::RenveFen.Client.Properties.Resources.add;
            this.buttonAddSheet.Location = new System.Drawing.Point(322, 5);
            this.buttonAddSheet.Name = "buttonAddSheet";
            this.buttonAddSheet.Size = new System.Drawing.Size(25, 23);
            this.buttonAddSheet.TabIndex = 4;
            this.buttonAddSheet.UseVisualStyleBackColor = true;
            this.buttonAddSheet.Click += new System.EventHandler(this.buttonAddSheet_Click);
            // 
            // buttonMoveBottom
            // 
            this.buttonMoveBottom.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonMoveBottom.Image = global::RenveFen.Client.Properties.Resources.triangle_bar_down;
            this.buttonMoveBottom.Location = new System.Drawing.Point(291, 5);
            this.buttonMoveBottom.Name = "buttonMoveBottom";
            this.buttonMoveBottom.Size = new System.Drawing.Size(25, 23);
            this.buttonMoveBottom.TabIndex = 4;
            this.buttonMoveBottom.UseVisualStyleBackColor = true;
            this.buttonMoveBottom.Click += new System.EventHandler(this.buttonMoveBottom_Click);
            // 
            // buttonMoveDown
            // 
            this.buttonMoveDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonMoveDown.Image = global::RenveFen.Client.Properties.Resources.triangle_down;
            this.buttonMoveDown.Location = new System.Drawing.Point(268, 5);
            this.buttonMoveDown.Name = "buttonMoveDown";
            this.buttonMoveDown.Size = new System.Drawing.Size(25, 23);
            this.buttonMoveDown.TabIndex = 4;
            this.buttonMoveDown.UseVisualStyleBackColor = true;
            this.buttonMoveDown.Click += new System.EventHandler(this.buttonMoveDown_Click);
            // 
            // buttonMoveTop
            // 
            this.buttonMoveTop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonMoveTop.Image = global::RenveFen.Client.Properties.Resources.triangle_bar_up;
            this.buttonMoveTop.Location = new System.Drawing.Point(215, 5);
            this.buttonMoveTop.Name = "buttonMoveTop";
            this.buttonMoveTop.Size = new System.Drawing.Size(25, 23);
            this.buttonMoveTop.TabIndex = 4;
            this.buttonMoveTop.UseVisualStyleBackColor = true;
            this.buttonMoveTop.Click += new System.EventHandler(this.buttonMoveTop_Click);
            // 
            // buttonMoveUp
            // 
            this.buttonMoveUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonMoveUp.Image = global::RenveFen.Client.Properties.Resources.triangle_up;
            this.buttonMoveUp.Location = new System.Drawing.Point(237, 5);
            this.buttonMoveUp.Name = "buttonMoveUp";
            this.buttonMoveUp.Size = new System.Drawing.Size(25, 23);
            this.buttonMoveUp.TabIndex = 4;
            this.buttonMoveUp.UseVisualStyleBackColor = true;
            this.buttonMoveUp.Click += new System.EventHandler(this.buttonMoveUp_Click);
            // 
            // sheetList
            // 
            this.sheetList.BackColor = System.Drawing.Color.White;
            this.sheetList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.sheetList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sheetList.FullRowSelect = true;
            this.sheetList.GridLines = true;
            this.sheetList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.sheetList.HideSelection = false;
            this.sheetList.Location = new System.Drawing.Point(0, 34);
            this.sheetList.MultiSelect = false;
            this.sheetList.Name = "sheetList";
            this.sheetList.Size = new System.Drawing.Size(383, 693);
            this.sheetList.TabIndex = 3;
            this.sheetList.UseCompatibleStateImageBehavior = false;
            this.sheetList.View = System.Windows.Forms.View.Details;
            this.sheetList.SelectedIndexChanged += new System.EventHandler(this.sheetList_SelectedIndexChanged_1);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(3, 10);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(78, 13);
            this.label6.TabIndex = 2;
            this.label6.Text = "Worksheets:";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(383, 34);
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // zoomUpDown
            // 
            this.zoomUpDown.Location = new System.Drawing.Point(129, 132);
            this.zoomUpDown.Maximum = new decimal(new int[] {
            400,
            0,
            0,
            0});
            this.zoomUpDown.Minimum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.zoomUpDown.Name = "zoomUpDown";
            this.zoomUpDown.Size = new System.Drawing.Size(56, 22);
            this.zoomUpDown.TabIndex = 7;
            this.zoomUpDown.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.zoomUpDown.ValueChanged += new System.EventHandler(this.zoomUpDown_ValueChanged);
            // 
            // trackZoom
            // 
            this.trackZoom.Location = new System.Drawing.Point(191, 124);
            this.trackZoom.Maximum = 400;
            this.trackZoom.Minimum = 20;
            this.trackZoom.Name = "trackZoom";
            this.trackZoom.Size = new System.Drawing.Size(168, 45);
            this.trackZoom.TabIndex = 6;
            this.trackZoom.TickFrequency = 20;
            this.trackZoom.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.trackZoom.Value = 100;
            this.trackZoom.ValueChanged += new System.EventHandler(this.trackZoom_ValueChanged);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Location = new System.Drawing.Point(22, 299);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(395, 399);
            this.tabControl1.TabIndex = 5;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.sheetMappings);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(387, 373);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Mappings";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.ReconSources);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(387, 346);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Recon Sources";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // UnlockButton
            // 
            this.UnlockButton.Location = new System.Drawing.Point(129, 232);
            this.UnlockButton.Name = "UnlockButton";
            this.UnlockButton.Size = new System.Drawing.Size(150, 23);
            this.UnlockButton.TabIndex = 3;
            this.UnlockButton.Text = "UnLock Sheet";
            this.UnlockButton.UseVisualStyleBackColor = true;
            this.UnlockButton.Click += new System.EventHandler(this.UnlockButton_Click);
            // 
            // cancelColor
            // 
            this.cancelColor.Image = global::RenveFen.Client.Properties.Resources.cross;
            this.cancelColor.Location = new System.Drawing.Point(398, 98);
            this.cancelColor.Name = "cancelColor";
            this.cancelColor.Size = new System.Drawing.Size(30, 23);
            this.cancelColor.TabIndex = 3;
            this.cancelColor.UseVisualStyleBackColor = true;
            this.cancelColor.Visible = false;
            this.cancelColor.Click += new System.EventHandler(this.cancelColor_Click);
            // 
            // cancelDesc
            // 
            this.cancelDesc.Image = global::RenveFen.Client.Properties.Resources.cross;
            this.cancelDesc.Location = new System.Drawing.Point(398, 70);
            this.cancelDesc.Name = "cancelDesc";
            this.cancelDesc.Size = new System.Drawing.Size(30, 23);
            this.cancelDesc.TabIndex = 3;
            this.cancelDesc.UseVisualStyleBackColor = true;
            this.cancelDesc.Visible = false;
            this.cancelDesc.Click += new System.EventHandler(this.cancelDesc_Click);
            // 
            // LockButton
            // 
            this.LockButton.Image = global::RenveFen.Client.Properties.Resources.locked;
            this.LockButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.LockButton.Location = new System.Drawing.Point(129, 203);
            this.LockButton.Name = "LockButton";
            this.LockButton.Size = new System.Drawing.Size(150, 23);
            this.LockButton.TabIndex = 3;
            this.LockButton.Text = "Lock Sheet";
            this.LockButton.UseVisualStyleBackColor = true;
            this.LockButton.Click += new System.EventHandler(this.LockButton_Click);
            // 
            // acceptColor
            // 
            this.acceptColor.Image = global::RenveFen.Client.Properties.Resources.tick;
            this.acceptColor.Location = new System.Drawing.Point(365, 98);
            this.acceptColor.Name = "acceptColor";
            this.acceptColor.Size = new System.Drawing.Size(30, 23);
            this.acceptColor.TabIndex = 3;
            this.acceptColor.UseVisualStyleBackColor = true;
            this.acceptColor.Visible = false;
            this.acceptColor.Click += new System.EventHandler(this.acceptColor_Click);
            // 
            // cancelName
            // 
            this.cancelName.Image = global::RenveFen.Client.Properties.Resources.cross;
            this.cancelName.Location = new System.Drawing.Point(398, 43);
            this.cancelName.Name = "cancelName";
            this.cancelName.Size = new System.Drawing.Size(30, 23);
            this.cancelName.TabIndex = 3;
            this.cancelName.UseVisualStyleBackColor = true;
            this.cancelName.Visible = false;
            this.cancelName.Click += new System.EventHandler(this.cancelName_Click);
            // 
            // acceptDesc
            // 
            this.acceptDesc.Image = global::RenveFen.Client.Properties.Resources.tick;
            this.acceptDesc.Location = new System.Drawing.Point(365, 70);
            this.acceptDesc.Name = "acceptDesc";
            this.acceptDesc.Size = new System.Drawing.Size(30, 23);
            this.acceptDesc.TabIndex = 3;
            this.acceptDesc.UseVisualStyleBackColor = true;
            this.acceptDesc.Visible = false;
            this.acceptDesc.Click += new System.EventHandler(this.acceptDesc_Click);
            // 
            // acceptName
            // 
            this.acceptName.Image = global::RenveFen.Client.Properties.Resources.tick;
            this.acceptName.Location = new System.Drawing.Point(365, 43);
            this.acceptName.Name = "acceptName";
            this.acceptName.Size = new System.Drawing.Size(30, 23);
            this.acceptName.TabIndex = 3;
            this.acceptName.UseVisualStyleBackColor = true;
            this.acceptName.Visible = false;
            this.acceptName.Click += new System.EventHandler(this.acceptName_Click);
            // 
            // txtDescription
            // 
            this.txtDescription.Location = new System.Drawing.Point(129, 72);
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Size = new System.Drawing.Size(230, 22);
            this.txtDescription.TabIndex = 2;
            this.txtDescription.TextChanged += new System.EventHandler(this.txtDescription_TextChanged);
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(129, 45);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(230, 22);
            this.txtName.TabIndex = 2;
            this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(19, 283);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(142, 13);
            this.label7.TabIndex = 1;
            this.label7.Text = "RenveFen Cell Statistics:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(19, 175);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(69, 13);
            this.label4.TabIndex = 1;
            this.label4.Text = "Protection:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(19, 134);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(39, 13);
            this.label8.TabIndex = 1;
            this.label8.Text = "Zoom:";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(19, 105);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Tab Colour:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(19, 75);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(69, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Description:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(19, 10);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(187, 13);
            this.label5.TabIndex = 1;
            this.label5.Text = "Selected Worksheet Properties:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(19, 48);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(98, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Worksheet Name:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // colorTab
            // 
            this.colorTab.Location = new System.Drawing.Point(129, 98);
            this.colorTab.Name = "colorTab";
            this.colorTab.SelectedColor = System.Drawing.Color.Black;
            this.colorTab.Size = new System.Drawing.Size(230, 20);
            this.colorTab.TabIndex = 0;
            this.colorTab.SelectedColorChanged += new System.EventHandler(this.colorTab_SelectedColorChanged);
            // 
            // sheetMappings
            // 
            this.sheetMappings.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.sheetMappings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sheetMappings.HideSelection = false;
            this.sheetMappings.Location = new System.Drawing.Point(3, 3);
            this.sheetMappings.Name = "sheetMappings";
            this.sheetMappings.Size = new System.Drawing.Size(381, 367);
            this.sheetMappings.TabIndex = 0;
            this.sheetMappings.UseCompatibleStateImageBehavior = false;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Item";
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.BalanceGroupings);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(387, 346);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Balance Groupings";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.CommentsList);
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Size = new System.Drawing.Size(387, 346);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "Comments";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // ReconSources
            // 
            this.ReconSources.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2});
            this.ReconSources.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ReconSources.HideSelection = false;
            this.ReconSources.Location = new System.Drawing.Point(3, 3);
            this.ReconSources.Name = "ReconSources";
            this.ReconSources.Size = new System.Drawing.Size(381, 340);
            this.ReconSources.TabIndex = 2;
            this.ReconSources.UseCompatibleStateImageBehavior = false;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Item";
            // 
            // BalanceGroupings
            // 
            this.BalanceGroupings.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3});
            this.BalanceGroupings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BalanceGroupings.HideSelection = false;
            this.BalanceGroupings.Location = new System.Drawing.Point(0, 0);
            this.BalanceGroupings.Name = "BalanceGroupings";
            this.BalanceGroupings.Size = new System.Drawing.Size(387, 346);
            this.BalanceGroupings.TabIndex = 2;
            this.BalanceGroupings.UseCompatibleStateImageBehavior = false;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Item";
            // 
            // CommentsList
            // 
            this.CommentsList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader4});
            this.CommentsList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CommentsList.HideSelection = false;
            this.CommentsList.Location = new System.Drawing.Point(0, 0);
            this.CommentsList.Name = "CommentsList";
            this.CommentsList.Size = new System.Drawing.Size(387, 346);
            this.CommentsList.TabIndex = 2;
            this.CommentsList.UseCompatibleStateImageBehavior = false;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Item";
            // 
            // WorksheetProps
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(827, 727);
            this.Controls.Add(this.splitContainer1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "WorksheetProps";
            this.Text = "Worksheet Properties:";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.zoomUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackZoom)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabPage4.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Controls created by InitializeComponent. SetProps fills each of the four ListViews on
        /// the tab pages with one address per matching cell.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.TextBox txtDescription;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private DevAge.Windows.Forms.ColorPicker colorTab;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button acceptName;
        private System.Windows.Forms.Button cancelColor;
        private System.Windows.Forms.Button cancelDesc;
        private System.Windows.Forms.Button acceptColor;
        private System.Windows.Forms.Button cancelName;
        private System.Windows.Forms.Button acceptDesc;
        private System.Windows.Forms.Button UnlockButton;
        private System.Windows.Forms.Button LockButton;
        private System.Windows.Forms.ListView sheetList;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button buttonMoveUp;
        private System.Windows.Forms.Button buttonDeleteSheet;
        private System.Windows.Forms.Button buttonAddSheet;
        private System.Windows.Forms.Button buttonMoveDown;
        private System.Windows.Forms.Button buttonMoveBottom;
        private System.Windows.Forms.Button buttonMoveTop;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TrackBar trackZoom;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.NumericUpDown zoomUpDown;
        private System.Windows.Forms.ListView sheetMappings;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.ListView ReconSources;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ListView BalanceGroupings;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ListView CommentsList;
        private System.Windows.Forms.ColumnHeader columnHeader4;
    }
}

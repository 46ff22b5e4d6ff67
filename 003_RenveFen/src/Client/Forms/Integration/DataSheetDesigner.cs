/*
 * Provides a modal dialog for laying out the columns of one integration datasheet. It edits the
 * passed IntegrationDefinition in place and posts it to the server when Done is pressed. Every
 * column action changes IntegrationDefinition.Columns first. It then redraws the read-only
 * spreadsheet preview and rebuilds the bound column list from that definition, so the list and the
 * sheet are both views of the definition. Classifier picker columns are reconciled at load and
 * after each add, edit or delete. Selection is synced both ways between the list and the preview's
 * header row, and the _columnSelecting and _columnsPopulating flags stop the events this sync
 * raises from looping back.
 */
using DevExpress.XtraEditors;
using DevExpress.Spreadsheet;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraEditors.ButtonsPanelControl;
using DevExpress.XtraLayout.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.DataIntegration;
using RenveFen.Client.Helpers;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.Forms.Base;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using CloseReason = DevExpress.XtraEditors.Controls.CloseReason;
using Control = System.Windows.Forms.Control;

namespace RenveFen.Client.Forms.Integration
{
    public class DataSheetDesigner : AutoCloseBaseForm
    {
        #region Private fields
        /// <summary>
        /// The definition being designed. Every column action changes this object directly, so the
        /// caller sees the changes through the same reference.
        /// </summary>
        private readonly RenveFen.Data.DataIntegration.IntegrationDefinition _integrationDefinition;
        /// <summary>
        /// View models for the list box, rebuilt from IntegrationDefinition.Columns by
        /// RepopulateColumnList. They are only cleared and refilled, never edited, and each item
        /// maps back to its column through UniqueId.
        /// </summary>
        private BindingList<ColumnDesignClass> _columns = new BindingList<ColumnDesignClass>();
        // The next variable is used to prevent the column selection events
        // from being accepted if UpdateUiFromSelection is routed through
        // spreadsheetControl1_SelectionChanged
        private bool _columnSelecting, _columnsPopulating;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of <see cref="DataSheetDesigner"/>.
        /// </summary>
        /// <param name="definition">The <see cref="IntegrationDefinition"/> object from which to load the current datasheet value.</param>
        public DataSheetDesigner(IntegrationDefinition definition)
        {
            // InitializeComponent must run first, because the next lines use lbcColumns and the
            // header buttons it creates.
            InitializeComponent();
            _integrationDefinition = definition;
            // Binding the BindingList here replaces the type-only DataSource set in
            // InitializeComponent, so Clear and Add on _columns show up in the list box.
            lbcColumns.DataSource = _columns;

            if (!definition.IsReconSheet)
            {
                // Index 4 is "Pick recon column", the fifth header button added in
                // InitializeComponent. It only applies to recon sheets.
                lcgSheetPreview.CustomHeaderButtons[4].Properties.Visible = false;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the <see cref="IntegrationDefinition"/> instance originally passed to the object in the constructor.
        /// </summary>
        private IntegrationDefinition IntegrationDefinition => _integrationDefinition;
        #endregion

        #region Control events

        /// <summary>
        /// Runs when the form loads. It shows the stored sheet name, sets up the redesign state,
        /// and does the first drawing of the preview and the list.
        /// </summary>
        private void DataIntegrationDesigner_Load(object sender, EventArgs e)
        {
            try
            {
                // Setting EditValue raises txtSheetName_EditValueChanged, which renames the active
                // worksheet to match.
                txtSheetName.EditValue = IntegrationDefinition.SheetName;
                // The redesign warning stays hidden unless the next check finds an existing
                // design.
                simpleLabelItem1.Visibility = LayoutVisibility.Never;

                // An ID above 0 means an existing design is being redesigned, so the title changes
                // and the data-loss warning label is shown.
                if (IntegrationDefinition.ID > 0)
                {
                    Text += " - Redesign Datasheet";
                    simpleLabelItem1.Visibility = LayoutVisibility.Always;
                }

                // This call ends in UpdateSheetPreviewAndColumns, so it is also what first draws
                // the preview and fills the list.
                AddClassifierPickerColumnsWhereRequired();
            }
            catch (Exception ex)
            {
                // A load failure is reported and the dialog closes at once.
                Program.HandleError(ex, Program.Severity.Medium);
                Close();
            }
        }

        /// <summary>
        /// Handles Done. The checks after the name read IntegrationDefinition rather than the list
        /// box, because the list is only a view of the definition.
        /// </summary>
        private void BtnSave_Click(object sender, EventArgs e)
        {
            // Only emptiness is checked here. The other naming rules are enforced in
            // TxtSheetName_Validating.
            if (string.IsNullOrEmpty(txtSheetName.Text))
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("Please ensure that you have entered a sheet name.", "Cannot save datasheet design", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Validation runs in this order: name, at least one column, key column, then recon
            // column (recon sheets only). The first failure shows a message and stops the save.
            if (IntegrationDefinition.Columns.Count == 0)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("Please add at least one column.", "Cannot save datasheet design", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (IntegrationDefinition.UniqueIdentifierIntegrationColumn == null)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("Please ensure that you have a column marked as the unique identifier column.", "Cannot save datasheet design", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (IntegrationDefinition.ReconColumn == null && IntegrationDefinition.IsReconSheet)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("A recon datasheet must have one column set as the recon field. Ensure that you have a column marked as the recon column.", "Cannot save datasheet design", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The save runs through the wait-operation manager, with this form as owner and an
            // indeterminate progress task showing the message.
            WaitOperationManager.Instance.StartBlockingWaitOperation(
            this,
            new IndeterminateWaitOperationTask("Saving DataSheet information...", String.Empty),
            (controller) =>
            {
                // Sequences and the sheet name are written into the definition just before it is
                // posted. The dialog closes with OK after the post call returns.
                UpdateColumnIndexes();
                // Reading the editor again means the name saved is the text as it stands now, even
                // if nothing has been redrawn since it was typed.
                IntegrationDefinition.SheetName = txtSheetName.Text;
                var response = RenveFen.Client.Helpers.Utils.ServerPostCall<bool>("DataIntegration/SaveIntegrationDefinition", IntegrationDefinition);
                // DialogResult OK tells the caller that the definition was posted.
                DialogResult = DialogResult.OK;
                Close();
            });
        }

        /// <summary>
        /// Cancel posts nothing. The definition keeps whatever the column actions already did to
        /// it.
        /// </summary>
        private void SimpleButton1_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Gets the <see cref="IntegrationColumn"/> object corresponding to the current value of <see cref="lbcColumns.SelectedItem"/>.
        /// </summary>
        private IntegrationColumn GetSelectedColumn()
        {
            if (lbcColumns.SelectedItem != null)
            {
                // Single throws unless exactly one definition column has the list item's UniqueId,
                // so the list must be rebuilt after every change to Columns.
                return IntegrationDefinition.Columns.Single(x => x.UniqueID == (lbcColumns.SelectedItem as ColumnDesignClass).UniqueId);
            }
            // Callers treat null as no selection and do nothing.
            return null;
        }

        /// <summary>
        /// Opens the <see cref="DataIntegrationColumnDesigner"/> form to either add a new column (<paramref name="editColumn"/>) is <see langword="null"/>
        /// or edit an existing one otherwise.
        /// </summary>
        /// <param name="editColumn">The <see cref="IntegrationColumn"/> object to edit. If not specified, a new column is created instead</param>
        private IntegrationColumn RunDesignerAndReturnResultingColumn(IntegrationColumn editColumn = null)
        {
            // The column designer is given the same definition object that this dialog edits.
            var form = new DataIntegrationColumnDesigner
            {
                IntegrationDefinition = IntegrationDefinition
            };
            if (editColumn != null)
            {
                // In edit mode the designer starts from the existing column object.
                form.CurrentColumn = editColumn;
                form.EditMode = true;
            }
            // Any result other than OK returns null, and callers then leave the definition
            // unchanged.
            if (form.ShowDialog(this) != DialogResult.OK)
            {
                return null;
            }
            // For an edit, EditColumn puts this column back at the old position, found by
            // UniqueID.
            return form.CurrentColumn;
        }
        /// <summary>
        /// Updates the spreadsheet design control and the column list.
        /// </summary>
        private void UpdateSheetPreviewAndColumns(int? previouslySelectedIndex = null)
        {
            // Redrawing between BeginUpdate and EndUpdate shows the user a single repaint.
            spreadsheetControl1.BeginUpdate();                       //Sets the control's update for performance
            // The definition's sheet name is refreshed from the editor on every redraw, not only
            // on save.
            IntegrationDefinition.SheetName = txtSheetName.Text;  //Updates the sheet name
            // The preview's tab shows the same name as the editor.
            spreadsheetControl1.ActiveWorksheet.Name = IntegrationDefinition.SheetName;
            //Draws the sheet from the currently populated columns
            IntegrationDefinitionUtils.DrawSheetFromIntegrationDefinition(IntegrationDefinitionUtils.DrawingModes.DesignMode, spreadsheetControl1.ActiveWorksheet, IntegrationDefinition, false);

            // The list is rebuilt after the sheet, inside the same update block. The selection
            // refresh it triggers scans the header row, so the row must already be drawn.
            RepopulateColumnList(previouslySelectedIndex);
            spreadsheetControl1.EndUpdate();  //Ends the control's update
        }

        /// <summary>
        /// Adds Classifier Picker columns when instructed to that are not yet in the column list.
        /// </summary>
        private void AddClassifierPickerColumnsWhereRequired()
        {
            //Checks for all classification autoconfig columns and adds the corresponding classifier column if necessary
            foreach (var column in IntegrationDefinition.Columns.Where(c => IntegrationDefinition.Columns.Any(cc => cc.Type == IntegrationColumnType.Classifier && cc.SourceColumn?.UniqueID == c.UniqueID && cc.AutoGeneratesClassifierPickerColumn)).ToList())
            {
                // Example: with Columns [A, B, K] and classifier K pointing at A with
                // auto-generation on, A is at index 0 and its picker is inserted at 1, giving [A,
                // P, B, K].
                var index = IntegrationDefinition.Columns.IndexOf(column);
                // The helper builds the picker column from the source column. Its Name is what the
                // duplicate check below compares.
                var classifierPickerColumn = RenveFen.Client.Helpers.DataIntegrationHelper.CopyValuesForClassifierPicker(column);

                // This pass runs at load and after every add, edit and delete. The name check
                // keeps a source column from gaining a second picker on each run.
                if (IntegrationDefinition.Columns.All(c => c.Name != classifierPickerColumn.Name))
                {
                    // The list is snapshotted with ToList before the loop, so inserting here does
                    // not break the enumeration. The index is taken again for each source column
                    // because earlier inserts shift positions.
                    IntegrationDefinition.Columns.Insert(index + 1, classifierPickerColumn);
                }
            }

            //Removes all classifier picker columns that are no long tied to a classifier column
            foreach (var pickerColumn in IntegrationDefinition.Columns.Where(c => c.Type == IntegrationColumnType.ClassifierPicker).ToList())
            {
                // This removes pickers whose source column no longer has an auto-generating
                // classifier, for example after a classifier was edited or deleted.
                if (IntegrationDefinition.Columns.Any(c => c.Type == IntegrationColumnType.Classifier && c.AutoGeneratesClassifierPickerColumn && c.SourceColumn.UniqueID == pickerColumn.SourceColumn.UniqueID))
                    continue;
                // The ToList snapshot taken above lets Remove change Columns while the loop runs.
                IntegrationDefinition.Columns.Remove(pickerColumn);
            }

            //Updates the spreadsheet view and column list
            UpdateSheetPreviewAndColumns();
        }

        /// <summary>
        /// Brings the header buttons and the preview selection in line with the list box's current
        /// item. It is reached from the list's selection event and directly from
        /// RepopulateColumnList.
        /// </summary>
        private void UpdateUiFromSelection()
        {
            // While RepopulateColumnList is clearing and refilling the bound list, every
            // intermediate selection change is ignored; the refresh runs once the list is
            // complete.
            if (_columnsPopulating) return;

            // Any header button state changed below may raise CustomButtonChecked, which checks
            // this flag so that refreshing the UI does not re-run SetUniqueColumn.
            _columnSelecting = true;

            // c is null when nothing is selected, for example after a preview click matched no
            // list item.
            var c = lbcColumns.SelectedItem as ColumnDesignClass;

            // One chained assignment sets all six selection-dependent buttons to the same value.
            // Add is not touched here and stays available.
            lcgSheetPreview.CustomHeaderButtons["Edit"].Properties.Enabled =
                lcgSheetPreview.CustomHeaderButtons["Delete"].Properties.Enabled =
                    lcgSheetPreview.CustomHeaderButtons["Pick unique column"].Properties.Enabled =
                        lcgSheetPreview.CustomHeaderButtons["Pick recon column"].Properties.Enabled =
                            lcgSheetPreview.CustomHeaderButtons["Move up"].Properties.Enabled =
                                lcgSheetPreview.CustomHeaderButtons["Move down"].Properties.Enabled =
                                    c != null;
            // The check state is only synced while the button is enabled, so with no selection it
            // keeps its last value.
            if (lcgSheetPreview.CustomHeaderButtons["Pick unique column"].Properties.Enabled == true)
                lcgSheetPreview.CustomHeaderButtons["Pick unique column"].Properties.Checked = c?.IsUniqueIdentifier ?? false;

            // Index 0 disables "Move up" and the last index disables "Move down"; with one column
            // both are disabled.
            if (lbcColumns.SelectedIndex == 0)
                lcgSheetPreview.CustomHeaderButtons["Move up"].Properties.Enabled = false;
            // With an empty list, SelectedIndex and Count - 1 are both -1, but the buttons are
            // already off because c is null.
            if (lbcColumns.SelectedIndex == _columns.Count - 1)
                lcgSheetPreview.CustomHeaderButtons["Move down"].Properties.Enabled = false;

            // Classifier picker columns are generated from their classifier column, so they cannot
            // be edited, deleted or made the key, but they can still be moved or picked as the
            // recon column.
            if (c != null && c.Type == IntegrationColumnType.ClassifierPicker)
            {
                lcgSheetPreview.CustomHeaderButtons["Edit"].Properties.Enabled =
                    lcgSheetPreview.CustomHeaderButtons["Delete"].Properties.Enabled =
                        lcgSheetPreview.CustomHeaderButtons["Pick unique column"].Properties.Enabled = false;
            }

            if (c != null)
            {
                SelectColumnInSpreadsheet(c);
            }

            // Clearing the flag here lets later clicks in the preview and on the check button take
            // effect again.
            _columnSelecting = false;
        }

        /// <summary>
        /// Finds the preview column whose header text matches the list item and selects that whole
        /// sheet column. It scans header row index 3 from column 0 rightwards.
        /// </summary>
        private void SelectColumnInSpreadsheet(ColumnDesignClass column)
        {
            // Scroll to the selected column's location
            var colIndex = 0;
            var sheet = spreadsheetControl1.ActiveWorksheet;
            // Headers are compared as drawn, so a key column named Amount is looked for as "Amount
            // (Key)".
            var dataColumnHeaderRange = sheet[3, colIndex];
            // The scan stops at the first empty header cell. If no header matches, the spreadsheet
            // selection stays as it is.
            while (!dataColumnHeaderRange.Value.IsEmpty)  //We stop at the first empty cell in the header row
            {
                //Check if this is the desired column
                if (dataColumnHeaderRange.Value.ToString() == (column.IsUniqueIdentifier ? column.Name + " (Key)" : column.Name))
                {
                    // Example: a match at colIndex 2 gives the heading letter C.
                    var cellLetter = sheet.Columns[colIndex].Heading;
                    // A selected range such as "C:C" covers the whole sheet column.
                    sheet.SetSelectedRanges(new List<CellRange>() { sheet.Range[cellLetter + ":" + cellLetter] }, false);
                    break;
                }
                colIndex++;
                dataColumnHeaderRange = sheet[3, colIndex];
            }
        }
        #endregion

        private void TxtSheetName_Validating(object sender, CancelEventArgs e)
        {
            // The cancel rule mirrors the message in txtSheetName_InvalidValue: validation is
            // cancelled for an empty name, a leading single quote, or any of these characters. The
            // 31-character limit comes from MaxLength on the editor.
            var illegalChars = new[] { '[', ']', '*', '/', ':', '?', '\\' };
            // isValid is set to true when any rule is broken, and true is what cancels validation
            // below.
            var isValid = false;

            if (string.IsNullOrEmpty(txtSheetName.Text))
            {
                isValid = true;
            }
            if (txtSheetName.Text.StartsWith("'"))
            {
                isValid = true;
            }

            // Example: "Q1/Q2" contains '/', so validation is cancelled.
            if (txtSheetName.Text.Any(x => illegalChars.Contains(x)))
            {
                isValid = true;
            }

            if (isValid)
            {
                // Cancelling keeps focus in the editor. The Cancel button has CausesValidation
                // turned off, so it can still close the dialog.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Supplies the text and display mode that the editor uses when it reports the sheet name
        /// as invalid.
        /// </summary>
        private void txtSheetName_InvalidValue(object sender, DevExpress.XtraEditors.Controls.InvalidValueExceptionEventArgs e)
        {
            var errorText = "Sheet names must be between 1 and 31 characters long, may not start with a single quote (') character, and may not contain any of the following characters:" + Environment.NewLine + Environment.NewLine +
                            "[] * / : ? or \\";

            e.ErrorText = errorText;
            // DisplayError tells the editor to show this text to the user.
            e.ExceptionMode = DevExpress.XtraEditors.Controls.ExceptionMode.DisplayError;
        }
        
        /// <summary>
        /// Clears the current list of colums and repopulates it based on the current Integration definition
        /// </summary>
        private void RepopulateColumnList(int? previouslySelectedIndex = null)
        {
            _columnsPopulating = true;
            _columns.Clear();
            // The key flag is matched by Name, so every column whose Name equals the key column's
            // Name is shown as key. With no key column, every item gets false.
            foreach (var column in IntegrationDefinition.Columns.Select(x =>
                         new ColumnDesignClass(
                             x.UniqueID,
                             x.Name,
                             IntegrationDefinition.UniqueIdentifierIntegrationColumn?.Name == x.Name,
                             x.Type)).ToList())
            {
                _columns.Add(column);
            }


            // Cleared before the selection below, so the event that selection raises is processed.
            _columnsPopulating = false;
            // Setting SelectedIndex raises the selection event, which refreshes the UI. Without an
            // index, the refresh is called directly.
            if (previouslySelectedIndex != null)
            {
                lbcColumns.SelectedIndex = (int)previouslySelectedIndex;
            }
            else
            {
                UpdateUiFromSelection();
            }
        }

        /// <summary>
        /// Chooses one of the three templates built in InitializeComponent for each list item: the
        /// star template for the key, the flag template for the recon column, and otherwise the
        /// plain one.
        /// </summary>
        private void lbcColumns_CustomItemTemplate(object sender, CustomItemTemplateEventArgs e)
        {
            var useDefaultTemplate = true;
            // The key test uses the item's own flag, while the recon test below compares against
            // the definition by UniqueId.
            if ((e.Item as ColumnDesignClass).IsUniqueIdentifier)
            {
                useDefaultTemplate = false;
                e.Template = e.Templates["UniqueField"];
            }
            // The recon template is applied after the key template, so a column that is both shows
            // as the recon column.
            if (IntegrationDefinition.ReconColumn != null && (e.Item as ColumnDesignClass).UniqueId == IntegrationDefinition.ReconColumn.UniqueID)
            {
                e.Template = e.Templates["ReconColumn"];
                useDefaultTemplate = false;
            }

            if (useDefaultTemplate)
            {
                // Templates[0] is "template1", the plain name-and-type layout.
                e.Template = e.Templates[0];
            }
        }

        /// <summary>
        /// Dispatches header button clicks by caption, so these strings must match the captions
        /// given to the GroupBoxButtons in InitializeComponent. An unmatched caption only
        /// renumbers.
        /// </summary>
        private void lcgSheetPreview_CustomButtonClick(object sender, BaseButtonEventArgs e)
        {
            switch (e.Button.Properties.Caption)
            {
                case "Add":
                    AddColumn();
                    break;
                case "Edit":
                    EditColumn();
                    break;
                case "Delete":
                    DeleteColumn();
                    break;
                case "Pick unique column":
                    SetUniqueColumn();
                    break;
                case "Move up":
                    MoveColumn(true);
                    break;
                case "Move down":
                    MoveColumn(false);
                    break;
                case "Pick recon column":
                    SetReconColumn();
                    break;
            }

            // Sequence numbers start at 1 and follow list order, so three columns get 1, 2, 3.
            // They are renumbered after every header button action and again just before saving.
            UpdateColumnIndexes();
        }

        /// <summary>
        /// Updates all columns in the collection to reflect their actual sequence value
        /// </summary>
        private void UpdateColumnIndexes()
        {
            // Sequence is rewritten from scratch each time, so gaps or duplicates left by adds,
            // deletes and moves are replaced.
            var colIndex = 1;
            IntegrationDefinition.Columns.ForEach(c => c.Sequence = colIndex++);
        }

        /// <summary>
        /// Prepares and executes <see cref="RunDesignerAndReturnResultingColumn"/> to add a column to the sheet
        /// </summary>
        private void AddColumn()
        {
            // A new column is appended at the end of Columns. The picker pass that follows also
            // redraws the preview and the list, and a cancelled designer skips both.
            var newColumn = RunDesignerAndReturnResultingColumn();
            //If the create new column form was saved
            if (newColumn != null)
            {
                IntegrationDefinition.Columns.Add(newColumn);
                AddClassifierPickerColumnsWhereRequired();
            }
        }
        /// <summary>
        /// Deletes the selected column after first asking about its dependents. It then clears any
        /// key or recon reference to the column and finally reconciles pickers and redraws.
        /// </summary>
        private void DeleteColumn()
        {
            var selectedColumn = GetSelectedColumn();
            if (selectedColumn != null)
            {
                // Dependents are columns whose SourceColumn is the selected column, or whose group
                // formula refers to it by UniqueID. They are removed together with it only after
                // the user agrees; answering No leaves everything unchanged.
                if (IntegrationDefinition.Columns.Any(c => c.SourceColumn != null && c.SourceColumn.UniqueID == selectedColumn.UniqueID) ||
                   IntegrationDefinition.Columns.Any(c => c.Settings?.GroupFormula != null && (Guid?)c.Settings.GroupFormula?.GroupColumnUniqueID == selectedColumn.UniqueID))
                {
                    if (DevExpress.XtraEditors.XtraMessageBox.Show("Removing a column which is a source column to other columns, such as Classifier type columns, also removes the associated columns\nWould you like to still remove this column?", "Removing a column which is a source column to another", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                        return;
                    // Both RemoveAll passes run before the selected column itself is removed. A
                    // column that matches both tests is removed by the first pass.
                    IntegrationDefinition.Columns.RemoveAll(c => c.SourceColumn != null && c.SourceColumn.UniqueID == selectedColumn.UniqueID);
                    IntegrationDefinition.Columns.RemoveAll(c => c.Settings?.GroupFormula != null && (Guid?)c.Settings.GroupFormula?.GroupColumnUniqueID == selectedColumn.UniqueID);
                }
                

                // Removal is by reference to the instance that GetSelectedColumn found in Columns.
                IntegrationDefinition.Columns.Remove(selectedColumn);



                // A key or recon column that has been deleted must not stay referenced. Otherwise
                // the save checks would pass for a column that is no longer in the list.
                if (IntegrationDefinition.UniqueIdentifierIntegrationColumn?.UniqueID == selectedColumn.UniqueID)
                    IntegrationDefinition.UniqueIdentifierIntegrationColumn = null;

                if (IntegrationDefinition.ReconColumn?.UniqueID == selectedColumn.UniqueID)
                    IntegrationDefinition.ReconColumn = null;

                // Besides redrawing, this pass removes any picker whose classifier was among the
                // columns just removed.
                AddClassifierPickerColumnsWhereRequired();
            }
        }
        /// <summary>
        /// Replaces the selected column with the designer's result at the same index. A cancelled
        /// designer leaves Columns untouched.
        /// </summary>
        private void EditColumn()
        {
            var selectedColumn = GetSelectedColumn();
            if (selectedColumn != null)
            {
                var editedColumn = RunDesignerAndReturnResultingColumn(selectedColumn);
                if (editedColumn != null)
                {
                    // The designer returns the column with the same UniqueID, and it is put back
                    // at the same position so the column order is kept.
                    var indexToReplace = IntegrationDefinition.Columns.IndexOf(IntegrationDefinition.Columns.Single(c => c.UniqueID == editedColumn.UniqueID));
                    IntegrationDefinition.Columns.RemoveAt(indexToReplace);
                    IntegrationDefinition.Columns.Insert(indexToReplace, editedColumn);
                    // This also inserts a picker when the edit turned on auto-generation for a
                    // classifier, and then redraws.
                    AddClassifierPickerColumnsWhereRequired();
                }
            }
        }
        /// <summary>
        /// Makes the selected column the key and replaces any earlier key. It is reached from the
        /// Pick unique column click and from that button's checked change, and choosing the current
        /// key again gives the same result.
        /// </summary>
        private void SetUniqueColumn()
        {
            var selectedColumn = GetSelectedColumn();
            if (selectedColumn != null)
            {
                IntegrationDefinition.UniqueIdentifierIntegrationColumn = selectedColumn;
                // The redraw moves the " (Key)" header suffix and the star template to the new
                // column while keeping the list selection.
                UpdateSheetPreviewAndColumns(lbcColumns.SelectedIndex);
            }
        }
        /// <summary>
        /// Toggles the recon column for the selected column and redraws with the same list index
        /// selected.
        /// </summary>
        private void SetReconColumn()
        {
            var selectedColumn = GetSelectedColumn();
            if (selectedColumn != null)
            {
                if (selectedColumn.Type != IntegrationColumnType.Data)
                {
                    // Non-Data columns are ignored with no message and no redraw.
                    return;
                }

                // Picking the current recon column again clears it. Only Data columns can become
                // the recon column, and the choice is kept both as the object and as
                // Settings.ReconColumnID.
                if (IntegrationDefinition.ReconColumn != null && IntegrationDefinition.ReconColumn.UniqueID == selectedColumn.UniqueID)
                {
                    IntegrationDefinition.ReconColumn = null;
                    IntegrationDefinition.Settings.ReconColumnID = Guid.Empty;
                    UpdateSheetPreviewAndColumns(lbcColumns.SelectedIndex);
                }
                else
                {
                    IntegrationDefinition.ReconColumn = selectedColumn;
                    // Settings.ReconColumnID is kept equal to ReconColumn's UniqueID, and
                    // Guid.Empty stands for no recon column.
                    IntegrationDefinition.Settings.ReconColumnID = selectedColumn.UniqueID;
                    UpdateSheetPreviewAndColumns(lbcColumns.SelectedIndex);
                }
            }
        }
        /// <summary>
        /// Moves the selected column one place within Columns, then redraws with the selection on
        /// the column's new index.
        /// </summary>
        private void MoveColumn(bool up)
        {
            // -1 means nothing is selected in the list.
            if (lbcColumns.SelectedIndex != -1)
            {
                IntegrationDefinition.Columns.MoveItem(lbcColumns.SelectedIndex, up);
                // The new index follows the moved column so it stays selected after the list is
                // rebuilt. The button states keep the index inside the list bounds.
                int selectedIndex = up ? lbcColumns.SelectedIndex - 1 : lbcColumns.SelectedIndex + 1;
                UpdateSheetPreviewAndColumns(selectedIndex);
            }
        }

        /// <summary>
        /// Blank or whitespace text falls back to "Sheet 1", so the worksheet tab never gets an
        /// empty name.
        /// </summary>
        private void txtSheetName_EditValueChanged(object sender, EventArgs e)
        {
            //NOTE: We need to update that so the excel editor gives us the real sheet name
            ((Worksheet)spreadsheetControl1.ActiveSheet).Name = string.IsNullOrWhiteSpace(txtSheetName.Text) ? "Sheet 1" : txtSheetName.Text;
        }

        /// <summary>
        /// Maps a click in the preview back to a list item by reading the header text of the
        /// clicked column.
        /// </summary>
        private void spreadsheetControl1_SelectionChanged(object sender, EventArgs e)
        {
            // SelectColumnInSpreadsheet changes the selection while _columnSelecting is set, so
            // this handler ignores that change instead of feeding it back into the list.
            if (_columnSelecting) return;
            // Find the column title that's closest to the selected area
            var sheet = spreadsheetControl1.ActiveWorksheet;
            // LeftColumnIndex is the leftmost column of the selected range. Multi-selection and
            // extended selection are off in InitializeComponent, so a click gives a single range.
            var columnNumberStart = sheet.SelectedCell.LeftColumnIndex;
            // The header row is read from row index 3, where the sheet is drawn with its column
            // names on recon and other sheets alike, and its text is matched against the list.
            var dataColumnHeaderRange = sheet[3, columnNumberStart];

            // SingleOrDefault throws if two list entries share the same name, so column names are
            // expected to be unique within the design.
            var selectedListViewItem = _columns.SingleOrDefault(x => x.Name == dataColumnHeaderRange.Value.ToString());
            if (selectedListViewItem == null)
            {
                // -1 clears the list selection, and the refresh that follows leaves the column
                // buttons disabled.
                lbcColumns.SelectedIndex = -1;
            }
            else
            {
                // Reselecting the item that is already selected raises no list selection event, so
                // the spreadsheet selection is snapped back to the whole column here.
                if (lbcColumns.SelectedItem == selectedListViewItem)
                {
                    SelectColumnInSpreadsheet(selectedListViewItem);
                }
                else
                {
                    // This raises SelectedValueChanged, whose refresh then selects the whole
                    // column in the preview.
                    lbcColumns.SelectedItem = selectedListViewItem;
                }
            }
        }

        /// <summary>
        /// Every list selection change, whether made by the user or by code, goes through
        /// UpdateUiFromSelection.
        /// </summary>
        private void lbcColumns_SelectedValueChanged(object sender, EventArgs e)
        {
            UpdateUiFromSelection();
        }

        /// <summary>
        /// Only Pick unique column is created with the CheckButton style in InitializeComponent, so
        /// it is the button whose state changes reach this handler.
        /// </summary>
        private void lcgSheetPreview_CustomButtonChecked(object sender, BaseButtonEventArgs e)
        {
            if (_columnSelecting) return;
            SetUniqueColumn();
        }

        /// <summary>
        /// Opens the copy dialog on the same definition object, which has no owner window here.
        /// </summary>
        private void btnCopyDesign_Click(object sender, EventArgs e)
        {
            Form cloneForm = new CloneDatasheetDesign(0, 0, IntegrationDefinition);
            cloneForm.ShowDialog();
            // After a successful copy, the preview is redrawn from the definition that
            // CloneDatasheetDesign received.
            if (cloneForm.DialogResult == DialogResult.OK)
            {
                UpdateSheetPreviewAndColumns();
            }
        }

        /// <summary>
        /// Disposes the components container when it exists, then lets the base form dispose the
        /// rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The sheet details group sits on top, the Sheet Design card holds the
        /// read-only preview and the templated column list, and Done and Cancel sit at the bottom.
        /// It creates the three list templates named template1, UniqueField and ReconColumn and the
        /// seven header buttons in the order that the constructor's index 4 relies on. It also
        /// wires every event handler used above.
        /// </summary>
        private void InitializeComponent()
        {
            var itemTemplateBase1 = new DevExpress.XtraEditors.TableLayout.ItemTemplateBase();
            var tableColumnDefinition1 = new DevExpress.XtraEditors.TableLayout.TableColumnDefinition();
            var tableColumnDefinition2 = new DevExpress.XtraEditors.TableLayout.TableColumnDefinition();
            var tableColumnDefinition3 = new DevExpress.XtraEditors.TableLayout.TableColumnDefinition();
            var templatedItemElement1 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            var templatedItemElement2 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            var tableRowDefinition1 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
            var tableRowDefinition2 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
            var tableSpan1 = new DevExpress.XtraEditors.TableLayout.TableSpan();
            var tableSpan2 = new DevExpress.XtraEditors.TableLayout.TableSpan();
            var itemTemplateBase2 = new DevExpress.XtraEditors.TableLayout.ItemTemplateBase();
            var tableColumnDefinition4 = new DevExpress.XtraEditors.TableLayout.TableColumnDefinition();
            var tableColumnDefinition5 = new DevExpress.XtraEditors.TableLayout.TableColumnDefinition();
            var tableColumnDefinition6 = new DevExpress.XtraEditors.TableLayout.TableColumnDefinition();
            var templatedItemElement3 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            var templatedItemElement4 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            var templatedItemElement5 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            var tableRowDefinition3 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
            var tableRowDefinition4 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
            var tableSpan3 = new DevExpress.XtraEditors.TableLayout.TableSpan();
            var tableSpan4 = new DevExpress.XtraEditors.TableLayout.TableSpan();
            var itemTemplateBase3 = new DevExpress.XtraEditors.TableLayout.ItemTemplateBase();
            var tableColumnDefinition7 = new DevExpress.XtraEditors.TableLayout.TableColumnDefinition();
            var tableColumnDefinition8 = new DevExpress.XtraEditors.TableLayout.TableColumnDefinition();
            var tableColumnDefinition9 = new DevExpress.XtraEditors.TableLayout.TableColumnDefinition();
            var templatedItemElement6 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            var templatedItemElement7 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            var templatedItemElement8 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            var tableRowDefinition5 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
            var tableRowDefinition6 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
            var tableSpan5 = new DevExpress.XtraEditors.TableLayout.TableSpan();
            var tableSpan6 = new DevExpress.XtraEditors.TableLayout.TableSpan();
            var imageOptions1 = new DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions();
            var imageOptions2 = new DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions();
            var imageOptions3 = new DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions();
            var imageOptions4 = new DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions();
            var imageOptions5 = new DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions();
            var imageOptions6 = new DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions();
            var imageOptions7 = new DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(DataSheetDesigner));
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.lbcColumns = new DevExpress.XtraEditors.ListBoxControl();
            this.btnSave = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
            this.spreadsheetControl1 = new DevExpress.XtraSpreadsheet.SpreadsheetControl();
            this.label2 = new System.Windows.Forms.Label();
            this.txtSheetName = new DevExpress.XtraEditors.TextEdit();
            this.btnCopyDesign = new DevExpress.XtraEditors.SimpleButton();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.lcgSheetPreview = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem10 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem8 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem9 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlGroup4 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.simpleLabelItem1 = new DevExpress.XtraLayout.SimpleLabelItem();
            this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lbcColumns)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtSheetName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgSheetPreview)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.simpleLabelItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.lbcColumns);
            this.layoutControl1.Controls.Add(this.btnSave);
            this.layoutControl1.Controls.Add(this.simpleButton1);
            this.layoutControl1.Controls.Add(this.spreadsheetControl1);
            this.layoutControl1.Controls.Add(this.label2);
            this.layoutControl1.Controls.Add(this.txtSheetName);
            this.layoutControl1.Controls.Add(this.btnCopyDesign);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(298, 411, 650, 400);
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new System.Drawing.Size(1208, 682);
            this.layoutControl1.TabIndex = 13;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // lbcColumns
            // 
            this.lbcColumns.DataSource = typeof(ColumnDesignClass);
            this.lbcColumns.DisplayMember = "Name";
            this.lbcColumns.ItemHeight = 61;
            this.lbcColumns.Location = new System.Drawing.Point(922, 194);
            this.lbcColumns.Name = "lbcColumns";
            this.lbcColumns.Size = new System.Drawing.Size(262, 438);
            this.lbcColumns.StyleController = this.layoutControl1;
            this.lbcColumns.TabIndex = 11;
            itemTemplateBase1.Columns.Add(tableColumnDefinition1);
            itemTemplateBase1.Columns.Add(tableColumnDefinition2);
            itemTemplateBase1.Columns.Add(tableColumnDefinition3);
            templatedItemElement1.Appearance.Normal.FontStyleDelta = System.Drawing.FontStyle.Bold;
            templatedItemElement1.Appearance.Normal.Options.UseFont = true;
            templatedItemElement1.FieldName = "Name";
            templatedItemElement1.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement1.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.ZoomInside;
            templatedItemElement1.Text = "Name";
            templatedItemElement1.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleLeft;
            templatedItemElement2.FieldName = "Type";
            templatedItemElement2.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement2.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.ZoomInside;
            templatedItemElement2.RowIndex = 1;
            templatedItemElement2.Text = "Type";
            templatedItemElement2.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleLeft;
            itemTemplateBase1.Elements.Add(templatedItemElement1);
            itemTemplateBase1.Elements.Add(templatedItemElement2);
            itemTemplateBase1.Name = "template1";
            tableRowDefinition1.Length.Value = 15D;
            tableRowDefinition2.Length.Value = 16D;
            itemTemplateBase1.Rows.Add(tableRowDefinition1);
            itemTemplateBase1.Rows.Add(tableRowDefinition2);
            tableSpan1.ColumnSpan = 3;
            tableSpan2.ColumnSpan = 2;
            tableSpan2.RowIndex = 1;
            itemTemplateBase1.Spans.Add(tableSpan1);
            itemTemplateBase1.Spans.Add(tableSpan2);
            itemTemplateBase2.Columns.Add(tableColumnDefinition4);
            itemTemplateBase2.Columns.Add(tableColumnDefinition5);
            itemTemplateBase2.Columns.Add(tableColumnDefinition6);
            templatedItemElement3.Appearance.Normal.FontStyleDelta = System.Drawing.FontStyle.Bold;
            templatedItemElement3.Appearance.Normal.Options.UseFont = true;
            templatedItemElement3.FieldName = "Name";
            templatedItemElement3.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement3.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.ZoomInside;
            templatedItemElement3.Text = "Name";
            templatedItemElement3.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleLeft;
            templatedItemElement4.ColumnIndex = 2;
            templatedItemElement4.FieldName = "";
            templatedItemElement4.ImageOptions.Image = global::RenveFen.Client.Properties.Resources.new_star;
            templatedItemElement4.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement4.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.NoScale;
            templatedItemElement4.RowIndex = 1;
            templatedItemElement4.Text = "";
            templatedItemElement4.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement5.FieldName = "Type";
            templatedItemElement5.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement5.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.ZoomInside;
            templatedItemElement5.RowIndex = 1;
            templatedItemElement5.Text = "Type";
            templatedItemElement5.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleLeft;
            itemTemplateBase2.Elements.Add(templatedItemElement3);
            itemTemplateBase2.Elements.Add(templatedItemElement4);
            itemTemplateBase2.Elements.Add(templatedItemElement5);
            itemTemplateBase2.Name = "UniqueField";
            tableRowDefinition3.Length.Value = 15D;
            tableRowDefinition4.Length.Value = 16D;
            itemTemplateBase2.Rows.Add(tableRowDefinition3);
            itemTemplateBase2.Rows.Add(tableRowDefinition4);
            tableSpan3.ColumnSpan = 3;
            tableSpan4.ColumnSpan = 2;
            tableSpan4.RowIndex = 1;
            itemTemplateBase2.Spans.Add(tableSpan3);
            itemTemplateBase2.Spans.Add(tableSpan4);
            itemTemplateBase3.Columns.Add(tableColumnDefinition7);
            itemTemplateBase3.Columns.Add(tableColumnDefinition8);
            itemTemplateBase3.Columns.Add(tableColumnDefinition9);
            templatedItemElement6.Appearance.Normal.FontStyleDelta = System.Drawing.FontStyle.Bold;
            templatedItemElement6.Appearance.Normal.Options.UseFont = true;
            templatedItemElement6.FieldName = "Name";
            templatedItemElement6.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement6.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.ZoomInside;
            templatedItemElement6.Text = "Name";
            templatedItemElement6.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleLeft;
            templatedItemElement7.ColumnIndex = 2;
            templatedItemElement7.FieldName = "";
            templatedItemElement7.ImageOptions.Image = global::RenveFen.Client.Properties.Resources.flag_yellow;
            templatedItemElement7.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement7.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.NoScale;
            templatedItemElement7.RowIndex = 1;
            templatedItemElement7.Text = "";
            templatedItemElement7.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement8.FieldName = "Type";
            templatedItemElement8.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement8.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.ZoomInside;
            templatedItemElement8.RowIndex = 1;
            templatedItemElement8.Text = "Type";
            templatedItemElement8.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleLeft;
            itemTemplateBase3.Elements.Add(templatedItemElement6);
            itemTemplateBase3.Elements.Add(templatedItemElement7);
            itemTemplateBase3.Elements.Add(templatedItemElement8);
            itemTemplateBase3.Name = "ReconColumn";
            tableRowDefinition5.Length.Value = 15D;
            tableRowDefinition6.Length.Value = 16D;
            itemTemplateBase3.Rows.Add(tableRowDefinition5);
            itemTemplateBase3.Rows.Add(tableRowDefinition6);
            tableSpan5.ColumnSpan = 3;
            tableSpan6.ColumnSpan = 2;
            tableSpan6.RowIndex = 1;
            itemTemplateBase3.Spans.Add(tableSpan5);
            itemTemplateBase3.Spans.Add(tableSpan6);
            this.lbcColumns.Templates.Add(itemTemplateBase1);
            this.lbcColumns.Templates.Add(itemTemplateBase2);
            this.lbcColumns.Templates.Add(itemTemplateBase3);
            this.lbcColumns.ValueMember = "UniqueId";
            this.lbcColumns.SelectedValueChanged += new System.EventHandler(this.lbcColumns_SelectedValueChanged);
            this.lbcColumns.CustomItemTemplate += new DevExpress.XtraEditors.CustomItemTemplateEventHandler(this.lbcColumns_CustomItemTemplate);
            // 
            // btnSave
            // 
            this.btnSave.Appearance.Image = global::RenveFen.Client.Properties.Resources.tb_save;
            this.btnSave.Appearance.Options.UseImage = true;
            this.btnSave.ImageOptions.Image = global::RenveFen.Client.Properties.Resources.disk;
            this.btnSave.Location = new System.Drawing.Point(989, 648);
            this.btnSave.MinimumSize = new System.Drawing.Size(100, 0);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(101, 22);
            this.btnSave.StyleController = this.layoutControl1;
            this.btnSave.TabIndex = 5;
            this.btnSave.Text = "Done";
            this.btnSave.ToolTipIconType = DevExpress.Utils.ToolTipIconType.None;
            this.btnSave.Click += new System.EventHandler(this.BtnSave_Click);
            // 
            // simpleButton1
            // 
            this.simpleButton1.Appearance.Image = global::RenveFen.Client.Properties.Resources.tb_save;
            this.simpleButton1.Appearance.Options.UseImage = true;
            this.simpleButton1.CausesValidation = false;
            this.simpleButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.simpleButton1.ImageOptions.Image = global::RenveFen.Client.Properties.Resources.cancel;
            this.simpleButton1.Location = new System.Drawing.Point(1094, 648);
            this.simpleButton1.MinimumSize = new System.Drawing.Size(100, 0);
            this.simpleButton1.Name = "simpleButton1";
            this.simpleButton1.Size = new System.Drawing.Size(102, 22);
            this.simpleButton1.StyleController = this.layoutControl1;
            this.simpleButton1.TabIndex = 10;
            this.simpleButton1.Text = "Cancel";
            this.simpleButton1.ToolTipIconType = DevExpress.Utils.ToolTipIconType.None;
            this.simpleButton1.Click += new System.EventHandler(this.SimpleButton1_Click);
            // 
            // spreadsheetControl1
            // 
            this.spreadsheetControl1.Location = new System.Drawing.Point(24, 194);
            this.spreadsheetControl1.Name = "spreadsheetControl1";
            this.spreadsheetControl1.Options.Behavior.Selection.AllowExtendSelection = false;
            this.spreadsheetControl1.Options.Behavior.Selection.AllowMultiSelection = false;
            this.spreadsheetControl1.ReadOnly = true;
            this.spreadsheetControl1.Size = new System.Drawing.Size(894, 438);
            this.spreadsheetControl1.TabIndex = 7;
            this.spreadsheetControl1.Text = "spreadsheetControl1";
            this.spreadsheetControl1.SelectionChanged += new System.EventHandler(this.spreadsheetControl1_SelectionChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(24, 73);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(1160, 26);
            this.label2.TabIndex = 9;
            this.label2.Text = "NOTE: Do not change the Datasheet name through the workbook explorer. Doing so wi" +
    "ll break the management of this sheet";
            // 
            // txtSheetName
            // 
            this.txtSheetName.Location = new System.Drawing.Point(90, 49);
            this.txtSheetName.Name = "txtSheetName";
            this.txtSheetName.Properties.MaxLength = 31;
            this.txtSheetName.Size = new System.Drawing.Size(1094, 20);
            this.txtSheetName.StyleController = this.layoutControl1;
            this.txtSheetName.TabIndex = 7;
            this.txtSheetName.InvalidValue += new DevExpress.XtraEditors.Controls.InvalidValueExceptionEventHandler(this.txtSheetName_InvalidValue);
            this.txtSheetName.EditValueChanged += new System.EventHandler(this.txtSheetName_EditValueChanged);
            this.txtSheetName.Validating += new System.ComponentModel.CancelEventHandler(this.TxtSheetName_Validating);
            // 
            // btnCopyDesign
            // 
            this.btnCopyDesign.Location = new System.Drawing.Point(24, 103);
            this.btnCopyDesign.Name = "btnCopyDesign";
            this.btnCopyDesign.Size = new System.Drawing.Size(1160, 22);
            this.btnCopyDesign.StyleController = this.layoutControl1;
            this.btnCopyDesign.TabIndex = 12;
            this.btnCopyDesign.Text = "Copy design";
            this.btnCopyDesign.Click += new System.EventHandler(this.btnCopyDesign_Click);
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lcgSheetPreview,
            this.layoutControlItem8,
            this.layoutControlItem9,
            this.layoutControlGroup4,
            this.simpleLabelItem1,
            this.emptySpaceItem3});
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Size = new System.Drawing.Size(1208, 682);
            this.layoutControlGroup1.TextVisible = false;
            imageOptions1.Image = global::RenveFen.Client.Properties.Resources.add;
            imageOptions2.Image = global::RenveFen.Client.Properties.Resources.edit;
            imageOptions3.Image = global::RenveFen.Client.Properties.Resources.delete;
            imageOptions4.Image = global::RenveFen.Client.Properties.Resources.new_star;
            imageOptions5.Image = global::RenveFen.Client.Properties.Resources.flag_yellow;
            imageOptions6.Image = global::RenveFen.Client.Properties.Resources.triangle_up;
            imageOptions7.Image = global::RenveFen.Client.Properties.Resources.triangle_down;
            this.lcgSheetPreview.CustomHeaderButtons.AddRange(new DevExpress.XtraEditors.ButtonPanel.IBaseButton[] {
            new DevExpress.XtraEditors.ButtonsPanelControl.GroupBoxButton("Add", true, imageOptions1, DevExpress.XtraBars.Docking2010.ButtonStyle.PushButton, "", -1, true, null, true, false, true, null, -1),
            new DevExpress.XtraEditors.ButtonsPanelControl.GroupBoxButton("Edit", true, imageOptions2, DevExpress.XtraBars.Docking2010.ButtonStyle.PushButton, "", -1, true, null, true, false, true, null, -1),
            new DevExpress.XtraEditors.ButtonsPanelControl.GroupBoxButton("Delete", true, imageOptions3, DevExpress.XtraBars.Docking2010.ButtonStyle.PushButton, "", -1, true, null, true, false, true, null, -1),
            new DevExpress.XtraEditors.ButtonsPanelControl.GroupBoxButton("Pick unique column", true, imageOptions4, DevExpress.XtraBars.Docking2010.ButtonStyle.CheckButton, "", -1, true, null, true, true, true, null, -1),
            new DevExpress.XtraEditors.ButtonsPanelControl.GroupBoxButton("Pick recon column", true, imageOptions5, DevExpress.XtraBars.Docking2010.ButtonStyle.PushButton, "", -1, true, null, true, false, true, null, -1),
            new DevExpress.XtraEditors.ButtonsPanelControl.GroupBoxButton("Move up", true, imageOptions6, DevExpress.XtraBars.Docking2010.ButtonStyle.PushButton, "", -1, true, null, true, false, true, null, -1),
            new DevExpress.XtraEditors.ButtonsPanelControl.GroupBoxButton("Move down", true, imageOptions7, DevExpress.XtraBars.Docking2010.ButtonStyle.PushButton, "", -1, true, null, true, false, true, null, -1)});
            this.lcgSheetPreview.GroupStyle = DevExpress.Utils.GroupStyle.Card;
            this.lcgSheetPreview.HeaderButtonsLocation = DevExpress.Utils.GroupElementLocation.AfterText;
            this.lcgSheetPreview.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem6,
            this.layoutControlItem10});
            this.lcgSheetPreview.Location = new System.Drawing.Point(0, 129);
            this.lcgSheetPreview.Name = "lcgSheetPreview";
            this.lcgSheetPreview.Size = new System.Drawing.Size(1188, 507);
            this.lcgSheetPreview.Text = "Sheet Design";
            this.lcgSheetPreview.CustomButtonClick += new DevExpress.XtraBars.Docking2010.BaseButtonEventHandler(this.lcgSheetPreview_CustomButtonClick);
            this.lcgSheetPreview.CustomButtonChecked += new DevExpress.XtraBars.Docking2010.BaseButtonEventHandler(this.lcgSheetPreview_CustomButtonChecked);
            // 
            // layoutControlItem6
            // 
            this.layoutControlItem6.Control = this.spreadsheetControl1;
            this.layoutControlItem6.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem6.Name = "layoutControlItem6";
            this.layoutControlItem6.Size = new System.Drawing.Size(898, 458);
            this.layoutControlItem6.Text = "Preview";
            this.layoutControlItem6.TextLocation = DevExpress.Utils.Locations.Top;
            this.layoutControlItem6.TextSize = new System.Drawing.Size(63, 13);
            // 
            // layoutControlItem10
            // 
            this.layoutControlItem10.Control = this.lbcColumns;
            this.layoutControlItem10.Location = new System.Drawing.Point(898, 0);
            this.layoutControlItem10.MaxSize = new System.Drawing.Size(266, 0);
            this.layoutControlItem10.MinSize = new System.Drawing.Size(266, 20);
            this.layoutControlItem10.Name = "layoutControlItem10";
            this.layoutControlItem10.Size = new System.Drawing.Size(266, 458);
            this.layoutControlItem10.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem10.Text = "Columns";
            this.layoutControlItem10.TextLocation = DevExpress.Utils.Locations.Top;
            this.layoutControlItem10.TextSize = new System.Drawing.Size(63, 13);
            // 
            // layoutControlItem8
            // 
            this.layoutControlItem8.Control = this.simpleButton1;
            this.layoutControlItem8.Location = new System.Drawing.Point(1082, 636);
            this.layoutControlItem8.MaxSize = new System.Drawing.Size(106, 26);
            this.layoutControlItem8.MinSize = new System.Drawing.Size(106, 26);
            this.layoutControlItem8.Name = "layoutControlItem8";
            this.layoutControlItem8.Size = new System.Drawing.Size(106, 26);
            this.layoutControlItem8.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem8.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem8.TextVisible = false;
            // 
            // layoutControlItem9
            // 
            this.layoutControlItem9.Control = this.btnSave;
            this.layoutControlItem9.Location = new System.Drawing.Point(977, 636);
            this.layoutControlItem9.MaxSize = new System.Drawing.Size(105, 26);
            this.layoutControlItem9.MinSize = new System.Drawing.Size(105, 26);
            this.layoutControlItem9.Name = "layoutControlItem9";
            this.layoutControlItem9.Size = new System.Drawing.Size(105, 26);
            this.layoutControlItem9.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem9.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem9.TextVisible = false;
            // 
            // layoutControlGroup4
            // 
            this.layoutControlGroup4.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItem2,
            this.layoutControlItem3});
            this.layoutControlGroup4.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup4.Name = "layoutControlGroup4";
            this.layoutControlGroup4.Size = new System.Drawing.Size(1188, 129);
            this.layoutControlGroup4.Text = "Sheet details";
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.txtSheetName;
            this.layoutControlItem1.CustomizationFormText = "Sheet name";
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(1164, 24);
            this.layoutControlItem1.Text = "Sheet name:";
            this.layoutControlItem1.TextSize = new System.Drawing.Size(63, 13);
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.label2;
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 24);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(1164, 30);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.btnCopyDesign;
            this.layoutControlItem3.Location = new System.Drawing.Point(0, 54);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(1164, 26);
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            this.layoutControlItem3.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // simpleLabelItem1
            // 
            this.simpleLabelItem1.AllowHotTrack = false;
            this.simpleLabelItem1.Location = new System.Drawing.Point(0, 636);
            this.simpleLabelItem1.Name = "simpleLabelItem1";
            this.simpleLabelItem1.Size = new System.Drawing.Size(883, 26);
            this.simpleLabelItem1.Text = "Redesigning this datasheet will clear all existing data, cell mappings, attachmen" +
    "ts, and balance groupings that may be associated with it.";
            this.simpleLabelItem1.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
            this.simpleLabelItem1.TextSize = new System.Drawing.Size(704, 13);
            // 
            // emptySpaceItem3
            // 
            this.emptySpaceItem3.AllowHotTrack = false;
            this.emptySpaceItem3.Location = new System.Drawing.Point(883, 636);
            this.emptySpaceItem3.Name = "emptySpaceItem3";
            this.emptySpaceItem3.Size = new System.Drawing.Size(94, 26);
            this.emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
            // 
            // DataSheetDesigner
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.simpleButton1;
            this.ClientSize = new System.Drawing.Size(1208, 682);
            this.ControlBox = false;
            this.Controls.Add(this.layoutControl1);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("DataSheetDesigner.IconOptions.Icon")));
            this.Name = "DataSheetDesigner";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Datasheet Designer";
            this.Load += new System.EventHandler(this.DataIntegrationDesigner_Load);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lbcColumns)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtSheetName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgSheetPreview)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.simpleLabelItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).EndInit();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.SimpleButton btnSave;
        /// <summary>
        /// MaxLength 31 is the length limit quoted in the invalid-name message.
        /// </summary>
        private DevExpress.XtraEditors.TextEdit txtSheetName;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// The Cancel button. CausesValidation is off, so an invalid sheet name does not block
        /// closing.
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton simpleButton1;
        /// <summary>
        /// Read-only preview with single-range selection. The selection code reads column headers
        /// from its row index 3.
        /// </summary>
        private DevExpress.XtraSpreadsheet.SpreadsheetControl spreadsheetControl1;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        /// <summary>
        /// Card group whose header buttons drive every column action. The buttons are looked up by
        /// caption, and in the constructor by index.
        /// </summary>
        private DevExpress.XtraLayout.LayoutControlGroup lcgSheetPreview;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem8;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem9;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup4;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        /// <summary>
        /// Items are ColumnDesignClass instances from _columns, drawn with the template chosen in
        /// lbcColumns_CustomItemTemplate.
        /// </summary>
        private DevExpress.XtraEditors.ListBoxControl lbcColumns;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem10;
        /// <summary>
        /// The redesign warning, shown only when the definition's ID is above 0.
        /// </summary>
        private DevExpress.XtraLayout.SimpleLabelItem simpleLabelItem1;
        /// <summary>
        /// Its layout item is set to Never visible in InitializeComponent.
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton btnCopyDesign;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
    }
}

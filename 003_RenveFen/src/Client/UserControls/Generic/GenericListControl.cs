using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Data.DTO.CarbonX;

namespace RenveFen.Client.UserControls.Generic
{
    /// <summary>
    /// Shows the records of a <see cref="GenericCollectionEditorParameters"/> as a list: read when the control loads, edited
    /// in place and saved or deleted through the parameters when the list is editable (Add, Delete, Save), picked from
    /// when it is a selection list (Select, or a double-click in a single-selection list, takes the selected rows as
    /// <see cref="SelectedRecords"/> and closes the dialog holding the list), and double-clicked rows reported through
    /// <see cref="RowDoubleClick"/>.
    /// </summary>
    public class GenericListControl : XtraUserControl
    {
        private readonly DataGridView grid = new DataGridView();
        private readonly ToolStrip toolbar = new ToolStrip();
        private readonly ToolStripButton btnAdd = new ToolStripButton("Add");
        private readonly ToolStripButton btnDelete = new ToolStripButton("Delete");
        private readonly ToolStripButton btnSave = new ToolStripButton("Save");
        private readonly ToolStripButton btnSelect = new ToolStripButton("Select");
        private List<DtoBase> selectedRecords;
        private readonly BindingList<DtoBase> rows = new BindingList<DtoBase>();

        public GenericListControl()
        {
            grid.Dock = DockStyle.Fill;
            grid.AutoGenerateColumns = true;
            grid.AllowUserToAddRows = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.DataSource = rows;
            grid.CellDoubleClick += Grid_CellDoubleClick;
            toolbar.Items.AddRange(new ToolStripItem[] { btnAdd, btnDelete, btnSave, btnSelect });
            btnSelect.Click += (s, e) => CommitSelection();
            btnAdd.Click += (s, e) => AddRow();
            btnDelete.Click += async (s, e) => await DeleteSelectedRowsAsync();
            btnSave.Click += async (s, e) => await SaveRowsAsync();
            Controls.Add(grid);
            Controls.Add(toolbar);
        }

        /// <summary>What the list shows and how it reads, saves and deletes its records.</summary>
        public GenericCollectionEditorParameters CollectionEditorParameters { get; set; }

        /// <summary>A row was double-clicked; the event value is the row's record.</summary>
        public event EventHandler<DtoBase> RowDoubleClick;

        /// <summary>The records taken from a selection list (null until a selection is taken, e.g. when the dialog was cancelled).</summary>
        public IEnumerable<DtoBase> SelectedRecords => selectedRecords;

        private bool IsSelectionList => CollectionEditorParameters?.ListMode == ListMode.SelectOnly || CollectionEditorParameters?.ListMode == ListMode.MultiSelectOnly;

        /// <summary>Takes the selected rows as the selection and closes the dialog holding the list with OK.</summary>
        private void CommitSelection()
        {
            var selected = grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.DataBoundItem).OfType<DtoBase>().ToList();
            if (selected.Count == 0) return;
            selectedRecords = selected;
            var form = FindForm();
            if (form != null && form.Modal) form.DialogResult = DialogResult.OK;
        }

        /// <summary>The title of the list's window: the parameters' window title, else the control's text.</summary>
        public string WindowTitle => CollectionEditorParameters?.WindowTitle ?? Text;

        protected override async void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (CollectionEditorParameters == null || DesignMode) return;
            var mode = CollectionEditorParameters.ListMode;
            grid.ReadOnly = mode != ListMode.Editable;
            grid.MultiSelect = mode == ListMode.MultiSelectOnly || mode == ListMode.Editable;
            toolbar.Visible = mode == ListMode.Editable || IsSelectionList;
            btnAdd.Visible = btnDelete.Visible = btnSave.Visible = mode == ListMode.Editable;
            btnSelect.Visible = IsSelectionList;
            try
            {
                await ReloadAsync();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private async System.Threading.Tasks.Task ReloadAsync()
        {
            var records = await CollectionEditorParameters.GetDataAsync();
            rows.RaiseListChangedEvents = false;
            rows.Clear();
            foreach (var record in records) rows.Add(record);
            rows.RaiseListChangedEvents = true;
            rows.ResetBindings();
        }

        private void AddRow()
        {
            var record = CollectionEditorParameters.InitNewObject();
            rows.Add(record);
            CollectionEditorParameters.Items.Add(record);
        }

        private async System.Threading.Tasks.Task DeleteSelectedRowsAsync()
        {
            try
            {
                foreach (var record in grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.DataBoundItem).OfType<DtoBase>().ToList())
                {
                    var result = await CollectionEditorParameters.DeleteObject(record);
                    // No result, or one of the outcomes meaning the record is gone, removes the row.
                    if (result.HasValue && !IsDeleted(result.Value))
                    {
                        XtraMessageBox.Show(this, "The record could not be deleted (" + result.Value + ").", "Cannot delete", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        continue;
                    }
                    rows.Remove(record);
                    CollectionEditorParameters.Items.Remove(record);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private static bool IsDeleted(RenveFen.Data.DeleteObjectResult result)
        {
            switch (result)
            {
                case RenveFen.Data.DeleteObjectResult.OK:
                case RenveFen.Data.DeleteObjectResult.Ok:
                case RenveFen.Data.DeleteObjectResult.Deleted:
                case RenveFen.Data.DeleteObjectResult.ObjectDeleted:
                case RenveFen.Data.DeleteObjectResult.Success:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Saves the whole list (records no longer in it are deleted) and shows the saved records.</summary>
        private async System.Threading.Tasks.Task SaveRowsAsync()
        {
            try
            {
                grid.EndEdit();
                var saved = await CollectionEditorParameters.SaveAllObjectsAsync(rows.ToList(), true);
                rows.Clear();
                CollectionEditorParameters.Items.Clear();
                foreach (var record in saved)
                {
                    rows.Add(record);
                    CollectionEditorParameters.Items.Add(record);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void Grid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= rows.Count) return;
            RowDoubleClick?.Invoke(this, rows[e.RowIndex]);
            if (CollectionEditorParameters?.ListMode == ListMode.SelectOnly) CommitSelection();
        }
    }
}

/*
 * Shows the attachments linked to one selected worksheet cell, next to the sheet's other
 * attachments, and lets the user open, add, delete or copy them onto that cell. All data work goes
 * through the injected WorkbookAttachmentUtils; the form only passes it the selected cell and the
 * AttachmentData kept in each list item's Tag. On load the utility's data is reloaded once,
 * guarded by a flag stored on the utility itself, and after every add, delete or link both lists
 * are rebuilt from it. Header buttons are usable only when the dialog is editable and the matching
 * list has a selection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ButtonPanel;
using DevExpress.XtraEditors.Controls;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers.NewWorkbookUtils;
using RenveFen.Data;
using MoreLinq;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers.NewWorkbookUtils;
using RenveFen.Client.Properties;
using RenveFen.Client.UserControls;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Logic;
using RenveFen.Tracer.Serilog.Adapters;
using DevExpress.XtraEditors.Filtering;

namespace RenveFen.Client.Forms.Dialogs.Workbook;

public partial class AddAttachmentsBasic : XtraForm
{
    private readonly WorkbookAttachmentUtils _attachmentUtils;
    private readonly SpreadsheetGear.IRange _selectedCell;
    private readonly RenveFen.Data.LockInfo _lockInfo;
    private readonly int _workbookId;
    private readonly bool _editable;
    public WorkbookControl LinkedWindow;

    public AddAttachmentsBasic(
        WorkbookAttachmentUtils workbookAttachmentUtils,
        SpreadsheetGear.IRange selectedWorksheetCell,
        RenveFen.Data.LockInfo lockInfo,
        int workbookId,
        bool editable = true
    )
    {
        InitializeComponent();
        Icon = Program.ApplicationIcon;
        _selectedCell = selectedWorksheetCell;
        _lockInfo = lockInfo;
        _workbookId = workbookId;
        _attachmentUtils = workbookAttachmentUtils;
        _editable = editable;
        // In read-only mode every header button starts disabled, and the selection handlers also
        // check _editable, so selecting an item cannot enable them again.
        if (!editable)
        {
            foreach (IBaseButton button in lcgCellAttachments.CustomHeaderButtons)
            {
                button.Properties.Enabled = false;
            }
            foreach (IBaseButton button in lcgExistingAttachments.CustomHeaderButtons)
            {
                button.Properties.Enabled = false;
            }
        }
    }

    #region General

    private void AddAttachmentsBasic_Load(object sender, EventArgs e)
    {
        // The loaded flag lives on the shared utility object, so a later dialog that uses the same
        // utility skips the reload and only rebuilds the lists from data already held.
        if (!_attachmentUtils._attachmentsLoaded)
        {
            LoadData(true);
            _attachmentUtils._attachmentsLoaded = true;
        }
        else
            BuildCellAttachmentList();

        // Copy and Delete act on a selected item, and no list has a selection yet, so both start
        // disabled until a SelectedIndexChanged handler enables them.
        lcgExistingAttachments.CustomHeaderButtons[0].Properties.Enabled = false;
        lcgCellAttachments.CustomHeaderButtons[1].Properties.Enabled = false;
    }

    private void LoadData(bool loadFromServer = false)
    {
        _attachmentUtils.ReloadData();

        BuildCellAttachmentList();
    }

    public void BuildCellAttachmentList()
    {
        // Both lists are cleared first so a rebuild after add, delete or link shows no stale or
        // doubled items.
        ilbcCellAttachments.Items.Clear();
        ilbcOtherAttachments.Items.Clear();
        var currentList = _attachmentUtils
            .GetAttachmentsForCell(_selectedCell)
            .Select(x => new ImageListBoxItem(x.Id, x.Filename) {
                Tag = x,
                ImageIndex = GetExtensionIndex(x.Filename)})
            .ToList();

        var allList = _attachmentUtils
            .GetAttachmentsExcludingCell(_selectedCell)
            .Select(x => new ImageListBoxItem(x.Id, x.Filename) {
                Tag = x,
                ImageIndex = GetExtensionIndex(x.Filename)})
            .ToList();

        //distinct and except based on description. Required due to attachments being used on multiple cells on the sheet
        allList = allList.DistinctBy(x => x.Description).ToList();
        // Description holds the filename, so other attachments are deduplicated and removed by
        // filename. For example, if the cell has a.pdf and the rest of the sheet has a.pdf once
        // and b.txt twice, the right-hand list shows just b.txt.
        allList = allList.ExceptBy(currentList, x => x.Description).ToList();
         
        ilbcCellAttachments.Items.AddRange(currentList.ToArray());
        ilbcOtherAttachments.Items.AddRange(allList.ToArray());
    }

    private int GetExtensionIndex(string filename)
    {
        // Takes the text after the last dot, so "report.pdf" gives "pdf"; with no dot LastIndexOf
        // returns -1, the start becomes 0 and the whole filename becomes the key.
        var extension = filename.Substring(filename.LastIndexOf(".") + 1);
        // Icons are cached by extension in the image collection both lists share, so each
        // extension's system icon is fetched only once per dialog.
        if (!icFileExtensions.Images.Keys.Contains(extension))
        {
            var icon = AttachmentIconFetcher.GetSmallIconFromExtension(extension);
            icFileExtensions.AddImage(icon.ToBitmap(), extension);
        }
        return icFileExtensions.Images.Keys.IndexOf(extension);
    }

    #endregion

    #region GUI events

    // close button
    private void sbClose_Click(object sender, EventArgs e)
    {
        Close();
    }

    private void ilbcCellAttachments_DoubleClick(object sender, EventArgs e)
    {
        // The type pattern skips the call when the double-click lands with nothing selected.
        if (ilbcCellAttachments.SelectedItem is ImageListBoxItem attachment)
            _attachmentUtils.OpenFile(attachment.Tag as AttachmentData);
    }

    private void ilbcOtherAttachments_DoubleClick(object sender, EventArgs e)
    {
        if (ilbcOtherAttachments.SelectedItem is ImageListBoxItem attachment)
            _attachmentUtils.OpenFile(attachment.Tag as AttachmentData);
    }

    private void lcgCellAttachments_CustomButtonClick(
        object sender,
        DevExpress.XtraBars.Docking2010.BaseButtonEventArgs e
    )
    {
        // The header buttons are told apart by caption, so renaming "Add" or "Delete" in the
        // designer would stop these branches from matching.
        if (e.Button.Properties.Caption == "Add")
            AddAttachment();
        else if (e.Button.Properties.Caption == "Delete")
            DeleteAttachment(((ImageListBoxItem)ilbcCellAttachments.SelectedItem).Tag as AttachmentData);
        else
            LinkAttachment(((ImageListBoxItem)ilbcCellAttachments.SelectedItem).Tag as AttachmentData);
        // Rebuilding after the action makes both lists show the utility's current data, including
        // any file just added, deleted or linked.
        BuildCellAttachmentList();
    }

    private void AddAttachment()
    {
        // A null return from AddFile is treated as failure and reported to the user; a cancelled
        // file dialog does nothing.
        if (xtraOpenFileDialog1.ShowDialog() == DialogResult.OK)
            if (_attachmentUtils.AddFile(xtraOpenFileDialog1.FileName, _selectedCell) == null)
                MessageBox.Show("There was an error trying to add the file, please try again");
    }

    private void LinkAttachment(AttachmentData attachmentData)
    {
        _attachmentUtils.LinkFile(attachmentData, _selectedCell);
    }

    private void DeleteAttachment(AttachmentData attachmentData)
    {
        if (
            XtraMessageBox.Show(
                "Are you sure you want to delete this attachment?",
                "Delete attachment...",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question
            ) == DialogResult.Yes
        )
            _attachmentUtils.DeleteFile(attachmentData);
    }

    private void ilbcCellAttachments_SelectedIndexChanged(object sender, EventArgs e)
    {
        lcgCellAttachments.CustomHeaderButtons[1].Properties.Enabled = _editable && ilbcCellAttachments.SelectedIndex >= 0;
    }

    private void ilbcOtherAttachments_SelectedIndexChanged(object sender, EventArgs e)
    {
        lcgExistingAttachments.CustomHeaderButtons[0].Properties.Enabled = _editable && ilbcOtherAttachments.SelectedIndex >= 0;
    }

    private void lcgExistingAttachments_CustomButtonClick(
        object sender,
        DevExpress.XtraBars.Docking2010.BaseButtonEventArgs e
    )
    {
        // The Copy button is enabled only while an item is selected in the other-attachments list,
        // so SelectedItem is expected to be set here.
        LinkAttachment(((ImageListBoxItem)ilbcOtherAttachments.SelectedItem).Tag as AttachmentData);
        BuildCellAttachmentList();
    }

    #endregion
}

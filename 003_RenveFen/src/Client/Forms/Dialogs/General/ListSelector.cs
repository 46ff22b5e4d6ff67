/*
 * A dialog that shows a list of strings in a ListView and hands back the ones the user picks. The
 * caller sets Items before the form loads. Load fills the list view and disables Select, and then
 * the check and selection events keep Select enabled only while something is picked. Select, Enter
 * or activating an item runs DoSelect, which copies the picked strings into SelectedItems, sets
 * DialogResult to OK and closes. Whether checked boxes or highlighted rows count as picks depends
 * on lvItems.CheckBoxes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Forms.Base;
using RenveFen.Logic.Extensions;

namespace RenveFen.Client.Forms.Dialogs.General;

public class ListSelector : AutoCloseBaseForm
{
    static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ListSelector));

    /// <summary>
    /// Must be set before Load runs, because PopulateList enumerates it directly and a null list
    /// makes it throw.
    /// </summary>
    List<string> items;
    List<string> selectedItems;

    public List<string> Items
    {
        get
        {
            using (log.TraceLevel(log.Verbose()).Enter())
            {
                return items;
            }
        }
        set
        {
            using (log.TraceLevel(log.Verbose()).Enter(value))
            {
                items = value;
            }
        }
    }
    /// <summary>
    /// Only DoSelect assigns this. It stays null after Cancel on a new instance, so callers should
    /// read it only when the dialog result is OK.
    /// </summary>
    public List<string> SelectedItems
    {
        get
        {
            using (log.TraceLevel(log.Verbose()).Enter())
            {
                return selectedItems;
            }
        }
        private set
        {
            using (log.TraceLevel(log.Verbose()).Enter(value))
            {
                selectedItems = value;
            }
        }
    }

    public ListSelector()
    {
        try
        {
            InitializeComponent();
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }

    /// <summary>
    /// If filling the list fails, the error is reported and the form is closed rather than being
    /// left up with a partial list.
    /// </summary>
    void LinkCompanySelector_Load(object sender, EventArgs e)
    {
        using (log.TraceLevel(log.Debug()).Enter(sender, e))
        {
            try
            {
                PopulateList();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
                Close();
            }
        }
    }

    void PopulateList()
    {
        using (log.TraceLevel(log.Debug()).Enter())
        {
            // Clearing first means a repeated call rebuilds the rows instead of appending
            // duplicates.
            lvItems.Items.Clear();
            foreach (string item in Items)
            {
                // Tag holds the same string as Text, and DoSelect reads the result back from Tag.
                ListViewItem lvi = new ListViewItem
                {
                    Text = item,
                    Tag = item
                };
                lvItems.Items.Add(lvi);
            }
            // Nothing is checked or selected right after filling, so Select starts disabled until
            // a check or selection event enables it.
            btnSelect.Enabled = false;
        }
    }

    /// <summary>
    /// In checkbox mode the result is every checked row in list order, whatever is highlighted.
    /// Otherwise it is the highlighted rows, and MultiSelect is off, so that is at most one. With
    /// no pick it returns without closing and leaves SelectedItems unchanged.
    /// </summary>
    void DoSelect()
    {
        using (log.TraceLevel(log.Debug()).Enter())
        {
            if (lvItems.CheckBoxes)
            {
                if (lvItems.Items.Cast<ListViewItem>().Any(i => i.Checked))
                {
                    SelectedItems = new List<string>();

                    for (int i = 0; i < lvItems.Items.Count; i++)
                    {
                        ListViewItem lvi = lvItems.Items[i];
                        if (lvi.Checked)
                            SelectedItems.Add(lvi.Tag as string);
                    }

                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
            else
            {
                // Highlighted rows only count when checkboxes are off, so a highlighted but
                // unchecked row is ignored in checkbox mode.
                if (lvItems.SelectedItems.Count > 0)
                {
                    SelectedItems = new List<string>();

                    for (int i = 0; i < lvItems.SelectedItems.Count; i++)
                    {
                        ListViewItem lvi = lvItems.SelectedItems[i];
                        SelectedItems.Add(lvi.Tag as string);
                    }

                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
        }
    }

    void btnSelect_Click(object sender, EventArgs e)
    {
        using (log.TraceLevel(log.Debug()).Enter(sender, e))
        {
            try
            {
                DoSelect();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
    }

    void btnCancel_Click(object sender, EventArgs e)
    {
        using (log.TraceLevel(log.Debug()).Enter(sender, e))
        {
            Close();
        }
    }

    /// <summary>
    /// In checkbox mode a selection change does not alter checks, but the state is recomputed from
    /// all items either way.
    /// </summary>
    void lvCompanyGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        using (log.TraceLevel(log.Debug()).Enter(sender, e))
        {
            try
            {
                if (lvItems.CheckBoxes)
                {
                    bool anyChecked = lvItems.Items.Cast<ListViewItem>().Any(i => i.Checked);
                    btnSelect.Enabled = anyChecked;
                }
                else
                {
                    if (lvItems.SelectedItems.Count > 0)
                        btnSelect.Enabled = true;
                    else
                        btnSelect.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
    }

    void lvCompanyGroup_ItemActivate(object sender, EventArgs e)
    {
        using (log.TraceLevel(log.Debug()).Enter(sender, e))
        {
            try
            {
                if (lvItems.CheckBoxes)
                {
                    // Activating an item, for example by double-clicking it, acts as Select only
                    // when there is something to return. Otherwise the dialog stays open.
                    if (lvItems.Items.Cast<ListViewItem>().Any(i => i.Checked))
                        DoSelect();
                }
                else
                {
                    if (lvItems.SelectedItems.Count > 0)
                        DoSelect();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
    }

    void lvItems_ItemChecked(object sender, ItemCheckedEventArgs e)
    {
        using (log.TraceLevel(log.Debug()).Enter(sender, e))
        {
            try
            {
                // The check runs over all items rather than relying on e.Item, so unchecking the
                // last checked row disables Select.
                bool anyChecked = lvItems.Items.Cast<ListViewItem>().Any(i => i.Checked);
                btnSelect.Enabled = anyChecked;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
    }

    void lvItems_ColumnClick(object sender, ColumnClickEventArgs e)
    {
        using (log.TraceLevel(log.Debug()).Enter(sender, e))
        {
            // The first header click turns on ascending sort. Later clicks do nothing because
            // Sorting is no longer None, so the order cannot be reversed or reset.
            if (lvItems.Sorting == SortOrder.None)
                lvItems.Sorting = SortOrder.Ascending;
        }
    }
    protected override void Dispose(bool disposing)
    {
        using (log.TraceLevel(log.Debug()).Enter(disposing))
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    void InitializeComponent()
    {
        using (log.TraceLevel(log.Debug()).Enter())
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ListSelector));
            lvItems = new ListView();
            GroupName = new ColumnHeader();
            btnCancel = new Button();
            btnSelect = new Button();
            SuspendLayout();
            // 
            // lvItems
            // 
            lvItems.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lvItems.Columns.AddRange(new ColumnHeader[] { GroupName });
            lvItems.FullRowSelect = true;
            lvItems.HideSelection = false;
            lvItems.Location = new System.Drawing.Point(14, 16);
            lvItems.Margin = new Padding(3, 4, 3, 4);
            lvItems.MultiSelect = false;
            lvItems.Name = "lvItems";
            lvItems.ShowGroups = false;
            lvItems.Size = new System.Drawing.Size(482, 467);
            lvItems.TabIndex = 1;
            lvItems.UseCompatibleStateImageBehavior = false;
            lvItems.View = View.Details;
            lvItems.ColumnClick += lvItems_ColumnClick;
            lvItems.ItemActivate += lvCompanyGroup_ItemActivate;
            lvItems.ItemChecked += lvItems_ItemChecked;
            lvItems.SelectedIndexChanged += lvCompanyGroup_SelectedIndexChanged;
            // 
            // GroupName
            // 
            GroupName.Text = "Name";
            GroupName.Width = 200;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(409, 492);
            btnCancel.Margin = new Padding(3, 4, 3, 4);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(87, 30);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnSelect
            // 
            btnSelect.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnSelect.Location = new System.Drawing.Point(315, 492);
            btnSelect.Margin = new Padding(3, 4, 3, 4);
            btnSelect.Name = "btnSelect";
            btnSelect.Size = new System.Drawing.Size(87, 30);
            btnSelect.TabIndex = 2;
            btnSelect.Text = "&Select";
            btnSelect.UseVisualStyleBackColor = true;
            btnSelect.Click += btnSelect_Click;
            // 
            // ListSelector
            // 
            AcceptButton = btnSelect;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(511, 537);
            Controls.Add(btnSelect);
            Controls.Add(btnCancel);
            Controls.Add(lvItems);
            IconOptions.Icon = (System.Drawing.Icon)resources.GetObject("ListSelector.IconOptions.Icon");
            Margin = new Padding(3, 5, 3, 5);
            MaximizeBox = false;
            Name = "ListSelector";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Select Item";
            Load += LinkCompanySelector_Load;
            ResumeLayout(false);
        }
    }

    #region Fields
    IContainer components;
    Button btnCancel;
    Button btnSelect;
    ColumnHeader GroupName;
    /// <summary>
    /// Public so the caller can set options such as CheckBoxes before showing the dialog. That
    /// choice switches both DoSelect and the Select-button logic between checked and highlighted
    /// modes.
    /// </summary>
    public ListView lvItems;

    #endregion
}

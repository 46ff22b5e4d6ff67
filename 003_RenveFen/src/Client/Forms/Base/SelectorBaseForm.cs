using System;
using System.Drawing;
using System.Windows.Forms;

namespace RenveFen.Client.Forms.Base
{
    /// <summary>
    /// Base of the "pick from a list" dialogs (classifiers, attachments, users, review comments, mappings, ...):
    /// a title label, a details list (lvItems, first column colName) and Select / Cancel buttons. On load the
    /// dialog fetches its data (LoadData) and fills the list (PopulateList); Select, or a double-click on an item,
    /// runs DoSelect, which the derived dialog extends to read the chosen items before the dialog closes with OK.
    /// Select is enabled while EnableSelectButton holds (by default: an item is selected). As a ForceCloseBaseForm
    /// it follows Program.DoRefresh while open.
    /// </summary>
    public class SelectorBaseForm : ForceCloseBaseForm
    {
        protected Label lblListTitle;
        protected ListView lvItems;
        protected ColumnHeader colName;
        protected Button btnSelect;
        protected Button btnCancel;

        public SelectorBaseForm()
        {
            lblListTitle = new Label { AutoSize = true, Location = new Point(12, 9), Text = "Items :" };
            colName = new ColumnHeader { Text = "Name", Width = 280 };
            lvItems = new ListView
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                FullRowSelect = true,
                HideSelection = false,
                Location = new Point(12, 25),
                MultiSelect = false,
                Size = new Size(314, 300),
                View = View.Details,
                TabIndex = 0
            };
            lvItems.Columns.Add(colName);
            lvItems.SelectedIndexChanged += (sender, e) => UpdateSelectButton();
            lvItems.ItemChecked += (sender, e) => UpdateSelectButton();
            lvItems.DoubleClick += (sender, e) =>
            {
                if (btnSelect.Enabled)
                    DoSelect();
            };

            btnSelect = new Button
            {
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right,
                Enabled = false,
                Location = new Point(170, 338),
                Size = new Size(75, 23),
                Text = "Select",
                TabIndex = 1
            };
            btnSelect.Click += (sender, e) => DoSelect();

            btnCancel = new Button
            {
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right,
                DialogResult = DialogResult.Cancel,
                Location = new Point(251, 338),
                Size = new Size(75, 23),
                Text = "Cancel",
                TabIndex = 2
            };

            Controls.Add(lblListTitle);
            Controls.Add(lvItems);
            Controls.Add(btnSelect);
            Controls.Add(btnCancel);
            AcceptButton = btnSelect;
            CancelButton = btnCancel;
            ClientSize = new Size(338, 373);
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (DesignMode)
                return;
            try
            {
                LoadData();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Fetches the dialog's data; derived dialogs load theirs and then call the base, which fills the list.
        /// </summary>
        protected virtual void LoadData()
        {
            PopulateList();
        }

        /// <summary>
        /// Derived dialogs fill lvItems and then call the base, which sets the Select button's state.
        /// </summary>
        protected virtual void PopulateList()
        {
            UpdateSelectButton();
        }

        /// <summary>
        /// Derived dialogs read the chosen items and then call the base, which closes the dialog with OK.
        /// </summary>
        protected virtual void DoSelect()
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        protected virtual bool EnableSelectButton()
        {
            return lvItems.SelectedItems.Count > 0;
        }

        private void UpdateSelectButton()
        {
            btnSelect.Enabled = EnableSelectButton();
        }
    }
}

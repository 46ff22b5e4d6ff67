using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Client.Helpers;
using RenveFen.Data;

namespace RenveFen.Client.Forms.Dialogs.Managers
{
    /// <summary>
    /// Picks the users to link to a user group (the user twin of <see cref="LinkCompanySelector"/>): the system's
    /// users (Manager/GetUserList) are listed by name, several may be selected. SelectedUsers is set only on OK.
    /// </summary>
    public class LinkUserSelector : XtraForm
    {
        private readonly ListView lvUsers;

        public LinkUserSelector()
        {
            Text = "Link Users";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(400, 420);

            lvUsers = new ListView { Location = new Point(12, 12), Size = new Size(376, 356), View = View.Details, FullRowSelect = true, MultiSelect = true, HideSelection = false };
            lvUsers.Columns.Add("Name", 220);
            lvUsers.Columns.Add("User name", 140);
            lvUsers.DoubleClick += btnSelect_Click;
            var btnSelect = new SimpleButton { Text = "Select", Location = new Point(232, 382), Size = new Size(75, 26) };
            btnSelect.Click += btnSelect_Click;
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(313, 382), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { lvUsers, btnSelect, btnCancel });
            AcceptButton = btnSelect;
            CancelButton = btnCancel;
            Load += LinkUserSelector_Load;
        }

        /// <summary>The user group the users are linked to.</summary>
        public int UserGroupID { get; set; }

        public List<User> SelectedUsers { get; private set; }

        private void LinkUserSelector_Load(object sender, EventArgs e)
        {
            try
            {
                var users = Utils.ServerPostCall<List<User>>("Manager/GetUserList", null) ?? new List<User>();
                lvUsers.Items.Clear();
                foreach (var user in users.OrderBy(u => u.FullName))
                    lvUsers.Items.Add(new ListViewItem(new[] { user.FullName, user.UserName }) { Tag = user });
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
                Close();
            }
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            if (lvUsers.SelectedItems.Count == 0)
                return;
            SelectedUsers = lvUsers.SelectedItems.Cast<ListViewItem>().Select(item => (User)item.Tag).ToList();
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}

/*
 * Builds a list box dialog in which each button click moves the selected company one place up or
 * down. OK turns the final list order into a sequence-to-ID map in CompanyOrder and closes with
 * OK. CompanyOrder stays empty until OK is pressed. There is no AcceptButton, so Enter does not
 * confirm.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Data;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Group
{
    /// <summary>
    /// Puts the companies of a group in the order its combined calculations show them. The caller sets
    /// CurrentGroupID and Companies (in their present order); after OK, CompanyOrder maps each display sequence
    /// (1, 2, ...) to a company ID, as Group/SetSortOrder takes it.
    /// </summary>
    public class GroupCompanyOrder : XtraForm
    {
        private readonly ListBoxControl lbCompanies;

        public GroupCompanyOrder()
        {
            Text = "Company Order";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(400, 380);

            lbCompanies = new ListBoxControl { Location = new Point(12, 12), Size = new Size(290, 356) };
            var btnUp = new SimpleButton { Text = "Move up", Location = new Point(313, 12), Size = new Size(75, 26) };
            btnUp.Click += (sender, e) => Move(-1);
            var btnDown = new SimpleButton { Text = "Move down", Location = new Point(313, 44), Size = new Size(75, 26) };
            btnDown.Click += (sender, e) => Move(1);
            var btnOk = new SimpleButton { Text = "OK", Location = new Point(313, 310), Size = new Size(75, 26) };
            btnOk.Click += btnOk_Click;
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(313, 342), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { lbCompanies, btnUp, btnDown, btnOk, btnCancel });
            CancelButton = btnCancel;
        }

        public int CurrentGroupID { get; set; }

        /// <summary>The group's companies in their present display order.</summary>
        public IEnumerable<Company> Companies
        {
            // The getter reads the list box each time, so before OK it already reflects the user's
            // moves, and it returns a new list rather than the items collection.
            get => lbCompanies.Items.Cast<Company>().ToList();
            set
            {
                lbCompanies.Items.Clear();
                // Setting null just empties the list.
                foreach (var company in value ?? Enumerable.Empty<Company>())
                    lbCompanies.Items.Add(company);
            }
        }

        /// <summary>Display sequence (from 1) to company ID.</summary>
        public Dictionary<int, int> CompanyOrder { get; private set; } = new Dictionary<int, int>();

        /// <summary>
        /// Moves the selected item by offset. With three items and the last one selected, Move(1)
        /// gives target 3, which is out of range, so nothing happens; with no selection (index -1)
        /// nothing happens either. Reselecting the moved item lets repeated clicks keep moving the
        /// same company.
        /// </summary>
        private void Move(int offset)
        {
            var index = lbCompanies.SelectedIndex;
            var target = index + offset;
            if (index < 0 || target < 0 || target >= lbCompanies.Items.Count)
                return;
            var item = lbCompanies.Items[index];
            lbCompanies.Items.RemoveAt(index);
            lbCompanies.Items.Insert(target, item);
            lbCompanies.SelectedIndex = target;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // The position plus one becomes the key, so a list showing ID 7 then ID 4 gives {1: 7,
            // 2: 4}.
            CompanyOrder = lbCompanies.Items.Cast<Company>().Select((company, index) => new { company, index })
                                      .ToDictionary(x => x.index + 1, x => x.company.ID);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using RenveFen.Client.Helpers.Integration;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.GLR
{
    /// <summary>
    /// Adds a journal to a GL reconciliation: the user picks the debit and the credit account from the
    /// reconciliation's accounts (two different accounts). After OK the caller reads DebitAccount and CreditAccount.
    /// </summary>
    public class AddJournal : XtraForm
    {
        private readonly ComboBoxEdit cmbDebit;
        private readonly ComboBoxEdit cmbCredit;

        public AddJournal(List<AccountDetails> accounts)
        {
            Text = "Add Journal";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(460, 115);

            // A null list gives two empty combos. Both combos share the same instances, sorted by
            // AccountDetails' default comparer.
            var sorted = (accounts ?? new List<AccountDetails>()).OrderBy(a => a).ToArray();
            var lblDebit = new Label { Text = "Debit account:", Location = new Point(12, 15), AutoSize = true };
            cmbDebit = new ComboBoxEdit { Location = new Point(110, 12), Size = new Size(338, 20) };
            var lblCredit = new Label { Text = "Credit account:", Location = new Point(12, 45), AutoSize = true };
            cmbCredit = new ComboBoxEdit { Location = new Point(110, 42), Size = new Size(338, 20) };
            foreach (var combo in new[] { cmbDebit, cmbCredit })
            {
                // The user can only pick listed items, so SelectedItem is always an AccountDetails
                // or null.
                combo.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
                combo.Properties.Items.AddRange(sorted);
            }
            var btnOk = new SimpleButton { Text = "OK", Location = new Point(292, 77), Size = new Size(75, 26) };
            btnOk.Click += btnOk_Click;
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(373, 77), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { lblDebit, cmbDebit, lblCredit, cmbCredit, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        /// <summary>
        /// Null while nothing is chosen.
        /// </summary>
        public AccountDetails DebitAccount => cmbDebit.SelectedItem as AccountDetails;

        public AccountDetails CreditAccount => cmbCredit.SelectedItem as AccountDetails;

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Checked first because the next test dereferences both accounts.
            if (DebitAccount == null || CreditAccount == null)
            {
                XtraMessageBox.Show(this, "Please select both the debit and the credit account.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Compared by GLRItemId, not by reference, so two entries with the same ID count as
            // one account.
            if (DebitAccount.GLRItemId == CreditAccount.GLRItemId)
            {
                XtraMessageBox.Show(this, "The debit and credit accounts must differ.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}

/*
 * Builds a fixed dialog with three text boxes exposed as string properties, and an amount that is
 * only displayed. The caller sets the defaults and the amount before showing it, then reads the
 * properties after OK. OK stays blocked while any of the three fields is blank. Cancel closes
 * without any checks.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace RenveFen.Client.Forms.Dialogs.Calculations
{
    /// <summary>
    /// Asks for the journal that posts an adjusted liability: the journal name and the debit and credit journal
    /// lines (shown with the caller's defaults, which the user may change), with the amount shown. OK needs a name
    /// and both lines.
    /// </summary>
    public class NewJournalDetails : XtraForm
    {
        private readonly TextEdit txtName;
        private readonly TextEdit txtDebit;
        private readonly TextEdit txtCredit;
        private readonly LabelControl lblAmount;
        /// <summary>
        /// The amount is kept beside its label so Amount returns the exact decimal rather than
        /// parsing the formatted text back.
        /// </summary>
        private decimal amount;

        public NewJournalDetails()
        {
            Text = "Journal Details";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 170);

            var lblName = new Label { Text = "Journal name:", Location = new Point(12, 15), AutoSize = true };
            txtName = new TextEdit { Location = new Point(130, 12), Size = new Size(278, 20) };
            var lblDebit = new Label { Text = "Debit journal:", Location = new Point(12, 45), AutoSize = true };
            txtDebit = new TextEdit { Location = new Point(130, 42), Size = new Size(278, 20) };
            var lblCredit = new Label { Text = "Credit journal:", Location = new Point(12, 75), AutoSize = true };
            txtCredit = new TextEdit { Location = new Point(130, 72), Size = new Size(278, 20) };
            lblAmount = new LabelControl { Location = new Point(130, 102), AutoSize = true };
            // OK has no DialogResult so that btnOk_Click can keep the dialog open when a field is
            // blank.
            var btnOk = new SimpleButton { Text = "OK", Location = new Point(252, 132), Size = new Size(75, 26) };
            btnOk.Click += btnOk_Click;
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(333, 132), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { lblName, txtName, lblDebit, txtDebit, lblCredit, txtCredit, lblAmount, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        public string JournalName { get => txtName.Text; set => txtName.Text = value; }

        public string DRDisplayText { get => txtDebit.Text; set => txtDebit.Text = value; }

        public string CRDisplayText { get => txtCredit.Text; set => txtCredit.Text = value; }

        public decimal Amount
        {
            get => amount;
            set
            {
                amount = value;
                // N2 uses the current culture; for example, 1234.5 shows as "1,234.50" where a
                // comma groups thousands.
                lblAmount.Text = "Amount: " + value.ToString("N2");
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // A field holding only spaces counts as blank; accepted values are not trimmed, so the
            // properties return the text exactly as typed.
            if (string.IsNullOrWhiteSpace(txtName.Text) || string.IsNullOrWhiteSpace(txtDebit.Text) || string.IsNullOrWhiteSpace(txtCredit.Text))
            {
                XtraMessageBox.Show(this, "Please enter the journal name and both the debit and credit journals.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}

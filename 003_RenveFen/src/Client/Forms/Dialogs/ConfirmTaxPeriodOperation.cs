/*
 * Builds and shows a confirm question about deleting or reopening a tax period calculation. The
 * caller sets the four Selected properties after construction, and the text is composed only when
 * the form is first shown. Those values must therefore be in place before ShowDialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace RenveFen.Client.Forms.Dialogs
{
    /// <summary>
    /// Asks the user to confirm an operation on a tax period (deleting it, or opening an approved calculation
    /// again), naming the company and the calculation. OK confirms; Cancel leaves everything as it was.
    /// </summary>
    public class ConfirmTaxPeriodOperation : XtraForm
    {
        public enum OperationType
        {
            Delete,
            OpenApproved
        }

        public enum TaxPeriodType
        {
            Accrual,
            TaxReturn
        }

        private readonly LabelControl lblMessage;

        public ConfirmTaxPeriodOperation()
        {
            Text = "Confirm";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 150);

            lblMessage = new LabelControl { Location = new Point(12, 12), Size = new Size(396, 90), AutoSizeMode = LabelAutoSizeMode.None };
            lblMessage.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            // Both buttons close the dialog straight from their DialogResult, with no handler or
            // check.
            var btnOk = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(252, 112), Size = new Size(75, 26) };
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(333, 112), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { lblMessage, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            // Composing the text here rather than in the constructor lets the properties be set
            // after the form is created. They start as Delete, Accrual and null names.
            Shown += (sender, e) => ShowMessage();
        }

        public OperationType SelectedOperationType { get; set; }

        public TaxPeriodType SelectedTaxPeriodType { get; set; }

        public string SelectedCompanyName { get; set; }

        public string SelectedCalculationName { get; set; }

        private void ShowMessage()
        {
            // Each choice has two branches: anything other than TaxReturn reads "accrual", and
            // anything other than Delete reads as reopening. For example, OpenApproved, TaxReturn,
            // "Q1" and "North" give "Are you sure you want to open again (roll back) the approved
            // tax return calculation 'Q1' of company 'North'?". Null names appear as empty quotes.
            var period = SelectedTaxPeriodType == TaxPeriodType.TaxReturn ? "tax return" : "accrual";
            var operation = SelectedOperationType == OperationType.Delete ? "delete" : "open again (roll back) the approved";
            Text = SelectedOperationType == OperationType.Delete ? "Confirm Delete" : "Confirm Open Approved Calculation";
            lblMessage.Text = $"Are you sure you want to {operation} {period} calculation '{SelectedCalculationName}' of company '{SelectedCompanyName}'?";
        }
    }
}

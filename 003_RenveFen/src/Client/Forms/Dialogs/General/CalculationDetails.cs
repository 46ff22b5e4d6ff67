/*
 * Edits a tax period's description and, optionally, its end date in a modal form. Setting
 * SelectedTaxPeriod fills both fields, while DateEditable and MaxDate switch the date check on and
 * bound it. OK validates before closing; the caller then reads NewDescription and NewEndDate.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Data;

namespace RenveFen.Client.Forms.Dialogs.General
{
    /// <summary>
    /// Edits a tax period's description and, when DateEditable (the latest period of the latest year), its end
    /// date, which may not pass MaxDate. After OK the callers read NewDescription and NewEndDate.
    /// </summary>
    public class CalculationDetails : XtraForm
    {
        private readonly TextEdit txtDescription;
        private readonly DateEdit dteEndDate;
        private TaxPeriod selectedTaxPeriod;

        public CalculationDetails()
        {
            Text = "Calculation Details";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(380, 115);

            var lblDescription = new Label { Text = "Description:", Location = new Point(12, 15), AutoSize = true };
            txtDescription = new TextEdit { Location = new Point(100, 12), Size = new Size(268, 20) };
            var lblEndDate = new Label { Text = "End date:", Location = new Point(12, 45), AutoSize = true };
            // The date box starts disabled, so DateEditable is false until the caller sets it.
            dteEndDate = new DateEdit { Location = new Point(100, 42), Size = new Size(140, 20), Enabled = false };
            var btnOk = new SimpleButton { Text = "OK", Location = new Point(212, 77), Size = new Size(75, 26) };
            btnOk.Click += btnOk_Click;
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(293, 77), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { lblDescription, txtDescription, lblEndDate, dteEndDate, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        public bool DateEditable
        {
            get => dteEndDate.Enabled;
            set => dteEndDate.Enabled = value;
        }

        /// <summary>
        /// The default DateTime.MaxValue means there is no upper limit when the caller sets none.
        /// </summary>
        public DateTime MaxDate { get; set; } = DateTime.MaxValue;

        public TaxPeriod SelectedTaxPeriod
        {
            get => selectedTaxPeriod;
            set
            {
                selectedTaxPeriod = value;
                // A null period blanks the description but keeps whatever date the box already
                // holds.
                txtDescription.Text = value?.Description;
                if (value != null) dteEndDate.DateTime = value.EndDate;
            }
        }

        public string NewDescription => txtDescription.Text;

        /// <summary>
        /// The time part is dropped, so the caller gets midnight of the chosen day.
        /// </summary>
        public DateTime NewEndDate => dteEndDate.DateTime.Date;

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Whitespace-only descriptions are refused, but NewDescription returns the text as
            // typed, spaces included.
            if (string.IsNullOrWhiteSpace(txtDescription.Text))
            {
                XtraMessageBox.Show(this, "Please enter a description.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // The date is checked only when editable, and the start-date bound only when a period
            // is set. With StartDate 1 Jan 2023 and MaxDate 31 Dec 2023, 1 Jan 2023 is refused
            // because it is not after the start. 5 Jan 2024 is refused as past MaxDate, while 30
            // Jun 2023 passes.
            if (DateEditable && (dteEndDate.DateTime.Date > MaxDate || (selectedTaxPeriod != null && dteEndDate.DateTime.Date <= selectedTaxPeriod.StartDate)))
            {
                XtraMessageBox.Show(this, "The end date must fall after the period's start date and not after " + MaxDate.ToString("d") + ".", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}

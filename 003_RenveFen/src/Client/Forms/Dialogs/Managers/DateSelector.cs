/*
 * Shows a fixed-size dialog with one date editor, preset to today, and OK and Cancel buttons;
 * SelectedDate turns the editor's value to and from invariant text. OK sets DialogResult.OK and
 * closes, while Cancel and Esc close through CancelButton.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace RenveFen.Client.Forms.Dialogs.Managers
{
    /// <summary>
    /// Asks for an effective date. SelectedDate is the date in "yyyy/MM/dd" form, as the company currency calls
    /// send it; a caller may set it before ShowDialog to preselect that date (otherwise today is shown).
    /// </summary>
    public class DateSelector : XtraForm
    {
        private const string DateFormat = "yyyy/MM/dd";
        private readonly DateEdit dateEdit;

        public DateSelector()
        {
            Text = "Select Date";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(300, 85);

            var lblDate = new Label { Text = "Effective date:", Location = new Point(12, 15), AutoSize = true };
            dateEdit = new DateEdit { Location = new Point(110, 12), Size = new Size(178, 20), DateTime = DateTime.Today };
            // No DialogResult is set on this button, so btnOk_Click is what closes the dialog with
            // OK.
            var btnOk = new SimpleButton { Text = "OK", Location = new Point(132, 47), Size = new Size(75, 26) };
            btnOk.Click += btnOk_Click;
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(213, 47), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { lblDate, dateEdit, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        public string SelectedDate
        {
            // Drops the time of day, and the invariant culture keeps the slashes whatever the
            // user's date separator is.
            get => dateEdit.DateTime.Date.ToString(DateFormat, CultureInfo.InvariantCulture);
            // Text not matching the format exactly, such as dashes or unpadded months, throws
            // FormatException, and null throws ArgumentNullException.
            set => dateEdit.DateTime = DateTime.ParseExact(value, DateFormat, CultureInfo.InvariantCulture);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}

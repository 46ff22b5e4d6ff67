using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace RenveFen.Client.Forms.Dialogs
{
    /// <summary>
    /// Shows the details of a new opening/closing balance grouping (its name and the opening and closing values of
    /// the two marked cells) for the user to confirm with OK.
    /// </summary>
    public class WorkbookGroupingDetails : XtraForm
    {
        private readonly LabelControl lblName;
        private readonly LabelControl lblOpening;
        private readonly LabelControl lblClosing;

        public WorkbookGroupingDetails()
        {
            Text = "Confirm Grouping";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 140);

            lblName = new LabelControl { Location = new Point(12, 12), AutoSize = true };
            lblOpening = new LabelControl { Location = new Point(12, 40), AutoSize = true };
            lblClosing = new LabelControl { Location = new Point(12, 68), AutoSize = true };
            var btnOk = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(192, 102), Size = new Size(75, 26) };
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 102), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { lblName, lblOpening, lblClosing, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        public string GroupingName
        {
            get => lblName.Tag as string;
            set { lblName.Tag = value; lblName.Text = "Grouping: " + value; }
        }

        /// <summary>The opening balance cell's entry.</summary>
        public string OBValue
        {
            get => lblOpening.Tag as string;
            set { lblOpening.Tag = value; lblOpening.Text = "Opening balance: " + value; }
        }

        /// <summary>The closing balance cell's value.</summary>
        public string CBValue
        {
            get => lblClosing.Tag as string;
            set { lblClosing.Tag = value; lblClosing.Text = "Closing balance: " + value; }
        }
    }
}

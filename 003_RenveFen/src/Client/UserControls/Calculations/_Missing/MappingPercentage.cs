// Written for the client (missing from the sources): the dialog in which the user sets the percentage of a mapped
// value taken into a calculation. Callers set Percentage, show it modally and post Percentage to
// "Workbook/UpdateMappingPercentage" when it closes with OK.
using System;
using System.Windows.Forms;

namespace RenveFen.Client.Forms.Dialogs.Calculations
{
    public class MappingPercentage : Form
    {
        private readonly NumericUpDown nudPercentage;

        public MappingPercentage()
        {
            Text = "Mapping Percentage";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(260, 90);

            var lblPercentage = new Label { Text = "Percentage:", Left = 12, Top = 15, AutoSize = true };
            nudPercentage = new NumericUpDown { Left = 100, Top = 12, Width = 145, DecimalPlaces = 2, Minimum = -1000m, Maximum = 1000m };
            var btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 89, Top = 52, Width = 75 };
            var btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 170, Top = 52, Width = 75 };
            Controls.AddRange(new Control[] { lblPercentage, nudPercentage, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        /// <summary>The percentage shown in and chosen in the dialog.</summary>
        public decimal Percentage
        {
            get => nudPercentage.Value;
            set => nudPercentage.Value = Math.Max(nudPercentage.Minimum, Math.Min(nudPercentage.Maximum, value));
        }
    }
}

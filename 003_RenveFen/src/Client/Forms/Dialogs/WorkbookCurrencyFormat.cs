using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace RenveFen.Client.Forms.Dialogs
{
    /// <summary>
    /// Asks for the currency symbol and the number of decimal places of a currency number format for the selected
    /// workbook cells. The symbols offered are those of the installed cultures (the local one first); another symbol
    /// may be typed. The caller may preset DecimalPlaces and reads SelectedCurrency and DecimalPlaces after OK.
    /// </summary>
    public class WorkbookCurrencyFormat : XtraForm
    {
        private readonly ComboBoxEdit cmbCurrency;
        private readonly SpinEdit seDecimalPlaces;

        public WorkbookCurrencyFormat()
        {
            Text = "Currency Format";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(300, 115);

            var lblCurrency = new Label { Text = "Currency symbol:", Location = new Point(12, 15), AutoSize = true };
            cmbCurrency = new ComboBoxEdit { Location = new Point(130, 12), Size = new Size(158, 20) };
            var localSymbol = RegionInfo.CurrentRegion.CurrencySymbol;
            var symbols = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                                     .Select(culture => { try { return new RegionInfo(culture.Name).CurrencySymbol; } catch (ArgumentException) { return null; } })
                                     .Where(symbol => !string.IsNullOrWhiteSpace(symbol) && symbol != localSymbol)
                                     .Distinct().OrderBy(symbol => symbol);
            cmbCurrency.Properties.Items.Add(localSymbol);
            cmbCurrency.Properties.Items.AddRange(symbols.Cast<object>().ToArray());
            cmbCurrency.Text = localSymbol;
            var lblDecimals = new Label { Text = "Decimal places:", Location = new Point(12, 45), AutoSize = true };
            seDecimalPlaces = new SpinEdit { Location = new Point(130, 42), Size = new Size(80, 20) };
            seDecimalPlaces.Properties.MinValue = 0;
            seDecimalPlaces.Properties.MaxValue = 10;
            seDecimalPlaces.Properties.IsFloatValue = false;
            var btnOk = new SimpleButton { Text = "OK", Location = new Point(132, 77), Size = new Size(75, 26) };
            btnOk.Click += btnOk_Click;
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(213, 77), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { lblCurrency, cmbCurrency, lblDecimals, seDecimalPlaces, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        public string SelectedCurrency => cmbCurrency.Text.Trim();

        public int? DecimalPlaces
        {
            get => (int)seDecimalPlaces.Value;
            set => seDecimalPlaces.Value = value ?? 0;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            if (SelectedCurrency.Length == 0)
            {
                XtraMessageBox.Show(this, "Please enter a currency symbol.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}

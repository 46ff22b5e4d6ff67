/*
 * Edits one income category in a modal dialog. The caller sets the input properties first: the
 * existing category and its rate, or plain TaxRate and GoldminingTaxRate defaults, along with
 * AllowRate, AllowRoyalty and PercentageFormat. CICOptions_Shown copies the inputs into the
 * controls. btnOK_Click validates them, fills the public output properties and closes with
 * DialogResult.OK. Two choices can only be made once within the dialog: marking the category as
 * mining income disables the checkbox, and confirming royalties removes "None" from the combo. The
 * form also registers as an application message filter so it can show a hint when the mouse is
 * over the disabled royalties combo.
 */
#pragma warning disable CS0108, CS1591 // Поведінка прихована. Відсутні коментарі XML для загальнодоступно видимого типу або члена
namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.CTC
{
    using DevExpress.Utils;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraLayout;
    using DevExpress.XtraLayout.Utils;
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using RenveFen.Data;
    using RenveFen.Tracer.Serilog.Adapters;
    using RenveFen.Utilities.Extensions;

    public partial class CICOptions
        : IMessageFilter
    {
        #region CodeSmith AutoProperties: ToolTip

        /// <summary>
        /// PreFilterMessage reuses this one tooltip each time it shows the royalties hint.
        /// </summary>
        ToolTip tip = new ToolTip();

        #endregion

        #region CodeSmith AutoProperties: CurrentCompanyIncomeCategory

        /// <summary>
        /// When this is null, the dialog treats the category as new. CICOptions_Shown then loads
        /// the TaxRate and GoldminingTaxRate properties, and cbRefined_SelectedIndexChanged asks
        /// for confirmation on every change.
        /// </summary>
        private CompanyIncomeCategory _currentCompanyIncomeCategory;
        public CompanyIncomeCategory CurrentCompanyIncomeCategory
        {
            private get
            {
                return _currentCompanyIncomeCategory;
            }
            set
            {
                _currentCompanyIncomeCategory = value;
            }
        }

        #endregion

        #region CodeSmith AutoProperties: CurrentCICRate

        /// <summary>
        /// This is read only when CurrentCompanyIncomeCategory is set, and then it must also be
        /// set, because CICOptions_Shown dereferences it without a check.
        /// </summary>
        private CICRate _currentCICRate;
        public CICRate CurrentCICRate
        {
            private get
            {
                return _currentCICRate;
            }
            set
            {
                _currentCICRate = value;
            }
        }

        #endregion

        #region CodeSmith AutoProperties: PercentageFormat

        /// <summary>
        /// This is the format string that CICOptions_Shown uses, with the invariant culture, to
        /// write both stored rates into the rate editors.
        /// </summary>
        private string _percentageFormat;
        public string PercentageFormat
        {
            private get
            {
                return _percentageFormat;
            }
            set
            {
                _percentageFormat = value;
            }
        }

        #endregion

        #region CodeSmith AutoProperties: CategoryDescription

        private string _categoryDescription;
        public string CategoryDescription
        {
            get
            {
                return _categoryDescription;
            }
            private set
            {
                _categoryDescription = value;
            }
        }

        #endregion

        #region CodeSmith AutoProperties: MineType

        /// <summary>
        /// The value is None when the category is not mining income, Gold when Gold is checked, and
        /// DeepSee for any other mining income.
        /// </summary>
        private MineTypeEnum _mineType;
        public MineTypeEnum MineType
        {
            get
            {
                return _mineType;
            }
            private set
            {
                _mineType = value;
            }
        }

        #endregion

        #region CodeSmith AutoProperties: MineNumber

        private int _mineNumber;
        public int MineNumber
        {
            get
            {
                return _mineNumber;
            }
            private set
            {
                _mineNumber = value;
            }
        }

        #endregion

        #region CodeSmith AutoProperties: IsNewMine

        private bool _isNewMine;
        public bool IsNewMine
        {
            get
            {
                return _isNewMine;
            }
            private set
            {
                _isNewMine = value;
            }
        }

        #endregion

        #region CodeSmith AutoProperties: AllowRate

        /// <summary>
        /// This enables the tax-rate and isolated items when the dialog is shown.
        /// </summary>
        private bool _allowRate;
        public bool AllowRate
        {
            private get
            {
                return _allowRate;
            }
            set
            {
                _allowRate = value;
            }
        }

        #endregion

        #region CodeSmith AutoProperties: TaxRate

        /// <summary>
        /// TaxRate is both an input default and the output value. btnOK_Click overwrites it only
        /// when the tax-rate item is visible and its text is not empty; otherwise the value passed
        /// in is returned unchanged.
        /// </summary>
        private decimal _taxRate;
        public decimal TaxRate
        {
            get
            {
                return _taxRate;
            }
            set
            {
                _taxRate = value;
            }
        }

        #endregion

        #region CodeSmith AutoProperties: GoldminingTaxRate

        private decimal _goldminingTaxRate;

        public decimal GoldminingTaxRate
        {
            get
            {
                return _goldminingTaxRate;
            }
            set
            {
                _goldminingTaxRate = value;
            }
        }

        /// <summary>
        /// The combo returns to this index when the user declines the royalties prompt. It stays -1
        /// for a new category, so declining there clears the selection.
        /// </summary>
        private int _previousRefinedIndex = -1;

        #endregion

        #region CodeSmith AutoProperties: IsIsolated

        private bool _isIsolated;
        public bool IsIsolated
        {
            get
            {
                return _isIsolated;
            }
            set
            {
                _isIsolated = value;
            }
        }

        #endregion

        #region CodeSmith AutoProperties: IsRefined

        /// <summary>
        /// null means no royalties, true means refined and false means unrefined, matching combo
        /// items 0, 1 and 2.
        /// </summary>
        private bool? _isRefined;
        public bool? IsRefined
        {
            get
            {
                return _isRefined;
            }
            set
            {
                _isRefined = value;
            }
        }

        #endregion

        #region CodeSmith AutoProperties: AllowRoyalty

        /// <summary>
        /// This enables the royalties combo in CICOptions_Shown. When it is false, PreFilterMessage
        /// shows its hint over the combo.
        /// </summary>
        private bool _allowRoyalty;
        public bool AllowRoyalty
        {
            get
            {
                return _allowRoyalty;
            }
            set
            {
                _allowRoyalty = value;
            }
        }

        #endregion

        #region CodeSmith Constructors

        public CICOptions()
        {
            // From this point PreFilterMessage receives each message that the application's
            // message loop dispatches.
            Application.AddMessageFilter(this);
            InitializeComponent();
        }

        #endregion

        #region CodeSmith Methods

        private void CICOptions_Shown(object sender, EventArgs e)
        {
            try
            {
                if (!AllowRoyalty)
                {
                    cbRefined.Enabled = false;
                }
                // The mining group starts disabled, with Other selected; the block below
                // re-enables it only for an existing mining category.
                gMiningOptions.Enabled = false;
                ceMineTypeOther.Checked = true;
                lcTaxRate.Enabled = AllowRate;
                lcIsolated.Enabled = AllowRate;
                cbRefined.Enabled = AllowRoyalty;
                IcGoldmining.Text = "Maximum gold\nmining tax rate(%)";
                // Other has just been checked, and it shares a radio group with Gold, so this
                // normally shows the plain tax-rate item. Setting ceMineTypeGold below fires
                // ceMineTypeGold_CheckedChanged, which swaps the items for a gold category.
                if (ceMineTypeGold.Checked)
                {
                    IcGoldmining.Visibility = LayoutVisibility.Always;
                    lcTaxRate.Visibility = LayoutVisibility.Never;
                }
                else
                {
                    lcTaxRate.Visibility = LayoutVisibility.Always;
                    IcGoldmining.Visibility = LayoutVisibility.Never;
                }
                if (CurrentCompanyIncomeCategory != null)
                {
                    txtName.Text = CurrentCompanyIncomeCategory.Description;
                    txtName.SelectAll();
                    // This assignment raises CheckedChanged but not Click, so no permanence prompt
                    // appears. chkMiningIncome_CheckedChanged still disables the checkbox for a
                    // mining category.
                    chkMiningIncome.Checked = CurrentCompanyIncomeCategory.MineType != MineTypeEnum.None;
                    if (chkMiningIncome.Checked)
                    {
                        gMiningOptions.Enabled = true;
                        // Checking Gold here fires ceMineTypeGold_CheckedChanged, which forces
                        // Isolated on and shows the gold-rate item.
                        ceMineTypeGold.Checked = (CurrentCompanyIncomeCategory.MineType == MineTypeEnum.Gold);
                        seMineNumber.Value = CurrentCompanyIncomeCategory.MineNumber;
                        chkNewMine.Checked = CurrentCompanyIncomeCategory.IsNewMine;
                        if (CurrentCompanyIncomeCategory.MineType == MineTypeEnum.Gold)
                        {
                            chkIsolated.Checked = true;
                            lcIsolated.Enabled = false;
                        }
                        else
                        {
                            lcIsolated.Enabled = true;
                        }
                    }
                    else
                    {
                        gMiningOptions.Enabled = false;
                    }
                    txtGoldMiningRate.Text = CurrentCICRate.GoldminingTaxRate.ToString(PercentageFormat, System.Globalization.CultureInfo.InvariantCulture);
                    txtRate.Text = CurrentCICRate.TaxRate.ToString(PercentageFormat, System.Globalization.CultureInfo.InvariantCulture);
                    // The stored flag is loaded for every category except gold, so a gold category
                    // keeps the forced tick.
                    if (CurrentCompanyIncomeCategory.MineType != MineTypeEnum.Gold)
                    {
                        chkIsolated.Checked = CurrentCompanyIncomeCategory.IsIsolated;
                    }
                    // The handler is detached while index 0 is selected. Without this,
                    // cbRefined_SelectedIndexChanged would see no stored IsRefined and show the
                    // royalties confirmation.
                    if (!CurrentCompanyIncomeCategory.IsRefined.HasValue)//null
                    {
                        cbRefined.SelectedIndexChanged -= cbRefined_SelectedIndexChanged;
                        cbRefined.SelectedIndex = 0;
                        cbRefined.SelectedIndexChanged += cbRefined_SelectedIndexChanged;
                        _previousRefinedIndex = 0;
                    }
                    else if (CurrentCompanyIncomeCategory.IsRefined.Value)//refined
                    {
                        // The stored value already exists, so the handler does not prompt here.
                        // Removing "None" afterwards stops the user from returning to no
                        // royalties.
                        cbRefined.SelectedIndex = 1;
                        _previousRefinedIndex = 1;
                        // The loop walks backwards so that RemoveAt does not shift an item that
                        // has not been checked yet.
                        for (int i = cbRefined.Properties.Items.Count - 1; i >= 0; --i)
                        {
                            if (cbRefined.Properties.Items[i].ToString() == "None")
                            {
                                cbRefined.Properties.Items.RemoveAt(i);
                            }
                        }
                    }
                    else//false - unrefined
                    {
                        cbRefined.SelectedIndex = 2;
                        _previousRefinedIndex = 2;
                        for (int i = cbRefined.Properties.Items.Count - 1; i >= 0; --i)
                        {
                            if (cbRefined.Properties.Items[i].ToString() == "None")
                            {
                                cbRefined.Properties.Items.RemoveAt(i);
                            }
                        }
                    }
                }
                else
                {
                    // A new category shows the caller's numeric defaults through EditValue, so the
                    // editors' P2 masks format them.
                    txtGoldMiningRate.EditValue = GoldminingTaxRate;
                    txtRate.EditValue = TaxRate;
                }
            }
            catch (Exception exception)
            {
                // Any failure while loading is reported and the dialog closes without a result.
                Program.HandleError(exception, Program.Severity.Medium, null);
                Close();
            }
        }
        /// <summary>
        /// Recursive hit test. pos is in the container's client coordinates and is shifted into
        /// each child's space by subtracting the child's Left and Top; for example, (150, 50) over
        /// a child at (100, 40) becomes (50, 10). It returns the deepest visible control that
        /// contains the point, choosing the first match in Controls order at each level, or null
        /// when no child contains it.
        /// </summary>
        public Control FindControlAtPoint(Control container, Point pos)
        {
            Control child;
            foreach (Control c in container.Controls)
            {
                if (c.Visible)
                {
                    Rectangle bounds = c.Bounds;
                    if (bounds.Contains(pos))
                    {
                        child = FindControlAtPoint(c, new Point(pos.X - c.Left, pos.Y - c.Top));
                        return (child == null) ? c : child;
                    }
                }
            }
            return null;

        }
        /// <summary>
        /// This stops the hint from being shown again on every mouse move while the cursor stays on
        /// the combo. It is cleared when the cursor is over any other control.
        /// </summary>
        bool MouseInCombo = false;
        /// <summary>
        /// The method always returns false, so every message continues to its control; the filter
        /// only watches. It does nothing until mining income is checked, because the royalties
        /// combo is inside the mining group.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            if (!chkMiningIncome.Checked)
            {
                return false;
            }
            const int WM_MOUSEMOVE = 0x0200;
            if (m.Msg == WM_MOUSEMOVE)
            {
                var control = FindControlAtCursor();
                if (control != null)
                {
                    var com = control as ComboBoxEdit;
                    if (com != null)
                    {
                        if (com.Name == cbRefined.Name)
                        {
                            // The hint is shown only while the combo is disabled. It appears at
                            // the cursor in form client coordinates and lasts 3000 ms.
                            if (!cbRefined.Enabled && !MouseInCombo)
                            {
                                Point pos = PointToClient(new Point(Cursor.Position.X, Cursor.Position.Y));
                                tip.ShowAlways = false;
                                tip.Show("Please enable royalties for this company first.", this, pos, 3000);
                                MouseInCombo = true;
                            }

                        }
                        else
                            MouseInCombo = false;
                    }
                    else
                        MouseInCombo = false;
                }
            }

            return false;
        }
        public Control FindControlAtCursor()
        {
            // Cursor.Position is in screen coordinates; it is converted to the form's client space
            // that FindControlAtPoint expects.
            Point pos = System.Windows.Forms.Cursor.Position;
            return FindControlAtPoint(this, this.PointToClient(pos));
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty or whitespace name keeps the dialog open and sets no output properties.
                if (string.IsNullOrWhiteSpace(txtName.Text))
                {
                    XtraMessageBox.Show(this, "The income category name cannot be empty.", "Invalid Name", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }
                CategoryDescription = txtName.Text;
                if (!chkMiningIncome.Checked)
                {
                    MineType = MineTypeEnum.None;
                }
                else
                {
                    MineType = ceMineTypeGold.Checked
                        ? MineTypeEnum.Gold
                        : MineTypeEnum.DeepSee;
                }
                // MineNumber and IsNewMine are copied even when the category is not mining income.
                MineNumber = (int)seMineNumber.Value;
                IsNewMine = chkNewMine.Checked;
                // Only the visible rate editor is read. Empty text leaves the property at its
                // incoming value. When CompleteTryParse fails, feedbackMessages reports the text
                // and the dialog stays open, although the earlier output properties are already
                // set.
                if (IcGoldmining.Visibility != LayoutVisibility.Never)
                {
                    if (!string.IsNullOrEmpty(txtGoldMiningRate.Text))
                    {
                        decimal? rate;
                        if (txtGoldMiningRate.EditValue.ToString().CompleteTryParse(out rate))
                            GoldminingTaxRate = rate.Value;
                        else
                        {
                            feedbackMessages.FeedbackToUser(txtGoldMiningRate.EditValue.ToString());
                            return;
                        }
                    }
                }
                if (lcTaxRate.Visibility != LayoutVisibility.Never)
                {
                    if (!string.IsNullOrEmpty(txtRate.Text))
                    {
                        decimal? rate;
                        if (txtRate.EditValue.ToString().CompleteTryParse(out rate))
                            TaxRate = rate.Value;
                        else
                        {
                            feedbackMessages.FeedbackToUser(txtRate.EditValue.ToString());
                            return;
                        }
                    }
                }

                // A gold category is always returned as isolated, whatever the checkbox shows.
                IsIsolated = chkIsolated.Checked || MineType == MineTypeEnum.Gold;
                var index = cbRefined.SelectedIndex;
                // Once "None" has been removed, the list is Refined and Unrefined, so adding 1
                // restores the three-item numbering. For example, Unrefined at index 1 becomes 2,
                // which gives IsRefined false.
                if (!cbRefined.Properties.Items.Cast<object>().Any(item => item.ToString() == "None")) { index += 1; }
                // A disabled combo, "None", or no selection (index -1) all give null.
                if (!cbRefined.Enabled || index <= 0) { IsRefined = null; }
                else if (index == 1) { IsRefined = true; }
                else IsRefined = false;
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception exception)
            {
                // A failure closes the dialog with Cancel, so the caller should ignore the output
                // properties.
                Program.HandleError(exception, Program.Severity.Medium, null);
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void chkMiningIncome_CheckedChanged(object sender, EventArgs e)
        {
            // The group follows the checkbox. Once checked, the checkbox is disabled, so mining
            // income cannot be cleared again in this dialog.
            gMiningOptions.Enabled = chkMiningIncome.Checked;
            if (gMiningOptions.Enabled)
            {
                chkMiningIncome.Enabled = false;
            }
        }
        private void ceMineTypeGold_CheckedChanged(object sender, EventArgs e)
        {
            // Gold forces Isolated on and locks it, and shows the gold-rate editor in place of the
            // tax rate. Switching back to Other unlocks Isolated but leaves it checked.
            if (ceMineTypeGold.Checked)
            {
                chkIsolated.Checked = true;
                lcIsolated.Enabled = false;
                lcTaxRate.Visibility = LayoutVisibility.Never;
                IcGoldmining.Visibility = LayoutVisibility.Always;
                IcGoldmining.Text = "Maximum gold\nmining tax rate(%)";
            }
            else
            {
                lcIsolated.Enabled = true;
                lcTaxRate.Text = "Tax rate(%)";
                IcGoldmining.Visibility = LayoutVisibility.Never;
                lcTaxRate.Visibility = LayoutVisibility.Always;
            }
        }

        private void txtGoldMiningRate_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only the exact text "0,00%" is rejected. Cancelling keeps focus in the editor, and
            // the text is replaced with "1,00%".
            if ((sender as DevExpress.XtraEditors.TextEdit).Text == "0,00%")
            {
                e.Cancel = true;
                txtGoldMiningRate.ErrorText = "Percentage can not be zero(0).";
                txtGoldMiningRate.Text = "1,00%";
            }
        }

        private void txtGoldMiningRate_EditValueChanged(object sender, EventArgs e)
        {
            decimal rate;
            // The text is parsed in the current culture after trailing '%' and spaces are
            // stripped. Dividing by 100 and then multiplying by 100 leaves the number unchanged,
            // so a rate of 5 gives "Y = 5 - 25 / X".
            rate = decimal.Parse(txtGoldMiningRate.Text.TrimEnd('%', ' ')) / 100 * 100;
            lblformular.Text = "Gold mining formular \n " + string.Format("Y = {0}"
                                                               + " - "
                                                               + "{1}"
                                                               + " / X",
                                                                rate,
                                                                rate * 5);
        }

        /// <summary>
        /// This flag is set just before the handler restores the previous index, so the nested
        /// SelectedIndexChanged call clears it and returns without prompting.
        /// </summary>
        private bool backtoPreviousIndex;
        private void cbRefined_SelectedIndexChanged(object sender, EventArgs e)
        {
            var comboBox = sender as DevExpress.XtraEditors.ComboBoxEdit;
            if (comboBox == null)
                return;

            if (backtoPreviousIndex)
            {
                // Reset the flag and exit to prevent recursion
                backtoPreviousIndex = false;
                return;
            }

            // The prompt appears only while no royalty value is stored. For a new category that
            // means every change prompts, even after royalties were accepted.
            if (CurrentCompanyIncomeCategory == null || !CurrentCompanyIncomeCategory.IsRefined.HasValue)
            {

                var index = comboBox.SelectedIndex;
                var newValue = comboBox.Properties.Items[index].ToString();

                if (XtraMessageBox.Show(
                    "Activating royalties is a permanent change.It cannot be disabled. Once activated you can change from refined to unrefined and vice versa.\nDo you want to continue?",
                    "Confirm Change",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Information) == DialogResult.No)
                {
                    backtoPreviousIndex = true;
                    comboBox.SelectedIndex = _previousRefinedIndex;
                    return;
                }
                else
                {
                    // Accepting removes "None", so the index stored below counts within the
                    // shorter two-item list.
                    cbRefined.Properties.Items.Remove("None");
                }
            }
            _previousRefinedIndex = comboBox.SelectedIndex;
        }

        private void chkMiningIncome_Click(object sender, EventArgs e)
        {
            // The prompt appears when the box is unchecked at click time. No leaves it unchecked;
            // Yes checks it, and chkMiningIncome_CheckedChanged then locks it.
            if (!chkMiningIncome.Checked)
            {
                if (XtraMessageBox.Show(
                    "Designating this income category as mining income is a permanent change.\n" +
                    "It cannot be disabled again for this income category.\n" +
                    "Do you want to continue?",
                    "Confirm Action",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) == DialogResult.No)
                {
                    chkMiningIncome.Checked = false;
                }
                else
                    chkMiningIncome.Checked = true;
            }
        }
        #endregion
    }
}

#pragma warning restore CS0108, CS1591 // Поведінка прихована. Відсутні коментарі XML для загальнодоступно видимого типу або члена

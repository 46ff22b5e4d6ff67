/*
 * Shows a modal dialog that collects a password for protecting or unprotecting a spreadsheet
 * worksheet, with a layout chosen by the mode passed to the constructor. In locking mode it lists
 * every worksheet protection permission except Default as checkable options, and it requires a
 * password that matches its confirmation. In unlocking mode it hides the confirmation and options
 * and shows who set the protection and when. Every input change goes through updateContinueStatus,
 * which asks isOKToContinue whether OK may be enabled. OK stores the typed text in Password and
 * closes with DialogResult.OK, while Cancel closes with DialogResult.Cancel.
 */
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Client.Forms.Dialogs.General
{
    public class WorksheetPasswordInput : DevExpress.XtraEditors.XtraForm
    {
        static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(WorksheetPasswordInput));
        /// <summary>
        /// Backing field for Password; within this class it is written only by the OK handler,
        /// after validation, so it stays null if the dialog is cancelled.
        /// </summary>
        private string _Password;
        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                _Password = value;
            }
        }

        /// <summary>
        /// Locking shows the confirmation box and permission list; Unlocking hides both and shows
        /// InfoLabel in their place.
        /// </summary>
        public enum passwordBoxModes
        {
            Locking,
            Unlocking
        }
        /// <summary>
        /// Set once in the constructor and read by isOKToContinue and the OK handler to decide
        /// which checks apply.
        /// </summary>
        private passwordBoxModes screenMode;

        private IContainer components = null;
        private TextBox txtPassword;
        private Button btnOk;
        private TextBox txtConfirm;
        private Label lblPassword;
        private Button btnCancel;
        private Label lblConfirm;
        private Label InfoLabel;
        private CheckedListBox checkedListBox;
        private Label labelOptions;
        private CheckBox checkBoxDoProtect;

        /// <summary>
        /// Maps each list index returned by Items.Add to the permission it displays, so a checked
        /// row can be traced back to its enum value.
        /// </summary>
        private Dictionary<int, DevExpress.Spreadsheet.WorksheetProtectionPermissions> listedPermissions = new Dictionary<int, WorksheetProtectionPermissions>();

        public WorksheetPasswordInput(passwordBoxModes openInMode, Worksheet worksheet)
        {
            InitializeComponent();

            screenMode = openInMode;

            Text = "Protect Worksheet: " + worksheet.Name;
            // InfoLabel sits at the same position as lblConfirm, so only one of them may be
            // visible; lock mode keeps the confirmation label.
            InfoLabel.Visible = false;

            if (screenMode == passwordBoxModes.Unlocking) // unlock mode
            {
                Text = "Unprotect Worksheet: " + worksheet.Name;
                lblConfirm.Visible = false;
                txtConfirm.Visible = false;

                InfoLabel.Visible = true;

                labelOptions.Visible = false;
                // Removes the vertical space of the hidden options area so the bottom-anchored
                // buttons move up with the form's edge; with the designer sizes (list 327, label
                // 13) the form shrinks by 327 + 26 = 353 pixels.
                this.Height -= checkedListBox.Height + labelOptions.Height * 2;
                checkedListBox.Visible = false;

                // A null result means no stored protection details, which selects the fallback
                // text below.
                var pInfo = WorksheetProtectionUtils.GetRenveFenCustomPasswordData(worksheet);

                if (pInfo != null)
                {
                    InfoLabel.Text = "Protected by: " + pInfo.SetByUser + ", " + pInfo.DateSet;
                }
                else
                {
                    InfoLabel.Text = "No protection details found.";
                }
            }
            else // lock mode
            {
                AddLockOptions();
            }

            // Needed because nothing in construction raises the change handlers: the protect box
            // is checked before its handler is attached, and SetItemChecked does not raise the
            // list's selection events, so without this call OK would keep its default enabled
            // state.
            updateContinueStatus();
        }

        private void AddLockOptions()
        {
            using (TTracer.Trace(traceLevel: ETraceLevel.Debug))
            {
                // Records the exception with the tracer and rethrows with a bare throw so the
                // original stack trace is kept; every method below follows the same pattern.
                try
                {
                    checkedListBox.Items.Clear();
                    listedPermissions.Clear();

                    // Enum.GetValues yields values in ascending numeric order, so that order fixes
                    // the list order and the indexes stored in listedPermissions.
                    foreach (WorksheetProtectionPermissions not in Enum.GetValues(typeof(WorksheetProtectionPermissions)))
                    {
                        if (not != WorksheetProtectionPermissions.Default)
                        {
                            var natName = not.ToString();
                            int idx = checkedListBox.Items.Add(TitleCaseToNatural(natName));
                            listedPermissions[idx] = not;
                        }
                    }

                    // set some defaults
                    checkedListBox.SetItemChecked(0, true);
                    // Together with the line above, this pre-checks the first two listed
                    // permissions, whichever two non-Default values come first in enum order; if
                    // fewer than two were listed, SetItemChecked would throw
                    // ArgumentOutOfRangeException.
                    checkedListBox.SetItemChecked(1, true);
                }
                catch (Exception exception)
                {
                    TTracer.Thrown(exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Convert a title cased string "ThisIsA" to "This Is A". Handles specific cases with acronyms like AutoFilters (yields Use AutoFilters) 
        /// and PivotTables (yields Use PivotTable Reports)
        /// </summary>
        private string TitleCaseToNatural(string str)
        {
            using (TTracer.Trace(traceLevel: ETraceLevel.Debug))
            {
                try
                {
                    // These four names are mapped to fixed phrases because splitting them at
                    // capitals would not give the intended wording.
                    if (str == "AutoFilters")
                    {
                        return "Use AutoFilters";
                    }
                    else if (str == "PivotTables")
                    {
                        return "Use PivotTable Reports";
                    }
                    else if (str == "Objects")
                    {
                        return "Edit Objects";
                    }
                    else if (str == "Scenarios")
                    {
                        return "Edit Scenarios";
                    }

                    // Indexing the first character throws IndexOutOfRangeException on an empty
                    // string; enum names are never empty, so this path does not reach it.
                    char C = str[0];
                    string newStr = C.ToString();

                    for (int i = 1; i < str.Length; i++)
                    {
                        char cChar = str[i];

                        // Each uppercase letter after the first gets a space before it, so
                        // "InsertRows" becomes "Insert Rows", and a run of capitals splits letter
                        // by letter, so "ABC" becomes "A B C".
                        if (char.IsUpper(cChar))
                        {
                            newStr += " ";
                        }

                        newStr += cChar.ToString();
                    }

                    return newStr;
                }
                catch (Exception exception)
                {
                    TTracer.Thrown(exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// OK button
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            using (TTracer.Trace(traceLevel: ETraceLevel.Debug))
            {
                try
                {
                    if (screenMode == passwordBoxModes.Locking)
                    {
                        // Repeats the match check that isOKToContinue already applies to enabling
                        // OK, so a mismatch still stops here and leaves the dialog open.
                        if (txtPassword.Text != txtConfirm.Text)
                        {
                            MessageBox.Show("Passwords do not match, make sure the password and confirmation are the same.", "Confirmation Failed:");
                            return;
                        }
                    }

                    // In unlocking mode no checks run, so an empty password is accepted and passed
                    // on.
                    this.Password = txtPassword.Text;

                    DialogResult = DialogResult.OK;

                    this.Close();
                }
                catch (Exception exception)
                {
                    TTracer.Thrown(exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Cancel Button
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            using (TTracer.Trace(traceLevel: ETraceLevel.Debug))
            {
                try
                {
                    // Password is left untouched, so it keeps whatever value it held before.
                    DialogResult = DialogResult.Cancel;

                    this.Close();
                }
                catch (Exception exception)
                {
                    TTracer.Thrown(exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Unchecking the box disables OK in locking mode, because isOKToContinue rejects an
        /// unprotected sheet.
        /// </summary>
        private void checkBoxDoProtect_CheckedChanged(object sender, EventArgs e)
        {
            using (TTracer.Trace(traceLevel: ETraceLevel.Debug))
            {
                try
                {
                    updateContinueStatus();
                }
                catch (Exception exception)
                {
                    TTracer.Thrown(exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// The single place where OK's enabled state is set; the constructor and every input
        /// handler call it, so all the rules live in isOKToContinue.
        /// </summary>
        private void updateContinueStatus()
        {
            using (TTracer.Trace(traceLevel: ETraceLevel.Debug))
            {
                try
                {
                    btnOk.Enabled = isOKToContinue();
                }
                catch (Exception exception)
                {
                    TTracer.Thrown(exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Unlocking always passes. Locking needs, in this order: the protect box checked, at least
        /// one option checked, a non-empty password, and a confirmation equal to it. For example,
        /// "abc" with confirmation "abd" fails only at the last check.
        /// </summary>
        private bool isOKToContinue()
        {
            using (TTracer.Trace(traceLevel: ETraceLevel.Debug))
            {
                try
                {
                    if (screenMode == passwordBoxModes.Unlocking)
                        return true;

                    if (!checkBoxDoProtect.Checked)
                        return false;

                    if (TotalOptionsSelected() == 0)
                        return false;

                    if (txtPassword.Text.Length == 0)
                        return false;

                    if (txtPassword.Text != txtConfirm.Text)
                        return false;

                    return true;
                }
                catch (Exception exception)
                {
                    TTracer.Thrown(exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns total number of Options that have been selected.
        /// </summary>
        public int TotalOptionsSelected()
        {
            // Counts checked rows by index; in unlocking mode the list is never filled, so the
            // count is 0.
            using (TTracer.Trace(traceLevel: ETraceLevel.Information))
            {
                try
                {
                    int Total = 0;

                    for (int x = 0; x < checkedListBox.Items.Count; x++)
                    {
                        if (checkedListBox.GetItemChecked(x))
                            Total++;
                    }

                    return Total;
                }
                catch (Exception exception)
                {
                    TTracer.Thrown(exception);
                    throw;
                }
            }
        }

        private void txtPassword_TextChanged(object sender, EventArgs e)
        {
            using (TTracer.Trace(traceLevel: ETraceLevel.Debug))
            {
                try
                {
                    updateContinueStatus();
                }
                catch (Exception exception)
                {
                    TTracer.Thrown(exception);
                    throw;
                }
            }
        }

        private void txtConfirm_TextChanged(object sender, EventArgs e)
        {
            using (TTracer.Trace(traceLevel: ETraceLevel.Debug))
            {
                try
                {
                    updateContinueStatus();
                }
                catch (Exception exception)
                {
                    TTracer.Thrown(exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Both list events re-evaluate OK when the user moves the selection; checks set in code
        /// through SetItemChecked do not pass through here.
        /// </summary>
        private void checkedListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            using (TTracer.Trace(traceLevel: ETraceLevel.Debug))
            {
                try
                {
                    updateContinueStatus();
                }
                catch (Exception exception)
                {
                    TTracer.Thrown(exception);
                    throw;
                }
            }
        }

        private void checkedListBox_SelectedValueChanged(object sender, EventArgs e)
        {
            using (TTracer.Trace(traceLevel: ETraceLevel.Debug))
            {
                try
                {
                    updateContinueStatus();
                }
                catch (Exception exception)
                {
                    TTracer.Thrown(exception);
                    throw;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            using (TTracer.Trace(traceLevel: ETraceLevel.Debug))
            {
                try
                {
                    // The container is disposed only on an explicit Dispose and only when it
                    // exists; the base call runs in every case.
                    if (disposing && (components != null))
                    {
                        components.Dispose();
                    }
                    base.Dispose(disposing);
                }
                catch (Exception exception)
                {
                    TTracer.Thrown(exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds the controls and attaches their handlers between SuspendLayout and ResumeLayout,
        /// so layout runs once at the end. The protect box is set to checked before its
        /// CheckedChanged handler is attached, so no validation runs during construction.
        /// </summary>
        private void InitializeComponent()
        {
            using (TTracer.Trace(traceLevel: ETraceLevel.Debug))
            {
                try
                {
                    this.txtPassword = new TextBox();
                    this.btnOk = new Button();
                    this.txtConfirm = new TextBox();
                    this.lblPassword = new Label();
                    this.btnCancel = new Button();
                    this.lblConfirm = new Label();
                    this.InfoLabel = new Label();
                    this.checkedListBox = new CheckedListBox();
                    this.labelOptions = new Label();
                    this.checkBoxDoProtect = new CheckBox();
                    this.SuspendLayout();

                    // txtPassword
                    this.txtPassword.Location = new Point(11, 52);
                    this.txtPassword.Name = "txtPassword";
                    this.txtPassword.PasswordChar = '*';
                    this.txtPassword.Size = new Size(356, 22);
                    this.txtPassword.TabIndex = 0;
                    this.txtPassword.TextChanged += new EventHandler(this.txtPassword_TextChanged);

                    // btnOk
                    this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                    this.btnOk.Location = new Point(211, 486);
                    this.btnOk.Name = "btnOk";
                    this.btnOk.Size = new Size(75, 23);
                    this.btnOk.TabIndex = 2;
                    this.btnOk.Text = "Ok";
                    this.btnOk.UseVisualStyleBackColor = true;
                    this.btnOk.Click += new EventHandler(this.button1_Click);

                    // txtConfirm
                    this.txtConfirm.Location = new Point(11, 96);
                    this.txtConfirm.Name = "txtConfirm";
                    this.txtConfirm.PasswordChar = '*';
                    this.txtConfirm.Size = new Size(356, 22);
                    this.txtConfirm.TabIndex = 1;
                    this.txtConfirm.TextChanged += new EventHandler(this.txtConfirm_TextChanged);

                    // lblPassword
                    this.lblPassword.AutoSize = true;
                    this.lblPassword.Location = new Point(12, 33);
                    this.lblPassword.Name = "lblPassword";
                    this.lblPassword.Size = new Size(161, 13);
                    this.lblPassword.TabIndex = 2;
                    this.lblPassword.Text = "Password to unprotect sheet::";

                    // btnCancel
                    this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                    this.btnCancel.Location = new Point(292, 486);
                    this.btnCancel.Name = "btnCancel";
                    this.btnCancel.Size = new Size(75, 23);
                    this.btnCancel.TabIndex = 3;
                    this.btnCancel.Text = "Cancel";
                    this.btnCancel.UseVisualStyleBackColor = true;
                    this.btnCancel.Click += new EventHandler(this.btnCancel_Click);

                    // lblConfirm
                    this.lblConfirm.AutoSize = true;
                    this.lblConfirm.Location = new Point(12, 80);
                    this.lblConfirm.Name = "lblConfirm";
                    this.lblConfirm.Size = new Size(104, 13);
                    this.lblConfirm.TabIndex = 2;
                    this.lblConfirm.Text = "Confirm password:";

                    // InfoLabel
                    this.InfoLabel.Location = new Point(12, 80);
                    this.InfoLabel.Name = "InfoLabel";
                    this.InfoLabel.Size = new Size(355, 40);
                    this.InfoLabel.TabIndex = 4;
                    this.InfoLabel.Text = "InfoLabel";
                    this.InfoLabel.TextAlign = ContentAlignment.TopCenter;
                    this.InfoLabel.Visible = false;

                    // checkedListBox
                    this.checkedListBox.CheckOnClick = true;
                    this.checkedListBox.FormattingEnabled = true;
                    this.checkedListBox.Location = new Point(11, 153);
                    this.checkedListBox.Name = "checkedListBox";
                    this.checkedListBox.Size = new Size(356, 327);
                    this.checkedListBox.TabIndex = 5;
                    this.checkedListBox.SelectedIndexChanged += new EventHandler(this.checkedListBox_SelectedIndexChanged);
                    this.checkedListBox.SelectedValueChanged += new EventHandler(this.checkedListBox_SelectedValueChanged);

                    // labelOptions
                    this.labelOptions.AutoSize = true;
                    this.labelOptions.Location = new Point(12, 137);
                    this.labelOptions.Name = "labelOptions";
                    this.labelOptions.Size = new Size(176, 13);
                    this.labelOptions.TabIndex = 2;
                    this.labelOptions.Text = "Allow users of this worksheet to:";

                    // checkBoxDoProtect
                    this.checkBoxDoProtect.AutoSize = true;
                    this.checkBoxDoProtect.Checked = true;
                    this.checkBoxDoProtect.CheckState = CheckState.Checked;
                    this.checkBoxDoProtect.Location = new Point(15, 13);
                    this.checkBoxDoProtect.Name = "checkBoxDoProtect";
                    this.checkBoxDoProtect.Size = new Size(266, 17);
                    this.checkBoxDoProtect.TabIndex = 6;
                    this.checkBoxDoProtect.Text = "Protect worksheet and contents of locked cells";
                    this.checkBoxDoProtect.UseVisualStyleBackColor = true;
                    this.checkBoxDoProtect.CheckedChanged += new EventHandler(this.checkBoxDoProtect_CheckedChanged);

                    // WorksheetPasswordInput
                    this.AutoScaleDimensions = new SizeF(6F, 13F);
                    this.AutoScaleMode = AutoScaleMode.Font;
                    this.ClientSize = new Size(379, 517);
                    this.Controls.Add(this.checkBoxDoProtect);
                    this.Controls.Add(this.checkedListBox);
                    this.Controls.Add(this.InfoLabel);
                    this.Controls.Add(this.labelOptions);
                    this.Controls.Add(this.lblConfirm);
                    this.Controls.Add(this.lblPassword);
                    this.Controls.Add(this.btnCancel);
                    this.Controls.Add(this.btnOk);
                    this.Controls.Add(this.txtConfirm);
                    this.Controls.Add(this.txtPassword);
                    this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                    this.Name = "WorksheetPasswordInput";
                    this.StartPosition = FormStartPosition.CenterScreen;
                    this.Text = "Set Password For Sheet:";
                    this.ResumeLayout(false);
                    this.PerformLayout();
                }
                catch (Exception exception)
                {
                    TTracer.Thrown(exception);
                    throw;
                }
            }
        }
    }
}

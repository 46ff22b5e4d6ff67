/*
 * Shows a small modal dialog where the user enters an item title, a rate in percent and a count of
 * items, and hands the result back through the Description, Rate and ItemCount properties. The
 * caller sets those properties before showing the form, and the Load handler copies them into the
 * controls after fetching a number format from the server. While the user edits, the Leave
 * handlers trim the title, parse and reformat the rate, and copy the count, while the
 * KeyDown/KeyPress pair filters what can be typed into the rate box. btnOK_Click validates the
 * title and asks for confirmation of a zero rate, then copies the title and count back and closes
 * with DialogResult.OK. Cancel or Esc closes with DialogResult.Cancel without copying them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Serilog.Events;
using RenveFen.Client.Forms.Base;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Extensions;
using RenveFen.Client.Helpers;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC
{
    /// <summary>
    /// Callers pre-fill Description, Rate and ItemCount before showing the form and read them back
    /// after it closes with DialogResult.OK. The properties are plain storage and do no validation
    /// of their own.
    /// </summary>
    public class DTCNewItem : AutoCloseBaseForm
    {
        /// <summary>
        /// Shared by all instances. Each member asks ShouldTrace with a level, and only when it
        /// answers true runs its body inside a TraceEnter scope that receives the arguments; the
        /// scope is disposed when the body returns.
        /// </summary>
        private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof (DTCNewItem));

        /// <summary>
        /// Backs Description. It is written from txtTitle only when OK succeeds, so a cancelled
        /// dialog leaves the caller's value as it was.
        /// </summary>
        private string _nameField;
        /// <summary>
        /// Backs Rate. Unlike the other two fields it is overwritten as soon as txtRate loses
        /// focus, so leaving the rate box and then cancelling still changes Rate.
        /// </summary>
        private decimal _rateField;
        /// <summary>
        /// Backs ItemCount. Zero, the default on a fresh form, is raised to 1 during Load.
        /// </summary>
        private int _countField;

        /// <summary>
        /// Both branches of each accessor do the same read or write. The traced branch only wraps
        /// it in a Warning-level TraceEnter scope, which also receives the incoming value in
        /// setters.
        /// </summary>
        public string Description
        {
            get
            {
                // ShouldTrace is evaluated on every access, so the TraceEnter lambda is built only
                // when tracing at this level is wanted.
                if (Logger.ShouldTrace(new {
                    traceLevel = LogEventLevel.Warning,
                }))
                {

                    using (Logger.TraceEnter(() => new {
                        traceLevel = LogEventLevel.Warning,
                    }))
                    {


                        return _nameField;
                    }
                }
                else
                {
                    return _nameField;
                }
            }
            set
            {
                if (Logger.ShouldTrace(new {
                    traceLevel = LogEventLevel.Warning,
                }))
                {

                    using (Logger.TraceEnter(() => new {
                        traceLevel = LogEventLevel.Warning,
                        value
                    }))
                    {


                        _nameField = value;


                        return;
                    }
                }
                else
                {
                    _nameField = value;


                    return;
                }
            }
        }

        /// <summary>
        /// Percentage shown and edited in txtRate; a zero value is accepted only after the user
        /// confirms it in btnOK_Click.
        /// </summary>
        public decimal Rate
        {
            get
            {
                if (Logger.ShouldTrace(new {
                    traceLevel = LogEventLevel.Warning,
                }))
                {

                    using (Logger.TraceEnter(() => new {
                        traceLevel = LogEventLevel.Warning,
                    }))
                    {


                        return _rateField;
                    }
                }
                else
                {
                    return _rateField;
                }
            }
            set
            {
                if (Logger.ShouldTrace(new {
                    traceLevel = LogEventLevel.Warning,
                }))
                {

                    using (Logger.TraceEnter(() => new {
                        traceLevel = LogEventLevel.Warning,
                        value
                    }))
                    {


                        _rateField = value;


                        return;
                    }
                }
                else
                {
                    _rateField = value;


                    return;
                }
            }
        }

        /// <summary>
        /// Number of items shown in numCount. The spinner's Minimum of 1 means the value read back
        /// after OK is at least 1.
        /// </summary>
        public int ItemCount
        {
            get
            {
                if (Logger.ShouldTrace(new {
                    traceLevel = LogEventLevel.Warning,
                }))
                {

                    using (Logger.TraceEnter(() => new {
                        traceLevel = LogEventLevel.Warning,
                    }))
                    {


                        return _countField;
                    }
                }
                else
                {
                    return _countField;
                }
            }
            set
            {
                if (Logger.ShouldTrace(new {
                    traceLevel = LogEventLevel.Warning,
                }))
                {

                    using (Logger.TraceEnter(() => new {
                        traceLevel = LogEventLevel.Warning,
                        value
                    }))
                    {


                        _countField = value;


                        return;
                    }
                }
                else
                {
                    _countField = value;


                    return;
                }
            }
        }

        /// <summary>
        /// Format string used for every display of Rate. It is replaced in Load with the string the
        /// server returns, so any formatting before Load runs uses this initial value.
        /// </summary>
        private string NumberFormat = String.Empty;

        /// <summary>
        /// Written by txtRate_KeyDown and read by txtRate_KeyPress. WinForms raises KeyDown before
        /// KeyPress for the same keystroke, so the flag describes the key being typed. It starts
        /// true, so a KeyPress with no preceding KeyDown is judged by its character alone.
        /// </summary>
        private bool _numericChar = true;


        /// <summary>
        ///   Initializes a new instance of the <see cref = "DTCNewItem" /> class.
        /// </summary>
        public DTCNewItem()
        {
            // Builds the controls and wires the event handlers, including Load. No data is copied
            // here, so the caller's properties must be set before the form is shown.
            InitializeComponent();
        }

        /// <summary>
        /// Fills the controls from the properties when the form first loads: it fetches
        /// NumberFormat, shows the title, formats the rate and sets the spinner.
        /// </summary>
        private void DTCItem_Load(Object sender, EventArgs e)
        {
            if (Logger.ShouldTrace(new {
                traceLevel = LogEventLevel.Information,
            }))
            {

                using (Logger.TraceEnter(() => new {
                    traceLevel = LogEventLevel.Information,
                    sender,
                    e
                }))
                {


                    try
                    {
                        // If this server call throws, the catch block skips every later step, so
                        // the title, rate and count controls keep their designer defaults and the
                        // error goes to Program.HandleError.
                        NumberFormat = Utils.ServerGetCall<string>("Global/CreateNumberFormat");
                        txtTitle.Text = Description;
                        txtRate.Text = Rate.ToString(NumberFormat,
                                                     CultureInfo.InvariantCulture);
                        // numCount.Minimum is 1, and NumericUpDown throws
                        // ArgumentOutOfRangeException when Value is set below Minimum. A count of
                        // 0 is therefore raised to 1 first: a fresh dialog with ItemCount 0 shows
                        // 1 and ItemCount becomes 1. A negative count is not adjusted and ends in
                        // the catch block.
                        if (ItemCount == 0)
                        {
                            ItemCount = 1;
                        }
                        numCount.Value = ItemCount;
                    }
                    catch (Exception ex)
                    {
                        Program.HandleError(ex,
                                            Program.Severity.Medium);
                    }


                    return;
                }
            }
            else
            {

                // Same steps as the traced branch; the two branches must be changed together.
                try
                {
                    NumberFormat = Utils.ServerGetCall<string>("Global/CreateNumberFormat");
                    txtTitle.Text = Description;
                    txtRate.Text = Rate.ToString(NumberFormat,
                                                 CultureInfo.InvariantCulture);
                    if (ItemCount == 0)
                    {
                        ItemCount = 1;
                    }
                    numCount.Value = ItemCount;
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex,
                                        Program.Severity.Medium);
                }


                return;
            }
        }

        /// <summary>
        ///   numerically validate user input text boxes
        /// </summary>
        private void txtRate_KeyDown(object sender,
                                     KeyEventArgs e)
        {
            if (Logger.ShouldTrace(new {
                traceLevel = LogEventLevel.Information,
            }))
            {

                using (Logger.TraceEnter(() => new {
                    traceLevel = LogEventLevel.Information,
                    sender,
                    e
                }))
                {


                    // Reset for each keystroke, then cleared unless the key is a top-row digit, a
                    // keypad digit, Backspace, keypad Decimal, the period key, keypad Subtract,
                    // the minus key or the comma key. Keys values for D0..D9 and NumPad0..NumPad9
                    // are contiguous, which is why ranges can be compared.
                    _numericChar = true;
                    // KeyCode carries no modifier bits. For example, Shift+9 reports D9 and passes
                    // here, and its resulting character is then judged by txtRate_KeyPress.
                    if (e.KeyCode < Keys.D0 || e.KeyCode > Keys.D9)
                    {
                        if (e.KeyCode < Keys.NumPad0 || e.KeyCode > Keys.NumPad9)
                        {
                            if (e.KeyCode != Keys.Back && e.KeyCode != Keys.Decimal &&
                                e.KeyCode != Keys.OemPeriod && e.KeyCode != Keys.Subtract &&
                                e.KeyCode != Keys.OemMinus && e.KeyCode != Keys.Oemcomma)
                            {
                                _numericChar = false;
                            }
                        }
                    }


                    return;
                }
            }
            else
            {
                // Mirror of the traced branch above.
                _numericChar = true;
                if (e.KeyCode < Keys.D0 || e.KeyCode > Keys.D9)
                {
                    if (e.KeyCode < Keys.NumPad0 || e.KeyCode > Keys.NumPad9)
                    {
                        if (e.KeyCode != Keys.Back && e.KeyCode != Keys.Decimal &&
                            e.KeyCode != Keys.OemPeriod && e.KeyCode != Keys.Subtract &&
                            e.KeyCode != Keys.OemMinus && e.KeyCode != Keys.Oemcomma)
                        {
                            _numericChar = false;
                        }
                    }
                }


                return;
            }
        }

        /// <summary>
        ///   numerically validate user input text boxes
        /// </summary>
        private void txtRate_KeyPress(object sender,
                                      KeyPressEventArgs e)
        {
            if (Logger.ShouldTrace(new {
                traceLevel = LogEventLevel.Information,
            }))
            {

                using (Logger.TraceEnter(() => new {
                    traceLevel = LogEventLevel.Information,
                    sender,
                    e
                }))
                {


                    // A character is dropped (Handled = true) when KeyDown already rejected the
                    // key. It is also dropped when the character is not a digit (codes 48 to 57)
                    // and not a comma, period, minus sign, either parenthesis or backspace. For
                    // example, 'a' fails in KeyDown, while Shift+9 passes KeyDown and its '('
                    // passes here. Only single characters are judged, so text such as "1-2" can
                    // still be typed and is left to txtRate_Leave to parse.
                    if (!_numericChar)
                    {
                        e.Handled = true;
                    }
                    else if (e.KeyChar < 48 || e.KeyChar > 57)
                    {
                        if (e.KeyChar != 44 && e.KeyChar != 46 && e.KeyChar != 45 &&
                            e.KeyChar != 40 && e.KeyChar != 41 && e.KeyChar != 8)
                        {
                            e.Handled = true;
                        }
                    }


                    return;
                }
            }
            else
            {
                // Mirror of the traced branch above.
                if (!_numericChar)
                {
                    e.Handled = true;
                }
                else if (e.KeyChar < 48 || e.KeyChar > 57)
                {
                    if (e.KeyChar != 44 && e.KeyChar != 46 && e.KeyChar != 45 && e.KeyChar != 40 &&
                        e.KeyChar != 41 && e.KeyChar != 8)
                    {
                        e.Handled = true;
                    }
                }


                return;
            }
        }

        /// <summary>
        /// Trims the title when focus leaves it. A title of only spaces therefore becomes empty and
        /// is caught by the empty-title check in btnOK_Click.
        /// </summary>
        private void txtTitle_Leave(object sender,
                                    EventArgs e)
        {
            if (Logger.ShouldTrace(new {
                traceLevel = LogEventLevel.Information,
            }))
            {

                using (Logger.TraceEnter(() => new {
                    traceLevel = LogEventLevel.Information,
                    sender,
                    e
                }))
                {


                    try
                    {
                        txtTitle.Text = txtTitle.Text.Trim();
                    }
                    catch (Exception ex)
                    {
                        Program.HandleError(ex,
                                            Program.Severity.Medium);
                    }


                    return;
                }
            }
            else
            {

                try
                {
                    txtTitle.Text = txtTitle.Text.Trim();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex,
                                        Program.Severity.Medium);
                }


                return;
            }
        }


        /// <summary>
        /// Parses the rate box when focus leaves it, rewrites the text in NumberFormat so the
        /// display matches the stored value, and updates Rate immediately.
        /// </summary>
        private void txtRate_Leave(object sender,
                                   EventArgs e)
        {
            if (Logger.ShouldTrace(new {
                traceLevel = LogEventLevel.Information,
            }))
            {

                using (Logger.TraceEnter(() => new {
                    traceLevel = LogEventLevel.Information,
                    sender,
                    e
                }))
                {


                    try
                    {
                        // CompleteTryParse comes from RenveFen.Utilities.Extensions. When it
                        // reports failure the rate falls back to zero, which btnOK_Click then asks
                        // the user to confirm. For example, text that cannot be parsed becomes
                        // zero, shown in NumberFormat.
                        if (!txtRate.Text.ToString().CompleteTryParse(out decimal? value))
                        {
                            value = decimal.Zero;
                        }

                        txtRate.Text = value.Value.ToString(NumberFormat,
                                                             CultureInfo.InvariantCulture);
                        // Rate is stored here, not on OK, so btnOK_Click tests the value from the
                        // last time the box lost focus.
                        Rate = value.Value;
                    }
                    catch (Exception ex)
                    {
                        Program.HandleError(ex,
                                            Program.Severity.Medium);
                    }


                    return;
                }
            }
            else
            {

                try
                {
                    // Mirror of the traced branch above.
                    if (!txtRate.Text.ToString().CompleteTryParse(out decimal? value))
                    {
                        value = decimal.Zero;
                    }

                    txtRate.Text = value.Value.ToString(NumberFormat,
                                                         CultureInfo.InvariantCulture);
                    Rate = value.Value;
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex,
                                        Program.Severity.Medium);
                }


                return;
            }
        }

        /// <summary>
        /// Copies the spinner's value into ItemCount when focus leaves it. The cast to int drops
        /// any fraction, which the control's default DecimalPlaces of 0 does not produce.
        /// </summary>
        private void numCount_Leave(object sender,
                                    EventArgs e)
        {
            if (Logger.ShouldTrace(new {
                traceLevel = LogEventLevel.Information,
            }))
            {

                using (Logger.TraceEnter(() => new {
                    traceLevel = LogEventLevel.Information,
                    sender,
                    e
                }))
                {


                    try
                    {
                        // btnOK_Click reads numCount.Value again itself, so the count on OK does
                        // not depend on this handler having run.
                        ItemCount = (int) numCount.Value;
                    }
                    catch (Exception ex)
                    {
                        Program.HandleError(ex,
                                            Program.Severity.Medium);
                    }


                    return;
                }
            }
            else
            {

                try
                {
                    ItemCount = (int) numCount.Value;
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex,
                                        Program.Severity.Medium);
                }


                return;
            }
        }

        /// <summary>
        /// Validates in a fixed order (title first, then a zero rate) and returns early on each
        /// failure with the dialog still open. Only when both checks pass does it copy the title
        /// and count back and close with OK.
        /// </summary>
        private void btnOK_Click(Object sender,
                                 EventArgs e)
        {
            if (Logger.ShouldTrace(new {
                traceLevel = LogEventLevel.Information,
            }))
            {

                using (Logger.TraceEnter(() => new {
                    traceLevel = LogEventLevel.Information,
                    sender,
                    e
                }))
                {


                    try
                    {
                        // An empty title shows a message and returns before any property is
                        // changed.
                        if (String.IsNullOrEmpty(txtTitle.Text))
                        {
                            XtraMessageBox.Show(this,
                                                "Please enter an item title.",
                                                "Item title missing",
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Asterisk);
                            return;
                        }

                        // This tests the stored Rate, not the current text. Clicking OK moves
                        // focus off txtRate, so its Leave handler has parsed the text into Rate
                        // before this check.
                        if (Rate == decimal.Zero)
                        {
                            var msg = "Your tax rate is " + Rate.ToString(NumberFormat,
                                                                          CultureInfo.InvariantCulture) +
                                      " %. Are you sure that this is correct?";
                            // The default button is the third (Cancel), so pressing Enter
                            // dismisses the question without accepting zero. Any answer other than
                            // Yes moves focus back to the rate box and keeps the dialog open.
                            var res = XtraMessageBox.Show(this,
                                                          msg,
                                                          "Confirm tax rate",
                                                          MessageBoxButtons.YesNoCancel,
                                                          MessageBoxIcon.Question,
                                                          MessageBoxDefaultButton.Button3);
                            if (res != DialogResult.Yes)
                            {
                                txtRate.Focus();
                                return;
                            }
                        }

                        // The title and count are copied back only here. Setting DialogResult
                        // before Close makes ShowDialog return OK to the caller.
                        Description = txtTitle.Text;
                        ItemCount = (int) numCount.Value;
                        DialogResult = DialogResult.OK;
                        Close();
                    }
                    catch (Exception ex)
                    {
                        Program.HandleError(ex,
                                            Program.Severity.Medium);
                    }


                    return;
                }
            }
            else
            {

                try
                {
                    // Mirror of the traced branch above; keep both in step.
                    if (String.IsNullOrEmpty(txtTitle.Text))
                    {
                        XtraMessageBox.Show(this,
                                            "Please enter an item title.",
                                            "Item title missing",
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Asterisk);
                        return;
                    }

                    if (Rate == decimal.Zero)
                    {
                        var msg = "Your tax rate is " + Rate.ToString(NumberFormat,
                                                                      CultureInfo.InvariantCulture) +
                                  " %. Are you sure that this is correct?";
                        var res = XtraMessageBox.Show(this,
                                                      msg,
                                                      "Confirm tax rate",
                                                      MessageBoxButtons.YesNoCancel,
                                                      MessageBoxIcon.Question,
                                                      MessageBoxDefaultButton.Button3);
                        if (res != DialogResult.Yes)
                        {
                            txtRate.Focus();
                            return;
                        }
                    }

                    Description = txtTitle.Text;
                    ItemCount = (int) numCount.Value;
                    DialogResult = DialogResult.OK;
                    Close();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex,
                                        Program.Severity.Medium);
                }


                return;
            }
        }

        /// <summary>
        ///   Clean up any resources being used.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            // Disposes the designer container only when disposing is true, not from a finalizer,
            // then lets the base form release its own resources.
            if (Logger.ShouldTrace(new {
                traceLevel = LogEventLevel.Information,
            }))
            {

                using (Logger.TraceEnter(() => new {
                    traceLevel = LogEventLevel.Information,
                    disposing
                }))
                {


                    if (disposing && (components != null))
                    {
                        components.Dispose();
                    }
                    base.Dispose(disposing);


                    return;
                }
            }
            else
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);


                return;
            }
        }

        /// <summary>
        ///   Required designer variable.
        /// </summary>
        private IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            if (Logger.ShouldTrace(new {
                traceLevel = LogEventLevel.Information,
            }))
            {

                using (Logger.TraceEnter(() => new {
                    traceLevel = LogEventLevel.Information,
                }))
                {


                    var resources = new System.ComponentModel.ComponentResourceManager(typeof (DTCNewItem));
                    label1 = new System.Windows.Forms.Label();
                    label2 = new System.Windows.Forms.Label();
                    txtTitle = new System.Windows.Forms.TextBox();
                    txtRate = new System.Windows.Forms.TextBox();
                    btnCancel = new System.Windows.Forms.Button();
                    btnOK = new System.Windows.Forms.Button();
                    numCount = new System.Windows.Forms.NumericUpDown();
                    label3 = new System.Windows.Forms.Label();
                    ((ISupportInitialize)(numCount)).BeginInit();
                    SuspendLayout();
                    // 
                    // label1
                    // 
                    label1.AutoSize = true;
                    label1.Location = new Point(12,
                                                15);
                    label1.Name = "label1";
                    label1.Size = new Size(34,
                                           13);
                    label1.TabIndex = 0;
                    label1.Text = "Title :";
                    // 
                    // label2
                    // 
                    label2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                    label2.AutoSize = true;
                    label2.Location = new Point(325,
                                                15);
                    label2.Name = "label2";
                    label2.Size = new Size(80,
                                           13);
                    label2.TabIndex = 2;
                    label2.Text = "Tax Rate (%) :";
                    // 
                    // txtTitle
                    // 
                    txtTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                    txtTitle.Location = new Point(51,
                                                  12);
                    txtTitle.Name = "txtTitle";
                    txtTitle.Size = new Size(268,
                                             21);
                    txtTitle.TabIndex = 1;
                    txtTitle.Leave += txtTitle_Leave;
                    // 
                    // txtRate
                    // 
                    txtRate.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                    txtRate.Location = new Point(405,
                                                 12);
                    txtRate.Name = "txtRate";
                    txtRate.Size = new Size(80,
                                            21);
                    txtRate.TabIndex = 3;
                    txtRate.KeyDown += txtRate_KeyDown;
                    txtRate.KeyPress += txtRate_KeyPress;
                    txtRate.Leave += txtRate_Leave;
                    // 
                    // btnCancel
                    // 
                    btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                    btnCancel.DialogResult = DialogResult.Cancel;
                    btnCancel.Location = new Point(542,
                                                   38);
                    btnCancel.Name = "btnCancel";
                    btnCancel.Size = new Size(75,
                                              23);
                    btnCancel.TabIndex = 7;
                    btnCancel.Text = "C&ancel";
                    btnCancel.UseVisualStyleBackColor = true;
                    // 
                    // btnOK
                    // 
                    btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                    btnOK.Location = new Point(461,
                                               38);
                    btnOK.Name = "btnOK";
                    btnOK.Size = new Size(75,
                                          23);
                    btnOK.TabIndex = 6;
                    btnOK.Text = "&OK";
                    btnOK.UseVisualStyleBackColor = true;
                    btnOK.Click += btnOK_Click;
                    // 
                    // numCount
                    // 
                    numCount.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                    numCount.Location = new Point(567,
                                                  12);
                    numCount.Minimum = new decimal(new [] {1, 0, 0, 0});
                    numCount.Name = "numCount";
                    numCount.Size = new Size(50,
                                             21);
                    numCount.TabIndex = 5;
                    numCount.TextAlign = HorizontalAlignment.Right;
                    numCount.Value = new decimal(new [] {1, 0, 0, 0});
                    // 
                    // label3
                    // 
                    label3.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                    label3.AutoSize = true;
                    label3.Location = new Point(491,
                                                15);
                    label3.Name = "label3";
                    label3.Size = new Size(74,
                                           13);
                    label3.TabIndex = 4;
                    label3.Text = "No. of Items :";
                    // 
                    // DTCNewItem
                    // 
                    AutoScaleDimensions = new SizeF(6F,
                                                    13F);
                    AutoScaleMode = AutoScaleMode.Font;
                    CancelButton = btnCancel;
                    ClientSize = new Size(629,
                                          73);
                    Controls.Add(numCount);
                    Controls.Add(label3);
                    Controls.Add(btnOK);
                    Controls.Add(btnCancel);
                    Controls.Add(txtRate);
                    Controls.Add(txtTitle);
                    Controls.Add(label2);
                    Controls.Add(label1);
                    MaximizeBox = false;
                    MaximumSize = new Size(1024,
                                           112);
                    MinimizeBox = false;
                    MinimumSize = new Size(639,
                                           105);
                    Name = "DTCNewItem";
                    StartPosition = FormStartPosition.CenterParent;
                    Text = "New DTC Item";
                    Load += DTCItem_Load;
                    ((ISupportInitialize)(numCount)).EndInit();
                    ResumeLayout(false);
                    PerformLayout();
                }


                return;
            }
            else
            {
                new System.ComponentModel.ComponentResourceManager(typeof (DTCNewItem));
                label1 = new System.Windows.Forms.Label();
                label2 = new System.Windows.Forms.Label();
                txtTitle = new System.Windows.Forms.TextBox();
                txtRate = new System.Windows.Forms.TextBox();
                btnCancel = new System.Windows.Forms.Button();
                btnOK = new System.Windows.Forms.Button();
                numCount = new System.Windows.Forms.NumericUpDown();
                label3 = new System.Windows.Forms.Label();
                ((ISupportInitialize)(numCount)).BeginInit();
                SuspendLayout();
                // 
                // label1
                // 
                label1.AutoSize = true;
                label1.Location = new Point(12,
                                            15);
                label1.Name = "label1";
                label1.Size = new Size(34,
                                       13);
                label1.TabIndex = 0;
                label1.Text = "Title :";
                // 
                // label2
                // 
                label2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                label2.AutoSize = true;
                label2.Location = new Point(325,
                                            15);
                label2.Name = "label2";
                label2.Size = new Size(80,
                                       13);
                label2.TabIndex = 2;
                label2.Text = "Tax Rate (%) :";
                // 
                // txtTitle
                // 
                txtTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                txtTitle.Location = new Point(51,
                                              12);
                txtTitle.Name = "txtTitle";
                txtTitle.Size = new Size(268,
                                         21);
                txtTitle.TabIndex = 1;
                txtTitle.Leave += txtTitle_Leave;
                // 
                // txtRate
                // 
                txtRate.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                txtRate.Location = new Point(405,
                                             12);
                txtRate.Name = "txtRate";
                txtRate.Size = new Size(80,
                                        21);
                txtRate.TabIndex = 3;
                txtRate.KeyDown += txtRate_KeyDown;
                txtRate.KeyPress += txtRate_KeyPress;
                txtRate.Leave += txtRate_Leave;
                // 
                // btnCancel
                // 
                btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                btnCancel.DialogResult = DialogResult.Cancel;
                btnCancel.Location = new Point(542,
                                               38);
                btnCancel.Name = "btnCancel";
                btnCancel.Size = new Size(75,
                                          23);
                btnCancel.TabIndex = 7;
                btnCancel.Text = "C&ancel";
                btnCancel.UseVisualStyleBackColor = true;
                // 
                // btnOK
                // 
                btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                btnOK.Location = new Point(461,
                                           38);
                btnOK.Name = "btnOK";
                btnOK.Size = new Size(75,
                                      23);
                btnOK.TabIndex = 6;
                btnOK.Text = "&OK";
                btnOK.UseVisualStyleBackColor = true;
                btnOK.Click += btnOK_Click;
                // 
                // numCount
                // 
                numCount.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                numCount.Location = new Point(567,
                                              12);
                numCount.Minimum = new decimal(new [] {1, 0, 0, 0});
                numCount.Name = "numCount";
                numCount.Size = new Size(50,
                                         21);
                numCount.TabIndex = 5;
                numCount.TextAlign = HorizontalAlignment.Right;
                numCount.Value = new decimal(new [] {1, 0, 0, 0});
                // 
                // label3
                // 
                label3.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                label3.AutoSize = true;
                label3.Location = new Point(491,
                                            15);
                label3.Name = "label3";
                label3.Size = new Size(74,
                                       13);
                label3.TabIndex = 4;
                label3.Text = "No. of Items :";
                // 
                // DTCNewItem
                // 
                AutoScaleDimensions = new SizeF(6F,
                                                13F);
                AutoScaleMode = AutoScaleMode.Font;
                CancelButton = btnCancel;
                ClientSize = new Size(629,
                                      73);
                Controls.Add(numCount);
                Controls.Add(label3);
                Controls.Add(btnOK);
                Controls.Add(btnCancel);
                Controls.Add(txtRate);
                Controls.Add(txtTitle);
                Controls.Add(label2);
                Controls.Add(label1);
                MaximizeBox = false;
                MaximumSize = new Size(1024,
                                       112);
                MinimizeBox = false;
                MinimumSize = new Size(639,
                                       105);
                Name = "DTCNewItem";
                StartPosition = FormStartPosition.CenterParent;
                Text = "New DTC Item";
                Load += DTCItem_Load;
                ((ISupportInitialize)(numCount)).EndInit();
                ResumeLayout(false);
                PerformLayout();


                return;
            }
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// Holds the item title. txtTitle_Leave trims it and btnOK_Click copies it into
        /// Description.
        /// </summary>
        private System.Windows.Forms.TextBox txtTitle;
        /// <summary>
        /// Free-text rate box, filtered per keystroke by the KeyDown/KeyPress pair and parsed into
        /// Rate when it loses focus.
        /// </summary>
        private System.Windows.Forms.TextBox txtRate;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        /// <summary>
        /// Count spinner whose Minimum and starting Value the designer sets to 1. It is read by
        /// btnOK_Click and numCount_Leave and set in Load.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numCount;
        private System.Windows.Forms.Label label3;

        #endregion
    }
}

/*
 * A WinForms text box that accepts only numeric input and routes Ctrl+V and Ctrl+C through its own
 * clipboard helpers. Each keystroke passes through two filters in order: OnKeyDown sets
 * _numericChar from the key code, then OnKeyPress reads it and also checks the actual character.
 * On focus enter and leave, a bracketed negative such as "(7)" becomes "-7", and an empty box
 * shows zero in the format fetched from the server. OnValidating checks the text with an
 * invariant-culture decimal parse and cancels the focus change with a message when the check
 * fails.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using DevExpress.XtraEditors;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.Components
{
    public class NumericTextBox : TextBox
    {
        /// <summary>
        /// Format string for showing zero when the box is empty. It stays empty until
        /// OnCreateControl loads it at run time, and with an empty format zero prints as "0".
        /// </summary>
        private string _numberFormat;
        /// <summary>
        /// Passes OnKeyDown's verdict on the current key to the OnKeyPress that follows it.
        /// </summary>
        private bool _numericChar;

        #region Event Handlers
        #region Private Event Handlers
        #region # DoCopy() ...
        /// <summary>
        /// Copies the whole Text, not just the selection. Returning false on an empty box lets
        /// Ctrl+C fall through to the digit filter.
        /// </summary>
        private bool DoCopy()
        {
            try
            {
                if (string.IsNullOrEmpty(Text)) return false;
                Clipboard.SetText(Text);
                return true;
            }
            catch { throw; }
        }
        #endregion
        #region # DoPaste() ...
        private bool DoPaste()
        {
            try
            {
                if (!Clipboard.ContainsText() || ReadOnly) return false;

                var myText = Clipboard.GetText();
                // Removes every space, not only the outer ones, so " 1 234,5 " becomes "1234,5".
                myText = myText.Trim().Replace(" ", "");

                // A lone comma within the last three characters is read as a decimal separator:
                // "1234,56" has its comma at index 4 and 4 >= 7-3, so it becomes "1234.56". In
                // "1,234" the comma sits at index 1, and 1 >= 2 fails, so the text is left as it
                // is.
                if (myText.IndexOf(",", StringComparison.InvariantCulture) == myText.LastIndexOf(",", StringComparison.InvariantCulture)
                    && myText.LastIndexOf(",", StringComparison.InvariantCulture) >= myText.Length - 3)
                    myText = myText.Replace(",", ".");

                // The pasted text replaces the selection without passing through the key filters.
                SelectedText = myText;
                SelectionStart += myText.Length;
                SelectionLength = 0;
                return true;
            }
            catch { throw; }
        }
        #endregion
        #endregion
        #region Protected Event Handlers
        #region # OnCreateControl() ...
        protected override void OnCreateControl()
        {
            try
            {
                base.OnCreateControl();
                // Skipped in design mode, so the designer never makes the server call.
                if (!DesignMode) _numberFormat = Utils.ServerGetCall<string>("Global/CreateNumberFormat");
            }
            catch { throw; }
        }
        #endregion
        #region # OnKeyDown() ...
        protected override void OnKeyDown(KeyEventArgs e)
        {
            try
            {
                base.OnKeyDown(e);

                //Ctrl + V (paste) & Ctrl + C (Copy) 
                var key = e.KeyData & Keys.KeyCode;
                // The modifiers must equal exactly Control, so Ctrl+Shift+V does not count as
                // paste.
                if ((e.KeyData & Keys.Modifiers) == Keys.Control)
                {
                    if (key == Keys.V)
                    {
                        // The method returns whatever the paste result, so Ctrl+V never reaches
                        // the digit check below.
                        DoPaste();
                        return;
                    }

                    // DoCopy returns false only for an empty box, so Ctrl+C with text stops here.
                    if (key == Keys.C)
                    {
                        var result = DoCopy();
                        if (result) return;
                    }
                }

                //Only Number keys
                _numericChar = true;
                // These range checks rely on D0–D9 and NumPad0–NumPad9 being contiguous values in
                // the Keys enum.
                if (e.KeyCode < Keys.D0 || e.KeyCode > Keys.D9)
                {
                    //Verifying Key Pressty is from Number Pad (Ex: 0 - Numbad0, 1 - Numpad 1, etc)
                    if (e.KeyCode < Keys.NumPad0 || e.KeyCode > Keys.NumPad9)
                    {
                        // Shift+9 and Shift+0 still pass this check because their KeyCode is D9 or
                        // D0, which lets "(" and ")" reach OnKeyPress.
                        if (e.KeyCode != Keys.Back
                            && e.KeyCode != Keys.Decimal
                            && e.KeyCode != Keys.OemPeriod
                            && e.KeyCode != Keys.Subtract
                            && e.KeyCode != Keys.OemMinus
                            && e.KeyCode != Keys.Oemcomma
                            )
                        {
                            _numericChar = false;
                        }
                    }
                }
            }
            catch { throw; }
        }
        #endregion
        #region # OnKeyPress() ...
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            try
            {
                base.OnKeyPress(e);
                // A key OnKeyDown rejected is swallowed here. Allowed key codes still need an
                // allowed character, so Shift+5 ('%') is blocked. (char)8 is backspace.
                if (!_numericChar)
                {
                    e.Handled = true;
                    return;
                }

                if ((e.KeyChar >= '0' && e.KeyChar <= '9')
                    || e.KeyChar == ',' || e.KeyChar == '.' || e.KeyChar == '-' || e.KeyChar == '(' || e.KeyChar == ')' || e.KeyChar == (char)8)
                    return;

                e.Handled = true;
            }
            catch { throw; }
        }
        #endregion
        #region # OnEnter() ...
        protected override void OnEnter(EventArgs e)
        {
            try
            {
                // "(12.5)" becomes "-12.5". Empty text or a bare "-" becomes zero in
                // _numberFormat.
                var value = Text.Replace("(", "-").Replace(")", string.Empty);

                if (string.IsNullOrEmpty(value) || value == "-")
                    Text = 0.ToString(_numberFormat, CultureInfo.InvariantCulture);
                else
                    Text = value;

                base.OnEnter(e);
            }
            catch { throw; }
        }
        #endregion
        #region # OnLeave() ...
        /// <summary>
        /// Applies the same normalisation as OnEnter when focus leaves.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            try
            {
                var value = Text.Replace("(", "-").Replace(")", string.Empty);

                if (string.IsNullOrEmpty(value) || value == "-")
                    Text = 0.ToString(_numberFormat, CultureInfo.InvariantCulture);
                else
                    Text = value;

                base.OnLeave(e);
            }
            catch { throw; }
        }
        #endregion
        #region # OnValidating() ...
        protected override void OnValidating(CancelEventArgs e)
        {
            try
            {
                base.OnValidating(e);
                // Empty text or a bare "-" counts as valid and is not parsed.
                var text = Text;
                if (string.IsNullOrEmpty(text) || text == "-")
                    return;

                var newText = text;
                if (newText.StartsWith("(", StringComparison.InvariantCulture))
                {
                    if (!newText.EndsWith(")", StringComparison.InvariantCulture))
                    {
                        XtraMessageBox.Show("The number format is incorrect.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        e.Cancel = true;
                        return;
                    }

                    // The code strips the outer brackets and checks the remainder, so "(12.5)"
                    // gives "12.5", which is parsed as "-12.5". "(-3)" is rejected as a double
                    // negative.
                    newText = newText.Remove(0, 1);
                    newText = newText.Remove(newText.Length - 1, 1);
                    if (newText.StartsWith("-", StringComparison.InvariantCulture))
                    {
                        XtraMessageBox.Show("The number format is incorrect.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        e.Cancel = true;
                        return;
                    }

                    text = "-" + newText;
                }
                else if (newText.EndsWith(")", StringComparison.InvariantCulture))
                {
                    XtraMessageBox.Show("The number format is incorrect.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    e.Cancel = true;
                    return;
                }

                // The parse result is discarded and Text is not changed. FormatException gets the
                // format message, and any other failure shows its own message, for example
                // overflow on a value beyond the decimal range.
                try { decimal.Parse(text, CultureInfo.InvariantCulture); }
                catch (FormatException)
                {
                    XtraMessageBox.Show("The number format is incorrect.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    e.Cancel = true;
                }
                catch (Exception exception)
                {
                    XtraMessageBox.Show("An error has occurred:\r\n" + exception.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    e.Cancel = true;
                }
            }
            catch { throw; }
        }
        #endregion
        #endregion
        #endregion
        #region Constructors, Destructors ...
        #region # NumericTextBox() ...
        public NumericTextBox()
        {
            // Starts with an empty format and numeric input allowed until the first key is judged.
            _numberFormat = string.Empty;
            _numericChar = true;
        }
        #endregion
        #endregion
        #region Private Fields ...
        /// <summary>
        /// Static logger shared by all instances.
        /// </summary>
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(NumericTextBox));
        #endregion
    }
}

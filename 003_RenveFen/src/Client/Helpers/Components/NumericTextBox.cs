/*
 * Restricts a Windows Forms text box to numeric input and normalises its text. Key filtering is
 * split between OnKeyDown, which sets _numericChar, and OnKeyPress, which reads it for the same
 * keystroke, so the two must run in that order. Ctrl+C and Ctrl+V go to the clipboard helpers, and
 * pasted text has its spaces stripped. Parentheses are treated as an accounting-style negative and
 * turned into a leading minus on entry, on exit and during validation. The format for the zero
 * shown in an empty box comes from a server call made once the control is created at runtime.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Extensions;

namespace RenveFen.Client.Helpers.Components
{
    public class NumericTextBox : TextBox
    {

        #region Variables

        /// <summary>
        /// Format string for the zero written into an empty box or one holding only '-'; while it
        /// is still empty, 0 formats as "0".
        /// </summary>
        private String _numberFormat = String.Empty;

        /// <summary>
        /// Set by OnKeyDown and read by OnKeyPress for the same keystroke; false makes OnKeyPress
        /// swallow the character.
        /// </summary>
        private Boolean _numericChar = true;


        
        /// <summary>
        /// Shared by every instance; each method pairs TraceEnter with TraceLeave, and on an
        /// exception it logs the exception and rethrows it unchanged.
        /// </summary>
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(NumericTextBox));


        #endregion
        #region Methods
        #region Constructors
        public NumericTextBox() : base()
        {
        }

        #endregion

        private Boolean DoCopy()
        {
            _logger.TraceEnter();
            try
            {
                // An empty box returns false, so OnKeyDown does not treat Ctrl+C as handled and
                // carries on with its normal key checks.
                if (String.IsNullOrEmpty(this.Text))
                    return _logger.TraceLeave(false);
                Clipboard.SetText(this.Text);
                return _logger.TraceLeave(true);
            }
            catch (Exception ex)
            {
                _logger.TraceLeave(ex);
                throw;
            }
        }

        private Boolean DoPaste()
        {
            _logger.TraceEnter();
            try
            {
                // Check to see if the clipboard contains text, 
                if (Clipboard.ContainsText() == false || this.ReadOnly)
                    return _logger.TraceLeave(false);

                // Get the text in the clipboard, and remove any blank 
                // spaces, this cleans out any wayward movements.
                var clipText = Clipboard.GetText();
                // After this, a single comma within the last three characters becomes a decimal
                // point. For example, "1 234,56" becomes "1234,56", whose comma at index 4
                // satisfies 4 >= 7 - 3, giving "1234.56"; "1,234" keeps its comma because 1 < 5 -
                // 3.
                clipText = clipText.Trim().Replace(" ", "");

                // Fixes issues where ',' is not converted to '.'.
                if (clipText.IndexOf(",", StringComparison.InvariantCulture) == clipText.LastIndexOf(",", StringComparison.InvariantCulture) && clipText.LastIndexOf(",", StringComparison.InvariantCulture) >= clipText.Length - 3)
                    clipText = clipText.Replace(",", ".");

                // Shift focus to end of string.
                SelectedText = clipText;
                // Assigning SelectedText replaces the selection at the caret, and moving
                // SelectionStart by the pasted length places the caret after the inserted text.
                SelectionStart += clipText.Length;

                SelectionLength = 0;
                return _logger.TraceLeave(true);
            }
            catch (Exception ex)
            {
                _logger.TraceLeave(ex);
                throw;
            }
        }

        protected override void OnCreateControl()
        {
            _logger.TraceEnter();
            try
            {
                base.OnCreateControl();
                if (!this.DesignMode)
                {
                    // This runs only at runtime; in the designer _numberFormat stays empty.
                    _numberFormat = Utils.ServerGetCall<string>("Global/CreateNumberFormat", null);
                }
            }
            catch (Exception ex)
            {
                _logger.TraceLeave(ex);
                throw;
            }

            _logger.TraceLeave();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            _logger.TraceEnter(e);
            try
            {
                base.OnKeyDown(e);
                // Strips the modifier bits so that Ctrl+V compares as plain V.
                Keys key = e.KeyData & Keys.KeyCode;

                // Hook Ctrl+C and Ctrl+V, as default values do not work for custom controls.
                if ((e.KeyData & Keys.Modifiers) == Keys.Control)
                {
                    if (key == Keys.V)
                    {
                        DoPaste();
                        _logger.TraceLeave();
                        return;
                    }

                    else if (key == Keys.C)
                        if (DoCopy())
                        {
                            _logger.TraceLeave();
                            return;
                        }
                }

                // Reset on every key, so that an earlier rejected key does not block this one.
                _numericChar = true;

                // Top-row digits pass even with Shift held, so Shift+9 and Shift+0 reach
                // OnKeyPress as '(' and ')'. OnKeyPress accepts those two and drops other shifted
                // characters such as '!'.
                if (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9)
                {
                    _logger.TraceLeave();
                    return;
                }

                if (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9)
                {
                    _logger.TraceLeave();
                    return;
                }

                // Backspace, the decimal point, minus and comma keys stay allowed; any other key,
                // such as a letter or Space, marks this keystroke for rejection.
                if (
                    e.KeyCode != Keys.Back && e.KeyCode != Keys.Decimal && e.KeyCode != Keys.OemPeriod &&
                    e.KeyCode != Keys.Subtract && e.KeyCode != Keys.OemMinus && e.KeyCode != Keys.Oemcomma
                )
                    _numericChar = false;
            }
            catch (Exception ex)
            {
                _logger.TraceLeave(ex);
                throw;
            }

            _logger.TraceLeave();
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            _logger.TraceEnter(e);
            try
            {
                base.OnKeyPress(e);
                // The character comes from a key that OnKeyDown rejected.
                if (_numericChar == false)
                {
                    e.Handled = true;
                    _logger.TraceLeave();
                    return;
                }

                // Is this a number?
                if (e.KeyChar >= '0' && e.KeyChar <= '9')
                {
                    _logger.TraceLeave();
                    return;
                }

                // Is this any other char than the accepted other 6?
                if (
                    e.KeyChar != ',' && e.KeyChar != '.' && e.KeyChar != '-' && e.KeyChar != '(' && e.KeyChar != ')' &&
                    e.KeyChar != 0x8
                )
                    e.Handled = true;
            }
            catch (Exception ex)
            {
                _logger.TraceLeave(ex);
                throw;
            }

            _logger.TraceLeave();
        }

        protected override void OnEnter(EventArgs e)
        {
            _logger.TraceEnter(e);
            try
            {
                // For example, "(12.50)" becomes "-12.50". Empty text becomes zero in
                // _numberFormat, and so does "()", which turns into a lone "-".
                String value = this.Text.Replace("(", "-").Replace(")", String.Empty);
                if (String.IsNullOrEmpty(value) || value == "-") this.Text = 0.ToString(_numberFormat, CultureInfo.InvariantCulture);
                else this.Text = value;

                base.OnEnter(e);
            }
            catch (Exception ex)
            {
                _logger.TraceLeave(ex);
                throw;
            }

            _logger.TraceLeave();
        }

        protected override void OnLeave(EventArgs e)
        {
            _logger.TraceEnter(e);
            try
            {
                // Same normalisation as OnEnter, done before base.OnLeave, so Leave handlers see
                // the converted text.
                String value = this.Text.Replace("(", "-").Replace(")", String.Empty);
                if (String.IsNullOrEmpty(value) || value == "-") this.Text = 0.ToString(_numberFormat, CultureInfo.InvariantCulture);
                else this.Text = value;

                base.OnLeave(e);
            }
            catch (Exception ex)
            {
                _logger.TraceLeave(ex);
                throw;
            }

            _logger.TraceLeave();
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            _logger.TraceEnter(e);
            try
            {
                base.OnValidating(e);

                var text = this.Text;
                // Empty text or a lone '-' passes validation untouched.
                if (String.IsNullOrEmpty(text) || text == "-")
                {
                    _logger.TraceLeave();
                    return;
                }

                // Only this local copy is rewritten; validation never changes this.Text.
                String refinedText = text;
                if (refinedText.StartsWith("(", StringComparison.InvariantCulture))
                {
                    // "(5)" is accepted and becomes "-5". "(5" fails here, "(-5)" fails below as a
                    // double negative, and "5)" fails in the else branch.
                    if (!refinedText.EndsWith(")", StringComparison.InvariantCulture))
                    {
                        DevExpress.XtraEditors.XtraMessageBox.Show("The number format is incorrect.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        e.Cancel = true;
                        _logger.TraceLeave();
                        return;
                    }
                    refinedText = refinedText.Remove(0, 1);
                    refinedText = refinedText.Remove(refinedText.Length - 1, 1);

                    if (refinedText.StartsWith("-", StringComparison.InvariantCulture))
                    {
                        DevExpress.XtraEditors.XtraMessageBox.Show("The number format is incorrect.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        e.Cancel = true;
                        _logger.TraceLeave();
                        return;
                    }
                    text = "-" + refinedText;
                }
                else if (refinedText.EndsWith(")", StringComparison.InvariantCulture))
                {
                    DevExpress.XtraEditors.XtraMessageBox.Show("The number format is incorrect.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    e.Cancel = true;
                    _logger.TraceLeave();
                    return;
                }

                decimal? value;
                // CompleteTryParse decides whether the normalised text counts as a decimal; on
                // success validation ends without cancelling.
                if (text.CompleteTryParse(out value))
                {
                    _ = value.Value;
                    _logger.TraceLeave();
                    return;
                }

                // Validation is not cancelled here, as that caused an endless loop.
                feedbackMessages.FeedbackToUser(text);
            }
            catch (Exception ex)
            {
                _logger.TraceLeave(ex);
                throw;
            }

            _logger.TraceLeave();
        }

        #endregion
    }
}

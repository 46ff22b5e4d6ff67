/*
 * Restricts a tool strip text box to numeric input, either whole numbers or decimals depending on
 * IntegersOnly. Filtering happens in two steps that share the _numericChar flag: OnKeyDown
 * classifies each physical key, and OnKeyPress, which follows it for the same keystroke,
 * suppresses the character when the key was rejected or the character is outside the allowed set.
 * Ctrl+V and Ctrl+C are routed to DoPaste and DoCopy, which normalise pasted text and copy the
 * whole box. OnValidating checks the final text when focus leaves, accepting accounting-style
 * parentheses as a minus sign, and cancels validation with a message when the text does not parse.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Extensions;

namespace RenveFen.Client.Helpers.Components
{
    public class ToolStripNumericTextBox : ToolStripTextBox
    {
        #region Private static fields

        private static readonly LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(ToolStripNumericTextBox));

        #endregion Private static fields

        #region Private instance fields

        /// <summary>
        /// Written by OnKeyDown and read by the OnKeyPress that follows for the same keystroke;
        /// true means the key passed the key-code test.
        /// </summary>
        private bool _numericChar = true;
        /// <summary>
        /// Matches the DefaultValue(true) on IntegersOnly, so the designer omits the property when
        /// it is left on.
        /// </summary>
        private bool _integersOnly = true;

        #endregion Private instance fields

        #region Public constructors

        public ToolStripNumericTextBox()
        {
        }

        #endregion Public constructors

        #region Public instance properties

        /// <summary>
        /// Browsable so the property shows in the designer grid; switching it on also trims the
        /// current text to an integer through the setter.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(true)]
        public bool IntegersOnly
        {
            get
            {
                var methodName = $"get_{nameof(IntegersOnly)}()";
                var traceLevel = new[] { Tuple.Create("traceLevel", "3") };
                long timestamp = default;
                if (_log.ShouldTrace(methodName, traceLevel, null, null))
                {
                    _log.TraceEnter(methodName, traceLevel, null, null);
                    timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                bool returnValue;
                try
                {
                    returnValue = _integersOnly;
                }
                catch (Exception exception)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    if (_log.ShouldTrace(methodName, traceLevel, exceptionNames, exceptionValues))
                    {
                        _log.TraceLeave(methodName, traceLevel, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                // A one-element name array holding null is paired with the return value for the
                // leave record.
                var returnNames = new string[] { null };
                var returnValues = new object[] { returnValue };
                if (_log.ShouldTrace(methodName, traceLevel, returnNames, returnValues))
                {
                    _log.TraceLeave(methodName, traceLevel, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
                }
                return returnValue;
            }

            set
            {
                var methodName = $"set_{nameof(IntegersOnly)}({nameof(Boolean)})";
                var parameterNames = new[] { nameof(value) };
                var parameterValues = new object[] { value };
                var traceLevel = new[] { Tuple.Create("traceLevel", "3") };
                long timestamp = default;
                if (_log.ShouldTrace(methodName, traceLevel, parameterNames, parameterValues))
                {
                    _log.TraceEnter(methodName, traceLevel, parameterNames, parameterValues);
                    timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                try
                {
                    _integersOnly = value;
                    if (_integersOnly)
                    {
                        // double.TryParse here uses the current culture. Math.Truncate rounds
                        // toward zero, so "12.7" becomes "12" and "-3.9" becomes "-3"; text that
                        // does not parse, such as "abc", is cleared. Setting the property to false
                        // leaves the text as it is.
                        Text = double.TryParse(Text, out double d) ? Math.Truncate(d).ToString() : string.Empty;
                    }
                }
                catch (Exception exception)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    if (_log.ShouldTrace(methodName, traceLevel, exceptionNames, exceptionValues))
                    {
                        _log.TraceLeave(methodName, traceLevel, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                if (_log.ShouldTrace(methodName, traceLevel, null, null))
                {
                    _log.TraceLeave(methodName, traceLevel, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        #endregion Public instance properties

        #region Protected instance methods

        protected override void OnKeyDown(KeyEventArgs e)
        {
            var methodName = $"{nameof(OnKeyDown)}({nameof(KeyEventArgs)})";
            var parameterNames = new[] { nameof(e) };
            var parameterValues = new object[] { e };
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            long timestamp = default;
            if (_log.ShouldTrace(methodName, traceLevel, parameterNames, parameterValues))
            {
                _log.TraceEnter(methodName, traceLevel, parameterNames, parameterValues);
                timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // The base handler runs first, so KeyDown subscribers see the key before it is
                // classified.
                base.OnKeyDown(e);
                // Masks off Shift, Ctrl and Alt so only the key code is compared.
                Keys theKey = e.KeyData & Keys.KeyCode;
                var handled = false;
                // Equality, not a bit test, so only Ctrl on its own matches; Ctrl+Shift+V falls
                // through to the numeric test.
                if ((e.KeyData & Keys.Modifiers) == Keys.Control)
                {
                    // Control+V: paste
                    if (theKey == Keys.V)
                    {
                        // Ctrl+V counts as handled whatever DoPaste returns, so the key skips the
                        // numeric classification below.
                        DoPaste();
                        handled = true;
                    }
                    else if (theKey == Keys.C)
                    {
                        // Ctrl+C is handled only when something was copied; with an empty box it
                        // falls through and is classified like any other key.
                        if (DoCopy())
                        {
                            handled = true;
                        }
                    }
                }

                // On a handled shortcut _numericChar is not touched, so it keeps the value from
                // the previous classified key.
                if (!handled)
                {
                    // Reset for every unhandled key, so a rejection never carries over to the next
                    // keystroke.
                    _numericChar = true;
                    // Both the top-row and numeric-pad digit ranges pass. Shift is not checked
                    // here, so on a US layout Shift+9 still has KeyCode D9 and passes; OnKeyPress
                    // then decides on the actual character '('.
                    if ((e.KeyCode < Keys.D0 || e.KeyCode > Keys.D9) && (e.KeyCode < Keys.NumPad0 || e.KeyCode > Keys.NumPad9))
                    {
                        if (_integersOnly)
                        {
                            // Integer mode lets through Backspace and both minus keys; any other
                            // key, such as a letter or the period, marks the keystroke
                            // non-numeric.
                            if (e.KeyCode != Keys.Back && e.KeyCode != Keys.Subtract && e.KeyCode != Keys.OemMinus)
                            {
                                _numericChar = false;
                            }
                        }

                        // It's not a digit, nor back key, nor decimal, nor subtract
                        else if (e.KeyCode != Keys.Back && e.KeyCode != Keys.Decimal && e.KeyCode != Keys.OemPeriod && e.KeyCode != Keys.Subtract && e.KeyCode != Keys.OemMinus && e.KeyCode != Keys.Oemcomma)
                        {
                            _numericChar = false;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_log.ShouldTrace(methodName, traceLevel, exceptionNames, exceptionValues))
                {
                    _log.TraceLeave(methodName, traceLevel, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (_log.ShouldTrace(methodName, traceLevel, null, null))
            {
                _log.TraceLeave(methodName, traceLevel, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            var methodName = $"{nameof(OnKeyPress)}({nameof(KeyPressEventArgs)})";
            var parameterNames = new[] { nameof(e) };
            var parameterValues = new object[] { e };
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            long timestamp = default;
            if (_log.ShouldTrace(methodName, traceLevel, parameterNames, parameterValues))
            {
                _log.TraceEnter(methodName, traceLevel, parameterNames, parameterValues);
                timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                base.OnKeyPress(e);
                // A key rejected in OnKeyDown suppresses its character whatever it is. Keys that
                // produce no character, such as arrows, never raise KeyPress, so rejecting them in
                // OnKeyDown does not stop navigation.
                if (!_numericChar)
                {
                    e.Handled = true;
                }
                else if (e.KeyChar < '0' || e.KeyChar > '9')
                {
                    // Second filter, on the produced character: digits always pass, and integer
                    // mode also allows '-', '(', ')' and backspace. So Shift+8 on a US layout
                    // (KeyCode D8, character '*') passes OnKeyDown but is suppressed here.
                    if (_integersOnly)
                    {
                        if (e.KeyChar != '-' && e.KeyChar != '(' && e.KeyChar != ')' && e.KeyChar != '\b')
                        {
                            e.Handled = true;
                        }
                    }
                    else if (e.KeyChar != ',' && e.KeyChar != '.' && e.KeyChar != '-' && e.KeyChar != '(' && e.KeyChar != ')' && e.KeyChar != '\b')
                    {
                        // Decimal mode adds ',' and '.' to the characters let through; how many
                        // separators are typed is not limited here, only checked at validation.
                        e.Handled = true;
                    }
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_log.ShouldTrace(methodName, traceLevel, exceptionNames, exceptionValues))
                {
                    _log.TraceLeave(methodName, traceLevel, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (_log.ShouldTrace(methodName, traceLevel, null, null))
            {
                _log.TraceLeave(methodName, traceLevel, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            var methodName = $"{nameof(OnValidating)}({nameof(CancelEventArgs)})";
            var parameterNames = new[] { nameof(e) };
            var parameterValues = new object[] { e };
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            long timestamp = default;
            if (_log.ShouldTrace(methodName, traceLevel, parameterNames, parameterValues))
            {
                _log.TraceEnter(methodName, traceLevel, parameterNames, parameterValues);
                timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                base.OnValidating(e);
                string s = Text;
                // Empty text and a lone "-" are accepted without parsing, so a user can leave a
                // half-typed negative number.
                if (!string.IsNullOrEmpty(s) && s != "-")
                {
                    var isFormatValid = true;
                    string s2 = s;
                    // Accounting-style negatives: "(12)" is stripped to "12" and checked as "-12".
                    // "(12", "12)" and "(-12)" are each rejected with a message.
                    if (s2.StartsWith("(", StringComparison.InvariantCulture))
                    {
                        if (!s2.EndsWith(")", StringComparison.InvariantCulture))
                        {
                            XtraMessageBox.Show($"The number format is incorrect.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            // Setting Cancel keeps focus in the box until the text is corrected.
                            e.Cancel = true;
                            isFormatValid = false;
                        }
                        else
                        {
                            s2 = s2.Remove(0, 1);
                            s2 = s2.Remove(s2.Length - 1, 1);
                            if (s2.StartsWith("-", StringComparison.InvariantCulture))
                            {
                                XtraMessageBox.Show($"The number format is incorrect.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                e.Cancel = true;
                                isFormatValid = false;
                            }
                            else
                            {
                                // Only the local copy becomes "-12"; Text itself is not rewritten,
                                // so the parentheses stay in the box.
                                s = "-" + s2;
                            }
                        }
                    }
                    else if (s2.EndsWith(")", StringComparison.InvariantCulture))
                    {
                        XtraMessageBox.Show($"The number format is incorrect.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        e.Cancel = true;
                        isFormatValid = false;
                    }

                    if (isFormatValid)
                    {
                        try
                        {
                            if (_integersOnly)
                            {
                                // The parsed value is discarded; only whether int.Parse throws
                                // matters. Under invariant culture "1.5" and "1,000" throw
                                // FormatException, while "3000000000" exceeds Int32.MaxValue and
                                // throws OverflowException, which lands in the general catch
                                // below.
                                _ = int.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
                            }
                            else if (s.ToString().CompleteTryParse(out decimal? t))
                            {
                                // The decimal from CompleteTryParse is read and discarded; a true
                                // result is the whole check.
                                _ = t.Value;
                            }
                            else
                            {
                                // When CompleteTryParse returns false the text is handed to
                                // FeedbackToUser, and this branch does not set e.Cancel.
                                feedbackMessages.FeedbackToUser(s.ToString());
                            }
                        }
                        catch (FormatException)
                        {
                            // The message box caption is the rejected text itself.
                            XtraMessageBox.Show($"The number format is incorrect.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            e.Cancel = true;
                        }
                        catch (Exception exception2)
                        {
                            // Any other parse failure, such as overflow, shows its message and
                            // also keeps focus.
                            XtraMessageBox.Show($"An error has occurred:\r\n{exception2.Message}", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            e.Cancel = true;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_log.ShouldTrace(methodName, traceLevel, exceptionNames, exceptionValues))
                {
                    _log.TraceLeave(methodName, traceLevel, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (_log.ShouldTrace(methodName, traceLevel, null, null))
            {
                _log.TraceLeave(methodName, traceLevel, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        #endregion Protected instance methods

        #region Private instance methods

        /// <summary>
        /// Copies the whole text, not just the selection, and returns true so the key is marked
        /// handled; an empty box copies nothing and returns false.
        /// </summary>
        private bool DoCopy()
        {
            var methodName = $"{nameof(DoCopy)}()";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            long timestamp = default;
            if (_log.ShouldTrace(methodName, traceLevel, null, null))
            {
                _log.TraceEnter(methodName, traceLevel, null, null);
                timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            bool returnValue;
            try
            {
                if (string.IsNullOrEmpty(Text))
                {
                    returnValue = false;
                }
                else
                {
                    // Clipboard access needs an STA thread, as the UI thread of a WinForms
                    // application is; a clipboard error is traced, rethrown and reaches OnKeyDown.
                    Clipboard.SetText(Text);
                    returnValue = true;
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_log.ShouldTrace(methodName, traceLevel, exceptionNames, exceptionValues))
                {
                    _log.TraceLeave(methodName, traceLevel, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var returnNames = new string[] { null };
            var returnValues = new object[] { returnValue };
            if (_log.ShouldTrace(methodName, traceLevel, returnNames, returnValues))
            {
                _log.TraceLeave(methodName, traceLevel, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return returnValue;
        }

        /// <summary>
        /// Replaces the selection with normalised clipboard text; when the clipboard holds no text
        /// or the box is read-only it returns false and leaves the text unchanged.
        /// </summary>
        private bool DoPaste()
        {
            var methodName = $"{nameof(DoPaste)}()";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            long timestamp = default;
            if (_log.ShouldTrace(methodName, traceLevel, null, null))
            {
                _log.TraceEnter(methodName, traceLevel, null, null);
                timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            bool returnValue;
            try
            {
                if (!Clipboard.ContainsText() || ReadOnly)
                {
                    returnValue = false;
                }
                else
                {
                    string s = Clipboard.GetText();
                    // Trims and removes every inner space, so " 1 234,5 " becomes "1234,5".
                    s = s.Trim().Replace(" ", "");
                    // A single comma within the last three characters is taken as a decimal comma:
                    // "1234,5" has its comma at index 4, and 4 >= 6 - 3, so it becomes "1234.5".
                    // "1,234" has it at index 1, below 5 - 3, so it stays and is read as a
                    // thousands separator. "1,2,3" has two commas and is left alone.
                    if (s.IndexOf(",", StringComparison.InvariantCulture) == s.LastIndexOf(",", StringComparison.InvariantCulture) && s.LastIndexOf(",", StringComparison.InvariantCulture) >= s.Length - 3)
                    {
                        s = s.Replace(",", ".");
                    }

                    if (_integersOnly)
                    {
                        // Float with AllowThousands under invariant culture accepts both "1,234"
                        // and "1234.5", and truncation turns each into "1234". Unparseable text
                        // becomes empty, which still deletes the selection when inserted. Decimal
                        // mode inserts the normalised text unchecked until OnValidating.
                        s = double.TryParse(s, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out double d) ? Math.Truncate(d).ToString() : string.Empty;
                    }

                    // SelectedText replaces the current selection, or inserts at the caret when
                    // nothing is selected; SelectionStart is then advanced by the inserted length
                    // and the selection cleared.
                    SelectedText = s;
                    SelectionStart += s.Length;
                    SelectionLength = 0;
                    returnValue = true;
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_log.ShouldTrace(methodName, traceLevel, exceptionNames, exceptionValues))
                {
                    _log.TraceLeave(methodName, traceLevel, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var returnNames = new string[] { null };
            var returnValues = new object[] { returnValue };
            if (_log.ShouldTrace(methodName, traceLevel, returnNames, returnValues))
            {
                _log.TraceLeave(methodName, traceLevel, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return returnValue;
        }
        #endregion Private instance methods
    }
}

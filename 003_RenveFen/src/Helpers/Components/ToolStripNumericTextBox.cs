/*
 * Restricts a tool strip text box to numeric input, either integers or decimals, as chosen by
 * IntegersOnly. Filtering happens in two steps for each keystroke: OnKeyDown sets _numericChar
 * from the key code, and OnKeyPress then drops the typed character if that flag is false or the
 * character is not allowed in the current mode. Ctrl+V and Ctrl+C are intercepted in OnKeyDown and
 * go through DoPaste and DoCopy, which normalise pasted text. OnValidating checks the final text,
 * reads "(n)" as a negative number, and cancels validation with a warning when the text does not
 * parse.
 */
#region using...

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Tracer.Serilog.Adapters;

#endregion

namespace RenveFen.Helpers.Components;

public class ToolStripNumericTextBox : ToolStripTextBox
{
    #region Private Members

    private static readonly LoggerAdapter _Logger = LogManagerAdapter.GetLogger(typeof(ToolStripNumericTextBox));

    /// <summary>
    /// Written by OnKeyDown and read by OnKeyPress for the same keystroke; false means that key's
    /// character is dropped.
    /// </summary>
    private bool _numericChar;
    private bool _integersOnly;

    #endregion Private Members

    public ToolStripNumericTextBox()
    {
        using (_Logger.BeginSemanticScope())
        {
            _numericChar = true;
            _integersOnly = true;
        }
    }

    #region Properties...

    [Browsable(true)]
    [DefaultValue(true)]
    public bool IntegersOnly
    {
        get
        {
            using (_Logger.BeginSemanticScope())
            {
                return _integersOnly;
            }
        }
        set
        {
            using (_Logger.BeginSemanticScope(nameof(value)))
            {
                _integersOnly = value;
                if (_integersOnly)
                {
                    // Switching integer mode on rewrites the current text, e.g. "12.9" becomes
                    // "12"; text that fails to parse is cleared.
                    Text = double.TryParse(Text, out double number) ? Math.Truncate(number).ToString() : string.Empty;
                }
            }
        }
    }
    #endregion Properties...

    #region Copy and Paste...

    private bool DoCopy()
    {
        using (_Logger.BeginSemanticScope())
        {
            // Returning false on empty text lets OnKeyDown continue with its normal key handling.
            if (string.IsNullOrEmpty(Text)) return false;
            Clipboard.SetText(Text);
            return true;
        }
    }


    private bool DoPaste()
    {
        using (_Logger.BeginSemanticScope())
        {
            if (!Clipboard.ContainsText() || ReadOnly) return false;

            string sText = Clipboard.GetText();
            // All spaces are removed, not only at the ends, so "1 234,5" becomes "1234,5".
            sText = sText.Trim().Replace(" ", "");
            // A single comma among the last three characters is read as a decimal separator: in
            // "1234,5" the comma is at index 4, which is at least 6 - 3 = 3, giving "1234.5"; in
            // "1,234" index 1 is below 2, so the comma stays as a thousands separator.
            if (sText.IndexOf(",", StringComparison.InvariantCulture) == sText.LastIndexOf(",", StringComparison.InvariantCulture) && sText.LastIndexOf(",", StringComparison.InvariantCulture) >= sText.Length - 3)
            {
                sText = sText.Replace(",", ".");
            }

            if (_integersOnly)
            {
                // The integer path truncates toward zero, so "12.9" pastes as "12" and "-3.7" as
                // "-3". Text that does not parse with the invariant culture pastes as nothing, but
                // it still replaces the selection.
                sText = double.TryParse(sText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double number) ? Math.Truncate(number).ToString() : string.Empty;
            }

            // In decimal mode the pasted text is inserted unparsed; only OnValidating checks it
            // later.
            SelectedText = sText;
            SelectionStart += sText.Length;
            SelectionLength = 0;

            return true;
        }
    }


    #endregion Copy and Paste...

    #region Events

    protected override void OnKeyDown(KeyEventArgs e)
    {
        using (_Logger.BeginSemanticScope(nameof(e)))
        {
            base.OnKeyDown(e);
            Keys keyCode = e.KeyData & Keys.KeyCode;
            // Only Control by itself counts, so Ctrl+Shift+V is not treated as a paste here.
            if ((e.KeyData & Keys.Modifiers) == Keys.Control)
            {
                if (keyCode == Keys.V)
                {
                    DoPaste();
                    return;
                }
                if (keyCode == Keys.C)
                {
                    if (DoCopy()) return;
                }
            }
            // The flag is reset on each key. Digit keys pass here even with Shift held, so Shift+9
            // and Shift+0 reach OnKeyPress, where '(' and ')' are allowed and symbols such as '*'
            // are dropped.
            _numericChar = true;
            if (e.KeyCode is >= Keys.D0 and <= Keys.D9 || e.KeyCode is >= Keys.NumPad0 and <= Keys.NumPad9)
            {
                return;
            }

            if (!_integersOnly)
            {
                // Keys that raise no KeyPress, such as arrows or Delete, are unaffected by the
                // flag.
                if (e.KeyCode is Keys.Back or Keys.Decimal or Keys.OemPeriod or Keys.Subtract or Keys.OemMinus or Keys.Oemcomma)
                {
                    return;
                }
                _numericChar = false;
                return;
            }
            // Integer mode lets through only Backspace and the two minus keys besides digits.
            if (e.KeyCode != Keys.Back && e.KeyCode != Keys.Subtract && e.KeyCode != Keys.OemMinus)
            {
                _numericChar = false;
            }
        }
    }


    protected override void OnKeyPress(KeyPressEventArgs e)
    {
        using (_Logger.BeginSemanticScope(nameof(e)))
        {
            base.OnKeyPress(e);
            if (!_numericChar)
            {
                e.Handled = true;
                return;
            }
            if (e.KeyChar is >= '0' and <= '9')
            {
                return;
            }

            if (!_integersOnly)
            {
                if (e.KeyChar == ',' || e.KeyChar == '.' || e.KeyChar == '-' || e.KeyChar == '(' || e.KeyChar == ')' || e.KeyChar == '\b')
                {
                    return;
                }
                e.Handled = true;
                return;
            }
            // Integer mode accepts '-', '(', ')' and backspace along with digits; '.' and ',' are
            // dropped.
            if (e.KeyChar != '-' && e.KeyChar != '(' && e.KeyChar != ')' && e.KeyChar != '\b')
            {
                e.Handled = true;
            }
        }
    }


    protected override void OnValidating(CancelEventArgs e)
    {
        using (_Logger.BeginSemanticScope(nameof(e)))
        {
            base.OnValidating(e);
            string text = Text;
            // An empty box or a lone minus sign is accepted without parsing.
            if (string.IsNullOrEmpty(text) || text == "-") return;

            string s = text;
            // Parentheses mark a negative number: "(12)" is checked as "-12", while "(-12)", "(12"
            // and "12)" are rejected.
            if (s.StartsWith("(", StringComparison.InvariantCulture))
            {
                if (!s.EndsWith(")", StringComparison.InvariantCulture))
                {
                    XtraMessageBox.Show("The number format is incorrect.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    e.Cancel = true;
                    return;
                }
                s = s.Remove(0,1);
                s = s.Remove(s.Length - 1,1);
                if (s.StartsWith("-", StringComparison.InvariantCulture))
                {
                    XtraMessageBox.Show("The number format is incorrect.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    e.Cancel = true;
                    return;
                }
                text = $"-{s}";
            }
            else
            {
                if (s.EndsWith(")", StringComparison.InvariantCulture))
                {
                    XtraMessageBox.Show("The number format is incorrect.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    e.Cancel = true;
                    return;
                }
            }
            // The parsed value is discarded and Text is not rewritten; only whether parsing
            // succeeds matters.
            try
            {
                if (_integersOnly)
                {
                    // Parsing uses the invariant culture, so only "." is a decimal point here,
                    // while the IntegersOnly setter parses with the current culture.
                    int _ = int.Parse(text, CultureInfo.InvariantCulture);
                }
                else
                {
                    decimal _ = decimal.Parse(text, CultureInfo.InvariantCulture);
                }
            }
            catch (FormatException)
            {
                XtraMessageBox.Show("The number format is incorrect.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
            }
            catch (Exception ex)
            {
                // Other parse failures land here, e.g. "99999999999" in integer mode overflows int
                // and its message is shown.
                XtraMessageBox.Show($"An error has occurred:\r\n{ex.Message}", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
            }
        }
    }

    #endregion Events

}

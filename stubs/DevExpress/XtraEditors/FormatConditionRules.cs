// Stand-in for the DevExpress WinForms library (conditional formatting rules), written from the project's callers.
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    public enum FormatCondition { None, Equal, NotEqual, Between, NotBetween, Less, Greater, GreaterOrEqual, LessOrEqual, Expression }

    /// <summary>A rule deciding, from a row's values, whether its appearance applies.</summary>
    public abstract class FormatConditionRuleBase
    {
        private string predefinedName;
        public AppearanceObjectEx Appearance { get; } = new AppearanceObjectEx();

        /// <summary>Named looks such as "Red Fill, Red Text" or "Bold Text" set the appearance.</summary>
        public string PredefinedName
        {
            get => predefinedName;
            // This stub takes the look from words in the name. DevExpress looks the name up among
            // its predefined appearances, so names outside that list behave differently.
            set
            {
                predefinedName = value;
                var name = (value ?? string.Empty).ToLowerInvariant();
                Color? fill = null, text = null;
                foreach (var (word, back, fore) in new[] { ("red", Color.FromArgb(255, 199, 206), Color.FromArgb(156, 0, 6)), ("green", Color.FromArgb(198, 239, 206), Color.FromArgb(0, 97, 0)), ("yellow", Color.FromArgb(255, 235, 156), Color.FromArgb(156, 101, 0)) })
                {
                    if (name.Contains(word + " fill")) fill = back;
                    if (name.Contains(word + " text")) text = fore;
                }
                if (fill.HasValue) { Appearance.BackColor = fill.Value; Appearance.Options.UseBackColor = true; }
                if (text.HasValue) { Appearance.ForeColor = text.Value; Appearance.Options.UseForeColor = true; }
                if (name.Contains("bold")) { Appearance.FontStyleDelta |= FontStyle.Bold; Appearance.Options.UseFont = true; }
                if (name.Contains("italic")) { Appearance.FontStyleDelta |= FontStyle.Italic; Appearance.Options.UseFont = true; }
            }
        }

        /// <summary>True when the rule holds; value is the rule column's value, fieldValue reads other fields of the row.</summary>
        public abstract bool IsFit(object value, Func<string, object> fieldValue);
    }

    public class FormatConditionRuleValue : FormatConditionRuleBase
    {
        public FormatCondition Condition { get; set; }
        public object Value1 { get; set; }
        public object Value2 { get; set; }
        public string Expression { get; set; }

        public override bool IsFit(object value, Func<string, object> fieldValue)
        {
            switch (Condition)
            {
                case FormatCondition.Equal: return Compare(value, Value1) == 0;
                case FormatCondition.NotEqual: return Compare(value, Value1) != 0;
                case FormatCondition.Less: return Compare(value, Value1) < 0;
                case FormatCondition.Greater: return Compare(value, Value1) > 0;
                case FormatCondition.LessOrEqual: return Compare(value, Value1) <= 0;
                case FormatCondition.GreaterOrEqual: return Compare(value, Value1) >= 0;
                case FormatCondition.Between: return Compare(value, Value1) >= 0 && Compare(value, Value2) <= 0;
                case FormatCondition.NotBetween: return Compare(value, Value1) < 0 || Compare(value, Value2) > 0;
                case FormatCondition.Expression: return FormatConditionRuleExpression.Evaluate(Expression, fieldValue);
                default: return false;
            }
        }

        internal static int Compare(object a, object b)
        {
            if (a == null || a is DBNull) return b == null || b is DBNull ? 0 : -1;
            if (b == null || b is DBNull) return 1;
            try { return Convert.ToDecimal(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(b, CultureInfo.InvariantCulture)); }
            catch (Exception) { return string.Compare(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.Ordinal); }
        }
    }

    /// <summary>A rule given as a criteria expression over the row's fields, e.g. "[A] > 0 And [A] &lt; [B]".</summary>
    public class FormatConditionRuleExpression : FormatConditionRuleBase
    {
        public string Expression { get; set; }
        public override bool IsFit(object value, Func<string, object> fieldValue) => Evaluate(Expression, fieldValue);

        /// <summary>Substitutes the [Field] references with the row's values and evaluates the result as a DataTable expression.</summary>
        internal static bool Evaluate(string expression, Func<string, object> fieldValue)
        {
            if (string.IsNullOrWhiteSpace(expression)) return false;
            // The text is evaluated as a DataTable expression, not in the DevExpress criteria
            // language, so its functions, such as StartsWith, are not understood here. Such a rule
            // gives false.
            var text = Regex.Replace(expression, @"\[([^\]]+)\]", m => Literal(fieldValue(m.Groups[1].Value)));
            try
            {
                using (var table = new DataTable())
                {
                    var result = table.Compute(text, string.Empty);
                    return result is bool b && b;
                }
            }
            catch (Exception) { return false; }
        }

        private static string Literal(object value)
        {
            switch (value)
            {
                case null: return "NULL";
                case DBNull _: return "NULL";
                case bool b: return b ? "TRUE" : "FALSE";
                case DateTime d: return "#" + d.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#";
                case string s: return "'" + s.Replace("'", "''") + "'";
                case IConvertible c when !(value is char): try { return Convert.ToDecimal(c, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture); } catch (Exception) { return "'" + value + "'"; }
                default: return "'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
            }
        }
    }
}

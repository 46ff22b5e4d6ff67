// Stand-in for the DevExpress WinForms library (DevExpress.Utils.FormatInfo), written from the project's callers.
using System;

namespace DevExpress.Utils
{
    public enum FormatType { None, Numeric, DateTime, Custom }

    /// <summary>How a value is turned into display text: a format string applied by FormatType (or through Format when set).</summary>
    public class FormatInfo
    {
        private string formatString = string.Empty;
        public event EventHandler Changed;
        public FormatType FormatType { get; set; }
        public string FormatString { get => formatString; set { formatString = value ?? string.Empty; Changed?.Invoke(this, EventArgs.Empty); } }
        public IFormatProvider Format { get; set; }
        public bool IsEmpty => FormatType == FormatType.None && string.IsNullOrEmpty(formatString);

        /// <summary>
        /// FormatType is ignored here, so a non-empty FormatString is applied even with FormatType
        /// None. The library applies no format for None.
        /// </summary>
        public virtual string GetDisplayText(object value)
        {
            if (value == null || value is DBNull) return string.Empty;
            if (string.IsNullOrEmpty(formatString)) return Convert.ToString(value);
            try
            {
                if (Format is ICustomFormatter custom) return custom.Format(formatString, value, Format);
                if (formatString.Contains("{")) return string.Format(Format, formatString, value);
                if (value is IFormattable formattable) return formattable.ToString(formatString, Format);
            }
            catch (FormatException) { }
            return Convert.ToString(value);
        }

        public void Assign(FormatInfo info) { if (info == null) return; FormatType = info.FormatType; FormatString = info.FormatString; Format = info.Format; }
        public void Reset() { FormatType = FormatType.None; FormatString = string.Empty; Format = null; }
    }
}

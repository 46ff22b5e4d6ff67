// Stand-in for the DevExpress WinForms library (DevExpress.XtraEditors.Mask), written from the project's callers.
using System;
using System.Collections.Generic;

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { None, DateTime, DateTimeAdvancingCaret, Numeric, RegEx, Regular, Simple, Custom, TimeSpan, DateOnly, TimeOnly }
    public enum AutoCompleteType { Default, None, Strong, Optimistic }

    /// <summary>Input mask of a text editor. EditMask is a .NET format string for Numeric and DateTime masks.</summary>
    public class MaskProperties
    {
        public event EventHandler Changed;
        private MaskType maskType;
        private string editMask = string.Empty;
        public MaskType MaskType { get => maskType; set { maskType = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public string EditMask { get => editMask; set { editMask = value ?? string.Empty; Changed?.Invoke(this, EventArgs.Empty); } }
        public bool UseMaskAsDisplayFormat { get; set; }
        public bool ShowPlaceHolders { get; set; } = true;
        public bool IgnoreMaskBlank { get; set; } = true;
        public bool SaveLiteral { get; set; } = true;
        public bool BeepOnError { get; set; }
        public char PlaceHolder { get; set; } = '_';
        public AutoCompleteType AutoComplete { get; set; }
        public System.Globalization.CultureInfo Culture { get; set; }
    }

    /// <summary>Newer-style mask settings; "mask" and the numeric MaskExpression map onto the same EditMask.</summary>
    public class MaskSettings
    {
        private readonly MaskProperties mask;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public MaskSettings(MaskProperties mask) { this.mask = mask; }
        public bool UseMaskAsDisplayFormat { get => mask.UseMaskAsDisplayFormat; set => mask.UseMaskAsDisplayFormat = value; }
        public string MaskExpression { get => mask.EditMask; set => mask.EditMask = value; }

        public void Set(string name, object value)
        {
            values[name] = value;
            if (name == "mask") mask.EditMask = Convert.ToString(value);
            if (name == "MaskManagerType" && value is Type t && t.Name.StartsWith("Numeric")) mask.MaskType = MaskType.Numeric;
        }

        public object Get(string name) => values.TryGetValue(name, out var v) ? v : null;

        /// <summary>Creates the settings object, lets the caller fill it, and takes its MaskExpression as the edit mask.</summary>
        public void Configure<T>(Action<T> configure) where T : new()
        {
            var settings = new T();
            configure?.Invoke(settings);
            var type = typeof(T);
            if (type.Name == "Numeric") mask.MaskType = MaskType.Numeric;
            var expression = type.GetProperty("MaskExpression")?.GetValue(settings) as string;
            if (expression != null) mask.EditMask = expression;
        }
    }
}

// Stand-in for the DevExpress WinForms library (DevExpress.XtraEditors.DXErrorProvider), written from the project's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.DXErrorProvider
{
    /// <summary>
    /// Imitates the DevExpress validation and error providers over plain WinForms controls. A rule
    /// is stored per control and checked on the control's Validating event unless the mode is
    /// Manual, or on an explicit Validate call. A failure writes the rule's error text to
    /// BaseEdit.ErrorText or to a WinForms ErrorProvider and lists the control as invalid until it
    /// passes or its error is removed.
    /// </summary>
    public enum ErrorType { None, Default, Information, Warning, Critical, User1, User2, User3, User4, User5, User6, User7, User8, User9 }
    public enum ValidationMode { Default, Auto, Manual }
    public enum ConditionOperator { None, Equals, NotEquals, Between, NotBetween, Less, Greater, GreaterOrEqual, LessOrEqual, BeginsWith, EndsWith, Contains, NotContains, Like, NotLike, IsBlank, IsNotBlank, AnyOf, NotAnyOf }

    public abstract class ValidationRuleBase
    {
        public string ErrorText { get; set; }
        public ErrorType ErrorType { get; set; } = ErrorType.Default;
        public bool CaseSensitive { get; set; }
        public abstract bool Validate(Control control, object value);
    }

    public class ValidationRule : ValidationRuleBase
    {
        public override bool Validate(Control control, object value) => true;
    }

    /// <summary>A rule comparing the control's value with Value1/Value2 by ConditionOperator.</summary>
    public class ConditionValidationRule : ValidationRule
    {
        public ConditionValidationRule() { }
        public ConditionValidationRule(ConditionOperator conditionOperator, object value1) { ConditionOperator = conditionOperator; Value1 = value1; }
        public ConditionOperator ConditionOperator { get; set; }
        public object Value1 { get; set; }
        public object Value2 { get; set; }

        public override bool Validate(Control control, object value)
        {
            var text = Convert.ToString(value) ?? string.Empty;
            var cmp = CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            switch (ConditionOperator)
            {
                case ConditionOperator.IsBlank: return string.IsNullOrWhiteSpace(text);
                case ConditionOperator.IsNotBlank: return !string.IsNullOrWhiteSpace(text);
                case ConditionOperator.Equals: return Compare(value, Value1) == 0;
                case ConditionOperator.NotEquals: return Compare(value, Value1) != 0;
                case ConditionOperator.Less: return Compare(value, Value1) < 0;
                case ConditionOperator.Greater: return Compare(value, Value1) > 0;
                case ConditionOperator.LessOrEqual: return Compare(value, Value1) <= 0;
                case ConditionOperator.GreaterOrEqual: return Compare(value, Value1) >= 0;
                case ConditionOperator.Between: return Compare(value, Value1) >= 0 && Compare(value, Value2) <= 0;
                case ConditionOperator.NotBetween: return Compare(value, Value1) < 0 || Compare(value, Value2) > 0;
                case ConditionOperator.BeginsWith: return text.StartsWith(Convert.ToString(Value1) ?? string.Empty, cmp);
                case ConditionOperator.EndsWith: return text.EndsWith(Convert.ToString(Value1) ?? string.Empty, cmp);
                case ConditionOperator.Contains: return text.IndexOf(Convert.ToString(Value1) ?? string.Empty, cmp) >= 0;
                case ConditionOperator.NotContains: return text.IndexOf(Convert.ToString(Value1) ?? string.Empty, cmp) < 0;
                // Like, NotLike, AnyOf, NotAnyOf and None reach this branch and always pass in
                // this stub, whereas the DevExpress rule evaluates the pattern and list operators.
                default: return true;
            }
        }

        private int Compare(object a, object b)
        {
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            try
            {
                if (a is IComparable ca && a.GetType() == b.GetType()) return ca.CompareTo(b);
                return Convert.ToDecimal(a).CompareTo(Convert.ToDecimal(b));
            }
            catch (Exception) { return string.Compare(Convert.ToString(a), Convert.ToString(b), !CaseSensitive); }
        }
    }

    public delegate void ValidationFailedEventHandler(object sender, ValidationFailedEventArgs e);
    public class ValidationFailedEventArgs : EventArgs
    {
        public ValidationFailedEventArgs(Control control, string errorText, ErrorType errorType) { InvalidControl = control; ErrorText = errorText; ErrorType = errorType; }
        public Control InvalidControl { get; }
        public string ErrorText { get; set; }
        public ErrorType ErrorType { get; set; }
    }

    /// <summary>Checks controls against their rules; failures show the rule's error text on the control (ErrorText or an ErrorProvider).</summary>
    public class DXValidationProvider : Component, ISupportInitialize
    {
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
        private readonly Dictionary<Control, ValidationRuleBase> rules = new Dictionary<Control, ValidationRuleBase>();
        private readonly List<Control> invalid = new List<Control>();
        private ErrorProvider errorProvider;
        private ValidationMode validationMode;

        public DXValidationProvider() { }
        public DXValidationProvider(IContainer container) { container?.Add(this); }

        public ValidationMode ValidationMode
        {
            get => validationMode;
            set { validationMode = value; foreach (var c in rules.Keys) Hook(c); }
        }

        public event ValidationFailedEventHandler ValidationFailed;
        public event ValidationFailedEventHandler ValidationSucceeded;

        public void SetValidationRule(Control control, ValidationRuleBase rule)
        {
            if (control == null) return;
            if (rule == null) { rules.Remove(control); RemoveControlError(control); return; }
            rules[control] = rule;
            Hook(control);
        }

        public ValidationRuleBase GetValidationRule(Control control) => control != null && rules.TryGetValue(control, out var r) ? r : null;

        private void Hook(Control control)
        {
            control.Validating -= OnControlValidating;
            if (validationMode != ValidationMode.Manual) control.Validating += OnControlValidating;
        }

        private void OnControlValidating(object sender, CancelEventArgs e) => Validate((Control)sender);

        public bool Validate()
        {
            var ok = true;
            foreach (var control in new List<Control>(rules.Keys)) ok &= Validate(control);
            return ok;
        }

        public bool Validate(Control control)
        {
            if (control == null || !rules.TryGetValue(control, out var rule)) return true;
            var value = control is BaseEdit edit ? edit.EditValue : control is CheckEdit check ? check.EditValue : (object)control.Text;
            if (rule.Validate(control, value))
            {
                RemoveControlError(control);
                ValidationSucceeded?.Invoke(this, new ValidationFailedEventArgs(control, string.Empty, ErrorType.None));
                return true;
            }
            if (!invalid.Contains(control)) invalid.Add(control);
            var args = new ValidationFailedEventArgs(control, rule.ErrorText, rule.ErrorType);
            ValidationFailed?.Invoke(this, args);
            // The rule's ErrorType is dropped here, so every failure shows the same icon, while
            // DevExpress picks the icon by error type.
            SetError(control, args.ErrorText);
            return false;
        }

        private void SetError(Control control, string text)
        {
            if (control is BaseEdit edit) { edit.ErrorText = text; return; }
            if (errorProvider == null) errorProvider = new ErrorProvider { BlinkStyle = ErrorBlinkStyle.NeverBlink };
            errorProvider.SetError(control, text ?? string.Empty);
        }

        public void RemoveControlError(Control control)
        {
            invalid.Remove(control);
            SetError(control, string.Empty);
        }

        public IList<Control> GetInvalidControls() => invalid.AsReadOnly();

        protected override void Dispose(bool disposing)
        {
            if (disposing) errorProvider?.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>Shows errors next to controls, like an ErrorProvider, keyed by control.</summary>
    public class DXErrorProvider : Component
    {
        private readonly ErrorProvider provider = new ErrorProvider { BlinkStyle = ErrorBlinkStyle.NeverBlink };
        public DXErrorProvider() { }
        public DXErrorProvider(IContainer container) { container?.Add(this); }
        public ContainerControl ContainerControl { get => provider.ContainerControl; set => provider.ContainerControl = value; }
        public object DataSource { get => provider.DataSource; set => provider.DataSource = value; }
        public bool HasErrors { get; private set; }
        public void SetError(Control control, string errorText) => SetError(control, errorText, ErrorType.Default);
        /// <summary>
        /// errorType is ignored in this stub, unlike DevExpress, which shows a different icon for
        /// each error type.
        /// </summary>
        public void SetError(Control control, string errorText, ErrorType errorType)
        {
            if (control is BaseEdit edit) edit.ErrorText = errorText; else provider.SetError(control, errorText ?? string.Empty);
            if (!string.IsNullOrEmpty(errorText)) HasErrors = true;
        }
        public string GetError(Control control) => control is BaseEdit edit ? edit.ErrorText : provider.GetError(control);
        /// <summary>
        /// Only the ErrorProvider is cleared, so text written to a BaseEdit's ErrorText stays,
        /// unlike DevExpress, where ClearErrors removes every error the provider set.
        /// </summary>
        public void ClearErrors() { provider.Clear(); HasErrors = false; }
        public void SetIconAlignment(Control control, ErrorIconAlignment alignment) => provider.SetIconAlignment(control, alignment);
        protected override void Dispose(bool disposing) { if (disposing) provider.Dispose(); base.Dispose(disposing); }
    }
}
namespace DevExpress.XtraEditors.DXErrorProvider.ErrorInfo { internal static class ErrorInfoNamespace { } }

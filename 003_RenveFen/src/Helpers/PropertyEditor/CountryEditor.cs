namespace RenveFen.Helpers.PropertyEditor {
    using System;
    using System.ComponentModel;
    using RenveFen.Helpers.PropertyForms;
    using RenveFen.Tracer.Serilog.Adapters;

    /// <summary>
    /// Initializes a new instance of the <see cref="CountryEditor" /> class.
    /// </summary>
    internal class CountryEditor : UIEditor<CountryEditorForm> {
        #region Fields

        /// <summary>
        /// Logger shared by every instance of this editor, created once per type.
        /// </summary>
        private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(CountryEditor));

        #endregion

        #region Constructors

        #endregion

        

        /// <summary>
        /// Validates the value.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="value">The value.</param>
        /// <returns>>Indication and candidate value.</returns>
        public override Tuple<bool, object> Validate(ITypeDescriptorContext context, object value) {


            CompanyUI owner;

            // The instance under edit must be a CompanyUI; any other instance type makes this cast
            // throw.
            owner = (CompanyUI)context.Instance;
            // Validation always accepts and returns the candidate value unchanged, so the country
            // is never rejected or rewritten here.
            return new Tuple<bool, object>(true, value);
        }

        /// <summary>
        /// Creates the form instance.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="value">The property value, if any.</param>
        /// <returns>Typed form instance.</returns>
        public override CountryEditorForm CreateFormInstance(ITypeDescriptorContext context, object value) {
            // The country reaches the form as text, taken from the value's ToString result.
            string result;

            result = string.Empty;

            // A null property value opens the form with an empty country rather than null.
            if (value != null) {
                result = value.ToString();
            }

            return new CountryEditorForm { Country = result };
        }

        /// <summary>
        /// Return typed value from the form.
        /// </summary>
        /// <param name="form">The form instance.</param>
        /// <returns>Typed property value.</returns>
        public override object GetReturnValue(CountryEditorForm form) {
            // The form's text is returned as the property value, so the property receives a string
            // whatever its original type.
            return form.Country;
        }
    }
}

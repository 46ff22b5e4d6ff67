namespace RenveFen.Helpers.PropertyEditor {
    using System.Linq;
    using System.ComponentModel;
    using RenveFen.Data;
    using RenveFen.Helpers.PropertyForms;
    using RenveFen.Tracer.Serilog.Adapters;
    using RenveFen.UserControls.Managers;

    /// <summary>
    /// Initializes a new instance of the <see cref="NullDateEditor" /> class.
    /// </summary>
    internal class NullDateEditor : UIEditor<NullDateEditorForm> {
        #region Fields

        /// <summary>
        /// Logger shared by every instance of this editor, created once per type.
        /// </summary>
        private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(NullDateEditor));

        #endregion

        #region Constructors
        #endregion

        /// <summary>
        /// Creates the form instance.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="value">The property value, if any.</param>
        /// <returns>Typed form instance.</returns>
        public override NullDateEditorForm CreateFormInstance(ITypeDescriptorContext context, object value) {
            // The date travels as text, so its form depends on the value's ToString and the
            // current culture.
            string result;

            result = string.Empty;

            // A null value stands for no date and opens the form with an empty string.
            if (value != null) {
                result = value.ToString();
            }

            return new NullDateEditorForm { Date = result };
        }


        /// <summary>
        /// Return typed value from the form.
        /// </summary>
        /// <param name="form">The form instance.</param>
        /// <returns>Typed property value.</returns>
        public override object GetReturnValue(NullDateEditorForm form) {
            // The form's date text is returned as is, so an empty string may come back for no
            // date.
            return form.Date;
        }
    }
}

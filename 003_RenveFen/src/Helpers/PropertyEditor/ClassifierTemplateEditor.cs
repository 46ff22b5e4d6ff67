namespace RenveFen.Helpers.PropertyEditor {
    using System.ComponentModel;
    using RenveFen.Helpers.PropertyForms;
    using RenveFen.Tracer.Serilog.Adapters;

    /// <summary>
    /// Initializes a new instance of the <see cref="ClassifierTemplateEditor" /> class.
    /// </summary>
    internal class ClassifierTemplateEditor : UIEditor<ClassifierTemplateForm> {
        #region Fields

        /// <summary>
        /// Logger shared by every instance of this editor, created once per type.
        /// </summary>
        private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(ClassifierTemplateEditor));

        #endregion

        #region Constructors

        #endregion

        /// <summary>
        /// Creates the form instance.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="value">The property value, if any.</param>
        /// <returns>Typed form instance.</returns>
        public override ClassifierTemplateForm CreateFormInstance(ITypeDescriptorContext context, object value) {
            // The template reaches the form as text, so any non-null value is passed on through
            // its ToString result.
            string result;

            result = string.Empty;

            // A null property value opens the form with an empty template instead of null.
            if (value != null) {
                result = value.ToString();
            }

            return new ClassifierTemplateForm { ClassifierTemplate = result };
        }



        /// <summary>
        /// Return typed value from the form.
        /// </summary>
        /// <param name="form">The form instance.</param>
        /// <returns>Typed property value.</returns>
        public override object GetReturnValue(ClassifierTemplateForm form) {
            // Whatever text the form holds is handed back as the new property value, even if
            // unchanged.
            return form.ClassifierTemplate;
        }
    }
}

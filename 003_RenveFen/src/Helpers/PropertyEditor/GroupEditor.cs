namespace RenveFen.Helpers.PropertyEditor {
    using System.Linq;
    using System.ComponentModel;
    using RenveFen.Data;
    using RenveFen.Helpers.PropertyForms;
    using RenveFen.Tracer.Serilog.Adapters;

    /// <summary>
    /// Initializes a new instance of the <see cref="GroupEditor" /> class.
    /// </summary>
    internal class GroupEditor : UIEditor<GroupEditorForm> {
        #region Fields

        /// <summary>
        /// Logger shared by every instance of this editor, created once per type.
        /// </summary>
        private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(GroupEditor));

        #endregion

        #region Constructors

        #endregion

        /// <summary>
        /// Creates the form instance.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="value">The property value, if any.</param>
        /// <returns>Typed form instance.</returns>
        public override GroupEditorForm CreateFormInstance(ITypeDescriptorContext context, object value) {
            // Groups are edited as a single string, taken from the value's ToString result.
            string result;

            result = string.Empty;

            // A null property value opens the form with an empty groups string rather than null.
            if (value != null) {
                result = value.ToString();
            }

            return new GroupEditorForm { Groups = result };
        }


        /// <summary>
        /// Return typed value from the form.
        /// </summary>
        /// <param name="form">The form instance.</param>
        /// <returns>Typed property value.</returns>
        public override object GetReturnValue(GroupEditorForm form) {
            // The edited groups string goes back to the grid as is, so any parsing happens in the
            // form or the property.
            return form.Groups;
        }
    }
}

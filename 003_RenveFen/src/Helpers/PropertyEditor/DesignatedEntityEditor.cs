namespace RenveFen.Helpers.PropertyEditor {
    using System.ComponentModel;
    using System.Linq;
    using RenveFen.Data;
    using RenveFen.Helpers.PropertyForms;
    using RenveFen.Tracer.Serilog.Adapters;
    using RenveFen.UserControls.Managers;
    using DevExpress.XtraEditors;

    /// <summary>
    /// Initializes a new instance of the <see cref="DesignatedEntityEditor" /> class.
    /// </summary>
    internal class DesignatedEntityEditor : UIEditor<DesignatedEntityEditorForm> {
        #region Fields

        /// <summary>
        /// Logger shared by every instance of this editor, created once per type.
        /// </summary>
        private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(DesignatedEntityEditor));

        #endregion

        #region Constructors
        #endregion

        /// <summary>
        /// Creates the form instance.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="value">The property value, if any.</param>
        /// <returns>Typed form instance.</returns>
        public override DesignatedEntityEditorForm CreateFormInstance(ITypeDescriptorContext context, object value) {

            Company selectedValue;
            GroupUI groupUI;

            selectedValue = null;
            // The grid instance must be a DynamicTypeDescriptor wrapping a GroupUI; otherwise the
            // following member accesses fail.
            groupUI = (context.Instance as DynamicTypeDescriptor).Component as GroupUI;

            // Null leaves no entity preselected; any other value must be a Company, or the cast
            // throws.
            if (value != null) {
                selectedValue = (Company)value;
            }

            // The group's ID is given to the form alongside the current entity, so the choice is
            // made within that group.
            return new DesignatedEntityEditorForm { SelectedDesignatedEntity = selectedValue, GroupID = groupUI.GroupID };
        }


        /// <summary>
        /// Return typed value from the form.
        /// </summary>
        /// <param name="form">The form instance.</param>
        /// <returns>Typed property value.</returns>
        public override object GetReturnValue(DesignatedEntityEditorForm form) {
            // Returns the selected Company object itself, which may be null if nothing is
            // selected.
            return form.SelectedDesignatedEntity;
        }
    }
}

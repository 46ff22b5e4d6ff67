/*
 * Modal property editor that opens a RoleEditorForm seeded with the current value's text and hands
 * back the form's Roles string after the dialog closes.
 */
using System.ComponentModel;
using RenveFen.Helpers.PropertyForms;

namespace RenveFen.Helpers.PropertyEditor
{
    class RoleEditor : UIEditor<RoleEditorForm>
    {
        public override RoleEditorForm? CreateFormInstance(ITypeDescriptorContext context, object value)
        {
            string? roles = string.Empty;
            // A null value keeps the empty string instead of calling ToString.
            if (value != null) roles = value.ToString();
            return new RoleEditorForm
            {
                Roles = roles
            };
        }

        public override object GetReturnValue(RoleEditorForm form)
        {
            return form.Roles;
        }
    }
}

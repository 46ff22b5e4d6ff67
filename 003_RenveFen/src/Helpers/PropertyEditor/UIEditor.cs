/*
 * Base for modal property-grid editors: EditValue runs Validate, builds a form of type T through
 * CreateFormInstance, shows it with the host's IWindowsFormsEditorService, then reads the result
 * through GetReturnValue. Subclasses override those hooks; by default any value passes unchanged,
 * no form is created and null is returned.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace RenveFen.Helpers.PropertyEditor
{
    class UIEditor<T> : UITypeEditor where T : Form
    {
        public virtual Tuple<bool, object> Validate(ITypeDescriptorContext context, object value)
        {
            return Tuple.Create(true, value);
        }

        public virtual T? CreateFormInstance(ITypeDescriptorContext context, object value)
        {
            return default(T);
        }

        public virtual object? GetReturnValue(T form)
        {
            return null;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object? EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var valid = Validate(context, value);
            // When validation fails, the tuple's second item becomes the edited value and no
            // dialog is shown.
            if (valid.Item1 == false) return valid.Item2;
            value = valid.Item2;

            object? returnValue = null;
            var windowsFormsEditorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            using (var form = CreateFormInstance(context, value))
            {
                windowsFormsEditorService.ShowDialog(form);
                // The result is read here, before the using block disposes the form.
                returnValue = GetReturnValue(form);
            }
            return returnValue;
        }
    }
}

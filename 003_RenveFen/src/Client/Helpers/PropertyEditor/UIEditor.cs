/*
 * A modal property-grid editor that subclasses fill in by overriding three hooks. EditValue calls
 * Validate, asks CreateFormInstance for a form, shows it through the editor service and reads the
 * result with GetReturnValue. The base hooks return null, so the base class on its own yields
 * null.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.PropertyEditor
{
  using System.Drawing.Design;

  internal class UIEditor<T> : UITypeEditor
      where T : Form
  {
    private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(UIEditor<T>));
    public virtual Tuple<bool, object> Validate(ITypeDescriptorContext context, object value)
    {
      return new Tuple<bool, object>(true, value);
    }

    public virtual T CreateFormInstance(ITypeDescriptorContext context, object value)
    {
      return null;
    }

    public virtual object GetReturnValue(T form)
    {
      return null;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      // Modal makes the grid show an ellipsis button, which calls EditValue.
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      var validationResult = Validate(context, value);
      // When Validate fails, its Item2 becomes the property's value and no dialog opens. When it
      // passes, Item2 replaces the value handed to the form.
      if (!validationResult.Item1)
      {
        return validationResult.Item2;
      }

      value = validationResult.Item2;

      object result = null;

      var srv = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

      // GetReturnValue runs inside the using block so it can read the form before the form is
      // disposed.
      using (var propertyEditorView = CreateFormInstance(context, value))
      {
        srv.ShowDialog(propertyEditorView);
        result = GetReturnValue(propertyEditorView);
      }

      return result;
    }
  }
}

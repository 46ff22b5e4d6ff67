/*
 * Edits a classifier template string through a ClassifierTemplateForm, seeding its
 * ClassifierTemplate property from the current value and reading that property back as the result.
 */
using System.ComponentModel;
using DevExpress.XtraEditors;
using DevExpress.XtraVerticalGrid.Rows;
using RenveFen.Client.Helpers.PropertyForms;

namespace RenveFen.Client.Helpers.PropertyEditor
{
	/// <summary>
	/// Class that handles editing of the Classifier Template
	/// </summary>
	internal class ClassifierTemplateEditor : UIEditor<ClassifierTemplateForm>
	{
		public override ClassifierTemplateForm CreateFormInstance(ITypeDescriptorContext context, object value)
        {
			// Null becomes an empty string, and any other value is passed as its ToString text.
			string val = string.Empty;
			if (value != null)
			{
				val = value.ToString();
			}

			ClassifierTemplateForm form = new ClassifierTemplateForm
			{ 
				ClassifierTemplate = val
			};
			
			return form;
		}

		public override object GetReturnValue(ClassifierTemplateForm form)
        {
			return form.ClassifierTemplate;
		}
	}
}

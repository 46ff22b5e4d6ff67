/*
 * Edits a groups string through a GroupEditorForm, seeding its Groups property from the current
 * value and returning that property as the result.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraVerticalGrid.Rows;
using System.ComponentModel;
using RenveFen.Client.Helpers.PropertyForms;

namespace RenveFen.Client.Helpers.PropertyEditor
{
	/// <summary>
	/// Class that handles editing of the Groups
	/// </summary>
	internal class GroupEditor : UIEditor<GroupEditorForm> {

        
		public override GroupEditorForm CreateFormInstance(ITypeDescriptorContext context, object value)
        {
			// Null is passed to the form as an empty string rather than null.
			string val = string.Empty;
			if (value != null)
			{
				val = value.ToString();
			}

			GroupEditorForm form = new GroupEditorForm
			{ 
				Groups = val
			};
			

			return form;
		}

		public override object GetReturnValue(GroupEditorForm form)
        {
			return form.Groups;
		}
	}
}

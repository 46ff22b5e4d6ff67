/*
 * Edits a roles string through a RoleEditorForm, seeding its Roles property from the current value
 * and returning that property as the result.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraVerticalGrid.Rows;
using System.ComponentModel;
using RenveFen.Client.Helpers.PropertyForms;

namespace RenveFen.Client.Helpers.PropertyEditor
{
	/// <summary>
	/// Class that handles editing of the Roles
	/// </summary>
	internal class RoleEditor : UIEditor<RoleEditorForm> {

		
		public override RoleEditorForm CreateFormInstance(ITypeDescriptorContext context, object value)
        {
			// Null becomes an empty string, and other values are passed as their ToString text.
			string val = string.Empty;
			if (value != null)
			{
				val = value.ToString();
			}

			RoleEditorForm form = new RoleEditorForm
			{ 
				Roles = val
			};
			

			return form;
		}

		public override object GetReturnValue(RoleEditorForm form)
        {
			return form.Roles;
		}
	}
}

/*
 * Edits a Company reference through a DesignatedEntityEditorForm, which receives the current
 * company and the edited group's GroupID, and the company the form holds afterwards becomes the
 * new value.
 */
using System.ComponentModel;
using DevExpress.XtraEditors;
using DevExpress.XtraVerticalGrid.Rows;
using RenveFen.Client.Helpers.PropertyForms;
using RenveFen.Client.UserControls.Managers;
using RenveFen.Data;

namespace RenveFen.Client.Helpers.PropertyEditor
{
	/// <summary>
	/// Class that handles editing of the Designated Entity
	/// </summary>
	internal class DesignatedEntityEditor : UIEditor<DesignatedEntityEditorForm>
	{
		public override DesignatedEntityEditorForm CreateFormInstance(ITypeDescriptorContext context, object value)
        {
			Company selectedDesignatedEntity = null;
			// Expects the edited object to be a DynamicTypeDescriptor whose Component is a
			// GroupUI, since that group's GroupID is passed to the form.
			GroupUI group = (context.Instance as DynamicTypeDescriptor).Component as GroupUI;

			if (value != null)
			{
				selectedDesignatedEntity = (Company)value; ;
			}

			DesignatedEntityEditorForm form = new DesignatedEntityEditorForm
			{ 
				SelectedDesignatedEntity = selectedDesignatedEntity,
				GroupID = group.GroupID
			};
			
			return form;
		}

		public override object GetReturnValue(DesignatedEntityEditorForm form)
        {
			Company val = form.SelectedDesignatedEntity;
			return val;
		}
	}
}

/*
 * Edits a date held as text through a NullDateEditorForm: the current value's string form seeds
 * Date, and Date is returned, still a string, as the result.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraVerticalGrid.Rows;
using System.ComponentModel;
using RenveFen.Client.Helpers.PropertyForms;

namespace RenveFen.Client.Helpers.PropertyEditor {
	/// <summary>
	/// Class that handles editing of the Nulldate.
	/// </summary>
	internal class NullDateEditor : UIEditor<NullDateEditorForm> {
		
		public override NullDateEditorForm CreateFormInstance(ITypeDescriptorContext context, object value) {
			// A null value gives an empty string.
			string val = string.Empty;
			if (value != null) {
				val = value.ToString();
			}
			NullDateEditorForm nullDateEditorForm = new NullDateEditorForm { Date = val };
			return nullDateEditorForm;
		}

		public override object GetReturnValue(NullDateEditorForm form) {
			return form.Date;
		}		
	}
}

/*
 * Edits a country string through a CountryEditorForm, seeding its Country property from the
 * current value and returning that property as the result, while validation accepts every value as
 * given.
 */
using System;
using System.ComponentModel;
using DevExpress.XtraEditors;
using DevExpress.XtraVerticalGrid.Rows;
using RenveFen.Client.Helpers.PropertyForms;
using RenveFen.Data;

namespace RenveFen.Client.Helpers.PropertyEditor {
	/// <summary>
	/// Class that handles editing of the Country
	/// </summary>
	internal class CountryEditor : UIEditor<CountryEditorForm> {

		/// <summary>
		/// Returns true with the value unchanged, so no input is rejected here.
		/// </summary>
		public override Tuple<bool, object> Validate(ITypeDescriptorContext context, object value) {
			CompanyUI company = (CompanyUI)(context.Instance as DynamicReadOnlyWrapper).Instance;
			return Tuple.Create(true, value);
		}

		public override CountryEditorForm CreateFormInstance(ITypeDescriptorContext context, object value) {
			// A null value reaches the form as an empty string.
			string val = string.Empty;
			if (value != null) {
				val = value.ToString();
			}
			CountryEditorForm ceForm = new CountryEditorForm { Country = val };
			return ceForm;
		}

		public override object GetReturnValue(CountryEditorForm form) {
			return form.Country;
		}
	}
}

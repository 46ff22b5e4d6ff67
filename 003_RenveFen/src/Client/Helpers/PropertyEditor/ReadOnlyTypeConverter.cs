/*
 * An empty TypeConverter subclass whose conversion behaviour all comes unchanged from the base
 * class.
 */
using System.ComponentModel;
using DevExpress.XtraEditors;
using RenveFen.Client.Helpers.PropertyForms;
using DevExpress.XtraVerticalGrid.Rows;

namespace RenveFen.Client.Helpers.PropertyEditor {
	public class ReadOnlyTypeConverter : TypeConverter {		
	}
}

/*
 * Supplies the property grid wrapper for checkbox fields by binding the base wrapper to
 * CheckboxJsonSchemaLayoutControlItem and CheckEdit.
 */
using RenveFen.Tracer.Serilog;

using DevExpress.XtraPrinting.BarCode;
using DevExpress.XtraLayout;
using System.ComponentModel.Design;
using System.Security.Cryptography.X509Certificates;
using DevExpress.XtraBars;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Design;
using DevExpress.XtraEditors.FilterEditor;
using DevExpress.Utils.Serializing;
using DevExpress.Utils.Filtering;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraRichEdit.Layout;

namespace RenveFen.Client.UserControls.JsonSchemaEditors
{
    public class CheckboxJsonSchemaLayoutControlItemPropertyWrapper : BaseJsonSchemaLayoutControlItemPropertyWrapper<CheckboxJsonSchemaLayoutControlItem, CheckEdit>
    {
        public override BasePropertyGridObjectWrapper Clone()
        {
            // Returns a fresh wrapper. Nothing from this instance, such as its wrapped object, is
            // copied into it.
            return new CheckboxJsonSchemaLayoutControlItemPropertyWrapper();
        }
    }
}

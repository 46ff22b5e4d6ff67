/*
 * Wraps a layout item that holds a JSON schema editor control so a property grid can edit it,
 * typed by the item class and the control class. Item and Control both derive from the wrapped
 * object, and the TypeConverter attribute makes the grid list properties through the converter
 * that drops Name.
 */
using RenveFen.Tracer.Serilog;
using DevExpress.XtraLayout;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Cryptography.X509Certificates;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Design;
using DevExpress.XtraEditors.FilterEditor;
using DevExpress.XtraEditors.Repository;
using System.ComponentModel.DataAnnotations;
using DevExpress.XtraEditors.Filtering;

namespace RenveFen.Client.UserControls.JsonSchemaEditors
{
    [TypeConverter(typeof(BaseJsonSchemaLayoutControlItemPropertyWrapperTypeConverter))]
    public abstract class BaseJsonSchemaLayoutControlItemPropertyWrapper <TLayoutControlItem, TControl>: LayoutControlItemWrapper 
        where TLayoutControlItem: BaseJsonSchemaLayoutControlItem<TControl>
        where TControl: System.Windows.Forms.Control
    {
        /// <summary>
        /// Re-declared abstract so each concrete wrapper must supply its own Clone.
        /// </summary>
        public abstract override BasePropertyGridObjectWrapper Clone();

        
        protected TLayoutControlItem Item
        {
            // Because this uses as, a wrapped object of another type gives null and not an
            // exception.
            get { return (WrappedObject as TLayoutControlItem); }
        }

        protected TControl Control
        {
            // If Item is null, this throws NullReferenceException.
            get { return (Item.Control as TControl); }
        }

        protected override void OnSetValue(object target, object value)
        {
            base.OnSetValue(target, value);
        }
    }
}

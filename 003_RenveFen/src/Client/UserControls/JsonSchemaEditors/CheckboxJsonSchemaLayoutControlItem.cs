/*
 * Defines the checkbox field of the JSON schema editor. It creates a CheckEdit, hides the layout
 * item's caption text and marks its schema property as Boolean. It also turns the check state into
 * JSON text and back.
 */
using System;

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
using NJsonSchema;

namespace RenveFen.Client.UserControls.JsonSchemaEditors
{
    public class CheckboxJsonSchemaLayoutControlItem: BaseJsonSchemaLayoutControlItem<CheckEdit>
    {
        public override string TypeName { get
        {
            return "CheckboxJsonSchemaLayoutControlItem";
        } }
        
        public override string CustomizationName { get
        {
            return "Check Field";
        } }
        
        public override string JsonSafeValue
        {
            get
            {
                bool state = InnerControl.Checked;
                // bool.ToString gives True or False, so lowering it yields the JSON literals true
                // and false.
                string strState = state.ToString().ToLowerInvariant();
                return strState;
            }
            set
            {
                // Boolean.Parse ignores case and surrounding whitespace, so True and " false "
                // both work. Any other text throws FormatException, and null throws
                // ArgumentNullException.
                InnerControl.Checked = Boolean.Parse(value);
            }
        }
        
        protected override CheckEdit CreateControl()
        {
            var ctrl = new CheckEdit();
            return ctrl;
        }
        
        protected override void InitialiseControl()
        {
            base.InitialiseControl();
            // Set after base.InitialiseControl, so this is the value left in place.
            TextVisible = false;
        }
        
        protected override void InitialiseJsonSchemaProperty()
        {
            // Only the schema type is set here. Other settings of the schema property are not
            // touched.
            JsonSchemaProperty.Type = JsonObjectType.Boolean;
        }
    }
}

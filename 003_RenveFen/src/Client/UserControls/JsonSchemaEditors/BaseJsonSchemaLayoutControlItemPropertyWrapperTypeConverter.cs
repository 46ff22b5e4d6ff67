/*
 * Builds the property list a property grid shows for an expandable value. When the grid's current
 * instance is a LayoutControlItemWrapper, it removes the property named Name. Other contexts,
 * including a null context, get the base ExpandableObjectConverter list unchanged.
 */
using System;
using System.Collections.Generic;

using RenveFen.Tracer.Serilog;

using DevExpress.XtraPrinting.BarCode;
using DevExpress.XtraLayout;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Cryptography.X509Certificates;
using System.Linq;
using DevExpress.XtraBars;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Design;
using DevExpress.XtraEditors.FilterEditor;
using DevExpress.Utils.Serializing;
using System.Reflection;
using DevExpress.Utils.Filtering;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraRichEdit.Layout;

namespace RenveFen.Client.UserControls.JsonSchemaEditors
{
    public class BaseJsonSchemaLayoutControlItemPropertyWrapperTypeConverter : ExpandableObjectConverter

    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            if (!(context?.Instance is LayoutControlItemWrapper))
            {
                return base.GetProperties(context, value, attributes);
            }
			
            // The base collection is copied into a list so one entry can be removed before a new
            // collection is built from the array.
            List<PropertyDescriptor> items = new List<PropertyDescriptor>(base.GetProperties(context, value, attributes).Cast<PropertyDescriptor>());
			
			// nameObj is the same list as items, so removing through it also changes items.
			List<PropertyDescriptor> nameObj = items;
			// SingleOrDefault gives null when no property is named Name, and Remove(null) then
			// changes nothing. Two properties named Name make it throw InvalidOperationException.
			nameObj.Remove(nameObj.SingleOrDefault(x => x.Name == "Name"));
			
            return new PropertyDescriptorCollection(items.ToArray());
        }
    }
}

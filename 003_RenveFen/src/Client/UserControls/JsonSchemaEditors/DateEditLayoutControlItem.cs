/*
 * Edits a string-typed JSON schema property with a date picker and stores the picked date as text.
 */
using System;
using System.Globalization;
using DevExpress.XtraEditors;

namespace RenveFen.Client.UserControls.JsonSchemaEditors
{
    public class DateEditLayoutControlItem : BaseJsonSchemaLayoutControlItem<DateEdit>
    {
        public override string TypeName => "DateEditLayoutControlItem";

        public override string CustomizationName => "Date Field";

        public override string JsonSafeValue
        {
            get
            {
                var dateTime = InnerControl.DateTime;
                // The "s" pattern with the invariant culture gives a sortable, culture-independent
                // form such as yyyy-MM-ddTHH:mm:ss, with no time zone part.
                return dateTime.ToString("s", CultureInfo.InvariantCulture);
            }
            // Parsing uses the current culture and throws on null or on text it cannot read as a
            // date.
            set => InnerControl.DateTime = DateTime.Parse(value);
        }

        protected override DateEdit CreateControl() => new DateEdit();

        protected override void InitialiseJsonSchemaProperty()
        {
            JsonSchemaProperty.Type = NJsonSchema.JsonObjectType.String;
        }
    }

    public class DateFieldLayoutControlItemPropertyWrapper
        : BaseJsonSchemaLayoutControlItemPropertyWrapper<DateEditLayoutControlItem, DateEdit>
    {
        public override DevExpress.XtraLayout.BasePropertyGridObjectWrapper Clone() => new DateFieldLayoutControlItemPropertyWrapper();
    }
}

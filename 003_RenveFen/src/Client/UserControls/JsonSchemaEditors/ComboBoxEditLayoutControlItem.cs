/*
 * Edits a string-typed JSON schema property as a fixed-choice drop-down whose items mirror the
 * property's enumeration. The layout item rebuilds its list from the enumeration whenever
 * OnSchemaPropertyUpdated runs. The property wrapper exposes the same enumeration as an editable
 * collection. Additions and clears made through that collection are copied into the enumeration
 * and then trigger the rebuild, so the schema holds the choices and the drop-down follows it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace RenveFen.Client.UserControls.JsonSchemaEditors
{
    public class ComboBoxEditLayoutControlItem : BaseJsonSchemaLayoutControlItem<ComboBoxEdit>
    {
        public override string TypeName => "ComboBoxEditLayoutControlItem";
        public override string CustomizationName => "Choice Field";

        public override string JsonSafeValue
        {
            get => InnerControl.Text;
            set => InnerControl.Text = value;
        }

        protected override ComboBoxEdit CreateControl() => new ComboBoxEdit();

        protected override void InitialiseJsonSchemaProperty()
        {
            JsonSchemaProperty.Type = NJsonSchema.JsonObjectType.String;
        }

        protected override void InitialiseControl()
        {
            base.InitialiseControl();
            // Disabling the text editor means users pick from the listed choices instead of typing
            // free text.
            InnerControl.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
        }

        protected internal override void OnSchemaPropertyUpdated()
        {
            base.OnSchemaPropertyUpdated();
            // Clearing first keeps the drop-down an exact copy of the enumeration; without it,
            // each update would append every choice again.
            InnerControl.Properties.Items.Clear();
            InnerControl.Properties.Items.AddRange(JsonSchemaProperty.Enumeration.Cast<string>().ToArray());
        }
    }

    public class ComboEditLayoutControlItemPropertyWrapper
        : BaseJsonSchemaLayoutControlItemPropertyWrapper<ComboBoxEditLayoutControlItem, ComboBoxEdit>
    {
        private ObservableCollection<string> _enumValues;

        public override DevExpress.XtraLayout.BasePropertyGridObjectWrapper Clone() => new ComboEditLayoutControlItemPropertyWrapper();

        [System.ComponentModel.Description("Choices for the drop down.")]
        public Collection<string> AllowableValues
        {
            get
            {
                // Each read builds a fresh copy of the enumeration and attaches a new handler to
                // it. Editing the returned copy updates the schema, but a later change made
                // straight to the enumeration does not update a copy handed out earlier.
                _enumValues = new ObservableCollection<string>(Item.JsonSchemaProperty.Enumeration.Cast<string>());
                _enumValues.CollectionChanged += (sender, args) =>
                {
                    switch (args.Action)
                    {
                        case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                            foreach (var newItem in args.NewItems)
                            {
                                Item.JsonSchemaProperty.Enumeration.Add(newItem);
                            }
                            break;
                        case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                            Item.JsonSchemaProperty.Enumeration.Clear();
                            break;
                        // Only Add and Reset are handled, so removals, replacements and moves
                        // throw, and choices can be added one by one or cleared all at once.
                        default:
                            throw new InvalidOperationException("Unexpected collection change event");
                    }
                    Item.OnSchemaPropertyUpdated();
                };
                return _enumValues;
            }
        }
    }
}

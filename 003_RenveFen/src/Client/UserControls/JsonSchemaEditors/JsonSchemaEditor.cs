/*
 * Shows a modal dialog that works in two modes. In design mode the user arranges typed field items
 * in a DevExpress LayoutControl and sets a form title; in input mode the same layout collects
 * values that become a JSON object. The static ShowEditorDialog and ShowInputDialog build the form
 * through the protected constructor and show it modally. On OK they read back SaveDesignData
 * (schema JSON, encoded layout, size and title) or SaveInputData (JSON text). Values move between
 * controls and JSON by walking lcMain's group tree recursively, pairing each field item with the
 * JSON property named like the item. Each method holds its body twice, once inside a traced entry
 * scope when Log.ShouldTrace allows it and once without.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using Newtonsoft.Json.Linq;
using NJsonSchema;
using RenveFen.Client.Helpers.PropertyEditor;
using RenveFen.Client.UserControls.Managers;
using RenveFen.Data.JsonSchemas;
using RenveFen.Framework;
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Client.UserControls.JsonSchemaEditors
{
    /// <summary>
    /// Exposes the current schema and the mode flag through IJsonSchemaHost. The mode is fixed when
    /// the form is constructed.
    /// </summary>
    public class JsonSchemaEditor : XtraForm, IJsonSchemaHost
    {
        /// <summary>
        /// The constructor starts this as an empty schema and replaces it when the design data
        /// carries schema text. Its Type is then forced to Object.
        /// </summary>
        private JsonSchema _jsonSchema;
        public JsonSchema Schema => _jsonSchema;
        /// <summary>
        /// True only when the constructor received null saved data; ShowEditorDialog passes null,
        /// ShowInputDialog passes a non-null string.
        /// </summary>
        private readonly bool _schemaDesignMode;
        public bool SchemaDesignMode =>
            _schemaDesignMode;

        /// <summary>
        /// Property-grid editor that opens this form in input mode for a UserUI. The UserUI's
        /// AdditionalDataSchema is the design data and its AdditionalData is the value being
        /// edited.
        /// </summary>
        internal class JsonSchemaBasedDataEditor : UIEditor<JsonSchemaEditor>
        {
            public override Tuple<bool, object> Validate(ITypeDescriptorContext context, object value)
            {
                // The grid's instance is a DynamicTypeDescriptor; the component it wraps is taken
                // as the UserUI being edited.
                var instance = (context.Instance as DynamicTypeDescriptor).Component;
                var userUI = instance as UserUI;
                var schema = userUI.AdditionalDataSchema;
                // Null, empty or whitespace schema text stops editing here. The user sees a
                // message, the result is false with an empty string, and base validation is not
                // run.
                if (string.IsNullOrWhiteSpace(schema?.Schema))
                {
                    XtraMessageBox.Show("The Additional Data field has not been configured.");
                    return Tuple.Create(false, (object)string.Empty);
                }
                return base.Validate(context, value);
            }

            public override JsonSchemaEditor CreateFormInstance(ITypeDescriptorContext context, object value)
            {
                var instance = (context.Instance as DynamicTypeDescriptor).Component;
                var userUI = instance as UserUI;
                var schema = userUI.AdditionalDataSchema;
                // Null AdditionalData becomes an empty string, so savedData is never null and the
                // form opens in input mode. An empty string then loads no values.
                return new JsonSchemaEditor(schema, userUI.AdditionalData ?? string.Empty);
            }

            public override object GetReturnValue(JsonSchemaEditor form)
            {
                // The value handed back to the property is the JSON text built from the current
                // control values.
                return form.SaveInputData();
            }
        }

        /// <summary>
        /// Result of the design dialog. A null Result marks a cancelled dialog.
        /// </summary>
        public class SchemaDesignResult
        {
            public SchemaDesignResult(JsonSchemaStoreData result)
            {
                Result = result;
            }

            public JsonSchemaStoreData Result { get; }
            /// <summary>
            /// ShowEditorDialog passes null whenever the dialog result is not OK, so this is the
            /// cancel test.
            /// </summary>
            public bool Cancelled => Result == null;
        }

        /// <summary>
        /// Result of the input dialog. Unlike the design result, a blank JSON string counts as
        /// cancelled, not only null.
        /// </summary>
        public class SchemaDataInputResult : EventArgs
        {
            public SchemaDataInputResult(string jsonData)
            {
                JsonData = jsonData;
            }

            public string JsonData { get; }
            public bool Cancelled => string.IsNullOrWhiteSpace(JsonData);
        }

        /// <summary>
        /// Shared by every method. Level 2 traces members and handlers; level 1 traces the two
        /// public dialog entry points.
        /// </summary>
        private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(JsonSchemaEditor));
        /// <summary>
        /// Only builds the child controls. The data-taking constructor chains here first, so the
        /// controls exist before any layout or values load.
        /// </summary>
        protected JsonSchemaEditor()
        {
            if (Log.ShouldTrace(2))
            {
                using (Log.EnterMethod(2))
                {
                    InitializeComponent();
                }
            }
            else
            {
                InitializeComponent();
            }
        }

        /// <summary>
        /// Order matters here. Item types are registered before LoadDesignData restores the layout,
        /// so lcMain knows the custom items when it rebuilds them. Input values load only after the
        /// layout exists, because they are written into the restored items. SetFormMode runs last,
        /// so its caption and visibility settings win.
        /// </summary>
        protected JsonSchemaEditor(JsonSchemaStoreData existingData, string savedData)
            : this()
        {
            if (Log.ShouldTrace(2))
            {
                using (Log.EnterMethod(2, new[] { "existingData", "savedData" }, new object[] { existingData, savedData }))
                {
                    // Fresh empty schema; used as-is when existingData is null or has no schema
                    // text.
                    _jsonSchema = new JsonSchema();
                    InitialiseLayoutControl();
                    if (existingData != null)
                    {
                        LoadDesignData(existingData);
                    }

                    // Set after loading, so a loaded schema of any other type still ends up as an
                    // object schema.
                    _jsonSchema.Type = JsonObjectType.Object;

                    // Null selects design mode and an empty string selects input mode, so callers
                    // choose the mode by null, not by content.
                    _schemaDesignMode = savedData == null;
                    if (savedData != null)
                    {
                        // Needs the restored layout, since values are matched to items by name.
                        LoadInputData(savedData);
                    }

                    SetFormMode();
                }
            }
            else
            {
                _jsonSchema = new JsonSchema();
                InitialiseLayoutControl();
                if (existingData != null)
                {
                    LoadDesignData(existingData);
                }

                _jsonSchema.Type = JsonObjectType.Object;

                _schemaDesignMode = savedData == null;
                if (savedData != null)
                {
                    LoadInputData(savedData);
                }

                SetFormMode();
            }
        }

        private void LoadDesignData(JsonSchemaStoreData existingData)
        {
            if (Log.ShouldTrace(2))
            {
                using (Log.EnterMethod(2, new[] { "existingData" }, new object[] { existingData }))
                {
                    if (!string.IsNullOrWhiteSpace(existingData.Schema))
                    {
                        // Blocks on the asynchronous parse through .Result, so the constructor
                        // returns with the parsed schema in place.
                        _jsonSchema = JsonSchema.FromJsonAsync(existingData.Schema).Result;
                    }

                    if (!string.IsNullOrWhiteSpace(existingData.LayoutData))
                    {
                        // Restores the saved layout into lcMain, bringing back the items and
                        // groups that the input mode later fills.
                        existingData.DecodeAndRestoreLayoutData(lcMain);
                    }

                    var size = existingData.FormSize;
                    // The saved size applies only when both sides are non-zero. For example, a
                    // stored 0x0 or 800x0 keeps the designer default of 899x355 client pixels.
                    if (size.Width != 0 && size.Height != 0)
                    {
                        Size = existingData.FormSize;
                    }

                    // Changing the title raises teFormTitle_EditValueChanged, which rebuilds the
                    // window caption from it.
                    teFormTitle.Text = existingData.FormTitle;
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(existingData.Schema))
                {
                    _jsonSchema = JsonSchema.FromJsonAsync(existingData.Schema).Result;
                }

                if (!string.IsNullOrWhiteSpace(existingData.LayoutData))
                {
                    existingData.DecodeAndRestoreLayoutData(lcMain);
                }

                var size = existingData.FormSize;
                if (size.Width != 0 && size.Height != 0)
                {
                    Size = existingData.FormSize;
                }

                teFormTitle.Text = existingData.FormTitle;
            }
        }

        /// <summary>
        /// Counterpart of LoadDesignData. It captures the current schema JSON, the encoded layout
        /// of lcMain, the form size and the title into a new store object. ShowEditorDialog calls
        /// it after an OK close, while the form is still undisposed.
        /// </summary>
        private JsonSchemaStoreData SaveDesignData()
        {
            if (Log.ShouldTrace(2))
            {
                using (Log.EnterMethod(2))
                {
                        var result = new JsonSchemaStoreData
                        {
                            Schema = _jsonSchema.ToJson()
                        };

                    result.SaveAndEncodeLayoutData(lcMain);
                    result.FormSize = Size;
                    result.FormTitle = teFormTitle.Text;
                    return result;
                }
            }
            else
            {
                var result = new JsonSchemaStoreData
                {
                    Schema = _jsonSchema.ToJson()
                };

                result.SaveAndEncodeLayoutData(lcMain);
                result.FormSize = Size;
                result.FormTitle = teFormTitle.Text;
                return result;
            }
        }

        /// <summary>
        /// Registers four item types, each paired with its property-grid wrapper. The designer can
        /// then add these items and edit them with their custom properties.
        /// </summary>
        private void InitialiseLayoutControl()
        {
            if (Log.ShouldTrace(2))
            {
                using (Log.EnterMethod(2))
                {
                    lcMain.RegisterFixedItemType(typeof(TextFieldLayoutControlItem));
                    lcMain.RegisterCustomPropertyGridWrapper(typeof(TextFieldLayoutControlItem), typeof(TextFieldLayoutControlItemPropertyWrapper));
                    lcMain.RegisterFixedItemType(typeof(CheckboxJsonSchemaLayoutControlItem));
                    lcMain.RegisterCustomPropertyGridWrapper(typeof(CheckboxJsonSchemaLayoutControlItem), typeof(CheckboxJsonSchemaLayoutControlItemPropertyWrapper));
                    lcMain.RegisterFixedItemType(typeof(ComboBoxEditLayoutControlItem));
                    lcMain.RegisterCustomPropertyGridWrapper(typeof(ComboBoxEditLayoutControlItem), typeof(ComboEditLayoutControlItemPropertyWrapper));
                    lcMain.RegisterFixedItemType(typeof(DateEditLayoutControlItem));
                    lcMain.RegisterCustomPropertyGridWrapper(typeof(DateEditLayoutControlItem), typeof(DateFieldLayoutControlItemPropertyWrapper));
                }
            }
            else
            {
                lcMain.RegisterFixedItemType(typeof(TextFieldLayoutControlItem));
                lcMain.RegisterCustomPropertyGridWrapper(typeof(TextFieldLayoutControlItem), typeof(TextFieldLayoutControlItemPropertyWrapper));
                lcMain.RegisterFixedItemType(typeof(CheckboxJsonSchemaLayoutControlItem));
                lcMain.RegisterCustomPropertyGridWrapper(typeof(CheckboxJsonSchemaLayoutControlItem), typeof(CheckboxJsonSchemaLayoutControlItemPropertyWrapper));
                lcMain.RegisterFixedItemType(typeof(ComboBoxEditLayoutControlItem));
                lcMain.RegisterCustomPropertyGridWrapper(typeof(ComboBoxEditLayoutControlItem), typeof(ComboEditLayoutControlItemPropertyWrapper));
                lcMain.RegisterFixedItemType(typeof(DateEditLayoutControlItem));
                lcMain.RegisterCustomPropertyGridWrapper(typeof(DateEditLayoutControlItem), typeof(DateFieldLayoutControlItemPropertyWrapper));
            }
        }

        /// <summary>
        /// Blank input leaves every control at its default. Any other text must parse as a JSON
        /// object, since JObject.Parse throws for non-object JSON.
        /// </summary>
        private void LoadInputData(string inputData)
        {
            if (Log.ShouldTrace(2))
            {
                using (Log.EnterMethod(2, new[] { "inputData" }, new object[] { inputData }))
                {
                    if (!string.IsNullOrWhiteSpace(inputData))
                    {
                        // Read pass: each matched item takes its value from the property named
                        // like the item.
                        var currentObject = JObject.Parse(inputData);
                        ProcessLayoutControlGroup(lcMain.Root, currentObject, false);
                    }
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(inputData))
                {
                    var currentObject = JObject.Parse(inputData);
                    ProcessLayoutControlGroup(lcMain.Root, currentObject, false);
                }
            }
        }

        /// <summary>
        /// Starts from the schema's sample JSON, so properties no item writes keep their sample
        /// values. A write pass then overwrites each property named like a field item with that
        /// control's value.
        /// </summary>
        private string SaveInputData()
        {
            if (Log.ShouldTrace(2))
            {
                using (Log.EnterMethod(2))
                {
                        var currentObject = Schema.ToSampleJson() as JObject;
                        ProcessLayoutControlGroup(lcMain.Root, currentObject, true);
                        // Returns the indented text of the filled object.
                        return currentObject.ToString();
                }
            }
            else
            {
                var currentObject = Schema.ToSampleJson() as JObject;
                ProcessLayoutControlGroup(lcMain.Root, currentObject, true);
                return currentObject.ToString();
            }
        }

        /// <summary>
        /// Visits items depth-first, and each item is tested against all three types independently.
        /// Nested groups and tab pages share one currentObject, so the JSON stays flat. Two items
        /// named alike in different groups map to the same property, and the later one visited wins
        /// on write.
        /// </summary>
        private void ProcessLayoutControlGroup(LayoutControlGroup group, JObject currentObject, bool write)
        {
            if (Log.ShouldTrace(2))
            {
                using (Log.EnterMethod(2, new[] { "group", "currentObject", "write" }, new object[] { group, currentObject, write }))
                {
                    foreach (var item in group.Items)
                    {
                        if (item is LayoutControlGroup lcg)
                        {
                            ProcessLayoutControlGroup(lcg, currentObject, write);
                        }

                        if (item is TabbedControlGroup tcg)
                        {
                            // Tabbed groups keep their pages outside Items, so they need their own
                            // walk.
                            ProcessTabbedGroup(tcg, currentObject, write);
                        }

                        if (item is LayoutControlItem lci)
                        {
                            ProcessLayoutControlItem(lci, currentObject, write);
                        }
                    }
                }
            }
            else
            {
                foreach (var item in group.Items)
                {
                    if (item is LayoutControlGroup lcg)
                    {
                        ProcessLayoutControlGroup(lcg, currentObject, write);
                    }

                    if (item is TabbedControlGroup tcg)
                    {
                        ProcessTabbedGroup(tcg, currentObject, write);
                    }

                    if (item is LayoutControlItem lci)
                    {
                        ProcessLayoutControlItem(lci, currentObject, write);
                    }
                }
            }
        }

        /// <summary>
        /// Walks every tab page as an ordinary group, passing the same object and direction.
        /// </summary>
        private void ProcessTabbedGroup(TabbedControlGroup group, JObject currentObject, bool write)
        {
            if (Log.ShouldTrace(2))
            {
                using (Log.EnterMethod(2, new[] { "group", "currentObject", "write" }, new object[] { group, currentObject, write }))
                {
                    // Each tab page is a LayoutControlGroup, so the cast in foreach holds for
                    // every page.
                    foreach (LayoutControlGroup tabPage in group.TabPages)
                    {
                        ProcessLayoutControlGroup(tabPage, currentObject, write);
                    }
                }
            }
            else
            {
                foreach (LayoutControlGroup tabPage in group.TabPages)
                {
                    ProcessLayoutControlGroup(tabPage, currentObject, write);
                }
            }
        }

        /// <summary>
        /// Converts one field item between its control and the JSON property named by item.Name.
        /// The write flag picks the direction. Text and combo values go over as plain strings,
        /// dates as sortable strings and checkboxes as the strings "true" or "false".
        /// </summary>
        private void ProcessLayoutControlItem(LayoutControlItem item, JObject currentObject, bool write)
        {
            if (Log.ShouldTrace(2))
            {
                using (Log.EnterMethod(2, new[] { "item", "currentObject", "write" }, new object[] { item, currentObject, write }))
                {
                    // Only items derived from the generic BaseJsonSchemaLayoutControlItem take
                    // part. Plain layout items, such as labels or spacers, are skipped. On read,
                    // items with no matching key in the JSON keep their current value.
                    if (RenveFen.Utilities.MiscUtils.IsSubclassOfRawGeneric(item.GetType(), typeof(BaseJsonSchemaLayoutControlItem<>))
                        && (write || currentObject.Property(item.Name) != null))
                    {
                        // Each item type has one case per direction, picked by the when guard.
                        // Matching item types outside these four cases leave both control and JSON
                        // unchanged.
                        switch (item)
                        {
                            case TextFieldLayoutControlItem tfLci when write:
                                // The JSON value becomes a string token holding the control's
                                // text.
                                currentObject.Property(tfLci.Name).Value = tfLci.InnerControl.Text;
                                break;
                            case TextFieldLayoutControlItem tfLci when !write:
                                tfLci.InnerControl.Text = currentObject.Property(tfLci.Name).Value.ToString();
                                break;
                            case DateEditLayoutControlItem dLci when write:
                                // Invariant "s" format gives yyyy-MM-ddTHH:mm:ss with no zone. For
                                // example, 9:05 in the morning is written as ...T09:05:00, so
                                // seconds are kept but fractions are not.
                                currentObject.Property(item.Name).Value = dLci.InnerControl.DateTime.ToString("s", CultureInfo.InvariantCulture);
                                break;
                            case DateEditLayoutControlItem dLci when !write:
                                // DateTime.Parse uses the current culture, yet still reads the
                                // ISO-like "s" text written above.
                                dLci.InnerControl.DateTime = DateTime.Parse(currentObject.Property(item.Name).Value.ToString());
                                break;    
                            case ComboBoxEditLayoutControlItem cLci when write:
                                currentObject.Property(item.Name).Value = cLci.InnerControl.Text;
                                break;
                            case ComboBoxEditLayoutControlItem cLci when !write:
                                // Sets the combo's text directly, so a stored value need not match
                                // any list entry to appear.
                                cLci.InnerControl.Text = currentObject.Property(item.Name).Value.ToString();
                                break;
                            case CheckboxJsonSchemaLayoutControlItem ccLci when write:
                                // Checked.ToString() yields "True" or "False"; lowering gives
                                // "true" or "false", stored as a JSON string rather than a
                                // boolean.
                                currentObject.Property(item.Name).Value = ccLci.InnerControl.Checked.ToString().ToLowerInvariant();
                                break;
                            case CheckboxJsonSchemaLayoutControlItem ccLci when !write:
                                // bool.Parse ignores case and surrounding whitespace, so both
                                // "true" and "True" load. Any other text throws FormatException.
                                ccLci.InnerControl.Checked = bool.Parse(currentObject.Property(item.Name).Value.ToString());
                                break;
                        }
                    }
                }
            }
            else
            {
                if (RenveFen.Utilities.MiscUtils.IsSubclassOfRawGeneric(item.GetType(), typeof(BaseJsonSchemaLayoutControlItem<>))
                    && (write || currentObject.Property(item.Name) != null))
                {
                    // Same mapping as the traced branch above, without the entry trace.
                    switch (item)
                    {
                        case TextFieldLayoutControlItem tfLci when write:
                            currentObject.Property(tfLci.Name).Value = tfLci.InnerControl.Text;
                            break;
                        case TextFieldLayoutControlItem tfLci when !write:
                            tfLci.InnerControl.Text = currentObject.Property(tfLci.Name).Value.ToString();
                            break;
                        case DateEditLayoutControlItem dLci when write:
                            currentObject.Property(item.Name).Value = dLci.InnerControl.DateTime.ToString("s", CultureInfo.InvariantCulture);
                            break;
                        case DateEditLayoutControlItem dLci when !write:
                            dLci.InnerControl.DateTime = DateTime.Parse(currentObject.Property(item.Name).Value.ToString());
                            break;    
                        case ComboBoxEditLayoutControlItem cLci when write:
                            currentObject.Property(item.Name).Value = cLci.InnerControl.Text;
                            break;
                        case ComboBoxEditLayoutControlItem cLci when !write:
                            cLci.InnerControl.Text = currentObject.Property(item.Name).Value.ToString();
                            break;
                        case CheckboxJsonSchemaLayoutControlItem ccLci when write:
                            currentObject.Property(item.Name).Value = ccLci.InnerControl.Checked.ToString().ToLowerInvariant();
                            break;
                        case CheckboxJsonSchemaLayoutControlItem ccLci when !write:
                            ccLci.InnerControl.Checked = bool.Parse(currentObject.Property(item.Name).Value.ToString());
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Design mode shows the title and designer panel, unlocks layout customization and sets a
        /// fixed caption. Input mode hides that panel and locks the layout. The caption then stays
        /// as the title handler last set it.
        /// </summary>
        private void SetFormMode()
        {
            if (Log.ShouldTrace(2))
            {
                using (Log.EnterMethod(2))
                {
                    if (SchemaDesignMode)
                    {
                        pcDesignControls.Visible = true;
                        lcMain.AllowCustomization = true;
                        // Runs after LoadDesignData, so it replaces the title-based caption set
                        // during loading. Later title edits change the caption again.
                        Text = "Json Schema Editor";
                    }
                    else
                    {
                        pcDesignControls.Visible = false;
                        lcMain.AllowCustomization = false;
                    }
                }
            }
            else
            {
                if (SchemaDesignMode)
                {
                    pcDesignControls.Visible = true;
                    lcMain.AllowCustomization = true;
                    Text = "Json Schema Editor";
                }
                else
                {
                    pcDesignControls.Visible = false;
                    lcMain.AllowCustomization = false;
                }
            }
        }

        /// <summary>
        /// Wired to lcMain.PopupMenuShowing; it only traces entry and leaves the menu as the
        /// control built it.
        /// </summary>
        private void lcMain_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            if (Log.ShouldTrace(2))
            {
                using (Log.EnterMethod(2, new[] { "sender", "e" }, new object[] { sender, e }))
                {
                }
            }
            else
            {
            }
        }

        /// <summary>
        /// Wired to the form's Load event; it only traces entry.
        /// </summary>
        private void JsonSchemaEditor_Load(object sender, EventArgs e)
        {
            if (Log.ShouldTrace(2))
            {
                using (Log.EnterMethod(2, new[] { "sender", "e" }, new object[] { sender, e }))
                {
                }
            }
            else
            {
            }
        }

        /// <summary>
        /// Renames each new item the designer adds to "New Field n". That name later serves as the
        /// item's JSON property key.
        /// </summary>
        private void lcMain_RequestUniqueName(object sender, UniqueNameRequestArgs e)
        {
            if (Log.ShouldTrace(2))
            {
                using (Log.EnterMethod(2, new[] { "sender", "e" }, new object[] { sender, e }))
                {
                    e.TargetItem.Name = GetUniqueName(e.ExistingNames.Cast<string>());
                }
            }
            else
            {
                e.TargetItem.Name = GetUniqueName(e.ExistingNames.Cast<string>());
            }
        }

        /// <summary>
        /// Returns the first "New Field n" with n from 1 upward that is not already taken. With
        /// existing names "New Field 1" and "New Field 3", it tries 1, finds it taken, and returns
        /// "New Field 2". The comparison is exact and case-sensitive.
        /// </summary>
        private static string GetUniqueName(IEnumerable<string> existingNames)
        {
            if (Log.ShouldTrace(2))
            {
                using (Log.EnterMethod(2, new[] { "existingNames" }, new object[] { existingNames }))
                {
                    int i = 0;
                    string result;
                    do
                    {
                        i++;
                        result = "New Field " + i;
                    } while (existingNames.Contains(result));

                    return result;
                }
            }
            else
            {
                int i = 0;
                string result;
                do
                {
                    i++;
                    result = "New Field " + i;
                } while (existingNames.Contains(result));

                return result;
            }
        }

        /// <summary>
        /// Opens the layout control's customization form. The button sits on pcDesignControls, so
        /// input mode cannot reach it.
        /// </summary>
        private void sbDesign_Click(object sender, EventArgs e)
        {
            if (Log.ShouldTrace(2))
            {
                using (Log.EnterMethod(2, new[] { "sender", "e" }, new object[] { sender, e }))
                {
                    lcMain.ShowCustomizationForm();
                }
            }
            else
            {
                lcMain.ShowCustomizationForm();
            }
        }

        /// <summary>
        /// Closing a modal form hides it without disposing it. The static dialog methods can
        /// therefore still read data from it before their using block ends.
        /// </summary>
        private void sbSave_Click(object sender, EventArgs e)
        {
            if (Log.ShouldTrace(2))
            {
                using (Log.EnterMethod(2, new[] { "sender", "e" }, new object[] { sender, e }))
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
            else
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Any result other than OK makes the dialog methods return a cancelled result without
        /// reading data.
        /// </summary>
        private void sbCancel_Click(object sender, EventArgs e)
        {
            if (Log.ShouldTrace(2))
            {
                using (Log.EnterMethod(2, new[] { "sender", "e" }, new object[] { sender, e }))
                {
                    DialogResult = DialogResult.Cancel;
                    Close();
                }
            }
            else
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        /// <summary>
        /// Null saved data forces design mode. Null designData opens an empty object schema with
        /// the default layout. SaveDesignData is called only on OK and before the form is disposed.
        /// </summary>
        public static SchemaDesignResult ShowEditorDialog(JsonSchemaStoreData designData, IWin32Window owner = null)
        {
            if (Log.ShouldTrace(1))
            {
                using (Log.EnterMethod(1, new[] { "designData", "owner" }, new object[] { designData, owner }))
                {
                    using (var editor = new JsonSchemaEditor(designData, null))
                    {
                        var result = editor.ShowDialog(owner) == DialogResult.OK ? new SchemaDesignResult(editor.SaveDesignData()) : new SchemaDesignResult(null);
                        return result;
                    }
                }
            }
            else
            {
                using (var editor = new JsonSchemaEditor(designData, null))
                {
                    var result = editor.ShowDialog(owner) == DialogResult.OK ? new SchemaDesignResult(editor.SaveDesignData()) : new SchemaDesignResult(null);
                    return result;
                }
            }
        }

        /// <summary>
        /// Null inputJson becomes an empty string so the form still opens in input mode. On OK the
        /// returned JSON comes from the schema's sample object overlaid with the control values.
        /// </summary>
        public static SchemaDataInputResult ShowInputDialog(JsonSchemaStoreData designData, string inputJson, IWin32Window owner = null)
        {
            if (Log.ShouldTrace(1))
            {
                using (Log.EnterMethod(1, new[] { "designData", "inputJson", "owner" }, new object[] { designData, inputJson, owner }))
                {
                    using (var editor = new JsonSchemaEditor(designData, inputJson ?? string.Empty))
                    {
                        var result = editor.ShowDialog(owner) == DialogResult.OK ? new SchemaDataInputResult(editor.SaveInputData()) : new SchemaDataInputResult(null);
                        return result;
                    }
                }
            }
            else
            {
                using (var editor = new JsonSchemaEditor(designData, inputJson ?? string.Empty))
                {
                    var result = editor.ShowDialog(owner) == DialogResult.OK ? new SchemaDataInputResult(editor.SaveInputData()) : new SchemaDataInputResult(null);
                    return result;
                }
            }
        }

        /// <summary>
        /// Caption follows every title edit, including the one made while loading design data.
        /// </summary>
        private void teFormTitle_EditValueChanged(object sender, EventArgs e)
        {
            if (Log.ShouldTrace(2))
            {
                using (Log.EnterMethod(2, new[] { "sender", "e" }, new object[] { sender, e }))
                {
                    Text = "Json Schema Editor - " + teFormTitle.Text;
                }
            }
            else
            {
                Text = "Json Schema Editor - " + teFormTitle.Text;
            }
        }

        /// <summary>
        /// Wired to the form's Resize event; it only traces entry. The size is read again when
        /// design data is saved.
        /// </summary>
        private void JsonSchemaEditor_Resize(object sender, EventArgs e)
        {
            if (Log.ShouldTrace(2))
            {
                using (Log.EnterMethod(2, new[] { "sender", "e" }, new object[] { sender, e }))
                {

                }
            }
            else
            {

            }
        }

        /// <summary>
        /// The controls below are created in InitializeComponent. lcMain holds the field items, and
        /// pcDesignControls holds the title box and the designer button and is hidden in input
        /// mode.
        /// </summary>
        private IContainer components;
        private LayoutControl lcMain;
        private SimpleButton sbSave;
        private SimpleButton sbCancel;
        private LayoutControlGroup Root;
        private PanelControl panelControl1;
        private PanelControl pcDesignControls;
        private SimpleButton sbDesign;
        private LabelControl labelControl1;
        private TextEdit teFormTitle;

        /// <summary>
        /// Disposes the component container when disposing and it exists, then lets the base form
        /// release the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (Log.ShouldTrace(2))
            {
                using (Log.EnterMethod(2, new[] { "disposing" }, new object[] { disposing }))
                {
                    if (disposing && components != null)
                    {
                        components.Dispose();
                    }
                    base.Dispose(disposing);
                }
            }
            else
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Builds the form: lcMain fills the space between a top design panel and a bottom button
        /// panel. The serialization options choose which appearance, padding and spacing settings a
        /// restored layout brings back. The buttons set DialogResult and also close through their
        /// click handlers. The handlers for unique names and title changes are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            if (Log.ShouldTrace(2))
            {
                using (Log.EnterMethod(2))
                {
                    lcMain = new LayoutControl();
                    Root = new LayoutControlGroup();
                    sbCancel = new SimpleButton();
                    sbSave = new SimpleButton();
                    panelControl1 = new PanelControl();
                    pcDesignControls = new PanelControl();
                    labelControl1 = new LabelControl();
                    teFormTitle = new TextEdit();
                    sbDesign = new SimpleButton();
                    ((ISupportInitialize)lcMain).BeginInit();
                    ((ISupportInitialize)Root).BeginInit();
                    ((ISupportInitialize)panelControl1).BeginInit();
                    panelControl1.SuspendLayout();
                    ((ISupportInitialize)pcDesignControls).BeginInit();
                    pcDesignControls.SuspendLayout();
                    ((ISupportInitialize)teFormTitle.Properties).BeginInit();
                    SuspendLayout();
                    lcMain.Dock = DockStyle.Fill;
                    lcMain.Location = new Point(0, 32);
                    lcMain.Name = "lcMain";
                    lcMain.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(886, 150, 650, 400);
                    lcMain.OptionsCustomizationForm.ShowLoadButton = false;
                    lcMain.OptionsCustomizationForm.ShowPropertyGrid = true;
                    lcMain.OptionsCustomizationForm.ShowSaveButton = false;
                    lcMain.OptionsSerialization.RestoreAppearanceItemCaption = true;
                    lcMain.OptionsSerialization.RestoreAppearanceTabPage = true;
                    lcMain.OptionsSerialization.RestoreGroupEnabled = true;
                    lcMain.OptionsSerialization.RestoreGroupPadding = true;
                    lcMain.OptionsSerialization.RestoreGroupSpacing = true;
                    lcMain.OptionsSerialization.RestoreLayoutGroupAppearanceGroup = true;
                    lcMain.OptionsSerialization.RestoreLayoutItemEnabled = true;
                    lcMain.OptionsSerialization.RestoreLayoutItemPadding = true;
                    lcMain.OptionsSerialization.RestoreLayoutItemSpacing = true;
                    lcMain.OptionsSerialization.RestoreRootGroupPadding = true;
                    lcMain.OptionsSerialization.RestoreRootGroupSpacing = true;
                    lcMain.OptionsSerialization.RestoreTabbedGroupPadding = true;
                    lcMain.OptionsSerialization.RestoreTabbedGroupSpacing = true;
                    lcMain.OptionsSerialization.RestoreTextToControlDistance = true;
                    lcMain.Root = Root;
                    lcMain.Size = new Size(899, 323);
                    lcMain.TabIndex = 0;
                    lcMain.Text = "layoutControl1";
                    lcMain.PopupMenuShowing += lcMain_PopupMenuShowing;
                    lcMain.RequestUniqueName += lcMain_RequestUniqueName;
                    Root.EnableIndentsWithoutBorders = DefaultBoolean.True;
                    Root.GroupBordersVisible = false;
                    Root.Name = "Root";
                    Root.Size = new Size(899, 323);
                    Root.TextVisible = false;
                    sbCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                    sbCancel.DialogResult = DialogResult.Cancel;
                    sbCancel.Location = new Point(794, 6);
                    sbCancel.Name = "sbCancel";
                    sbCancel.Size = new Size(100, 22);
                    sbCancel.TabIndex = 4;
                    sbCancel.Text = "Cancel changes";
                    sbCancel.Click += sbCancel_Click;
                    sbSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                    sbSave.DialogResult = DialogResult.OK;
                    sbSave.Location = new Point(688, 6);
                    sbSave.Name = "sbSave";
                    sbSave.Size = new Size(100, 22);
                    sbSave.TabIndex = 5;
                    sbSave.Text = "Save changes";
                    sbSave.Click += sbSave_Click;
                    panelControl1.Controls.Add(sbSave);
                    panelControl1.Controls.Add(sbCancel);
                    panelControl1.Dock = DockStyle.Bottom;
                    panelControl1.Location = new Point(0, 322);
                    panelControl1.Name = "panelControl1";
                    panelControl1.Size = new Size(899, 33);
                    panelControl1.TabIndex = 1;
                    pcDesignControls.Controls.Add(labelControl1);
                    pcDesignControls.Controls.Add(teFormTitle);
                    pcDesignControls.Controls.Add(sbDesign);
                    pcDesignControls.Dock = DockStyle.Top;
                    pcDesignControls.Location = new Point(0, 0);
                    pcDesignControls.Name = "pcDesignControls";
                    pcDesignControls.Size = new Size(899, 32);
                    pcDesignControls.TabIndex = 7;
                    labelControl1.Location = new Point(12, 9);
                    labelControl1.Name = "labelControl1";
                    labelControl1.Size = new Size(51, 13);
                    labelControl1.TabIndex = 8;
                    labelControl1.Text = "Form Title:";
                    teFormTitle.Location = new Point(69, 6);
                    teFormTitle.Name = "teFormTitle";
                    teFormTitle.Size = new Size(253, 20);
                    teFormTitle.TabIndex = 7;
                    teFormTitle.EditValueChanged += teFormTitle_EditValueChanged;
                    sbDesign.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                    sbDesign.Location = new Point(794, 4);
                    sbDesign.Name = "sbDesign";
                    sbDesign.Size = new Size(100, 23);
                    sbDesign.TabIndex = 6;
                    sbDesign.Text = "Open designer...";
                    sbDesign.Click += sbDesign_Click;
                    AutoScaleDimensions = new SizeF(6f, 13f);
                    AutoScaleMode = AutoScaleMode.Font;
                    ClientSize = new Size(899, 355);
                    Controls.Add(panelControl1);
                    Controls.Add(lcMain);
                    Controls.Add(pcDesignControls);
                    IconOptions.ShowIcon = false;
                    MaximizeBox = false;
                    MinimizeBox = false;
                    Name = "JsonSchemaEditor";
                    ShowInTaskbar = false;
                    SizeGripStyle = SizeGripStyle.Show;
                    Load += JsonSchemaEditor_Load;
                    Resize += JsonSchemaEditor_Resize;
                    ((ISupportInitialize)lcMain).EndInit();
                    ((ISupportInitialize)Root).EndInit();
                    ((ISupportInitialize)panelControl1).EndInit();
                    panelControl1.ResumeLayout(false);
                    ((ISupportInitialize)pcDesignControls).EndInit();
                    pcDesignControls.ResumeLayout(false);
                    pcDesignControls.PerformLayout();
                    ((ISupportInitialize)teFormTitle.Properties).EndInit();
                    ResumeLayout(false);
                }
            }
            else
            {
                lcMain = new LayoutControl();
                Root = new LayoutControlGroup();
                sbCancel = new SimpleButton();
                sbSave = new SimpleButton();
                panelControl1 = new PanelControl();
                pcDesignControls = new PanelControl();
                labelControl1 = new LabelControl();
                teFormTitle = new TextEdit();
                sbDesign = new SimpleButton();
                ((ISupportInitialize)lcMain).BeginInit();
                ((ISupportInitialize)Root).BeginInit();
                ((ISupportInitialize)panelControl1).BeginInit();
                panelControl1.SuspendLayout();
                ((ISupportInitialize)pcDesignControls).BeginInit();
                pcDesignControls.SuspendLayout();
                ((ISupportInitialize)teFormTitle.Properties).BeginInit();
                SuspendLayout();
                lcMain.Dock = DockStyle.Fill;
                lcMain.Location = new Point(0, 32);
                lcMain.Name = "lcMain";
                lcMain.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(886, 150, 650, 400);
                lcMain.OptionsCustomizationForm.ShowLoadButton = false;
                lcMain.OptionsCustomizationForm.ShowPropertyGrid = true;
                lcMain.OptionsCustomizationForm.ShowSaveButton = false;
                lcMain.OptionsSerialization.RestoreAppearanceItemCaption = true;
                lcMain.OptionsSerialization.RestoreAppearanceTabPage = true;
                lcMain.OptionsSerialization.RestoreGroupEnabled = true;
                lcMain.OptionsSerialization.RestoreGroupPadding = true;
                lcMain.OptionsSerialization.RestoreGroupSpacing = true;
                lcMain.OptionsSerialization.RestoreLayoutGroupAppearanceGroup = true;
                lcMain.OptionsSerialization.RestoreLayoutItemEnabled = true;
                lcMain.OptionsSerialization.RestoreLayoutItemPadding = true;
                lcMain.OptionsSerialization.RestoreLayoutItemSpacing = true;
                lcMain.OptionsSerialization.RestoreRootGroupPadding = true;
                lcMain.OptionsSerialization.RestoreRootGroupSpacing = true;
                lcMain.OptionsSerialization.RestoreTabbedGroupPadding = true;
                lcMain.OptionsSerialization.RestoreTabbedGroupSpacing = true;
                lcMain.OptionsSerialization.RestoreTextToControlDistance = true;
                lcMain.Root = Root;
                lcMain.Size = new Size(899, 323);
                lcMain.TabIndex = 0;
                lcMain.Text = "layoutControl1";
                lcMain.PopupMenuShowing += lcMain_PopupMenuShowing;
                lcMain.RequestUniqueName += lcMain_RequestUniqueName;
                Root.EnableIndentsWithoutBorders = DefaultBoolean.True;
                Root.GroupBordersVisible = false;
                Root.Name = "Root";
                Root.Size = new Size(899, 323);
                Root.TextVisible = false;
                sbCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                sbCancel.DialogResult = DialogResult.Cancel;
                sbCancel.Location = new Point(794, 6);
                sbCancel.Name = "sbCancel";
                sbCancel.Size = new Size(100, 22);
                sbCancel.TabIndex = 4;
                sbCancel.Text = "Cancel changes";
                sbCancel.Click += sbCancel_Click;
                sbSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                sbSave.DialogResult = DialogResult.OK;
                sbSave.Location = new Point(688, 6);
                sbSave.Name = "sbSave";
                sbSave.Size = new Size(100, 22);
                sbSave.TabIndex = 5;
                sbSave.Text = "Save changes";
                sbSave.Click += sbSave_Click;
                panelControl1.Controls.Add(sbSave);
                panelControl1.Controls.Add(sbCancel);
                panelControl1.Dock = DockStyle.Bottom;
                panelControl1.Location = new Point(0, 322);
                panelControl1.Name = "panelControl1";
                panelControl1.Size = new Size(899, 33);
                panelControl1.TabIndex = 1;
                pcDesignControls.Controls.Add(labelControl1);
                pcDesignControls.Controls.Add(teFormTitle);
                pcDesignControls.Controls.Add(sbDesign);
                pcDesignControls.Dock = DockStyle.Top;
                pcDesignControls.Location = new Point(0, 0);
                pcDesignControls.Name = "pcDesignControls";
                pcDesignControls.Size = new Size(899, 32);
                pcDesignControls.TabIndex = 7;
                labelControl1.Location = new Point(12, 9);
                labelControl1.Name = "labelControl1";
                labelControl1.Size = new Size(51, 13);
                labelControl1.TabIndex = 8;
                labelControl1.Text = "Form Title:";
                teFormTitle.Location = new Point(69, 6);
                teFormTitle.Name = "teFormTitle";
                teFormTitle.Size = new Size(253, 20);
                teFormTitle.TabIndex = 7;
                teFormTitle.EditValueChanged += teFormTitle_EditValueChanged;
                sbDesign.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                sbDesign.Location = new Point(794, 4);
                sbDesign.Name = "sbDesign";
                sbDesign.Size = new Size(100, 23);
                sbDesign.TabIndex = 6;
                sbDesign.Text = "Open designer...";
                sbDesign.Click += sbDesign_Click;
                AutoScaleDimensions = new SizeF(6f, 13f);
                AutoScaleMode = AutoScaleMode.Font;
                ClientSize = new Size(899, 355);
                Controls.Add(panelControl1);
                Controls.Add(lcMain);
                Controls.Add(pcDesignControls);
                IconOptions.ShowIcon = false;
                MaximizeBox = false;
                MinimizeBox = false;
                Name = "JsonSchemaEditor";
                ShowInTaskbar = false;
                SizeGripStyle = SizeGripStyle.Show;
                Load += JsonSchemaEditor_Load;
                Resize += JsonSchemaEditor_Resize;
                ((ISupportInitialize)lcMain).EndInit();
                ((ISupportInitialize)Root).EndInit();
                ((ISupportInitialize)panelControl1).EndInit();
                panelControl1.ResumeLayout(false);
                ((ISupportInitialize)pcDesignControls).EndInit();
                pcDesignControls.ResumeLayout(false);
                pcDesignControls.PerformLayout();
                ((ISupportInitialize)teFormTitle.Properties).EndInit();
                ResumeLayout(false);
            }
        }
    }
}

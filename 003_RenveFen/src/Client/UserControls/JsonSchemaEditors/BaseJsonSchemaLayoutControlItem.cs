/*
 * Defines a base layout item that binds one editor control to a named property in the JSON schema
 * of an ancestor control implementing IJsonSchemaHost. The constructor builds a fresh property and
 * lets the subclass fill it in. When the layout asks for the control, design mode writes that
 * property into the host schema under the item's Name; otherwise the item adopts the host's
 * property of that name. Renaming moves the schema entry to the new key, and destroying removes it
 * (design mode only) and disposes the control. The host is located by walking up the parent chain
 * and is then cached.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraLayout;
using NJsonSchema;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.JsonSchemaEditors
{
    /// <inheritdoc cref="IFixedLayoutControlItem" />
    public abstract class BaseJsonSchemaLayoutControlItem<TControl> : LayoutControlItem, IFixedLayoutControlItem
        where TControl : Control
    {
        static LoggerAdapter BaseJsonSchemaLayoutControlItemTracer = LogManagerAdapter.GetLogger(typeof(BaseJsonSchemaLayoutControlItem<TControl>));

        /// <summary>
        /// Key the property was last stored under; NameChanged needs it because Name already holds
        /// the new value when the entry is moved.
        /// </summary>
        private string _oldName;
        /// <summary>
        /// Cached result of FindJsonSchemaHost; a null result is not remembered, so each later call
        /// searches again.
        /// </summary>
        private IJsonSchemaHost _schemaHost;
        private JsonSchemaProperty _jsonSchemaProperty;

        protected BaseJsonSchemaLayoutControlItem()
        {
            using LoggerAdapter.ScopedLogger methodScope = BaseJsonSchemaLayoutControlItemTracer.TraceMemberScope();
            _oldName = Name;
            JsonSchemaProperty = new JsonSchemaProperty();
            // This virtual call runs before any derived constructor body, so overrides cannot rely
            // on state their own constructor sets.
            InitialiseJsonSchemaProperty();
        }

        public abstract override string TypeName { get; }
        public abstract string CustomizationName { get; }
        public abstract string JsonSafeValue { get; set; }

        protected internal JsonSchemaProperty JsonSchemaProperty
        {
            get
            {
                using LoggerAdapter.ScopedLogger methodScope = BaseJsonSchemaLayoutControlItemTracer.TraceMemberScope(traceLevel: 3);
                return _jsonSchemaProperty;
            }
            private set
            {
                using LoggerAdapter.ScopedLogger methodScope = BaseJsonSchemaLayoutControlItemTracer.TraceMemberScope(value, traceLevel: 3);
                _jsonSchemaProperty = value;
                // Before a control exists the hook is skipped, so CreateControl must read
                // JsonSchemaProperty itself rather than wait for OnSchemaPropertyUpdated.
                if (InnerControl != null) OnSchemaPropertyUpdated();
            }
        }

        protected internal TControl InnerControl
        {
            get
            {
                using LoggerAdapter.ScopedLogger methodScope = BaseJsonSchemaLayoutControlItemTracer.TraceMemberScope(traceLevel: 3);
                // Yields null when no control is set or it is not a TControl.
                return Control as TControl;
            }
            private set
            {
                using LoggerAdapter.ScopedLogger methodScope = BaseJsonSchemaLayoutControlItemTracer.TraceMemberScope(value, traceLevel: 3);
                Control = value;
            }
        }

        [DisplayName("Field Name")]
        public override string CustomizationFormText
        {
            get
            {
                using LoggerAdapter.ScopedLogger methodScope = BaseJsonSchemaLayoutControlItemTracer.TraceMemberScope(traceLevel: 3);
                return base.CustomizationFormText;
            }
            set
            {
                using LoggerAdapter.ScopedLogger methodScope = BaseJsonSchemaLayoutControlItemTracer.TraceMemberScope(value, traceLevel: 3);
                base.CustomizationFormText = value;
                // Setting Name is what re-keys the schema entry through NameChanged.
                Name = value;
            }
        }

        protected override void NameChanged()
        {
            using LoggerAdapter.ScopedLogger methodScope = BaseJsonSchemaLayoutControlItemTracer.TraceMemberScope();
            base.NameChanged();
            // A null ParentSchema means the property is not in a schema yet, so there is no entry
            // to move. Example: renaming "Field1" to "Age" removes key "Field1" and adds "Age"; if
            // "Age" already exists, Add throws.
            if (JsonSchemaProperty.ParentSchema != null)
            {
                FindJsonSchemaHost().Schema.Properties.Remove(_oldName);
                FindJsonSchemaHost().Schema.Properties.Add(Name, JsonSchemaProperty);
            }

            _oldName = Name;
        }

        private JsonSchema HostJsonSchema
        {
            get
            {
                using LoggerAdapter.ScopedLogger methodScope = BaseJsonSchemaLayoutControlItemTracer.TraceMemberScope(traceLevel: 3);
                return FindJsonSchemaHost().Schema;
            }
        }

        private IJsonSchemaHost FindJsonSchemaHost()
        {
            using LoggerAdapter.ScopedLogger methodScope = BaseJsonSchemaLayoutControlItemTracer.TraceMemberScope();
            if (_schemaHost != null) return _schemaHost;
            // Without an Owner there is no control tree to search yet.
            if (Owner == null) return null;

            Control control;
            IJsonSchemaHost host;
            // The loop has an empty body: it climbs from the owner through each Parent and stops
            // at the first IJsonSchemaHost or at the top of the tree.
            for (host = (control = Owner as Control) as IJsonSchemaHost; control != null && host == null;
                 host = (control = control.Parent) as IJsonSchemaHost)
            {
            }

            _schemaHost = host;
            return _schemaHost;
        }

        public Control OnCreateControl()
        {
            using LoggerAdapter.ScopedLogger methodScope = BaseJsonSchemaLayoutControlItemTracer.TraceMethodScope();
            // In design mode the item's own property wins and replaces any entry with the same
            // name; at run time the loaded schema's property replaces the item's, which also
            // triggers OnSchemaPropertyUpdated if a control already exists.
            if (FindJsonSchemaHost().SchemaDesignMode) HostJsonSchema.Properties[Name] = JsonSchemaProperty;
            else JsonSchemaProperty = HostJsonSchema.Properties[Name];

            return CreateControl();
        }

        protected abstract TControl CreateControl();

        protected abstract void InitialiseJsonSchemaProperty();

        public void OnInitialize()
        {
            using LoggerAdapter.ScopedLogger methodScope = BaseJsonSchemaLayoutControlItemTracer.TraceMethodScope();
            InitialiseControl();
        }

        public void OnDestroy()
        {
            using LoggerAdapter.ScopedLogger methodScope = BaseJsonSchemaLayoutControlItemTracer.TraceMethodScope();
            // Only design mode drops the property; at run time the schema keeps it.
            if (FindJsonSchemaHost().SchemaDesignMode) HostJsonSchema.Properties.Remove(Name);

            DestroyingControl();

            if (InnerControl != null)
            {
                InnerControl.Dispose();
                // Clearing Control stops the layout from keeping a disposed control.
                InnerControl = null;
            }
        }

        /// <summary>
        /// Hook for subclasses, run from OnInitialize; empty by default.
        /// </summary>
        protected virtual void InitialiseControl()
        {
            using LoggerAdapter.ScopedLogger methodScope = BaseJsonSchemaLayoutControlItemTracer.TraceMemberScope();
        }

        /// <summary>
        /// Hook run from OnDestroy before the control is disposed, so the control is still usable
        /// here.
        /// </summary>
        protected virtual void DestroyingControl()
        {
            using LoggerAdapter.ScopedLogger methodScope = BaseJsonSchemaLayoutControlItemTracer.TraceMemberScope();
        }

        /// <summary>
        /// Called whenever JsonSchemaProperty is replaced while a control exists, letting
        /// subclasses refresh the editor.
        /// </summary>
        protected internal virtual void OnSchemaPropertyUpdated()
        {
            using LoggerAdapter.ScopedLogger methodScope = BaseJsonSchemaLayoutControlItemTracer.TraceMemberScope();
        }

        /// <inheritdoc cref="IFixedLayoutControlItem.CustomizationImage" />
        public virtual Image CustomizationImage
        { get { return null; } }
        /// <inheritdoc cref="IFixedLayoutControlItem.AllowClipText" />
        public virtual bool AllowClipText
        { get { return false; } }
        /// <inheritdoc cref="IFixedLayoutControlItem.AllowChangeTextVisibility" />
        public virtual bool AllowChangeTextVisibility
        { get { return true; } }
        /// <inheritdoc cref="IFixedLayoutControlItem.AllowChangeTextLocation" />
        public virtual bool AllowChangeTextLocation
        { get { return true; } }
    }
}

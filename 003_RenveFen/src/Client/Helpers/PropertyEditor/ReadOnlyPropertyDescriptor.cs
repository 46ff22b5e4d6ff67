/*
 * Wraps an existing PropertyDescriptor so a property editor can force a property to be read-only,
 * while the wrapped descriptor still supplies the type, value, reset, serialization and display
 * metadata. The constructor copies the wrapped descriptor's attributes without any
 * ReadOnlyAttribute, so the read-only state comes from IsReadOnly. Every override runs inside a
 * tracer scope that logs its name and arguments.
 */
using System;
using System.ComponentModel;
using System.Linq;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.PropertyEditor {

    public class ReadOnlyPropertyDescriptor : PropertyDescriptor {

        /// <summary>
        /// The logger is static because ToAttributeArray uses it during the base constructor call,
        /// before any instance fields exist.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(ReadOnlyPropertyDescriptor));

        private readonly PropertyDescriptor _baseProp;
        private readonly bool _readOnly;

        public ReadOnlyPropertyDescriptor(PropertyDescriptor baseProp, bool readOnly)
            : base(baseProp.Name, ToAttributeArray(baseProp)) {
            _baseProp = baseProp ?? throw new ArgumentNullException(nameof(baseProp));
            _readOnly = readOnly;
        }

        /// <summary>
        /// Removes any ReadOnlyAttribute so the attribute set cannot contradict IsReadOnly, and
        /// passes every other attribute through unchanged.
        /// </summary>
        private static Attribute[] ToAttributeArray(PropertyDescriptor pd) {
            using (log.Tracer("ToAttributeArray(PropertyDescriptor)", new object[] { nameof(pd), pd })) {
                return pd.Attributes
                    .OfType<Attribute>()
                    .Where(a => !(a is ReadOnlyAttribute))
                    .ToArray();
            }
        }

        public override Type ComponentType {
            get {
                using (log.TracerTrace("get_ComponentType()")) {
                    return _baseProp.ComponentType;
                }
            }
        }

        /// <summary>
        /// Wrapping can only add read-only status, never remove it: for example, readOnly false
        /// over a read-only base descriptor still returns true.
        /// </summary>
        public override bool IsReadOnly {
            get {
                using (log.TracerTrace("get_IsReadOnly()")) {
                    return _readOnly || _baseProp.IsReadOnly;
                }
            }
        }

        public override Type PropertyType {
            get {
                using (log.TracerTrace("get_PropertyType()")) {
                    return _baseProp.PropertyType;
                }
            }
        }

        public override bool CanResetValue(object component) {
            using (log.Tracer("CanResetValue(Object)", new object[] { nameof(component), component })) {
                return _baseProp.CanResetValue(component);
            }
        }

        public override object GetValue(object component) {
            using (log.Tracer("GetValue(Object)", new object[] { nameof(component), component })) {
                return _baseProp.GetValue(component);
            }
        }

        public override void ResetValue(object component) {
            using (log.Tracer("ResetValue(Object)", new object[] { nameof(component), component })) {
                _baseProp.ResetValue(component);
            }
        }

        public override void SetValue(object component, object value) {
            using (log.Tracer("SetValue(Object, Object)", new object[] { nameof(component), component, nameof(value), value })) {
                // Checks the combined IsReadOnly rather than _readOnly alone, so a base descriptor
                // that is itself read-only is also rejected before any write reaches it.
                if (IsReadOnly)
                    throw new InvalidOperationException($"Property '{Name}' is read-only.");
                _baseProp.SetValue(component, value);
                // Change listeners are notified only after the base write returns, so if the base
                // SetValue throws, no event is raised.
                OnValueChanged(component, EventArgs.Empty);
            }
        }

        public override bool ShouldSerializeValue(object component) {
            using (log.Tracer("ShouldSerializeValue(Object)", new object[] { nameof(component), component })) {
                return _baseProp.ShouldSerializeValue(component);
            }
        }

        /// <summary>
        /// Category, Description and DisplayName come from the wrapped descriptor rather than from
        /// the filtered attribute array given to the base constructor.
        /// </summary>
        public override string Category {
            get {
                using (log.TracerTrace("get_Category()")) {
                    return _baseProp.Category;
                }
            }
        }

        public override string Description {
            get {
                using (log.TracerTrace("get_Description()")) {
                    return _baseProp.Description;
                }
            }
        }

        public override string DisplayName {
            get {
                using (log.TracerTrace("get_DisplayName()")) {
                    return _baseProp.DisplayName;
                }
            }
        }

    }

}

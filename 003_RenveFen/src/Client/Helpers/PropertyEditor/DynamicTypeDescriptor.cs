using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace RenveFen.Client.Helpers.PropertyEditor
{
    /// <summary>
    /// Shows an object in a PropertyGrid with some of its type's properties left out: build it for the type, remove
    /// the properties that should not be offered (RemoveProperty), then wrap an instance (FromComponent). The grid
    /// edits the wrapped instance, which Component returns.
    /// </summary>
    public class DynamicTypeDescriptor : CustomTypeDescriptor
    {
        private readonly Type _type;
        private readonly List<PropertyDescriptor> _properties;

        public DynamicTypeDescriptor(Type type)
            : base(TypeDescriptor.GetProvider(type).GetTypeDescriptor(type))
        {
            _type = type ?? throw new ArgumentNullException(nameof(type));
            _properties = TypeDescriptor.GetProperties(type).Cast<PropertyDescriptor>().ToList();
        }

        private DynamicTypeDescriptor(DynamicTypeDescriptor template, object component)
            : base(TypeDescriptor.GetProvider(component).GetTypeDescriptor(component))
        {
            _type = template._type;
            _properties = template._properties.ToList();
            Component = component;
        }

        /// <summary>The wrapped instance (null on the template built from the type).</summary>
        public object Component { get; }

        /// <summary>Leaves the named property out of what the grid shows.</summary>
        public void RemoveProperty(string propertyName)
        {
            _properties.RemoveAll(p => p.Name == propertyName);
        }

        /// <summary>A descriptor for the instance, showing the properties this one has kept.</summary>
        public DynamicTypeDescriptor FromComponent(object component)
        {
            if (component == null)
                throw new ArgumentNullException(nameof(component));
            if (!_type.IsInstanceOfType(component))
                throw new ArgumentException($"The component is not a {_type.Name}.", nameof(component));
            return new DynamicTypeDescriptor(this, component);
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            return new PropertyDescriptorCollection(_properties.ToArray(), true);
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            var filtered = _properties.Where(p => attributes == null || attributes.All(a => p.Attributes.Matches(a) || a.IsDefaultAttribute()));
            return new PropertyDescriptorCollection(filtered.ToArray(), true);
        }

        /// <summary>Property values are read from and written to the wrapped instance.</summary>
        public override object GetPropertyOwner(PropertyDescriptor pd)
        {
            return Component;
        }
    }
}

/*
 * Describes one license field by its expected type, its name and an untyped value. Nothing here
 * checks that Value matches Type, so a value of any other type is accepted as is.
 */
using System;

namespace RenveFen.Licensing
{
    public class LicenseField
    {
        private Type _type;
        private string _name;
        private object _value;

        public Type Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public object Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        /// <summary>
        /// Name starts as an empty string rather than null, so name comparisons see an empty name,
        /// while Type and Value stay null.
        /// </summary>
        public LicenseField()
        {
            Type = null;
            Name = string.Empty;
            Value = null;
        }

        /// <summary>
        /// Value starts null, for a field whose type and name are known before its content is set.
        /// </summary>
        public LicenseField(Type type, string name)
        {
            Type = type;
            Name = name;
            Value = null;
        }

        public LicenseField(Type type, string name, object value)
        {
            Type = type;
            Name = name;
            Value = value;
        }
    }
}

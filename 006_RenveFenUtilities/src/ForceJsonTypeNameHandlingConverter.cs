using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace RenveFen.Utilities
{
    /// <summary>
    /// Writes and reads "$type" for every object whose class, a base class, an interface or its
    /// assembly carries [ForceJsonTypeNameHandling], whatever the serializer's own
    /// TypeNameHandling is.
    /// </summary>
    public class ForceJsonTypeNameHandlingConverter : JsonConverter
    {
        /// <summary>
        /// Set while this converter hands an object to the serializer, so the serializer does the
        /// work itself instead of calling back into the converter for the same object.
        /// </summary>
        [ThreadStatic]
        private static bool _disabled;

        public ForceJsonTypeNameHandlingConverter()
        {
        }

        public override bool CanRead => !_disabled;

        public override bool CanWrite => !_disabled;

        public override bool CanConvert(Type objectType)
        {
            if (_disabled || objectType == null || objectType.IsPrimitive || objectType == typeof(string))
                return false;
            return HasForceAttribute(objectType);
        }

        private static bool HasForceAttribute(Type type)
        {
            if (type.Assembly.GetCustomAttributes(typeof(ForceJsonTypeNameHandlingAttribute), false).Any())
                return true;
            for (var current = type; current != null; current = current.BaseType)
            {
                if (current.GetCustomAttributes(typeof(ForceJsonTypeNameHandlingAttribute), false).Any())
                    return true;
            }
            return type.GetInterfaces().Any(i => i.GetCustomAttributes(typeof(ForceJsonTypeNameHandlingAttribute), false).Any());
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var previousHandling = serializer.TypeNameHandling;
            _disabled = true;
            try
            {
                serializer.TypeNameHandling = TypeNameHandling.Objects;
                serializer.Serialize(writer, value, typeof(object));
            }
            finally
            {
                serializer.TypeNameHandling = previousHandling;
                _disabled = false;
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            var previousHandling = serializer.TypeNameHandling;
            _disabled = true;
            try
            {
                serializer.TypeNameHandling = TypeNameHandling.Objects;
                return serializer.Deserialize(reader, objectType);
            }
            finally
            {
                serializer.TypeNameHandling = previousHandling;
                _disabled = false;
            }
        }
    }
}

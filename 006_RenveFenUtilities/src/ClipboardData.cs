/*
 * Provides a read-only Json.NET converter base that reads a JSON object as string keys and values
 * and hands them to a subclass factory to build the result. It also declares a marker attribute
 * that has no members of its own.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities
{
    public abstract class FactoryConverter<T> : JsonConverter
    {
        private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(FactoryConverter<T>));

        protected FactoryConverter()
        {
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException("CustomCreationConverter should only be used while deserializing.");
        }

        /// <summary>
        /// A JSON null returns null without calling the factory. Otherwise the current value is
        /// deserialized whole into a dictionary, so every field must read as a string. A null from
        /// the factory is raised as a JsonSerializationException.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            var result = CreateAndPopulate(objectType, serializer.Deserialize<Dictionary<string, string>>(reader), serializer);

            if (result == null)
                throw new JsonSerializationException("No object created.");

            return result;
        }

        /// <summary>
        /// This matches T and any type assignable to it. For example, if T is an interface, every
        /// class implementing it matches.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }

        /// <summary>
        /// Subclasses choose and build the concrete instance from objectType and the raw field
        /// strings. Returning null counts as failure in ReadJson.
        /// </summary>
        protected abstract T CreateAndPopulate(Type objectType, Dictionary<string, string> jsonFields, JsonSerializer serializer);

        /// <summary>
        /// With CanWrite false, Json.NET skips this converter when serializing, so WriteJson is not
        /// reached through it.
        /// </summary>
        public override bool CanWrite => false;
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Interface)]
    public class ForceJsonTypeNameHandlingAttribute : Attribute
    {
        private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(ForceJsonTypeNameHandlingAttribute));

        public ForceJsonTypeNameHandlingAttribute()
        {
        }
    }
}

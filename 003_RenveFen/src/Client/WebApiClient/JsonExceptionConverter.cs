/*
 * Converts exceptions to and from JSON for Json.NET. Writing stores the exception's short type
 * name under "discriminator", plus its message, stack trace, source and any inner exception.
 * Reading rebuilds the message and the inner chain, looks the discriminator up among the loaded
 * assemblies, and constructs that type or else a plain Exception. Stack trace and source are not
 * restored.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RenveFen.Client.WebApiClient
{
    /// <summary>
    /// Lets the v2 API clients read and write exceptions in JSON (the server returns errors as serialized exceptions):
    /// an object with "discriminator" (the exception type name), "Message", "StackTrace" and "InnerException".
    /// Reading creates the named exception type when it is known and has a (string) or (string, Exception)
    /// constructor, else a plain Exception with the message.
    /// </summary>
    public class JsonExceptionConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(Exception).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Anything that is not an exception, null included, is written as a JSON null.
            var exception = value as Exception;
            if (exception == null)
            {
                writer.WriteNull();
                return;
            }
            var json = new JObject
            {
                ["discriminator"] = exception.GetType().Name,
                ["Message"] = exception.Message,
                ["StackTrace"] = exception.StackTrace,
                ["Source"] = exception.Source
            };
            if (exception.InnerException != null)
                json["InnerException"] = JToken.FromObject(exception.InnerException, serializer);
            json.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            var json = JObject.Load(reader);
            // Both casings of the property names are accepted, and a missing message becomes an
            // empty string.
            var message = (string)json["Message"] ?? (string)json["message"] ?? string.Empty;
            Exception inner = null;
            var innerToken = json["InnerException"] ?? json["innerException"];
            // The inner exception is read recursively with Exception as the target, so its own
            // discriminator still picks its class.
            if (innerToken != null && innerToken.Type == JTokenType.Object)
                inner = (Exception)ReadJson(innerToken.CreateReader(), typeof(Exception), null, serializer);

            var typeName = (string)json["discriminator"];
            var type = objectType;
            if (!string.IsNullOrEmpty(typeName))
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type candidate = null;
                    try
                    {
                        // Only the first exception type in each assembly with the matching short
                        // name is tried. An assembly whose types cannot all be loaded is skipped.
                        foreach (var t in assembly.GetTypes())
                            if (t.Name == typeName && typeof(Exception).IsAssignableFrom(t)) { candidate = t; break; }
                    }
                    catch (System.Reflection.ReflectionTypeLoadException) { }
                    // A candidate that does not fit the requested type is passed over, and the
                    // search moves on to the next assembly.
                    if (candidate != null && objectType.IsAssignableFrom(candidate)) { type = candidate; break; }
                }
            }

            try
            {
                // The public (string, Exception) constructor is preferred so the inner exception
                // is kept. A constructor that throws, or a type with neither constructor, ends in
                // a plain Exception.
                if (type.GetConstructor(new[] { typeof(string), typeof(Exception) }) != null)
                    return Activator.CreateInstance(type, message, inner);
                if (type.GetConstructor(new[] { typeof(string) }) != null)
                    return Activator.CreateInstance(type, message);
            }
            catch (System.Reflection.TargetInvocationException) { }
            return new Exception(message, inner);
        }
    }
}

/*
 * Exposes one property of a JSON document as a parameter. A supplied accessor turns the target
 * into a JSON string, and the property named by the identifier is returned as text. The stored
 * identifier carries a "data-" prefix, which is stripped again for the lookup and for the display
 * label.
 */
using System;

using Newtonsoft.Json.Linq;

using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Integration.Parameters
{
    public class GenericJsonDataParameter : DataObjectParameter
    {
        public GenericJsonDataParameter(string identifier, Type inputType, Type outputType, Func<object, string> dataAccessor)
        {
            _dataAccessor = dataAccessor;
            _inputType = inputType;
            _outputType = outputType;
            // For example, identifier "price" becomes "data-price". The unprefixed name is then
            // recovered by removing "data-" when reading the JSON.
            _identifier = "data-" + identifier;
        }

        public override string Identifier => _identifier;
        public override Type InputType => _inputType;
        public override Type OutputType => _outputType;

        public override object ExtractParameterValue(object target)
        {
            var jsonString = _dataAccessor(target);
            // A null, empty or whitespace JSON string returns an empty string without parsing, so
            // targets with no data never reach JObject.Parse.
            if (string.IsNullOrWhiteSpace(jsonString)) { return string.Empty; }
            // Stripping "data-" removes every occurrence, so an identifier that itself contains
            // "data-" looks up a different name. A missing property yields an empty string.
            return JObject.Parse(jsonString)
                            .Property(Identifier.Replace("data-", string.Empty))?.Value
                            ?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// The label pairs the input type name with the bare property name, for example "Order -
        /// price", while the last argument keeps the prefixed "data-price".
        /// </summary>
        protected override ParameterDisplayInfo InitialiseDisplayInfo() => new ParameterDisplayInfo("JSON data parameters...", InputType.Name + " - " + Identifier.Replace("data-", string.Empty), null, Identifier);

        private readonly Func<object, string> _dataAccessor;
        private readonly string _identifier;
        private readonly Type _inputType;
        private readonly Type _outputType;
    }
}

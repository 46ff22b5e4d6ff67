// Stand-in for the UnitsNet.Serialization.JsonNet package: only the members RenveFen calls.
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnitsNet.Serialization.JsonNet
{
    /// <summary>
    /// Writes a quantity as {"Unit":"LengthUnit.Meter","Value":1.5} and reads it back into the
    /// quantity type that unit belongs to.
    /// </summary>
    public class UnitsNetIQuantityJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(IQuantity).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            var quantity = (IQuantity)value;
            writer.WriteStartObject();
            writer.WritePropertyName("Unit");
            writer.WriteValue(quantity.Unit.GetType().Name + "." + quantity.Unit);
            writer.WritePropertyName("Value");
            writer.WriteValue((double)quantity.Value);
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            var token = JObject.Load(reader);
            var unitText = (string)(token.GetValue("Unit", StringComparison.OrdinalIgnoreCase) ?? throw new JsonSerializationException("Quantity has no Unit."));
            var valueToken = token.GetValue("Value", StringComparison.OrdinalIgnoreCase) ?? throw new JsonSerializationException("Quantity has no Value.");
            var value = Convert.ToDouble(((JValue)valueToken).Value, CultureInfo.InvariantCulture);

            var parts = unitText.Split('.');
            if (parts.Length != 2)
                throw new JsonSerializationException("Unit must be written as UnitType.UnitName: " + unitText);
            var unitType = Quantity.Infos.Select(i => i.UnitType).FirstOrDefault(t => t.Name == parts[0])
                           ?? throw new JsonSerializationException("Unknown unit type: " + parts[0]);
            var unit = (Enum)Enum.Parse(unitType, parts[1]);
            return Quantity.From(value, unit);
        }
    }
}

/*
 * Record that pairs a string key with a string of encoded schema data, stored under the XML
 * element "schemaData".
 */
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
    public class SchemaData : XmlObject
    {
        public string Key;
        public string EncodedSchemaData;

        public SchemaData() : base("schemaData") { }
        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(SchemaData));
    }
}

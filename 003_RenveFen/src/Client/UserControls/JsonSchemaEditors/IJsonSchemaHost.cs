/*
 * Hosts an NJsonSchema schema and reports whether schema design mode is on.
 */
using NJsonSchema;

namespace RenveFen.Client.UserControls.JsonSchemaEditors
{
    public interface IJsonSchemaHost
    {
        JsonSchema Schema { get; }

        bool SchemaDesignMode { get; }

    }
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NJsonSchema;
using RenveFen.Client.UserControls.Generic;
using RenveFen.Client.Helpers.Integration.Parameters;
using RenveFen.Data.DTO;
using Newtonsoft.Json;

namespace RenveFen.Client.Helpers.Integration.Parameters
{
    /// <summary>
    /// Links a JSON schema to a property on a target type.
    /// </summary>
    public interface IJsonSchemaRegistration
    {
        /// <summary>
        /// Reads the JSON text for the target property from an instance.
        /// </summary>
        Func<object, string> DataAccessor { get; }
        Type TargetType { get; }
        JsonSchema Schema { get; }
        /// <summary>
        /// Data parameters that may be offered in this schema.
        /// </summary>
        IReadOnlyCollection<GenericJsonDataParameter> AvailableDataParameters { get; }
        string TargetProperty { get; }
    }
}

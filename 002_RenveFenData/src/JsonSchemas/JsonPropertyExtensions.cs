using NJsonSchema;
using System;
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.JsonSchemas
{
    /// <summary>
    /// Collection of extensions methods for the <see cref="JsonSchemaProperty"/> class.
    /// </summary>
    public static class JsonPropertyExtensions
    {
        #region Quick Access Methods

        /// <summary>
        /// Gets the property's quick access.
        /// </summary>
        /// <param name="jsonSchemaProperty">The value this method extends.</param>
        /// <returns>True if the value should be accessed quickly by the caller; otherwise, false.</returns>
        public static bool GetQuickAccess(this JsonSchemaProperty jsonSchemaProperty)
        {
            // A missing ExtensionData dictionary or a missing "QuickAccess" key both read as
            // false. The stored value must be a bool, because any other type under that key makes
            // the cast throw InvalidCastException.
            return (bool)((jsonSchemaProperty.ExtensionData != null) ? (jsonSchemaProperty.ExtensionData.ContainsKey("QuickAccess")) ? jsonSchemaProperty.ExtensionData["QuickAccess"] : (object)false : (object)false);
        }

        /// <summary>
        /// Sets the property's quick access value to a specified Boolean value.
        /// </summary>
        /// <param name="jsonSchemaProperty">The property to set the quick access of.</param>
        /// <param name="newValue">The new quick access value.</param>
        public static void SetQuickAccess(this JsonSchemaProperty jsonSchemaProperty, bool newValue)
        {
            // Properties with no extension data have a null dictionary, so it is created here
            // before the write.
            if (jsonSchemaProperty.ExtensionData == null)
            {
                jsonSchemaProperty.ExtensionData = new Dictionary<string, object>();
            }

            // The indexer overwrites an existing entry instead of throwing on a duplicate key.
            // Setting false still stores the key rather than removing it.
            jsonSchemaProperty.ExtensionData["QuickAccess"] = newValue;
        }

        #endregion Quick Access Methods

        #region Logging Data Members

        /// <summary>
        /// A static variable holding onto the logger implementation.
        /// </summary>
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(JsonPropertyExtensions));

        #endregion Logging Data Members
    }
}

/*
 * Lazily builds one JsonMediaTypeFormatter with Json.NET settings and caches it, so each call
 * after the first returns the same formatter.
 */
using System.Collections.Generic;
using System.Net.Http.Formatting;

using Newtonsoft.Json;

namespace RenveFen.Utilities
{
    /// <summary>
    /// Provides helper functions for resttful access
    /// </summary>
    public static class HttpUtil
    {
        #region "Fields"

        /// <summary>
        /// Stays null until JsonFormatter first runs, then holds the formatter it returns.
        /// </summary>
        static JsonMediaTypeFormatter _instance;

        #endregion

        /// <summary>
        /// Gets a shared instance of a JsonMediaTypeFormatter
        /// </summary>
        /// <returns></returns>
        public static JsonMediaTypeFormatter JsonFormatter()
        {
			// DateParseHandling.None keeps date-like JSON strings as strings instead of parsing
			// them to DateTime, and ForceJsonTypeNameHandlingConverter is the only converter
			// added.
			return _instance ?? (_instance = new JsonMediaTypeFormatter
			{
				SerializerSettings = new JsonSerializerSettings
				{
					Formatting = Formatting.Indented,
					ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
					DateParseHandling = DateParseHandling.None,
					PreserveReferencesHandling = PreserveReferencesHandling.Objects,
					TypeNameHandling = TypeNameHandling.None,
					Converters = new List<JsonConverter> { new ForceJsonTypeNameHandlingConverter() }
				}
			});
		}
	}
}

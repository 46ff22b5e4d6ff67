using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using RenveFen.Credentials;
using RenveFen.Forms.Integration;
using RenveFen.Helpers.Integration.Parameters;

// ReSharper disable once CheckNamespace
namespace RenveFen.Helpers.Integration {
    /// <summary>
    /// Holds one outgoing request's settings; every instance shares the same default delimiter
    /// taken from the registry when it is constructed.
    /// </summary>
    public class AdvancedHttpRequestSettings {
        /// <summary>
        /// First() throws when the registry has no delimiters, so constructing these settings needs
        /// at least one registered.
        /// </summary>
        private readonly ParameterDelimiter _defaultDelimiter = IntegrationSystemParameterRegistry
            .Instance
            .RegisteredParameterDelimiters
            .First();

        public AdvancedHttpRequestSettings(string urlDefaultValue = "") {
            CustomHeaders = new List<HttpHeaderInput>();
            // Stores the verb as text, "GET" by default, so it must stay parseable back into an
            // HttpMethod.
            HttpMethodVerb = HttpMethod.Get.ToString();

            // Url and Body both use the default delimiter's display value to mark placeholders;
            // Body starts empty.
            Url = new ParameterisedInputValue(urlDefaultValue, _defaultDelimiter.DisplayValue);
            Body = new ParameterisedInputValue(string.Empty, _defaultDelimiter.DisplayValue);
        }

        /// <summary>
        ///     Gets or sets the endpoint to direct the http request towards
        /// </summary>
        public ParameterisedInputValue Url { get; set; }

        /// <summary>
        ///     Gets or sets the verb for the http request method to use. Should be an appropriate string representation of a concrete instance of <see cref="System.Net.Http.HttpMethod"/>
        /// </summary>
        public string HttpMethodVerb { get; set; }

        /// <summary>
        ///     Gets or sets the body of the Http Request
        /// </summary>
        public ParameterisedInputValue Body { get; set; }

        /// <summary>
        ///     Gets or sets the timeout of the http request in seconds
        /// </summary>
        public int TimeoutSeconds { get; set; }

        /// <summary>
        ///     Gets or sets a custom group of headers for the http request
        /// </summary>
        public  List<HttpHeaderInput> CustomHeaders { get; set; }

        /// <summary>
        ///     Gets or sets the authentication type for the http request and its prarameters
        /// </summary>
        public AuthenticationType AuthenticationType { get; set; }
    }
}

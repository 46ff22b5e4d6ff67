using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using RenveFen.Client.Credentials;
using RenveFen.Client.Forms.Integration;
using RenveFen.Client.Helpers.Integration.Parameters;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Integration
{
    /// <summary>
    /// For when communicating with Web APIs through rest url standard, this is what is utilized for processing them
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.OrderingRules",
        "SA1202:Elements must be ordered by access",
        Justification = "Prioritize Public methods"
    )]
    public class AdvancedHttpRequestSettings
    {
        private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(AdvancedHttpRequestSettings));

        private ParameterisedInputValue? _url;
        private string? _httpMethodVerb;
        private ParameterisedInputValue? _body;
        /// <summary>
        /// Never set in the constructor, so the timeout stays 0 until a caller assigns one. No
        /// range is enforced here, and how zero or a negative value is treated depends on the code
        /// that sends the request.
        /// </summary>
        private int _timeoutSeconds;
        private List<HttpHeaderInput>? _headers;
        /// <summary>
        /// Left at the enum's zero value unless assigned.
        /// </summary>
        private AuthenticationType _authenticationType;

        /// <summary>
        /// Takes the first registered delimiter, so construction throws if the registry holds none.
        /// Which delimiter is the default depends on registration order.
        /// </summary>
        private readonly ParameterDelimiter _defaultDelimiter = IntegrationSystemParameterRegistry
            .Instance
            .RegisteredParameterDelimiters
            .First();

        /// <summary>Initializes a new instance of the <see cref="AdvancedHttpRequestSettings" /> class.</summary>
        /// <param name="urlDefaultValue">The URL default value.</param>
        public AdvancedHttpRequestSettings(string urlDefaultValue = "")
        {
            // Start with an empty list so callers can add headers without a null check.
            CustomHeaders = [];
            // Defaults to GET. The verb is kept as text, so any value can be assigned later and
            // nothing here checks it.
            HttpMethodVerb = HttpMethod.Get.ToString();
            // The URL and body both use the default delimiter's display form to mark parameters.
            // An empty default gives a URL with no text rather than a null.
            Url = new ParameterisedInputValue(urlDefaultValue, _defaultDelimiter.DisplayValue);
            // The body starts empty rather than null, so a GET with no payload needs no special
            // case.
            Body = new ParameterisedInputValue(string.Empty, _defaultDelimiter.DisplayValue);
        }

        /// <summary>
        /// Gets or sets the URL target used when making the Web API call.
        /// </summary>
        public ParameterisedInputValue Url
        {
            get
            {
                using (_log.TraceScope())
                {
                    return _url;
                }
            }

            set
            {
                using (_log.TraceScope())
                {
                    _url = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the HTTP method (verb) used when making the request.
        /// </summary>
        /// <value>The HTTP method verb.</value>
        public string HttpMethodVerb
        {
            get
            {
                using (_log.TraceScope())
                {
                    return _httpMethodVerb;
                }
            }

            set
            {
                using (_log.TraceScope())
                {
                    _httpMethodVerb = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the request body payload sent on the outbound Web API call.
        /// </summary>
        /// <value>The body.</value>
        public ParameterisedInputValue Body
        {
            get
            {
                using (_log.TraceScope())
                {
                    return _body;
                }
            }

            set
            {
                using (_log.TraceScope())
                {
                    _body = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the timeout (in seconds) applied to the HTTP request.
        /// </summary>
        /// <value>The timeout seconds.</value>
        public int TimeoutSeconds
        {
            get
            {
                using (_log.TraceScope())
                {
                    return _timeoutSeconds;
                }
            }

            set
            {
                using (_log.TraceScope())
                {
                    _timeoutSeconds = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets any custom HTTP headers that must accompany the request.
        /// </summary>
        /// <value>The custom headers.</value>
        public List<HttpHeaderInput> CustomHeaders
        {
            get
            {
                using (_log.TraceScope())
                {
                    return _headers;
                }
            }

            // Stores the list reference as given; null is accepted and later reads return it
            // unchanged.
            set
            {
                using (_log.TraceScope())
                {
                    _headers = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the authentication scheme used when communicating with the Web API.
        /// </summary>
        /// <value>The type of the authentication.</value>
        public AuthenticationType AuthenticationType
        {
            get
            {
                using (_log.TraceScope())
                {
                    return _authenticationType;
                }
            }

            set
            {
                using (_log.TraceScope())
                {
                    _authenticationType = value;
                }
            }
        }
    }
}

/*
 * Holds the settings for pushing journals to one web service: the target URL, a JSON body
 * template, two display texts for parameter identifiers, and advanced HTTP request settings. Each
 * property passes straight through to its backing field and opens a logger method scope; setters
 * record the incoming value. No field is initialised here, so each starts as null until it is
 * assigned.
 */
using Serilog.Events;
using RenveFen.Client.Helpers.Integration;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Integration.JournalPosting
{
	public class WebServiceJournalPushingSettings
	{
		private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(WebServiceJournalPushingSettings));

		private string _URL;

		private string _webServiceJSONBodyTemplate;

		private string _parameterIdentifierJSONBodyDisplayText;

		private string _parameterIdentifierURLDisplayText;

		/// <summary>
		/// No default instance is created, so code that reads AdvancedHttpRequestSettings must
		/// allow for null.
		/// </summary>
		private AdvancedHttpRequestSettings _advancedHttpRequestSettings;

		public string URL
		{
			get
			{
				using var methodScope = logger.BeginMemberMethodScope();
				return this._URL;
			}
			set
			{
				// The using declaration disposes the scope at the end of the setter, after the
				// field has been assigned.
				using var methodScope = logger.BeginMemberMethodScope(("value", value));
				this._URL = value;
			}
		}

		public string WebServiceJSONBodyTemplate
		{
			get
			{
				using var methodScope = logger.BeginMemberMethodScope();
				return this._webServiceJSONBodyTemplate;
			}
			set
			{
				using var methodScope = logger.BeginMemberMethodScope(("value", value));
				this._webServiceJSONBodyTemplate = value;
			}
		}

		public string ParameterIdentifierJSONBodyDisplayText
		{
			get
			{
				using var methodScope = logger.BeginMemberMethodScope();
				return this._parameterIdentifierJSONBodyDisplayText;
			}
			set
			{
				using var methodScope = logger.BeginMemberMethodScope(("value", value));
				this._parameterIdentifierJSONBodyDisplayText = value;
			}
		}

		public string ParameterIdentifierURLDisplayText
		{
			get
			{
				using var methodScope = logger.BeginMemberMethodScope();
				return this._parameterIdentifierURLDisplayText;
			}
			set
			{
				using var methodScope = logger.BeginMemberMethodScope(("value", value));
				this._parameterIdentifierURLDisplayText = value;
			}
		}

		public AdvancedHttpRequestSettings AdvancedHttpRequestSettings
		{
			get
			{
				using var methodScope = logger.BeginMemberMethodScope();
				return this._advancedHttpRequestSettings;
			}
			set
			{
				// Only the reference is stored, so later changes to the same settings object show
				// through this property.
				using var methodScope = logger.BeginMemberMethodScope(("value", value));
				this._advancedHttpRequestSettings = value;
			}
		}
	}
}

using Microsoft.Extensions.DependencyInjection;
using MoreLinq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using RenveFen.Tracer.Serilog.Adapters;
// ReSharper disable FunctionNeverReturns

namespace RenveFen.Utilities.Api
{
	/// <summary>
	/// Static api class for all general purpose methods.
	/// </summary>
	public static class RenveFenApi
	{
		#region Client Building Methods

		private static IHttpClientFactory _httpClientFactory;
		private static ServiceCollection _serviceCollection;
		private static ServiceProvider _serviceProvider;
		private static readonly Lazy<JsonSerializerSettings> StandardSerializerSettings = new Lazy<JsonSerializerSettings>(GetNewStandardApiSerializerSettings);
		private static readonly bool IsServiceSide = false;
		private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(RenveFenApi));

		/// <summary>
		/// A helper dictionary that holds the known exceptions for each known dll.
		/// </summary>
		private static readonly Lazy<IReadOnlyDictionary<string, Assembly>> StaticExceptionLookups = new Lazy<IReadOnlyDictionary<string, Assembly>>(
			() => new Dictionary<string, Assembly> { { "System.Data.SqlClient", Assembly.GetAssembly(typeof(System.Data.SqlClient.SqlConnection)) } });

		/// <summary>
		/// A helper dictionary that holds the known exceptions for each known dll.
		/// </summary>
		private static readonly Lazy<IReadOnlyDictionary<string, Assembly>> ExceptionLookups = new Lazy<IReadOnlyDictionary<string, Assembly>>(
			() => AppDomain.CurrentDomain
				.GetAssemblies()
				.Where(x => x.GetName().Name.StartsWith("RenveFen."))
				.SelectMany(x => x.GetTypes().Where(y => y.IsSubclassOf(typeof(Exception))))
				.DistinctBy(x => x.Namespace)
				.ToDictionary(x => x.Namespace, x => x.Assembly)
		);

		// The names of the headers added to the default request headers of the underlying HttpClient
		//  instance of the RenveFenApiClient object.
		public const string RENVEFEN_INSTANCE_ID_HEADER_NAME = "X-RenveFen-InstanceID";
		public const string RENVEFEN_USER_ID_HEADER_NAME = "X-RenveFen-UserID";
		public const string RENVEFEN_SESSION_ID_HEADER_NAME = "X-RenveFen-SessionID";
		public const string RENVEFEN_MACHINE_NAME_HEADER_NAME = "X-RenveFen-MachineName";
		public const string RENVEFEN_DATABASE_VERSION_HEADER_NAME = "X-RenveFen-DBVersion";
		public const string RENVEFEN_DEBUG_FLAG_HEADER_NAME = "X-RenveFen-Debug";
		public const string RENVEFEN_CORRELATION_ID_HEADER_NAME = "X-RenveFen-CorrelationId";

		static RenveFenApi()
		{
			// Running without an entry assembly, or inside the service itself, means we're on the service side.
			var entryAssembly = Assembly.GetEntryAssembly();
			// The name comparison ignores case.
			if (entryAssembly == null || entryAssembly.GetName().Name.ToLower() == "renvefen.service")
				IsServiceSide = true;
		}

		/// <summary>
		/// Gets a dictionary containing all known namespaces and the
		///  assemblies/dlls they are associated with.
		/// </summary>
		/// <returns>A dictionary containing a key consisting of a namespace name and
		///  an associated value of an object describing the assemble containing that namespace.</returns>
		private static IReadOnlyDictionary<string, Assembly> GetExceptionLookups()
		{
			// Merges both lookups into one dictionary. ToDictionary throws if any namespace
			// appears in both sources, so a RenveFen namespace must never match a static entry.
			return new List<IReadOnlyDictionary<string, Assembly>>() { ExceptionLookups.Value, StaticExceptionLookups.Value }
				.SelectMany(x => x).ToDictionary(x => x.Key, x => x.Value);
		}

		/// <summary>
		/// Takes an object of type T and serialises it as a JSON string.
		/// </summary>
		/// <typeparam name="T">The type of the object to serialise.</typeparam>
		/// <param name="value">The object to serialise.</param>
		/// <returns>A JSON string version of the object of type T.</returns>
		public static string SerialiseAsJsonWithStandardApiSettings<T>(this T value)
		{
			// Output includes $type and $id metadata, so the reader must use matching settings to
			// rebuild subtypes and shared references.
			return JsonConvert.SerializeObject(value, GetSharedStandardApiSerializerSettings());
		}

		/// <summary>
		/// Takes an string containing valid JSON and serialises it as an object of type T.
		/// </summary>
		/// <typeparam name="T">The type of the object to deserialise to.</typeparam>
		/// <param name="value">The JSON string to deserialise.</param>
		/// <returns>An object of type T contained within the given JSON string.</returns>
		public static T DeserialiseFromJsonWithStandardApiSettings<T>(this string value)
		{
			return JsonConvert.DeserializeObject<T>(value, GetSharedStandardApiSerializerSettings());
		}

		/// <summary>
		/// Resets the client factory to null so it will be rebuilt next time it is requested.
		/// </summary>
		public static void Reset()
		{
			// The next BuildClientFactory call rebuilds the service collection and provider,
			// picking up the current server URL and proxy settings.
			_httpClientFactory = null;
		}

		/// <summary>
		/// Gets the shared (ie. constant unchanging, global) serializer settings object,
		///  which is used for all non-user specific serialisation/deserialisation (ie.
		///  all XStoreManagers, all queries/request classes).
		/// </summary>
		/// <returns>A standardised Newtonsoft.Json serializer settings object.</returns>
		public static JsonSerializerSettings GetSharedStandardApiSerializerSettings()
		{
			// One instance is shared by every caller, so changing its properties affects all
			// serialisation. Use GetNewStandardApiSerializerSettings for a private copy.
			return StandardSerializerSettings.Value;
		}

		/// <summary>
		/// Gets a newly instantiated serializer setting object used for serializing/deserializing
		///  objects when making/handling API requests. Uses the "TypeName" handling serializer
		///  setting which meas all objects will contain type metadata.
		/// </summary>
		/// <returns>A Newtonsoft.Json serializer settings object.</returns>
		public static JsonSerializerSettings GetNewStandardApiSerializerSettings()
		{
			return new JsonSerializerSettings
			{
				// Tells the serializer how to handle entities with properties that turn out
				//  to be pointers to already serialised entities. Used for JSON designed for
				//  deserialising where you don't want duplicate instances of entities in the resulting
				//  object.
				PreserveReferencesHandling = PreserveReferencesHandling.Objects,

				// Tells the serializer to add type metadata to the serialised entities. This
				//  allows the serializer to know the subtypes of the serialised entities for
				//  entities which are stored in base typed properties.
				TypeNameHandling = TypeNameHandling.Objects,

				// Tells serializer to ignore null valued properties, when serializing and
				//  deserializing, rather than setting them explicitly.
				NullValueHandling = NullValueHandling.Ignore,

				// How to deal with missing properties on serialized objects, when deserializing.
				//  (ie. the CLR type of the serialized objects has a property which was not present on the
				//  deserialized object). Ignore = don't set, don'e throw exceptions.
				MissingMemberHandling = MissingMemberHandling.Ignore,

				// How dates formatted when serialised as a string.
				DateFormatHandling = DateFormatHandling.IsoDateFormat,

				// How time zone information is handled when serializing/deserializing DateTime objects.
				DateTimeZoneHandling = DateTimeZoneHandling.Local,

				// How the property names are formatted.
				ContractResolver = new CamelCasePropertyNamesContractResolver(),

				// Converters for non base (ie. non serializable) types.
				Converters =
				{
					// A custom object used to convert any objects which have
					//  the "JsonTypeName" attribute with the type name  of the given object.
					new ForceJsonTypeNameHandlingConverter(),

					new UnitsNet.Serialization.JsonNet.UnitsNetIQuantityJsonConverter(),

					new VersionConverter()
				}
			};
		}

		/// <summary>
		/// Returns false only when no server URL is configured. On the service side it returns true
		/// without creating anything, so callers must check IsServiceSide separately.
		/// </summary>
		private static bool BuildClientFactory()
		{
			// If already built then nothing to do.
			if (_httpClientFactory != null)
				return true;

			// If we're on the service side then don't do anything.
			if (IsServiceSide)
				return true;

			var baseUri = RenveFen.Utilities.Configuration.RenveFenUserSettingsManager.Instance.CurrentSettings.CurrentServerUrl;

			if (String.IsNullOrWhiteSpace(baseUri))
				return false;

			// Throws UriFormatException if the configured URL is not a valid absolute URI.
			var uri = new Uri(baseUri);

			// Create the service collection and the service provider required to support configuring the
			//  HttpClient Factory
			_serviceCollection = new ServiceCollection();

			// Add the client side transient message handler.
			_serviceCollection.AddTransient<WaitOperationHttpMessageHandler>();

			// The proxy is captured once when the factory is built. Later proxy setting changes
			// take effect only after Reset.
			var webProxy = RenveFen.Utilities.Configuration.RenveFenUserSettingsManager.Instance.CurrentSettings.ProxyInformation != null
				? RenveFen.Utilities.Configuration.RenveFenUserSettingsManager.Instance.CurrentSettings.ProxyInformation.CreateWebProxyObject()
				: null;

			// Create the custom client objects, and add it to the service collection.
			//  To take advantage of the client factory an implementation needs to be injected, not
			//  a new instance created.
			_serviceCollection
				.AddHttpClient<RenveFenApiClient>(client =>
				{
					client.BaseAddress = new Uri(uri, "/api/");
					client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
					client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("deflate"));
					client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
					// This default is always overwritten by CreateClient, which sets 10 minutes or
					// the caller's override.
					client.Timeout = new TimeSpan(0, 0, 60);   // Set default timeout to 60 seconds.
				})
				.ConfigurePrimaryHttpMessageHandler(() =>
				{
					// Decompression here matches the gzip/deflate Accept-Encoding headers set on
					// the client. With cookies off, the handler never stores or replays Set-Cookie
					// responses.
					return new HttpClientHandler()
					{
						AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
						Proxy = webProxy,
						UseCookies = false
					};
				})
				.AddHttpMessageHandler<WaitOperationHttpMessageHandler>();

			_serviceProvider = _serviceCollection.BuildServiceProvider();

			_httpClientFactory = _serviceProvider.GetRequiredService<IHttpClientFactory>();

			return true;
		}

		#endregion

		#region Debug Request Methods
		/// <summary>
		/// Returns null when no server URL is configured. Throws on the service side, because
		/// BuildClientFactory returns true there without building a factory.
		/// </summary>
		public static RenveFenApiClient CreateClient(IInstanceTokenReadOnly instanceToken,
			bool debugFlagState = false, TimeSpan? overrideTimeout = null)
		{
			// Create our client.
			if (!BuildClientFactory())
				return null;

			if (IsServiceSide)
				throw new InvalidOperationException();

			// Get the client from the services provider/factory.
			var apiClient = _serviceProvider.GetService<RenveFenApiClient>();

			// Get the underlying client for adding default headers.
			var client = apiClient.InnerHttpClient;

			// Update the client with the instance token headers.
			client.DefaultRequestHeaders.Add(RENVEFEN_INSTANCE_ID_HEADER_NAME, instanceToken.InstanceId.ToString());
			// Each resolution of the typed client gets a fresh HttpClient, so these Adds do not
			// collide with headers from an earlier client. Adding the same name twice to one
			// client throws.
			client.DefaultRequestHeaders.Add(RENVEFEN_USER_ID_HEADER_NAME, instanceToken.CurrentUserId.ToString());
			client.DefaultRequestHeaders.Add(RENVEFEN_SESSION_ID_HEADER_NAME, instanceToken.SessionId);
			client.DefaultRequestHeaders.Add(RENVEFEN_MACHINE_NAME_HEADER_NAME, instanceToken.MachineName);
			client.DefaultRequestHeaders.Add(RENVEFEN_DATABASE_VERSION_HEADER_NAME, instanceToken.DbVersion.ToString());
			// bool.ToString produces "True" or "False".
			client.DefaultRequestHeaders.Add(RENVEFEN_DEBUG_FLAG_HEADER_NAME, debugFlagState.ToString());
			// Generated once per client, so every request sent through this client carries the
			// same correlation id.
			client.DefaultRequestHeaders.Add(RENVEFEN_CORRELATION_ID_HEADER_NAME, Guid.NewGuid().ToString());

			// Set the overall timeout to 10 minutes if no override was specified.
			client.Timeout = new TimeSpan(0, 10, 0);

			// Overwrite the timeout if specified.
			if (overrideTimeout != null)
			{
				// Must be set before the client sends its first request. HttpClient rejects zero
				// or negative values other than Timeout.InfiniteTimeSpan.
				client.Timeout = (TimeSpan)overrideTimeout;
			}

			return apiClient;
		}

		#endregion
	}
}

/*
 * Keeps network credentials in two in-memory dictionaries, one keyed by URI prefix and
 * authentication type and one by host, port and authentication type, and persists both as JSON in
 * the user settings. Every add, update or remove bumps a version counter and saves the settings at
 * once. On save, each password is replaced by a marker constant. After loading, a lookup that
 * finds the marker shows a password prompt, stores the entered credential in memory and saves
 * again. The class also exposes both dictionaries read-only and enumerates them together as a
 * snapshot that fails if the service changes.
 */
using Newtonsoft.Json;

using Newtonsoft.Json.Linq;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Windows.Forms;

using RenveFen.Client.Forms.Dialogs.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.Configuration;

namespace RenveFen.Client.Credentials
{
	public class CredentialService : ICredentials, ICredentialsByHost, IEnumerable<CredentialServiceEntry>, IReadOnlyDictionary<CredentialUriKey, NetworkCredential>, IReadOnlyDictionary<CredentialHostKey, NetworkCredential>
	{
		#region Logging
		/// <summary>
		/// Shared by all instances; the TraceCall and DebugCall scopes log entry values and, where
		/// requested, return values.
		/// </summary>
		private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(CredentialService));
		#endregion
		/// <summary>
		/// Written in place of every real password when the cache is serialised. A loaded
		/// credential whose Password equals this value has no usable password, and the
		/// GetCredential overloads prompt the user for one.
		/// </summary>
		public const string SAVED_PASSWORD_NULL_VALUE = "[[{{[[RENVEFEN:NULLPASSWORD]]}}]]";
		/// <summary>
		/// URI-prefix entries; stays null until the first URI AddOrUpdate, so every reader checks
		/// for null.
		/// </summary>
		private Dictionary<CredentialUriKey, NetworkCredential> _cache;
		/// <summary>
		/// Host and port entries; created lazily like _cache and null-checked the same way.
		/// </summary>
		private Dictionary<CredentialHostKey, NetworkCredential> _cacheForHosts;
		/// <summary>
		/// Incremented by each AddOrUpdate and Remove; CredentialEnumerator compares against it to
		/// detect changes made after it was created.
		/// </summary>
		private int _version;

		#region Properties

		/// <summary>
		/// Both properties return SystemNetworkCredential.DefaultCredential. The AddOrUpdate
		/// overloads accept a SystemNetworkCredential only for NTLM, Kerberos or Negotiate.
		/// </summary>
		public static ICredentials DefaultCredentials
		{
			get
			{
				using (Logger.DebugCall(traceExitReturnValue: true))
				{
					return SystemNetworkCredential.DefaultCredential;
				}
			}
		}

		public static NetworkCredential DefaultNetworkCredentials
		{
			get
			{
				using (Logger.DebugCall(traceExitReturnValue: true))
				{
					return SystemNetworkCredential.DefaultCredential;
				}
			}
		}

		#endregion

		/// <summary>
		/// A null or empty setting yields an empty service. Otherwise CredentialServiceConverter
		/// rebuilds the entries, and every loaded password is the marker until the user is
		/// prompted.
		/// </summary>
		public static CredentialService LoadCredentialCacheFromSettings()
		{
			using (Logger.TraceCall())
			{
				string serialisedCache = RenveFenUserSettingsManager.Instance.CurrentSettings.SerialisedCredentialCache;
				if (!String.IsNullOrEmpty(serialisedCache))
				{
					return JsonConvert.DeserializeObject<CredentialService>(serialisedCache, new CredentialServiceConverter(), new NetworkCredentialConverter());
				}
				else
				{
					return new CredentialService();
				}
			}
		}

		public void SaveCredentialCacheToSettings()
		{
			using (Logger.TraceCall())
			{
				// NetworkCredentialConverter masks each password here, so only user names, domains
				// and the marker reach the settings store.
				string serialisedCache = JsonConvert.SerializeObject(this, new CredentialServiceConverter(), new NetworkCredentialConverter());
				RenveFenUserSettingsManager.Instance.CurrentSettings.SerialisedCredentialCache = serialisedCache;
				RenveFenUserSettingsManager.Instance.SaveSettings();
			}
		}

		#region Try Get Methods

		/// <summary>
		/// Dispatches on the runtime key type. Any other ICredentialKey implementation, or null,
		/// raises ArgumentException.
		/// </summary>
		public NetworkCredential GetCredential(ICredentialKey key)
		{
			using (Logger.TraceCall(traceEntryValues: new[] { new object[] { key } }, traceExitReturnValue: true))
			{
				switch (key)
				{
					case CredentialHostKey hostKey:
						return GetCredential(hostKey.Host, hostKey.Port, hostKey.AuthenticationType);

					case CredentialUriKey uriKey:
						return GetCredential(uriKey.UriPrefix, uriKey.AuthenticationType);

					default:
						throw new ArgumentException("Unrecognised credential key.");
				}
			}
		}

		/// <summary>
		/// Scans every URI entry rather than doing a dictionary lookup, because a stored prefix may
		/// match a longer request URI. Among the keys whose Match returns true, the one with the
		/// longest prefix string wins.
		/// </summary>
		public NetworkCredential GetCredential(Uri uriPrefix, string authType)
		{
			using (Logger.TraceCall(traceEntryValues: new[] { new object[] { uriPrefix, authType } }, traceExitReturnValue: true))
			{
				if (uriPrefix == (Uri)null)
				{
					throw new ArgumentNullException("uriPrefix");
				}
				if (authType == null)
				{
					throw new ArgumentNullException("authType");
				}
				// No URI entry has been added yet, so nothing can match.
				if (_cache == null)
				{
					return null;
				}

				// Starts below any real length, so the first match is always taken. Example:
				// prefixes of 9 and 14 characters both match; 9 > -1 selects the first, then 14 >
				// 9 replaces it. With equal lengths, the strict > keeps whichever came first in
				// dictionary order.
				int num = -1;
				KeyValuePair<CredentialUriKey, NetworkCredential> keyValuePair = default(KeyValuePair<CredentialUriKey, NetworkCredential>);
				foreach (KeyValuePair<CredentialUriKey, NetworkCredential> pair in _cache)
				{
					CredentialUriKey key = pair.Key;
					if (key.Match(uriPrefix, authType))
					{
						int length = key.UriPrefix.ToString().Length;
						if (length > num)
						{
							num = length;
							keyValuePair = pair;
						}
					}
				}

				// keyValuePair is still default when nothing matched, so its null Value makes the
				// method return null. A masked password triggers the prompt instead.
				if ((keyValuePair.Value != null) && (keyValuePair.Value.Password == SAVED_PASSWORD_NULL_VALUE))
				{
					//Need to get their password.
					CredentialManagerPasswordPromptForm dialog = new CredentialManagerPasswordPromptForm(new CredentialServiceEntry(keyValuePair.Key, keyValuePair.Value));
					if (dialog.ShowDialog() == DialogResult.OK)
					{
						// Only the in-memory entry gets the real password; the save that follows
						// writes the marker again, so the next process start prompts once more.
						_cache[keyValuePair.Key] = dialog.EditValue.Credential;
						this.SaveCredentialCacheToSettings();
						return _cache[keyValuePair.Key];
					}
					else
					{
						// A cancelled prompt returns null and leaves the masked entry in place.
						return null;
					}
				}

				return keyValuePair.Value;
			}
		}

		/// <summary>
		/// Exact lookup: host, port and authentication type must equal a stored CredentialHostKey,
		/// with no prefix or wildcard matching. The argument checks match those in the host
		/// AddOrUpdate.
		/// </summary>
		public NetworkCredential GetCredential(string host, int port, string authenticationType)
		{
			using (Logger.TraceCall(traceEntryValues: new[] { new object[] { host, port, authenticationType } }, traceExitReturnValue: true))
			{
				if (host == null)
				{
					throw new ArgumentNullException("host");
				}
				if (authenticationType == null)
				{
					throw new ArgumentNullException("authenticationType");
				}
				if (host.Length == 0)
				{
					throw new ArgumentException("The parameter 'host' cannot be an empty string.", "host");
				}
				if (port < 0)
				{
					throw new ArgumentOutOfRangeException("port");
				}
				if (_cacheForHosts == null)
				{
					return null;
				}
				CredentialHostKey key = new CredentialHostKey(host, port, authenticationType);
				// A missing key leaves result null, and the method returns that null.
				_cacheForHosts.TryGetValue(key, out var result);

				// Same marker handling as the URI overload: prompt, keep the real credential in
				// memory, save the masked form.
				if ((result != null) && (result.Password == SAVED_PASSWORD_NULL_VALUE))
				{
					//Need to get their password.
					CredentialManagerPasswordPromptForm dialog = new CredentialManagerPasswordPromptForm(new CredentialServiceEntry(key, result));
					if (dialog.ShowDialog() == DialogResult.OK)
					{
						_cacheForHosts[key] = dialog.EditValue.Credential;
						this.SaveCredentialCacheToSettings();
						return _cacheForHosts[key];
					}
					else
					{
						return null;
					}
				}

				return result;
			}
		}

		#endregion

		#region Non-Try Get Methods

		/// <summary>
		/// The non-generic enumerator yields the same CredentialServiceEntry snapshot as the public
		/// GetEnumerator.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		/// <summary>
		/// The enumerator copies both dictionaries when it is created. Later changes to the service
		/// are not seen; they make MoveNext and Current throw instead.
		/// </summary>
		public IEnumerator<CredentialServiceEntry> GetEnumerator()
		{
			using (Logger.TraceCall(traceExitReturnValue: true))
			{
				return new CredentialEnumerator(this);
			}
		}

		IEnumerator<KeyValuePair<CredentialHostKey, NetworkCredential>> IEnumerable<KeyValuePair<CredentialHostKey, NetworkCredential>>.GetEnumerator()
		{
			// The explicit dictionary views enumerate the live dictionaries directly, or an empty
			// sequence while the dictionary is still null.
			return ((IEnumerable<KeyValuePair<CredentialHostKey, NetworkCredential>>)_cacheForHosts ?? Enumerable.Empty<KeyValuePair<CredentialHostKey, NetworkCredential>>()).GetEnumerator();
		}

		IEnumerator<KeyValuePair<CredentialUriKey, NetworkCredential>> IEnumerable<KeyValuePair<CredentialUriKey, NetworkCredential>>.GetEnumerator()
		{
			return ((IEnumerable<KeyValuePair<CredentialUriKey, NetworkCredential>>)_cache ?? Enumerable.Empty<KeyValuePair<CredentialUriKey, NetworkCredential>>()).GetEnumerator();
		}

		#endregion

		#region Connection Cache Dictionary Implementation Methods

		public int Count
		{
			// Counts URI and host entries together, so it matches the number of entries the public
			// enumerator yields, not the Count of either dictionary view.
			get { using (Logger.DebugCall(traceExitReturnValue: true)) { return (_cache?.Count ?? 0) + (_cacheForHosts?.Count ?? 0); } }
		}

		//HOSTS

		public bool ContainsKey(CredentialHostKey key)
		{
			using (Logger.TraceCall(traceEntryValues: new[] { new object[] { key } }, traceExitReturnValue: true))
			{
				// False, rather than an exception, while no host entry exists.
				return _cacheForHosts != null && _cacheForHosts.ContainsKey(key);
			}
		}

		public NetworkCredential this[CredentialHostKey key]
		{
			get
			{
				using (Logger.DebugCall(traceEntryValues: new[] { new object[] { key } }, traceExitReturnValue: true))
				{
					return (_cacheForHosts ?? new Dictionary<CredentialHostKey, NetworkCredential>())[key];
				}
			}
		}

		IEnumerable<CredentialHostKey> IReadOnlyDictionary<CredentialHostKey, NetworkCredential>.Keys
		{
			get { return _cacheForHosts.Keys; }
		}

		public bool TryGetValue(CredentialHostKey key, out NetworkCredential value)
		{
			using (Logger.TraceCall(traceEntryValues: new[] { new object[] { key } }, traceExitReturnValue: true))
			{
				// Returns false with value null when the host cache has not been created yet.
				return (_cacheForHosts ?? new Dictionary<CredentialHostKey, NetworkCredential>()).TryGetValue(key, out value);
			}
		}

		IEnumerable<NetworkCredential> IReadOnlyDictionary<CredentialHostKey, NetworkCredential>.Values
		{
			get { return _cacheForHosts.Values; }
		}

		//URIs

		public bool ContainsKey(CredentialUriKey key)
		{
			using (Logger.TraceCall(traceEntryValues: new[] { new object[] { key } }, traceExitReturnValue: true))
			{
				// False, rather than an exception, while no URI entry exists.
				return _cache != null && _cache.ContainsKey(key);
			}
		}

		public NetworkCredential this[CredentialUriKey key]
		{
			get
			{
				using (Logger.DebugCall(traceEntryValues: new[] { new object[] { key } }, traceExitReturnValue: true))
				{
					// As with the host indexer, an absent key raises KeyNotFoundException whether
					// or not _cache exists.
					return (_cache ?? new Dictionary<CredentialUriKey, NetworkCredential>())[key];
				}
			}
		}

		IEnumerable<CredentialUriKey> IReadOnlyDictionary<CredentialUriKey, NetworkCredential>.Keys
		{
			get { return _cache.Keys; }
		}

		public bool TryGetValue(CredentialUriKey key, out NetworkCredential value)
		{
			using (Logger.TraceCall(traceEntryValues: new[] { new object[] { key } }, traceExitReturnValue: true))
			{
				// Returns false with value null when the URI cache has not been created yet.
				return (_cache ?? new Dictionary<CredentialUriKey, NetworkCredential>()).TryGetValue(key, out value);
			}
		}

		IEnumerable<NetworkCredential> IReadOnlyDictionary<CredentialUriKey, NetworkCredential>.Values
		{
			get { return _cache.Values; }
		}

		/// <summary>
		/// Replaces any credential stored under the same prefix and authentication type. It then
		/// bumps the version and saves the settings immediately, so each call writes the settings
		/// once.
		/// </summary>
		public void AddOrUpdate(Uri uriPrefix, string authType, NetworkCredential cred)
		{
			using (Logger.TraceCall(traceEntryValues: new object[][] { new object[] { uriPrefix, authType, cred } }))
			{
				if (uriPrefix == (Uri)null)
				{
					throw new ArgumentNullException("uriPrefix");
				}
				if (authType == null)
				{
					throw new ArgumentNullException("authType");
				}
				// A SystemNetworkCredential is accepted only for NTLM, Kerberos or Negotiate,
				// compared case-insensitively with the enum names. Any other scheme is rejected
				// before the cache is touched.
				if (cred is SystemNetworkCredential)
				{
					if (!String.Equals(authType, AuthenticationType.NTLM.ToString(), StringComparison.OrdinalIgnoreCase)
						&& !String.Equals(authType, AuthenticationType.Kerberos.ToString(), StringComparison.OrdinalIgnoreCase)
						&& !String.Equals(authType, AuthenticationType.Negotiate.ToString(), StringComparison.OrdinalIgnoreCase))
					{
						throw new ArgumentException("Default credentials cannot be supplied for the " + authType + " authentication scheme.", "authType");
					}
				}
				CredentialUriKey key = new CredentialUriKey(uriPrefix, authType);
				if (_cache == null)
				{
					_cache = new Dictionary<CredentialUriKey, NetworkCredential>();
				}
				if (_cache.ContainsKey(key))
				{
					_cache[key] = cred;
				}
				else
				{
					_cache.Add(key, cred);
				}
				// Incrementing before the save invalidates every live CredentialEnumerator, even
				// when only the credential value changed.
				_version++;
				SaveCredentialCacheToSettings();
			}
		}

		/// <summary>
		/// Dispatches on the runtime type of the entry's Key through the ICredentialKey overload.
		/// </summary>
		public void AddOrUpdate(CredentialServiceEntry credentialServiceEntry)
		{
			using (Logger.TraceCall(traceEntryValues: new[] { new object[] { credentialServiceEntry } }))
			{
				AddOrUpdate(credentialServiceEntry.Key, credentialServiceEntry.Credential);
			}
		}

		/// <summary>
		/// Any key that is neither a URI key nor a host key, null included, raises
		/// InvalidOperationException.
		/// </summary>
		public void AddOrUpdate(ICredentialKey key, NetworkCredential credential)
		{
			using (Logger.TraceCall(traceEntryValues: new[] { new object[] { key, credential } }))
			{
				switch (key)
				{
					case CredentialUriKey uriKey:
						AddOrUpdate(uriKey.UriPrefix, uriKey.AuthenticationType, credential);
						break;

					case CredentialHostKey hostKey:
						AddOrUpdate(hostKey.Host, hostKey.Port, hostKey.AuthenticationType, credential);
						break;

					default:
						throw new InvalidOperationException();
				}
			}
		}

		/// <summary>
		/// Applies the same host and port checks as the host GetCredential, so a stored key can
		/// always be looked up again.
		/// </summary>
		public void AddOrUpdate(string host, int port, string authType, NetworkCredential credential)
		{
			using (Logger.TraceCall(traceEntryValues: new object[][] { new object[] { host, port, authType, credential } }))
			{
				if (host == null)
				{
					throw new ArgumentNullException("host");
				}
				if (authType == null)
				{
					throw new ArgumentNullException("authType");
				}
				if (host.Length == 0)
				{
					throw new ArgumentException("The parameter 'host' cannot be an empty string.", "host");
				}
				if (port < 0)
				{
					throw new ArgumentOutOfRangeException("port");
				}
				if (credential is SystemNetworkCredential)
				{
					if (!String.Equals(authType, AuthenticationType.NTLM.ToString(), StringComparison.OrdinalIgnoreCase)
						&& !String.Equals(authType, AuthenticationType.Kerberos.ToString(), StringComparison.OrdinalIgnoreCase)
						&& !String.Equals(authType, AuthenticationType.Negotiate.ToString(), StringComparison.OrdinalIgnoreCase))
					{
						throw new ArgumentException("Default credentials cannot be supplied for the " + authType + " authentication scheme.", "authType");
					}
				}
				CredentialHostKey key = new CredentialHostKey(host, port, authType);
				if (_cacheForHosts == null)
				{
					_cacheForHosts = new Dictionary<CredentialHostKey, NetworkCredential>();
				}
				if (_cacheForHosts.ContainsKey(key))
				{
					_cacheForHosts[key] = credential;
				}
				else
				{
					_cacheForHosts.Add(key, credential);
				}
				_version++;
				this.SaveCredentialCacheToSettings();
			}
		}

		#endregion

		#region Credential Manager
		/// <summary>
		/// If no credential is found, opens the credential manager focused on this key, then looks
		/// the key up again. The result stays null if the user closes the dialog without adding
		/// one.
		/// </summary>
		public NetworkCredential GetOrAddCredential(Uri uriPrefix, string authType, IWin32Window owner = null)
		{
			using (Logger.TraceCall(traceEntryValues: new[] { new object[] { uriPrefix, authType, owner } }, traceExitReturnValue: true))
			{
				NetworkCredential networkCredential = GetCredential(uriPrefix, authType);
				if (networkCredential == null)
				{
					CredentialUriKey key = new CredentialUriKey(uriPrefix, authType);
					new CredentialManager(this, key).ShowDialog(owner);
					networkCredential = GetCredential(uriPrefix, authType);
				}
				return networkCredential;
			}
		}

		/// <summary>
		/// Host counterpart of the URI overload. Here owner has no default and must be passed.
		/// </summary>
		public NetworkCredential GetOrAddCredential(string host, int port, string authType, IWin32Window owner)
		{
			using (Logger.TraceCall(traceEntryValues: new[] { new object[] { host, port, authType, owner } }, traceExitReturnValue: true))
			{
				NetworkCredential networkCredential = GetCredential(host, port, authType);
				if (networkCredential == null)
				{
					CredentialHostKey key = new CredentialHostKey(host, port, authType);
					new CredentialManager(this, key).ShowDialog(owner);
					networkCredential = GetCredential(host, port, authType);
				}
				return networkCredential;
			}
		}
		#endregion

		#region Remove Methods

		/// <summary>
		/// Like AddOrUpdate, dispatches on the key type and throws InvalidOperationException for
		/// any other type.
		/// </summary>
		public void Remove(ICredentialKey key)
		{
			using (Logger.TraceCall(traceEntryValues: new[] { new object[] { key } }))
			{
				switch (key)
				{
					case CredentialUriKey uriKey:
						this.Remove(uriKey.UriPrefix, uriKey.AuthenticationType);
						break;

					case CredentialHostKey hostKey:
						this.Remove(hostKey.Host, hostKey.Port, hostKey.AuthenticationType);
						break;

					default:
						throw new InvalidOperationException();
				}
			}
		}

		public void Remove(Uri uriPrefix, string authType)
		{
			using (Logger.TraceCall(traceEntryValues: new[] { new object[] { uriPrefix, authType } }))
			{
				// Null arguments or a cache that was never created make the call a silent no-op.
				// Otherwise the version is bumped and the settings saved even when the key was not
				// present.
				if (uriPrefix != (Uri)null && authType != null && _cache != null)
				{
					_version++;
					CredentialUriKey key = new CredentialUriKey(uriPrefix, authType);
					_cache.Remove(key);
					this.SaveCredentialCacheToSettings();
				}
			}
		}

		public void Remove(string host, int port, string authenticationType)
		{
			using (Logger.TraceCall(traceEntryValues: new[] { new object[] { host, port, authenticationType } }))
			{
				// A negative port is treated like a null argument, so nothing is removed, saved or
				// versioned.
				if (host != null && authenticationType != null && port >= 0 && _cacheForHosts != null)
				{
					_version++;
					CredentialHostKey key = new CredentialHostKey(host, port, authenticationType);
					_cacheForHosts.Remove(key);
					this.SaveCredentialCacheToSettings();
				}
			}
		}
		#endregion

		/// <summary>
		/// Opens the credential manager without a preselected key, passing this service.
		/// </summary>
		public void ShowCredentialManagerDialog(IWin32Window owner)
		{
			using (Logger.TraceCall(traceEntryValues: new[] { new object[] { owner } }))
			{
				CredentialManager dialog = new CredentialManager(this);
				dialog.ShowDialog(owner);
			}
		}

		/// <summary>
		/// Iterates a list built at construction: all URI entries first, then all host entries.
		/// Each pair becomes a CredentialServiceEntry.
		/// </summary>
		private class CredentialEnumerator : IEnumerator<CredentialServiceEntry>, IDisposable, IEnumerator
		{
			private readonly CredentialService _cache;
			private readonly int _version;
			private CredentialServiceEntry _current;
			private bool _enumerating;
			private List<CredentialServiceEntry>.Enumerator _enumerator;

			internal CredentialEnumerator(CredentialService cache)
			{
				_cache = cache;
				// Snapshot of the service version. Any later AddOrUpdate or Remove on the service
				// makes MoveNext and Current throw.
				_version = cache._version;
				// The null-conditional chain yields an empty list while either dictionary is still
				// null.
				List<CredentialServiceEntry> list = (cache._cache?.Select(x => new CredentialServiceEntry(x.Key, x.Value))?.ToList() ?? new List<CredentialServiceEntry>());
				list.AddRange(cache._cacheForHosts?.Select(x => new CredentialServiceEntry(x.Key, x.Value))?.ToList() ?? new List<CredentialServiceEntry>());
				_enumerator = list.GetEnumerator();
			}

			public void Dispose()
			{
			}

			object IEnumerator.Current
			{
				get
				{
					return Current;
				}
			}

			public bool MoveNext()
			{
				// Checked before advancing, so a change fails the next step even though the copied
				// list itself is unaffected.
				if (_version != _cache._version)
				{
					throw new InvalidOperationException("Collection was modified after the enumerator was instantiated.");
				}
				// Tracks whether Current is valid; it becomes false after the last element and
				// Current then throws.
				_enumerating = _enumerator.MoveNext();
				_current = _enumerator.Current;
				return _enumerating;
			}

			/// <summary>
			/// Only clears the flag; the position in the underlying list is kept.
			/// </summary>
			public void Reset()
			{
				_enumerating = false;
			}

			public CredentialServiceEntry Current
			{
				get
				{
					if (!_enumerating)
					{
						throw new InvalidOperationException("Enumeration has either not started or has already finished.");
					}
					if (_version != _cache._version)
					{
						throw new InvalidOperationException("Collection was modified after the enumerator was instantiated.");
					}
					return _current;
				}
			}
		}

		/// <summary>
		/// Stores the service as a JSON array of entries, each with a key object and a credential
		/// object. Reading rebuilds the service through AddOrUpdate.
		/// </summary>
		private class CredentialServiceConverter : JsonConverter<CredentialService>
		{
			public override void WriteJson(JsonWriter writer, CredentialService value, JsonSerializer serializer)
			{
				//Write out as array of entries, each holding:
				// key
				// credential
				writer.WriteStartArray();

				// Enumerating value uses CredentialEnumerator, so URI entries are written before
				// host entries.
				foreach (CredentialServiceEntry entry in value)
				{
					serializer.Serialize(writer, entry);
				}

				writer.WriteEndArray();
			}

			public override CredentialService ReadJson(JsonReader reader, Type objectType, CredentialService existingValue, bool hasExistingValue, JsonSerializer serializer)
			{
				// Each entry goes through AddOrUpdate, so loading bumps the version and writes the
				// settings once per entry.
				CredentialService result = new CredentialService();

				foreach (var item in JArray.Load(reader))
				{
					JObject item_obj = (item as JObject);

					ICredentialKey key;
					// Property names are matched case-insensitively, so "Key" and "key" both work.
					JObject jKey = (item_obj.Property("key", StringComparison.InvariantCultureIgnoreCase)?.Value as JObject);
					// A key object with a uriprefix property is read as a URI key; any other key
					// object is read as a host key.
					if (jKey.Property("uriprefix", StringComparison.InvariantCultureIgnoreCase) != null)
					{
						key = serializer.Deserialize<CredentialUriKey>(jKey.CreateReaderForObject(reader));
					}
					else
					{
						key = serializer.Deserialize<CredentialHostKey>(jKey.CreateReaderForObject(reader));
					}

					JObject jCredential = (item_obj.Property("credential", StringComparison.InvariantCultureIgnoreCase)?.Value as JObject);
					// The serializer passed in by LoadCredentialCacheFromSettings carries
					// NetworkCredentialConverter, which builds the credential from username,
					// password and domain.
					NetworkCredential credential = serializer.Deserialize<NetworkCredential>(jCredential.CreateReaderForObject(reader));

					result.AddOrUpdate(key, credential);
				}

				return result;
			}
		}

		private class NetworkCredentialConverter : JsonConverter<NetworkCredential>
		{
			public override void WriteJson(JsonWriter writer, NetworkCredential value, JsonSerializer serializer)
			{
				// JObject.FromObject uses a fresh default serializer, so this converter is not
				// applied to the object again.
				JObject obj = JObject.FromObject(value);
				// Dropped so the SecureString form is not written at all.
				obj.Remove("SecurePassword");
				// The real password never reaches the output; every saved credential carries the
				// marker instead.
				obj.Property("Password").Value = CredentialService.SAVED_PASSWORD_NULL_VALUE;
				obj.WriteTo(writer);
			}

			public override NetworkCredential ReadJson(JsonReader reader, Type objectType, NetworkCredential existingValue, bool hasExistingValue, JsonSerializer serializer)
			{
				JObject jObject = JObject.Load(reader);

				// Username and password are required; domain is optional and becomes null when
				// absent.
				string username = jObject.Property("username", StringComparison.InvariantCultureIgnoreCase).Value.ToString();
				string password = jObject.Property("password", StringComparison.InvariantCultureIgnoreCase).Value.ToString();
				string domain = jObject.Property("domain", StringComparison.InvariantCultureIgnoreCase)?.Value.ToString();

				return new NetworkCredential(username, password, domain);
			}
		}
	}
}

/*
 * Holds per-user application settings as one shared instance, persisted as indented JSON in a
 * Settings folder beside the entry assembly. LoadSettings replaces the shared instance with the
 * file's contents, or with defaults when there is no file. SaveSettings writes whatever
 * CurrentSettings returns, so if it runs before LoadSettings a fresh default instance is what gets
 * written. Clone and Map copy values into another instance, cloning each server connection and the
 * proxy information, and HasChanges compares two instances so an edited copy can be checked
 * against the live one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using RenveFen.Utilities.Properties;

namespace RenveFen.Utilities
{
	public class RenveFenUserSettings
	{
		#region Fields

		/// <summary>
		/// Readonly, so the list object lasts as long as the instance; Map clears and refills a
		/// target's list instead of replacing it.
		/// </summary>
		private readonly ServerConnectionList serverConnections;
		private ProxyInformation proxyInformation;
		private int serverConnectionIndex;
		private int userAutoSaveInterval;
		private string serialisedCredentialCache;
		private int skinId;
		private string mapCellHighlight;
		/// <summary>
		/// Starts true, so tooltips show comments unless a setting turns them off.
		/// </summary>
		private bool displayCommentsInTooltips = true;

		#endregion

		#region Properties

		/// <summary>
		/// Returns a Singleton instance of RenveFenUserSettings
		/// </summary>
		public static RenveFenUserSettings CurrentSettings
		{
			get
			{
				// The first read creates a default instance unless LoadSettings has already filled
				// the field.
				return _userSettings ?? (_userSettings = new RenveFenUserSettings());
			}
		}

		private static string SettingsFolderPath
		{
			get
			{
				return Path.Combine(
					Path.GetDirectoryName(Assembly.GetEntryAssembly().Location),
					"Settings");
			}
		}

		private static string SettingsFileName
		{
			get
			{
				// Test builds and other builds read and write separate files in the same folder.
				return RuntimeConstants.IsTestingBuild() ? "userTestBuildSettings.json" : "userDebugSettings.json";
			}
		}
		#endregion

		#region Methods

		public static void SaveSettings()
		{
			if (!Directory.Exists(SettingsFolderPath))
			{
				Directory.CreateDirectory(SettingsFolderPath);
			}

			File.WriteAllText(Path.Combine(SettingsFolderPath, SettingsFileName),
				JsonConvert.SerializeObject(CurrentSettings, Formatting.Indented));
		}

		public static void LoadSettings()
		{
			var fullName = Path.Combine(SettingsFolderPath, SettingsFileName);

			// Newtonsoft builds the object through the public constructor, so properties missing
			// from the JSON keep the constructor's defaults.
			_userSettings = File.Exists(fullName)
				? JsonConvert.DeserializeObject<RenveFenUserSettings>(File.ReadAllText(fullName))
				: new RenveFenUserSettings();
		}

		public RenveFenUserSettings()
		{
			serverConnections = new ServerConnectionList();
			// Default interval of 5 when no stored value overrides it.
			UserAutoSaveInterval = 5;
			ProxyInformation = new ProxyInformation();
		}

		#region Properties

		public ServerConnectionList ServerConnections
		{
			get
			{
				return serverConnections;
			}
		}

		public ProxyInformation ProxyInformation
		{
			get
			{
				return proxyInformation;
			}

			set
			{
				proxyInformation = value;
			}
		}

		public int ServerConnectionIndex
		{
			get
			{
				return serverConnectionIndex;
			}

			set
			{
				serverConnectionIndex = value;
			}
		}

		public int UserAutoSaveInterval
		{
			get
			{
				return userAutoSaveInterval;
			}

			set
			{
				userAutoSaveInterval = value;
			}
		}

		public string SerialisedCredentialCache
		{
			get
			{
				return serialisedCredentialCache;
			}

			set
			{
				serialisedCredentialCache = value;
			}
		}

		public int SkinId
		{
			get
			{
				return skinId;
			}

			set
			{
				skinId = value;
			}
		}

		public string MapCellHighlight
		{
			get
			{
				return mapCellHighlight;
			}

			set
			{
				mapCellHighlight = value;
			}
		}

		public bool DisplayCommentsInTooltips
		{
			get
			{
				return displayCommentsInTooltips;
			}

			set
			{
				displayCommentsInTooltips = value;
			}
		}
		#endregion
		
		public event EventHandler DisplayCommentsInTooltipsOptionChanged;
		
		/// <summary>
		/// Derived from the selected connection, so it is not serialised.
		/// </summary>
		[JsonIgnore]
		public string CurrentServerUrl
		{
			get
			{
				// With no connections this gives an empty string; otherwise ServerConnectionIndex
				// must lie between 0 and Count - 1, since it is used unchecked.
				return ServerConnections.Count > 0
					? ServerConnections[ServerConnectionIndex].CurrentUrl
					:
					string.Empty;
			}
		}
		
		[JsonIgnore]
		public ServerConnection CurrentServerConnection
		{
			get
			{
				return ServerConnections.Count > 0 ? ServerConnections[ServerConnectionIndex] : null;
			}
		}
		/// <summary>
		/// Builds an independent copy: each connection is cloned, and a null proxy becomes a new
		/// ProxyInformation.
		/// </summary>
		public RenveFenUserSettings Clone()
		{
			var settings = new RenveFenUserSettings
			{
				ServerConnectionIndex = ServerConnectionIndex,
				UserAutoSaveInterval = UserAutoSaveInterval,
			};
			settings.ServerConnections.AddRange(ServerConnections.Select(x => x.Clone()).ToList());
			settings.ProxyInformation = ProxyInformation?.Clone() ?? new ProxyInformation();
			settings.SkinId = SkinId;
			settings.MapCellHighlight = MapCellHighlight;
			settings.DisplayCommentsInTooltips = DisplayCommentsInTooltips;
			settings.SerialisedCredentialCache = SerialisedCredentialCache;
			settings.UserAutoSaveInterval = UserAutoSaveInterval;
			return settings;
		}

		/// <summary>
		/// Overwrites the target in place, keeping its list instance; here ProxyInformation.Clone
		/// is called without a null check, so the source proxy must be non-null.
		/// </summary>
		public void Map(RenveFenUserSettings target)
		{
			target.ServerConnections.Clear();
			target.ServerConnections.AddRange(ServerConnections.Select(x => x.Clone()));
			target.ServerConnectionIndex = ServerConnectionIndex;
			target.UserAutoSaveInterval = UserAutoSaveInterval;
			target.ProxyInformation = ProxyInformation.Clone();
			target.MapCellHighlight = MapCellHighlight;
			target.DisplayCommentsInTooltips = DisplayCommentsInTooltips;
			target.SkinId = SkinId;
			target.SerialisedCredentialCache = SerialisedCredentialCache;
			target.UserAutoSaveInterval = UserAutoSaveInterval;
		}

		#endregion
		private static RenveFenUserSettings _userSettings;

		/// <summary>
		/// Raises the event on every call, even when the flag is unchanged; setting the property
		/// directly raises nothing.
		/// </summary>
		public void SetDisplayCommentsInTooltips(bool flag)
		{
			DisplayCommentsInTooltips = flag;
			
			DisplayCommentsInTooltipsOptionChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Returns at the first difference, checking scalars before the connection list and proxy;
		/// SkinId and the credential cache are not compared.
		/// </summary>
		public bool HasChanges(RenveFenUserSettings target)
		{
			if (target.UserAutoSaveInterval != UserAutoSaveInterval)
				return true;

			if (target.ServerConnectionIndex != ServerConnectionIndex)
				return true;

			if (target.MapCellHighlight != MapCellHighlight)
				return true;

			if (target.DisplayCommentsInTooltips != DisplayCommentsInTooltips)
				return true;
			
			if (ServerConnections.HasChanges(target.ServerConnections))
				return true;

			return ProxyInformation.HasChanges(target.ProxyInformation);
		}
	}
}

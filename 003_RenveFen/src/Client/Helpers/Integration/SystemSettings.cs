/*
 * Converts stored system-admin web service settings records to and from a DTO whose URL is read
 * from JSON-deserialized request settings. It also picks the settings entry whose URL is the
 * longest prefix of a given URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using Newtonsoft.Json;

namespace RenveFen.Client.Helpers.Integration
{
    public class SystemAdminWebServiceSettingsDto
    {
        public int ID { get; set; }
        /// <summary>
        /// Settings must be set before URL or ToString is read, since the URL comes from it.
        /// </summary>
        public string URL { get { return Settings.Url.RawValue; } }
        public AdvancedHttpRequestSettings Settings { get; set; }

        public override string ToString()
        {
            return URL;
        }
    }

    public static class SystemAdminWebServiceSettingsExtensions
    {
        public static SystemAdminWebServiceSettingsDto GetSystemAdminWebServiceSettingsForURL(this List<SystemAdminWebServiceSettingsDto> settings, string url)
        {
            return settings.OrderByDescending(setting => setting.URL.Length).ThenBy(setting => setting.URL).FirstOrDefault(systemAdminSetting => url.StartsWith(systemAdminSetting.URL));
        }

        public static SystemAdminWebServiceSettingsDto CopyFrom(this SystemAdminWebServiceSettings settings)
        {
            return new SystemAdminWebServiceSettingsDto()
            {
                ID = settings.ID,
                Settings = JsonConvert.DeserializeObject<AdvancedHttpRequestSettings>(settings.SettingsJson) ?? new AdvancedHttpRequestSettings(""),
            };
        }

        public static SystemAdminWebServiceSettings CopyFrom(this SystemAdminWebServiceSettingsDto settings)
        {
            return new SystemAdminWebServiceSettings()
            {
                ID = settings.ID,
                URL = settings.URL,
                SettingsJson = JsonConvert.SerializeObject(settings.Settings) ?? "",
            };
        }
    }
}

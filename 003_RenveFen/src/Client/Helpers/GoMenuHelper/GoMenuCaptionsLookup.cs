/*
 * Maps menu endpoints and short source key strings to display captions. Captions come from an
 * embedded JSON resource that is deserialized into an enum-keyed dictionary. A second table
 * redirects source keys such as "ProvRTL" to an enum member. Init fills both tables under a lock,
 * and both lookup methods call it lazily when their table looks empty or lacks the item, so
 * callers need not call it first. GetSourceCaption goes through the redirect table and then
 * Caption, and falls back to the key itself when no mapping exists.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Newtonsoft.Json;
using Serilog;
using RenveFen.Client.Properties;
using RenveFen.Tracer.Serilog.Adapters;
using static RenveFen.Client.Helpers.GoMenuHelper.GoMenuCaptionsLookup;

namespace RenveFen.Client.Helpers.GoMenuHelper
{
    /// <summary>
    /// Used in conjunction with the caption lookup logic for easy loading of new languages.
    /// </summary>
    public static class GoMenuCaptionsLookup
    {
        /// <summary>
        /// Guards Init so that only one caller at a time fills the two tables.
        /// </summary>
        private static readonly object LockObject = new object();
        /// <summary>
        /// Starts empty, and an empty dictionary is the signal that Init has not yet run. Init
        /// replaces this instance rather than adding to it.
        /// </summary>
        private static Dictionary<GoMenuEndpointsLookup, string> _captions = [];
        /// <summary>
        /// Several source keys can point at the same endpoint; for example "RTC", "ProvRTC" and
        /// "TRRTC" all resolve to RTC.
        /// </summary>
        private static readonly Dictionary<string, GoMenuEndpointsLookup> SourceKeyToLookupBridge = [];

        #region Constants

        public const float MENU_FONT_SIZE = 8.5f;
        public const string MENU_FONT_FAMILY = "Segoe UI";

        #endregion

        /// <summary>
        /// Initializes the caption lookup tables. The source key bridge is
        /// filled and the captions are deserialized from the embedded JSON resource.
        /// </summary>
        public static void Init()
        {
            lock (LockObject)
            {
                // Once any caption is loaded, later calls return here, so the bridge and captions
                // are filled only once.
                if (_captions.Count > 0) return;
                
                // Fill our redirection table.
                InitSourceBridge();

                // Normalize the JSON file using something like https://jsonformatter.org/
                _captions = 
                    JsonConvert.DeserializeObject<Dictionary<GoMenuEndpointsLookup, string>>(
                        Resources.GoMenuCaptions_EnglishZA_json);
            }
        }

        /// <summary>
        /// Initializes the mapping between enum keys and string values.
        /// </summary>
        [SuppressMessage("Code Quality", "IDE0079:Remove unnecessary suppression", Justification = "<Pending>")]
        private static void InitSourceBridge()
        {
            // Uses indexer assignment instead of Add, so a key set twice keeps its last value
            // rather than throwing.
            SourceKeyToLookupBridge["CTC"] = GoMenuEndpointsLookup.CTC;
            SourceKeyToLookupBridge["DTC"] = GoMenuEndpointsLookup.DTC;
            SourceKeyToLookupBridge["DDT"] = GoMenuEndpointsLookup.DDT;
            SourceKeyToLookupBridge["ProvHeader"] = GoMenuEndpointsLookup.ProvSummary;
            SourceKeyToLookupBridge["ProvCTC"] = GoMenuEndpointsLookup.CTC;
            SourceKeyToLookupBridge["ProvRTL"] = GoMenuEndpointsLookup.RTL;
            SourceKeyToLookupBridge["RTC"] = GoMenuEndpointsLookup.RTC;
            SourceKeyToLookupBridge["RTL"] = GoMenuEndpointsLookup.RTL;
            SourceKeyToLookupBridge["DISBS"] = GoMenuEndpointsLookup.DISBS;
            SourceKeyToLookupBridge["Journal"] = GoMenuEndpointsLookup.Journal;
            SourceKeyToLookupBridge["TRJournal"] = GoMenuEndpointsLookup.TaxReturnJournal;
            SourceKeyToLookupBridge["ITL"] = GoMenuEndpointsLookup.CTL;
            SourceKeyToLookupBridge["Recon"] = GoMenuEndpointsLookup.Recon;
            SourceKeyToLookupBridge["GLR"] = GoMenuEndpointsLookup.GLR;
            SourceKeyToLookupBridge["CBC"] = GoMenuEndpointsLookup.CBcr;
            SourceKeyToLookupBridge["ProvRTC"] = GoMenuEndpointsLookup.RTC;
            SourceKeyToLookupBridge["TRRTC"] = GoMenuEndpointsLookup.RTC;
            SourceKeyToLookupBridge["TRDTC"] = GoMenuEndpointsLookup.DTC;
            SourceKeyToLookupBridge["TRRTC"] = GoMenuEndpointsLookup.RTC;
        }


        /// <summary>
        /// Lists the endpoints that can have captions. Json.NET turns each JSON property name into
        /// a member of this enum, so names in the resource must match these members. Not every
        /// member is reached from the source bridge; RoyaltiesSubMenu, for one, has no key.
        /// </summary>
        public enum GoMenuEndpointsLookup
        {
            CTC = 0,
            ProvSummary = 1,
            RoyaltiesSubMenu = 2,
            RTC = 3,
            DTC = 4,
            CTL = 5, 
            RTL = 6,
            Recon = 7,
            GLR = 8,
            DISBS = 9,
            DDT = 10,
            CBcr = 11,
            Disclosure = 12,

            //Group Reports
            GroupDISBS = 13,
            GroupDDT = 14,
            GroupCTL = 15,
            GroupCombinedRTC = 16,
            GroupCombineCTC = 17,
            GroupCombinedCTL = 18,
            GroupSubMenu = 19,
            Journal = 20,
            TrialBalance = 21,

            _TaxReturnPrefix = 22,
            _ProvisionalPrefix = 23,
            TaxReturnJournal = 24,
            GroupCBC = 25,
        }

        /// <summary>
        /// Gets the caption for a given GoMenuEndpointsLookup.
        /// </summary>
        /// <param name="item">The endpoint lookup item.</param>
        /// <returns>The caption string.</returns>
        public static string Caption(GoMenuEndpointsLookup item)
        {
            string retVal;
            // A missing item triggers Init, which does nothing if captions are already loaded. An
            // endpoint absent from the JSON therefore falls through to the placeholder below.
            if (!_captions.ContainsKey(item))
            {
                Init();
            }

            try
            {
                retVal = _captions[item];
            }
            catch
            {
                // Any failure reading the dictionary yields this placeholder instead of an
                // exception.
                retVal = "#CAPTION NOT FOUND#";
            }
            return retVal;
        }

        /// <summary>
        /// Gets the formatted caption for a given source key.
        /// </summary>
        /// <param name="key">The source key (e.g., "CTC", "Journal").</param>
        /// <returns>The display caption string.</returns>
        public static string GetSourceCaption(string key)
        {
            string retVal;
            // Treats an empty bridge as the sign that Init has not run; Init also loads the
            // captions.
            if (SourceKeyToLookupBridge.Count == 0)
            {
                Init();
            }

            // The default result is the key itself, so an unknown key is shown unchanged. A null
            // key would make TryGetValue throw ArgumentNullException.
            retVal = key;
            if (SourceKeyToLookupBridge.TryGetValue(key, out var target))
            {
                // For example, "ProvRTL" maps to RTL and returns whatever caption the JSON gives
                // RTL.
                retVal = Caption(target);
            }
            else
            {
                // "Group" has no bridge entry and gets a fixed caption without a warning.
                if (key == "Group")
                {
                    retVal = "Group Report";
                }
                else
                {
                    // Any other unmapped key, such as "XYZ", is logged here and then returned as
                    // "XYZ".
                    Log.Warning("System caption key not found: {0}", key);
                }
            }
            return retVal;
        }
    }
}

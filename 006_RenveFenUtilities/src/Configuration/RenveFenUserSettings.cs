/*
 * Holds one user's application settings as plain read-write properties backed by private fields,
 * with defaults set in the constructor. Two derived properties, CurrentServerUrl and
 * CurrentServerConnection, look up the entry at ServerConnectionIndex in the connection list and
 * are excluded from Json.NET serialization, so only the list and the index are stored. The
 * DisplayCommentsInTooltips flag can be set in two ways: the plain setter changes it silently,
 * while SetDisplayCommentsInTooltips also raises DisplayCommentsInTooltipsOptionChanged.
 */
using System;

namespace RenveFen.Utilities.Configuration
{
    public class RenveFenUserSettings
    {
        /// <summary>
        /// Created once in the constructor and never reassigned, and the property has no setter, so
        /// connections are added or removed by editing this list in place and any code holding it
        /// sees those changes.
        /// </summary>
        private readonly ServerConnectionList m_ServerConnections;
        private ProxyInformation m_ProxyInformation;
        /// <summary>
        /// Position in m_ServerConnections read by CurrentServerUrl and CurrentServerConnection; it
        /// starts at 0, and the setter stores any value without checking it.
        /// </summary>
        private int m_ServerConnectionIndex;
        private int m_UserAutoSaveInterval;
        private string m_SerialisedCredentialCache;
        private OverviewSettings m_OverviewSettings;
        private string m_LastUsedAuthenticationProvider;
        private int m_SkinId;
        private bool m_RenveFenCellOptionShowHighlightBackground;
        private bool m_RenveFenCellOptionShowHighlightBorders;
        private bool m_RenveFenCellOptionShowGlyphs;
        private string m_LastLoginAutoOpen;
        private bool m_DisplayCommentsInTooltips;
        /// <summary>
        /// Both layout arrays start null, and the properties hand back the same array references
        /// that were set, so a caller that edits a returned array changes the stored settings.
        /// </summary>
        private byte[] m_CommentsUILayout;
        private byte[] m_MappingUILayout;

        /// <summary>
        /// Gets the list of server connections.
        /// </summary>
        public ServerConnectionList ServerConnections
        {
            get
            {
                return m_ServerConnections;
            }
        }
        public ProxyInformation ProxyInformation
        {
            get
            {
                return m_ProxyInformation;
            }

            set
            {
                m_ProxyInformation = value;
            }
        }

        /// <summary>
        /// Gets or sets the index of the current server connection.
        /// </summary>
        public int ServerConnectionIndex
        {
            get
            {
                return m_ServerConnectionIndex;
            }

            set
            {
                m_ServerConnectionIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the interval of the automatic save.
        /// </summary>
        public int UserAutoSaveInterval
        {
            get
            {
                return m_UserAutoSaveInterval;
            }

            set
            {
                m_UserAutoSaveInterval = value;
            }
        }

        /// <summary>
        /// Gets or sets the serialize credential cache.
        /// </summary>
        /// <value>The serialize credential cache.</value>
        public string SerialisedCredentialCache
        {
            get
            {
                return m_SerialisedCredentialCache;
            }

            set
            {
                m_SerialisedCredentialCache = value;
            }
        }
        public OverviewSettings OverviewSettings
        {
            get
            {
                return m_OverviewSettings;
            }

            set
            {
                m_OverviewSettings = value;
            }
        }

        public string LastUsedAuthenticationProvider
        {
            get
            {
                return m_LastUsedAuthenticationProvider;
            }

            set
            {
                m_LastUsedAuthenticationProvider = value;
            }
        }

        public int SkinId
        {
            get
            {
                return m_SkinId;
            }

            set
            {
                m_SkinId = value;
            }
        }

        public bool _RenveFenCellOptionShowHighlightBackground
        {
            get
            {
                return m_RenveFenCellOptionShowHighlightBackground;
            }

            set
            {
                m_RenveFenCellOptionShowHighlightBackground = value;
            }
        }

        public bool _RenveFenCellOptionShowHighlightBorders
        {
            get
            {
                return m_RenveFenCellOptionShowHighlightBorders;
            }

            set
            {
                m_RenveFenCellOptionShowHighlightBorders = value;
            }
        }

        public bool _RenveFenCellOptionShowGlyphs
        {
            get
            {
                return m_RenveFenCellOptionShowGlyphs;
            }

            set
            {
                m_RenveFenCellOptionShowGlyphs = value;
            }
        }

        public string LastLoginAutoOpen
        {
            get
            {
                return m_LastLoginAutoOpen;
            }

            set
            {
                m_LastLoginAutoOpen = value;
            }
        }

        public bool DisplayCommentsInTooltips
        {
            get
            {
                return m_DisplayCommentsInTooltips;
            }

            // Assigning here raises no event; call SetDisplayCommentsInTooltips when listeners
            // must learn of the change.
            set
            {
                m_DisplayCommentsInTooltips = value;
            }
        }

        public byte[] CommentsUILayout
        {
            get
            {
                return m_CommentsUILayout;
            }

            set
            {
                m_CommentsUILayout = value;
            }
        }

        public byte[] MappingUILayout
        {
            get
            {
                return m_MappingUILayout;
            }

            set
            {
                m_MappingUILayout = value;
            }
        }

        /// <summary>
        /// Gets the URL of the current server. In principle this is always
        /// the same as ServerConnections[ServerConnectionIndex].CurrentUrl.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string CurrentServerUrl
        {
            // Json.NET skips this property because of the attribute, so it is derived on every
            // read from the list and the index and never appears in serialized output.
            get
            {
                // An empty list has no entry to index, so an empty string is returned instead.
                if (ServerConnections.Count <= 0)
                {
                    return String.Empty;
                }

                // The stored index is used as is; this getter compares only Count against zero,
                // not the index against Count, so it relies on ServerConnectionIndex being kept
                // within the list.
                return ServerConnections[ServerConnectionIndex].CurrentUrl;
            }
        }

        /// <summary>
        /// Gets the current server connection, or null when there are no connections.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ServerConnection CurrentServerConnection
        {
            get
            {
                // Same empty-list guard as CurrentServerUrl, but null is returned here, so callers
                // must check for null before using the connection.
                if (ServerConnections.Count <= 0)
                {
                    return null;
                }

                return ServerConnections[ServerConnectionIndex];
            }
        }

        /// <summary>
        /// Raised only by SetDisplayCommentsInTooltips with EventArgs.Empty, so handlers read the
        /// new value from the sender's DisplayCommentsInTooltips property.
        /// </summary>
        public event EventHandler DisplayCommentsInTooltipsOptionChanged;

        /// <summary>
        /// Sets the DisplayCommentsInTooltips flag and fires the corresponding events.
        /// </summary>
        /// <param name="flag">Display comments in tooltips</param>
        public void SetDisplayCommentsInTooltips(bool flag)
        {
            // The value is stored before the event fires, so handlers already see it. The event
            // fires even when the flag is unchanged, and the null-conditional call does nothing
            // when there are no subscribers.
            this.DisplayCommentsInTooltips = flag;
            this.DisplayCommentsInTooltipsOptionChanged?.Invoke(this, EventArgs.Empty);
        }

        public RenveFenUserSettings()
        {
            // The list starts empty, so CurrentServerUrl returns an empty string and
            // CurrentServerConnection returns null until a connection is added.
            m_ServerConnections = new ServerConnectionList();
            m_ProxyInformation = new ProxyInformation();
            // Default of 5; no unit is fixed here, so it is whatever the code that reads
            // UserAutoSaveInterval takes it to be.
            m_UserAutoSaveInterval = 5;
            // The proxy and overview objects are created here so their getters start out non-null.
            // The credential cache, auto-open string and layout arrays are left null.
            m_OverviewSettings = new OverviewSettings();

            // Glyphs and comment tooltips start on, the two highlight options start off, and the
            // sign-in method starts as "RenveFen".
            m_LastUsedAuthenticationProvider = "RenveFen";
            m_RenveFenCellOptionShowGlyphs = true;
            m_DisplayCommentsInTooltips = true;
        }
    }
}

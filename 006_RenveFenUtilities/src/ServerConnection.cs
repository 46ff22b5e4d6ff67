using Newtonsoft.Json;

using System.Linq;

namespace RenveFen.Utilities
{
    /// <summary>
    /// Holds one saved sign-in target. Only the two addresses and the last user and group are
    /// written to JSON. Which address is active is not saved, so a loaded instance always starts on
    /// ServerUrl.
    /// </summary>
    public class ServerConnection
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ServerConnection"/> class.
        /// </summary>

        #region Constructor
        public ServerConnection() { }
        #endregion
        #endregion

        #region Properties

        #region CurrentUrl Property
        /// <summary>
        /// Derived from UsingFallbackUrl on every read and never stored. Flipping that flag
        /// switches the address with no other state to update.
        /// </summary>
        [JsonIgnore]
        public string CurrentUrl => UsingFallbackUrl ? FallbackUrl : ServerUrl;
        #endregion

        /// <summary>
        /// Gets or sets the LastUsedUserName property.
        /// </summary>
        public string LastUsedUserName { get; set; }

        /// <summary>
        /// Gets or sets the ServerUrl property.
        /// </summary>
        public string ServerUrl { get; set; }

        /// <summary>
        /// Gets or sets the FallbackUrl property.
        /// </summary>
        public string FallbackUrl { get; set; }

        /// <summary>
        /// Gets or sets the UsingFallbackUrl property.
        /// </summary>
        [JsonIgnore()]
        public bool UsingFallbackUrl { get; set; } = false; // default to the server url first

        /// <summary>
        /// Gets or sets the LastUsedGroup property.
        /// </summary>
        public string LastUsedGroup { get; set; }

        #endregion


        #region Methods


        //==============================================================
        // Clone()
        //==============================================================
        /// <summary>
        /// Creates a new ServerConnection object that is a copy of the current
        /// instance.
        /// </summary>
        /// <returns>A new ServerConnection object that is a copy of this
        /// instance.</returns>
        //--------------------------------------------------------------
        public ServerConnection Clone()
        {
            // create a new object
            ServerConnection result = new ServerConnection()
            {
                LastUsedUserName = this.LastUsedUserName,
                ServerUrl = this.ServerUrl,
                FallbackUrl = this.FallbackUrl,
                LastUsedGroup = this.LastUsedGroup,
            };

            // UsingFallbackUrl is not copied, so a clone always starts on ServerUrl even when this
            // instance is using the fallback.
            return result;
        }

        //==============================================================
        // Map( ServerConnection target )
        //==============================================================
        /// <summary>
        /// Copy the property values in this object to the target object.
        /// </summary>
        /// <param name="target">The target object to receive the property
        /// values of this instance.</param>
        //--------------------------------------------------------------
        public void Map( ServerConnection target )
        {
            // Throws NullReferenceException when target is null. UsingFallbackUrl on the target is
            // left as it was.
            target.LastUsedUserName = this.LastUsedUserName;
            target.ServerUrl = this.ServerUrl;
            target.FallbackUrl = this.FallbackUrl;
            target.LastUsedGroup = this.LastUsedGroup;
        }

        //==============================================================
        // HasChanges( ServerConnection target )
        //==============================================================
        /// <summary>
        /// Determine if this instance has changes from the target.
        /// </summary>
        /// <param name="target">The target object containing the target property
        /// values.</param>
        //--------------------------------------------------------------
        public bool HasChanges( ServerConnection target )
        {
            // Compares the same four fields that Map copies and Clone sets. A difference only in
            // UsingFallbackUrl is not counted as a change. String comparison here is ordinal and
            // case-sensitive, and two nulls count as equal. A null target throws.
            if ( target.LastUsedUserName != this.LastUsedUserName
                || target.ServerUrl != this.ServerUrl
                || target.FallbackUrl != this.FallbackUrl
                || target.LastUsedGroup != this.LastUsedGroup )
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}

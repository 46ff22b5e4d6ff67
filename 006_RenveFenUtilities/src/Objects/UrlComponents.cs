/*
 * Holds a URL's parts as separate strings, with the host also split by kind into IPv4, IPv6,
 * wildcard and DNS fields, and flags for which kinds are set.
 */
using System;

namespace RenveFen.Utilities.Objects
{
    public class UrlComponents
    {
        #region Properties
        public string Scheme { get; set; }
        public string User { get; set; }
        public string Host { get; set; }
        public string IPv4Host { get; set; }
        public string IPv6Host { get; set; }
        public string WildcardHost { get; set; }
        public string DnsHost { get; set; }
        public string Port { get; set; }
        #endregion

        #region Attribute Properties
        /// <summary>
        /// Each flag is true only when its field has a non-whitespace character, so null, "" and "
        /// " all give false.
        /// </summary>
        public bool IsDnsHost { get { return (!String.IsNullOrWhiteSpace(DnsHost)); } }
        public bool IsIPv4Host { get { return (!String.IsNullOrWhiteSpace(IPv4Host)); } }
        public bool IsIPv6Host { get { return (!String.IsNullOrWhiteSpace(IPv6Host)); } }
        #endregion

        #region Methods
        /// <summary>
        /// Every field starts as an empty string, so reads before any assignment return "" rather
        /// than null.
        /// </summary>
        public UrlComponents()
        {
            this.Scheme = "";
            this.User = "";
            this.Host = "";
            this.IPv4Host = "";
            this.IPv6Host = "";
            this.WildcardHost = "";
            this.DnsHost = "";
            this.Port = "";
        }
        #endregion
    }
}

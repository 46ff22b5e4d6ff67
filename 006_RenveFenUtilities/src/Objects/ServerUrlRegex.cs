/*
 * Checks server address strings and splits them into UrlComponents. An address is an optional
 * scheme, an optional user@ and a host, followed by an optional port. The host is a bracketed IPv6
 * address, a dotted IPv4 address, a DNS name, or a + or * wildcard. TryValidateUrl matches the
 * regex, then passes the match to ToUrlComponents, which supplies the caller's default scheme when
 * the string has none.
 */
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.Objects
{
    public static class ServerUrlRegex
    {
        public static readonly Regex ServerUrlValidationRegex = new Regex(@"^
            (?<Scheme>[a-z][a-z0-9+\-.]*://)?
            (?<User>[a-z0-9\-._~%!$&'()*+,;=]+@)?
            (?<Host>
                (?<IPv6Host>\[[a-f0-9:]+\]) |
                (?<IPv4Host>(?:\d{1,3}\.){3}\d{1,3}) |
                (?<DnsHost>[a-z0-9\-]+(?:\.[a-z0-9\-]+)*) |
                (?<WildcardHost>[+*])
            )
            (?::(?<Port>\d{1,5}))?
            $",
            RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);

        private static readonly LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(ServerUrlRegex));


        public static bool TryValidateUrl(string scheme, string url, out UrlComponents structuredUrl)
        {
            // The out value stays null on every false return.
            structuredUrl = null;
            if(string.IsNullOrWhiteSpace(url))
                return false;
            Match match = ServerUrlRegex.ServerUrlValidationRegex.Match(url);
            if(string.IsNullOrWhiteSpace(scheme) && !match.Groups["Scheme"].Success || !match.Success)
            {
                return false;
            }
            structuredUrl = ToUrlComponents(match, scheme);
            return true;
        }

        /// <summary>
        /// Groups that did not match give empty strings, so absent parts come back as "", not null.
        /// A scheme taken from the string keeps its "://".
        /// </summary>
        public static UrlComponents ToUrlComponents(this Match urlMatch, string scheme)
        {
            string schemeValue = urlMatch.Groups["Scheme"].Value;
            return new UrlComponents {
                Scheme = string.IsNullOrWhiteSpace(schemeValue) ? scheme : schemeValue,
                User = urlMatch.Groups["User"].Value,
                Host = urlMatch.Groups["Host"].Value,
                IPv4Host = urlMatch.Groups["IPv4Host"].Value,
                IPv6Host = urlMatch.Groups["IPv6Host"].Value,
                DnsHost = urlMatch.Groups["DnsHost"].Value,
                WildcardHost = urlMatch.Groups["WildcardHost"].Value,
                Port = urlMatch.Groups["Port"].Value
            };
        }
    }
}

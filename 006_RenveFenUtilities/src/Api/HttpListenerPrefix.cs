namespace RenveFen.Utilities.Api
{
    using System;
    using System.Text.RegularExpressions;

    public class HttpListenerPrefix
    {
        /// <summary>
        /// The pattern uses IgnorePatternWhitespace, so the line breaks, spaces and # comments
        /// inside it are ignored. Without IgnoreCase, the letter classes match lowercase only. The
        /// match is not anchored, so anything after the port, such as a path, is simply left out.
        /// The scheme group keeps its colon, e.g. "http:".
        /// </summary>
        private static readonly Regex PrefixParsingRegex = new Regex(
            "\r\n(?<scheme>[a-z][a-z0-9+\\-.]*:)//               # Scheme" +
            "\r\n(?<user>([a-z0-9\\-._~%!$&'()*+,;=]+@)?)        # User" +
            "\r\n(?<host>((?<ipv4host>[a-z0-9\\-._~%]+)          # Named or IPv4 host" +
            "\r\n|(?<ipv6host>\\[[a-z0-9\\-._~%!$&'()*+,;=:]+\\])  # IPv6 Host" +
            "\r\n|(?<wildcardHost>[\\+\\*])))                     # Prefix wildcard" +
            "\r\n(?::(?<port>\\d+))?                             # Port",
            RegexOptions.IgnorePatternWhitespace);

        private string _ipV4Host;
        private string _ipV6Host;
        private string _prefixWildCard;

        private string scheme;
        private int port;

        public static HttpListenerPrefix Parse(string prefix)
        {
            var match = PrefixParsingRegex.Match(prefix);
            if (! match.Success)
            {
                return null;
            }

            var rScheme = match.Groups["scheme"].Value;

            var rPort = match.Groups["port"].Value;
            var iPort = 0;
            // With no port given, the scheme picks the default. "https" is tested first because it
            // also starts with "http". Any other scheme leaves the port at 0.
            if (string.IsNullOrEmpty(rPort))
            {
                if (rScheme.StartsWith("https"))
                {
                    iPort = 443;
                }
                else if (rScheme.StartsWith("http"))
                {
                    iPort = 80;
                }
            }
            else if (!int.TryParse(rPort, out iPort))
            {
                return null;
            }


            // Only the alternation branch that matched has a non-empty group; the other two host
            // groups hold empty strings.
            return new HttpListenerPrefix( match.Groups["ipv4host"].Value
                                         ,  match.Groups["ipv6host"].Value
                                         , match.Groups["wildcardHost"].Value
                                         , rScheme
                                         , iPort);
        }

        private HttpListenerPrefix(string ipV4Host, string ipV6Host, string prefixWildCard, string scheme, int port)
        {
            _ipV4Host = ipV4Host;
            _ipV6Host = ipV6Host;
            _prefixWildCard = prefixWildCard;
            Scheme = scheme;
            Port = port;
        }

        public string Scheme
        {
            get
            {
                return scheme;
            }

            set
            {
                scheme = value;
            }
        }

        public string Host
        {
            get
            {
                if (string.IsNullOrEmpty(_ipV4Host) == false)
                {
                    return _ipV4Host;
                }

                return string.IsNullOrEmpty(_prefixWildCard) ? _ipV6Host : _prefixWildCard;
            }
        }

        public int Port
        {
            get
            {
                return port;
            }

            set
            {
                port = value;
            }
        }

        public string IpV4Host
        {
            get
            {
                return _ipV4Host;
            }

            // Null or empty values are ignored, so a host form cannot be cleared this way. A
            // non-empty value replaces the other two forms, and the PrefixWildCard and IpV6Host
            // setters follow the same rule.
            set
            {
                if (string.IsNullOrEmpty(value) == false)
                {
                    _ipV6Host = string.Empty;
                    _prefixWildCard = string.Empty;
                    _ipV4Host = value;
                }
            }
        }

        public string IpV6Host
        {
            get
            {
                return _ipV6Host;
            }

            set
            {
                if (string.IsNullOrEmpty(value) == false)
                {
                    _ipV4Host = string.Empty;
                    _prefixWildCard = string.Empty;
                    _ipV6Host = value;
                }
            }
        }

        public string PrefixWildCard
        {
            get
            {
                return _prefixWildCard;
            }

            set
            {
                if (string.IsNullOrEmpty(value) == false)
                {
                    _ipV6Host = string.Empty;
                    _ipV4Host = string.Empty;
                    _prefixWildCard = value;
                }
            }
        }

        public override string ToString()
        {
            return string.Format("{0}//{1}:{2}", Scheme, Host, Port);
        }
    }
}

/*
 * Defines two value-compared credential keys, each paired with an authentication scheme compared
 * ignoring case: one locates credentials by URI prefix, the other by host and port. Their get-only
 * properties are set once through constructors marked JsonConstructor, so Newtonsoft.Json rebuilds
 * them from those properties, and KeyStringRepresentation is left out of the JSON. ToString of
 * each joins that representation with the scheme in parentheses.
 */
using System;
using Newtonsoft.Json;

namespace RenveFen.Client.Credentials
{
    /// <summary>
    /// Key of a credential stored for a URI prefix and an authentication scheme. A request URI matches when scheme,
    /// host and port are the same and its path starts with the prefix's path; the scheme is compared ignoring case.
    /// </summary>
    public sealed class CredentialUriKey : ICredentialKey, IEquatable<CredentialUriKey>
    {
        [JsonConstructor]
        public CredentialUriKey(Uri uriPrefix, string authenticationType)
        {
            // A null prefix or scheme throws here, so no later member checks them for null.
            UriPrefix = uriPrefix ?? throw new ArgumentNullException(nameof(uriPrefix));
            AuthenticationType = authenticationType ?? throw new ArgumentNullException(nameof(authenticationType));
        }

        public Uri UriPrefix { get; }

        public string AuthenticationType { get; }

        [JsonIgnore]
        public string KeyStringRepresentation => UriPrefix.ToString();

        public bool Match(Uri uri, string authenticationType)
        {
            // A null URI or scheme gives false rather than throwing.
            if (uri == null || authenticationType == null)
                return false;
            // The scheme is checked first, so a request under another scheme fails before any URI
            // part is compared.
            if (!string.Equals(authenticationType, AuthenticationType, StringComparison.OrdinalIgnoreCase))
                return false;
            // Uri.Port yields the scheme's default port when none is written, so an explicit 443
            // and an implicit one match for https.
            if (!string.Equals(uri.Scheme, UriPrefix.Scheme, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(uri.Host, UriPrefix.Host, StringComparison.OrdinalIgnoreCase)
                || uri.Port != UriPrefix.Port)
                return false;
            // The path test is a case-insensitive StartsWith: a prefix path /api matches the
            // request path /API/items.
            return uri.AbsolutePath.StartsWith(UriPrefix.AbsolutePath, StringComparison.OrdinalIgnoreCase);
        }

        public bool Equals(CredentialUriKey other)
        {
            // Equality compares the whole absolute URI through Uri.Compare ignoring case, unlike
            // Match, which tests scheme, host, port and path prefix only.
            return other != null
                   && Uri.Compare(UriPrefix, other.UriPrefix, UriComponents.AbsoluteUri, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0
                   && string.Equals(AuthenticationType, other.AuthenticationType, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj) => Equals(obj as CredentialUriKey);

        public override int GetHashCode()
        {
            // Both parts are hashed ignoring case, as Equals compares them ignoring case, so keys
            // differing only in letter case hash alike.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(UriPrefix.AbsoluteUri) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(AuthenticationType);
        }

        public override string ToString() => $"{KeyStringRepresentation} ({AuthenticationType})";
    }

    /// <summary>
    /// Key of a credential stored for a host, a port and an authentication scheme (ICredentialsByHost).
    /// </summary>
    public sealed class CredentialHostKey : ICredentialKey, IEquatable<CredentialHostKey>
    {
        [JsonConstructor]
        public CredentialHostKey(string host, int port, string authenticationType)
        {
            Host = host ?? throw new ArgumentNullException(nameof(host));
            Port = port;
            AuthenticationType = authenticationType ?? throw new ArgumentNullException(nameof(authenticationType));
        }

        public string Host { get; }

        public int Port { get; }

        public string AuthenticationType { get; }

        [JsonIgnore]
        public string KeyStringRepresentation => $"{Host}:{Port}";

        public bool Equals(CredentialHostKey other)
        {
            // Host and scheme compare ignoring case; the port must be equal.
            return other != null
                   && string.Equals(Host, other.Host, StringComparison.OrdinalIgnoreCase)
                   && Port == other.Port
                   && string.Equals(AuthenticationType, other.AuthenticationType, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj) => Equals(obj as CredentialHostKey);

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Host) ^ Port ^ StringComparer.OrdinalIgnoreCase.GetHashCode(AuthenticationType);
        }

        public override string ToString() => $"{KeyStringRepresentation} ({AuthenticationType})";
    }

    /// <summary>
    /// Marks an AuthenticationType member the credential manager does not offer for selection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CredentialManagerHiddenAttribute : Attribute
    {
    }
}

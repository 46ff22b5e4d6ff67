/*
 * Holds proxy settings that can be copied, compared and turned into a System.Net proxy, plus a
 * disposable struct that swaps a value in and restores the old one on Dispose. Clone and Map copy
 * all six settings, HasChanges compares them, and CreateWebProxyObject builds a WebProxy only when
 * UseProxy is set.
 */
using System;

namespace RenveFen.Utilities
{
    public class ProxyInformation
    {
        public bool UseProxy { get; set; }
        public string Address { get; set; }
        public bool UseAuthentication { get; set; }
        public string Domain { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public ProxyInformation Clone()
        {
            return new ProxyInformation
            {
                UseProxy = UseProxy,
                Address = Address,
                UseAuthentication = UseAuthentication,
                Domain = Domain,
                Username = Username,
                Password = Password
            };
        }

        /// <summary>
        /// Overwrites target in place, so anyone holding target sees the new values; target must
        /// not be null.
        /// </summary>
        public void Map(ProxyInformation target)
        {
            target.Address = Address;
            target.UseAuthentication = UseAuthentication;
            target.Domain = Domain;
            target.Username = Username;
            target.Password = Password;
            target.UseProxy = UseProxy;
        }

        /// <summary>
        /// Strings compare by value here, so two null settings count as unchanged.
        /// </summary>
        public bool HasChanges(ProxyInformation target)
        {
            return target.Address != Address ||
                target.UseAuthentication != UseAuthentication ||
                target.UseProxy != UseProxy ||
                target.Domain != Domain ||
                target.Password != Password ||
                target.Username != Username;
        }

        public System.Net.IWebProxy CreateWebProxyObject()
        {
            if (!UseProxy)
                return null;

            // Passing false means local addresses also go through the proxy.
            var proxy = new System.Net.WebProxy(Address, false);
            // A blank or whitespace Domain picks the two-argument credential, so the domain is
            // dropped.
            if (UseAuthentication)
                proxy.Credentials = string.IsNullOrWhiteSpace(Domain) ?
                    new System.Net.NetworkCredential(Username, Password) :
                    new System.Net.NetworkCredential(Username, Password, Domain);
            return proxy;
        }
    }

    public struct PushValue<T> : IDisposable
    {
        private readonly Action<T> _setValue;
        private readonly T _oldValue;

        public PushValue(T value, Func<T> getValue, Action<T> setValue)
        {
            if (getValue == null || setValue == null)
                throw new ArgumentNullException();
            _setValue = setValue;
            // The old value is read before setValue runs, so Dispose restores what held at
            // construction.
            _oldValue = getValue();
            setValue(value);
        }

        public void Dispose()
        {
            // A default-constructed struct has a null _setValue, so disposing it does nothing.
            _setValue?.Invoke(_oldValue);
        }
    }
}

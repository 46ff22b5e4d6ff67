/*
 * Folds a list of authentication provider values into one combined flags value, so a set of
 * providers can be held or tested as a single bitmask.
 */
using System.Collections.Generic;
using RenveFen.Data.Enumerations;

namespace RenveFen.Data.Extensions
{
    public static class AuthenticationProviderExtensions
    {
        public static AuthenticationProviderFlags ToFlag(this List<AuthenticationProviders> authenticationProviders)
        {
            // Starts with no bits set, so an empty list returns zero.
            var result = (AuthenticationProviderFlags)0;
            foreach (var provider in authenticationProviders)
            {
                // Values without a matching case add nothing, and a repeated provider only sets
                // the same bit again.
                switch (provider)
                {
                    case AuthenticationProviders.RenveFen:
                        result |= AuthenticationProviderFlags.RenveFen;
                        break;
                    case AuthenticationProviders.EntraID:
                        result |= AuthenticationProviderFlags.EntraID;
                        break;
                    case AuthenticationProviders.ActiveDirectory:
                        result |= AuthenticationProviderFlags.ActiveDirectory;
                        break;
                }
            }
            
            return result;
        }
    }
}

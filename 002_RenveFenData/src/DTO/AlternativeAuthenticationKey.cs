/*
 * Pairs an authentication provider with a string key in a mutable data object.
 */
using System.ComponentModel.DataAnnotations;
using RenveFen.Data.Enumerations;

namespace RenveFen.Data.DTO
{
    public class AlternativeAuthenticationKey
    {
        public AuthenticationProviders AuthenticationProvider { get; set; }
        public string AlternativeKey { get; set; }
    }
}

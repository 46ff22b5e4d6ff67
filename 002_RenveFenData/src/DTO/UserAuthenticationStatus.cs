/*
 * Data-only holder recording a user's authentication provider, an alternative key and whether the
 * account is linked.
 */
using RenveFen.Data.Enumerations;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO
{
    public class UserAuthenticationStatus
    {
        public int UserId { get; set; }
        public AuthenticationProviders AuthenticationProvider { get; set; }
        /// <summary>
        /// Null unless assigned; this class applies no format or length rule to it.
        /// </summary>
        public string AlternativeAuthenticationKey { get; set; }
        public bool AccountLinked { get; set; }
    }
}

/*
 * Data-only holder pairing a user id with new authentication provider flags and a list of role
 * names.
 */
using System.Collections.Generic;
using RenveFen.Data.Enumerations;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO
{
    public class UserAuthenticationFlagsAndRoles
    {
        public int UserId { get; set; }
        public AuthenticationProviderFlags NewAuthenticationProviderFlags { get; set; }
        /// <summary>
        /// Not initialized here, so it stays null until a caller assigns a list.
        /// </summary>
        public List<string> NewUserRoles { get; set; }
    }
}

/*
 * Pairs a user id with that user's list of alternative authentication keys in one settable object.
 */
using System.Collections.Generic;

namespace RenveFen.Data.DTO
{
    public class UserAlternativeAuthenticationKeys
    {
        public int UserId { get; set; }
        public List<AlternativeAuthenticationKey> AlternativeAuthenticationKeys { get; set; }

        public UserAlternativeAuthenticationKeys()
        {
            // Starts the list empty, so a new instance can be enumerated or added to without a
            // null check.
            AlternativeAuthenticationKeys = new List<AlternativeAuthenticationKey>();
        }
    }
}

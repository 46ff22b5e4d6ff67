/*
 * Declares the contract for managing users' external authentication links and the set of supported
 * providers; it holds no state of its own. Every member takes the IRenveFenDbContext as its first
 * argument, so the caller supplies the context for each call instead of the implementer keeping
 * one. Some members return a Task and must be awaited, while others run synchronously and return
 * their result directly. Users are identified by an int userId and providers by the
 * AuthenticationProviders enumeration throughout.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.DirectoryServices;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data.DTO;
using RenveFen.Data.Enumerations;
using RenveFen.Data.Extensions;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Extensions;
using RenveFen.Logic.Exceptions;
using RenveFen.Tracer.Serilog.Adapters;
using SupportedAuthentication = RenveFen.Data.DTO.SupportedAuthentication;

namespace RenveFen.Logic.Global
{
    /// <summary>
    /// Users' external (single sign-on) authentication links and the authentication providers the
    /// system supports. Implemented by <see cref="AuthenticationService"/>.
    /// </summary>
    public interface IAuthenticationService
    {
        /// <summary>
        /// Takes both a primary key and an alternative key for the same user and provider in one
        /// call.
        /// </summary>
        Task<bool> CreateOrAddUserExternalAuthenticationOnce(IRenveFenDbContext db, int userId, AuthenticationProviders authenticationProvider, string key, string alternativeAuthKey);

        /// <summary>
        /// Works in the other direction from the link-creating member: it needs no userId and
        /// returns one as an int, found from the provider and both keys.
        /// </summary>
        Task<int> GetUserIdByExternalAuthentication(IRenveFenDbContext db, AuthenticationProviders authenticationProvider, string key, string alternativeKey);

        bool UpdateUserAuthenticationKeysOnce(IRenveFenDbContext db, int userId, AuthenticationProviders authenticationProvider, string key, string alternativeKey);

        Task<bool> SetUserAlternativeAuthenticationKeys(IRenveFenDbContext db, UserAlternativeAuthenticationKeys alternativeKeysForUser);

        /// <summary>
        /// Keying the result by provider means it can hold at most one status per provider for the
        /// given user.
        /// </summary>
        Dictionary<AuthenticationProviders, UserAuthenticationStatus> GetUserAuthenticationStatuses(IRenveFenDbContext db, int userId);

        /// <summary>
        /// Covers all users at once, so it returns a flat list rather than a per-provider
        /// dictionary.
        /// </summary>
        Task<List<UserAuthenticationStatus>> GetAllUserAuthenticationStatuses(IRenveFenDbContext db);

        bool RemoveUserExternalAuthentication(IRenveFenDbContext db, int userId, AuthenticationProviders authenticationProvider, string key);

        bool CreateSupportedAuthentication(IRenveFenDbContext db, SupportedAuthentication supportedAuthentication);

        List<SupportedAuthentication> GetAllSupportedAuthentication(IRenveFenDbContext db);

        SupportedAuthentication GetSupportedAuthenticationByAuthenticationProvider(IRenveFenDbContext db, AuthenticationProviders authenticationProvider);

        Task<List<AuthenticationProviders>> GetActiveAuthenticationProviders(IRenveFenDbContext db);

        Task<SupportedAuthentication> GetActiveAuthenticationProvider(IRenveFenDbContext db, AuthenticationProviders authenticationProvider);

        Task<List<AuthenticationProviders>> GetAllAuthenticationProvider(IRenveFenDbContext db);

        Task<List<AuthenticationProviders>> GetUnAllowedAuthenticationProvidersForUser(IRenveFenDbContext db, int userId);

        Task<List<AuthenticationProviderActiveStatus>> GetAllAuthenticationProvidersAndActiveStatus(IRenveFenDbContext db);

        /// <summary>
        /// Takes a list of providers, with a single-provider form declared next to it; deactivation
        /// follows the same pattern.
        /// </summary>
        Task<bool> ActivateAuthenticationProviders(IRenveFenDbContext db, List<AuthenticationProviders> authenticationProviders);

        Task<bool> ActivateAuthenticationProvider(IRenveFenDbContext db, AuthenticationProviders authenticationProvider);

        /// <summary>
        /// Receives one combined flags-and-roles object instead of a separate userId.
        /// </summary>
        Task<bool> CanUserAuthFlagBeChanged(IRenveFenDbContext db, UserAuthenticationFlagsAndRoles userAuthenticationFlagsAndRoles);

        Task<bool> DeactivateAuthenticationProviders(IRenveFenDbContext db, List<AuthenticationProviders> authenticationProvidersToDeactivate);

        Task<bool> DeactivateAuthenticationProvider(IRenveFenDbContext db, AuthenticationProviders authenticationProvider);

        /// <summary>
        /// Takes the same SupportedAuthentication DTO as the creating member and, like it, runs
        /// synchronously and returns a bool.
        /// </summary>
        bool RemoveSupportedAuthentication(IRenveFenDbContext db, SupportedAuthentication supportedAuthentication);

        Task<List<AuthenticationProviders>> GetAllLinkedActiveAuthenticationProvidersForUser(IRenveFenDbContext db, int userId);
    }
}

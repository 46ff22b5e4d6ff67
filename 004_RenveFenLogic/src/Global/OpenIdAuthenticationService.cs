/*
 * Checks a caller's token against the sign-in provider currently active in the database.
 * ValidateToken looks the provider up through the authentication service. For EntraID it puts the
 * tenant into the authority URL, downloads the OpenID Connect discovery document into a static
 * configuration shared by all instances, and builds validation parameters from that document's
 * issuer and signing keys. The private getters read that shared configuration, so they only work
 * after SetConfig has run. Callers get a single instance through Instance.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Protocols;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.IdentityModel.Tokens;
using RenveFen.Data;
using RenveFen.Data.Enumerations;
using RenveFen.Framework.Model;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.Global;

// https://github.com/AzureAD/microsoft-identity-web/wiki/Calls-to-Microsoft-identity-platform-endpoints
// https://learn.microsoft.com/da-dk/aspnet/web-forms/overview/older-versions/security/look-up-the-external-openid-identifier#openid-configuration-metadata-document
public class OpenIdAuthenticationService : IOpenIdAuthenticationService
{
    /// <summary>
    /// Lazy&lt;T&gt; defaults to thread-safe execution, so the factory runs only once even when
    /// several threads read Instance first.
    /// </summary>
    private static readonly Lazy<OpenIdAuthenticationService> lazy = new(
        () =>
        {
            var threadSafeSingle = new OpenIdAuthenticationService();
            return threadSafeSingle;
        });

    private readonly IAuthenticationService _authenticationService;
    
    private static OpenIdConnectConfiguration openIdConfig;
    private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(OpenIdAuthenticationService));

    public static OpenIdAuthenticationService Instance
    {
        [TraceLevel3]
        get => lazy.Value;
    }

    [TraceLevel3]
    public OpenIdAuthenticationService()
    {
        _authenticationService = AuthenticationService.Instance;
    }

    [TraceLevel2]
    private void SetConfig(string authority)
    {
        // Trailing slashes are trimmed first, so an authority ending in "/" still gives a single
        // slash before ".well-known".
        var config = new ConfigurationManager<OpenIdConnectConfiguration>(
            $"{authority.TrimEnd('/')}/.well-known/openid-configuration", new OpenIdConnectConfigurationRetriever());
        // Blocks until the document is fetched, and overwrites the shared configuration on every
        // validation.
        openIdConfig = config.GetConfigurationAsync().GetAwaiter().GetResult();
    }

    [TraceLevel2]
    private SecurityKey[] GetSigningKey(string kid)
    {
        // Keeps only keys whose id equals the token header's kid; an unknown kid yields an empty
        // array.
        var key = openIdConfig.JsonWebKeySet.GetSigningKeys().Where(t => t.KeyId == kid).ToArray();
        return key;
    }

    [TraceLevel2]
    private ICollection<SecurityKey> GetSigningKeys()
    {
        return openIdConfig.SigningKeys;
    }

    [TraceLevel2]
    private string GetIssuer()
    {
        return openIdConfig.Issuer;
    }

    [TraceLevel1]
    public async Task<bool> ValidateToken(IRenveFenDbContext db, string token, AuthenticationProviders authenticationProvider)
    {
        var tokenHandler = new JwtSecurityTokenHandler();
        TokenValidationParameters tokenValidationParameters = null;
        var authenticationResult = await _authenticationService.GetActiveAuthenticationProvider(db, authenticationProvider);
        if (authenticationProvider == AuthenticationProviders.EntraID)
        {
            // The stored authority holds the literal placeholder "[tenantId]", filled from the
            // same provider record.
            var url = authenticationResult.Authority.Replace("[tenantId]", authenticationResult.TenantId);
            SetConfig(url);
            // The resolver selects keys by the token's kid from the configuration loaded just
            // above.
            tokenValidationParameters = new TokenValidationParameters
            {
                ValidateAudience = true,
                ValidateLifetime = true,
                ValidateIssuer = true,
                ValidateIssuerSigningKey = true,
                ValidAudience = authenticationResult.ClientId,
                ValidIssuer = GetIssuer(),
                IssuerSigningKeys = GetSigningKeys(),
                IssuerSigningKeyResolver = (string t, SecurityToken securityToken, string kid, TokenValidationParameters parameters) => { return GetSigningKey(kid); }
            };
        }
        else
        {
            // Active Directory sign-in carries no token: the caller is the Windows identity the
            // request was sent with. No other provider's token can be checked here, so it is refused.
            return authenticationProvider == AuthenticationProviders.ActiveDirectory;
        }
        try
        {
            // Any SecurityTokenException, such as expiry, wrong audience, wrong issuer or bad
            // signature, returns false. Exceptions of other types are not caught here.
            tokenHandler.ValidateToken(token, tokenValidationParameters, out var validatedToken);
            return true;
        }
        catch (SecurityTokenException exception)
        {
            return false;
        }
    }
}

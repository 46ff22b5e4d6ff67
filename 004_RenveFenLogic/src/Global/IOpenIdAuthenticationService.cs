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

namespace RenveFen.Logic.Global
{
    /// <summary>
    /// Validates OpenID Connect tokens issued by an external authentication provider. Implemented
    /// by <see cref="OpenIdAuthenticationService"/>.
    /// </summary>
    public interface IOpenIdAuthenticationService
    {
        Task<bool> ValidateToken(IRenveFenDbContext db, string token, AuthenticationProviders authenticationProvider);
    }
}

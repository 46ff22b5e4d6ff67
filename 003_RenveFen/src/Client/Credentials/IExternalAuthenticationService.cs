using System.Threading.Tasks;
using RenveFen.Data;

namespace RenveFen.Client.Credentials
{
    /// <summary>
    /// Sign-in through an external identity provider. The result is the provider's access token, or null when the
    /// user cancelled the provider's sign-in window.
    /// </summary>
    public interface IExternalAuthenticationService
    {
        Task<string> TryAuthenticateUserWithMicrosoft(RenveFenRequestHeaders renveFenRequestHeaders);
    }
}

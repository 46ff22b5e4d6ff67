/*
 * Lists authentication schemes with Description display text, and declares a credential key that
 * reports its scheme name and a string form.
 */
namespace RenveFen.Client.Credentials
{
    public enum AuthenticationType
    {
        /// <summary>
        /// Only None and CredentialManager carry CredentialManagerHidden.
        /// </summary>
        [CredentialManagerHidden]
        [System.ComponentModel.Description("None")]
        None,

        [System.ComponentModel.Description("NTLM")]
        NTLM,

        [System.ComponentModel.Description("Kerberos")]
        Kerberos,

        [System.ComponentModel.Description("Negotiate")]
        Negotiate,

        [System.ComponentModel.Description("Basic")]
        Basic,

        [CredentialManagerHidden]
        [System.ComponentModel.Description("Credential Manager")]
        CredentialManager
    }

    public interface ICredentialKey
    {
        /// <summary>
        /// Typed as string, not as the AuthenticationType enum.
        /// </summary>
        string AuthenticationType { get; }
        string KeyStringRepresentation { get; }
    }
}

namespace RenveFen.Client.Helpers
{
    /// <summary>
    /// Encrypts secrets (passwords) before they are sent to the server. The server reads them back with
    /// RenveFen.Framework.Security.Encryption.Decrypt (see AccessLogic / ADLogic), so the client uses the
    /// same Encryption class to produce them.
    /// </summary>
    public static class EncryptionHelper
    {
        public static string Encrypt(string plainText)
        {
            return RenveFen.Framework.Security.Encryption.Encrypt(plainText);
        }
    }
}

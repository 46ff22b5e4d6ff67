using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RenveFen.Framework.Security
{
    /// <summary>
    /// Symmetric encryption of short secrets (passwords) passed between the client and the server:
    /// the client encrypts (003 EncryptionHelper.Encrypt), the server decrypts (ADLogic) or stores the
    /// encrypted value (GlobalLogic settings). AES-256-CBC with a random IV put in front of the cipher
    /// text, all in base64. Both ends read the shared secret from the appSettings entry
    /// <see cref="SecretSettingName"/> of their configuration file; there is no built-in secret.
    /// </summary>
    public static class Encryption
    {
        public const string SecretSettingName = "RenveFen.EncryptionKey";

        private const int IvLength = 16;

        public static string Encrypt(string plainText)
        {
            if (plainText == null) return null;

            using (var aes = CreateAes())
            {
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, encryptor, CryptoStreamMode.Write))
                    {
                        var bytes = Encoding.UTF8.GetBytes(plainText);
                        crypto.Write(bytes, 0, bytes.Length);
                    }

                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        public static string Decrypt(string cipherText)
        {
            if (cipherText == null) return null;

            var data = Convert.FromBase64String(cipherText);
            if (data.Length <= IvLength) throw new CryptographicException("The encrypted value is too short.");

            using (var aes = CreateAes())
            {
                var iv = new byte[IvLength];
                Buffer.BlockCopy(data, 0, iv, 0, IvLength);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                using (var input = new MemoryStream(data, IvLength, data.Length - IvLength))
                using (var crypto = new CryptoStream(input, decryptor, CryptoStreamMode.Read))
                using (var reader = new StreamReader(crypto, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        private static Aes CreateAes()
        {
            var secret = ConfigurationManager.AppSettings[SecretSettingName];
            if (string.IsNullOrEmpty(secret))
                throw new ConfigurationErrorsException($"The appSettings entry '{SecretSettingName}' holding the encryption secret is not set.");

            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (var sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(secret));
            }

            return aes;
        }
    }
}

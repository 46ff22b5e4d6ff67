// Stand-in for the DevExpress library (DevExpress.Spreadsheet): checks a password against the hash an xlsx file stores.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace DevExpress.Spreadsheet
{
    internal static class PasswordHash
    {
        /// <summary>The 16-bit legacy password hash of the file format, as four hex digits.</summary>
        public static string Legacy(string password)
        {
            if (string.IsNullOrEmpty(password)) return string.Empty;
            int hash = 0;
            for (int i = password.Length - 1; i >= 0; i--)
            {
                hash ^= password[i];
                hash = ((hash >> 14) & 0x01) | ((hash << 1) & 0x7fff);
            }
            hash = ((hash >> 14) & 0x01) | ((hash << 1) & 0x7fff);
            hash ^= password.Length;
            hash ^= 0xCE4B;
            return hash.ToString("X4");
        }

        /// <summary>True when the password gives the stored legacy hash or the stored salted hash (no stored hash: any password).</summary>
        public static bool Matches(string password, string legacyHash, string algorithm, string hashValue, string saltValue, uint spinCount)
        {
            if (!string.IsNullOrEmpty(hashValue) && !string.IsNullOrEmpty(algorithm))
            {
                HashAlgorithm h;
                switch (algorithm.Replace("-", "").ToUpperInvariant())
                {
                    case "SHA512": h = SHA512.Create(); break;
                    case "SHA384": h = SHA384.Create(); break;
                    case "SHA256": h = SHA256.Create(); break;
                    case "SHA1": h = SHA1.Create(); break;
                    default: return false;
                }
                using (h)
                {
                    byte[] salt = string.IsNullOrEmpty(saltValue) ? new byte[0] : Convert.FromBase64String(saltValue);
                    byte[] current = h.ComputeHash(salt.Concat(Encoding.Unicode.GetBytes(password)).ToArray());
                    for (uint i = 0; i < spinCount; i++) current = h.ComputeHash(current.Concat(BitConverter.GetBytes(i)).ToArray());
                    return Convert.ToBase64String(current) == hashValue;
                }
            }
            if (!string.IsNullOrEmpty(legacyHash))
                return string.Equals(Legacy(password), legacyHash, StringComparison.OrdinalIgnoreCase);
            return true;
        }
    }
}

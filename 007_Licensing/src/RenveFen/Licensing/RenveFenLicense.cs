using System;

namespace RenveFen.Licensing
{
    /// <summary>
    /// A licence as stored in the License table's Data column. Its seat count and expiry date are read from the
    /// decrypted licence fields; a value that does not decrypt is refused by <see cref="LicenseKeyEncryption"/>.
    /// </summary>
    public class RenveFenLicense
    {
        /// <summary>
        /// This constructor is used to read a licence from its encrypted text
        /// </summary>
        /// <param name="rawLicenseData">The encrypted licence text</param>
        public RenveFenLicense(string rawLicenseData)
        {
            var fields = LicenseKeyEncryption.CreateDefaultLicenseKeyEncryption().DecryptLicense(rawLicenseData).Fields;
            LicenseCount = Convert.ToInt32(fields[LicenseFieldList.LicensedUsersFieldName]?.Value ?? 0);
            _expiryDate = Convert.ToDateTime(fields[LicenseFieldList.ExpiryDateFieldName]?.Value ?? DateTime.MinValue);
        }

        /// <summary>
        /// The number of licensed users (client seats)
        /// </summary>
        public int LicenseCount { get; }

        /// <summary>
        /// True once the expiry date has passed
        /// </summary>
        public bool IsExpired => DateTime.Today > _expiryDate.Date;

        private readonly DateTime _expiryDate;
    }
}

/*
 * Reads the single stored licence row, parses it with Standard.Licensing, checks its signature
 * against an embedded public key and builds a LicenceInfoDto with customer, expiry and per-feature
 * counts. A missing row, a parse error or a bad signature comes back as a DTO carrying a message
 * rather than as an exception. Updating writes the data into the row with ID 1, creating that row
 * if the table is empty, then reloads it through the same path.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;

namespace RenveFen.Logic.Licencing
{
    public class LicenceManager
    {
        private string _rawLicenceData;

        public string RawLicenceData
        {
            get
            {
                return _rawLicenceData;
            }
            set
            {
                _rawLicenceData = value;
            }
        }

        public LicenceManager()
        {
        }

        public static async Task<LicenceInfoDto> LoadLicenceManagerFromDbLicence(IRenveFenDbContext db, bool fullDetails = false)
        {
            LicenceManager instance = new LicenceManager();

            return await instance.LoadLicenceFromDb(db, fullDetails);
        }

        private async Task<LicenceInfoDto> LoadLicenceFromDb(IRenveFenDbContext db, bool fullDetails = false)
        {
            // AsNoTracking keeps this read out of the change tracker. SingleOrDefaultAsync yields
            // null for an empty table and throws if more than one row exists.
            License license = await ((DbQuery<License>)db.License).AsNoTracking().SingleOrDefaultAsync();

            RawLicenceData = license?.Data;

            // A missing row leaves RawLicenceData null, so it is caught here before any parsing.
            if (string.IsNullOrWhiteSpace(RawLicenceData)) return new LicenceInfoDto("No licence found.");

            Standard.Licensing.License licence;
            try
            {
                licence = Standard.Licensing.License.Load(RawLicenceData);

                // Exceptions from Load or VerifySignature fall to the catch below, so malformed
                // data gets the generic reading-error message.
                bool verified = licence.VerifySignature(@"MFkwEwAZTtXBre1NFACTVcVQqk0CTGhDUhSNlNVG2GzLb+y4kVDr2I5ljRLhVWV4gjp8QbA7p456fCR5r/3t4DY6MW1a3sSZKiyejghLV5MHC7dHR9GhkqPF0g==");
                if (!verified) return new LicenceInfoDto("The licence signature verification failed. The licence has been corrupted or altered.");
            }
            catch
            {
                return new LicenceInfoDto("There was an error reading the licence.");
            }

            // Both branches query the database for the used count of each count-based feature.
            // Only fullDetails also gathers each feature's count information lists.
            List<LicenceCountDetail> counts = fullDetails
                ? new List<LicenceCountDetail>(Enumeration.GetAll<LicencedFeatureBasedOnCount>().Select(x => new LicenceCountDetailWithUsedInformation(x.DisplayName, x.GetFromLicence(licence), x.GetUsedCount(db), new List<string>(x.GetCountInformation(db)))))
                : new List<LicenceCountDetail>(Enumeration.GetAll<LicencedFeatureBasedOnCount>().Select(x => new LicenceCountDetail(x.DisplayName, x.GetFromLicence(licence), x.GetUsedCount(db))));

            // The reported expiry is one second earlier than the stored value, so an expiration at
            // midnight shows as 23:59:59 of the previous day.
            return new LicenceInfoDto(licence.Customer.Company, licence, licence.Expiration.AddSeconds(-1), counts);
        }

        public static async Task<LicenceInfoDto> UpdateNewLicence(IRenveFenDbContext db, string newLicence)
        {
            if (db.License.Any())
            {
                var license = db.License.SingleOrDefault();
                license.LicenseID = 1;
                license.Data = newLicence;
                await db.SaveChangesAsync();
            }
            else
            {
                db.License.Add(new License
                {
                    LicenseID = 1,
                    Data = newLicence,
                });
                await db.SaveChangesAsync();
            }

            // The data is saved before it is validated, so an invalid licence still replaces the
            // stored one, and the returned DTO then carries the error message.
            return await LoadLicenceManagerFromDbLicence(db);
        }

        public IReadOnlyCollection<string> GetUsersWithRole(IRenveFenDbContext db, string roleName)
        {
            return new System.Collections.ObjectModel.ReadOnlyCollection<string>(DatabaseSelector.GetUserWithRole(db, roleName));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Licensing
{
    /// <summary>
    /// This class is used to manage the License
    /// </summary>
    public class LicenseManager
    {
        /// <summary>
        /// This variable holds the license count
        /// </summary>
        public int LicenseCount
        {
            get
            {
                // No license loaded means zero seats.
                return License == null ? 0 : License.LicenseCount;
            }
        }

        /// <summary>
        /// This variable holds the available license count
        /// </summary>
        public int AvailableLicenseCount
        {
            get
            {
                // With 5 licensed seats and 3 used, this gives 2.
                return LicenseCount - UsedLicenseCount;
            }
        }

        /// <summary>
        /// This variable holds the used license count
        /// </summary>
        public int UsedLicenseCount
        {
            get
            {
                // Set only by UpdateLicenseCounts, so it holds the count from the last load.
                return _usedLicenseCount;
            }
            private set
            {
                _usedLicenseCount = value;
            }
        }

        /// <summary>
        /// This variable holds the raw license key
        /// </summary>
        public LicenseKey RawLicenseKey
        {
            get
            {
                return _rawLicenseKey;
            }
            private set
            {
                _rawLicenseKey = value;
            }
        }

        /// <summary>
        /// This variable holds the raw license data
        /// </summary>
        public string RawLicenseData
        {
            get
            {
                return _rawLicenseData;
            }
            private set
            {
                _rawLicenseData = value;
            }
        }

        /// <summary>
        /// This variable indicates if the license has expired
        /// </summary>
        public bool IsExpired
        {
            get
            {
                // A missing license counts as expired.
                return License == null || License.IsExpired;
            }
        }

        /// <summary>
        /// This variable holds the license object
        /// </summary>
        public RenveFenLicense License
        {
            get
            {
                return _license;
            }
            private set
            {
                _license = value;
            }
        }

        /// <summary>
        /// This constructor is used to construct a license manager object
        /// </summary>
        private LicenseManager()
        {
            License = null;
            // The decryption object is made once and reused on every reload.
            _defaultLicenseKeyEncryption = LicenseKeyEncryption.CreateDefaultLicenseKeyEncryption();
        }

        /// <summary>
        /// This method is used to load a license manager from a RenveFen Tax 2016 database license table
        /// </summary>
        /// <param name="db">The database object</param>
        /// <returns>A license manager object based upon the rows present in the license table</returns>
        public static LicenseManager LoadLicenseManagerFromDbLicense(IDB db)
        {
            var licenseManager = new LicenseManager();
            licenseManager.LoadLicenseFromDb(db);
            return licenseManager;
        }

        /// <summary>
        /// This method is used to load a license manager from a RenveFen Tax 2016 database license table
        /// </summary>
        /// <param name="connectionString">The database connection string</param>
        /// <returns>A license manager object based upon the rows present in the license table</returns>
        public static LicenseManager LoadLicenseManagerFromDbLicense(string connectionString)
        {
            var returned = default(LicenseManager);
            // The database is disposed once loading ends; only the connection string is kept.
            using (var db = new DB(connectionString))
            {
                var licenseManager = new LicenseManager { _connectionString = connectionString };
                licenseManager.LoadLicenseFromDb(db);
                returned = licenseManager;
            }
            return returned;
        }

        /// <summary>
        /// This method is used to load a license manager from a RenveFen Tax 2016 database license table
        /// </summary>
        /// <param name="db">The database object</param>
        private void LoadLicenseFromDb(IDB db)
        {
            // SingleOrDefault yields null on an empty table, which leads to no license, and throws
            // if the table holds more than one row. The row is read without tracking, so nothing
            // here is saved back through it.
            RawLicenseData = db.License.AsNoTracking().SingleOrDefault()?.Data;
            if (string.IsNullOrWhiteSpace(RawLicenseData))
                License = null;
            else
            {
                // License is set before MaintainDatabase, which reads LicenseCount from it to size
                // the client table.
                License = new RenveFenLicense(RawLicenseData);
                RawLicenseKey = _defaultLicenseKeyEncryption.DecryptLicense(RawLicenseData);
                // The client table is resized before UpdateLicenseCounts so the used count is
                // taken from the resized table.
                MaintainDatabase(db);
            }
            UpdateLicenseCounts(db);
        }

        /// <summary>
        /// This method is used to update the license counts
        /// </summary>
        /// <param name="db">The database object</param>
        private void UpdateLicenseCounts(IDB db)
        {
            // Without a license no seat is counted as used, whatever the table holds.
            if (License == null)
                UsedLicenseCount = 0;
            else
                UsedLicenseCount = db.Client.Count(x => x.UserName != null);
        }

        /// <summary>
        /// This method is used to release a licensed client seat
        /// </summary>
        /// <param name="db">The database object</param>
        /// <param name="userName">The client owners user name</param>
        /// <param name="secret">The secret value related to the user name</param>
        public void FreeClient(IDB db, string userName, string secret)
        {
            var client = GetClient(db, userName, secret);

            if (client != null)
            {
                // Clearing both fields returns the seat to the pool but keeps the row.
                client.UserName = null;
                client.Secret = null;
                db.SaveChanges();
            }
        }

        /// <summary>
        /// This method is used to return the client details
        /// </summary>
        /// <param name="db">The database object</param>
        /// <param name="userName">The owner of the client seat</param>
        /// <param name="secret">The secret</param>
        /// <returns>The client object</returns>
        private static Client GetClient(IDB db, string userName, string secret)
        {
            var clientListQuery = db.Client.Where(x => x.UserName == userName).ToList();
            // Duplicate rows for one user name collapse into one. The row whose secret matches is
            // kept; otherwise the first row is kept and given the caller's secret.
            if (clientListQuery.Count > 1)
            {
                var retainedClient = clientListQuery.FirstOrDefault(x => x.UserName == userName && x.Secret == secret);

                if (retainedClient == null)
                {
                    retainedClient = clientListQuery.First();
                    retainedClient.Secret = secret;
                }

                // The other duplicates are deleted, not freed, so the table drops below
                // LicenseCount until MaintainDatabase adds rows again.
                clientListQuery.Remove(retainedClient);

                foreach (var clientObject in clientListQuery)
                    db.Client.Remove(clientObject);

                db.SaveChanges();
                clientListQuery.Clear();
                clientListQuery.Add(retainedClient);
            }

            // No match returns null. A single match is returned without comparing its secret.
            return clientListQuery.Count == 1 ? clientListQuery.First() : null;
        }

        /// <summary>
        /// This method is used to return all the used client information
        /// </summary>
        /// <param name="db">The database object</param>
        /// <returns>A collection of clients seat information</returns>
        public List<ClientInfo> GetAllocatedClientList(IDB db)
        {
            // Seats are picked by a set secret, not by user name.
            return db.Client.Where(x => x.Secret != null).Select(x => new ClientInfo { ClientId = x.ClientID, UserName = x.UserName, Secret = x.Secret }).ToList();
        }

        /// <summary>
        /// This method is used to check if the client is authorised
        /// </summary>
        /// <param name="db">The database object</param>
        /// <param name="userName">The user name of the client</param>
        /// <param name="secret">The secret allocated to the client</param>
        /// <returns>True if the client is authoirsed, false otherwise</returns>
        public bool IsClientAuthorised(IDB db, string userName, string secret)
        {
            // Fills or trims the client table to LicenseCount before a seat is looked up or taken.
            MaintainDatabase(db);
            if (GetClient(db, userName, secret) != null)
                return true;

            if (AvailableLicenseCount > 0)
            {
                // AvailableLicenseCount comes from the count taken at the last load. First throws
                // if no row has a null UserName.
                var client = db.Client.First(x => x.UserName == null);
                // User name and secret are stored upper-cased.
                client.UserName = userName.ToUpperInvariant();
                client.Secret = secret.ToUpperInvariant();
                db.SaveChanges();
                return true;
            }
            return false;
        }

        /// <summary>
        /// This method is used to maintain correct data in the client table
        /// </summary>
        /// <param name="db">The database object</param>
        private void MaintainDatabase(IDB db)
        {
            // Without a license the client table is left unchanged.
            if (License == null)
                return;

            var clientCount = db.Client.Count();

            if (clientCount > LicenseCount)
            {
                // Rows past the first LicenseCount by ClientID are deleted, assigned or not. With
                // 7 rows and LicenseCount 5, the two highest IDs go.
                foreach (var client in db.Client.OrderBy(x => x.ClientID).Skip(LicenseCount).ToList())
                    db.Client.Remove(client);

                db.SaveChanges();
            }
            else if (clientCount < LicenseCount)
            {
                // New IDs run from the highest ClientID plus one up to LicenseCount. With
                // LicenseCount 5 and IDs 1 and 2, rows 3, 4 and 5 are created. With IDs 1 and 8,
                // none are created.
                for (var index = db.Client.Any() ? db.Client.Max(x => x.ClientID) + 1 : 1; index <= LicenseCount; index++)
                {
                    var client = db.Client.Create();
                    client.ClientID = index;
                    db.Client.Add(client);
                }

                db.SaveChanges();
            }
        }

        /// <summary>
        /// This method is used to update the raw license data and the license manager and the database
        /// </summary>
        /// <param name="db">The database we are going to update</param>
        /// <param name="newLicense">The new license key</param>
        public void UpdateLicense(IDB db, string newLicense)
        {
            if (db.License.Any())
            {
                // The single row is forced to ID 1 whatever ID it had.
                var licenseRow = db.License.SingleOrDefault();
                licenseRow.LicenseID = 1;
                licenseRow.Data = newLicense;
                db.SaveChanges();
            }
            else
            {
                db.License.Add(new License { LicenseID = 1, Data = newLicense });
                db.SaveChanges();
            }
            // Reloading refreshes the license, key, client table and counts from the new data.
            LoadLicenseFromDb(db);
        }

        /// <summary>
        /// This variable is used to hold the number of used license
        /// </summary>
        private int _usedLicenseCount;

        /// <summary>
        /// This variable is used to hold the object that does the decryption
        /// </summary>
        private readonly LicenseKeyEncryption _defaultLicenseKeyEncryption;

        /// <summary>
        /// This variable holds the connection string from which the license manager was built
        /// </summary>
        private string _connectionString;

        /// <summary>
        /// This variable is used to hold the raw license key
        /// </summary>
        private LicenseKey _rawLicenseKey;

        /// <summary>
        /// This variable holds the raw license data
        /// </summary>
        private string _rawLicenseData;

        /// <summary>
        /// This variable holds the license object
        /// </summary>
        private RenveFenLicense _license;
    }
}

/*
 * Builds a mocked IDB whose License set holds one row or none, and checks how LicenseManager loads
 * from it. With no row, the manager has no licence and no seats, counts as expired and refuses a
 * client. Licence text it cannot read makes loading throw.
 */
using System;
using Moq;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Licensing;
using Xunit;

namespace RenveFen.Tests.Licensing
{
    public class LicenseManagerTests
    {
        private static Mock<IDB> DbWithLicense(string data)
        {
            var licenses = new FakeDbSet<License>("LicenseID");
            // Null data means no row at all, which is the no-licence case.
            if (data != null)
                licenses.Add(new License { LicenseID = 1, Data = data });
            var db = new Mock<IDB>();
            db.SetupGet(x => x.License).Returns(licenses);
            // An empty Client set goes with the licence set, so neither lookup has rows to match.
            db.SetupGet(x => x.Client).Returns(new FakeDbSet<RenveFen.Framework.Model.Entities.Client>("ClientID"));
            return db;
        }

        [Fact]
        public void NoLicenceRowGivesNoSeatsAndCountsAsExpired()
        {
            var db = DbWithLicense(null).Object;
            var manager = LicenseManager.LoadLicenseManagerFromDbLicense(db);

            Assert.Null(manager.License);
            Assert.Equal(0, manager.LicenseCount);
            Assert.True(manager.IsExpired);
            Assert.False(manager.IsClientAuthorised(db, "user", "secret"));
        }

        [Fact]
        public void LicenceTextThatDoesNotDecryptIsRefused()
        {
            var db = DbWithLicense("not a licence").Object;
            // ThrowsAny passes for any exception type, including derived ones.
            Assert.ThrowsAny<Exception>(() => LicenseManager.LoadLicenseManagerFromDbLicense(db));
        }
    }
}

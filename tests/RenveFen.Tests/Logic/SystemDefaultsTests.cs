using System;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using RenveFen.Logic.Calculations.Global;
using Xunit;

namespace RenveFen.Tests.Logic
{
    public class SystemDefaultsTests
    {
        // The calculation screens' number format follows the "System Defaults / Decimal Places" reference code;
        // negatives show in parentheses and a negative place count is taken as none.
        [Fact]
        public async Task NumberFormatFollowsTheSystemDecimalPlaces()
        {
            var db = new FakeRenveFenDbContext();
            db.ReferenceType.Add(new ReferenceType { ReferenceTypeID = 4, Code = "System Defaults" });
            db.ReferenceCode.Add(new ReferenceCode { ReferenceTypeID = 4, Code = "Decimal Places", Value = "2" });

            Assert.Equal(2, await GlobalLogic.GetDecimalPlaces(db));
            Assert.Equal("#,0.00 ;(#,0.00)", await GlobalLogic.CreateNumberFormat(db));
            Assert.Equal("#,0. ;(#,0.)", GlobalLogic.CreateGeneralNumberFormat(-1));
        }

        // Features switch on from the "System Defaults" dates: valid from that day on; without a date row never;
        // a flag counts only when its value parses as a boolean.
        [Fact]
        public async Task SystemDefaultDatesAndFlagsSwitchFeaturesOn()
        {
            var db = new FakeRenveFenDbContext();
            db.ReferenceType.Add(new ReferenceType { ReferenceTypeID = 4, Code = "System Defaults" });
            db.ReferenceCode.Add(new ReferenceCode { ReferenceTypeID = 4, Code = "Foreign Currencies Valid From", Value = "2020-01-01" });
            db.ReferenceCode.Add(new ReferenceCode { ReferenceTypeID = 4, Code = "Enable Designated Entities", Value = "yes" });

            Assert.False(await ManagerLogic.IsFCValid(db, new DateTime(2019, 12, 31)));
            Assert.True(await ManagerLogic.IsFCValid(db, new DateTime(2020, 1, 1)));
            Assert.False(await ManagerLogic.IsRoyaltyValid(db, new DateTime(2030, 1, 1)));
            Assert.False(await ManagerLogic.IsRoyaltyValid(db, null));
            Assert.False(await ManagerLogic.IsDesignatedEntitiesEnabled(db));
        }

        // Deferred tax (DTC screen): the temporary difference is tax base less carrying amount, taxed at the rate in percent.
        [Fact]
        public void DeferredTaxIsTheTemporaryDifferenceAtTheRate()
        {
            Assert.Equal(200m, DTCLogic.GetTD(800m, 1000m));
            Assert.Equal(-200m, DTCLogic.GetTD(1000m, 800m));
            Assert.Equal(56m, DTCLogic.GetDT(800m, 1000m, 28m));
        }
    }
}

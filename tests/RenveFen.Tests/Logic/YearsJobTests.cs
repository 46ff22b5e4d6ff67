using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Logic;
using Xunit;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;

namespace RenveFen.Tests.Logic
{
    public class YearsJobTests
    {
        // Manager/SaveTRYear: a stored year of the company takes the dates sent and a description from its end date;
        // a year not yet stored (ID 0) is added for the company with its creator.
        [Fact]
        public async Task SaveTRYearUpdatesTheStoredYearAndAddsANewOne()
        {
            var db = new FakeRenveFenDbContext();
            db.TRYear.Add(new TRYear { TRYearID = 3, CompanyID = 5, CreatedByUserID = 1, Description = "old" });

            await ManagerLogic.SaveTRYear(db, 5, new RenveFen.Data.TRYear { ID = 3, StartDate = new DateTime(2023, 4, 1), EndDate = new DateTime(2024, 3, 31) }, RouteJobTests.Editor("Company"));
            var stored = db.TRYear.Single();
            Assert.Equal(("Mar 2024", new DateTime(2023, 4, 1), new DateTime(2024, 3, 31), 1, 4), (stored.Description, stored.StartDate, stored.EndDate, stored.CreatedByUserID, stored.ModifiedByUserID));

            await ManagerLogic.SaveTRYear(db, 5, new RenveFen.Data.TRYear { ID = 0, StartDate = new DateTime(2024, 4, 1), EndDate = new DateTime(2025, 3, 31) }, RouteJobTests.Editor("Company"));
            var added = db.TRYear.Single(x => x.TRYearID != 3);
            Assert.Equal((5, "Mar 2025", new DateTime(2024, 4, 1), 4), (added.CompanyID, added.Description, added.StartDate, added.CreatedByUserID));
        }
    }
}

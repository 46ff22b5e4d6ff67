using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Logic;
using Xunit;
using ReferenceCode = RenveFen.Framework.Model.Entities.ReferenceCode;
using ReferenceType = RenveFen.Framework.Model.Entities.ReferenceType;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Tests.Logic
{
    public class TaxYearJobTests
    {
        // Manager/UpdateTaxYear: the stored year takes the description, dates and the tax rate rounded to the
        // percentage decimal places; the gold mining rate and display-only flag the screen does not send stay, and
        // the once-off lock is released.
        [Fact]
        public async Task UpdateTaxYearStoresTheEditedFieldsWithTheRateRounded()
        {
            var db = new FakeRenveFenDbContext();
            db.ReferenceType.Add(new ReferenceType { ReferenceTypeID = 4, Code = "System Defaults" });
            db.ReferenceCode.Add(new ReferenceCode { ReferenceTypeID = 4, Code = "Decimal Places for Percentages", Value = "2" });
            db.TaxYear.Add(new TaxYear { TaxYearID = 5, CompanyID = 3, Description = "2024", StartDate = new DateTime(2023, 3, 1), EndDate = new DateTime(2024, 2, 29), TaxRate = 28m, GoldMiningTaxRate = 34m, DisplayOnly = true });

            var edited = new RenveFen.Data.TaxYear { ID = 5, Description = "FY 2024", StartDate = new DateTime(2023, 3, 1), EndDate = new DateTime(2024, 3, 31), TaxRate = 27.456m };
            await ManagerLogic.UpdateTaxYear(db, edited, RouteJobTests.Editor("Company"));

            var year = db.TaxYear.Single();
            Assert.Equal(("FY 2024", new DateTime(2023, 3, 1), new DateTime(2024, 3, 31), 27.46m), (year.Description, year.StartDate, year.EndDate, year.TaxRate));
            Assert.Equal((34m, true), (year.GoldMiningTaxRate, year.DisplayOnly));
            Assert.Empty(db.Lock);
        }

        // Manager/AddTaxYear: the first year of a company is stored for that company with the fields the screen sends.
        [Fact]
        public async Task AddTaxYearStoresTheNewYearForTheCompany()
        {
            var db = new FakeRenveFenDbContext();
            db.ReferenceType.Add(new ReferenceType { ReferenceTypeID = 4, Code = "System Defaults" });
            db.ReferenceCode.Add(new ReferenceCode { ReferenceTypeID = 4, Code = "Decimal Places for Percentages", Value = "2" });

            var added = new RenveFen.Data.TaxYear { Description = "FY 2025", StartDate = new DateTime(2024, 3, 1), EndDate = new DateTime(2025, 2, 28), TaxRate = 27m };
            await ManagerLogic.AddTaxYear(db, 3, added, RouteJobTests.Editor("Company"));

            var year = db.TaxYear.Single();
            Assert.Equal((3, "FY 2025", new DateTime(2025, 2, 28), 27m), (year.CompanyID, year.Description, year.EndDate, year.TaxRate));
        }
    }
}

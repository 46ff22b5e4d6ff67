/*
 * Runs CompanyLogic.CreateCompany once on an empty fake context seeded only with group 2 and one
 * system income category, then reads back every table the call fills. Each assertion checks one
 * part of the new company: its own row, its group link, its first tax year, its two currency rows
 * and its copied income category. Single assertions also prove no extra rows were written.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using Xunit;
using Group = RenveFen.Framework.Model.Entities.Group;
using IncomeCategory = RenveFen.Framework.Model.Entities.IncomeCategory;

namespace RenveFen.Tests.Logic
{
    public class CompanyCreateJobTests
    {
        // Company/CreateCompany (as the new-company wizard sends it): the company is stored with the wizard's name and
        // tax jurisdiction, linked to the chosen group, with its first tax year, its local and functional currencies
        // and one income category per system income category.
        [Fact]
        public async Task CreateCompanyStoresTheCompanyWithItsGroupTaxYearCurrenciesAndCategories()
        {
            var db = new FakeRenveFenDbContext();
            db.Group.Add(new Group { GroupID = 2, GroupName = "Mining" });
            db.IncomeCategory.Add(new IncomeCategory { IncomeCategoryID = 1, CategoryCode = "GM", CategoryDescription = "Gold mining", Sequence = 1 });
            // The data object carries Name and TaxJurisdictionID 7, which the stored entity must
            // hold as CompanyName and TaxJurisdictionID.
            var company = new RenveFen.Data.Company { Name = "Acme", IsForeign = true, InclusionPercentage = 100m, TaxJurisdictionID = 7 };
            var taxYear = new RenveFen.Data.TaxYear { Description = "2025", StartDate = new DateTime(2024, 3, 1), EndDate = new DateTime(2025, 2, 28), TaxRate = 27m };

            // The group ID goes in as the string "2" and must come back as group 2 on the link; 1
            // and 3 are the currencies that appear as sequences 1 and 2 below.
            await CompanyLogic.CreateCompany(db, company, "2", taxYear, 1, 3, false, 0, RouteJobTests.Editor("Companies"));

            var newCompany = Assert.Single(db.Company);
            Assert.Equal(("Acme", true, (int?)7), (newCompany.CompanyName, newCompany.IsForeign, newCompany.TaxJurisdictionID));
            var link = Assert.Single(db.CompanyGroup);
            Assert.Equal((newCompany.CompanyID, 2), (link.CompanyID, link.GroupID));
            var newTaxYear = Assert.Single(db.TaxYear);
            // The stored tax year must point at the newly assigned CompanyID, so this can only be
            // checked after the company row exists.
            Assert.Equal((newCompany.CompanyID, "2025", new DateTime(2025, 2, 28), 27m), (newTaxYear.CompanyID, newTaxYear.Description, newTaxYear.EndDate, newTaxYear.TaxRate));
            // Sequence 1 (currency 1) is the only row with ChangeLC set; sequence 2 (currency 3)
            // is not. ToList runs before the tuple projection so it is built in memory.
            Assert.Equal(new[] { (1, 1, true), (2, 3, false) }, db.CompanyCurrency.OrderBy(x => x.Sequence).ToList().Select(x => (x.Sequence, x.CurrencyID, x.ChangeLC)));
            // One system category "GM" must yield exactly one company category with the same code.
            Assert.Equal("GM", Assert.Single(db.CompanyIncomeCategory).CategoryCode);
        }
    }
}

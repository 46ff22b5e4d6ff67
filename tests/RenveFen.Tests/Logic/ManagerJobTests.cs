using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Logic;
using Xunit;
using Currency = RenveFen.Framework.Model.Entities.Currency;
using ERHeader = RenveFen.Framework.Model.Entities.ERHeader;
using ERItem = RenveFen.Framework.Model.Entities.ERItem;
using ReferenceCode = RenveFen.Framework.Model.Entities.ReferenceCode;
using ReferenceType = RenveFen.Framework.Model.Entities.ReferenceType;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;

namespace RenveFen.Tests.Logic
{
    public class ManagerJobTests
    {
        // Manager/SwapAverageCurrencies: the average rate of the chosen item turns direction (a second call turns
        // it back); its opening and closing directions, and other items, are left as they were.
        [Fact]
        public async Task SwapAverageCurrenciesTogglesTheAverageDirectionOfTheItemOnly()
        {
            var db = new FakeRenveFenDbContext();
            db.ERItem.Add(new ERItem { ERItemID = 6, ERHeaderID = 2, AverageRate = 1.5m });
            db.ERItem.Add(new ERItem { ERItemID = 7, ERHeaderID = 2, AverageRate = 1.5m });

            await ManagerLogic.SwapAverageCurrencies(db, 6, RouteJobTests.Editor("ER"));
            var item = db.ERItem.Find(6L);
            Assert.Equal((true, false, false, 1.5m), (item.SwapAverage, item.SwapOpening, item.SwapClosing, item.AverageRate));
            Assert.False(db.ERItem.Find(7L).SwapAverage);
            Assert.Empty(db.Lock);

            await ManagerLogic.SwapAverageCurrencies(db, 6, RouteJobTests.Editor("ER"));
            Assert.False(item.SwapAverage);
        }

        // Manager/SwapBaseCurrencies: the header's origin and destination change places and every entered rate of
        // its items turns direction, so each rate still converts the same way; a zero rate keeps its direction.
        [Fact]
        public async Task SwapBaseCurrenciesSwapsTheHeaderAndTurnsEveryEnteredRate()
        {
            var db = new FakeRenveFenDbContext();
            db.ERHeader.Add(new ERHeader { ERHeaderID = 2, OriginCurrencyID = 10, DestinationCurrencyID = 20 });
            db.ERItem.Add(new ERItem { ERItemID = 6, ERHeaderID = 2, OpeningRate = 1.2m, SwapOpening = true, AverageRate = 0m, ClosingRate = 1.4m });
            db.ERItem.Add(new ERItem { ERItemID = 7, ERHeaderID = 3, OpeningRate = 1.2m, AverageRate = 1.3m, ClosingRate = 1.4m });

            await ManagerLogic.SwapBaseCurrencies(db, 2, RouteJobTests.Editor("ER"));

            var header = db.ERHeader.Single();
            Assert.Equal((20, 10), (header.OriginCurrencyID, header.DestinationCurrencyID));
            var item = db.ERItem.Find(6L);
            Assert.Equal((false, false, true), (item.SwapOpening, item.SwapAverage, item.SwapClosing));
            Assert.Equal((1.2m, 1.4m), (item.OpeningRate, item.ClosingRate));
            var other = db.ERItem.Find(7L);
            Assert.Equal((false, false, false), (other.SwapOpening, other.SwapAverage, other.SwapClosing));
        }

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
    

        // Manager/AddCurrency: the new currency is stored with the code, name and reporting flag the screen sends, and
        // one exchange-rate header pairs it with each existing currency, with one item per tax year start and period end.
        [Fact]
        public async Task AddCurrencyStoresTheCurrencyAndAHeaderPerExistingCurrency()
        {
            var db = new FakeRenveFenDbContext();
            db.Currency.Add(new Currency { CurrencyID = 1, CurrencyCode = "ZAR", CurrencyName = "Rand" });
            db.TaxYear.Add(new TaxYear { TaxYearID = 5, StartDate = new DateTime(2023, 3, 1), EndDate = new DateTime(2024, 2, 29) });
            db.TaxPeriod.Add(new TaxPeriod { TaxPeriodID = 7, TaxYearID = 5, StartDate = new DateTime(2023, 9, 1), EndDate = new DateTime(2024, 2, 29) });
            db.TaxPeriod.Add(new TaxPeriod { TaxPeriodID = 6, TaxYearID = 5, StartDate = new DateTime(2023, 3, 1), EndDate = new DateTime(2023, 8, 31) });

            var added = new RenveFen.Data.Currency { Code = "USD", Name = "US Dollar", IsReportingCurrency = true };
            await ManagerLogic.AddCurrency(db, added, RouteJobTests.Editor("Currencies"));

            var currency = db.Currency.Single(c => c.CurrencyCode == "USD");
            Assert.Equal(("US Dollar", true), (currency.CurrencyName, currency.IsReportingCurrency));
            var header = db.ERHeader.Single();
            Assert.Equal((currency.CurrencyID, 1), (header.OriginCurrencyID, header.DestinationCurrencyID));
            Assert.Equal(new[] { (new DateTime(2023, 3, 1), new DateTime(2023, 8, 31)), (new DateTime(2023, 3, 1), new DateTime(2024, 2, 29)) },
                db.ERItem.Select(i => new { i.StartDate, i.EndDate }).ToList().Select(i => (i.StartDate, i.EndDate)).ToArray());
        }
    
    }
}

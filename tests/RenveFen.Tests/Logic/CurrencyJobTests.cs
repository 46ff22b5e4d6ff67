using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Logic;
using Xunit;
using Currency = RenveFen.Framework.Model.Entities.Currency;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Tests.Logic
{
    public class CurrencyJobTests
    {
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

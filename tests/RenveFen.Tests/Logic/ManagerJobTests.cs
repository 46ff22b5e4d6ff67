using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Logic;
using Xunit;
using ERHeader = RenveFen.Framework.Model.Entities.ERHeader;
using ERItem = RenveFen.Framework.Model.Entities.ERItem;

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
    }
}

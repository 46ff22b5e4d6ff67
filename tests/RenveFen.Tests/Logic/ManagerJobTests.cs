using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Logic;
using Xunit;
using ERItem = RenveFen.Framework.Model.Entities.ERItem;

namespace RenveFen.Tests.Logic
{
    public class ManagerJobTests
    {
        private static LockInfo Editor() =>
            new LockInfo { CalculationType = "ER", ItemID = 3, UserID = 4, InstanceID = Guid.NewGuid(), Screen = "Edit", OnceOff = true };

        // Manager/SwapAverageCurrencies: the average rate of the chosen item turns direction (a second call turns
        // it back); its opening and closing directions, and other items, are left as they were.
        [Fact]
        public async Task SwapAverageCurrenciesTogglesTheAverageDirectionOfTheItemOnly()
        {
            var db = new FakeRenveFenDbContext();
            db.ERItem.Add(new ERItem { ERItemID = 6, ERHeaderID = 2, AverageRate = 1.5m });
            db.ERItem.Add(new ERItem { ERItemID = 7, ERHeaderID = 2, AverageRate = 1.5m });

            await ManagerLogic.SwapAverageCurrencies(db, 6, Editor());
            var item = db.ERItem.Find(6L);
            Assert.Equal((true, false, false, 1.5m), (item.SwapAverage, item.SwapOpening, item.SwapClosing, item.AverageRate));
            Assert.False(db.ERItem.Find(7L).SwapAverage);
            Assert.Empty(db.Lock);

            await ManagerLogic.SwapAverageCurrencies(db, 6, Editor());
            Assert.False(item.SwapAverage);
        }
    }
}

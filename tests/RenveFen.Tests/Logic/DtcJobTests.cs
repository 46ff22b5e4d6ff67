using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using Xunit;

namespace RenveFen.Tests.Logic
{
    public class DtcJobTests
    {
        // DTC/MapItems: each chosen CTC item becomes one DTCMapping of the DTC item, under the DTC item's own
        // calculation header, and the once-off lock is released.
        [Fact]
        public async Task DtcMapItemsAddsOneMappingPerChosenCtcItem()
        {
            var db = new FakeRenveFenDbContext();
            db.DTCItem.Add(new DTCItem { DTCItemID = 6, CalcHeaderID = 30 });

            await DTCLogic.MapItems(db, 6, new List<MapInfo> { new MapInfo { ID = 11 }, new MapInfo { ID = 12 } }, RouteJobTests.Editor("DTC"));

            var maps = db.DTCMapping.OrderBy(x => x.CTCItemID).ToList();
            Assert.Equal(new[] { (30, 6L, 11L), (30, 6L, 12L) }, maps.Select(x => (x.CalcHeaderID, x.DTCItemID, x.CTCItemID)));
            Assert.Empty(db.Lock);
        }
    }
}

using System.Collections.Generic;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using Xunit;

namespace RenveFen.Tests.Logic
{
    public class PasteJobTests
    {
        // CTC/UpdateListOfCellValues: a pasted DTC tax-category cell is routed by its control type to the DTC item
        // update (closing CA/TB land on the item the cell names), nothing is reported back, and the once-off lock
        // is released.
        [Fact]
        public async Task PastedDtcTaxCategoryCellIsRoutedToTheDtcItem()
        {
            var db = new FakeRenveFenDbContext();
            db.DTCItem.Add(new DTCItem { DTCItemID = 6 });
            db.DTCItem.Add(new DTCItem { DTCItemID = 7 });

            var cell = new XmlDataGridMultiplePaste { CellType = CellType.TaxCategory, ControlType = "DTC", CalculationItemID = 6, CCA = 150m, CTB = 100m };
            var messages = await CTCLogic.UpdateListOfCellValues(db, new List<XmlDataGridMultiplePaste> { cell }, RouteJobTests.Editor("DTC"));

            Assert.Empty(messages);
            Assert.Equal((150m, 100m), (db.DTCItem.Find(6L).ClosingCA, db.DTCItem.Find(6L).ClosingTB));
            Assert.Equal(0m, db.DTCItem.Find(7L).ClosingCA);
            Assert.Empty(db.Lock);
        }
    }
}

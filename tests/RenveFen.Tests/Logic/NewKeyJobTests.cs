using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Logic;
using Xunit;

namespace RenveFen.Tests.Logic
{
    // A new row's store-generated key is 0 until the save, so a row made in the same call points at it through the navigation.
    public class NewKeyJobTests
    {
        // DDT/AddItem: the new DDT item of the view points at the new calculation item itself, not at the key 0 it had before the save.
        [Fact]
        public async Task DdtAddItemLinksTheDdtItemToTheNewCalculationItem()
        {
            var db = new FakeRenveFenDbContext();

            await DDTLogic.AddItem(db, 1, 9, "Item", RouteJobTests.Editor("DDT"));

            var calculationItem = Assert.Single(db.CalculationItem);
            var ddtItem = Assert.Single(db.DDTItem);
            Assert.Equal(("Item", 9), (calculationItem.DisplayText, ddtItem.DDTViewID));
            Assert.Same(calculationItem, ddtItem.CalculationItem);
        }
    }
}

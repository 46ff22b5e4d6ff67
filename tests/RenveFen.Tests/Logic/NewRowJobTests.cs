using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Logic;
using Xunit;

namespace RenveFen.Tests.Logic
{
    // Rows made with DbSet.Create() must be handed to their set, or the save that follows stores nothing; and a new
    // row's store-generated key is 0 until the save, so a row made in the same call points at it through the navigation.
    public class NewRowJobTests
    {
        // Manager/LinkUsersToUserGroup: one UserUserGroup row per user, holding that user's ID and the group's ID.
        [Fact]
        public async Task LinkUsersToUserGroupStoresOneLinkPerUser()
        {
            var db = new FakeRenveFenDbContext();

            await ManagerLogic.LinkUsersToUserGroup(db, 9, new List<User> { new User { ID = 21 }, new User { ID = 22 } }, RouteJobTests.Editor("Manager"));

            Assert.Equal(new[] { (21, 9), (22, 9) }, db.UserUserGroup.Select(x => ValueTuple.Create(x.UserID, x.UserGroupID)).OrderBy(x => x.Item1).ToArray());
            Assert.Empty(db.Lock);
        }

        // Manager/SetOverviewDisplayMode: a user without a stored setting gets one new setting row for that user.
        [Fact]
        public async Task SetOverviewDisplayModeStoresANewSettingForTheUser()
        {
            var db = new FakeRenveFenDbContext();

            await ManagerLogic.SetOverviewDisplayMode(db, 21, "Tree", RouteJobTests.Editor("Manager"));

            var setting = Assert.Single(db.UserSetting);
            Assert.Equal((21, "Tree"), (setting.UserID, setting.CalculationDisplayMode));
        }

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

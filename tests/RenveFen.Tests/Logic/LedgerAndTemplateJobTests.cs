/*
 * Checks that TemplateLogic.AddTemplateItem appends a new item to the end of its group, using a
 * fake context seeded with items of two groups.
 */
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Logic;
using Xunit;
using TemplateItem = RenveFen.Framework.Model.Entities.TemplateItem;

namespace RenveFen.Tests.Logic
{
    public class LedgerAndTemplateJobTests
    {
        // Job 28 (calculation templates, Template/AddTemplateItem): the new item is stored active in the posted group, last in sequence, stamped with the user.
        [Fact]
        public async Task NewTemplateItemIsStoredLastInItsGroup()
        {
            var db = new FakeRenveFenDbContext();
            db.TemplateItem.Add(new TemplateItem { TemplateItemID = 1, TemplateGroupID = 12, DisplayText = "Salaries", Sequence = 3, Active = true });
            // The second group shows the new item goes only into the posted group 12.
            db.TemplateItem.Add(new TemplateItem { TemplateItemID = 2, TemplateGroupID = 13, DisplayText = "Interest", Sequence = 1, Active = true });

            await TemplateLogic.AddTemplateItem(db, 12, "Rent", RouteJobTests.Editor("Template"));

            var group = db.TemplateItem.Where(x => x.TemplateGroupID == 12).OrderBy(x => x.Sequence).ToList();
            Assert.Equal(new[] { "Salaries", "Rent" }, group.Select(x => x.DisplayText));
            // After ordering by Sequence, group[1] is the new item; both user IDs are expected to
            // be 4, the ID the test expects from RouteJobTests.Editor.
            Assert.Equal((true, 4, 4), (group[1].Active, group[1].CreatedByUserID, group[1].ModifiedByUserID));
        }
    }
}

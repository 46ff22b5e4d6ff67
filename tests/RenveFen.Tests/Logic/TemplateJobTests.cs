/*
 * A single xUnit test calls TemplateLogic.AddTemplateBranch on an empty fake context with template
 * 12, a fresh parent Guid and classifier 7. It then checks the one ClassifierTree node that gets
 * stored.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Logic;
using Xunit;

namespace RenveFen.Tests.Logic
{
    public class TemplateJobTests
    {
        // Template/AddTemplateBranch: a new classifier tree node is stored under the given template, parent and
        // classifier.
        [Fact]
        public async Task AddTemplateBranchStoresTheNodeUnderItsParent()
        {
            var db = new FakeRenveFenDbContext();
            // A fresh Guid can only match if the route copies the argument onto the node.
            var parentID = Guid.NewGuid();

            await TemplateLogic.AddTemplateBranch(db, 12, parentID, 7, RouteJobTests.Editor("Template"));

            var node = db.ClassifierTree.Single();
            Assert.Equal((12, (Guid?)parentID, 7), (node.ClassifierTemplateID, node.ParentClassifierTreeID, node.ClassifierID));
            // The node's own key must not be Guid.Empty, so the route gives it a new identifier.
            Assert.NotEqual(Guid.Empty, node.ClassifierTreeID);
        }
    }
}

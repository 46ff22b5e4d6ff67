using System;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using RenveFen.Utilities.Exceptions;
using RenveFen.Utilities.Xml;
using Xunit;
using Company = RenveFen.Framework.Model.Entities.Company;
using Group = RenveFen.Framework.Model.Entities.Group;
using ReferenceCode = RenveFen.Framework.Model.Entities.ReferenceCode;
using ReferenceType = RenveFen.Framework.Model.Entities.ReferenceType;

namespace RenveFen.Tests.Logic
{
    public class GroupJobTests
    {
        // Group/UpdateGroup: the settings the client edits are stored and the once-off lock is released; marking the
        // group a tax payer while a company that is not a division is linked to it is refused and changes nothing.
        [Fact]
        public async Task UpdateGroupStoresTheSettingsAndRefusesATaxPayerGroupWithANonDivision()
        {
            var db = new FakeRenveFenDbContext();
            var group = new Group { GroupID = 2, GroupName = "Old" };
            var company = new Company { CompanyID = 5, CompanyName = "Acme", IsDivision = false };
            db.Group.Add(group);
            db.Company.Add(company);
            db.CompanyGroup.Add(new CompanyGroup { CompanyGroupID = 1, CompanyID = 5, GroupID = 2, Company = company, Group = group });

            await GroupLogic.UpdateGroup(db, new RenveFen.Data.Group { ID = 2, Name = "New", ForeignCompanyTax = true, StartingRate = 28m, SortMode = GroupSortMode.CompanyOrder }, RouteJobTests.Editor("Group"));
            Assert.Equal(("New", true, 28m, (byte)GroupSortMode.CompanyOrder), (group.GroupName, group.ShowForeignTax, group.StartingRate, group.SortMode));
            Assert.Empty(db.Lock);

            var ex = await Assert.ThrowsAsync<ValidationException>(() =>
                GroupLogic.UpdateGroup(db, new RenveFen.Data.Group { ID = 2, Name = "New", IsTaxPayer = true }, RouteJobTests.Editor("Group")));
            Assert.Contains("Acme", ex.Message);
            Assert.False(group.IsTaxPayer);
            Assert.Empty(db.Lock);
        }

        // Group/UpdateGroup: saving a group already marked as a tax payer still refuses a linked company that is not
        // a division.
        [Fact]
        public async Task UpdateGroupRefusesANonDivisionInAGroupAlreadyMarkedTaxPayer()
        {
            var db = new FakeRenveFenDbContext();
            var group = new Group { GroupID = 2, GroupName = "Old", IsTaxPayer = true };
            var company = new Company { CompanyID = 5, CompanyName = "Acme", IsDivision = false };
            db.Group.Add(group);
            db.Company.Add(company);
            db.CompanyGroup.Add(new CompanyGroup { CompanyGroupID = 1, CompanyID = 5, GroupID = 2, Company = company, Group = group });

            var ex = await Assert.ThrowsAsync<ValidationException>(() =>
                GroupLogic.UpdateGroup(db, new RenveFen.Data.Group { ID = 2, Name = "New", IsTaxPayer = true }, RouteJobTests.Editor("Group")));
            Assert.Contains("Acme", ex.Message);
            Assert.Equal("Old", group.GroupName);
        }

        // Group/GetRelatedGroupListObject: every company-group link comes back under "gl" in the form the tax year
        // managers parse (CompanyGroups, "cmpGrps"), with ID holding the group's ID as they match it.
        [Fact]
        public async Task RelatedGroupListHoldsTheCompanyGroupLinks()
        {
            var db = new FakeRenveFenDbContext();
            db.CompanyGroup.Add(new CompanyGroup { CompanyGroupID = 1, CompanyID = 5, GroupID = 2 });
            db.CompanyGroup.Add(new CompanyGroup { CompanyGroupID = 3, CompanyID = 6, GroupID = 2 });

            var xml = await GroupLogic.GetRelatedGroupListObject(db);
            var links = new XPathDocument(new StringReader(xml)).CreateNavigator().ParseAndCreateListFromXML<CompanyGroups>("gl");

            Assert.Equal(new[] { (2, 5, 2), (2, 6, 2) }, links.Select(l => (l.ID, l.CompanyID, l.GroupID)));
        }

        // Group/GetGroupXML: the group manager grid holds one row per group in name order, each carrying its group for
        // the property grid.
        [Fact]
        public async Task GroupManagerGridListsTheGroupsByName()
        {
            var db = new FakeRenveFenDbContext();
            db.ReferenceType.Add(new ReferenceType { ReferenceTypeID = 4, Code = "System Defaults" });
            foreach (var code in new[] { "Decimal Places", "Decimal Places for Percentages", "Decimal Places for Exchange Rates", "Decimal Places for Percentages in Tax Rate Recon" })
                db.ReferenceCode.Add(new ReferenceCode { ReferenceTypeID = 4, Code = code, Value = "2" });
            db.Group.Add(new Group { GroupID = 1, GroupName = "Beta" });
            db.Group.Add(new Group { GroupID = 2, GroupName = "Alpha" });

            var nav = new XPathDocument(new StringReader(await GroupLogic.GetGroupXML(db))).CreateNavigator();
            var groups = nav.ParseAndCreateListFromXML<RenveFen.Data.Group>("u/g/rl/r/d");

            Assert.Equal(new[] { (2, "Alpha"), (1, "Beta") }, groups.Select(g => (g.ID, g.Name)));
        }
    }
}

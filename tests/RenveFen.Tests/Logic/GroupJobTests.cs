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
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using Company = RenveFen.Framework.Model.Entities.Company;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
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

        // Group DISBS report (GroupLogic's CompanyGroupDISBSData Split): the functional-currency income split weighs an
        // income category by its CTC_F row plus its CTC_H row, so CTC_H income that lifts the category above zero gives
        // it its share of the CTC_N total.
        [Fact]
        public async Task DisbsIncomeSplitWeighsACategoryByItsCtcFAndCtcHRows()
        {
            var db = new FakeRenveFenDbContext();
            var header = new CalcHeader { Id = 3, TaxPeriodId = 12, CalculationTypeId = (int)CalculationTypes.CTC };
            db.CalcHeader.Add(header);
            db.CompanyIncomeCategory.Add(new CompanyIncomeCategory { CompanyIncomeCategoryID = 7 });
            var groups = new[] { "CTC_F", "CTC_H", "CTC_N" }.Select((code, i) => new CalculationGroup { CalculationGroupID = i + 1, GroupCode = code, Sequence = i }).ToList();
            groups.ForEach(g => db.CalculationGroup.Add(g));
            long id = 1;
            void Row(CalculationGroup g, int? category, decimal value) => db.CTCItem.Add(new CTCItem { CTCItemID = id++, CalcHeaderID = 3, CalcHeader = header, CalculationGroupID = g.CalculationGroupID, CalculationGroup = g, CompanyIncomeCategoryID = category, FCCalculationValue = value });
            Row(groups[0], null, -10m); Row(groups[0], 7, -10m);
            Row(groups[1], null, 50m); Row(groups[1], 7, 50m);
            Row(groups[2], null, 200m);
            db.DISBSSplitMappingItem.Add(new DISBSSplitMappingItem { DISBSSplitMappingItemID = 9, DISBSViewID = 4, Sequence = -1 });
            db.DISBSSplitMappingItem.Add(new DISBSSplitMappingItem { DISBSSplitMappingItemID = 5, DISBSViewID = 4, Sequence = 1 });
            db.DISBSSplitMapping.Add(new DISBSSplitMapping { DISBSSplitMappingID = 1, DISBSViewID = 4, DISBSSplitMappingItemID = 5, CompanyIncomeCategoryID = 7 });

            var split = await CalculationLogic.GetFunctionalCurrencyDisbsIncomeSplit(db, 12, 4);

            Assert.Equal(new[] { (5, 200m) }, split.Select(x => (x.Key, x.Value)));
        }
    }
}

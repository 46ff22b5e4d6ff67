/*
 * Checks which groups a user may reach. Fake companies are set up in memory with group links and
 * access rows, and a static setting fixes the current tax period before the query runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using Xunit;

namespace RenveFen.Tests.Model
{
    public class AccessibleGroupsTests
    {
        // The groups a user may work on (tax calculation wizard, global decimal/group lookups): those of the companies
        // the user has an access row for that covers the current tax period; each group once.
        [Fact]
        public async Task GroupsComeFromAccessRowsCoveringTheCurrentPeriod()
        {
            var db = new FakeRenveFenDbContext();
            // Each company belongs to one group and holds the given access rows; adding it to the
            // fake context is what makes it visible to the query.
            Company CompanyIn(Group group, params UserCompanyAccess[] access)
            {
                var company = new Company { CompanyGroup = new List<CompanyGroup> { new CompanyGroup { Group = group } }, UserCompanyAccess = access.ToList() };
                db.Company.Add(company);
                return company;
            }
            var open = new Group { GroupID = 1, GroupName = "open since 1" };
            var later = new Group { GroupID = 2, GroupName = "opens at 9" };
            var ended = new Group { GroupID = 3, GroupName = "ended at 5" };
            var other = new Group { GroupID = 4, GroupName = "other user" };
            CompanyIn(open, new UserCompanyAccess { UserId = 7, BeginTaxPeriodId = 1 });
            CompanyIn(open, new UserCompanyAccess { UserId = 7, BeginTaxPeriodId = 2 });
            CompanyIn(later, new UserCompanyAccess { UserId = 7, BeginTaxPeriodId = 9 });
            CompanyIn(ended, new UserCompanyAccess { UserId = 7, BeginTaxPeriodId = 1, EndTaxPeriodId = 5 });
            CompanyIn(other, new UserCompanyAccess { UserId = 8, BeginTaxPeriodId = 1 });
            // With the period fixed at 3, both open rows cover it and yield one group. Period 9
            // starts after it, 1 to 5 contains it, and user 8's row is not user 7's.
            FetchHelper.Constants.TaxPeriod.CurrentTaxPeriodId = 3;

            var groups = await db.SelectGroupsAccessibleByUser(7);

            Assert.Equal(new[] { "ended at 5", "open since 1" }, groups.Select(g => g.GroupName).OrderBy(n => n));
        }
    }
}

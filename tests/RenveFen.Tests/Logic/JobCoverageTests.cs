using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using RenveFen.Utilities.Exceptions;
using Xunit;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using Group = RenveFen.Framework.Model.Entities.Group;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using TaskHeader = RenveFen.Framework.Model.Entities.TaskHeader;
using TaskMessage = RenveFen.Framework.Model.Entities.TaskMessage;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Tests.Logic
{
    public class JobCoverageTests
    {
        // Job 13 (overview messages button, Message/GetUnreadMessageCount): only unread messages to the user in
        // open tasks the user sends or receives are counted.
        [Fact]
        public async Task UnreadCountHoldsOnlyUnreadMessagesOfTheUsersOpenTasks()
        {
            var db = new FakeRenveFenDbContext();
            var open = new TaskHeader { TaskHeaderID = Guid.NewGuid(), SenderID = 2, RecipientID = 5 };
            var done = new TaskHeader { TaskHeaderID = Guid.NewGuid(), SenderID = 2, RecipientID = 5, IsDone = true };
            var others = new TaskHeader { TaskHeaderID = Guid.NewGuid(), SenderID = 2, RecipientID = 6 };
            TaskMessage Message(TaskHeader header, int recipient, bool read) =>
                new TaskMessage { TaskMessageID = Guid.NewGuid(), TaskHeader = header, TaskHeaderID = header.TaskHeaderID, RecipientID = recipient, IsRead = read };
            db.TaskMessage.Add(Message(open, 5, false));
            db.TaskMessage.Add(Message(open, 5, true));
            db.TaskMessage.Add(Message(open, 2, false));
            db.TaskMessage.Add(Message(done, 5, false));
            db.TaskMessage.Add(Message(others, 5, false));

            Assert.Equal(1, await MessageLogic.GetUnreadMessageCount(db, 5));
        }

        // Job 15 (edit period dates, Company/UpdateTaxPeriod): the period takes the new description and end date
        // under the screen lock, which a once-off call releases.
        [Fact]
        public async Task TaxPeriodTakesTheNewDescriptionAndEndDate()
        {
            var db = new FakeRenveFenDbContext();
            db.TaxPeriod.Add(new TaxPeriod { TaxPeriodID = 8, Description = "FY24", EndDate = new DateTime(2024, 12, 31) });
            db.TaxPeriod.Add(new TaxPeriod { TaxPeriodID = 9, Description = "FY25", EndDate = new DateTime(2025, 12, 31) });

            await CompanyLogic.UpdateTaxPeriod(db, 8, "FY24 long", new DateTime(2025, 2, 28), RouteJobTests.Editor("TaxPeriod"));

            Assert.Equal(("FY24 long", new DateTime(2025, 2, 28)), (db.TaxPeriod.Find(8).Description, db.TaxPeriod.Find(8).EndDate));
            Assert.Equal("FY25", db.TaxPeriod.Find(9).Description);
            Assert.Empty(db.Lock);
        }

        // Job 26 (reference types, Manager/AddReferenceType): the new type is stored with its code and
        // description, stamped with the user.
        [Fact]
        public async Task ReferenceTypeIsAddedWithItsCodeAndUser()
        {
            var db = new FakeRenveFenDbContext();

            await ManagerLogic.AddReferenceType(db, new RenveFen.Data.ReferenceType { Code = "System Defaults", Description = "Defaults" }, RouteJobTests.Editor("ReferenceType"));

            var stored = db.ReferenceType.Single();
            Assert.Equal(("System Defaults", "Defaults"), (stored.Code, stored.Description));
            Assert.Equal((4, 4), (stored.CreatedByUserID, stored.ModifiedByUserID));
        }

        // Job 31 (user groups, Manager/AddUserGroup): the group is stored under its name, stamped with the user.
        [Fact]
        public async Task UserGroupIsAddedUnderItsName()
        {
            var db = new FakeRenveFenDbContext();

            await ManagerLogic.AddUserGroup(db, new RenveFen.Data.UserGroup { Name = "Tax team" }, RouteJobTests.Editor("UserGroup"));

            var stored = db.UserGroup.Single();
            Assert.Equal(("Tax team", 4, 4), (stored.UserGroupName, stored.CreatedByUserID, stored.ModifiedByUserID));
            Assert.Equal(1, db.SaveChangesCount);
        }

        // Job 36 (tasks, Message/ArchiveTask): the task is archived for the calling user, and the once-off
        // screen lock is released.
        [Fact]
        public async Task TaskIsArchivedForTheCallingUser()
        {
            var db = new FakeRenveFenDbContext();
            var task = Guid.NewGuid();
            await MessageLogic.ArchiveTask(db, task, RouteJobTests.Editor("Task"));

            var archive = db.TaskArchive.Single();
            Assert.Equal((task, 4, 4), (archive.TaskHeaderID, archive.UserID, archive.CreatedByUserID));
            Assert.Empty(db.Lock);
        }

        // Job 18 (company currency history, Company/ToggleCompanyCurrencyHI): an effective date before the last
        // currency event is refused with its reason, and the once-off lock is still released.
        [Fact]
        public async Task CurrencyToggleBeforeTheLastCurrencyEventIsRefused()
        {
            var db = new FakeRenveFenDbContext();
            db.CompanyCurrency.Add(new CompanyCurrency { CompanyCurrencyID = 1, CompanyID = 7, Sequence = 1, ChangeLC = true, StartDate = new DateTime(2024, 3, 1) });

            var refused = await Assert.ThrowsAsync<ValidationException>(() => CompanyLogic.ToggleCompanyCurrencyHI(db, 7, true, new DateTime(2024, 2, 29), RouteJobTests.Editor("Company")));

            Assert.Equal("The effective date cannot be before the last currency event for this currency.", refused.Message);
            Assert.Equal(1, db.CompanyCurrency.Single().Sequence);
            Assert.Empty(db.Lock);
        }

        // Job 18 (company currency history): only a dated hyperinflation change makes the functional currency
        // hyperinflationary; a plain local-currency change does not.
        [Fact]
        public async Task OnlyAHyperinflationChangeMakesTheCurrencyHyperinflationary()
        {
            var db = new FakeRenveFenDbContext();
            db.CompanyCurrency.Add(new CompanyCurrency { CompanyCurrencyID = 1, CompanyID = 7, Sequence = 3, ChangeLC = true, StartDate = new DateTime(2023, 1, 1) });
            db.CompanyCurrency.Add(new CompanyCurrency { CompanyCurrencyID = 2, CompanyID = 8, Sequence = 3, ChangeFC = true, ChangeHI = true, StartDate = new DateTime(2023, 1, 1) });

            Assert.False(await CompanyLogic.IsFunctionalCurrencyHyperInflationary(db, 7, new DateTime(2024, 1, 1)));
            Assert.True(await CompanyLogic.IsFunctionalCurrencyHyperInflationary(db, 8, new DateTime(2024, 1, 1)));
        }

        // Job 37 (roll back an approved tax return, Global/GetAllTaxReturnCalcByCompanyID): the company's
        // completed tax-return years are offered, no other state and no other company.
        [Fact]
        public async Task RollbackOffersOnlyTheCompanysCompletedTaxReturnYears()
        {
            var db = new FakeRenveFenDbContext();
            var complete = new CalculationState { CalculationStateID = 1, StateName = "Complete" };
            var inReview = new CalculationState { CalculationStateID = 2, StateName = "Review Requested" };
            db.TRYear.Add(new TRYear { TRYearID = 1, CompanyID = 7, Description = "TR 2023", CalculationState = complete });
            db.TRYear.Add(new TRYear { TRYearID = 2, CompanyID = 7, Description = "TR 2024", CalculationState = inReview });
            db.TRYear.Add(new TRYear { TRYearID = 3, CompanyID = 8, Description = "TR 2023", CalculationState = complete });

            var years = await RenveFen.Logic.Calculations.Global.GlobalLogic.GetAllTaxReturnCalcByCompanyID(db, 7);

            var year = Assert.Single(years);
            Assert.Equal((1, "TR 2023"), (year.ID, year.Description));
        }

        // Job 45 (DDT, DDT/UpdateCalculationItem): renaming an item another view shares gives this view its own
        // copy under the new name, the other view keeps the original; a name already in the group is refused.
        [Fact]
        public async Task DdtRenameOfASharedItemCopiesItForThisViewOnly()
        {
            var db = new FakeRenveFenDbContext();
            var shared = new CalculationItem { CalculationItemID = 7, CalculationGroupID = 2, DisplayText = "Leases", ForTemplate = true };
            db.CalculationItem.Add(shared);
            var header = new DDTHeader { DDTHeaderID = 1, TaxPeriodID = 8 };
            db.DDTView.Add(new DDTView { DDTViewID = 1, DDTHeaderID = 1, DDTHeader = header });
            db.DDTView.Add(new DDTView { DDTViewID = 2, DDTHeaderID = 1, DDTHeader = header });
            DDTItem Item(long id, int view) => new DDTItem { DDTItemID = id, DDTViewID = view, CalculationGroupID = 2, CalculationItemID = 7, CalculationItem = shared };
            var mine = Item(1, 1);
            var theirs = Item(2, 2);
            db.DDTItem.Add(mine);
            db.DDTItem.Add(theirs);

            await DDTLogic.UpdateCalculationItem(db, 1, 7, 2, "Right-of-use leases", RouteJobTests.Editor("DDT"));

            Assert.Equal(("Right-of-use leases", true), (mine.CalculationItem.DisplayText, mine.CalculationItem.ForTemplate));
            Assert.Equal(("Leases", false), (shared.DisplayText, shared.ForTemplate));
            Assert.Same(shared, theirs.CalculationItem);
            Assert.Equal(2, db.CalculationItem.Count());
            await Assert.ThrowsAsync<ValidationException>(() => DDTLogic.UpdateCalculationItem(db, 2, 7, 2, "Leases", RouteJobTests.Editor("DDT")));
        }

        // Job 45 (DDT, DDT/DeleteDDTView): an item that only the deleted view's DDT items use goes with the view,
        // also when two of its DDT items lie in that view.
        [Fact]
        public async Task DdtDeleteViewRemovesItemUsedTwiceOnlyByThatView()
        {
            var db = new FakeRenveFenDbContext();
            var item = new CalculationItem { CalculationItemID = 7, CalculationGroupID = 2, DisplayText = "Leases" };
            db.CalculationItem.Add(item);
            var header = new DDTHeader { DDTHeaderID = 1, TaxPeriodID = 8 };
            var view = new DDTView { DDTViewID = 1, DDTHeaderID = 1, DDTHeader = header };
            db.DDTView.Add(view);
            db.DDTView.Add(new DDTView { DDTViewID = 2, DDTHeaderID = 1, DDTHeader = header });
            foreach (var (id, group) in new[] { (1L, 2), (2L, 3) })
            {
                var ddtItem = new DDTItem { DDTItemID = id, DDTViewID = 1, DDTView = view, CalculationGroupID = group, CalculationItemID = 7, CalculationItem = item };
                view.DDTItem.Add(ddtItem);
                item.DDTItem.Add(ddtItem);
                db.DDTItem.Add(ddtItem);
            }

            await DDTLogic.DeleteDDTView(db, 1, RouteJobTests.Editor("DDT"));

            Assert.Empty(db.CalculationItem);
            Assert.Empty(db.DDTItem);
        }

        // Job 53 (group reports, Group/ChangeReportingCurrency): the group reports in the chosen currency from
        // then on; other groups keep theirs.
        [Fact]
        public async Task GroupReportsInTheChosenCurrency()
        {
            var db = new FakeRenveFenDbContext();
            db.Group.Add(new Group { GroupID = 3, ReportingCurrencyID = 1 });
            db.Group.Add(new Group { GroupID = 4, ReportingCurrencyID = 1 });

            await GroupLogic.ChangeReportingCurrency(db, 3, 9, RouteJobTests.Editor("Group"));

            Assert.Equal(new[] { 9, 1 }, db.Group.OrderBy(x => x.GroupID).Select(x => x.ReportingCurrencyID));
            Assert.Empty(db.Lock);
        }
    }
}

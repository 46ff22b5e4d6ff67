using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using Xunit;
using TaskHeader = RenveFen.Framework.Model.Entities.TaskHeader;
using TaskMessage = RenveFen.Framework.Model.Entities.TaskMessage;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Tests.Logic
{
    public class JobCoverageTests
    {
        private static LockInfo Editor(string calculationType, int userID = 4) =>
            new LockInfo { CalculationType = calculationType, ItemID = 3, UserID = userID, InstanceID = Guid.NewGuid(), Screen = "Edit", OnceOff = true };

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

            await CompanyLogic.UpdateTaxPeriod(db, 8, "FY24 long", new DateTime(2025, 2, 28), Editor("TaxPeriod"));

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

            await ManagerLogic.AddReferenceType(db, new RenveFen.Data.ReferenceType { Code = "System Defaults", Description = "Defaults" }, Editor("ReferenceType"));

            var stored = db.ReferenceType.Single();
            Assert.Equal(("System Defaults", "Defaults"), (stored.Code, stored.Description));
            Assert.Equal((4, 4), (stored.CreatedByUserID, stored.ModifiedByUserID));
        }

        // Job 31 (user groups, Manager/AddUserGroup): the group is stored under its name, stamped with the user.
        [Fact]
        public async Task UserGroupIsAddedUnderItsName()
        {
            var db = new FakeRenveFenDbContext();

            await ManagerLogic.AddUserGroup(db, new RenveFen.Data.UserGroup { Name = "Tax team" }, Editor("UserGroup"));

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
            await MessageLogic.ArchiveTask(db, task, Editor("Task"));

            var archive = db.TaskArchive.Single();
            Assert.Equal((task, 4, 4), (archive.TaskHeaderID, archive.UserID, archive.CreatedByUserID));
            Assert.Empty(db.Lock);
        }
    }
}

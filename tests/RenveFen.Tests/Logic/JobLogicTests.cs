using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using RenveFen.Logic.DataIntegration;
using RenveFen.Utilities.Exceptions;
using Xunit;
using DataGroup = RenveFen.Data.Group;

namespace RenveFen.Tests.Logic
{
    public class JobLogicTests
    {
        // Job 1 (sign in): one live login per user; another instance is refused until the old
        // session has been idle 15 minutes (or comes from the same machine) and is taken over.
        [Fact]
        public void LoginIsRefusedElsewhereUntilTheOldSessionIsTakenOver()
        {
            var db = new FakeRenveFenDbContext();
            Guid first = Guid.NewGuid(), second = Guid.NewGuid();
            db.Lock.Add(new Lock { CreatedByUserID = 5, CalculationType = "CTC", ScreenReferences = "Edit" });

            Assert.True(LoginLogic.LoginUser(db, 5, first, "s1", "pc1"));
            Assert.True(LoginLogic.LoginUser(db, 5, first, "s1", "pc1"));
            Assert.False(LoginLogic.LoginUser(db, 5, second, "s2", "pc2"));
            Assert.False(LoginLogic.OverrideLock(db, 5, second, "s2", "pc2"));

            db.LoginRef.Single().LastActiveTime = DateTime.Now.AddMinutes(-16);
            Assert.True(LoginLogic.OverrideLock(db, 5, second, "s2", "pc2"));
            Assert.Equal(second, db.LoginRef.Single().InstanceID);
            Assert.Empty(db.Lock);
        }

        // Job 2 (sign out): Access/LogoutUser drops the user's locks and the instance's login.
        [Fact]
        public async Task LogoutRemovesTheUsersLocksAndTheInstanceLogin()
        {
            var db = new FakeRenveFenDbContext();
            var instance = Guid.NewGuid();
            db.Lock.Add(new Lock { CreatedByUserID = 5, CalculationType = "CTC", ScreenReferences = "Edit" });
            db.Lock.Add(new Lock { CreatedByUserID = 6, CalculationType = "DTC", ScreenReferences = "Edit" });
            db.LoginRef.Add(new LoginRef { UserID = 5, InstanceID = instance });
            db.LoginRef.Add(new LoginRef { UserID = 5, InstanceID = Guid.NewGuid() });

            await LoginLogic.LogoutUser(db, instance, 5);

            Assert.Equal(6, db.Lock.Single().CreatedByUserID);
            Assert.NotEqual(instance, db.LoginRef.Single().InstanceID);
        }

        // Job 19 (company groups): Group/AddGroup stores the group for the user; only one CbC group may exist.
        [Fact]
        public async Task AddGroupStoresTheGroupAndAllowsOneCbcGroup()
        {
            var db = new FakeRenveFenDbContext();
            var lockInfo = new RenveFen.Data.LockInfo { UserID = 3 };

            await GroupLogic.AddGroup(db, new DataGroup { Name = "Mining", IsCBCGroup = true, IsTaxPayer = true }, lockInfo);

            var group = db.Group.Single();
            Assert.Equal("Mining", group.GroupName);
            Assert.Equal(3, group.CreatedByUserID);
            Assert.True(group.IsCBCGroup && group.IsTaxPayer);
            Assert.Equal(1, db.SaveChangesCount);
            await Assert.ThrowsAsync<ValidationException>(() => GroupLogic.AddGroup(db, new DataGroup { Name = "Other", IsCBCGroup = true }, lockInfo));
        }

        // Job 33 (web-service settings): a new setting is added, a known one is updated in place.
        [Fact]
        public async Task WebServiceSettingsAreAddedThenUpdated()
        {
            var db = new FakeRenveFenDbContext();
            Assert.True(await SystemAdminWebServiceSettingsLogic.SaveSystemAdminWebServiceSettings(db, new SystemAdminWebServiceSettings { URL = "http://a", SettingsJson = "{}" }));
            db.SystemAdminWebServiceSettings.Single().ID = 4;

            await SystemAdminWebServiceSettingsLogic.SaveSystemAdminWebServiceSettings(db, new SystemAdminWebServiceSettings { ID = 4, URL = "http://b", SettingsJson = "{\"x\":1}" });

            var saved = Assert.Single(await SystemAdminWebServiceSettingsLogic.GetSystemAdminWebServiceSettings(db));
            Assert.Equal("http://b", saved.URL);
            Assert.Equal("{\"x\":1}", saved.SettingsJson);
        }
    }
}

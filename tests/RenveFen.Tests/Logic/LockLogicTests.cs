using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Logic.Global;
using RenveFen.Utilities.Exceptions;
using Xunit;

namespace RenveFen.Tests.Logic
{
    public class LockLogicTests
    {
        private static LockInfo Screen(int userID, Guid instanceID, string screen) =>
            new LockInfo { CalculationType = "CTC", ItemID = 7, UserID = userID, InstanceID = instanceID, Screen = screen };

        // Job 59 (screen locks): the first user locks the calculation, a second user is refused,
        // each screen of the holder is released on close and the last one deletes the lock.
        [Fact]
        public async Task ScreenLockIsHeldUntilTheHoldersLastScreenCloses()
        {
            var db = new FakeRenveFenDbContext();
            Guid first = Guid.NewGuid(), second = Guid.NewGuid();

            Assert.True((await LockLogic.LockRecord(db, Screen(1, first, "Edit"))).Item1);
            Assert.True((await LockLogic.LockRecord(db, Screen(1, first, "Summary"))).Item1);
            var refused = await LockLogic.LockRecord(db, Screen(2, second, "Edit"));
            Assert.False(refused.Item1);
            Assert.Equal(1, refused.Item2.CreatedByUserID);
            Assert.Equal("Edit|Summary", db.Lock.Single().ScreenReferences);

            await LockLogic.RemoveScreenLock(db, Screen(2, second, "Edit"));
            await LockLogic.RemoveScreenLock(db, Screen(1, first, "Edit"));
            Assert.Equal("Summary", db.Lock.Single().ScreenReferences);
            await LockLogic.RemoveScreenLock(db, Screen(1, first, "Summary"));
            Assert.Empty(db.Lock);
        }

        // A lock idle for 15 minutes passes to the next user; a holder whose lock was removed is told so.
        [Fact]
        public async Task IdleLockIsTakenOverAndARemovedLockIsReported()
        {
            var db = new FakeRenveFenDbContext();
            var held = (await LockLogic.LockRecord(db, Screen(1, Guid.NewGuid(), "Edit"))).Item2;
            held.LockTime = DateTime.Now.AddMinutes(-16);

            var taken = await LockLogic.LockRecord(db, Screen(2, Guid.NewGuid(), "Edit"));
            Assert.True(taken.Item1);
            Assert.Equal(2, db.Lock.Single().CreatedByUserID);

            db.Lock.Remove(db.Lock.Single());
            var stale = Screen(2, Guid.NewGuid(), "Edit");
            stale.LockID = taken.Item2.LockID;
            stale.isDummyLock = false;
            await Assert.ThrowsAsync<LockOverrideException>(() => LockLogic.LockRecord(db, stale));
        }
    }
}

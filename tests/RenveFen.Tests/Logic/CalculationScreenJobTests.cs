using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using Xunit;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Tests.Logic
{
    public class CalculationScreenJobTests
    {
        // Job 38 (CTC, CTC/SubmitForReview): submitted without a task under the screen's lock, as the toolbar posts it
        // when the user skips task creation, the calculation moves to "Review Requested" by its state key and the route
        // saves it; other calculations keep theirs.
        [Fact]
        public async Task CtcSubmitForReviewWithoutTaskSetsTheReviewRequestedState()
        {
            var db = new FakeRenveFenDbContext();
            var opened = new CalculationState { CalculationStateID = 1, StateName = "New" };
            db.CalculationState.Add(opened);
            db.CalculationState.Add(new CalculationState { CalculationStateID = 2, StateName = "Review Requested" });
            db.CalcHeader.Add(new CalcHeader { Id = 30, CalculationStateId = 1, CalculationState = opened });
            db.CalcHeader.Add(new CalcHeader { Id = 31, CalculationStateId = 1, CalculationState = opened });
            var li = await SaveJobTests.HeldScreenLock(db, "CTC");
            var saves = SaveJobTests.SavesOnceChanged(db, () => db.CalcHeader.Find(30).CalculationStateId == 2);

            var reply = await CTCLogic.SubmitForReview(db, 30, null, null, new List<RenveFen.Data.TaskMessageAttachment>(), li);

            Assert.Equal(string.Empty, reply);
            Assert.Equal(new[] { 2, 1 }, db.CalcHeader.OrderBy(x => x.Id).Select(x => x.CalculationStateId));
            Assert.Empty(db.TaskHeader);
            Assert.True(saves() > 0);
        }

        // Jobs 40 and 57 (RTC, CarbonX tax period; Workbook/DeleteMapping): the grid's unmap posts the mapping's key (the
        // built RTC/ routes read their calculation group or type through db.Database.SqlQuery); that mapping is removed,
        // the item's others stay.
        [Fact]
        public async Task RtcUnmapRemovesOnlyThePostedMapping()
        {
            var db = new FakeRenveFenDbContext();
            db.WorksheetMapping.Add(new WorksheetMapping { WorksheetMappingID = 5, CalculationType = "TP", CalculationID = 8, ItemType = "RTC", ItemID = 11, WorksheetRow = 3 });
            db.WorksheetMapping.Add(new WorksheetMapping { WorksheetMappingID = 6, CalculationType = "TP", CalculationID = 8, ItemType = "RTC", ItemID = 11, WorksheetRow = 4 });

            await WorkbookLogic.DeleteMapping(db, 5, RouteJobTests.Editor("RTC"));

            Assert.Equal(6, db.WorksheetMapping.Single().WorksheetMappingID);
            Assert.Empty(db.Lock);
        }

        // Workbook/DeleteMappingNew: every mapping of the posted worksheet row is removed in one save; other rows stay.
        [Fact]
        public async Task DeleteMappingNewRemovesEveryMappingOfTheRow()
        {
            var db = new FakeRenveFenDbContext();
            db.WorksheetMapping.Add(new WorksheetMapping { WorksheetMappingID = 5, CalculationType = "TP", CalculationID = 8, ItemType = "RTC", ItemID = 11, WorksheetRow = 3 });
            db.WorksheetMapping.Add(new WorksheetMapping { WorksheetMappingID = 6, CalculationType = "TP", CalculationID = 8, ItemType = "RTC", ItemID = 12, WorksheetRow = 3 });
            db.WorksheetMapping.Add(new WorksheetMapping { WorksheetMappingID = 7, CalculationType = "TP", CalculationID = 8, ItemType = "RTC", ItemID = 11, WorksheetRow = 4 });

            await WorkbookLogic.DeleteMappingNew(db, 8, 3, RouteJobTests.Editor("RTC"));

            Assert.Equal(7, db.WorksheetMapping.Single().WorksheetMappingID);
            Assert.Empty(db.Lock);
        }

        // Job 38 (CTC, CTC/Reject): an approved calculation cannot be sent back; its state stays and the once-off
        // lock is still released.
        [Fact]
        public async Task CtcRejectOfAnApprovedCalculationIsRefused()
        {
            var db = new FakeRenveFenDbContext();
            var approved = new CalculationState { CalculationStateID = 5, StateName = "Approved" };
            db.CalculationState.Add(approved);
            db.CalculationState.Add(new CalculationState { CalculationStateID = 6, StateName = "Needs Adjustments" });
            db.CalcHeader.Add(new CalcHeader { Id = 30, CalculationStateId = 5, CalculationState = approved });

            await Assert.ThrowsAsync<InvalidOperationException>(() => CTCLogic.Reject(db, 30, Guid.NewGuid(), null, new List<RenveFen.Data.TaskMessageAttachment>(), RouteJobTests.Editor("CTC")));

            Assert.Equal(5, db.CalcHeader.Single().CalculationStateId);
            Assert.Empty(db.Lock);
        }
    }
}
